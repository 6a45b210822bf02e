/*
 * Reports duplicated values of the configured number fields in extension tables, with one error
 * for each repeated value. CheckParaValid must run first, because it fills existFields with the
 * fields whose source table opens, and Execute works only on that list. Execute first adds up each
 * table's row count under its where clause to set the progress total. For each field it then reads
 * the distinct values through GetUniqueValues. When the table holds more rows than distinct
 * values, it counts each value with GetValueCount and records any value found more than once.
 * GetHtmlContent separately renders the configured fields as a parameter table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using System.Collections;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 检查扩展表中编号字段是否唯一
    /// </summary>
    [Serializable]
    public class KZB_TableBHUniqueCheck : FieldsRuleBase
    {
        public KZB_TableBHUniqueCheck()
        {
            //默认赋值，名称，分类，别名，提示等等
            this.name = "KZB_TableBHUniqueCheck";
            this.aliasName = "扩展表编号字段取值是否唯一";
            this.Category = "空间属性数据标准符合性检查";
            this.helpString = "检查扩展表数据中的编号字段取值是否唯一";
        }

        /// <summary>
        /// 检查参数是否有效
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (this.checkFields == null || this.checkFields.Fields.Count == 0)
            {
                this.AddLogMessage("未设置检查字段！");
                return false;
            }
            // existFields is rebuilt on every call, so Execute sees only the fields whose tables
            // opened during the latest validation.
            existFields = new List<CheckField>();
            //fields 应该是从this.checkFields里面去取，
            foreach (CheckField field in this.CheckFields.Fields)
            {
                ITable fTable = field.GetSourceTable();
                if (fTable == null)
                {
                    base.AddLogMessage(string.Format("打开{0}所在的扩展表失败！", field.Name));

                    // A table that fails to open is logged and skipped instead of failing
                    // validation; validation fails only when every table fails, as checked below.
                    continue;
                }
                existFields.Add(field);
            }
            if (existFields.Count == 0)
            {
                base.AddLogMessage(string.Format("规则定义的所有扩展表均打开失败！"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 运行检查规则
        /// 基本原理，先汇总总数，在计算唯一性过程中逐步添加计算进度条
        /// 进度条，总和上先把总数计算出来，再根据检查过程中的变化更新currv值
        /// 汇总信息只需进行一次，否则会引起进度条更新混乱
        /// </summary>		    
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            //总数据量统计
            int totalCount = 0;//总记录数
            int currentCount = 0;//当前已查询数

            string strClause = string.Empty;
            // One filter object is reused for every table and its WhereClause is overwritten on
            // each pass; null means no condition, so all rows are counted.
            IQueryFilter pFilter = new QueryFilterClass();
            //统计所有的扩展表记录数汇总为总的检查记录数
            foreach (CheckField field in existFields)
            {
                strClause = base.GetWhereClause(this, field.CheckTable.Name);
                if (string.IsNullOrEmpty(strClause))
                {
                    pFilter.WhereClause = null;
                }
                else
                {
                    pFilter.WhereClause = strClause;
                }

                // Example: two tables with 120 and 80 matching rows give totalCount 200, which
                // becomes both TotalCount and the progress range.
                totalCount += field.CheckTable.GetSourceTableClass().RowCount(pFilter);
            }
            //创建检查进度提示对象
            ProgressEventArgs args = new ProgressEventArgs();

            base.TotalCount = totalCount;//设置检查项总数量
            args.Count = totalCount;
            args.Message = "开始执行" + this.aliasName;
            base.InvokeProgress(args);

            //多个扩展表独立检查，当前进度数统一计算
            foreach (CheckField field in existFields)
            {
                // GetUniqueValues sets innerCount to the table's row count under its where clause,
                // so progress advances one whole table at a time.
                int innerCount = 0;
                ITable pTable = field.GetSourceTable();
                //获取UniqueValues
                IList<string> fieldUniqueValues = GetUniqueValues(pTable, field, ref innerCount);//获取到的所有的值是同一个编号字段取值情况列表
                // A table whose values cannot be read leaves the check incomplete, so it fails.
                if (fieldUniqueValues == null)
                {
                    return false;
                }
                currentCount = currentCount + innerCount;
                args.CurrentValue = currentCount;
                args.Message = "正在检查" + field.Name;
                base.InvokeProgress(args);

                //获取指定字段在该扩展表中的记录总数
                int rowTotalCount = pTable.RowCount(null);//whereClause为空
                // If there are at least as many distinct values as rows, every value occurs once,
                // so the per-value queries are skipped. Example: 10 rows with 10 distinct values
                // skip them; 10 rows with 8 distinct values run 8 count queries.
                if (fieldUniqueValues.Count >= 1 && rowTotalCount > fieldUniqueValues.Count)//取值情况列表不为空
                {
                    foreach (string fieldValue in fieldUniqueValues)
                    {
                        // This runs one count query per distinct value, among the rows that match
                        // the table's where clause.
                        int validFlagNumber = GetValueCount(fieldValue, pTable, field);//取值为该值的要素个数
                        // Only a count above 1 marks a repeat; a count of 1 or 0 adds nothing.
                        if (validFlagNumber > 1)
                        {
                            //在这之前加入对应该扩展表的检查分组
                            CheckError error = new CheckError();
                            error.Rule = this;
                            error.LayerName = field.CheckTable.Name;
                            error.ErrorDescription = string.Format("扩展表{0}({1})字段{2}({3})取值有重复，重复值为{4}",
                                field.CheckTable.AliasName, field.CheckTable.Name, field.AliasName, field.Name, fieldValue);
                            error.FieldName = field.Name;
                            // Both OIDs are -1 because the error names a repeated value, not a
                            // single row; the value itself appears only in the description.
                            error.ErrorOldOID = -1;
                            error.ErrorFeatureOID = -1;
                            results.Add(error);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 获取指定的Where语句中，该字段取值为value值的要素个数
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private int GetValueCount(string value, ITable pTable, CheckField checkField)
        {
            IQueryFilter queryFilter = new QueryFilterClass();
            //frmQuery rules 查询定义中的对应字串型和数量型的描述
            if ((checkField.FieldType == enumFieldType.FieldTypeString))//string
            {
                // String values are quoted, with embedded single quotes doubled. Integer, small
                // integer, double, single, OID and GUID values are inserted unquoted.
                queryFilter.WhereClause = checkField.Name + " = '" + (value == null ? value : value.Replace("'", "''")) + "'";
            }
            else if ((checkField.FieldType == enumFieldType.FieldTypeOID) ||
                (checkField.FieldType == enumFieldType.FieldTypeLong) ||
                (checkField.FieldType == enumFieldType.FieldTypeShort) ||
                (checkField.FieldType == enumFieldType.FieldTypeDouble) ||
                (checkField.FieldType == enumFieldType.FieldTypeFloat) ||
                (checkField.FieldType == enumFieldType.FieldTypeUnknown))//Integer,Double, single
            {
                queryFilter.WhereClause = checkField.Name + " = " + value;
            }
            // Example: the value condition BH = 'A1' with the table clause DM > 0 becomes (BH =
            // 'A1') AND (DM > 0); with no table clause the value condition is used alone.
            string tableWhere = base.GetWhereClause(this, checkField.CheckTable.Name);
            // A clause that holds only whitespace is treated as no clause.
            if (!string.IsNullOrEmpty(tableWhere) && tableWhere.Trim() != "")
            {
                queryFilter.WhereClause = string.IsNullOrEmpty(queryFilter.WhereClause)
                    ? tableWhere
                    : "(" + queryFilter.WhereClause + ") AND (" + tableWhere + ")";
            }

            return pTable.RowCount(queryFilter);
        }

        /// <summary>
        /// 将取值列表拼接为逗号分隔的字符串
        /// </summary>
        /// <param name="UniqueValues"></param>
        /// <returns></returns>
        private string getValues(IList<string> UniqueValues)
        {
            // Values are joined in list order with a comma after each. Example: A and B give
            // "A,B," and then "A,B".
            string theValue = "";

            for (int i = 0; i < UniqueValues.Count; i++)
            {
                theValue += UniqueValues[i] + ",";
            }
            // Substring drops the trailing comma, so the list needs at least one value; with an
            // empty list the length is -1 and Substring throws.
            return theValue.Substring(0, theValue.Length - 1);
        }
        /// <summary>
        /// 获取字段在表中的唯一值列表
        /// </summary>
        /// <param name="table"></param>
        /// <param name="checkField"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public IList<string> GetUniqueValues(ITable table, CheckField checkField, ref int count)
        {
            // Each distinct value is stored as the text its ToString gives, in the order that
            // DataStatistics enumerates them.
            IList<string> theValues = new List<string>();

            try
            {
                //无条件的UniqueValues作为总的字段取值情况先统计出来，注意总的结果集合上先把总数计算出来，再根据检查过程中的变化更新currV值
                IQueryFilter queryFilter = new QueryFilterClass();
                string whereClause = base.GetWhereClause(this, checkField.CheckTable.Name);
                // A blank clause becomes null, so Search and RowCount take every row.
                if (whereClause.Trim() == "")
                {
                    queryFilter.WhereClause = null;
                }
                else
                {
                    queryFilter.WhereClause = whereClause;
                }
                ICursor cursor = null;
                if (queryFilter.WhereClause == "")
                {
                    cursor = table.Search(null, false);
                }
                else
                {
                    cursor = table.Search(queryFilter, false);

                }
                // count uses the same filter as the cursor, so it equals the number of rows the
                // statistics read.
                count = table.RowCount(queryFilter);
                // DataStatistics reads through the cursor to build the field's distinct values;
                // the cursor is released only after enumeration ends.
                IDataStatistics dataStatistics = new DataStatisticsClass();
                dataStatistics.Field = checkField.Name;
                dataStatistics.Cursor = cursor;
                IEnumerator enumerator = dataStatistics.UniqueValues;
                enumerator.Reset();
                while (enumerator.MoveNext())
                {
                    object obj = enumerator.Current;
                    theValues.Add(obj.ToString());
                }
                // On an exception the error is logged and null is returned, not the values gathered
                // so far; count stays unchanged if it had not yet been set.
                ComReleaser.ReleaseCOMObject(cursor);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
            return theValues;
        }

        /// <summary>
        /// 获取HTML内容（在检查项排序时使用）
        /// </summary>
        /// <returns></returns>
        public override string GetHtmlContent()
        {
            //获取参数表信息
            List<CheckField> fds = new List<CheckField>();
            // With no configured fields the list stays empty and an empty string is returned.
            if (this.checkFields != null)
            foreach (CheckField field in this.checkFields.Fields)
            {
                fds.Add(field);
            }

            if (fds == null || fds.Count == 0)
            {
                return string.Empty;
            }

            //获取参数表信息
            StringBuilder sb = new StringBuilder();

            //添加参数表格
            DataTable paraTable = new DataTable();
            DataRow dr = null;

            paraTable.Columns.Add("表格名称", System.Type.GetType("System.String"));
            paraTable.Columns.Add("表格代码", System.Type.GetType("System.String"));
            paraTable.Columns.Add("字段名称", System.Type.GetType("System.String"));
            paraTable.Columns.Add("字段代码", System.Type.GetType("System.String"));

            for (int i = 0; i < fds.Count; i++)
            {
                dr = paraTable.NewRow();
                // The name column gets the name translated from the table code, while the next
                // column keeps the raw code.
                dr["表格名称"] = base.TranslateLayerName(fds[i].CheckTableName);
                dr["表格代码"] = fds[i].CheckTableName;
                dr["字段名称"] = fds[i].AliasName;
                dr["字段代码"] = fds[i].Name;
                paraTable.Rows.Add(dr);
            }

            // The table name and table code columns are passed to ShowHTMLTable as the columns to
            // merge.
            string[] mergCols = new string[2];
            mergCols[0] = "表格名称";
            mergCols[1] = "表格代码";
            sb.Append(base.ShowHTMLTable(paraTable, mergCols));

            //返回HTML内容
            return sb.ToString();
        }
    }
}
