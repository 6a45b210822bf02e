// Stand-in for ArcObjects (ESRI.ArcGIS.DataSourcesFile): a folder of shapefiles, loaded into memory and written back with NetTopologySuite.IO.Esri.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using ESRI.ArcGIS.Geometry;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geodatabase
{
    public partial class GdbWorkspace
    {
        internal virtual void DropTable(string name)
        {
            Exec("DROP TABLE IF EXISTS " + GdbUtil.Q(name));
            Exec("DELETE FROM GDB_FeatureClasses WHERE Name=@p0", name);
            Exec("DELETE FROM GDB_Fields WHERE TableName=@p0", name);
        }
    }

    internal class ShapefileWorkspace : GdbWorkspace
    {
        // DBF text is written in the Chinese ANSI code page (936, with a .cpg) as ArcGIS writes it on
        // its users' machines: two bytes a character keep Chinese field names of up to 5 characters whole.
        static readonly System.Text.Encoding DbfEncoding = System.Text.Encoding.GetEncoding(936);
        readonly Dictionary<string, DateTime> loaded = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> dirty = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        bool loading;
        internal ShapefileWorkspace(string path, IWorkspaceFactory f) : base(WorkspaceKind.Shapefile, path, f) { }

        string File(string name, string ext) => Path + "/" + name + ext;
        public override IEnumDatasetName get_DatasetNames(esriDatasetType type)
        {
            var l = new List<IDatasetName>();
            foreach (var n in ListTables(false))
            {
                bool fc = dirty.Contains(n) ? ReadMeta(n)?.IsFeatureClass == true : FindFile(n, ".shp") != null;
                if (type == esriDatasetType.esriDTAny || (fc && type == esriDatasetType.esriDTFeatureClass) || (!fc && type == esriDatasetType.esriDTTable))
                    l.Add(new GdbDatasetName(this, n, fc ? esriDatasetType.esriDTFeatureClass : esriDatasetType.esriDTTable, null));
            }
            return new DatasetNameEnum(l);
        }
        internal override IEnumerable<string> ListTables(bool fcOnly)
        {
            var names = new List<string>();
            if (Directory.Exists(Path))
            {
                foreach (var f in Directory.GetFiles(Path, "*.shp").OrderBy(x => x)) names.Add(System.IO.Path.GetFileNameWithoutExtension(f));
                if (!fcOnly) foreach (var f in Directory.GetFiles(Path, "*.dbf").OrderBy(x => x))
                    { var n = System.IO.Path.GetFileNameWithoutExtension(f); if (!names.Contains(n, StringComparer.OrdinalIgnoreCase)) names.Add(n); }
            }
            foreach (var n in dirty) if (!names.Contains(n, StringComparer.OrdinalIgnoreCase)) names.Add(n);
            return names;
        }
        internal override void BeforeRead(string name)
        {
            if (loading || dirty.Contains(name)) return;
            string shp = FindFile(name, ".shp"), dbf = FindFile(name, ".dbf");
            string main = shp ?? dbf;
            if (main == null) return;
            var t = System.IO.File.GetLastWriteTimeUtc(main);
            if (loaded.TryGetValue(name, out var lt) && lt == t) return;
            Load(System.IO.Path.GetFileNameWithoutExtension(main), shp, dbf);
            loaded[name] = t;
        }
        string FindFile(string name, string ext)
        {
            var p = File(name, ext);
            if (System.IO.File.Exists(p)) return p;
            if (!Directory.Exists(Path)) return null;
            return Directory.GetFiles(Path, "*" + ext).FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        void Load(string name, string shp, string dbf)
        {
            loading = true;
            try
            {
                DropTable(name);
                var fields = new FieldsClass();
                fields.AddField(FieldClass.Make("FID", esriFieldType.esriFieldTypeOID));
                var rows = new List<object[]>();
                esriGeometryType st = esriGeometryType.esriGeometryNull; bool hasZ = false, hasM = false;
                ISpatialReference sr = null;
                if (shp != null)
                {
                    var prj = System.IO.Path.ChangeExtension(shp, ".prj");
                    if (System.IO.File.Exists(prj)) sr = SrIO.FromText(System.IO.File.ReadAllText(prj));
                    // Shapes are read as stored, invalid ones too: faulty geometry is what the checks look for.
                    using (var r = Shapefile.OpenRead(shp, new NetTopologySuite.IO.Esri.Shapefiles.Readers.ShapefileReaderOptions { GeometryBuilderMode = NetTopologySuite.IO.Esri.Shapefiles.Readers.GeometryBuilderMode.IgnoreInvalidShapes }))
                    {
                        st = GeomType(r.ShapeType, out hasZ, out hasM);
                        var g = FieldClass.Make("Shape", esriFieldType.esriFieldTypeGeometry);
                        g.GeometryDef_2 = new GeometryDefClass { GeometryType = st, HasZ = hasZ, HasM = hasM, SpatialReference = sr };
                        fields.AddField(g);
                        AddDbfFields(fields, r.Fields);
                        while (r.Read())
                        {
                            var a = new object[fields.FieldCount];
                            a[1] = r.Geometry == null || r.Geometry.IsEmpty ? null : new NetTopologySuite.IO.WKBWriter(NetTopologySuite.IO.ByteOrder.LittleEndian, false, hasZ).Write(r.Geometry);
                            for (int i = 0; i < r.Fields.Count; i++) a[i + 2] = r.Fields[i].Value;
                            rows.Add(a);
                        }
                    }
                }
                else
                {
                    using (var r = new DbfReader(dbf, null))
                    {
                        AddDbfFields(fields, r.Fields);
                        while (r.Read())
                        {
                            var a = new object[fields.FieldCount];
                            for (int i = 0; i < r.Fields.Count; i++) a[i + 1] = r.Fields[i].Value;
                            rows.Add(a);
                        }
                    }
                }
                CreateStorage(name, fields, shp != null, "Shape", "FID");
                WriteMeta(name, shp != null, st, esriFeatureType.esriFTSimple, shp != null ? "Shape" : null, "FID", sr, null, null, hasZ, hasM, fields);
                using (var tx = Conn.BeginTransaction())
                {
                    var sql = "INSERT INTO " + GdbUtil.Q(name) + " VALUES (" + string.Join(",", Enumerable.Range(0, fields.FieldCount).Select(i => "@p" + i)) + ")";
                    int fid = 0;
                    foreach (var a in rows) { a[0] = fid++; Exec(sql, a.Select(x => GdbTable.ToDb(x is string s ? s.TrimEnd() : x)).ToArray()); }
                    tx.Commit();
                }
            }
            finally { loading = false; }
        }
        static void AddDbfFields(FieldsClass fields, DbfFieldCollection dbf)
        {
            for (int i = 0; i < dbf.Count; i++)
            {
                var f = dbf[i]; esriFieldType t;
                switch (f.FieldType)
                {
                    case DbfType.Numeric: t = f.NumericScale > 0 ? esriFieldType.esriFieldTypeDouble : f.Length <= 4 ? esriFieldType.esriFieldTypeSmallInteger : f.Length <= 9 ? esriFieldType.esriFieldTypeInteger : esriFieldType.esriFieldTypeDouble; break;
                    case DbfType.Float: t = esriFieldType.esriFieldTypeDouble; break;
                    case DbfType.Date: t = esriFieldType.esriFieldTypeDate; break;
                    default: t = esriFieldType.esriFieldTypeString; break;
                }
                var fc = FieldClass.Make(f.Name, t, f.Length); fc.Precision = f.Length; fc.Scale = f.NumericScale;
                fields.AddField(fc);
            }
        }
        static esriGeometryType GeomType(ShapeType t, out bool z, out bool m)
        {
            var s = t.ToString(); z = s.EndsWith("ZM"); m = s.EndsWith("M");
            if (s.StartsWith("MultiPoint")) return esriGeometryType.esriGeometryMultipoint;
            if (s.StartsWith("Point")) return esriGeometryType.esriGeometryPoint;
            if (s.StartsWith("PolyLine")) return esriGeometryType.esriGeometryPolyline;
            if (s.StartsWith("Polygon")) return esriGeometryType.esriGeometryPolygon;
            if (s.StartsWith("MultiPatch")) return esriGeometryType.esriGeometryMultiPatch;
            return esriGeometryType.esriGeometryNull;
        }

        internal override void CreateStorage(string name, IFields fields, bool isFC, string shapeField, string oidField)
        {
            base.CreateStorage(name, fields, isFC, shapeField, oidField);
            if (!loading) Changed(name);
        }
        internal override void Changed(string table)
        {
            if (loading) return;
            dirty.Add(table);
            WorkspaceFactories.MarkDirty(this);
        }
        /// <summary>
        /// Edits reach the shapefile on disk only when Flush runs. A failed write is only printed
        /// to standard error, and the table still leaves the dirty set. In ArcObjects, by contrast,
        /// each stored edit goes straight to the files, and a failure raises an error.
        /// </summary>
        internal override void Flush()
        {
            foreach (var n in dirty.ToList())
            {
                try { Save(n); } catch (Exception e) { Console.Error.WriteLine("shapefile write failed: " + n + ": " + e.Message); }
                dirty.Remove(n);
            }
        }
        internal override void DropTable(string name)
        {
            base.DropTable(name);
            if (loading) return;
            dirty.Remove(name); loaded.Remove(name);
            foreach (var ext in new[] { ".shp", ".shx", ".dbf", ".prj", ".cpg", ".sbn", ".sbx", ".shp.xml" }) { var f = FindFile(name, ext); if (f != null) System.IO.File.Delete(f); }
        }

        void Save(string name)
        {
            var m = ReadMeta(name); if (m == null) return;
            var t = m.IsFeatureClass ? new GdbFeatureClass(this, m) : new GdbTable(this, m);
            var rows = t.Query(null);
            var path = File(m.Name, ".shp");
            if (!m.IsFeatureClass) { SaveDbf(m, rows); return; }
            ShapeType st;
            bool z = m.HasZ;
            // Only HasZ chooses the written shape type. A class with M but no Z is written without
            // measures, and a multipatch class falls to the polygon default. ArcObjects instead
            // writes PointM-style and MultiPatch shapefiles for these.
            switch (m.ShapeType)
            {
                case esriGeometryType.esriGeometryPoint: st = z ? ShapeType.PointZM : ShapeType.Point; break;
                case esriGeometryType.esriGeometryMultipoint: st = z ? ShapeType.MultiPointZM : ShapeType.MultiPoint; break;
                case esriGeometryType.esriGeometryPolyline: st = z ? ShapeType.PolyLineZM : ShapeType.PolyLine; break;
                default: st = z ? ShapeType.PolygonZM : ShapeType.Polygon; break;
            }
            var opts = new ShapefileWriterOptions(st) { Encoding = DbfEncoding };
            var cols = AddWriterFields(opts.Fields, m);
            if (m.SR != null) { var w = SrIO.ToText(m.SR); if (w != null && !w.StartsWith("SR:")) opts.Projection = w; }
            int si = t.ShapeIndex;
            using (var w = Shapefile.OpenWrite(path, opts))
            {
                foreach (var r in rows)
                {
                    var g = GeomIO.Nts(r.Values[si]) ?? EmptyOf(m.ShapeType);
                    g = Fit(g, m.ShapeType);
                    w.Geometry = g;
                    SetValues(w.Fields, cols, r);
                    w.Write();
                }
            }
            loaded[name] = System.IO.File.GetLastWriteTimeUtc(path);
        }
        static Nts.Geometry EmptyOf(esriGeometryType t)
        {
            var f = NtsBridge.Factory;
            switch (t)
            {
                case esriGeometryType.esriGeometryPoint: return f.CreatePoint();
                case esriGeometryType.esriGeometryMultipoint: return f.CreateMultiPoint();
                case esriGeometryType.esriGeometryPolyline: return f.CreateMultiLineString();
                default: return f.CreateMultiPolygon();
            }
        }
        static Nts.Geometry Fit(Nts.Geometry g, esriGeometryType t)
        {
            var f = NtsBridge.Factory;
            switch (t)
            {
                case esriGeometryType.esriGeometryPolygon:
                    if (g is Nts.Polygon p) return f.CreateMultiPolygon(new[] { p });
                    if (g is Nts.MultiPolygon) return g;
                    return f.CreateMultiPolygon(Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN).OfType<Nts.Polygon>().ToArray());
                case esriGeometryType.esriGeometryPolyline:
                    if (g is Nts.LineString l) return f.CreateMultiLineString(new[] { l });
                    if (g is Nts.MultiLineString) return g;
                    return f.CreateMultiLineString(Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN).OfType<Nts.LineString>().ToArray());
                case esriGeometryType.esriGeometryMultipoint:
                    if (g is Nts.Point pt) return f.CreateMultiPoint(new[] { pt });
                    return g is Nts.MultiPoint ? g : f.CreateMultiPointFromCoords(g.Coordinates);
                case esriGeometryType.esriGeometryPoint:
                    return g is Nts.Point ? g : g.NumPoints > 0 ? f.CreatePoint(g.Coordinates[0]) : f.CreatePoint();
            }
            return g;
        }
        static List<int> AddWriterFields(List<DbfField> list, TableMeta m)
        {
            var cols = new List<int>(); var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < m.Fields.FieldCount; i++)
            {
                var f = m.Fields.get_Field(i);
                DbfField d;
                var n = f.Name.Length > 10 ? f.Name.Substring(0, 10) : f.Name;
                for (int k = 1; used.Contains(n); k++) n = n.Substring(0, Math.Min(n.Length, 8)) + "_" + k;
                used.Add(n);
                switch (f.Type)
                {
                    case esriFieldType.esriFieldTypeOID: case esriFieldType.esriFieldTypeGeometry: case esriFieldType.esriFieldTypeBlob: case esriFieldType.esriFieldTypeRaster: continue;
                    case esriFieldType.esriFieldTypeSmallInteger: case esriFieldType.esriFieldTypeInteger: d = new DbfNumericInt32Field(n); break;
                    case esriFieldType.esriFieldTypeSingle: case esriFieldType.esriFieldTypeDouble: d = new DbfNumericDoubleField(n, 19, f.Scale > 0 ? Math.Min(f.Scale, 11) : 11); break;
                    case esriFieldType.esriFieldTypeDate: d = DbfField.Create(n, typeof(DateTime)); break;
                    default: d = new DbfCharacterField(n, Math.Max(1, Math.Min(f.Length <= 0 ? 254 : f.Length, 254))); break;
                }
                list.Add(d); cols.Add(i);
            }
            return cols;
        }
        static void SetValues(DbfFieldCollection fields, List<int> cols, GdbRow r)
        {
            for (int k = 0; k < cols.Count; k++)
            {
                var v = r.Values[cols[k]]; var f = fields[k];
                try
                {
                    if (v == null || v is DBNull) f.Value = null;
                    else if (f is DbfNumericInt32Field) f.Value = Convert.ToInt32(v);
                    else if (f is DbfNumericDoubleField) f.Value = Convert.ToDouble(v);
                    else if (f is DbfDateField) f.Value = v is DateTime ? v : (object)Convert.ToDateTime(v);
                    else f.Value = Convert.ToString(v);
                }
                catch { f.Value = null; }
            }
        }
        void SaveDbf(TableMeta m, List<GdbRow> rows)
        {
            var list = new List<DbfField>();
            var cols = AddWriterFields(list, m);
            var path = File(m.Name, ".dbf");
            using (var w = new DbfWriter(path, list, DbfEncoding))
            {
                foreach (var r in rows) { SetValues(w.Fields, cols, r); w.Write(); }
            }
            loaded[m.Name] = System.IO.File.GetLastWriteTimeUtc(path);
        }
    }
}
