/*
 * Gathers static helpers that the checking code calls from many places: null-tolerant conversion
 * of field values, map-sheet frame geometry and its Gauss projection, nearest-corner vertex
 * lookup, database and workspace opening, listing of feature classes in workspaces, maps and
 * feature datasets, file and DEM handling, contour-interval estimation, layer rendering and
 * labelling, COM persistence to bytes, and parsing of administrative codes from folder and file
 * names. The class keeps no fields of its own. InitDB and InitSystemDB write their connected
 * helper into ApplicationUtility, and getMapNumber reads the current task from it. Most methods
 * catch exceptions, log them through LogHelper and return a sentinel, an empty list or null
 * instead of throwing, so callers must check results. The frame methods pass a map number through
 * MapID and one of the getCurrentPRJSpatial overloads, which turn the zone found by MapIDUtil into
 * a projected spatial reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.Utility;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Extension;
using DevExpress.XtraEditors;
using System.IO;
using System.Diagnostics;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.ADF;
using System.Data;
using ESRI.ArcGIS.DataSourcesGDB;
using Valralia.ADF.MIS.DB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataSourcesFile;
using stdole;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessor;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Interface;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    /// <summary>
    /// 通用辅助函数类
    /// </summary>
    public partial class CommonUtil
    {
        /// <summary>
        /// 任务名称
        /// </summary>
        public const string CheckTypeName = "任务";

        /// <summary>
        /// Prefix tested with StartsWith by the folder and file name parsers at the end of the
        /// class. A name with this prefix takes the nine- or thirteen-digit form; any other name
        /// falls to the six- or ten-digit form.
        /// </summary>
        public const string CONST_XZQDMTS = "66";

        #region 类型安全转换
        /// <summary>
        /// 类型安全转换
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetStringValue(object obj)
        {
            string returnValue = string.Empty;
            try
            {
                // DBNull becomes an empty string. A null obj makes ToString throw, and that
                // exception is caught and logged, so null also yields an empty string.
                returnValue = obj == DBNull.Value ? string.Empty : obj.ToString();
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return returnValue;
        }

        /// <summary>
        /// 安全转换成整形
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static int GetIntegerValue(object obj)
        {
            // -999999 is the sentinel returned for DBNull and for any value Convert.ToInt32
            // rejects, such as a non-numeric string or a number outside the Int32 range. Callers
            // must compare against it rather than against zero. A plain null is not DBNull and
            // converts to 0.
            int returnValue = -999999;
            try
            {
                // Convert.ToInt32 rounds a fractional number to the nearest even integer on a tie,
                // so 2.5 gives 2 and 3.5 gives 4 rather than truncating.
                returnValue = obj == DBNull.Value ? -999999 : Convert.ToInt32(obj);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return returnValue;
        }

        /// <summary>
        /// 安全转换成double
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static double GetDoubleValue(object obj)
        {
            // Zero stands for DBNull, for null and for failed conversions alike, so a stored 0
            // cannot be told apart from a missing or unreadable value.
            double value = 0;
            try
            {
                value = obj == DBNull.Value ? 0 : Convert.ToDouble(obj);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return value;
        }

        /// <summary>
        /// 安全转换成decimal
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static decimal GetDecimalValue(object obj)
        {
            // Same contract as GetDoubleValue. A double outside the decimal range makes
            // Convert.ToDecimal throw, and that value is also reported as 0 after logging.
            decimal value = 0;
            try
            {
                value = obj == DBNull.Value ? 0 : Convert.ToDecimal(obj);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return value;
        }

        /// <summary>
        /// Follows the same rule as the other converters: DBNull, null and unconvertible input all
        /// give 0, and the exception is logged.
        /// </summary>
        public static float GetFloatValue(object obj)
        {
            float value = 0;
            try
            {
                value = obj == DBNull.Value ? 0 : Convert.ToSingle(obj);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return value;
        }

        /// <summary>
        /// Counts the digits after the decimal point in the default string form of precision. For
        /// 0.001 the string is "0.001" with the dot at index 1 and length 5, so 5 - 1 - 1 = 3. The
        /// value 2.0 prints as "2" and gives 0. -1 comes back only when an exception is caught.
        /// </summary>
        public static int GetBit(double precision)
        {
            int value = -1;
            try
            {
                if (precision.ToString().Contains("."))
                {
                    value = precision.ToString().Length - precision.ToString().IndexOf(".") - 1;

                }
                else
                {
                    value = 0;
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return value;
        }
        #endregion

        /// <summary>
        /// 获取当前地图的图幅号
        /// </summary>
        /// <returns></returns>
        public static string getMapNumber()
        {
            // The map number is the data file name of the current task's DLG data source without
            // folder or extension, so a file named 12345.ext yields 12345. A null anywhere along
            // the ApplicationUtility chain raises NullReferenceException, because this method has
            // no catch.
            return Path.GetFileNameWithoutExtension(ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.DataFileName);
        }

        /// <summary>
        /// 获得地图图幅边界
        /// </summary>
        /// <returns></returns>
        public static IGeometry GetFreameGeometry(string MapNumber)
        {
            IGeometry returnValue = null;
            // The frame polygon always comes from a MapID built on the eDatumXIANSYSTEM datum,
            // whatever the caller expects. This overload has no try block, so errors from MapID or
            // the projection reach the caller.
            MapID mid = new MapID(MapNumber, enumDatum.eDatumXIANSYSTEM);
            returnValue = mid.Geometry;
            
            ESRI.ArcGIS.Geometry.ISpatialReference prs = getCurrentPRJSpatial(mid);

            // Projection happens only when the frame already carries a spatial reference;
            // otherwise the geometry is returned in the coordinates MapID produced. Project
            // changes the geometry in place, to the Gauss system chosen by
            // getCurrentPRJSpatial(MapID).
            if (returnValue.SpatialReference != null)
            {
                returnValue.Project(prs);
            }
            return returnValue;
        }

        /// <summary>
        /// Takes the same steps as the one-argument overload, but getCurrentPRJSpatial(MapID, bool)
        /// chooses the projection, and any exception is logged and turned into a null result.
        /// </summary>
        public static IGeometry GetFreameGeometry(string MapNumber, bool isHasDH)
        {
            try
            {
                IGeometry returnValue = null;
                MapID mid = new MapID(MapNumber, enumDatum.eDatumXIANSYSTEM);
                returnValue = mid.Geometry;

                ESRI.ArcGIS.Geometry.ISpatialReference prs = getCurrentPRJSpatial(mid, isHasDH);

                if (returnValue.SpatialReference != null)
                {
                    returnValue.Project(prs);
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
            
        }

        /// <summary>
        /// xMax goes to getCurrentPRJSpatial(MapID, double), which uses the digit count of its
        /// integer part to choose between the zone types with and without a zone number. Failures
        /// are logged and give null.
        /// </summary>
        public static IGeometry GetFreameGeometry(string MapNumber, double xMax)
        {
            try
            {
                IGeometry returnValue = null;
                MapID mid = new MapID(MapNumber, enumDatum.eDatumXIANSYSTEM);
                returnValue = mid.Geometry;

                ESRI.ArcGIS.Geometry.ISpatialReference prs = getCurrentPRJSpatial(mid, xMax);

                if (returnValue.SpatialReference != null)
                {
                    returnValue.Project(prs);
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }

        }

        private static ISpatialReference getCurrentPRJSpatial(MapID pMapID, bool isHasDH)
        {
            int ZoneNO = 0;
            int MidDegree = 0;

            // MapIDUtil.GetZoneNO fills the zone width and the central meridian from the map
            // number. A width of 3 maps to eZoneType1, and any other width, 6 included, keeps
            // eZoneType3.
            MapIDUtil.GetZoneNO(pMapID.MapNumber, out ZoneNO, out MidDegree);

            enumZoneType zone = enumZoneType.eZoneType3;

            if (ZoneNO == 3)
            {
                zone = enumZoneType.eZoneType1;
            }
            else if (ZoneNO == 6)
            {
                zone = enumZoneType.eZoneType3;
            }

            ISpatialReference SpatialRef = null;
            // Without a zone number, EsriSpatialRefUtil builds the reference from the 1980
            // geographic system, and GetZoneStyle turns the zone type back into a width of 3 or 6.
            // With a zone number, SpatialReferenceUtil builds a Xian Gauss projection. In both
            // branches the datum is fixed here and not taken from pMapID.
            if (!isHasDH)//无带号
            {
                SpatialRef = EsriSpatialRefUtil.GetSpatialRef1980PCS(GetZoneStyle(zone), MidDegree, isHasDH, EsriSpatialRefUtil.GetSpatialRef1980GCS() as IGeographicCoordinateSystem);
            }
            else
            {
                SpatialRef = SpatialReferenceUtil.CreatePRJSpatialReference(enumDatum.eDatumXIANSYSTEM, enumPrjType.eGaussProjection, zone, MidDegree);
            }
            return SpatialRef;
        }

        /// <summary>
        /// eZoneType1 and eZoneType2 give 3, eZoneType3 and eZoneType4 give 6, and any other value
        /// falls back to 3. This is the inverse of how this class assigns zone types from widths 3
        /// and 6.
        /// </summary>
        private static int GetZoneStyle(enumZoneType zone)
        {
            switch (zone)
            {
                case enumZoneType.eZoneType1:
                    return 3;
                case enumZoneType.eZoneType3:
                    return 6;
                case enumZoneType.eZoneType2:
                    return 3;
                case enumZoneType.eZoneType4:
                    return 6;
                default:
                    return 3;
            }
        }
        /// <summary>
        /// 获取数学基础的坐标系
        /// </summary>
        /// <param name="pMapID"></param>
        /// <returns></returns>
        public static ESRI.ArcGIS.Geometry.ISpatialReference getCurrentPRJSpatial(MapID pMapID)
        {
            // Unlike the boolean overload, the datum comes from pMapID.Datum and
            // SpatialReferenceUtil always builds the projection. The width-to-zone mapping is the
            // same: 3 gives eZoneType1 and everything else gives eZoneType3.
            int ZoneNO = 0;
            int MidDegree = 0;

            MapIDUtil.GetZoneNO(pMapID.MapNumber, out ZoneNO, out MidDegree);

            enumZoneType zone = enumZoneType.eZoneType3;

            if (ZoneNO == 3)
            {
                zone = enumZoneType.eZoneType1;
            }
            else if (ZoneNO == 6)
            {
                zone = enumZoneType.eZoneType3;
            }

            ISpatialReference SpatialRef = SpatialReferenceUtil.CreatePRJSpatialReference(pMapID.Datum, enumPrjType.eGaussProjection, zone, MidDegree);

            return SpatialRef;
        }

        /// <summary>
        /// 获取图幅的投影系
        /// </summary>
        /// <param name="pMapID">图幅对象</param>
        /// <param name="xMax">封面图xmax</param>
        /// <returns></returns>
        public static ESRI.ArcGIS.Geometry.ISpatialReference getCurrentPRJSpatial(MapID pMapID, double xMax)
        {
            int ZoneNO = 0;
            int MidDegree = 0;

            MapIDUtil.GetZoneNO(pMapID.MapNumber, out ZoneNO, out MidDegree);

            enumZoneType zone = enumZoneType.eZoneType3;

            // Combines the zone width with HasZoneNumber(xMax). Width 3 gives eZoneType1 with a
            // zone number or eZoneType2 without one. Width 6 gives eZoneType3 or eZoneType4. Any
            // other width leaves eZoneType3. For example, width 6 with xMax 512345.7, which has
            // six integer digits, gives eZoneType4.
            bool hasZone = HasZoneNumber(xMax);
            if (ZoneNO == 3)
            {
                if (hasZone)
                {
                    zone = enumZoneType.eZoneType1;
                }
                else
                {
                    zone = enumZoneType.eZoneType2;
                }
            }
            else if (ZoneNO == 6)
            {
                if (hasZone)
                {
                    zone = enumZoneType.eZoneType3;
                }
                else
                {
                    zone = enumZoneType.eZoneType4;
                }
            }

            ISpatialReference SpatialRef = SpatialReferenceUtil.CreatePRJSpatialReference(pMapID.Datum, enumPrjType.eGaussProjection, zone, MidDegree);

            return SpatialRef;
        }

        /// <summary>
        /// 获得地块图中左下,左上,右下,右上的点
        /// </summary>
        /// <param name="pGeometry">高斯空间参考下的地块对象</param>
        /// <param name="flag">点标识 0为左下,1为左上,2为右上,3为右下</param>
        /// <returns>指定的点</returns>
        public static ESRI.ArcGIS.Geometry.IPoint GetFlagPoint(ESRI.ArcGIS.Geometry.IGeometry pGeometry, int flag)
        {
            // Returns the polygon vertex nearest to one corner of its envelope, comparing squared
            // distances so no square root is needed. Input that is not a polygon gives null, and
            // so does a flag outside 0 to 3. Any exception is logged and also gives null.
            ESRI.ArcGIS.Geometry.IPointCollection pic;
            ESRI.ArcGIS.Geometry.IEnvelope pEnvelope;
            ESRI.ArcGIS.Geometry.IPoint pPoint;
            double pre = 0;
            double max = 0;
            int num = 0;
            ESRI.ArcGIS.Geometry.IPoint pPointT = null;
            ESRI.ArcGIS.Geometry.IPoint pPointMin = null;	//与所给定的角点最近的点
            try
            {
                pic = null;
                if (pGeometry is ESRI.ArcGIS.Geometry.IPolygon)
                {
                    pic = pGeometry as ESRI.ArcGIS.Geometry.IPointCollection;
                }
                else
                {
                    return null;
                }
                pEnvelope = pGeometry.Envelope;
                pPoint = new ESRI.ArcGIS.Geometry.PointClass();

                //得到角点
                switch (flag)
                {
                    case 0:
                        pPoint.PutCoords(pEnvelope.XMin, pEnvelope.YMin);
                        break;
                    case 1:
                        pPoint.PutCoords(pEnvelope.XMin, pEnvelope.YMax);
                        break;
                    case 2:
                        pPoint.PutCoords(pEnvelope.XMax, pEnvelope.YMax);
                        break;
                    case 3:
                        pPoint.PutCoords(pEnvelope.XMax, pEnvelope.YMin);
                        break;
                    default:
                        return null;
                }
                pre = 0;
                max = 0;
                num = 0;
                pPointT = null;
                pPointMin = null;
                pPointT = pic.get_Point(0);
                // The search starts with vertex 0 as the best so far, and because the comparison
                // below is strict, the lowest index wins a tie. For corner (0,0) and vertices
                // (1,1), (0,2), (1,1), the squared distances are 2, 4 and 2, so vertex 0 is
                // returned.
                max = (pPointT.X - pPoint.X) * (pPointT.X - pPoint.X) + (pPointT.Y - pPoint.Y) * (pPointT.Y - pPoint.Y); //距离平方
                for (int i = 0; i < pic.PointCount; i++)
                {	//得到多边形上最近的点
                    pPointT = pic.get_Point(i);	//取第i点
                    pre = (pPointT.X - pPoint.X) * (pPointT.X - pPoint.X) + (pPointT.Y - pPoint.Y) * (pPointT.Y - pPoint.Y);  //取距离
                    if (pre < max)
                    {
                        max = pre;
                        num = i;
                    }
                }
                pPointMin = pic.get_Point(num);
                return pPointMin;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        private static bool HasZoneNumber(double xMax)
        {
            bool returnValue = true;
            // Decides from the digit count of the truncated easting whether it carries a zone
            // prefix. 512345.6 becomes "512345", six characters, giving false. 38512345.6 gives
            // eight characters and true. Any other length, such as the seven characters of
            // "-512345", falls to the default true.
            string value = Convert.ToString(Math.Truncate(xMax));
            if (value.Length == 6)
            {
                returnValue = false;//无带号
            }
            else if (value.Length == 8)
            {
                returnValue = true;//带号
            }
            return returnValue;
        }

        /// <summary>
        /// Answers true only when both references are present, neither is named "Unknown", and
        /// IClone.IsEqual reports them as different. Any match or missing input means no projection
        /// is needed.
        /// </summary>
        public static bool IsNeedProject(ISpatialReference pOutSpatialReference, ISpatialReference pInSpatialReference)
        {
            //SpatialReference为null时，不需要投影
            if (pOutSpatialReference == null || pInSpatialReference == null)
            {
                return false;
            }
            else
            {
                //投影类型未知时，不需要投影
                //arcgis 中的空间参考系分为空间参考系统和投影坐标系两种，投影系详细地指出地图坐标和真实世界坐标之间是如何转换的；空间参考系只涉及到经纬度等真实的世界坐标，而不涉及地图坐标
                if (pOutSpatialReference.Name == "Unknown" || pInSpatialReference.Name == "Unknown")
                {
                    return false;
                }
                else
                {
                    IClone pFromPCS = pOutSpatialReference as IClone;
                    IClone pToPCS = pInSpatialReference as IClone;
                    //如果IClone pFromPCS 没有实现接口CoClass 则pFromPCS为nmull
                    if (pFromPCS.IsEqual(pToPCS))
                    {
                        return false;
                    }
                    return true;
                }
            }
        }

        #region 数据库操作
        /// <summary>
        /// 初始打开数据库工作空间
        /// </summary>
        /// <returns></returns>
        public static bool InitDB(string mdbPath)
        {
            //初始化MDB连接
            while (Valralia.ADF.MIS.DB.Public.DBHelper.GetDBHelper(0) != null)
            {
                // Each helper at index 0 is closed, if it has an active connection, and then
                // removed before the new one is created. The loop ends only once Remove has
                // emptied that slot, so it depends on Remove taking the helper out of the list.
                if (Valralia.ADF.MIS.DB.Public.DBHelper.GetDBHelper(0).ActiveConnection != null)
                {
                    Valralia.ADF.MIS.DB.Public.DBHelper.GetDBHelper(0).ActiveConnection.Close();
                }
                Valralia.ADF.MIS.DB.Public.DBHelper.Remove((Valralia.ADF.MIS.DB.Public.DBHelper)Valralia.ADF.MIS.DB.Public.DBHelper.GetDBHelper(0));
            }           

            // The new MDB/ADO helper replaces ApplicationUtility.GlobalDBHelper only when connect
            // succeeds. On failure the earlier helpers have already been removed, and false is
            // returned.
            IDBHelper helper = Valralia.ADF.MIS.DB.Public.DBHelper.Create(Valralia.ADF.MIS.DB.Public.DBHelper.enumDBType.eMDBConnection, Valralia.ADF.MIS.DB.Public.DBHelper.enumDBDriver.eADO);
            helper.DBPath = mdbPath;
            helper.DBType = Valralia.ADF.MIS.DB.Public.DBHelper.enumDBType.eMDBConnection;
            helper.DBDriver = Valralia.ADF.MIS.DB.Public.DBHelper.enumDBDriver.eADO;
            if (helper.connect())
            {
                ApplicationUtility.GlobalDBHelper = helper;
                return true;
            }
            return false;
        }

        public static bool InitSystemDB(string mdbPath)
        {
            // Uses the same connection setup as InitDB, but it leaves existing helpers untouched
            // and stores the result in ApplicationUtility.SystemDBHelper. A failed connect leaves
            // that property as it was and returns false.
            IDBHelper helper = Valralia.ADF.MIS.DB.Public.DBHelper.Create(Valralia.ADF.MIS.DB.Public.DBHelper.enumDBType.eMDBConnection, Valralia.ADF.MIS.DB.Public.DBHelper.enumDBDriver.eADO);
            helper.DBPath = mdbPath;
            helper.DBType = Valralia.ADF.MIS.DB.Public.DBHelper.enumDBType.eMDBConnection;
            helper.DBDriver = Valralia.ADF.MIS.DB.Public.DBHelper.enumDBDriver.eADO;
            if (helper.connect())
            {
                ApplicationUtility.SystemDBHelper = helper;
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 获得指定工作空间下的要素集名字
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <returns></returns>
        public static List<string> GetAllFeatureClassNameInWorkspace(IWorkspace pWorkspace)
        {
            // Collects the Name of each dataset name the workspace lists for the feature-class
            // type. Any exception is swallowed without logging, and the names gathered so far are
            // returned.
            List<string> nameList = new List<string>();
            try
            {

                IEnumDatasetName pFeatureDatasetType = pWorkspace.get_DatasetNames(
                    ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureClass);
                pFeatureDatasetType.Reset();
                IDatasetName datasetName = pFeatureDatasetType.Next();
                while (datasetName != null)
                {
                    nameList.Add(datasetName.Name);
                    datasetName = pFeatureDatasetType.Next();
                }
            }
            catch
            {
            }
            return nameList;
        }

        /// <summary>
        /// 获得指定工作空间下的要素集
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <returns></returns>
        public static List<IFeatureClass> GetAllFeatureClassInWorkspace(IWorkspace pWorkspace)
        {
            // Gathers feature classes in two passes. The first takes those listed directly as
            // feature classes in the workspace. The second takes the subsets of every feature
            // dataset. Errors are logged and the partial list is returned.
            List<IFeatureClass> list = new List<IFeatureClass>();
            try
            {
                //获取工作空间下的所有矢量数据类
                IEnumDataset pEnumDataset = pWorkspace.get_Datasets(ESRI.ArcGIS.Geodatabase.esriDatasetType.
                    esriDTFeatureClass);
                IDataset pDataset = pEnumDataset.Next();

                while (pDataset != null)
                {
                    list.Add(pDataset as IFeatureClass);
                    pDataset = pEnumDataset.Next();
                }

                //获取数据集中的所有数据类
                pEnumDataset = pWorkspace.get_Datasets(ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureDataset);
                pDataset = pEnumDataset.Next();
                IEnumDataset pEnumAllDataset = null;
                IDataset pSubDataset = null;
                while (pDataset != null)
                {
                    pEnumAllDataset = pDataset.Subsets;
                    pSubDataset = pEnumAllDataset.Next();
                    while (pSubDataset != null)
                    {
                        // No type check is made here, unlike in GetFeatureClassInFeatureDataset,
                        // so a subset that is not a feature class enters the list as a null entry.
                        list.Add(pSubDataset as IFeatureClass);
                        pSubDataset = pEnumAllDataset.Next();
                    }
                    pDataset = pEnumDataset.Next();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return list;
        }

        public static List<IFeatureClass> GetFeatureClassInFeatureDataset(IFeatureDataset pFeatureDataset)
        {
            // Keeps only subsets that implement IFeatureClass. Errors are swallowed without
            // logging, and the list built so far is returned.
            List<IFeatureClass> list = new List<IFeatureClass>();
            IFeatureClass pFeatureClass = null;
            try
            {
                IEnumDataset pEnumDataset = pFeatureDataset.Subsets;
                pEnumDataset.Reset();

                IDataset pDataset = pEnumDataset.Next();
                while (pDataset != null)
                {
                    if (pDataset is IFeatureClass)
                    {
                        pFeatureClass = pDataset as IFeatureClass;
                        list.Add(pFeatureClass);
                    }
                    pDataset = pEnumDataset.Next();
                }
            }
            catch
            {
            }
            return list;
        }

        public static List<IDatasetName> GetDatasetNameInFeatureDataset(IFeatureDatasetName pFeatureDatasetName)
        {
            // Returns names in three groups in this order: feature classes, relationship classes,
            // then tables. Each enumerator is reset before reading. Only the last enumerator, the
            // one for tables, is released through ComReleaser.
            List<IDatasetName> list = new List<IDatasetName>();
            try
            {
                IDatasetName pDatasetName = null;
                IEnumDatasetName pEnumDatasetName = pFeatureDatasetName.FeatureClassNames;

                pEnumDatasetName.Reset();
                pDatasetName = pEnumDatasetName.Next();
                while (pDatasetName != null)
                {
                    list.Add(pDatasetName);
                    pDatasetName = pEnumDatasetName.Next();
                }

                pEnumDatasetName = pFeatureDatasetName.RelationshipClassNames;
                pEnumDatasetName.Reset();
                pDatasetName = pEnumDatasetName.Next();
                while (pDatasetName != null)
                {
                    list.Add(pDatasetName);
                    pDatasetName = pEnumDatasetName.Next();
                }

                pEnumDatasetName = pFeatureDatasetName.TableNames;
                pEnumDatasetName.Reset();
                pDatasetName = pEnumDatasetName.Next();
                while (pDatasetName != null)
                {
                    list.Add(pDatasetName);
                    pDatasetName = pEnumDatasetName.Next();
                }

                ComReleaser.ReleaseCOMObject(pEnumDatasetName);
                pEnumDatasetName = null;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return list;
        }

        public static List<IFeatureClassName> GetFeatureClassNameInFeatureDataset(IFeatureDatasetName pFeatureDatasetName)
        {
            // Reads only the feature class names. Each is cast with as, so an entry that is not an
            // IFeatureClassName goes into the list as null.
            List<IFeatureClassName> list = new List<IFeatureClassName>();
            try
            {
                IDatasetName pDatasetName = null;
                IFeatureClassName pFeatureClassName = null;

                IEnumDatasetName pEnumDatasetName = pFeatureDatasetName.FeatureClassNames;
                pEnumDatasetName.Reset();
                pDatasetName = pEnumDatasetName.Next();
                while (pDatasetName != null)
                {
                    pFeatureClassName = pDatasetName as IFeatureClassName;
                    list.Add(pFeatureClassName);
                    pDatasetName = pEnumDatasetName.Next();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return list;
        }

        #region 地图相关操作
        /// <summary>
        /// 根据图层名获取要素集
        /// </summary>
        /// <param name="layerName"></param>
        /// <param name="pMap"></param>
        /// <returns></returns>
        public static IFeatureClass GetFeatureClassByName(string layerName, IMap pMap)
        {
            // Matching is case-insensitive and uses the dataset name of the layer's feature class,
            // not the layer caption. The first match in layer order is returned, and null when
            // none matches. Group layers are searched through GetFeatureLayer, and other
            // non-feature layers are skipped.
            for (int k = 0; k < pMap.LayerCount; k++)
            {
                ILayer pLayer = pMap.get_Layer(k);
                if (pLayer is IGroupLayer)
                {
                    List<IFeatureLayer> pFeaLayers = GetFeatureLayer(pLayer as ICompositeLayer);
                    foreach (IFeatureLayer f in pFeaLayers)
                    {
                        string lyrname = ((IDataset)f.FeatureClass).Name.ToLower();
                        if (lyrname == layerName.ToLower())
                        {
                            return f.FeatureClass;
                        }
                    }
                }
                else if (pLayer is IFeatureLayer)
                {
                    IFeatureLayer pFeaLayer = pMap.get_Layer(k) as IFeatureLayer;
                    string lyrname = ((IDataset)pFeaLayer.FeatureClass).Name.ToLower();
                    if (lyrname == layerName.ToLower())
                    {
                        return pFeaLayer.FeatureClass;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获得地图中所有可见图层
        /// </summary>
        /// <param name="pMap"></param>
        /// <returns></returns>
        public static List<IFeatureClass> GetAllVisibleLayersInMap(IMap pMap)
        {
            // Only top-level layers are checked, so feature layers inside a group layer are left
            // out. Visibility here is the layer's own Visible flag, not its scale range as tested
            // by IsVisible.
            List<IFeatureClass> list = new List<IFeatureClass>();
            try
            {
                ILayer pLayer = null;
                IFeatureLayer pFeatureLayer = null;
                for (int i = 0; i < pMap.LayerCount; i++)
                {
                    pLayer = pMap.get_Layer(i);
                    if ((pLayer is IFeatureLayer) && pLayer.Visible)
                    {
                        pFeatureLayer = pLayer as IFeatureLayer;
                        list.Add(pFeatureLayer.FeatureClass);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return list;
        }

        /// <summary>
        /// 获得地图中的所有图层
        /// </summary>
        /// <param name="pMap"></param>
        /// <returns></returns>
        public static List<IFeatureClass> GetAllLayersInMap(IMap pMap)
        {
            // Makes the same walk as GetAllVisibleLayersInMap without the Visible test: top-level
            // feature layers only, in map order.
            List<IFeatureClass> list = new List<IFeatureClass>();
            try
            {
                ILayer pLayer = null;
                IFeatureLayer pFeatureLayer = null;
                for (int i = 0; i < pMap.LayerCount; i++)
                {
                    pLayer = pMap.get_Layer(i);
                    if ((pLayer is IFeatureLayer))
                    {
                        pFeatureLayer = pLayer as IFeatureLayer;
                        list.Add(pFeatureLayer.FeatureClass);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return list;
        }
        #endregion

        #region 查询条件和图层文件
        /// <summary>
        /// 根据过滤图层中的几何对象
        /// </summary>
        /// <param name="ml">被过滤的图层</param>
        /// <param name="geo">参考几何对象</param>
        /// <param name="relType">参考几何对象和被过滤图层的中的对象的关系</param>
        /// <returns>过滤得到的Cursor</returns>
        public static IFeatureCursor DoSpatialFilter(IFeatureLayer ml, IGeometry geo, esriSpatialRelEnum relType)
        {
            // Returns null when the layer or its feature class is missing. The search uses a
            // recycling cursor, so each NextFeature may reuse the same feature object, and callers
            // must copy what they need before advancing.
            if (ml == null || ml.FeatureClass == null)
            {
                return null;
            }
            return ml.Search(GetSpatialFilter(geo, relType, ml.FeatureClass.ShapeFieldName), true);
        }

        /// <summary>
        /// 得到一个空间过滤器
        /// </summary>
        /// <param name="geo">参考几何对象</param>
        /// <param name="relType">参考几何对象和被过滤图层的中的对象的关系</param>
        /// <param name="shpfldname">被过滤图层的几何图形字段的名字</param>
        /// <returns>空间过滤器</returns>
        public static ISpatialFilter GetSpatialFilter(IGeometry geo, esriSpatialRelEnum relType, string shpfldname)
        {
            // shpfldname should be the shape field of the class being searched, as DoSpatialFilter
            // passes it. The filter carries no where clause, so only the spatial relation selects
            // features.
            ISpatialFilter CheckLayerFilter = new SpatialFilterClass();
            CheckLayerFilter.Geometry = geo;
            CheckLayerFilter.GeometryField = shpfldname;
            CheckLayerFilter.SpatialRel = relType;
            return CheckLayerFilter;
        }
       #endregion

        #region 文件处理
        /// <summary>
        /// 文档打开操作
        /// </summary>
        /// <param name="fileName"></param>
        public static void OpenFile(string fileName)
        {
            // Asks the user first and does nothing on No. After Yes the file goes to the shell
            // with the Open verb, so the program registered for its type is launched.
            if (XtraMessageBox.Show("是否打开文件?", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {
                    Process pro = new Process();
                    pro.StartInfo.FileName = fileName;
                    pro.StartInfo.Verb = "Open";
                    pro.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    pro.Start();
                }
                catch (Exception ex)
                {
                    // The test matches the Chinese system message for a missing file. The
                    // missing-file dialog appears only if File.Exists confirms the file is absent.
                    // Every other error produces the message that no program is installed to open
                    // the file.
                    if (ex.Message.Contains("系统找不到指定的文件"))
                    {
                        if (!File.Exists(fileName))
                        {
                            XtraMessageBox.Show("系统找不到指定的文件.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        XtraMessageBox.Show("没有找到对应的程序打开此文件,请检查是否安装了相应的应用程序.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// 文档打开操作
        /// </summary>
        /// <param name="fileName"></param>
        public static void OpenFileDicrect(string fileName)
        {
            try
            {
                // Uses the same launch and error handling as OpenFile, without the confirmation
                // dialog.
                Process pro = new Process();
                pro.StartInfo.FileName = fileName;
                pro.StartInfo.Verb = "Open";
                pro.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                pro.Start();
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("系统找不到指定的文件"))
                {
                    if (!File.Exists(fileName))
                    {
                        XtraMessageBox.Show("系统找不到指定的文件.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    XtraMessageBox.Show("没有找到对应的程序打开此文件,请检查是否安装了相应的应用程序.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// 从文件中读取参数字符串
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string ReadStringFromFile(string filePath)
        {
            string result = string.Empty;
            try
            {
                // Reads the whole file as UTF-16 little-endian text, matching what SaveString2File
                // writes; a byte order mark in the file overrides that encoding. Any failure is
                // logged and an empty string returned, so a missing file and an empty file look
                // the same to the caller.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    System.IO.StreamReader sr = new StreamReader(fs, Encoding.Unicode);
                    result = sr.ReadToEnd();
                    sr.Close();
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return result;
        }

        /// <summary>
        /// 将一个字符串保存到Txt文件中
        /// </summary>
        /// <param name="filePath">文件地址</param>
        /// <param name="content">要保存的文本文件</param>
        public static bool SaveString2File(string filePath, string content)
        {
            try
            {
                // FileMode.Create replaces an existing file. The StreamWriter writes UTF-16
                // little-endian with its byte order mark. The method returns false after logging
                // if the path cannot be written.
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    StreamWriter sw = new StreamWriter(fs, Encoding.Unicode);
                    sw.Write(content);
                    sw.Close();
                    fs.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return false;
        }
        #endregion

        #region 计算地形图上的等高距
        /// <summary>
        /// 获取地形图上面的高程值
        /// </summary>
        /// <param name="terlFeatClass"></param>
        /// <param name="elevationFieldName"></param>
        /// <returns></returns>
        public static List<double> GetElevlst(IFeatureClass terlFeatClass, string elevationFieldName)
        {
            try
            {
                List<double> elevlst = new List<double>();
                // Returns the distinct positive elevations of all features, sorted ascending.
                // Null, DBNull, blank and non-positive values are skipped. If the field is
                // missing, FindField gives -1, get_Value then fails, and the method returns null
                // as it does for any other error.
                IFeatureCursor terlFeatCursor = terlFeatClass.Search(null, false);

                int cindex = terlFeatClass.Fields.FindField(elevationFieldName);

                IFeature pFeature = terlFeatCursor.NextFeature();

                while (pFeature != null)
                {
                    object elevObj = pFeature.get_Value(cindex);
                    double elevvalue = (elevObj == null || Convert.IsDBNull(elevObj) || elevObj.ToString().Trim() == "") ? 0 : Convert.ToDouble(elevObj);

                    if (elevvalue > 0)
                    {
                        if (!elevlst.Contains(elevvalue))
                        {
                            elevlst.Add(elevvalue);
                        }
                    }
                    pFeature = terlFeatCursor.NextFeature();
                }

                //高程值从小到大排序
                elevlst.Sort();
                //释放游标
                ComReleaser.ReleaseCOMObject(terlFeatCursor);
                return elevlst;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 根据地形图要素类查询高程指曲线距
        /// </summary>
        /// <param name="terlFeatClass">等高线类</param>
        /// <param name="elevationFieldName">等高线属性字段</param>
        /// <param name="elevlation">等高距</param>
        /// <returns>成功:true;失败:false</returns>
        public static bool GetElevDist(IFeatureClass terlFeatClass, string elevationFieldName, ref double elevlation)
        {
            try
            {
                // Builds the same sorted list of distinct elevations as GetElevlst and passes it
                // to ComputerElevDist. It returns true on success even when the computed interval
                // is 0, which happens with fewer than two distinct elevations. False means an
                // exception was caught.
                IFeatureCursor terlFeatCursor = terlFeatClass.Search(null, false);

                int cindex = terlFeatClass.Fields.FindField(elevationFieldName);
                List<double> elevlst = new List<double>();

                IFeature pFeature = terlFeatCursor.NextFeature();
                while (pFeature != null)
                {
                    object elevObj = pFeature.get_Value(cindex);
                    double elevvalue = (elevObj == null || Convert.IsDBNull(elevObj) || elevObj.ToString().Trim() == "") ? 0 : Convert.ToDouble(elevObj);
                    if (elevvalue > 0)
                    {
                        if (!elevlst.Contains(elevvalue))
                        {
                            elevlst.Add(elevvalue);
                        }
                    }
                    pFeature = terlFeatCursor.NextFeature();
                }
                //高程值从小到大排序
                elevlst.Sort();

                elevlation = ComputerElevDist(elevlst);

                //释放游标
                ComReleaser.ReleaseCOMObject(terlFeatCursor);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static double ComputerElevDist(List<double> elevValues)
        {
            // Estimates the contour interval as the most frequent gap between neighbouring sorted
            // elevations. The values 100, 105, 110, 120 and 125 give gaps 5, 5, 10 and 5. The
            // distinct gaps are 5 and 10 with counts 3 and 1, so 5 is returned.
            List<double> difValues = new List<double>();
            List<double> difDistValues = new List<double>();
            double dif = 0;
            //计算差异值
            for (int i = 0; i < elevValues.Count - 1; i++)
            {
                dif = elevValues[i + 1] - elevValues[i];
                // The input is sorted and distinct, so every gap between neighbours is positive,
                // and this check keeps any non-positive gap out of both lists.
                if (dif > 0)
                {
                    difValues.Add(dif);
                    if (!difDistValues.Contains(dif))
                    {
                        difDistValues.Add(dif);
                    }
                }
            }
            // A single distinct gap is returned at once. With an empty list, the loop below does
            // not run and 0 is returned.
            if (difDistValues.Count == 1)
            {
                return difDistValues[0];
            }

            int maxvalue = 0;
            double elevlation = 0;

            for (int i = 0; i < difDistValues.Count; i++)
            {
                // The comparison is strict, so on a tie the gap seen first, between the lowest
                // elevations, is kept. Gaps 5, 10, 10 and 5 give counts of 2 and 2, and 5 is
                // returned.
                if (GetCount(difValues, difDistValues[i]) > maxvalue)
                {
                    maxvalue = GetCount(difValues, difDistValues[i]);
                    elevlation = difDistValues[i];
                }
            }
            //返回
            return elevlation;
        }

        private static int GetCount(List<double> elevDistList, double mathValue)
        {
            // Counts exact equality of doubles, so two gaps count as the same value only if their
            // computed bits match.
            int Number = 0;
            for (int i = 0; i < elevDistList.Count; i++)
            {
                if (elevDistList[i] == mathValue)
                {
                    Number++;
                }
            }
            return Number;
        }

        #endregion

        /// <summary>
        /// 返回去除空白字符后的字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetStdStr(string value)
        {
            // Removes carriage returns, line feeds, ASCII spaces, full-width spaces (U+3000) and
            // tabs everywhere in the string, not only at the ends. For example, " a b\t" becomes
            // "ab". A null value throws at Trim.
            value = value.Trim();
            value = value.Replace("\r", "");
            value = value.Replace("\n", "");
            value = value.Replace(" ", "");
            value = value.Replace("\u3000", "");
            value = value.Replace("\t", "");
            return value;
        }

        /// <summary>
        /// 2字节字符
        /// </summary>
        /// <param name="chr"></param>
        /// <returns></returns>
        public static bool IsTwobytesChar(char chr)
        {
            string strs = chr.ToString();
            // Encodes the single char in GB18030 and reports whether it takes exactly two bytes.
            // ASCII characters take one byte and return false, as do characters that GB18030
            // encodes in four bytes.
            Encoding charset = Encoding.GetEncoding("gb18030");
            if (charset.GetByteCount(strs) == 2)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 单字符获取ASCII值
        /// </summary>
        /// <param name="chr"></param>
        /// <returns></returns>
        public static int Ascii(char chr)
        {
            Encoding charset = Encoding.GetEncoding("gb18030");
            byte[] data = charset.GetBytes(chr.ToString());

            // For a two-byte character the result is the big-endian 16-bit value minus 65536. It
            // is negative because the first byte of such a character is at least 0x81. Bytes 0xB0
            // 0xA1 give 176*256 + 161 - 65536 = -20319. Other characters return their first
            // encoded byte.
            if (IsTwobytesChar(chr))
            {
                return (short)data[0] * 256 + (short)data[1] - 65536;
            }
            else
                return (int)data[0];
        }

        /// <summary>
        /// 判断给定的ArcGis图层对象是否显示于当前窗口
        /// </summary>
        /// <param name="pLayer"></param>
        /// <param name="pMap"></param>
        /// <returns></returns>
        public static bool IsVisible(ILayer pLayer, IMap pMap)
        {
            // A zero MinimumScale or MaximumScale turns off its check.
            if (!pLayer.Visible) return false;
            // MinimumScale is the largest scale denominator at which the layer still draws. With
            // MinimumScale 50000 and the map at 1:100000, the layer is hidden. MaximumScale is the
            // smallest denominator, so at 1:500 with MaximumScale 1000 the layer is hidden too.
            if (pLayer.MinimumScale < pMap.MapScale && pLayer.MinimumScale != 0d) return false;
            if (pLayer.MaximumScale > pMap.MapScale && pLayer.MaximumScale != 0d) return false;
            return true;
        }

        /// <summary>
        /// 设置图层渲染
        /// </summary>
        /// <param name="pFeatureLayer"></param>
        public static void RenderLayer(ref IFeatureLayer pFeatureLayer)
        {
            // Replaces the layer's renderer with one red circle marker of size 6 for every
            // feature. The ref parameter is used only to reach the layer and is never reassigned.
            IGeoFeatureLayer pGeoFeatureLayer = pFeatureLayer as IGeoFeatureLayer;

            ISimpleRenderer pSimpleRenderer = new SimpleRendererClass();
            pSimpleRenderer.Symbol = ToolHelper.MakeNewSimpleMarkerSymbol(System.Drawing.Color.Red, 6, ESRI.ArcGIS.Display.esriSimpleMarkerStyle.esriSMSCircle);
            pGeoFeatureLayer.Renderer = pSimpleRenderer as IFeatureRenderer;
        }

        /// <summary>
        /// 图层唯一值渲染
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="featureLayer"></param>
        public static void UniqueValueRenderer(string fieldName, ref IFeatureLayer featureLayer)
        {
            //创建用来对要素进行独立值着色的渲染器
            IUniqueValueRenderer pUValRenderer = new UniqueValueRendererClass();

            // One field supplies the values. Each of the four task-state strings from GetSymbols
            // is added as a value with its fill. Because UseDefaultSymbol is off, features whose
            // field value matches none of them are not drawn.
            pUValRenderer.FieldCount = 1;
            pUValRenderer.set_Field(0, fieldName);
            Dictionary<string, ESRI.ArcGIS.Display.ISymbol> symbols = GetSymbols();
            string key = string.Empty;
            foreach (KeyValuePair<string, ESRI.ArcGIS.Display.ISymbol> item in symbols)
            {
                key = item.Key;
                pUValRenderer.AddValue(key.ToString(), "", item.Value);
            }
            pUValRenderer.UseDefaultSymbol = false;
            pUValRenderer.DefaultLabel = "未知";
            (featureLayer as IGeoFeatureLayer).Renderer = pUValRenderer as IFeatureRenderer;
        }

        /// <summary>
        /// 图层注记
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="pFeatureLayer"></param>
        public static void LabelLayer(string fieldName, ref IFeatureLayer pFeatureLayer)
        {
            IGeoFeatureLayer pGeoFeatureLayer = pFeatureLayer as IGeoFeatureLayer;

            // Clears every existing annotation class on the layer and adds a single one. It labels
            // each feature with the value of fieldName, placed perpendicular to polylines, in the
            // black 9-point Verdana symbol from GetTextSymbol.
            IAnnotateLayerPropertiesCollection pProCol = pGeoFeatureLayer.AnnotationProperties;
            pProCol.Clear();

            IAnnotateLayerProperties pLyrPro = null;
            ILineLabelPosition pLinePos = null;
            ILineLabelPlacementPriorities pLinePPriorities = null;
            IBasicOverposterLayerProperties pBOLLProp = null;
            ILabelEngineLayerProperties pleLayerProp = null;
            ESRI.ArcGIS.Display.ITextSymbol pTxtSym = GetTextSymbol();
            pLinePos = new LineLabelPositionClass();
            pLinePos.Parallel = false;
            pLinePos.Perpendicular = true;
            pLinePPriorities = new LineLabelPlacementPrioritiesClass();
            pBOLLProp = new BasicOverposterLayerPropertiesClass();
            pBOLLProp.FeatureType = esriBasicOverposterFeatureType.esriOverposterPolyline;
            pBOLLProp.LineLabelPlacementPriorities = pLinePPriorities;
            pBOLLProp.LineLabelPosition = pLinePos;
            pleLayerProp = new LabelEngineLayerPropertiesClass();
            pleLayerProp.Symbol = pTxtSym;
            pleLayerProp.BasicOverposterLayerProperties = pBOLLProp;
            pleLayerProp.Expression = string.Format("[{0}]", fieldName);
            pLyrPro = pleLayerProp as IAnnotateLayerProperties;
            // The label scale range is copied from the layer, so labels obey the same scale limits
            // as the features they annotate.
            pLyrPro.AnnotationMaximumScale = pFeatureLayer.MaximumScale;
            pLyrPro.AnnotationMinimumScale = pFeatureLayer.MinimumScale;
            pProCol.Add(pLyrPro);
            pGeoFeatureLayer.DisplayAnnotation = true;
        }
        #region 打开数据库
        /// <summary>
        /// 打开栅格数据集
        /// </summary>
        /// <param name="name">栅格数据集名称</param>
        /// <param name="filePath">栅格数据集所在的文件夹路径</param>
        /// <returns>栅格数据集(IRasterDataset)</returns>
        public static IRasterDataset OpenRasterDataset(string name, string filePath)
        {
            IRasterDataset pRasterDataset = null;
            try
            {
                // filePath is the folder opened as a raster workspace, and name is the raster
                // inside it. Failures are logged and give null.
                IWorkspaceFactory pRasterWorkspaceFactory = new RasterWorkspaceFactoryClass();
                IRasterWorkspace pRasterWorkspace = (IRasterWorkspace)pRasterWorkspaceFactory.OpenFromFile(filePath, 0);
                pRasterDataset = pRasterWorkspace.OpenRasterDataset(name);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return pRasterDataset;
        }
        #endregion

        /// <summary>
        /// 图层复制到PGDB中
        /// </summary>
        /// <param name="strSrcLayerPath">原图层路径</param>
        /// <param name="filter">过滤条件</param>
        /// <param name="strDestLacation">加载到PGDB的全路径名称</param>
        /// <param name="descLayerName">保存在PGDB中的要素类名称</param>
        /// <returns></returns>
        public static string CopyLayer2Mdb(string strSrcLayerPath, string filter, string strDestLacation, string descLayerName)
        {
            // Runs the FeatureClassToFeatureClass geoprocessing tool with filter as its where
            // clause and returns all geoprocessor messages joined with CRLF. There is no catch, so
            // an exception raised by Execute reaches the caller.
            ESRI.ArcGIS.Geoprocessor.Geoprocessor gp = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();

            FeatureClassToFeatureClass featureclasstofeatureclass = new FeatureClassToFeatureClass();
            featureclasstofeatureclass.in_features = strSrcLayerPath;
            featureclasstofeatureclass.where_clause = filter;
            featureclasstofeatureclass.out_path = strDestLacation;
            featureclasstofeatureclass.out_name = descLayerName;

            gp.Execute(featureclasstofeatureclass, null);

            //读取返回信息
            string outMsg = "";
            for (int i = 0; i < gp.MessageCount; i++)
            {
                outMsg += gp.GetMessage(i) + "\r\n";
            }
            return outMsg;
        }

        /// <summary>
        /// 获取要素集的全路径名字
        /// </summary>
        /// <param name="pfeatureclass"></param>
        /// <returns></returns>
        public static string GetClassFullPath(IFeatureClass pfeatureclass)
        {
            try
            {
                IDataset pDataSet = pfeatureclass as IDataset;
                IWorkspace pWorkspace = pDataSet.Workspace;
                string path = "";
                // Builds the path according to the workspace type, after trimming trailing
                // backslashes from PathName. A shapefile folder "data\" with class roads gives
                // "data\roads.shp". A local geodatabase appends the feature dataset name, if there
                // is one, and then the class name. Unknown workspace types give an empty string,
                // as does any logged exception.
                switch (pWorkspace.Type)
                {
                    case esriWorkspaceType.esriFileSystemWorkspace:  //Shapefiles 
                        path = pWorkspace.PathName;
                        path = path.TrimEnd("\\".ToCharArray());
                        path += "\\" + pDataSet.Name + ".shp";
                        break;
                    case esriWorkspaceType.esriLocalDatabaseWorkspace:    //Personal Geodatabase Feature 
                        path = pWorkspace.PathName;
                        path = path.TrimEnd("\\".ToCharArray());
                        if (pfeatureclass.FeatureDataset != null)
                        {
                            path += "\\" + pfeatureclass.FeatureDataset.Name;
                        }
                        path += "\\" + pDataSet.Name;
                        break;
                    case esriWorkspaceType.esriRemoteDatabaseWorkspace:
                        // A remote workspace without a PathName gets a connection file written to
                        // the temp folder from its connection properties. Any earlier file of that
                        // name is deleted first, and the path is then built on that file.
                        if (pWorkspace.PathName.Length == 0)  //当数据由sde直接提供的会出现该情况
                        {
                            //临时目录
                            string temp = System.IO.Path.GetTempPath();
                            string name = "tempconn.sde";
                            string fullpath = System.IO.Path.Combine(temp, name);
                            if (System.IO.File.Exists(fullpath))
                            {
                                System.IO.File.Delete(fullpath);
                            }

                            //写出sde
                            IPropertySet pset = (IPropertySet)pWorkspace.ConnectionProperties;

                            IWorkspaceFactory pWorkspaceFactory = new SdeWorkspaceFactoryClass();
                            pWorkspaceFactory.Create(temp, name, pset, 0);

                            path = fullpath;
                            if (pfeatureclass.FeatureDataset != null)
                            {
                                path += "\\" + pfeatureclass.FeatureDataset.Name;
                            }
                            path += "\\" + pDataSet.Name;
                        }
                        else
                        {
                            path = pWorkspace.PathName;
                            path = path.TrimEnd("\\".ToCharArray());
                            if (pfeatureclass.FeatureDataset != null)
                            {
                                path += "\\" + pfeatureclass.FeatureDataset.Name;
                            }
                            path += "\\" + pDataSet.Name;
                        }
                        break;
                    default:
                        //Unknown Source
                        break;
                }
                return path;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return "";
            }
        }

        #region 打开数据库工作空间打开工作空间
        /// <summary>
        /// 打开个人数据库工作空间IWorkspace
        /// </summary>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public static IWorkspace OpenPersonalGDBWorkspace(string dbPath)
        {
             IWorkspaceFactory workspaceFactory = null;
            IWorkspace workspace = null;
            try
            {
                // Creates the Access workspace factory through Activator, opens dbPath, and
                // releases the factory in finally. The workspace returned is not released here.
                // Errors are logged and give null.
                Type t = typeof(AccessWorkspaceFactoryClass);
                workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(t);
                workspace = workspaceFactory.OpenFromFile(dbPath, 0);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                workspace = null;
            }
            finally
            {
                ReleaseComObject(workspaceFactory);
            }
            return workspace;
        }

        /// <summary>
        /// 打开FileGdb数据库工作空间IWorkspace
        /// </summary>
        /// <param name="FileGDBFolder"></param>
        /// <returns></returns>
        public static IWorkspace OpenFileGDBWorkspace(string FileGDBFolder)
        {
            IWorkspaceFactory workspaceFactory = null;
            IWorkspace workspace = null;
            try
            {
                // Takes the same steps for a file geodatabase folder. On failure the exception is
                // logged and workspace stays null.
                workspaceFactory = new FileGDBWorkspaceFactoryClass();
                workspace = workspaceFactory.OpenFromFile(FileGDBFolder, 0);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                ReleaseComObject(workspaceFactory);
            }
            return workspace;
        }

        /// <summary>
        /// 打开Shapefile数据库工作空间
        /// </summary>
        /// <param name="filePath">IWorkspace</param>
        /// <returns></returns>
        public static IWorkspace OpenShapeFileWorkSpace(string filePath)
        {
            IWorkspaceFactory pWorkSpace = null;
            try
            {
                pWorkSpace = null;
                pWorkSpace = new ShapefileWorkspaceFactoryClass();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            // Unlike the other openers, this method calls OpenFromFile outside the try, so an
            // error opening filePath reaches the caller. If creating the factory failed, the call
            // is made on null and throws NullReferenceException after the first error has been
            // logged.
            return pWorkSpace.OpenFromFile(filePath, 0);
        }
        #endregion

        #region dem
        /// <summary>
        /// 判断是否是国标dem文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool IsGB_DEM(string filePath)
        {
            // The path test is a case-insensitive search for ".dem" anywhere in the path, not an
            // extension check. A matching file passes only if its first line contains NSDTF-DEM.
            // For an empty file ReadLine returns null, and the Contains call then throws.
            if (filePath.ToLower().Contains(".dem"))
            {
                string str;
                using (StreamReader r = new StreamReader(filePath))
                {
                    str = r.ReadLine();
                }
                if (str.Contains("NSDTF-DEM"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
        #endregion
        /// <summary>
        /// 获取检查类对应的关联的要素类检查名称
        /// </summary>
        /// <param name="pRule"></param>
        /// <returns></returns>
        public static string GetRelationClassName(Rules.RuleBase pRule)
        {
            // Only relation topology rules yield a name: the origin class name followed directly
            // by the destination class name, with no separator, so classes A and B give "AB". Any
            // other rule gives an empty string.
            if (pRule is Rules.RelationLayerTopologyRuleBase)
            {
                string lyrHeader = ((Rules.RelationLayerTopologyRuleBase)pRule).OriginClass.Name;
                string layerTail = ((Rules.RelationLayerTopologyRuleBase)pRule).DestinationClass.Name;
                return lyrHeader + layerTail;
            }
            else return string.Empty;
        }
        #region 计时
        /// <summary>
        /// 获取时间差
        /// </summary>
        /// <param name="startTime">起始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns></returns>
        public static string GetElapsedTimeString(DateTime startTime, DateTime endTime)
        {
            string result = string.Empty;

            TimeSpan startSpan = new TimeSpan(startTime.Ticks);
            TimeSpan endSpan = new TimeSpan(endTime.Ticks);
            // Duration makes the order of the two times irrelevant. Only the Minutes and Seconds
            // components are shown, so hours and days are dropped: 1 h 2 min 3 s prints as 2分钟3秒.
            // At least one second but under a minute prints whole seconds. Under one second prints
            // fractions, such as 0.45秒.
            TimeSpan elapsed = startSpan.Subtract(endSpan).Duration();

            if (elapsed.Minutes >= 1)
            {
                result = elapsed.Minutes.ToString() + "分钟" + elapsed.Seconds.ToString() + "秒";
            }
            else if ((elapsed.Minutes < 1) && (elapsed.Seconds >= 1))
            {
                result = elapsed.Seconds.ToString() + "秒";
            }
            else
            {
                result = (Convert.ToDouble(elapsed.Milliseconds) / 1000).ToString("0.00") + "秒";
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 释放COM对象
        /// </summary>
        /// <param name="item">com对象</param>
        public static void ReleaseComObject(object item)
        {
            try
            {
                // Calls Marshal.ReleaseComObject once on a runtime callable wrapper and ignores
                // null and non-COM objects. Setting item to null clears only this parameter, not
                // the caller's variable, so the caller must drop its own reference.
                if (item == null)
                {
                    return;
                }
                if (Marshal.IsComObject(item))
                {
                    if (Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
                }
                item = null;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 将范围转换成字符列表
        /// </summary>
        /// <param name="pEnvelope"></param>
        /// <returns></returns>
        public static List<string> ConvertEnvelopeToLst(IEnvelope pEnvelope)
        {
            List<string> lstPrint = new List<string>();
            try
            {
                // Produces a one-element list holding "xmin,ymin,xmax,ymax" in the current
                // culture's number format. A null envelope or any other error leaves the list
                // empty.
                lstPrint.Add(string.Format("{0},{1},{2},{3}", pEnvelope.XMin, pEnvelope.YMin, pEnvelope.XMax, pEnvelope.YMax));
            }
            catch
            {
            }
            return lstPrint;
        }

        /// <summary>
        /// 获取屏幕对应的地图距离
        /// </summary>
        /// <param name="pActiveView">当前地图视图</param>
        /// <param name="pixelNum">指定的屏幕矩离(像素)</param>
        /// <returns>地图单位距离</returns>
        public static double GetDistance(ref IActiveView pActiveView, int pixelNum)
        {
            // Measures the map distance between screen pixels (0,0) and (pixelNum,0), which is how
            // far pixelNum pixels reach on the map at the current scale.
            IPoint pPoint1 = pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(0, 0);
            IPoint pPoint2 = pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(pixelNum, 0);

            // Setting DistanceUnits to MapUnits makes ComputeDistance answer in map units. The
            // change stays on the focus map after this call.
            pActiveView.FocusMap.DistanceUnits = pActiveView.FocusMap.MapUnits;

            return pActiveView.FocusMap.ComputeDistance(pPoint1, pPoint2);
        }

        /// <summary>
        /// 获取字段类型
        /// </summary>
        /// <param name="type">字段类型字符串</param>
        /// <returns>字段类型</returns>
        public static esriFieldType GetFieldType(string type)
        {
            // GUID is the fallback: FieldTypeUnknown and any value not listed in the switch keep
            // esriFieldTypeGUID. EnumMapHelper parses the string into enumFieldType before the
            // switch.
            esriFieldType fieldType = esriFieldType.esriFieldTypeGUID;
            switch (EnumMapHelper.GetEnumFromString<enumFieldType>(type))
            {
                case enumFieldType.FieldTypeShort:
                    fieldType = esriFieldType.esriFieldTypeSmallInteger;
                    break;
                case enumFieldType.FieldTypeFloat:
                    fieldType = esriFieldType.esriFieldTypeSingle;
                    break;
                case enumFieldType.FieldTypeString:
                    fieldType = esriFieldType.esriFieldTypeString;
                    break;
                case enumFieldType.FieldTDateTime:
                    fieldType = esriFieldType.esriFieldTypeDate;
                    break;
                case enumFieldType.FieldTypeLong:
                    fieldType = esriFieldType.esriFieldTypeInteger;
                    break;
                case enumFieldType.FieldTypeDouble:
                    fieldType = esriFieldType.esriFieldTypeDouble;
                    break;
                case enumFieldType.FieldTypeOID:
                    fieldType = esriFieldType.esriFieldTypeOID;
                    break;
                case enumFieldType.FieldTypeGeometry:
                    fieldType = esriFieldType.esriFieldTypeGeometry;
                    break;
                case enumFieldType.FieldTypeBlob:
                    fieldType = esriFieldType.esriFieldTypeBlob;
                    break;
                case enumFieldType.FieldTypeUnknown:
                    break;
                default:
                    break;
            }
            return fieldType;
        }

        /// <summary>
        /// 读写Arcobject，为二进制流
        /// </summary>
        /// <param name="pObject">要读写的arcobject对象</param>
        /// <returns>二进制流</returns>
        public static byte[] ReadArcObjectToBytes(object pObject)
        {
            byte[] bytes = null;
            // Serialises an object through IPersistStream into an in-memory blob stream and
            // exports it as a byte array. Objects that do not implement IPersistStream give null.
            // ReadArcObjectFromBytes reverses the process.
            if (pObject is ESRI.ArcGIS.esriSystem.IPersistStream)
            {
                ESRI.ArcGIS.esriSystem.IPersistStream pPersistStream = pObject as ESRI.ArcGIS.esriSystem.IPersistStream;
                ESRI.ArcGIS.esriSystem.IObjectStream pObjectStream = new ESRI.ArcGIS.esriSystem.ObjectStreamClass();
                ESRI.ArcGIS.esriSystem.IMemoryBlobStream pMemoryBlobStream = new ESRI.ArcGIS.esriSystem.MemoryBlobStreamClass();
                pObjectStream.Stream = pMemoryBlobStream;
                pPersistStream.Save(pObjectStream, 0);

                // The array sized from the stream is replaced by the one the variant export
                // produces, so the caller receives that exported array.
                int byteLength = (int)pMemoryBlobStream.Size;
                bytes = new byte[byteLength];

                object pReturnVal = null;
                ESRI.ArcGIS.esriSystem.IMemoryBlobStreamVariant pVariant = pMemoryBlobStream as ESRI.ArcGIS.esriSystem.IMemoryBlobStreamVariant;
                pVariant.ExportToVariant(out pReturnVal);
                bytes = (byte[])pReturnVal;
            }
            return bytes;
        }

        /// <summary>
        /// 读写Arcobject，为二进制流
        /// </summary>
        /// <param name="bytes">二进制流</param>
        /// <param name="pObject">要读写的arcobject对象</param>
        public static void ReadArcObjectFromBytes(byte[] bytes, object pObject)
        {
            // Loads saved state into an existing pObject whose type implements IPersistStream; any
            // other object is left unchanged. ImportFromMemory takes a reference to the first
            // element, so an empty array throws IndexOutOfRangeException.
            if (pObject is ESRI.ArcGIS.esriSystem.IPersistStream)
            {
                ESRI.ArcGIS.esriSystem.IPersistStream pPersistStream = pObject as ESRI.ArcGIS.esriSystem.IPersistStream;
                ESRI.ArcGIS.esriSystem.IMemoryBlobStream2 pMemoryBlobStream = new ESRI.ArcGIS.esriSystem.MemoryBlobStreamClass();
                pMemoryBlobStream.ImportFromMemory(ref bytes[0], (uint)bytes.Length);

                ESRI.ArcGIS.esriSystem.IObjectStream pObjectStream = new ESRI.ArcGIS.esriSystem.ObjectStreamClass();
                pObjectStream.Stream = pMemoryBlobStream;
                pPersistStream.Load(pObjectStream);
            }
        }

        #region 私有方法
        /// <summary>
        /// 获取文本字译
        /// </summary>
        /// <returns></returns>
        private static ESRI.ArcGIS.Display.ITextSymbol GetTextSymbol()
        {
            // Black 9-point Verdana, not bold, italic or underlined. LabelLayer uses it for every
            // label it creates.
            StdFont pFont = new StdFontClass();
            pFont.Name = "verdana";
            pFont.Size = 9;
            pFont.Italic = false;
            pFont.Bold = false;
            pFont.Underline = false;
            ESRI.ArcGIS.Display.ITextSymbol pTxtSym = new ESRI.ArcGIS.Display.TextSymbolClass();
            pTxtSym.Color = ToolHelper.GetColor(0, 0, 0) as ESRI.ArcGIS.Display.IColor;
            pTxtSym.Font = pFont as stdole.IFontDisp;
            return pTxtSym;
        }

        /// <summary>
        /// 符号化
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, ESRI.ArcGIS.Display.ISymbol> GetSymbols()
        {
            // Maps the string form of four task states to solid fills: Created is red, AutoCheck
            // blue, Interop green, and Finished olive (128,128,0). The keys must differ, because
            // Dictionary.Add throws on a repeated key.
            Dictionary<string, ESRI.ArcGIS.Display.ISymbol> list = new Dictionary<string, ESRI.ArcGIS.Display.ISymbol>();

            ESRI.ArcGIS.Display.ISimpleFillSymbol pFillFac = new ESRI.ArcGIS.Display.SimpleFillSymbolClass();
            pFillFac.Color = ToolHelper.GetColor(255, 0, 0) as ESRI.ArcGIS.Display.IColor;
            pFillFac.Style = ESRI.ArcGIS.Display.esriSimpleFillStyle.esriSFSSolid;
            list.Add(EnumMapHelper.GetStringFromEnum(EnumCheckTaskState.Created), pFillFac as ESRI.ArcGIS.Display.ISymbol);

            pFillFac = new ESRI.ArcGIS.Display.SimpleFillSymbolClass();
            pFillFac.Color = ToolHelper.GetColor(0, 0, 255) as ESRI.ArcGIS.Display.IColor;
            pFillFac.Style = ESRI.ArcGIS.Display.esriSimpleFillStyle.esriSFSSolid;
            list.Add(EnumMapHelper.GetStringFromEnum(EnumCheckTaskState.AutoCheck), pFillFac as ESRI.ArcGIS.Display.ISymbol);

            pFillFac = new ESRI.ArcGIS.Display.SimpleFillSymbolClass();
            pFillFac.Color = ToolHelper.GetColor(0, 255, 0) as ESRI.ArcGIS.Display.IColor;
            pFillFac.Style = ESRI.ArcGIS.Display.esriSimpleFillStyle.esriSFSSolid;
            list.Add(EnumMapHelper.GetStringFromEnum(EnumCheckTaskState.Interop), pFillFac as ESRI.ArcGIS.Display.ISymbol);

            pFillFac = new ESRI.ArcGIS.Display.SimpleFillSymbolClass();
            pFillFac.Color = ToolHelper.GetColor(128, 128, 0) as ESRI.ArcGIS.Display.IColor;
            pFillFac.Style = ESRI.ArcGIS.Display.esriSimpleFillStyle.esriSFSSolid;
            list.Add(EnumMapHelper.GetStringFromEnum(EnumCheckTaskState.Finished), pFillFac as ESRI.ArcGIS.Display.ISymbol);

            return list;
        }

        #region



        /// <summary>
        /// 从文件夹名字中解析得到县级行政代码
        /// </summary>
        /// <param name="floderName"></param>
        /// <returns></returns>
        public static string Get_XJ_XZQDM_From_FloderName(string floderName)
        {
            string pValue = string.Empty;
            // A name that starts with nine digits and with CONST_XZQDMTS yields its first nine
            // characters. Otherwise a name starting with six digits yields its first six, and
            // anything else gives an empty string. "660123456abc" gives "660123456", while
            // "123456789abc" fails the prefix test and gives "123456".
            if (System.Text.RegularExpressions.Regex.IsMatch(floderName, @"^\d{9}.*$") && floderName.StartsWith(CONST_XZQDMTS))
            {
                if (floderName.Length >= 9)
                {
                    pValue = floderName.Substring(0, 9);
                }
            }
            else if(System.Text.RegularExpressions.Regex.IsMatch(floderName, @"^\d{6}.*$"))
            {
                if (floderName.Length >= 6)
                {
                    pValue = floderName.Substring(0, 6);
                }
            }
            return pValue;
        }

        public static bool Match_XJ_XZQDM_From_FloderName(string floderName)
        {
            bool bY = false;
            // The nine-digit pattern here has no start anchor, so it accepts nine consecutive
            // digits anywhere in a name that starts with CONST_XZQDMTS. A name that starts with
            // six digits matches through the second branch, whatever follows.
            if (System.Text.RegularExpressions.Regex.IsMatch(floderName, @"\d{9}.*$") && floderName.StartsWith(CONST_XZQDMTS))
            {
                bY = true;
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(floderName, @"^\d{6}.*$"))
            {
                bY = true;
            }
            return bY;
        }

        /// <summary>
        /// 从文件命名中解析县级行政代码和年份（以9位或6位+年份的shp格式为例）
        /// </summary>
        /// <param name="shpName"></param>
        /// <returns></returns>
        public static string Get_XJ_XZQDM_Year_From_Shape(string shpName)
        {
            string pValue = string.Empty;
            // Both patterns require that only ASCII letters follow the digits. "1234562020abc"
            // gives "1234562020", and a name with CONST_XZQDMTS and thirteen digits gives those
            // thirteen. "1234562020.shp" gives an empty string because of the dot.
            if (System.Text.RegularExpressions.Regex.IsMatch(shpName, @"^\d{13}([A-Z]|[a-z])*$") && shpName.StartsWith(CONST_XZQDMTS))
            {
                if (shpName.Length >= 13)
                {
                    pValue = shpName.Substring(0, 13);
                }
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(shpName, @"^\d{10}([A-Z]|[a-z])*$"))
            {
                if (shpName.Length >= 10)
                {
                    pValue = shpName.Substring(0, 10);
                }
            }
            return pValue;
        }

        /// <summary>
        /// 从文件命名中解析县级行政代码和年份（以9位或6位+年份的任意格式为例）
        /// </summary>
        /// <param name="shpName"></param>
        /// <returns></returns>
        public static string Get_XJ_XZQDM_Year_From_File(string shpName)
        {
            string pValue = string.Empty;
            // Makes the same choice as Get_XJ_XZQDM_Year_From_Shape, but any text may follow the
            // digits, so "1234562020.shp" gives "1234562020". A thirteen-digit name without the
            // CONST_XZQDMTS prefix falls to the ten-digit branch and yields its first ten digits.
            if (System.Text.RegularExpressions.Regex.IsMatch(shpName, @"^\d{13}.*$") && shpName.StartsWith(CONST_XZQDMTS))
            {
                if (shpName.Length >= 13)
                {
                    pValue = shpName.Substring(0, 13);
                }
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(shpName, @"^\d{10}.*$"))
            {
                if (shpName.Length >= 10)
                {
                    pValue = shpName.Substring(0, 10);
                }
            }
            return pValue;
        }
        #endregion
        #endregion
    }
}
