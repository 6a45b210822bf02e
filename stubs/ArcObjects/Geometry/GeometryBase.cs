// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): common base of the geometry coclasses; operators run on NetTopologySuite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    internal struct Vtx
    {
        public double X, Y, Z, M;
        public int ID;
        public Vtx(double x, double y, double z = double.NaN, double m = double.NaN) { X = x; Y = y; Z = z; M = m; ID = 0; }
        public static Vtx Of(IPoint p) => new Vtx(p.X, p.Y, p.Z, p.M) { ID = p.ID };
        public PointClass ToPoint(ISpatialReference sr) => new PointClass { X = X, Y = Y, Z = Z, M = M, ID = ID, SpatialReference = sr };
        public bool SameXY(Vtx o) => X == o.X && Y == o.Y;
    }

    public abstract class GeometryBase : IGeometry2, IZAware, IMAware, IClone, ITopologicalOperator4, IRelationalOperator,
        IProximityOperator, IHitTest, IPersistStream
    {
        protected bool knownSimple;
        public ISpatialReference SpatialReference { get; set; }
        internal double Tolerance => (SpatialReference as ISpatialReferenceTolerance)?.XYTolerance ?? 0;
        public bool ZAware { get; set; }
        public bool MAware { get; set; }
        public abstract esriGeometryType GeometryType { get; }
        public abstract esriGeometryDimension Dimension { get; }
        public abstract bool IsEmpty { get; }
        public abstract void SetEmpty();
        internal abstract IEnumerable<Vtx> AllVertices();
        internal abstract void SetVertex(Func<Vtx, Vtx> map);
        protected abstract GeometryBase NewCopy();

        internal Nts.Envelope Bounds()
        {
            var e = new Nts.Envelope();
            foreach (var v in AllVertices()) e.ExpandToInclude(v.X, v.Y);
            return e;
        }
        public virtual IEnvelope Envelope
        {
            get
            {
                var e = new EnvelopeClass { SpatialReference = SpatialReference };
                foreach (var v in AllVertices()) e.UnionPoint(v.X, v.Y);
                return e;
            }
        }
        public virtual void Project(ISpatialReference newReferenceSystem)
        {
            var map = SrProjection.Between(SpatialReference, newReferenceSystem);
            if (map != null && !IsEmpty) SetVertex(map);
            SpatialReference = newReferenceSystem;
        }
        /// <summary>
        /// Does nothing in this stub, whereas ArcObjects rounds every coordinate to the resolution
        /// grid of the spatial reference.
        /// </summary>
        public void SnapToSpatialReference() { }

        // IClone
        public IClone Clone()
        {
            var c = NewCopy();
            c.SpatialReference = SpatialReference; c.ZAware = ZAware; c.MAware = MAware; c.knownSimple = knownSimple;
            return c;
        }
        public bool IsEqual(IClone other)
        {
            if (!(other is GeometryBase g) || g.GeometryType != GeometryType) return false;
            if (ReferenceEquals(g, this)) return true;
            var a = AllVertices().ToList(); var b = g.AllVertices().ToList();
            if (a.Count != b.Count) return false;
            for (int i = 0; i < a.Count; i++) if (!a[i].SameXY(b[i])) return false;
            return true;
        }

        // ITopologicalOperator
        public virtual bool IsKnownSimple { get => knownSimple; set => knownSimple = value; }
        public virtual bool IsSimple => NtsBridge.ToNts(this).IsValid;
        public virtual IGeometry Boundary => NtsBridge.FromNts(NtsBridge.ToNts(this).Boundary, SpatialReference);
        public IGeometry Buffer(double distance) => NtsBridge.FromNtsAs(NtsBridge.ToNts(this).Buffer(distance, 16), esriGeometryType.esriGeometryPolygon, SpatialReference);
        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension)
        {
            int td = resultDimension == esriGeometryDimension.esriGeometry0Dimension ? 0 : resultDimension == esriGeometryDimension.esriGeometry1Dimension ? 1 : 2;
            int da = DimNum(this), db = DimNum(other);
            Func<Nts.Geometry, int, Nts.Geometry> lower = (g, d) => da > td && db > td && d == 2 ? g.Boundary : g;
            var r = NtsBridge.Op(this, other, (a, b) => lower(a, da).Intersection(lower(b, db)));
            var t = resultDimension == esriGeometryDimension.esriGeometry0Dimension ? esriGeometryType.esriGeometryMultipoint
                : resultDimension == esriGeometryDimension.esriGeometry1Dimension ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryPolygon;
            return NtsBridge.FromNtsAs(r, t, SpatialReference);
        }
        static int DimNum(IGeometry g) => g.Dimension == esriGeometryDimension.esriGeometry0Dimension ? 0 : g.Dimension == esriGeometryDimension.esriGeometry1Dimension ? 1 : 2;
        protected esriGeometryType SetResultType()
        {
            var t = GeometryType;
            if (t == esriGeometryType.esriGeometryPoint) return esriGeometryType.esriGeometryMultipoint;
            if (t == esriGeometryType.esriGeometryEnvelope || t == esriGeometryType.esriGeometryRing) return esriGeometryType.esriGeometryPolygon;
            if (this is ISegment || t == esriGeometryType.esriGeometryPath) return esriGeometryType.esriGeometryPolyline;
            return t;
        }
        public IGeometry Union(IGeometry other) => NtsBridge.FromNtsAs(NtsBridge.Op(this, other, (a, b) => a.Union(b)), SetResultType(), SpatialReference);
        /// <summary>
        /// Only marks the geometry as known simple, unlike ArcObjects, which rewrites the geometry
        /// itself. Here self-intersections, duplicate vertices and ring orientation are left
        /// exactly as they were.
        /// </summary>
        public virtual void Simplify() { knownSimple = true; }
        internal virtual void ReplaceFrom(IGeometry src) { throw new NotSupportedException("cannot replace " + GeometryType); }

        // IRelationalOperator
        public bool Contains(IGeometry other) => NtsBridge.Rel(this, other, (a, b) => a.Contains(b));
        public bool Within(IGeometry other) => NtsBridge.Rel(this, other, (a, b) => a.Within(b));
        public bool Crosses(IGeometry other) => NtsBridge.Rel(this, other, (a, b) => a.Crosses(b));
        public bool Disjoint(IGeometry other) => !NtsBridge.Rel(this, other, (a, b) => a.Intersects(b));

        // IProximityOperator
        public double ReturnDistance(IGeometry other)
        {
            if (other == null || IsEmpty || other.IsEmpty) return 0;
            return NtsBridge.ToNts(this).Distance(NtsBridge.ToNts(other));
        }
        /// <summary>
        /// Goes through QueryNearestPoint, so the extension argument is ignored here as well.
        /// </summary>
        public IPoint ReturnNearestPoint(IPoint p, esriSegmentExtension extension)
        {
            var r = new PointClass(); QueryNearestPoint(p, extension, r); return r;
        }
        /// <summary>
        /// The extension argument is ignored in this stub, so the result always lies on the
        /// geometry itself. ArcObjects can instead extend the end segments as the extension value
        /// asks.
        /// </summary>
        public void QueryNearestPoint(IPoint p, esriSegmentExtension extension, IPoint nearest)
        {
            var c = NetTopologySuite.Operation.Distance.DistanceOp.NearestPoints(NtsBridge.ToNts(this), NtsBridge.ToNts(p))[0];
            nearest.PutCoords(c.X, c.Y); nearest.SpatialReference = SpatialReference;
        }

        // IHitTest
        public virtual bool HitTest(IPoint queryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint,
            ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide)
        {
            return NtsBridge.HitTest(this, queryPoint, searchRadius, geometryPart, hitPoint, ref hitDistance, ref hitPartIndex, ref hitSegmentIndex, ref bRightSide);
        }
        // IGeometry2
        public void ProjectEx(ISpatialReference newReferenceSystem, esriTransformDirection direction, IGeoTransformation geoTransformation,
            bool bAngularDensify, double maxSegmentLength, double maxDeviation) { Project(newReferenceSystem); }

        // IPersistStream: the vertices of each part and the spatial reference text
        public void Save(IStream pstm, int fClearDirty)
        {
            var w = new BinaryWriter(pstm.BaseStream);
            w.Write(GetType().Name);
            w.Write(SpatialReference is SpatialReferenceBase sr ? SrWkt.Write(sr) : "");
            IList<List<Vtx>> parts = this is CurveBase cb ? cb.VertexParts : new List<List<Vtx>> { AllVertices().ToList() };
            w.Write(parts.Count);
            foreach (var p in parts) { w.Write(p.Count); foreach (var v in p) { w.Write(v.X); w.Write(v.Y); w.Write(v.Z); w.Write(v.M); } }
            w.Flush();
        }
        public void Load(IStream pstm)
        {
            var r = new BinaryReader(pstm.BaseStream);
            string kind = r.ReadString();
            if (kind != GetType().Name) throw new InvalidDataException("stream holds a " + kind);
            string srText = r.ReadString();
            SpatialReference = srText.Length == 0 ? null : SrWkt.Parse(srText);
            var parts = new List<List<Vtx>>();
            for (int n = r.ReadInt32(); n > 0; n--)
            {
                var p = new List<Vtx>();
                for (int k = r.ReadInt32(); k > 0; k--) p.Add(new Vtx(r.ReadDouble(), r.ReadDouble(), r.ReadDouble(), r.ReadDouble()));
                parts.Add(p);
            }
            LoadParts(parts);
        }
        internal virtual void LoadParts(List<List<Vtx>> parts)
        {
            var all = parts.SelectMany(p => p).ToList();
            SetEmpty();
            if (all.Count > 0) ReplaceFrom(new MultipointClass { Pts = all });
        }

        public override string ToString() => IsEmpty ? GeometryType + " EMPTY" : NtsBridge.ToNts(this).AsText();
    }
}
