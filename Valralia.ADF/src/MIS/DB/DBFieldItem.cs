using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Public.Enum;

namespace Valralia.ADF.MIS.DB.Public.Enum
{
    /// <summary>Kind of a field value in generated SQL. The code spells the same four kinds several ways.</summary>
    public enum EnumDBFieldType
    {
        String = 0, Text = String, Char = String, EnumText = String, DB_STRING = String, EDFT_String = String,
        EN_DB_STRING = String, enumDBFTString = String,
        Number = 1, Num = Number, Numberic = Number, EnumNumber = Number, EN_DB_INT = Number, enumDBFTNumber = Number,
        DateTime = 2, EN_DB_DATETIME = DateTime,
        Image = 3
    }

    /// <summary>What a DBObject does with its row.</summary>
    public enum EnumDBOperate { Add, Update, Delete, Select }
}

namespace Valralia.ADF.MIS.DB.Public
{
    /// <summary>A field name, its value and its kind, for INSERT/UPDATE statements.</summary>
    public class DBFieldItem
    {
        public DBFieldItem(string name, object value, EnumDBFieldType type) { FieldName = name; FieldValue = value; FieldType = type; }
        public string FieldName { get; set; }
        public object FieldValue { get; set; }
        public EnumDBFieldType FieldType { get; set; }
    }

    /// <summary>Builds INSERT and UPDATE statements with every value written as a quoted literal.</summary>
    public static class SQLStringUtility
    {
        public static string GetInsertSQL(string tableName, IEnumerable<DBFieldItem> items, IDBHelper helper)
        {
            var names = new List<string>(); var values = new List<string>();
            foreach (var f in items) { if (f == null) continue; names.Add(f.FieldName); values.Add(ToLiteral(f.FieldValue, f.FieldType)); }
            return "INSERT INTO " + tableName + " (" + string.Join(",", names) + ") VALUES (" + string.Join(",", values) + ")";
        }

        public static string GetInsertSQL(IDBHelper helper, string tableName, IEnumerable<DBFieldItem> items)
        {
            return GetInsertSQL(tableName, items, helper);
        }

        public static string GetUpdateSQL(string tableName, IEnumerable<DBFieldItem> items, string whereClause, IDBHelper helper)
        {
            var sets = new List<string>();
            foreach (var f in items) { if (f == null) continue; sets.Add(f.FieldName + "=" + ToLiteral(f.FieldValue, f.FieldType)); }
            return "UPDATE " + tableName + " SET " + string.Join(",", sets) + (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause);
        }

        public static string GetUpdateSQL(IDBHelper helper, string tableName, string whereClause, IEnumerable<DBFieldItem> items)
        {
            return GetUpdateSQL(tableName, items, whereClause, helper);
        }

        /// <summary>A value as an SQL literal of its kind ('text', 12.5, 'yyyy-MM-dd HH:mm:ss', X'..', NULL).</summary>
        public static string ToLiteral(object v, EnumDBFieldType type)
        {
            if (v == null || v == DBNull.Value) return "NULL";
            switch (type)
            {
                case EnumDBFieldType.Number:
                    if (v is bool) return (bool)v ? "1" : "0";
                    if (v is System.Enum) return Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture);
                    if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
                    if (v is float) return ((float)v).ToString("R", CultureInfo.InvariantCulture);
                    if (v is IConvertible && !(v is string)) return Convert.ToString(v, CultureInfo.InvariantCulture);
                    double d;
                    string s = Convert.ToString(v, CultureInfo.InvariantCulture).Trim();
                    if (s.Length == 0) return "NULL";
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return s;
                    return Quote(s);
                case EnumDBFieldType.DateTime:
                    if (v is DateTime) return Quote(((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    DateTime t;
                    if (DateTime.TryParse(Convert.ToString(v), out t)) return Quote(t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    return Quote(Convert.ToString(v));
                case EnumDBFieldType.Image:
                    byte[] b = v as byte[];
                    if (b == null) return Quote(Convert.ToString(v));
                    var sb = new StringBuilder("X'", b.Length * 2 + 3);
                    foreach (byte x in b) sb.Append(x.ToString("X2"));
                    return sb.Append('\'').ToString();
                default:
                    if (v is DateTime) return Quote(((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    return Quote(Convert.ToString(v, CultureInfo.InvariantCulture));
            }
        }

        static string Quote(string s) { return "'" + s.Replace("'", "''") + "'"; }
    }

    /// <summary>Reads DataRow cells safely: "" / int.MinValue / DateTime.MinValue for null or missing cells.</summary>
    public static class GetSafeDataUtility
    {
        static object Cell(DataRow row, string col)
        {
            if (row == null || row.Table == null || !row.Table.Columns.Contains(col)) return null;
            object v = row[col];
            return v == DBNull.Value ? null : v;
        }

        public static string ValidateDataRow_S(this DataRow row, string colname)
        {
            object v = Cell(row, colname);
            if (v == null) return string.Empty;
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss");
            return v.ToString();
        }

        public static int ValidateDataRow_N(this DataRow row, string colname)
        {
            object v = Cell(row, colname);
            if (v == null) return int.MinValue;
            if (v is bool) return (bool)v ? 1 : 0;
            if (v is string && ((string)v).Trim().Length == 0) return int.MinValue;
            return Convert.ToInt32(v, CultureInfo.InvariantCulture);
        }

        public static DateTime ValidateDataRow_T(this DataRow row, string colname)
        {
            object v = Cell(row, colname);
            if (v == null) return DateTime.MinValue;
            if (v is DateTime) return (DateTime)v;
            DateTime t;
            return DateTime.TryParse(Convert.ToString(v), out t) ? t : DateTime.MinValue;
        }
    }

    /// <summary>Base of a data-access object bound to one table with a key field.</summary>
    public abstract class DBObject<T> where T : DBObject<T>
    {
        protected DBObject(string keyFieldName, string tableName, EnumDBOperate dbOperate)
        {
            KeyFieldName = keyFieldName; TableName = tableName; DBOperate = dbOperate;
        }

        public string KeyFieldName { get; protected set; }
        public string TableName { get; protected set; }
        public EnumDBOperate DBOperate { get; set; }

        public virtual bool Insert(IDBHelper iDBH) { return false; }

        /// <summary>All rows of the table that meet the condition (all rows when it is empty).</summary>
        public virtual DataTable SelectWhere(IDBHelper iDBH, string whereClause)
        {
            if (iDBH == null) return null;
            string sql = "SELECT * FROM " + TableName + (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause);
            return iDBH.DoQueryEx(TableName, sql, true);
        }

        public virtual List<T> SelectWhereT(IDBHelper iDBH, string whereClause) { return new List<T>(); }
    }
}
