/*
 * Event data for an element finished drawing on the map. The raiser sets each value through its
 * property, and the two points apply to planar position checks.
 */
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 地图上绘制完成的元素：元素、类型、几何；平面位置检查时还有参考点和图上点。
    /// </summary>
    public class DrawElementEventArgs : EventArgs
    {
        public IElement Element { get; set; }
        public enumElementType ElementType { get; set; }
        public IGeometry Geometry { get; set; }
        public PointInfo ReferencePoint { get; set; }
        public PointInfo MapPoint { get; set; }
    }
}
