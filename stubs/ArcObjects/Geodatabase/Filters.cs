// Stand-in for ArcObjects (ESRI.ArcGIS.Geodatabase): query and spatial filters, where-clause translation, geometry/WKB and spatial-reference storage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.Geometry;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Holds only the where clause in this stub, whereas ArcObjects' query filter also carries
    /// SubFields, which defaults to "*" there.
    /// </summary>
    public class QueryFilterClass : IQueryFilter
    {
        public string WhereClause { get; set; } = "";
    }
    public class QueryFilter : QueryFilterClass { }
    public class SpatialFilterClass : QueryFilterClass, ISpatialFilter
    {
        public IGeometry Geometry { get; set; }
        public string GeometryField { get; set; } = "SHAPE";
        public esriSpatialRelEnum SpatialRel { get; set; } = esriSpatialRelEnum.esriSpatialRelIntersects;
        public string SpatialRelDescription { get; set; }
    }

    internal static class SpatialTest
    {
        public static List<GdbRow> Filter(List<GdbRow> rows, ISpatialFilter sf)
        {
            var q = NtsBridge.ToNts(sf.Geometry);
            if (q == null) return rows;
            var env = q.EnvelopeInternal;
            var prep = NetTopologySuite.Geometries.Prepared.PreparedGeometryFactory.Prepare(q);
            int si = rows.Count > 0 ? rows[0].T.ShapeIndex : -1;
            var res = new List<GdbRow>();
            foreach (var r in rows)
            {
                var g = GeomIO.Nts(r.Values[si]);
                if (g == null || g.IsEmpty) continue;
                if (Test(q, prep, env, g, sf.SpatialRel, sf.SpatialRelDescription)) res.Add(r);
            }
            return res;
        }
        static bool Test(Nts.Geometry q, NetTopologySuite.Geometries.Prepared.IPreparedGeometry prep, Nts.Envelope env, Nts.Geometry g, esriSpatialRelEnum rel, string de9im)
        {
            bool envHit = env.Intersects(g.EnvelopeInternal);
            try
            {
                switch (rel)
                {
                    case esriSpatialRelEnum.esriSpatialRelEnvelopeIntersects:
                    case esriSpatialRelEnum.esriSpatialRelIndexIntersects: return envHit;
                    case esriSpatialRelEnum.esriSpatialRelTouches: return envHit && prep.Touches(g);
                    case esriSpatialRelEnum.esriSpatialRelOverlaps: return envHit && prep.Overlaps(g);
                    case esriSpatialRelEnum.esriSpatialRelCrosses: return envHit && prep.Crosses(g);
                    case esriSpatialRelEnum.esriSpatialRelWithin: return envHit && prep.Within(g);
                    case esriSpatialRelEnum.esriSpatialRelContains: return envHit && prep.Contains(g);
                    case esriSpatialRelEnum.esriSpatialRelRelation:
                        if (string.IsNullOrEmpty(de9im)) return envHit && prep.Intersects(g);
                        var pat = de9im.Trim();
                        if (pat.StartsWith("RELATE", StringComparison.OrdinalIgnoreCase)) { var m = Regex.Match(pat, "'([^']*)'"); if (m.Success) pat = m.Groups[1].Value; }
                        return q.Relate(g, pat.Replace('?', '*'));
                    default: return envHit && prep.Intersects(g);
                }
            }
            catch (Exception)
            {
                var b = g.Buffer(0); var qb = q.Buffer(0);
                return qb.Intersects(b);
            }
        }
    }

    internal static class GeomIO
    {
        static readonly NetTopologySuite.IO.WKBReader reader = new NetTopologySuite.IO.WKBReader();
        public static byte[] ToWkb(IGeometry g)
        {
            if (g == null || g.IsEmpty) return null;
            var n = NtsBridge.ToNts(g);
            if (n == null) return null;
            bool z = !double.IsNaN(n.Coordinate?.Z ?? double.NaN);
            return new NetTopologySuite.IO.WKBWriter(NetTopologySuite.IO.ByteOrder.LittleEndian, false, z).Write(n);
        }
        public static Nts.Geometry Nts(object v)
        {
            if (v is byte[] b && b.Length > 0) { try { return reader.Read(b); } catch { return null; } }
            if (v is IGeometry g && !g.IsEmpty) return NtsBridge.ToNts(g);
            return null;
        }
        public static IGeometry FromNts(Nts.Geometry n, esriGeometryType t, ISpatialReference sr)
        {
            if (t == esriGeometryType.esriGeometryPoint && n is Nts.MultiPoint mp && mp.NumGeometries == 1) n = mp.GetGeometryN(0);
            if (t == esriGeometryType.esriGeometryPoint && !(n is Nts.Point)) return NtsBridge.FromNts(n, sr);
            if (t == esriGeometryType.esriGeometryPolygon || t == esriGeometryType.esriGeometryPolyline || t == esriGeometryType.esriGeometryMultipoint || t == esriGeometryType.esriGeometryPoint)
                return NtsBridge.FromNtsAs(n, t, sr);
            return NtsBridge.FromNts(n, sr);
        }
        public static IGeometry FromWkb(byte[] b, esriGeometryType t, ISpatialReference sr)
        {
            var n = Nts(b);
            return n == null ? Empty(t, sr) : FromNts(n, t, sr);
        }
        public static IGeometry Empty(esriGeometryType t, ISpatialReference sr)
        {
            IGeometry g;
            switch (t)
            {
                case esriGeometryType.esriGeometryPoint: g = new PointClass(); break;
                case esriGeometryType.esriGeometryMultipoint: g = new MultipointClass(); break;
                case esriGeometryType.esriGeometryPolyline: g = new PolylineClass(); break;
                default: g = new PolygonClass(); break;
            }
            g.SpatialReference = sr;
            return g;
        }
        public static IGeometry Copy(IGeometry g, esriGeometryType t)
        {
            if (g == null) return null;
            if (g.IsEmpty) return Empty(t, g.SpatialReference);
            return FromNts(NtsBridge.ToNts(g).Copy(), g.GeometryType, g.SpatialReference);
        }
    }

    // Keeps spatial references as text in the catalog: WKT where the geometry stand-in can write it.
    internal static class SrIO
    {
        static readonly Dictionary<string, ISpatialReference> cache = new Dictionary<string, ISpatialReference>();
        public static string ToText(ISpatialReference sr)
        {
            if (sr == null) return null;
            string wkt = SpatialReferenceText.Export(sr);
            if (!string.IsNullOrEmpty(wkt)) { lock (cache) cache[wkt] = sr; }
            return wkt;
        }
        public static ISpatialReference FromText(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            lock (cache) if (cache.TryGetValue(text, out var sr)) return sr;
            var r = SpatialReferenceText.Import(text);
            if (r != null) lock (cache) cache[text] = r;
            return r;
        }
    }

    // Translates the where clauses and SQL the callers write (Access / ArcGIS dialect) into SQLite.
    internal static class SqlText
    {
        static readonly Dictionary<string, string> funcs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        { { "len", "length" }, { "char_length", "length" }, { "ucase", "upper" }, { "lcase", "lower" }, { "mid", "substr" }, { "substring", "substr" }, { "nz", "ifnull" }, { "iif", "iif" } };
        public static string Translate(string sql, bool statement)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            var sb = new StringBuilder();
            bool lastLike = false;
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    int j = i + 1; var lit = new StringBuilder();
                    while (j < sql.Length) { if (sql[j] == '\'') { if (j + 1 < sql.Length && sql[j + 1] == '\'') { lit.Append("''"); j += 2; continue; } break; } lit.Append(sql[j]); j++; }
                    var s = lit.ToString();
                    if (lastLike) s = s.Replace('*', '%').Replace('?', '_');
                    sb.Append('\'').Append(s).Append('\'');
                    i = j + 1; lastLike = false; continue;
                }
                if (c == '#')
                {
                    int j = sql.IndexOf('#', i + 1);
                    if (j > i) { sb.Append('\'').Append(sql.Substring(i + 1, j - i - 1)).Append('\''); i = j + 1; continue; }
                }
                if (c == '"' || c == '[' || c == '`')
                {
                    char end = c == '[' ? ']' : c;
                    int j = sql.IndexOf(end, i + 1); if (j < 0) j = sql.Length;
                    var id = sql.Substring(i + 1, j - i - 1);
                    if (lastLike && c == '"') sb.Append('\'').Append(id.Replace("'", "''").Replace('*', '%').Replace('?', '_')).Append('\'');
                    else sb.Append('"').Append(id.Replace("\"", "")).Append('"');
                    i = j + 1; lastLike = false; continue;
                }
                if (char.IsLetter(c) || c == '_')
                {
                    int j = i; while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_' || sql[j] == '.')) j++;
                    var w = sql.Substring(i, j - i);
                    int k = j; while (k < sql.Length && sql[k] == ' ') k++;
                    bool call = k < sql.Length && sql[k] == '(';
                    if (call && funcs.TryGetValue(w, out var f)) w = f;
                    else if (call && w.Equals("left", StringComparison.OrdinalIgnoreCase)) { sb.Append("substr("); i = k + 1; InsertLeftStart(sql, ref i, sb); continue; }
                    else if (call && w.Equals("isnull", StringComparison.OrdinalIgnoreCase) && !ArgHasComma(sql, k + 1)) { sb.Append("(("); i = k + 1; InsertLeftStart(sql, ref i, sb); sb.Append(") IS NULL"); continue; }
                    else if (w.Equals("delete", StringComparison.OrdinalIgnoreCase) && k < sql.Length && sql[k] == '*') { sb.Append("DELETE"); i = k + 1; continue; }
                    else if (w.Equals("true", StringComparison.OrdinalIgnoreCase)) w = "1";
                    else if (w.Equals("false", StringComparison.OrdinalIgnoreCase)) w = "0";
                    else if (w.Equals("date", StringComparison.OrdinalIgnoreCase) && k < sql.Length && sql[k] == '\'') w = "";
                    else if (w.Equals("timestamp", StringComparison.OrdinalIgnoreCase) && k < sql.Length && sql[k] == '\'') w = "";
                    lastLike = w.Equals("like", StringComparison.OrdinalIgnoreCase) || (lastLike && w.Equals("not", StringComparison.OrdinalIgnoreCase));
                    sb.Append(w); i = j; continue;
                }
                if (c == '&') { sb.Append("||"); i++; continue; }
                if (!char.IsWhiteSpace(c)) lastLike = false;
                sb.Append(c); i++;
            }
            return sb.ToString();
        }
        static bool ArgHasComma(string sql, int i)
        {
            int depth = 0;
            for (; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') { int j = sql.IndexOf('\'', i + 1); if (j < 0) return false; i = j; continue; }
                if (c == '(') depth++; else if (c == ')') { if (depth == 0) return false; depth--; } else if (c == ',' && depth == 0) return true;
            }
            return false;
        }
        // left(x, n) -> substr(x, 1, n): copy the first argument, then add ", 1"
        static void InsertLeftStart(string sql, ref int i, StringBuilder sb)
        {
            int depth = 0; int start = i;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'') { int j = sql.IndexOf('\'', i + 1); i = j < 0 ? sql.Length : j + 1; continue; }
                if (c == '(') depth++;
                else if (c == ')') { if (depth == 0) break; depth--; }
                else if (c == ',' && depth == 0) break;
                i++;
            }
            sb.Append(Translate(sql.Substring(start, i - start), false));
            if (i < sql.Length && sql[i] == ',') { sb.Append(", 1,"); i++; }
        }
    }
}
