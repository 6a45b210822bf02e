/*
 * Describes where one check error sits: layer and dataset names, a bounding rectangle, element
 * type, the ArcGIS element, its spatial reference and the linked CheckError. Persistence goes
 * through ErrorLoactionInfoDAL.Singlton: Insert and Update put this object into the singleton's
 * Model before calling it, while GetLocationInfo and Delete work by id. GetLoactionString gives a
 * two-decimal coordinate for display, derived from the element's geometry.
 */
using System;
using System.Xml.Serialization;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Plugins;
using Valralia.ADF.GIS.WinformCompentEX.CheckResultControl.Interface;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.DAL;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class ErrorLoactionInfo
    {
        #region 私有变量
        private int _errorId;                 //错误ID
        private string _layerName;          //图层名称
        private string _dataName;           //数据集名称
        private double _xMin;               //最小X
        private double _yMin;               //最小Y
        private double _xMax;               //最大X
        private double _yMax;               //最大Y
        private enumElementType _elementType;    //元素类型
        /// <summary>
        /// The element collection and element are left out of binary serialization, so a
        /// deserialized copy has null _element and GetLoactionString returns "0,0".
        /// </summary>
        [NonSerialized]
        private IElementCollection _eleCollection;  //元素集合
        /// <summary>
        /// The CheckError is serialized with this object, so its type must be serializable as well.
        /// </summary>
        private CheckError _checkError;
        [NonSerialized]
        private IElement _element; //元素
        /// <summary>
        /// Not marked NonSerialized, so whatever object this field holds must itself be
        /// serializable when this class is binary-serialized.
        /// </summary>
        private ISpatialReference _spatialReference; //元素空间参考

        /// <summary>
        /// 错误ID
        /// </summary>
        public int ErrorId
        {
            get { return _errorId; }
            set { _errorId = value; }
        }

        /// <summary>
        /// 图层名称
        /// </summary>
        public string LayerName
        {
            get { return _layerName; }
            set { _layerName = value; }
        }


        /// <summary>
        /// 数据集名称
        /// </summary>
        public string DataName
        {
            get { return _dataName; }
            set { _dataName = value; }
        }

        /// <summary>
        /// 矩形范围最小X坐标
        /// </summary>
        public double XMin
        {
            get { return _xMin; }
            set { _xMin = value; }
        }


        /// <summary>
        /// 矩形范围最小Y坐标
        /// </summary>
        public double YMin
        {
            get { return _yMin; }
            set { _yMin = value; }
        }


        /// <summary>
        /// 矩形范围最大X坐标
        /// </summary>
        public double XMax
        {
            get { return _xMax; }
            set { _xMax = value; }
        }

        /// <summary>
        /// 矩形范围最大Y坐标
        /// </summary>
        public double YMax
        {
            get { return _yMax; }
            set { _yMax = value; }
        }

        /// <summary>
        /// 元素类型
        /// </summary>
        public enumElementType ElementType
        {
            get { return _elementType; }
            set { _elementType = value; }
        }

        /// <summary>
        /// 元素集合
        /// </summary>
        public IElementCollection EleCollection
        {
            get { return _eleCollection; }
            set { _eleCollection = value; }
        }

        /// <summary>
        /// 错误信息对象
        /// </summary>
        public CheckError CheckError
        {
            get { return _checkError; }
            set { _checkError = value; }
        }

        /// <summary>
        /// 元素
        /// </summary>
        public IElement Element
        {
            get { return _element; }
            set { _element = value; }
        }

        /// <summary>
        /// 元素空间参考
        /// </summary>
        public ISpatialReference SpatialReference
        {
            get { return _spatialReference; }
            set { _spatialReference = value; }
        }
        #endregion

        #region 静态成员函数

        public static ErrorLoactionInfo GetLocationInfo(int id)
        {
            return ErrorLoactionInfoDAL.Singlton.GetLoactionInfo(id);
        }


        /// <summary>
        /// 添加到数据库
        /// </summary>
        /// <returns></returns>
        public bool Insert()
        {
            // The singleton's Model is overwritten by each Insert or Update, so the DAL acts on
            // whichever object assigned it last; Update follows the same pattern.
            ErrorLoactionInfoDAL.Singlton.Model = this;
            return ErrorLoactionInfoDAL.Singlton.Insert();
        }

        /// <summary>
        /// 更新到数据库
        /// </summary>
        /// <returns></returns>
        public bool Update()
        {
            ErrorLoactionInfoDAL.Singlton.Model = this;
            return ErrorLoactionInfoDAL.Singlton.Update();
        }

        /// <summary>
        /// 从数据库中删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool Delete(int id)
        {
            return ErrorLoactionInfoDAL.Singlton.Delete(id);
        }

        /// <summary>
        /// 获取坐标文本
        /// </summary>
        /// <returns></returns>
        public string GetLoactionString()
        {
            // "0,0" is returned when there is no element, when the geometry type is not one of the
            // three handled, or when an exception occurs (it is logged).
            string sResult = "0,0";
            try
            {
                if (_element == null)
                {
                    return sResult;
                }
                switch (_element.Geometry.GeometryType)
                {
                    case esriGeometryType.esriGeometryPoint:
                        IPoint pPoint = _element.Geometry as IPoint;
                        // Formats with two decimals in the current culture, e.g. X 123.456 and Y
                        // 7.1 give "123.46,7.10".
                        sResult = pPoint.X.ToString("f2") + "," + pPoint.Y.ToString("f2");
                        break;
                    case esriGeometryType.esriGeometryPolygon:
                        IPolygon pPolygon = _element.Geometry as IPolygon;
                        IArea pArea = pPolygon as IArea;
                        // A polygon uses its area centroid, which IArea computes from the shape
                        // itself.
                        IPoint pPoint1 = pArea.Centroid;
                        sResult = pPoint1.X.ToString("f2") + "," + pPoint1.Y.ToString("f2");
                        break;
                    case esriGeometryType.esriGeometryPolyline:
                        IPolyline pPolyline = _element.Geometry as IPolyline;
                        // A polyline uses the centre of its bounding envelope, not a point on the
                        // line; an envelope spanning 0–10 in X and 0–4 in Y gives "5.00,2.00".
                        IEnvelope pEnv = pPolyline.Envelope;
                        IArea pArea1 = pEnv as IArea;
                        IPoint pPoint2 = pArea1.Centroid;
                        sResult = pPoint2.X.ToString("f2") + "," + pPoint2.Y.ToString("f2");
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return sResult;
        }
        #endregion
    }
}
