using System;
using System.Collections;
using System.IO;
using System.Text;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.Utility
{
    /// <summary>Builds, compares, reads and writes spatial references (ESRI well-known text, .prj files).</summary>
    public static class SpatialReferenceUtil
    {
        /// <summary>Geographic coordinate system code of a datum (Beijing 1954, Xian 1980, CGCS2000; custom falls back to CGCS2000).</summary>
        private static int GcsCode(enumDatum datum)
        {
            switch (datum)
            {
                case enumDatum.enumBEIJING1954: return (int)esriSRGeoCSType.esriSRGeoCS_Beijing1954;
                case enumDatum.enumXIAN1980: return (int)esriSRGeoCSType.esriSRGeoCS_Xian1980;
                default: return 4490;
            }
        }

        /// <summary>The geographic coordinate system of the datum.</summary>
        public static ISpatialReference CreateGCSSpatialReference(enumDatum datum)
        {
            ISpatialReferenceFactory factory = new SpatialReferenceEnvironmentClass();
            return factory.CreateGeographicCoordinateSystem(GcsCode(datum));
        }

        /// <summary>
        /// A Gauss-Kruger projected coordinate system on the datum. <paramref name="zone"/> is the zone number
        /// (a value above 60 is taken as the central meridian in degrees). Zone types 1 and 3 put the zone
        /// number before the 500000 m false easting; 1 and 2 are 3° zones, 3 and 4 are 6° zones.
        /// </summary>
        public static ISpatialReference CreatePRJSpatialReference(enumDatum datum, enumPrjType prjType, enumZoneType zoneType, int zone)
        {
            bool three = zoneType == enumZoneType.eZoneType1 || zoneType == enumZoneType.eZoneType2;
            bool withZone = zoneType == enumZoneType.eZoneType1 || zoneType == enumZoneType.eZoneType3;
            int zoneNo, cm;
            if (zone > 60)
            {
                cm = zone;
                zoneNo = three ? (int)Math.Round(cm / 3.0) : (int)Math.Floor((cm + 3) / 6.0);
            }
            else
            {
                zoneNo = zone;
                cm = three ? 3 * zoneNo : 6 * zoneNo - 3;
            }
            int code = PcsCode(datum, three, withZone, zoneNo, cm);
            ISpatialReferenceFactory factory = new SpatialReferenceEnvironmentClass();
            if (code > 0)
            {
                try { return factory.CreateProjectedCoordinateSystem(code); }
                catch (ArgumentException) { }
            }
            // Not a known code: define it from its parts.
            IGeographicCoordinateSystem gcs = factory.CreateGeographicCoordinateSystem(GcsCode(datum));
            IProjection projection = factory.CreateProjection((int)esriSRProjectionType.esriSRProjection_GaussKruger);
            ILinearUnit unit = (ILinearUnit)factory.CreateUnit((int)esriSRUnitType.esriSRUnit_Meter);
            IParameter[] ps = ((IProjectionGEN)projection).GetDefaultParameters();
            double fe = withZone ? zoneNo * 1000000.0 + 500000.0 : 500000.0;
            foreach (IParameter p in ps)
            {
                if (p.Name == "False_Easting") p.Value = fe;
                else if (p.Name == "Central_Meridian") p.Value = cm;
                else if (p.Name == "Scale_Factor") p.Value = 1;
                else p.Value = 0;
            }
            string prefix = gcs.Name.StartsWith("GCS_") ? gcs.Name.Substring(4) : gcs.Name;
            if (prefix.StartsWith("China_Geodetic")) prefix = "CGCS2000";
            string name = prefix + (three ? "_3_Degree" : "") + "_GK_" + (withZone ? "Zone_" + zoneNo : "CM_" + cm + "E");
            IProjectedCoordinateSystem pcs = new ProjectedCoordinateSystemClass();
            ((IProjectedCoordinateSystemEdit)pcs).DefineEx(name, name, "", "", "", gcs, unit, projection, ref ps);
            return pcs;
        }

        /// <summary>The factory code of a Chinese Gauss-Kruger system, 0 when there is none.</summary>
        private static int PcsCode(enumDatum datum, bool three, bool withZone, int zoneNo, int cm)
        {
            if (three)
            {
                if (withZone && (zoneNo < 25 || zoneNo > 45)) return 0;
                if (!withZone && (cm < 75 || cm > 135 || cm % 3 != 0)) return 0;
            }
            else
            {
                if (withZone && (zoneNo < 13 || zoneNo > 23)) return 0;
                if (!withZone && (cm < 75 || cm > 135 || (cm - 75) % 6 != 0)) return 0;
            }
            int z3 = zoneNo - 25, z6 = zoneNo - 13, c3 = (cm - 75) / 3, c6 = (cm - 75) / 6;
            switch (datum)
            {
                case enumDatum.enumBEIJING1954:
                    if (three) return withZone ? 2401 + z3 : 2422 + c3;
                    return withZone ? 21413 + z6 : 21453 + z6;
                case enumDatum.enumXIAN1980:
                    if (three) return withZone ? 2349 + z3 : 2370 + c3;
                    return withZone ? 2327 + z6 : 2338 + c6;
                default:
                    if (three) return withZone ? 4513 + z3 : 4534 + c3;
                    return withZone ? 4491 + z6 : 4502 + c6;
            }
        }

        /// <summary>The spatial reference written as ESRI well-known text; empty for null.</summary>
        public static string GetSpatialReferenceWkt(ISpatialReference spatialReference)
        {
            if (spatialReference == null) return string.Empty;
            IESRISpatialReferenceGEN gen = spatialReference as IESRISpatialReferenceGEN;
            if (gen == null) return string.Empty;
            string text; int bytes;
            gen.exportToESRISpatialReference(out text, out bytes);
            return text ?? string.Empty;
        }

        /// <summary>The spatial reference described by ESRI well-known text; null for empty text.</summary>
        public static ISpatialReference CreateSpatialReferenceFromWkt(string wkt)
        {
            if (string.IsNullOrEmpty(wkt) || wkt.Trim().Length == 0) return null;
            ISpatialReferenceFactory factory = new SpatialReferenceEnvironmentClass();
            ISpatialReference sr; int bytes;
            factory.CreateESRISpatialReference(wkt.Trim(), out sr, out bytes);
            return sr;
        }

        /// <summary>The spatial reference of a .prj file.</summary>
        public static ISpatialReference CreateSpatialReferenceByPrjFile(string prjFile)
        {
            ISpatialReferenceFactory factory = new SpatialReferenceEnvironmentClass();
            return factory.CreateESRISpatialReferenceFromPRJFile(prjFile);
        }

        /// <summary>Writes the spatial reference as a .prj file (its ESRI well-known text); creates the folder.</summary>
        public static void SaveSpatialReference(ISpatialReference spatialReference, string prjFile)
        {
            if (spatialReference == null || string.IsNullOrEmpty(prjFile)) return;
            string dir = Path.GetDirectoryName(prjFile);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(prjFile, GetSpatialReferenceWkt(spatialReference), Encoding.Default);
        }

        /// <summary>
        /// The coordinate systems offered to the user: one spatial reference per .prj file of the coordinate
        /// system folder (PathManagerUtil.GetPath_CoordinateSystem), files that cannot be read left out.
        /// Contains on the list compares coordinate systems with <see cref="IsEqual"/>.
        /// </summary>
        public static IList GetAvailableSpatialReferences()
        {
            ArrayList list = new SpatialReferenceList();
            string dir = Valralia.ADF.MIS.Utility.Core.PathManagerUtil.GetPath_CoordinateSystem();
            if (!Directory.Exists(dir)) return list;
            foreach (string f in Directory.GetFiles(dir, "*.prj", SearchOption.AllDirectories))
            {
                try
                {
                    ISpatialReference sr = CreateSpatialReferenceByPrjFile(f);
                    if (sr != null) list.Add(sr);
                }
                catch (Exception) { }
            }
            return list;
        }

        /// <summary>True when both are null, or both describe the same coordinate system.</summary>
        public static bool IsEqual(ISpatialReference sr1, ISpatialReference sr2)
        {
            if (sr1 == null || sr2 == null) return sr1 == null && sr2 == null;
            if (ReferenceEquals(sr1, sr2)) return true;
            IClone c1 = sr1 as IClone, c2 = sr2 as IClone;
            if (c1 != null && c2 != null) return c1.IsEqual(c2);
            return GetSpatialReferenceWkt(sr1) == GetSpatialReferenceWkt(sr2);
        }
    
        /// <summary>A list of spatial references whose Contains/IndexOf compare coordinate systems, not objects.</summary>
        private class SpatialReferenceList : ArrayList
        {
            public override bool Contains(object item) { return IndexOf(item) >= 0; }

            public override int IndexOf(object value)
            {
                ISpatialReference sr = value as ISpatialReference;
                for (int i = 0; i < Count; i++)
                    if (sr != null ? IsEqual(sr, this[i] as ISpatialReference) : Equals(value, this[i])) return i;
                return -1;
            }
        }
    }
}
