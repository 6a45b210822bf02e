/*
 * Keeps one summary row of error counts for a check item and rule pair, and moves it between
 * memory and the database through CheckRuleErrorBaseDAL. FillInfo loads an instance from a
 * DataRow. Insert, Update and Delete use the instance's item code and rule name as the row's key.
 * Static helpers delete rows, fetch rows, or total error counts for an item code, a rule name or
 * an item-code prefix. Those helpers build their SQL text by hand, so string values pass through
 * EscapeSqlValue before they are placed in a literal.
 */
using System;
using System.Data;

using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Interface;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 检查规则基本信息
    /// </summary>
    public class CheckRuleErrorBaseInfo
    {
        #region Private Members
        /// <summary>
        /// Stays -1 until FillInfo or the ID setter assigns a value, and it plays no part in Insert
        /// or Delete, which match on item code and rule name.
        /// </summary>
        private int _id = -1;
        private string _checkItemCode = string.Empty;
        private string _checkItemName = string.Empty;
        private string _ruleName = string.Empty;
        private string _ruleAliasName = string.Empty;
        private int _totalErrorCount = 0;
        private int _savedErrorCount = 0;
        private int _classifyFlag = 0;
        #endregion

        #region Public Members
        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// 对应的检查项代码
        /// </summary>
        public string CheckItemCode
        {
            get { return _checkItemCode; }
            set { _checkItemCode = value; }
        }

        /// <summary>
        /// 对应的检查项名称
        /// </summary>
        public string CheckItemName
        {
            get { return _checkItemName; }
            set { _checkItemName = value; }
        }

        /// <summary>
        /// 规则名称
        /// </summary>
        public string RuleName
        {
            get { return _ruleName; }
            set { _ruleName = value; }
        }

        /// <summary>
        /// 规则别名
        /// </summary>
        public string RuleAliasName
        {
            get { return _ruleAliasName; }
            set { _ruleAliasName = value; }
        }

        /// <summary>
        /// 错误数量已记数
        /// </summary>
        public int TotalErrorCount
        {
            get { return _totalErrorCount; }
            set { _totalErrorCount = value; }
        }

        /// <summary>
        /// 已保存的错误数量已记数
        /// </summary>
        public int SavedErrorCount
        {
            get { return _savedErrorCount; }
            set { _savedErrorCount = value; }
        }

        /// <summary>
        /// 检查分类标志 ，见enumCheckErrorType
        /// </summary>
        public int ClassifyFlag
        {
            get { return _classifyFlag; }
            set { _classifyFlag = value; }
        }

        /// <summary>
        /// 填充值
        /// </summary>
        /// <param name="row"></param>
        internal void FillInfo(DataRow row)
        {
            // Reads each column by name: _N for numeric columns and _S for string ones. Renaming a
            // column in the table means changing the matching string here.
            _id = GetSafeDataUtility.ValidateDataRow_N(row, "ID");
            _checkItemCode = GetSafeDataUtility.ValidateDataRow_S(row, "F_CHECKITEMCODE");
            _checkItemName = GetSafeDataUtility.ValidateDataRow_S(row, "F_CHECKITEMNAME");
            _ruleName = GetSafeDataUtility.ValidateDataRow_S(row, "F_RULENAME");
            _ruleAliasName = GetSafeDataUtility.ValidateDataRow_S(row, "F_RULEALIASNAME");
            _totalErrorCount = GetSafeDataUtility.ValidateDataRow_N(row, "F_ALLCOUNT");
            _savedErrorCount = GetSafeDataUtility.ValidateDataRow_N(row, "F_SAVECOUNT");
            _classifyFlag = GetSafeDataUtility.ValidateDataRow_N(row, "F_CLASSIFYFLAG");
        }

        /// <summary>
        /// 插入规则错误记录
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public bool Insert(IDBHelper db)
        {
            // Deleting first makes the item code and rule name act as a key, so calling Insert
            // twice still leaves one row. The result of the delete is discarded, and the returned
            // value reports only the insert.
            this.Delete(db);
            return CheckRuleErrorBaseDAL.SingleInstance.Insert(db, this);
        }

        /// <summary>
        /// 更新规则错误记录
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public bool Update(IDBHelper db)
        {
            // The matching record is deleted first, as in Insert.
            this.Delete(db);
            // Because of the delete-then-insert step, Update succeeds even when no row exists yet,
            // and it creates that row.
            return CheckRuleErrorBaseDAL.SingleInstance.Insert(db, this);
        }

        /// <summary>
        /// 删除规则错误记录
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public bool Delete(IDBHelper db)
        {
            // Matches on the current field values. On an instance that was never filled, both are
            // empty strings, so the delete targets rows with empty codes.
            return CheckRuleErrorBaseDAL.SingleInstance.Delete(db, _checkItemCode, _ruleName);
        }

        /// <summary>
        /// 删除规则错误记录
        /// </summary>
        /// <param name="db"></param>
        /// <param name="checkItemCode"></param>
        /// <param name="ruleName"></param>
        /// <returns></returns>
        public static bool Delete(IDBHelper db, string checkItemCode, string ruleName)
        {
            return CheckRuleErrorBaseDAL.SingleInstance.Delete(db, checkItemCode, ruleName);
        }
        
        /// <summary>
        /// 检索规则错误记录
        /// </summary>
        /// <param name="db"></param>
        /// <param name="checkItemCode"></param>
        /// <param name="ruleName"></param>
        /// <returns></returns>
        public static CheckRuleErrorBaseInfo Select(IDBHelper db, string checkItemCode, string ruleName)
        {
            return CheckRuleErrorBaseDAL.SingleInstance.Select(db, checkItemCode, ruleName);
        }

        /// <summary>
        /// 删除自动检查得到的错误记录
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool DeleteAutoRecords(IDBHelper db)
        {
            // Builds a complete DELETE statement, not just a WHERE clause. The flag is compared
            // with the integer value of enumCheckErrorType.AutoCheck, so rows whose F_CLASSIFYFLAG
            // holds any other value are left in place.
            string strCondition = string.Format("DELETE FROM {0} where {1} = {2}", 
                "ERRORBASEINFO", "F_CLASSIFYFLAG", Convert.ToInt32(enumCheckErrorType.AutoCheck));
            return CheckRuleErrorBaseDAL.SingleInstance.DeleteAutoRecords(db, strCondition);
        }

        /// <summary>
        /// 获取检查项的错误数
        /// </summary>
        /// <param name="db"></param>
        /// <param name="checkItemCode"></param>
        /// <param name="checkType"></param>
        /// <param name="totalCount"></param>
        /// <param name="savedCount"></param>
        /// <returns></returns>
        public static bool GetCheckItemErrorCount(IDBHelper db, string checkItemCode, enumCheckErrorType checkType,
            ref int totalCount, ref int savedCount)
        {
            string strCondition = string.Empty;
            // Exact match on the item code. The code is escaped first, so an input such as a'b
            // becomes the literal 'a''b'.
            strCondition = string.Format("{0}='{1}'", "F_CHECKITEMCODE", EscapeSqlValue(checkItemCode));

            // The DAL applies the condition, and the totals come back through the ref parameters
            // totalCount and savedCount.
            return CheckRuleErrorBaseDAL.SingleInstance.GetErrorCount(db, strCondition, ref totalCount, ref savedCount);
        }

        /// <summary>
        /// 获取规则的错误数
        /// </summary>
        /// <param name="db"></param>
        /// <param name="ruleName"></param>
        /// <param name="totalCount"></param>
        /// <param name="savedCount"></param>
        /// <returns></returns>
        public static bool GetCheckRuleErrorCount(IDBHelper db, string ruleName, ref int totalCount, ref int savedCount)
        {
            // Same pattern as the item-code count, but it filters on F_RULENAME, so the totals
            // cover every check item that uses the rule.
            string strCondition = string.Format("{0}='{1}'", "F_RULENAME", EscapeSqlValue(ruleName));

            return CheckRuleErrorBaseDAL.SingleInstance.GetErrorCount(db, strCondition, ref totalCount, ref savedCount);
        }

        /// <summary>
        /// 获取检查类型的错误数
        /// </summary>
        /// <param name="db"></param>
        /// <param name="checkTypeCode"></param>
        /// <param name="checkType"></param>
        /// <param name="totalCount"></param>
        /// <param name="savedCount"></param>
        /// <returns></returns>
        public static bool GetCheckTypeErrorCount(IDBHelper db, string checkTypeCode, enumCheckErrorType checkType,
            ref int totalCount, ref int savedCount)
        {
            string strCondition = string.Empty;
            // Prefix match: checkTypeCode 01 matches item codes 01, 0102 and 01A. Only quotes are
            // escaped, so a % or _ in checkTypeCode still acts as a LIKE wildcard.
            strCondition = string.Format("{0} LIKE '{1}%'", "F_CHECKITEMCODE", EscapeSqlValue(checkTypeCode));

            return CheckRuleErrorBaseDAL.SingleInstance.GetErrorCount(db, strCondition, ref totalCount, ref savedCount);
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // A null value becomes an empty string. Each single quote is doubled, so x'y becomes
            // x''y and stays inside the quoted literal.
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}
