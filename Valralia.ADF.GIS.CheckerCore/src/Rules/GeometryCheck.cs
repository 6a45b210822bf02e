/*
 * Runs the ArcGIS Check Geometry geoprocessing tool on each layer of the checked dataset and turns
 * every problem row it writes into a CheckError. CheckParaValid must run first, because it fills
 * the feature class list and the map back to CheckClass that Execute uses. For each layer,
 * CheckLayer writes the tool output to one table in a scratch personal geodatabase under the task
 * folder, then reads its FEATURE_ID and PROBLEM columns. Execute returns false when any layer
 * threw during checking.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesGDB;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geoprocessor;
using System.IO;
using System.Data.OleDb;


namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 几何要素检查
    /// </summary>
    [Serializable]
    public class GeometryCheck : CheckDatasetRuleBase
    {
        /// <summary>
        /// Filled by CheckParaValid in the order of checkFD.CheckClassList. It is not serialized,
        /// so a deserialized rule needs CheckParaValid again before Execute.
        /// </summary>
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;
        [NonSerialized]
        protected Dictionary<ESRI.ArcGIS.Geodatabase.IFeatureClass, CheckClass> lstCheckClass;
        /// <summary>
        /// Set by CheckLayer when a layer throws. It is cleared at the start of each Execute and
        /// returned negated.
        /// </summary>
        [NonSerialized]
        private bool layerFailed;


        public GeometryCheck()
        {
            this.name = "GeometryCheck";
            this.aliasName = "要素正确性检查";
            this.helpString = "检查图形是否存在。";     
        }
        /// <summary>
        /// 检查参数是否有效
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            string noPointLayerNames = string.Empty;
            IFeatureClass pFeatureClass = null;
            lstFeatureClass = new List<IFeatureClass>();
            lstCheckClass = new Dictionary<ESRI.ArcGIS.Geodatabase.IFeatureClass, CheckClass>();
            // Every class is added, whatever its geometry type.
            foreach (CheckClass pClass in this.checkFD.CheckClassList)
            {         
                pFeatureClass = pClass.GetSourceFeatureClass();
                lstFeatureClass.Add(pFeatureClass);
                lstCheckClass.Add(pFeatureClass, pClass);
            }

            if (lstFeatureClass.Count==0)
            {
                AddLogMessage("不存在待检图层！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 规则执行
        /// </summary>
        /// <returns>规则执行是否成功</returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            // Maps the problem text the tool writes into PROBLEM to the wording used in error
            // descriptions. Problems without a mapping are shown as written.
            System.Collections.Hashtable errorHs = new System.Collections.Hashtable();
            errorHs.Add("incorrect ring ordering", "不正确的环顺序");
            errorHs.Add("null geometry", "空几何形状");
            errorHs.Add("short segments", "短段");
            errorHs.Add("incorrect segment orientation", "不正确的段方向");
            errorHs.Add("self intersections", "自交叉");
            errorHs.Add("unclosed rings", "不封闭的环");
            errorHs.Add("empty parts", "空部分");
            errorHs.Add("QueryTable", "查询表");
            errorHs.Add("One or more of the parts of the geometry is null", "几何体的一部分或多部分是空");
            if (!base.Execute())
            {
                return false;
            }
            IFeatureClass pFeatClass = null;
            layerFailed = false;

            // lstCheckClass and lstFeatureClass hold the same number of entries, so either count
            // bounds the loop. TotalCount adds each layer's full feature count, whether or not its
            // check succeeded.
            for (int i = 0; i < lstCheckClass.Count; i++)
            {
                pFeatClass = lstFeatureClass[i];
                CheckLayer(pFeatClass, errorHs);
                this.TotalCount += pFeatClass.FeatureCount(null);
            }
            return !layerFailed;
        }

        public void CheckLayer(IFeatureClass featClass,System.Collections.Hashtable errorHs)
        {  
            try
            {
                // The scratch workspace is TempWks.mdb in the TempWks subfolder of the task
                // folder. An existing one is reopened; otherwise it is created.
                IWorkspaceFactory workspaceFactory = new AccessWorkspaceFactoryClass();      
                string strFolder = ApplicationUtility.CurrentRuntime.CurrentTask.GetTaskFolder()+"\\TempWks";
                if (!System.IO.File.Exists(strFolder))
                {
                    System.IO.Directory.CreateDirectory(strFolder);
                }
                IWorkspace workspace;
                if (System.IO.File.Exists(strFolder + "\\TempWks.mdb"))
                {
                    workspace = workspaceFactory.OpenFromFile(strFolder + "\\TempWks.mdb", 0);
                }
                else
                {
                    IWorkspaceName workspaceName = workspaceFactory.Create(strFolder, "TempWks.mdb", null, 0);
                    IName name = (IName)workspaceName;
                    workspace = (IWorkspace)name.Open();
                }
                Geoprocessor gp = new Geoprocessor();
                // OverwriteOutput lets every layer write to the same outTable, replacing the
                // previous layer's rows.
                gp.OverwriteOutput = true;

                CheckGeometry cg = new CheckGeometry();
                string strOutPut = "outTable";

                IWorkspace inWS = ((IDataset)featClass).Workspace;
                // The input is addressed by its workspace path plus the dataset name.
                string datasetName2 = inWS.PathName + @"\" + ((IDataset)featClass).Name;
                cg.in_features = datasetName2;
                cg.out_table = workspace.PathName + @"\" + strOutPut;

                gp.Execute(cg, null);

                bool hasError = false;
                string ss = string.Empty;
                // If any tool message contains ERROR, in any letter case, the table is not read.
                // The layer then adds no errors and is not marked as failed.
                for (int j = 0; j < gp.MessageCount; j++)
                {
                    ss = gp.GetMessage(j);
                    if (ss.ToUpper().IndexOf("ERROR") >= 0)
                    {
                        hasError = true;
                        break;
                    }
                }
                if (!hasError)
                {
                    ITable pPointTable = ((IFeatureWorkspace)workspace).OpenTable("outTable");
                    ICursor pPointCursor = pPointTable.Search(null, false);
                    IRow pPointRow = pPointCursor.NextRow();
                    while (pPointRow != null)
                    {
                        // FEATURE_ID holds the object ID of the flagged feature. It fills both
                        // OIDs and fetches the feature stored in Tag and ExtendedAttribute.
                        int iIBaseFIDField = pPointRow.Fields.FindField("FEATURE_ID");
                        int iIBaseErrorField = pPointRow.Fields.FindField("PROBLEM");
                        IFeature pFeature = featClass.GetFeature(Convert.ToInt32(pPointRow.get_Value(iIBaseFIDField)));
                        CheckError error = new CheckError();
                        error.ErrorFeatureOID = Convert.ToInt32(pPointRow.get_Value(iIBaseFIDField));
                        error.ErrorOldOID = Convert.ToInt32(pPointRow.get_Value(iIBaseFIDField));
                        object problem = pPointRow.get_Value(iIBaseErrorField);
                        // Example: a row with PROBLEM "self intersections" for feature 12 gives a
                        // description naming feature 12 with the mapped text for that problem.
                        error.ErrorDescription = string.Format("要素{0}存在" + Convert.ToString(errorHs[problem] ?? problem) + "错误。", Convert.ToInt32(pPointRow.get_Value(iIBaseFIDField)));
                        error.Tag = pFeature;
                        error.ExtendedAttribute = pFeature;
                        error.LayerName = ((IDataset)featClass).Name;
                        error.Rule = this;
                        this.results.Add(error);
                        pPointRow = pPointCursor.NextRow();
                    }
                    if (System.Runtime.InteropServices.Marshal.IsComObject(pPointCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pPointCursor);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in the tool or while opening the workspace, marks the run
                // as failed. Execute still goes on to the next layer.
                LogHelper.Error.Append(ex); 
                layerFailed = true;
            }
        }
    }
}
