// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): paths, rings, polylines, polygons and the line segment.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.Geometry
{
    [ComImport, Guid("19B4F6B1-A6C5-11D0-A987-0000F8774B5F"), CoClass(typeof(PolylineClass))]
    public interface Polyline : IPolyline, IPointCollection, ISegmentCollection, IGeometryCollection { }

    internal static class CurveMath
    {
        public static double SegLen(Vtx a, Vtx b) => Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
        public static double Length(IEnumerable<List<Vtx>> parts) => parts.Sum(p => { double l = 0; for (int i = 1; i < p.Count; i++) l += SegLen(p[i - 1], p[i]); return l; });

        static Vtx Lerp(Vtx a, Vtx b, double t) => new Vtx(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t,
            a.Z + (b.Z - a.Z) * t, a.M + (b.M - a.M) * t);

        // point and direction at a distance along the whole curve; extends beyond the ends when asked
        public static Vtx PointAt(IList<List<Vtx>> parts, double d, esriSegmentExtension ext, out double dx, out double dy)
        {
            var segs = Segments(parts).ToList();
            dx = 1; dy = 0;
            if (segs.Count == 0) { var only = parts.FirstOrDefault(p => p.Count > 0); return only == null ? new Vtx(double.NaN, double.NaN) : only[0]; }
            double total = segs.Sum(s => SegLen(s.a, s.b));
            if (d < 0 && ((int)ext & 3) == 0) d = 0;
            if (d > total && ((int)ext & 12) == 0) d = total;
            double run = 0;
            for (int i = 0; i < segs.Count; i++)
            {
                var (a, b) = segs[i]; double l = SegLen(a, b);
                if (d <= run + l || i == segs.Count - 1)
                {
                    if (l == 0) { if (i == segs.Count - 1) return b; continue; }
                    dx = (b.X - a.X) / l; dy = (b.Y - a.Y) / l;
                    if (d < 0 && i == 0) return new Vtx(a.X + dx * d, a.Y + dy * d, a.Z, a.M);
                    return Lerp(a, b, (d - run) / l);
                }
                run += l;
            }
            return segs[segs.Count - 1].b;
        }

        public static IEnumerable<(Vtx a, Vtx b)> Segments(IEnumerable<List<Vtx>> parts)
        {
            foreach (var p in parts) for (int i = 1; i < p.Count; i++) yield return (p[i - 1], p[i]);
        }

        public static Vtx Nearest(IList<List<Vtx>> parts, double x, double y, esriSegmentExtension ext, out double along, out double dist, out bool right)
        {
            var segs = Segments(parts).ToList();
            along = 0; dist = double.MaxValue; right = false; var best = new Vtx(double.NaN, double.NaN);
            if (segs.Count == 0)
            {
                var p0 = parts.FirstOrDefault(p => p.Count > 0);
                if (p0 != null) { best = p0[0]; dist = Math.Sqrt((x - best.X) * (x - best.X) + (y - best.Y) * (y - best.Y)); }
                return best;
            }
            double run = 0;
            for (int i = 0; i < segs.Count; i++)
            {
                var (a, b) = segs[i]; double l = SegLen(a, b);
                double t = l == 0 ? 0 : ((x - a.X) * (b.X - a.X) + (y - a.Y) * (b.Y - a.Y)) / (l * l);
                bool extFrom = i == 0 && ((int)ext & 3) != 0, extTo = i == segs.Count - 1 && ((int)ext & 12) != 0;
                if (t < 0 && !extFrom) t = 0;
                if (t > 1 && !extTo) t = 1;
                var q = new Vtx(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * Math.Max(0, Math.Min(1, t)), a.M);
                double dd = Math.Sqrt((x - q.X) * (x - q.X) + (y - q.Y) * (y - q.Y));
                if (dd < dist)
                {
                    dist = dd; best = q; along = run + t * l;
                    right = ((b.X - a.X) * (y - a.Y) - (b.Y - a.Y) * (x - a.X)) < 0;
                }
                run += l;
            }
            return best;
        }


        public static double SignedArea(List<Vtx> r)
        {
            double s = 0;
            for (int i = 0; i < r.Count; i++) { var a = r[i]; var b = r[(i + 1) % r.Count]; s += a.X * b.Y - b.X * a.Y; }
            return s / 2;
        }

        // drops vertices within the tolerance of the previous one, keeping an exact closing vertex
        public static List<Vtx> Clean(List<Vtx> p, double tol = 0)
        {
            var r = new List<Vtx>();
            foreach (var v in p) if (r.Count == 0 || (!r[r.Count - 1].SameXY(v) && SegLen(r[r.Count - 1], v) > tol)) r.Add(v);
            if (p.Count > 1 && p[0].SameXY(p[p.Count - 1]) && r.Count > 1 && !r[r.Count - 1].SameXY(r[0]))
            {
                if (SegLen(r[r.Count - 1], r[0]) <= tol) r[r.Count - 1] = r[0]; else r.Add(r[0]);
            }
            return r;
        }
    }

    // Curve behaviour shared by paths, rings and polycurves over a list of vertex lists.
    public abstract class CurveBase : GeometryBase, ICurve, IPointCollection3, ISegmentCollection
    {
        internal abstract IList<List<Vtx>> VertexParts { get; }
        internal override IEnumerable<Vtx> AllVertices() => VertexParts.SelectMany(p => p);
        public override bool IsEmpty => !VertexParts.Any(p => p.Count > 0);
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry1Dimension;
        internal abstract List<Vtx> WritablePart();

        // ICurve
        public double Length => CurveMath.Length(VertexParts);
        public IPoint FromPoint
        {
            get { var p = VertexParts.FirstOrDefault(x => x.Count > 0); return p == null ? new PointClass { SpatialReference = SpatialReference } : p[0].ToPoint(SpatialReference); }
            set { var p = VertexParts.FirstOrDefault(x => x.Count > 0); if (p != null) p[0] = Vtx.Of(value); else WritablePart().Add(Vtx.Of(value)); }
        }
        public IPoint ToPoint
        {
            get { var p = VertexParts.LastOrDefault(x => x.Count > 0); return p == null ? new PointClass { SpatialReference = SpatialReference } : p[p.Count - 1].ToPoint(SpatialReference); }
            set { var p = VertexParts.LastOrDefault(x => x.Count > 0); if (p != null && p.Count > 1) p[p.Count - 1] = Vtx.Of(value); else WritablePart().Add(Vtx.Of(value)); }
        }
        public virtual bool IsClosed => !IsEmpty && VertexParts.All(p => p.Count == 0 || (p.Count > 2 && p[0].SameXY(p[p.Count - 1])));
        public void QueryFromPoint(IPoint from) { VertexList.Put(Vtx.Of(FromPoint), from); }
        public void QueryToPoint(IPoint to) { VertexList.Put(Vtx.Of(ToPoint), to); }
        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide)
        {
            var q = CurveMath.Nearest(VertexParts, inPoint.X, inPoint.Y, extension, out double along, out double dist, out bool right);
            if (outPoint != null) { VertexList.Put(q, outPoint); outPoint.SpatialReference = SpatialReference; }
            double len = Length;
            distanceAlongCurve = asRatio ? (len == 0 ? 0 : along / len) : along; distanceFromCurve = dist; bRightSide = right;
        }
        public void QueryNormal(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, double length, ILine normal)
        {
            double d = asRatio ? distanceAlongCurve * Length : distanceAlongCurve;
            var p = CurveMath.PointAt(VertexParts, d, extension, out double dx, out double dy);
            normal.PutCoords(p.ToPoint(SpatialReference), new PointClass { X = p.X - dy * length, Y = p.Y + dx * length });
        }

        // IPointCollection (indices run over all parts)
        public int PointCount => VertexParts.Sum(p => p.Count);
        internal (List<Vtx> part, int idx) Locate(int i)
        {
            foreach (var p in VertexParts) { if (i < p.Count) return (p, i); i -= p.Count; }
            throw new ArgumentOutOfRangeException("index");
        }
        public IPoint get_Point(int i) { var (p, k) = Locate(i); return p[k].ToPoint(SpatialReference); }
        public void UpdatePoint(int i, IPoint pt) { var (p, k) = Locate(i); p[k] = Vtx.Of(pt); }
        public void AddPoint(IPoint inPoint, ref object before, ref object after)
        {
            int n = PointCount, at = VertexList.InsertIndex(n, before, after);
            if (at >= n) WritablePart().Add(Vtx.Of(inPoint));
            else { var (p, k) = Locate(at); p.Insert(k, Vtx.Of(inPoint)); }
        }
        public void AddPointCollection(IPointCollection newPoints)
        {
            var w = WritablePart();
            for (int i = 0; i < newPoints.PointCount; i++) w.Add(Vtx.Of(newPoints.get_Point(i)));
        }

        // ISegmentCollection (line segments between consecutive vertices)
        public int SegmentCount => VertexParts.Sum(p => Math.Max(0, p.Count - 1));
        public ISegment get_Segment(int i)
        {
            foreach (var p in VertexParts)
            {
                int n = Math.Max(0, p.Count - 1);
                if (i < n) return new LineClass { From = p[i], To = p[i + 1], SpatialReference = SpatialReference };
                i -= n;
            }
            throw new ArgumentOutOfRangeException("index");
        }
        public virtual void AddSegment(ISegment inSegment, ref object before, ref object after)
        {
            var w = WritablePart();
            if (inSegment is CurveBase arc)
            {
                var pts = arc.AllVertices().ToList();
                if (pts.Count == 0) return;
                if (w.Count > 0 && w[w.Count - 1].SameXY(pts[0])) pts.RemoveAt(0);
                w.AddRange(pts); return;
            }
            var f = Vtx.Of(inSegment.FromPoint); var t = Vtx.Of(inSegment.ToPoint);
            if (w.Count == 0 || !w[w.Count - 1].SameXY(f)) { if (w.Count > 0 && this is PolylineClass pl) { w = new List<Vtx>(); pl.Parts.Add(new PathClass { Pts = w }); } w.Add(f); }
            w.Add(t);
        }
        public void AddSegmentCollection(ISegmentCollection segments)
        {
            object m = Type.Missing;
            for (int i = 0; i < segments.SegmentCount; i++) AddSegment(segments.get_Segment(i), ref m, ref m);
        }
        public void SetRectangle(IEnvelope e)
        {
            SetEmpty(); var w = WritablePart();
            w.Add(new Vtx(e.XMin, e.YMin)); w.Add(new Vtx(e.XMin, e.YMax)); w.Add(new Vtx(e.XMax, e.YMax)); w.Add(new Vtx(e.XMax, e.YMin)); w.Add(new Vtx(e.XMin, e.YMin));
        }
    }


    public class PathClass : CurveBase, IPath
    {
        internal List<Vtx> Pts = new List<Vtx>();
        internal override IList<List<Vtx>> VertexParts => new[] { Pts };
        internal override List<Vtx> WritablePart() => Pts;
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPath;
        public override void SetEmpty() { Pts.Clear(); }
        protected override GeometryBase NewCopy() => new PathClass { Pts = new List<Vtx>(Pts) };
        internal override void ReplaceFrom(IGeometry src) { Pts = ((GeometryBase)src).AllVertices().ToList(); }
    }

    public class RingClass : CurveBase, IRing, IArea
    {
        internal List<Vtx> Pts = new List<Vtx>();
        internal override IList<List<Vtx>> VertexParts => new[] { Pts };
        internal override List<Vtx> WritablePart() => Pts;
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryRing;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry2Dimension;
        public override void SetEmpty() { Pts.Clear(); }
        protected override GeometryBase NewCopy() => new RingClass { Pts = new List<Vtx>(Pts) };
        internal override void ReplaceFrom(IGeometry src) { Pts = ((GeometryBase)src).AllVertices().ToList(); }
        public override bool IsClosed => true;
        public bool IsExterior => CurveMath.SignedArea(Pts) <= 0;
        public double Area => -CurveMath.SignedArea(Pts);
        public IPoint Centroid => NtsBridge.CentroidOf(this);
    }

    public abstract class PolycurveClassBase : CurveBase, IPolycurve, IGeometryCollection
    {
        internal List<CurveBase> Parts = new List<CurveBase>();
        internal abstract CurveBase NewPart();
        internal override IList<List<Vtx>> VertexParts => Parts.Select(p => p.VertexParts[0]).ToList();
        internal override List<Vtx> WritablePart()
        {
            if (Parts.Count == 0) Parts.Add(NewPart());
            return Parts[Parts.Count - 1].VertexParts[0];
        }
        public override void SetEmpty() { Parts.Clear(); }
        internal void SetParts(IEnumerable<List<Vtx>> parts)
        {
            Parts.Clear();
            foreach (var p in parts) { var c = NewPart(); c.VertexParts[0].AddRange(p); Parts.Add(c); }
        }
        protected override GeometryBase NewCopy()
        {
            var c = (PolycurveClassBase)Activator.CreateInstance(GetType());
            c.SetParts(VertexParts.Select(p => new List<Vtx>(p)));
            return c;
        }
        internal override void LoadParts(List<List<Vtx>> parts) { SetParts(parts); }
        internal override void ReplaceFrom(IGeometry src)
        {
            if (src is PolycurveClassBase pc) SetParts(pc.VertexParts.Select(p => new List<Vtx>(p)));
            else if (src is CurveBase cb) SetParts(cb.VertexParts.Select(p => new List<Vtx>(p)));
            else if (src.IsEmpty) SetEmpty();
            else throw new ArgumentException("incompatible geometry");
        }

        // IGeometryCollection: the parts themselves (changes to them change this geometry)
        public int GeometryCount => Parts.Count;
        public IGeometry get_Geometry(int i) { var p = Parts[i]; p.SpatialReference = SpatialReference; return p; }
        public GeometryIndexer Geometry => new GeometryIndexer(this);
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after)
        {
            CurveBase part;
            if (inGeometry is PolycurveClassBase whole)
            {
                int at = VertexList.InsertIndex(Parts.Count, before, after);
                foreach (var p in whole.VertexParts) { var c = NewPart(); c.VertexParts[0].AddRange(p); Parts.Insert(at++, c); }
                return;
            }
            if (inGeometry.GetType() == NewPart().GetType()) part = (CurveBase)inGeometry;
            else
            {
                part = NewPart();
                if (inGeometry is ISegment s) { part.VertexParts[0].Add(Vtx.Of(s.FromPoint)); part.VertexParts[0].Add(Vtx.Of(s.ToPoint)); }
                else part.VertexParts[0].AddRange(((GeometryBase)inGeometry).AllVertices());
            }
            Parts.Insert(VertexList.InsertIndex(Parts.Count, before, after), part);
        }

        // IPolycurve
        public void Generalize(double maxAllowableOffset)
        {
            var g = NetTopologySuite.Simplify.DouglasPeuckerSimplifier.Simplify(NtsBridge.ToNts(this), maxAllowableOffset);
            ReplaceFrom(NtsBridge.FromNtsAs(g, GeometryType, SpatialReference));
        }
    }

    public class PolylineClass : PolycurveClassBase, IPolyline, Polyline
    {
        internal override CurveBase NewPart() => new PathClass();
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPolyline;
        public override bool IsSimple => VertexParts.All(p => p.Count >= 2 && CurveMath.Clean(p, Tolerance).Count == p.Count);
        public override void Simplify()
        {
            SetParts(VertexParts.Select(p => CurveMath.Clean(p, Tolerance)).Where(p => p.Count >= 2).ToList());
            knownSimple = true;
        }
        public override IGeometry Boundary
        {
            get
            {
                var m = new MultipointClass { SpatialReference = SpatialReference };
                foreach (var p in VertexParts.Where(p => p.Count > 1 && !p[0].SameXY(p[p.Count - 1]))) { m.Pts.Add(p[0]); m.Pts.Add(p[p.Count - 1]); }
                return m;
            }
        }
    }

    public class PolygonClass : PolycurveClassBase, IPolygon, IArea
    {
        internal override CurveBase NewPart() => new RingClass();
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPolygon;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry2Dimension;
        public override bool IsClosed => true;
        public override bool IsSimple
        {
            get
            {
                if (IsEmpty) return true;
                if (VertexParts.Any(p => CurveMath.Clean(p, Tolerance).Count != p.Count)) return false;
                var g = NtsBridge.ToNts(this);
                return g.IsValid && NtsBridge.RingsOriented(this);
            }
        }
        public override void Simplify()
        {
            var cleaned = VertexParts.Select(p => CurveMath.Clean(p, Tolerance)).Where(p => p.Count >= 3).ToList();
            SetParts(cleaned);
            var g = NtsBridge.ToNts(this);
            if (!g.IsValid) g = NetTopologySuite.Geometries.Utilities.GeometryFixer.Fix(g);
            ReplaceFrom(NtsBridge.FromNtsAs(g, esriGeometryType.esriGeometryPolygon, SpatialReference));
            knownSimple = true;
        }
        public override IGeometry Boundary
        {
            get
            {
                var pl = new PolylineClass { SpatialReference = SpatialReference };
                pl.SetParts(VertexParts.Where(p => p.Count > 1).Select(p => new List<Vtx>(p)));
                return pl;
            }
        }
        public void Close() { foreach (var p in VertexParts) if (p.Count > 0 && !p[0].SameXY(p[p.Count - 1])) p.Add(p[0]); }
        public double Area => Parts.Sum(p => -CurveMath.SignedArea(p.VertexParts[0]));
        public IPoint Centroid => NtsBridge.CentroidOf(this);
    }

    public class LineClass : GeometryBase, ILine2
    {
        internal Vtx From = new Vtx(double.NaN, double.NaN), To = new Vtx(double.NaN, double.NaN);
        private IList<List<Vtx>> Parts => new[] { new List<Vtx> { From, To } };
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryLine;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry1Dimension;
        public override bool IsEmpty => double.IsNaN(From.X) || double.IsNaN(To.X);
        public override void SetEmpty() { From = To = new Vtx(double.NaN, double.NaN); }
        internal override IEnumerable<Vtx> AllVertices() { if (!IsEmpty) { yield return From; yield return To; } }
        protected override GeometryBase NewCopy() => new LineClass { From = From, To = To };
        internal override void ReplaceFrom(IGeometry src)
        {
            var v = ((GeometryBase)src).AllVertices().ToList();
            if (v.Count > 1) { From = v[0]; To = v[v.Count - 1]; } else SetEmpty();
        }
        public double Length => CurveMath.SegLen(From, To);
        public IPoint FromPoint { get => From.ToPoint(SpatialReference); set => From = Vtx.Of(value); }
        public IPoint ToPoint { get => To.ToPoint(SpatialReference); set => To = Vtx.Of(value); }
        public bool IsClosed => false;
        public double Angle => Math.Atan2(To.Y - From.Y, To.X - From.X);
        public void PutCoords(IPoint from, IPoint to) { From = Vtx.Of(from); To = Vtx.Of(to); }
        public void QueryFromPoint(IPoint from) { VertexList.Put(From, from); }
        public void QueryToPoint(IPoint to) { VertexList.Put(To, to); }
        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide)
        {
            var q = CurveMath.Nearest(Parts, inPoint.X, inPoint.Y, extension, out double along, out double dist, out bool right);
            if (outPoint != null) VertexList.Put(q, outPoint);
            distanceAlongCurve = asRatio ? (Length == 0 ? 0 : along / Length) : along; distanceFromCurve = dist; bRightSide = right;
        }
        public void QueryNormal(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, double length, ILine normal)
        {
            var p = CurveMath.PointAt(Parts, asRatio ? distanceAlongCurve * Length : distanceAlongCurve, extension, out double dx, out double dy);
            normal.PutCoords(p.ToPoint(SpatialReference), new PointClass { X = p.X - dy * length, Y = p.Y + dx * length });
        }
    }
}
