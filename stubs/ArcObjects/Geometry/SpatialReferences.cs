// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): coordinate systems and their parts; they keep names, parameters, tolerance and resolution, and project coordinates through ProjNET.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geometry
{
    public abstract class SRInfo : ISpatialReferenceInfo
    {
        public string Name { get; set; } = "";
        public string Alias { get; set; } = "";
        public string Abbreviation { get; set; } = "";
        public string Remarks { get; set; } = "";
        public int FactoryCode { get; set; }
        internal void SetInfo(string name, string alias, string abbreviation, string remarks)
        {
            Name = name ?? ""; Alias = alias ?? ""; Abbreviation = abbreviation ?? ""; Remarks = remarks ?? "";
        }
        public override string ToString() => Name;
    }

    public class SpheroidClass : SRInfo, ISpheroid, ISpheroidEdit
    {
        public double SemiMajorAxis { get; set; }
        public double Flattening { get; set; }
        public double SemiMinorAxis => SemiMajorAxis * (1 - Flattening);
        public void DefineEx(string name, string alias, string abbreviation, string remarks, ref double semiMajorAxis, ref double flattening)
        {
            SetInfo(name, alias, abbreviation, remarks); SemiMajorAxis = semiMajorAxis; Flattening = flattening;
        }
    }

    public class DatumClass : SRInfo, IDatum, IDatumEdit
    {
        public ISpheroid Spheroid { get; set; }
        public void DefineEx(string name, string alias, string abbreviation, string remarks, ISpheroid spheroid)
        {
            SetInfo(name, alias, abbreviation, remarks); Spheroid = spheroid;
        }
    }

    public class PrimeMeridianClass : SRInfo, IPrimeMeridian
    {
        public double Longitude { get; set; }
        public double get_Longitude(bool inDegrees) => inDegrees ? Longitude : Longitude * Math.PI / 180;
    }

    public class LinearUnitClass : SRInfo, ILinearUnit, ILinearUnitEdit
    {
        public double MetersPerUnit { get; set; } = 1;
        public double ConversionFactor => MetersPerUnit;
        public void DefineEx(string name, string alias, string abbreviation, string remarks, ref double metersPerUnit)
        {
            SetInfo(name, alias, abbreviation, remarks); MetersPerUnit = metersPerUnit;
        }
    }

    public class AngularUnitClass : SRInfo, IAngularUnit
    {
        public double RadiansPerUnit { get; set; } = Math.PI / 180;
    }

    public class ProjectionClass : SRInfo, IProjection, IProjectionGEN
    {
        /// <summary>
        /// This stub has only two default parameter lists, one for names containing Lambert or
        /// Albers and one for every other projection, with every value 0 except Scale_Factor at 1;
        /// ArcObjects gives each projection its own list of default parameters.
        /// </summary>
        public IParameter[] GetDefaultParameters()
        {
            var names = new List<string> { "False_Easting", "False_Northing", "Central_Meridian", "Scale_Factor", "Latitude_Of_Origin" };
            if (Name.IndexOf("Lambert", StringComparison.OrdinalIgnoreCase) >= 0 || Name.IndexOf("Albers", StringComparison.OrdinalIgnoreCase) >= 0)
                names = new List<string> { "False_Easting", "False_Northing", "Central_Meridian", "Standard_Parallel_1", "Standard_Parallel_2", "Latitude_Of_Origin" };
            return names.Select(n => (IParameter)new ParameterClass { Name = n, Value = n == "Scale_Factor" ? 1 : 0 }).ToArray();
        }
    }

    public class ParameterClass : SRInfo, IParameterEdit
    {
        public double Value { get; set; }
    }

    public abstract class SpatialReferenceBase : SRInfo, ISpatialReference, ISpatialReferenceResolution, ISpatialReferenceTolerance,
        IControlPrecision2, IClone, IESRISpatialReferenceGEN2, IPersistStream
    {
        internal double xMin = double.NaN, xMax, yMin, yMax;
        internal double xyResolution = double.NaN, xyTolerance = double.NaN;
        public bool IsHighPrecision { get; set; } = true;
        internal abstract double DefaultResolution { get; }
        public void SetDomain(double xMin, double xMax, double yMin, double yMax) { this.xMin = xMin; this.xMax = xMax; this.yMin = yMin; this.yMax = yMax; }

        public DoubleByBoolIndexer XYResolution => new DoubleByBoolIndexer(get_XYResolution, set_XYResolution);
        public double get_XYResolution(bool standardUnits) => double.IsNaN(xyResolution) ? DefaultResolution : xyResolution;
        public void set_XYResolution(bool standardUnits, double value) { xyResolution = value; }
        /// <summary>
        /// This stub sets the same fixed domain for every projected and unknown system, whatever
        /// its projection or units, whereas ArcObjects derives the domain from the horizon of the
        /// coordinate system.
        /// </summary>
        public virtual void ConstructFromHorizon() { xMin = -5000000; yMin = -5000000; xMax = 900714099.3; yMax = 900714099.3; }
        public void SetDefaultXYResolution() { xyResolution = DefaultResolution; }
        public double XYTolerance { get => double.IsNaN(xyTolerance) ? get_XYResolution(false) * 10 : xyTolerance; set => xyTolerance = value; }
        public void SetDefaultXYTolerance() { xyTolerance = get_XYResolution(false) * 10; }
        public void SetMinimumXYTolerance() { xyTolerance = get_XYResolution(false) * 2; }

        public void exportToESRISpatialReference(out string buffer, out int bytes) { buffer = SrWkt.Write(this); bytes = buffer.Length; }
        internal virtual void CopyFrom(SpatialReferenceBase o)
        {
            SetInfo(o.Name, o.Alias, o.Abbreviation, o.Remarks); FactoryCode = o.FactoryCode;
            xMin = o.xMin; xMax = o.xMax; yMin = o.yMin; yMax = o.yMax;
            xyResolution = o.xyResolution; xyTolerance = o.xyTolerance; IsHighPrecision = o.IsHighPrecision;
        }

        public IClone Clone() { var c = (SpatialReferenceBase)Activator.CreateInstance(GetType()); c.CopyFrom(this); return c; }
        public bool IsEqual(IClone other) => other is SpatialReferenceBase o && o.GetType() == GetType() && SrWkt.Signature(o) == SrWkt.Signature(this);

        // IPersistStream: the ESRI text form plus precision values
        public void Save(IStream pstm, int fClearDirty)
        {
            // The stream layout is this stub's own (class name, ESRI text, six doubles and a flag
            // written by BinaryWriter), so it neither reads nor writes the form ArcObjects
            // persists a spatial reference in; fClearDirty is not read.
            var w = new BinaryWriter(pstm.BaseStream);
            w.Write(GetType().Name); w.Write(SrWkt.Write(this));
            foreach (var d in new[] { xMin, xMax, yMin, yMax, xyResolution, xyTolerance }) w.Write(d);
            w.Write(IsHighPrecision); w.Flush();
        }
        public void Load(IStream pstm)
        {
            var r = new BinaryReader(pstm.BaseStream);
            string kind = r.ReadString();
            if (kind != GetType().Name) throw new InvalidDataException("stream holds a " + kind);
            CopyFrom(SrWkt.Parse(r.ReadString()));
            xMin = r.ReadDouble(); xMax = r.ReadDouble(); yMin = r.ReadDouble(); yMax = r.ReadDouble();
            xyResolution = r.ReadDouble(); xyTolerance = r.ReadDouble();
            IsHighPrecision = r.ReadBoolean();
        }
        public override string ToString() => SrWkt.Write(this);
    }

    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("FBF4C1A7-F6C8-11D1-A3F3-0000F8775DF6"),
        System.Runtime.InteropServices.CoClass(typeof(UnknownCoordinateSystemClass))]
    public interface UnknownCoordinateSystem : IUnknownCoordinateSystem { }

    public class UnknownCoordinateSystemClass : SpatialReferenceBase, UnknownCoordinateSystem
    {
        public UnknownCoordinateSystemClass() { Name = "Unknown"; }
        internal override double DefaultResolution => 0.0001;
    }

    public class GeographicCoordinateSystemClass : SpatialReferenceBase, IGeographicCoordinateSystem2, IGeographicCoordinateSystemEdit
    {
        public IDatum Datum { get; set; }
        public IPrimeMeridian PrimeMeridian { get; set; }
        public IAngularUnit CoordinateUnit { get; set; }
        internal override double DefaultResolution => 0.000000001;
        public override void ConstructFromHorizon() { xMin = -400; yMin = -400; xMax = 900719925.474099; yMax = 900719925.474099; }
        public void DefineEx(string name, string alias, string abbreviation, string remarks, string useage,
            IDatum datum, IPrimeMeridian primeMeridian, IAngularUnit geographicUnit)
        {
            SetInfo(name, alias, abbreviation, remarks);
            Datum = datum; PrimeMeridian = primeMeridian; CoordinateUnit = geographicUnit;
        }
        internal override void CopyFrom(SpatialReferenceBase o)
        {
            base.CopyFrom(o);
            var g = (GeographicCoordinateSystemClass)o; Datum = g.Datum; PrimeMeridian = g.PrimeMeridian; CoordinateUnit = g.CoordinateUnit;
        }
    }

    public class ProjectedCoordinateSystemClass : SpatialReferenceBase, IProjectedCoordinateSystem2, IProjectedCoordinateSystem4GEN,
        IProjectedCoordinateSystemEdit
    {
        internal List<ParameterClass> Parameters = new List<ParameterClass>();
        public IGeographicCoordinateSystem GeographicCoordinateSystem { get; set; }
        public IProjection Projection { get; set; }
        public ILinearUnit CoordinateUnit { get; set; }
        internal override double DefaultResolution => 0.0001 / (CoordinateUnit?.MetersPerUnit ?? 1);
        internal double Param(string name, double dflt = 0)
        {
            var p = Parameters.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            return p == null ? dflt : p.Value;
        }
        internal void SetParam(string name, double v)
        {
            var p = Parameters.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (p == null) Parameters.Add(new ParameterClass { Name = name, Value = v }); else p.Value = v;
        }
        public double FalseEasting { get => Param("False_Easting"); set => SetParam("False_Easting", value); }
        public double FalseNorthing { get => Param("False_Northing"); set => SetParam("False_Northing", value); }
        public double ScaleFactor { get => Param("Scale_Factor", 1); set => SetParam("Scale_Factor", value); }
        public double LongitudeOfOrigin { get => Param("Longitude_Of_Origin", Param("Central_Meridian")); set => SetParam("Longitude_Of_Origin", value); }
        public double CentralParallel { get => Param("Latitude_Of_Origin", Param("Central_Parallel")); set => SetParam("Latitude_Of_Origin", value); }
        public double get_CentralMeridian(bool inDegrees)
        {
            double d = Param("Central_Meridian", Param("Longitude_Of_Center"));
            return inDegrees ? d : d * Math.PI / 180;
        }
        public void GetParameters(ref IParameter[] parameters)
        {
            int n = parameters == null ? Parameters.Count : Math.Min(parameters.Length, Parameters.Count);
            if (parameters == null) parameters = new IParameter[n];
            for (int i = 0; i < n; i++) parameters[i] = Parameters[i];
        }
        public void Define(ref object name, ref object alias, ref object abbreviation, ref object remarks, ref object usage,
            ref object geographicCoordinateSystem, ref object projectedUnit, ref object projection, ref object parameters)
        {
            Define(name, alias, abbreviation, remarks, usage, geographicCoordinateSystem, projectedUnit, projection, parameters);
        }
        public void Define(object name, object alias, object abbreviation, object remarks, object usage,
            object geographicCoordinateSystem, object projectedUnit, object projection, object parameters)
        {
            var ps = (parameters as IEnumerable<IParameter> ?? (parameters as System.Collections.IEnumerable)?.OfType<IParameter>() ?? new IParameter[0]).ToArray();
            DefineEx(name as string, alias as string, abbreviation as string, remarks as string, usage as string,
                (IGeographicCoordinateSystem)geographicCoordinateSystem, (ILinearUnit)projectedUnit, (IProjection)projection, ref ps);
        }
        public void DefineEx(string name, string alias, string abbreviation, string remarks, string usage,
            IGeographicCoordinateSystem geographicCoordinateSystem, ILinearUnit projectedUnit, IProjection projection, ref IParameter[] parameters)
        {
            if (geographicCoordinateSystem == null || projection == null) throw new ArgumentException("A projected coordinate system needs a geographic system and a projection.");
            SetInfo(name, alias, abbreviation, remarks);
            GeographicCoordinateSystem = geographicCoordinateSystem; CoordinateUnit = projectedUnit; Projection = projection;
            Parameters = (parameters ?? new IParameter[0]).Where(p => p != null).Select(p => new ParameterClass { Name = p.Name, Value = p.Value, FactoryCode = p.FactoryCode }).ToList();
        }
        internal override void CopyFrom(SpatialReferenceBase o)
        {
            base.CopyFrom(o);
            var p = (ProjectedCoordinateSystemClass)o;
            GeographicCoordinateSystem = p.GeographicCoordinateSystem; Projection = p.Projection; CoordinateUnit = p.CoordinateUnit;
            Parameters = p.Parameters.Select(x => new ParameterClass { Name = x.Name, Value = x.Value, FactoryCode = x.FactoryCode }).ToList();
        }
    }

    public class CoordinateFrameTransformationClass : SRInfo, IGeoTransformation, ICoordinateFrameTransformation
    {
        /// <summary>
        /// The seven parameters and the two systems are stored but never read in this class, so in
        /// this stub the transformation changes no coordinates, unlike an ArcObjects coordinate
        /// frame transformation, which shifts coordinates between datums when it is used in a
        /// projection.
        /// </summary>
        private double[] prm = new double[7];
        private ISpatialReference from, to;
        public new string Name { get => base.Name; set => base.Name = value; }
        public void PutSpatialReferences(ISpatialReference from, ISpatialReference to) { this.from = from; this.to = to; }
        public void PutParameters(double dx, double dy, double dz, double rx, double ry, double rz, double ds) { prm = new[] { dx, dy, dz, rx, ry, rz, ds }; }
    }

    // Projecting: coordinates between two coordinate systems through ProjNET, built from the ESRI text the systems keep
    // (Gauss_Kruger is ProjNET's Transverse_Mercator). No datum shift: as ArcObjects without a geographic transformation,
    // longitude and latitude on the one system's geographic system are kept on the other's, whatever their spheroids.
    // Unknown systems, and systems ProjNET cannot build, keep the coordinates.
    internal static class SrProjection
    {
        static readonly Dictionary<string, Func<double, double, (double, double)>> cache = new Dictionary<string, Func<double, double, (double, double)>>();

        public static Func<Vtx, Vtx> Between(ISpatialReference from, ISpatialReference to)
        {
            if (!(from is SpatialReferenceBase a) || !(to is SpatialReferenceBase b) || a is UnknownCoordinateSystemClass || b is UnknownCoordinateSystemClass) return null;
            string sa = SrWkt.Signature(a), sb = SrWkt.Signature(b);
            if (sa == sb) return null;
            Func<double, double, (double, double)> t;
            lock (cache) if (!cache.TryGetValue(sa + ">" + sb, out t)) cache[sa + ">" + sb] = t = Create(a, b);
            if (t == null) return null;
            return v => { var (x, y) = t(v.X, v.Y); v.X = x; v.Y = y; return v; };
        }

        static Func<double, double, (double, double)> Create(SpatialReferenceBase a, SpatialReferenceBase b)
        {
            var f = new ProjNet.CoordinateSystems.CoordinateSystemFactory();
            var ctf = new ProjNet.CoordinateSystems.Transformations.CoordinateTransformationFactory();
            ProjNet.CoordinateSystems.CoordinateSystem Cs(SpatialReferenceBase s) => f.CreateFromWkt(SrWkt.Write(s).Replace("\"Gauss_Kruger\"", "\"Transverse_Mercator\""));
            ProjNet.CoordinateSystems.GeographicCoordinateSystem Geo(ProjNet.CoordinateSystems.CoordinateSystem c) =>
                (c as ProjNet.CoordinateSystems.ProjectedCoordinateSystem)?.GeographicCoordinateSystem ?? (ProjNet.CoordinateSystems.GeographicCoordinateSystem)c;
            try
            {
                ProjNet.CoordinateSystems.CoordinateSystem ca = Cs(a), cb = Cs(b);
                var toGeo = ctf.CreateFromCoordinateSystems(ca, Geo(ca)).MathTransform;
                var fromGeo = ctf.CreateFromCoordinateSystems(Geo(cb), cb).MathTransform;
                return (x, y) => { var (lon, lat) = toGeo.Transform(x, y); return fromGeo.Transform(lon, lat); };
            }
            catch (Exception) { return null; }
        }
    }
}
