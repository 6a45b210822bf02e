/*
 * Declares the database operations the rest of the program calls through: connection settings with
 * connect, disconnect and state checks; queries that return a reader, a DataTable or a single
 * value; statements, deletes and next-ID lookups that return an int; blob reads and writes keyed
 * by a where clause or by an id field; explicit transactions; and schema lookups. Only signatures
 * are declared, so what happens on failure, null or an empty result is up to the implementing
 * class.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Valralia.ADF.MIS.DB.Public;

namespace Valralia.ADF.MIS.DB.Public.Interface
{
    /// <summary>Database access used by the checker: queries, statements, blobs, transactions.</summary>
    public interface IDBHelper
    {
        string DBPath { get; set; }
        string DBPwd { get; set; }
        DBHelper.enumDBType DBType { get; set; }
        DBHelper.enumDBDriver DBDriver { get; set; }
        DbConnection ActiveConnection { get; }

        bool connect();
        void DisConnect();
        bool IsConnected();

        IDataReader DoQuery(string sql);
        DataTable DoQueryEx(string sql);
        DataTable DoQueryEx(string tableName, string sql, bool isNew);
        int DoSQL(string sql);
        object QueryScalar(string sql);
        int DeleteRow(string tableName, string whereClause);
        int GetNextValidID(string tableName, string fieldName);

        bool SaveBytes2Blob(string whereClause, string tableName, string fieldName, ref byte[] data);
        bool SaveBytes2Blob(object id, string idField, string tableName, string fieldName, ref byte[] data);
        byte[] ReadBlob2Bytes(string whereClause, string tableName, string fieldName);
        byte[] ReadBlob2Bytes(object id, string idField, string tableName, string fieldName);
        bool SaveFile2Blob(string filePath, string whereClause, string tableName, string fieldName, bool deleteFile);
        bool ReadBlob2File(string filePath, string whereClause, string tableName, string fieldName);

        void BeginTransaction();
        void Commit();
        void Rollback();

        bool TableExists(string tableName);
        List<Valralia.ADF.MIS.DB.DBColumnInfo> GetColumns(string tableName);
    }
}

namespace Valralia.ADF.MIS.DB
{
    /// <summary>One column of a table as the database declares it.</summary>
    public class DBColumnInfo
    {
        public string Name { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// ToString returns Name, so a WinForms list or combo box bound to these columns without a
        /// display member shows the column names.
        /// </summary>
        public override string ToString() { return Name; }
    }
}
