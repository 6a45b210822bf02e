// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): the spatial reference factory (coordinate systems by code, from and to ESRI .prj text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ESRI.ArcGIS.Geometry
{
    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory3
    {
        /// <summary>
        /// Only the four geographic systems listed in SrCodes are known in this stub, and any other
        /// code throws ArgumentException, whereas ArcObjects accepts its whole catalogue of
        /// predefined geographic coordinate system codes.
        /// </summary>
        public IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType) => SrCodes.Gcs(gcsType);
        /// <summary>
        /// Only the Beijing 1954, Xian 1980 and CGCS2000 Gauss-Kruger code ranges and the WGS 1984
        /// UTM zones are known in this stub, and any other code throws ArgumentException, whereas
        /// ArcObjects accepts its whole catalogue of predefined projected coordinate system codes.
        /// </summary>
        public IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType) => SrCodes.Pcs(pcsType);
        public ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile)
        {
            if (!File.Exists(prjFile)) throw new FileNotFoundException("The .prj file does not exist.", prjFile);
            return SrWkt.Parse(File.ReadAllText(prjFile, Encoding.Default));
        }
        public void CreateESRISpatialReference(string spatialReferenceInfo, out ISpatialReference spatialReference, out int bytesRead)
        {
            spatialReference = SrWkt.Parse(spatialReferenceInfo); bytesRead = spatialReferenceInfo?.Length ?? 0;
        }
        /// <summary>
        /// Only meter, foot, kilometer, radian and degree are known in this stub, and other unit
        /// codes throw ArgumentException, unlike ArcObjects, which predefines many more linear and
        /// angular units.
        /// </summary>
        public IUnit CreateUnit(int unitType) => SrCodes.Unit(unitType);
        /// <summary>
        /// Only five projection codes are known in this stub, and any other throws
        /// ArgumentException, unlike ArcObjects, which predefines many more projections.
        /// </summary>
        public IProjection CreateProjection(int projectionType) => SrCodes.Projection(projectionType);
        /// <summary>
        /// Only Greenwich is built in this stub, and any other prime meridian code throws
        /// ArgumentException, although ArcObjects also predefines other prime meridians such as
        /// Paris.
        /// </summary>
        public IPrimeMeridian CreatePrimeMeridian(int primeMeridianType)
        {
            if (primeMeridianType != (int)esriSRPrimeMType.esriSRPrimeM_Greenwich) throw new ArgumentException("Unknown prime meridian code " + primeMeridianType);
            return new PrimeMeridianClass { Name = "Greenwich", FactoryCode = (int)esriSRPrimeMType.esriSRPrimeM_Greenwich, Longitude = 0 };
        }
        public ISpatialReference ConstructHighPrecisionSpatialReference(ISpatialReference inSR, int xyClusterTolerance, int zClusterTolerance, int mClusterTolerance)
        {
            var c = (SpatialReferenceBase)((SpatialReferenceBase)inSR).Clone();
            c.IsHighPrecision = true;
            return c;
        }
    }

    // The coordinate systems known by code: Chinese geographic systems and their Gauss-Kruger zones, WGS 1984 and its UTM zones.
    internal static class SrCodes
    {
        internal static readonly (int code, string name, double a, double invf)[] Spheroids =
        {
            (7024, "Krasovsky_1940", 6378245.0, 298.3), (7049, "Xian_1980", 6378140.0, 298.257),
            (1024, "CGCS2000", 6378137.0, 298.257222101), (7030, "WGS_1984", 6378137.0, 298.257223563)
        };
        static readonly (int code, string name, string datum, int datumCode, int sph, string prefix)[] gcs =
        {
            (4214, "GCS_Beijing_1954", "D_Beijing_1954", 6214, 7024, "Beijing_1954"),
            (4610, "GCS_Xian_1980", "D_Xian_1980", 6610, 7049, "Xian_1980"),
            (4490, "GCS_China_Geodetic_Coordinate_System_2000", "D_China_2000", 1043, 1024, "CGCS2000"),
            (4326, "GCS_WGS_1984", "D_WGS_1984", 6326, 7030, "WGS_1984"),
        };

        public static GeographicCoordinateSystemClass Gcs(int code)
        {
            var g = gcs.FirstOrDefault(x => x.code == code);
            if (g.name == null) throw new ArgumentException("Unknown geographic coordinate system code " + code);
            var s = Spheroids.First(x => x.code == g.sph);
            var r = new GeographicCoordinateSystemClass
            {
                Name = g.name, FactoryCode = code,
                Datum = new DatumClass { Name = g.datum, FactoryCode = g.datumCode, Spheroid = new SpheroidClass { Name = s.name, FactoryCode = s.code, SemiMajorAxis = s.a, Flattening = 1 / s.invf } },
                PrimeMeridian = new PrimeMeridianClass { Name = "Greenwich", FactoryCode = (int)esriSRPrimeMType.esriSRPrimeM_Greenwich },
                CoordinateUnit = (IAngularUnit)Unit((int)esriSRUnitType.esriSRUnit_Degree)
            };
            r.ConstructFromHorizon(); r.SetDefaultXYResolution(); r.SetDefaultXYTolerance();
            return r;
        }

        public static IUnit Unit(int code)
        {
            switch (code)
            {
                case 9001: return new LinearUnitClass { Name = "Meter", FactoryCode = 9001, MetersPerUnit = 1 };
                case 9002: return new LinearUnitClass { Name = "Foot", FactoryCode = 9002, MetersPerUnit = 0.3048 };
                case 9036: return new LinearUnitClass { Name = "Kilometer", FactoryCode = 9036, MetersPerUnit = 1000 };
                case 9101: return new AngularUnitClass { Name = "Radian", FactoryCode = 9101, RadiansPerUnit = 1 };
                case 9102: return new AngularUnitClass { Name = "Degree", FactoryCode = 9102, RadiansPerUnit = Math.PI / 180 };
            }
            throw new ArgumentException("Unknown unit code " + code);
        }

        public static IProjection Projection(int code)
        {
            switch (code)
            {
                case 43005: return new ProjectionClass { Name = "Gauss_Kruger", FactoryCode = code };
                case 43006: return new ProjectionClass { Name = "Transverse_Mercator", FactoryCode = code };
                case 43004: return new ProjectionClass { Name = "Mercator", FactoryCode = code };
                case 43007: return new ProjectionClass { Name = "Albers", FactoryCode = code };
                case 43020: return new ProjectionClass { Name = "Lambert_Conformal_Conic", FactoryCode = code };
            }
            throw new ArgumentException("Unknown projection code " + code);
        }

        // (name, gcs code, central meridian, false easting, false northing, scale, projection) computed from the code
        static bool Describe(int code, out string name, out int g, out double cm, out double fe, out double fn, out double k, out string proj)
        {
            name = null; g = 0; cm = 0; fe = 500000; fn = 0; k = 1; proj = "Gauss_Kruger";
            (int from, int to, int gc, int kind)[] ranges =
            {
                (21413, 21423, 4214, 0), (21453, 21463, 4214, 4), (2401, 2421, 4214, 2), (2422, 2442, 4214, 3),
                (2327, 2337, 4610, 0), (2338, 2348, 4610, 1), (2349, 2369, 4610, 2), (2370, 2390, 4610, 3),
                (4491, 4501, 4490, 0), (4502, 4512, 4490, 1), (4513, 4533, 4490, 2), (4534, 4554, 4490, 3),
            };
            foreach (var r in ranges)
            {
                if (code < r.from || code > r.to) continue;
                int i = code - r.from, gc = r.gc; g = gc;
                string pre = gcs.First(x => x.code == gc).prefix;
                switch (r.kind)
                {
                    case 0: { int z = 13 + i; cm = 6 * z - 3; fe = z * 1000000 + 500000; name = pre + "_GK_Zone_" + z; break; }
                    case 1: { cm = 75 + 6 * i; name = pre + "_GK_CM_" + cm + "E"; break; }
                    case 2: { int z = 25 + i; cm = 3 * z; fe = z * 1000000 + 500000; name = pre + "_3_Degree_GK_Zone_" + z; break; }
                    case 3: { cm = 75 + 3 * i; name = pre + "_3_Degree_GK_CM_" + cm + "E"; break; }
                    case 4: { int z = 13 + i; cm = 6 * z - 3; name = pre + "_GK_Zone_" + z + "N"; break; }
                }
                return true;
            }
            if ((code >= 32601 && code <= 32660) || (code >= 32701 && code <= 32760))
            {
                int z = code % 100; bool south = code >= 32701;
                g = 4326; cm = 6 * z - 183; k = 0.9996; fn = south ? 10000000 : 0; proj = "Transverse_Mercator";
                name = "WGS_1984_UTM_Zone_" + z + (south ? "S" : "N");
                return true;
            }
            return false;
        }

        public static ProjectedCoordinateSystemClass Pcs(int code)
        {
            if (!Describe(code, out var name, out var g, out var cm, out var fe, out var fn, out var k, out var proj))
                throw new ArgumentException("Unknown projected coordinate system code " + code);
            var r = new ProjectedCoordinateSystemClass
            {
                Name = name, FactoryCode = code, GeographicCoordinateSystem = Gcs(g),
                Projection = new ProjectionClass { Name = proj, FactoryCode = proj == "Gauss_Kruger" ? (int)esriSRProjectionType.esriSRProjection_GaussKruger : (int)esriSRProjectionType.esriSRProjection_TransverseMercator },
                CoordinateUnit = (ILinearUnit)Unit((int)esriSRUnitType.esriSRUnit_Meter)
            };
            r.SetParam("False_Easting", fe); r.SetParam("False_Northing", fn); r.SetParam("Central_Meridian", cm);
            r.SetParam("Scale_Factor", k); r.SetParam("Latitude_Of_Origin", 0);
            r.ConstructFromHorizon(); r.SetDefaultXYResolution(); r.SetDefaultXYTolerance();
            return r;
        }

        static Dictionary<string, int> byName;
        public static int CodeOf(string name, bool projected)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            if (byName == null)
            {
                var d = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                foreach (var x in gcs) d[x.name] = x.code;
                foreach (var c in Enumerable.Range(2300, 2300).Concat(Enumerable.Range(4400, 200)).Concat(Enumerable.Range(21400, 100)).Concat(Enumerable.Range(32601, 160)))
                    if (Describe(c, out var n, out _, out _, out _, out _, out _, out _)) d[n] = c;
                byName = d;
            }
            return byName.TryGetValue(name, out int code) && (code > 5000 || code < 4000 || code >= 4491) == projected ? code : 0;
        }
    }

    // Reads and writes the ESRI well-known text of a coordinate system (the .prj form).
    internal static class SrWkt
    {
        const string UnknownText = "{B286C06B-0879-11D2-AACA-00C04FA33C20}";

        class Node { public string Key; public List<object> Args = new List<object>(); }

        static string Num(double d)
        {
            string s = d.ToString("G15", CultureInfo.InvariantCulture);
            return s.Contains(".") || s.Contains("E") ? s : s + ".0";
        }
        static string Q(string s) => "\"" + (s ?? "") + "\"";

        public static string Write(SpatialReferenceBase sr)
        {
            switch (sr)
            {
                case ProjectedCoordinateSystemClass p:
                    {
                        var sb = new StringBuilder("PROJCS[" + Q(p.Name) + ",");
                        sb.Append(p.GeographicCoordinateSystem is GeographicCoordinateSystemClass g ? Write(g) : "GEOGCS[\"\"]");
                        sb.Append(",PROJECTION[" + Q(p.Projection?.Name) + "]");
                        foreach (var prm in p.Parameters) sb.Append(",PARAMETER[" + Q(prm.Name) + "," + Num(prm.Value) + "]");
                        sb.Append(",UNIT[" + Q(p.CoordinateUnit?.Name ?? "Meter") + "," + Num(p.CoordinateUnit?.MetersPerUnit ?? 1) + "]]");
                        return sb.ToString();
                    }
                case GeographicCoordinateSystemClass g:
                    {
                        var s = g.Datum?.Spheroid;
                        double invf = s == null || s.Flattening == 0 ? 0 : 1 / s.Flattening;
                        return "GEOGCS[" + Q(g.Name) + ",DATUM[" + Q(g.Datum?.Name) + ",SPHEROID[" + Q(s?.Name) + "," + Num(s?.SemiMajorAxis ?? 0) + "," + Num(invf) + "]]" +
                            ",PRIMEM[" + Q(g.PrimeMeridian?.Name ?? "Greenwich") + "," + Num(g.PrimeMeridian?.get_Longitude(true) ?? 0) + "]" +
                            ",UNIT[" + Q(g.CoordinateUnit?.Name ?? "Degree") + "," + Num(g.CoordinateUnit?.RadiansPerUnit ?? Math.PI / 180) + "]]";
                    }
            }
            return UnknownText;
        }

        public static string Signature(SpatialReferenceBase sr)
        {
            string R(double d) => Math.Round(d, 9).ToString(CultureInfo.InvariantCulture);
            switch (sr)
            {
                case ProjectedCoordinateSystemClass p:
                    return "P|" + (p.GeographicCoordinateSystem is SpatialReferenceBase g ? Signature(g) : "") + "|" + p.Projection?.Name + "|" +
                        string.Join(";", p.Parameters.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase).Select(x => x.Name.ToUpperInvariant() + "=" + R(x.Value))) +
                        "|" + R(p.CoordinateUnit?.MetersPerUnit ?? 1);
                case GeographicCoordinateSystemClass gc:
                    return "G|" + R(gc.Datum?.Spheroid?.SemiMajorAxis ?? 0) + "|" + R((gc.Datum?.Spheroid?.Flattening ?? 0) * 1e9) + "|" +
                        R(gc.PrimeMeridian?.get_Longitude(true) ?? 0) + "|" + R(gc.CoordinateUnit?.RadiansPerUnit ?? 0);
            }
            return "U";
        }

        public static SpatialReferenceBase Parse(string text)
        {
            text = text?.Trim() ?? "";
            if (text.Length == 0 || text.StartsWith("{")) return new UnknownCoordinateSystemClass();
            int pos = 0;
            var n = ReadNode(text, ref pos);
            switch (n.Key.ToUpperInvariant())
            {
                case "PROJCS": return Projected(n);
                case "GEOGCS": return Geographic(n);
                case "UNKNOWN": case "LOCAL_CS": return new UnknownCoordinateSystemClass();
            }
            throw new ArgumentException("Not a coordinate system text: " + n.Key);
        }

        static Node ReadNode(string s, ref int i)
        {
            SkipWs(s, ref i);
            int st = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
            var n = new Node { Key = s.Substring(st, i - st) };
            SkipWs(s, ref i);
            if (i >= s.Length || (s[i] != '[' && s[i] != '(')) throw new ArgumentException("Bad coordinate system text near " + st);
            char close = s[i] == '[' ? ']' : ')'; i++;
            while (true)
            {
                SkipWs(s, ref i);
                if (i >= s.Length) throw new ArgumentException("Unterminated coordinate system text");
                if (s[i] == close || s[i] == ']' || s[i] == ')') { i++; break; }
                if (s[i] == ',') { i++; continue; }
                if (s[i] == '"')
                {
                    int e = s.IndexOf('"', i + 1); if (e < 0) throw new ArgumentException("Unterminated string");
                    n.Args.Add(s.Substring(i + 1, e - i - 1)); i = e + 1;
                }
                else if (char.IsLetter(s[i]))
                {
                    int save = i;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                    int j = i; SkipWs(s, ref j);
                    if (j < s.Length && (s[j] == '[' || s[j] == '(')) { i = save; n.Args.Add(ReadNode(s, ref i)); }
                    else n.Args.Add(s.Substring(save, i - save));
                }
                else
                {
                    int e = i;
                    while (e < s.Length && s[e] != ',' && s[e] != ']' && s[e] != ')') e++;
                    string tok = s.Substring(i, e - i).Trim(); i = e;
                    n.Args.Add(double.TryParse(tok, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (object)d : tok);
                }
            }
            return n;
        }
        static void SkipWs(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static string Str(Node n, int i) => n.Args.Count > i ? n.Args[i] as string ?? Convert.ToString(n.Args[i], CultureInfo.InvariantCulture) : "";
        static double Dbl(Node n, int i) => n.Args.Count > i && n.Args[i] is double d ? d : 0;
        static Node Child(Node n, string key) => n.Args.OfType<Node>().FirstOrDefault(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));
        static int Authority(Node n)
        {
            var a = Child(n, "AUTHORITY");
            return a != null && int.TryParse(Str(a, 1), out int c) ? c : 0;
        }
        static string EsriName(string s) => string.Join("_", (s ?? "").Split('_').Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p.Substring(1)));

        static GeographicCoordinateSystemClass Geographic(Node n)
        {
            var g = new GeographicCoordinateSystemClass { Name = Str(n, 0) };
            var dn = Child(n, "DATUM");
            var sn = dn == null ? null : Child(dn, "SPHEROID");
            double invf = sn == null ? 0 : Dbl(sn, 2);
            var sph = new SpheroidClass { Name = sn == null ? "" : Str(sn, 0), SemiMajorAxis = sn == null ? 0 : Dbl(sn, 1), Flattening = invf == 0 ? 0 : 1 / invf };
            if (sn != null) sph.FactoryCode = Authority(sn);
            g.Datum = new DatumClass { Name = dn == null ? "" : Str(dn, 0), Spheroid = sph, FactoryCode = dn == null ? 0 : Authority(dn) };
            var pm = Child(n, "PRIMEM");
            g.PrimeMeridian = new PrimeMeridianClass { Name = pm == null ? "Greenwich" : Str(pm, 0), Longitude = pm == null ? 0 : Dbl(pm, 1), FactoryCode = pm != null && Str(pm, 0) == "Greenwich" ? (int)esriSRPrimeMType.esriSRPrimeM_Greenwich : 0 };
            var un = Child(n, "UNIT");
            double rpu = un == null ? Math.PI / 180 : Dbl(un, 1);
            g.CoordinateUnit = new AngularUnitClass { Name = un == null ? "Degree" : Str(un, 0), RadiansPerUnit = rpu, FactoryCode = Math.Abs(rpu - Math.PI / 180) < 1e-12 ? (int)esriSRUnitType.esriSRUnit_Degree : 0 };
            g.FactoryCode = Authority(n);
            if (g.FactoryCode == 0) g.FactoryCode = SrCodes.CodeOf(g.Name, false);
            g.ConstructFromHorizon(); g.SetDefaultXYResolution(); g.SetDefaultXYTolerance();
            return g;
        }

        static ProjectedCoordinateSystemClass Projected(Node n)
        {
            var p = new ProjectedCoordinateSystemClass { Name = Str(n, 0) };
            var gn = Child(n, "GEOGCS");
            p.GeographicCoordinateSystem = gn == null ? null : Geographic(gn);
            var pr = Child(n, "PROJECTION");
            string pname = pr == null ? "" : EsriName(Str(pr, 0));
            p.Projection = new ProjectionClass { Name = pname, FactoryCode = pname == "Gauss_Kruger" ? (int)esriSRProjectionType.esriSRProjection_GaussKruger : pname == "Transverse_Mercator" ? (int)esriSRProjectionType.esriSRProjection_TransverseMercator : 0 };
            foreach (var prm in n.Args.OfType<Node>().Where(c => string.Equals(c.Key, "PARAMETER", StringComparison.OrdinalIgnoreCase)))
                p.Parameters.Add(new ParameterClass { Name = EsriName(Str(prm, 0)), Value = Dbl(prm, 1) });
            var un = n.Args.OfType<Node>().LastOrDefault(c => string.Equals(c.Key, "UNIT", StringComparison.OrdinalIgnoreCase));
            double mpu = un == null ? 1 : Dbl(un, 1);
            p.CoordinateUnit = new LinearUnitClass { Name = un == null ? "Meter" : Str(un, 0), MetersPerUnit = mpu, FactoryCode = mpu == 1 ? (int)esriSRUnitType.esriSRUnit_Meter : 0 };
            p.FactoryCode = Authority(n);
            if (p.FactoryCode == 0) p.FactoryCode = SrCodes.CodeOf(p.Name, true);
            p.ConstructFromHorizon(); p.SetDefaultXYResolution(); p.SetDefaultXYTolerance();
            return p;
        }
    }
}
