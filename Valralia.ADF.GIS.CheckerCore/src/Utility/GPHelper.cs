/*
 * Wraps geoprocessing tools (Clip, Erase, Union, FeatureClassToFeatureClass, TableToTable,
 * RepairGeometry) in static calls and manages a personal geodatabase used as scratch space. Each
 * tool wrapper creates its own Geoprocessor with overwrite turned on and builds the output path
 * from the workspace's PathName. It runs the tool, then reopens the result by name through
 * IFeatureWorkspace. These wrappers never throw: an exception is logged and null is returned, so
 * callers must check for null. GetTempWorkspace creates the task's scratch database on demand from
 * a template, while ClearTempPGDB deletes feature classes from a temp.mdb in the startup folder
 * and compacts it.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public class GPHelper
    {
        /// <summary>
        /// 图形裁切
        /// </summary>
        /// <param name="inputFeatureClass">被裁切图层</param>
        /// <param name="clipFeatureClass">范围图层</param>
        /// <param name="outWorkspace">输出工作空间</param>
        /// <param name="outName">输出图形</param> 
        /// <param name="tolerance">容差</param> 
        public static IFeatureClass GPClip(IFeatureClass inputFeatureClass, IFeatureClass clipFeatureClass, IWorkspace outWorkspace, string outName, double tolerance)
        {
            IFeatureClass pFeatureClass = null;
            try
            {
                Geoprocessor gp = new Geoprocessor();
                // Lets the tool replace an existing dataset of the same name instead of failing,
                // so repeated runs with the same outName reuse that name.
                gp.OverwriteOutput = true;
                string outFname;
                // For a workspace whose PathName is P and an outName of N, the tool writes to P\N,
                // and the same N is used to reopen the result below.
                outFname = outWorkspace.PathName + @"\" + outName;
                Clip pClip = new Clip();
                pClip.in_features = inputFeatureClass;
                pClip.clip_features = clipFeatureClass;
                pClip.cluster_tolerance = tolerance;
                pClip.out_feature_class = outFname;
                // Runs synchronously; a tool failure surfaces as an exception that is caught
                // below.
                gp.Execute(pClip, null);
                // The workspace must implement IFeatureWorkspace; otherwise the cast throws, the
                // error is logged and the method returns null.
                pFeatureClass = ((IFeatureWorkspace)outWorkspace).OpenFeatureClass(outName);
                return pFeatureClass;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                // A null result covers every failure, whether the tool failed, the output could
                // not be opened or the cast was invalid.
                return null;
            }
        }

        /// <summary>
        /// 矢量数据转换
        /// </summary>
        /// <param name="inputFeatureClass">输入图层</param>
        /// <param name="whereClause">属性字段过滤条件</param>
        /// <param name="outWorkspace">输出工作空间</param>
        /// <param name="outName">输出图形</param>
        public static IFeatureClass GPFeatureClassToFeatureClass(IFeatureClass inputFeatureClass, string whereClause, IWorkspace outWorkspace, string outName)
        {
            IFeatureClass pFeatureClass = null;
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                FeatureClassToFeatureClass pToFeatureClass = new FeatureClassToFeatureClass();
                pToFeatureClass.in_features = inputFeatureClass;
                // Unlike Clip and Erase, this tool takes the output folder and name as separate
                // parameters, and whereClause filters which features are copied.
                pToFeatureClass.out_path = outWorkspace.PathName;
                pToFeatureClass.out_name = outName;
                pToFeatureClass.where_clause = whereClause;
                gp.Execute(pToFeatureClass, null);
                pFeatureClass = ((IFeatureWorkspace)outWorkspace).OpenFeatureClass(outName);
                return pFeatureClass;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 属性表转换
        /// </summary>
        /// <param name="inputTable">原始属性表</param>
        /// <param name="whereClause">属性字段过滤条件</param>
        /// <param name="outWorkspace">输出工作空间</param>
        /// <param name="outName">输出图形</param>
        public static ITable GPTableToTable(ITable inputTable, string whereClause, IWorkspace outWorkspace, string outName)
        {
            ITable pTable = null;
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                TableToTable pToTable = new TableToTable();
                pToTable.in_rows = inputTable;
                pToTable.out_path = outWorkspace.PathName;
                pToTable.out_name = outName;
                pToTable.where_clause = whereClause;
                gp.Execute(pToTable, null);
                // The table is opened through IFeatureWorkspace even though it is not a feature
                // class, so the output workspace must still support that interface.
                pTable = ((IFeatureWorkspace)outWorkspace).OpenTable(outName);
                return pTable;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 图形擦除
        /// </summary>
        public static IFeatureClass GPErase(IFeatureClass inputFeatureClass, IFeatureClass eraseFeatureClass, IWorkspace outWorkspace, string outName, double tolerance)
        {
            IFeatureClass pFeatureClass = null;
            try
            {
                // Blocks the calling thread for two seconds before the tool runs.
                Thread.Sleep(2000);
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                string outFname;
                outFname = outWorkspace.PathName + @"\" + outName;
                Erase pErase = new Erase();
                pErase.in_features = inputFeatureClass;
                pErase.erase_features = eraseFeatureClass;
                pErase.cluster_tolerance = tolerance;
                pErase.out_feature_class = outFname;
                gp.Execute(pErase, null);
                pFeatureClass = ((IFeatureWorkspace)outWorkspace).OpenFeatureClass(outName);
                return pFeatureClass;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }

        }

        /// <summary>
        /// 图形叠合
        /// </summary>
        public static IFeatureClass GPUnionFeatureClass(IFeatureClass srcFeatureClass, IFeatureClass targetFeatureClass, IWorkspace outWorkspace, string featName, double tolerance)
        {
            IFeatureClass pFeatureClass = null;
            try
            {
                // Blocks the calling thread for three seconds before the tool runs.
                Thread.Sleep(3000);
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                IDataset pCurrentDataset = srcFeatureClass as IDataset;
                string curFullPath = pCurrentDataset.Workspace.PathName;
                // A class stored inside a feature dataset needs that dataset's name as an extra
                // path segment, so a class C in dataset D of workspace W becomes W\D\C.
                if (srcFeatureClass.FeatureDataset != null)
                {
                    curFullPath = Path.Combine(curFullPath, srcFeatureClass.FeatureDataset.Name);
                }
                string srcFullName = Path.Combine(curFullPath, ((IDataset)srcFeatureClass).Name);
                IDataset pTargetDataset = targetFeatureClass as IDataset;
                string targetFullPath = pTargetDataset.Workspace.PathName;
                if (targetFeatureClass.FeatureDataset != null)
                {
                    targetFullPath = Path.Combine(targetFullPath, targetFeatureClass.FeatureDataset.Name);
                }
                string tarFullName = Path.Combine(targetFullPath, ((IDataset)targetFeatureClass).Name);

                string outPath = outWorkspace.PathName;
                string outFullName = string.Format(@"{0}\{1}", outPath, featName);
                // The two inputs are passed as one string in which each quoted full path is
                // separated by a semicolon, for example "W\A";"W\B".
                Union pUnion = new Union(string.Format(@"""{0}"";""{1}""", srcFullName, tarFullName), outFullName);
                pUnion.cluster_tolerance = tolerance;
                // ALL keeps every attribute field from both inputs on the union output.
                pUnion.join_attributes = "ALL";
                gp.Execute(pUnion, null);
                for (int n = 0; n < gp.MessageCount; n++)
                {
                    gp.GetMessage(n);
                }
                pFeatureClass = ((IFeatureWorkspace)outWorkspace).OpenFeatureClass(featName);
                return pFeatureClass;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取临时空间数据库
        /// </summary>
        public static IWorkspace GetTempWorkspace()
        {
            // For a task named T with data path R, this gives R\质检任务_T\temp.mdb; this method has
            // no try/catch, so a missing folder or template throws to the caller.
            string path = ApplicationUtility.CurrentRuntime.CurrentTask.DataSourcePath + "\\质检任务_" + ApplicationUtility.CurrentRuntime.CurrentTask.Name + "\\temp.mdb";
            if (!File.Exists(path))
            {
                string templatePath = Application.StartupPath + "\\Template\\temp.mdb";
                // Runs only when the file is absent, copying the empty template shipped under the
                // startup folder's Template directory.
                File.Copy(templatePath, path, true);
            }
            return WorkspaceUtil.OpenPGDB(path);
        }

        /// <summary>
        /// 清空临时空间数据库
        /// </summary>
        public static void ClearTempPGDB()
        {
            try
            {
                // This is the temp.mdb in the application folder, not the per-task file returned
                // by GetTempWorkspace.
                string tempPgdbFileName = Application.StartupPath + @"\temp.mdb";
                if (!File.Exists(tempPgdbFileName))
                {
                    return;
                }
                IWorkspace pTempWs = WorkspaceUtil.OpenPGDB(tempPgdbFileName);

                IWorkspaceEdit pTempWsEdit = pTempWs as IWorkspaceEdit;
                if (pTempWsEdit.IsBeingEdited())
                {
                    // Open edits are saved and the session is ended before any datasets are
                    // deleted.
                    pTempWsEdit.StopEditing(true);

                }
                IFeatureWorkspace pFeatureWs = pTempWs as IFeatureWorkspace;
                IEnumDatasetName pEnumDatasetName = pTempWs.get_DatasetNames(esriDatasetType.esriDTFeatureClass);
                IDatasetName pDatasetName = null;
                // Only feature classes are enumerated, so tables left in the database are kept; a
                // class that reports CanDelete as false is skipped.
                while ((pDatasetName = pEnumDatasetName.Next()) != null)
                {
                    if (pDatasetName.Type == esriDatasetType.esriDTFeatureClass)
                    {

                        // Waits one second before opening each feature class.
                        Thread.Sleep(1000);
                        IFeatureClass pFeatureClass = pFeatureWs.OpenFeatureClass(pDatasetName.Name);
                        IDataset pDataset = pFeatureClass as IDataset;
                        if (pDataset.CanDelete())
                        {
                            pDataset.Delete();
                        }
                    }
                }
                // Compaction and the COM releases come after the loop, so an exception partway
                // through skips them and leaves the remaining classes in place.
                CompactMdb(pTempWs);
                ComReleaser.ReleaseCOMObject(pEnumDatasetName);
                ComReleaser.ReleaseCOMObject(pFeatureWs);
                ComReleaser.ReleaseCOMObject(pTempWs);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 修复要素几何
        /// </summary>
        /// <param name="pFeatureClass">要素层</param>
        public static void RepairFeaturesGeometry(IFeatureClass pFeatureClass)
        {
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                RepairGeometry pRepairgometry = new RepairGeometry();
                pRepairgometry.in_features = pFeatureClass;
                // Changes the geometries of the input class in place; no output is produced and
                // failures are only logged.
                gp.Execute(pRepairgometry, null);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 压缩(庞大的Access数据库)
        /// </summary>
        public static void CompactMdb(IWorkspace pws)
        {
            try
            {
                // Workspaces that do not support IDatabaseCompact, or that report they cannot be
                // compacted, are left untouched.
                IDatabaseCompact pDatabaseCompact = pws as IDatabaseCompact;
                if (pDatabaseCompact != null && pDatabaseCompact.CanCompact())
                {
                    pDatabaseCompact.Compact();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
    }

}
