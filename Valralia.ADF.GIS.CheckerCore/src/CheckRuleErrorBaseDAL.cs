/*
 * Reads and writes rows of the rule-error summary table, which stores total and saved error counts
 * for each check item code and rule name. Insert and Update build their SQL through
 * SQLStringUtility from a field list. Delete and Select build their WHERE text by hand and pass
 * the values through EscapeSqlValue. GetErrorCount sums the counts over a condition the caller
 * supplies, and DeleteAutoRecords runs SQL the caller supplies. Callers reach one shared object
 * through SingleInstance and pass in the IDBHelper on every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Enum;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore 
{
    class CheckRuleErrorBaseDAL
    {
        public const string TABLE_NAME = "ERRORBASEINFO";
        public const string FLD_NAME_ID = "ID";
        //检查项编码
        public const string FLD_NAME_F_CHECKITEMCODE = "F_CHECKITEMCODE";
        //检查项名称
        public const string FLD_NAME_F_CHECKITEMNAME = "F_CHECKITEMNAME";
        //规则名称
        public const string FLD_NAME_F_RULENAME = "F_RULENAME";
        //规则别名
        public const string FLD_NAME_F_RULEALIASNAME = "F_RULEALIASNAME";
        //总记录数
        public const string FLD_NAME_F_ALLCOUNT = "F_ALLCOUNT";
        //已记录数
        public const string FLD_NAME_F_SAVECOUNT = "F_SAVECOUNT";
        //是否是批命令执行的
        public const string FLD_NAME_F_CLASSIFYFLAG = "F_CLASSIFYFLAG";

        /// <summary>
        /// Backing field for SingleInstance, created on the first read. The setter can swap in
        /// another object, or set null so that the next read creates a fresh one.
        /// </summary>
        private static CheckRuleErrorBaseDAL _instance;
        public static CheckRuleErrorBaseDAL SingleInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CheckRuleErrorBaseDAL();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Doubles each single quote so that the value can sit inside a quoted SQL literal; for
        /// example, a'b becomes a''b. A null value is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Adds one row with all seven columns, including ClassifyFlag. ID is not in the field
        /// list. The method reports success when DoSQL returns a positive count.
        /// </summary>
        public bool Insert(IDBHelper db, CheckRuleErrorBaseInfo info)
        {
            List<DBFieldItem> items = new List<DBFieldItem>();
            items.Add(new DBFieldItem(FLD_NAME_F_CHECKITEMCODE, info.CheckItemCode, EnumDBFieldType.enumDBFTString));
            items.Add(new DBFieldItem(FLD_NAME_F_CHECKITEMNAME, info.CheckItemName, EnumDBFieldType.enumDBFTString));
            items.Add(new DBFieldItem(FLD_NAME_F_RULENAME, info.RuleName, EnumDBFieldType.enumDBFTString));
            items.Add(new DBFieldItem(FLD_NAME_F_RULEALIASNAME, info.RuleAliasName, EnumDBFieldType.enumDBFTString));
            items.Add(new DBFieldItem(FLD_NAME_F_ALLCOUNT, info.TotalErrorCount, EnumDBFieldType.enumDBFTNumber));
            items.Add(new DBFieldItem(FLD_NAME_F_SAVECOUNT, info.SavedErrorCount, EnumDBFieldType.enumDBFTNumber));
            items.Add(new DBFieldItem(FLD_NAME_F_CLASSIFYFLAG, info.ClassifyFlag, EnumDBFieldType.enumDBFTNumber));
            string sql = SQLStringUtility.GetInsertSQL(TABLE_NAME, items, db);
            return (db.DoSQL(sql) > 0);
        }

        /// <summary>
        /// Rewrites the row whose ID equals info.ID. ClassifyFlag is not in the field list, so the
        /// stored flag keeps its value. Returns false when DoSQL reports no affected rows.
        /// </summary>
        public bool Update(IDBHelper db, CheckRuleErrorBaseInfo info)
        {
            List<DBFieldItem> items = new List<DBFieldItem>();
            items.Add(new DBFieldItem(FLD_NAME_F_CHECKITEMCODE, info.CheckItemCode, EnumDBFieldType.enumDBFTString));
            items.Add(new DBFieldItem(FLD_NAME_F_CHECKITEMNAME, info.CheckItemName, EnumDBFieldType.enumDBFTString));
            items.Add(new DBFieldItem(FLD_NAME_F_RULENAME, info.RuleName, EnumDBFieldType.enumDBFTString));
            items.Add(new DBFieldItem(FLD_NAME_F_RULEALIASNAME, info.RuleAliasName, EnumDBFieldType.enumDBFTString));
            items.Add(new DBFieldItem(FLD_NAME_F_ALLCOUNT, info.TotalErrorCount, EnumDBFieldType.enumDBFTNumber));
            items.Add(new DBFieldItem(FLD_NAME_F_SAVECOUNT, info.SavedErrorCount, EnumDBFieldType.enumDBFTNumber));
            // The ID is concatenated as it is; an ID of 42 gives ID=42.
            string whereClause = "ID=" + info.ID;
            string sql = SQLStringUtility.GetUpdateSQL(TABLE_NAME, items, whereClause, db);
            return (db.DoSQL(sql) > 0);
        }

        /// <summary>
        /// Removes every row that matches both the code and the rule name. Returns true however
        /// many rows were deleted, and any exception from DoSQL passes to the caller.
        /// </summary>
        public bool Delete(IDBHelper db, string checkItemCode, string ruleName)
        {
            string whereClause = String.Format("{0}='{1}' and {2}='{3}'", FLD_NAME_F_CHECKITEMCODE, EscapeSqlValue(checkItemCode), FLD_NAME_F_RULENAME, EscapeSqlValue(ruleName));
            db.DoSQL("delete from ERRORBASEINFO where " + whereClause);
            return true;
        }

        /// <summary>
        /// Builds an info object from the first matching row. Returns null when the query gives
        /// null or no rows; if several rows match, only the first is used.
        /// </summary>
        public CheckRuleErrorBaseInfo Select(IDBHelper db, string checkItemCode, string ruleName)
        {
            string whereClause = String.Format("{0}='{1}' and {2}='{3}'", FLD_NAME_F_CHECKITEMCODE, EscapeSqlValue(checkItemCode), FLD_NAME_F_RULENAME, EscapeSqlValue(ruleName));
            DataTable dt = db.DoQueryEx(TABLE_NAME, whereClause, true);
            if (dt != null && dt.Rows.Count > 0)
            {
                CheckRuleErrorBaseInfo info = new CheckRuleErrorBaseInfo();
                info.FillInfo(dt.Rows[0]);
                return info;
            }
            return null;
        }

        /// <summary>
        /// Sums the total and saved counts over the rows matching whereClause, which is inserted
        /// verbatim after WHERE. A SUM over no rows is NULL, and that becomes 0. Any exception is
        /// swallowed and the ref arguments keep the values they came in with; the method returns
        /// true in every case, so the return value does not signal failure.
        /// </summary>
        public bool GetErrorCount(IDBHelper db, string whereClause, ref int totalCount, ref int savedCount)
        {

            string sql = "select sum({0}) as total, sum ({1}) as saved from {2} where {3}";
            sql = String.Format(sql, FLD_NAME_F_ALLCOUNT, FLD_NAME_F_SAVECOUNT, TABLE_NAME, whereClause);
            try
            {
                using (IDataReader dr = db.DoQuery(sql))
                {
                    if (dr.Read())
                    {
                        if (dr.IsDBNull(0))
                        {
                            totalCount = 0;
                        }
                        else
                        {
                            // Reads the sum as a double and truncates it to int; a value of 12.0
                            // becomes 12.
                            totalCount = (int)dr.GetDouble(0);
                        }
                        if (dr.IsDBNull(1))
                        {
                            savedCount = 0;
                        }
                        else
                        {
                            savedCount = (int)dr.GetDouble(1);
                        }
                    }
                }
            }
            catch
            {
                
            }
            return true;
        }

        /// <summary>
        /// Despite its name, the whole string is run by DoSQL as one complete SQL statement, so
        /// callers pass a full statement. When execution throws, the error is logged and the method
        /// returns false.
        /// </summary>
        public bool DeleteAutoRecords(IDBHelper db, string whereClause)
        {
            try
            {
                db.DoSQL(whereClause);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }
    }
}
