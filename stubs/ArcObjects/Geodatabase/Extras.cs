// Stand-in for ArcObjects (ESRI.ArcGIS.Geodatabase / DataSourcesFile / Geoprocessing): statistics, record sets, converters, coclass aliases, a TIN triangulated with NetTopologySuite, CAD stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.Geometries;
using NetTopologySuite.Index.Strtree;
using NetTopologySuite.Triangulate;

namespace ESRI.ArcGIS.Geodatabase
{
    public class Field : FieldClass { }
    public interface Feature : IFeature { }
    public class FeatureClassDescription : FeatureClassDescriptionClass { }

    internal class StatResults : IStatisticsResults
    {
        public int Count { get; set; }
        public double Maximum { get; set; }
        public double Mean { get; set; }
        public double Minimum { get; set; }
        public double StandardDeviation { get; set; }
        public double Sum { get; set; }
    }

    public class DataStatisticsClass : IDataStatistics
    {
        ICursor cursor; List<object> values;
        public ICursor Cursor { set { cursor = value; values = null; } }
        public string Field { get; set; }
        List<object> Values()
        {
            if (values != null) return values;
            values = new List<object>();
            if (cursor == null) return values;
            int i = cursor.FindField(Field);
            if (i < 0) throw GdbUtil.Err("Field not found: " + Field);
            for (var r = cursor.NextRow(); r != null; r = cursor.NextRow()) values.Add(r.get_Value(i));
            return values;
        }
        public IEnumerator UniqueValues
        {
            get
            {
                var set = new List<object>(); var seen = new HashSet<object>();
                foreach (var v in Values()) if (!(v is DBNull) && v != null && seen.Add(v)) set.Add(v);
                try { set.Sort((a, b) => Comparer.Default.Compare(a, b)); } catch (InvalidOperationException) { }
                return set.GetEnumerator();
            }
        }
        public IStatisticsResults Statistics
        {
            get
            {
                var nums = new List<double>();
                foreach (var v in Values())
                {
                    if (v == null || v is DBNull) continue;
                    if (v is DateTime d) { nums.Add(d.ToOADate()); continue; }
                    if (double.TryParse(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var x)) nums.Add(x);
                }
                var r = new StatResults { Count = nums.Count };
                if (nums.Count > 0)
                {
                    r.Minimum = nums.Min(); r.Maximum = nums.Max(); r.Sum = nums.Sum(); r.Mean = r.Sum / nums.Count;
                    r.StandardDeviation = Math.Sqrt(nums.Sum(x => (x - r.Mean) * (x - r.Mean)) / nums.Count);
                }
                return r;
            }
        }
    }
    public class DataStatistics : DataStatisticsClass { }

    public class GeoDatabaseHelperClass : IGeoDatabaseBridge
    {
        public IFeatureCursor GetFeatures(IFeatureClass featureClass, ref int[] fids, bool recycling) => featureClass.GetFeatures(fids, recycling);
    }

    public class RecordSetClass : IRecordSet, IRecordSetInit
    {
        ITable table;
        public void CreateTable(IFields fields)
        {
            var ws = new GdbWorkspace(WorkspaceKind.Memory, ":memory:", null);
            var f = new FieldsClass();
            // Geometry fields are dropped, so the record set holds attributes only, unlike an
            // ArcObjects record set, which can carry shapes.
            for (int i = 0; i < fields.FieldCount; i++) { var x = fields.get_Field(i); if (x.Type != esriFieldType.esriFieldTypeGeometry) f.AddField(x); }
            table = ws.CreateTable("RecordSet", f, null, null, "");
        }
        public ICursor Insert() => table.Insert(true);
        public ITable Table => table;
    }

    public class FeatureDataConverterClass : IFeatureDataConverter
    {
        /// <summary>
        /// outputGeometryDef, configKey, flushInterval and parentHWND are ignored, so shapes are
        /// copied unchanged rather than projected to a new geometry definition as in ArcObjects.
        /// </summary>
        public IEnumInvalidObject ConvertFeatureClass(IFeatureClassName inputDatasetName, IQueryFilter inputQueryFilter, IFeatureDatasetName outputFDatasetName, IFeatureClassName outputFClassName, IGeometryDef outputGeometryDef, IFields outputFields, string configKey, int flushInterval, int parentHWND)
            => Convert((IDatasetName)inputDatasetName, inputQueryFilter, outputFDatasetName as IDatasetName, (IDatasetName)outputFClassName, outputFields, true);
        static IEnumInvalidObject Convert(IDatasetName input, IQueryFilter filter, IDatasetName outDs, IDatasetName output, IFields fields, bool fc)
        {
            var src = (GdbTable)((IName)input).Open();
            var ws = (GdbWorkspace)((IName)(outDs?.WorkspaceName ?? output.WorkspaceName)).Open();
            fields = fields ?? src.Fields;
            GdbTable dst;
            if (fc && src is GdbFeatureClass sfc)
                dst = (GdbTable)ws.CreateFC(output.Name, fields, sfc.FeatureType, null, outDs?.Name, true);
            else dst = (GdbTable)ws.CreateTable(output.Name, fields, null, null, "");
            var map = new List<KeyValuePair<int, int>>();
            for (int i = 0; i < dst.Meta.Fields.FieldCount; i++)
            {
                var f = dst.Meta.Fields.List[i];
                if (f.Type == esriFieldType.esriFieldTypeOID) continue;
                int j = f.Type == esriFieldType.esriFieldTypeGeometry ? src.ShapeIndex : src.FindField(f.Name);
                if (j >= 0) map.Add(new KeyValuePair<int, int>(j, i));
            }
            foreach (var r in src.Query(filter))
            {
                var n = dst.CreateNew(false);
                foreach (var kv in map) n.Values[kv.Value] = r.Values[kv.Key];
                dst.WriteRow(n, true);
            }
            ws.Flush();
            // The enumeration returned is empty: invalid rows are never listed.
            return new InvalidEnum();
        }
        class InvalidEnum : IEnumInvalidObject { }
    }

    public interface ISaveAs { IDataset SaveAs(string name, IWorkspace workspace, string format); bool CanSaveAs(string format); }

    public class RasterDefClass : IRasterDef
    {
        public ISpatialReference SpatialReference { get; set; }
        public string Description { get; set; }
        public bool IsRasterDataset { get; set; } = true;
    }
    public class RasterStorageDefClass : IRasterStorageDef
    {
        public esriRasterCompressionType CompressionType { get; set; }
        public int TileHeight { get; set; } = 128;
        public int TileWidth { get; set; } = 128;
        public int PyramidLevel { get; set; }
        public rstResamplingTypes PyramidResampleType { get; set; }
    }

    // TIN: the mass points added are triangulated with NetTopologySuite's Delaunay builder; the
    // file it saves holds the nodes (x y z) and the triangles (three node numbers), one a line.
    public class TinClass : ITinAdvanced, ITinEdit, ISurface
    {
        readonly IEnvelope extent = new EnvelopeClass();
        readonly List<double[]> nodes = new List<double[]>();
        readonly List<int[]> triangles = new List<int[]>();
        STRtree<int> index;
        public IEnvelope Extent => extent;
        /// <summary>
        /// Reads only the plain text format that SaveAs writes, not an ArcGIS TIN, which is a
        /// folder of binary files.
        /// </summary>
        public void Init(string path)
        {
            foreach (var line in File.ReadAllLines(GdbUtil.Norm(path)))
            {
                var v = line.Split(' ');
                if (v[0] == "N") nodes.Add(v.Skip(1).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray());
                else if (v[0] == "T") triangles.Add(v.Skip(1).Select(int.Parse).ToArray());
            }
        }
        public void InitNew(IEnvelope ext) { if (ext != null) extent.PutCoords(ext.XMin, ext.YMin, ext.XMax, ext.YMax); }
        public ISurface Surface => this;
        public ITinTriangle FindTriangle(IPoint point)
        {
            var t = Find(point.X, point.Y);
            return t == null ? null : new TinTriangle { Nodes = t.Select(i => new TinNode { Z = nodes[i][2] }).ToArray() };
        }
        /// <summary>
        /// type, tagValueField and useShapeZ are ignored, so every vertex becomes a mass point and
        /// breaklines or clip polygons are not enforced as in ArcObjects; where two vertices share
        /// x and y, the first one's height is kept.
        /// </summary>
        public void AddFromFeatureClass(IFeatureClass featureClass, IQueryFilter filter, IField heightField, IField tagValueField, esriTinSurfaceType type, ref object useShapeZ)
        {
            int h = heightField == null ? -1 : featureClass.FindField(heightField.Name);
            var cursor = featureClass.Search(filter, false);
            for (var f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
            {
                var value = h < 0 ? null : f.get_Value(h);
                if (value is DBNull) continue;
                var points = f.Shape as IPointCollection;
                int n = points != null ? points.PointCount : 1;
                for (int i = 0; i < n; i++)
                {
                    var pt = points != null ? points.get_Point(i) : (IPoint)f.Shape;
                    nodes.Add(new[] { pt.X, pt.Y, value == null ? pt.Z : Convert.ToDouble(value) });
                }
            }
            ComReleaser.ReleaseCOMObject(cursor);
            var at = new Dictionary<(double, double), int>();
            for (int i = 0; i < nodes.Count; i++) if (!at.ContainsKey((nodes[i][0], nodes[i][1]))) at[(nodes[i][0], nodes[i][1])] = i;
            var builder = new DelaunayTriangulationBuilder();
            builder.SetSites(at.Keys.Select(k => new Coordinate(k.Item1, k.Item2)).ToList());
            triangles.Clear(); index = null;
            foreach (var g in builder.GetTriangles(new GeometryFactory()).Geometries)
                triangles.Add(g.Coordinates.Take(3).Select(c => at[(c.X, c.Y)]).ToArray());
        }
        public void SaveAs(string path, ref object overwrite)
        {
            File.WriteAllLines(GdbUtil.Norm(path), nodes.Select(n => "N " + string.Join(" ", n.Select(x => x.ToString("R", CultureInfo.InvariantCulture))))
                .Concat(triangles.Select(t => "T " + string.Join(" ", t))));
        }
        /// <summary>
        /// StopEditing(false) does not discard anything, unlike ArcObjects: changes to the nodes
        /// take effect at once and stay until SaveAs.
        /// </summary>
        public void StopEditing(bool saveEdits) { }
        public void StartEditing() { }
        // The height of the plane through the triangle that holds (x, y); NaN outside the triangles.
        public double get_Z(double x, double y)
        {
            var t = Find(x, y);
            if (t == null) return double.NaN;
            double[] a = nodes[t[0]], b = nodes[t[1]], c = nodes[t[2]];
            double d = (b[1] - c[1]) * (a[0] - c[0]) + (c[0] - b[0]) * (a[1] - c[1]);
            double wa = ((b[1] - c[1]) * (x - c[0]) + (c[0] - b[0]) * (y - c[1])) / d;
            double wb = ((c[1] - a[1]) * (x - c[0]) + (a[0] - c[0]) * (y - c[1])) / d;
            return wa * a[2] + wb * b[2] + (1 - wa - wb) * c[2];
        }
        int[] Find(double x, double y)
        {
            if (index == null)
            {
                index = new STRtree<int>();
                for (int i = 0; i < triangles.Count; i++) index.Insert(Outline(triangles[i]).EnvelopeInternal, i);
            }
            var p = new NetTopologySuite.Geometries.Point(x, y);
            foreach (var i in index.Query(new Envelope(x, x, y, y)))
                if (Outline(triangles[i]).Covers(p)) return triangles[i];
            return null;
        }
        Polygon Outline(int[] t) => new GeometryFactory().CreatePolygon(t.Concat(t.Take(1)).Select(i => new Coordinate(nodes[i][0], nodes[i][1])).ToArray());
        class TinNode : ITinNode { public double Z { get; set; } }
        class TinTriangle : ITinTriangle { internal ITinNode[] Nodes; public ITinNode get_Node(int index) => Nodes[index]; }
    }
}

namespace ESRI.ArcGIS.DataSourcesFile
{
    using ESRI.ArcGIS.Geodatabase;
    public interface ITinWorkspace { ITin OpenTin(string name); }
    public interface ICadDrawingWorkspace { ICadDrawingDataset OpenCadDrawingDataset(string name); }
    public interface ICadDrawingDataset { }
    /// <summary>
    /// The coverage type is fixed as region for every coverage, not read from the coverage as in
    /// ArcObjects.
    /// </summary>
    public class CoverageName : GdbDatasetName, ICoverageName { public esriCoverageType CoverageType => esriCoverageType.esriCoverageRegion; }
    public class CoverageFeatureClassName : GdbDatasetName, ICoverageName { public esriCoverageType CoverageType => esriCoverageType.esriCoverageRegion; }
}

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGPMessage { string Description { get; } }
    public interface IGPMessages { }
    public interface IGPTool { string Name { get; } }
}
