/*
 * Reports records in attribute tables whose enumerated code fields hold values outside an allowed
 * list, selecting them with a SQL where clause per field instead of testing each row in code.
 * CheckParaValid keeps only the configured fields whose source table opens and stores them in
 * existFields, which Execute reads, so it must run first. Execute counts the matching rows over
 * all kept fields to size the progress bar. It then runs the same where clause for each enum-typed
 * field and turns every returned row into a CheckError. getWhereClause builds the not-in test from
 * CodeValues and joins it with the table's own filter. GetHtmlContent writes the report section
 * that lists tables with their element codes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Collections;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 扩展表字段值枚举值域检查
    /// </summary>
    [Serializable]
    public class KZB_TableEnumFieldValue : RuleBase
    {
        /// <summary>
        /// Holds the configured fields. A null value or an empty Fields list makes CheckParaValid
        /// fail.
        /// </summary>
        private CheckFields _enumCheckFields;

        /// <summary>
        /// 检查字段
        /// </summary>
        [Category("参数"), Description("检查字段"), DisplayName("检查字段")]
        public CheckFields EnumCheckFields
        {
            get { return _enumCheckFields; }
            set { _enumCheckFields = value; }
        }

        /// <summary>
        /// Controls whether null values count as errors. getWhereClause turns this into either an
        /// "or is null" or an "is not null" condition.
        /// </summary>
        private bool _hasCheckNull = true;
        /// <summary>
        /// 是否检查空值
        /// </summary>
        [Description("是否检查空值")]
        [DisplayName("是否检查空值")]
        [Category("参数")]
        public bool HasCheckNull
        {
            get { return _hasCheckNull; }
            set { _hasCheckNull = value; }
        }
        /// <summary>
        /// This is NonSerialized and rebuilt on each CheckParaValid call, so it is null until that
        /// call has run.
        /// </summary>
        [NonSerialized]
        protected List<CheckField> existFields;
        /// <summary>
        /// 构造函数
        /// </summary>
        public KZB_TableEnumFieldValue()
        {
            this.name = "KZB_TableEnumFieldValue";
            this.aliasName = "扩展表字段值枚举值域检查";
            this.category = "空间属性数据标准符合性检查";
            this.helpString = "字段取值是否符合《调整版》中规定的枚举范围";
        }
        /// <summary>
        /// 检查规则中参数的合理性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (this._enumCheckFields == null || this._enumCheckFields.Fields.Count == 0)
            {
                base.AddLogMessage("未设置检查字段！");
                return false;
            }
            //遍历所有字段查看是否存在table
            this.existFields = new List<CheckField>();
            // Fields whose table cannot be opened are dropped without a message. A message is
            // logged only when none remain.
            foreach (CheckField checkField in this._enumCheckFields.Fields)
            {
                ITable pTable = checkField.GetSourceTable();
                if (pTable != null)
                {
                    existFields.Add(checkField);
                }
            }
            if (this.existFields.Count == 0)
            {
                base.AddLogMessage(string.Format("待检数据中没有基本农田保护片块责任扩展表或者扩展表名称错误"));
                return false;
            }
            return true;
        }
        /// <summary>
        /// 执行检查规则过程，此方法被类对象的Execute方法调用
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                // The base result is not checked, so the scan proceeds even if the base Execute
                // returns false.
                base.Execute();
                int iCount = 0;//需要进行规则检查的总记录数
                int iLastCount = 0;
                //构造进度信息类
                ProgressEventArgs args = new ProgressEventArgs();
                //获取检察集的记录总数
                iCount = getAllCount(existFields);
                this.TotalCount = iCount;
                args.Count = iCount;
                args.Message = "开始执行" + this.aliasName;
                base.InvokeProgress(args);

                //枚举值采用sql语句进行检查，并将进度条手动修改
                foreach (CheckField checkField in this.existFields)
                {
                    // Fields with no codes are skipped. Only fields of the enum value type are
                    // queried, so fields of other value types produce no errors here.
                    ArrayList lstEnumVal = checkField.CodeValues;
                    if (lstEnumVal == null || lstEnumVal.Count == 0)
                    {
                        continue;
                    }
                    if (checkField.FieldValueType == enumFieldValueType.FieldValueEnum)//枚举类型
                    {
                        // iLastCount is shared across fields, so the progress value keeps rising
                        // over all of them instead of restarting per field.
                        CheckBySQLQuery(checkField, ref iLastCount, args);
                        continue;
                    }
                }

            }
            catch (Exception err)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(err);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取报告信息
        /// </summary>
        /// <returns></returns>
        public override string GetHtmlContent()
        {

            StringBuilder sb = new StringBuilder();
            // The table list comes from the CheckObject of DataObjectLst[1], the same entry
            // VectorStructRuleBase treats as the data under check.
            System.Collections.Generic.IList<CheckTable> tableList = GetCheckTableList
                (ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst[1].CheckObject as CheckDataStruct);

            if (tableList == null || tableList.Count == 0)
            {
                return string.Empty;
            }

            sb.Append("<p class=MsoNormal style='text-indent:0cm'><b>&nbsp;&nbsp;&nbsp;&nbsp;");
            sb.Append("检查要求：</b></p>");
            sb.Append("<p class=MsoNormal>");
            sb.Append("检查下表中所列表格的要素代码（YSDM）中的取值是否正确，且每个表格中要素代码值是否唯一。 </p>");
            sb.Append("<div style=\"width:100%; text-align:center;\">");
            sb.Append("<p class=MsoCaption><span lang=X-NONE style='font-family:黑体;font-size:14px;'>表1 表格要素对应要素代码表</span></p>");


            DataTable dt = new DataTable();
            DataRow row = null;
            dt.Columns.Add("序号", Type.GetType("System.String"));
            dt.Columns.Add("要素名称", Type.GetType("System.String"));
            dt.Columns.Add("属性表名", Type.GetType("System.String"));
            dt.Columns.Add("要素代码", Type.GetType("System.String"));
            int iIndex = 1;
            for (int i = 0; i < tableList.Count; i++)
            {
                // Tables named TDLYZYTKZBB or JBNTXZDJB, compared after ToUpper, are left out.
                // iIndex advances only for added rows, so the serial numbers stay consecutive:
                // with three tables and the second excluded, the rows are numbered 1 and 2.
                if (tableList[i] != null && tableList[i].Name.ToUpper() != "TDLYZYTKZBB" && tableList[i].Name.ToUpper() != "JBNTXZDJB")
                {
                    row = dt.NewRow();
                    row["序号"] = iIndex;
                    row["要素名称"] = tableList[i].Name;
                    row["属性表名"] = tableList[i].AliasName;
                    row["要素代码"] = GetYSDMByTable(tableList[i]);
                    dt.Rows.Add(row);
                    iIndex++;
                }
            }

            sb.Append(DataTableToHtmlTable(dt));
            sb.Append("</div>");
            return sb.ToString();
        }
        /// <summary>
        /// 针对数值或者字符型数据通过SQL查询(用where clause)进行检查，速度较快
        /// </summary>
        /// <param name="checkField">字段</param>
        /// <param name="iCount">错误的总数</param>
        /// <param name="progressArgs">进度条</param>
        private bool CheckBySQLQuery(CheckField checkField, ref int iCount, ProgressEventArgs progressArgs)
        {
            // An empty clause, produced either on an exception in getWhereClause or when nothing
            // was built, means the field is treated as having no errors.
            string strWhereCaluse = getWhereClause(checkField);
            if (string.IsNullOrEmpty(strWhereCaluse))
            {
                return true;
            }
            //构造正确的值序列--用于错误信息的构造
            string correctValueSequence = "";
            // The allowed codes are joined for the message. For example, codes 01 and 02 become
            // "01,02". Execute only calls this method with at least one code, so there is a
            // trailing comma for the Substring to drop.
            for (int i = 0; i < checkField.CodeValues.Count; i++)
            {
                correctValueSequence += checkField.CodeValues[i] + ",";
            }

            //去掉末尾的符号
            correctValueSequence = correctValueSequence.Substring(0, correctValueSequence.Length - 1);


            IQueryFilter pFilter = new QueryFilterClass();
            pFilter.WhereClause = strWhereCaluse;

            ITable pTable = checkField.GetSourceTable();
            // When the table lacks the field this returns false, a result Execute does not
            // inspect.
            if (pTable.Fields.FindField(checkField.Name) < 0)//没有该字段
            {
                return false;
            }

            // The cursor is non-recycling, so each IRow is a separate object that stays usable
            // after NextRow. This matters because every row is kept in error.Tag.
            ICursor pCursor = pTable.Search(pFilter, false);
            CheckError error = null;
            IRow row = null;
            while ((row = pCursor.NextRow()) != null)
            {
                // Counts every returned row. The running count also serves as the progress
                // position.
                iCount++;

                if (row.Fields.FindField(checkField.Name) >= 0)//找到该记录
                {
                    // A null value reads as DBNull, whose ToString is empty, so the message shows
                    // "空" as the actual value.
                    string strFieldValue = row.get_Value(row.Fields.FindField(checkField.Name)).ToString();
                    error = new CheckError();
                    error.Rule = this;
                    error.LayerName = checkField.CheckTable.Name;
                    error.ErrorDescription = string.Format("{0}({1})ObjectID为{2}的记录字段{3}({4})取值错误，应该为{5}，实际为{6}"
                        , TranslateLayerName(checkField.CheckTable.Name), checkField.CheckTable.Name, row.OID, checkField.AliasName, checkField.Name
                        , correctValueSequence, strFieldValue.Trim() == string.Empty ? "空" : strFieldValue.Trim());
                    error.FieldName = checkField.Name;
                    error.ErrorFeatureOID = row.OID;
                    error.ErrorOldOID = row.OID;
                    error.Tag = row;
                    results.Add(error);//添加错误到错误集合
                    progressArgs.CurrentValue = iCount;
                    InvokeProgress(progressArgs);
                }

            }

            // The cursor is released only after the loop has consumed all rows.
            ComReleaser.ReleaseCOMObject(pCursor);
            return true;
        }
        /// <summary>
        /// 获取所有要检查字段的记录总数
        /// </summary>
        /// <param name="pFields"></param>
        private int getAllCount(List<CheckField> pFields)
        {
            // For each kept field with a non-empty clause, adds RowCount under that clause. Any
            // exception is logged and the total becomes 0.
            try
            {
                int iCount = 0;
                ITable pTable = null;
                IQueryFilter pFilter = null;
                string strWhereClause = null;
                foreach (CheckField field in this.existFields)
                {
                    strWhereClause = getWhereClause(field);
                    if (!string.IsNullOrEmpty(strWhereClause))
                    {
                        pFilter = new QueryFilterClass();
                        pFilter.WhereClause = strWhereClause;
                        pTable = field.GetSourceTable();
                        iCount += pTable.RowCount(pFilter);
                    }
                }
                return iCount;
            }
            catch (Exception err)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(err);
                return 0;
            }
        }
        /// <summary>
        /// 构造where查询子句
        /// </summary>
        /// <param name="checkField"></param>
        /// <returns></returns>
        private string getWhereClause(CheckField checkField)
        {
            try
            {
                // The table-level filter comes from the base GetWhereClause for this rule and
                // table name. It is joined with the field clause at the end.
                string layerWhere = this.GetWhereClause(this, checkField.CheckTableName);//表的where子句
                string strFieldWhere = string.Empty;//字段的where子句
                ArrayList lstEnumVal = checkField.CodeValues;
                if (lstEnumVal != null && lstEnumVal.Count > 0)
                {
                    string correctValueSequence = "";
                    {
                        // Numeric codes are inserted unquoted. Codes 1, 2, 3 on field F give "(F
                        // not in( 1,2,3)  or F is null)" when nulls are checked, else "F not in(
                        // 1,2,3)  and F  is not null ".
                        if (checkField.FieldType != enumFieldType.FieldTypeString && checkField.FieldType != enumFieldType.FieldTypeString)//数值类型
                        {
                            for (int i = 0; i < lstEnumVal.Count; i++)
                            {
                                correctValueSequence += lstEnumVal[i].ToString() + ",";
                            }
                            correctValueSequence = correctValueSequence.Substring(0, correctValueSequence.Length - 1);
                            strFieldWhere = checkField.Name + " not in( " + correctValueSequence + ") ";
                            if (this._hasCheckNull)
                                strFieldWhere = "(" + strFieldWhere + " or " + checkField.Name + " is null)";
                            else
                                strFieldWhere += " and " + checkField.Name + "  is not null ";
                        }
                        else//字符型
                        {
                            // String codes are quoted, and embedded single quotes are doubled. For
                            // example, codes A and O'B on field F give "F not in( 'A','O''B') ".
                            strFieldWhere = checkField.Name + " not in( ";
                            for (int sn = 0; sn < lstEnumVal.Count; sn++)
                            {
                                strFieldWhere += "'" + lstEnumVal[sn].ToString().Replace("'", "''") + "',";
                            }
                            strFieldWhere = strFieldWhere.TrimEnd(',') + ") ";
                            // When nulls are checked, empty strings and nulls are reported as errors;
                            // otherwise both are excluded.
                            if (this._hasCheckNull)
                            {
                                strFieldWhere = "(" + strFieldWhere + " or " + checkField.Name + " is null)";
                            }
                            else
                            {
                                strFieldWhere += " and " + checkField.Name + " not in ('')";
                                strFieldWhere += " and " + checkField.Name + " is not null";//的确存在Null
                            }
                        }
                    }
                }
                //构造最终的where子句
                if (layerWhere.Trim() != "")
                {
                    // The result has the form "(field clause) and (table clause)". The table
                    // clause is added only when it is not blank.
                    strFieldWhere = string.Format("({0}) and ({1})", strFieldWhere, layerWhere);
                }
                return strFieldWhere;
            }
            catch (Exception err)
            {
                // Returns an empty string on any exception. Both callers treat that as nothing to
                // query.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(err);
                return "";
            }
        }
    }

}
