// Stand-in for ArcObjects (ESRI.ArcGIS.Geodatabase): geodatabase topology, its rules validated with NetTopologySuite predicates.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.Index.Strtree;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Keeps each topology as one row of a GDB_Topologies table holding its member class names and
    /// its rules, each rule serialized by Ser and read back by De. Validation loads every feature
    /// of a rule's classes as NetTopologySuite geometries and runs the rule's predicates in
    /// TopologyCheck. The error features this produces are cached per workspace path and topology
    /// name in a static dictionary. Changing the classes or rules, creating the topology or
    /// deleting it drops that cache entry, and reading errors with no entry runs a new validation.
    /// </summary>
    public class TopologyRuleClass : ITopologyRule
    {
        public esriTopologyRuleType TopologyRuleType { get; set; }
        public string Name { get; set; } = "";
        public int OriginClassID { get; set; }
        public int OriginSubtype { get; set; }
        public bool AllOriginSubtypes { get; set; } = true;
        public int DestinationClassID { get; set; }
        public int DestinationSubtype { get; set; }
        public bool AllDestinationSubtypes { get; set; } = true;
        public int ID { get; internal set; }
        internal bool Same(ITopologyRule r) => r != null && r.TopologyRuleType == TopologyRuleType && r.OriginClassID == OriginClassID && (r.DestinationClassID == DestinationClassID || !HasDest(TopologyRuleType));
        internal static bool HasDest(esriTopologyRuleType t)
        {
            switch (t)
            {
                case esriTopologyRuleType.esriTRTAreaNoGaps: case esriTopologyRuleType.esriTRTAreaNoOverlap: case esriTopologyRuleType.esriTRTLineNoOverlap:
                case esriTopologyRuleType.esriTRTLineNoIntersection: case esriTopologyRuleType.esriTRTLineNoDangles: case esriTopologyRuleType.esriTRTLineNoPseudos:
                case esriTopologyRuleType.esriTRTLineNoSelfOverlap: case esriTopologyRuleType.esriTRTLineNoSelfIntersect: case esriTopologyRuleType.esriTRTLineNoIntersectOrInteriorTouch:
                case esriTopologyRuleType.esriTRTLineNoMultipart: case esriTopologyRuleType.esriTRTFeatureMustBeSinglePart: case esriTopologyRuleType.esriTRTFeatureLargerThanClusterTolerance:
                    return false;
            }
            return true;
        }
        internal string Ser() => string.Join("|", (int)TopologyRuleType, OriginClassID, OriginSubtype, AllOriginSubtypes ? 1 : 0, DestinationClassID, DestinationSubtype, AllDestinationSubtypes ? 1 : 0, ID, (Name ?? "").Replace("|", " ").Replace(";", " "));
        internal static TopologyRuleClass De(string s)
        {
            var a = s.Split('|');
            return new TopologyRuleClass
            {
                TopologyRuleType = (esriTopologyRuleType)int.Parse(a[0]), OriginClassID = int.Parse(a[1]), OriginSubtype = int.Parse(a[2]), AllOriginSubtypes = a[3] == "1",
                DestinationClassID = int.Parse(a[4]), DestinationSubtype = int.Parse(a[5]), AllDestinationSubtypes = a[6] == "1", ID = int.Parse(a[7]), Name = a.Length > 8 ? a[8] : ""
            };
        }
    }

    internal class RuleEnum : IEnumRule
    {
        readonly List<IRule> l; int i;
        public RuleEnum(IEnumerable<IRule> r) { l = r.ToList(); }
        public IRule Next() => i < l.Count ? l[i++] : null;
        public void Reset() { i = 0; }
    }
    internal class TopoErrorEnum : IEnumTopologyErrorFeature
    {
        readonly List<TopologyErrorFeature> l; int i;
        public TopoErrorEnum(IEnumerable<TopologyErrorFeature> r) { l = r.ToList(); }
        public ITopologyErrorFeature Next() => i < l.Count ? l[i++] : null;
    }

    public class TopologyErrorFeature : ITopologyErrorFeature, IFeature
    {
        internal Nts.Geometry Geom; internal ISpatialReference SR; internal int Id; internal TopologyRuleClass Rule;
        public int OriginClassID { get; internal set; }
        public int OriginOID { get; internal set; }
        public int DestinationClassID { get; internal set; }
        public int DestinationOID { get; internal set; }
        public esriTopologyRuleType TopologyRuleType { get; internal set; }
        public esriGeometryType ShapeType => Geom.Dimension == Nts.Dimension.Point ? esriGeometryType.esriGeometryPoint : Geom.Dimension == Nts.Dimension.Curve ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryPolygon;
        public IGeometry Shape { get => GeomIO.FromNts(Geom, ShapeType, SR); set { } }
        public IGeometry ShapeCopy => Shape;
        public IEnvelope Extent => Shape.Envelope;
        public esriFeatureType FeatureType => esriFeatureType.esriFTSimple;
        static FieldsClass fields;
        public IFields Fields
        {
            get
            {
                if (fields == null)
                {
                    var f = new FieldsClass();
                    foreach (var n in new[] { "OBJECTID", "OriginClassID", "OriginOID", "DestClassID", "DestOID", "RuleType", "RuleID", "IsException" }) f.AddField(FieldClass.Make(n, n == "OBJECTID" ? esriFieldType.esriFieldTypeOID : esriFieldType.esriFieldTypeInteger));
                    var g = FieldClass.Make("Shape", esriFieldType.esriFieldTypeGeometry); f.AddField(g);
                    fields = f;
                }
                return fields;
            }
        }
        public object get_Value(int index)
        {
            switch (index)
            {
                case 0: return Id; case 1: return OriginClassID; case 2: return OriginOID; case 3: return DestinationClassID; case 4: return DestinationOID;
                case 5: return (int)TopologyRuleType; case 6: return 0; case 7: return 0; default: return Shape;
            }
        }
        public void set_Value(int index, object value) { }
        public RowValues Value => new RowValues(this);
        public bool HasOID => true;
        public int OID => Id;
        public ITable Table => null;
        public IObjectClass Class => null;
        public void Store() { }
        public void Delete() { }
    }

    public class GdbTopology : ITopology, ITopologyRuleContainer, IErrorFeatureContainer, IDataset, IFeatureClassContainer, IGeoDataset
    {
        internal readonly GdbWorkspace Ws; readonly string name;
        /// <summary>
        /// Error features live only in this in-process dictionary and are lost when the process
        /// ends, unlike ArcGIS, which stores topology errors in the geodatabase.
        /// </summary>
        static readonly Dictionary<string, List<TopologyErrorFeature>> results = new Dictionary<string, List<TopologyErrorFeature>>();
        GdbTopology(GdbWorkspace ws, string n) { Ws = ws; name = n; }
        string Key => Ws.Path.ToLowerInvariant() + "|" + name.ToLowerInvariant();
        internal static GdbTopology Create(GdbFeatureDataset ds, string n, double tol)
        {
            var ws = ds.Ws;
            if (Convert.ToInt32(ws.Scalar("SELECT count(*) FROM GDB_Topologies WHERE Name=@p0", n)) > 0) throw GdbUtil.Err("Topology already exists: " + n);
            ws.Exec("INSERT INTO GDB_Topologies VALUES (@p0,@p1,@p2,'','')", n, ds.Name, tol);
            var t = new GdbTopology(ws, n);
            lock (results) results.Remove(t.Key);
            return t;
        }
        internal static GdbTopology Open(GdbWorkspace ws, string n) => new GdbTopology(ws, n);
        object[] Row() => Ws.Rows("SELECT Dataset, Tolerance, Classes, Rules FROM GDB_Topologies WHERE Name=@p0", name).FirstOrDefault() ?? throw GdbUtil.Err("Topology not found: " + name);
        List<string> ClassNames() => ((Row()[2] as string) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        List<TopologyRuleClass> RuleList() => ((Row()[3] as string) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(TopologyRuleClass.De).ToList();
        void SaveRules(List<TopologyRuleClass> l) { Ws.Exec("UPDATE GDB_Topologies SET Rules=@p1 WHERE Name=@p0", name, string.Join(";", l.Select(r => r.Ser()))); Dirty(); }
        void Dirty() { lock (results) results.Remove(Key); }

        public IFeatureDataset FeatureDataset => new GdbFeatureDataset(Ws, (string)Row()[0]);
        /// <summary>
        /// The weight, xyRank, zRank and eventNotificationOnValidate arguments are ignored in this
        /// stub, while ArcGIS uses the ranks during validation to decide which features' vertices
        /// move.
        /// </summary>
        public void AddClass(IClass classToAdd, double weight, int xyRank, int zRank, bool eventNotificationOnValidate)
        {
            var n = ((IDataset)classToAdd).Name; var l = ClassNames();
            if (!l.Contains(n, StringComparer.OrdinalIgnoreCase)) l.Add(n);
            Ws.Exec("UPDATE GDB_Topologies SET Classes=@p1 WHERE Name=@p0", name, string.Join(";", l)); Dirty();
        }
        /// <summary>
        /// Gives an empty polygon whenever cached results exist and the whole location otherwise,
        /// unlike ArcGIS, which tracks dirty areas created by edits. Feature edits never clear the
        /// cache here, so edits made after validation show no dirty area.
        /// </summary>
        public IPolygon get_DirtyArea(IPolygon location) { lock (results) return results.ContainsKey(Key) ? new PolygonClass() : location; }

        List<GdbFeatureClass> FCs() => ClassNames().Select(n => { try { return (GdbFeatureClass)Ws.OpenFeatureClass(n); } catch { return null; } }).Where(x => x != null).ToList();
        public int ClassCount => FCs().Count;
        public IEnumFeatureClass Classes => new FeatureClassEnum(FCs().Cast<IFeatureClass>().ToList());
        public IFeatureClass get_Class(int index) => FCs()[index];
        public IFeatureClass get_ClassByID(int classID) => FCs().FirstOrDefault(f => f.ObjectClassID == classID);
        public IFeatureClass get_ClassByName(string n) => FCs().FirstOrDefault(f => string.Equals(f.Name, n, StringComparison.OrdinalIgnoreCase));

        // rules
        public void AddRule(ITopologyRule rule)
        {
            var l = RuleList();
            var r = new TopologyRuleClass
            {
                TopologyRuleType = rule.TopologyRuleType, Name = rule.Name, OriginClassID = rule.OriginClassID, OriginSubtype = rule.OriginSubtype, AllOriginSubtypes = rule.AllOriginSubtypes,
                DestinationClassID = rule.DestinationClassID, DestinationSubtype = rule.DestinationSubtype, AllDestinationSubtypes = rule.AllDestinationSubtypes, ID = l.Count + 1
            };
            if (!TopologyRuleClass.HasDest(r.TopologyRuleType)) r.DestinationClassID = r.OriginClassID;
            if (rule is TopologyRuleClass rc) { rc.ID = r.ID; if (!TopologyRuleClass.HasDest(rc.TopologyRuleType)) rc.DestinationClassID = rc.OriginClassID; }
            l.Add(r); SaveRules(l);
        }
        public void DeleteRule(ITopologyRule rule) { var l = RuleList(); l.RemoveAll(x => x.Same(rule)); SaveRules(l); }
        public bool get_CanAddRule(ITopologyRule rule) => !RuleList().Any(x => x.Same(rule));
        public IEnumRule Rules => new RuleEnum(RuleList());

        // validation
        public IEnvelope ValidateTopology(IEnvelope areaToValidate)
        {
            // The area argument does not limit the work in this stub: every rule runs over all
            // features of its classes, and the envelope is returned unchanged. ArcGIS validates
            // only inside the given area and moves vertices that lie within the cluster tolerance,
            // but this code never changes feature geometries.
            var errs = new List<TopologyErrorFeature>();
            var fcs = FCs();
            double tol = Math.Max(Convert.ToDouble(Row()[1]), 1e-9);
            // Subtype settings are stored in each rule but never consulted here, so all features
            // of a class are checked, unlike ArcGIS, which limits a rule to its chosen subtypes.
            foreach (var r in RuleList())
            {
                var o = fcs.FirstOrDefault(f => f.ObjectClassID == r.OriginClassID);
                var d = fcs.FirstOrDefault(f => f.ObjectClassID == r.DestinationClassID) ?? o;
                if (o == null) continue;
                int before = errs.Count;
                bool hasDest = TopologyRuleClass.HasDest(r.TopologyRuleType);
                TopologyCheck.Run(r, Load(o), Load(d), tol, (g, oo, dd, reverse) => errs.Add(new TopologyErrorFeature
                {
                    Geom = g, SR = o.Meta.SR, Rule = r, TopologyRuleType = r.TopologyRuleType, Id = errs.Count + 1, OriginOID = oo, DestinationOID = dd,
                    OriginClassID = reverse ? r.DestinationClassID : r.OriginClassID,
                    DestinationClassID = reverse ? r.OriginClassID : hasDest ? (dd == 0 ? 0 : r.DestinationClassID) : (dd == 0 ? 0 : r.OriginClassID)
                }));
            }
            lock (results) results[Key] = errs;
            return areaToValidate;
        }
        static List<KeyValuePair<int, Nts.Geometry>> Load(GdbFeatureClass fc)
        {
            var l = new List<KeyValuePair<int, Nts.Geometry>>();
            if (fc == null) return l;
            int si = fc.ShapeIndex;
            foreach (var r in fc.Query(null)) { var g = GeomIO.Nts(r.Values[si]); if (g != null && !g.IsEmpty) l.Add(new KeyValuePair<int, Nts.Geometry>(r.Oid, g)); }
            return l;
        }
        List<TopologyErrorFeature> Errors()
        {
            lock (results) if (results.TryGetValue(Key, out var l)) return l;
            // Reading errors before any validation runs a full validation in this stub, while
            // ArcGIS returns only the errors that a previous validation stored.
            ValidateTopology(null);
            lock (results) return results[Key];
        }
        public IEnumTopologyErrorFeature get_ErrorFeatures(ISpatialReference spatialReference, ITopologyRule rule, IEnvelope extent, bool errors, bool exceptions)
        {
            // The spatialReference argument is ignored and exceptions are never returned, so
            // IsException is always 0. ArcGIS projects the errors into the given reference and can
            // return rule exceptions.
            if (!errors) return new TopoErrorEnum(new TopologyErrorFeature[0]);
            return new TopoErrorEnum(Errors().Where(e => rule == null || (e.Rule.TopologyRuleType == rule.TopologyRuleType && (rule.OriginClassID == 0 || e.Rule.OriginClassID == rule.OriginClassID)
                && (!TopologyRuleClass.HasDest(rule.TopologyRuleType) || rule.DestinationClassID == 0 || e.Rule.DestinationClassID == rule.DestinationClassID))).Where(e => InExtent(e, extent)));
        }
        static bool InExtent(TopologyErrorFeature e, IEnvelope ext)
        {
            if (ext == null || ext.IsEmpty) return true;
            return new Nts.Envelope(ext.XMin, ext.XMax, ext.YMin, ext.YMax).Intersects(e.Geom.EnvelopeInternal);
        }

        // IDataset / IGeoDataset
        public string Name => name;
        public string BrowseName { get => name; set { } }
        public string Category => "Topology";
        public esriDatasetType Type => esriDatasetType.esriDTTopology;
        public IWorkspace Workspace => Ws;
        public IName FullName => new GdbDatasetName(Ws, name, esriDatasetType.esriDTTopology, (string)Row()[0]);
        public IEnumDataset Subsets => new DatasetEnum(FCs().Cast<IDataset>().ToList());
        public bool CanDelete() => true;
        public void Delete() { Ws.Exec("DELETE FROM GDB_Topologies WHERE Name=@p0", name); Dirty(); }
        public ISpatialReference SpatialReference => FeatureDataset is IGeoDataset g ? g.SpatialReference : null;
        public IEnvelope Extent => ((IGeoDataset)FeatureDataset).Extent;
    }

    // The topology rules, computed on NetTopologySuite geometries.
    internal static class TopologyCheck
    {
        internal delegate void Report(Nts.Geometry g, int originOid, int destOid, bool reverse);
        static Nts.GeometryFactory F => NtsBridge.Factory;

        static STRtree<int> Index(List<KeyValuePair<int, Nts.Geometry>> l)
        {
            var t = new STRtree<int>();
            for (int i = 0; i < l.Count; i++) t.Insert(l[i].Value.EnvelopeInternal, i);
            if (l.Count > 0) t.Build();
            return t;
        }
        static IEnumerable<int> Near(STRtree<int> t, Nts.Geometry g, double tol)
        {
            var e = new Nts.Envelope(g.EnvelopeInternal); e.ExpandBy(tol);
            return t.Query(e);
        }
        static Nts.Geometry Boundary(Nts.Geometry g) => g.Dimension == Nts.Dimension.Surface ? g.Boundary : g;
        static IEnumerable<Nts.Geometry> Parts(Nts.Geometry g) => Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN);
        static IEnumerable<Nts.Geometry> ByDim(Nts.Geometry g, Nts.Dimension d)
        {
            foreach (var p in Parts(g)) { if (p is Nts.GeometryCollection gc && !(p is Nts.MultiPoint || p is Nts.MultiLineString || p is Nts.MultiPolygon)) { foreach (var x in ByDim(gc, d)) yield return x; } else if (p.Dimension == d && !p.IsEmpty) yield return p; }
        }
        static Nts.Geometry Merge(IEnumerable<Nts.Geometry> gs) { var l = gs.ToList(); return l.Count == 0 ? null : l.Count == 1 ? l[0] : NetTopologySuite.Operation.Union.UnaryUnionOp.Union(l); }
        static Nts.Geometry Safe(Nts.Geometry g) => g.Dimension == Nts.Dimension.Surface && !g.IsValid ? g.Buffer(0) : g;
        static IEnumerable<Nts.Coordinate> Ends(Nts.Geometry g)
        {
            foreach (var p in Parts(g)) if (p is Nts.LineString l && l.NumPoints > 0 && !l.IsClosed) { yield return l.StartPoint.Coordinate; yield return l.EndPoint.Coordinate; }
        }
        static bool IsEnd(Nts.Geometry line, Nts.Coordinate c, double tol)
        {
            foreach (var p in Parts(line)) if (p is Nts.LineString l && l.NumPoints > 0 && (l.StartPoint.Coordinate.Distance(c) <= tol || l.EndPoint.Coordinate.Distance(c) <= tol)) return true;
            return false;
        }

        internal static void Run(TopologyRuleClass r, List<KeyValuePair<int, Nts.Geometry>> O, List<KeyValuePair<int, Nts.Geometry>> D, double tol, Report add)
        {
            var di = Index(D);
            double minArea = tol * tol;
            // Rule types without a case below report no errors in this stub, for example
            // esriTRTFeatureLargerThanClusterTolerance. ArcGIS checks that rule and puts it in
            // every topology automatically, but neither Create nor AddRule adds it here.
            switch (r.TopologyRuleType)
            {
                case esriTopologyRuleType.esriTRTAreaNoOverlap:
                case esriTopologyRuleType.esriTRTLineNoOverlap:
                case esriTopologyRuleType.esriTRTLineNoIntersection:
                case esriTopologyRuleType.esriTRTLineNoIntersectOrInteriorTouch:
                    {
                        var oi = Index(O);
                        for (int i = 0; i < O.Count; i++)
                            foreach (var j in Near(oi, O[i].Value, tol))
                            {
                                if (j <= i) continue;
                                Nts.Geometry a = Safe(O[i].Value), b = Safe(O[j].Value);
                                if (!a.Intersects(b)) continue;
                                var x = a.Intersection(b);
                                if (r.TopologyRuleType == esriTopologyRuleType.esriTRTAreaNoOverlap)
                                { var s = Merge(ByDim(x, Nts.Dimension.Surface)); if (s != null && s.Area > minArea) add(s, O[i].Key, O[j].Key, false); continue; }
                                var ln = Merge(ByDim(x, Nts.Dimension.Curve));
                                if (ln != null && ln.Length > tol) add(ln, O[i].Key, O[j].Key, false);
                                if (r.TopologyRuleType == esriTopologyRuleType.esriTRTLineNoOverlap) continue;
                                foreach (var p in ByDim(x, Nts.Dimension.Point).SelectMany(Parts))
                                {
                                    var c = p.Coordinate;
                                    if (ln != null && ln.Distance(p) <= tol) continue;
                                    bool ea = IsEnd(a, c, tol), eb = IsEnd(b, c, tol);
                                    bool ok = r.TopologyRuleType == esriTopologyRuleType.esriTRTLineNoIntersection ? (ea || eb) : (ea && eb);
                                    if (!ok) add(p, O[i].Key, O[j].Key, false);
                                }
                            }
                        break;
                    }
                case esriTopologyRuleType.esriTRTAreaNoGaps:
                    {
                        var u = Merge(O.Select(x => Safe(x.Value)));
                        if (u == null) break;
                        foreach (var p in Parts(u).OfType<Nts.Polygon>())
                        {
                            add(F.CreateLineString(p.ExteriorRing.Coordinates), 0, 0, false);
                            foreach (var h in p.InteriorRings) add(F.CreateLineString(h.Coordinates), 0, 0, false);
                        }
                        break;
                    }
                case esriTopologyRuleType.esriTRTAreaNoOverlapArea:
                case esriTopologyRuleType.esriTRTLineNoOverlapLine:
                    foreach (var o in O)
                        foreach (var j in Near(di, o.Value, tol))
                        {
                            Nts.Geometry a = Safe(o.Value), b = Safe(D[j].Value);
                            if (!a.Intersects(b)) continue;
                            var x = a.Intersection(b);
                            var s = Merge(ByDim(x, a.Dimension == Nts.Dimension.Surface ? Nts.Dimension.Surface : Nts.Dimension.Curve));
                            if (s != null && (s.Dimension == Nts.Dimension.Surface ? s.Area > minArea : s.Length > tol)) add(s, o.Key, D[j].Key, false);
                        }
                    break;
                case esriTopologyRuleType.esriTRTAreaCoveredByAreaClass:
                case esriTopologyRuleType.esriTRTAreaCoveredByArea:
                case esriTopologyRuleType.esriTRTAreaAreaCoverEachOther:
                    Uncovered(O, D, di, tol, add, false);
                    if (r.TopologyRuleType == esriTopologyRuleType.esriTRTAreaAreaCoverEachOther) Uncovered(D, O, Index(O), tol, add, true);
                    break;
                case esriTopologyRuleType.esriTRTAreaBoundaryCoveredByLine:
                case esriTopologyRuleType.esriTRTAreaBoundaryCoveredByAreaBoundary:
                case esriTopologyRuleType.esriTRTLineCoveredByLineClass:
                case esriTopologyRuleType.esriTRTLineCoveredByAreaBoundary:
                    foreach (var o in O)
                    {
                        var line = Boundary(o.Value);
                        var cover = Merge(Near(di, o.Value, tol).Select(j => Boundary(D[j].Value)));
                        var rest = cover == null ? line : line.Difference(cover.Buffer(tol));
                        var s = Merge(ByDim(rest, Nts.Dimension.Curve));
                        if (s != null && s.Length > tol) add(s, o.Key, 0, false);
                    }
                    break;
                case esriTopologyRuleType.esriTRTAreaContainPoint:
                case esriTopologyRuleType.esriTRTAreaContainOnePoint:
                    foreach (var o in O)
                    {
                        var a = Safe(o.Value);
                        int n = Near(di, o.Value, 0).Count(j => a.Covers(D[j].Value));
                        if (n == 0 || (n > 1 && r.TopologyRuleType == esriTopologyRuleType.esriTRTAreaContainOnePoint)) add(o.Value, o.Key, 0, false);
                    }
                    break;
                case esriTopologyRuleType.esriTRTPointCoveredByLine:
                case esriTopologyRuleType.esriTRTPointCoveredByAreaBoundary:
                case esriTopologyRuleType.esriTRTPointCoveredByLineEndpoint:
                case esriTopologyRuleType.esriTRTPointProperlyInsideArea:
                case esriTopologyRuleType.esriTRTPointCoveredByAreaClass:
                    foreach (var o in O)
                        foreach (var p in Parts(o.Value))
                        {
                            bool ok = Near(di, p, tol).Any(j =>
                            {
                                var d = D[j].Value;
                                switch (r.TopologyRuleType)
                                {
                                    case esriTopologyRuleType.esriTRTPointCoveredByLineEndpoint: return Ends(d).Any(c => c.Distance(p.Coordinate) <= tol);
                                    case esriTopologyRuleType.esriTRTPointProperlyInsideArea: return Safe(d).Contains(p) && d.Boundary.Distance(p) > tol;
                                    case esriTopologyRuleType.esriTRTPointCoveredByAreaClass: return Safe(d).Covers(p) || d.Distance(p) <= tol;
                                    default: return Boundary(d).Distance(p) <= tol;
                                }
                            });
                            if (!ok) add(p, o.Key, 0, false);
                        }
                    break;
                case esriTopologyRuleType.esriTRTLineEndpointCoveredByPoint:
                    foreach (var o in O)
                        foreach (var c in Ends(o.Value))
                        {
                            var p = F.CreatePoint(c);
                            if (!Near(di, p, tol).Any(j => D[j].Value.Distance(p) <= tol)) add(p, o.Key, 0, false);
                        }
                    break;
                case esriTopologyRuleType.esriTRTLineNoDangles:
                case esriTopologyRuleType.esriTRTLineNoPseudos:
                    {
                        var oi = Index(O);
                        var ends = new List<KeyValuePair<int, Nts.Coordinate>>();
                        for (int i = 0; i < O.Count; i++) foreach (var c in Ends(O[i].Value)) ends.Add(new KeyValuePair<int, Nts.Coordinate>(i, c));
                        var done = new List<Nts.Coordinate>();
                        foreach (var e in ends)
                        {
                            var p = F.CreatePoint(e.Value);
                            if (r.TopologyRuleType == esriTopologyRuleType.esriTRTLineNoDangles)
                            {
                                bool touched = Near(oi, p, tol).Any(j => j != e.Key && O[j].Value.Distance(p) <= tol)
                                    || ends.Count(x => x.Key == e.Key && x.Value.Distance(e.Value) <= tol) > 1
                                    || SelfTouch(O[e.Key].Value, e.Value, tol);
                                if (!touched) add(p, O[e.Key].Key, 0, false);
                            }
                            else
                            {
                                if (done.Any(c => c.Distance(e.Value) <= tol)) continue;
                                var at = ends.Where(x => x.Value.Distance(e.Value) <= tol).ToList();
                                if (at.Count != 2) continue;
                                bool other = Near(oi, p, tol).Any(j => at.All(x => x.Key != j) && O[j].Value.Distance(p) <= tol);
                                if (other || SelfTouch(O[at[0].Key].Value, e.Value, tol) && at[0].Key != at[1].Key) continue;
                                done.Add(e.Value);
                                add(p, O[at[0].Key].Key, O[at[1].Key].Key, false);
                            }
                        }
                        break;
                    }
                case esriTopologyRuleType.esriTRTLineNoMultipart:
                case esriTopologyRuleType.esriTRTFeatureMustBeSinglePart:
                    foreach (var o in O) if (o.Value.NumGeometries > 1) add(o.Value, o.Key, 0, false);
                    break;
                case esriTopologyRuleType.esriTRTLineNoSelfIntersect:
                    foreach (var o in O)
                        foreach (var part in Parts(o.Value))
                        {
                            var op = new NetTopologySuite.Operation.Valid.IsSimpleOp(part) { FindAllLocations = true };
                            if (op.IsSimple()) continue;
                            foreach (var c in op.NonSimpleLocations) add(F.CreatePoint(c), o.Key, 0, false);
                        }
                    break;
                case esriTopologyRuleType.esriTRTLineNoSelfOverlap:
                    foreach (var o in O)
                        foreach (var part in Parts(o.Value).OfType<Nts.LineString>())
                        {
                            var segs = new List<Nts.LineSegment>();
                            for (int i = 1; i < part.NumPoints; i++) segs.Add(new Nts.LineSegment(part.GetCoordinateN(i - 1), part.GetCoordinateN(i)));
                            var overlaps = new List<Nts.Geometry>();
                            for (int i = 0; i < segs.Count; i++)
                                for (int j = i + 1; j < segs.Count; j++)
                                {
                                    var a = segs[i]; var b = segs[j];
                                    if (a.Distance(b) > tol) continue;
                                    if (a.Distance(b.P0) <= tol && a.Distance(b.P1) <= tol) overlaps.Add(b.ToGeometry(F));
                                    else if (b.Distance(a.P0) <= tol && b.Distance(a.P1) <= tol) overlaps.Add(a.ToGeometry(F));
                                    else
                                    {
                                        var g = a.ToGeometry(F).Buffer(tol).Intersection(b.ToGeometry(F));
                                        if (g.Length > tol * 2 && Math.Abs(a.Angle - b.Angle) % Math.PI < 1e-6) overlaps.Add(g);
                                    }
                                }
                            var m = Merge(overlaps);
                            if (m != null && m.Length > tol) add(m, o.Key, 0, false);
                        }
                    break;
            }
        }
        static bool SelfTouch(Nts.Geometry g, Nts.Coordinate c, double tol)
        {
            // an endpoint lying on another vertex or segment of its own line (not its own end segment)
            foreach (var p in Parts(g).OfType<Nts.LineString>())
            {
                var cs = p.Coordinates;
                for (int i = 1; i < cs.Length; i++)
                {
                    var s = new Nts.LineSegment(cs[i - 1], cs[i]);
                    bool adj = s.P0.Distance(c) <= tol || s.P1.Distance(c) <= tol;
                    if (!adj && s.Distance(c) <= tol) return true;
                }
            }
            return false;
        }
        static void Uncovered(List<KeyValuePair<int, Nts.Geometry>> O, List<KeyValuePair<int, Nts.Geometry>> D, STRtree<int> di, double tol, Report add, bool reverse)
        {
            foreach (var o in O)
            {
                var a = Safe(o.Value);
                var cover = Merge(Near(di, a, tol).Select(j => Safe(D[j].Value)));
                var rest = cover == null ? a : a.Difference(cover);
                var s = Merge(ByDim(rest, Nts.Dimension.Surface));
                if (s != null && s.Area > tol * tol && s.Area > a.Area * 1e-9) add(s, o.Key, 0, reverse);
            }
        }
    }
}
