/*
 * Writes a list of check errors as features into a shapefile folder or a personal geodatabase,
 * with one feature class per geometry kind (point, polyline, polygon). CreateSpaceData opens the
 * workspace through the subclass's OpenWorkSpace, then FillSpaceData walks the errors inside a
 * single edit session and gives each geometry a spatial reference. It then asks GetFeatureClass
 * for the matching class, which CreateSpaceFile builds on first use and caches in a field. Each
 * error becomes one feature holding its rule code, rule name, description, layer, field and
 * identifier. The caller gets 0 on success, 1 if the workspace cannot be opened and 3 if filling
 * fails.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using System.IO;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.DataSourcesFile;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.Utility;
using ESRI.ArcGIS.Display;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 生成空间要素类或者shp
    /// </summary>
    public abstract class GenerateSpaceData
    {
        #region 字段名常量定义

        /// <summary>
        /// 规则编号
        /// </summary>
        public const string CON_CHECKITEMCODE = "规则编码";

        /// <summary>
        /// 规则名称
        /// </summary>
        public const string CON_CHECKITEMNAME = "规则名称";

        /// <summary>
        /// 错误描述
        /// </summary>
        public const string CON_CHECKERRORDESC = "错误描述";

        /// <summary>
        /// 检查要素层名称
        /// </summary>
        public const string CON_CHECKLAYER = "检查对象";

        /// <summary>
        /// 字段名
        /// </summary>
        public const string CON_CHECKFIELD = "检查字段";

        /// <summary>
        /// 错误要素Id
        /// </summary>
        public const string CON_CHECKFEATUREID = "错误要素ID";

        /// <summary>
        /// 标识码
        /// </summary>
        public const string CON_CHECKFEATUREBSM = "标识码";

        /// <summary>
        /// 例外
        /// </summary>
        public const string CON_ISEXCEPTION = "例外";

        /// <summary>
        /// 例外说明
        /// </summary>
        public const string CON_EXCEPTIONDESC = "例外说明";

        /// <summary>
        /// 检查错误要素的几何字段名
        /// </summary>
        public const string CONST_GEOMETRYNAME = "SHAPE";
        
        #endregion
        #region 字段
        /// <summary>
        /// 数据文件的路径
        /// </summary>
        private string _filePath = string.Empty;
        /// <summary>
        /// 保存的要素的类型
        /// </summary>
        public esriGeometryType _geometryType = esriGeometryType.esriGeometryPoint;
        /// <summary>
        /// 分页步长
        /// </summary>
        public const int CONST_COUNT = 100;
        /// <summary>
        /// 检查错误项集合
        /// </summary>
        private List<ICheckError> _checkErrors;
        /// <summary>
        /// 坐标系
        /// </summary>
        private ISpatialReference _pSR = null;
        /// <summary>
        /// 线类
        /// </summary>
        private IFeatureClass _lineClass = null;
        /// <summary>
        /// 面类
        /// </summary>
        private IFeatureClass _gonClass = null;
        /// <summary>
        /// 点类
        /// </summary>
        private IFeatureClass _pointClass = null;
        /// <summary>
        /// 获取当前信息信息事件
        /// </summary>
        public event GetCurrentInfoEventHandler GetCurrentInfoEvent = null;
        #endregion
        #region 构造
        /// <summary>
        /// The geometry type passed here is only a starting value, because GetFeatureClass
        /// overwrites _geometryType with the type of each geometry it needs a class for.
        /// </summary>
        public GenerateSpaceData(string filePath, List<ICheckError> checkErrors, ISpatialReference pSR, esriGeometryType geometryType)
        {
            this._filePath = filePath;
            this._pSR = pSR;
            this._checkErrors = checkErrors;
            this._geometryType = geometryType;
        }
        #endregion
         /// <summary>
        /// 打开工作空间
        /// </summary>
        /// <param name="filepath"></param>
        protected abstract IFeatureWorkspace OpenWorkSpace(string filepath);

        /// <summary>
        /// 创建矢量数据文件，并设置几何字段和要素类的坐标系
        /// </summary>
        /// <param name="feaWorkSpace">要素类集工作空间</param>
        /// <param name="filePath">要素类的全路径</param>
        /// <returns>成功则返回IFeatureClass/否则返回NULL</returns>
        private IFeatureClass CreateSpaceFile(IFeatureWorkspace feaWorkSpace, string filePath)
        {
            // Returns null when there is no workspace or no path, so GetFeatureClass keeps its
            // cached class null.
            IFeatureClass pfeatureClass = null;
            if (feaWorkSpace == null || string.IsNullOrEmpty(filePath))
            {
                return pfeatureClass;
            }

            try
            {
                //要素类名称
                string str = Path.GetFileNameWithoutExtension(filePath);
                // The class name is the file name without extension plus a suffix from
                // _geometryType, so "result.shp" with a polygon type gives "result_gon". This
                // relies on GetFeatureClass having set _geometryType just before the call.
                switch (this._geometryType)
                {
                    case esriGeometryType.esriGeometryPoint:
                        {
                            str = str + "_point";
                            break;
                        }
                    case esriGeometryType.esriGeometryPolyline:
                        {
                            str = str + "_line";
                            break;
                        }
                    case esriGeometryType.esriGeometryPolygon:
                        {
                            str = str + "_gon";
                            break;
                        }
                    default:
                        // Any other geometry type, such as multipoint, gets no class and null is
                        // returned.
                        return pfeatureClass;
                }

                // The fields are built in this order: the geometry field, an OID field, then six
                // text fields of length 255 named by the constants above.
                IFields pfields = new FieldsClass();
                IFieldsEdit pfieldsEdit = pfields as IFieldsEdit;
                IField pField = null;
                IFieldEdit pFieldEdit = null;

                //Shape字段
                pField = new FieldClass();
                pFieldEdit = pField as IFieldEdit;
                pFieldEdit.Name_2 = "SHAPE";
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;

                //几何的定义
                IGeometryDef pGeoDef = new GeometryDefClass();
                IGeometryDefEdit pGeoDefEdit = pGeoDef as IGeometryDefEdit;
                // The geometry definition takes the current type and _pSR, so every class carries
                // _pSR. FillSpaceData projects or tags each geometry to match it.
                pGeoDefEdit.GeometryType_2 = this._geometryType;
                pGeoDefEdit.SpatialReference_2 = this._pSR;
                pFieldEdit.GeometryDef_2 = pGeoDef;
                pfieldsEdit.AddField(pField);

                //FOID
                pField = new FieldClass();
                pFieldEdit = pField as IFieldEdit;
                pFieldEdit.Name_2 = "FOID";
                // FOID is declared as the object ID field, so its values are assigned by the
                // geodatabase on insert.
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
                pfieldsEdit.AddField(pField);
                
                //检查规则编号
                pfieldsEdit.AddField(FieldUtil.CreateTextField(CON_CHECKITEMCODE, CON_CHECKITEMCODE, true, 255));
                //检查规则名称
                pfieldsEdit.AddField(FieldUtil.CreateTextField(CON_CHECKITEMNAME, CON_CHECKITEMNAME, true, 255));
                //检查错误描述
                pfieldsEdit.AddField(FieldUtil.CreateTextField(CON_CHECKERRORDESC, CON_CHECKERRORDESC, true, 255));
                //检查要素名称
                pfieldsEdit.AddField(FieldUtil.CreateTextField(CON_CHECKLAYER, CON_CHECKLAYER, true, 255));
                //检查要素字段
                pfieldsEdit.AddField(FieldUtil.CreateTextField(CON_CHECKFIELD, CON_CHECKFIELD, true, 255));
                //检查要素编码
                pfieldsEdit.AddField(FieldUtil.CreateTextField(CON_CHECKFEATUREBSM, CON_CHECKFEATUREBSM, true, 255));
                
                //创建
                pfeatureClass = feaWorkSpace.CreateFeatureClass(str, pfields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
            }
            catch(Exception ex)
            {
                // Any failure, including in CreateFeatureClass, is logged and null is returned.
                // Because the cache field then stays null, the next geometry of that type tries to
                // create the class again.
                LogHelper.Error.Append(ex);
            }
            return pfeatureClass;
        }

        /// <summary>
        /// 根据几何图形的几何类型获取对应存储的点，线，面要素类
        /// </summary>
        /// <param name="geo">几何图形</param>
        /// <param name="workSpace">要素类所在工作空间</param>
        /// <returns>要素类</returns>
        private IFeatureClass GetFeatureClass(IGeometry geo, IFeatureWorkspace workSpace)
        {
            IFeatureClass pfeatureClass = null;
            // Each of the three cached classes is created at most once per successful attempt.
            // Geometry types other than polygon, point and polyline fall through and return null.
            switch (geo.GeometryType)
            {
                case esriGeometryType.esriGeometryPolygon:
                    {
                        if (this._gonClass == null)
                        {
                            // _geometryType must be set before CreateSpaceFile, because that
                            // method reads it for both the name suffix and the geometry
                            // definition.
                            this._geometryType = esriGeometryType.esriGeometryPolygon;
                            _gonClass = this.CreateSpaceFile(workSpace, this._filePath);
                        }
                        pfeatureClass = _gonClass;
                    }
                    break;
                case esriGeometryType.esriGeometryPoint:
                    {
                        if (this._pointClass == null)
                        {
                            this._geometryType = esriGeometryType.esriGeometryPoint;
                            _pointClass = this.CreateSpaceFile(workSpace, this._filePath);
                        }
                        pfeatureClass = _pointClass;
                    }
                    break;
                case esriGeometryType.esriGeometryPolyline:
                    {
                        if (this._lineClass == null)
                        {
                            this._geometryType = esriGeometryType.esriGeometryPolyline;
                            _lineClass = this.CreateSpaceFile(workSpace, this._filePath);
                        }
                        pfeatureClass = _lineClass;
                    }
                    break;
            }

            return pfeatureClass;
        }

        /// <summary>
        /// 赋值空间图层
        /// </summary>
        /// <param name="workSpace">目标工作空间</param>
        private bool FillSpaceData(IWorkspace workSpace)
        {
            // Becomes bCreated only when the loop and the closing of the edit session finish. A
            // null error list or an exception outside the per-error block leaves it false.
            bool bReturn = false;
            try
            {
                if (this._checkErrors == null)
                {
                    return bReturn;
                }
                // ncount counts features actually inserted and is passed to GetCurrentInfoEvent
                // after each one, so the first report is 1.
                int ncount = default(int);
                bool bCreated = true;
                // All inserts share one edit session with undo/redo enabled and a single edit
                // operation, which is saved only after the whole loop.
                IWorkspaceEdit pWorkSpaceEdit = workSpace as IWorkspaceEdit;
                //开始编辑
                pWorkSpaceEdit.StartEditing(true);
                pWorkSpaceEdit.StartEditOperation();
                IFeatureCursor pFeaCursor = null;
                IFeatureBuffer pFeatureBuffer = null;
                IGeometry pGeometry = null;
                IFeatureClass pFeatureClass = null;
                foreach (ICheckError pCheckError in this._checkErrors)
                {
                    // Errors without location info, element or non-empty geometry are skipped
                    // silently and do not affect the result.
                    if (pCheckError.ErrorLocateInfo == null || pCheckError.ErrorLocateInfo.Element == null)
                    {
                        continue;
                    }
                    pGeometry = pCheckError.ErrorLocateInfo.Element.Geometry;
                    if (pGeometry == null || pGeometry.IsEmpty)
                    {
                        continue;
                    }
                    //如果该图形没有坐标系继承ErrorLocateInfo中的坐标系
                    if (pGeometry.SpatialReference == null || pGeometry.SpatialReference.Name.Equals("Unknown"))
                    {
                        // First fallback: a geometry with no reference, or one named "Unknown",
                        // takes the reference stored with the error's location info.
                        pGeometry.SpatialReference = pCheckError.ErrorLocateInfo.SpatialReference;
                    }
                    //ErrorLocateInfo中没有保存坐标系的情况下则采用文件自身的坐标系
                    if (pGeometry.SpatialReference == null || pGeometry.SpatialReference.Name.Equals("Unknown"))
                    {
                        // Second fallback: if it is still missing or unknown, _pSR is assigned
                        // directly without projecting the coordinates.
                        pGeometry.SpatialReference = this._pSR;
                    }
                    else if (!pGeometry.SpatialReference.Name.Equals(this._pSR.Name))
                    {
                        // Projection is triggered only when the reference names differ. Two
                        // references with the same name are treated as equal without comparing
                        // their parameters.
                        pGeometry.Project(this._pSR);
                    }
                    try
                    {
                        // The workspace passed in is the one opened by OpenWorkSpace, cast back to
                        // IFeatureWorkspace so classes can be created lazily.
                        pFeatureClass = this.GetFeatureClass(pGeometry, workSpace as IFeatureWorkspace);
                        if (pFeatureClass == null)
                        {
                            // A null class means the geometry type is unsupported or creation
                            // failed. The error is dropped; a failed point, line or polygon class,
                            // as when one of that name is already there, fails the whole fill.
                            bCreated &= pGeometry.GeometryType != esriGeometryType.esriGeometryPoint && pGeometry.GeometryType != esriGeometryType.esriGeometryPolyline && pGeometry.GeometryType != esriGeometryType.esriGeometryPolygon;
                            continue;
                        }
                        // A fresh buffered insert cursor is opened for each error and flushed
                        // after its one feature, so each feature is written before the next error
                        // is handled.
                        pFeaCursor = pFeatureClass.Insert(true);
                        pFeatureBuffer = pFeatureClass.CreateFeatureBuffer();
                        (pGeometry as IZAware).ZAware = false;
                        (pGeometry as IMAware).MAware = false;
                        // Z and M awareness is switched off just above so the shape fits the
                        // geometry definition, which sets neither Z nor M.
                        pFeatureBuffer.Shape = pGeometry;
                        //规则编号
                        FeatureUtil.SetFieldValueByName(pFeatureBuffer, CON_CHECKITEMCODE, pCheckError.CheckItemCode);
                        //规则名称
                        FeatureUtil.SetFieldValueByName(pFeatureBuffer, CON_CHECKITEMNAME, pCheckError.CheckItemName);
                        //错误描述
                        FeatureUtil.SetFieldValueByName(pFeatureBuffer, CON_CHECKERRORDESC, pCheckError.ErrorDescription);
                        //图层名称
                        FeatureUtil.SetFieldValueByName(pFeatureBuffer, CON_CHECKLAYER, pCheckError.LayerName);
                        //检查字段
                        FeatureUtil.SetFieldValueByName(pFeatureBuffer, CON_CHECKFIELD, pCheckError.FieldName);
                        //标识码
                        FeatureUtil.SetFieldValueByName(pFeatureBuffer, CON_CHECKFEATUREBSM, pCheckError.ErrorFeatureBSM);
                        //插入数据
                        pFeaCursor.InsertFeature(pFeatureBuffer);

                        // Flush writes the buffered insert. The cursor is released here, and
                        // release is also called on it in the finally block.
                        pFeaCursor.Flush();
                        ComReleaser.ReleaseCOMObject(pFeaCursor);
                        //显示处理信息
                        if (GetCurrentInfoEvent != null)
                            GetCurrentInfoEvent(++ncount);
                    }
                    catch (Exception ex)
                    {
                        // A failure on one error is logged and the loop moves on. bCreated is not
                        // touched, so a failed insert does not make the fill report failure.
                        LogHelper.Error.Append(ex);
                    }
                    finally
                    {
                        // Releasing and nulling the buffer and cursor in every case means no COM
                        // object from one error carries into the next iteration.
                        ComReleaser.ReleaseCOMObject(pFeatureBuffer);
                        ComReleaser.ReleaseCOMObject(pFeaCursor);
                        pFeatureBuffer = null;
                        pFeaCursor = null;
                    }
                }

                // StopEditing(true) saves the edits, so features from the whole list are committed
                // together at this point.
                pWorkSpaceEdit.StopEditOperation();
                pWorkSpaceEdit.StopEditing(true);
                workSpace = null;
                pWorkSpaceEdit = null;
                GC.Collect();
                // The result reflects only whether the needed point, line and polygon classes
                // could be created, not how many features were inserted.
                bReturn = bCreated;
            }
            catch (Exception ex)
            {
                // An exception here, for example while starting or stopping the edit session, is
                // logged and false is returned.
                LogHelper.Error.Append(ex);
            }
            return bReturn;
        }

        /// <summary>
        /// 创建保存检查要素详细信息的响应文件
        /// </summary>
        public int CreateSpaceData()
        {
            // Return codes: 0 when everything succeeded, 1 when OpenWorkSpace returns null and 3
            // when FillSpaceData returns false.
            int nReturn = 0;
            IFeatureWorkspace pFeaWorkSpace = null;
            if ((pFeaWorkSpace = this.OpenWorkSpace(this._filePath)) == null)
            {
                nReturn = 1;
            }
            else if (!FillSpaceData(pFeaWorkSpace as IWorkspace))
            {
                nReturn = 3;
            }
            pFeaWorkSpace = null;

            GC.Collect();

            return nReturn;
        }
    }

    /// <summary>
    /// 生成Shape类型的数据文件
    /// </summary>
    public class GenerateShapeFile : GenerateSpaceData
    {
        #region 构造
        public GenerateShapeFile(string filePath, List<ICheckError> checkErrors, ISpatialReference pSR, esriGeometryType geometryType)
            : base(filePath, checkErrors, pSR, geometryType)
        {
        }
        #endregion

        /// <summary>
        /// For shapefiles the workspace is the containing folder. The file name is used only by
        /// CreateSpaceFile for class names, so "out\err.shp" yields err_point, err_line and err_gon
        /// shapefiles in "out".
        /// </summary>
        protected override IFeatureWorkspace OpenWorkSpace(string filepath)
        {
            IFeatureWorkspace pFeaWorkSpace = null;
            if (string.IsNullOrEmpty(filepath))
            {
                return pFeaWorkSpace;
            }
            string sDir = Path.GetDirectoryName(filepath);
            // The folder must already exist, since nothing here creates it; a missing folder
            // returns null, which becomes code 1.
            if (!Directory.Exists(sDir))
            {
                return pFeaWorkSpace;
            }

            IWorkspaceFactory pWorkSpaceFactory = new ShapefileWorkspaceFactoryClass();
            // The folder is opened with a window handle of 0.
            IWorkspace pWorkSpace = pWorkSpaceFactory.OpenFromFile(sDir, 0);
            if (pWorkSpace == null)
            {
                return pFeaWorkSpace;
            }
            pFeaWorkSpace = pWorkSpace as IFeatureWorkspace;

            return pFeaWorkSpace;
        }
    }

     /// <summary>
    /// 生成个人数据库类型的数据文件
    /// </summary>
    public class GenerateMDBFile : GenerateSpaceData
    {
        #region 构造
        public GenerateMDBFile(string filePath, List<ICheckError> checkErrors, ISpatialReference pSR, esriGeometryType geometryType)
            : base(filePath, checkErrors, pSR, geometryType)
        {
        }
        #endregion

        /// <summary>
        /// For a personal geodatabase the full file name names the database and the name without
        /// extension prefixes the classes, so "out\result.mdb" holds classes result_point,
        /// result_line and result_gon.
        /// </summary>
        protected override IFeatureWorkspace OpenWorkSpace(string filepath)
        {
            IFeatureWorkspace pFeaWorkSpace = null;
            if (string.IsNullOrEmpty(filepath))
            {
                return pFeaWorkSpace;
            }
            string sDir = Path.GetDirectoryName(filepath);
            string sMdb = Path.GetFileName(filepath);
            // Both an existing folder and a non-empty file name are required, or null is returned
            // and CreateSpaceData reports 1.
            if (!Directory.Exists(sDir) || string.IsNullOrEmpty(sMdb))
            {
                return pFeaWorkSpace;
            }

            IWorkspaceFactory pWorkSpaceFactory = new AccessWorkspaceFactoryClass();
            // The database is created through the Access workspace factory, and the returned
            // workspace name is then opened to obtain the feature workspace.
            IWorkspaceName pWorkspaceName = pWorkSpaceFactory.Create(sDir, sMdb, null, 0);
            IName pName = pWorkspaceName as IName;
            pFeaWorkSpace = pName.Open() as IFeatureWorkspace;

            return pFeaWorkSpace;
        }
    }
   
}
