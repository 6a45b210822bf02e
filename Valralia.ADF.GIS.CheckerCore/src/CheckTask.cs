using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Data;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.DB.Public.Interface;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.Utility;
using ESRI.ArcGIS.Geoprocessing;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.Core;
using Valralia.ADF.GIS.CheckerCore.DAL;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Valralia.ADF.GIS.CheckerCore
{
    public partial class CheckTask : ICloneable
    {
        #region Private Field
        private EnumCheckTaskState _taskState;

        private bool hasInteropChecked = false;

        private bool hasAutoChecked = false;

        private string _checkFilePath;

        private string employer;
        private DataLink dataSource;
        private DataLink topoDataSource;
        private CheckScheme scheme;
        private List<CheckError> results;
        private bool _marked;
        private int _version;
        private int _id = -1;
        private string _taskScore = string.Empty;
        private int _taskType = -1;
        private int _schemaID = -1;
        private string _taskContainerName = string.Empty;
        private enumMapScale scale = enumMapScale.Scale10000;
        private string scaleStr = "1:10000";
        private string dataYear = string.Empty;
        private string xzqdm = string.Empty;
        private bool allowExecute = true;
        private string spatialRefStr = string.Empty;

        [NonSerialized]
        private IWorkspace topoWorkspace;    //建立拓扑关系时的临时工作空间

        [NonSerialized]
        private IWorkspace topoWorkspaceTemp;    //建立拓扑关系时依赖的临时工作空间

        [NonSerialized]
        private IWorkspace originalWorkspace;    //输入的数据工作空间

        [NonSerialized]
        private VectorSpatialReference spatialReference;

        private enumInputType inputType;
        private string errorPersonalGDB;
        private string topologyPersonalGDB;
        private string _dataSourcePath;
        private List<GwDataObject> dataObjectLst;
        private List<CheckItem> _taskItems;
        private GwDataObject currentCheckObject;

        public delegate void ProgressEventHandler(int iValue);

        public delegate void LayerProgressEventHandler(string message, int iValue);

        private event CheckTask.ProgressEventHandler progressPositionChange;

        private event CheckTask.ProgressEventHandler progressCountChange;

        private event CheckTask.LayerProgressEventHandler layerChange;
        
        private event CheckTask.LayerProgressEventHandler layerCountChange;
        #endregion

        #region origin
        public string taskFolder;

        public CheckTask()
        {
            this.dataSource = new DataLink();
        }
        /// <summary>
        /// 拓扑建立成功
        /// </summary>
        public bool HasInteropChecked
        {
            get { return this.hasInteropChecked; }
            set { this.hasInteropChecked = value; }
        }

        /// <summary>
        /// 自动质检成功
        /// </summary>
        public bool HasAutoChecked
        {
            get { return this.hasAutoChecked; }
            set { this.hasAutoChecked = value; }
        }
        public int ID  //任务ID
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }
        public EnumCheckTaskState TaskState
        {
            get
            {
                this._taskState = GetTaskState();
                return _taskState;
            }
            set
            {
                this._taskState = value;
            }
        }
        public string TaskScore   //分数
        {
            get
            {
                return this._taskScore;
            }
            set
            {
                this._taskScore = value;
            }
        }

        public int TaskType   //任务类型
        {
            get
            {
                return this._taskType;
            }
            set
            {
                this._taskType = value;
            }
        }

        public int SchemaID    //方案ID
        {
            get
            {
                return this._schemaID;
            }
            set
            {
                this._schemaID = value;
            }
        }

        /// <summary>
        /// 质检数据文件路径，对应表PATCHES的FILEPATH字段
        /// </summary>
        public string CheckFilePath    //质检数据文件路径，对应表PATCHES的FILEPATH字段
        {
            get
            {
                return this._checkFilePath;
            }
            set
            {
                this._checkFilePath = value;
            }
        }
        public string TaskContainerName    //数据集名称
        {
            get
            {
                return this._taskContainerName;
            }
            set
            {
                this._taskContainerName = value;
            }
        }

        public List<CheckItem> TaskItems
        {
            get { return _taskItems; }
            set { _taskItems = value; }
        }

        public enumInputType InputType    //输入数据类型
        {
            get
            {
                return this.inputType;
            }
            set
            {
                this.inputType = value;
            }
        }
        public enumMapScale Scale   //比例尺
        {
            get
            {
                return this.scale;
            }
            set
            {
                this.scale = value;
            }
        }
        public string ScaleStr   //比例尺
        {
            get
            {
                return this.scaleStr;
            }
            set
            {
                this.scaleStr = value;
            }
        }
        public VectorSpatialReference SpatialRef   //空间坐标系
        {
            get
            {
                return this.spatialReference;
            }
            set
            {
                this.spatialReference = value;
            }
        }
        public string SpatialRefStr    //空间坐标系字符串
        {
            get
            {
                return this.spatialRefStr;
            }
            set
            {
                this.spatialRefStr = value;
            }
        }
        public string DataYear    //数据年份
        {
            get
            {
                return this.dataYear;
            }
            set
            {
                this.dataYear = value;
            }
        }
        public string Xzqdm       //行政区划代码
        {
            get
            {
                return this.xzqdm;
            }
            set
            {
                this.xzqdm = value;
            }
        }
        /// <summary>
        /// 数据源路径
        /// </summary>
        public string DataSourcePath    //数据源路径
        {
            get
            {
                return this._dataSourcePath;
            }
            set
            {
                this._dataSourcePath = value;
            }
        }
        public string TopologyPersonalGDBPath
        {
            get
            {
                return this.topologyPersonalGDB;
            }
            set
            {
                this.topologyPersonalGDB = value;
            }
        }

        /// <summary>
        /// 质检方案的引用。
        /// </summary>
        public CheckScheme Scheme
        {
            get
            {
                if (scheme == null)
                {
                    scheme = GetCheckScheme();
                }
                return this.scheme;
            }
            set
            {
                this.scheme = value;
            }
        }

        public string Employer
        {
            get
            {
                return this.employer;
            }
            set
            {
                this.employer = value;
            }
        }

        [XmlElement("DataSource")]
        public DataLink DataSource
        {
            get
            {
                this.dataSource = new DataLink();
                this.dataSource.FoldDataSource = new FolderDataSource();
                (this.dataSource.FoldDataSource as FolderDataSource).DataFileName = this._dataSourcePath;
                // The rules read the checked data through DataSource.DLGDataSource: that of the current check object.
                this.dataSource.DLGDataSource = this.currentCheckObject?.DataSourceLink?.DLGDataSource;
                return dataSource;
            }
            set
            {
                if (value.FoldDataSource != null)
                {
                    this._dataSourcePath = value.FoldDataSource.DataFileName;
                }
                this.dataSource = value;
            }
        }

        public IWorkspace OriginalWorkspace
        {
            get
            {
                if (this.originalWorkspace == null)
                {
                    try
                    {
                        String originalWorkspacePath = String.Empty;
                        if (this.inputType == enumInputType.enumShapeFile)
                        {
                            originalWorkspacePath = System.IO.Path.Combine(this._checkFilePath, "1.矢量数据");
                            originalWorkspace = WorkspaceUtil.OpenShapefileWorkspace(originalWorkspacePath);
                        }
                        else if (this.inputType == enumInputType.enumMdbFile)
                        {
                            originalWorkspacePath = System.IO.Path.Combine(this._checkFilePath, "1.矢量数据") + "";
                            string[] files = System.IO.Directory.GetFiles(originalWorkspacePath, "*sde.mdb");
                            if (files.Length > 0)
                            {
                                originalWorkspace = WorkspaceUtil.OpenPGDB(files[0]);
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        LogHelper.Error.Append(exp);
                    }
                }
                return originalWorkspace;
            }
            set { originalWorkspace = value; }
        }

        /// <summary>
        /// 当前质检任务的拓扑Workspace
        /// </summary>
        public IWorkspace TopoWorkspace
        {
            get
            {
                if (this.topoWorkspace == null)
                {
                    try
                    {
                        String originalWorkspacePath = String.Empty;
                        originalWorkspacePath = System.IO.Path.Combine(taskFolder, "topology.gdb");
                        if (System.IO.Directory.Exists(originalWorkspacePath) || System.IO.File.Exists(originalWorkspacePath))
                        {
                            topoWorkspace = WorkspaceUtil.OpenFGDB(originalWorkspacePath);
                        }
                    }
                    catch (Exception exp)
                    {
                        LogHelper.Error.Append(exp);
                    }
                }
                return topoWorkspace;
            }
            set
            {
                topoWorkspace = value;
                if (topoWorkspace != null)
                {
                    DataLink dl = new DataLink();
                    DataSourceBase ds = null;
                    if (topoWorkspace.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)
                    {
                        ds = new AccessDataSource();
                    }
                    else if (topoWorkspace.Type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
                    {
                        ds = new SdeDataSource();

                    }
                    else
                    {
                        ds = new FileGDBDataSource();
                    }
                    ds.DataFileName = topoWorkspace.PathName;
                    dl.DLGDataSource = ds;
                }
            }
        }

        /// <summary>
        /// 依赖目录
        /// </summary>
        public IWorkspace TopoWorkspaceTemp
        {
            get
            {
                if (this.topoWorkspaceTemp == null)
                {
                    try
                    {
                        String originalWorkspacePath = String.Empty;
                        originalWorkspacePath = System.IO.Path.Combine(this.GetTaskFolder(), "TopologyTemp.gdb");
                        if (System.IO.Directory.Exists(originalWorkspacePath) || System.IO.File.Exists(originalWorkspacePath))
                        {
                            topoWorkspaceTemp = WorkspaceUtil.OpenFGDB(originalWorkspacePath);
                        }
                        else
                        {
                            topoWorkspaceTemp = WorkspaceUtil.CreateFGDBWorkspace(originalWorkspacePath);
                        }
                    }
                    catch (Exception exp)
                    {
                        LogHelper.Error.Append(exp);
                    }
                }
                return topoWorkspaceTemp;
            }
            set
            {
                topoWorkspaceTemp = value;
                if (topoWorkspaceTemp != null)
                {
                    DataLink dl = new DataLink();
                    DataSourceBase ds = null;
                    if (topoWorkspaceTemp.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)
                    {
                        ds = new AccessDataSource();
                    }
                    else if (topoWorkspaceTemp.Type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
                    {
                        ds = new SdeDataSource();
                    }
                    else
                    {
                        ds = new FileGDBDataSource();
                    }
                }
            }
        }

        [XmlElement("DataSource")]
        public DataLink TopoDataSource
        {
            get
            {
                this.topoDataSource = new DataLink();
                this.topoDataSource.DLGDataSource = new AccessDataSource();
                (this.topoDataSource.DLGDataSource as AccessDataSource).DataFileName = topologyPersonalGDB;
                return topoDataSource;
            }
            set
            {
                this.topologyPersonalGDB = value.DLGDataSource.DataFileName;
                this.topoDataSource = value;
            }
        }

        public List<CheckError> Results
        {
            get
            {
                return results;
            }
            set
            {
                results = value;
            }
        }

        public bool Marked
        {
            get
            {
                return this._marked;
            }
            set
            {
                this._marked = value;
            }
        }

        public int Version
        {
            get
            {
                return this._version;
            }
            set
            {
                this._version = value;
            }
        }

        ///<summary>
        ///当前质检任务的质检数据对象。（可能为数据集或者数据文件对象），通过数据库设置。
        ///</summary>
        public GwDataObject CurrentCheckObject
        {
            get
            {
                return currentCheckObject;
            }
            set
            {
                currentCheckObject = value;
            }
        }
        
        public List<GwDataObject> DataObjectLst
        {
            get { return dataObjectLst; }
            set { dataObjectLst = value; }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// 获取指定类型的数据对象
        /// </summary>
        public List<GwDataObject> GetDataObjectByObjectType(EnumCheckObjectType objType)
        {
            List<GwDataObject> lst = new List<GwDataObject>();
            if (dataObjectLst == null)
                return null;
            foreach (GwDataObject obj in dataObjectLst)
            {
                if (obj.CheckObjectType == objType)
                {
                    lst.Add(obj);
                }
            }
            return lst;
        }

        public override string ToString()
        {
            return this.name;
        }

        /// <summary>
        /// 副进程调用获取文件夹
        /// </summary>
        public void InitTaskDirectorysInMultiProcess()
        {
            taskFolder = WorkPath + "\\质检任务_" + this.Name;
            errorPersonalGDB = taskFolder + "\\error.mdb";
            topologyPersonalGDB = taskFolder + "\\topology.gdb";
        }

        public string GetTopologyPersonalGDB()
        {
            return topologyPersonalGDB;
        }

        public string GetErrorPersonalGDB()
        {
            return errorPersonalGDB;
        }

        public string GetTaskFolder()
        {
            return taskFolder;
        }

        public bool Open()
        {
            if (this.Scheme == null)
            {
                return false;
            }
            try
            {
                EnsureTaskDirectorysAndFiles();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 将质检文件拷贝到工作目录
        /// </summary>
        public void CopyDataObjToWorkpath(string taskname)
        {
            if (!Directory.Exists(WorkPath))
            {
                Directory.CreateDirectory(WorkPath);
            }
            string mdbPath = WorkPath + "\\" + taskname + ".mdb";
            try
            {
                //拷贝模板文件
                if (File.Exists(SystemPathUtility.TemplateFolder + "\\checkdata.mdb") && !File.Exists(mdbPath))
                {
                    CopyFile(SystemPathUtility.TemplateFolder + "\\checkdata.mdb", mdbPath);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 质检结果Copy CheckResult.mdb
        /// </summary>
        public void CopyError2Workpath()
        {
            taskFolder = WorkPath + "\\质检任务_" + this.Name;
            if (!Directory.Exists(taskFolder))
            {
                Directory.CreateDirectory(taskFolder);
            }
            string mdbPath = taskFolder + "\\error.mdb";
            try
            {
                //拷贝模板文件
                if (File.Exists(SystemPathUtility.TemplateFolder + "\\error.mdb") && !File.Exists(mdbPath))
                {
                    CopyFile(SystemPathUtility.TemplateFolder + "\\error.mdb", mdbPath);
                }
            }
            catch (Exception)
            {

            }
        }

        public void CopyVctOriginalDataToTaskFolder()
        {
        }

        public void CreateTopologyGDB()
        {
            try
            {
                taskFolder = WorkPath + "\\质检任务_" + this.Name;
                if (!Directory.Exists(taskFolder))
                {
                    Directory.CreateDirectory(taskFolder);
                }
                string topoWorkspacePath = taskFolder + "\\topology.gdb";
                IWorkspace topoWorkspace = WorkspaceUtil.CreateFGDBWorkspace(topoWorkspacePath);
                ISpatialReference spatialReference = new UnknownCoordinateSystemClass();
                (topoWorkspace as IFeatureWorkspace).CreateFeatureDataset("dataset", spatialReference);
            }
            catch (Exception exp)
            {
                LogHelper.Error.Append(exp);
            }
        }

        /// <summary>
        /// 拷贝栅格图数据到临时目录
        /// </summary>
        public void CopyRasterFileToTempDoc()
        {
            try
            {
                string rasterpath = System.IO.Path.Combine(CheckFilePath, "2.栅格图数据");
                string temppath = PathManagerUtil.GetPath_TempDoc();
                if (Directory.Exists(rasterpath))
                {
                    CopyDirectory _CopyDirectory = new CopyDirectory(rasterpath, temppath);
                    _CopyDirectory.StarCopy();
                }
            }
            catch (Exception exp)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(exp);
            }
        }

        /// <summary>
        /// 质检资料拷贝到任务文件夹
        /// </summary>
        public void CopyFiels2Workpath()
        {
            try
            {
                CopyDirectory _CopyDirectory = new CopyDirectory(CheckFilePath, workPath);
                _CopyDirectory.StarCopy();

                //隐藏除 质检结果 质检任务 的其他文件夹
                string[] directoryList = Directory.GetDirectories(workPath);
                List<string> notHideDictoryNameLst = new List<string>() { "质检结果", "质检任务_" };
                foreach (string notHideStr in notHideDictoryNameLst)
                {
                    foreach (string directoryPath in directoryList)
                    {
                        DirectoryInfo directory = new DirectoryInfo(directoryPath);
                        if (!directory.Name.Contains("质检结果") && !directory.Name.Contains("质检任务"))
                        {
                            FileAttributes att = File.GetAttributes(directoryPath);
                            File.SetAttributes(directoryPath, att | FileAttributes.Hidden);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                LogHelper.Error.Append(exp);
            }
        }

        /// <summary>
        /// 移除任务文件夹
        /// </summary>
        public void RemoveFiels2Workpath()
        {
            try
            {
                List<string> notRemoveDictoryNameLst = new List<string>() { "质检结果", "质检任务_" + name };
                string[] directoryList = Directory.GetDirectories(workPath);
                foreach (string directoryPath in directoryList)
                {
                    DirectoryInfo directory = new DirectoryInfo(directoryPath);
                    if (!notRemoveDictoryNameLst.Contains(directory.Name))
                    {
                        try
                        {
                            directory.Delete(true);
                        }
                        catch
                        {
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(exp);
            }
        }

        /// <summary>
        /// 初始化任务目录
        /// </summary>
        public void InitTaskInfo()
        {
            taskFolder = WorkPath + "\\质检任务_" + this.Name;
            if (!System.IO.Directory.Exists(this.taskFolder))
            {
                System.IO.Directory.CreateDirectory(this.taskFolder);
            }
            errorPersonalGDB = this.taskFolder + "\\error.mdb";
            CommonUtil.InitDB(errorPersonalGDB);
        }

        /// <summary>
        /// 初始化并连接
        /// </summary>
        public void InitTopoWorkspace()
        {
            if (this.topoWorkspace == null)
            {
                this.topoWorkspace = OpenPersonalGDBWorkspace(topologyPersonalGDB);
            }
        }

        public void CloseTopoWorkspace()
        {
        }

        /// <summary>
        /// 备份拓扑库
        /// </summary>
        public bool BackUpTopologyPersonalGDB(int iVersion)
        {
            try
            {
                if (File.Exists(topologyPersonalGDB))
                {
                    string path = Path.GetDirectoryName(topologyPersonalGDB);
                    string backupPath = Path.GetFileNameWithoutExtension(topologyPersonalGDB);
                    string taskdbExtention = Path.GetExtension(topologyPersonalGDB);

                    IWorkspace workspace = null;
                    if (this.topoWorkspace != null)
                    {
                        workspace = this.topoWorkspace;
                    }
                    else
                    {
                        workspace = OpenPersonalGDBWorkspace(topologyPersonalGDB);
                    }

                    if (workspace == null)
                    {
                        return false;
                    }

                    string dataset = ApplicationUtility.CurrentRuntime.CurrentTask.topoDatasetName;
                    if (string.IsNullOrEmpty(dataset))
                        dataset = "dataset";
                    IFeatureDataset featureDataset = (workspace as IFeatureWorkspace).OpenFeatureDataset(dataset);
                    if (featureDataset.Subsets.Next() != null)
                    {
                        string topoDbName = path + @"\" + backupPath + iVersion + taskdbExtention;
                        File.Copy(topologyPersonalGDB, topoDbName, false);
                        return true;
                    }
                }
            }
            catch (Exception exp)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(exp);
                return false;
            }
            return false;
        }
        /// <summary>
        /// 清除拓扑空间已经建立的拓扑
        /// </summary>
        public void ClearTopology()
        {
            try
            {
                IFeatureWorkspace featureWorkspace = this.TopoWorkspace as IFeatureWorkspace;
                IFeatureDataset featureDataset = featureWorkspace.OpenFeatureDataset("dataset");
                if (featureDataset == null) return;
                //清除以前的拓扑
                ITopologyContainer topologyContainer = featureDataset as ITopologyContainer;
                ITopology aTopology = null;
                IDataset pDataset = null;
                for (int i = topologyContainer.TopologyCount - 1; i >= 0; i--)
                {
                    aTopology = topologyContainer.get_Topology(i);
                    if (aTopology == null) continue;
                    pDataset = aTopology as IDataset;
                    if (pDataset.CanDelete())
                        pDataset.Delete();
                }
                //清除生成的要素类
                IEnumDataset enumDataset = featureDataset.Subsets;
                enumDataset.Reset();
                pDataset = enumDataset.Next();
                while (pDataset != null)
                {
                    if (pDataset.CanDelete() && pDataset.Name.Contains("_"))
                        pDataset.Delete();
                    pDataset = enumDataset.Next();
                }
                IEnumDataset enumDataset1 = this.TopoWorkspace.get_Datasets(esriDatasetType.esriDTAny);
                IDataset pDataset1 = enumDataset1.Next();
                while (pDataset1 != null)
                {
                    if (pDataset1.CanDelete() && pDataset1.Name.Contains("_"))
                        pDataset1.Delete();
                    pDataset1 = enumDataset1.Next();
                }
            }
            catch (Exception exp)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(exp);
            }
        }

        public void GetErrorResults()
        {
            this.Results = new List<CheckError>();
            foreach (CheckItem item in this.Scheme.CheckItems)
            {
                if (item.Results != null)
                {
                    this.Results.AddRange(item.Results);
                }
            }
            foreach (CheckError cerr in this.Results)
            {
                cerr.TaskDataFile = this.DataSource.DLGDataSource.DataFileName;
            }
        }

        /// <summary>
        /// 重设质检数据源
        /// </summary>
        public void ResetTaskDataSourse(string taskFile ,string checkDataPath)
        {
            try
            {
                DirectoryInfo taskFileInfo = new DirectoryInfo(Path.GetDirectoryName(taskFile));
                string childFilePath = taskFileInfo.Parent.FullName;
                this.CheckFilePath = checkDataPath;
                string orgTaskName = this.name;
                this.DataSourcePath = childFilePath;
                this.DataSource.FoldDataSource.DataFileName = this.DataSourcePath;

                //重设方案的数据源
                this.Scheme.CatalogDataObject.DataSourceLink.FoldDataSource.DataFileName = this.DataSourcePath;
                this.WorkPath = this.DataSourcePath;
                this.taskFolder = Path.Combine(this.DataSourcePath, "质检任务_" + orgTaskName);

                //重设质检对象数据源
                foreach (GwDataObject gwdo in dataObjectLst)
                {
                    if (gwdo is DataPackage)
                    {
                        ((DataPackage)gwdo).DataSourceLink.FoldDataSource.DataFileName = this.DataSourcePath;
                    }
                    else if (gwdo is DataFolder)
                    {
                        ((DataFolder)gwdo).DataSourceLink.DLGDataSource.DataFileName = Path.Combine(this.DataSourcePath, "质检任务_" + orgTaskName + "\\" + "topology.gdb");
                    }
                }

                //重设错误库路径
                this.errorPersonalGDB = Path.Combine(this.DataSourcePath, "质检任务_" + orgTaskName + "\\" + "error.mdb");
                this.InitTaskInfo();
                SerializationUtility.SerializationBin(this, taskFile);
            }
            catch (Exception exp)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(exp);
            }
        }

        /// <summary>
        /// 删除平差过程中生成的临时文件
        /// </summary>
        public void ClearRasterAdjustFile()
        {
            //删除平差过程中生成的临时文件
            string path = this.CheckFilePath + "\\2.栅格图数据";
            if (System.IO.Directory.Exists(path))
            {
                string[] filelist = System.IO.Directory.GetFiles(path);
                foreach (var file in filelist)
                {
                    try
                    {
                        if (System.IO.Path.GetExtension(file).ToLower() == ".jgw"
                       || System.IO.Path.GetExtension(file).ToLower() == ".xml"
                       || System.IO.Path.GetExtension(file).ToLower() == ".jgwx"
                       || System.IO.Path.GetExtension(file).ToLower() == ".aux.xml"
                       )
                        {
                            System.IO.File.Delete(file);
                        }
                    }
                    catch (Exception exp)
                    {
                        Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(exp);
                    }
                }
            }
        }
        #endregion
        #region Private Method

        /// <summary>
        /// 进度条位置改变事件回调句柄
        /// </summary>
        public event ProgressEventHandler OnInitProgressPositionChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.progressPositionChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.progressPositionChange -= value;
            }
        }

        /// <summary>
        /// 进度条范围改变的事件回调句柄
        /// </summary>
        public event ProgressEventHandler OnInitProgressCountChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.progressCountChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.progressCountChange -= value;
            }
        }

        /// <summary>
        /// 数据准备过程中图层变化的事件回调句柄，message为变化的图层，iValue为序号（初始化为0）
        /// </summary>
        public event LayerProgressEventHandler OnInitLayerChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.layerChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.layerChange -= value;
            }
        }

        /// <summary>
        /// 数据准备过程中图层数量变化的事件回调句柄,message为变化的图层，iValue为图层数量（初始化为0）
        /// </summary>
        public event LayerProgressEventHandler OnInitLayerCountChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.layerCountChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.layerCountChange -= value;
            }
        }

        public CheckScheme GetCheckScheme()
        {
            if (string.IsNullOrEmpty(taskFolder) || !Directory.Exists(taskFolder))
            {
                return null;
            }
            DirectoryInfo dir = new DirectoryInfo(taskFolder);
            foreach (FileInfo fi in dir.GetFiles())
            {
                if (fi.FullName.ToUpper().Trim().EndsWith("CKTSK"))
                {
                    CheckTask task = SerializationUtility.DeSerializationBin<CheckTask>(fi.FullName);
                    if (task == null)
                    {
                        return null;
                    }
                    return task.scheme;
                }
            }
            return null;
        }

        private void EnsureTaskDirectorysAndFiles()
        {
            taskFolder = WorkPath + "\\质检任务_" + this.Name;
            errorPersonalGDB = taskFolder + "\\error.mdb";
            topologyPersonalGDB = taskFolder + "\\topology.gdb";
            CreateDirectory(taskFolder);
            CopyFile(SystemPathUtility.TemplateFolder + "\\error.mdb", errorPersonalGDB);
            CommonUtil.InitDB(errorPersonalGDB);
            SetDB(errorPersonalGDB);
            CopyFile(SystemPathUtility.TemplateFolder + "\\topology.gdb", topologyPersonalGDB);
        }

        private void SetDB(string errorPersonalGDBFile)
        {
            if (ApplicationUtility.GlobalDBHelper != null)
            {
                ApplicationUtility.GlobalDBHelper.DisConnect();
            }
            IDBHelper db = Valralia.ADF.MIS.DB.Public.DBHelper.Create(Valralia.ADF.MIS.DB.Public.DBHelper.enumDBType.Access, Valralia.ADF.MIS.DB.Public.DBHelper.enumDBDriver.OLE);
            db.DBPath = errorPersonalGDBFile;
            db.DBType = Valralia.ADF.MIS.DB.Public.DBHelper.enumDBType.Access;
            ApplicationUtility.GlobalDBHelper = db;
        }

        /// <summary>
        /// 如果指定的目录不存在，创建目录。
        /// </summary>
        /// <param name="path"></param>
        private void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// 如果源文件存在，目标文件不存在，则从源文件复制到目标文件。
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="targetFile"></param>
        private void CopyFile(string sourceFile, string targetFile)
        {
            if (File.Exists(sourceFile) && !File.Exists(targetFile))
            {
                File.Copy(sourceFile, targetFile, false);
            }
        }

        /// <summary>
        /// 打开指定路径的个人工作空间。
        /// </summary>
        private IWorkspace OpenPersonalGDBWorkspace(string dbPath)
        {
            IWorkspaceFactory wf = null;
            IWorkspace ws = null;
            try
            {
                if (Path.GetExtension(dbPath).ToLower() == ".mdb")
                {
                    Type tf = typeof(ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass);
                    wf = Activator.CreateInstance(tf) as IWorkspaceFactory;
                    ws = wf.OpenFromFile(dbPath, 0);
                }
                else
                {
                    Type tf = typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass);
                    wf = Activator.CreateInstance(tf) as IWorkspaceFactory;
                    ws = wf.OpenFromFile(dbPath, 0);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                ws = null;
            }
            return ws;
        }

        /// <summary>
        /// 初始化质检任务选中的方案检查项
        /// </summary>
        public bool InitTaskItems()
        {
            try
            {
                _taskItems = new List<CheckItem>();
                if (ApplicationUtility.CurrentRuntime.CurrentTask == null)
                    return false;

                CheckItem tmpCheckItem;
                foreach (CheckItem _item in ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.CheckItems)
                {
                    tmpCheckItem = _item.Clone() as CheckItem;
                    tmpCheckItem.IsExecuteError = false;
                    tmpCheckItem.Executed = false;
                    _taskItems.Add(tmpCheckItem);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        public void ClearItemError()
        {
            try
            {
                if (_taskItems != null)
                {
                    foreach (var item in _taskItems)
                    {
                        item.IsExecuteError = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        private void EnsureTaskTopoCheckData()
        {
            TaskDataProvider tdp = new TaskDataProvider(this);
            tdp.OnLayerCountChange += new TaskDataProvider.LayerProgressEventHandler(Provider_OnLayerCountChange);
            tdp.OnLayerChange += new TaskDataProvider.LayerProgressEventHandler(Provider_OnLayerChange);
            tdp.OnProgressCountChange += new TaskDataProvider.ProgressEventHandler(Provider_OnProgressCountChange);
            tdp.OnProgressPositionChange += new TaskDataProvider.ProgressEventHandler(Provider_OnProgressPositionChange);

            tdp.InitTopoWorkspace(ref topoDatasetName);
            ApplicationUtility.CurrentRuntime.CurrentTask.TopoDatasetName = topoDatasetName;

            tdp.OnLayerCountChange -= new TaskDataProvider.LayerProgressEventHandler(Provider_OnLayerCountChange);
            tdp.OnLayerChange -= new TaskDataProvider.LayerProgressEventHandler(Provider_OnLayerChange);
            tdp.OnProgressCountChange -= new TaskDataProvider.ProgressEventHandler(Provider_OnProgressCountChange);
            tdp.OnProgressPositionChange -= new TaskDataProvider.ProgressEventHandler(Provider_OnProgressPositionChange);
        }

        /// <summary>
        /// 轮询修改状态
        /// </summary>
        private EnumCheckTaskState GetTaskState()
        {
            EnumCheckTaskState _retState = EnumCheckTaskState.Created;
            if (this.HasAutoChecked == true && this.HasInteropChecked == true)   //任务质检完成
            {
                _retState = EnumCheckTaskState.Finished;
            }
            else if (this.HasAutoChecked == true && this.HasInteropChecked == false)   //任务曾经执行过质检，但是质检失败
            {
                _retState = EnumCheckTaskState.AutoCheck;
            }
            else if (this.HasAutoChecked == false && this.HasInteropChecked == true)   //任务经历过拓扑构建
            {
                _retState = EnumCheckTaskState.Interop;
            }
            else if (this.HasAutoChecked == false && this.HasInteropChecked == false)   //任务质检正在执行或者刚建立任务并未执行任何命令
            {
                _retState = EnumCheckTaskState.Created;
            }

            return _retState;
        }
        #endregion
        #region Event
        private void Provider_OnLayerChange(string message, int iValue)
        {
            if (this.layerChange != null)
            {
                this.layerChange.Invoke(message, iValue);
            }
        }

        private void Provider_OnLayerCountChange(string message, int iValue)
        {
            if (this.layerCountChange != null)
            {
                this.layerCountChange.Invoke(message, iValue);
            }
        }

        private void Provider_OnProgressPositionChange(int iValue)
        {
            if (this.progressPositionChange != null)
            {
                this.progressPositionChange.Invoke(iValue);
            }
        }

        private void Provider_OnProgressCountChange(int iValue)
        {
            if (this.progressCountChange != null)
            {
                this.progressCountChange.Invoke(iValue);
            }
        }
        #endregion

        #region database operator
        public bool Insert(IDBHelper db)
        {
            return CheckTaskDAL.SingleInstance.Insert(db, this);
        }

        public bool Update(IDBHelper db)
        {
            return CheckTaskDAL.SingleInstance.Update(db, this);
        }

        public bool Delete(IDBHelper db)
        {
            return CheckTaskDAL.SingleInstance.Delete(db, this._id);
        }

        public static List<CheckTask> GetCheckTasks(IDBHelper db, string whereClause)
        {
            return CheckTaskDAL.SingleInstance.Select(db, whereClause);
        }

        public static CheckTask GetCheckTask(IDBHelper db, int id)
        {
            return CheckTaskDAL.SingleInstance.Select(db, id);
        }
        #endregion

        public object Clone()
        {
            CheckTask task = new CheckTask();
            task.DataSourcePath = this._dataSourcePath;
            task.ID = this._id;
            task.Name = this.name;
            task.Marked = this._marked;
            task.SchemaID = this._schemaID;
            task.TaskContainerName = this._taskContainerName;
            task.TaskScore = this._taskScore;
            task.TaskState = this._taskState;
            task.TaskType = this._taskType;
            task.Version = this._version;
            task.AllowExecute = this.allowExecute;
            task.CreationTime = this.creationTime;
            task.Creator = this.creator;
            task.CurrentCheckObject = this.currentCheckObject;
            task.DataObjectLst = this.dataObjectLst;
            task.DataSourcePath = this._dataSourcePath;
            task.DataSource = this.dataSource;
            task.Description = this.description;
            task.Executed = this.executed;
            task.WorkPath = this.workPath;
            task.TopoDatasetName = this.topoDatasetName;
            task.TopologyPersonalGDBPath = this.topologyPersonalGDB;
            task.Xzqdm = this.xzqdm;
            task.DataYear = this.dataYear;
            task.SpatialRefStr = this.spatialRefStr;
            task.CheckFilePath = this._checkFilePath;
            task.InputType = this.inputType;
            task.ScaleStr = this.scaleStr;
            return task;
        }
    }

}
