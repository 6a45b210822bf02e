/*
 * Static helpers for moving GIS data with ArcObjects. They open CAD, shapefile, personal
 * geodatabase and coverage workspaces, label a class's geometry kind with a short word, and create
 * feature datasets, feature classes, annotation classes and raster datasets. Most copy and convert
 * methods share one pattern: check the feature types, decide whether geometries need projecting,
 * open an edit session on the target workspace unless one is already running, stream source rows
 * through a buffered insert cursor that is flushed in batches, then save the session, or discard
 * it when an exception reaches the outer catch. Field values are matched through
 * GetCommonCustomFields, GetCustomizeFields and GetDefaultFields and written by the
 * CopyFieldValueByName overloads. The static flags IsCancel, IsShowError, IsUseSameSet and
 * IsContinue and the fd delegate are shared state that the cancellable copies read.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.GlobeCore;

using Valralia.ADF.GIS.Utility;

#region namespace Valralia.ADF.GIS.CheckerUI
namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Every member is static, so there is no per-instance state. Every caller in the process sees
    /// the same cancel and error flags and the same cached graphics layer factory, and one run's
    /// settings stay in place for the next.
    /// </summary>
    public class DataProcessToolSeal
    {
        /// <summary>
        /// The handler gets the flag by reference, so whatever value it leaves behind is what the
        /// copy loop reads back as its decision to go on or stop after a failed shape write.
        /// </summary>
        private delegate void FeatureErrorHandle(ref bool IsContinue);
        /// <summary>
        /// Backing delegate for FeatureError. The add and remove accessors combine handlers into it
        /// and take them out again, and the cancellable CopyFeatures overload invokes it directly
        /// when a shape cannot be assigned to a target buffer.
        /// </summary>
        private static FeatureErrorHandle fd;
        private static event FeatureErrorHandle FeatureError
        {
            // Synchronized makes each accessor take a lock while it swaps in the combined
            // delegate, so a subscribe and an unsubscribe running at the same moment do not
            // overwrite each other's result.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Delegate.Combine builds a new delegate rather than changing the old one, so the
                // field is replaced as a whole on every subscription.
                fd = (FeatureErrorHandle)System.Delegate.Combine(fd, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                // Delegate.Remove returns the delegate unchanged when the handler was never added,
                // so removing an unknown handler has no effect.
                fd = (FeatureErrorHandle)System.Delegate.Remove(fd, value);
            }
        }

        /// <summary>
        /// When true, a failed shape write in the cancellable CopyFeatures overload invokes the
        /// error handler to ask whether to go on, unless IsUseSameSet says the earlier answer
        /// should stand. When false, the standing IsContinue value decides without asking.
        /// </summary>
        public static bool IsShowError = false; //要素读写错误，是否用窗体显示错误。
        /// <summary>
        /// When true the handler is not asked again, and the value IsContinue already holds decides
        /// every later failure. Because the field is static, that decision carries over into later
        /// calls as well.
        /// </summary>
        public static bool IsUseSameSet = false; //要素读写错误，如果窗体显示错误，是否使用同一种设置。
        /// <summary>
        /// Read after a failed shape write. False ends the copy as cancelled and deletes the rows
        /// stamped so far; true lets the loop go on with that feature. It keeps its value between
        /// calls because it is static.
        /// </summary>
        public static bool IsContinue = false; //要素读写错误，是否继续进行处理
        /// <summary>
        /// Polled at the top of each iteration in the cancellable loops, so a request set from
        /// elsewhere stops the loop before the next feature. The copy methods only read it; the
        /// caller has to clear it before the next run.
        /// </summary>
        public static bool IsCancel = false;//取消
        #region 1.工作空间
        #region 1.1打开CAD数据工作空间
        /// <summary>
        /// 打开dwg文件工作空间
        /// </summary>
        /// <param name="workspacePath">工作区路径</param>
        /// <returns></returns>
        public static IWorkspace OpenCadWorkspace(string workspacePath)
        {
            // Opens the folder that holds the drawing files as a CAD workspace. Any failure is
            // written to the trace log and the method returns null rather than an exception, so
            // callers test the result for null.
            IWorkspaceFactory pWorkspaceFactory = null;
            IWorkspace pWorkspace = null;
            try
            {
                pWorkspaceFactory = null;
                pWorkspaceFactory = new CadWorkspaceFactoryClass();
                // The second argument of OpenFromFile is a parent window handle; zero means no
                // window is attached to any prompt.
                pWorkspace = pWorkspaceFactory.OpenFromFile(workspacePath, 0);
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
            }
            return pWorkspace;
        }

        /// <summary>
        /// 获取CAD中线图层
        /// </summary>
        /// <param name="pCadWorkspace"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static IFeatureClass GetPolylineClassOfCad(ref IFeatureWorkspace pCadWorkspace, string fileName)
        {
            // CAD feature classes are addressed as the drawing file name, then '.dwg:' and the
            // geometry kind; for fileName 'site' this opens 'site.dwg:Polyline'. The workspace
            // passed in must already be a CAD workspace. A failed open is logged and gives null.
            IFeatureClass pFeatureClass = null;
            try
            {
                pFeatureClass = pCadWorkspace.OpenFeatureClass(fileName + ".dwg:Polyline");
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
            }
            return pFeatureClass;
        }
        /// <summary>
        /// 获取CAD中文本图层
        /// </summary>
        /// <param name="pCadWorkspace"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static IFeatureClass GetAnnotationClassOfCad(ref IFeatureWorkspace pCadWorkspace, string fileName)
        {
            // Same naming scheme with the Annotation suffix, which exposes the drawing's text
            // entities as a class. A failed open is logged and gives null.
            IFeatureClass pFeatureClass = null;
            try
            {
                pFeatureClass = pCadWorkspace.OpenFeatureClass(fileName + ".dwg:Annotation");
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
            }
            return pFeatureClass;
        }
        /// <summary>
        /// 获取CAD中面图层
        /// </summary>
        /// <param name="pCadWorkspace"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static IFeatureClass GetPolygonClassOfCad(ref IFeatureWorkspace pCadWorkspace, string fileName)
        {
            // Same naming scheme with the Polygon suffix. A drawing that yields no polygon class
            // makes OpenFeatureClass fail, and the result is a logged null.
            IFeatureClass pFeatureClass = null;
            try
            {
                pFeatureClass = pCadWorkspace.OpenFeatureClass(fileName + ".dwg:Polygon");
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
            }
            return pFeatureClass;
        }
        /// <summary>
        ///  获取CAD中三角网图层
        /// </summary>
        /// <param name="pCadWorkspace"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static IFeatureClass GetMultiPatchClassOfCad(ref IFeatureWorkspace pCadWorkspace, string fileName)
        {
            // Same naming scheme with the MultiPatch suffix, used for the drawing's
            // three-dimensional surface entities; null after a logged failure.
            IFeatureClass pFeatureClass = null;
            try
            {
                pFeatureClass = pCadWorkspace.OpenFeatureClass(fileName + ".dwg:MultiPatch");
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
            }
            return pFeatureClass;
        }
        /// <summary>
        /// 获取CAD中点图层
        /// </summary>
        /// <param name="pCadWorkspace"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static IFeatureClass GetPointClassOfCad(ref IFeatureWorkspace pCadWorkspace, string fileName)
        {
            // Same naming scheme with the Point suffix; null after a logged failure.
            IFeatureClass pFeatureClass = null;
            try
            {
                pFeatureClass = pCadWorkspace.OpenFeatureClass(fileName + ".dwg:Point");
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
            }
            return pFeatureClass;
        }
        #endregion 1.1

        #region 1.2 打开Shapefile数据工作空间
        /// <summary>
        /// 获取文件集中的某一Shapefile文件的类型
        /// </summary>
        /// <param name="workspacePath">Shapefile文件集的路径</param>
        /// <param name="name">Shapefile文件名称（带后缀名）</param>
        /// <returns></returns>
        public static string GetShpFeatureClassType(string workspacePath, string name)
        {
            // Opens a fresh shapefile workspace on every call, so repeated calls over one folder
            // pay the open cost each time. A folder that does not open and a file that does not
            // open both give an empty string, never null.
            IWorkspace pWorkspace = OpenShpFileWorkspace(workspacePath);
            if (pWorkspace == null)
            {
                return "";
            }
            IFeatureWorkspace pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
            IFeatureClass pClass = null;
            try
            {
                // Any failure to open the class is swallowed and reported only through the
                // empty-string result.
                pClass = pFeatureWorkspace.OpenFeatureClass(name);
            }
            catch (Exception)
            {
                return "";
            }
            // Checked before the shape type, so annotation classes are labelled as annotation
            // rather than by their geometry. The returned word is the Chinese label for
            // annotation.
            if (pClass.FeatureType == esriFeatureType.esriFTAnnotation)
            {
                return "注记";
            }
            // Elliptic arcs, circular arcs, lines and polylines map to the line label, polygons
            // and envelopes to the polygon label, and points and multipoints to the point label.
            // Multipatch and every other geometry type fall through to the empty string.
            switch (pClass.ShapeType)
            {
                case esriGeometryType.esriGeometryEllipticArc:
                case esriGeometryType.esriGeometryPolyline:
                case esriGeometryType.esriGeometryLine://根据现行标准——FileGDB空间数据交换格式》（征求意见稿） 5.2 空间对象 提到文件地理数据库不支持LINE和线的集合ARC
                case esriGeometryType.esriGeometryCircularArc:
                    return "线";
                case esriGeometryType.esriGeometryPolygon:
                case esriGeometryType.esriGeometryEnvelope:
                    return "面";
                case esriGeometryType.esriGeometryMultipoint:
                case esriGeometryType.esriGeometryPoint:
                    return "点";
                default:
                    return "";
            }
        }

        /// <summary>
        /// 获取Shp工作空间中的某一FeatureClass类型
        /// </summary>
        /// <param name="pFeatureWorkspace">Shp文件工作空间</param>
        /// <param name="name">FeatureClass名称（不带后缀名）</param>
        /// <returns></returns>
        public static string GetFeatureClassType(ref IFeatureWorkspace pFeatureWorkspace, string name)
        {
            // Same classification over an already opened workspace, but it returns LABEL, ARC,
            // POLYGON and POINT. These are the same words GetGeometryType yields for coverages, so
            // a shapefile class and a coverage subset can be compared by one label.
            IFeatureClass pClass = null;
            try
            {
                pClass = pFeatureWorkspace.OpenFeatureClass(name);
            }
            catch (Exception)
            {
                return "";
            }
            if (pClass.FeatureType == esriFeatureType.esriFTAnnotation)
            {
                return "LABEL";
            }
            switch (pClass.ShapeType)
            {
                case esriGeometryType.esriGeometryEllipticArc:
                case esriGeometryType.esriGeometryPolyline:
                case esriGeometryType.esriGeometryLine:  //根据现行标准——FileGDB空间数据交换格式》（征求意见稿） 5.2 空间对象 提到文件地理数据库不支持LINE和线的集合ARC
                case esriGeometryType.esriGeometryCircularArc:
                    return "ARC";
                case esriGeometryType.esriGeometryPolygon:
                case esriGeometryType.esriGeometryEnvelope:
                    return "POLYGON";
                case esriGeometryType.esriGeometryMultipoint:
                case esriGeometryType.esriGeometryPoint:
                    return "POINT";
                default:
                    return "";
            }
        }
        /// <summary>
        /// 打开Shp文件工作空间
        /// </summary>
        /// <param name="workspacePath">工作区路径</param>
        /// <returns></returns>
        public static IWorkspace OpenShpFileWorkspace(string workspacePath)
        {
            // The folder is handed to the factory through a DATABASE property rather than through
            // OpenFromFile. An open failure returns null without logging anything.
            IWorkspaceFactory pWsFactory = new ShapefileWorkspaceFactoryClass();
            IWorkspace pWorkspace = null;
            IPropertySet propertySet = new PropertySetClass();
            propertySet.SetProperty("DATABASE", workspacePath);
            try
            {
                pWorkspace = pWsFactory.Open(propertySet, 0);
            }
            catch (Exception)
            {
                pWorkspace = null;
                pWsFactory = null;
            }
            return pWorkspace;
        }

        /// <summary>
        /// 创建shape文件类
        /// </summary>
        /// <param name="fcSource">源要素</param>
        /// <param name="targetWorkspace">目标工作空间</param>
        /// <param name="targetFcName">名称</param>
        /// <param name="pSpatialReference">空间参考</param>
        /// <returns></returns>
        public static IFeatureClass CreateShapeFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetFcName, ISpatialReference pSpatialReference)
        {
            // Only a blank or all-space name is rejected here; a null name would throw from Trim
            // before the check.
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            ISpatialReference pSR = pSpatialReference;
            // High precision is switched on in the caller's own reference object, so the caller
            // sees this change after the method returns.
            IControlPrecision2 pCP2 = pSR as IControlPrecision2;
            pCP2.IsHighPrecision = true;
            IDataset pDataset = fcSource as IDataset;
            IWorkspace pSrcWorkspace = pDataset.Workspace;
            IWorkspace pDesWorkspace = targetWorkspace as IWorkspace;
            IFields pFields = fcSource.Fields;
            IField pField = null;
            // Stops at the first field of geometry type, so pField ends up holding the shape field
            // whose geometry definition is edited next.
            for (int i = 0; i < pFields.FieldCount; i++)
            {
                pField = pFields.get_Field(i);
                if (pField.Type == esriFieldType.esriFieldTypeGeometry)
                {
                    break;
                }
            }
            IFieldEdit pFieldEdit = pField as IFieldEdit;
            IGeometryDef pDef = pFieldEdit.GeometryDef;
            IGeometryDefEdit pDefEdit = pDef as IGeometryDefEdit;
            // The requested reference is written into the geometry definition taken from the
            // source's shape field before validation, so the field set handed to the checker
            // carries that reference into the new class.
            pDefEdit.SpatialReference = pSpatialReference;        
            IFields pNewFields = null;
            IEnumFieldError pEnumFieldError = null;
            // The field checker adapts the source fields to the target workspace's naming rules
            // and produces a new field set. The list of adjustments it reports is not inspected.
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            pFieldChecker.InputWorkspace = pSrcWorkspace;
            pFieldChecker.ValidateWorkspace = pDesWorkspace;
            pFieldChecker.Validate(pFields, out pEnumFieldError, out pNewFields);
            
            esriFeatureType pType = fcSource.FeatureType;
            IFeatureClass pFClass = null;
            try
            {
                // Created with no class ids, an empty keyword, and the source's feature type and
                // shape field name. A failure gives null and is not logged.
                pFClass = targetWorkspace.CreateFeatureClass(targetFcName, pNewFields, null, null, pType, fcSource.ShapeFieldName, "");
                return pFClass;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建shape文件类
        /// </summary>
        /// <param name="fcSource">源要素</param>
        /// <param name="targetWorkspace">目标工作空间</param>
        /// <param name="targetFcName">名称</param>
        /// <returns></returns>
        public static IFeatureClass CreateShapeFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetFcName)
        {
            // Unlike the overload above, the caller does not choose a spatial reference; the new
            // class takes whatever the validated source fields define.
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            // A throwaway layer is built only to reach the class's area of interest, whose spatial
            // reference then has high precision switched on.
            IFeatureLayer pFeatureLayer = new FeatureLayerClass();
            pFeatureLayer.FeatureClass = fcSource;
            ISpatialReference pSpatialReference111 = pFeatureLayer.AreaOfInterest.SpatialReference;
            IControlPrecision2 pCP2 = pSpatialReference111 as IControlPrecision2;
            pCP2.IsHighPrecision = true;
            IFields pFields = pFeatureLayer.FeatureClass.Fields;
            IFields pNewFields = null;
            IDataset pDataset = fcSource as IDataset;
            IWorkspace pSrcWorkspace = pDataset.Workspace;
            IWorkspace pDesWorkspace = targetWorkspace as IWorkspace;
            IEnumFieldError pEnumFieldError = null;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            pFieldChecker.InputWorkspace = pSrcWorkspace;
            pFieldChecker.ValidateWorkspace = pDesWorkspace;
            pFieldChecker.Validate(pFields, out pEnumFieldError, out pNewFields);

            esriFeatureType pType = fcSource.FeatureType;
            try
            {
                // Created with no class ids and an empty keyword. Here a failure is logged before
                // null is returned, unlike the overload above.
                IFeatureClass pFClass = targetWorkspace.CreateFeatureClass(targetFcName, pNewFields, null, null, pType, fcSource.ShapeFieldName, "");
                return pFClass;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }
        #endregion 1.2

        #region 1.3 打开PGDB工作空间
        /// <summary>
        /// 打开PGDB工作空间
        /// </summary>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public static bool IsPGDBWorkspace(string dbPath)
        {
            // True when the path opens as a personal geodatabase. The workspace is dropped at
            // once, and a failed open is also written to the trace log by
            // OpenPersonalGeoDBWorkSpace.
            IWorkspace pWorkspace = OpenPersonalGeoDBWorkSpace(dbPath);
            if (pWorkspace == null)
            {
                return false;
            }
            pWorkspace = null;
            return true;
        }
        /// <summary>
        /// 打开PGDB工作空间
        /// </summary>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public static IWorkspace OpenPersonalGeoDBWorkSpace(string dbPath)
        {
            IWorkspace pWorkspace = null;
            try
            {
                // Personal geodatabases open through the Access factory from the database file
                // path. A failure is logged and yields null.
                IWorkspaceFactory pWorkspaceFactory = new AccessWorkspaceFactoryClass();
                pWorkspace = pWorkspaceFactory.OpenFromFile(dbPath, 0);               
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                pWorkspace = null;
            }
            return pWorkspace;
        }
        public static ArrayList GetFeatureClassesOfPersonalGeoDBName(string dbPath)
        {
            // Collects class names in two passes: first the classes nested inside each feature
            // dataset, then the standalone classes at the workspace root. Returns null, not an
            // empty list, when the database cannot be opened, which differs from
            // GetFeatureClassesOfPersonalGeoDB.
            ArrayList pFeatureClassList = new ArrayList();
            IWorkspace pWorkspace = null;
            IEnumDatasetName pEnumDatasetName1 = null;
            IDatasetName pDatasetName1 = null;
            IEnumDatasetName pEnumDatasetName2 = null;
            IDatasetName pDatasetName2 = null;
            pWorkspace = OpenPersonalGeoDBWorkSpace(dbPath);
            if (pWorkspace == null)
            {
                return null;
            }
            pEnumDatasetName2 = pWorkspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            pDatasetName1 = pEnumDatasetName2.Next();
            while (pDatasetName1 != null)
            {
                // SubsetNames enumerates the names of the classes stored inside one feature
                // dataset.
                pEnumDatasetName1 = pDatasetName1.SubsetNames;
                while ((pDatasetName2 = pEnumDatasetName1.Next()) != null)
                {
                    pFeatureClassList.Add(pDatasetName2.Name);
                }
                pDatasetName1 = pEnumDatasetName2.Next();
            }
            // The dataset enumerator is released before the variable is reused for the root-level
            // pass, so the first COM enumerator does not linger.
            if (Marshal.IsComObject(pEnumDatasetName2)) Marshal.ReleaseComObject(pEnumDatasetName2);

            // Second pass: classes that sit directly in the workspace, not inside any feature
            // dataset.
            pEnumDatasetName2 = pWorkspace.get_DatasetNames(esriDatasetType.esriDTFeatureClass);
            pDatasetName1 = pEnumDatasetName2.Next();
            while (pDatasetName1 != null)
            {
                pFeatureClassList.Add(pDatasetName1.Name);
                pDatasetName1 = pEnumDatasetName2.Next();
            }
            if (Marshal.IsComObject(pEnumDatasetName2)) Marshal.ReleaseComObject(pEnumDatasetName2);

            return pFeatureClassList;
        }
        public static string GetFeatureClassTypeOfPGDB(string dbpath, string name)
        {
            // Path-based form of the shapefile label lookup for personal geodatabases. It opens
            // the database on each call, and an unopenable database and a missing class both give
            // an empty string.
            IWorkspace pWorkspace = OpenPersonalGeoDBWorkSpace(dbpath);
            if (pWorkspace == null)
            {
                return "";
            }
            IFeatureWorkspace pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
            IFeatureClass pClass = null;
            try
            {
                pClass = pFeatureWorkspace.OpenFeatureClass(name);
            }
            catch (Exception)
            {
                return "";
            }
            // Annotation is tested before the geometry switch, as in the shapefile version, and
            // yields the Chinese annotation label.
            if (pClass.FeatureType == esriFeatureType.esriFTAnnotation)
            {
                return "注记";
            }
            switch (pClass.ShapeType)
            {
                case esriGeometryType.esriGeometryEllipticArc:
                case esriGeometryType.esriGeometryPolyline:
                case esriGeometryType.esriGeometryLine://根据现行标准——FileGDB空间数据交换格式》（征求意见稿） 5.2 空间对象 提到文件地理数据库不支持LINE和线的集合ARC
                case esriGeometryType.esriGeometryCircularArc:
                    return "线";
                case esriGeometryType.esriGeometryPolygon:
                case esriGeometryType.esriGeometryEnvelope:
                    return "面";
                case esriGeometryType.esriGeometryMultipoint:
                case esriGeometryType.esriGeometryPoint:
                    return "点";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Same classification over an open workspace; the caller keeps ownership of the workspace,
        /// and a failed open gives an empty string.
        /// </summary>
        public static string GetFeatureClassTypeOfPGDB(ref IFeatureWorkspace pFeatureWorkspace, string name)
        {
            IFeatureClass pClass = null;
            try
            {
                pClass = pFeatureWorkspace.OpenFeatureClass(name);
            }
            catch (Exception)
            {
                return "";
            }
            if (pClass.FeatureType == esriFeatureType.esriFTAnnotation)
            {
                return "注记";
            }
            switch (pClass.ShapeType)
            {
                case esriGeometryType.esriGeometryEllipticArc:
                case esriGeometryType.esriGeometryPolyline:
                case esriGeometryType.esriGeometryLine://根据现行标准——FileGDB空间数据交换格式》（征求意见稿） 5.2 空间对象 提到文件地理数据库不支持LINE和线的集合ARC
                case esriGeometryType.esriGeometryCircularArc:
                    return "线";
                case esriGeometryType.esriGeometryPolygon:
                case esriGeometryType.esriGeometryEnvelope:
                    return "面";
                case esriGeometryType.esriGeometryMultipoint:
                case esriGeometryType.esriGeometryPoint:
                    return "点";
                default:
                    return "";
            }
        }
        public static ArrayList GetFeatureClassesOfPersonalGeoDB(string dbPath)
        {
            // Like the name lister above but returns opened IFeatureClass objects, in the same
            // nested-then-standalone order. An unopenable database gives an empty list rather than
            // null.
            ArrayList pFeatureClassList = new ArrayList();

            IWorkspace pWorkspace = null;
            IFeatureClassContainer pFC = null;
            int j = 0;
            IDataset pDataset1 = null;
            IEnumDataset pEnumDataset1 = null;
            IFeatureClass pFeatureClass1 = null;

            pWorkspace = OpenPersonalGeoDBWorkSpace(dbPath);
            if (pWorkspace == null)
            {
                return pFeatureClassList;
            }
            pEnumDataset1 = pWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            pDataset1 = pEnumDataset1.Next();
            while (pDataset1 != null)
            {
                // Each feature dataset is cast to its class container so its classes can be
                // fetched by index from 0 to ClassCount minus one.
                pFC = (IFeatureClassContainer)pDataset1;
                for (j = 0; j < pFC.ClassCount; j++)
                {
                    pFeatureClass1 = pFC.get_Class(j);
                    IDataset pDataset = (IDataset)pFeatureClass1;
                    pFeatureClassList.Add(pFeatureClass1);
                }
                pDataset1 = pEnumDataset1.Next();
            }
            if (Marshal.IsComObject(pEnumDataset1)) Marshal.ReleaseComObject(pEnumDataset1);
            pEnumDataset1 = pWorkspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
            pDataset1 = pEnumDataset1.Next();
            while (pDataset1 != null)
            {
                // Root-level datasets of the feature class type are cast straight to IFeatureClass
                // and added.
                pFeatureClass1 = (IFeatureClass)pDataset1;
                pFeatureClassList.Add(pFeatureClass1);
                pDataset1 = pEnumDataset1.Next();
            }
            if (Marshal.IsComObject(pEnumDataset1)) Marshal.ReleaseComObject(pEnumDataset1);

            return pFeatureClassList;
        }
        public static Hashtable GetAnnoFeatureClassesOfPersonalGeoDB(string dbPath, ref ArrayList name)
        {
            // Keeps only annotation classes. Each name is appended to the caller's list, which is
            // not cleared first, and mapped to its class in the returned table. A repeated name
            // makes Hashtable.Add throw, and nothing here catches it.
            Hashtable hash = new Hashtable();
            IWorkspace pWorkspace = null;
            IFeatureClassContainer pFC = null;
            int j = 0;
            IDataset pDataset1 = null;
            IDataset pDataset2 = null;
            IEnumDataset pEnumDataset1 = null;
            IFeatureClass pFeatureClass1 = null;

            pWorkspace = OpenPersonalGeoDBWorkSpace(dbPath);
            if (pWorkspace == null)
            {
                return hash;
            }
            pEnumDataset1 = pWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            pDataset1 = pEnumDataset1.Next();
            while (pDataset1 != null)
            {
                pFC = (IFeatureClassContainer)pDataset1;
                for (j = 0; j < pFC.ClassCount; j++)
                {
                    pFeatureClass1 = pFC.get_Class(j);
                    // Only annotation classes pass; simple feature classes nested in the same
                    // dataset are ignored.
                    if (pFeatureClass1.FeatureType == esriFeatureType.esriFTAnnotation)
                    {
                        pDataset2 = pFeatureClass1 as IDataset;
                        name.Add(pDataset2.Name);
                        hash.Add(pDataset2.Name, pFeatureClass1);
                    }
                }
                pDataset1 = pEnumDataset1.Next();
            }
            if (Marshal.IsComObject(pEnumDataset1)) Marshal.ReleaseComObject(pEnumDataset1);

            pEnumDataset1 = pWorkspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
            pDataset1 = pEnumDataset1.Next();
            while (pDataset1 != null)
            {
                pFeatureClass1 = (IFeatureClass)pDataset1;
                // The same annotation test is applied to standalone classes at the workspace root.
                if (pFeatureClass1.FeatureType == esriFeatureType.esriFTAnnotation)
                {                   
                    name.Add(pDataset1.Name);
                    hash.Add(pDataset1.Name, pFeatureClass1);
                }
                pDataset1 = pEnumDataset1.Next();
            }
            if (Marshal.IsComObject(pEnumDataset1)) Marshal.ReleaseComObject(pEnumDataset1);

            return hash;
        }
        #endregion 1.3

        #region 1.4  打开Coverage工作空间
        /// <summary>
        /// 判断指定路径是否是Coverage文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsCoverageWorkspace(string path)
        {
            // True when the path opens with the ArcInfo factory. Unlike the personal geodatabase
            // check, a failed open is not logged.
            IWorkspace pWorkspace = OpenCoverageFileWorkspace(path);
            if (pWorkspace == null)
            {
                return false;
            }
            pWorkspace = null;
            return true;
        }
        /// <summary>
        /// 打开Coverage工作空间
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static IWorkspace OpenCoverageFileWorkspace(string path)
        {
            // Coverages open through the ArcInfo workspace factory from their folder. Any failure
            // is swallowed and null returned.
            IWorkspaceFactory pWorkspaceFactory = new ArcInfoWorkspaceFactoryClass();
            IWorkspace pWorkspace = null;
            try
            {
                pWorkspace = pWorkspaceFactory.OpenFromFile(path, 0);
            }
            catch (Exception)
            {
                pWorkspace = null;
            }
            pWorkspaceFactory = null;
            return pWorkspace;
        }
        /// <summary>
        /// 打开Coverage工作空间中的Coverage图层
        /// </summary>
        /// <param name="workspacepath"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static IFeatureClass OpenCoverageFeatureClass(string workspacepath,string name)
        {
            // A coverage opens as a feature dataset. Its coverage type is turned into a label by
            // GetGeometryType, and the subset whose upper-cased alias equals that label is
            // returned. A region coverage, for example, looks for the subset aliased POLYGON.
            IWorkspace pWorkspace = OpenCoverageFileWorkspace(workspacepath);
            if (pWorkspace == null)
            {
                return null;
            }
            IFeatureWorkspace pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
            IDataset pFeatureDataset = null;
            try
            {
                pFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(name) as IDataset;
            }
            catch (Exception)
            {
                return null;
            }
            // The full name of a coverage dataset exposes ICoverageName, which reports the
            // coverage's own type.
            ICoverageName pCoverageName = pFeatureDataset.FullName as ICoverageName;
            string type = GetGeometryType(pCoverageName.CoverageType);
            IEnumDataset pEnumDataset = pFeatureDataset.Subsets;
            IDataset pDataset = null;
            IFeatureClass pFclass = null;
            while ((pDataset = pEnumDataset.Next()) != null)
            {
                pFclass = pDataset as IFeatureClass;
                // If no subset matches, the loop ends with the last subset it visited still in
                // pFclass, and that class is returned. A coverage with no subsets gives null.
                if (pFclass.AliasName.ToUpper() == type)
                {
                    break;
                }
            }
            if (Marshal.IsComObject(pEnumDataset)) Marshal.ReleaseComObject(pEnumDataset);
            return pFclass;
        }
        /// <summary>
        /// Here the caller names the subset kind directly, such as 'arc', which matches alias ARC
        /// after upper-casing. A blank kind returns null.
        /// </summary>
        public static IFeatureClass OpenCoverageFeatureClass(string workspacepath, string name, string featuretype)
        {
            IWorkspace pWorkspace = OpenCoverageFileWorkspace(workspacepath);
            if (pWorkspace == null)
            {
                return null;
            }
            IFeatureWorkspace pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
            IDataset pFeatureDataset = null;
            try
            {
                pFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(name) as IDataset;
            }
            catch (Exception)
            {
                return null;
            }
            string type = featuretype.ToUpper();
            if (type.Trim().Length == 0)
            {
                return null;
            }
            IEnumDataset pEnumDataset = pFeatureDataset.Subsets;
            IDataset pDataset = null;
            bool r = false;
            IFeatureClass pFclass = null;
            while ((pDataset = pEnumDataset.Next()) != null)
            {
                pFclass = pDataset as IFeatureClass;
                if (pFclass.AliasName.ToUpper() == type)
                {
                    r = true;
                    break;
                }
            }
            // Without a hit the last visited subset is dropped, so a search with no match returns
            // null instead of some other class.
            if (!r)
            {
                pFclass = null;
            }
            if (Marshal.IsComObject(pEnumDataset)) Marshal.ReleaseComObject(pEnumDataset);
            return pFclass;
        }

        /// <summary>
        /// Returns null when the workspace does not open but an empty string when the coverage
        /// itself does not, so a caller can tell the two failures apart.
        /// </summary>
        public static string GetCoverageFeatureClassType(string workspacepath, string name)
        {
            IWorkspace pWorkspace = OpenCoverageFileWorkspace(workspacepath);
            if (pWorkspace == null)
            {
                return null;
            }
            IFeatureWorkspace pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
            IDataset pFeatureDataset = null;
            try
            {
                pFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(name) as IDataset;
            }
            catch (Exception)
            {
                return "";
            }
            ICoverageName pCoverageName = pFeatureDataset.FullName as ICoverageName;
            return GetGeometryType(pCoverageName.CoverageType);
        }

        /// <summary>
        /// Same lookup over an already opened workspace. Only a missing coverage can fail here,
        /// giving an empty string.
        /// </summary>
        public static string GetCoverageFeatureClassType(ref IFeatureWorkspace pFeatureWorkspace, string name)
        {
            IDataset pFeatureDataset = null;
            try
            {
                pFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(name) as IDataset;
            }
            catch (Exception)
            {
                return "";
            }
            ICoverageName pCoverageName = pFeatureDataset.FullName as ICoverageName;
            return GetGeometryType(pCoverageName.CoverageType);
        }

        /// <summary>
        /// Mirrors the path-based overload on an open workspace, including returning the last
        /// visited subset when no alias matches the coverage's type.
        /// </summary>
        public static IFeatureClass OpenCoverageFeatureClass(ref IFeatureWorkspace pFeatureWorkspace, string name)
        {
            IDataset pFeatureDataset = null;
            try
            {
                pFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(name) as IDataset;
            }
            catch (Exception)
            {
                return null;
            }
            ICoverageName pCoverageName = pFeatureDataset.FullName as ICoverageName;
            string type = GetGeometryType(pCoverageName.CoverageType);
            IEnumDataset pEnumDataset = pFeatureDataset.Subsets;
            IDataset pDataset = null;
            IFeatureClass pFclass = null;
            while ((pDataset = pEnumDataset.Next()) != null)
            {
                pFclass = pDataset as IFeatureClass;
                if (pFclass.AliasName.ToUpper() == type)
                {
                    break;
                }
            }
            if (Marshal.IsComObject(pEnumDataset)) Marshal.ReleaseComObject(pEnumDataset);
            return pFclass;
        }

        /// <summary>
        /// Mirrors the path-based featuretype overload on an open workspace: a blank kind or no
        /// matching subset gives null.
        /// </summary>
        public static IFeatureClass OpenCoverageFeatureClass(ref IFeatureWorkspace pFeatureWorkspace, string name, string featuretype)
        {
            IDataset pFeatureDataset = null;
            try
            {
                pFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(name) as IDataset;
            }
            catch (Exception)
            {
                return null;
            }
            string type = featuretype.ToUpper();
            if (type.Trim().Length == 0)
            {
                return null;
            }
            bool r = false;
            IEnumDataset pEnumDataset = pFeatureDataset.Subsets;
            IDataset pDataset = null;
            IFeatureClass pFclass = null;
            while ((pDataset = pEnumDataset.Next()) != null)
            {
                pFclass = pDataset as IFeatureClass;
                if (pFclass.AliasName.ToUpper() == type)
                {
                    r = true;
                    break;
                }
            }
            if (!r)
            {
                pFclass = null;
            }
            if (Marshal.IsComObject(pEnumDataset)) Marshal.ReleaseComObject(pEnumDataset);
            return pFclass;
        }

        /// <summary>
        /// 获取coverage工作空间中所有featuredataset集合
        /// </summary>
        /// <param name="workspacepath"></param>
        /// <returns></returns>
        public static ArrayList GetNamesOfCoverageFeatureClass(string workspacepath)
        {
            // Each coverage appears in its workspace as a feature dataset, so listing feature
            // dataset names gives the coverage names. Null when the workspace does not open, an
            // empty list when it holds no coverages.
            ArrayList list = null;
            IWorkspace pWorkspace = OpenCoverageFileWorkspace(workspacepath);
            if (pWorkspace == null)
            {
                return list;
            }
            list = new ArrayList();
            IEnumDatasetName pDatasetNames = pWorkspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            IDatasetName pDatasetName = null;
            while ((pDatasetName = pDatasetNames.Next()) != null)
            {
                list.Add(pDatasetName.Name);
            }
            if (Marshal.IsComObject(pDatasetNames)) Marshal.ReleaseComObject(pDatasetNames);
            return list;
        }
        /// <summary>
        /// 获取Coverage工作空间中所有FeatureClass的名称
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <returns></returns>
        public static ArrayList GetNamesOfCoverageFeatureClass(ref IWorkspace pWorkspace)
        {
            // Lists coverage names from a workspace the caller already holds. The caller keeps
            // ownership of the workspace; only the enumerator is released here.
            ArrayList list = new ArrayList();
            IEnumDatasetName pDatasetNames = pWorkspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            IDatasetName pDatasetName = null;
            while ((pDatasetName = pDatasetNames.Next()) != null)
            {
                list.Add(pDatasetName.Name);
            }
            if (Marshal.IsComObject(pDatasetNames)) Marshal.ReleaseComObject(pDatasetNames);
            return list;
        }
        /// <summary>
        /// 返回几何信息所对应的几何类型
        /// </summary>
        /// <param name="pType"></param>
        /// <returns></returns>
        private static string GetGeometryType(esriCoverageType pType)
        {
            // Label points map to LABEL, lines to ARC, nodes to POINT and regions to POLYGON. Any
            // other coverage type gives an empty string, which then matches no subset alias in the
            // lookups above.
            switch (pType)
            {
                case esriCoverageType.esriCoverageLabelPoint:
                    return "LABEL";
                case esriCoverageType.esriCoverageLine:
                    return "ARC";
                case esriCoverageType.esriCoverageNode:
                    return "POINT";
                case esriCoverageType.esriCoverageRegion:
                    return "POLYGON"; 
                default:
                    return "";
            }
        }

        #endregion 1.4

        #region 1.5  打开注记图层
        /// <summary>
        /// 将某一factureclass作为注记图层打开
        /// </summary>
        /// <param name="pFWorksapce"></param>
        /// <param name="fcName"></param>
        /// <returns></returns>
        public static IFeatureLayer OpenAnnotationLayer(ref IFeatureWorkspace pFWorksapce, string fcName)
        {
            // The graphics layer factory is created on first use and kept in a static field for
            // later calls. A layer is returned only when its class exists and is an annotation
            // class; an exception is logged and gives null.
            IFeatureLayer fl = null;
            try
            {
                if (pFDOGraphicsLayerFactory == null)
                {
                    pFDOGraphicsLayerFactory = new FDOGraphicsLayerFactoryClass();
                }
                // The null feature dataset argument means no containing dataset is named, and the
                // class is looked up by fcName in the workspace.
                fl = (IFeatureLayer)pFDOGraphicsLayerFactory.OpenGraphicsLayer(pFWorksapce, null, fcName);
                if (fl.FeatureClass == null)
                {
                    return null;
                }
                // A class that opens but is not annotation is rejected, so callers get either an
                // annotation layer or null.
                if (fl.FeatureClass.FeatureType != esriFeatureType.esriFTAnnotation)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
            return fl;
        }
        #endregion 1.5

        #endregion 1工作空间

        #region 2 一般函数
        /// <summary>
        /// Factory shared by every OpenAnnotationLayer call. It stays null until the first call
        /// creates it and is never released here.
        /// </summary>
        private static IFDOGraphicsLayerFactory pFDOGraphicsLayerFactory = null;

        #region 2.1  清空要素
        /// <summary>
        /// 数据加工工具中使用此方法清空要素类中的所有要素
        /// </summary>
        /// <param name="fcTarget"></param>
        public static bool ClearFeatures(ref IFeatureClass fcTarget,IFeature pFeatTarget)
        {
            // Deletes either every feature of fcTarget, when pFeatTarget is null, or only
            // pFeatTarget, inside one edit operation. Only simple and annotation classes are
            // accepted; other types return false before any session is opened.
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple && fcTarget.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }

            IWorkspaceEdit editWS = null;
           
            try
            {
                IDataset pTargetDataset = (IDataset)fcTarget;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;

                IFeatureWorkspace targetFWorkspace = pTargetWorkspace as IFeatureWorkspace;

                editWS = targetFWorkspace as IWorkspaceEdit;
                
                // A session is started only when none is running. Versioned data gets a plain
                // session. Non-versioned data tries a non-versioned multiuser session when the
                // workspace offers that mode, and falls back to a plain session if the mode is
                // missing or the call throws. The false argument turns off undo and redo.
                if (!editWS.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        editWS.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = targetFWorkspace as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    editWS.StartEditing(false);
                                }
                            }
                            else
                                editWS.StartEditing(false);
                        }
                        else
                        {
                            editWS.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    // If no session could be started, the method gives up with false before
                    // touching any row.
                    if (!editWS.IsBeingEdited())
                    {
                        return false;
                    }
                }

                // One edit operation wraps all the deletions, so they are stopped together below.
                editWS.StartEditOperation();
                if (pFeatTarget == null)
                {
                    // Search with recycling off hands out a separate feature object for each row,
                    // and each row is deleted through its own object.
                    IFeatureCursor fcur = fcTarget.Search(null, false);
                    IFeature f = fcur.NextFeature();
                    while (f != null)
                    {
                        f.Delete();
                        f = fcur.NextFeature();
                    }
                    if (fcur != null)
                    {
                        // The search cursor is released as soon as the loop ends, before the
                        // operation is stopped.
                        ComReleaser.ReleaseCOMObject(fcur);
                        fcur = null;
                    }
                }
                else
                {
                    // The given feature is deleted without checking that it belongs to fcTarget;
                    // fcTarget serves only for the type check and to find the workspace whose
                    // session is used.
                    pFeatTarget.Delete();
                }
                editWS.StopEditOperation();
                // StopEditing(true) saves and closes the session, including a session that was
                // already open before this call.
                editWS.StopEditing(true);
            }
            catch (Exception ex)
            {
                // On failure the open operation and session are ended without saving, so the
                // deletions made in this call are not kept. The error is logged and false
                // returned.
                if (editWS.IsBeingEdited())
                {
                    editWS.StopEditOperation();
                    editWS.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        #endregion 2.1

        #region 2.3 数据提取
        /// <summary>
        /// Appends every feature of fcSource to fcTarget. Fields are matched either by the caller's
        /// pVsFlds pairs or, when that list is null or empty, by GetCommonCustomFields. Both
        /// classes must be simple and share one shape type. This overload writes through an insert
        /// cursor without opening an edit session of its own.
        /// </summary>
        public static bool CopyFeatures(ref IFeatureClass fcSource, ref IFeatureClass fcTarget, System.Collections.ArrayList pVsFlds)
        {
            if (fcSource.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcSource.ShapeType != fcTarget.ShapeType)
            {
                return false;
            }
            int nCount = 0;
            IGeoDataset pSGeoDataset = fcSource as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSSpatialRF = pSGeoDataset.SpatialReference;
            ISpatialReference pTSpatialRF = pTGeoDataset.SpatialReference;
            bool isProj = false;

            // When neither reference is an unknown system, geometries are projected only if the
            // utility reports the two references unequal.
            if (!((pSSpatialRF is UnknownCoordinateSystem) || ( pTSpatialRF is UnknownCoordinateSystem)))
            {
                isProj = !(Valralia.ADF.GIS.Utility.SpatialReferenceUtil.IsEqual(pSSpatialRF, pTSpatialRF));
            }
            else if (pSSpatialRF.Name != pTSpatialRF.Name && !pSSpatialRF.Name.Contains("nknown") && !pTSpatialRF.Name.Contains("nknown"))
            {
                // Reached when at least one side is an unknown system. Projection is still chosen
                // when the two names differ and neither name contains 'nknown', a test that
                // matches 'Unknown' and 'unknown' alike.
                isProj = true;
            }
            else
            {
                isProj = false;
            }
            
            
            try
            {
                ArrayList customFields = new ArrayList();
                if (pVsFlds == null || pVsFlds.Count == 0)
                {
                    // Entries from GetCommonCustomFields are SrcVsDesField pairs, the same shape
                    // the caller's pVsFlds must have, because the loop below casts every entry to
                    // that type.
                    customFields = GetCommonCustomFields(ref fcSource, ref fcTarget);
                }
                else
                {
                    customFields = pVsFlds;
                }
                IDataset pTargetDataset = (IDataset)fcTarget;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureCursor fSourceCur = fcSource.Search(null, false);
                IFeatureBuffer fTargetBuffer = null;
                IFeature fSourceFeat = null;
                // Insert(true) requests a buffered insert cursor, which holds rows until Flush is
                // called. That is why the loop flushes every thousand rows and once more at the
                // end.
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                IGeometry pGeom = null;
                fSourceFeat = fSourceCur.NextFeature();
                int i = 0;
                string srcName = "";
                string desName = "";
                SrcVsDesField s;
                while (fSourceFeat != null)
                {
                    // The counter rises before the shape check, so features skipped for having no
                    // shape still count toward the batch of a thousand.
                    nCount++;
                    fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    try
                    {
                        // ShapeCopy returns a copy, so projecting it leaves the source feature's
                        // own geometry unchanged.
                        pGeom = fSourceFeat.ShapeCopy;
                        if (isProj)
                        {
                            try
                            {
                                // A projection failure is logged and the copy goes on with the
                                // geometry as it stands, in the source's coordinates.
                                pGeom.Project(pTSpatialRF);
                            }
                            catch (Exception exx)
                            {
                                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(exx);
                            }
                        }
                        if (pGeom == null && fSourceFeat.ShapeCopy!=null)
                        {
                            Valralia.ADF.MIS.Utility.Core.TraceHandler.AddDebugMsg("投影转化时出错");
                        }
                        fTargetBuffer.Shape = pGeom;
                        // A feature without a shape is passed over. Nothing is inserted for it and
                        // the loop moves to the next source row.
                        if (fTargetBuffer.Shape == null)
                        {
                            fSourceFeat = fSourceCur.NextFeature();
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception while taking or assigning the shape ends the whole copy at
                        // once with false.
                        Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                        return false;
                    }
                    for (i = 0; i < customFields.Count; i++)
                    {
                        // Each entry is cast to SrcVsDesField and copied from its source name to
                        // its destination name. A failure on one field is ignored and the
                        // remaining fields still run.
                        s = (SrcVsDesField)customFields[i];
                        srcName = s.srcName;
                        desName = s.desName;
                        try
                        {
                            CopyFieldValueByName(ref fSourceFeat, srcName, ref fTargetBuffer, desName);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                    try
                    {
                        // An insert failure is logged and the loop goes on with the next feature,
                        // so true at the end does not mean every row arrived.
                        fTargetCur.InsertFeature(fTargetBuffer);
                    }
                    catch (Exception ex)
                    {
                        Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                    }
                    // Worked example: 2,500 source rows are flushed after rows 1,000 and 2,000,
                    // and the closing Flush writes the last 500.
                    if (nCount == 1000)
                    {
                        fTargetCur.Flush();
                        nCount = 0;
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (nCount > 0)
                {
                    fTargetCur.Flush();
                }

                ComReleaser.ReleaseCOMObject(fSourceCur);
                ComReleaser.ReleaseCOMObject(fTargetCur);
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// ArchGIS 数据提取 要素数据操作
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="fcTarget"></param>
        /// <param name="fldname"></param>
        /// <param name="fldvalue"></param>
        /// <returns></returns>
        public static bool CopyFeatures(ref IFeatureClass fcSource, ref IFeatureClass fcTarget,out bool IsCanceled,string fldname,string fldvalue)
        {
            // Copies like the overload above but inside an edit session, stamps fldvalue into
            // field fldname of every new row, and can stop early. On a stop it deletes every
            // target row whose fldname equals fldvalue before saving, including rows that carried
            // that value before the call.
            IsCanceled = false;
            if (fcSource.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcSource.ShapeType != fcTarget.ShapeType)
            {
                return false;
            }

            int nCount = 0;
            IWorkspaceEdit pEditWorkspace = null;
            IGeoDataset pSGeoDataset = fcSource as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSSpatialRF = pSGeoDataset.SpatialReference;
            ISpatialReference pTSpatialRF = pTGeoDataset.SpatialReference;
            bool isProj = false;
            // In this overload an unknown system on either side simply turns projection off; names
            // are not compared.
            if (!((pSSpatialRF is UnknownCoordinateSystem) || (pTSpatialRF is UnknownCoordinateSystem)))
            {
                isProj = !(Valralia.ADF.GIS.Utility.SpatialReferenceUtil.IsEqual(pSSpatialRF, pTSpatialRF));
            }
            else
            {
                isProj = false;
            }

            try
            {
                // Common fields come from GetCommonCustomFields, and each entry's string form is
                // what is looked up below as the field name.
                ArrayList customFields = GetCommonCustomFields(ref fcSource, ref fcTarget);

                IDataset pTargetDataset = (IDataset)fcTarget;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;
                
                // The session is opened with the same versioned, multiuser and plain fallbacks as
                // in ClearFeatures, and only when none is running.
                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    // With no running session nothing is written; false is returned before either
                    // cursor is opened.
                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fSourceCur = fcSource.Search(null, false);
                IFeatureBuffer fTargetBuffer = null;
                IFeature fSourceFeat = null;
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                fSourceFeat = fSourceCur.NextFeature();
                int i = 0;
                string srcName = "";
                string desName = "";
               
                IGeometry pGeom = null;
                bool IsConvertErr = false;
                while (fSourceFeat != null)
                {
                    // IsCancel is polled before each feature, so a cancel takes effect between
                    // features, not halfway through one. IsCanceled tells the caller the cleanup
                    // below ran.
                    if (IsCancel)
                    {
                        IsCanceled = true;
                        break;
                    }
                    IsConvertErr = false;
                    fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    pGeom = fSourceFeat.ShapeCopy;
                    if (isProj)
                    {
                        // Projection sits outside the shape try block, so a projection error jumps
                        // to the outer catch and the whole session is discarded.
                        pGeom.Project(pTSpatialRF);
                    }
                    try
                    {
                        fTargetBuffer.Shape = pGeom;
                        //错误点在Expand空间索引，不确定
                        //如果shp的行列数增加，会报错“XY 分辨率或 XY 域设置不当”
                    }
                    catch (Exception ex)
                    {
                        // A failed shape write asks the handler only when IsShowError is set and
                        // IsUseSameSet is not; otherwise the standing IsContinue value decides.
                        IsConvertErr = true;
                        if (IsShowError && !IsUseSameSet)
                        {
                            fd(ref IsContinue);
                        }
                    }
                    // With a failure and IsContinue false the run counts as cancelled. The loop
                    // stops and the cleanup after it removes the stamped rows.
                    if (IsConvertErr && !IsContinue)
                    {
                        IsCanceled = true;
                        break;
                    }
                    // Shared attribute values are copied one by one; a failure on any single field
                    // is ignored.
                    for (i = 0; i < customFields.Count; i++)
                    {
                        srcName = customFields[i].ToString();
                        try
                        {
                            CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcName);
                        }
                        catch (Exception e)
                        { }
                    }
                    // The stamp is written after the shared fields, so it replaces any value
                    // copied into the same field. A missing fldname is skipped without notice by
                    // SetFieldValueByName.
                    SetFieldValueByName(ref fTargetBuffer, fldname, fldvalue);
                    try
                    {
                        fTargetCur.InsertFeature(fTargetBuffer);
                        // Here the counter rises only after a successful insert, so batches count
                        // written rows rather than source rows.
                        nCount++;
                    }
                    catch(Exception ex)
                    { }
                    if (fTargetBuffer != null)
                    {
                        // Each buffer is released right after its insert, so only one COM buffer
                        // is alive at a time.
                        if (Marshal.IsComObject(fTargetBuffer)) Marshal.ReleaseComObject(fTargetBuffer);
                    }
                    if (nCount == 1000)
                    {
                        fTargetCur.Flush();
                        nCount = 0;
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (nCount > 0)
                {
                    fTargetCur.Flush();
                }
                IFeatureCursor rCursor = null;
                if (IsCanceled)
                {
                    // The filter compares fldname with the stamp as a quoted text literal. Quotes
                    // in the value are doubled, so a stamp a'b becomes 'a''b' in the clause, and a
                    // null value becomes ''.
                    IQueryFilter queryf = new QueryFilterClass();
                    queryf.WhereClause = fldname + " = '" + (fldvalue ?? "").Replace("'", "''") + "'";
                    // An update cursor with recycling off walks the matching rows, and
                    // DeleteFeature removes the current row at each step.
                    rCursor = fcTarget.Update(queryf, false);
                    while (rCursor.NextFeature() != null)
                    {
                        rCursor.DeleteFeature();
                    }
                }
                
                // The session is saved both after a full run and after a cancel; after a cancel,
                // saving keeps the deletions just made.
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (rCursor != null)
                {
                    if (Marshal.IsComObject(rCursor)) Marshal.ReleaseComObject(rCursor);
                }
                if (Marshal.IsComObject(fSourceCur)) Marshal.ReleaseComObject(fSourceCur);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                // Ending without saving throws away every row flushed in this call, since they all
                // belong to the one operation and session.
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// ArchGIS 数据提取 要素数据操作
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="fcTarget"></param>
        /// <returns></returns>
        public static bool CopyFeatures(ref IFeatureClass fcSource, ref IFeatureClass fcTarget)
        {
            // Plain full copy inside an edit session, with no stamp and no cancel check. Shape,
            // field and insert failures are all swallowed, so true means the loop finished, not
            // that every row was written.
            if (fcSource.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcSource.ShapeType != fcTarget.ShapeType)
            {
                return false;
            }

            int nCount = 0;
            IWorkspaceEdit pEditWorkspace = null;
            IGeoDataset pSGeoDataset = fcSource as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSSpatialRF = pSGeoDataset.SpatialReference;
            ISpatialReference pTSpatialRF = pTGeoDataset.SpatialReference;
            bool isProj = false;
            if (!((pSSpatialRF is UnknownCoordinateSystem) || (pTSpatialRF is UnknownCoordinateSystem)))
            {
                isProj = !(Valralia.ADF.GIS.Utility.SpatialReferenceUtil.IsEqual(pSSpatialRF, pTSpatialRF));
            }
            else
            {
                isProj = false;
            }

            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fcSource, ref fcTarget);

                IDataset pTargetDataset = (IDataset)fcTarget;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                // Session start uses the same fallbacks as ClearFeatures; a session already open
                // is reused and still closed with a save at the end.
                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fSourceCur = fcSource.Search(null, false);
                IFeatureBuffer fTargetBuffer = null;
                IFeature fSourceFeat = null;
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                fSourceFeat = fSourceCur.NextFeature();
                int i = 0;
                string srcName = "";
                string desName = "";

                IGeometry pGeom = null;
                while (fSourceFeat != null)
                {
                    // Here the counter rises for every source row, whether or not its insert
                    // succeeds, so a flush happens after each thousand source rows.
                    nCount++;
                    fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    pGeom = fSourceFeat.ShapeCopy;
                    if (isProj)
                    {
                        // A projection error here is outside the inner try blocks and ends the run
                        // through the outer catch, with the session discarded.
                        pGeom.Project(pTSpatialRF);
                    }
                    try
                    {
                        fTargetBuffer.Shape = pGeom;
                        //错误点在Expand空间索引，不确定
                        //如果shp的行列数增加，会报错“XY 分辨率或 XY 域设置不当”
                        //这里只是统一异常捕获并继续执行，其它无特殊操作
                    }
                    catch
                    { }

                    for (i = 0; i < customFields.Count; i++)
                    {
                        srcName = customFields[i].ToString();
                        try
                        {
                            CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcName);
                        }
                        catch (Exception e)
                        { }
                    }
                    try
                    {
                        // Insert failures are ignored without logging, and the next source row is
                        // read.
                        fTargetCur.InsertFeature(fTargetBuffer);
                    }
                    catch
                    { }
                    if (fTargetBuffer != null)
                    {
                        // Buffers are released per row, as in the cancellable overload.
                        if (Marshal.IsComObject(fTargetBuffer)) Marshal.ReleaseComObject(fTargetBuffer);
                    }
                    if (nCount == 1000)
                    {
                        fTargetCur.Flush();
                        nCount = 0;
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (nCount > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fSourceCur)) Marshal.ReleaseComObject(fSourceCur);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same steps as the overload without the out parameter: the same projection rule, the same
        /// swallowed failures, and batch flushing by source row count.
        /// </summary>
        public static bool CopyFeatures(ref IFeatureClass fcSource, ref IFeatureClass fcTarget, out bool IsCanceled)
        {
            IsCanceled = false;
            if (fcSource.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcSource.ShapeType != fcTarget.ShapeType)
            {
                return false;
            }

            int nCount = 0;
            IWorkspaceEdit pEditWorkspace = null;
            IGeoDataset pSGeoDataset = fcSource as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSSpatialRF = pSGeoDataset.SpatialReference;
            ISpatialReference pTSpatialRF = pTGeoDataset.SpatialReference;
            bool isProj = false;
            if (!((pSSpatialRF is UnknownCoordinateSystem) || (pTSpatialRF is UnknownCoordinateSystem)))
            {
                isProj = !(Valralia.ADF.GIS.Utility.SpatialReferenceUtil.IsEqual(pSSpatialRF, pTSpatialRF));
            }
            else
            {
                isProj = false;
            }

            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fcSource, ref fcTarget);
                
                IDataset pTargetDataset = (IDataset)fcTarget;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                // One edit operation spans the whole copy, so an exception anywhere in the loop
                // rolls back every row written so far through the outer catch.
                pEditWorkspace.StartEditOperation();
                IFeatureCursor fSourceCur = fcSource.Search(null, false);
                IFeatureBuffer fTargetBuffer = null;
                IFeature fSourceFeat = null;
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                fSourceFeat = fSourceCur.NextFeature();
                int i = 0;
                string srcName = "";
                string desName = "";

                IGeometry pGeom = null;
                while (fSourceFeat != null)
                {
                    nCount++;
                    fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    pGeom = fSourceFeat.ShapeCopy;
                    if (isProj)
                    {
                        // As in the sibling overload, a projection error escapes to the outer
                        // catch.
                        pGeom.Project(pTSpatialRF);
                    }
                    try
                    {
                        fTargetBuffer.Shape = pGeom;
                        //错误点在Expand空间索引，不确定
                        //如果shp的行列数增加，会报错“XY 分辨率或 XY 域设置不当”
                        //这里只是统一异常捕获并继续执行，其它无特殊操作
                    }
                    catch
                    { }

                    for (i = 0; i < customFields.Count; i++)
                    {
                        srcName = customFields[i].ToString();
                        try
                        {
                            CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcName);
                        }
                        catch (Exception e)
                        { }
                    }
                    try
                    {
                        fTargetCur.InsertFeature(fTargetBuffer);
                    }
                    catch
                    { }
                    if (fTargetBuffer != null)
                    {
                        if (Marshal.IsComObject(fTargetBuffer)) Marshal.ReleaseComObject(fTargetBuffer);
                    }
                    if (nCount == 1000)
                    {
                        fTargetCur.Flush();
                        nCount = 0;
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (nCount > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fSourceCur)) Marshal.ReleaseComObject(fSourceCur);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// ArchGIS 数据提取 注记要素数据操作
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="fcTarget"></param>
        /// <returns></returns>
        public static bool CopyAnnotations(ref IFeatureClass fcSource, ref IFeatureClass fcTarget)
        {
            // Copies annotation features by carrying each source element into a new annotation
            // buffer, together with the shared attribute fields. Both classes must be annotation
            // classes; shape types are not compared.
            if (fcSource.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }

            IWorkspaceEdit pEditWorkspace = null;
            IGeoDataset pSGeoDataset = fcSource as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSSpatialRF = pSGeoDataset.SpatialReference;
            ISpatialReference pTSpatialRF = pTGeoDataset.SpatialReference;
            bool isProj = false;
            // An unknown system on either side turns projection off, as in the simple-feature
            // copies.
            if (!((pSSpatialRF is UnknownCoordinateSystem) || (pTSpatialRF is UnknownCoordinateSystem)))
            {
                isProj = !(Valralia.ADF.GIS.Utility.SpatialReferenceUtil.IsEqual(pSSpatialRF, pTSpatialRF));
            }
            else
            {
                isProj = false;
            }
            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fcSource, ref fcTarget);
                IDataset pTargetDataset = (IDataset)fcTarget;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                // The operation and both cursors are opened only after a session is confirmed to
                // be running.
                pEditWorkspace.StartEditOperation();
                IFeatureCursor fSourceCur = fcSource.Search(null, false);
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                IFeatureBuffer fTargetBuffer = null;
                IFeature fSourceFeat = null;
                IAnnotationFeature annoFeat;   
                IElement pSrcEle = null;
                IElement pNewEle = null;
                IClone pGeoObj = null;
                fSourceFeat = fSourceCur.NextFeature();
                int k = 0;
                int i = 0;
                string fldname;
                while (fSourceFeat != null)
                {
                    // k counts every source feature, including skipped ones, and is never reset.
                    // The mid-loop flush therefore fires only at the thousandth source feature,
                    // and everything after that waits for the flush after the loop.
                    k++;
                    annoFeat = (IAnnotationFeature)fSourceFeat;
                    pSrcEle = annoFeat.Annotation;
                    // Features whose annotation element is null are skipped entirely, and no
                    // buffer is created for them.
                    if (pSrcEle != null)
                    {
                        fTargetBuffer = fcTarget.CreateFeatureBuffer();
                        // The element is cloned before projecting so the source feature's element
                        // is not altered. Without projection the source element itself is assigned
                        // to the new buffer.
                        if (isProj)
                        {
                            pGeoObj = pSrcEle as IClone;
                            pNewEle = pGeoObj.Clone() as IElement;
                            pNewEle.Geometry.Project(pTSpatialRF);
                        }
                        else
                        {
                            pNewEle = pSrcEle;
                        }
                        ((IAnnotationFeature)fTargetBuffer).Annotation = pNewEle;

                        fldname = "";
                        for (i = 0; i < customFields.Count; i++)
                        {
                            fldname = customFields[i].ToString();
                            try
                            {
                                // Field copies go through the name-based overload, which skips
                                // read-only fields and refuses non-integer values in integer
                                // fields.
                                CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, fldname);
                            }
                            catch (Exception e)
                            { }
                        }
                        try
                        {
                           // A failed insert is ignored and the next feature is read.
                           fTargetCur.InsertFeature(fTargetBuffer);
                        }
                        catch (Exception e)
                        { }
                   
                        if (k == 1000)
                        {
                            fTargetCur.Flush();
                        }
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (k > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fSourceCur)) Marshal.ReleaseComObject(fSourceCur);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// ArchGIS 数据提取 注记要素数据操作 带参数
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="fcTarget"></param>
        /// <param name="pVsFlds"></param>
        /// <returns></returns>
        public static bool CopyAnnotations(ref IFeatureClass fcSource, ref IFeatureClass fcTarget, System.Collections.ArrayList pVsFlds)
        {
            // Annotation copy driven by caller-supplied source-to-destination field pairs. It
            // falls back to GetCommonCustomFields when pVsFlds is null or empty; either way the
            // entries are cast to SrcVsDesField.
            if (fcSource.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }

            IWorkspaceEdit pEditWorkspace = null;
            IGeoDataset pSGeoDataset = fcSource as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSSpatialRF = pSGeoDataset.SpatialReference;
            ISpatialReference pTSpatialRF = pTGeoDataset.SpatialReference;
            bool isProj = false;
            if (!((pSSpatialRF is UnknownCoordinateSystem) || (pTSpatialRF is UnknownCoordinateSystem)))
            {
                isProj = !(Valralia.ADF.GIS.Utility.SpatialReferenceUtil.IsEqual(pSSpatialRF, pTSpatialRF));
            }
            else
            {
                isProj = false;
            }

            try
            {
                ArrayList customFields  = new ArrayList();
                if (pVsFlds == null || pVsFlds.Count == 0)
                {
                    customFields = GetCommonCustomFields(ref fcSource, ref fcTarget);
                }
                else
                {
                    customFields = pVsFlds;
                }
                IDataset pTargetDataset = (IDataset)fcTarget;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fSourceCur = fcSource.Search(null, false);
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                IFeatureBuffer fTargetBuffer = null;
                IFeature fSourceFeat = null;
                IAnnotationFeature annoFeat;
                IElement pSrcEle = null;
                IElement pNewEle = null;
                IClone pGeoObj = null;
                fSourceFeat = fSourceCur.NextFeature();
                int k = 0;
                int i = 0;
                string srcName="";
                string desName="";
                SrcVsDesField sd=new SrcVsDesField();
                while (fSourceFeat != null)
                {
                    k++;
                    annoFeat = (IAnnotationFeature)fSourceFeat;
                    pSrcEle = annoFeat.Annotation;
                    if (pSrcEle != null)
                    {
                        fTargetBuffer = fcTarget.CreateFeatureBuffer();
                        // As in the overload above, only a projected copy gets a cloned element.
                        if (isProj)
                        {
                            pGeoObj = pSrcEle as IClone;
                            pNewEle = pGeoObj.Clone() as IElement;
                            pNewEle.Geometry.Project(pTSpatialRF);
                        }
                        else
                        {
                            pNewEle = pSrcEle;
                        }
                        ((IAnnotationFeature)fTargetBuffer).Annotation = pNewEle;
                        srcName = "";
                        desName = "";
                        for (i = 0; i < customFields.Count; i++)
                        {
                            sd=(SrcVsDesField)customFields[i];
                            srcName = sd.srcName;
                            desName = sd.desName;
                            try
                            {
                                // This overload of CopyFieldValueByName writes without checking
                                // editability or integer compatibility, and writes null for a
                                // DBNull source value. Any error it raises is swallowed here.
                                CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcName, desName);
                            }
                            catch (Exception e)
                            { }
                        }
                        try
                        {
                            fTargetCur.InsertFeature(fTargetBuffer);
                        }
                        catch (Exception e)
                        { }
                    
                        // k again counts all source features and is not reset, so this flush fires
                        // only once, at the thousandth.
                        if (k == 1000)
                        {
                            fTargetCur.Flush();
                        }
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (k > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fSourceCur)) Marshal.ReleaseComObject(fSourceCur);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// ArchGIS 数据提取 注记要素数据操作 带参数
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="fcTarget"></param>
        /// <param name="fldname"></param>
        /// <param name="fldvalue"></param>
        /// <returns></returns>
        public static bool CopyAnnotations(ref IFeatureClass fcSource, ref IFeatureClass fcTarget, string fldname, string fldvalue)
        {
            // Annotation copy that stamps fldvalue into fldname on each new row and stops when
            // IsCancel is raised. It has no out flag; a cancel shows only through the deletions it
            // triggers.
            if (fcSource.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }

            IWorkspaceEdit pEditWorkspace = null;
            IGeoDataset pSGeoDataset = fcSource as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSSpatialRF = pSGeoDataset.SpatialReference;
            ISpatialReference pTSpatialRF = pTGeoDataset.SpatialReference;
            bool isProj = false;
            if (!((pSSpatialRF is UnknownCoordinateSystem) || (pTSpatialRF is UnknownCoordinateSystem)))
            {
                isProj = !(Valralia.ADF.GIS.Utility.SpatialReferenceUtil.IsEqual(pSSpatialRF, pTSpatialRF));
            }
            else
            {
                isProj = false;
            }

            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fcSource, ref fcTarget);
                IDataset pTargetDataset = (IDataset)fcTarget;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fSourceCur = fcSource.Search(null, false);
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                IFeatureBuffer fTargetBuffer = null;
                IFeature fSourceFeat = null;
                IAnnotationFeature annoFeat;
                IElement pSrcEle = null;
                IElement pNewEle = null;
                IClone pGeoObj = null;
                fSourceFeat = fSourceCur.NextFeature();
                int k = 0;
                int i = 0;
                while (fSourceFeat != null)
                {
                    // On cancel the loop just stops. The IsCancel test after the loop then removes
                    // every row stamped with fldvalue.
                    if (IsCancel)
                    {
                        break;
                    }
                    k++;
                    annoFeat = (IAnnotationFeature)fSourceFeat;
                    pSrcEle = annoFeat.Annotation;
                    if (pSrcEle != null)
                    {
                        fTargetBuffer = fcTarget.CreateFeatureBuffer();
                        if (isProj)
                        {
                            pGeoObj = pSrcEle as IClone;
                            pNewEle = pGeoObj.Clone() as IElement;
                            pNewEle.Geometry.Project(pTSpatialRF);
                        }
                        else
                        {
                            pNewEle = pSrcEle;
                        }
                        ((IAnnotationFeature)fTargetBuffer).Annotation = pNewEle;
                        string srcFldName = "";
                        for (i = 0; i < customFields.Count; i++)
                        {
                            srcFldName = customFields[i].ToString();
                            try
                            {
                                CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcFldName);
                            }
                            catch (Exception e)
                            { }
                        }
                        // The stamp is written after the copied fields, so it wins over any value
                        // copied into the same field.
                        SetFieldValueByName(ref fTargetBuffer, fldname, fldvalue);
                        try
                        {
                            fTargetCur.InsertFeature(fTargetBuffer);
                        }
                        catch
                        { }
                    
                        if (k == 1000)
                        {
                            fTargetCur.Flush();
                        }
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (k > 0)
                {
                    fTargetCur.Flush();
                }
                IFeatureCursor rCursor = null;
                IQueryFilter queryf = null;
                // IsCancel is read again here, not a local flag, so a cancel raised after the loop
                // ended still triggers the deletion before the save.
                if (IsCancel)
                {
                    queryf = new QueryFilterClass();
                    // Single quotes in the stamp are doubled so the value stays one text literal;
                    // a null stamp compares against an empty string.
                    queryf.WhereClause = fldname + " = '" + (fldvalue ?? "").Replace("'", "''") + "'";
                    rCursor = fcTarget.Update(queryf, false);
                    while (rCursor.NextFeature() != null)
                    {
                        rCursor.DeleteFeature();
                    }
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (rCursor != null)
                {
                    if (Marshal.IsComObject(rCursor)) Marshal.ReleaseComObject(rCursor);
                }
                if (Marshal.IsComObject(fSourceCur)) Marshal.ReleaseComObject(fSourceCur);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        #endregion 2.3

        #region 2.5要素的添加生成
        /// <summary>
        /// Inserts one copy of fSourceCur into fcTarget inside an edit session. The geometry type
        /// of the feature's shape must equal the class's shape type. The shape is copied without
        /// any projection, whatever the two spatial references are.
        /// </summary>
        public static bool AddFeature(ref IFeatureClass fcTarget, ref IFeature fSourceCur)
        {
            if (fSourceCur.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fSourceCur.Shape.GeometryType != fcTarget.ShapeType)
            {
                return false;
            }

            IWorkspaceEdit pEditWorkspace = null;
            try
            {
                // The feature overload of GetCommonCustomFields compares field types and adds the
                // four shape measure names.
                ArrayList customFields = GetCommonCustomFields(ref fSourceCur, ref fcTarget);
                IDataset pTargetDataset = (IDataset)fcTarget;
                IFeatureBuffer fb;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                // One operation holds the single insert, so it is saved or discarded together with
                // the session.
                pEditWorkspace.StartEditOperation();
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                fb = fcTarget.CreateFeatureBuffer();

                // ShapeCopy is used so the buffer does not share the source feature's geometry
                // object.
                fb.Shape = fSourceCur.ShapeCopy;
                string srcFldName = null;
                for (int i = 0; i < customFields.Count; i++)
                {
                    srcFldName = customFields[i].ToString();
                    try
                    {
                        CopyFieldValueByName(ref fSourceCur, ref fb, srcFldName);
                    }
                    catch (Exception ex)
                    {
                        
                    }
                }
                try
                {
                    // A failed insert is ignored, so the method can return true even though no row
                    // was added.
                    fTargetCur.InsertFeature(fb);
                }
                catch
                { }
                // A single flush writes the one buffered row before the operation and session are
                // closed.
                fTargetCur.Flush();
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);

                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// ArchGIS 数据提取 要素数据操作
        /// </summary>
        /// <param name="fSourceCur"></param>
        /// <param name="fcTarget"></param>
        /// <returns></returns>
        public static bool CopyFeature(ref IFeatureCursor fSourceCur, ref IFeatureClass fcTarget)
        {
            // Copies every feature left in a caller-owned cursor. The first feature is read up
            // front to check types and to find the source spatial reference. An empty cursor
            // returns true without opening a session.
            IFeature fSourceFeat = null;
            fSourceFeat = fSourceCur.NextFeature();
            if (fSourceFeat == null)
            {
                return true;
            }
            if (fSourceFeat.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            // Only the first feature is checked. Later features of another shape type go straight
            // to the insert attempt, whose failure is swallowed.
            if (fSourceFeat.Shape.GeometryType != fcTarget.ShapeType)
            {
                return false;
            }
            int nCount = 0;
            IWorkspaceEdit pEditWorkspace = null;
            // The source reference comes from the first feature's class, and every row of the
            // cursor is treated as sharing it.
            IFeatureClass pFC = fSourceFeat.Class as IFeatureClass;
            IGeoDataset pSGeoDataset = pFC as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSSpatialRF = pSGeoDataset.SpatialReference;
            ISpatialReference pTSpatialRF = pTGeoDataset.SpatialReference;
            bool isProj = false;
            // An unknown system on either side turns projection off; otherwise the utility's
            // comparison decides.
            if (!((pSSpatialRF is UnknownCoordinateSystem) || (pTSpatialRF is UnknownCoordinateSystem)))
            {
                isProj = !(Valralia.ADF.GIS.Utility.SpatialReferenceUtil.IsEqual(pSSpatialRF, pTSpatialRF));
            }
            else
            {
                isProj = false;
            }

            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fSourceFeat, ref fcTarget);

                IDataset pTargetDataset = (IDataset)fcTarget;
                IFeatureBuffer fTargetBuffer = null;
                int j = 0;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                IGeometry pGeom = null;
                string srcFldName = null;
                // The loop starts with the feature already read for the checks, so that row is
                // copied too.
                while (fSourceFeat != null)
                {
                    nCount++;
                    fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    pGeom = fSourceFeat.ShapeCopy;
                    if (isProj)
                    {
                        // A projection error is outside the inner try and ends the run through the
                        // outer catch, discarding the session.
                        pGeom.Project(pTSpatialRF);
                    }
                    try
                    {
                        fTargetBuffer.Shape = pGeom;
                    }
                    catch { }
                    for (j = 0; j < customFields.Count; j++)
                    {
                        srcFldName = customFields[j].ToString();
                        try
                        {
                            CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcFldName);
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    try
                    {
                        fTargetCur.InsertFeature(fTargetBuffer);
                    }
                    catch
                    { }
                    // Batches count source rows and reset at each flush; for 1,500 rows the
                    // flushes come after row 1,000 and after the loop.
                    if (nCount == 1000)
                    {
                        fTargetCur.Flush();
                        nCount = 0;
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (nCount > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                // Only the insert cursor is released; the source cursor stays with the caller.
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Cursor copy like the overload above, plus the fixed fldvalue written into fldname on
        /// every new row. There is no cancel handling and no cleanup by stamp.
        /// </summary>
        public static bool CopyFeature(ref IFeatureCursor fSourceCur, ref IFeatureClass fcTarget, string fldname, string fldvalue)
        {
            IFeature fSourceFeat = null;
            fSourceFeat = fSourceCur.NextFeature();
            if (fSourceFeat == null)
            {
                return true;
            }
            if (fSourceFeat.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fSourceFeat.Shape.GeometryType != fcTarget.ShapeType)
            {
                return false;
            }
            int nCount = 0;
            IWorkspaceEdit pEditWorkspace = null;
            IFeatureClass pFC = fSourceFeat.Class as IFeatureClass;
            IGeoDataset pSGeoDataset = pFC as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSSpatialRF = pSGeoDataset.SpatialReference;
            ISpatialReference pTSpatialRF = pTGeoDataset.SpatialReference;

            bool isProj = false;
            if (!((pSSpatialRF is UnknownCoordinateSystem) || (pTSpatialRF is UnknownCoordinateSystem)))
            {
                isProj = !(Valralia.ADF.GIS.Utility.SpatialReferenceUtil.IsEqual(pSSpatialRF, pTSpatialRF));
            }
            else
            {
                isProj = false;
            }

            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fSourceFeat, ref fcTarget);
                IDataset pTargetDataset = (IDataset)fcTarget;
                IFeatureBuffer fTargetBuffer = null;
                int j = 0;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                IGeometry pGeom = null;
                string srcFldName = null;
                while (fSourceFeat != null)
                {
                    nCount++;
                    fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    pGeom = fSourceFeat.ShapeCopy;
                    if (isProj)
                    {
                        pGeom.Project(pTSpatialRF);
                    }
                    try
                    {
                        fTargetBuffer.Shape = pGeom;
                    }
                    catch { }
                    for (j = 0; j < customFields.Count; j++)
                    {
                        srcFldName = customFields[j].ToString();
                        try
                        {
                            CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcFldName);
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    // The stamp is set after the shared fields and before the insert, overriding
                    // any copied value of that field.
                    SetFieldValueByName(ref fTargetBuffer, fldname, fldvalue);
                    try
                    {
                        fTargetCur.InsertFeature(fTargetBuffer);
                    }
                    catch
                    { }
                    if (nCount == 1000)
                    {
                        fTargetCur.Flush();
                        nCount = 0;
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (nCount > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// ArchGIS 数据提取 注记要素数据操作
        /// </summary>
        /// <param name="fcSourceCur"></param>
        /// <param name="fcTarget"></param>
        /// <returns></returns>
        public static bool CopyAnnotation(ref IFeatureCursor fcSourceCur, ref IFeatureClass fcTarget)
        {
            // Annotation counterpart of the cursor copy: the same first-row checks and ownership
            // rules, with the element cloned only when the references differ.
            IFeature fSourceFeat = null;
            fSourceFeat = fcSourceCur.NextFeature();
            if (fSourceFeat == null)
            {
                return true;
            }
            if (fSourceFeat.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }
            IWorkspaceEdit pEditWorkspace = null;
            IFeatureClass pFC = fSourceFeat.Class as IFeatureClass;
            IGeoDataset pSGeoDataset = pFC as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSSpatialRF = pSGeoDataset.SpatialReference;
            ISpatialReference pTSpatialRF = pTGeoDataset.SpatialReference;
            bool isProj = false;
            if (!((pSSpatialRF is UnknownCoordinateSystem) || (pTSpatialRF is UnknownCoordinateSystem)))
            {
                isProj = !(Valralia.ADF.GIS.Utility.SpatialReferenceUtil.IsEqual(pSSpatialRF, pTSpatialRF));
            }
            else
            {
                isProj = false;
            }

            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fSourceFeat, ref fcTarget);

                IDataset pTargetDataset = (IDataset)fcTarget;
                // The insert cursor is opened before the edit session is started, the reverse of
                // the order in the other copy methods.
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                // All inserts from the cursor belong to this single operation.
                pEditWorkspace.StartEditOperation();
                IFeatureBuffer fTargetBuffer = null;
                IAnnotationFeature annoFeat;
                IElement pSrcEle = null;
                IElement pNewEle = null;
                string srcFldName = null;
                int fcount = 0;
                IClone pGeoObj = null;
                while (fSourceFeat != null)
                {
                    fcount++;
                    annoFeat = (IAnnotationFeature)fSourceFeat;
                    // Unlike CopyAnnotations, rows with a null element are not skipped; a buffer
                    // is still built and its annotation is set from the element read.
                    pSrcEle = annoFeat.Annotation;
                    fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    if (isProj)
                    {
                        pGeoObj = pSrcEle as IClone;
                        pNewEle = pGeoObj.Clone() as IElement;
                        pNewEle.Geometry.Project(pTSpatialRF);
                    }
                    else
                    {
                        pNewEle = pSrcEle;
                    }
                    ((IAnnotationFeature)fTargetBuffer).Annotation = pNewEle;
                    for (int i = 0; i < customFields.Count; i++)
                    {
                        srcFldName = customFields[i].ToString();
                        try
                        {
                            CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcFldName);
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    try
                    {
                        fTargetCur.InsertFeature(fTargetBuffer);
                    }
                    catch
                    { }
                    // This counter is reset at each flush, so batches repeat every thousand rows
                    // as in the simple-feature copies.
                    if (fcount == 1000)
                    {
                        fTargetCur.Flush();
                        fcount = 0;
                    }
                    fSourceFeat = fcSourceCur.NextFeature();
                }
                if (fcount > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        #endregion
        #region 2.4 转换数据操作
        /// <summary>
        /// 获取只读字段
        /// </summary>
        /// <param name="featureType"></param>
        /// <returns></returns>
        public static ArrayList GetDefaultFields(esriFeatureType featureType)
        {
            // Names treated as system fields and so kept out of attribute copying: the required
            // fields of a fresh simple or annotation class description, upper-cased, plus fixed
            // FID, length and area names. Any other feature type returns null, which
            // GetCustomizeFields passes on as null.
            ArrayList fList = new ArrayList();
            int i = 0;
            IFields pFields = null;
            IField pField2 = null;
            IObjectClassDescription pObjectClassDescription = null;

            switch (featureType)
            {
                case esriFeatureType.esriFTSimple:
                    pObjectClassDescription = new FeatureClassDescriptionClass();
                    break;
                case esriFeatureType.esriFTAnnotation:
                    pObjectClassDescription = new AnnotationFeatureClassDescriptionClass();
                    break;
            }
            if (pObjectClassDescription == null)
            {
                return null;
            }
            // Required fields come from a new class description, not from the class being copied,
            // so the list is the same for every class of that feature type.
            pFields = pObjectClassDescription.RequiredFields;
            for (i = 0; i < pFields.FieldCount; i++)
            {
                //获取字段信息
                pField2 = pFields.get_Field(i);
                fList.Add(pField2.Name.ToUpper());
            }
            // Fixed names are added so FID, length and area fields, in underscore and dotted
            // spellings, stay out of the common-field lists even when the description does not
            // require them.
            fList.Add("FID");
            fList.Add("LENGTH");
            fList.Add("AREA");
            fList.Add("SHAPE_LENGTH");
            fList.Add("SHAPE_AREA");
            fList.Add("SHAPE.LEN");
            fList.Add("SHAPE.AREA");            
            return fList;
        }

        /// <summary>
        /// 获取源要素类和目标要素类的公共自定义字段
        /// </summary>
        /// <param name="srcClass"></param>
        /// <param name="desClass"></param>
        /// <returns></returns>
        public static ArrayList GetCommonCustomFields(ref IFeatureClass srcClass,ref IFeatureClass desClass)
        {
            // Returns one SrcVsDesField entry for each custom field name present in both classes,
            // with the same upper-cased name on both sides; field types are not compared. Null
            // comes back when the feature types differ or either class has a type GetDefaultFields
            // does not cover.
            if (srcClass.FeatureType != desClass.FeatureType)
            {
                return null;
            }
            ArrayList srcList = GetCustomizeFields(ref srcClass);
            ArrayList desList = GetCustomizeFields(ref desClass);
            if (srcList == null || desList == null)
            {
                return null;
            }
            SrcVsDesField s;
            s = new SrcVsDesField();
            ArrayList resultList = new ArrayList();
            string fldSrc = null;
            string fldDes = null;
            for (int i = 0; i < srcList.Count; i++)
            {
                string mName = srcList[i].ToString();
                // Both lists hold upper-case names, so this is a case-blind match; a field named
                // Name in one class pairs with NAME in the other.
                if (desList.Contains(mName.ToUpper()))
                {
                    fldSrc = GetFieldByFieldName(mName, ref srcClass).Name;
                    fldDes = GetFieldByFieldName(mName, ref desClass).Name;
                    //改用映射表映射字段
                    s.srcName = mName;
                    s.desName = mName;
                    resultList.Add(s);
                    fldSrc = null;
                    fldDes = null;
                }
            }
            return resultList;
        }
        /// <summary>
        /// Returns plain name strings, keeping a shared name only when the two field types are
        /// equal. It then adds SHAPE_LENGTH, SHAPE_AREA, SHAPE.LEN and SHAPE.AREA, which
        /// CopyFieldValueByName can try with its spelling swap.
        /// </summary>
        public static ArrayList GetCommonCustomFields(ref IFeature srcClass, ref IFeatureClass desClass)
        {
            if (srcClass.FeatureType != desClass.FeatureType)
            {
                return null;
            }
            ArrayList pVsFlds = new ArrayList();
            ArrayList srcList = GetCustomizeFields(ref srcClass);
            ArrayList desList = GetCustomizeFields(ref desClass);
            if (srcList == null || desList == null)
            {
                return null;
            }
            IField fldSrc = null;
            IField fldDes = null;
            for (int i = 0; i < srcList.Count; i++)
            {
                string mName = srcList[i].ToString();
                if (desList.Contains(mName.ToUpper()))
                {
                    fldSrc=GetFieldByFieldName(mName, ref srcClass);
                    fldDes=GetFieldByFieldName(mName, ref desClass);
                    // Type equality is required here: a text field in the feature and a double
                    // field of the same name in the target class are left out.
                    if (fldSrc.Type == fldDes.Type)
                    {
                        pVsFlds.Add(mName);
                    }
                }
            }
            // Appended even when the source lacks these fields; the copy routine returns quietly
            // for names it cannot find on either side.
            pVsFlds.Add("SHAPE_LENGTH");
            pVsFlds.Add("SHAPE_AREA");
            pVsFlds.Add("SHAPE.LEN");
            pVsFlds.Add("SHAPE.AREA");
            return pVsFlds;
        }
        /// <summary>
        /// 根据字段名称获取字段
        /// </summary>
        /// <param name="name"></param>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static IField GetFieldByFieldName(string name,ref IFeatureClass fc)
        {
            // Precondition: the name must exist in the class, since FindField returns -1 for an
            // unknown name and get_Field is then asked for index -1.
            int fieldIndex = fc.FindField(name);
            IFields pFields = fc.Fields;
            IField pField = pFields.get_Field(fieldIndex);
            return pField;
        }
        /// <summary>
        /// 根据字段别名获取字段
        /// </summary>
        /// <param name="name"></param>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static IField GetFieldByFieldAliasName(string name, ref IFeatureClass fc)
        {
            // Matches the alias exactly, case included, and returns the first field whose alias
            // equals name. An empty name, a null class or no match all give null.
            IField pField = null;
            if (name == "" || fc==null)
            {
                return pField;
            }
            IFields pFields =fc.Fields ;
            int nCount = pFields.FieldCount;
            for (int i = 0; i < nCount; i++)
            {
                pField = pFields.get_Field(i);
                if (name == pField.AliasName)
                {
                    return pField;
                }
            }
            return null;
        }
        /// <summary>
        /// 根据字段名称获取字段
        /// </summary>
        /// <param name="name"></param>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static IField GetFieldByFieldName(string name, ref IFeature fc)
        {
            // Same precondition as the class overload, looked up in the feature's own field set.
            int fieldIndex = fc.Fields.FindField(name);
            IFields pFields = fc.Fields;
            IField pField = pFields.get_Field(fieldIndex);
            return pField;
        }
        /// <summary>
        /// 获取要素类型里的字段序号
        /// </summary>
        /// <param name="name"></param>
        /// <param name="f"></param>
        /// <returns></returns>
        public static int GetFieldIndex(string name, ref IFeature f)
        {
            // Index of name in the feature's fields, or -1 when absent; the copy routines treat -1
            // as a reason to skip the field.
            return f.Fields.FindField(name);
        }
        /// <summary>
        /// 获取要素类型里的字段序号
        /// </summary>
        /// <param name="name"></param>
        /// <param name="f"></param>
        /// <returns></returns>
        public static int GetFieldIndex(string name, ref IFeatureBuffer f)
        {
            // Buffer counterpart, used to locate the destination field for a copied or stamped
            // value.
            return f.Fields.FindField(name);
        }
        /// <summary>
        /// 由要素类型获取要素类型里的自定义字段
        /// </summary>
        /// <param name="fcSource"></param>
        /// <returns></returns>
        public static ArrayList GetCustomizeFields(ref IFeatureClass fcSource)
        {
            // Lists the class's field names upper-cased, leaving out the default names from
            // GetDefaultFields. For a simple class with NAME and SHAPE_LENGTH next to its required
            // fields, the result is just NAME.
            ArrayList pVsFlds = new ArrayList();
            ArrayList pNFlds = GetDefaultFields(fcSource.FeatureType);
            if (pNFlds == null)
            {
                return null;
            }
            IFields pFields = fcSource.Fields;
            IField pField = null;
            int i = 0;
            for (i = 0; i < pFields.FieldCount; i++)
            {
                pField = pFields.get_Field(i);
                if (!pNFlds.Contains(pField.Name.ToUpper()))
                {
                    pVsFlds.Add(pField.Name.ToUpper());
                }
            }
            return pVsFlds;
        }
        /// <summary>
        /// 由要素获取要素中的自定义字段
        /// </summary>
        /// <param name="fcSource"></param>
        /// <returns></returns>
        public static ArrayList GetCustomizeFields(ref IFeature fcSource)
        {
            // Feature-level version: the same filtering over the field set of one feature, used
            // when the source is a single feature or a cursor.
            ArrayList pVsFlds = new ArrayList();
            ArrayList pNFlds = GetDefaultFields(fcSource.FeatureType);
            if (pNFlds == null)
            {
                return null;
            }
            IFields pFields = fcSource.Fields;
            IField pField = null;
            int i = 0;
            for (i = 0; i < pFields.FieldCount; i++)
            {
                pField = pFields.get_Field(i);
                if (!pNFlds.Contains(pField.Name.ToUpper()))
                {
                    pVsFlds.Add(pField.Name.ToUpper());
                }
            }
            return pVsFlds;
        }
        /// <summary>
        /// 拷贝字段值
        /// </summary>
        /// <param name="srcFeature"></param>
        /// <param name="srcName"></param>
        /// <param name="desFeature"></param>
        /// <param name="desName"></param>
        public static void CopyFieldValueByName(ref IFeature srcFeature, string srcName, ref IFeatureBuffer desFeature, string desName)
        {
            // Copies one value from srcName to desName. A missing name on either side or a
            // read-only destination ends the call without effect. An integer destination accepts
            // only an integer source, and a DBNull source leaves the destination untouched rather
            // than writing null.
            int fldindex1 = GetFieldIndex(srcName, ref srcFeature);
            if (fldindex1 == -1) return;
            int fldindex2 = GetFieldIndex(desName, ref desFeature);
            if (fldindex2 == -1) return;
            object fvalue = srcFeature.get_Value(fldindex1);
            IField srcf = srcFeature.Fields.get_Field(fldindex1);
            IField desf = desFeature.Fields.get_Field(fldindex2);
            if (desf.Editable)
            {
                // Example: a double source holding 3.7 is not written into an integer destination;
                // the buffer keeps that field's default.
                if (desf.Type == esriFieldType.esriFieldTypeInteger && srcf.Type != esriFieldType.esriFieldTypeInteger)
                {
                    return;
                }
                if (Convert.IsDBNull(fvalue))
                {
                    return;
                }
                desFeature.set_Value(fldindex2, fvalue);
            }
        }
        /// <summary>
        /// 拷贝字段值
        /// </summary>
        /// <param name="srcFeature"></param>
        /// <param name="desFeature"></param>
        /// <param name="pName"></param>
        public static void CopyFieldValueByName(ref IFeature srcFeature, ref IFeatureBuffer desFeature, string pName)
        {
            // Copies the field of the same name. When the destination lacks it, the other spelling
            // of shape length or area is tried: SHAPE_LENGTH and SHAPE.LEN swap, as do SHAPE_AREA
            // and SHAPE.AREA.
            int fldindex1 = GetFieldIndex(pName, ref srcFeature);
            if (fldindex1 == -1)
            {
                return;
            }
            object fvalue = srcFeature.get_Value(fldindex1);
            int fldindex2 = GetFieldIndex(pName, ref desFeature);
            if (fldindex2 == -1)
            {
                //shape_len与shape.len有时会出现属性转换不了。
                string srcName1 = pName;
                // The switch compares exact upper-case text, which the common-field lists supply.
                // Any other name stays as it is, and the second lookup fails again and ends the
                // call.
                switch (srcName1)
                {
                    case "SHAPE_LENGTH":
                        pName = "SHAPE.LEN";
                        break;
                    case "SHAPE_AREA":
                        pName = "SHAPE.AREA";
                        break;
                    case "SHAPE.LEN":
                        pName = "SHAPE_LENGTH";
                        break;
                    case "SHAPE.AREA":
                        pName = "SHAPE_AREA";
                        break;
                }
                fldindex2 = GetFieldIndex(pName, ref desFeature);
            }
            if (fldindex2 == -1)
            {
                return;
            }
            IField srcf = srcFeature.Fields.get_Field(fldindex1);
            IField desf = desFeature.Fields.get_Field(fldindex2);
            // Read-only destination fields are skipped, so copied values never reach fields such
            // as those the data source maintains itself.
            if (desf.Editable)
            {
                if (desf.Type == esriFieldType.esriFieldTypeInteger && srcf.Type != esriFieldType.esriFieldTypeInteger)
                {
                    return;
                }
                // Here a DBNull source clears the destination to null, unlike the srcName and
                // desName overload above, which leaves the destination alone.
                if (Convert.IsDBNull(fvalue))
                {
                    desFeature.set_Value(fldindex2, null);
                    return;
                }
                desFeature.set_Value(fldindex2, fvalue);
            }
        }
        /// <summary>
        /// 拷贝字段值
        /// </summary>
        /// <param name="srcFeature"></param>
        /// <param name="desFeature"></param>
        /// <param name="srcName"></param>
        /// <param name="desName"></param>
        public static void CopyFieldValueByName(ref IFeature srcFeature, ref IFeatureBuffer desFeature, string srcName, string desName)
        {
            // Maps srcName to desName with no editability or type checks. An error from set_Value
            // propagates to the caller, which in the annotation copy is caught and ignored.
            int fldindex1 = GetFieldIndex(srcName, ref srcFeature);
            if (fldindex1 == -1)
            {
                return;
            }
            object fvalue = srcFeature.get_Value(fldindex1);
            int fldindex2 = GetFieldIndex(desName, ref desFeature);
            if (fldindex2 == -1)
            {
                return;
            }
            if (Convert.IsDBNull(fvalue))
            {
                desFeature.set_Value(fldindex2, null);
                return;
            }
            desFeature.set_Value(fldindex2, fvalue);
        }
        /// <summary>
        /// 设置固定值
        /// </summary>
        /// <param name="desFeature"></param>
        /// <param name="srcName"></param>
        /// <param name="fldvalue"></param>
        public static void SetFieldValueByName(ref IFeatureBuffer desFeature, string srcName, string fldvalue)
        {
            // Writes the text as given and leaves any conversion to the field; a field name that
            // is absent from the buffer is ignored.
            int index = GetFieldIndex(srcName, ref desFeature);
            if (index == -1)
            {
                return;
            }
            desFeature.set_Value(index, fldvalue);
        }
        #endregion 2.4转换数据操作 

        #region 2.6 生成数据集
        /// <summary>
        /// 创建要素数据集
        /// </summary>
        /// <param name="targetWorkspac"></param>
        /// <param name="featureDatasetName"></param>
        /// <param name="spatialReferenceName"></param>
        /// <returns></returns>
        public static IFeatureDataset CreateFeatureDataset(ref IFeatureWorkspace targetWorkspac, string featureDatasetName, string spatialReferenceName)
        {
            // The reference is read from the named projection file by SpatialReferenceUtil.
            // Creation is tried with high precision first and then once more with low precision.
            // Only the second failure is logged, and null is returned.
            ISpatialReference pSpatialReference = Valralia.ADF.GIS.Utility.SpatialReferenceUtil.CreateSpatialReferenceByPrjFile(spatialReferenceName);
            IControlPrecision2 pCP2 = pSpatialReference as IControlPrecision2;
            IFeatureDataset pFdataset = null;
            try
            {
                pCP2.IsHighPrecision = true;
                pFdataset = targetWorkspac.CreateFeatureDataset(featureDatasetName, pSpatialReference);
                return pFdataset;
            }
            catch (Exception)
            {
                try
                {
                    pCP2.IsHighPrecision = false;
                    pFdataset = targetWorkspac.CreateFeatureDataset(featureDatasetName, pSpatialReference);
                    return pFdataset;
                }
                catch (Exception ex1)
                {
                    Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex1);
                }
                return null;
            }
        }
        /// <summary>
        /// 创建要素数据集
        /// </summary>
        /// <param name="targetWorkspac"></param>
        /// <param name="featureDatasetName"></param>
        /// <param name="spatialReference"></param>
        /// <returns></returns>
        public static IFeatureDataset CreateFeatureDataset(ref IFeatureWorkspace targetWorkspac, string featureDatasetName, ISpatialReference spatialReference)
        {
            // Switches the caller's reference object to high precision before the first try and to
            // low precision before the retry, so the caller's object is left in whichever state
            // the last attempt used.
            IControlPrecision2 pCP2 = spatialReference as IControlPrecision2;
            IFeatureDataset pFdataset = null;
            try
            {
                if (!pCP2.IsHighPrecision)
                {
                    pCP2.IsHighPrecision = true;
                }
                pFdataset = targetWorkspac.CreateFeatureDataset(featureDatasetName, spatialReference);
                return pFdataset;
            }
            catch (Exception)
            {
                pCP2.IsHighPrecision = false;
                try
                {
                    pFdataset = targetWorkspac.CreateFeatureDataset(featureDatasetName, spatialReference);
                    return pFdataset;
                }
                catch (Exception ex1)
                {
                    Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex1);
                }
                return null;
            }
        }
        /// <summary>
        /// 判断指定目标工作空间中是否存在要素数据集
        /// </summary>
        /// <param name="targetWorkspac"></param>
        /// <param name="featureDatasetName"></param>
        /// <returns></returns>
        public static bool IsExistOfFeatureDataset(ref IFeatureWorkspace targetWorkspac, string featureDatasetName)
        {
            // Existence is inferred from whether OpenFeatureDataset throws, so any failure, not
            // only a missing name, reads as false.
            try
            {
                IFeatureDataset pFDS = targetWorkspac.OpenFeatureDataset(featureDatasetName);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// 判断指定目标工作空间中是否存在要素类
        /// </summary>
        /// <param name="targetWorkspac"></param>
        /// <param name="featureClassName"></param>
        /// <returns></returns>
        public static bool IsExistOfFeatureClass(ref IFeatureWorkspace targetWorkspac, string featureClassName)
        {
            // Same test for a feature class; the opened class is released at once since only the
            // success of the open matters.
            try
            {
                IFeatureClass pFClass = targetWorkspac.OpenFeatureClass(featureClassName);
                if (Marshal.IsComObject(pFClass)) Marshal.ReleaseComObject(pFClass);
                pFClass = null;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// 创建要素类
        /// </summary>
        /// <param name="fcSource">源要素类</param>
        /// <param name="targetWorkspace">目标工作空间</param>
        /// <param name="targetDatasetName">目标数据集名称</param>
        /// <param name="targetFcName">目标要素类名称</param>
        /// <returns></returns>
        public static IFeatureClass CreateFeatureFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetDatasetName, string targetFcName, string strConfigKeyWord)
        {
            // Creates a class inside an existing feature dataset from the source's validated
            // fields. Blank names and a dataset that cannot be opened give null without logging.
            // The source's own spatial reference object is switched to high precision first.
            if (targetDatasetName.Trim().Length == 0)
            {
                return null;
            }
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            IFeatureDataset pNewFeatureDataset = null;
            IDataset pSrcDataset = fcSource as IDataset;
            IWorkspace pSrcWorkspace = pSrcDataset.Workspace;
            IGeoDataset pGDS = fcSource as IGeoDataset;
            ISpatialReference pSrcSR = pGDS.SpatialReference;
            IControlPrecision2 pSrcCP2 = pSrcSR as IControlPrecision2;
            IWorkspace pDesWorkspace = targetWorkspace as IWorkspace;
            pSrcCP2.IsHighPrecision = true;
            try
            {
                pNewFeatureDataset = targetWorkspace.OpenFeatureDataset(targetDatasetName);
            }
            catch (Exception ex)
            {
                return null;
            }
            if (pNewFeatureDataset == null)
            {
                return null;
            }
            IFields pSrcFlds = fcSource.Fields;
            IFields pNewFlds = null;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            pFieldChecker.InputWorkspace = pSrcWorkspace;
            pFieldChecker.ValidateWorkspace = pDesWorkspace;
            IEnumFieldError pEnumFieldError = null;
            pFieldChecker.Validate(pSrcFlds, out pEnumFieldError, out pNewFlds);
            // The simple feature description supplies the class ids, so the new class is a plain
            // feature class even when the source is not.
            IObjectClassDescription m_ObjectClassDescription = new FeatureClassDescriptionClass();

            // If creation fails, the identical call is made once more; only a second failure is
            // logged before null is returned.
            try
            {
                IFeatureClass pNewFClass = pNewFeatureDataset.CreateFeatureClass(targetFcName, pNewFlds, m_ObjectClassDescription.InstanceCLSID, m_ObjectClassDescription.ClassExtensionCLSID,
                    fcSource.FeatureType, fcSource.ShapeFieldName, strConfigKeyWord);
                return pNewFClass;
            }
            catch (Exception ex)
            {
                try
                {
                    IFeatureClass pNewFClass = pNewFeatureDataset.CreateFeatureClass(targetFcName, pNewFlds, m_ObjectClassDescription.InstanceCLSID, m_ObjectClassDescription.ClassExtensionCLSID,
                        fcSource.FeatureType, fcSource.ShapeFieldName, strConfigKeyWord);
                    return pNewFClass;
                }
                catch (Exception e2)
                {
                    Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(e2);
                    return null;
                }
            }
        }
        /// <summary>
        /// 创建要素类
        /// </summary>
        /// <param name="fcSource">源要素类</param>
        /// <param name="targetWorkspace">目标工作空间</param>
        /// <param name="targetDatasetName">目标数据集名称</param>
        /// <param name="targetFcName">目标要素类名称</param>
        /// <param name="pExtFieldsOfSource">源表扩展字段集合</param>
        /// <returns></returns>
        public static IFeatureClass CreateFeatureFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetDatasetName, string targetFcName, ref IFields pExtFieldsOfSource, string strConfigKeyWord)
        {
            // Appends the caller's extra fields to a clone of the source fields, so the source
            // class's field set is not changed, then validates the combined set. One creation
            // attempt, logged on failure.
            if (targetDatasetName.Trim().Length == 0)
            {
                return null;
            }
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            IFeatureDataset pNewFeatureDataset = null;
            IDataset pSrcDataset = fcSource as IDataset;
            IWorkspace pSrcWorkspace = pSrcDataset.Workspace;
            IGeoDataset pGDS = fcSource as IGeoDataset;
            ISpatialReference pSrcSR = pGDS.SpatialReference;
            IControlPrecision2 pSrcCP2 = pSrcSR as IControlPrecision2;
            IWorkspace pDesWorkspace = targetWorkspace as IWorkspace;
            pSrcCP2.IsHighPrecision = true;
            try
            {
                pNewFeatureDataset = targetWorkspace.OpenFeatureDataset(targetDatasetName);
            }
            catch (Exception ex)
            {
                return null;
            }
            if (pNewFeatureDataset == null)
            {
                return null;
            }
            //目的扩展字段
            IClone pCln = fcSource.Fields as IClone;
            IFields pClnFds = (IFields)pCln.Clone();
            IFieldsEdit pClnFdsEdit = (IFieldsEdit)pClnFds;
            int i = 0;
            for (i = 0; i < pExtFieldsOfSource.FieldCount;i++ )
            {
                pClnFdsEdit.AddField(pExtFieldsOfSource.get_Field(i));
            }
            IFields pNewFlds = null;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            pFieldChecker.InputWorkspace = pSrcWorkspace;
            pFieldChecker.ValidateWorkspace = pDesWorkspace;
            IEnumFieldError pEnumFieldError = null;
            pFieldChecker.Validate(pClnFds, out pEnumFieldError, out pNewFlds);
            IObjectClassDescription m_ObjectClassDescription = new FeatureClassDescriptionClass();

            try
            {
                IFeatureClass pNewFClass = pNewFeatureDataset.CreateFeatureClass(targetFcName, pNewFlds, m_ObjectClassDescription.InstanceCLSID, m_ObjectClassDescription.ClassExtensionCLSID,
                    fcSource.FeatureType, fcSource.ShapeFieldName, strConfigKeyWord);
                return pNewFClass;
            }
            catch ( Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }
        public static IFeatureClass CreateFeatureFeatureClass_1(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetDatasetName, string targetFcName, ref IFields pExtFieldsOfDest, string strConfigKeyWord)
        {
            // Validates the source fields first and only then appends the extra fields, so these
            // extra fields reach the target without passing through the field checker, in contrast
            // to the overload above.
            if (targetDatasetName.Trim().Length == 0)
            {
                return null;
            }
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            IFeatureDataset pNewFeatureDataset = null;
            IDataset pSrcDataset = fcSource as IDataset;
            IWorkspace pSrcWorkspace = pSrcDataset.Workspace;
            IGeoDataset pGDS = fcSource as IGeoDataset;
            ISpatialReference pSrcSR = pGDS.SpatialReference;
            IControlPrecision2 pSrcCP2 = pSrcSR as IControlPrecision2;
            IWorkspace pDesWorkspace = targetWorkspace as IWorkspace;
            pSrcCP2.IsHighPrecision = true;
            try
            {
                pNewFeatureDataset = targetWorkspace.OpenFeatureDataset(targetDatasetName);
            }
            catch (Exception ex)
            {
                return null;
            }
            if (pNewFeatureDataset == null)
            {
                return null;
            }
            IFields pSrcFlds = fcSource.Fields;
            IFields pNewFlds = null;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            pFieldChecker.InputWorkspace = pSrcWorkspace;
            pFieldChecker.ValidateWorkspace = pDesWorkspace;
            IEnumFieldError pEnumFieldError = null;
            pFieldChecker.Validate(pSrcFlds, out pEnumFieldError, out pNewFlds);
            //目的扩展字段
            IFieldsEdit pNewFlds1 = (IFieldsEdit)pNewFlds;
            int i = 0;
            for (i = 0; i < pExtFieldsOfDest.FieldCount; i++)
            {
                pNewFlds1.AddField(pExtFieldsOfDest.get_Field(i));
            }
            IObjectClassDescription m_ObjectClassDescription = new FeatureClassDescriptionClass();

            try
            {
                IFeatureClass pNewFClass = pNewFeatureDataset.CreateFeatureClass(targetFcName, pNewFlds, m_ObjectClassDescription.InstanceCLSID, m_ObjectClassDescription.ClassExtensionCLSID,
                    fcSource.FeatureType, fcSource.ShapeFieldName, strConfigKeyWord);
                return pNewFClass;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }
        /// <summary>
        /// 创建要素类
        /// </summary>
        /// <param name="fcSource">源要素类</param>
        /// <param name="targetWorkspace">目标工作空间</param>
        /// <param name="targetFcName">目标要素类名称</param>
        /// <returns></returns>
        public static IFeatureClass CreateFeatureFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetFcName, string strConfigKeyWord)
        {
            // Workspace-level variant: the class is created at the target workspace root rather
            // than inside a feature dataset, with the same single retry after a failure.
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            IGeoDataset pGDS = fcSource as IGeoDataset;
            ISpatialReference pSrcSR = pGDS.SpatialReference;
            IControlPrecision2 pSrcCP2 = pSrcSR as IControlPrecision2;
            pSrcCP2.IsHighPrecision = true;
            IDataset pSrcDataset = fcSource as IDataset;
            IWorkspace pSrcWorkspace = pSrcDataset.Workspace;
            IWorkspace pDesWorkspace = targetWorkspace as IWorkspace;

            IFields pSrcFlds = fcSource.Fields;
            IFields pNewFlds = null;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            pFieldChecker.InputWorkspace = pSrcWorkspace;
            pFieldChecker.ValidateWorkspace = pDesWorkspace;
            IEnumFieldError pEnumFieldError = null;
            pFieldChecker.Validate(pSrcFlds, out pEnumFieldError, out pNewFlds);

            IObjectClassDescription m_ObjectClassDescription = new FeatureClassDescriptionClass();

            esriFeatureType pType = fcSource.FeatureType;
            try
            {
                IFeatureClass pNewFClass = targetWorkspace.CreateFeatureClass(targetFcName, pNewFlds, m_ObjectClassDescription.InstanceCLSID, m_ObjectClassDescription.ClassExtensionCLSID,
                        pType, fcSource.ShapeFieldName, strConfigKeyWord);
                return pNewFClass;
            }
            catch (Exception ex)
            {
                try
                {
                     IFeatureClass pNewFClass = targetWorkspace.CreateFeatureClass(targetFcName, pNewFlds, m_ObjectClassDescription.InstanceCLSID, m_ObjectClassDescription.ClassExtensionCLSID,
                        pType, fcSource.ShapeFieldName, strConfigKeyWord);
                     return pNewFClass;
                }
                catch (Exception e1)
                {
                    Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(e1);
                    return null;
                }
            }
        }
        /// <summary>
        /// 创建要素类
        /// </summary>
        /// <param name="fcSource">源要素类</param>
        /// <param name="targetWorkspace">目标工作空间</param>
        /// <param name="targetFcName">目标要素类名称</param>
        /// <param name="pSpatialReference">空间参考</param>
        /// <returns></returns>
        public static IFeatureClass CreateFeatureFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetFcName, ISpatialReference pSpatialReference,string strConfigKeyWord)
        {
            // Root-level variant with a caller-chosen spatial reference, written into the source's
            // shape field definition before validation as in CreateShapeFeatureClass, but with
            // simple feature class ids and a configuration keyword, and one retry.
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            ISpatialReference pSR = pSpatialReference;
            IControlPrecision2 pCP2 = pSR as IControlPrecision2;
            pCP2.IsHighPrecision = true;
            IDataset pSrcDataset = fcSource as IDataset;
            IWorkspace pSrcWorkspace = pSrcDataset.Workspace;
            IWorkspace pDesWorkspace = targetWorkspace as IWorkspace;

            IFields pSrcFlds = fcSource.Fields;
            IField pField = null;
            int i;
            for (i = 0; i < pSrcFlds.FieldCount; i++)
            {
                pField = pSrcFlds.get_Field(i);
                if (pField.Type == esriFieldType.esriFieldTypeGeometry)
                {
                    break;
                }
            }
            IFieldEdit pFieldEdit = pField as IFieldEdit;
            IGeometryDef pDef = pFieldEdit.GeometryDef;
            IGeometryDefEdit pDefEdit = pDef as IGeometryDefEdit;
            pDefEdit.SpatialReference = pSpatialReference;
            IFields pNewFlds = null;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            pFieldChecker.InputWorkspace = pSrcWorkspace;
            pFieldChecker.ValidateWorkspace = pDesWorkspace;
            IEnumFieldError pEnumFieldError = null;
            pFieldChecker.Validate(pSrcFlds, out pEnumFieldError, out pNewFlds);
            
            IObjectClassDescription m_ObjectClassDescription = new FeatureClassDescriptionClass();
            esriFeatureType pType = fcSource.FeatureType;
            try
            {
                IFeatureClass pFClass = targetWorkspace.CreateFeatureClass(targetFcName, pNewFlds, m_ObjectClassDescription.InstanceCLSID, m_ObjectClassDescription.ClassExtensionCLSID,
                pType, fcSource.ShapeFieldName, strConfigKeyWord);
                return pFClass;
            }
            catch (Exception ex)
            {
                try
                {
                    IFeatureClass pFClass = targetWorkspace.CreateFeatureClass(targetFcName, pNewFlds, m_ObjectClassDescription.InstanceCLSID, m_ObjectClassDescription.ClassExtensionCLSID,
                    pType, fcSource.ShapeFieldName, strConfigKeyWord);
                    return pFClass;
                }
                catch (Exception ex1)
                {
                    Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex1);
                    return null;
                }
            }
        }
        /// <summary>
        /// 创建要素类
        /// </summary>
        /// <param name="fcSource">源要素类</param>
        /// <param name="targetWorkspace">目标工作空间</param>
        /// <param name="targetFcName">目标要素类名称</param>
        /// <param name="pExtFieldsOfSource">源表扩展字段集合</param>
        /// <returns></returns>
        public static IFeatureClass CreateFeatureFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetFcName, ref IFields pExtFieldsOfSource, string strConfigKeyWord)
        {
            // Root-level counterpart of the extra-fields overload: clone the source fields,
            // append, validate, and create once.
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            IGeoDataset pGDS = fcSource as IGeoDataset;
            ISpatialReference pSrcSR = pGDS.SpatialReference;
            IControlPrecision2 pSrcCP2 = pSrcSR as IControlPrecision2;
            pSrcCP2.IsHighPrecision = true;
            IDataset pSrcDataset = fcSource as IDataset;
            IWorkspace pSrcWorkspace = pSrcDataset.Workspace;
            IWorkspace pDesWorkspace = targetWorkspace as IWorkspace;
            //目的扩展字段
            IClone pCln = fcSource.Fields as IClone ;
            IFields pClnFds = (IFields)pCln.Clone();
            IFieldsEdit pClnFdsEdit = (IFieldsEdit)pClnFds;
            int i = 0;
            for (i = 0; i < pExtFieldsOfSource.FieldCount; i++)
            {
                pClnFdsEdit.AddField(pExtFieldsOfSource.get_Field(i));
            }

            IFields pNewFlds = null;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            pFieldChecker.InputWorkspace = pSrcWorkspace;
            pFieldChecker.ValidateWorkspace = pDesWorkspace;
            IEnumFieldError pEnumFieldError = null;
            pFieldChecker.Validate(pClnFds, out pEnumFieldError, out pNewFlds);
            IObjectClassDescription m_ObjectClassDescription = new FeatureClassDescriptionClass();
            esriFeatureType pType = fcSource.FeatureType;
            try
            {
                IFeatureClass pNewFClass = targetWorkspace.CreateFeatureClass(targetFcName, pNewFlds, m_ObjectClassDescription.InstanceCLSID, m_ObjectClassDescription.ClassExtensionCLSID,
                pType, fcSource.ShapeFieldName, strConfigKeyWord);
                return pNewFClass;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }
        /// <summary>
        /// 创建要素类
        /// </summary>
        /// <param name="fcSource">源要素类</param>
        /// <param name="targetWorkspace">目标工作空间</param>
        /// <param name="targetFcName">目标要素类名称</param>
        /// <param name="pExtFieldsOfDest">目标扩展字段集合</param>
        /// <returns></returns>
        public static IFeatureClass CreateFeatureFeatureClass_1(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetFcName, ref IFields pExtFieldsOfDest, string strConfigKeyWord)
        {
            // Root-level counterpart of the dataset _1 overload: the extra fields are added after
            // validation, not before.
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            IGeoDataset pGDS = fcSource as IGeoDataset;
            ISpatialReference pSrcSR = pGDS.SpatialReference;
            IControlPrecision2 pSrcCP2 = pSrcSR as IControlPrecision2;
            pSrcCP2.IsHighPrecision = true;
            IDataset pSrcDataset = fcSource as IDataset;
            IWorkspace pSrcWorkspace = pSrcDataset.Workspace;
            IWorkspace pDesWorkspace = targetWorkspace as IWorkspace;

            IFields pSrcFlds = fcSource.Fields;
            IFields pNewFlds = null;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            pFieldChecker.InputWorkspace = pSrcWorkspace;
            pFieldChecker.ValidateWorkspace = pDesWorkspace;
            IEnumFieldError pEnumFieldError = null;
            pFieldChecker.Validate(pSrcFlds, out pEnumFieldError, out pNewFlds);
            //目的扩展字段
            IFieldsEdit pNewFlds1 = (IFieldsEdit)pNewFlds;
            int i = 0;
            for (i = 0; i < pExtFieldsOfDest.FieldCount; i++)
            {
                pNewFlds1.AddField(pExtFieldsOfDest.get_Field(i));
            }
            IObjectClassDescription m_ObjectClassDescription = new FeatureClassDescriptionClass();
            esriFeatureType pType = fcSource.FeatureType;
            try
            {
                IFeatureClass pNewFClass = targetWorkspace.CreateFeatureClass(targetFcName, pNewFlds, m_ObjectClassDescription.InstanceCLSID, m_ObjectClassDescription.ClassExtensionCLSID,
                pType, fcSource.ShapeFieldName, strConfigKeyWord);
                return pNewFClass;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }         
        /// <summary>
        /// 创建Annotation要素类
        /// </summary>
        /// <param name="fcSource">源要素类</param>
        /// <param name="targetWorkspace">目标工作空间</param>
        /// <param name="targetDatasetName">目标数据集名称</param>
        /// <param name="targetFcName">目标要素类名称</param>
        /// <param name="referenceScale">注释层的参考比例</param>
        /// <param name="unit">参考比例单位</param>
        /// <returns></returns>
        public static IFeatureClass CreateAnnotationFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetDatasetName, string targetFcName, double referenceScale, esriUnits unit, string strConfigKeyWord)
        {
            // Creates an annotation class in an existing feature dataset, copying the source
            // annotation class's symbols. The reference scale must be greater than zero. The
            // source must carry an annotation class extension; a null extension returns null.
            if (targetDatasetName.Trim().Length == 0)
            {
                return null;
            }
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            if (referenceScale <= 0)
            {
                return null;
            }
            IFeatureLayer pFeatureLayer = new FeatureLayerClass();
            pFeatureLayer.FeatureClass = fcSource;
            ISpatialReference pSpatialReference111 = pFeatureLayer.AreaOfInterest.SpatialReference;
            IControlPrecision2 pCP2 = pSpatialReference111 as IControlPrecision2;
            pCP2.IsHighPrecision = true;
            // OpenFeatureDataset is outside any try here, so a missing dataset raises to the
            // caller instead of giving null.
            IFeatureDataset pFds = targetWorkspace.OpenFeatureDataset(targetDatasetName);
            if (pFds == null)
            {
                return null;
            }
            // The cast of the class extension raises for a source whose extension is not an
            // annotation class; a null extension passes the cast and is caught by the null test.
            IAnnoClass pSourceAnnoClass = (IAnnoClass)fcSource.Extension;
            if (pSourceAnnoClass == null)
            {
                return null;
            }

            IFields pSrcFlds = fcSource.Fields;
            IClone pCln = null;
            IFields pNewFlds=null;
            IDataset pSrcDataset = fcSource as IDataset;
            IWorkspace pSrcWorkspace = pSrcDataset.Workspace;
            IWorkspace pDesWorkspace = targetWorkspace as IWorkspace;
            IEnumFieldError pEnumFieldError = null;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            pFieldChecker.InputWorkspace = pSrcWorkspace;
            pFieldChecker.ValidateWorkspace = pDesWorkspace;
            pFieldChecker.Validate(pSrcFlds, out pEnumFieldError, out pNewFlds);

            IGraphicsLayerScale pGraphicsLayerScale = new GraphicsLayerScaleClass();
            pGraphicsLayerScale.ReferenceScale = referenceScale;
            pGraphicsLayerScale.Units = unit;
            IObjectClassDescription pObjectClassDescription = new AnnotationFeatureClassDescriptionClass();
            IFeatureWorkspaceAnno pFeaturWorkspaceAnno = (IFeatureWorkspaceAnno)targetWorkspace;
            ISymbolCollection pSymbolCollection = pSourceAnnoClass.SymbolCollection;
            pCln = pSymbolCollection as IClone;
            // The symbol collection is cloned so the new class gets its own copy, independent of
            // the source class.
            ISymbolCollection pSCloned = pCln.Clone() as ISymbolCollection;
            IAnnotateLayerProperties pAnnoProperties = new LabelEngineLayerPropertiesClass();
            // These label-engine settings describe annotation that is not linked to features,
            // creates no unplaced elements and stores none, and is displayed, using the output of
            // the label engine.
            pAnnoProperties.FeatureLinked = false;
            pAnnoProperties.AddUnplacedToGraphicsContainer = false;
            pAnnoProperties.CreateUnplacedElements = false;
            pAnnoProperties.DisplayAnnotation = true;
            pAnnoProperties.UseOutput = true;
            IAnnotateLayerPropertiesCollection annoPropCols = new AnnotateLayerPropertiesCollectionClass();
            annoPropCols.Add(pAnnoProperties);
            try
            {
            IFeatureClass pNewAFC = pFeaturWorkspaceAnno.CreateAnnotationClass(targetFcName, pNewFlds, pObjectClassDescription.InstanceCLSID, pObjectClassDescription.ClassExtensionCLSID,
                fcSource.ShapeFieldName, strConfigKeyWord, pFds, null, annoPropCols, pGraphicsLayerScale, pSCloned, false);
                
            return pNewAFC;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }
        /// <summary>
        /// 创建Annotation要素类
        /// </summary>
        /// <param name="fcSource">源要素类</param>
        /// <param name="targetWorkspace">目标工作空间</param>
        /// <param name="targetFcName">目标要素类名称</param>
        /// <param name="referenceScale">注释层的参考比例</param>
        /// <param name="unit">参考比例单位</param>
        /// <returns></returns>
        public static IFeatureClass CreateAnnotationFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetFcName, double referenceScale, esriUnits unit, string strConfigKeyWord)
        {
            // Root-level counterpart: the null feature dataset argument to CreateAnnotationClass
            // places the class at the workspace root.
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            if (referenceScale <= 0)
            {
                return null;
            }
            // The extension is checked before any work, so a source without an annotation
            // extension returns null early.
            IAnnoClass pSourceAnnoClass = (IAnnoClass)fcSource.Extension;
            if (pSourceAnnoClass == null)
            {
                return null;
            }
            IFeatureLayer pFeatureLayer = new FeatureLayerClass();
            pFeatureLayer.FeatureClass = fcSource;
            ISpatialReference pSpatialReference111 = pFeatureLayer.AreaOfInterest.SpatialReference;
            IControlPrecision2 pCP2 = pSpatialReference111 as IControlPrecision2;
            pCP2.IsHighPrecision = true;
            IFields pSrcFlds = fcSource.Fields;
            IClone pCln = null;
            IFields pNewFlds=null;
            IDataset pSrcDataset = fcSource as IDataset;
            IWorkspace pSrcWorkspace = pSrcDataset.Workspace;
            IWorkspace pDesWorkspace = targetWorkspace as IWorkspace;
            IEnumFieldError pEnumFieldError = null;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            pFieldChecker.InputWorkspace = pSrcWorkspace;
            pFieldChecker.ValidateWorkspace = pDesWorkspace;
            pFieldChecker.Validate(pSrcFlds, out pEnumFieldError, out pNewFlds);
            IGraphicsLayerScale pGraphicsLayerScale = new GraphicsLayerScaleClass();
            pGraphicsLayerScale.ReferenceScale = referenceScale;
            pGraphicsLayerScale.Units = unit;
            IObjectClassDescription pObjectClassDescription = new AnnotationFeatureClassDescriptionClass();
            IFeatureWorkspaceAnno pFeaturWorkspaceAnno = (IFeatureWorkspaceAnno)targetWorkspace;
            ISymbolCollection pSymbolCollection = pSourceAnnoClass.SymbolCollection;
            pCln = pSymbolCollection as IClone;
            ISymbolCollection pSCloned = pCln.Clone() as ISymbolCollection;
            IAnnotateLayerProperties pAnnoProperties = new LabelEngineLayerPropertiesClass();
            pAnnoProperties.FeatureLinked = false;
            pAnnoProperties.AddUnplacedToGraphicsContainer = false;
            pAnnoProperties.CreateUnplacedElements = false;
            pAnnoProperties.DisplayAnnotation = true;
            pAnnoProperties.UseOutput = true;
            IAnnotateLayerPropertiesCollection annoPropCols = new AnnotateLayerPropertiesCollectionClass();
            annoPropCols.Add(pAnnoProperties);
            try
            {
            IFeatureClass pNewAFC = pFeaturWorkspaceAnno.CreateAnnotationClass(targetFcName, pNewFlds, pObjectClassDescription.InstanceCLSID, pObjectClassDescription.ClassExtensionCLSID,
                fcSource.ShapeFieldName, strConfigKeyWord, null, null, annoPropCols, pGraphicsLayerScale, pSCloned, false);
                return pNewAFC;
                }
            catch(Exception ex)
                {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }
        /// <summary>
        /// 创建Annotation要素类
        /// </summary>
        /// <param name="targetWorkspace">目标工作空间</param>
        /// <param name="targetFcName">目标要素类名称</param>
        /// <param name="referenceScale">注释层的参考比例</param>
        /// <param name="unit">参考比例单位</param>
        /// <returns></returns>
        public static IFeatureClass CreateAnnotationFeatureClass(ref IFeatureWorkspace targetWorkspace, string targetFcName, double referenceScale, esriUnits unit, ISymbol pSymbol, ref IField pGeoField, string strConfigKeyWord)
        {
            // Builds an annotation class without any source class: one symbol stored at id 0, the
            // required annotation fields, and a shape field cloned from pGeoField but forced to
            // polygon geometry. A blank name or a scale of zero or less gives null.
            if (targetFcName.Trim().Length == 0)
            {
                return null;
            }
            if (referenceScale <= 0)
            {
                return null;
            }
            IGraphicsLayerScale pGraphicsLayerScale = new GraphicsLayerScaleClass();
            pGraphicsLayerScale.ReferenceScale = referenceScale;
            pGraphicsLayerScale.Units = unit;
            IObjectClassDescription pObjectClassDescription = new AnnotationFeatureClassDescriptionClass();
            IFeatureWorkspaceAnno pFeaturWorkspaceAnno = (IFeatureWorkspaceAnno)targetWorkspace;
            ISymbolCollection pSymbolCollection = new SymbolCollectionClass();
            pSymbolCollection.set_Symbol(0, pSymbol);
            IFeatureClassDescription m_FeatureClassDescription = (IFeatureClassDescription)pObjectClassDescription;

            IFields pFields = pObjectClassDescription.RequiredFields;
            IFieldsEdit pFieldsEdit = (IFieldsEdit)pFields;
            IField pField = null;
            int i;
            // Finds the required shape field so it can be swapped for the one based on the
            // caller's field.
            for(i=0;i<pFields.FieldCount;i++)
            {
                pField=pFields.get_Field(i);
                if(pField.Type==esriFieldType.esriFieldTypeGeometry)
                {
                    break;
                }
            }
            // The caller's field is cloned, so editing its geometry definition does not change
            // pGeoField itself.
            IClone pCln = pGeoField as IClone;
            IField pGeometryField = pCln.Clone() as IField;    
            IGeometryDefEdit pDefEdit=(IGeometryDefEdit)pGeometryField.GeometryDef;
            pDefEdit.GeometryType=esriGeometryType.esriGeometryPolygon ;
            IFieldEdit pFieldEdit=(IFieldEdit)pGeometryField;
            pFieldEdit.GeometryDef=(IGeometryDef)pDefEdit;
            // The description's shape field is removed and the edited clone added in its place, so
            // the class stores the caller's spatial reference.
            pFieldsEdit.DeleteField(pField);
            pFieldsEdit.AddField(pGeometryField);
            ISpatialReference pSpatialReference111 = pDefEdit.SpatialReference ;
            IControlPrecision2 pCP2 = pSpatialReference111 as IControlPrecision2;
            // High precision is set on the reference held by the cloned geometry definition.
            pCP2.IsHighPrecision = true;
            IAnnotateLayerProperties pAnnoProperties = new LabelEngineLayerPropertiesClass();
            pAnnoProperties.FeatureLinked = false;
            pAnnoProperties.AddUnplacedToGraphicsContainer = false;
            pAnnoProperties.CreateUnplacedElements = false;
            pAnnoProperties.DisplayAnnotation = true;
            pAnnoProperties.UseOutput = true;
            IAnnotateLayerPropertiesCollection annoPropCols = new AnnotateLayerPropertiesCollectionClass();
            annoPropCols.Add(pAnnoProperties);
            try
            {
            IFeatureClass pNewAFC = pFeaturWorkspaceAnno.CreateAnnotationClass(targetFcName, pFields, pObjectClassDescription.InstanceCLSID, pObjectClassDescription.ClassExtensionCLSID,
                m_FeatureClassDescription.ShapeFieldName, strConfigKeyWord, null, null, annoPropCols, pGraphicsLayerScale, pSymbolCollection, false);
            return pNewAFC;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }
        #endregion 2.5生成数据集

        #region 2.7操作栅格图
        /// <summary>
        /// 获得工作空间的栅格工作空间
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <returns></returns>
        public static IRasterWorkspaceEx GetRasterWorkspaceEx(ref IWorkspace pWorkspace)
        {
            // A direct cast: a workspace without IRasterWorkspaceEx raises InvalidCastException
            // instead of returning null.
            return (IRasterWorkspaceEx)pWorkspace;
        }

        /// <summary>
        /// 复制一个栅格图到指定工作空间
        /// </summary>
        /// <param name="pRasterLayer"></param>
        /// <param name="pWorkspace"></param>
        /// <returns></returns>
        public static IRasterDataset CreateRasterDataset(ref IRasterLayer pRasterLayer, ref IWorkspace pWorkspace, string strConfigKeyWord)
        {
            // Creates an empty raster dataset shaped like the layer's raster, with the same band
            // count, pixel type and spatial reference. No pixel values are copied by this method.
            IRasterWorkspaceEx pWrksapc = GetRasterWorkspaceEx(ref pWorkspace);
            IRasterDataset pRasterDataSet = null;
            string name = pRasterLayer.Name;
            try
            {
                // If a dataset with the layer's name already opens, '_1' is appended once; a layer
                // named dem gives dem_1, which is not checked again. A failed open means the name
                // is free, and the exception is swallowed.
                pRasterDataSet = pWrksapc.OpenRasterDataset(name);
                if (pRasterDataSet != null)
                {
                    name = name + "_1";
                }
            }
            catch (Exception ex)
            {
                
            }

            IRaster pRaster = pRasterLayer.Raster;
            IRasterBandCollection pRBndCln = (IRasterBandCollection)pRaster;
            int bandCount = pRBndCln.Count;
            IRasterProps pRasterProps = (IRasterProps)pRaster;
            ISpatialReference pSptlRef = pRasterProps.SpatialReference;
            if (pSptlRef == null)
            {
                // A raster without a reference gets an unknown coordinate system, so the
                // definitions below always receive one.
                pSptlRef = new UnknownCoordinateSystemClass();
            }
            rstPixelType pixelType = pRasterProps.PixelType;
            IRasterStorageDef pRasterStorageDef = null;
            if (pRasterStorageDef == null)
            {
                // Storage settings: LZ77 compression, pyramids up to level 2 built with bilinear
                // resampling, and 128 by 128 pixel tiles.
                pRasterStorageDef = new RasterStorageDefClass();
                pRasterStorageDef.CompressionType = esriRasterCompressionType.esriRasterCompressionLZ77;
                pRasterStorageDef.PyramidLevel = 2;
                pRasterStorageDef.PyramidResampleType = rstResamplingTypes.RSP_BilinearInterpolation;
                pRasterStorageDef.TileHeight = 128;
                pRasterStorageDef.TileWidth = 128;
            }
            IRasterDef pRasterDef = new RasterDefClass();
            pRasterDef.SpatialReference = pSptlRef;
            pRasterDef.IsRasterDataset = true;
            pRasterDef.Description = "rasterdataset";
            // Geometry definition for the dataset's footprint: polygons averaging four points, a
            // single spatial index grid of size 1000, and the raster's reference.
            IGeometryDef pGeometryDef = new GeometryDefClass();
            IGeometryDefEdit pGeometryDefEdit = (IGeometryDefEdit)pGeometryDef;
            pGeometryDefEdit.GeometryType = esriGeometryType.esriGeometryPolygon;
            pGeometryDefEdit.AvgNumPoints = 4;
            pGeometryDefEdit.GridCount = 1;
            pGeometryDefEdit.set_GridSize(0, 1000);
            pGeometryDefEdit.SpatialReference = pSptlRef;
            try
            {
                pRasterDataSet = pWrksapc.CreateRasterDataset(name, bandCount, pixelType, pRasterStorageDef, strConfigKeyWord, pRasterDef, pGeometryDef);
                return pRasterDataSet;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }

        /// <summary>
        /// Saves the layer's raster in the given format under a name not found in existNamse,
        /// appending '_1' until it is free. With existing names dem and dem_1, a layer named dem is
        /// saved as dem_1_1. Renames are recorded pairwise in originnames and changednames.
        /// </summary>
        public static IRasterDataset CreateRasterDataset(ref IRasterLayer pRasterLayer, ref IWorkspace pWorkspace, string type, ref System.Collections.ArrayList existNamse, ref System.Collections.ArrayList originnames, ref System.Collections.ArrayList changednames)
        {
            IRasterWorkspaceEx pWrksapc = GetRasterWorkspaceEx(ref pWorkspace);
            IRasterDataset pRasterDataSet = null;
            string name = pRasterLayer.Name;
            while (existNamse.Contains(name))
            {
                name = name + "_1";
            }
            // The chosen name is not added to existNamse, so the caller adds it if later layers
            // could collide with it.
            if (pRasterLayer.Name != name)
            {
                originnames.Add(pRasterLayer.Name);
                changednames.Add(name);
            }
            IRaster pRaster = pRasterLayer.Raster;
            ISaveAs pSaveAs = (ISaveAs)pRaster;
            try
            {
                // A format the raster cannot be saved as, or any save error, gives null without
                // logging.
                if (pSaveAs.CanSaveAs(type))
                {
                    pRasterDataSet = pSaveAs.SaveAs(name, pWorkspace, type) as IRasterDataset;
                    return pRasterDataSet;
                }
                return null;
            }
            catch (Exception e2)
            {
                return null;
            }
        }
        #endregion 2.7操作栅格图

        #region 2.8转换矢量数据格式
        /// <summary>
        /// 根据工作空间类型获取工作空间工厂的ProgID
        /// </summary>
        /// <param name="pType"></param>
        /// <returns></returns>
        private static string GetWorkspaceFactoryProgID(esriWorkspaceType pType)
        {
            // Maps a workspace type to a factory ProgID for building workspace name objects:
            // file-system workspaces to the shapefile factory, local databases to the Access
            // factory, remote databases to the SDE factory. Other types get an empty string.
            switch (pType)
            {
                case esriWorkspaceType.esriFileSystemWorkspace:
                    return "esriDataSourcesFile.ShapefileWorkspaceFactory.1";
                case esriWorkspaceType.esriLocalDatabaseWorkspace:
                    return "esriDataSourcesFile.AccessWorkspaceFactory.1";
                case esriWorkspaceType.esriRemoteDatabaseWorkspace:
                    return "esriDataSourcesGDB.SDEWorkspaceFactory.1";
                default:
                    return "";
            }
        }

        /// <summary>
        /// 转换一个要素数据集到其他矢量数据格式
        /// </summary>
        /// <param name="pFeatureClass">要素数据集</param>
        /// <param name="pGeoFilter">过滤条件</param>
        /// <param name="pOutFeatWKS">目标工作空间</param>
        /// <param name="pOutputType">空间过滤条件</param>
        /// <param name="sName">目标要素名称</param>
        /// <param name="sOutDataSetName">目标数据集名称</param>
        /// <returns></returns>
        public static bool ConvertFeatureData(IFeatureClass pFeatureClass, IGeometry pGeoFilter, ref IFeatureWorkspace pOutFeatWKS, esriSpatialRelEnum pOutputType, string sName, string sOutDataSetName)
        {
            //空间过滤
            ISpatialFilter pSF = null;
            // Converts one feature class into another workspace with FeatureDataConverter,
            // optionally limited to features that meet pOutputType against pGeoFilter. Without a
            // filter geometry no filter is passed and every feature converts. Returns false after
            // logging when the conversion fails.
            if (pGeoFilter != null)
            {
                pSF = new SpatialFilterClass();
                pSF.Geometry = pGeoFilter;
                pSF.GeometryField = pFeatureClass.ShapeFieldName;
                pSF.SpatialRel = pOutputType;
            }
            IDataset pInDS;
            pInDS = pFeatureClass as IDataset;
            string pOutName = sName;
            IFeatureDatasetName pOutFDSName = null;

            //查看要素数据集是否存在,若存在则设置到要素类名称中
            IFeatureDataset pFD = null;
            try
            {
                // An absent output dataset throws and is treated as null, which sends the new
                // class to the workspace root instead.
                pFD = pOutFeatWKS.OpenFeatureDataset(sOutDataSetName);
            }
            catch (Exception)
            {
                pFD = null;
            }
            if (pFD != null)
            {
                pOutFDSName = pFD.FullName as IFeatureDatasetName;
            }
            IWorkspace pInWKS = pInDS.Workspace;
            IWorkspaceName pInWSName = new WorkspaceNameClass();
            // Name objects describe each workspace by its connection properties and factory
            // ProgID, because the converter takes names rather than open objects.
            pInWSName.ConnectionProperties = pInWKS.ConnectionProperties;
            pInWSName.WorkspaceFactoryProgID = GetWorkspaceFactoryProgID(pInWKS.Type);
            IWorkspace pOutWKS = pOutFeatWKS as IWorkspace;
            IWorkspaceName pOutWSName = new WorkspaceNameClass();
            pOutWSName.ConnectionProperties = pOutWKS.ConnectionProperties;
            pOutWSName.WorkspaceFactoryProgID = GetWorkspaceFactoryProgID(pOutWKS.Type);

            IFeatureClassName pOutFCName = new FeatureClassNameClass();
            IDatasetName pOutDSName = pOutFCName as IDatasetName;
            pOutDSName.Name = pOutName;
            pOutDSName.WorkspaceName = pOutWSName;
            IFeatureClassName pInFCName = new FeatureClassNameClass();
            IDatasetName pInDSName = pInFCName as IDatasetName;
            pInDSName.Name = pInDS.Name;
            pInDSName.WorkspaceName = pInWSName;
            IFields pSourceFields = pFeatureClass.Fields;
            IFields pTargetFields = null;
            IFieldChecker pFC = new FieldCheckerClass();

            pFC.InputWorkspace = pInWKS;
            pFC.ValidateWorkspace = pOutWKS;
            IEnumFieldError pEFE = null;
            // The validated field set becomes the target schema, so fields are renamed to the
            // output workspace's rules before conversion.
            pFC.Validate(pSourceFields, out pEFE, out pTargetFields);
            // The geometry definition given to the converter is taken from the validated shape
            // field, so it agrees with the target field set.
            IField pSratchField = pTargetFields.get_Field(pTargetFields.FindField(pFeatureClass.ShapeFieldName));
            IGeometryDef pGeoDef = pSratchField.GeometryDef;

            try
            {
                IFeatureDataConverter pConv = new FeatureDataConverterClass();
                //importing to a featureclass
                if (pOutFDSName == null)
                {
                    // Empty configuration keyword, a flush interval of 1000 rows and a parent
                    // window handle of 0.
                    pConv.ConvertFeatureClass(pInFCName, pSF as IQueryFilter, null, pOutFCName, pGeoDef, pTargetFields,"" , 1000,0);
                }
                else
                {
                  pConv.ConvertFeatureClass(pInFCName, pSF as IQueryFilter , pOutFDSName , pOutFCName , pGeoDef , pTargetFields ,"", 1000,0);            
                }               
            }
            catch (Exception err)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(err);
                if (pSF!=null)
                {
                    // The error path releases the same COM objects as the success path below
                    // before returning false.
                    if (Marshal.IsComObject(pSF)) Marshal.ReleaseComObject(pSF);
                }
                if (pInFCName != null)
                {
                    if (Marshal.IsComObject(pInFCName)) Marshal.ReleaseComObject(pInFCName);
                }
                if (pInWSName != null)
                {
                    if (Marshal.IsComObject(pInWSName)) Marshal.ReleaseComObject(pInWSName);
                }
                if (pOutFCName != null)
                {
                    if (Marshal.IsComObject(pOutFCName)) Marshal.ReleaseComObject(pOutFCName);
                }
                if (pTargetFields != null)
                {
                    if (Marshal.IsComObject(pTargetFields)) Marshal.ReleaseComObject(pTargetFields);
                }
                if (pOutWSName != null)
                {
                    if (Marshal.IsComObject(pOutWSName)) Marshal.ReleaseComObject(pOutWSName);
                }
                if (pSratchField != null)
                {
                    if (Marshal.IsComObject(pSratchField)) Marshal.ReleaseComObject(pSratchField);
                }                
                pInDS = null;
                pInFCName = null;
                pInDSName = null;
                pSourceFields = null;
                pInWKS = null;
                pInWSName = null;
                pOutFCName = null;
                pOutDSName = null;
                pTargetFields = null;
                pOutWKS = null;
                pOutWSName = null;
                pSratchField = null;
                pGeoDef = null;
                pSF = null;
                return false;
            }
            if (pSF!=null)
            {
                if (Marshal.IsComObject(pSF)) Marshal.ReleaseComObject(pSF);
            }
            if (pInFCName!=null)
            {
                if (Marshal.IsComObject(pInFCName)) Marshal.ReleaseComObject(pInFCName);
            }
            if (pInWSName!=null)
            {
                if (Marshal.IsComObject(pInWSName)) Marshal.ReleaseComObject(pInWSName);
            }
            if (pOutFCName!=null)
            {
                if (Marshal.IsComObject(pOutFCName)) Marshal.ReleaseComObject(pOutFCName);
            }
            if (pTargetFields!=null)
            {
                if (Marshal.IsComObject(pTargetFields)) Marshal.ReleaseComObject(pTargetFields);
            }
            if (pOutWSName!=null)
            {
                if (Marshal.IsComObject(pOutWSName)) Marshal.ReleaseComObject(pOutWSName);
            }
            if (pSratchField!=null)
            {
                if (Marshal.IsComObject(pSratchField)) Marshal.ReleaseComObject(pSratchField);
            }
            pInDS = null;
            pInFCName = null;
            pInDSName = null;
            pSourceFields = null;
            pInWKS = null;
            pInWSName = null;
            pOutFCName = null;
            pOutDSName = null;
            pTargetFields = null;
            pOutWKS = null;
            pOutWSName = null;
            pSratchField = null;
            pGeoDef = null;
            pSF = null;
            return true;
        }

        #endregion 2.8

        #region 2.9 一般处理
          /// <summary>
        /// 从结果列表中获取名称中含指定名称的结果
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <param name="sQuery"></param>
        /// <returns></returns>
        public static ArrayList GetFeatureLayerNameByQuery(IWorkspace pWorkspace, string sQuery)
        {
            // Returns upper-cased names of feature classes, nested and standalone, that contain
            // sQuery in any letter case. A null workspace gives an empty list; an empty query
            // matches every name, since IndexOf of an empty string returns 0.
            ArrayList resultList = new ArrayList();
            if (pWorkspace == null)
            {
                return resultList;
            }
            string Query = sQuery.ToUpper();
            bool IsPg = true;
            string SchemaFlag = null;
            // For a remote database the connection's user, upper-cased, becomes the schema filter:
            // a name is kept only when its text before the first dot equals it. With user gis,
            // GIS.ROADS is kept and OTHER.ROADS is not.
            if (pWorkspace.Type == ESRI.ArcGIS.Geodatabase.esriWorkspaceType.esriRemoteDatabaseWorkspace)
            {
                IPropertySet pWSP2 = pWorkspace.ConnectionProperties;
                SchemaFlag = (pWSP2.GetProperty("user")).ToString().ToUpper();
                IsPg = true;
            }
            else
            {
                IsPg = false;
            }
            IEnumDatasetName pEnumDatasetName1 = pWorkspace.get_DatasetNames(ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureDataset);
            ESRI.ArcGIS.Geodatabase.IDatasetName pDataset1 = pEnumDatasetName1.Next();
            IEnumDatasetName pEnumDatasetName2 = null;
            ESRI.ArcGIS.Geodatabase.IDatasetName pDataset2 = null;
            string temp = null;
            string Schema = null;
            while (pDataset1 != null)
            {
                pEnumDatasetName2 = pDataset1.SubsetNames;
                while ((pDataset2 = pEnumDatasetName2.Next( )) != null)
                {
                    temp = pDataset2.Name.ToUpper();
                    if (temp.IndexOf(Query) != -1)
                    {
                        if (IsPg)
                        {
                            try
                            {
                                // A name without a dot is its own schema part, so on a remote
                                // database it survives only if it equals the user name.
                                Schema = temp.Split('.')[0].ToUpper();
                                
                            }
                            catch (Exception err)
                            {
                                
                            }
                            if (Schema != SchemaFlag)
                            {
                                continue;
                            }
                        }
                        resultList.Add(temp);
                    }
                }
                pDataset1 = pEnumDatasetName1.Next();
            }
            pDataset1 = null;
            if (Marshal.IsComObject(pEnumDatasetName1)) Marshal.ReleaseComObject(pEnumDatasetName1);

            pEnumDatasetName1 = null;
            // Second pass over classes at the workspace root, with the same query and schema
            // rules.
            pEnumDatasetName1 = pWorkspace.get_DatasetNames( ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureClass);
            while ((pDataset1 = pEnumDatasetName1.Next( )) != null)
            {
                temp = pDataset1.Name.ToUpper();
                if (temp.IndexOf(Query) != -1)
                {
                    if (IsPg)
                    {
                        try
                        {
                            Schema = temp.Split('.')[0].ToUpper();
                        }
                        catch (Exception err)
                        {

                        }
                        if (Schema != SchemaFlag)
                        {
                            continue;
                        }
                    }
                    resultList.Add(temp);
                }
            }
            if (Marshal.IsComObject(pEnumDatasetName1)) Marshal.ReleaseComObject(pEnumDatasetName1);
            return resultList;
        }

        /// <summary>
        /// Filters an existing list by sQuery in any letter case and returns the matches
        /// upper-cased, leaving the input list as it was.
        /// </summary>
        public static ArrayList GetSubArrayList(ArrayList resultList, string sQuery)
        {
            ArrayList flTmp = new ArrayList();
            string temp = null;
            string Query = sQuery.ToUpper();
            for (int i = 0; i < resultList.Count; i++)
            {
                temp = resultList[i].ToString().ToUpper();
                if (temp.IndexOf(Query) != -1)
                {
                    flTmp.Add(temp);
                }
            }
            return flTmp;
        }

        /// <summary>
        /// Returns null for any failure, with nothing logged.
        /// </summary>
        public static IFeatureClass OpenFeatureClass(ref IFeatureWorkspace pFeatureWorkspace, string name)
        {
            IFeatureClass pClass = null;
            try
            {
                pClass = pFeatureWorkspace.OpenFeatureClass(name);
            }
            catch
            { }
            return pClass;
        }

        /// <summary>
        /// ArchGIS 数据提取 要素数据操作
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="fcTarget"></param>
        /// <returns></returns>
        public static bool ConvertFeature(IFeatureClass fcSource, IFeatureClass fcTarget)
        {
            // Like the full copies but without the reference comparison: every shape is projected
            // to the target's reference whatever the source uses. Projection and shape errors are
            // swallowed, and the buffer is still inserted with whatever shape it holds.
            if (fcSource.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcSource.ShapeType != fcTarget.ShapeType)
            {
                return false;
            }
            IGeoDataset pGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pTargetSpaRef = pGeoDataset.SpatialReference;
            int nCount = 0;
            IWorkspaceEdit pEditWorkspace = null;
            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fcSource, ref fcTarget);
                IDataset pTargetDataset = (IDataset)fcTarget ;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fSourceCur = fcSource.Search(null, false);
                IFeatureBuffer fTargetBuffer = null;
                IFeature fSourceFeat = null;
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                fSourceFeat = fSourceCur.NextFeature();
                int i = 0;
                string srcName = "";
                string desName = "";                
                IGeometry pGeom = null;
                while (fSourceFeat != null)
                {
                    nCount++;
                    fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    try
                    {
                        pGeom = fSourceFeat.ShapeCopy;
                        // Project runs on every row; when the references already match, the
                        // coordinates stay as they were.
                        pGeom.Project(pTargetSpaRef);
                        fTargetBuffer.Shape = pGeom;
                    }
                    catch (Exception ex)
                    {
                    }
                    for (i = 0; i < customFields.Count; i++)
                    {
                        srcName = customFields[i].ToString();
                        try
                        {
                            CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcName);
                        }
                        catch (Exception e)
                        {

                        }
                    }
                    try
                    {
                        fTargetCur.InsertFeature(fTargetBuffer);
                    }
                    catch
                    {
                    }
                    if (nCount == 1000)
                    {
                        fTargetCur.Flush();
                        nCount = 0;
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (nCount > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fSourceCur)) Marshal.ReleaseComObject(fSourceCur);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// ArchGIS 数据提取 要素数据操作
        /// </summary>
        /// <param name="fSourceCur"></param>
        /// <param name="fcTarget"></param>
        /// <returns></returns>
        public static bool ConvertFeature(IFeatureCursor fSourceCur, IFeatureClass fcTarget)
        {
            // Cursor counterpart: the same first-row checks and caller ownership as CopyFeature,
            // with projection on every row as in the class overload above.
            IFeature fSourceFeat = null;
            fSourceFeat = fSourceCur.NextFeature();
            if (fSourceFeat == null)
            {
                return true;
            }
            if (fSourceFeat.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fSourceFeat.Shape.GeometryType != fcTarget.ShapeType)
            {
                return false;
            }
            IGeoDataset pGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pTargetSpaRef = pGeoDataset.SpatialReference;

            IWorkspaceEdit pEditWorkspace = null;
            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fSourceFeat, ref fcTarget);

                IDataset pTargetDataset = (IDataset)fcTarget;
                IFeatureBuffer fTargetBuffer = null;
                int nCount = 0;
                int j = 0;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                IGeometry pGeom = null;
                string srcFldName = null;
                while (fSourceFeat != null)
                {
                    nCount++;
                    fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    try
                    {
                        pGeom = fSourceFeat.ShapeCopy;
                        pGeom.Project(pTargetSpaRef);
                        fTargetBuffer.Shape = pGeom;
                    }
                    catch (Exception ex)
                    {
                    }
                    for (j = 0; j < customFields.Count; j++)
                    {
                        srcFldName = customFields[j].ToString();
                        try
                        {
                            CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcFldName);
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    try
                    {
                        fTargetCur.InsertFeature(fTargetBuffer);
                    }
                    catch
                    { }
                    if (nCount == 1000)
                    {
                        fTargetCur.Flush();
                        nCount = 0;
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (nCount > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// ArchGIS 数据提取 注记要素数据操作
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="fcTarget"></param>
        /// <returns></returns>
        public static bool ConvertAnnotation(IFeatureClass fcSource, IFeatureClass fcTarget)
        {
            // Annotation counterpart that clones every element and projects the clone's geometry
            // to the target reference before storing it, whatever the source reference is.
            if (fcSource.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }
            IWorkspaceEdit pEditWorkspace = null;
            IGeoDataset pGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pTargetSpaRef = pGeoDataset.SpatialReference;
            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fcSource, ref fcTarget);
                IDataset pTargetDataset = (IDataset)fcTarget;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fSourceCur = fcSource.Search(null, false);
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                IFeatureBuffer fTargetBuffer = null;
                IFeature fSourceFeat = null;
                IAnnotationFeature annoFeat;
                IElement pSrcEle = null;
                IElement pNewEle = null;
                fSourceFeat = fSourceCur.NextFeature();
                int k = 0;
                int i = 0;
                string fldname;
                IClone pGeoObj;
                while (fSourceFeat != null)
                {
                    k++;
                    annoFeat = (IAnnotationFeature)fSourceFeat;
                    pSrcEle = annoFeat.Annotation;
                    pGeoObj = pSrcEle as IClone;
                    pNewEle = pGeoObj.Clone() as IElement;
                    // A null clone skips the row; k still counts it and is never reset, so the
                    // mid-loop flush fires only once.
                    if (pNewEle != null)
                    {
                        fTargetBuffer = fcTarget.CreateFeatureBuffer();
                        pNewEle.Geometry.Project(pTargetSpaRef);
                        ((IAnnotationFeature)fTargetBuffer).Annotation = pNewEle;
                        fldname = "";
                        for (i = 0; i < customFields.Count; i++)
                        {
                            fldname = customFields[i].ToString();
                            try
                            {
                                CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, fldname);
                            }
                            catch (Exception e)
                            { }
                        }
                        try
                        {
                            fTargetCur.InsertFeature(fTargetBuffer);
                        }
                        catch (Exception e)
                        { }
                        if (k == 1000)
                        {
                            fTargetCur.Flush();
                        }
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (k > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fSourceCur)) Marshal.ReleaseComObject(fSourceCur);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        #endregion

        #region 2.10 坐标转换
        /// <summary>
        /// ArchGIS 数据提取 要素数据操作
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="fcTarget"></param>
        /// <returns></returns>
        public static bool ConvertFeature(IFeatureClass fcSource, IFeatureClass fcTarget,double dx,double dy,double dz,double rx,double ry,double rz,double scalediff)
        {
            // Copies simple features while applying a seven-parameter coordinate frame
            // transformation: the dx, dy and dz shifts, the rx, ry and rz rotations and the scale
            // difference go straight to PutParameters. The transformation runs between the
            // geographic systems underlying the source and target references.
            if (fcSource.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcSource.ShapeType != fcTarget.ShapeType)
            {
                return false;
            }
            IGeoDataset pGeoDataset = fcSource as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSourceSpaRef = pGeoDataset.SpatialReference;
            ISpatialReference pTargetSpaRef = pTGeoDataset.SpatialReference;

            // A projected reference contributes its underlying geographic system; a geographic one
            // is used as it is. Any other kind leaves the variable null.
            IProjectedCoordinateSystem2 pSPCSRF = pSourceSpaRef as IProjectedCoordinateSystem2;
            IGeographicCoordinateSystem2 pSGCSRF = null;
            if (pSPCSRF == null)
            {
                pSGCSRF = pSourceSpaRef as IGeographicCoordinateSystem2;
            }
            else
            {
                pSGCSRF = pSPCSRF.GeographicCoordinateSystem as IGeographicCoordinateSystem2;
            }
            IProjectedCoordinateSystem2 pTPCSRF = pTargetSpaRef as IProjectedCoordinateSystem2;
            IGeographicCoordinateSystem2 pTGCSRF = null;
            if (pTPCSRF == null)
            {
                pTGCSRF = pTargetSpaRef as IGeographicCoordinateSystem2;
            }
            else
            {
                pTGCSRF = pTPCSRF.GeographicCoordinateSystem as IGeographicCoordinateSystem2;
            }
            ICoordinateFrameTransformation pC = new CoordinateFrameTransformationClass();
            pC.PutParameters(dx,dy,dz,rx,ry,rz,scalediff);
            IGeoTransformation pGT = pC as IGeoTransformation;
            pGT.PutSpatialReferences(pSGCSRF, pTGCSRF);
            // The name only labels the transformation object.
            pGT.Name = "Custom Transformation";
            int nCount = 0;
            IWorkspaceEdit pEditWorkspace = null;
            IGeometry2 pGeom2 = null;
            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fcSource, ref fcTarget);
                IDataset pTargetDataset = (IDataset)fcTarget;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fSourceCur = fcSource.Search(null, false);
                IFeatureBuffer fTargetBuffer = null;
                IFeature fSourceFeat = null;
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                fSourceFeat = fSourceCur.NextFeature();
                int i = 0;
                string srcName = "";
                IGeometry pGeom = null;
                while (fSourceFeat != null)
                {
                    nCount++;
                    fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    try
                    {
                        pGeom = fSourceFeat.ShapeCopy;
                        // Geometries offering IGeometry2 go through ProjectEx with the
                        // transformation in the forward direction; others fall back to plain
                        // Project, which does not use it. An error leaves the buffer's shape
                        // unset, and the row is still inserted.
                        pGeom2 = pGeom as IGeometry2;
                        if (pGeom2 == null)
                        {
                            pGeom.Project(pTargetSpaRef);
                            fTargetBuffer.Shape = pGeom;
                        }
                        else
                        {
                            pGeom2.ProjectEx(pTargetSpaRef,esriTransformDirection.esriTransformForward,pGT,false,0.0,0.0);
                            fTargetBuffer.Shape = pGeom2 as IGeometry;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    for (i = 0; i < customFields.Count; i++)
                    {
                        srcName = customFields[i].ToString();
                        try
                        {
                            CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcName);
                        }
                        catch (Exception e)
                        {

                        }
                    }
                    try
                    {
                        fTargetCur.InsertFeature(fTargetBuffer);
                    }
                    catch
                    {
                    }
                    if (nCount == 1000)
                    {
                        fTargetCur.Flush();
                        nCount = 0;
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (nCount > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fSourceCur)) Marshal.ReleaseComObject(fSourceCur);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// ArchGIS 数据提取 要素数据操作
        /// </summary>
        /// <param name="fSourceCur"></param>
        /// <param name="fcTarget"></param>
        /// <returns></returns>
        public static bool ConvertFeature(IFeatureCursor fSourceCur, IFeatureClass fcTarget, double dx, double dy, double dz, double rx, double ry, double rz, double scalediff)
        {
            // Cursor-based form of the transformed copy. The source reference is taken from the
            // first feature's class, and the cursor stays with the caller.
            IFeature fSourceFeat = null;
            fSourceFeat = fSourceCur.NextFeature();
            if (fSourceFeat == null)
            {
                return true;
            }
            if (fSourceFeat.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTSimple)
            {
                return false;
            }
            if (fSourceFeat.Shape.GeometryType != fcTarget.ShapeType)
            {
                return false;
            }
            IFeatureClass pFC = fSourceFeat.Class as IFeatureClass ;
            IGeoDataset pGeoDataset = pFC as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSourceSpaRef = pGeoDataset.SpatialReference;
            ISpatialReference pTargetSpaRef = pTGeoDataset.SpatialReference;

            IProjectedCoordinateSystem2 pSPCSRF = pSourceSpaRef as IProjectedCoordinateSystem2;
            IGeographicCoordinateSystem2 pSGCSRF = null;
            if (pSPCSRF == null)
            {
                pSGCSRF = pSourceSpaRef as IGeographicCoordinateSystem2;
            }
            else
            {
                pSGCSRF = pSPCSRF.GeographicCoordinateSystem as IGeographicCoordinateSystem2;
            }
            IProjectedCoordinateSystem2 pTPCSRF = pTargetSpaRef as IProjectedCoordinateSystem2;
            IGeographicCoordinateSystem2 pTGCSRF = null;
            if (pTPCSRF == null)
            {
                pTGCSRF = pTargetSpaRef as IGeographicCoordinateSystem2;
            }
            else
            {
                pTGCSRF = pTPCSRF.GeographicCoordinateSystem as IGeographicCoordinateSystem2;
            }
            ICoordinateFrameTransformation pC = new CoordinateFrameTransformationClass();
            pC.PutParameters(dx, dy, dz, rx, ry, rz, scalediff);
            IGeoTransformation pGT = pC as IGeoTransformation;
            pGT.PutSpatialReferences(pSGCSRF, pTGCSRF);
            pGT.Name = "Custom Transformation";
            int nCount = 0;
            IWorkspaceEdit pEditWorkspace = null;
            IGeometry2 pGeom2 = null;
            try
            {
                ArrayList customFields = GetCommonCustomFields(ref fSourceFeat, ref fcTarget);

                IDataset pTargetDataset = (IDataset)fcTarget;
                IFeatureBuffer fTargetBuffer = null;
                int j = 0;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                IGeometry pGeom = null;
                string srcFldName = null;
                while (fSourceFeat != null)
                {
                    nCount++;
                    fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    try
                    {
                       pGeom = fSourceFeat.ShapeCopy;
                        pGeom2 = pGeom as IGeometry2;
                        if (pGeom2 == null)
                        {
                            pGeom.Project(pTargetSpaRef);
                            fTargetBuffer.Shape = pGeom;
                        }
                        else
                        {
                            pGeom2.ProjectEx(pTargetSpaRef, esriTransformDirection.esriTransformForward, pGT, false, 0.0, 0.0);
                            fTargetBuffer.Shape = pGeom2 as IGeometry;
                        }
                    }
                    catch { }
                    for (j = 0; j < customFields.Count; j++)
                    {
                        srcFldName = customFields[j].ToString();
                        try
                        {
                            CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, srcFldName);
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    try
                    {
                        fTargetCur.InsertFeature(fTargetBuffer);
                    }
                    catch
                    { }
                    if (nCount == 1000)
                    {
                        fTargetCur.Flush();
                        nCount = 0;
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (nCount > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// ArchGIS 数据提取 注记要素数据操作
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="fcTarget"></param>
        /// <returns></returns>
        public static bool ConvertAnnotation(IFeatureClass fcSource, IFeatureClass fcTarget, double dx, double dy, double dz, double rx, double ry, double rz, double scalediff)
        {
            // Annotation form of the transformed copy. Each element is cloned and its geometry
            // projected through the transformation when IGeometry2 is available. Projection errors
            // are ignored, and the clone is stored as it stands.
            if (fcSource.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }
            if (fcTarget.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                return false;
            }
            IGeoDataset pGeoDataset = fcSource as IGeoDataset;
            IGeoDataset pTGeoDataset = fcTarget as IGeoDataset;
            ISpatialReference pSourceSpaRef = pGeoDataset.SpatialReference;
            ISpatialReference pTargetSpaRef = pTGeoDataset.SpatialReference;

            IProjectedCoordinateSystem2 pSPCSRF = pSourceSpaRef as IProjectedCoordinateSystem2;
            IGeographicCoordinateSystem2 pSGCSRF = null;
            if (pSPCSRF == null)
            {
                pSGCSRF = pSourceSpaRef as IGeographicCoordinateSystem2;
            }
            else
            {
                pSGCSRF = pSPCSRF.GeographicCoordinateSystem as IGeographicCoordinateSystem2;
            }
            IProjectedCoordinateSystem2 pTPCSRF = pTargetSpaRef as IProjectedCoordinateSystem2;
            IGeographicCoordinateSystem2 pTGCSRF = null;
            if (pTPCSRF == null)
            {
                pTGCSRF = pTargetSpaRef as IGeographicCoordinateSystem2;
            }
            else
            {
                pTGCSRF = pTPCSRF.GeographicCoordinateSystem as IGeographicCoordinateSystem2;
            }
            ICoordinateFrameTransformation pC = new CoordinateFrameTransformationClass();
            pC.PutParameters(dx, dy, dz, rx, ry, rz, scalediff);
            IGeoTransformation pGT = pC as IGeoTransformation;
            pGT.PutSpatialReferences(pSGCSRF, pTGCSRF);
            pGT.Name = "Custom Transformation";
            IWorkspaceEdit pEditWorkspace = null;
            IGeometry2 pGeom2 = null;
            try
            {
                ArrayList customFields =  GetCommonCustomFields(ref fcSource, ref fcTarget);
                IDataset pTargetDataset = (IDataset)fcTarget;
                IWorkspace pTargetWorkspace = pTargetDataset.Workspace;
                IFeatureWorkspace pWS = pTargetWorkspace as IFeatureWorkspace;
                pEditWorkspace = pWS as IWorkspaceEdit;

                if (!pEditWorkspace.IsBeingEdited())
                {
                    IVersionedObject pVersionObj = pTargetDataset as IVersionedObject;
                    if (pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)
                    {
                        pEditWorkspace.StartEditing(false);
                    }
                    else
                    {
                        IMultiuserWorkspaceEdit multiuserWorkspace = pWS as IMultiuserWorkspaceEdit;
                        if (multiuserWorkspace != null)
                        {
                            if (multiuserWorkspace.SupportsMultiuserEditSessionMode(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    multiuserWorkspace.StartMultiuserEditing(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception ex)
                                {
                                    pEditWorkspace.StartEditing(false);
                                }
                            }
                            else
                                pEditWorkspace.StartEditing(false);
                        }
                        else
                        {
                            pEditWorkspace.StartEditing(false);
                        }
                    }//end of if(pVersionObj != null && pVersionObj.IsRegisteredAsVersioned)

                    if (!pEditWorkspace.IsBeingEdited())
                    {
                        return false;
                    }
                }

                pEditWorkspace.StartEditOperation();
                IFeatureCursor fSourceCur = fcSource.Search(null, false);
                IFeatureCursor fTargetCur = fcTarget.Insert(true);
                IFeatureBuffer fTargetBuffer = null;
                IFeature fSourceFeat = null;
                IAnnotationFeature annoFeat;
                IElement pSrcEle = null;
                IElement pNewEle = null;
                fSourceFeat = fSourceCur.NextFeature();
                int k = 0;
                int i = 0;
                string fldname;
                IClone pGeoObj;
                IGeometry pGeo = null;
                while (fSourceFeat != null)
                {
                    k++;
                    annoFeat = (IAnnotationFeature)fSourceFeat;
                    pSrcEle = annoFeat.Annotation;
                    pGeoObj = pSrcEle as IClone;
                    pNewEle = pGeoObj.Clone() as IElement;
                    if (pNewEle != null)
                    {
                        fTargetBuffer = fcTarget.CreateFeatureBuffer();
                    
                        try
                        {
                            pGeo = pNewEle.Geometry;
                            pGeom2 = pGeo as IGeometry2;
                            if (pGeom2 == null)
                            {
                                pGeo.Project(pTargetSpaRef);
                            }
                            else
                            {
                                pGeom2.ProjectEx(pTargetSpaRef, esriTransformDirection.esriTransformForward, pGT, false, 0.0, 0.0);
                            }
                        }
                        catch
                        { }
                        ((IAnnotationFeature)fTargetBuffer).Annotation = pNewEle;
                    
                        fldname = "";
                        for (i = 0; i < customFields.Count; i++)
                        {
                            fldname = customFields[i].ToString();
                            try
                            {
                                CopyFieldValueByName(ref fSourceFeat, ref fTargetBuffer, fldname);
                            }
                            catch (Exception e)
                            { }
                        }
                        try
                        {
                            fTargetCur.InsertFeature(fTargetBuffer);
                        }
                        catch (Exception e)
                        { }
                        if (k == 1000)
                        {
                            fTargetCur.Flush();
                        }
                    }
                    fSourceFeat = fSourceCur.NextFeature();
                }
                if (k > 0)
                {
                    fTargetCur.Flush();
                }
                pEditWorkspace.StopEditOperation();
                pEditWorkspace.StopEditing(true);
                if (Marshal.IsComObject(fSourceCur)) Marshal.ReleaseComObject(fSourceCur);
                if (Marshal.IsComObject(fTargetCur)) Marshal.ReleaseComObject(fTargetCur);
            }
            catch (Exception ex)
            {
                if (pEditWorkspace.IsBeingEdited())
                {
                    pEditWorkspace.StopEditOperation();
                    pEditWorkspace.StopEditing(false);
                }
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
            return true;
        }
        #endregion
        #endregion 2一般函数
    }
    #endregion
}
