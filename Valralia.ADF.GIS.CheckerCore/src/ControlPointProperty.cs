using System;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 控制点属性
    /// </summary>
    [Serializable]
    public class ControlPointProperty
    {
        #region 变量
        /// <summary>
        /// 点的x值
        /// </summary>
        private double _x = 0.0;

        /// <summary>
        /// 点的y值
        /// </summary>
        private double _y = 0.0;

        /// <summary>
        /// 点的z值
        /// </summary>
        private double _z = 0.0;

        /// <summary>
        /// 国标编码
        /// </summary>
        private string _gbCode = string.Empty;

        /// <summary>
        /// 字段值
        /// </summary>
        private string _fieldValue = string.Empty; 
        #endregion

        #region 属性
        /// <summary>
        /// 获取或设置GB编码
        /// </summary>
        public string GBCode
        {
            // The code and field value default to empty strings, so a new instance never holds
            // null unless null is assigned.
            get { return _gbCode; }
            set { _gbCode = value; }
        }

        /// <summary>
        /// 获取或设置字段值
        /// </summary>
        public string FieldValue
        {
            get { return _fieldValue; }
            set { _fieldValue = value; }
        }

        /// <summary>
        /// 获取或设置X值
        /// </summary>
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        /// <summary>
        /// 获取或设置Y值
        /// </summary>
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        /// <summary>
        /// 获取或设置Z值
        /// </summary>
        public double Z
        {
            // Z stays 0.0 when the source line has only four columns, so a missing height cannot
            // be told apart from a height of zero.
            get { return _z; }
            set { _z = value; }
        }
        #endregion

    }
}
