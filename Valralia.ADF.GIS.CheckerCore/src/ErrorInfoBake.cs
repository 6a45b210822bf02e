/*
 * Keeps copies of the error table per task version as plain SQL run through the global database
 * helper. It also queries a copy to learn whether a matching error was marked as an exception
 * there. Each statement runs inside a try block that logs any database error and returns false
 * instead of throwing. CreateTable followed by CopyData does in two steps what CopyData2 does in
 * one, and DropTable clears a copy left by an earlier run before either path.
 */
using System;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 按任务版本备份错误表 ERRORINFO：备份表名为 ERRORINFO_版本号。
    /// </summary>
    public static class ErrorInfoBake
    {
        public static string GetTableName(string version)
        {
            // Example: version 3 appends _3 to the error table's name.
            return CheckErrorDAL.TABLE_NAME + "_" + version;
        }

        /// <summary>删除该版本的备份表（不存在时不报错）</summary>
        public static bool DropTable(string version)
        {
            // IF EXISTS lets the drop succeed when no copy exists yet.
            return Exec("DROP TABLE IF EXISTS " + GetTableName(version));
        }

        /// <summary>建立与 ERRORINFO 结构相同的空备份表</summary>
        public static bool CreateTable(string version)
        {
            // WHERE 1=0 matches no row, so only the column layout is copied.
            return Exec(string.Format("CREATE TABLE {0} AS SELECT * FROM {1} WHERE 1=0", GetTableName(version), CheckErrorDAL.TABLE_NAME));
        }

        /// <summary>把当前错误记录拷入已建立的备份表</summary>
        public static bool CopyData(string version)
        {
            return Exec(string.Format("INSERT INTO {0} SELECT * FROM {1}", GetTableName(version), CheckErrorDAL.TABLE_NAME));
        }

        /// <summary>建立备份表并拷入当前错误记录</summary>
        public static bool CopyData2(string version)
        {
            // Table creation fails when a copy of that version already exists, so call DropTable
            // first.
            return Exec(string.Format("CREATE TABLE {0} AS SELECT * FROM {1}", GetTableName(version), CheckErrorDAL.TABLE_NAME));
        }

        private static bool Exec(string sql)
        {
            try
            {
                ApplicationUtility.GlobalDBHelper.DoSQL(sql);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }
    }

    /// <summary>
    /// 版本间错误信息的查询。
    /// </summary>
    public static class VersionalOperDAL
    {
        /// <summary>
        /// 上一版本的备份中，同一检查项、图层、要素和描述的错误是否被标为例外。
        /// </summary>
        public static bool GetIfException(string version, string checkItemCode, string layerName, string featureOid, string description)
        {
            try
            {
                // Counts rows in the version copy that match the check item, layer, feature ID and
                // description and have a non-zero exception flag.
                string sql = string.Format("SELECT COUNT(*) FROM {0} WHERE {1}='{2}' AND {3}='{4}' AND {5}={6} AND {7}='{8}' AND {9}<>0",
                    ErrorInfoBake.GetTableName(version),
                    CheckErrorDAL.F_CHECKITEMCODE, E(checkItemCode), CheckErrorDAL.F_LAYERNAME, E(layerName),
                    CheckErrorDAL.F_ERRORFEATUREOID, int.TryParse(featureOid, out int oid) ? oid : -1,
                    CheckErrorDAL.F_ERRORDESCRIPTION, E(description), CheckErrorDAL.F_ISEXCEPTION);
                object n = ApplicationUtility.GlobalDBHelper.QueryScalar(sql);
                // A null or DBNull count, like any database error, reads as not an exception.
                return n != null && n != DBNull.Value && Convert.ToInt32(n) > 0;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        private static string E(string value)
        {
            // Doubles single quotes and turns null into an empty string, so each value fits inside
            // a quoted SQL literal.
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
