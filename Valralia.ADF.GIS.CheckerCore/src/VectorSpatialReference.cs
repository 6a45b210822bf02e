/*
 * Holds a coordinate system description for vector data as plain settable properties: coordinate
 * type, datum, projection parameters, extent, false origins and units for XY, M and Z, precision
 * flags, name, remarks and Z unit. None of the setters validates or derives anything, so unset
 * numbers stay 0, flags false and references null. The attributes let instances be serialized and
 * edited in a property grid through the named editor and type converter.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Serializable covers every field, so the types behind DatumRef and ZCoordinateUnit must also
    /// support serialization.
    /// </summary>
    [Serializable()]
    [Editor(typeof(SpatialReferenceUITypeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(SpatialReferenceConverter))]
    public class VectorSpatialReference
    {
        #region 属性
        //枚举坐标类型
        private enumSpatialReferenceType enumSpatialType;
        /// <summary>
        /// This is kept independently of the other properties; setting it does not change or clear
        /// any projection values.
        /// </summary>
        public enumSpatialReferenceType EnumSpatialType
        {
            get { return enumSpatialType; }
            set { enumSpatialType = value; }
        }

        //基准坐标
        private DatumReference datumRef;
        public DatumReference DatumRef
        {
            get { return datumRef; }
            set { datumRef = value; }
        }

        //东偏        
        private double falseEasting;
        /// <summary>
        /// False easting and northing, scale factor and central meridian are stored as given, with
        /// no range checks.
        /// </summary>
        public double FalseEasting
        {
            get { return falseEasting; }
            set { falseEasting = value; }
        }

        //北偏        
        private double falseNorthing;
        public double FalseNorthing
        {
            get { return falseNorthing; }
            set { falseNorthing = value; }
        }

        //比例因子        
        private double scaleFactor;
        public double ScaleFactor
        {
            get { return scaleFactor; }
            set { scaleFactor = value; }
        }

        //中央经线        
        private double centralMeridian;
        public double CentralMeridian
        {
            get { return centralMeridian; }
            set { centralMeridian = value; }
        }

        //坐标单位名称
        private string cordinateUnitName;
        /// <summary>
        /// This is free text, not checked against ZCoordinateUnit or any other unit value.
        /// </summary>
        public string CordinateUnitName
        {
            get { return cordinateUnitName; }
            set { cordinateUnitName = value; }
        }

        //投影缩写
        private string abbreviation;
        public string Abbreviation
        {
            get { return abbreviation; }
            set { abbreviation = value; }
        }

        //投影别名
        private string alias;
        public string Alias
        {
            get { return alias; }
            set { alias = value; }
        }

        //工厂代码
        private int factoryCode;
        /// <summary>
        /// This is stored as a plain number, and nothing ties it to the other parameters.
        /// </summary>
        public int FactoryCode
        {
            get { return factoryCode; }
            set { factoryCode = value; }
        }

        //XMin
        private double xMin;
        /// <summary>
        /// The extent bounds are independent setters, so nothing stops XMin from exceeding XMax;
        /// callers needing a valid box must check the order.
        /// </summary>
        public double XMin
        {
            get { return xMin; }
            set { xMin = value; }
        }

        //XMax
        private double xMax;
        public double XMax
        {
            get { return xMax; }
            set { xMax = value; }
        }

        //YMin
        private double yMin;
        public double YMin
        {
            get { return yMin; }
            set { yMin = value; }
        }

        //YMax
        private double yMax;
        public double YMax
        {
            get { return yMax; }
            set { yMax = value; }
        }

        //FalseX
        private double falseX;
        /// <summary>
        /// FalseX, FalseY and XyUnits form the XY origin and units, each stored as given.
        /// </summary>
        public double FalseX
        {
            get { return falseX; }
            set { falseX = value; }
        }

        //falseY
        private double falseY;
        public double FalseY
        {
            get { return falseY; }
            set { falseY = value; }
        }

        //XYUnits
        private double xyUnits;
        public double XyUnits
        {
            get { return xyUnits; }
            set { xyUnits = value; }
        }

        //OutMMin
        private double outMMin;
        /// <summary>
        /// The M range, false M and M units follow the same pattern as XY, with no check that
        /// OutMMin is below OutMMax.
        /// </summary>
        public double OutMMin
        {
            get { return outMMin; }
            set { outMMin = value; }
        }

        //OutMMax
        private double outMMax;
        public double OutMMax
        {
            get { return outMMax; }
            set { outMMax = value; }
        }

        //FalseM
        private double falseM;
        public double FalseM
        {
            get { return falseM; }
            set { falseM = value; }
        }

        //MUnits
        private double mUnits;
        public double MUnits
        {
            get { return mUnits; }
            set { mUnits = value; }
        }

        //OutZmin
        private double outZmin;
        /// <summary>
        /// Likewise for Z: OutZmin, OutZmax, FalseZ and ZUnits are stored as given.
        /// </summary>
        public double OutZmin
        {
            get { return outZmin; }
            set { outZmin = value; }
        }

        //OutZmax
        private double outZmax;
        public double OutZmax
        {
            get { return outZmax; }
            set { outZmax = value; }
        }

        //FalseZ
        private double falseZ;
        public double FalseZ
        {
            get { return falseZ; }
            set { falseZ = value; }
        }

        //ZUnits
        private double zUnits;
        public double ZUnits
        {
            get { return zUnits; }
            set { zUnits = value; }
        }

        //HasMPrecision
        private bool hasMprecision;
        /// <summary>
        /// The three precision flags default to false and are not tied to the numeric values above.
        /// </summary>
        public bool HasMprecision
        {
            get { return hasMprecision; }
            set { hasMprecision = value; }
        }

        //HasXYPrecision
        private bool hasXYPrecision;
        public bool HasXYPrecision
        {
            get { return hasXYPrecision; }
            set { hasXYPrecision = value; }
        }

        //HasZPrecision
        private bool hasZPrecision;
        public bool HasZPrecision
        {
            get { return hasZPrecision; }
            set { hasZPrecision = value; }
        }

        //name
        private string name;
        /// <summary>
        /// Name is returned by ToString only when Alias is exactly empty.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        //remarks
        private string remarks;
        public string Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }

        /// <summary>
        /// z值单位
        /// </summary>
        private CheckerCore.LineUnit zCoordinateUnit;
        public CheckerCore.LineUnit ZCoordinateUnit
        {
            get { return zCoordinateUnit; }
            set { zCoordinateUnit = value; }
        }
        #endregion


        /// <summary>
        /// Prefers Alias as the label; only an alias exactly equal to "" falls back to Name, so a
        /// null alias returns null.
        /// </summary>
        public override string ToString()
        {
            if (alias == "")
            {
                return Name;
            }
            else
            {
                return Alias;
            }
        }
    }
}
