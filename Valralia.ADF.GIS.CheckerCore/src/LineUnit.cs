/*
 * Holds a serializable copy of an ArcObjects linear unit's descriptive values. The constructor
 * reads each property of the ILinearUnit once into private fields, and the public properties then
 * just read and write those fields with no validation. Because only strings, doubles and an int
 * are kept, an instance holds no reference to the COM object after construction.
 */
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 单位线类
    /// </summary>
    [System.Serializable()]
    public class LineUnit
    {
        private string abbreviation;
        private string alias;
        /// <summary>
        /// Set from ILinearUnit.ConversionFactor. The class never uses it in any calculation and
        /// never relates it to meterPerUnits.
        /// </summary>
        private double conversionFactor;
        private int factoryCode;
        private double meterPerUnits;
        private string name;
        private string remarks;

        /// <summary>
        /// 简写
        /// </summary>
        public string Abbreviation
        {
            get
            {
                return abbreviation;
            }
            set
            {
                abbreviation = value;
            }
        }

        /// <summary>
        /// 别名
        /// </summary>
        public string Alias
        {
            get
            {
                return alias;
            }
            set
            {
                alias = value;
            }
        }

        /// <summary>
        /// 转换因子
        /// </summary>
        public double ConversionFactor
        {
            get
            {
                return conversionFactor;
            }
            set
            {
                conversionFactor = value;
            }
        }

        /// <summary>
        /// 工厂代码
        /// </summary>
        public int FactoryCode
        {
            get
            {
                return factoryCode;
            }
            set
            {
                factoryCode = value;
            }
        }

        /// <summary>
        /// 米/单位
        /// </summary>
        public double MeterPerUnits
        {
            get
            {
                return meterPerUnits;
            }
            set
            {
                meterPerUnits = value;
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks
        {
            get
            {
                return remarks;
            }
            set
            {
                remarks = value;
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="lineUnit"></param>
        public LineUnit(ILinearUnit lineUnit)
        {
            // A null lineUnit throws NullReferenceException here, before any field is set. Later
            // changes to the source unit are not reflected, because each value is read only at
            // this point.
            abbreviation = lineUnit.Abbreviation;
            alias = lineUnit.Alias;
            conversionFactor = lineUnit.ConversionFactor;
            factoryCode = lineUnit.FactoryCode;
            // The source property is MetersPerUnit, stored under the slightly different name
            // meterPerUnits and exposed as MeterPerUnits.
            meterPerUnits = lineUnit.MetersPerUnit;
            name = lineUnit.Name;
            remarks = lineUnit.Remarks;
        }
    }
}
