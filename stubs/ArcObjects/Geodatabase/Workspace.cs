// Stand-in for ArcObjects (ESRI.ArcGIS.Geodatabase): workspaces over SQLite files (.mdb/.gdb) and shapefile folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Keeps every workspace kind in one SQLite database, with shapefile and memory workspaces held
    /// in an in-memory database, unlike ArcObjects, whose personal geodatabases are Access files,
    /// file geodatabases are folders in their own format and shapefile workspaces read the .shp and
    /// .dbf files themselves; what SQLite columns cannot hold, such as geometry type, spatial
    /// reference, field aliases, feature datasets and topologies, is kept in the GDB_ tables, which
    /// ReadMeta joins with each table's own columns.
    /// </summary>
    internal enum WorkspaceKind { Access, FileGdb, Shapefile, Sde, Other, Memory }

    internal class TableMeta
    {
        public string Name, Alias, ShapeField, OIDField, SRText, Dataset;
        public bool IsFeatureClass, HasZ, HasM, RowIdOid;
        public esriGeometryType ShapeType;
        public esriFeatureType FeatureType = esriFeatureType.esriFTSimple;
        public int ClassID = -1;
        public FieldsClass Fields = new FieldsClass();
        public ISpatialReference SR;
    }

    internal static class GdbUtil
    {
        public static string Norm(string p) => p == null ? null : p.Replace('\\', '/').TrimEnd('/');
        // the real spelling of a path on a case-sensitive disk (SQLite opens files natively, outside MONO_IOMAP)
        public static string Resolve(string p)
        {
            if (string.IsNullOrEmpty(p) || File.Exists(p) || Directory.Exists(p)) return p;
            var parts = p.Split('/'); string cur = parts[0].Length == 0 ? "/" : parts[0];
            for (int i = 1; i < parts.Length; i++)
            {
                if (parts[i].Length == 0) continue;
                string next = cur.EndsWith("/") ? cur + parts[i] : cur + "/" + parts[i];
                if (Directory.Exists(cur))
                {
                    var hit = Directory.GetFileSystemEntries(cur).Select(System.IO.Path.GetFileName).FirstOrDefault(n => n == parts[i])
                        ?? Directory.GetFileSystemEntries(cur).Select(System.IO.Path.GetFileName).FirstOrDefault(n => string.Equals(n, parts[i], StringComparison.OrdinalIgnoreCase));
                    if (hit != null) next = cur.EndsWith("/") ? cur + hit : cur + "/" + hit;
                }
                cur = next;
            }
            return cur;
        }
        public static string Q(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";
        public static COMException Err(string msg) => new COMException(msg, unchecked((int)0x80040351));
        public static bool IsSys(string n) => n.StartsWith("GDB_", StringComparison.OrdinalIgnoreCase) || n.StartsWith("sqlite_", StringComparison.OrdinalIgnoreCase);
        public static string SqlType(IField f)
        {
            switch (f.Type)
            {
                case esriFieldType.esriFieldTypeSmallInteger: return "SMALLINT";
                case esriFieldType.esriFieldTypeInteger: return "INTEGER";
                case esriFieldType.esriFieldTypeSingle: return "FLOAT";
                case esriFieldType.esriFieldTypeDouble: return "DOUBLE";
                case esriFieldType.esriFieldTypeDate: return "DATETIME";
                case esriFieldType.esriFieldTypeOID: return "INTEGER PRIMARY KEY AUTOINCREMENT";
                case esriFieldType.esriFieldTypeGeometry: case esriFieldType.esriFieldTypeBlob: case esriFieldType.esriFieldTypeRaster: return "BLOB";
                default: return "VARCHAR(" + (f.Length > 0 ? f.Length : 255) + ")";
            }
        }
        public static esriFieldType FromSqlType(string t, out int len)
        {
            t = (t ?? "").ToUpperInvariant(); len = 0;
            int p = t.IndexOf('(');
            if (p > 0) { int.TryParse(new string(t.Substring(p + 1).TakeWhile(char.IsDigit).ToArray()), out len); t = t.Substring(0, p).Trim(); }
            if (t.Contains("SMALLINT") || t == "SHORT" || t == "TINYINT" || t == "BIT" || t == "BYTE") return esriFieldType.esriFieldTypeSmallInteger;
            if (t.Contains("INT") || t == "COUNTER" || t == "LONG" || t == "AUTOINCREMENT") return esriFieldType.esriFieldTypeInteger;
            if (t == "FLOAT" || t == "SINGLE" || t == "REAL4") return esriFieldType.esriFieldTypeSingle;
            if (t.Contains("DOUB") || t.Contains("REAL") || t.Contains("NUM") || t.Contains("DEC") || t.Contains("CURRENCY") || t.Contains("MONEY")) return esriFieldType.esriFieldTypeDouble;
            if (t.Contains("DATE") || t.Contains("TIME")) return esriFieldType.esriFieldTypeDate;
            if (t.Contains("BLOB") || t.Contains("BINARY") || t.Contains("IMAGE") || t == "OLEOBJECT") return esriFieldType.esriFieldTypeBlob;
            if (len == 0) len = t.Contains("MEMO") || t == "TEXT" || t == "" ? 2147483647 : 255;
            return esriFieldType.esriFieldTypeString;
        }
    }

    // Workspace over one SQLite connection (a .mdb/.gdb file, or an in-memory copy of a shapefile folder).
    public partial class GdbWorkspace : IWorkspace, IWorkspace2, IFeatureWorkspace, IWorkspaceEdit, IMultiuserWorkspaceEdit, IDataset,
        IFeatureWorkspaceManage, IDatabaseCompact, ISpatialCacheManager, IFeatureWorkspaceAnno, ISchemaLock
    {
        internal readonly WorkspaceKind Kind;
        internal readonly string Path;
        internal string Shown;
        internal SqliteConnection Conn;
        internal readonly IWorkspaceFactory Factory;
        bool editing;

        internal GdbWorkspace(WorkspaceKind kind, string path, IWorkspaceFactory factory)
        {
            Kind = kind; Path = GdbUtil.Norm(path); Factory = factory; Shown = path;
            if (kind == WorkspaceKind.Shapefile || kind == WorkspaceKind.Memory) Conn = new SqliteConnection("Data Source=:memory:;Version=3;");
            else Conn = new SqliteConnection("Data Source=" + Path + ";Version=3;");
            Conn.Open();
            Exec("PRAGMA busy_timeout = 10000");
            if (kind != WorkspaceKind.Shapefile && kind != WorkspaceKind.Memory) Exec("PRAGMA synchronous = OFF");
            EnsureMeta();
        }

        void EnsureMeta()
        {
            Exec("CREATE TABLE IF NOT EXISTS GDB_FeatureClasses (Name TEXT PRIMARY KEY COLLATE NOCASE, IsFC INTEGER, ShapeType INTEGER, FeatureType INTEGER, ShapeField TEXT, OIDField TEXT, SRText TEXT, Dataset TEXT, Alias TEXT, HasZ INTEGER, HasM INTEGER)");
            Exec("CREATE TABLE IF NOT EXISTS GDB_Fields (TableName TEXT COLLATE NOCASE, Idx INTEGER, Name TEXT, Alias TEXT, Type INTEGER, Length INTEGER, Prec INTEGER, Scale INTEGER, Nullable INTEGER)");
            Exec("CREATE TABLE IF NOT EXISTS GDB_Datasets (Name TEXT PRIMARY KEY COLLATE NOCASE, SRText TEXT)");
            Exec("CREATE TABLE IF NOT EXISTS GDB_Topologies (Name TEXT PRIMARY KEY COLLATE NOCASE, Dataset TEXT, Tolerance DOUBLE, Classes TEXT, Rules TEXT)");
        }

        internal int Exec(string sql, params object[] args)
        {
            using (var c = Cmd(sql, args)) return c.ExecuteNonQuery();
        }
        internal SqliteCommand Cmd(string sql, params object[] args)
        {
            var c = Conn.CreateCommand(); c.CommandText = sql;
            for (int i = 0; i < args.Length; i++) c.Parameters.Add(new SqliteParameter("@p" + i, args[i] ?? DBNull.Value));
            return c;
        }
        internal object Scalar(string sql, params object[] args) { using (var c = Cmd(sql, args)) return c.ExecuteScalar(); }
        internal List<object[]> Rows(string sql, params object[] args)
        {
            var l = new List<object[]>();
            using (var c = Cmd(sql, args)) using (var r = c.ExecuteReader())
                while (r.Read()) { var a = new object[r.FieldCount]; for (int i = 0; i < a.Length; i++) { try { a[i] = r.GetValue(i); } catch { a[i] = DBNull.Value; } } l.Add(a); }
            return l;
        }

        internal virtual void BeforeRead(string table) { }
        internal virtual void Changed(string table) { }

        internal bool TableExists(string name)
        {
            BeforeRead(name);
            return Convert.ToInt32(Scalar("SELECT count(*) FROM sqlite_master WHERE type IN ('table','view') AND name=@p0 COLLATE NOCASE", name)) > 0;
        }
        internal string RealName(string name) => Scalar("SELECT name FROM sqlite_master WHERE type IN ('table','view') AND name=@p0 COLLATE NOCASE", name) as string ?? name;

        internal static string StripName(string name)
        {
            name = GdbUtil.Norm(name ?? "");
            int i = name.LastIndexOf('/'); if (i >= 0) name = name.Substring(i + 1);
            if (name.EndsWith(".shp", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".dbf", StringComparison.OrdinalIgnoreCase)) name = name.Substring(0, name.Length - 4);
            return name;
        }

        internal TableMeta ReadMeta(string name)
        {
            name = StripName(name);
            if (!TableExists(name)) return null;
            name = RealName(name);
            var m = new TableMeta { Name = name };
            var fc = Rows("SELECT IsFC, ShapeType, FeatureType, ShapeField, OIDField, SRText, Dataset, Alias, HasZ, HasM, rowid FROM GDB_FeatureClasses WHERE Name=@p0", name);
            var cols = Rows("PRAGMA table_info(" + GdbUtil.Q(name) + ")");
            var meta = Rows("SELECT Name, Alias, Type, Length, Prec, Scale, Nullable FROM GDB_Fields WHERE TableName=@p0 ORDER BY Idx", name);
            if (fc.Count > 0)
            {
                var r = fc[0];
                m.IsFeatureClass = Convert.ToInt32(r[0]) == 1; m.ShapeType = (esriGeometryType)Convert.ToInt32(r[1]);
                m.FeatureType = (esriFeatureType)Convert.ToInt32(r[2]); m.ShapeField = r[3] as string; m.OIDField = r[4] as string;
                m.SRText = r[5] as string; m.Dataset = r[6] as string; m.Alias = r[7] as string;
                m.HasZ = Convert.ToInt32(r[8]) == 1; m.HasM = Convert.ToInt32(r[9]) == 1; m.ClassID = Convert.ToInt32(r[10]);
                m.SR = SrIO.FromText(m.SRText);
            }
            var metaByName = meta.ToDictionary(x => (string)x[0], StringComparer.OrdinalIgnoreCase);
            foreach (var c in cols)
            {
                string cn = (string)c[1]; int len;
                FieldClass f;
                if (metaByName.TryGetValue(cn, out var mr))
                {
                    f = FieldClass.Make(cn, (esriFieldType)Convert.ToInt32(mr[2]), Convert.ToInt32(mr[3]), mr[1] as string);
                    f.Precision = Convert.ToInt32(mr[4]); f.Scale = Convert.ToInt32(mr[5]); f.IsNullable = Convert.ToInt32(mr[6]) == 1;
                }
                else
                {
                    var t = GdbUtil.FromSqlType(c[2] as string, out len);
                    bool pk = Convert.ToInt32(c[5]) == 1 && t == esriFieldType.esriFieldTypeInteger;
                    if (pk && m.OIDField == null) { m.OIDField = cn; t = esriFieldType.esriFieldTypeOID; }
                    if (string.Equals(cn, m.OIDField, StringComparison.OrdinalIgnoreCase)) t = esriFieldType.esriFieldTypeOID;
                    f = FieldClass.Make(cn, t, len);
                    f.IsNullable = Convert.ToInt32(c[3]) == 0 && !pk;
                }
                if (m.IsFeatureClass && GdbTable.IsShapeMeasure(cn)) f.Editable = false;
                if (m.IsFeatureClass && string.Equals(cn, m.ShapeField, StringComparison.OrdinalIgnoreCase))
                {
                    f.Type_2 = esriFieldType.esriFieldTypeGeometry;
                    f.GeometryDef_2 = new GeometryDefClass { GeometryType = m.ShapeType, SpatialReference = m.SR, HasZ = m.HasZ, HasM = m.HasM };
                }
                m.Fields.List.Add(f);
            }
            if (m.OIDField == null)
            {
                m.OIDField = "OBJECTID"; m.RowIdOid = true;
                m.Fields.List.Insert(0, FieldClass.Make("OBJECTID", esriFieldType.esriFieldTypeOID));
            }
            return m;
        }

        internal void WriteMeta(string name, bool isFC, esriGeometryType st, esriFeatureType ft, string shapeField, string oidField, ISpatialReference sr, string dataset, string alias, bool hasZ, bool hasM, IFields fields)
        {
            Exec("DELETE FROM GDB_FeatureClasses WHERE Name=@p0", name);
            Exec("INSERT INTO GDB_FeatureClasses VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)", name, isFC ? 1 : 0, (int)st, (int)ft, shapeField, oidField, SrIO.ToText(sr), dataset, alias, hasZ ? 1 : 0, hasM ? 1 : 0);
            WriteFieldMeta(name, fields);
        }
        internal void WriteFieldMeta(string name, IFields fields)
        {
            Exec("DELETE FROM GDB_Fields WHERE TableName=@p0", name);
            for (int i = 0; i < fields.FieldCount; i++)
            {
                var f = fields.get_Field(i); if (f == null) continue;
                Exec("INSERT INTO GDB_Fields VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8)", name, i, f.Name, f is FieldClass fc ? fc.RawAlias : f.AliasName, (int)f.Type, f.Length, f.Precision, f.Scale, f.IsNullable ? 1 : 0);
            }
        }

        // IWorkspace
        public string PathName => (Shown ?? Path).TrimEnd('/', '\\');
        public esriWorkspaceType Type => Kind == WorkspaceKind.Shapefile || Kind == WorkspaceKind.Other ? esriWorkspaceType.esriFileSystemWorkspace : Kind == WorkspaceKind.Sde ? esriWorkspaceType.esriRemoteDatabaseWorkspace : esriWorkspaceType.esriLocalDatabaseWorkspace;
        public IPropertySet ConnectionProperties { get { var p = new PropertySetClass(); p.SetProperty("DATABASE", PathName); return p; } }
        public void ExecuteSQL(string sqlStmt)
        {
            Exec(SqlText.Translate(sqlStmt, true));
            foreach (var t in ListTables(false)) Changed(t);
        }

        internal virtual IEnumerable<string> ListTables(bool fcOnly)
        {
            return Rows("SELECT name FROM sqlite_master WHERE type IN ('table','view') ORDER BY rowid").Select(r => (string)r[0]).Where(n => !GdbUtil.IsSys(n)).ToList();
        }
        internal List<string> DatasetNames() => Rows("SELECT Name FROM GDB_Datasets ORDER BY rowid").Select(r => (string)r[0]).ToList();

        internal List<IDataset> DatasetsOf(esriDatasetType type, string inDataset)
        {
            var list = new List<IDataset>();
            if (inDataset == null && (type == esriDatasetType.esriDTAny || type == esriDatasetType.esriDTFeatureDataset))
                foreach (var d in DatasetNames()) list.Add(new GdbFeatureDataset(this, d));
            foreach (var n in ListTables(false))
            {
                var m = ReadMeta(n); if (m == null) continue;
                if (!string.Equals(m.Dataset ?? "", inDataset ?? "", StringComparison.OrdinalIgnoreCase)) continue;
                if (m.IsFeatureClass && (type == esriDatasetType.esriDTAny || type == esriDatasetType.esriDTFeatureClass)) list.Add(new GdbFeatureClass(this, m));
                else if (!m.IsFeatureClass && (type == esriDatasetType.esriDTAny || type == esriDatasetType.esriDTTable)) list.Add(new GdbTable(this, m));
            }
            if (inDataset != null && (type == esriDatasetType.esriDTAny || type == esriDatasetType.esriDTTopology))
                foreach (var r in Rows("SELECT Name FROM GDB_Topologies WHERE Dataset=@p0 COLLATE NOCASE", inDataset)) list.Add(GdbTopology.Open(this, (string)r[0]));
            return list;
        }
        public IEnumDataset get_Datasets(esriDatasetType datasetType) => new DatasetEnum(DatasetsOf(datasetType, null));
        public virtual IEnumDatasetName get_DatasetNames(esriDatasetType datasetType) => new DatasetNameEnum(DatasetsOf(datasetType, null).Select(d => (IDatasetName)d.FullName).ToList());

        // IFeatureWorkspace
        public IFeatureClass OpenFeatureClass(string name)
        {
            var m = ReadMeta(name);
            if (m == null || (!m.IsFeatureClass && Kind != WorkspaceKind.Other)) throw GdbUtil.Err("Feature class not found: " + name);
            return new GdbFeatureClass(this, m);
        }
        public ITable OpenTable(string name)
        {
            var m = ReadMeta(name);
            if (m == null) throw GdbUtil.Err("Table not found: " + name);
            return m.IsFeatureClass ? new GdbFeatureClass(this, m) : new GdbTable(this, m);
        }
        public IFeatureDataset OpenFeatureDataset(string name)
        {
            var n = DatasetNames().FirstOrDefault(x => string.Equals(x, StripName(name), StringComparison.OrdinalIgnoreCase));
            if (n == null) throw GdbUtil.Err("Feature dataset not found: " + name);
            return new GdbFeatureDataset(this, n);
        }

        internal virtual void CreateStorage(string name, IFields fields, bool isFC, string shapeField, string oidField)
        {
            var cols = new List<string>();
            for (int i = 0; i < fields.FieldCount; i++)
            {
                var f = fields.get_Field(i); if (f == null) continue;
                cols.Add(GdbUtil.Q(f.Name) + " " + GdbUtil.SqlType(f));
            }
            Exec("CREATE TABLE " + GdbUtil.Q(name) + " (" + string.Join(", ", cols) + ")");
        }

        internal IFeatureClass CreateFC(string name, IFields fields, esriFeatureType featureType, string shapeFieldName, string dataset, bool isFC)
        {
            name = StripName(name);
            if (TableExists(name)) throw GdbUtil.Err("Dataset already exists: " + name);
            var fl = new FieldsClass();
            for (int i = 0; i < fields.FieldCount; i++) if (fields.get_Field(i) != null) fl.List.Add(fields.get_Field(i));
            string oid = fl.List.FirstOrDefault(f => f.Type == esriFieldType.esriFieldTypeOID)?.Name;
            if (oid == null) { oid = Kind == WorkspaceKind.Shapefile ? "FID" : "OBJECTID"; fl.List.Insert(0, FieldClass.Make(oid, esriFieldType.esriFieldTypeOID)); }
            IField shp = null;
            if (isFC)
            {
                shp = fl.List.FirstOrDefault(f => f.Type == esriFieldType.esriFieldTypeGeometry);
                if (shp == null) { var g = FieldClass.Make(string.IsNullOrEmpty(shapeFieldName) ? "SHAPE" : shapeFieldName, esriFieldType.esriFieldTypeGeometry); g.GeometryDef_2 = new GeometryDefClass(); fl.List.Add(g); shp = g; }
            }
            var gd = shp?.GeometryDef;
            // geodatabase feature classes keep their shape's length and area in fields of their own
            fl.List.RemoveAll(f => GdbTable.IsShapeMeasure(f.Name));
            var gt = gd?.GeometryType ?? esriGeometryType.esriGeometryNull;
            if (isFC && (Kind == WorkspaceKind.Access || Kind == WorkspaceKind.FileGdb) && (gt == esriGeometryType.esriGeometryPolygon || gt == esriGeometryType.esriGeometryPolyline))
            {
                bool pg = Kind == WorkspaceKind.Access;
                var len = FieldClass.Make(pg ? "SHAPE_Length" : "Shape_Length", esriFieldType.esriFieldTypeDouble); len.Editable = false; fl.List.Add(len);
                if (gt == esriGeometryType.esriGeometryPolygon) { var ar = FieldClass.Make(pg ? "SHAPE_Area" : "Shape_Area", esriFieldType.esriFieldTypeDouble); ar.Editable = false; fl.List.Add(ar); }
            }
            var sr = gd?.SpatialReference;
            if (sr == null && dataset != null) sr = SrIO.FromText(Scalar("SELECT SRText FROM GDB_Datasets WHERE Name=@p0", dataset) as string);
            CreateStorage(name, fl, isFC, shp?.Name, oid);
            WriteMeta(name, isFC, gd?.GeometryType ?? esriGeometryType.esriGeometryNull, featureType, shp?.Name, oid, sr, dataset, null, (gd as GeometryDefClass)?.HasZ ?? false, (gd as GeometryDefClass)?.HasM ?? false, fl);
            Changed(name);
            var m = ReadMeta(name);
            return isFC ? new GdbFeatureClass(this, m) : (IFeatureClass)null;
        }
        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID CLSID, UID EXTCLSID, esriFeatureType featureType, string shapeFieldName, string configKeyword)
            => CreateFC(name, fields, featureType, shapeFieldName, null, true);
        /// <summary>
        /// CLSID, EXTCLSID and configKeyword are ignored in this stub, unlike ArcObjects, where the
        /// class IDs set the behavior class of the new table and the keyword picks its storage
        /// settings.
        /// </summary>
        public ITable CreateTable(string name, IFields fields, UID CLSID, UID EXTCLSID, string configKeyword)
        {
            CreateFC(name, fields, esriFeatureType.esriFTSimple, null, null, false);
            return OpenTable(StripName(name));
        }
        public IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference)
        {
            if (Kind == WorkspaceKind.Shapefile) throw GdbUtil.Err("Shapefile workspaces hold no feature datasets");
            if (DatasetNames().Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase))) throw GdbUtil.Err("Dataset already exists: " + name);
            Exec("INSERT INTO GDB_Datasets VALUES (@p0,@p1)", name, SrIO.ToText(spatialReference));
            return new GdbFeatureDataset(this, name);
        }
        /// <summary>
        /// Of the annotation arguments only the name, fields, shape field name and target dataset
        /// are used in this stub: annoProperties, referenceScale, symbolCollection, the four flags
        /// and ownerFeatureWorkspaceEdit are ignored, while ArcObjects builds the annotation class
        /// from them.
        /// </summary>
        public IFeatureClass CreateAnnotationClass(string name, IFields fields, UID CLSID, UID EXTCLSID, string shapeFieldName, string configKeyword, IFeatureDataset dstFeatureDataset, IFeatureClass srcFeatureClass, object annoProperties, object referenceScale, object symbolCollection, bool autoCreate, bool updateOnShapeChange, bool requireSymbolID, bool allowSymbolOverrides, IWorkspaceEdit ownerFeatureWorkspaceEdit)
            => CreateFC(name, fields, esriFeatureType.esriFTAnnotation, shapeFieldName, dstFeatureDataset?.Name, true);
        public void DeleteByName(IDatasetName name)
        {
            if (name.Type == esriDatasetType.esriDTFeatureDataset) { try { OpenFeatureDataset(name.Name).Delete(); } catch { } }
            else if (TableExists(name.Name)) DropTable(RealName(name.Name));
        }

        // IWorkspaceEdit
        // edits are written at once (no transaction held, so other connections to the file are never locked out)
        public void StartEditing(bool withUndoRedo) { editing = true; }
        /// <summary>
        /// saveEdits is ignored in this stub: every edit was already written when made, so stopping
        /// with false keeps them, unlike ArcObjects, which discards the session's unsaved edits.
        /// </summary>
        public void StopEditing(bool saveEdits) { editing = false; Flush(); }
        public void StartEditOperation() { }
        public void StopEditOperation() { Flush(); }
        /// <summary>
        /// Does nothing in this stub, so the edits of the operation stay written, unlike
        /// ArcObjects, which rolls back what was changed since StartEditOperation.
        /// </summary>
        public void AbortEditOperation() { }
        public bool IsBeingEdited() => editing;
        internal virtual void Flush() { }
        public bool SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode editMode) => editMode == esriMultiuserEditSessionMode.esriMESMNonVersioned;
        public void StartMultiuserEditing(esriMultiuserEditSessionMode editMode) { editing = true; }

        // IDataset
        public string Name => System.IO.Path.GetFileName(Path);
        /// <summary>
        /// Setting BrowseName is ignored in this stub, unlike ArcObjects, where the new browse name
        /// is kept.
        /// </summary>
        public string BrowseName { get => Name; set { } }
        public string Category => Kind == WorkspaceKind.Access ? "Personal Geodatabase" : Kind == WorkspaceKind.FileGdb ? "File Geodatabase" : "Folder";
        esriDatasetType IDataset.Type => esriDatasetType.esriDTContainer;
        public IWorkspace Workspace => this;
        public IName FullName => new WorkspaceNameClass { PathName = Path, Factory = Factory };
        public IEnumDataset Subsets => get_Datasets(esriDatasetType.esriDTAny);
        public bool CanDelete() => false;
        public void Delete() { Close(); }
        internal void Close() { Flush(); try { Conn?.Close(); } catch { } }

        public bool CanCompact() => Kind != WorkspaceKind.Shapefile;
        public void Compact() { if (CanCompact()) Exec("VACUUM"); }
        /// <summary>
        /// Spatial caching does nothing in this stub and CacheIsFull is always false, unlike
        /// ArcObjects, which fills a cache with the features in the given extent and reports when
        /// that cache is full.
        /// </summary>
        public void FillCache(IEnvelope extent) { }
        public void EmptyCache() { }
        public bool CacheIsFull => false;
        /// <summary>
        /// Schema locks are neither taken nor checked in this stub, so asking for an exclusive lock
        /// never fails, unlike ArcObjects, which throws when another lock on the dataset prevents
        /// it.
        /// </summary>
        public void ChangeSchemaLock(esriSchemaLock schemaLock) { }
    }

    internal class DatasetEnum : IEnumDataset
    {
        IList<IDataset> list; int i; readonly Func<IList<IDataset>> read;
        public DatasetEnum(IList<IDataset> l) { list = l; }
        // one that reads its list again on Reset, so that a caller deleting subsets and starting over sees what is left
        public DatasetEnum(Func<IList<IDataset>> r) { read = r; list = r(); }
        public IDataset Next() => i < list.Count ? list[i++] : null;
        public void Reset() { i = 0; if (read != null) list = read(); }
    }
    internal class DatasetNameEnum : IEnumDatasetName
    {
        readonly IList<IDatasetName> list; int i;
        public DatasetNameEnum(IList<IDatasetName> l) { list = l; }
        public IDatasetName Next() => i < list.Count ? list[i++] : null;
        public void Reset() { i = 0; }
    }
    internal class FeatureClassEnum : IEnumFeatureClass
    {
        readonly IList<IFeatureClass> list; int i;
        public FeatureClassEnum(IList<IFeatureClass> l) { list = l; }
        public IFeatureClass Next() => i < list.Count ? list[i++] : null;
    }

    public class GdbFeatureDataset : IFeatureDataset, IGeoDataset, IFeatureClassContainer, ITopologyContainer2, ISchemaLock, IVersionedObject, IGeoDatasetSchemaEdit, IDatasetName, IFeatureDatasetName
    {
        internal readonly GdbWorkspace Ws; string name;
        internal GdbFeatureDataset(GdbWorkspace ws, string n) { Ws = ws; name = n; }
        /// <summary>
        /// Setting Name or BrowseName is ignored in this stub, unlike ArcObjects, where
        /// IDatasetName.Name and BrowseName can be set.
        /// </summary>
        public string Name { get => name; set { } }
        public string BrowseName { get => name; set { } }
        public string Category => "Feature Dataset";
        public esriDatasetType Type => esriDatasetType.esriDTFeatureDataset;
        public IWorkspace Workspace => Ws;
        public IName FullName => this;
        public IEnumDataset Subsets => new DatasetEnum(() => Ws.DatasetsOf(esriDatasetType.esriDTAny, name));
        public bool CanDelete() => true;
        public void Delete()
        {
            foreach (var d in Ws.DatasetsOf(esriDatasetType.esriDTAny, name)) d.Delete();
            Ws.Exec("DELETE FROM GDB_Datasets WHERE Name=@p0", name);
        }
        public IFeatureClass CreateFeatureClass(string n, IFields fields, UID CLSID, UID EXTCLSID, esriFeatureType featureType, string shapeFieldName, string configKeyword)
        {
            return Ws.CreateFC(n, fields, featureType, shapeFieldName, name, true);
        }
        public ISpatialReference SpatialReference => SrIO.FromText(Ws.Scalar("SELECT SRText FROM GDB_Datasets WHERE Name=@p0", name) as string);
        public IEnvelope Extent
        {
            get
            {
                IEnvelope e = null;
                foreach (var fc in FCs()) { var x = ((IGeoDataset)fc).Extent; if (x == null || x.IsEmpty) continue; if (e == null) e = (IEnvelope)((IClone)x).Clone(); else e.Union(x); }
                return e ?? new EnvelopeClass();
            }
        }
        public void AlterSpatialReference(ISpatialReference sr) { Ws.Exec("UPDATE GDB_Datasets SET SRText=@p1 WHERE Name=@p0", name, SrIO.ToText(sr)); }
        List<IFeatureClass> FCs() => Ws.DatasetsOf(esriDatasetType.esriDTFeatureClass, name).Cast<IFeatureClass>().ToList();
        public int ClassCount => FCs().Count;
        public IEnumFeatureClass Classes => new FeatureClassEnum(FCs());
        public IFeatureClass get_Class(int index) => FCs()[index];
        public IFeatureClass get_ClassByID(int classID) => FCs().FirstOrDefault(f => f.ObjectClassID == classID);
        public IFeatureClass get_ClassByName(string n) => FCs().FirstOrDefault(f => string.Equals(((IDataset)f).Name, n, StringComparison.OrdinalIgnoreCase));

        // topology container
        public ITopology CreateTopology(string n, double clusterTolerance, int maxGeneratedErrorCount, string configurationKeyword) => GdbTopology.Create(this, n, clusterTolerance);
        List<string> TopoNames() => Ws.Rows("SELECT Name FROM GDB_Topologies WHERE Dataset=@p0 COLLATE NOCASE ORDER BY rowid", name).Select(r => (string)r[0]).ToList();
        public int TopologyCount => TopoNames().Count;
        public ITopology get_Topology(int index) => GdbTopology.Open(Ws, TopoNames()[index]);
        public ITopology get_TopologyByName(string n)
        {
            var t = TopoNames().FirstOrDefault(x => string.Equals(x, n, StringComparison.OrdinalIgnoreCase));
            if (t == null) throw GdbUtil.Err("Topology not found: " + n);
            return GdbTopology.Open(Ws, t);
        }

        /// <summary>
        /// Ignored here as in the workspace: no lock is taken and none is refused.
        /// </summary>
        public void ChangeSchemaLock(esriSchemaLock schemaLock) { }
        /// <summary>
        /// Always false in this stub, whatever the dataset; ArcObjects reports whether the dataset
        /// is registered as versioned.
        /// </summary>
        public bool IsRegisteredAsVersioned => false;

        // IDatasetName / IName
        public IWorkspaceName WorkspaceName { get => (IWorkspaceName)Ws.FullName; set { } }
        public IEnumDatasetName SubsetNames => new DatasetNameEnum(Ws.DatasetsOf(esriDatasetType.esriDTAny, name).Select(d => (IDatasetName)d.FullName).ToList());
        public object Open() => this;

        // IFeatureDatasetName: FullName is this dataset, as its name the feature classes are created in
        IFeatureDatasetName AsName => new GdbDatasetName(Ws, name, esriDatasetType.esriDTFeatureDataset, null);
        public IEnumDatasetName FeatureClassNames => AsName.FeatureClassNames;
        public IEnumDatasetName TableNames => AsName.TableNames;
        public IEnumDatasetName RelationshipClassNames => AsName.RelationshipClassNames;
    }
}
