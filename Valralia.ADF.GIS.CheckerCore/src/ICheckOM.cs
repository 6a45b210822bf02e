/*
 * Declares a named object under check with a map scale and a metadata type. It also declares
 * enumControlType, whose labels name the accuracy check kinds: standard, plane position precision,
 * elevation point error, contour elevation error, DEM elevation error, DEM elevation checked
 * against DXF data, and directed points.
 */
using System;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    public interface ICheckOM
    {
        string Name { get; set; }
        enumMapScale Scale { get; set; }
        enumMetadataType DataType { get; set; }
    }

    #region 枚举
    #region 枚举(enumControlType):精度类型
    /// <summary>
    /// 枚举(enumControlType):精度类型
    /// </summary>
    [Serializable]
    public enum enumControlType
    {
        /// <summary>
        /// Members 1 to 3 share names with the accuracy detail types that ICheckError carries.
        /// </summary>
        [System.ComponentModel.Description("标准类型")]
        Standard = 0,

        [System.ComponentModel.Description("平面位置精度")]
        PlanePositionPrecision = 1,

        [System.ComponentModel.Description("高程点中误差")]
        ElevationPointError = 2,

        [System.ComponentModel.Description("等高线高程中误差")]
        ContourElevationError = 3,

        [System.ComponentModel.Description("DEM高程中误差")]
        DEMElevationError = 4,

        [System.ComponentModel.Description("DXF外部数据源校验DEM高程")]
        DEMElevationError_ByDxf=5,

        [System.ComponentModel.Description("有向点")]
        DirectionPoint=6
    };
    #endregion
    #endregion
}
