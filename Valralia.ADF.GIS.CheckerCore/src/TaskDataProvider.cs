/*
 * Copies the layers and tables named in SrcFcList from SourceWorkspace into the task's
 * topology.gdb, creates the feature dataset they go into, and can also write a DataTable out as a
 * geodatabase table. Callers set SourceWorkspace, SrcFcList and SpatialR before calling a copy
 * method. Each copy method opens the target at TargetPersonalGDB or creates it, and records it on
 * CurrentTask.TopoWorkspace. It then creates the dataset named "dataset" and copies one entry at a
 * time through a DataTransfer, whose progress is relayed through this class's events.
 * InitTopoWorkspace prepares TopologyTemp.gdb instead, with a dataset named and referenced after
 * the first check class that has source data.
 */
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Core;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.esriSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// The field targetWorkspace is overwritten by every method that opens or creates a target, so
    /// it holds whatever workspace the most recent call produced.
    /// </summary>
    public class TaskDataProvider
    {
        #region 事件
        /// <summary>
        /// Raised after each layer or table is copied, with the TransferResult text. TraceHandler
        /// also receives that text, whether or not anyone subscribes.
        /// </summary>
        public event LogResultEventHanler OnLogResult;
        /// <summary>
        /// Relayed from the DataTransfer's position events while features or rows of one entry are
        /// copied.
        /// </summary>
        public event ProgressEventHandler OnProgressPositionChange;
        /// <summary>
        /// Relayed from the DataTransfer's count events, giving the number of items in the entry
        /// currently being copied.
        /// </summary>
        public event ProgressEventHandler OnProgressCountChange;
        /// <summary>
        /// Raised before each entry with a label and the zero-based index of that entry in
        /// SrcFcList.
        /// </summary>
        public event LayerProgressEventHandler OnLayerChange;
        /// <summary>
        /// Raised once per copy run, with the total number of entries in SrcFcList, before any
        /// entry is processed.
        /// </summary>
        public event LayerProgressEventHandler OnLayerCountChange;
        #endregion

        #region 数据提取相关

        /// <summary>
        /// Spatial reference for the feature dataset that CreateTopoDataset(IFeatureWorkspace, ...)
        /// creates. Set it before calling the copy methods.
        /// </summary>
        private ISpatialReference _spatialR;
        public ISpatialReference SpatialR
        {
            get { return _spatialR; }
            set { _spatialR = value; }
        }

        private CheckTask currentTask;

        public CheckTask CurrentTask
        {
            get { return currentTask; }
            set { currentTask = value; }
        }

        /// <summary>
        /// Names of the source layers or tables to copy. The vector copy methods and
        /// CopyTaskTablesData both read this list, and each of them reads Count before any null
        /// check, so it must be set first.
        /// </summary>
        private List<string> _srcFcList;

        public List<string> SrcFcList
        {
            get { return _srcFcList; }
            set { _srcFcList = value; }
        }

        /// <summary>
        /// Workspace that entries are read from. Each copy method returns false at once when it is
        /// null.
        /// </summary>
        private IWorkspace sourceWorkspace;

        public IWorkspace SourceWorkspace
        {
            get { return sourceWorkspace; }
            set { sourceWorkspace = value; }
        }

        /// <summary>
        /// Full path of the target geodatabase, fixed by the constructor to topology.gdb inside the
        /// task folder.
        /// </summary>
        private string targetPersonalGDB;

        public string TargetPersonalGDB
        {
            get { return targetPersonalGDB; }
            set { targetPersonalGDB = value; }
        }

        private IWorkspace targetWorkspace;

        /// <summary>
        /// Passed as the configuration keyword to every CreateFeatureClass and CreateTable call. It
        /// starts as an empty string and nothing here changes it.
        /// </summary>
        private string configWord = "";
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="task"></param>
        public TaskDataProvider(CheckTask task)
        {
            // For example, a task folder "T" gives the target path "T\topology.gdb".
            currentTask = task;
            targetPersonalGDB = Path.Combine(task.taskFolder, "topology.gdb");
        }
        #endregion


        #region 通用方法
        /// <summary>
        /// 从Access数据源中获取一个FeatureClass
        /// </summary>
        /// <param name="pWorkspace">工作空间</param>
        /// <param name="name">图层名</param>
        /// <returns></returns>
        private IFeatureClass GetSourceFeatureClass(IWorkspace pWorkspace, string name)
        {
            // Any exception is logged and turns into a null return, so callers only need to check
            // for null. This includes a workspace that is not a feature workspace, which leaves
            // pFWS null.
            IFeatureWorkspace pFWS = pWorkspace as IFeatureWorkspace;

            try
            {
                return pFWS.OpenFeatureClass(name);
            }
            catch (Exception ex)
            {
                TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }

        /// <summary>
        /// 从Access数据源中获取一个表格Table
        /// </summary>
        /// <param name="pWorkspace">工作空间</param>
        /// <param name="name">表格名</param>
        /// <returns></returns>
        private ITable GetSourceTable(IWorkspace pWorkspace, string name)
        {
            IFeatureWorkspace pFWS = pWorkspace as IFeatureWorkspace;

            try
            {
                ITable pTable = null;
                // The extension test is case-insensitive because of ToUpper, so ".mdb" and ".MDB"
                // both go through the Access helper. Every other workspace is opened by name
                // through the feature workspace.
                if (pWorkspace.PathName.ToUpper().EndsWith(".MDB"))
                {
                    pTable = FeatureClassUtil.get_Table_Access(pWorkspace.PathName, name);
                }
                else
                {
                    // The name is trimmed only on this branch. The Access branch receives it
                    // exactly as passed.
                    pTable = pFWS.OpenTable(name.Trim());
                }
                return pTable;
            }
            catch (Exception ex)
            {
                TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }

        #endregion

        #region 拓扑检查相关方法
        /// <summary>
        /// 初始化拓扑检查中的工作空间、数据集
        /// </summary>
        /// <param name="topoDatasetName"></param>
        /// <returns></returns>
        public bool InitTopoWorkspace(ref string topoDatasetName)
        {
            // This path is built from the application's current runtime task, not from
            // currentTask. It is also a different database from TargetPersonalGDB, which the copy
            // methods use.
            string path = Path.Combine(ApplicationUtility.CurrentRuntime.CurrentTask.GetTaskFolder(), "TopologyTemp.gdb");

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // When opening returns null, the geodatabase is created in the same folder under the
            // same file name, and targetWorkspace is filled through the ref argument.
            targetWorkspace = DataTransferManger.OpenPersonalGDBWorkSpace(path);

            if (targetWorkspace == null)
            {
                DataTransferManger.CreatePersonalGDB(Path.GetDirectoryName(path), Path.GetFileName(path), ref targetWorkspace);
            }

            IFeatureWorkspace targetFeatureWorkspace = targetWorkspace as IFeatureWorkspace;

            if (targetFeatureWorkspace == null)
            {
                return false;
            }

            //获取检查对象中所有的图层
            List<CheckClass> lstCheckClass = GetAllCheckClass(currentTask);

            if (lstCheckClass.Count == 0)
            {
                // With no check classes there is nothing to base a dataset on, so the method
                // reports success and leaves topoDatasetName unchanged.
                return true;
            }
            CheckClass checkClass = null;
            try
            {
                //查找数据结构中首先具有数据源的图层为顶级图层
                for (int i = 0; i < lstCheckClass.Count; i++)
                {
                    // The loop stops at the first class whose GetSourceFeatureClass returns
                    // non-null. If no class has source data, checkClass keeps the last entry of
                    // the list.
                    checkClass = lstCheckClass[i];
                    if (checkClass.GetSourceFeatureClass() != null)
                    {
                        break;
                    }
                }

                //拓扑检查中，数据集名称应为与模板数据集同一名称
                string sDatasetName = "dataset";

                //拓扑检查数据库中，应以第一个被检查的数据集作为第一个创建的数据集。
                if (!CreateTopoDataset(checkClass, targetFeatureWorkspace, ref sDatasetName))
                {
                    return false;
                }

                // topoDatasetName is only written on success, so callers keep their prior value on
                // every false return.
                topoDatasetName = sDatasetName;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 拷贝数据
        /// </summary>
        /// <returns></returns>
        public bool CopyTaskVecotrData()
        {
            // Every copy method starts with these guards and then runs the same open-or-create
            // sequence on the target.
            if (SourceWorkspace == null || string.IsNullOrEmpty(targetPersonalGDB))
            {
                return false;
            }
            targetWorkspace = DataTransferManger.OpenFileGDBWorkSpace(targetPersonalGDB);

            if (targetWorkspace == null)
            {
                DataTransferManger.CreatePersonalGDB(Path.GetDirectoryName(targetPersonalGDB), Path.GetFileName(targetPersonalGDB), ref targetWorkspace);
            }

            IFeatureWorkspace targetFeatureWorkspace = targetWorkspace as IFeatureWorkspace;

            if (targetFeatureWorkspace == null)
            {
                return false;
            }
            // Published on the task so that later steps can reach the workspace the data is copied
            // into.
            currentTask.TopoWorkspace = targetFeatureWorkspace as IWorkspace;
            IFeatureClass pSrcFC = null;
            IFeatureClass pTargetFC = null;

            DataTransfer transfer = new DataTransfer();
            // The DataTransfer's progress and error events are routed to the private handlers
            // below, which forward progress to this class's events.
            transfer.IsModifyError = false;
            transfer.OnProgressCountChange += new DataTransfer.ProgressEventHandler(transfer_OnProgressCountChange);
            transfer.OnProgressPositionChange += new DataTransfer.ProgressEventHandler(transfer_OnProgressPositionChange);
            transfer.OnCopyError += new DataTransfer.CopyErrorEventHandler(transfer_OnCopyError);

            TransferResult pResult = null;

            if (OnLayerCountChange != null)
            {
                OnLayerCountChange("数据导入总进度", _srcFcList.Count);
            }

            try
            {
                //先检查目标工作空间中是否有数据集，如果没有，则创建。
                string sDatasetName = string.Empty;
                // The dataset name comes back as "dataset", and every feature class in this run is
                // created inside it. If the dataset cannot be created, nothing is copied and the
                // method returns false.
                if (!CreateTopoDataset(targetFeatureWorkspace, ref sDatasetName))
                {
                    return false;
                }
                // A null filter is handed to CopyFeatures for every layer. No filter is built
                // here.
                ISpatialFilter pSpatialFilter = null;
                for (int i = 0; i < _srcFcList.Count; i++)
                {
                    try
                    {
                        string name = _srcFcList[i];
                        if (OnLayerChange != null)
                        {
                            // The index passed is the position in SrcFcList, so skipped layers
                            // still advance it.
                            OnLayerChange("当前图层进度:" + name, i);
                        }
                        //获取源FeatureClass
                        pSrcFC = GetSourceFeatureClass(sourceWorkspace, name);

                        // A layer that cannot be opened in the source is logged and skipped, and
                        // the loop moves on.
                        if (pSrcFC == null)
                        {
                            TraceHandler.AddDebugMsg("初始化检查数据时拷贝要素图层：" + name + "失败！原因：读取源数据失败！");
                            continue;
                        }

                        // Keeps the first run of a letter followed by one or more letters or
                        // digits. For example, "DLTB_1" becomes "DLTB". A name with no such run,
                        // such as "A", yields an empty string.
                        name = Regex.Match(name, "[a-zA-Z][a-zA-Z0-9]+").Value;

                        //创建目标数据FeatureClass 要素和 表格 一块导入
                        pTargetFC = DataTransferManger.CreateFeatureClass(ref pSrcFC, ref targetFeatureWorkspace,
                                                                sDatasetName, name, configWord);

                        // When creation returns null, a class with that name already present in
                        // the target is opened instead. The layer is skipped only if that also
                        // fails.
                        if (pTargetFC == null)
                        {
                            pTargetFC = GetSourceFeatureClass(targetFeatureWorkspace as IWorkspace, name);
                        }
                        if (pTargetFC == null)
                        {
                            TraceHandler.AddDebugMsg("初始化拓扑检查数据时拷贝要素图层：" + name + "失败！原因：创建图层失败！");
                            continue;
                        }

                        //拷贝要素数据
                        transfer.CopyFeatures(pSrcFC, pTargetFC, pSpatialFilter, false, out pResult);


                        if (OnLogResult != null)
                        {
                            OnLogResult(pResult.ToString());
                        }
                        TraceHandler.AddDebugMsg(pResult.ToString());

                        // Pumps pending Windows messages between layers, so a UI thread running
                        // this loop can repaint and show progress.
                        Application.DoEvents();
                    }
                    catch (Exception)
                    {
                        TraceHandler.AddDebugMsg("初始化拓扑检查数据时拷贝要素图层：" + _srcFcList[i] + "失败！原因：创建图层失败！");
                    }
                }


            }
            catch (Exception ex)
            {
                TraceHandler.AddErrorMsg(ex);
            }

            // Returns true whenever the dataset step succeeded, however many layers were skipped
            // or failed.
            return true;
        }

        /// <summary>
        /// Same flow as CopyTaskVecotrData. The only difference is that some target class names are
        /// mapped before creation, as described at the name mapping below.
        /// </summary>
        public bool CopyTaskVecotrDataEx()
        {
            if (SourceWorkspace == null || string.IsNullOrEmpty(targetPersonalGDB))
            {
                return false;
            }
            targetWorkspace = DataTransferManger.OpenFileGDBWorkSpace(targetPersonalGDB);

            if (targetWorkspace == null)
            {
                DataTransferManger.CreatePersonalGDB(Path.GetDirectoryName(targetPersonalGDB), Path.GetFileName(targetPersonalGDB), ref targetWorkspace);
            }

            IFeatureWorkspace targetFeatureWorkspace = targetWorkspace as IFeatureWorkspace;

            if (targetFeatureWorkspace == null)
            {
                return false;
            }
            currentTask.TopoWorkspace = targetFeatureWorkspace as IWorkspace;
            IFeatureClass pSrcFC = null;
            IFeatureClass pTargetFC = null;

            DataTransfer transfer = new DataTransfer();
            transfer.IsModifyError = false;
            transfer.OnProgressCountChange += new DataTransfer.ProgressEventHandler(transfer_OnProgressCountChange);
            transfer.OnProgressPositionChange += new DataTransfer.ProgressEventHandler(transfer_OnProgressPositionChange);
            transfer.OnCopyError += new DataTransfer.CopyErrorEventHandler(transfer_OnCopyError);

            TransferResult pResult = null;

            if (OnLayerCountChange != null)
            {
                OnLayerCountChange("数据导入总进度", _srcFcList.Count);
            }

            try
            {
                //先检查目标工作空间中是否有数据集，如果没有，则创建。
                string sDatasetName = string.Empty;
                if (!CreateTopoDataset(targetFeatureWorkspace, ref sDatasetName))
                {
                    return false;
                }
                ISpatialFilter pSpatialFilter = null;
                for (int i = 0; i < _srcFcList.Count; i++)
                {
                    try
                    {
                        string name = _srcFcList[i];
                        if (OnLayerChange != null)
                        {
                            OnLayerChange("当前图层进度:" + name, i);
                        }
                        //获取源FeatureClass
                        pSrcFC = GetSourceFeatureClass(sourceWorkspace, name);

                        if (pSrcFC == null)
                        {
                            TraceHandler.AddDebugMsg("初始化检查数据时拷贝要素图层：" + name + "失败！原因：读取源数据失败！");
                            continue;
                        }

                        name = Regex.Match(name, "[a-zA-Z][a-zA-Z0-9]+").Value;

                        #region 移除关联时需要
                        string strName = string.Empty;
                        // Comparison is case-insensitive via ToUpper. For example, "xzq" becomes
                        // "XZQGJ", "DLTB" becomes "DLTBGJ", and "Lxdw" becomes "LXDW". Every
                        // target name from this method is therefore upper case.
                        if (name.ToUpper() == "XZQ")
                        {
                            strName = "XZQGJ";
                        }
                        else if (name.ToUpper() == "DLTB")
                        {
                            strName = "DLTBGJ";
                        }
                        else
                        {
                            strName = name.ToUpper();
                        }
                        #endregion

                        //创建目标数据FeatureClass 要素和 表格 一块导入
                        pTargetFC = DataTransferManger.CreateFeatureClass(ref pSrcFC, ref targetFeatureWorkspace,
                                                                sDatasetName, strName, configWord);

                        if (pTargetFC == null)
                        {
                            // The fallback looks up the mapped name, so an existing "DLTBGJ" class
                            // is reused when creating it returns null.
                            pTargetFC = GetSourceFeatureClass(targetFeatureWorkspace as IWorkspace, strName);
                        }
                        if (pTargetFC == null)
                        {
                            TraceHandler.AddDebugMsg("初始化拓扑检查数据时拷贝要素图层：" + strName + "失败！原因：创建图层失败！");
                            continue;
                        }

                        //拷贝要素数据
                        transfer.CopyFeatures(pSrcFC, pTargetFC, pSpatialFilter, false, out pResult);


                        if (OnLogResult != null)
                        {
                            OnLogResult(pResult.ToString());
                        }
                        TraceHandler.AddDebugMsg(pResult.ToString());

                        Application.DoEvents();
                    }
                    catch (Exception)
                    {
                        TraceHandler.AddDebugMsg("初始化拓扑检查数据时拷贝要素图层：" + _srcFcList[i] + "失败！原因：创建图层失败！");
                    }
                }


            }
            catch (Exception ex)
            {
                TraceHandler.AddErrorMsg(ex);
            }

            return true;
        }

        /// <summary>
        /// Copies attribute tables rather than feature classes. It reads the same SrcFcList and
        /// creates each table directly in the workspace, because no feature dataset is created
        /// here.
        /// </summary>
        public bool CopyTaskTablesData()
        {
            if (SourceWorkspace == null || string.IsNullOrEmpty(targetPersonalGDB))
            {
                return false;
            }

            targetWorkspace = DataTransferManger.OpenFileGDBWorkSpace(targetPersonalGDB);

            if (targetWorkspace == null)
            {
                DataTransferManger.CreatePersonalGDB(Path.GetDirectoryName(targetPersonalGDB), Path.GetFileName(targetPersonalGDB), ref targetWorkspace);
            }

            IFeatureWorkspace targetFeatureWorkspace = targetWorkspace as IFeatureWorkspace;

            if (targetFeatureWorkspace == null)
            {
                return false;
            }
            currentTask.TopoWorkspace = targetFeatureWorkspace as IWorkspace;
            ITable pSrcTable = null;
            ITable pTargetTable = null;

            DataTransfer transfer = new DataTransfer();
            transfer.IsModifyError = false;
            transfer.OnProgressCountChange += new DataTransfer.ProgressEventHandler(transfer_OnProgressCountChange);
            transfer.OnProgressPositionChange += new DataTransfer.ProgressEventHandler(transfer_OnProgressPositionChange);
            transfer.OnCopyError += new DataTransfer.CopyErrorEventHandler(transfer_OnCopyError);
            TransferResult pResult = null;

            if (OnLayerCountChange != null)
            {
                OnLayerCountChange("数据导入总进度", _srcFcList.Count);
            }

            try
            {
                //处理表格数据
                for (int i = 0; i < _srcFcList.Count; i++)
                {
                    try
                    {
                        string name = _srcFcList[i];

                        if (OnLayerChange != null)
                        {
                            OnLayerChange("当前表格进度:" + name, i);
                        }

                        // For a source whose path ends in .MDB, the table is read through the
                        // Access helper; otherwise it is opened by trimmed name.
                        pSrcTable = GetSourceTable(sourceWorkspace, name);

                        if (pSrcTable == null)
                        {
                            TraceHandler.AddDebugMsg("初始化检查数据时拷贝要素表格：" + name + "失败！原因：读取源数据失败！");
                            continue;
                        }

                        //创建目标数据FeatureClass 要素和 表格 一块导入
                        name = Regex.Match(name, "[a-zA-Z][a-zA-Z0-9]+").Value;
                        pTargetTable = DataTransferManger.CreateTable(ref pSrcTable, ref targetFeatureWorkspace, name, configWord);

                        if (pTargetTable == null)
                        {
                            // The target path ends in .gdb, so this fallback always takes the
                            // OpenTable branch of GetSourceTable.
                            pTargetTable = GetSourceTable(targetFeatureWorkspace as IWorkspace, name);
                        }
                        if (pTargetTable == null)
                        {
                            TraceHandler.AddDebugMsg("导入表格：" + name + "失败！原因：创建表格失败！");
                            continue;
                        }

                        //转换行数据
                        transfer.CopyRows(pSrcTable, pTargetTable, out pResult);


                        if (OnLogResult != null)
                        {
                            OnLogResult(pResult.ToString());
                        }
                        TraceHandler.AddDebugMsg(pResult.ToString());

                        Application.DoEvents();
                    }
                    catch (Exception)
                    {
                        TraceHandler.AddDebugMsg("导入表格：" + _srcFcList[i] + "失败！原因：创建表格失败！");
                    }
                }
            }
            catch (Exception ex)
            {
                TraceHandler.AddErrorMsg(ex);
            }


            return true;
        }

        /// <summary>
        /// 拷贝数据
        /// </summary>
        /// <returns></returns>
        public bool CopyExtendData()
        {
            if (SourceWorkspace == null || string.IsNullOrEmpty(targetPersonalGDB))
            {
                return false;
            }
            targetWorkspace = DataTransferManger.OpenFileGDBWorkSpace(targetPersonalGDB);

            if (targetWorkspace == null)
            {
                DataTransferManger.CreatePersonalGDB(Path.GetDirectoryName(targetPersonalGDB), Path.GetFileName(targetPersonalGDB), ref targetWorkspace);
            }

            IFeatureWorkspace targetFeatureWorkspace = targetWorkspace as IFeatureWorkspace;

            if (targetFeatureWorkspace == null)
            {
                return false;
            }
            currentTask.TopoWorkspace = targetFeatureWorkspace as IWorkspace;
            IFeatureClass pSrcFC = null;
            IFeatureClass pTargetFC = null;

            DataTransfer transfer = new DataTransfer();
            transfer.IsModifyError = false;
            transfer.OnProgressCountChange += new DataTransfer.ProgressEventHandler(transfer_OnProgressCountChange);
            transfer.OnProgressPositionChange += new DataTransfer.ProgressEventHandler(transfer_OnProgressPositionChange);
            transfer.OnCopyError += new DataTransfer.CopyErrorEventHandler(transfer_OnCopyError);

            TransferResult pResult = null;

            if (OnLayerCountChange != null)
            {
                OnLayerCountChange("数据导入总进度", _srcFcList.Count);
            }

            try
            {
                //先检查目标工作空间中是否有数据集，如果没有，则创建。
                string strDatasetName = string.Empty;
                if (!CreateTopoDataset(targetFeatureWorkspace, ref strDatasetName))
                {
                    return false;
                }
                ISpatialFilter pSpatialFilter = null;
                for (int i = 0; i < _srcFcList.Count; i++)
                {
                        string name = _srcFcList[i];
                        if (OnLayerChange != null)
                        {
                            OnLayerChange("当前图层进度:" + name, i);
                        }
                        //获取源FeatureClass
                        pSrcFC = GetSourceFeatureClass(sourceWorkspace, name);

                        if (pSrcFC == null)
                        {
                            TraceHandler.AddDebugMsg("初始化检查数据时拷贝要素图层：" + name + "失败！原因：读取源数据失败！");
                            continue;
                        }

                        name = Regex.Match(name, "[a-zA-Z][a-zA-Z0-9]+").Value;

                        //创建目标数据FeatureClass 要素和 表格 一块导入
                        pTargetFC = DataTransferManger.CreateFeatureClass(ref pSrcFC, ref targetFeatureWorkspace,
                                                                strDatasetName, name, configWord);

                        if (pTargetFC == null)
                        {
                            pTargetFC = GetSourceFeatureClass(targetFeatureWorkspace as IWorkspace, name);
                        }
                        if (pTargetFC == null)
                        {
                            TraceHandler.AddDebugMsg("初始化拓扑检查数据时拷贝要素图层：" + name + "失败！原因：创建图层失败！");
                            continue;
                        }

                        //拷贝要素数据
                        transfer.CopyFeatures(pSrcFC, pTargetFC, pSpatialFilter, false, out pResult);


                        if (OnLogResult != null)
                        {
                            OnLogResult(pResult.ToString());
                        }
                        TraceHandler.AddDebugMsg(pResult.ToString());

                        Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                TraceHandler.AddErrorMsg(ex);
            }

            return true;
        }
        private void transfer_OnCopyError(string strFCName, int OID, Exception ex)
        {
        }

        /// <summary>
        /// Passes the DataTransfer's position value straight on. Nothing happens when no one is
        /// subscribed.
        /// </summary>
        private void transfer_OnProgressPositionChange(int iValue)
        {
            if (OnProgressPositionChange != null)
            {
                OnProgressPositionChange(iValue);
            }
        }

        /// <summary>
        /// Passes the DataTransfer's count value straight on, with the same no-subscriber check.
        /// </summary>
        private void transfer_OnProgressCountChange(int iValue)
        {
            if (OnProgressCountChange != null)
            {
                OnProgressCountChange(iValue);
            }
        }

        /// <summary>
        /// 创建拓扑检查数据集
        /// </summary>
        /// <param name="targetFeatureWorkspace"></param>
        /// <param name="datasetName"></param>
        /// <returns></returns>
        private bool CreateTopoDataset(IFeatureWorkspace targetFeatureWorkspace, ref string datasetName)
        {
            //拓扑检查中，数据集名称应为与模板数据集同一名称
            datasetName = "dataset";

            IFeatureDataset pFds = DataTransferManger.CreateFeatureDataset(ref targetFeatureWorkspace, datasetName, _spatialR);
            // A null result from CreateFeatureDataset is treated as failure and logged as a debug
            // message. Callers then abandon the copy.
            if (pFds == null)
            {
                TraceHandler.AddDebugMsg("初始化检查数据时创建数据集：" + datasetName + "失败！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 按条件创建空间过滤器
        /// </summary>
        /// <param name="whereClause"></param>
        /// <returns></returns>
        private ISpatialFilter getSpatialFilter(string whereClause)
        {
            ISpatialFilter pSpatialFilter = new SpatialFilterClass();
            pSpatialFilter.WhereClause = whereClause;
            pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;

            return pSpatialFilter;
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// 创建拓扑检查数据集
        /// </summary>
        /// <param name="checkClass"></param>
        /// <param name="targetFeatureWorkspace"></param>
        /// <param name="datasetName"></param>
        /// <returns></returns>
        private bool CreateTopoDataset(CheckClass checkClass, IFeatureWorkspace targetFeatureWorkspace, ref string datasetName)
        {
            ISpatialReference spatialReference = null;
            // Fills the name from the class's check dataset, or uses "dataset", and takes the
            // spatial reference from the source feature class.
            GetTopoDatasetNameAndSpatial(checkClass, ref datasetName, ref spatialReference);

            // Later assignments win. The source's feature dataset reference beats
            // ApplicationUtility.CheckPrjInfo, which beats the source class's own reference. For
            // example, a standalone source class with CheckPrjInfo set gets CheckPrjInfo.
            if (ApplicationUtility.CheckPrjInfo != null)
            {
                spatialReference = ApplicationUtility.CheckPrjInfo;
            }

            // The source feature class is fetched again here. A class that belongs to no feature
            // dataset gives a null FeatureDataset, so the earlier choice stands.
            IFeatureClass sourceFeatureClass = checkClass.GetSourceFeatureClass();
            IGeoDataset featureDataset = sourceFeatureClass.FeatureDataset as IGeoDataset;
            if (featureDataset != null && featureDataset.SpatialReference != null)
            {
                spatialReference = featureDataset.SpatialReference;
            }

            IFeatureDataset pFds = DataTransferManger.CreateFeatureDataset(ref targetFeatureWorkspace, datasetName, spatialReference);
            if (pFds == null)
            {
                // Failures are logged under the check class name, not the dataset name.
                LogHelper.Error.Append("初始化拓扑检查数据时创建数据集：" + checkClass.Name + "失败！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 从数据结构中递归获得所有的图层
        /// </summary>
        /// <param name="Scheme"></param>
        /// <returns></returns>
        private List<CheckClass> GetAllCheckClass(CheckScheme Scheme)
        {
            List<CheckClass> lstCheckClass = new List<CheckClass>();

            for (int i = 0; i < Scheme.DataStruct.ChildItems.Count; i++)
            {
                object obj = Scheme.DataStruct.ChildItems[i];

                if (obj is CheckClass)
                {
                    lstCheckClass.Add(obj as CheckClass);
                }
                else if (obj is CheckDataset)
                {
                    CheckDataset ds = obj as CheckDataset;

                    for (int j = 0; j < ds.CheckClassList.Count; j++)
                    {
                        lstCheckClass.Add(ds.CheckClassList[j]);
                    }
                }
            }

            return lstCheckClass;
        }

        /// <summary>
        /// 从数据结构中递归获得所有的图层
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private List<CheckClass> GetAllCheckClass(CheckTask task)
        {
            List<CheckClass> lstCheckClass = new List<CheckClass>();

            for (int i = 0; i < (task.CurrentCheckObject.CheckObject as CheckDataStruct).ChildItems.Count; i++)
            {
                object obj = (task.CurrentCheckObject.CheckObject as CheckDataStruct).ChildItems[i];

                if (obj is CheckClass)
                {
                    lstCheckClass.Add(obj as CheckClass);
                }
                else if (obj is CheckDataset)
                {
                    CheckDataset ds = obj as CheckDataset;

                    for (int j = 0; j < ds.CheckClassList.Count; j++)
                    {
                        lstCheckClass.Add(ds.CheckClassList[j]);
                    }
                }
            }

            return lstCheckClass;
        }

        /// <summary>
        /// 获取图层出所在的数据集信息
        /// 1.若图层存在数据集的名称，则以图层所在数据集为结果
        /// 2.若图层不存在数据集的名称
        ///         2.1 若图层存在坐标系，则以图层为结果
        /// </summary>
        /// <param name="checkClass"></param>
        /// <param name="datasetName"></param>
        /// <param name="spatialReference"></param>
        private void GetTopoDatasetNameAndSpatial(CheckClass checkClass, ref string datasetName, ref ISpatialReference spatialReference)
        {
            // A check dataset with an empty name counts as no dataset, and the default name
            // "dataset" is used.
            if (checkClass.CheckDataset != null && checkClass.CheckDataset.Name != "")
            {
                datasetName = checkClass.CheckDataset.Name;
            }
            else
            {
                datasetName = "dataset";
            }

            IGeoDataset sourceFeatureClass = checkClass.GetSourceFeatureClass() as IGeoDataset;

            // When the class has no source feature class, or that class is not an IGeoDataset,
            // spatialReference keeps the value the caller passed in.
            if (sourceFeatureClass != null)
            {
                spatialReference = sourceFeatureClass.SpatialReference;
            }

        }
        #endregion

        /// <summary>
        /// Opens or creates the target geodatabase and makes sure the "dataset" feature dataset
        /// exists. Every failure, thrown or returned, ends the method silently.
        /// </summary>
        public void JBNT_TDLYZYTKZBB2Mdb(string excelpath,string tableBM)
        {
            try
            {
                targetWorkspace = DataTransferManger.OpenFileGDBWorkSpace(targetPersonalGDB);
                if (targetWorkspace == null)
                {
                    DataTransferManger.CreatePersonalGDB(Path.GetDirectoryName(targetPersonalGDB), Path.GetFileName(targetPersonalGDB), ref targetWorkspace);
                }
                IFeatureWorkspace pFW = targetWorkspace as IFeatureWorkspace;
                if (pFW == null)
                {
                    return;
                }
                string strDatasetName = string.Empty;
                if (!CreateTopoDataset(pFW, ref strDatasetName))
                {
                    return;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes every row of inDataTable whose first column is not DBNull into a new table named
        /// inITableName in the target geodatabase. All of this happens inside one edit session. It
        /// returns true once the rows are flushed and the edits saved, and false on any failure.
        /// </summary>
        public bool ConvDT_To_ITab(DataTable inDataTable, string inITableName)
        {
            IWorkspaceEdit pWSE = null;
            try
            {
                if (string.IsNullOrEmpty(targetPersonalGDB))
                {
                    return false;
                }
                targetWorkspace = DataTransferManger.OpenFileGDBWorkSpace(targetPersonalGDB);
                if (targetWorkspace == null)
                {
                    DataTransferManger.CreatePersonalGDB(Path.GetDirectoryName(targetPersonalGDB), Path.GetFileName(targetPersonalGDB), ref targetWorkspace);
                }

                IWorkspace pWS = targetWorkspace;
                pWSE = pWS as IWorkspaceEdit;
                // The edit session is started with undo enabled, and all schema and row changes
                // below happen inside one edit operation.
                pWSE.StartEditing(true);
                pWSE.StartEditOperation();

                IFields2 pFields = new FieldsClass();
                IFieldsEdit pFieldsEdit = pFields as IFieldsEdit;
                IField pField = new FieldClass();
                IFieldEdit pFieldEdit = pField as IFieldEdit;
                // The OID field is added first, so validated field i lines up with source field i,
                // offset by one against the DataTable columns.
                pFieldEdit.Name_2 = "OID";
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
                pFieldsEdit.AddField(pField);
                for (int i = 0; i <= inDataTable.Columns.Count - 1; i++)
                {
                    pField = new FieldClass();
                    pFieldEdit = pField as IFieldEdit;
                    pFieldEdit.Name_2 = inDataTable.Columns[i].ColumnName;
                    // Each column starts as a string field. Only Int32, String, Double, Decimal
                    // and DateTime columns change the type, with Decimal stored as Double; any
                    // other column type stays a string.
                    pFieldEdit.Type_2 = esriFieldType.esriFieldTypeString;

                    string strName = inDataTable.Columns[i].ColumnName.ToString();
                    string strDataType = inDataTable.Columns[i].DataType.ToString();
                    if (inDataTable.Columns[i].DataType.FullName.ToString() == "System.Int32")
                    {
                        pFieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
                    }
                    else if (inDataTable.Columns[i].DataType.FullName.ToString() == "System.String")
                    {
                        pFieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                    }
                    else if (inDataTable.Columns[i].DataType.FullName.ToString() == "System.Double")
                    {
                        pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    }
                    else if (inDataTable.Columns[i].DataType.FullName.ToString() == "System.Decimal")
                    {
                        pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    }
                    else if (inDataTable.Columns[i].DataType.FullName.ToString() == "System.DateTime")
                    {
                        pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDate;
                    }

                    pFieldsEdit.AddField(pField);
                }

                //如果存在，则删除
                IDataset pDS = null;
                IEnumDataset pEnumDS = null;
                // Any existing table whose name matches exactly, with case-sensitive comparison,
                // is deleted when the geodatabase allows it. The new table can then be created
                // under the same name.
                pEnumDS = pWS.get_Datasets(esriDatasetType.esriDTTable);
                pDS = pEnumDS.Next();
                while (pDS != null)
                {
                    if (pDS.Name == inITableName)
                    {
                        if (pDS.CanDelete())
                        {
                            pDS.Delete();
                        }
                    }
                    pDS = pEnumDS.Next();
                }

                string ObjectDBCLSID = "esriGeodatabase.Object";
                UID pUID = null;
                pUID = new UIDClass();
                pUID.Value = ObjectDBCLSID;

                IFieldChecker pFieldChecker = new FieldCheckerClass();
                IEnumFieldError pEnumFlderError = null;
                IFields ppFields = null;

                pFieldChecker.ValidateWorkspace = pWS;
                // The field checker may rename fields to suit the workspace. ppFields holds the
                // validated set that the table is created with.
                pFieldChecker.Validate(pFields, out pEnumFlderError, out ppFields);
                //Create the table
                ITable pTable = (pWS as IFeatureWorkspace).CreateTable(inITableName, ppFields, pUID, null, null);


                //遍历inITableName的字段  
                Dictionary<string, string> listFeild = new Dictionary<string, string>();
                // Maps each original field name to its validated name by position. A DataTable
                // column literally named "OID" would add a duplicate key, throw, and end in the
                // catch with false.
                for (int i = 0; i < ppFields.FieldCount; i++)
                {
                    string key = pFields.get_Field(i).Name;
                    string value = ppFields.get_Field(i).Name;
                    listFeild.Add(key, value);//临时库字段和Access源里的字段 两个dic
                }


                //add data to table
                ICursor pCursorInsert = null;
                IRowBuffer pRowBuffer = null;

                pRowBuffer = pTable.CreateRowBuffer();
                // The insert cursor is buffered, so rows may be held in memory until Flush further
                // down.
                pCursorInsert = pTable.Insert(true);

                DataColumn dCol = null;
                string strFieldName = null;
                DataRow dtRow = null;
                string strTempFieldName = string.Empty;
                for (int i = 0; i <= inDataTable.Rows.Count - 1; i++)
                {
                    dtRow = inDataTable.Rows[i];
                    // A row whose first column is DBNull is skipped completely and never inserted.
                    if (!Convert.IsDBNull(dtRow[0]))
                    {
                        foreach (DataColumn dtColumn in inDataTable.Columns)
                        {
                            dCol = dtColumn;
                            strFieldName = dCol.ColumnName.ToString();
                            string strDataType = dCol.DataType.ToString();
                            // Looks up the validated field name, because the target column may
                            // have been renamed during validation.
                            strTempFieldName = listFeild[strFieldName];
                            if (!Convert.IsDBNull(dtRow[strFieldName]))
                            {
                                pRowBuffer.set_Value(pRowBuffer.Fields.FindField(strTempFieldName), dtRow[strFieldName]);
                            }
                            else
                            {
                                // Null cells get a type default: 0 for Int32, Double and Decimal,
                                // the text "NA" for strings, and the current time for DateTime.
                                if (dCol.DataType.FullName.ToString() == "System.Int32")
                                {
                                    pRowBuffer.set_Value(pRowBuffer.Fields.FindField(strTempFieldName), Convert.ToInt32(0));
                                }
                                else if (dCol.DataType.FullName.ToString() == "System.String")
                                {
                                    pRowBuffer.set_Value(pRowBuffer.Fields.FindField(strTempFieldName), Convert.ToString("NA"));
                                }
                                else if (dCol.DataType.FullName.ToString() == "System.Double")
                                {
                                    pRowBuffer.set_Value(pRowBuffer.Fields.FindField(strTempFieldName), Convert.ToDouble(0));
                                }
                                else if (dCol.DataType.FullName.ToString() == "System.Decimal")
                                {
                                    pRowBuffer.set_Value(pRowBuffer.Fields.FindField(strTempFieldName), Convert.ToDecimal(0));
                                }
                                else if (dCol.DataType.FullName.ToString() == "System.DateTime")
                                {
                                    pRowBuffer.set_Value(pRowBuffer.Fields.FindField(strTempFieldName), Convert.ToDateTime(DateTime.Now));
                                }
                            }
                        }
                        // The same row buffer is reused for every inserted row.
                        pCursorInsert.InsertRow(pRowBuffer);

                    }
                }
                // Writes any buffered rows before the edit operation is closed.
                pCursorInsert.Flush();

                pWSE.StopEditOperation();
                // Saves the edits. Only after this does the method report success.
                pWSE.StopEditing(true);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and returns false. When the failure happens after
                // StartEditing, the edit session is stopped here without saving.
                TraceHandler.AddErrorMsg(ex);
                if (pWSE != null && pWSE.IsBeingEdited())
                {
                    // Each cleanup call has its own try, so a failure in aborting the operation
                    // still lets the session be stopped.
                    try
                    {
                        pWSE.AbortEditOperation();
                    }
                    catch
                    {
                    }
                    try
                    {
                        pWSE.StopEditing(false);
                    }
                    catch
                    {
                    }
                }
                return false;
            }

        }

        /// <summary>
        /// Signature for OnLogResult; the argument is the text of one copy result.
        /// </summary>
        public delegate void LogResultEventHanler(string logContent);

        /// <summary>
        /// Signature for the count and position progress events relayed from DataTransfer.
        /// </summary>
        public delegate void ProgressEventHandler(int iValue);

        /// <summary>
        /// Signature for the per-layer events: a label plus either the total entry count or the
        /// current zero-based index.
        /// </summary>
        public delegate void LayerProgressEventHandler(string message, int iValue);
    }
}
