/*
 * Finds table rows whose enum-coded field holds a value outside the allowed code list, and records
 * one error for each such row. CheckParaValid must run first to fill existFields with the
 * configured fields whose table resolves. Execute then sizes progress with getAllCount and calls
 * CheckBySQLQuery for each enum field that has codes. Both use getWhereClause, whose SQL selects
 * exactly the violating rows, so every row the search returns becomes a CheckError. GetHtmlContent
 * writes a separate HTML description that lists the check tables and their codes.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Result;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class TableEnumFieldValue : RuleBase
    {
        CheckFields _enumCheckFields;
        /// <summary>
        /// Not serialized; it is rebuilt by CheckParaValid and read by Execute and getAllCount.
        /// </summary>
        [NonSerialized]
        protected List<CheckField> existFields;
        /// <summary>
        /// On by default, so null values count as violations unless the option is turned off.
        /// </summary>
        bool _hasCheckNull = true;

        public TableEnumFieldValue()
            : base()
        {
            name = "TableEnumFieldValue";
            this.aliasName = "表格要素代码字段值检查";
            this.category = "表格数据检查";
            this.helpString = "字段取值是否符合《调整版》中规定的枚举范围";
        }

        #region

        /// <summary>
        /// 检查字段
        /// </summary>
        [System.ComponentModel.Description("检查字段")]
        [System.ComponentModel.DisplayName("检查字段")]
        [System.ComponentModel.Category("参数")]
        public CheckFields EnumCheckFields
        {
            get { return _enumCheckFields; }
            set
            {
                _enumCheckFields = value;
            }
        }

        /// <summary>
        /// 是否检查空值
        /// </summary>
        [System.ComponentModel.Description("是否检查空值")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.DisplayName("是否检查空值")]
        public bool HasCheckNull
        {
            get { return this._hasCheckNull; }
            set { this._hasCheckNull = value; }
        }
        #endregion

        #region
        /// <summary>
        /// Rebuilds existFields on each call. Fields without a source table are dropped silently,
        /// and validation fails only when none remain.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            //获取可用参数
            if (_enumCheckFields == null || _enumCheckFields.Fields.Count == 0)
            {
                AddLogMessage("未设置检查字段！");
                return false;
            }

            existFields = new List<CheckField>();
            ITable pInTable;
          
            //获取存在字段的层
            foreach (CheckField pField in _enumCheckFields.Fields)
            {
                pInTable = pField.GetSourceTable();
                if (pInTable != null)
                {
                    existFields.Add(pField);

                }
            }

            if (existFields.Count == 0)
            {
                AddLogMessage(string.Format("待检数据中没有基本农田现状登记表或者表名称错误"));
                return false;
            }
            return true;
        }

        public override bool Execute()
        {
            try
            {
                base.Execute();
                //获取参数
                int iAllCount = 0;//进度条信息
                int iCount = 0;//进度条信息

                ProgressEventArgs progressArgs = new ProgressEventArgs();
                // The count uses the same violation clauses, so TotalCount is the number of rows
                // expected to be reported, and progress advances once for each reported row.
                iAllCount = getAllCount(this.existFields);
                TotalCount = iAllCount;
                progressArgs.Count = iAllCount;
                progressArgs.Message = "开始执行" + this.aliasName;
                InvokeProgress(progressArgs);

                //逐检查字段检查
                foreach (CheckField checkField in existFields)
                {
                    ////获取枚举类型的编码信息
                    ArrayList arrSchemaInfoCur = checkField.CodeValues;

                    if (arrSchemaInfoCur == null || arrSchemaInfoCur.Count == 0)
                    {
                        continue;
                    }

                    // Fields that are not enum-valued are skipped even when they carry code
                    // values.
                    if (checkField.FieldValueType != enumFieldValueType.FieldValueEnum)//只处理枚举类型
                    {
                        continue;
                    }

                    // iCount is passed by reference, so progress keeps climbing across fields
                    // instead of restarting for each one.
                    CheckBySQLQuery(checkField, ref iCount, progressArgs);
                }
                // Returns true even when CheckBySQLQuery returned false for a missing field.
                return true;
            }
            catch (System.Exception e)
            {
                // An exception ends the run for all remaining fields.
                LogHelper.Error.Append(e);
                return false;
            }

        }

        /// <summary>
        /// Lists the check tables of the second data object in the current task, not the configured
        /// fields, and leaves out the two tables TDLYZYTKZBB and JBNTXZDJB.
        /// </summary>
        public override string GetHtmlContent()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            IList<CheckTable> lstCheckTables = this.GetCheckTableList(ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst[1].CheckObject as CheckDataStruct);
            if (lstCheckTables == null || lstCheckTables.Count == 0)
            {
                return string.Empty;
            }

            //组织检查要求的文字说明
            html.Append("<p class=MsoNormal style='text-indent:0cm'><b>&nbsp;&nbsp;&nbsp;&nbsp;检查要求：</b></p>");
            html.Append("<p class=MsoNormal>检查下表中所列表格的要素代码（YSDM）中的取值是否正确，且每个表格中要素代码值是否唯一。 </p>");
            html.Append("<div style=\"width:100%; text-align:center;\">");

            html.Append("<p class=MsoCaption><span lang=X-NONE style='font-family:黑体;font-size:14px;'>表1 表格要素对应要素代码表</span></p>");
            DataTable dt = new DataTable();
            DataRow row = null;
            dt.Columns.Add("序号", System.Type.GetType("System.String"));
            dt.Columns.Add("要素名称", System.Type.GetType("System.String"));
            dt.Columns.Add("属性表名", System.Type.GetType("System.String"));
            dt.Columns.Add("要素代码", System.Type.GetType("System.String"));

            // Serial numbers grow only for rows actually added, so skipped tables leave no gaps:
            // if the second of three tables is skipped, the other two get 1 and 2.
            int iSerialNum = 1;

            for (int i = 0; i < lstCheckTables.Count; i++)
            {
                if (lstCheckTables[i] != null)
                {
                    if (lstCheckTables[i].Name.ToUpper() == "TDLYZYTKZBB" || lstCheckTables[i].Name.ToUpper() == "JBNTXZDJB")
                    {
                        continue;
                    }
                    row = dt.NewRow();
                    row["序号"] = iSerialNum;
                    row["要素名称"] = lstCheckTables[i].Name;
                    row["属性表名"] = lstCheckTables[i].AliasName;
                    row["要素代码"] = this.GetYSDMByTable(lstCheckTables[i]);
                    dt.Rows.Add(row);

                    iSerialNum++;
                }
            }




            html.Append(this.DataTableToHtmlTable(dt));

            html.Append("</div>");


            return html.ToString();
        }

        #endregion

        #region

        /// <summary>
        /// Returns true without searching when no clause could be built, which includes a clause
        /// whose building failed.
        /// </summary>
        private bool CheckBySQLQuery(CheckField checkField, ref int iCount, ProgressEventArgs progressArgs)
        {
            string whereClause = getWhereClause(checkField); ;

            if (string.IsNullOrEmpty(whereClause))
            {
                return true;
            }
            string codeValues = "";
            // Joins the codes for the message, so codes 1, 2 and 3 give 1,2,3. Execute calls here
            // only with at least one code, so there is always a trailing comma to drop.
            for (int i = 0; i < checkField.CodeValues.Count; i++)
            {
                codeValues += checkField.CodeValues[i] + ",";
            }
            codeValues = codeValues.Substring(0, codeValues.Length - 1);

            IQueryFilter pFilter = new QueryFilterClass();
            pFilter.WhereClause = whereClause;

            ITable table = checkField.GetSourceTable();

            // Returns false before any search when the field is missing from the table.
            if (table.Fields.FindField(checkField.Name) < 0)
            {
                return false;
            }

            ICursor pCurosr = table.Search(pFilter, false);
            CheckError checkError = null;

            IRow pRow = null;
            // The filter already selects only violating rows, so every row here is reported
            // without comparing its value.
            while ((pRow = pCurosr.NextRow()) != null)
            {
                iCount++;
                if (pRow.Fields.FindField(checkField.Name) >= 0)
                {
                    // A null value comes back as DBNull, whose text is empty, so the message shows
                    // an empty actual value.
                    var value = pRow.get_Value(pRow.Fields.FindField(checkField.Name)).ToString();

                    checkError = new CheckError();
                    checkError.Rule = this;
                    checkError.LayerName = checkField.CheckTable.Name;
                    checkError.ErrorDescription = string.Format("{0}({1})ObjectID为{2}的记录字段{3}({4})取值错误，应该为{5}，实际为{6}",
                        TranslateLayerName(checkField.CheckTable.Name), checkField.CheckTable.Name, pRow.OID, checkField.AliasName, checkField.Name, codeValues, value);
                    checkError.FieldName = checkField.Name;
                    checkError.ErrorFeatureOID = pRow.OID;
                    checkError.ErrorOldOID = pRow.OID;
                    // The row itself is kept on the error, and the non-recycling cursor gives each
                    // error its own row object.
                    checkError.Tag = pRow;
                    results.Add(checkError);

                    // Progress is raised once for each reported row.
                    progressArgs.CurrentValue = iCount;
                    this.InvokeProgress(progressArgs);

                }
            }
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCurosr);


            return true;
        }


        /// <summary>
        /// Sums the rows matching each field's violation clause by walking existFields, and fields
        /// with no clause add nothing. Any exception gives 0.
        /// </summary>
        private int getAllCount(List<CheckField> pFields)//获取待检查记录总数
        {
            try
            {
                int iAllCount = 0;
                string whereClause;
                ITable inTable = null;
                IQueryFilter queryFilter = null;
                foreach (CheckField checkField in existFields)
                {
                    //获取查询
                    whereClause = getWhereClause(checkField);

                    //查询

                    if (!string.IsNullOrEmpty(whereClause))
                    {
                        queryFilter = new QueryFilterClass();
                        queryFilter.WhereClause = whereClause;
                        inTable = checkField.GetSourceTable();
                        iAllCount += inTable.RowCount(queryFilter);
                    }
                }
                return iAllCount;
            }
            catch (Exception ex)
            {

                LogHelper.Error.Append(ex);
                return 0;
            }


        }

        /// <summary>
        /// Builds "&lt;field&gt; not in (codes) or &lt;field&gt; is null" (or "and &lt;field&gt; is not null"
        /// when HasCheckNull is off), then ANDs it with the configured clause. For example, numeric
        /// field DM with codes 1 and 2, HasCheckNull off and clause X=1 gives roughly
        /// (DM not in(1,2) and DM is not null) and (X=1).
        /// </summary>
        private string getWhereClause(CheckField checkField)
        {
            try
            {
                // The configured clause is looked up by the field's table name.
                string where = base.GetWhereClause(this, checkField.CheckTableName);

                string whereByField = string.Empty;

                //获取检查内容的whereclause
                ArrayList lstInfo = checkField.CodeValues;
                if (lstInfo != null && lstInfo.Count > 0)
                {
                    // Every type other than string goes through this unquoted branch, so codes are
                    // written as bare values.
                    if (checkField.FieldType != enumFieldType.FieldTypeString && checkField.FieldType != enumFieldType.FieldTypeString)
                    {
                        whereByField = checkField.Name + " not in( ";
                        for (int i = 0; i < lstInfo.Count; i++)
                        {
                            whereByField += "" + lstInfo[i].ToString() + ",";
                        }
                        // Substring drops the last comma. The null test is joined with OR as is
                        // null when HasCheckNull is on, and with AND as is not null when it is
                        // off.
                        whereByField = whereByField.Substring(0, whereByField.Length - 1) + ") " +
                             (_hasCheckNull ? " or " + checkField.Name + " is null " : " and " + checkField.Name + "  is not null ");
                    }
                    else
                    {
                        whereByField = checkField.Name + " not in( ";
                        for (int i = 0; i < lstInfo.Count; i++)
                        {
                            // Each code is quoted, with any single quote inside it doubled, so a'b
                            // becomes 'a''b'.
                            whereByField += "'" + lstInfo[i].ToString().Replace("'", "''") + "',";
                        }
                        // For text fields, empty strings are never reported; nulls are reported
                        // only when HasCheckNull is set, as for numeric fields.
                        whereByField = whereByField.TrimEnd(',') + ") " 
                        + " and " + checkField.Name + " not in ('')"
                        + (_hasCheckNull ? " or " + checkField.Name + " is null" : " and " + checkField.Name + " is not null");
                    }
                }
                if (where.Trim() != "")
                {
                    // The parentheses keep the OR of the null test inside the field part. With
                    // codes 1 and 2 and HasCheckNull on, the part is DM not in( 1,2)  or DM is
                    // null. Without the brackets, the configured clause would bind only to the is
                    // null test.
                    whereByField = string.Format("({0}) and ({1})", whereByField, where);
                }
                return whereByField;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                // A failure yields an empty clause, so CheckBySQLQuery skips the field and
                // getAllCount counts nothing for it.
                return "";
            }
        }
        #endregion


    }

}
