/*
 * Reports features whose value in a configured field falls outside a range expression.
 * CheckParaValid requires both the field list and a RegionExp with at least one condition. Execute
 * then negates every condition with GetWhereCause, joins the negations with OR into one where
 * clause, and queries the field's feature class with it. Every feature returned becomes one
 * CheckError carrying its OID, location, extent and level.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.ProcessMonitor;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerRules.UI.Report;
using Valralia.ADF.GIS.CheckerRules.UI.Checker;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Definition;

namespace Valralia.ADF.GIS.CheckerRules.Rules.DLG.Attribute
{
    /// <summary>
    /// 表格数据范围符合性
    /// </summary>
    [Serializable]
    public class TableDataRangeConsistencyCheck : RuleBase
    {
        /// <summary>
        /// Name of the identification-code field used to label errors in place of the OID.
        /// </summary>
        private static readonly string CONST_BSM = "BSM";
        protected ValueRegionExp _regionExp;
        private CheckFields _checkFields;

        public TableDataRangeConsistencyCheck()
        {
            this.name = "TableDataRangeConsistencyCheck";
            this.aliasName = "表格数值范围符合性";
            this.category = "表格数据检查";
            this.helpString = "检查表格数据字段取值是否符合《调整版》中规定的值域范围";
        }

        #region 属性

        /// <summary>
        /// 范围表达式
        /// </summary>
        [Category("参数")]
        [DisplayName("范围表达式")]
        [Description("范围表达式")]
        public ValueRegionExp RegionExp
        {
            get { return _regionExp; }
            set
            { 
                _regionExp = value;
            }
        }

        [Category("参数")]
        [DisplayName("检查字段")]
        [Description("检查字段")]
        public CheckFields SourseCheckFields
        {
            get
            {
                return _checkFields;
            }
            set
            {
                _checkFields = value;
            }
        }
        #endregion

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (_checkFields == null)
            {
                AddLogMessage("未设置检查字段");
                return false;
            }
            if (_regionExp == null || _regionExp.LstCondition.Count == 0)
            {
                AddLogMessage("未设置表达式范围");
                return false;
            }
            return true;
        }

        public override bool Execute()
        {
            // One try spans all fields, so an exception on any field stops the remaining ones and
            // returns false.
            try
            {
                // The base result is ignored here; the scan runs whatever it returns.
                base.Execute();

                foreach (CheckField ckdField in _checkFields.Fields)
                {
                    // A field whose feature class cannot be opened is logged and skipped, and the
                    // loop moves on.
                    IFeatureClass fclass = ckdField.GetSourceFeatureClass();
                    if (fclass == null)
                    {
                        AddLogMessage("表" + ckdField.CheckClassName + "不存在！");
                        continue;
                    }

                    string fieldName = ckdField.Name;
                    // 取反 : 表达式可能由多个区间组成 
                    string strWhere = GetWhereCause(_regionExp.LstCondition, fieldName);

                    IQueryFilter qf = new QueryFilterClass();
                    qf.WhereClause = strWhere;
                    IFeatureCursor pCursor = fclass.Search(qf, false);
                    IFeature feature = null;
	                while ((feature = pCursor.NextFeature()) != null)
	                {
                        int bsmIndex = feature.Fields.FindField(CONST_BSM);
                        string strError = string.Empty;
                        // A BSM index of -1 (absent) or 0 both take the OID message.
                        if (bsmIndex > 0)
                        {
                            string featureBSM = feature.get_Value(bsmIndex).ToString();
                            // The offending value is read again through FindField on the
                            // configured field name.
                            strError = string.Format("标识码为{0}的要素字段{1}的值{2}不正确，正确范围为{3}", featureBSM, fieldName, feature.get_Value(feature.Fields.FindField(fieldName)),
                            _regionExp.ToString());
                        }
                        else
                        {
                            strError = string.Format("ID为{0}的要素字段{1}的值{2}不正确，正确范围为{3}", feature.OID, fieldName, feature.get_Value(feature.Fields.FindField(fieldName)),
                              _regionExp.ToString());
                        }
                        
                        CheckError ce = new CheckError();
                        ce.ErrorDescription = strError;
                        ce.ErrorFeatureOID = feature.OID;
                        ce.ErrorOldOID = feature.OID;
                        ce.LayerName = ((IDataset)fclass).Name;
                        ce.RelatedLayerName = ((IDataset)fclass).Name;
                        ce.Rule = this;
                        ce.ErrorLocateInfo = GetLoacation(feature);
                        SetErrorExtentKeyValue(ref ce, feature);
                        // The level is set through ProcessErrorLevel before the error joins
                        // results.
                        this.ProcessErrorLevel(ckdField.CheckClass, feature, ref ce);
                        results.Add(ce);
	                }
                }
            }
            catch (Exception excp)
            {
                LogHelper.Error.Append(excp.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 分析条件，获取where条件
        /// </summary>
        /// <returns></returns>
        private string GetWhereCause(List<string> listCondition, string fieldName)
        {
            // Builds the complement of the allowed range: each condition is negated and joined
            // with " or ", so a value failing any one condition matches. For field MJ with [">=0",
            // "<=100"] the clause is "MJ<0 or MJ>100"; for ["=1"] it is "MJ<>1". The field name is
            // prepended with no space.
            string strWhere = string.Empty;
            for (int i = 0; i < listCondition.Count; i++)
            {
                string strItem = string.Empty;   // 单条取反条件
                // Two-character operators are tested before their one-character prefixes, because
                // ">=" also starts with ">"; in the other order ">=5" would become "<==5".
                if (listCondition[i].StartsWith("="))
                {
                    strItem = listCondition[i].Replace("=", "<>");
                }
                else if (listCondition[i].StartsWith(">="))
                {
                    strItem = listCondition[i].Replace(">=", "<");
                }
                else if (listCondition[i].StartsWith(">"))
                {
                    strItem = listCondition[i].Replace(">", "<=");
                }
                else if (listCondition[i].StartsWith("<="))
                {
                    strItem = listCondition[i].Replace("<=", ">");
                }
                else if (listCondition[i].StartsWith("<"))
                {
                    strItem = listCondition[i].Replace("<", ">=");
                }

                // No separator follows the last item; an empty list would give an empty clause,
                // which CheckParaValid rules out.
                if (i != listCondition.Count - 1)
                {
                    strWhere = strWhere + fieldName + strItem + " or ";
                }
                else
                {
                    strWhere = strWhere + fieldName + strItem;
                }
            }
            return strWhere;
        }
    }
}
