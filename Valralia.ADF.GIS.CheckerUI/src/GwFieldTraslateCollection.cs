/*
 * Holds a list of field translation entries and answers lookups on it: which field names can be
 * translated, the alias of a field, and the map from stored values to translated values. Every
 * comparison upper-cases and trims both sides, so names and values match regardless of case and
 * surrounding spaces. The two-argument value lookup builds the per-field map through the
 * one-argument overload and then formats a hit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.FrameWork; 
using Valralia.ADF.MIS.Utility.Miscellaneous;

namespace Valralia.ADF.GIS.CheckerUI
{
    [Serializable]
    public class GwFieldTraslateCollection
    {
        private List<GwFieldTranslate> _gwFieldTranslates;

        public List<GwFieldTranslate> GwFieldTranslates
        {
            get { return _gwFieldTranslates; }
            set { _gwFieldTranslates = value; }
        }

        /// <summary>
        /// 获取可以翻译的字段名称
        /// </summary>
        public List<string> GetCanTranslateFieldNames()
        {
            List<string> lstFieldNames = new List<string>();
            foreach (GwFieldTranslate pranslate in this._gwFieldTranslates)
            {
                // Names are normalised before the duplicate check, so ' road ' and 'ROAD' give one
                // entry, stored as 'ROAD'.
                if (!lstFieldNames.Contains(pranslate.Name.ToUpper().Trim()))
                {
                    lstFieldNames.Add(pranslate.Name.ToUpper().Trim());
                }
            }
            return lstFieldNames;
        }

        /// <summary>
        /// 获取一个字段可以翻译的别名信息
        /// </summary>
        public string GetCanTraslateFieldAliasName(string fieldName)
        {
            foreach (GwFieldTranslate pranslate in this._gwFieldTranslates)
            {
                // Returns the alias of the first entry whose normalised name matches; with no
                // match the field name itself comes back unchanged.
                if (pranslate.Name.ToUpper().Trim() == fieldName.ToUpper().Trim())
                {
                    return pranslate.AliasName;
                }
            }
            return fieldName;    
        }

        /// <summary>
        /// 获取可以翻译的字段的 真实值对应当前值
        /// </summary>
        public Dictionary<string, string> GetTranslateFieldFactValue(string fieldName)
        {
            Dictionary<string, string> dicRelatFactValue = new Dictionary<string, string>();
            foreach (GwFieldTranslate pranslate in this._gwFieldTranslates)
            {
                // If two entries of the same field share a normalised current value, only the
                // first is kept; keys and values are both stored upper-cased and trimmed.
                if (pranslate.Name.ToUpper().Trim() == fieldName.ToUpper().Trim() && !dicRelatFactValue.ContainsKey(pranslate.CurValue.ToUpper().Trim()))
                {
                    dicRelatFactValue.Add(pranslate.CurValue.ToUpper().Trim(), pranslate.FactValue.ToUpper().Trim());
                }
            }
            return dicRelatFactValue;
        }

        /// <summary>
        /// 指定的字段的当前值 是否是可以翻译的， 如果可以，则返回 真实值
        /// </summary>
        public string GetTranslateFieldFactValue(string fieldName, string curValue)
        {
            Dictionary<string, string> dic = this.GetTranslateFieldFactValue(fieldName);
            if (dic.ContainsKey(curValue.ToUpper().Trim()))
            {
                // Example: a stored value 'a' whose entry maps to 'x' gives 'X (a)', because the
                // translated value was upper-cased while the original keeps its case; an unmatched
                // value is returned as given.
                return dic[curValue.ToUpper().Trim()] + " (" + curValue + ")";
            }
            return curValue;
        }
    }
}
