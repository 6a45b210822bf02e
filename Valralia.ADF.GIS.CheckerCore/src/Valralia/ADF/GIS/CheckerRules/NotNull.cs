/*
 * Flags features whose checked field is empty, as one rule run by the checker framework. Execute
 * first adds up the feature counts of the query for every existing field to set TotalCount. It
 * then walks each field's cursor, records one CheckError per feature it returns and reports
 * progress after each one. Which features match is decided entirely by the where clause from
 * getWhereClause, which tests for NULL (and for '' on string fields) and joins in the clause
 * configured for the current check item.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 字段不为空检查，检查指定字段是否为空
    /// 参数：
    ///     checkField：需要检查的字段
    ///     filterClass：
    /// </summary>
    [Serializable]
    public class NotNull : FieldsRuleBase
    {

        /// <summary>
        /// 字段不为空检查
        /// </summary>
        public NotNull()
        {
            this.name = "NotNull";
            this.aliasName = "非空检查";
        }

        /// <summary>
        /// 检查参数是否合法
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Adds no checks of its own; validity is whatever the base class decides.
            if (!base.CheckParaValid())
            {
                return false;
            }
 
            return true;
        }

        /// <summary>
        /// 字段不为空检查，
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                if (!base.Execute())
                    return false;
                //计算总进度数
                int i = 0;
                Int32 j = 0;
                //记录当前已检查结果数
                Int32 recordCount = 0;
                Int32 checkCount = 0;
                IFeatureClass pFC;
                IFeatureCursor pCursor;
                IQueryFilter pFilter;
                //由于同名源可能包含多个相同层，此处循环解决所有源中所有层计算总进度数
                foreach (CheckField cField in this.existFields)
                {
                    pFC = cField.GetSourceFeatureClass();
                    pFilter = new QueryFilterClass();
                    pFilter.WhereClause = getWhereClause(cField);
                    // The counts use the same where clause as the scan below, so TotalCount covers
                    // every empty-field feature, including those past the per-field cap.
                    i += pFC.FeatureCount(pFilter);
                }
                TotalCount = i;
                //由于同名源可能包含多个相同层，此处循环解决所有源中所有层逐要素检查
                ProgressEventArgs args = new ProgressEventArgs();
                args.Count = i;
                foreach (CheckField cField in this.existFields)
                {
                    //处理层的循环数，用于控制进度条
                    checkCount = 0;
                    pFC = cField.CheckClass.GetSourceFeatureClass();
                    pFilter = new QueryFilterClass();
                    pFilter.WhereClause = getWhereClause(cField);
                    pCursor = pFC.Search(pFilter, false);
                    // j is this field's match count, shown as the denominator in the progress
                    // message.
                    j = pFC.FeatureCount(pFilter);
                    IFeature feature = pCursor.NextFeature();
                    CheckError checkError = null;
                    while (feature != null)
                    {
                        // recordCount runs across all fields and drives the progress bar;
                        // checkCount starts again at 0 for each field.
                        ++recordCount;
                        ++checkCount;
                        //结果最基本信息只包括检查项类型、要素OID、字段名称、字段值、提示信息以及要素的形状
                        checkError = new CheckError();
                        checkError.Rule = this;
                        checkError.ErrorFeatureOID = feature.OID;
                        checkError.ErrorOldOID = feature.OID;
                        // Tag and ExtendedAttribute both hold the feature object itself.
                        checkError.Tag = feature;
                        checkError.ExtendedAttribute = feature;
                        checkError.LayerName = cField.CheckClass.Name;
                        checkError.ErrorDescription = string.Format("要素{0}的字段{1}值为空。", checkError.ErrorFeatureOID, cField.Name);
                        checkError.FieldName = cField.Name;
                        results.Add(checkError);
                        //每条记录显示进度
                        args.CurrentValue = recordCount;
                        args.Message = "正在检查：" + pFC.AliasName + ",第" + checkCount + "/" + j + "条记录";
                        InvokeProgress(args);
                        feature = pCursor.NextFeature();
                        //每个图层只显示50条记录
                        if (checkCount > 50)
                        {
                            break;
                        }

                    }

                    // The cursor is released after each field, whether the features ran out or the
                    // cap was hit.
                    ComReleaser.ReleaseCOMObject(pCursor);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is logged and the rule reports failure; errors added before it
                // stay in results.
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取用户检查字段的where语句
        /// </summary>
        /// <param name="field">用户检查字段</param>
        /// <returns></returns>
        private string getWhereClause(CheckField field)
        {            
            String whereClause = "";
            // A configured clause is looked up by this rule and the layer name only when the
            // current check item has where-clause settings.
            if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                whereClause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, field.CheckClass.Name);
            }

            IWorkspace pWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
            string LayerWhereClause="";
            if (field.FieldType == enumFieldType.FieldTypeString)
            {
                // Shapefile workspaces quote the field name in double quotes and other workspaces
                // use square brackets; only the IS NULL test is quoted, the '' comparison uses the
                // bare name. For string field NAME in a geodatabase, this gives: [NAME] IS NULL Or
                // NAME = ''.
                if (pWorkspace.Type == esriWorkspaceType.esriFileSystemWorkspace) // shp文件
                {
                    LayerWhereClause = "\"" + field.Name + "\" IS NULL Or " + field.Name + " = ''";
                }
                else
                {
                    LayerWhereClause = "[" + field.Name + "] IS NULL Or " + field.Name + " = ''";
                }
            }
            else
            {
                if (pWorkspace.Type == esriWorkspaceType.esriFileSystemWorkspace) // shp文件
                {
                    LayerWhereClause = "\"" + field.Name + "\" IS NULL";
                }
                else
                {
                    LayerWhereClause = "[" + field.Name + "] IS NULL";
                }
            }
            // The configured clause for this layer is joined with "and", each side in parentheses.
            // An all-blank clause adds nothing.
            if (whereClause.Trim() != "")
            {
                LayerWhereClause = "(" + LayerWhereClause + ") and (" + whereClause + ")";
            }
           
            return LayerWhereClause;
        }
    }
}
