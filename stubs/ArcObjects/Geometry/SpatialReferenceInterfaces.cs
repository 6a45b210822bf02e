// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): spatial reference, datum, unit, projection and transformation interfaces.
namespace ESRI.ArcGIS.Geometry
{
    public interface ISpatialReferenceInfo
    {
        string Name { get; }
        string Alias { get; }
        string Abbreviation { get; }
        string Remarks { get; }
        int FactoryCode { get; }
    }

    public interface ISpatialReference : ISpatialReferenceInfo
    {
        /// <summary>
        /// ArcObjects' ISpatialReference also declares other members, such as GetDomain and
        /// SetFalseOriginAndUnits; this stub declares only SetDomain.
        /// </summary>
        void SetDomain(double xMin, double xMax, double yMin, double yMax);
    }

    public interface IGeographicCoordinateSystem : ISpatialReference
    {
        IDatum Datum { get; }
        IAngularUnit CoordinateUnit { get; }
    }
    public interface IGeographicCoordinateSystem2 : IGeographicCoordinateSystem { }

    public interface IGeographicCoordinateSystemEdit
    {
        void DefineEx(string name, string alias, string abbreviation, string remarks, string useage,
            IDatum datum, IPrimeMeridian primeMeridian, IAngularUnit geographicUnit);
    }

    public interface IProjectedCoordinateSystem : ISpatialReference
    {
        IGeographicCoordinateSystem GeographicCoordinateSystem { get; }
        IProjection Projection { get; }
        ILinearUnit CoordinateUnit { get; }
        double FalseEasting { get; set; }
        double FalseNorthing { get; set; }
        double ScaleFactor { get; set; }
        double LongitudeOfOrigin { get; set; }
        double CentralParallel { get; set; }
        double get_CentralMeridian(bool inDegrees);
    }
    public interface IProjectedCoordinateSystem2 : IProjectedCoordinateSystem { }

    public interface IProjectedCoordinateSystem4GEN
    {
        void GetParameters(ref IParameter[] parameters);
    }

    public interface IProjectedCoordinateSystemEdit
    {
        void Define(ref object name, ref object alias, ref object abbreviation, ref object remarks, ref object usage,
            ref object geographicCoordinateSystem, ref object projectedUnit, ref object projection, ref object parameters);
        void Define(object name, object alias, object abbreviation, object remarks, object usage,
            object geographicCoordinateSystem, object projectedUnit, object projection, object parameters);
        void DefineEx(string name, string alias, string abbreviation, string remarks, string usage,
            IGeographicCoordinateSystem geographicCoordinateSystem, ILinearUnit projectedUnit, IProjection projection, ref IParameter[] parameters);
    }

    public interface IUnknownCoordinateSystem : ISpatialReference { }

    public class DoubleByBoolIndexer
    {
        private readonly System.Func<bool, double> get; private readonly System.Action<bool, double> set;
        public DoubleByBoolIndexer(System.Func<bool, double> get, System.Action<bool, double> set) { this.get = get; this.set = set; }
        public double this[bool standardUnits] { get => get(standardUnits); set => set(standardUnits, value); }
    }

    public interface ISpatialReferenceResolution
    {
        DoubleByBoolIndexer XYResolution { get; }
        void ConstructFromHorizon();
        void SetDefaultXYResolution();
    }

    public interface ISpatialReferenceTolerance
    {
        double XYTolerance { get; set; }
        void SetDefaultXYTolerance();
        void SetMinimumXYTolerance();
    }

    public interface IControlPrecision2 { bool IsHighPrecision { get; set; } }

    public interface IESRISpatialReferenceGEN
    {
        void exportToESRISpatialReference(out string buffer, out int bytes);
    }
    public interface IESRISpatialReferenceGEN2 : IESRISpatialReferenceGEN
    {
    }

    public interface IDatum : ISpatialReferenceInfo { ISpheroid Spheroid { get; } }
    public interface IDatumEdit
    {
        void DefineEx(string name, string alias, string abbreviation, string remarks, ISpheroid spheroid);
    }

    public interface ISpheroid : ISpatialReferenceInfo
    {
        double SemiMajorAxis { get; }
        double SemiMinorAxis { get; }
        double Flattening { get; }
    }
    public interface ISpheroidEdit
    {
        void DefineEx(string name, string alias, string abbreviation, string remarks, ref double semiMajorAxis, ref double flattening);
    }

    public interface IPrimeMeridian : ISpatialReferenceInfo { double get_Longitude(bool inDegrees); }

    public interface IUnit : ISpatialReferenceInfo { }
    public interface ILinearUnit : IUnit { double MetersPerUnit { get; } double ConversionFactor { get; } }
    public interface IAngularUnit : IUnit { double RadiansPerUnit { get; } }
    public interface ILinearUnitEdit
    {
        void DefineEx(string name, string alias, string abbreviation, string remarks, ref double metersPerUnit);
    }

    public interface IProjection : ISpatialReferenceInfo { }
    public interface IProjectionGEN { IParameter[] GetDefaultParameters(); }

    public interface IParameter : ISpatialReferenceInfo { double Value { get; set; } }
    public interface IParameterEdit : IParameter { new double Value { get; set; } }

    public interface IGeoTransformation : ISpatialReferenceInfo
    {
        new string Name { get; set; }
        void PutSpatialReferences(ISpatialReference from, ISpatialReference to);
    }
    public interface ICoordinateFrameTransformation
    {
        void PutParameters(double dx, double dy, double dz, double rx, double ry, double rz, double ds);
    }

    /// <summary>
    /// The ArcObjects factory also creates datums, spheroids, parameters and geographic
    /// transformations; this stub declares only the seven methods below.
    /// </summary>
    public interface ISpatialReferenceFactory
    {
        IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType);
        IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType);
        ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile);
        void CreateESRISpatialReference(string spatialReferenceInfo, out ISpatialReference spatialReference, out int bytesRead);
        IUnit CreateUnit(int unitType);
        IProjection CreateProjection(int projectionType);
        IPrimeMeridian CreatePrimeMeridian(int primeMeridianType);
    }
    public interface ISpatialReferenceFactory3 : ISpatialReferenceFactory
    {
        ISpatialReference ConstructHighPrecisionSpatialReference(ISpatialReference inSR, int xyClusterTolerance, int zClusterTolerance, int mClusterTolerance);
    }
}
