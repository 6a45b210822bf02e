// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): point, envelope, multipoint and geometry bag coclasses.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.Geometry
{
    [ComImport, Guid("00A5CB41-52DA-11D0-A8F2-00608C85EDE5"), CoClass(typeof(PointClass))]
    public interface Point : IPoint { }
    [ComImport, Guid("10157A84-2C1B-11D2-AA2B-000000000000"), CoClass(typeof(GeometryBagClass))]
    public interface GeometryBag : IGeometryBag, IGeometryCollection { }

    public class PointClass : GeometryBase, IPoint, Point
    {
        public double X { get; set; } = double.NaN;
        public double Y { get; set; } = double.NaN;
        public double Z { get; set; } = double.NaN;
        public double M { get; set; } = double.NaN;
        public int ID { get; set; }
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPoint;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry0Dimension;
        public override bool IsEmpty => double.IsNaN(X) || double.IsNaN(Y);
        public override void SetEmpty() { X = Y = Z = M = double.NaN; }
        internal override IEnumerable<Vtx> AllVertices() { if (!IsEmpty) yield return Vtx.Of(this); }
        internal override void SetVertex(Func<Vtx, Vtx> map) { var v = map(Vtx.Of(this)); X = v.X; Y = v.Y; Z = v.Z; M = v.M; }
        protected override GeometryBase NewCopy() => new PointClass { X = X, Y = Y, Z = Z, M = M, ID = ID };
        internal override void ReplaceFrom(IGeometry src)
        {
            var v = ((GeometryBase)src).AllVertices().ToList();
            if (v.Count > 0) { X = v[0].X; Y = v[0].Y; Z = v[0].Z; M = v[0].M; } else SetEmpty();
        }
        public override bool IsSimple => true;
        public void PutCoords(double x, double y) { X = x; Y = y; }
        public int Compare(IPoint otherPoint)
        {
            int c = X.CompareTo(otherPoint.X); return c != 0 ? c : Y.CompareTo(otherPoint.Y);
        }
    }


    public class EnvelopeClass : GeometryBase, IEnvelope, IArea
    {
        public double XMin { get; set; } = double.NaN;
        public double YMin { get; set; } = double.NaN;
        public double XMax { get; set; } = double.NaN;
        public double YMax { get; set; } = double.NaN;
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryEnvelope;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry2Dimension;
        public override bool IsEmpty => double.IsNaN(XMin) || double.IsNaN(YMin) || double.IsNaN(XMax) || double.IsNaN(YMax);
        public override void SetEmpty() { XMin = YMin = XMax = YMax = double.NaN; }
        public override IEnvelope Envelope { get { var e = new EnvelopeClass(); e.CopyFrom(this); e.SpatialReference = SpatialReference; return e; } }
        internal override IEnumerable<Vtx> AllVertices()
        {
            if (IsEmpty) yield break;
            yield return new Vtx(XMin, YMin); yield return new Vtx(XMin, YMax); yield return new Vtx(XMax, YMax); yield return new Vtx(XMax, YMin);
        }
        // the envelope of the mapped boundary, each side taken at nine points
        internal override void SetVertex(Func<Vtx, Vtx> map)
        {
            if (IsEmpty) return;
            var e = new EnvelopeClass();
            for (int i = 0; i <= 8; i++)
                foreach (var v in new[] { new Vtx(XMin + Width * i / 8, YMin), new Vtx(XMin + Width * i / 8, YMax), new Vtx(XMin, YMin + Height * i / 8), new Vtx(XMax, YMin + Height * i / 8) })
                { var m = map(v); e.UnionPoint(m.X, m.Y); }
            CopyFrom(e);
        }
        protected override GeometryBase NewCopy() { var e = new EnvelopeClass(); e.CopyFrom(this); return e; }
        internal override void ReplaceFrom(IGeometry src) { SetEmpty(); foreach (var v in ((GeometryBase)src).AllVertices()) UnionPoint(v.X, v.Y); }
        internal void CopyFrom(EnvelopeClass e) { XMin = e.XMin; YMin = e.YMin; XMax = e.XMax; YMax = e.YMax; }
        internal void UnionPoint(double x, double y)
        {
            if (double.IsNaN(x) || double.IsNaN(y)) return;
            if (IsEmpty) { XMin = XMax = x; YMin = YMax = y; }
            else { XMin = Math.Min(XMin, x); XMax = Math.Max(XMax, x); YMin = Math.Min(YMin, y); YMax = Math.Max(YMax, y); }
        }
        public override bool IsSimple => true;
        public double Width { get => IsEmpty ? 0 : XMax - XMin; set => XMax = XMin + value; }
        public double Height { get => IsEmpty ? 0 : YMax - YMin; set => YMax = YMin + value; }
        public IPoint LowerLeft { get => Pt(XMin, YMin); set { XMin = value.X; YMin = value.Y; } }
        public IPoint LowerRight { get => Pt(XMax, YMin); set { XMax = value.X; YMin = value.Y; } }
        public IPoint UpperLeft { get => Pt(XMin, YMax); set { XMin = value.X; YMax = value.Y; } }
        public IPoint UpperRight { get => Pt(XMax, YMax); set { XMax = value.X; YMax = value.Y; } }
        private IPoint Pt(double x, double y) => new PointClass { X = x, Y = y, SpatialReference = SpatialReference };
        public void PutCoords(double xMin, double yMin, double xMax, double yMax)
        {
            XMin = Math.Min(xMin, xMax); XMax = Math.Max(xMin, xMax); YMin = Math.Min(yMin, yMax); YMax = Math.Max(yMin, yMax);
        }
        public void Expand(double dx, double dy, bool asRatio)
        {
            if (IsEmpty) return;
            double hx, hy;
            if (asRatio) { hx = Width * (dx - 1) / 2; hy = Height * (dy - 1) / 2; } else { hx = dx; hy = dy; }
            XMin -= hx; XMax += hx; YMin -= hy; YMax += hy;
        }
        public void Union(IEnvelope inEnvelope)
        {
            if (inEnvelope == null || inEnvelope.IsEmpty) return;
            UnionPoint(inEnvelope.XMin, inEnvelope.YMin); UnionPoint(inEnvelope.XMax, inEnvelope.YMax);
        }
        public void CenterAt(IPoint p)
        {
            double w = Width / 2, h = Height / 2;
            XMin = p.X - w; XMax = p.X + w; YMin = p.Y - h; YMax = p.Y + h;
        }
        public void Offset(double x, double y) { XMin += x; XMax += x; YMin += y; YMax += y; }
        public double Area => Width * Height;
        public IPoint Centroid => Pt((XMin + XMax) / 2, (YMin + YMax) / 2);
    }

    public class MultipointClass : GeometryBase, IMultipoint, IPointCollection3, IGeometryCollection
    {
        internal List<Vtx> Pts = new List<Vtx>();
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryMultipoint;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry0Dimension;
        public override bool IsEmpty => Pts.Count == 0;
        public override void SetEmpty() { Pts.Clear(); }
        internal override IEnumerable<Vtx> AllVertices() => Pts;
        internal override void SetVertex(Func<Vtx, Vtx> map) { for (int i = 0; i < Pts.Count; i++) Pts[i] = map(Pts[i]); }
        protected override GeometryBase NewCopy() => new MultipointClass { Pts = new List<Vtx>(Pts) };
        internal override void ReplaceFrom(IGeometry src) { Pts = ((GeometryBase)src).AllVertices().ToList(); }
        public override bool IsSimple => Pts.Select(p => (p.X, p.Y)).Distinct().Count() == Pts.Count;
        public override void Simplify() { Pts = Pts.GroupBy(p => (p.X, p.Y)).Select(g => g.First()).ToList(); knownSimple = true; }
        public int PointCount => Pts.Count;
        public IPoint get_Point(int i) => Pts[i].ToPoint(SpatialReference);
        public void AddPoint(IPoint inPoint, ref object before, ref object after) { Pts.Insert(VertexList.InsertIndex(Pts.Count, before, after), Vtx.Of(inPoint)); }
        public void UpdatePoint(int i, IPoint p) { Pts[i] = Vtx.Of(p); }
        public void AddPointCollection(IPointCollection newPoints) { for (int i = 0; i < newPoints.PointCount; i++) Pts.Add(Vtx.Of(newPoints.get_Point(i))); }
        public int GeometryCount => Pts.Count;
        public IGeometry get_Geometry(int i) => get_Point(i);
        public GeometryIndexer Geometry => new GeometryIndexer(this);
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after) { AddPoint((IPoint)inGeometry, ref before, ref after); }
    }

    public class GeometryBagClass : GeometryBase, IGeometryBag, GeometryBag, IEnumGeometry
    {
        internal List<IGeometry> Items = new List<IGeometry>();
        private int cursor;
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryBag;
        public override esriGeometryDimension Dimension => Items.Count == 0 ? esriGeometryDimension.esriGeometryNoDimension : Items.Max(g => g.Dimension);
        public override bool IsEmpty => Items.All(g => g.IsEmpty);
        public override void SetEmpty() { Items.Clear(); }
        internal override IEnumerable<Vtx> AllVertices() => Items.OfType<GeometryBase>().SelectMany(g => g.AllVertices());
        internal override void SetVertex(Func<Vtx, Vtx> map) { foreach (var g in Items.OfType<GeometryBase>()) g.SetVertex(map); }
        protected override GeometryBase NewCopy() => new GeometryBagClass { Items = Items.Select(g => g is GeometryBase b ? (IGeometry)b.Clone() : g).ToList() };
        public int GeometryCount => Items.Count;
        public IGeometry get_Geometry(int i) => Items[i];
        public GeometryIndexer Geometry => new GeometryIndexer(this);
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after) { Items.Insert(VertexList.InsertIndex(Items.Count, before, after), inGeometry); }
        public IGeometry Next() => cursor < Items.Count ? Items[cursor++] : null;
        public void Reset() { cursor = 0; }
    }

    internal static class VertexList
    {
        public static int InsertIndex(int count, object before, object after)
        {
            if (before is int b) return Math.Max(0, Math.Min(count, b));
            if (after is int a) return Math.Max(0, Math.Min(count, a + 1));
            return count;
        }
        public static void Put(Vtx v, IPoint p) { p.PutCoords(v.X, v.Y); p.Z = v.Z; p.M = v.M; p.ID = v.ID; }
    }

}
