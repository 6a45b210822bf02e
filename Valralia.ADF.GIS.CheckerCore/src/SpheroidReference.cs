/*
 * Serializable value holder describing a reference spheroid, with its flattening, semi-major and
 * semi-minor axes plus descriptive text fields. CoordinateSystemConsistency reads the three
 * numeric values through DatumReference.SpheroidRef and compares each against the layer's
 * spheroid.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable()]
    public class SpheroidReference
    {
        /// <summary>
        /// None of the properties validate their input, so the three numeric values are not kept
        /// consistent with one another. Each can be set on its own.
        /// </summary>
        private double flattening;
        private double semiMajorAxis;
        private double semiMinorAxis;
        private string name;
        private string alias;
        private string remark;
        private string abbreviation;

        /// <summary>
        /// 扁率
        /// </summary>
        public double Flattening
        {
            get { return flattening; }
            set { flattening = value; }
        }

        /// <summary>
        /// 长半轴
        /// </summary>
        public double SemiMajorAxis
        {
            get { return semiMajorAxis; }
            set { semiMajorAxis = value; }
        }

        /// <summary>
        /// 短半轴
        /// </summary>
        public double SemiMinorAxis
        {
            get { return semiMinorAxis; }
            set { semiMinorAxis = value; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 别名
        /// </summary>
        public string Alias
        {
            get { return alias; }
            set { alias = value; }
        }


        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }

        /// <summary>
        /// 简称
        /// </summary>
        public string Abbreviation
        {
            get { return abbreviation; }
            set { abbreviation = value; }
        }
    }
}
