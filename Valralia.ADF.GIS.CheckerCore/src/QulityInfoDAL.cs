using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 质量评价信息（表 QULITYINFO，位于任务的错误库）的存取。调用前设置 Model。
    /// </summary>
    public class QulityInfoDAL
    {
        public const string TABLE_NAME = "QULITYINFO";
        public const string Fld_F_ID = "F_ID";
        public const string Fld_F_TaskFileName = "F_TASKFILENAME";
        public const string Fld_F_CheckItemCode = "F_CHECKITEMCODE";
        public const string Fld_F_TotalCount = "F_TOTALCOUNT";
        public const string Fld_F_ErrorCount = "F_ERRORCOUNT";
        public const string Fld_F_NormalErrorCount = "F_NORMALERRORCOUNT";
        public const string Fld_F_ImportantErrorCount = "F_IMPORTANTERRORCOUNT";
        public const string Fld_F_VIPErrorCount = "F_VIPERRORCOUNT";
        public const string Fld_F_ErrorInValue = "F_ERRORINVALUE";
        public const string Fld_F_QulityPrecision = "F_QULITYPRECISION";

        private static QulityInfoDAL _singleton;
        public static QulityInfoDAL Singleton
        {
            // Created on the first read and then shared. Model belongs to the instance, so every
            // caller using Singleton shares one Model.
            get { return _singleton ?? (_singleton = new QulityInfoDAL()); }
        }

        public QulityInfo Model { get; set; }

        private static string Q(string value)
        {
            // Builds a SQL string literal with embedded quotes doubled, for example a'b → 'a''b'.
            // Null becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        private static string N(double value)
        {
            // Uses the round-trip format with the invariant culture, so the text parses back to
            // the same double and always has '.' as the decimal point.
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private string CodeWhere()
        {
            // Model must be set first; a null Model throws here.
            return Fld_F_CheckItemCode + "=" + Q(Model.CheckItemCode);
        }

        public bool Insert()
        {
            // F_ID is left out of the column list. Precision is written as its integer value,
            // which Select casts back to the enum.
            string sql = string.Format("INSERT INTO {0} ({1},{2},{3},{4},{5},{6},{7},{8},{9}) VALUES ({10},{11},{12},{13},{14},{15},{16},{17},{18})",
                TABLE_NAME, Fld_F_TaskFileName, Fld_F_CheckItemCode, Fld_F_TotalCount, Fld_F_ErrorCount, Fld_F_NormalErrorCount,
                Fld_F_ImportantErrorCount, Fld_F_VIPErrorCount, Fld_F_ErrorInValue, Fld_F_QulityPrecision,
                Q(Model.TaskFileName), Q(Model.CheckItemCode), Model.TotalCount, Model.ErrorCount, Model.NormalErrorCount,
                Model.ImportantErrorCount, Model.VIPErrorCount, N(Model.ErrorInValue), (int)Model.QulityPrecision);
            // True only when at least one row was affected.
            return ApplicationUtility.GlobalDBHelper.DoSQL(sql) > 0;
        }

        /// <summary>按检查项编码更新全部信息</summary>
        public bool Update()
        {
            // Matches on check item code, so every row with that code is updated. F_ID and the
            // code itself are not changed.
            string sql = string.Format("UPDATE {0} SET {1}={2},{3}={4},{5}={6},{7}={8},{9}={10},{11}={12},{13}={14},{15}={16} WHERE {17}",
                TABLE_NAME, Fld_F_TaskFileName, Q(Model.TaskFileName), Fld_F_TotalCount, Model.TotalCount, Fld_F_ErrorCount, Model.ErrorCount,
                Fld_F_NormalErrorCount, Model.NormalErrorCount, Fld_F_ImportantErrorCount, Model.ImportantErrorCount,
                Fld_F_VIPErrorCount, Model.VIPErrorCount, Fld_F_ErrorInValue, N(Model.ErrorInValue),
                Fld_F_QulityPrecision, (int)Model.QulityPrecision, CodeWhere());
            return ApplicationUtility.GlobalDBHelper.DoSQL(sql) > 0;
        }

        /// <summary>按检查项编码只更新错误数和实际错误率</summary>
        public bool UpdateErrorInfo()
        {
            // Task file name, TotalCount and precision are left untouched.
            string sql = string.Format("UPDATE {0} SET {1}={2},{3}={4},{5}={6},{7}={8},{9}={10} WHERE {11}",
                TABLE_NAME, Fld_F_ErrorCount, Model.ErrorCount, Fld_F_NormalErrorCount, Model.NormalErrorCount,
                Fld_F_ImportantErrorCount, Model.ImportantErrorCount, Fld_F_VIPErrorCount, Model.VIPErrorCount,
                Fld_F_ErrorInValue, N(Model.ErrorInValue), CodeWhere());
            return ApplicationUtility.GlobalDBHelper.DoSQL(sql) > 0;
        }

        /// <summary>检查项的记录存在则更新错误信息，否则插入</summary>
        public bool InsertErrorInfo()
        {
            // Makes one query and then one write. The insert path writes every column, while the
            // update path writes only the error columns.
            return SelectByCheckCode(Model.CheckItemCode).Count > 0 ? UpdateErrorInfo() : Insert();
        }

        public bool Delete()
        {
            // Deletes by F_ID when it is positive, otherwise by check item code, which may remove
            // several rows.
            string where = Model.F_ID > 0 ? Fld_F_ID + "=" + Model.F_ID : CodeWhere();
            return ApplicationUtility.GlobalDBHelper.DoSQL("DELETE FROM " + TABLE_NAME + " WHERE " + where) > 0;
        }

        public List<QulityInfo> Select(string whereClause)
        {
            string sql = "SELECT * FROM " + TABLE_NAME;
            // A null, empty or whitespace-only clause selects every row. Any other clause is
            // appended as raw SQL text.
            if (!string.IsNullOrEmpty(whereClause) && whereClause.Trim().Length > 0)
            {
                sql += " WHERE " + whereClause;
            }
            List<QulityInfo> list = new List<QulityInfo>();
            DataTable dt = ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
            // A null table gives an empty list, the same as no rows.
            if (dt == null) return list;
            foreach (DataRow row in dt.Rows)
            {
                QulityInfo info = new QulityInfo();
                info.F_ID = ToInt(row, Fld_F_ID);
                info.TaskFileName = Convert.ToString(row[Fld_F_TaskFileName]);
                info.CheckItemCode = Convert.ToString(row[Fld_F_CheckItemCode]);
                info.TotalCount = ToInt(row, Fld_F_TotalCount);
                info.ErrorCount = ToInt(row, Fld_F_ErrorCount);
                info.NormalErrorCount = ToInt(row, Fld_F_NormalErrorCount);
                info.ImportantErrorCount = ToInt(row, Fld_F_ImportantErrorCount);
                info.VIPErrorCount = ToInt(row, Fld_F_VIPErrorCount);
                info.ErrorInValue = row[Fld_F_ErrorInValue] == DBNull.Value ? 0 : Convert.ToDouble(row[Fld_F_ErrorInValue], CultureInfo.InvariantCulture);
                // A null column gives 0. Any stored number is cast to the enum without a range
                // check.
                info.QulityPrecision = (enumQulityPrecision)ToInt(row, Fld_F_QulityPrecision);
                list.Add(info);
            }
            return list;
        }

        public List<QulityInfo> SelectByCheckCode(string code)
        {
            return Select(Fld_F_CheckItemCode + "=" + Q(code));
        }

        /// <summary>删除全部质量评价信息</summary>
        public bool Clear()
        {
            // Returns true whatever DoSQL reports, including when the table was already empty.
            ApplicationUtility.GlobalDBHelper.DoSQL("DELETE FROM " + TABLE_NAME);
            return true;
        }

        private static int ToInt(DataRow row, string field)
        {
            object v = row[field];
            // DBNull reads as 0, so a missing count and a zero count look the same to callers.
            return v == DBNull.Value ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture);
        }
    }
}
