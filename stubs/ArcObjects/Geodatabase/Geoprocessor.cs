// Stand-in for ArcObjects (ESRI.ArcGIS.Geoprocessor / Geoprocessing / AnalysisTools / ConversionTools / DataManagementTools / Analyst3DTools): the geoprocessor and the vector tools it runs on the stand-in's data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geoprocessing
{
    /// <summary>
    /// Runs geoprocessing tools inside the process instead of through ArcGIS: Geoprocessor.Execute
    /// hands each GPTool a GpContext. The context resolves inputs given as paths, tables or objects
    /// that expose a FeatureClass, and builds the output class, dropping an existing one only when
    /// OverwriteOutput is set. The overlay, buffer, copy, check and repair tools compute with
    /// NetTopologySuite and write their rows through OutputClass. The database tools create .mdb or
    /// .gdb workspaces, and the TIN tools only throw.
    /// </summary>
    public interface IGeoProcessorEvents
    {
    }
}

namespace ESRI.ArcGIS.Geoprocessor
{
    using ESRI.ArcGIS.Geoprocessing;

    public interface IGPProcess
    {
        string ToolName { get; }
    }

    // Base of the tool classes: a name and the parameters set on it.
    public abstract class GPTool : IGPProcess
    {
        public abstract string ToolName { get; }
        internal abstract object Run(GpContext c);
    }

    public class Geoprocessor
    {
        readonly Dictionary<string, object> env = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        List<string> messages = new List<string>();
        public bool OverwriteOutput { get; set; }
        public int MessageCount => messages.Count;
        public string GetMessage(int index) => messages[index];
        /// <summary>
        /// Only the "workspace" entry is ever read (through WorkspaceEnv, matched without regard to
        /// case); every other environment setting is stored and has no effect, whereas ArcGIS
        /// applies settings such as extent and output coordinate system to the tools it runs.
        /// </summary>
        public void SetEnvironmentValue(string environmentName, object value) { env[environmentName] = value; }
        /// <summary>
        /// Both methods ignore the handler, so it never receives events; in ArcGIS a registered
        /// IGeoProcessorEvents handler is called as tools run and post messages.
        /// </summary>
        public void RegisterGeoProcessorEvents(object handler) { }
        public void UnRegisterGeoProcessorEvents(object handler) { }
        /// <summary>
        /// The trackCancel argument is ignored, so a run cannot be cancelled. The method returns
        /// the tool's own output (a table, feature class or workspace), not the IGeoProcessorResult
        /// that ArcGIS returns.
        /// </summary>
        public object Execute(IGPProcess process, object trackCancel)
        {
            messages = new List<string>();
            object output;
            messages.Add("Executing: " + process.ToolName);
            var start = DateTime.Now;
            messages.Add("Start Time: " + start);
            try
            {
                var tool = process as GPTool ?? throw new NotSupportedException("tool " + process.ToolName);
                output = tool.Run(new GpContext(this));
                WorkspaceFactories.FlushAll();
                // The success text callers search for ("successfully.").
                messages.Add("Executed (" + process.ToolName.Split('_')[0] + ") successfully.");
                messages.Add("End Time: " + DateTime.Now + " (Elapsed Time: " + (DateTime.Now - start).TotalSeconds.ToString("0.00") + " seconds)");
            }
            catch (Exception e)
            {
                var inner = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                messages.Add("ERROR 999999: Error executing function. " + inner.Message);
                messages.Add("Failed to execute (" + process.ToolName + ").");
                throw new COMException("ERROR 999999: " + inner.Message, inner);
            }
            return output;
        }
        /// <summary>
        /// Chooses the tool by the text before the first underscore, without regard to case:
        /// "Clip_analysis" runs Clip. The toolbox alias after the underscore is never checked, so
        /// "Clip_xyz" also runs Clip, whereas in ArcGIS the alias selects the toolbox. The
        /// positional values are assigned, in order, to the tool's writable properties as
        /// reflection lists them.
        /// </summary>
        public object Execute(string name, object parameters, object trackCancel)
        {
            var vals = new List<object>();
            if (parameters != null)
            {
                var t = parameters.GetType();
                var count = t.GetProperty("Count")?.GetValue(parameters);
                var el = t.GetMethod("get_Element") ?? t.GetMethod("Element");
                if (count != null && el != null) for (int i = 0; i < Convert.ToInt32(count); i++) vals.Add(el.Invoke(parameters, new object[] { i }));
                else if (parameters is System.Collections.IEnumerable en) foreach (var o in en) vals.Add(o);
            }
            var toolName = name.Split('_')[0];
            var type = typeof(Geoprocessor).Assembly.GetTypes().FirstOrDefault(x => typeof(GPTool).IsAssignableFrom(x) && !x.IsAbstract && string.Equals(x.Name, toolName, StringComparison.OrdinalIgnoreCase));
            if (type == null) throw new COMException("ERROR 000816: The tool is not valid: " + name);
            var tool = (GPTool)Activator.CreateInstance(type);
            var props = type.GetProperties().Where(p => p.CanWrite && p.DeclaringType != typeof(GPTool)).ToList();
            for (int i = 0; i < vals.Count && i < props.Count; i++) props[i].SetValue(tool, vals[i]);
            return Execute(tool, trackCancel);
        }
        internal string WorkspaceEnv => env.TryGetValue("workspace", out var v) ? v as string : null;
    }

    // Resolves the inputs and outputs the tools are given (paths, names, feature classes, layers).
    internal class GpContext
    {
        readonly Geoprocessor gp;
        public GpContext(Geoprocessor g) { gp = g; }

        public List<GdbTable> Inputs(object v)
        {
            var l = new List<GdbTable>();
            if (v == null) return l;
            if (v is GdbTable t) { l.Add(t); return l; }
            if (v is string s)
            {
                foreach (var part in s.Split(';'))
                {
                    var p = part.Trim().Trim('"', '\'').Trim();
                    int sp = p.LastIndexOf(' ');
                    // Cuts a trailing number off an entry when the whole entry is not an existing
                    // file, as in the ranked form "a.shp 1;b.shp 2". The rank is then dropped and
                    // never used, whereas ArcGIS uses ranks to decide which input keeps its
                    // vertices when snapping.
                    if (sp > 0 && !File.Exists(p.Replace('\\', '/')) && double.TryParse(p.Substring(sp + 1), out _)) p = p.Substring(0, sp).Trim().Trim('"');
                    if (p.Length > 0) l.Add(Open(p));
                }
                return l;
            }
            if (v is System.Collections.IEnumerable e) { foreach (var o in e) l.AddRange(Inputs(o)); return l; }
            var fc = v.GetType().GetProperty("FeatureClass")?.GetValue(v);
            if (fc is GdbTable ft) { l.Add(ft); return l; }
            throw new ArgumentException("unsupported input: " + v);
        }
        public GdbTable Input(object v) => Inputs(v).FirstOrDefault() ?? throw new ArgumentException("missing input");

        GdbTable Open(string path)
        {
            IWorkspace ws; string name;
            var p = GdbUtil.Norm(path);
            if (!p.Contains('/') && gp.WorkspaceEnv != null) p = GdbUtil.Norm(gp.WorkspaceEnv) + "/" + p;
            if (!WorkspaceFactories.Split(p, out ws, out name)) throw new ArgumentException("not a dataset: " + path);
            return (GdbTable)((IFeatureWorkspace)ws).OpenTable(name);
        }

        // Workspace, feature dataset and class name of an output path.
        public void Output(object v, out GdbWorkspace ws, out string dataset, out string name)
        {
            var p = GdbUtil.Norm(Convert.ToString(v) ?? "");
            // A relative name ("X" or "dataset\X") lies in the workspace environment.
            if (!(p.StartsWith("/") || (p.Length > 1 && p[1] == ':')) && gp.WorkspaceEnv != null) p = GdbUtil.Norm(gp.WorkspaceEnv) + "/" + p;
            Output(p, null, out ws, out dataset, out name);
        }
        public void Output(string path, string outName, out GdbWorkspace ws, out string dataset, out string name)
        {
            var p = GdbUtil.Norm(path);
            if (outName != null) p = p + "/" + outName;
            var lower = p.ToLowerInvariant(); dataset = null;
            foreach (var ext in new[] { ".mdb/", ".gdb/", ".accdb/" })
            {
                int i = lower.IndexOf(ext);
                if (i > 0)
                {
                    var wp = p.Substring(0, i + ext.Length - 1);
                    var rest = p.Substring(i + ext.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    ws = (GdbWorkspace)WorkspaceFactories.ForPath(wp).OpenFromFile(wp, 0);
                    name = rest.Last(); dataset = rest.Length > 1 ? rest[rest.Length - 2] : null;
                    Prepare(ws, name);
                    return;
                }
            }
            int s = p.LastIndexOf('/');
            var dir = s >= 0 ? p.Substring(0, s) : ".";
            Directory.CreateDirectory(dir);
            ws = (GdbWorkspace)new DataSourcesFile.ShapefileWorkspaceFactoryClass().OpenFromFile(dir, 0);
            name = GdbWorkspace.StripName(p);
            Prepare(ws, name);
        }
        void Prepare(GdbWorkspace ws, string name)
        {
            if (!ws.TableExists(name)) return;
            if (!gp.OverwriteOutput) throw new IOException("ERROR 000258: Output " + name + " already exists");
            ws.DropTable(name);
        }

        public static IEnumerable<KeyValuePair<GdbRow, Nts.Geometry>> Features(GdbTable t, string where = null)
        {
            int si = t.ShapeIndex;
            foreach (var r in t.Query(string.IsNullOrEmpty(where) ? null : new QueryFilterClass { WhereClause = where }))
                yield return new KeyValuePair<GdbRow, Nts.Geometry>(r, si < 0 ? null : GeomIO.Nts(r.Values[si]));
        }

        // Creates the output class: optional FID_ fields and attributes of each source (ALL / NO_FID / ONLY_FID).
        public static OutputClass Create(GdbWorkspace ws, string dataset, string name, esriGeometryType type, ISpatialReference sr, IList<GdbTable> sources, string join, bool fidFields, bool isFC = true)
        {
            var fields = new FieldsClass();
            var map = new List<List<KeyValuePair<int, int>>>();
            var fidIdx = new List<int>();
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "OBJECTID", "FID", "SHAPE", "Shape_Length", "Shape_Area" };
            bool shp = ws.Kind == WorkspaceKind.Shapefile;
            string Unique(string n)
            {
                if (shp && n.Length > 10) n = n.Substring(0, 10);
                var b = n; int k = 1;
                // A taken name gets "_1", or the next digit after a trailing digit ("FID_A" -> "FID_A_1" -> "FID_A_12", "FID_A3" -> "FID_A34").
                while (!names.Add(n)) { if (!shp) { char c = n[n.Length - 1]; n += char.IsDigit(c) ? ((c - '0' + 1) % 10).ToString() : "_1"; continue; } n = b + "_" + k++; if (n.Length > 10) n = b.Substring(0, Math.Max(1, 10 - 2 - k.ToString().Length)) + "_" + k; }
                return n;
            }
            join = (join ?? "ALL").ToUpperInvariant();
            foreach (var src in sources)
            {
                var m = new List<KeyValuePair<int, int>>();
                if (fidFields && join != "NO_FID") { fidIdx.Add(fields.FieldCount); fields.AddField(FieldClass.Make(Unique("FID_" + src.Name), esriFieldType.esriFieldTypeInteger)); }
                else fidIdx.Add(-1);
                if (join != "ONLY_FID")
                    for (int i = 0; i < src.Meta.Fields.FieldCount; i++)
                    {
                        var f = src.Meta.Fields.List[i];
                        if (f.Type == esriFieldType.esriFieldTypeOID || f.Type == esriFieldType.esriFieldTypeGeometry) continue;
                        if (string.Equals(f.Name, "Shape_Length", StringComparison.OrdinalIgnoreCase) || string.Equals(f.Name, "Shape_Area", StringComparison.OrdinalIgnoreCase)) continue;
                        var nf = (FieldClass)((FieldClass)f).Clone(); nf.Name_2 = Unique(f.Name);
                        m.Add(new KeyValuePair<int, int>(i, fields.FieldCount)); fields.AddField(nf);
                    }
                map.Add(m);
            }
            if (isFC)
            {
                var g = FieldClass.Make("SHAPE", esriFieldType.esriFieldTypeGeometry);
                g.GeometryDef_2 = new GeometryDefClass { GeometryType = type, SpatialReference = sr };
                fields.AddField(g);
                var fc = ws.CreateFC(name, fields, esriFeatureType.esriFTSimple, "SHAPE", dataset, true);
                return new OutputClass { T = (GdbTable)fc, Map = map, FidIdx = fidIdx };
            }
            ws.CreateFC(name, fields, esriFeatureType.esriFTSimple, null, null, false);
            return new OutputClass { T = (GdbTable)ws.OpenTable(name), Map = map, FidIdx = fidIdx };
        }
    }

    internal class OutputClass
    {
        public GdbTable T; public List<List<KeyValuePair<int, int>>> Map; public List<int> FidIdx;
        int Off(int fieldIndexInFields) => T.OidIndex <= fieldIndexInFields ? 1 : 0;
        public void Add(Nts.Geometry g, params GdbRow[] src)
        {
            var r = T.CreateNew(false);
            for (int s = 0; s < Map.Count; s++)
            {
                var row = s < src.Length ? src[s] : null;
                if (FidIdx[s] >= 0) r.Values[T.Meta.Fields.FindField(((FieldsClass)T.Meta.Fields).List[FidIdx[s] + Off(FidIdx[s])].Name)] = row == null ? -1 : row.Oid;
                if (row == null) continue;
                foreach (var kv in Map[s]) r.Values[kv.Value + Off(kv.Value)] = row.Values[kv.Key];
            }
            int si = T.ShapeIndex;
            if (si >= 0) r.Values[si] = g == null ? (object)DBNull.Value : new NetTopologySuite.IO.WKBWriter(NetTopologySuite.IO.ByteOrder.LittleEndian, false, false).Write(g);
            T.WriteRow(r, true);
        }
    }

    internal static class Overlay
    {
        static Nts.GeometryFactory F => NtsBridge.Factory;
        public static Nts.Geometry Valid(Nts.Geometry g) => g != null && g.Dimension == Nts.Dimension.Surface && !g.IsValid ? g.Buffer(0) : g;
        public static Nts.Geometry Dim(Nts.Geometry g, Nts.Dimension d)
        {
            if (g == null || g.IsEmpty) return null;
            var parts = new List<Nts.Geometry>();
            void Walk(Nts.Geometry x) { for (int i = 0; i < x.NumGeometries; i++) { var p = x.GetGeometryN(i); if (p is Nts.GeometryCollection && p != x) Walk(p); else if (p.Dimension == d && !p.IsEmpty) parts.Add(p); } }
            Walk(g);
            if (parts.Count == 0) return null;
            if (parts.Count == 1) return parts[0];
            if (d == Nts.Dimension.Point) return F.CreateMultiPoint(parts.SelectMany(p => Enumerable.Range(0, p.NumGeometries).Select(p.GetGeometryN)).OfType<Nts.Point>().ToArray());
            if (d == Nts.Dimension.Curve) { var m = new NetTopologySuite.Operation.Linemerge.LineMerger(); m.Add(parts); var ls = m.GetMergedLineStrings().OfType<Nts.LineString>().ToArray(); return ls.Length == 1 ? (Nts.Geometry)ls[0] : F.CreateMultiLineString(ls); }
            return NetTopologySuite.Operation.Union.UnaryUnionOp.Union(parts);
        }
        public static esriGeometryType TypeOf(Nts.Dimension d, bool multipointInput = false) =>
            d == Nts.Dimension.Point ? (multipointInput ? esriGeometryType.esriGeometryMultipoint : esriGeometryType.esriGeometryPoint) : d == Nts.Dimension.Curve ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryPolygon;
        public static Nts.Dimension DimOf(esriGeometryType t) =>
            t == esriGeometryType.esriGeometryPoint || t == esriGeometryType.esriGeometryMultipoint ? Nts.Dimension.Point : t == esriGeometryType.esriGeometryPolyline ? Nts.Dimension.Curve : Nts.Dimension.Surface;
        // intersection, where a point meets anything within the cluster tolerance
        public static Nts.Geometry Inter(Nts.Geometry a, Nts.Geometry b, double tol)
        {
            if (a is Nts.Point) return a.Distance(b) <= tol ? a : F.CreatePoint();
            if (b is Nts.Point) return b.Distance(a) <= tol ? b : F.CreatePoint();
            return Valid(a).Intersection(Valid(b));
        }
        /// <summary>
        /// A value that carries a unit, such as "0.5 Meters", fails the conversion and becomes
        /// 0.001, and a missing value also gives 0.001. ArcGIS reads the unit, and when no value is
        /// given it uses the XY tolerance of the input's spatial reference.
        /// </summary>
        public static double Tol(object v) { try { return v == null ? 0.001 : Math.Max(Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture), 1e-9); } catch { return 0.001; } }
        public static NetTopologySuite.Index.Strtree.STRtree<int> Index(List<KeyValuePair<GdbRow, Nts.Geometry>> l)
        {
            var t = new NetTopologySuite.Index.Strtree.STRtree<int>();
            for (int i = 0; i < l.Count; i++) if (l[i].Value != null && !l[i].Value.IsEmpty) t.Insert(l[i].Value.EnvelopeInternal, i);
            t.Build();
            return t;
        }
        public static Nts.Geometry Points(Nts.Geometry g, esriGeometryType outType)
        {
            if (g == null) return null;
            if (outType == esriGeometryType.esriGeometryPoint && g is Nts.MultiPoint mp && mp.NumGeometries > 0) return mp.GetGeometryN(0);
            return g;
        }
    }
}

namespace ESRI.ArcGIS.AnalysisTools
{
    using ESRI.ArcGIS.Geoprocessor;

    public class Intersect : GPTool
    {
        public override string ToolName => "Intersect_analysis";
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object join_attributes { get; set; } = "ALL";
        public object cluster_tolerance { get; set; }
        public object output_type { get; set; } = "INPUT";
        internal override object Run(GpContext c)
        {
            var ins = c.Inputs(in_features);
            c.Output(out_feature_class, out var ws, out var ds, out var name);
            double tol = Overlay.Tol(cluster_tolerance);
            var ot = Convert.ToString(output_type ?? "INPUT").ToUpperInvariant();
            var dim = ot == "LINE" ? Nts.Dimension.Curve : ot == "POINT" ? Nts.Dimension.Point : ins.Select(t => Overlay.DimOf(((GdbFeatureClass)t).ShapeType)).Min();
            var type = Overlay.TypeOf(dim, ot == "POINT" || ins.Any(t => ((GdbFeatureClass)t).ShapeType == esriGeometryType.esriGeometryMultipoint));
            if (ot == "INPUT" && dim == Nts.Dimension.Point && ins.All(t => ((GdbFeatureClass)t).ShapeType == esriGeometryType.esriGeometryPoint)) type = esriGeometryType.esriGeometryPoint;
            var sources = ins.Count == 1 ? new List<GdbTable> { ins[0] } : ins;
            var o = GpContext.Create(ws, ds, name, type, ins[0].Meta.SR, sources, Convert.ToString(join_attributes), true);
            if (ins.Count == 1)
            {
                var a = GpContext.Features(ins[0]).ToList(); var idx = Overlay.Index(a);
                for (int i = 0; i < a.Count; i++)
                {
                    if (a[i].Value == null) continue;
                    var ex = new Nts.Envelope(a[i].Value.EnvelopeInternal); ex.ExpandBy(tol);
                    foreach (var j in idx.Query(ex))
                    {
                        if (j == i || a[j].Value == null) continue;
                        var g = Overlay.Dim(Overlay.Inter(a[i].Value, a[j].Value, tol), dim);
                        if (g != null) o.Add(Overlay.Points(g, type), a[i].Key);
                    }
                }
                return o.T;
            }
            // combinations over all inputs, pairwise from the first
            var acc = GpContext.Features(ins[0]).Where(x => x.Value != null).Select(x => new KeyValuePair<GdbRow[], Nts.Geometry>(new[] { x.Key }, x.Value)).ToList();
            for (int k = 1; k < ins.Count; k++)
            {
                var b = GpContext.Features(ins[k]).ToList(); var idx = Overlay.Index(b);
                var next = new List<KeyValuePair<GdbRow[], Nts.Geometry>>();
                foreach (var x in acc)
                {
                    var ex = new Nts.Envelope(x.Value.EnvelopeInternal); ex.ExpandBy(tol);
                    foreach (var j in idx.Query(ex))
                    {
                        if (b[j].Value == null || x.Value.Distance(b[j].Value) > tol) continue;
                        var gi = Overlay.Inter(x.Value, b[j].Value, tol);
                        var g = k == ins.Count - 1 ? Overlay.Dim(gi, dim) : gi;
                        if (g == null || g.IsEmpty) continue;
                        next.Add(new KeyValuePair<GdbRow[], Nts.Geometry>(x.Key.Concat(new[] { b[j].Key }).ToArray(), g));
                    }
                }
                acc = next;
            }
            foreach (var x in acc) o.Add(Overlay.Points(x.Value, type), x.Key);
            return o.T;
        }
    }

    public class Identity : GPTool
    {
        public override string ToolName => "Identity_analysis";
        public object in_features { get; set; }
        public object identity_features { get; set; }
        public object out_feature_class { get; set; }
        public object join_attributes { get; set; } = "ALL";
        /// <summary>
        /// Run never reads this property, and the same holds for cluster_tolerance on Union, Clip
        /// and Erase; ArcGIS uses it to snap vertices that lie within that distance of each other.
        /// </summary>
        public object cluster_tolerance { get; set; }
        internal override object Run(GpContext c)
        {
            var a = c.Input(in_features); var b = c.Input(identity_features);
            c.Output(out_feature_class, out var ws, out var ds, out var name);
            var type = ((GdbFeatureClass)a).ShapeType; var dim = Overlay.DimOf(type);
            var o = GpContext.Create(ws, ds, name, type, a.Meta.SR, new[] { a, b }, Convert.ToString(join_attributes), true);
            var bl = GpContext.Features(b).ToList(); var idx = Overlay.Index(bl);
            foreach (var x in GpContext.Features(a))
            {
                if (x.Value == null) continue;
                var ga = Overlay.Valid(x.Value); var rest = ga;
                foreach (var j in idx.Query(ga.EnvelopeInternal))
                {
                    if (bl[j].Value == null) continue;
                    var gb = Overlay.Valid(bl[j].Value);
                    if (!ga.Intersects(gb)) continue;
                    var g = Overlay.Dim(ga.Intersection(gb), dim);
                    if (g != null) { o.Add(g, x.Key, bl[j].Key); rest = rest.Difference(gb); }
                }
                var r = Overlay.Dim(rest, dim);
                if (r != null) o.Add(r, x.Key, null);
            }
            return o.T;
        }
    }

    public class Union : GPTool
    {
        /// <summary>
        /// Only this two-argument constructor is declared, so Union has no parameterless
        /// constructor here, unlike the ArcGIS tool class, which offers both.
        /// </summary>
        public Union(object in_features, object out_feature_class) { this.in_features = in_features; this.out_feature_class = out_feature_class; }
        public override string ToolName => "Union_analysis";
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object join_attributes { get; set; } = "ALL";
        public object cluster_tolerance { get; set; }
        internal override object Run(GpContext c)
        {
            var ins = c.Inputs(in_features);
            c.Output(out_feature_class, out var ws, out var ds, out var name);
            var o = GpContext.Create(ws, ds, name, esriGeometryType.esriGeometryPolygon, ins[0].Meta.SR, ins, Convert.ToString(join_attributes), true);
            // pieces: each combination of one feature (or none) per input, computed pairwise
            var acc = new List<KeyValuePair<GdbRow[], Nts.Geometry>>();
            foreach (var x in GpContext.Features(ins[0])) if (x.Value != null) acc.Add(new KeyValuePair<GdbRow[], Nts.Geometry>(new[] { x.Key }, Overlay.Valid(x.Value)));
            for (int k = 1; k < ins.Count; k++)
            {
                var b = GpContext.Features(ins[k]).Where(x => x.Value != null).Select(x => new KeyValuePair<GdbRow, Nts.Geometry>(x.Key, Overlay.Valid(x.Value))).ToList();
                var next = new List<KeyValuePair<GdbRow[], Nts.Geometry>>();
                var rests = b.Select(x => x.Value).ToArray();
                foreach (var x in acc)
                {
                    var rest = x.Value;
                    for (int j = 0; j < b.Count; j++)
                    {
                        if (!x.Value.EnvelopeInternal.Intersects(b[j].Value.EnvelopeInternal) || !x.Value.Intersects(b[j].Value)) continue;
                        var g = Overlay.Dim(x.Value.Intersection(b[j].Value), Nts.Dimension.Surface);
                        if (g == null) continue;
                        next.Add(new KeyValuePair<GdbRow[], Nts.Geometry>(x.Key.Concat(new[] { b[j].Key }).ToArray(), g));
                        rest = rest.Difference(b[j].Value); rests[j] = rests[j].Difference(x.Value);
                    }
                    var r = Overlay.Dim(rest, Nts.Dimension.Surface);
                    if (r != null) next.Add(new KeyValuePair<GdbRow[], Nts.Geometry>(x.Key.Concat(new GdbRow[] { null }).ToArray(), r));
                }
                for (int j = 0; j < b.Count; j++)
                {
                    var r = Overlay.Dim(rests[j], Nts.Dimension.Surface);
                    if (r != null) next.Add(new KeyValuePair<GdbRow[], Nts.Geometry>(Enumerable.Repeat<GdbRow>(null, k).Concat(new[] { b[j].Key }).ToArray(), r));
                }
                acc = next;
            }
            foreach (var x in acc) o.Add(x.Value, x.Key);
            return o.T;
        }
    }

    public class Clip : GPTool
    {
        public override string ToolName => "Clip_analysis";
        public object in_features { get; set; }
        public object clip_features { get; set; }
        public object out_feature_class { get; set; }
        public object cluster_tolerance { get; set; }
        internal override object Run(GpContext c) => EraseOrClip.Run(c, in_features, clip_features, out_feature_class, true);
    }
    public class Erase : GPTool
    {
        public override string ToolName => "Erase_analysis";
        public object in_features { get; set; }
        public object erase_features { get; set; }
        public object out_feature_class { get; set; }
        public object cluster_tolerance { get; set; }
        internal override object Run(GpContext c) => EraseOrClip.Run(c, in_features, erase_features, out_feature_class, false);
    }
    internal static class EraseOrClip
    {
        internal static object Run(GpContext c, object input, object other, object output, bool clip)
        {
            var a = c.Input(input); var b = c.Input(other);
            c.Output(output, out var ws, out var ds, out var name);
            var type = ((GdbFeatureClass)a).ShapeType; var dim = Overlay.DimOf(type);
            var o = GpContext.Create(ws, ds, name, type, a.Meta.SR, new[] { a }, "NO_FID", false);
            var bl = GpContext.Features(b).Where(x => x.Value != null).ToList(); var idx = Overlay.Index(bl);
            foreach (var x in GpContext.Features(a))
            {
                if (x.Value == null) continue;
                var ga = Overlay.Valid(x.Value);
                var near = idx.Query(ga.EnvelopeInternal).Select(j => Overlay.Valid(bl[j].Value)).Where(g => g.Intersects(ga)).ToList();
                Nts.Geometry res;
                if (near.Count == 0) res = clip ? null : ga;
                else
                {
                    var u = NetTopologySuite.Operation.Union.UnaryUnionOp.Union(near);
                    res = clip ? ga.Intersection(u) : ga.Difference(u);
                }
                var g = Overlay.Dim(res, dim);
                if (g != null) o.Add(Overlay.Points(g, type), x.Key);
            }
            return o.T;
        }
    }

    public class Buffer : GPTool
    {
        public override string ToolName => "Buffer_analysis";
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object buffer_distance_or_field { get; set; }
        internal override object Run(GpContext c)
        {
            var a = c.Input(in_features);
            c.Output(out_feature_class, out var ws, out var ds, out var name);
            var o = GpContext.Create(ws, ds, name, esriGeometryType.esriGeometryPolygon, a.Meta.SR, new[] { a }, "NO_FID", false);
            string dv = Convert.ToString(buffer_distance_or_field, System.Globalization.CultureInfo.InvariantCulture) ?? "0";
            double dist; int fi = -1;
            // Only the number before the first space is used, so "10 Kilometers" buffers by 10 in
            // the data's own units; ArcGIS converts the stated unit. A text that does not start
            // with a number is looked up as a field name, and a DBNull value in that field buffers
            // by 0.
            if (!double.TryParse(dv.Split(' ')[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dist)) fi = a.FindField(dv);
            foreach (var x in GpContext.Features(a))
            {
                if (x.Value == null) continue;
                double d = fi >= 0 ? Convert.ToDouble(x.Key.Values[fi] is DBNull ? 0 : x.Key.Values[fi]) : dist;
                var g = x.Value.Buffer(d);
                if (!g.IsEmpty) o.Add(g, x.Key);
            }
            return o.T;
        }
    }
}

namespace ESRI.ArcGIS.ConversionTools
{
    using ESRI.ArcGIS.Geoprocessor;

    public class FeatureClassToFeatureClass : GPTool
    {
        public override string ToolName => "FeatureClassToFeatureClass_conversion";
        public object in_features { get; set; }
        public object out_path { get; set; }
        public object out_name { get; set; }
        public object where_clause { get; set; }
        internal override object Run(GpContext c) => Copy.Run(c, in_features, out_path, out_name, where_clause, true);
    }
    public class TableToTable : GPTool
    {
        public override string ToolName => "TableToTable_conversion";
        public object in_rows { get; set; }
        public object out_path { get; set; }
        public object out_name { get; set; }
        public object where_clause { get; set; }
        internal override object Run(GpContext c) => Copy.Run(c, in_rows, out_path, out_name, where_clause, false);
    }
    internal static class Copy
    {
        internal static object Run(GpContext c, object input, object outPath, object outName, object where, bool fc)
        {
            var a = c.Input(input);
            fc = fc && a is GdbFeatureClass;
            var n = Convert.ToString(outName);
            var op = GdbUtil.Norm(Convert.ToString(outPath)).ToLowerInvariant();
            if (!fc && !n.Contains('.') && !op.Contains(".mdb") && !op.Contains(".gdb")) n += ".dbf";
            c.Output(Convert.ToString(outPath), n, out var ws, out var ds, out var name);
            var o = GpContext.Create(ws, ds, name, fc ? ((GdbFeatureClass)a).ShapeType : esriGeometryType.esriGeometryNull, a.Meta.SR, new[] { a }, "NO_FID", false, fc);
            foreach (var x in GpContext.Features(a, Convert.ToString(where))) o.Add(x.Value, x.Key);
            return o.T;
        }
    }
}

namespace ESRI.ArcGIS.DataManagementTools
{
    using ESRI.ArcGIS.Geoprocessor;

    public class CheckGeometry : GPTool
    {
        public override string ToolName => "CheckGeometry_management";
        public object in_features { get; set; }
        public object out_table { get; set; }
        internal override object Run(GpContext c)
        {
            var ins = c.Inputs(in_features);
            c.Output(out_table, out var ws, out var ds, out var name);
            var f = new FieldsClass();
            f.AddField(FieldClass.Make("CLASS", esriFieldType.esriFieldTypeString, 255));
            f.AddField(FieldClass.Make("FEATURE_ID", esriFieldType.esriFieldTypeInteger));
            f.AddField(FieldClass.Make("PROBLEM", esriFieldType.esriFieldTypeString, 255));
            ws.CreateFC(name, f, esriFeatureType.esriFTSimple, null, null, false);
            var t = (GdbTable)ws.OpenTable(name);
            foreach (var a in ins)
            {
                int si = a.ShapeIndex;
                foreach (var r in a.Query(null))
                {
                    string p = Problem(r.Values[si], ((GdbFeatureClass)a).ShapeType);
                    if (p == null) continue;
                    var row = t.CreateNew(false);
                    row.Values[t.FindField("CLASS")] = a.Ws.PathName + "\\" + a.Name;
                    row.Values[t.FindField("FEATURE_ID")] = r.Oid;
                    row.Values[t.FindField("PROBLEM")] = p;
                    t.WriteRow(row, true);
                }
            }
            return t;
        }
        /// <summary>
        /// Only null, empty, two-ring-order, self-intersection and zero-length-line cases are told
        /// apart here, and every other NetTopologySuite validity error is reported as "self
        /// intersections". ArcGIS reports further kinds, such as unclosed rings.
        /// </summary>
        internal static string Problem(object shape, esriGeometryType type)
        {
            var g = GeomIO.Nts(shape);
            if (g == null) return "null geometry";
            if (g.IsEmpty) return "empty parts";
            for (int i = 0; i < g.NumGeometries; i++) if (g.GetGeometryN(i).IsEmpty) return "empty parts";
            if (g.Dimension == Nts.Dimension.Surface)
            {
                foreach (var p in Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN).OfType<Nts.Polygon>())
                    if (p.Shell.NumPoints < 4) return "empty parts";
                var op = new NetTopologySuite.Operation.Valid.IsValidOp(g);
                if (!op.IsValid)
                {
                    var e = op.ValidationError;
                    switch (e.ErrorType)
                    {
                        case NetTopologySuite.Operation.Valid.TopologyValidationErrors.SelfIntersection:
                        case NetTopologySuite.Operation.Valid.TopologyValidationErrors.RingSelfIntersection: return "self intersections";
                        case NetTopologySuite.Operation.Valid.TopologyValidationErrors.NestedShells:
                        case NetTopologySuite.Operation.Valid.TopologyValidationErrors.HoleOutsideShell: return "incorrect ring ordering";
                        default: return "self intersections";
                    }
                }
            }
            if (g.Dimension == Nts.Dimension.Curve)
                for (int i = 0; i < g.NumGeometries; i++) if (g.GetGeometryN(i) is Nts.LineString l && l.Length == 0) return "short segments";
            return null;
        }
    }

    public class RepairGeometry : GPTool
    {
        public override string ToolName => "RepairGeometry_management";
        public object in_features { get; set; }
        internal override object Run(GpContext c)
        {
            var a = c.Input(in_features);
            // The tool has no delete_null parameter, so rows whose geometry is null, empty, or has
            // nothing left of its dimension after repair are always deleted. ArcGIS lets the
            // caller keep null geometries.
            bool del = true;
            int si = a.ShapeIndex; var type = ((GdbFeatureClass)a).ShapeType;
            foreach (var r in a.Query(null))
            {
                if (CheckGeometry.Problem(r.Values[si], type) == null) continue;
                var g = GeomIO.Nts(r.Values[si]);
                if (g == null || g.IsEmpty) { if (del) a.DeleteRowById(r.Oid); continue; }
                if (g.Dimension == Nts.Dimension.Surface) g = NetTopologySuite.Geometries.Utilities.GeometryFixer.Fix(g);
                g = Overlay.Dim(g, Overlay.DimOf(type));
                if (g == null) { if (del) a.DeleteRowById(r.Oid); continue; }
                r.Values[si] = new NetTopologySuite.IO.WKBWriter(NetTopologySuite.IO.ByteOrder.LittleEndian, false, false).Write(g);
                a.WriteRow(r, false);
            }
            return a;
        }
    }

    public class CreatePersonalGDB : GPTool
    {
        public override string ToolName => "CreatePersonalGDB_management";
        public object out_folder_path { get; set; }
        public object out_name { get; set; }
        internal override object Run(GpContext c) => NewDb(new DataSourcesGDB.AccessWorkspaceFactoryClass(), out_folder_path, out_name, ".mdb");
        internal static object NewDb(WorkspaceFactoryBase f, object folder, object name, string ext)
        {
            var n = Convert.ToString(name); if (!n.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) n += ext;
            var p = GdbUtil.Norm(Convert.ToString(folder)) + "/" + n;
            // An existing .mdb file at the target path is deleted whatever OverwriteOutput says,
            // whereas ArcGIS reports that the output already exists unless overwriting is turned
            // on.
            if (File.Exists(p)) File.Delete(p);
            return f.Create(Convert.ToString(folder), n, null, 0);
        }
    }
    public class CreateFileGDB : GPTool
    {
        public override string ToolName => "CreateFileGDB_management";
        public object out_folder_path { get; set; }
        public object out_name { get; set; }
        internal override object Run(GpContext c) => CreatePersonalGDB.NewDb(new DataSourcesGDB.FileGDBWorkspaceFactoryClass(), out_folder_path, out_name, ".gdb");
    }
}

namespace ESRI.ArcGIS.Analyst3DTools
{
    using ESRI.ArcGIS.Geoprocessor;

    public class CreateTin : GPTool
    {
        public override string ToolName => "CreateTin_3d";
        public object out_tin { get; set; }
        public object spatial_reference { get; set; }
        /// <summary>
        /// Both TIN tools throw NotSupportedException, while the 3D Analyst tools build and edit
        /// TIN surfaces.
        /// </summary>
        internal override object Run(GpContext c) => throw new NotSupportedException("TIN surfaces are not available here");
    }
    public class EditTin : GPTool
    {
        public override string ToolName => "EditTin_3d";
        public object in_tin { get; set; }
        public object in_features { get; set; }
        internal override object Run(GpContext c) => throw new NotSupportedException("TIN surfaces are not available here");
    }
}
