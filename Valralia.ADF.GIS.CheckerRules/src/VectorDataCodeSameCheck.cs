/*
 * Reports features whose value in a configured field is not one of the dictionary codes. For each
 * field in SourseCheckFields, Execute turns every entry of SourseCheckDicDetails into an SQL IN
 * list and builds a "not in" clause. It ANDs that clause with any extra filter GetWhereClause
 * returns for the layer, then queries the feature class, and each feature returned becomes a
 * CheckError. CheckParaValid only requires both parameters to be set.
 */
using System;
using System.ComponentModel;
using System.Text;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.ProcessMonitor;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerRules.UI.Report;
using Valralia.ADF.MIS.Utility.Definition;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 图层字段内容是代码引用的，在表格数据中超出代码取值范围检查
    /// </summary>
    [Serializable]
    public class VectorDataCodeSameCheck : RuleBase
    {
        /// <summary>
        /// Identification-code field; when found past index 0 its value labels the error and fills
        /// ErrorFeatureBSM.
        /// </summary>
        private static readonly string CONST_BSM = "BSM";
        private CheckFields _checkFields;
        private CheckDicDetails _checkDicDetails;

        public VectorDataCodeSameCheck()
        {
            this.name = "VectorDataCodeSameCheck";
            this.aliasName = "图层字段值是代码的字段取值是否符合《调整版》的要求";
            this.category = "空间属性数据标准符合性检查";
            this.helpString = "检查图层字段值是代码的字段取值是否符合《调整版》的要求";
        }

        [Description("检查字段")]
        [Category("参数")]
        [DisplayName("检查字段")]
        public CheckFields SourseCheckFields
        {
            get { return _checkFields; }
            set { _checkFields = value; }
        }

        [Category("参数")]
        [DisplayName("字典")]
        [Description("")]
        public CheckDicDetails SourseCheckDicDetails
        {
            get { return _checkDicDetails; }
            set { _checkDicDetails = value; }
        }

         public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (_checkFields == null)
            {
                AddLogMessage("未设置检查字段。");
                return false;
            }

            if (_checkDicDetails == null)
            {
                AddLogMessage("未设置字典值。");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                // The base result is ignored; the scan runs either way.
                base.Execute();

                // The dictionary is shared, so every field is tested against the same code list.
                foreach (CheckField ckdField in _checkFields.Fields)
                {
                    StringBuilder sourceWhereValues = new StringBuilder();
                    sourceWhereValues.Append("(");
                    
                    for (int i = 0; i < _checkDicDetails.DicDetails.Count; i++)
                    {
                        CheckDicDetail detail = _checkDicDetails.DicDetails[i];
                        // Long, double and float fields get bare values and everything else is
                        // quoted. For a string field with codes 01 and 0'2 the list is
                        // ('01','0''2'), with the embedded quote doubled; for a long field with 1
                        // and 2 it is (1,2).
                        if (ckdField.FieldType == enumFieldType.FieldTypeLong || ckdField.FieldType == enumFieldType.FieldTypeDouble || ckdField.FieldType == enumFieldType.FieldTypeFloat || ckdField.FieldType == enumFieldType.FieldTypeLong)
                        {
                            sourceWhereValues.Append(string.Format("{0}", detail.DicName));
                        }
                        else if (ckdField.FieldType == enumFieldType.FieldTypeString)
                        {
                            sourceWhereValues.Append(string.Format("'{0}'", (detail.DicName ?? string.Empty).Replace("'", "''")));
                        }
                        else
                        {
                            sourceWhereValues.Append(string.Format("'{0}'", (detail.DicName ?? string.Empty).Replace("'", "''")));
                        }

                        // Commas go only between entries; with no entries the list is just "()".
                        if (i != _checkDicDetails.DicDetails.Count - 1)
                        {
                            sourceWhereValues.Append(",");
                        }
                       
                    }
                    sourceWhereValues.Append(")");
                    // The field name is double-quoted, giving for example "DLBM" not in
                    // ('01','02'). Under standard SQL null semantics NOT IN does not match NULL,
                    // so rows with a null value are not reported.
                    string strWhere = string.Format("\"{0}\" not in {1}", ckdField.Name, sourceWhereValues.ToString());
                    IFeatureClass fclass = ckdField.GetSourceFeatureClass();
                    if (fclass == null)
                    {
                        AddLogMessage("层" + ckdField.CheckClassName + "不存在！");
                        continue;
                    }

                    // An extra filter for this rule and layer narrows the search; both parts are
                    // wrapped in parentheses, so an OR inside either one keeps its meaning.
                    string sWhere = GetWhereClause(this, (fclass as IDataset).Name);
                    if (!string.IsNullOrEmpty(sWhere))
                    {
                        strWhere = string.Format("({0}) and ({1})", strWhere, sWhere);
                    }

                    IQueryFilter qf = new QueryFilterClass();
                    qf.WhereClause = strWhere;
                    IFeatureCursor pCursor = fclass.Search(qf, false);
                    IFeature feature = null;
					while ((feature = pCursor.NextFeature()) != null)
                    {
                        int bsmIndex = feature.Fields.FindField(CONST_BSM);
                        string strError = string.Empty;
                        string featureBSM = string.Empty;
                        // A bsmIndex of 0 or -1 leaves featureBSM empty and puts the OID in the
                        // message.
                        if (bsmIndex > 0)
                        {
                            featureBSM = feature.get_Value(bsmIndex).ToString();
                            strError = string.Format("标识码为{0}要素字段{1}的值{2}不在字典范围内。",  featureBSM, ckdField.Name, feature.get_Value(feature.Fields.FindField(ckdField.Name)));
                        }
                        else
                        {
                            strError = string.Format("ID为{0}要素字段{1}的值{2}不在字典范围内。", feature.OID, ckdField.Name, feature.get_Value(feature.Fields.FindField(ckdField.Name)));
                        }
                         
                        CheckError ce = new CheckError();
                        ce.ErrorFeatureBSM = featureBSM;
                        ce.ErrorDescription = strError;
                        ce.ErrorFeatureOID = feature.OID;
                        ce.ErrorOldOID = feature.OID;
                        ce.LayerName = ((IDataset)fclass).Name;
                        ce.RelatedLayerName = ((IDataset)fclass).Name;
                        ce.Rule = this;
                        SetErrorExtentKeyValue(ref ce, feature);
                        this.ProcessErrorLevel(ckdField.CheckClass, feature, ref ce);
                        results.Add(ce);
                    }
                    // Released after each field's loop; an exception inside the loop skips this
                    // release, and the catch returns false, ending all remaining fields.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                }
            }
            catch (Exception excp)
            {
                LogHelper.Error.Append(excp.ToString());
                return false;
            }

            return true;
        }
    }
}
