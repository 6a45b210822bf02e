/*
 * Wraps a single geographic datum choice so it can be edited as a property. GCSTypeConvert
 * supplies its text form and GCSUITypeEditor supplies its edit dialog.
 */
using System;
using System.ComponentModel;
using Valralia.ADF.GIS.Utility;
using System.Linq.Expressions;

namespace Valralia.ADF.GIS.CheckerCore 
{
    /// <summary>
    /// 地理坐标系
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GCSTypeConvert))]
    [Editor(typeof(GCSUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class GCSClass
    {
        #region Private Members
        /// <summary>
        /// 地理坐标类型
        /// </summary>
        private enumDatum gcsType = enumDatum.BeiJing1954;
        #endregion

        #region Constructors
        /// <summary>
        /// 构造地理坐标系对象
        /// </summary>
        public GCSClass() 
        { 
        }
        #endregion

        #region Property Defination
        /// <summary>
        /// 地理坐标类型属性
        /// </summary>
        public enumDatum GcsType
        {
            // Holds BeiJing1954 until it is set.
            get { return gcsType; }
            set { gcsType = value; }
        }
        #endregion
    }
}
