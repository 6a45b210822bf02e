/*
 * An attribute for fields that pairs a display description, passed to DescriptionAttribute, with a
 * separate name string used when saving and reading the value. A field can carry only one.
 */
using System;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF;
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 设置属性特殊的字符串值
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    class MapDesriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        #region 变量
        /// <summary>
        /// Set by the constructor and changeable through Name, independent of the base description
        /// text.
        /// </summary>
        private string name;
        #endregion
        #region 属性
        /// <summary>
        /// 得到或设置属性的附加值
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        #endregion
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="desc">描述字符串,用于界面显示</param>
        /// <param name="name">值字符串,用于界面保存和提取</param>
        public MapDesriptionAttribute(string desc,string name):base(desc)
        {
            this.name = name;
        }
        #endregion
		
    }
}
