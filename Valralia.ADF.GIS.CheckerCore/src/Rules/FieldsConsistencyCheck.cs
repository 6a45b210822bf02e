/*
 * Implements a rule that checks pairs of field values against a dictionary. The value in
 * checkField is a code that must appear in the dictionary, and the value in checkField2 must equal
 * the entry stored for that code. Execute runs the base checks, rejects blob, geometry and unknown
 * field types, then scans the rows selected by the current check item's where clause. It adds a
 * CheckError for each code that is missing or whose companion value does not match. Lookup uses
 * either the Values map (IsUnique) or DicTable rows keyed by ID with column 1 as the name.
 * Progress is reported per row, and a failing row is logged and skipped.
 */
using System;
using System.Collections;
using ESRI.ArcGIS.Geodatabase;
using System.ComponentModel;

using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 字段值一致性检查;
    /// 检查两个字段值与字典内容是否一致
    /// </summary>
    [Serializable()]
    public class FieldsConsistencyCheck : RelationFieldRuleBase
    {
        /// <summary>
        /// The dictionary; while it is null, CheckBySQLQuery logs a message and returns false
        /// before reading any rows.
        /// </summary>
        private EnumValues values;
        /// <summary>
        /// Progress arguments are not serialized and are recreated at the start of each Execute.
        /// </summary>
        [NonSerialized]
        private ProgressEventArgs progressArgs; //进度对象传递参数
        /// <summary>
        /// Sets the rule's internal name, display name and help text.
        /// </summary>
        public FieldsConsistencyCheck()
        {
            //初始化
            this.name = "FieldsConsistencyCheck";
            this.aliasName = "字段值一致性检查";
            this.helpString = "检查两个字段值对应字典内容是否一致，且某编码字段必须在字典中，否则报错。";
        }

        /// <summary>
        /// 字典
        /// </summary>
        [Description("设置字典内容，作为检查字段一致性的标准。")]
        [Category("参数")]
        [DisplayName("字典")]
        public EnumValues Values
        {
            get { return values; }
            set { values = value; }
        }
        #region Public Function
        /// <summary>
        /// 校验属性
        /// </summary>
        public override bool CheckParaValid()
        {
            // Adds no checks of its own beyond the base class.
            if (!base.CheckParaValid())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 检查
        /// </summary>
        public override bool Execute()
        {
            try
            {
                // A false from the base stops the rule before any data is read.
                if (!base.Execute())
                {
                    return false;
                }

                // Receives the number of rows visited, but the count is not used after the scan.
                int i = 0;
                ArrayList codeValues = this.checkField.CodeValues;

                //进度条设置
                progressArgs = new ProgressEventArgs();

                // Blob, geometry and unknown types cannot be compared as text codes, so the rule
                // stops with a log message.
                if (checkField.FieldType == enumFieldType.FieldTypeBlob || checkField.FieldType == enumFieldType.FieldTypeGeometry
                    || checkField.FieldType == enumFieldType.FieldTypeUnknown)
                {
                    AddLogMessage("该字段类型不支持枚举值域检查！");
                    return false;
                }

                if (!CheckBySQLQuery(checkField, ref i))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {

                // Any exception that escapes the scan, including one from a missing table, is
                // logged and reported as false.
                LogHelper.Error.Append(ex);

                return false;
            }

        }
        #endregion

        #region Private Functions
        /// <summary>
        ///  制定checkField  根据Sql语句查询
        /// </summary>
        private bool CheckBySQLQuery(CheckField checkField, ref int iCount)
        {
            ITable pTable = null;
            // Empty unless the current check item defines clauses for this rule and class; an
            // empty clause selects every row.
            string strSQL = getWhereClause(checkField);
            IQueryFilter pFilter = new QueryFilterClass();
            pFilter.WhereClause = strSQL;
            // The feature class is tried first, then a plain table. If both are null, the IDataset
            // cast below throws and Execute catches it.
            IFeatureClass pFC = checkField.GetSourceFeatureClass();
            if (pFC == null)
            {
                pTable = checkField.GetSourceTable();
            }
            else
            {
                pTable = (ITable)pFC;
            }
            string strTableName = ((IDataset)pTable).Name;
            // Only checkField2 is checked for existence here; a missing checkField surfaces per
            // row.
            if (values == null || pTable.FindField(checkField2.Name) < 0)
            {
                AddLogMessage("未设置字典，或检查字段在表中不存在！");
                return false;
            }
            // The filtered row count sets the progress total.
            TotalCount = pTable.RowCount(pFilter);

            progressArgs.Count = TotalCount;
            // A non-recycling cursor (false) gives each row its own object, which is needed
            // because rows are stored in the errors' Tag and ExtendedAttribute.
            ICursor pCur = pTable.Search(pFilter, false);
            IRow pRow = pCur.NextRow();
            CheckError pError = null;
            iCount = 0;

            while (pRow != null)
            {
                try
                {
                    iCount++;

                    #region 编码检查
                    // If the code field is missing, FindField gives -1 and get_Value throws, so the
                    // per-row catch logs it. A null value becomes an empty string and is looked up
                    // like any other code.
                    string strGCodeValue = pRow.get_Value(pRow.Fields.FindField(checkField.Name)).ToString().Trim();
                    // The companion value is trimmed like the code, so surrounding spaces never
                    // cause a mismatch.
                    string strGCodeValue2 = pRow.get_Value(pRow.Fields.FindField(checkField2.Name)).ToString().Trim();

                    // In unique mode, each code maps to exactly one expected companion value in
                    // the Values map.
                    if (values.IsUnique == true)
                    {
                        //检查值是否在唯一值列表中
                        if (!values.Values.ContainsKey(strGCodeValue))
                        {
                            // Raised when the code is not a key in the map.
                            pError = new CheckError();
                            pError.Rule = this;
                            pError.LayerName = strTableName;
                            pError.ErrorDescription = string.Format("字段[{0}]的值：{1}不在字典列表中。", checkField.Name, strGCodeValue);
                            pError.FieldName = checkField.Name;
                            pError.ErrorFeatureOID = pRow.OID;
                            pError.ErrorOldOID = pRow.OID;
                            pError.Tag = pRow;
                            pError.ExtendedAttribute = pRow;
                            results.Add(pError);
                        }
                        else
                        {
                            //根据字典内容检查编码是否与字典一致
                            if (values.Values[strGCodeValue].ToString() != strGCodeValue2)
                            {
                                // Raised when the mapped value's string form differs exactly
                                // (case-sensitive) from the companion value; for example, map 01→A
                                // with row values 01 and B gives this error. FieldName stays
                                // checkField even though the message names checkField2.
                                pError = new CheckError();
                                pError.Rule = this;
                                pError.LayerName = strTableName;
                                pError.ErrorDescription = string.Format("字段[{0}]的值：{1}与字典列表内容不对应。", checkField2.Name, strGCodeValue2);
                                pError.FieldName = checkField.Name;
                                pError.ErrorFeatureOID = pRow.OID;
                                pError.ErrorOldOID = pRow.OID;
                                pError.Tag = pRow;
                                pError.ExtendedAttribute = pRow;
                                results.Add(pError);
                            }
                        }
                    }
                    else
                    {
                        //检查值是否在字典表中(根据字段编码)
                        string strSQL2 = "ID='" + strGCodeValue.Replace("'", "''") + "'";
                        // Single quotes in the code are doubled so DataTable.Select parses ID='…'
                        // as one literal; the table may hold several rows per code.
                        System.Data.DataRow[] drs = values.DicTable.Select(strSQL2);
                        // No row with that ID means the code is not in the dictionary.
                        if (drs.Length <= 0)
                        {
                            pError = new CheckError();
                            pError.Rule = this;
                            pError.LayerName = strTableName;
                            pError.ErrorDescription = string.Format("字段[{0}]的值：{1}不在字典列表中。", checkField.Name, strGCodeValue);
                            pError.FieldName = checkField.Name;
                            pError.ErrorFeatureOID = pRow.OID;
                            pError.ErrorOldOID = pRow.OID;
                            pError.Tag = pRow;
                            pError.ExtendedAttribute = pRow;
                            results.Add(pError);
                        }
                        else
                        {
                            // Remains true unless some matching row has column 1 equal to the
                            // companion value; for example, rows (01,A) and (01,B) with companion
                            // B give no error.
                            bool b = true;
                            foreach (System.Data.DataRow dr in drs)
                            {
                                //在字典中获取名称信息
                                if (dr[1].ToString() == strGCodeValue2)
                                {
                                    b = false;
                                }
                            }
                            if (b)
                            {
                                pError = new CheckError();
                                pError.Rule = this;
                                pError.LayerName = strTableName;
                                pError.ErrorDescription = string.Format("字段[{0}]的值：{1}与字典列表内容不对应。", checkField2.Name, strGCodeValue2);
                                pError.FieldName = checkField.Name;
                                pError.ErrorFeatureOID = pRow.OID;
                                pError.ErrorOldOID = pRow.OID;
                                pError.Tag = pRow;
                                pError.ExtendedAttribute = pRow;
                                results.Add(pError);
                            }
                        }
                    }

                    #endregion                    
                                         
                    //更新进度条
                    progressArgs.CurrentValue = iCount;
                    // Progress is reported only for rows that finished without an exception.
                    InvokeProgress(progressArgs);

                    pRow = pCur.NextRow();
                }
                catch (Exception ex)
                {
                    LogHelper.Error.Append(ex);
                    // The cursor is also advanced here, so one bad row does not stop the scan or
                    // repeat forever.
                    pRow = pCur.NextRow();
                }

            }
            //最后释放Cursor
            ComReleaser.ReleaseCOMObject(pCur);

            // Returns true whatever was found; the mismatches themselves are in results.
            return true;
        }

        /// <summary>
        /// 获取检查条件
        /// </summary>
        private string getWhereClause(CheckField checkField)
        {
            // checkField.CheckClass must be set when clauses exist, or the lookup throws and
            // Execute returns false.
            string strWhereClause = "";
            if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                strWhereClause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(
                 this, checkField.CheckClass.Name);
            }
            string strWhere = string.Empty;
            strWhere = strWhereClause;
            return strWhere;
        }
        #endregion
    }
}
