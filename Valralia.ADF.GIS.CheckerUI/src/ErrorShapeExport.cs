/*
 * Exports rows of an error DataTable as GIS data into a new shapefile folder, personal geodatabase
 * or file geodatabase. Export stores its arguments in fields, validates them and creates the
 * target workspace. Then, for each distinct TopoLayerName, it opens the source feature class,
 * creates a matching target class and hands rows with F_ID > 0 to ErrorFeatureCopyOp. A second
 * pass takes every confirmed row and writes the geometry held in its Extended column into shared
 * point, line and polygon classes, or the row's attributes into a description table. Progress,
 * layer and log events are raised throughout, partly forwarded from ErrorFeatureCopyOp, and empty
 * output classes and an empty description table are deleted at the end of that pass.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using System.IO;
using System.Data;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using SysDataTable = System.Data.DataTable;
using SysDataColumn = System.Data.DataColumn;
using System.Collections;


namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// One instance keeps the settings of the Export call in progress in its fields, so the private
    /// helpers read them instead of taking parameters; a later Export overwrites them.
    /// </summary>
    public class ErrorShapeExport
    {
        #region 事件

        /// <summary>
        /// Raised with the number of rows processed so far, both by the second pass directly and by
        /// ErrorFeatureCopyOp during per-layer copies.
        /// </summary>
        public event ProgressEventHandler OnProgressPositionChange;

        /// <summary>
        /// Raised with the total to expect: the confirmed row count for the second pass, or
        /// whatever ErrorFeatureCopyOp reports for each layer.
        /// </summary>
        public event ProgressEventHandler OnProgressCountChange;

        /// <summary>
        /// Raised before each layer with a message and its 1-based index, and once more with index
        /// 1 when the second pass begins.
        /// </summary>
        public event LayerProgressEventHandler OnLayerChange;

        /// <summary>
        /// Raised first with the layer count, then again with 1 to announce the second pass, so a
        /// listener sees the layer range reset.
        /// </summary>
        public event LayerProgressEventHandler OnLayerCountChange;

        /// <summary>
        /// Carries per-feature copy failures and the transfer summary from ErrorFeatureCopyOp;
        /// exceptions caught in this class go to LogHelper instead.
        /// </summary>
        public event ExportLogEventhandler OnLogChange;

        #endregion

        #region 字段

        string targetFolder;
        enumExportDataType exportDataType;
        SysDataTable errorTable;
        /// <summary>
        /// Created by GetTargetWorkspace; every output class and table of one Export is written
        /// here.
        /// </summary>
        IWorkspace targetWorkspace;
        /// <summary>
        /// Supplies source feature classes by layer name, and the spatial reference of its first
        /// feature dataset for the second pass.
        /// </summary>
        IWorkspace sourceWorkspace;
        string targetFileName;

        #endregion

        #region ctor

        /// <summary>
        /// No setup is done here; all state arrives through Export.
        /// </summary>
        public ErrorShapeExport()
        { 
        }

        #endregion

        #region 公开方法

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="errors">错误表</param>
        /// <param name="dataType">导出数据类型</param>
        /// <param name="srcWorkspace">源对象工作空间</param>
        /// <param name="folder">导出文件夹</param>
        /// <param name="fileName">导出文件名</param>
        /// <returns>true--成功 false--失败</returns>
        public bool Export(SysDataTable errors, enumExportDataType dataType, IWorkspace srcWorkspace, string folder,string fileName)
        {
            //变量赋值
            targetFolder = folder;
            exportDataType = dataType;
            errorTable = errors;
            sourceWorkspace = srcWorkspace;
            targetFileName = fileName;
            //变量有效性检查
            if (!checkExportParaVaild())
            {
                // Returns before any workspace is made when the table is null or empty or there is
                // no source workspace; the target folder may already exist by then.
                return false;
            }
            //确定目标工作空间
            targetWorkspace = GetTargetWorkspace();
            // Null means the factory call threw (already logged) or the data type matched no case.
            if (targetWorkspace == null)
            {
                return false;
            }
            //获取唯一的图层名
            IList<string> lyrLst = GetUniqueLayerLst(errorTable);
            //获取错误表按图层分类
            DataRow[] errorRows = null;

            // After the loop this holds the last layer name, which is what the second pass
            // receives.
            string strLayerName = string.Empty;
            //总共需要导出的图层的数目
            int iCount = lyrLst.Count;
            if (OnLayerCountChange != null)
            {
                OnLayerCountChange(string.Format("开始输出，共[{0}]个图层", iCount), iCount);
            }
            // Each layer is exported on its own; a failing layer is logged inside
            // ExportErrorByLayer and the loop continues, since its bool result is not consulted.
            for (int i = 0; i < iCount; i++)
            {
                strLayerName = lyrLst[i];
                if (OnLayerChange != null)
                {
                    OnLayerChange(string.Format("正在输出第[{0}]/共[{1}]个图层：{2}", i + 1, iCount, strLayerName), i + 1);
                }
                // For layer Roads this selects rows with TopoLayerName = 'Roads' and F_ID > 0;
                // rows with F_ID of 0 or less appear only in the second pass.
                errorRows = getErrorRowsByLayerName(errors, strLayerName);
                ////根据图层名输出图层的错误要素
                ExportErrorByLayer(strLayerName, errorRows);
            }
            if (OnLayerCountChange != null)
            {
                OnLayerCountChange(string.Format("开始输出错误图形定位要素"), 1);
            }
            //再统一输出不定位到图层的错误
            DataRow[] allErrorRows = getErrorRowsAll(errors);
            // The result is not consulted, so Export returns true once validation and workspace
            // creation succeed.
            ExportErrorByLayerEx(strLayerName, allErrorRows, dataType);
            return true;
        }

        /// <summary>
        /// Returns the cell value, or null for DBNull; an unknown column name makes the DataRow
        /// indexer throw ArgumentException.
        /// </summary>
        public object ValidateDataRow_O(DataRow row, string colname)
        {
            if (row[colname] != DBNull.Value)
            {
                return row[colname];
            }
            return null;
        }

        /// <summary>
        /// Same null rule as ValidateDataRow_O but as text: DBNull gives an empty string, so a
        /// missing ErrorOldOID never equals "-1".
        /// </summary>
        public string ValidateDataRow_ID(DataRow row, string colname)
        {
            if (row[colname] != DBNull.Value)
            {
                return row[colname].ToString();
            }
            return string.Empty;
        }

        #endregion

        #region private function 导出类外获取的Class function
        /// <summary>
        /// Writes the geometry or attributes of every given row into fresh point, line and polygon
        /// classes plus a description table, then removes those left empty. Returns false after
        /// logging any exception.
        /// </summary>
        private bool ExportErrorByLayerEx(string layerName,
            DataRow[] errorRows, enumExportDataType dataType)
        {
            if (this.OnLayerChange != null)
            {
                this.OnLayerChange(string.Format("正在输出错误图形定位要素"), 1);
            }
            // Collected so the finally block can delete each class left empty, even after an
            // exception.
            List<IFeatureClass> lstFea = new List<IFeatureClass>();
            int iTransferedCount = 0;
            try
            {
                #region 创建错误点 线 面及错误属性表的Class指针

                // All three classes take their spatial reference from the first feature dataset
                // found in the source workspace.
                IEnumDataset pEnumDataset = sourceWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                IDataset pDataset = pEnumDataset.Next();
                IGeoDataset pGeo = pDataset as IGeoDataset;

                //创建错误点 线 面及错误属性表
                IFeatureClass pFeaClsPoint =
                    ExportUtility.CreateFeatureClass(targetWorkspace, "点错误", pGeo.SpatialReference,
                    esriFeatureType.esriFTSimple, esriGeometryType.esriGeometryPoint, null, null, null, "");
                lstFea.Add(pFeaClsPoint);

                IFeatureClass pFeaClsLine =
                    ExportUtility.CreateFeatureClass(targetWorkspace, "线错误", pGeo.SpatialReference,
                    esriFeatureType.esriFTSimple, esriGeometryType.esriGeometryPolyline, null, null, null, "");
                lstFea.Add(pFeaClsLine);

                IFeatureClass pFeaClsPolygon =
                    ExportUtility.CreateFeatureClass(targetWorkspace, "面错误", pGeo.SpatialReference,
                    esriFeatureType.esriFTSimple, esriGeometryType.esriGeometryPolygon, null, null, null, "");
                lstFea.Add(pFeaClsPolygon);

                // Receives rows with no geometry to place: an ErrorOldOID of -1 or a topology
                // error under the single-part rule.
                ITable pDesTable =
                    ExportUtility.CreateTable(targetWorkspace as IFeatureWorkspace, "其他错误描述表");

                #endregion

                ErrorFeatureCopyOp copyOp =
                    new ErrorFeatureCopyOp();
                
                // Only shapefile output wraps the loop in an edit session, opened through the
                // point class and saved by StopEdit(..., true) after the loop.
                if (dataType == enumExportDataType.enumExportDataTypeShapeFile)
                {
                    copyOp.StartEdit(pFeaClsPoint);
                }

                // Reports the total first; position then follows once per row, e.g. 3 after the
                // third of three rows.
                InvokeTransferCount(errorRows.Length);
                for (int i = 0; i < errorRows.Length; i++)
                {
                    iTransferedCount++;
                    DataRow row = errorRows[i];
                    object pObject = ValidateDataRow_O(row, "Extended");
                    string sOId = ValidateDataRow_ID(row, "ErrorOldOID");
                    // The row goes to the description table here, and the checks below still run
                    // on the same Extended value.
                    if (sOId == "-1")
                    {
                        copyOp.CopyRow(pDesTable, row);
                    }

                    // The topology error is also used as an IFeature below, so testing it first
                    // keeps the single-part rule check from being bypassed by the generic IFeature
                    // branch.
                    if (pObject is ITopologyErrorFeature)
                    {
                        ITopologyErrorFeature pFea = pObject as ITopologyErrorFeature;
                        // Must-be-single-part errors are written to the table instead of a
                        // geometry class.
                        if (pFea.TopologyRuleType == esriTopologyRuleType.esriTRTFeatureMustBeSinglePart)
                        {
                            copyOp.CopyRow(pDesTable, row);
                        }
                        else
                        {
                            IFeature feaObj = pFea as IFeature;
                            // Shape type picks the target class; any other type, such as
                            // multipoint, writes nothing.
                            if (feaObj.Shape.GeometryType == esriGeometryType.esriGeometryPoint)
                            {
                                copyOp.CopyFeaturesEx(feaObj.Shape, pFeaClsPoint, row);
                            }
                            else if (feaObj.Shape.GeometryType == esriGeometryType.esriGeometryPolyline)
                            {
                                copyOp.CopyFeaturesEx(feaObj.Shape, pFeaClsLine, row);
                            }
                            else if (feaObj.Shape.GeometryType == esriGeometryType.esriGeometryPolygon)
                            {
                                copyOp.CopyFeaturesEx(feaObj.Shape, pFeaClsPolygon, row);
                            }
                        }
                    }
                    else if (pObject is List<IPoint>)
                    {
                        List<IPoint> lstPoint = pObject as List<IPoint>;
                        for (int s = 0; s < lstPoint.Count; s++)
                        {
                            IGeometry pGeometry = lstPoint[s];
                            copyOp.CopyFeaturesEx(pGeometry, pFeaClsPoint, row);
                        }
                    }
                    else if (pObject is IFeature)
                    {
                        IFeature feaObj = pObject as IFeature;
                        if (feaObj.Shape.GeometryType == esriGeometryType.esriGeometryPoint)
                        {
                            copyOp.CopyFeaturesEx(feaObj.Shape, pFeaClsPoint, row);
                        }
                        else if (feaObj.Shape.GeometryType == esriGeometryType.esriGeometryPolyline)
                        {
                            copyOp.CopyFeaturesEx(feaObj.Shape, pFeaClsLine, row);
                        }
                        else if (feaObj.Shape.GeometryType == esriGeometryType.esriGeometryPolygon)
                        {
                            copyOp.CopyFeaturesEx(feaObj.Shape, pFeaClsPolygon, row);
                        }
                    }
                    InvokeTransferProgress(iTransferedCount);
                }
                if (dataType == enumExportDataType.enumExportDataTypeShapeFile)
                {
                    copyOp.StopEdit(pFeaClsPoint, true);
                }
                // Drops the description table when no row reached it and the dataset allows
                // deletion.
                if (pDesTable.RowCount(null) <= 0)
                {
                    if (pDesTable is IDataset)
                    {
                        if ((pDesTable as IDataset).CanDelete())
                        {
                            (pDesTable as IDataset).Delete();
                        }
                    }
                }
                return true;
            }
            catch (Exception ee)
            {
                LogHelper.Error.Append(ee);
                return false;
            }
            finally
            {
                // Runs whether or not the try succeeded; FeatureCount(null) counts all features,
                // so only classes with none are deleted.
                for (int i = 0; i < lstFea.Count; i++)
                {
                    int ir = lstFea[i].FeatureCount(null);
                    if (ir <= 0)
                    {
                        IDataset pDataset = lstFea[i] as IDataset;
                        if (pDataset!=null)
                        {
                            pDataset.Delete();
                        }
                    }
                }
            }
            
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 错误数据有效性检查
        /// </summary>
        private bool checkExportParaVaild()
        {
            // The folder is created as a side effect, before the table is validated.
            if (!Directory.Exists(targetFolder))
            {
                Directory.CreateDirectory(targetFolder);
            }
            // A null or empty error table stops the export.
            if (errorTable == null || errorTable.Rows.Count == 0)
            {
                return false;
            }
            if (sourceWorkspace == null)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// 确定目标工作空间
        /// </summary>
        private IWorkspace GetTargetWorkspace()
        {
            IWorkspace workspace = null;
            IWorkspaceFactory wsFactory = null;
            //文件名
            string strTargetName = targetFileName + "错误图形_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            IWorkspaceName tmpWorkspaceName=null;
            IName tmpName = null;
            try
            {
                switch (exportDataType)
                {
                    // Shapefile output is a subfolder opened as a workspace; each feature class
                    // later becomes its own shapefile inside it.
                    case enumExportDataType.enumExportDataTypeShapeFile:
                        wsFactory = new ShapefileWorkspaceFactory();
                        if (!System.IO.Directory.Exists(targetFolder + "\\" + strTargetName))
                        {
                            Directory.CreateDirectory(targetFolder + "\\" + strTargetName);
                        }
                        workspace = wsFactory.OpenFromFile(targetFolder + "\\" + strTargetName, 0);
                        break;
                    case enumExportDataType.enumExportDataTypePersonalGDB:
                        // Geodatabase outputs are created as a new .mdb or .gdb under targetFolder
                        // and opened through the returned workspace name.
                        wsFactory = new AccessWorkspaceFactory();
                        strTargetName += ".mdb";
                        tmpWorkspaceName = wsFactory.Create(targetFolder, strTargetName, null, 0);
                        tmpName = (IName)tmpWorkspaceName;
                        workspace = (IWorkspace)tmpName.Open();
                        break;
                    case enumExportDataType.enumExportDataTypeFileGDB:
                        wsFactory = new FileGDBWorkspaceFactory();
                        strTargetName += ".gdb";
                        tmpWorkspaceName = wsFactory.Create(targetFolder, strTargetName, null, 0);
                        tmpName = (IName)tmpWorkspaceName;
                        workspace = (IWorkspace)tmpName.Open();
                        break;
                    // Any other value leaves workspace null, which Export treats as failure.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Factory errors are logged and swallowed; the null return is the only signal to
                // the caller.
                LogHelper.Error.Append(ex);
            }
            return workspace;
        }


        /// <summary>
        /// 大矢量错误单图层导出错误进度
        /// </summary>
        private void InvokeTransferProgress(int iValue)
        {
            // Reports the running row count of the second pass.
            if (OnProgressPositionChange != null)
            {
                OnProgressPositionChange(iValue);
            }
        }

        /// <summary>
        /// 大矢量错误单图层导出，错误总数
        /// </summary>
        private void InvokeTransferCount(int count)
        {
            // Reports the row total of the second pass before its loop starts.
            if (OnProgressCountChange != null)
            {
                OnProgressCountChange(count);
            }
        }

        /// <summary>
        /// 根据图层拷贝出的错误
        /// </summary>
        /// <param name="layerName">图层名称</param>
        /// <param name="errorRows">图层对应的错误map</param>
        private bool ExportErrorByLayer(string layerName, DataRow[] errorRows)
        {
            try
            {
                // A null from either lookup, or any exception thrown while creating the target,
                // makes this layer report false without stopping Export.
                IFeatureClass sourceFeatureClass = getSourceFeatureClass(layerName, sourceWorkspace);
                IFeatureClass targetFeatureClass = getTargetFeatureClass(layerName, sourceFeatureClass, targetWorkspace);
                if (sourceFeatureClass == null || targetFeatureClass == null)
                {
                    return false;
                }
                return CopyFeatures(sourceFeatureClass, targetFeatureClass, errorRows);
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 获取唯一的图层名
        /// </summary>
        public IList<string> GetUniqueLayerLst(SysDataTable dt)
        {
            IList<string> uniqueLayerLst = new List<string>();
            // ToTable(true, ...) returns the distinct TopoLayerName values; blank or whitespace
            // names, including DBNull turned into empty text, are skipped.
            SysDataTable sTable = dt.DefaultView.ToTable(true, new string[] {"TopoLayerName"});
            try
            {
                string layerName = null;
                DataRow row = null;
                for (int i = 0; i < sTable.Rows.Count; i++)
                {
                    row = sTable.Rows[i];
                    layerName = row["TopoLayerName"].ToString();
                    if (!uniqueLayerLst.Contains(layerName)&&layerName.Trim().Length>0)
                    {
                        uniqueLayerLst.Add(layerName);
                    }
                }

                return uniqueLayerLst;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                return uniqueLayerLst;
            }
        }

        /// <summary>
        /// 获取唯一数据文件
        /// </summary>
        public IList<string> GetUniqueDataFileLst(SysDataTable dt)
        {
            IList<string> uniqueLayerLst = new List<string>();
            // Same distinct-and-skip-blanks logic as GetUniqueLayerLst, applied to the
            // TaskDataFile column.
            SysDataTable sTable = dt.DefaultView.ToTable(true, new string[] { "TaskDataFile" });
            try
            {
                string layerName = null;
                DataRow row = null;
                for (int i = 0; i < sTable.Rows.Count; i++)
                {
                    row = sTable.Rows[i];
                    layerName = row["TaskDataFile"].ToString();
                    if (!uniqueLayerLst.Contains(layerName) && layerName.Trim().Length > 0)
                    {
                        uniqueLayerLst.Add(layerName);
                    }
                }

                return uniqueLayerLst;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                return uniqueLayerLst;
            }
        }

        /// <summary>
        /// 获取所有已确认的错误行
        /// </summary>
        private DataRow[] getErrorRowsAll(SysDataTable dt)
        {
            // Confirmed rows with ErrorOldOID of -1 or more; the -1 rows are the ones routed to
            // the description table in the second pass.
            DataRow[] newRows = dt.Select("ErrorOldOID >= -1 and IsConfimed = 1");
            return newRows;
        }

        /// <summary>
        /// 根据图层名制定错误提取行
        /// </summary>
        private DataRow[] getErrorRowsByLayerName(System.Data.DataTable dt, string layerName)
        {
            // Single quotes are doubled for the Select filter syntax, e.g. O'Hare becomes
            // 'O''Hare'; a null name matches the empty string.
            DataRow[] newRows = dt.Select("TopoLayerName =  '" + (layerName ?? string.Empty).Replace("'", "''") + "' and F_ID > 0");
            return newRows;
        }

        /// <summary>
        /// 拷贝数据处理 核心方法
        /// </summary>
        private bool CopyFeatures(IFeatureClass sourceFeatureClass,
            IFeatureClass targetFeatureClass,DataRow[]  errorRows)
        {
            bool bFlag = false;
            // An empty row set counts as failure rather than as a successful no-op.
            if (sourceFeatureClass == null || targetFeatureClass == null || errorRows == null || errorRows.Length == 0)
            {
                return false;
            }
            ErrorFeatureCopyOp copyOp = new ErrorFeatureCopyOp();
            // Copy events are forwarded to this class's own events, so listeners see per-layer
            // progress and per-feature errors.
            copyOp.OnProgressCountChange += new ErrorFeatureCopyOp.ProgressEventHandler(errorFeatureCopy_OnProgressCountChange);
            copyOp.OnProgressPositionChange+=new ErrorFeatureCopyOp.ProgressEventHandler(errorFeatureCopy_OnProgressPositionChange);
            copyOp.OnCopyError+=new ErrorFeatureCopyOp.CopyErrorEventHandler(errorFeatureCopy_OnCopyError);
            copyOp.TransferEnd +=new ErrorFeatureCopyOp.TransferResultEventHandler(errorFeatureCopy_TransferEnd);
            TransferResult result = null;
            // The TransferResult also reaches OnLogChange through TransferEnd, so the out value is
            // not read here.
            bFlag = copyOp.CopyFeatures(sourceFeatureClass, targetFeatureClass, errorRows, out result);
            return bFlag;
        }

        /// <summary>
        /// 得到原始矢量对应的图层名
        /// </summary>
        private IFeatureClass getSourceFeatureClass(string layerName, IWorkspace workspace)
        {
            // The as cast yields null for a workspace that is not a feature workspace;
            // ExportUtility receives it by ref.
            IFeatureWorkspace fWorkspace = workspace as IFeatureWorkspace;
            return ExportUtility.OpenFeatureClass(layerName, ref fWorkspace);
        }

        /// <summary>
        /// 得到输出的矢量对应的图层名
        /// </summary>
        private IFeatureClass getTargetFeatureClass(string targetLayerName, IFeatureClass srcFC, IWorkspace targetWorkspace)
        {
            try
            {
                IFeatureClass targetLayFeatureClass = null;
                IFeatureWorkspace fWorkspace = targetWorkspace as IFeatureWorkspace;
                // Shapefiles and geodatabases use different ExportUtility creators; both name the
                // target class after the source layer.
                switch (exportDataType)
                {
                    case enumExportDataType.enumExportDataTypeShapeFile:
                        targetLayFeatureClass = ExportUtility.CreateShapeFeatureClass(ref srcFC, ref fWorkspace, targetLayerName);
                        break;
                    case enumExportDataType.enumExportDataTypePersonalGDB:
                    case enumExportDataType.enumExportDataTypeFileGDB:
                        targetLayFeatureClass = ExportUtility.CreateFeatureClass(ref srcFC, ref fWorkspace, targetLayerName, "");
                        break;
                }
                return targetLayFeatureClass;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        #region 拷贝要素错误相关事件

        /// <summary>
        /// 拷贝要素错误
        /// </summary>
        private void errorFeatureCopy_OnCopyError(string strFCName, int OID, Exception ex)
        {
            // The message holds the layer, the object ID and the exception text, and is sent only
            // to OnLogChange.
            string message = string.Format("图层[{0}]的要素：{1}输出出现异常，异常信息：{2}", strFCName, OID,ex.Message);
            if (OnLogChange != null)
            {
                OnLogChange(message);
            }
        }

        /// <summary>
        /// 拷贝要素位置进度
        /// </summary>
        void errorFeatureCopy_OnProgressPositionChange(int iValue)
        {
            if (OnProgressPositionChange != null)
            {
                OnProgressPositionChange(iValue);
            }
        }

        /// <summary>
        /// 拷贝要素总进度
        /// </summary>
        void errorFeatureCopy_OnProgressCountChange(int iValue)
        {
            if (OnProgressCountChange != null)
            {
                OnProgressCountChange(iValue);
            }
        }

        /// <summary>
        /// 拷贝要素传输结果
        /// </summary>
        void errorFeatureCopy_TransferEnd(TransferResult pResult)
        {
            if (OnLogChange != null)
            {
                // The summary text is whatever TransferResult.ToString produces.
                OnLogChange(pResult.ToString());
            }
        }

        #endregion

        #endregion

        #region 导出类型枚举

        /// <summary>
        /// 导出类型
        /// </summary>
        public enum enumExportDataType
        {
            /// <summary>
            /// Values 0, 1 and 2 in declaration order; GetTargetWorkspace and getTargetFeatureClass
            /// switch on them.
            /// </summary>
            enumExportDataTypeShapeFile,
            enumExportDataTypePersonalGDB,
            enumExportDataTypeFileGDB
        }

        #endregion

        #region 委托 事件参数

        /// <summary>
        /// Used for both the running position and the total count.
        /// </summary>
        public delegate void ProgressEventHandler(int iValue);
        /// <summary>
        /// Carries a display message with a layer index or count.
        /// </summary>
        public delegate void LayerProgressEventHandler(string message,int iValue);
        /// <summary>
        /// Carries one line of export log text.
        /// </summary>
        public delegate void ExportLogEventhandler(string logMessage);

        #endregion
    }
}
