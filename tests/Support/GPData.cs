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
            IFeatureWorkspace fw = (IFeatureWorkspace)ws;
            IFeatureDataset fd;
            try { fd = fw.OpenFeatureDataset(dataset); }
            catch { fd = fw.CreateFeatureDataset(dataset, new UnknownCoordinateSystemClass()); }
            IFieldsEdit fe = (IFieldsEdit)new FieldsClass();
            IGeometryDefEdit gd = (IGeometryDefEdit)new GeometryDefClass();
            gd.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
            gd.SpatialReference_2 = new UnknownCoordinateSystemClass();
            IFieldEdit shape = (IFieldEdit)new FieldClass();
            shape.Name_2 = "SHAPE";
            shape.Type_2 = esriFieldType.esriFieldTypeGeometry;
            shape.GeometryDef_2 = gd;
            fe.AddField(shape);
            foreach (var f in fields)
            {
                IFieldEdit fd2 = (IFieldEdit)new FieldClass();
                fd2.Name_2 = f.Name;
                fd2.Type_2 = f.Type;
                fe.AddField(fd2);
            }
            IFeatureClass fc = fd.CreateFeatureClass(name, fe, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
            foreach (object[] row in rows)
            {
                IFeature f = fc.CreateFeature();
                f.Shape = TestData.Geometry((string)row[0], esriGeometryType.esriGeometryPolygon);
                for (int i = 0; i < fields.Length; i++) f.set_Value(f.Fields.FindField(fields[i].Name), row[i + 1] ?? System.DBNull.Value);
                f.Store();
            }
            return fc;
        }
    }
}
