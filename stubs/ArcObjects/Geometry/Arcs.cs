// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): elliptic arcs (kept as a densified vertex list) and buffer construction.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Operation.Buffer;

namespace ESRI.ArcGIS.Geometry
{
    public interface ICircularArc : ISegment { }
    public interface IConstructEllipticArc { void ConstructEnvelope(IEnvelope envelope); }

    public class EllipticArcClass : CurveBase, ISegment, IConstructEllipticArc
    {
        internal List<Vtx> Pts = new List<Vtx>();
        internal override IList<List<Vtx>> VertexParts => new[] { Pts };
        internal override List<Vtx> WritablePart() => Pts;
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryEllipticArc;
        public override void SetEmpty() { Pts.Clear(); }
        protected override GeometryBase NewCopy() => new EllipticArcClass { Pts = new List<Vtx>(Pts) };
        public void ConstructEnvelope(IEnvelope e)
        {
            Pts.Clear();
            double cx = (e.XMin + e.XMax) / 2, cy = (e.YMin + e.YMax) / 2, rx = e.Width / 2, ry = e.Height / 2;
            // Unlike ArcObjects, which keeps an elliptic arc as a true curve segment, this stub
            // replaces it with 73 vertices on the ellipse inscribed in the envelope. The vertices
            // run clockwise from the leftmost point back to that same point. Lengths and distances
            // measured on it therefore follow the chords.
            for (int i = 0; i <= 72; i++) { double a = Math.PI - 2 * Math.PI * i / 72; Pts.Add(new Vtx(cx + rx * Math.Cos(a), cy + ry * Math.Sin(a))); }
            SpatialReference = e.SpatialReference;
        }
    }

    public interface IBufferConstruction
    {
        void ConstructBuffers(IEnumGeometry inputGeometries, double distance, IGeometryCollection outputBuffers);
    }

    public interface IBufferConstructionProperties
    {
        esriBufferConstructionSideEnum SideOption { get; set; }
        esriBufferConstructionEndEnum EndOption { get; set; }
    }

    public class BufferConstructionClass : IBufferConstruction, IBufferConstructionProperties
    {
        public esriBufferConstructionSideEnum SideOption { get; set; }
        public esriBufferConstructionEndEnum EndOption { get; set; }
        public IGeometry Buffer(IGeometry inGeometry, double distance)
        {
            var bp = new BufferParameters(16)
            {
                EndCapStyle = EndOption == esriBufferConstructionEndEnum.esriBufferFlat ? NetTopologySuite.Operation.Buffer.EndCapStyle.Flat : NetTopologySuite.Operation.Buffer.EndCapStyle.Round,
                IsSingleSided = SideOption != esriBufferConstructionSideEnum.esriBufferFull
            };
            double d = SideOption == esriBufferConstructionSideEnum.esriBufferRight ? -distance : distance;
            var g = BufferOp.Buffer(NtsBridge.ToNts(inGeometry), d, bp);
            return NtsBridge.FromNtsAs(g, esriGeometryType.esriGeometryPolygon, inGeometry.SpatialReference);
        }
        public void ConstructBuffers(IEnumGeometry inputGeometries, double distance, IGeometryCollection outputBuffers)
        {
            object m = Type.Missing;
            var all = new List<IGeometry>();
            inputGeometries.Reset();
            for (var g = inputGeometries.Next(); g != null; g = inputGeometries.Next()) all.Add(Buffer(g, distance));
            foreach (var b in all) outputBuffers.AddGeometry(b, ref m, ref m);
        }
    }
}
