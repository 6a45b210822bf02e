// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): geometry interfaces, as the code calls them.
namespace ESRI.ArcGIS.Geometry
{
    public interface IGeometry
    {
        esriGeometryType GeometryType { get; }
        esriGeometryDimension Dimension { get; }
        IEnvelope Envelope { get; }
        bool IsEmpty { get; }
        ISpatialReference SpatialReference { get; set; }
        void Project(ISpatialReference newReferenceSystem);
        void SnapToSpatialReference();
    }
    public interface IGeometry2 : IGeometry
    {
        void ProjectEx(ISpatialReference newReferenceSystem, esriTransformDirection direction, IGeoTransformation geoTransformation,
            bool bAngularDensify, double maxSegmentLength, double maxDeviation);
    }

    public interface IZAware { bool ZAware { get; set; } }
    public interface IMAware { bool MAware { get; set; } }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        double M { get; set; }
        int ID { get; set; }
        void PutCoords(double x, double y);
        int Compare(IPoint otherPoint);
    }

    public interface IEnvelope : IGeometry
    {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        IPoint LowerLeft { get; set; }
        IPoint LowerRight { get; set; }
        IPoint UpperLeft { get; set; }
        IPoint UpperRight { get; set; }
        void PutCoords(double xMin, double yMin, double xMax, double yMax);
        void Expand(double dx, double dy, bool asRatio);
        void Union(IEnvelope inEnvelope);
        void CenterAt(IPoint p);
        void Offset(double x, double y);
    }

    public interface ICurve : IGeometry
    {
        double Length { get; }
        IPoint FromPoint { get; set; }
        IPoint ToPoint { get; set; }
        bool IsClosed { get; }
        void QueryFromPoint(IPoint from);
        void QueryToPoint(IPoint to);
        void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide);
        void QueryNormal(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, double length, ILine normal);
    }

    public interface ISegment : ICurve { }

    public interface ILine : ISegment
    {
        double Angle { get; }
        void PutCoords(IPoint from, IPoint to);
    }
    public interface ILine2 : ILine { }

    public interface IPolycurve : ICurve
    {
        void Generalize(double maxAllowableOffset);
    }

    public interface IPath : ICurve { }
    public interface IRing : ICurve { bool IsExterior { get; } }

    public interface IPolyline : IPolycurve { }

    public interface IPolygon : IPolycurve { void Close(); }

    public interface IMultipoint : IGeometry { }
    public interface IGeometryBag : IGeometry { }

    /// <summary>
    /// Declares only a few of the library's point collection members; there is no InsertPoints,
    /// RemovePoints or ReplacePoints, for example.
    /// </summary>
    public interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int i);
        void AddPoint(IPoint inPoint, ref object before, ref object after);
        void UpdatePoint(int i, IPoint p);
        void AddPointCollection(IPointCollection newPoints);
    }
    public interface IPointCollection3 : IPointCollection { }

    public interface ISegmentCollection
    {
        int SegmentCount { get; }
        ISegment get_Segment(int i);
        void AddSegment(ISegment inSegment, ref object before, ref object after);
        void AddSegmentCollection(ISegmentCollection segments);
        void SetRectangle(IEnvelope inEnvelope);
    }

    /// <summary>
    /// Has no counterpart in ArcObjects, where Geometry is an indexed COM property that C# reads as
    /// Geometry[i]. Here each index is only forwarded to the owner's get_Geometry.
    /// </summary>
    public class GeometryIndexer
    {
        private readonly IGeometryCollection owner;
        public GeometryIndexer(IGeometryCollection owner) { this.owner = owner; }
        public IGeometry this[int i] => owner.get_Geometry(i);
    }

    public interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int i);
        GeometryIndexer Geometry { get; }
        void AddGeometry(IGeometry inGeometry, ref object before, ref object after);
    }

    public interface IEnumGeometry
    {
        IGeometry Next();
        void Reset();
    }

    public interface ITopologicalOperator
    {
        bool IsKnownSimple { get; }
        bool IsSimple { get; }
        IGeometry Boundary { get; }
        IGeometry Buffer(double distance);
        IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension);
        IGeometry Union(IGeometry other);
        void Simplify();
    }
    public interface ITopologicalOperator2 : ITopologicalOperator { new bool IsKnownSimple { get; set; } }
    public interface ITopologicalOperator4 : ITopologicalOperator2 { }

    /// <summary>
    /// Has only four of the library's relations; Equals, Touches, Overlaps and Relation are not
    /// declared, so code calling them will not compile against this stub.
    /// </summary>
    public interface IRelationalOperator
    {
        bool Contains(IGeometry other);
        bool Within(IGeometry other);
        bool Crosses(IGeometry other);
        bool Disjoint(IGeometry other);
    }

    public interface IProximityOperator
    {
        double ReturnDistance(IGeometry other);
        IPoint ReturnNearestPoint(IPoint p, esriSegmentExtension extension);
        void QueryNearestPoint(IPoint p, esriSegmentExtension extension, IPoint nearest);
    }

    public interface IArea
    {
        double Area { get; }
        IPoint Centroid { get; }
    }

    public interface IHitTest
    {
        bool HitTest(IPoint queryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint,
            ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide);
    }

    public interface IPnt { double X { get; set; } double Y { get; set; } }
}
