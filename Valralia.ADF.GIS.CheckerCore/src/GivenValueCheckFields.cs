/*
 * Holds two data types for the checker. GivenValueCheckFields is a CheckMetaFields subclass that
 * adds nothing, so its role is to carry the attributes that tie it to a property-grid editor.
 * PointInfo is a plain holder for a point's code and its X, Y and Z coordinates.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// The Editor attribute makes a property grid open GivenValueCheckFieldsUITypeEditor for any
    /// property of this type, and Serializable lets a rule holding these fields be serialized with
    /// it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.TypeConverter))]
    [System.ComponentModel.Editor(typeof(GivenValueCheckFieldsUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class GivenValueCheckFields : CheckMetaFields
    {
        public GivenValueCheckFields()
        { }

    }
    /// <summary>
    /// 编码列表
    /// </summary>
    public class PointInfo
    {
        /// <summary>
        /// Backing store for DotMark; it stays null until set, while X, Y and Z default to 0.
        /// </summary>
        private string _dotMark;

        /// <summary>
        ///特殊点编码
        /// </summary>
        public string DotMark
        {
            get { return _dotMark; }
            set { _dotMark = value; }
        }
        private double _x;
        /// <summary>
        ///  Point图形类的属性
        /// </summary>
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }
        private double _y;
        /// <summary>
        ///  Point图形类的属性
        /// </summary>
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }
        private double _z;
        /// <summary>
        ///  Point图形类的属性
        /// </summary>
        public double Z
        {
            get { return _z; }
            set { _z = value; }
        }
    }
}
