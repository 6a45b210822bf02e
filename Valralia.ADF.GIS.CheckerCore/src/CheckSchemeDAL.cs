/*
 * Reads check schemes stored as binary-serialized blobs in TBCHECK_SCHEME, through one shared
 * instance and a caller-supplied IDBHelper. SelectTable lists the ID, name and creation time of
 * each scheme row, and Select turns one chosen ID back into a CheckScheme object.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Valralia.ADF.MIS.DB.Public.Interface;
using System.Data.SqlClient;
using System.Runtime.Serialization.Formatters.Binary;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class CheckSchemeDAL
    {
        public const string CONST_CheckScheme = "CheckScheme";

        #region 单实例
        private static CheckSchemeDAL _instance;

        public static CheckSchemeDAL SingleInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CheckSchemeDAL();
                }
                return _instance;
            }
        }
        #endregion

        #region 查询方案
        /// <summary>
        /// Any exception from reading or deserializing is logged and turns into a null result.
        /// </summary>
        public CheckScheme Select(IDBHelper db, int id)
        {
            object obj = null;
            try
            {
                string where = string.Format("F_Type='{0}' And F_ID={1}", CONST_CheckScheme, id);
                byte[] bytes = db.ReadBlob2Bytes(where, "TBCHECK_SCHEME", "F_CONTENT");

                MemoryStream tm = new MemoryStream();
                BinaryFormatter formatter = new BinaryFormatter();
                tm.Write(bytes, 0, bytes.Length);
                // Rewinds after writing; without this, Deserialize would start at the end of the
                // stream and fail.
                tm.Position = 0;
                obj = formatter.Deserialize(tm);
                tm.Close();
                tm.Dispose();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            if (obj != null)
            {
                // This cast lies outside the try, so a blob holding another type throws
                // InvalidCastException to the caller.
                return (CheckScheme)obj;
            }
            return null;
        }

        public System.Data.DataTable SelectTable(IDBHelper db)
        {
            string fields = "F_ID,F_NAME,F_CREATETIME";
            string format = "SELECT {0} FROM {1} WHERE {2}='{3}'";
            string sql = string.Format(format, fields, "TBCHECK_SCHEME", "F_TYPE", CONST_CheckScheme);

            DataTable table = db.DoQueryEx("TBCHECK_SCHEME", sql, true);
            return table;
        }
        #endregion
    }
}
