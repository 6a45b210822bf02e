/*
 * Checks that configured layer fields hold a value. It reports every feature whose field is null,
 * and for string fields also every feature whose field is an empty string, limited by any where
 * clause set up for this rule and layer. Execute makes two passes over existFields. The first pass
 * sums the matching feature counts into TotalCount, and the second pass walks a cursor per field
 * and adds one CheckError for each matching feature. getWhereClause builds the SQL for both
 * passes, so the count and the search always use the same filter. GetHtmlContent lists the
 * configured fields in a table.
 */
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 图层字段值非空检查
    /// </summary>
    [Serializable]
    public class VectorNotNull : VectorFieldsRuleBase
    {
        public VectorNotNull()
        {
            name = "VectorNotNull";
            aliasName = "图层字段值非空检查";
            helpString = "检查字段内容是否为空，例如测绘行业GB字段，字段值内容不能为空或空字符，若出现则报错。";
        }

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the other checks, an exception here, including one from base.Execute, is logged
        /// and makes Execute return false.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                if (!base.Execute())
                {
                    return false;
                }
                //1.计算检查的进度条
                int totalCount = 0;
                int hasCheckedCount = 0;
                //检查图层遍历中计算

                IFeatureClass featureClass;
                IQueryFilter queryFilter;
                foreach (CheckField checkField in existFields)
                {
                    featureClass = checkField.GetSourceFeatureClass();
                    // Fields not present in the feature class are skipped in both passes, so they
                    // add neither to the count nor to the errors.
                    if (featureClass.Fields.FindField(checkField.Name) < 0)
                    {
                        continue;
                    }
                    queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = (getWhereClause(checkField));
                    totalCount += featureClass.FeatureCount(queryFilter);
                }
                // TotalCount is the number of features expected to be reported across all fields.
                this.TotalCount = totalCount;
                ProgressEventArgs prog = new ProgressEventArgs();
                prog.Count = existFields.Count;
                int j = 0;
                foreach (CheckField checkField in existFields)
                {
                    j++;
                    prog.CurrentValue = hasCheckedCount;
                    prog.Message = "正在检查：" + checkField.AliasName + ",第" + j + "/" + existFields.Count + "个字段";
                    InvokeProgress(prog);
                    int i = 0;
                    // The second pass opens the feature class through checkField.CheckClass,
                    // whereas the first pass calls GetSourceFeatureClass on the field itself.
                    featureClass = checkField.CheckClass.GetSourceFeatureClass();
                    if (featureClass.Fields.FindField(checkField.Name) >= 0)
                    {
                        queryFilter = new QueryFilterClass();
                        queryFilter.WhereClause = (getWhereClause(checkField));
                        IFeatureCursor featureCursor = featureClass.Search(queryFilter, false);
                        int nowcount = featureClass.FeatureCount(queryFilter);
                        IFeature feature = featureCursor.NextFeature();
                        
                        CheckError error = null;

                        while (feature != null)
                        {
                            hasCheckedCount++;
                            i++;
                            // When a BSM field exists, the message identifies the feature by BSM
                            // and names the layer and field. Otherwise it falls back to the
                            // feature's OID.
                            int index = feature.Fields.FindField("BSM");
                            string bsm = string.Empty;
                            string filedValue = string.Empty;
                            if (index >= 0)
                            {
                                bsm = feature.get_Value(index).ToString();
                                filedValue = string.Format("{0}({1})图层标识码(BSM)为{2}的要素的{3}({4})字段值为空", TranslateLayerName(checkField.CheckClassName), checkField.CheckClassName, bsm, checkField.AliasName, checkField.Name);
                            }
                            else
                            {
                                filedValue = string.Format("要素{0}的字段{1}值为空。", feature.OID, checkField.Name);
                            }
                            error = new CheckError();
                            error.Rule = this;
                            // An empty BSM value leaves ErrorFeatureBSM unset, while both OID
                            // properties are always filled in.
                            if (!string.IsNullOrEmpty(bsm))
                            {
                                error.ErrorFeatureBSM = bsm;
                            }
                            error.ErrorFeatureOID = feature.OID;
                            error.ErrorOldOID = feature.OID;
                            // The feature object itself is kept on the error, in both Tag and
                            // ExtendedAttribute.
                            error.Tag = feature;
                            error.ExtendedAttribute = feature;
                            error.LayerName = checkField.CheckClass.Name;
                            error.ErrorDescription = filedValue;
                            error.FieldName = checkField.Name;
                            SetErrorExtentKeyValue(ref error, feature);
                            ProcessErrorLevel(checkField.CheckClass, feature, ref error);
                            //增加图幅号、图斑编号信息
                            error.ErrorLocateInfo = GetLoacation(feature);
                            results.Add(error);
                            feature = featureCursor.NextFeature();
                        }
                        // The cursor is released after each field; if an exception is thrown,
                        // control goes to the catch and this release is skipped.
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(featureCursor);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// Combines the null test with any configured clause for this rule and the field's layer.
        /// Example: string field GB in a file-system workspace with clause DLBM='011' gives ("GB"
        /// IS NULL Or "GB" = '') and (DLBM='011').
        /// </summary>
        private string getWhereClause(CheckField field)
        {
            string whereClause = "";
            if (CheckerCore.Utility.ApplicationUtility.CurCheckItem.WhereClauses != null && CheckerCore.Utility.ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                whereClause = CheckerCore.Utility.ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, field.CheckClass.Name);
            }
          
            GwDataObject checkItem = CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject;
            IWorkspace wp = checkItem.DataSourceLink.DLGDataSource.Workspace;
            string str = "";
            // Only string fields also match the empty string; for any other type, only IS NULL is
            // tested.
            if (field.FieldType == CheckerCore.enumFieldType.FieldTypeString)
            {
                // File-system and local-database workspaces get the name in double quotes; every
                // other workspace type gets square brackets.
                if (wp.Type == esriWorkspaceType.esriFileSystemWorkspace ||
                wp.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)
                {
                    str = "\"" + field.Name + "\" IS NULL Or \"" + field.Name + "\" = ''";
                }
                else
                {
                    str = "[" + field.Name + "] IS NULL Or [" + field.Name + "] = ''";
                }
            }
            else
            {
                if (wp.Type == esriWorkspaceType.esriFileSystemWorkspace ||
                               wp.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)
                {
                    str = "\"" + field.Name + "\" IS NULL";
                }
                else
                {
                    str = "[" + field.Name + "] IS NULL";
                }
            }

            // Without a configured clause, the bare null test is returned unchanged.
            if (whereClause.Trim() != "")
            {
                str = "(" + str + ") and (" + whereClause + ")";
            }
            return str;
        }

        #region 

        /// <summary>
        /// Returns an empty string when no fields are configured. Otherwise it builds one row per
        /// field and passes the two layer columns to ShowHTMLTable.
        /// </summary>
        public override string GetHtmlContent()
        {
            List<CheckField> fieldsList = new List<CheckField>();
            if (this.CheckFields != null)
            foreach (CheckField currField in this.CheckFields.Fields)
            {
                fieldsList.Add(currField);
            }
            if (fieldsList == null || fieldsList.Count == 0)
            {
                return string.Empty;
            }
            #region
            StringBuilder strBuilder = new StringBuilder();
            DataTable dt = new DataTable();
            DataRow dr = null;
            dt.Columns.Add("图层名称", Type.GetType("System.String"));
            dt.Columns.Add("图层代码", Type.GetType("System.String"));
            dt.Columns.Add("字段名称", Type.GetType("System.String"));
            dt.Columns.Add("字段代码", Type.GetType("System.String"));
            for (int i = 0; i < fieldsList.Count; i++)
            {
                dr = dt.NewRow();
                dr["图层名称"] = TranslateLayerName(fieldsList[i].CheckClassName); ;
                dr["图层代码"] = fieldsList[i].CheckClassName; ;
                dr["字段名称"] = fieldsList[i].AliasName;
                dr["字段代码"] = fieldsList[i].Name;
                dt.Rows.Add(dr);
            }
            strBuilder.Append(ShowHTMLTable(dt, new string[] { "图层名称", "图层代码" }));
            return strBuilder.ToString();
            #endregion
        }

        #endregion
    }
}
