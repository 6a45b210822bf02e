// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): conversion between the geometry coclasses and NetTopologySuite, used by the operators.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    public static class NtsBridge
    {
        private static readonly Nts.GeometryFactory factory =
            new NtsGeometryServices(Nts.GeometryOverlay.NG).CreateGeometryFactory();
        public static Nts.GeometryFactory Factory => factory;

        static Nts.Coordinate C(Vtx v) => new Nts.CoordinateZ(v.X, v.Y, v.Z);
        static Nts.Coordinate[] Cs(IEnumerable<Vtx> vs) => vs.Select(C).ToArray();
        static Vtx V(Nts.Coordinate c) => new Vtx(c.X, c.Y, c.Z);
        static List<Vtx> Vs(IEnumerable<Nts.Coordinate> cs) => cs.Select(V).ToList();

        public static Nts.Geometry ToNts(IGeometry g)
        {
            if (g == null) throw new ArgumentNullException(nameof(g));
            switch (g)
            {
                case PointClass p:
                    return p.IsEmpty ? factory.CreatePoint() : factory.CreatePoint(new Nts.CoordinateZ(p.X, p.Y, p.Z));
                case EnvelopeClass e:
                    return e.IsEmpty ? (Nts.Geometry)factory.CreatePolygon() : factory.ToGeometry(new Nts.Envelope(e.XMin, e.XMax, e.YMin, e.YMax));
                case MultipointClass m:
                    return factory.CreateMultiPointFromCoords(Cs(m.Pts));
                case LineClass l:
                    return l.IsEmpty ? factory.CreateLineString() : factory.CreateLineString(Cs(l.AllVertices()));
                case PathClass pa:
                    return Line(pa.Pts) ?? factory.CreateLineString();
                case RingClass r:
                    return Ring(r.Pts) is Nts.LinearRing lr ? factory.CreatePolygon(lr) : factory.CreatePolygon();
                case PolylineClass pl:
                    {
                        var lines = pl.VertexParts.Select(Line).Where(x => x != null).ToArray();
                        return lines.Length == 0 ? factory.CreateLineString() : lines.Length == 1 ? (Nts.Geometry)lines[0] : factory.CreateMultiLineString(lines);
                    }
                case PolygonClass pg:
                    {
                        var polys = new List<Nts.Polygon>();
                        var rings = pg.VertexParts.Select(Ring).ToList();
                        foreach (var (shell, holes) in Nest(rings))
                            polys.Add(factory.CreatePolygon(rings[shell], holes.Select(h => rings[h]).ToArray()));
                        return polys.Count == 0 ? factory.CreatePolygon() : polys.Count == 1 ? (Nts.Geometry)polys[0] : factory.CreateMultiPolygon(polys.ToArray());
                    }
                case GeometryBagClass b:
                    return factory.CreateGeometryCollection(b.Items.Select(ToNts).ToArray());
            }
            throw new NotSupportedException("geometry " + g.GetType().Name);
        }

        static Nts.LineString Line(List<Vtx> p)
        {
            var c = CurveMath.Clean(p);
            if (c.Count == 0) return null;
            if (c.Count == 1) c.Add(c[0]);
            return factory.CreateLineString(Cs(c));
        }

        static Nts.LinearRing Ring(List<Vtx> p)
        {
            var c = CurveMath.Clean(p);
            if (c.Count > 0 && !c[0].SameXY(c[c.Count - 1])) c.Add(c[0]);
            if (c.Count < 4) return null;
            return factory.CreateLinearRing(Cs(c));
        }

        // Groups the rings of a polygon into shells and their holes by nesting (depth parity).
        internal static List<(int shell, List<int> holes)> Nest(List<Nts.LinearRing> rings)
        {
            var idx = Enumerable.Range(0, rings.Count).Where(i => rings[i] != null).ToList();
            var res = new List<(int, List<int>)>();
            if (idx.Count == 1) { res.Add((idx[0], new List<int>())); return res; }
            var polys = rings.Select(r => r == null ? null : factory.CreatePolygon(r)).ToList();
            var area = polys.Select(p => p == null ? 0 : p.Area).ToList();
            idx = idx.OrderByDescending(i => area[i]).ToList();
            var parent = new Dictionary<int, int>(); var depth = new Dictionary<int, int>();
            var placed = new List<int>();
            foreach (int i in idx)
            {
                int best = -1;
                foreach (int j in placed)
                {
                    if (!polys[j].EnvelopeInternal.Covers(polys[i].EnvelopeInternal)) continue;
                    if ((best < 0 || area[j] < area[best]) && polys[j].Covers(rings[i])) best = j;
                }
                parent[i] = best; depth[i] = best < 0 ? 0 : depth[best] + 1; placed.Add(i);
            }
            var map = new Dictionary<int, List<int>>();
            foreach (int i in idx) if (depth[i] % 2 == 0) { var l = new List<int>(); map[i] = l; res.Add((i, l)); }
            foreach (int i in idx) if (depth[i] % 2 == 1) map[parent[i]].Add(i);
            res.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            return res;
        }

        internal static IPoint CentroidOf(GeometryBase g)
        {
            var p = new PointClass { SpatialReference = g.SpatialReference };
            if (!g.IsEmpty) { var c = ToNts(g).Centroid; if (!c.IsEmpty) p.PutCoords(c.X, c.Y); }
            return p;
        }

        internal static bool RingsOriented(PolygonClass pg)
        {
            var parts = pg.VertexParts;
            foreach (var (shell, holes) in Nest(parts.Select(Ring).ToList()))
            {
                if (CurveMath.SignedArea(parts[shell]) > 0) return false;
                if (holes.Any(h => CurveMath.SignedArea(parts[h]) < 0)) return false;
            }
            return true;
        }

        public static IGeometry FromNts(Nts.Geometry g, ISpatialReference sr = null)
        {
            if (g == null) return null;
            switch (g)
            {
                case Nts.Point _: return FromNtsAs(g, esriGeometryType.esriGeometryPoint, sr);
                case Nts.MultiPoint _: return FromNtsAs(g, esriGeometryType.esriGeometryMultipoint, sr);
                case Nts.LineString _:
                case Nts.MultiLineString _: return FromNtsAs(g, esriGeometryType.esriGeometryPolyline, sr);
                case Nts.Polygon _:
                case Nts.MultiPolygon _: return FromNtsAs(g, esriGeometryType.esriGeometryPolygon, sr);
            }
            var bag = new GeometryBagClass { SpatialReference = sr };
            for (int i = 0; i < g.NumGeometries; i++) bag.Items.Add(FromNts(g.GetGeometryN(i), sr));
            return bag;
        }

        static IEnumerable<Nts.Geometry> Atoms(Nts.Geometry g)
        {
            if (g is Nts.GeometryCollection gc) { foreach (var c in gc.Geometries) foreach (var a in Atoms(c)) yield return a; }
            else if (!g.IsEmpty) yield return g;
        }

        // Builds a geometry of the given type from the components of g that have its dimension.
        public static IGeometry FromNtsAs(Nts.Geometry g, esriGeometryType type, ISpatialReference sr)
        {
            var atoms = Atoms(g).ToList();
            bool z = atoms.Any(a => a.Coordinates.Any(c => !double.IsNaN(c.Z)));
            GeometryBase r;
            switch (type)
            {
                case esriGeometryType.esriGeometryPoint:
                    {
                        var p = new PointClass();
                        var c = atoms.OfType<Nts.Point>().FirstOrDefault()?.Coordinate ?? atoms.FirstOrDefault()?.Coordinate;
                        if (c != null) { p.X = c.X; p.Y = c.Y; p.Z = c.Z; }
                        r = p; break;
                    }
                case esriGeometryType.esriGeometryMultipoint:
                    {
                        var m = new MultipointClass();
                        foreach (var a in atoms)
                        {
                            if (a is Nts.Point pt) m.Pts.Add(V(pt.Coordinate));
                            else if (a is Nts.LineString ls) { m.Pts.Add(V(ls.StartPoint.Coordinate)); m.Pts.Add(V(ls.EndPoint.Coordinate)); }
                        }
                        m.Pts = m.Pts.GroupBy(v => (v.X, v.Y)).Select(x => x.First()).ToList();
                        r = m; break;
                    }
                case esriGeometryType.esriGeometryPolyline:
                case esriGeometryType.esriGeometryPath:
                case esriGeometryType.esriGeometryLine:
                    {
                        var pl = new PolylineClass();
                        var lines = atoms.OfType<Nts.LineString>().ToList();
                        if (lines.Count > 1)
                        {
                            var merger = new NetTopologySuite.Operation.Linemerge.LineMerger();
                            merger.Add(lines);
                            lines = merger.GetMergedLineStrings().OfType<Nts.LineString>().ToList();
                        }
                        pl.SetParts(lines.Select(l => Vs(l.Coordinates)));
                        r = pl; break;
                    }
                case esriGeometryType.esriGeometryPolygon:
                case esriGeometryType.esriGeometryRing:
                case esriGeometryType.esriGeometryEnvelope:
                    {
                        var pg = new PolygonClass();
                        var parts = new List<List<Vtx>>();
                        foreach (var poly in atoms.OfType<Nts.Polygon>())
                        {
                            parts.Add(Oriented(poly.Shell, false));
                            foreach (var h in poly.Holes) parts.Add(Oriented(h, true));
                        }
                        pg.SetParts(parts);
                        r = pg; break;
                    }
                case esriGeometryType.esriGeometryBag:
                    return FromNts(g, sr) is GeometryBagClass b ? b : new GeometryBagClass { Items = { FromNts(g, sr) }, SpatialReference = sr };
                default:
                    return FromNts(g, sr);
            }
            r.SpatialReference = sr; r.ZAware = z;
            return r;
        }

        static List<Vtx> Oriented(Nts.LineString ring, bool ccw)
        {
            var v = Vs(ring.Coordinates);
            if ((CurveMath.SignedArea(v) > 0) != ccw) v.Reverse();
            return v;
        }

        internal static Nts.Geometry Op(IGeometry a, IGeometry b, Func<Nts.Geometry, Nts.Geometry, Nts.Geometry> f)
        {
            var ga = ToNts(a); var gb = ToNts(b);
            try { return f(ga, gb); }
            catch (Nts.TopologyException)
            {
                return f(Nts.Utilities.GeometryFixer.Fix(ga), Nts.Utilities.GeometryFixer.Fix(gb));
            }
        }

        internal static bool Rel(IGeometry a, IGeometry b, Func<Nts.Geometry, Nts.Geometry, bool> f)
        {
            if (a == null || b == null || a.IsEmpty || b.IsEmpty) return false;
            if (a is GeometryBase ga && b is GeometryBase gb && !ga.Bounds().Intersects(gb.Bounds())) return false;
            return f(ToNts(a), ToNts(b));
        }

        /// <summary>
        /// Unlike ArcObjects, the centroid and surface part types get no handling of their own. On
        /// a curve they fall to the nearest point on a segment, so a query point inside a polygon
        /// but farther than the radius from every edge is not a hit.
        /// </summary>
        internal static bool HitTest(GeometryBase g, IPoint q, double radius, esriGeometryHitPartType part, IPoint hit,
            ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool right)
        {
            IList<List<Vtx>> parts = g is CurveBase cb ? cb.VertexParts : new List<List<Vtx>> { g.AllVertices().ToList() };
            double best = double.MaxValue; int bp = -1, bs = -1; Vtx bv = default; bool br = false;
            for (int pi = 0; pi < parts.Count; pi++)
            {
                var p = parts[pi];
                if (part == esriGeometryHitPartType.esriGeometryPartVertex || part == esriGeometryHitPartType.esriGeometryPartEndpoint || !(g is CurveBase))
                {
                    for (int i = 0; i < p.Count; i++)
                    {
                        if (part == esriGeometryHitPartType.esriGeometryPartEndpoint && i != 0 && i != p.Count - 1) continue;
                        double d = Math.Sqrt((p[i].X - q.X) * (p[i].X - q.X) + (p[i].Y - q.Y) * (p[i].Y - q.Y));
                        if (d < best) { best = d; bp = pi; bs = i; bv = p[i]; }
                    }
                }
                else if (part == esriGeometryHitPartType.esriGeometryPartMidpoint)
                {
                    for (int i = 1; i < p.Count; i++)
                    {
                        var m = new Vtx((p[i - 1].X + p[i].X) / 2, (p[i - 1].Y + p[i].Y) / 2);
                        double d = Math.Sqrt((m.X - q.X) * (m.X - q.X) + (m.Y - q.Y) * (m.Y - q.Y));
                        if (d < best) { best = d; bp = pi; bs = i - 1; bv = m; }
                    }
                }
                else
                {
                    for (int i = 1; i < p.Count; i++)
                    {
                        var one = new List<List<Vtx>> { new List<Vtx> { p[i - 1], p[i] } };
                        var n = CurveMath.Nearest(one, q.X, q.Y, esriSegmentExtension.esriNoExtension, out _, out double d, out bool r);
                        if (d < best) { best = d; bp = pi; bs = i - 1; bv = n; br = r; }
                    }
                }
            }
            if (bp < 0 || best > radius) return false;
            if (hit != null) hit.PutCoords(bv.X, bv.Y);
            hitDistance = best; hitPartIndex = bp; hitSegmentIndex = bs; right = br;
            return true;
        }

    }
}
