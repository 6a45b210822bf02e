// Stand-in for ArcObjects (ESRI.ArcGIS.Geodatabase / DataSourcesFile / Geoprocessing): statistics, record sets, converters, coclass aliases, TIN and CAD stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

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
            for (int i = 0; i < fields.FieldCount; i++) { var x = fields.get_Field(i); if (x.Type != esriFieldType.esriFieldTypeGeometry) f.AddField(x); }
            table = ws.CreateTable("RecordSet", f, null, null, "");
        }
        public ICursor Insert() => table.Insert(true);
        public ITable Table => table;
    }

    public class FeatureDataConverterClass : IFeatureDataConverter
    {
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

    // TIN: no surface engine here; an empty TIN that reports no data.
    public class TinClass : ITinAdvanced, ITinEdit, ISurface
    {
        readonly IEnvelope extent = new EnvelopeClass();
        public IEnvelope Extent => extent;
        public void Init(string path) => throw GdbUtil.Err("TIN surfaces are not available here: " + path);
        public void InitNew(IEnvelope ext) { if (ext != null) extent.PutCoords(ext.XMin, ext.YMin, ext.XMax, ext.YMax); }
        public bool IsEmpty => true;
        public ITinNode GetNode(int index) => null;
        public ISurface Surface => this;
        public ITinTriangle FindTriangle(IPoint point) => null;
        public void AddFromFeatureClass(IFeatureClass featureClass, IQueryFilter filter, IField heightField, IField tagValueField, esriTinSurfaceType type, ref object useShapeZ) { }
        public void SaveAs(string path, ref object overwrite) { }
        public void Save() { }
        public void StopEditing(bool saveEdits) { }
        public void StartEditing() { }
        public IEnvelope Domain => extent;
        public double get_Z(double x, double y) => double.NaN;
    }
}

namespace ESRI.ArcGIS.DataSourcesFile
{
    using ESRI.ArcGIS.Geodatabase;
    public interface ITinWorkspace { ITin OpenTin(string name); }
    public interface ICadDrawingWorkspace { ICadDrawingDataset OpenCadDrawingDataset(string name); }
    public interface ICadDrawingDataset { }
    public class CoverageName : GdbDatasetName, ICoverageName { public esriCoverageType CoverageType => esriCoverageType.esriCoverageRegion; }
    public class CoverageFeatureClassName : GdbDatasetName, ICoverageName { public esriCoverageType CoverageType => esriCoverageType.esriCoverageRegion; }
}

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGPMessage { string Description { get; } }
    public interface IGPMessages { }
    public interface IGPTool { string Name { get; } }
}
