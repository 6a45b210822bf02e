/*
 * Checks that the values of chosen attribute fields begin with the county-level region code taken
 * from the current task's name, and records a CheckError for each feature whose value does not.
 * Execute relies on CheckParaValid having confirmed a non-empty field list; with a null list it
 * throws inside its try block and returns false. For each field, Execute queries that field's
 * layer with a NOT LIKE prefix filter and turns each non-empty value it finds into an error in the
 * inherited results list. It reports progress once per field. GetHtmlContent renders the
 * configured fields as an HTML table.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;

using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 图层属性县级行政区代码一致性检查
    /// </summary>
    [Serializable]
    public class LayersXzqdmAttrChecker : RuleBase
    {
        /// <summary>
        /// Name of the identifier-code field; every feature returned by the query must carry it, or
        /// Execute stops.
        /// </summary>
        private const string CONST_BSM = "BSM";

        /// <summary>
        /// Backing field for RegionCheckFields; each entry names a layer (CheckClassName) and a
        /// field in it; null until set.
        /// </summary>
        private CheckFields _regionCheckFields;

        public LayersXzqdmAttrChecker()
        {
            name = "LayersXzqdmAttrChecker";
            category = "空间属性数据标准符合性检查";
            aliasName = "行政区代码一致性检查";
            helpString = "此规则用以检查汇交的矢量数据属性值中行政区代码是否一致";
        }

        /// <summary>
        /// 检查字段 
        /// </summary>
        [Category("参数")]
        [Description("检查字段")]
        [DisplayName("检查字段")]
        public CheckFields RegionCheckFields
        {
            get
            {
                return _regionCheckFields;
            }
            set
            {
                _regionCheckFields = value;
            }
        }

        /// <summary>
        /// 县级行政区代码
        /// </summary>
        public string RegionCode
        {
            // Recomputed from the current task name on every read. Names under 6 characters give
            // an empty string without calling the helper.
            get
            {
                string regionCode = string.Empty;
                if (ApplicationUtility.CurrentRuntime.CurrentTask.Name.Length >= 6)
                {
                    regionCode = CommonUtil.Get_XJ_XZQDM_From_FloderName(ApplicationUtility.CurrentRuntime.CurrentTask.Name);
                }
                return regionCode;
            }
        }

        /// <summary>
        /// 检查规则参数
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Base checks run first, then the layer count, then the fields; the first failing
            // check ends validation, so messages for later checks are not logged.
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (GetValidCheckClassCount() == 0)
            {
                AddLogMessage("没有导入任何图层，执行失败");
                return false;
            }

            if (_regionCheckFields == null || _regionCheckFields.Fields.Count == 0)
            {
                AddLogMessage("请设置检查字段");
                return false;
            }
           
            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns>执行结果</returns>
        public override bool Execute()
        {
            try
            {
                base.Execute();

                ProgressEventArgs progArgs = new ProgressEventArgs();
                // Progress counts fields, not features; fields skipped below do not advance
                // CurrentValue, so the final value can stay below Count.
                progArgs.Count = _regionCheckFields.Fields.Count;
                int nCurrentCount = 0;

                foreach (CheckField checkField in _regionCheckFields.Fields)
                {
                    IFeatureClass oFeatCls = checkField.GetSourceFeatureClass();
                    // Layers that cannot be opened, or that lack the field, are skipped without
                    // any error record.
                    if (oFeatCls == null)
                        continue;

                    if (oFeatCls.Fields.FindField(checkField.Name) < 0)
                        continue;

                    IQueryFilter queryFilter = new QueryFilterClass();
                    // Selects features whose value does not start with the region code; single
                    // quotes in the code are doubled to stay inside the SQL literal. For field
                    // ZLDWDM and code 110105 the clause reads "ZLDWDM" not like '110105%'. With an
                    // empty code the pattern is just '%'.
                    queryFilter.WhereClause = string.Format("\"{0}\" not like '{1}%'", checkField.Name, (RegionCode ?? string.Empty).Replace("'", "''"));

                    IFeatureCursor pFeatCursor = oFeatCls.Search(queryFilter, false);
                    IFeature pFeature = null;

                    while ((pFeature = pFeatCursor.NextFeature()) != null)
                    {
                        int nBSMFidx = pFeature.Fields.FindField(CONST_BSM);
                        string layerName = string.Empty;
                        string sBSM = string.Empty;

                        int indexFld = pFeature.Fields.FindField(checkField.Name);
                        string sFieldValue = CommonUtil.GetStringValue(pFeature.get_Value(indexFld));

                        // A layer without BSM ends the whole check with false at its first
                        // returned feature, so the remaining fields are not examined.
                        if (nBSMFidx < 0)
                        {
                            AddLogMessage("缺少标识码字段");
                            return false;
                        }

                        // Null or empty values are not reported; a whitespace-only value is
                        // reported, and its description shows 空.
                        if (!string.IsNullOrEmpty(sFieldValue))
                        {
                            sBSM = pFeature.get_Value(nBSMFidx).ToString();
                            // Placeholder {7} is the code length, so for code 110105 and value
                            // 110106001 the text says the first 6 digits differ from 110105.
                            layerName = string.Format("{0}({1})图层中标识码(BSM)为{2}的要素，{3}({4})字段取值为{5}，前{7}位与县行政区代码{6}不一致", TranslateLayerName(checkField.CheckClassName), checkField.CheckClassName, sBSM, checkField.AliasName, checkField.Name, (sFieldValue.Trim() == string.Empty ? "空" : sFieldValue.Trim()), RegionCode, RegionCode.Length);
                            CheckError error = new CheckError();
                            // ErrorFeatureBSM keeps its default when the BSM value converts to an
                            // empty string.
                            if (!string.IsNullOrEmpty(sBSM))
                            {
                                error.ErrorFeatureBSM = sBSM;
                            }
                            error.ErrorDescription = layerName;
                            error.ErrorFeatureOID = pFeature.OID;
                            error.ErrorOldOID = pFeature.OID;
                            error.LayerName = ((IDataset)oFeatCls).Name;
                            error.RelatedLayerName = ((IDataset)oFeatCls).Name;
                            error.FieldName = checkField.Name;
                            error.Rule = this;
                            error.ErrorLocateInfo = GetLoacation(pFeature);

                            SetErrorExtentKeyValue(ref error, pFeature);
                            // ProcessErrorLevel receives the field's CheckClass together with the
                            // feature and the filled error.
                            ProcessErrorLevel(checkField.CheckClass, pFeature, ref error);
                            results.Add(error);
                        }
                    }

                    nCurrentCount++;
                    progArgs.CurrentValue = nCurrentCount;
                    InvokeProgress(progArgs);

                    // The cursor is released after each field's features are read, before the next
                    // layer is searched.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatCursor);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null field list, is logged and turned into
                // false.
                LogHelper.Error.Append(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 获取检查
        /// </summary>
        /// <returns>返回带有样式的Html</returns>
        public override string GetHtmlContent()
        {
            // Base validation runs here, but its result is ignored; the table is built from
            // whatever fields are set.
            base.CheckParaValid();

            if (_regionCheckFields == null || _regionCheckFields.Fields.Count == 0)
            {
                return string.Empty;
            }
            
            StringBuilder strHtml = new StringBuilder();
            DataTable dt = new DataTable();
            DataRow dr = null;
            
            dt.Columns.Add("序号", Type.GetType("System.String"));
            dt.Columns.Add("图层名称", Type.GetType("System.String"));
            dt.Columns.Add("图层代码", Type.GetType("System.String"));
            dt.Columns.Add("字段名称", Type.GetType("System.String"));
            dt.Columns.Add("字段代码", Type.GetType("System.String"));
            
            // One row per configured field, numbered from 1, holding the translated layer name,
            // the layer code, the field alias and the field name.
            for (int i = 0; i < _regionCheckFields.Fields.Count; i++)
            {
                dr = dt.NewRow();
                
                dr["序号"] = i + 1;
                dr["图层名称"] = TranslateLayerName((_regionCheckFields.Fields[i] as CheckField).CheckClassName);
                dr["图层代码"] = (_regionCheckFields.Fields[i] as CheckField).CheckClassName;
                dr["字段名称"] = (_regionCheckFields.Fields[i] as CheckField).AliasName;
                dr["字段代码"] = (_regionCheckFields.Fields[i] as CheckField).Name;
                
                dt.Rows.Add(dr);
            }
            
            strHtml.Append(DataTableToHtmlTable(dt));
            
            return strHtml.ToString();
        }
    }
}
