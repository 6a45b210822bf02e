using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 栅格数据类型
    /// </summary>
    [Serializable]
    public enum enumRasterType
    {
        /// <summary>
        /// 正射扫描图数据
        /// </summary>
        enumDOM, 
        /// <summary>
        /// 高程数据
        /// </summary>
        enumDEM 
    }
}
