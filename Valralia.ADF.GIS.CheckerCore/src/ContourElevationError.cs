/*
 * Serializable record of one reference point in a contour elevation check. It holds values only,
 * and nothing here ties ElevationError to the two heights.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 等高线高程中误差检查的错误信息：参考点坐标与高程、内插高程及高程误差。
    /// </summary>
    [Serializable]
    public class ContourElevationError
    {
        public double ReferenceX { get; set; }
        public double ReferenceY { get; set; }
        public double ReferenceZ { get; set; }
        public double InterpolateZ { get; set; }
        public double ElevationError { get; set; }
        public string DotMark { get; set; }
    }
}
