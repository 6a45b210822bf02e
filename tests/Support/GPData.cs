using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.Tests
{
    /// <summary>Builders for the geoprocessing-rule tests: feature classes inside a feature dataset (as farmland data is delivered).</summary>
    public static class GPData
    {
        /// <summary>A polygon class in the feature dataset (made when missing); each row is { WKT, value of field 1, ... }.</summary>
        public static IFeatureClass AddPolygonsInDataset(IWorkspace ws, string dataset, string name, (string Name, esriFieldType Type)[] fields, params object[][] rows)
        {
            return TestData.AddFeatureClass(ws, dataset, name, esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(), fields, rows);
        }
    }
}
