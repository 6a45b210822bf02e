using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 接边检查的图幅边界：图幅范围几何、图幅名（号）和接边线。
    /// </summary>
    public class MatchBoundaryObject
    {
        private string geometryName = string.Empty;

        public IGeometry Boundary { get; set; }

        public string GeometryName
        {
            get { return geometryName; }
            // A null name is stored as empty, so GeometryName never returns null.
            set { geometryName = value ?? string.Empty; }
        }

        public IGeometry MatchLine { get; set; }
    }
}
