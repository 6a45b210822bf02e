/*
 * Reports values that occur more than once in configured fields of tables. CheckParaValid keeps
 * only the configured fields whose table can be opened and stores them in existFields, which
 * Execute depends on. Execute first adds up the filtered row counts of those tables for progress.
 * For each field it then gathers the distinct values with GetUniqueValues. Only when the table
 * holds more rows than distinct values does it count each value with GetValueCount and add an
 * error for every value seen more than once. GetHtmlContent renders the configured table and field
 * list as an HTML table.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore.Dialog;
using Valralia.ADF.MIS.Utility;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geodatabase;
using System.Collections.Generic;
using System.Data;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class TableBHUniqueCheck :FieldsRuleBase
    {
        public TableBHUniqueCheck()
        {
            name = "TableBHUniqueCheck";
            aliasName = "编号字段取值是否唯一";
            this.Category = "表格数据检查";
            helpString = "检查表格数据中的编号字段取值是否唯一";
        }


        public override bool CheckParaValid()
        {
            // Fails when nothing is configured. existFields is rebuilt on every call, so it always
            // reflects the latest settings.
            if (this.checkFields== null || this.checkFields.Fields.Count==0)
            {
                this.AddLogMessage("未设置检查字段！");
                return false;
            }
             this.existFields = new List<CheckField>();
             ITable layer;
             foreach (CheckField pCheckField in this.CheckFields.Fields)
             {
                 // A field whose source table cannot be opened is dropped silently; a message is
                 // logged only when no field remains.
                 layer = pCheckField.GetSourceTable();
                 if (layer != null)
                 {
                     existFields.Add(pCheckField);
                 }
             }
            
            if (existFields.Count==0)
            {
                this.AddLogMessage(string.Format("待检数据中没有基本农田现状登记表或者表名称错误"));
                return false;
            }
            return true;
        }

       public override bool Execute()
        {
            if (!base.Execute()) 
            { 
                return false; 
            }
            int totalCount = 0;
            int curCount = 0;
            string whereClause = string.Empty;
            IQueryFilter qf = new QueryFilterClass();
            foreach (CheckField pCheckField in existFields)
            {
                // The per-table filter comes from the base class. An empty result clears the
                // filter, so all rows of that table are counted.
                whereClause = GetWhereClause(this, pCheckField.CheckTable.Name);
                if (string.IsNullOrEmpty(whereClause))
                {
                    qf.WhereClause = null;
                }
                else
                {
                    qf.WhereClause = whereClause;
                }
                // Counts are summed per field, so a table listed for two fields is counted twice.
                // This matches the per-field progress added below.
                totalCount = totalCount + pCheckField.CheckTable.GetSourceTableClass().RowCount(qf);
            }
            this.TotalCount = totalCount;
            var args = new ProgressEventArgs();                   
            args.Count=totalCount;
            args.Message = "开始执行"+this.aliasName;
            this.InvokeProgress(args);


            int tempNum = 0;
            ITable pfc;
            IList<string> UniqueValues;
            int tempCount;
            CheckError ed;

            foreach (CheckField pCheckField in existFields)
            {
                // Reset so that it receives only this table's filtered row count from
                // GetUniqueValues.
                tempNum = 0;               
                pfc = pCheckField.GetSourceTable();
                UniqueValues = GetUniqueValues(pfc, pCheckField, ref tempNum);
                // A table whose values cannot be read leaves the check incomplete, so it fails.
                if (UniqueValues == null)
                {
                    return false;
                }
                curCount = curCount + tempNum;
                args.CurrentValue = curCount;
                args.Message = "正在检查" + pCheckField.Name;
                this.InvokeProgress(args);

                // This count applies no filter, while the distinct values come from filtered rows.
                // Example: 10 rows with 8 distinct values means some value repeats, so each of the
                // 8 is counted. With 10 rows and 10 values, the per-value queries are skipped.
                tempCount = pfc.RowCount(null);
                if (UniqueValues.Count >= 1 && tempCount > UniqueValues.Count)
                {
                    foreach (var di in UniqueValues)
                    {
                        // One query runs per distinct value. Each value counted above one becomes
                        // exactly one error, whatever its count.
                        int tempValueCount = this.GetValueCount(di, pfc, pCheckField);
                        if (tempValueCount > 1)
                        {
                            ed = new CheckError();
                            ed.Rule = this;
                            ed.LayerName = pCheckField.CheckTable.Name;
                            ed.ErrorDescription = string.Format("{0}({1})表{2}({3})字段取值有重复，重复值为{4}",
                                                                pCheckField.CheckTable.AliasName,
                                                                pCheckField.CheckTable.Name,
                                                                pCheckField.AliasName,
                                                                pCheckField.Name,
                                                                di);
                            ed.FieldName = pCheckField.Name;
                            // No row OID is attached, since the error concerns a value shared by
                            // several rows.
                            ed.ErrorOldOID = -1;
                            ed.ErrorFeatureOID = -1;
                            this.results.Add(ed);

                        }
                    }                   
                }
            }

            return true;
        }


        /// <summary>
        /// Counts the rows whose field equals the value, among the rows that match the table's where
        /// clause. String values are quoted with single quotes doubled, so O'Neil becomes 'O''Neil'.
        /// Double, Single, Int16 and Int32 values are inserted unquoted. For any other field type,
        /// only the table's where clause is set.
        /// </summary>
        private int GetValueCount(string value, ITable pTable, CheckField checkField)
        {
            IQueryFilter queryFilter = new QueryFilterClass();
            if (checkField.FieldType == enumFieldType.FieldTypeString)
            {
                queryFilter.WhereClause = checkField.Name + " = '" + value.Replace("'", "''") + "'";
            }
            if (checkField.FieldType == enumFieldType.FieldTypeDouble || checkField.FieldType == enumFieldType.FieldTypeFloat
                || checkField.FieldType == enumFieldType.FieldTypeShort || checkField.FieldType == enumFieldType.FieldTypeLong)
            {
                queryFilter.WhereClause = checkField.Name + " = " + value;
            }
            // The table filter is combined with the value test, each wrapped in parentheses, so an
            // OR inside the table filter cannot widen the match. Example: A = '5' with table
            // filter B = 1 OR C = 2 becomes (A = '5') AND (B = 1 OR C = 2).
            string tableWhere = GetWhereClause(this, checkField.CheckTable.Name);
            if (!string.IsNullOrEmpty(tableWhere) && tableWhere.Trim() != "")
            {
                queryFilter.WhereClause = string.IsNullOrEmpty(queryFilter.WhereClause)
                    ? tableWhere
                    : "(" + queryFilter.WhereClause + ") AND (" + tableWhere + ")";
            }
            return pTable.RowCount(queryFilter);
        }

        private string getValues(IList<string> UniqueValues)
        {
            string str = "";
            for (int i = 0; i < UniqueValues.Count; i++)
            {
                str += UniqueValues[i] + ",";
            }
            return str.Substring(0, str.Length - 1);
        }


        /// <summary>
        /// Returns the distinct values of the field, as strings, over the rows that match the
        /// table's where clause. count receives the filtered row count. Any exception is logged and
        /// null is returned, not the values gathered so far.
        /// </summary>
        public IList<string> GetUniqueValues(ITable table, CheckField checkField, ref int count)
        {
            IList<string> UniqueValues = new List<string>();
            try
            {
                
                IQueryFilter queryFilter = new QueryFilterClass();
                string whereClause = GetWhereClause(this, checkField.CheckTable.Name);
                if (whereClause.Trim() == "")
                {
                    queryFilter.WhereClause = null;
                }
                else
                {
                    queryFilter.WhereClause = whereClause;
                }
                ICursor pCursor = null;
                if (queryFilter.WhereClause == "")
                {
                    pCursor = table.Search(null, false);
                }
                else
                {
                    pCursor = table.Search(queryFilter, false);
                }
                // count uses the same filter as the cursor, so Execute's progress advances by the
                // rows actually scanned.
                count = table.RowCount(queryFilter);
                //Statistics UniqueValues
                IDataStatistics pDataStatistics = new DataStatisticsClass();
                pDataStatistics.Field = checkField.Name;
                pDataStatistics.Cursor = pCursor;
                //获得枚举的值
                System.Collections.IEnumerator pEnumerator = pDataStatistics.UniqueValues;
                // Reset places the enumerator before the first value, so MoveNext starts from the
                // beginning.
                pEnumerator.Reset();
                while (pEnumerator.MoveNext())
                {
                    object item = pEnumerator.Current;
                    UniqueValues.Add(item.ToString());
                }

                ComReleaser.ReleaseCOMObject(pCursor);

            }
            catch (Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return null;
            }
            return UniqueValues;
        }


        /// <summary>
        /// Lists every configured field, including any that CheckParaValid dropped, with one row
        /// per field. Returns an empty string when none are configured.
        /// </summary>
        public override string GetHtmlContent()
        {
            List<CheckField> pFieldList = new List<CheckField>();
            if (this.checkFields != null)
            foreach (CheckField pCheckField in this.checkFields.Fields)
            {
                pFieldList.Add(pCheckField);
            }
            if (pFieldList == null || pFieldList.Count == 0)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            DataTable dt = new DataTable();
            DataRow row = null;
            dt.Columns.Add("表格名称", Type.GetType("System.String"));
            dt.Columns.Add("表格代码", Type.GetType("System.String"));
            dt.Columns.Add("字段名称", Type.GetType("System.String"));
            dt.Columns.Add("字段代码", Type.GetType("System.String"));
            for (int i = 0; i < pFieldList.Count; i++)
            {
                row = dt.NewRow();
                // The table name column is filled by translating the table code through the base
                // class.
                row["表格名称"] = this.TranslateLayerName(pFieldList[i].CheckTableName);
                row["表格代码"] = pFieldList[i].CheckTableName;
                row["字段名称"] = pFieldList[i].AliasName;
                row["字段代码"] = pFieldList[i].Name;
                dt.Rows.Add(row);
            }
            sb.Append(ShowHTMLTable(dt, new string[] { "表格名称", "表格代码" }));
            return sb.ToString();
        }

    }
}
