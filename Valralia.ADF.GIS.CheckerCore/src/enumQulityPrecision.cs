using System;
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 质量评级编辑要素精度
    /// </summary>
    [Serializable]
    [Editor(typeof(EnumQulityPrecisionUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(EnumQulityPrecisionConverter))]
    public enum enumQulityPrecision
    {
        /// <summary>
        /// 高精度单位，一类图，分组显示
        /// </summary>
        [Description("高精度")]
        PrecisionHigh,

        /// <summary>
        /// 与基础数据同精度单位，二类图，不分组显示
        /// </summary>
        [Description("同精度")]
        PrecisionSame
    }
}
