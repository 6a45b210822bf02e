/*
 * Finds rows in extension tables whose enumerated field values fall outside the configured code
 * lists. It builds one SQL where clause per field, so the database returns only the offending
 * rows. CheckParaValid must run before Execute, because it fills the non-serialized existFields
 * list with the fields whose source table opens. Execute sums the matching row counts for
 * progress, then queries each field that has codes and the enumeration value type, turning every
 * returned row into a CheckError. GetHtmlContent separately renders the requirement text, a table
 * of the configured fields and a code table read from a local Access template.
 */
using System;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.IocServices.Interface;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using System.Collections;
using System.Data;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.MIS.Utility.Log;
using System.Text;
using System.Windows.Forms;
using Valralia.ADF.MIS.DB.Public.Interface;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 枚举值检查类
    /// </summary>
    [Serializable]
    public class KZB_TableEnumCodeDomain : RuleBase
    {
        #region 检查图层集合属性声明
        /// <summary>
        /// 是否检查空值，此属性已取消停用
        /// </summary>
        private bool _hasCheckNull = true;

        /// <summary>
        /// Rebuilt by every CheckParaValid call and not serialized, so a deserialized rule has it
        /// null until validation runs again.
        /// </summary>
        [NonSerialized]
        protected List<CheckField> existFields;

        #endregion

        #region 属性体系

        private CheckFields _enumCheckFields;
        /// <summary>
        /// 需要进行枚举检查的图层集合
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
        ///是否检查空值,取消此参数需求，全部检查空值
        /// </summary>
        [System.ComponentModel.Description("是否检查空值")]
        [System.ComponentModel.DisplayName("是否检查空值")]
        [System.ComponentModel.Category("参数")]
        public bool HasCheckNull
        {
            get { return _hasCheckNull; }
            set { _hasCheckNull = value; }
        }
        #endregion

        public KZB_TableEnumCodeDomain()
        {
            name = "KZB_TableEnumCodeDomain";
            aliasName = "扩展表字段枚举值检查";
            category = "空间属性数据标准符合性检查";
            helpString = "字段取值是否符合《调整版》中规定的枚举范围";
        }
        #region 方法的重写

        /// <summary>
        /// 参数有效性检查
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // An unset or empty field collection stops the rule before any table is opened.
            if (_enumCheckFields == null || _enumCheckFields.Fields.Count == 0)
            {
                AddLogMessage("未设置检查字段！");
                return false;
            }

            //获取需要进行枚举检查的字段集合
            existFields = new List<CheckField>();
            ITable itable;
            // Fields whose table cannot be opened are dropped without a message. Validation still
            // succeeds if none remain, and Execute then has nothing to query.
            foreach (CheckField checkField in _enumCheckFields.Fields)
            {
                itable = checkField.GetSourceTable();
                if (itable!=null)
                {
                    existFields.Add(checkField);
                }
                else
                {
                    continue;
                }
            }

            return true;
        }

        /// <summary>
        /// Any exception is logged and the result becomes false. This includes a null existFields
        /// when validation was skipped.
        /// </summary>
        public override bool Execute()
        {

            try
            {
                base.Execute();
                int allCount = 0;
                int currentCount = 0;
                ProgressEventArgs progressArgs = new ProgressEventArgs();

                //计算所有的需要执行的数目
                allCount = getAllCount(existFields);
                this.TotalCount = allCount;
                progressArgs.Count = allCount;
                progressArgs.Message = "开始执行" + aliasName;
                base.InvokeProgress(progressArgs);
                
                
                //遍历检查所有的对应集合，开始正式检查
                ArrayList CodeValues;
                foreach (CheckField checkField in existFields)
                {
                    CodeValues = checkField.CodeValues;
                    if (CodeValues == null || CodeValues.Count == 0)
                        continue;
                    // Only fields typed as enumerations are queried.
                    if (checkField.FieldValueType == enumFieldValueType.FieldValueEnum)
                    {
                        // currentCount is passed by reference, so the progress position keeps
                        // rising across fields toward TotalCount.
                        CheckBySQLQuery(checkField, ref currentCount, progressArgs);
                    }
                    else continue;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }
        #endregion

        #region 检查类内部具体工具类

        /// <summary>
        /// 采用SQL查询的方式进行检查
        /// </summary>
        /// <param name="checkField"></param>
        /// <param name="iCount"></param>
        /// <param name="progressArgs"></param>
        /// <returns></returns>
        private bool CheckBySQLQuery(CheckField checkField, ref int iCount, ProgressEventArgs progressArgs)
        {

            // An empty where clause means the field has no codes or building the clause failed.
            // Nothing is queried and the field counts as passed.
            string whereClause = getWhereClause(checkField);
            if (string.IsNullOrEmpty(whereClause))
            {
                return true;
            }
            string codeValues = "";
            for (int n = 0; n < checkField.CodeValues.Count; n++)
            {
                codeValues += checkField.CodeValues[n] + ",";
            }
            codeValues = codeValues.Substring(0, codeValues.Length - 1);

            IQueryFilter queryFilter = new QueryFilterClass();
            queryFilter.WhereClause = whereClause;
            ITable table = checkField.GetSourceTable();
            // A field name absent from the table returns false. Execute does not read that result,
            // so the field simply yields no errors.
            if (table.Fields.FindField(checkField.Name) < 0)
            {
                return false;
            }
            // Every returned row is already a violation, because the clause selects only values
            // outside the list, nulls and, for text fields, empty strings.
            ICursor cursor = table.Search(queryFilter, false);
            CheckError checkError = null;
            IRow row = null;
            while ((row = cursor.NextRow()) != null)
            {
                iCount++;
                if (row.Fields.FindField(checkField.Name) >= 0)
                {
                    string value = row.get_Value(row.Fields.FindField(checkField.Name)).ToString();
                    checkError = new CheckError();
                    checkError.Rule = this;
                    checkError.LayerName = checkField.CheckTable.Name;
                    // Blank values show as "空" in the message. The row object is kept in Tag, and
                    // its OID is copied to both OID slots.
                    checkError.ErrorDescription = String.Format("{0}({1})ObjectID为{2}的记录字段{3}({4})取为{5}，取值不在《标准》定义的代码之中",TranslateLayerName( checkField.CheckTable.Name), checkField.CheckTable.Name, row.OID, checkField.AliasName, checkField.Name, value.Trim() == string.Empty ? "空" : value.Trim());
                    //被检查字段名称
                    checkError.FieldName = checkField.Name;
                    checkError.ErrorFeatureOID = row.OID;
                    checkError.ErrorOldOID = row.OID;
                    checkError.Tag = row;
                    results.Add(checkError);

                    //处理进度
                    progressArgs.CurrentValue = iCount;
                    // Progress is reported after each error row, using the running count shared
                    // across fields.
                    base.InvokeProgress(progressArgs);
                }
            }
            // The cursor is released after the last row.
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(cursor);
            return true;
        }

        /// <summary>
        /// 计算所有的该项需要检查的个数
        /// </summary>
        /// <returns></returns>
        private int getAllCount(List<CheckField> pFields)
        {
            // Walks existFields and sums RowCount for each field's where clause, skipping fields
            // whose clause is empty. Any exception is logged and yields 0.
            try
            {
                int allCount = 0;
                ITable tmpTable = null;
                IQueryFilter tmpQuerFilter = null;
                string whereClause;
                //遍历属性域，获取要执行的所有的记录数
                foreach (CheckField checkField in existFields)
                {
                    whereClause = getWhereClause(checkField);
                    if (string.IsNullOrEmpty(whereClause))
                    {
                        continue;
                    }
                    tmpQuerFilter = new QueryFilterClass();
                    tmpQuerFilter.WhereClause = whereClause;
                    tmpTable = checkField.GetSourceTable();
                    // RowCount applies the same where clause that the check query uses.
                    allCount += tmpTable.RowCount(tmpQuerFilter);
                }
                return allCount;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return 0;
            }
        }

        /// <summary>
        /// 得到查询条件的SQL表达式
        /// </summary>
        /// <param name="checkField"></param>
        /// <returns></returns>
        private string getWhereClause(CheckField checkField)
        {
            // Returns "(code test) and (rule filter)". The code test selects values outside the
            // list, and the filter comes from the base GetWhereClause for the field's table. For
            // example, codes 1 and 2 with filter G=1 give "((F not in( 1,2)  or F is null)) and
            // (G=1)". On exception the result is an empty string, which both callers treat as
            // nothing to check.
            try
            {
                string sqlString = GetWhereClause(this, checkField.CheckTableName);
                string codeWhere = string.Empty;
                ArrayList CodeValues = checkField.CodeValues;
                if (CodeValues != null && CodeValues.Count > 0)
                {
                    // Non-text codes are inserted unquoted and must be valid SQL literals. For
                    // example, codes 1 and 2 give "(F not in( 1,2)  or F is null)".
                    if (checkField.FieldType != enumFieldType.FieldTypeString && checkField.FieldType != enumFieldType.FieldTypeString)
                    {
                        codeWhere = checkField.Name + " not in( ";
                        for (int n = 0; n < CodeValues.Count; n++)
                        {
                            codeWhere += "" + CodeValues[n].ToString() + ",";
                        }
                        // Removes the trailing comma before closing the list.
                        codeWhere = codeWhere.Substring(0, codeWhere.Length - 1) + ") ";
                        codeWhere = "(" + codeWhere + " or " + checkField.Name + " is null)";
                    }
                    else
                    {
                        // Each text code appears as given and in lower and upper case, and single
                        // quotes are doubled. For example, "ab" adds 'ab','ab','AB', so "Ab" is
                        // still selected as an error.
                        codeWhere =  checkField.Name + " not in( ";
                        for (int n = 0; n < CodeValues.Count; n++)
                        {
                            //编码字段是文本类型且取值为字母时，同时比较小写和大写
                            codeWhere += "'" + CodeValues[n].ToString().Replace("'", "''") + "',";
                            codeWhere += "'" + CodeValues[n].ToString().ToLower().Replace("'", "''") + "',";
                            codeWhere += "'" + CodeValues[n].ToString().ToUpper().Replace("'", "''") + "',";
                        }
                        // TrimEnd removes the trailing comma. Doubling quotes keeps each literal
                        // valid; for example, a'b is written as 'a''b'.
                        codeWhere = codeWhere.TrimEnd(',') + ") ";
                        //防止指定了空字符串，但是取值为空，也属于违背了枚举范围的情况
                        // Empty strings and nulls are selected as well, so both produce an error.
                        codeWhere = "(" + codeWhere + " or " + checkField.Name + " is null or " + checkField.Name + " = '')";
                    }
                }
                //检查条件
                if (sqlString.Trim() != "")
                {
                    // The rule filter is attached only when it is not blank.
                    codeWhere = string.Format("({0}) and ({1})", codeWhere, sqlString);
                }
                return codeWhere;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return "";
            }
        }
        #endregion

        /// <summary>
        /// 得到HTML格式中的检查内容
        /// </summary>
        /// <returns>检查信息</returns>
        public override string GetHtmlContent()
        {
            // Assembles the report in order: requirement text, table 1 of configured fields, then
            // table 2 of codes from the template database. Everything sits inside one centred div
            // that is closed at the end.
            StringBuilder htmlStr = new StringBuilder();
            string strSQL = "";


            htmlStr.Append("<p class=MsoNormal style='text-indent:0cm'><b>&nbsp;&nbsp;&nbsp;&nbsp;检查要求：</b></p>");
            htmlStr.Append("<p class=MsoNormal>检查表1所列表格的字段枚举值是否符合《标准调整版》要求。 </p>");
            htmlStr.Append("<div style=\"width:100%; text-align:center;\">");
            htmlStr.Append("<p class=MsoCaption><span lang=X-NONE style='font-family:黑体;font-size:14px;'>表1 取值为代码的字段</span></p>");
            DataTable dataTable = new DataTable();
            DataRow dr = null;
            dataTable.Columns.Add("表格名称", System.Type.GetType("System.String"));
            dataTable.Columns.Add("属性表名", System.Type.GetType("System.String"));
            dataTable.Columns.Add("字段名称", System.Type.GetType("System.String"));
            dataTable.Columns.Add("字段代码", System.Type.GetType("System.String"));

            // Every configured field is listed, whether or not its table opened. Each row carries
            // the same fixed table caption and the attribute table name JBNTBHTBZL.
            if (_enumCheckFields != null && _enumCheckFields.Fields.Count > 0)
            {
                foreach (CheckField checkField in _enumCheckFields.Fields)
                {
                    dr = dataTable.NewRow();
                    dr["表格名称"] = "基本农田图斑属性（土地质量）扩展表";
                    dr["属性表名"] = "JBNTBHTBZL";
                    dr["字段名称"] = checkField.AliasName;
                    dr["字段代码"] = checkField.Name;
                    dataTable.Rows.Add(dr);
                }

            }
            htmlStr.Append(ShowHTMLTable(dataTable, new string[] { "表格名称", "属性表名" }));
            //特殊处理GZZDDM字段
            IDBHelper oHelper = new Valralia.ADF.MIS.DB.Access.AccessDBHelper();
            oHelper.DBPath = Application.StartupPath + "\\Template\\Tasks.mdb";
            oHelper.connect();
            try
            {
                htmlStr.Append("<p class=MsoCaption><span lang=X-NONE style='line-height:150%;font-family:黑体;font-size:14px;'>表2 标准耕作制度代码表（GZZDDM取值应该在“代码”列值范围内）</span></p>");
                dataTable = new DataTable();
                // Reads code and name pairs from the dictionary table for the single key in the
                // filter. The aliases become the column names of the resulting DataTable.
                strSQL = "Select F_COCE as 代码,F_NAME as 标准耕作制度 from DICDETAIL where F_DICKEY='标准耕作制度代码'";
                dataTable = new DataTable();
                dataTable = oHelper.DoQueryEx(strSQL);
                htmlStr.Append(DataTableToHtmlTable(dataTable));
            }
            catch (Exception ex)
            {
                // A query failure is logged, and the caption of table 2 is left without its table.
                LogHelper.Error.Append(ex);
            }
            finally
            {
                // The connection is closed whether or not the query succeeded.
                if (oHelper.IsConnected())
                {
                    oHelper.DisConnect();
                }
            }

            htmlStr.Append("</div>");
            return htmlStr.ToString();

        }
    }
}
