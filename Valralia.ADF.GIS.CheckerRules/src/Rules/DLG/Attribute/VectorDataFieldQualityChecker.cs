/*
 * Flags features whose field values fall outside a configured value range, as a checker rule. Once
 * CheckParaValid has confirmed there are check fields and at least one range condition, Execute
 * walks each check field and asks GetWhereCause for a where clause that inverts every condition.
 * It queries the field's source feature class with that clause and turns each returned feature
 * into a CheckError added to results. Because the matching features are the violations, the valid
 * range is treated as all conditions holding together. GetHtmlContent leaves reporting to the base
 * class's all-layer table.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.Rules;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules.Rules.DLG.Attribute
{
    /// <summary>
    /// 矢量数据字段质量检查
    ///</summary>
    [Serializable]
    public class VectorDataFieldQualityChecker : RuleBase
    {
        /// <summary>
        /// Name of the identifier-code field; when a feature has it, its value is copied into the
        /// error and named in the message.
        /// </summary>
        private const string CONST_BSM = "BSM";
        public VectorDataFieldQualityChecker()
        {
            name = "VectorDataFieldQualityChecker";
            aliasName = "图层数值范围符合性";
            category = "空间属性数据标准符合性检查";
            helpString = "检查字段取值是否符合《调整版》中规定的值域范围";
        }
        /// <summary>
        /// Range conditions are strings that each start with a comparison operator, such as
        /// "&gt;=0". The expression's ToString is quoted in every error message as the correct
        /// range.
        /// </summary>
        protected ValueRegionExp _regionExp;
        [Description("范围表达式")]
        [DisplayName("范围表达式")]
        [Category("参数")]
        public ValueRegionExp RegionExp
        {
            get { return _regionExp; }
            set { _regionExp = value; }
        }
        /// <summary>
        /// Each check field resolves its own source feature class, so one rule can cover several
        /// layers.
        /// </summary>
        private CheckFields _checkFields;
        [DisplayName("检查字段")]
        [Description("检查字段")]
        [Category("参数")]
        public CheckFields SourseCheckFields
        {
            get { return _checkFields; }
            set { _checkFields = value; }
        }
        /// <summary>
        /// Checks the base parameters first, then requires check fields and a non-empty condition
        /// list. It logs the first missing item and returns false.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (_checkFields==null)
            {
                base.AddLogMessage("未设置检查字段。");
                return false;
            }
            if (_regionExp==null||_regionExp.LstCondition.Count==0)
            {
                base.AddLogMessage("未设置表达式范围。");
                return false;
            }
            return true;
        }
        public override bool Execute()
        {
            try
            {
                base.Execute();

                foreach (CheckField item in _checkFields.Fields)
                {
                    IFeatureClass pFCSource = item.GetSourceFeatureClass();
                    if (pFCSource == null)
                    {
                        base.AddLogMessage("字段" + item.Name + "所在层不存在！");
                        continue;
                    }
                    // The clause selects only out-of-range rows, so every feature the cursor
                    // returns is an error.
                    string strWhereCause = GetWhereCause(_regionExp.LstCondition,item.Name);
                    IQueryFilter pQF = new QueryFilterClass();
                    pQF.WhereClause = strWhereCause;
                    IFeatureCursor pFeatureCursor = null;
                    // A clause that does not suit the field's type fails here. The whole run then
                    // stops with false rather than skipping to the next field.
                    try
                    {
                        // False requests a non-recycling cursor, so each fetched feature is its
                        // own object.
                        pFeatureCursor = pFCSource.Search(pQF,false);
                    }
                    catch
                    {
                        base.AddLogMessage("范围表达式设置错误，请根据字段类型设置正确的表达式。");
                        return false;
                    }
                    //返回错误
                    IFeature pFeature = null;
                    while ((pFeature = pFeatureCursor.NextFeature()) != null)
                    {
                        //返回错误
                        int iIndex=pFeature.Fields.FindField(CONST_BSM);
                        string strerrorDescript = string.Empty;
                        string strBSM = string.Empty;
                        // FindField returns -1 when the field is absent, and only a positive index
                        // is used. Otherwise the message names the feature by OID and the BSM
                        // stays empty.
                        if (iIndex > 0)
                        {
                            strBSM = pFeature.get_Value(iIndex).ToString();
                            strerrorDescript = string.Format("标识码为{0}的要素字段{1}的值{2}不正确，正确范围为{3}。",
                                strBSM,
                                item.Name,
                                pFeature.get_Value(pFeature.Fields.FindField(item.Name)),
                                this._regionExp.ToString());
                        }
                        else
                        {
                            strerrorDescript = string.Format("ID为{0}的要素字段{1}的值{2}不正确，正确范围为{3}。",
                                pFeature.OID,
                                item.Name,
                                pFeature.get_Value(pFeature.Fields.FindField(item.Name)),
                                this._regionExp.ToString());
                        }
                        CheckError checError = new CheckError();
                        checError.ErrorFeatureBSM = strBSM;
                        checError.ErrorDescription = strerrorDescript;
                        checError.ErrorFeatureOID = pFeature.OID;
                        checError.ErrorOldOID = pFeature.OID;
                        checError.LayerName = ((IDataset)pFCSource).Name;
                        checError.RelatedLayerName = ((IDataset)pFCSource).Name;
                        checError.Rule = this;
                        checError.ErrorLocateInfo = this.GetLoacation(pFeature);

                        // Base helpers fill in the error's extent and set its level from the
                        // field's check class.
                        base.SetErrorExtentKeyValue(ref checError, pFeature);
                        base.ProcessErrorLevel(item.CheckClass, pFeature, ref checError);

                        results.Add(checError);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and reported as false; errors already added to
                // results remain there.
                LogHelper.Error.Append(ex.ToString());
                return false;
            }
        }

        public override string GetHtmlContent()
        {
            return base.GetAllLayerHtmlTable();
        }

        /// <summary>
        /// Builds the inverse of the range by swapping each condition's leading operator for its
        /// opposite and prefixing the field name in double quotes, then joins the pieces with or.
        /// For ["&gt;=0", "&lt;=100"] on AREA this gives "AREA"&lt;0 or "AREA"&gt;100, which by De
        /// Morgan matches exactly the values that break at least one condition.
        /// </summary>
        private string GetWhereCause(List<string> listCondition, string fieldName)
        {
            string strWhereStr = string.Empty;
            for (int i = 0; i < listCondition.Count; i++)
            {
                string strOperator = string.Empty;
                // The >= test comes before >, and <= before <, because a two-character operator
                // also starts with the one-character one. Testing > first would turn >=0 into
                // <==0.
                if (listCondition[i].StartsWith("="))
                {
                    strOperator = listCondition[i].Replace("=", "<>");
                }
                else if (listCondition[i].StartsWith(">="))
                {
                    strOperator = listCondition[i].Replace(">=", "<");
                }
                else if (listCondition[i].StartsWith(">"))
                {
                    strOperator = listCondition[i].Replace(">", "<=");
                }
                else if (listCondition[i].StartsWith("<="))
                {
                    strOperator = listCondition[i].Replace("<=", ">");
                }
                else if (listCondition[i].StartsWith("<"))
                {
                    strOperator = listCondition[i].Replace("<", ">=");
                }
                // Only the last condition is left without a trailing or.
                if (i != listCondition.Count - 1)
                {
                    strWhereStr += "\"" + fieldName + "\"" + strOperator + " or ";
                }
                else
                {
                    strWhereStr += "\"" + fieldName + "\"" + strOperator;
                }
            }
            return strWhereStr;
        }
    }
}
