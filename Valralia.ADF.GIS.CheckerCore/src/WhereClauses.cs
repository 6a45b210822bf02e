/*
 * Holds attribute filter strings keyed by layer name, both globally and per check rule. The rule
 * overload finds the first rule entry whose AliasName matches, then looks up the class name
 * ignoring case. The single-argument overload searches the global map with exact case. Both return
 * an empty string when nothing matches.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.Rules;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 模型的空间查询和属性查询条件
    /// </summary>
    [Serializable]
    public class WhereClauses
    {
        /// <summary>
        /// 检查项中的属性查询
        /// </summary>
        private Dictionary<RuleBase, Dictionary<string, string>> _checkItemClauses;
        private Dictionary<string, string> _clauses;
        public Dictionary<RuleBase, Dictionary<string, string>> CheckItemClauses
        {
            get { return _checkItemClauses; }
            set { _checkItemClauses = value; }
        }

        /// <summary>
        /// Both maps start empty, so lookups work before either setter is used.
        /// </summary>
        public WhereClauses()
        {
            _clauses = new Dictionary<string, string>();
            _checkItemClauses = new Dictionary<RuleBase, Dictionary<string, string>>();
        }

        /// <summary>
        /// key=>图层名，value=>属性查询
        /// </summary>
        public Dictionary<string, string> Clauses
        {
            get { return _clauses; }
            set { _clauses = value; }
        }

        public string GetWhereClause(RuleBase pRule, string className)
        {
            foreach (KeyValuePair<RuleBase, Dictionary<string, string>> ruleClauses in this.CheckItemClauses)
            {
                // Rules match by AliasName, not by reference, so another RuleBase instance with
                // the same alias finds the entry; the first match in enumeration order wins.
                if (ruleClauses.Key.AliasName == pRule.AliasName)
                {
                    return GetLayerWhereClause(className, ruleClauses.Value);
                }
            }

            // No rule with this alias gives an empty clause, without consulting the global map.
            return string.Empty;
        }

        private string GetLayerWhereClause(string className, Dictionary<string, string> ruleClauses)
        {
            string strWhere = string.Empty;

            foreach (KeyValuePair<string, string> layerClause in ruleClauses)
            {
                // Case-insensitive, so a key "Roads" matches a class name "ROADS".
                if (layerClause.Key.ToUpper() == className.ToUpper())
                {
                    strWhere = layerClause.Value;
                    break;
                }
            }

            return strWhere;
        }

        /// <summary>
        /// 获取图层名对应的属性查询
        /// </summary>
        /// <param name="className">图层名</param>
        /// <returns>属性查询，不存在对应数据时返回String.Empty</returns>
        public string GetWhereClause(string className)
        {
            string strWhere = string.Empty;

            foreach (KeyValuePair<string, string> layerClause in this.Clauses)
            {
                // Exact, case-sensitive match: "Roads" does not find a key "ROADS", unlike the
                // rule lookup.
                if (layerClause.Key == className)
                {
                    strWhere = layerClause.Value;
                    break;
                }
            }

            return strWhere;
        }
    }
}
