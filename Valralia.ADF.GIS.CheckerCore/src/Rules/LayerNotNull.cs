/*
 * Structure rule that reports every table and feature class in the current task's DLG workspace
 * that holds no rows. Execute gathers the tables through GetLayersFromWorkSpace and raises a
 * progress event for each one. Empty ones are recorded through WriteError into the rule's results.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;

using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore;

using Valralia.ADF.MIS.Utility.Log;


namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class LayerNotNull : StructRuleBase
    {
        public LayerNotNull()
        {
            this.name = "LayerNotNull";
            this.aliasName = "图层内容为空检查";
            this.helpString = "检查矢量图层或者表对象是否为空。";
        }

        /// <summary>
        /// 参数是否合法
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 执行规则检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                //遍历检查图层上的属性记录
                IWorkspace ws = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
                // The workspace comes from the runtime's current task. If it is null, the list is
                // empty, no error is written and the check still succeeds.
                IList<ITable> tables = GetLayersFromWorkSpace(ws);

                // A single ProgressEventArgs is reused for every table. CurrentValue is raised
                // before the row count, so it runs from 1 to Count and reaches Count on the last
                // table.
                ProgressEventArgs eventArg = new ProgressEventArgs();
                eventArg.Count = tables.Count;
                eventArg.CurrentValue = 0;

                foreach (ITable tbl in tables)
                {
                    eventArg.CurrentValue += 1;
                    //错误过滤
                    if (tbl.RowCount(null) <= 0)
                    {
                        // RowCount(null) counts all rows with no filter, and only a table with no
                        // rows gets an entry.
                        string errorMsg = string.Format("{0}的记录为空！",( tbl as IDataset).Name);
                        WriteError(errorMsg, (tbl as IDataset).Name);
                    }
                    InvokeProgress(eventArg);
                }

                return true;
            }
            catch (Exception ex)
            { 
                // Errors added to results before the exception stay there, even though Execute
                // reports failure.
                LogHelper.Error.Append(ex);
                return false;
            }
        }
        /// <summary>
        /// A layer-level error carries -1 for both OIDs, because no single feature is at fault, and
        /// records this rule as its source.
        /// </summary>
        private void WriteError(string errorMsg, string layerName)
        {
            CheckError checkerror = new CheckError();
            checkerror.ErrorDescription = errorMsg;
            checkerror.LayerName = layerName;
            checkerror.Rule = this;
            checkerror.ErrorFeatureOID = -1; ;
            checkerror.ErrorOldOID = -1; ;
            checkerror.Tag = null;
            this.results.Add(checkerror);
        }
        /// <summary>
        /// 获取数据库中的数据表
        /// </summary>
        /// <param name="wks"></param>
        /// <returns></returns>
        private IList<ITable> GetLayersFromWorkSpace(IWorkspace wks)
        {
            // Collects in three passes: feature classes nested in feature datasets, then
            // standalone feature classes, then tables. Each is returned as ITable, and the caller
            // also casts it to IDataset for its name.
            IList<ITable> result = new List<ITable>();
            if (wks != null)
            {

                IEnumDataset eds = wks.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                eds.Reset();
                IDataset ds = eds.Next();
                while (ds != null)
                {
                    IEnumDataset mapDs = ds.Subsets;
                    mapDs.Reset();
                    IDataset fs = mapDs.Next();
                    while (fs != null)
                    {
                        
                        // Only feature-class subsets are kept, so other dataset kinds inside a
                        // feature dataset are skipped.
                        if (fs.Type == esriDatasetType.esriDTFeatureClass)
                        { 
                            result.Add(fs as ITable);
                        }
                       
                        fs = mapDs.Next();
                    }

                    ds = eds.Next();
                }
                eds = wks.get_Datasets(esriDatasetType.esriDTFeatureClass);
                eds.Reset();
                ds = eds.Next();
                while (ds != null)
                {
                    result.Add(ds as ITable);
                    ds = eds.Next();
                }

                eds = wks.get_Datasets(esriDatasetType.esriDTTable);
                eds.Reset();
                ds = eds.Next();
                while (ds != null)
                {
                    result.Add(ds as ITable);

                    ds = eds.Next();
                }
            }

            return result;
        }
    }
}
