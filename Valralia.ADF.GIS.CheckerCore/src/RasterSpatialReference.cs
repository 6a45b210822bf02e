using System;
using System.ComponentModel;

using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 栅格空间参考
    /// </summary>
    [Serializable, TypeConverter(typeof(SpatialReferenceConverter)), EditorAttribute(typeof(SpatialReferenceUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class RasterSpatialReference
    {
        /// <summary>
        /// A plain settings holder: every setter only stores its value and no field is derived from
        /// another. SpatialRef and the separate projection, datum, extent and precision fields
        /// agree only if callers set them together. The TypeConverter and editor attributes let a
        /// Windows Forms PropertyGrid show and edit the whole object as one value.
        /// </summary>
        private string codeType;
        /// <summary>
        /// Starts at 0 and is not checked against ZoneType or PrjType.
        /// </summary>
        private int zoneNumber;//投影区号
        private enumZoneType zoneType;//投影带类型
        private enumPrjType prjType;//投影类型
        private enumDatum datumType;//基准面类型

        /// <summary>
        /// Setting SpatialRef does not update the plain fields, and setting them does not update
        /// it.
        /// </summary>
        private ISpatialReference spatialRef;//coord 空间参考
        private enumSpatialReferenceType enumSpatialType;
        private DatumReference datumRef;

        private double falseEasting;
        private double falseNorthing;
        private double scaleFactor;
        private double centralMeridian;

        private string cordinateUnitName;
        private string abbreviation;
        private string alias;
        /// <summary>
        /// Stays 0 until a code is assigned.
        /// </summary>
        private int factoryCode;
        /// <summary>
        /// The extent bounds are stored as given; nothing here checks that XMin is not above XMax,
        /// or YMin not above YMax.
        /// </summary>
        private double xMin;
        private double xMax;
        private double yMin;
        private double yMax;

        /// <summary>
        /// The X/Y, M and Z offsets and resolutions are kept apart from the HasXYPrecision,
        /// HasMprecision and HasZPrecision flags. Nothing in this class ties a flag to its values.
        /// </summary>
        private double falseX;
        private double falseY;
        private double xyUnits;
        private double outMMin;
        private double outMMax;
        private double falseM;
        private double mUnits;

        private double outZmin;
        private double outZmax;
        private double falseZ;
        private double zUnits;

        private bool hasMprecision;
        private bool hasXYPrecision;
        private bool hasZPrecision;

        /// <summary>
        /// Name is the fallback display text used by ToString.
        /// </summary>
        private string name;
        private string remarks;

        /// <summary>
        /// The Z unit is kept separately from the horizontal unit name in CordinateUnitName.
        /// </summary>
        private LineUnit zCoordinateUnit;
        /// <summary>
        /// 投影带代码
        /// </summary>
        public string CodeType
        {
            get { return codeType; }
            set { codeType = value; }
        }
        /// <summary>
        /// 投影带带号
        /// </summary>
        public int ZoneNumber
        {
            get { return zoneNumber; }
            set { zoneNumber = value; }
        }
        /// <summary>
        /// 投影带
        /// </summary>
        public enumZoneType ZoneType
        {
            get { return zoneType; }
            set { zoneType = value; }
        }
        /// <summary>
        /// 投影类型
        /// </summary>
        public enumPrjType PrjType
        {
            get { return prjType; }
            set { prjType = value; }
        }
        /// <summary>
        /// 基准面类型
        /// </summary>
        public enumDatum DatumType
        {
            get { return datumType; }
            set { datumType = value; }
        }
        /// <summary>
        /// 坐标系统
        /// </summary>
        public ISpatialReference SpatialRef
        {
            get { return spatialRef; }
            set { spatialRef = value; }
        }
        /// <summary>
        /// 坐标系统类型
        /// </summary>
        public enumSpatialReferenceType EnumSpatialType
        {
            get { return enumSpatialType; }
            set { enumSpatialType = value; }
        }
        /// <summary>
        /// 基准
        /// </summary>
        public DatumReference DatumRef
        {
            get { return datumRef; }
            set { datumRef = value; }
        }
        /// <summary>
        /// 东向虚拟偏移 As Double
        /// </summary>
        public double FalseEasting
        {
            get { return falseEasting; }
            set { falseEasting = value; }
        }
        /// <summary>
        /// 北向虚拟偏移 As Double
        /// </summary>
        public double FalseNorthing
        {
            get { return falseNorthing; }
            set { falseNorthing = value; }
        }
        /// <summary>
        /// 比例系数 As Double
        /// </summary>
        public double ScaleFactor
        {
            get { return scaleFactor; }
            set { scaleFactor = value; }
        }
        /// <summary>
        /// 中央子午线 As Double
        /// </summary>
        public double CentralMeridian
        {
            get { return centralMeridian; }
            set { centralMeridian = value; }
        }
        /// <summary>
        /// 水平坐标系统单位名称 As String
        /// </summary>
        public string CordinateUnitName
        {
            get { return cordinateUnitName; }
            set { cordinateUnitName = value; }
        }
        /// <summary>
        /// 简称 As String
        /// </summary>
        public string Abbreviation
        {
            get { return abbreviation; }
            set { abbreviation = value; }
        }
        /// <summary>
        /// 别名 As String
        /// </summary>
        public string Alias
        {
            get { return alias; }
            set { alias = value; }
        }
        /// <summary>
        /// 编码值 As Long
        /// </summary>
        public int FactoryCode
        {
            get { return factoryCode; }
            set { factoryCode = value; }
        }
        /// <summary>
        /// 最小X坐标值 As Double
        /// </summary>
        public double XMin
        {
            get { return xMin; }
            set { xMin = value; }
        }
        /// <summary>
        /// 最大X坐标值 As Double
        /// </summary>
        public double XMax
        {
            get { return xMax; }
            set { xMax = value; }
        }
        /// <summary>
        /// 最小Y坐标值 As Double
        /// </summary>
        public double YMin
        {
            get { return yMin; }
            set { yMin = value; }
        }
        /// <summary>
        /// 最大Y坐标值 As Double
        /// </summary>
        public double YMax
        {
            get { return yMax; }
            set { yMax = value; }
        }
        /// <summary>
        /// X坐标虚拟偏移 As Double
        /// </summary>
        public double FalseX
        {
            get { return falseX; }
            set { falseX = value; }
        }
        /// <summary>
        /// Y坐标虚拟偏移 As Double
        /// </summary>
        public double FalseY
        {
            get { return falseY; }
            set { falseY = value; }
        }
        /// <summary>
        /// X、Y单位分辨率 As Double
        /// </summary>
        public double XyUnits
        {
            get { return xyUnits; }
            set { xyUnits = value; }
        }
        /// <summary>
        /// 最小M坐标值 As Double
        /// </summary>
        public double OutMMin
        {
            get { return outMMin; }
            set { outMMin = value; }
        }
        /// <summary>
        /// 最大M坐标值 As Double
        /// </summary>
        public double OutMMax
        {
            get { return outMMax; }
            set { outMMax = value; }
        }
        /// <summary>
        /// M坐标虚拟偏移 As Double
        /// </summary>
        public double FalseM
        {
            get { return falseM; }
            set { falseM = value; }
        }
        /// <summary>
        /// M单位分辨率 As Double
        /// </summary>
        public double MUnits
        {
            get { return mUnits; }
            set { mUnits = value; }
        }
        /// <summary>
        /// 最小Z坐标值 As Double
        /// </summary>
        public double OutZmin
        {
            get { return outZmin; }
            set { outZmin = value; }
        }
        /// <summary>
        /// 最大Z坐标值 As Double
        /// </summary>
        public double OutZmax
        {
            get { return outZmax; }
            set { outZmax = value; }
        }
        /// <summary>
        /// Z标虚拟偏移 As Double
        /// </summary>
        public double FalseZ
        {
            get { return falseZ; }
            set { falseZ = value; }
        }
        /// <summary>
        /// Z单位分辨率 As Double
        /// </summary>
        public double ZUnits
        {
            get { return zUnits; }
            set { zUnits = value; }
        }
        /// <summary>
        /// M精度 As Boolean
        /// </summary>
        public bool HasMprecision
        {
            get { return hasMprecision; }
            set { hasMprecision = value; }
        }
        /// <summary>
        /// X、Y精度 As Boolean
        /// </summary>
        public bool HasXYPrecision
        {
            get { return hasXYPrecision; }
            set { hasXYPrecision = value; }
        }
        /// <summary>
        /// Z精度 As Boolean
        /// </summary>
        public bool HasZPrecision
        {
            get { return hasZPrecision; }
            set { hasZPrecision = value; }
        }
        /// <summary>
        /// 标准名称 As String
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// 备注 As String
        /// </summary>
        public string Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }
        /// <summary>
        /// z坐标单位
        /// </summary>
        public LineUnit ZCoordinateUnit
        {
            get { return zCoordinateUnit; }
            set { zCoordinateUnit = value; }
        }

        /// <summary>
        /// 重载tostring函数
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Name is shown only when Alias is exactly the empty string. A null Alias does not
            // equal it and is returned as is, so an object with nothing set yields null.
            if (alias == "")
            {
                return this.Name;
            }
            else
            {
                return this.Alias;
            }
        }
    }
}
