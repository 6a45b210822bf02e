/*
 * Reports table rows whose enum-coded field values fall outside each field's CodeValues,
 * optionally counting nulls as errors. CheckParaValid must run before Execute, because it fills
 * existFields, which Execute and getAllCount read. Execute first totals the matching rows with
 * getAllCount to set the progress range. It then runs CheckBySQLQuery for each enum field that has
 * codes. That method searches with the filter from getWhereClause and turns every returned row
 * into a CheckError. GetHtmlContent separately writes the report section: a table of the
 * configured fields and two code tables read from an Access database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Data;
using Valralia.ADF.GIS.CheckerCore.CheckSetting;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.MIS.DB.Public.Interface;
namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class TableEnumCodeDomain : RuleBase
    {
        private CheckFields _enumCheckFields;
        /// <summary>
        /// Defaults to true, so nulls are reported as errors unless this is switched off.
        /// </summary>
        private bool _hasCheckNull = true;

        /// <summary>
        /// This is null after deserialization until CheckParaValid rebuilds it, and Execute
        /// iterates it without a null test.
        /// </summary>
        [NonSerialized]
        protected List<CheckField> existFields; 

        public TableEnumCodeDomain()
        {
            name = "TableEnumCodeDomain";
            aliasName = "表格字段枚举值检查";
            category = "表格数据检查";
            helpString = "字段取值是否符合《调整版》中规定的枚举范围";
        }

        /// <summary>
        /// 枚举字段集合
        /// </summary>
        [System.ComponentModel.Description("检查字段")]
        [System.ComponentModel.DisplayName("检查字段")]
        [System.ComponentModel.Category("参数")]
        public CheckFields EnumCheckFields
        {
            get { return _enumCheckFields; }
            set { _enumCheckFields = value; }
        }
        /// <summary>
        /// 是否检查空值
        /// </summary>
        [System.ComponentModel.Description("是否检查空值")]
        [System.ComponentModel.DisplayName("是否检查空值")]
        [System.ComponentModel.Category("参数")]
        public bool HasCheckNull
        {
            get { return _hasCheckNull; }
            set { _hasCheckNull = value; }
        }

        /// <summary>
        /// 检查输入参数是否合法
        /// </summary>
        /// <returns>有效返回true，无效返回false</returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            // A field list that is unset or empty fails validation.
            if (_enumCheckFields == null || _enumCheckFields.Fields.Count == 0)
            {
                base.AddLogMessage("未设置检查字段！");
                return false;
            }

            // Fields whose source table cannot be opened are dropped without a message. Validation
            // fails only when none remain.
            existFields = new List<CheckField>();
            foreach (CheckField cField in this._enumCheckFields.Fields)
            {
                ITable table = cField.GetSourceTable();
                if (table != null)
                {
                    existFields.Add(cField);
                }
            }

            if (existFields.Count == 0)
            {
                base.AddLogMessage(string.Format("待检数据中没有表格数据或者表格数据命名错误", new object[0]));
                return false;
            }

            return true;
        }
        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns>检查成功返回true，检查失败返回false</returns>
        public override bool Execute()
        {
            try
            {
                base.Execute();
                // count is the progress total. iCount is advanced by CheckBySQLQuery through ref
                // as rows are reported, so the progress value runs across all fields rather than
                // restarting for each one.
                int count = 0;
                int iCount = 0;
                ProgressEventArgs progressArgs = new ProgressEventArgs();
                // getAllCount counts rows with the same getWhereClause filters that the checks
                // later search with.
                count = getAllCount(existFields);
                this.TotalCount = count;
                progressArgs.Count = count;
                progressArgs.Message = "开始执行" + this.aliasName;
                base.InvokeProgress(progressArgs);
                foreach (CheckField cField in existFields)
                {
                    ArrayList enumValues = cField.CodeValues;
                    // Fields without codes are skipped here. This also keeps CheckBySQLQuery from
                    // trimming the last comma off an empty code list.
                    if (enumValues == null || enumValues.Count == 0)
                    {
                        continue;
                    }

                    // Only fields typed as enum values are searched, and the result of
                    // CheckBySQLQuery is not used.
                    if (cField.FieldValueType == enumFieldValueType.FieldValueEnum)
                    {
                        CheckBySQLQuery(cField, ref iCount, progressArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取Html报告的内容部分
        /// </summary>
        public override string GetHtmlContent()
        {
            StringBuilder sb = new StringBuilder();
            string sql = "";
            sb.Append("<p class=MsoNormal style='text-indent:0cm'><b>&nbsp;&nbsp;&nbsp;&nbsp;检查要求：</b></p>");
            sb.Append("<p class=MsoNormal>检查表1所列表格的字段枚举值是否符合《标准调整版》要求。 </p>");
            sb.Append("<div style=\"width:100%; text-align:center;\">");
            sb.Append("<p class=MsoCaption><span lang=X-NONE style='font-family:黑体;font-size:14px;'>表1 取值为代码的字段</span></p>");

            DataTable dt = new DataTable();
            DataRow dr = null;
            dt.Columns.Add("表格名称", System.Type.GetType("System.String"));
            dt.Columns.Add("属性表名", System.Type.GetType("System.String"));
            dt.Columns.Add("字段名称", System.Type.GetType("System.String"));
            dt.Columns.Add("字段代码", System.Type.GetType("System.String"));
            // The table name and table code columns hold fixed text for every row. Only the field
            // alias and field name vary.
            if (this._enumCheckFields != null && this._enumCheckFields.Fields.Count > 0)
            {
                foreach (CheckField cField in this._enumCheckFields.Fields)
                {
                    dr = dt.NewRow();
                    dr["表格名称"] = "基本农田图斑属性（土地质量）扩展表";
                    dr["属性表名"] = "JBNTBHTBZLKZB";
                    dr["字段名称"] = cField.AliasName;
                    dr["字段代码"] = cField.Name;
                    dt.Rows.Add(dr);
                }
            }
            sb.Append(this.ShowHTMLTable(dt, new string[] { "表格名称", "属性表名" }));

            // The two code tables are read from Template\Tasks.mdb under the application startup
            // folder. The connection is closed in finally if it is still open.
            IDBHelper dbHelper = new Valralia.ADF.MIS.DB.Access.AccessDBHelper();
            dbHelper.DBPath = System.Windows.Forms.Application.StartupPath+"\\Template\\Tasks.mdb";
            dbHelper.connect();
            try
            {
                sb.Append("<p class=MsoCaption><span lang=X-NONE style='line-height:150%;font-family:黑体;font-size:14px;'>表2 农用地等级代码表</span></p>");
                dt = new DataTable();
                sql = "Select F_COCE as 代码,F_NAME as 农用地等级 from DICDETAIL where F_DICKEY='农用地等级代码'";
                dt = new DataTable();
                dt = dbHelper.DoQueryEx(sql);
                sb.Append(this.DataTableToHtmlTable(dt));
                sb.Append("<p class=MsoCaption><span lang=X-NONE style='line-height:150%;font-family:黑体;font-size:14px;'>表3 " +
                    "标准耕作制度代码表（GZZDDM取值应该在“代码”列值范围内）</span></p>");
                sql = "Select F_COCE as 代码,F_NAME as 标准耕作制度 from DICDETAIL where F_DICKEY='标准耕作制度代码'";
                dt = new DataTable();
                dt = dbHelper.DoQueryEx(sql);
                sb.Append(this.DataTableToHtmlTable(dt));
            }
            catch (Exception ex)
            {
                // A query failure is logged, and the report keeps whatever was appended before it,
                // still closed by the trailing div.
                LogHelper.Error.Append(ex);
            }
            finally
            {
                if (dbHelper.IsConnected())
                {
                    dbHelper.DisConnect();
                }
            }
            sb.Append("</div>");
            return sb.ToString();
        }

        #region 
        /// <summary>
        /// Returns true without searching when getWhereClause yields an empty string. It returns
        /// false only when the field is missing from the table. Otherwise each row matching the
        /// filter is a violation, reported with the allowed codes and the actual value.
        /// </summary>
        private bool CheckBySQLQuery(CheckField checkField, ref int iCount,ProgressEventArgs progressArgs)
        {
            string whereClause = getWhereClause(checkField);
            if (string.IsNullOrEmpty(whereClause))
            {
                return true;
            }

            string value = "";
            // The allowed codes are joined for the message, so codes 1, 2 and 3 give "1,2,3" once
            // the last comma is removed. Substring needs at least one code, which Execute ensures.
            for (int i = 0; i < checkField.CodeValues.Count; i++)
            {
                value += checkField.CodeValues[i] + ",";
            }

            value = value.Substring(0, value.Length - 1);

            IQueryFilter pFilter = new QueryFilterClass();
            pFilter.WhereClause = whereClause;
            ITable table = checkField.GetSourceTable();
            if (table.Fields.FindField(checkField.Name) < 0)
            {
                return false;
            }
            ICursor pCursor = table.Search(pFilter, false);
            CheckError error = null;
            IRow row = null;
            while ((row = pCursor.NextRow()) != null)
            {
                // iCount grows by one per returned row and is sent as the current progress value,
                // so it advances toward the total that getAllCount computed.
                iCount++;
                if (row.Fields.FindField(checkField.Name) >= 0)
                {
                    string origValue = row.get_Value(row.Fields.FindField(checkField.Name)).ToString();
                    error = new CheckError();
                    error.Rule = this;
                    error.LayerName = checkField.CheckTable.Name;
                    error.ErrorDescription = string.Format("{0}({1})ObjectID为{2}的记录字段{3}({4})取值错误，应该为{5}，实际为{6}",
                        base.TranslateLayerName(checkField.CheckTable.Name), checkField.CheckTable.Name, row.OID,
                        checkField.AliasName, checkField.Name, value, origValue);
                    error.FieldName = checkField.Name;
                    error.ErrorFeatureOID = row.OID;
                    error.ErrorOldOID = row.OID;
                    // The row object itself is attached to the error through Tag.
                    error.Tag = row;
                    results.Add(error);
                    progressArgs.CurrentValue = iCount;
                    base.InvokeProgress(progressArgs);
                }
            }
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
            pCursor = null;
            return true;
        }

        /// <summary>
        /// Sums RowCount over each field's filter. It iterates existFields rather than its pFields
        /// argument, and skips fields whose filter is empty. Any exception makes the total 0, which
        /// Execute then uses as TotalCount.
        /// </summary>
        int getAllCount(List<CheckField> pFields)
        {
            try
            {
                int iCount = 0;
                ITable pTable = null;
                IQueryFilter pFilter = null;
                string strWhereClause;
                foreach (CheckField pField in existFields)
                {
                    strWhereClause = getWhereClause(pField);
                    if (string.IsNullOrEmpty(strWhereClause))
                    {
                        continue;
                    }
                    pFilter = new QueryFilterClass();
                    pFilter.WhereClause = strWhereClause;
                    pTable = pField.GetSourceTable();
                    iCount += pTable.RowCount(pFilter);
                }
                return iCount;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return 0;
            }
        }

        /// <summary>
        /// Builds a filter that selects violating rows: the value is not among the codes, and
        /// optionally null values are included. The result is then ANDed with the rule's range
        /// clause for the field's table. Any exception is logged, and the method returns an empty
        /// string, which CheckBySQLQuery and getAllCount treat as nothing to check.
        /// </summary>
        string getWhereClause(CheckField checkField)
        {
            try
            {
                string rangeWhereClause = GetWhereClause(this, checkField.CheckTableName);
                string sqlFilter = string.Empty;
                ArrayList pList = checkField.CodeValues;
                if (pList != null && pList.Count > 0)
                {
                    // Non-text fields list the codes unquoted and, unless HasCheckNull is set,
                    // exclude nulls. For codes 1 and 2 on field F this gives "F not in( 1,2)  and F  is not null".
                    if (checkField.FieldType != enumFieldType.FieldTypeString &&
                        checkField.FieldType != enumFieldType.FieldTypeString)
                    {
                        sqlFilter = checkField.Name + " not in( ";
                        for (int i = 0; i < pList.Count; i++)
                        {
                            sqlFilter += "" + pList[i].ToString() + ",";
                        }
                        sqlFilter = sqlFilter.Substring(0, sqlFilter.Length - 1) + ") ";
                        // With HasCheckNull set, the null test is ORed inside parentheses, giving
                        // (F not in( 1,2)  or F is null).
                        sqlFilter = _hasCheckNull ? "(" + sqlFilter + " or " + checkField.Name + " is null)" : sqlFilter + " and " + checkField.Name + "  is not null ";
                    }
                    else
                    {
                        // Text fields list each code as given and in lower and upper case. Code
                        // "a1" allows 'a1' and 'A1', but 'A1' written in mixed case elsewhere, such
                        // as 'Ab' for code "ab", is reported.
                        sqlFilter = checkField.Name + " not in( ";
                        for (int i = 0; i < pList.Count; i++)
                        {
                            sqlFilter = sqlFilter + "'" + pList[i].ToString().Replace("'", "''") + "',";
                            sqlFilter = sqlFilter + "'" + pList[i].ToString().ToLower().Replace("'", "''") + "',";
                            sqlFilter = sqlFilter + "'" + pList[i].ToString().ToUpper().Replace("'", "''") + "',";
                        }
                        sqlFilter = sqlFilter.TrimEnd(new char[] { ',' }) + ") ";
                        // Unless HasCheckNull is set, empty strings and nulls are excluded, so blank
                        // values are not reported by this rule.
                        if (_hasCheckNull)
                        {
                            // With HasCheckNull set, an empty string is reported like any other
                            // value outside the codes, and nulls are added by the or.
                            sqlFilter = "(" + sqlFilter + " or " + checkField.Name + " is null)";
                        }
                        else
                        {
                            sqlFilter = sqlFilter + " and " + checkField.Name + " not in ('')";
                            sqlFilter = sqlFilter + " and " + checkField.Name + " is not null";
                        }
                    }
                }
                // The range clause is appended with both parts in parentheses, so an or in either
                // part stays grouped.
                if (rangeWhereClause.Trim() != "")
                {
                    sqlFilter = string.Format("({0}) and ({1})", sqlFilter, rangeWhereClause);
                }
                return sqlFilter;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return "";
            }
        }
        #endregion
    }
}
