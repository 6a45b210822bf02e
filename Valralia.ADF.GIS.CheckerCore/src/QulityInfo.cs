/*
 * Represents one quality-check statistics record for a task file and check item, with feature and
 * error counts by severity, an internal check value and a precision setting. Persistence goes
 * through QulityInfoDAL.Singleton: each instance method first stores this object in the shared
 * Model property and then calls the matching DAL operation, which works on whatever Model holds at
 * that moment. The static Select, SelectByCheckCode and Clear calls use the same singleton without
 * touching Model. Only the two error-info methods catch exceptions, logging them through
 * LogHelper.Error and returning false; the others let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class QulityInfo
    {
        #region fields

        /// <summary>
        /// Backing field for F_ID. No other member of this class reads or sets it, so its value
        /// comes only from outside the class.
        /// </summary>
        private int _Oid;
        private string _taskFileName;
        private string _checkItemCode;
        private int _totalCount;
        /// <summary>
        /// Nothing here checks that ErrorCount equals the sum of the normal, important and VIP
        /// counts, or that it does not exceed TotalCount. Each count is set independently.
        /// </summary>
        private int _errorCount;
        private int _normalErrorCount;
        private int _importantErrorCount;
        private int _VIPErrorCount;
        private double _errorInValue;
        private enumQulityPrecision _qulityPrecision;

        #endregion

        #region Properties

        public int F_ID
        {
            get
            {
                return _Oid;
            }
            set
            {
                _Oid = value;
            }
        }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskFileName
        {
            get
            {
                return _taskFileName;
            }
            set
            {
                _taskFileName = value;
            }
        }

        /// <summary>
        ///  检查项编码
        /// </summary>
        public string CheckItemCode
        {
            get
            {
                return _checkItemCode;
            }
            set
            {
                _checkItemCode = value;
            }
        }

        /// <summary>
        /// 要素总数
        /// </summary>
        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                _totalCount = value;
            }
        }

        /// <summary>
        /// 错误总数
        /// </summary>
        public int ErrorCount
        {
            get
            {
                return _errorCount;
            }
            set
            {
                _errorCount = value;
            }
        }

        /// <summary>
        /// 一般错误数
        /// </summary>
        public int NormalErrorCount
        {
            get
            {
                return _normalErrorCount;
            }
            set
            {
                _normalErrorCount = value;
            }
        }

        /// <summary>
        /// 重要错误数
        /// </summary>
        public int ImportantErrorCount
        {
            get
            {
                return _importantErrorCount;
            }
            set
            {
                _importantErrorCount = value;
            }
        }


        /// <summary>
        /// 关键错误数
        /// </summary>
        public int VIPErrorCount
        {
            get
            {
                return _VIPErrorCount;
            }
            set
            {
                _VIPErrorCount = value;
            }
        }

        /// <summary>
        /// 内检值
        /// </summary>
        public double ErrorInValue
        {
            get
            {
                return _errorInValue;
            }
            set
            {
                _errorInValue = value;
            }
        }

        /// <summary>
        /// 检查项属性精度
        /// </summary>
        public enumQulityPrecision QulityPrecision
        {
            get
            {
                return _qulityPrecision;
            }
            set
            {
                _qulityPrecision = value;
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// insert the current record.
        /// </summary>
        /// <returns></returns>
        public bool Insert()
        {
            // Model must be assigned before the DAL call, because Insert takes no argument and
            // reads the record from the singleton's shared Model.
            QulityInfoDAL.Singleton.Model = this;
            return QulityInfoDAL.Singleton.Insert();
        }

        /// <summary>
        /// update the current record.
        /// </summary>
        /// <returns></returns>
        public bool Update()
        {
            QulityInfoDAL.Singleton.Model = this;
            return QulityInfoDAL.Singleton.Update();
        }
 
        /// <summary>
        /// update the error info of a check record
        /// </summary>
        /// <returns></returns>
        public bool UpdateErrorInfo()
        {
            // Unlike Insert, Update and Delete, this catches any exception from the DAL, logs it
            // and falls through to return false. A false result can therefore mean either a
            // failure reported by the DAL or a thrown error.
            try
            {
                QulityInfoDAL.Singleton.Model = this;
                return QulityInfoDAL.Singleton.UpdateErrorInfo();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return false;
        }

        /// <summary>
        /// Same pattern as UpdateErrorInfo: assign Model, call the DAL, and on any exception log it
        /// and return false.
        /// </summary>
        public bool InsertErrorInfo()
        {
            try
            {
                QulityInfoDAL.Singleton.Model = this;
                return QulityInfoDAL.Singleton.InsertErrorInfo();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return false;
        }
        /// <summary>
        /// Delete the current record
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            // Delete also reads the record from Model, so this instance must be assigned first.
            // Exceptions propagate to the caller.
            QulityInfoDAL.Singleton.Model = this;
            return QulityInfoDAL.Singleton.Delete();
        }

        /// <summary>
        /// query the records by condition clause
        /// </summary>
        /// <param name="whereClause">the condition clause</param>
        /// <returns></returns>
        public static List<QulityInfo> Select(string whereClause)
        {
            // whereClause is forwarded unchanged to the DAL; this method adds no filtering or
            // checks of its own.
            return QulityInfoDAL.Singleton.Select(whereClause);
        }

        /// <summary>
        /// query the records by check code
        /// </summary>
        /// <param name="code">the check code</param>
        /// <returns></returns>
        public static List<QulityInfo> SelectByCheckCode(string code)
        {
            // Forwards the code unchanged and leaves Model as it was.
            return QulityInfoDAL.Singleton.SelectByCheckCode(code);
        }
        /// <summary>
        /// clear all records
        /// </summary>
        /// <returns></returns>
        public static bool Clear()
        {
            // Static and independent of any instance. The result is whatever the DAL's Clear
            // reports.
            return QulityInfoDAL.Singleton.Clear();
        }
        #endregion
    }
}
