// Stand-in for ArcObjects (ESRI.ArcGIS.Geodatabase): tables, feature classes, rows, features and cursors over SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public class RowValues
    {
        readonly IRowBuffer row;
        internal RowValues(IRowBuffer r) { row = r; }
        public object this[int index] { get => row.get_Value(index); set => row.set_Value(index, value); }
    }

    public class GdbTable : ITable, IObjectClass, IDataset, ISchemaLock, IClassSchemaEdit, IVersionedObject, ISubtypes
    {
        internal readonly GdbWorkspace Ws;
        internal TableMeta Meta;
        long reserved;
        internal GdbTable(GdbWorkspace ws, TableMeta m) { Ws = ws; Meta = m; }
        internal string QName => GdbUtil.Q(Meta.Name);
        internal string OidCol => Meta.RowIdOid ? "rowid" : GdbUtil.Q(Meta.OIDField);
        internal int ShapeIndex => Meta.ShapeField == null ? -1 : Meta.Fields.FindField(Meta.ShapeField);
        internal int OidIndex => Meta.Fields.FindField(Meta.OIDField);
        internal static bool IsShapeMeasure(string n) => n != null && (n.Equals("Shape_Length", StringComparison.OrdinalIgnoreCase) || n.Equals("Shape_Area", StringComparison.OrdinalIgnoreCase));
        internal int MeasureIndex(string n)
        {
            if (!Meta.IsFeatureClass || (Ws.Kind != WorkspaceKind.Access && Ws.Kind != WorkspaceKind.FileGdb)) return -1;
            int i = FindField(n); return i >= 0 && Meta.Fields.List[i].Type == esriFieldType.esriFieldTypeDouble ? i : -1;
        }

        // IClass / IObjectClass
        public IFields Fields => Meta.Fields;
        public int FindField(string name) => Meta.Fields.FindField(name);
        public bool HasOID => true;
        public string OIDFieldName => Meta.OIDField;
        public object Extension => null;
        public int ObjectClassID => Meta.ClassID;
        public string AliasName => string.IsNullOrEmpty(Meta.Alias) ? Meta.Name : Meta.Alias;
        public void AlterAliasName(string name) { Meta.Alias = name; Ws.Exec("UPDATE GDB_FeatureClasses SET Alias=@p1 WHERE Name=@p0", Meta.Name, name); }

        // IDataset
        public string Name => Meta.Name;
        /// <summary>
        /// Setting BrowseName does nothing here, unlike ArcObjects, where it changes the dataset's
        /// browse name.
        /// </summary>
        public string BrowseName { get => Meta.Name; set { } }
        public virtual string Category => Ws.Kind == WorkspaceKind.Shapefile ? "Shapefile" : Ws.Kind == WorkspaceKind.Access ? "Personal Geodatabase Table" : "File Geodatabase Table";
        public virtual esriDatasetType Type => esriDatasetType.esriDTTable;
        public IWorkspace Workspace => Ws;
        public IName FullName => new GdbDatasetName(Ws, Meta.Name, Type, Meta.Dataset);
        public IEnumDataset Subsets => new DatasetEnum(new List<IDataset>());
        public bool CanDelete() => true;
        public void Delete() { Ws.DropTable(Meta.Name); }
        /// <summary>
        /// No schema lock is ever taken or checked here. ArcObjects throws when a requested
        /// exclusive lock conflicts with a lock another user holds.
        /// </summary>
        public void ChangeSchemaLock(esriSchemaLock schemaLock) { }
        /// <summary>
        /// Versioning and subtypes are fixed at none here, whatever the table holds, whereas
        /// ArcObjects reports what is registered in the geodatabase.
        /// </summary>
        public bool IsRegisteredAsVersioned => false;
        public bool HasSubtype => false;
        public string SubtypeFieldName { get => ""; set { } }
        public IEnumSubtype Subtypes => null;
        public string get_SubtypeName(int subtypeCode) => "";

        // data access
        internal virtual GdbRow NewRow() => new GdbRow(this);
        internal string SelectList()
        {
            return string.Join(", ", Meta.Fields.List.Select(f =>
                f.Type == esriFieldType.esriFieldTypeDate ? "CAST(" + GdbUtil.Q(f.Name) + " AS TEXT)" : "+" + GdbUtil.Q(f.Name)));
        }
        internal string FromClause() => Meta.RowIdOid ? "(SELECT rowid AS " + GdbUtil.Q(Meta.OIDField) + ", * FROM " + QName + ")" : QName;
        internal string WhereSql(IQueryFilter filter, bool withOrder)
        {
            string sql = "";
            var w = filter?.WhereClause;
            if (!string.IsNullOrWhiteSpace(w)) sql += " WHERE " + SqlText.Translate(w, false);
            if (withOrder && sql.IndexOf("ORDER BY", StringComparison.OrdinalIgnoreCase) < 0) sql += " ORDER BY " + GdbUtil.Q(Meta.OIDField);
            return sql;
        }
        internal List<GdbRow> Query(IQueryFilter filter)
        {
            Ws.BeforeRead(Meta.Name);
            var list = new List<GdbRow>();
            string sql = "SELECT " + SelectList() + " FROM " + FromClause() + WhereSql(filter, true);
            int oidI = OidIndex, shpI = ShapeIndex;
            using (var c = Ws.Cmd(sql)) using (var r = c.ExecuteReader())
                while (r.Read())
                {
                    var row = NewRow();
                    for (int i = 0; i < row.Values.Length; i++)
                    {
                        object v; try { v = r.GetValue(i); } catch { v = DBNull.Value; }
                        row.Values[i] = i == shpI ? v : FromDb(Meta.Fields.List[i], v);
                    }
                    row.Oid = Convert.ToInt32(row.Values[oidI]);
                    list.Add(row);
                }
            var sf = filter as ISpatialFilter;
            if (sf != null && sf.Geometry != null && !sf.Geometry.IsEmpty && shpI >= 0)
                list = SpatialTest.Filter(list, sf);
            return list;
        }
        internal static object FromDb(IField f, object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            try
            {
                switch (f.Type)
                {
                    case esriFieldType.esriFieldTypeOID: case esriFieldType.esriFieldTypeInteger: return Convert.ToInt32(v, CultureInfo.InvariantCulture);
                    case esriFieldType.esriFieldTypeSmallInteger: return Convert.ToInt16(v, CultureInfo.InvariantCulture);
                    case esriFieldType.esriFieldTypeSingle: return Convert.ToSingle(v, CultureInfo.InvariantCulture);
                    case esriFieldType.esriFieldTypeDouble: return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                    case esriFieldType.esriFieldTypeString: case esriFieldType.esriFieldTypeGUID: case esriFieldType.esriFieldTypeGlobalID:
                        return v is byte[]? v : Convert.ToString(v, CultureInfo.InvariantCulture);
                    case esriFieldType.esriFieldTypeDate:
                        if (v is DateTime) return v;
                        if (DateTime.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d;
                        return v;
                }
            }
            catch { }
            return v;
        }
        internal static object ToDb(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is DateTime d) return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (v is bool b) return b ? 1 : 0;
            if (v is IGeometry g) return GeomIO.ToWkb(g);
            if (v is decimal m) return (double)m;
            if (v is Enum) return Convert.ToInt32(v);
            return v;
        }
        internal int NextOid()
        {
            Ws.BeforeRead(Meta.Name);
            long max = Convert.ToInt64(Ws.Scalar("SELECT coalesce(max(" + OidCol + "), " + (Ws.Kind == WorkspaceKind.Shapefile ? "-1" : "0") + ") FROM " + QName));
            try { max = Math.Max(max, Convert.ToInt64(Ws.Scalar("SELECT seq FROM sqlite_sequence WHERE name=@p0", Meta.Name) ?? 0L)); } catch { }
            reserved = Math.Max(reserved, max) + 1;
            return (int)reserved;
        }
        internal void WriteRow(GdbRow row, bool insert)
        {
            var names = new List<string>(); var vals = new List<object>();
            int oidI = OidIndex;
            if (row is GdbFeature gf && gf.Loaded != null && ShapeIndex >= 0) row.Values[ShapeIndex] = gf.Loaded.IsEmpty ? (object)DBNull.Value : gf.Loaded;
            int li = MeasureIndex("Shape_Length"), ai = MeasureIndex("Shape_Area");
            if ((li >= 0 || ai >= 0) && ShapeIndex >= 0)
            {
                var g = GeomIO.Nts(row.Values[ShapeIndex]);
                if (li >= 0) row.Values[li] = g == null ? (object)DBNull.Value : g.Length;
                if (ai >= 0) row.Values[ai] = g == null ? (object)DBNull.Value : g.Area;
            }
            for (int i = 0; i < Meta.Fields.List.Count; i++)
            {
                if (i == oidI) continue;
                names.Add(GdbUtil.Q(Meta.Fields.List[i].Name)); vals.Add(ToDb(row.Values[i]));
            }
            if (insert)
            {
                if (row.Oid < 0 || !row.OidReserved) row.Oid = NextOid();
                names.Insert(0, OidCol); vals.Insert(0, row.Oid);
                Ws.Exec("INSERT INTO " + QName + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", vals.Select((x, i) => "@p" + i)) + ")", vals.ToArray());
                row.Values[oidI] = row.Oid;
            }
            else
            {
                vals.Add(row.Oid);
                Ws.Exec("UPDATE " + QName + " SET " + string.Join(", ", names.Select((n, i) => n + "=@p" + i)) + " WHERE " + OidCol + "=@p" + (vals.Count - 1), vals.ToArray());
            }
            Ws.Changed(Meta.Name);
        }
        internal void DeleteRowById(int oid) { Ws.Exec("DELETE FROM " + QName + " WHERE " + OidCol + "=@p0", oid); Ws.Changed(Meta.Name); }

        internal GdbRow CreateNew(bool reserveOid)
        {
            var r = NewRow(); r.IsNew = true;
            if (reserveOid) { r.Oid = NextOid(); r.OidReserved = true; r.Values[OidIndex] = r.Oid; } else r.Oid = -1;
            return r;
        }
        internal GdbRow Fetch(int oid)
        {
            var q = new QueryFilterClass { WhereClause = GdbUtil.Q(Meta.OIDField) + " = " + oid };
            var l = Query(q);
            if (l.Count == 0) throw GdbUtil.Err("Row not found: " + oid);
            return l[0];
        }

        public IRow CreateRow() => CreateNew(true);
        /// <summary>
        /// The recycling flag is ignored. Every row is read up front and is a separate object,
        /// while an ArcObjects recycling cursor fetches as it goes and hands back one reused row
        /// object.
        /// </summary>
        public ICursor GetRows(object oids, bool recycling) => new GdbCursor(this, IdList(oids).Select(Fetch).ToList(), CursorMode.Search);
        internal static IEnumerable<int> IdList(object oids) => oids is System.Collections.IEnumerable e ? e.Cast<object>().Select(Convert.ToInt32) : Enumerable.Empty<int>();
        public IRowBuffer CreateRowBuffer() => CreateNew(false);
        public void DeleteSearchedRows(IQueryFilter queryFilter)
        {
            if (!(queryFilter is ISpatialFilter sf && sf.Geometry != null))
            {
                Ws.BeforeRead(Meta.Name);
                string w = WhereSql(queryFilter, false);
                if (Meta.RowIdOid && w.Length > 0) w = " WHERE rowid IN (SELECT " + GdbUtil.Q(Meta.OIDField) + " FROM " + FromClause() + w + ")";
                Ws.Exec("DELETE FROM " + QName + w);
                Ws.Changed(Meta.Name);
                return;
            }
            foreach (var r in Query(queryFilter)) DeleteRowById(r.Oid);
        }
        public int RowCount(IQueryFilter queryFilter)
        {
            if (queryFilter is ISpatialFilter sf && sf.Geometry != null) return Query(queryFilter).Count;
            Ws.BeforeRead(Meta.Name);
            return Convert.ToInt32(Ws.Scalar("SELECT count(*) FROM " + FromClause() + WhereSql(queryFilter == null ? null : new QueryFilterClass { WhereClause = queryFilter.WhereClause }, false)));
        }
        /// <summary>
        /// The cursor is a snapshot read in full when it is made, so rows stored after this call
        /// are not seen through it, unlike a live ArcObjects cursor.
        /// </summary>
        public ICursor Search(IQueryFilter queryFilter, bool recycling) => new GdbCursor(this, Query(queryFilter), CursorMode.Search);
        public ICursor Insert(bool useBuffering) => new GdbCursor(this, null, CursorMode.Insert);
        /// <summary>
        /// selType and selectionContainer are ignored; the selection is always a plain in-memory
        /// list of object IDs.
        /// </summary>
        public ISelectionSet Select(IQueryFilter queryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer)
        {
            var s = new GdbSelectionSet(this);
            if (selOption != esriSelectionOption.esriSelectionOptionEmpty)
                foreach (var r in Query(queryFilter)) { s.Add(r.Oid); if (selOption == esriSelectionOption.esriSelectionOptionOnlyOne) break; }
            return s;
        }
    }

    public class GdbFeatureClass : GdbTable, IFeatureClass, IGeoDataset, IGeoDatasetSchemaEdit
    {
        internal GdbFeatureClass(GdbWorkspace ws, TableMeta m) : base(ws, m) { }
        internal override GdbRow NewRow() => new GdbFeature(this);
        public override string Category => Ws.Kind == WorkspaceKind.Shapefile ? "Shapefile Feature Class" : Ws.Kind == WorkspaceKind.Access ? "Personal Geodatabase Feature Class" : "File Geodatabase Feature Class";
        public override esriDatasetType Type => esriDatasetType.esriDTFeatureClass;
        public esriGeometryType ShapeType => Meta.ShapeType;
        public esriFeatureType FeatureType => Meta.FeatureType;
        public string ShapeFieldName => Meta.ShapeField;
        public IField AreaField { get { int i = MeasureIndex("Shape_Area"); return i < 0 ? null : Meta.Fields.List[i]; } }
        public IField LengthField { get { int i = MeasureIndex("Shape_Length"); return i < 0 ? null : Meta.Fields.List[i]; } }
        public IFeatureDataset FeatureDataset => Meta.Dataset == null ? null : new GdbFeatureDataset(Ws, Meta.Dataset);
        public IFeature CreateFeature() => (IFeature)CreateNew(true);
        public IFeature GetFeature(int id) => (IFeature)Fetch(id);
        public IFeatureCursor GetFeatures(object fids, bool recycling) => new GdbCursor(this, IdList(fids).Select(Fetch).ToList(), CursorMode.Search);
        public IFeatureBuffer CreateFeatureBuffer() => (IFeatureBuffer)CreateNew(false);
        public int FeatureCount(IQueryFilter queryFilter) => RowCount(queryFilter);
        IFeatureCursor IFeatureClass.Search(IQueryFilter filter, bool recycling) => new GdbCursor(this, Query(filter), CursorMode.Search);
        IFeatureCursor IFeatureClass.Update(IQueryFilter filter, bool recycling) => new GdbCursor(this, Query(filter), CursorMode.Update);
        IFeatureCursor IFeatureClass.Insert(bool useBuffering) => new GdbCursor(this, null, CursorMode.Insert);
        public ISpatialReference SpatialReference => Meta.SR;
        public IEnvelope Extent
        {
            get
            {
                NetTopologySuite.Geometries.Envelope e = new NetTopologySuite.Geometries.Envelope();
                int si = ShapeIndex;
                foreach (var r in Query(null)) { var g = GeomIO.Nts(r.Values[si]); if (g != null && !g.IsEmpty) e.ExpandToInclude(g.EnvelopeInternal); }
                var env = new EnvelopeClass();
                if (!e.IsNull) env.PutCoords(e.MinX, e.MinY, e.MaxX, e.MaxY);
                env.SpatialReference = Meta.SR;
                return env;
            }
        }
        public void AlterSpatialReference(ISpatialReference spatialReference)
        {
            Meta.SR = spatialReference;
            Ws.Exec("UPDATE GDB_FeatureClasses SET SRText=@p1 WHERE Name=@p0", Meta.Name, SrIO.ToText(spatialReference));
            if (Meta.Fields.List[ShapeIndex].GeometryDef is GeometryDefClass g) g.SpatialReference = spatialReference;
            Ws.Changed(Meta.Name);
        }
    }

    public class GdbRow : IRow, IObject, IRowBuffer
    {
        internal readonly GdbTable T;
        internal object[] Values;
        internal object[] Original;
        internal int Oid = -1;
        internal bool IsNew, OidReserved;
        internal readonly HashSet<int> Touched = new HashSet<int>();
        internal GdbRow(GdbTable t)
        {
            T = t; Values = new object[t.Meta.Fields.FieldCount];
            for (int i = 0; i < Values.Length; i++) Values[i] = DBNull.Value;
        }
        public IFields Fields => T.Meta.Fields;
        public object get_Value(int index)
        {
            if (index == T.ShapeIndex) return ((GdbFeature)this).Shape;
            return Values[index];
        }
        public void set_Value(int index, object value)
        {
            if (Original == null) Original = (object[])Values.Clone();
            Touched.Add(index);
            if (index == T.ShapeIndex) { ((GdbFeature)this).Shape = value as IGeometry; return; }
            var f = T.Meta.Fields.List[index];
            if (value != null && !(value is DBNull) && f.Type != esriFieldType.esriFieldTypeBlob)
            {
                try
                {
                    switch (f.Type)
                    {
                        case esriFieldType.esriFieldTypeString: value = value is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(value, CultureInfo.InvariantCulture); break;
                        case esriFieldType.esriFieldTypeDate: if (!(value is DateTime)) value = GdbTable.FromDb(f, value); break;
                        default: if (value is string s && s.Trim().Length == 0) value = DBNull.Value; else value = GdbTable.FromDb(f, value is string s2 ? s2.Trim() : value); break;
                    }
                }
                catch { }
            }
            Values[index] = value ?? DBNull.Value;
        }
        public RowValues Value => new RowValues(this);
        public bool HasOID => true;
        public int OID => Oid;
        public ITable Table => T;
        public IObjectClass Class => T;
        public void Store()
        {
            T.WriteRow(this, IsNew); IsNew = false; Original = null; Touched.Clear();
        }
        public void Delete() { if (!IsNew) T.DeleteRowById(Oid); }
    }

    public class GdbFeature : GdbRow, IFeature, IFeatureBuffer, Feature
    {
        IGeometry shape;
        internal IGeometry Loaded => shape;
        internal GdbFeature(GdbFeatureClass fc) : base(fc) { }
        int Si => T.ShapeIndex;
        public IGeometry Shape
        {
            get
            {
                if (shape == null && Values[Si] is byte[] b) shape = GeomIO.FromWkb(b, T.Meta.ShapeType, T.Meta.SR);
                if (shape == null) shape = GeomIO.Empty(T.Meta.ShapeType, T.Meta.SR);
                return shape;
            }
            set
            {
                if (Original == null) Original = (object[])Values.Clone();
                Touched.Add(Si);
                shape = value;
                Values[Si] = value == null ? (object)DBNull.Value : value;
            }
        }
        public IGeometry ShapeCopy => GeomIO.Copy(Shape, T.Meta.ShapeType);
        public IEnvelope Extent => Shape.Envelope;
        public esriFeatureType FeatureType => T.Meta.FeatureType;
    }

    internal enum CursorMode { Search, Update, Insert }

    public class GdbCursor : ICursor, IFeatureCursor
    {
        readonly GdbTable t; readonly List<GdbRow> rows; readonly CursorMode mode; int pos = -1;
        internal GdbCursor(GdbTable table, List<GdbRow> list, CursorMode m) { t = table; rows = list; mode = m; }
        public int FindField(string name) => t.Meta.Fields.FindField(name);
        public IRow NextRow() { if (rows == null || ++pos >= rows.Count) { pos = rows?.Count ?? 0; return null; } return rows[pos]; }
        public IFeature NextFeature() => NextRow() as IFeature;
        public void DeleteRow() { if (rows != null && pos >= 0 && pos < rows.Count) rows[pos].Delete(); }
        public void DeleteFeature() => DeleteRow();
        public object InsertRow(IRowBuffer buffer)
        {
            var src = (GdbRow)buffer;
            GdbRow r = src;
            if (!ReferenceEquals(src.T, t) || !src.IsNew)
            {
                r = t.CreateNew(false);
                var sf = src.T.Meta.Fields;
                for (int i = 0; i < r.Values.Length; i++)
                {
                    if (i == t.OidIndex) continue;
                    int j = i == t.ShapeIndex ? src.T.ShapeIndex : sf.FindField(t.Meta.Fields.List[i].Name);
                    if (j >= 0 && j != src.T.OidIndex) r.Values[i] = j == src.T.ShapeIndex && src is GdbFeature sg ? (object)sg.Shape : src.Values[j];
                }
            }
            r.Oid = -1; r.OidReserved = false;
            t.WriteRow(r, true);
            int oid = r.Oid;
            r.Oid = -1; r.IsNew = true;
            return oid;
        }
        public object InsertFeature(IFeatureBuffer buffer) => InsertRow(buffer);
        /// <summary>
        /// This writes out every pending change of the whole workspace, not only this cursor's
        /// insert buffer as in ArcObjects.
        /// </summary>
        public void Flush() { t.Ws.Flush(); }
    }

    public class GdbSelectionSet : ISelectionSet, IEnumIDs
    {
        readonly GdbTable t; readonly List<int> ids = new List<int>(); int pos;
        internal GdbSelectionSet(GdbTable table) { t = table; }
        public int Count => ids.Count;
        public IEnumIDs IDs { get { pos = 0; return this; } }
        public void Add(int oid) { if (!ids.Contains(oid)) ids.Add(oid); }
        public void Search(IQueryFilter queryFilter, bool recycling, out ICursor cursor)
        {
            var set = new HashSet<int>(ids);
            cursor = new GdbCursor(t, t.Query(queryFilter).Where(r => set.Contains(r.Oid)).ToList(), CursorMode.Search);
        }
        public int Next() => pos < ids.Count ? ids[pos++] : -1;
        public void Reset() { pos = 0; }
    }
}
