/*
 * Checks numeric fields of attribute tables against value-range conditions and records one error
 * for each row whose value falls outside them. CheckParaValid must run first, because it stores in
 * existFields only those configured fields whose source table can be opened, and Execute walks
 * that list. For each eligible field, CheckByField scans the table, optionally filtered by the
 * current check item's where clause. CheckRange then tests each non-blank value against every
 * condition in the field's DigiValueInfos. The same conditions are turned into readable Chinese
 * text for the error messages and for the HTML summary built by GetHtmlContent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Data;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;

using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.Utility.Data;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// The instance is serializable, but existFields is excluded, so a deserialized rule needs
    /// CheckParaValid again before Execute.
    /// </summary>
    [Serializable]
    public class TableRangeDomain : RuleBase
    {
        protected CheckFields checkFields;

        [NonSerialized]
        protected List<CheckField> existFields;//检测字段集合

        /// <summary>
        /// 类的构造函数
        /// </summary>
        public TableRangeDomain()
        {
            this.name = "TableRangeDomain";
            this.category = "表格数据检查";
            this.aliasName = "表格字段取值范围检查";
            this.helpString = "检查查表格数值型字段值内容是否在范围内，例如“TBMJ”字段在国土行业要求值域（0，无穷大）之间为正确，否则为错误";
        }

        [Category("参数")]
        [Description("需要进行检查的字段集合")]
        [DisplayName("检查字段")]
        public CheckFields CheckFields
        {
            get { return this.checkFields; }
            set 
            {
                // value must be non-null because its Fields are enumerated; the distinct
                // table-name list built here stays local, and only value is stored.
                IList<string> listClass = new List<string>();
                foreach (CheckField @field in value.Fields)
                {
                    if (@field.CheckTableName != null && !listClass.Contains(@field.CheckTableName))
                    {
                        listClass.Add(@field.CheckTableName);
                    }
                }
                this.checkFields = value; 
            }
        }

        /// <summary>
        /// 检测参数
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // A null or empty field set fails validation before any table is opened.
            if (checkFields == null || checkFields.Fields.Count == 0)
            {
                AddLogMessage("未设置检查字段！");
                return false;
            }
            //判断表格是否存在
            existFields = new List<CheckField>();
            ITable table;
            // existFields is rebuilt on every validation, so a field whose table can no longer be
            // opened drops out.
            foreach (CheckField field in CheckFields.Fields)
            {
                table = field.GetSourceTable();
                if (table != null)
                {
                    existFields.Add(field);
                }
            }
            if (existFields.Count == 0)
            {
                // The message is fixed text, whatever tables the fields actually name.
                AddLogMessage(string.Format("待检数据中没有基本农田现状登记表或者表名称错误"));
                return false;
            }
            return true;
        }

        public override bool Execute()
        {
            try
            {
                if (!base.Execute())
                {
                    return false;
                }
                int totalCount = 0;
                int index = 0;
                ProgressEventArgs progressArgs = new ProgressEventArgs();
                // Progress counts every existing field, including those skipped below for their
                // type or for having no conditions.
                totalCount = this.existFields.Count;
                progressArgs.Count = totalCount;
                progressArgs.Message = "开始执行" + aliasName;
                InvokeProgress(progressArgs);
                this.TotalCount = totalCount;
                foreach (CheckField field in this.existFields)
                {
                    index++;
                    progressArgs.Message = string.Format("正在检查[第{0}/{1}]个字段：{2}", index, totalCount, field.Name);
                    progressArgs.CurrentValue = index;
                    InvokeProgress(progressArgs);
                    ArrayList digiValueInfos = field.DigiValueInfos;
                    if (digiValueInfos != null && digiValueInfos.Count > 0)
                    {
                        // Only double, short, long and float fields with at least one condition
                        // are range-checked, and fields of the enum value type are left out; every
                        // other field passes without a check.
                        if (field.FieldType == enumFieldType.FieldTypeDouble || field.FieldType == enumFieldType.FieldTypeShort
                            || field.FieldType == enumFieldType.FieldTypeLong || field.FieldType == enumFieldType.FieldTypeFloat)
                        {
                            if (field.FieldValueType != enumFieldValueType.FieldValueEnum)
                            {
                                //单值域范围检查
                                this.CheckByField(field);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // An exception from any field, such as a non-numeric value or a null existFields
                // when validation did not run, stops the whole run. Errors recorded for earlier
                // fields remain in results.
                LogHelper.Error.Append(error);
                AddLogMessage("设置的字段不正确");
                return false;
            }
            return true;
        }

        public override string GetHtmlContent()
        {
            // -获取编辑好的结果
            List<CheckField> fields = new List<CheckField>();
            // The table lists every configured field, not only those found in the data.
            if (CheckFields != null)
            foreach (CheckField field in CheckFields.Fields)
            {
                fields.Add(field);
            }
            if (fields == null || fields.Count == 0)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            DataTable dt = new DataTable();
            DataRow dr = null;
            // Each field gets one row with its table and field names and its readable range text;
            // the two table columns are passed to ShowHTMLTable as condition columns.
            dt.Columns.Add("表格名称", Type.GetType("System.String"));
            dt.Columns.Add("表格代码", Type.GetType("System.String"));
            dt.Columns.Add("字段名称", Type.GetType("System.String"));
            dt.Columns.Add("字段代码", Type.GetType("System.String"));
            dt.Columns.Add("值域范围", Type.GetType("System.String"));
            for (int j = 0; j < fields.Count; j++)
            {
                dr = dt.NewRow();
                dr["表格名称"] = fields[j].CheckTable.AliasName;
                dr["表格代码"] = fields[j].CheckTableName;
                dr["字段名称"] = fields[j].AliasName;
                dr["字段代码"] = fields[j].Name;

               dr["值域范围"] = getCodeRangeStringEx( fields[j].DigiValueInfos);
                dt.Rows.Add(dr);
            }
            string[] conditionFields = { 
                                            "表格名称",
                                            "表格代码",
                                        };
            sb.Append(base.ShowHTMLTable(dt, conditionFields));
            return sb.ToString();
        }


        //检测单字段相关
        /// <summary>
        /// 单值域范围检测
        /// </summary>
        /// <param name="checkField"></param>
        /// <returns></returns>
        private bool CheckByField(CheckField checkField)
        {
            // The readable range text is built once here and reused in each error message.
            string condition = getCodeRangeStringEx( checkField.DigiValueInfos);
            IQueryFilter pQueryFilter = new QueryFilterClass();
            string str = "";
            // If the current check item has no where clauses configured, or the clause for this
            // rule and table is blank, the filter has no where clause and every row is read.
            if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
                str = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, checkField.CheckTable.Name);
            if (str.Trim() == "")
                pQueryFilter.WhereClause = null;
            else
                pQueryFilter.WhereClause = str;
            ITable layerClass = checkField.GetSourceTable();
            // Passing false asks for a non-recycling cursor, so each NextRow returns a separate
            // row object.
            ICursor pCursor = layerClass.Search(pQueryFilter, false);
            IRow pFeature = null;

            CheckError ce = null;



            while ((pFeature = pCursor.NextRow()) != null)
            {
                // Rows without the field are skipped; the field index is looked up again to read
                // the value.
                if (pFeature.Fields.FindField(checkField.Name) >= 0)
                {
                    object value = pFeature.get_Value(pFeature.Fields.FindField(checkField.Name));
                    // Null and blank values are not errors. Any other value must convert to
                    // double, and a failed conversion throws out of this method to the handler in
                    // Execute.
                    if (Convert.IsDBNull(value) || string.IsNullOrEmpty(value.ToString().Trim()))
                    {
                        continue;
                    }
                    double doubleVal = Convert.ToDouble(value);
                    if (!CheckRange(doubleVal,checkField.DigiValueInfos))
                    {
                        //增加错误记录
                        ce = new CheckError();
                        ce.Rule = this;


                        ce.LayerName = checkField.CheckTable.Name;
                        // If the condition items print as '>0' and '<100', a value of 123.456
                        // gives the range text 大于0并且小于100 and the actual value 123.46, because the
                        // format rounds to two decimals.
                        ce.ErrorDescription = string.Format("{0}({1})表格ObjectID为{2}的记录字段{3}({4})数值范围错误，" +
                            "应该为{5},实际值为{6}",
                            TranslateLayerName(checkField.CheckTable.Name), checkField.CheckTable.Name,
                            pFeature.OID, checkField.AliasName, checkField.Name,condition, doubleVal.ToString("#0.00"));
                        ce.FieldName = checkField.Name;
                        ce.ErrorFeatureOID =pFeature.OID;
                        // Both OIDs are set to the row's ObjectID, so the error points at a single
                        // record.
                        ce.ErrorOldOID = pFeature.OID;
                        results.Add(ce);
                    }
                }
            }
            // The cursor is released after the scan, and the method returns true whatever was
            // found.
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
            return true;
        }

        private string GetTranslateString(string codeRange)
        {
            try
            {
                if (string.IsNullOrEmpty(codeRange))
                {
                    return "";
                }
                // Parentheses are dropped and the text is split on commas: "(0,)" gives 大于0,
                // "(,100)" gives 小于100 and "(0,100)" gives 大于0小于100范围内. Text with no comma, or
                // with both parts empty, comes back without its parentheses but otherwise
                // unchanged.
                codeRange = codeRange.Replace("(", "");
                codeRange = codeRange.Replace(")", "");
                string[] s = codeRange.Split(',');
                if (s.Length < 2)
                {
                    return codeRange;
                }
                if (!string.IsNullOrEmpty(s[0]) && string.IsNullOrEmpty(s[1]))
                {
                    return string.Format("大于{0}", s[0]);
                }
                if (string.IsNullOrEmpty(s[0]) && !string.IsNullOrEmpty(s[1]))
                {
                    return string.Format("小于{0}", s[1]);
                }

                if (!string.IsNullOrEmpty(s[0]) && !string.IsNullOrEmpty(s[1]))
                {
                    return string.Format("大于{0}小于{1}范围内", s[0], s[1]);
                }

            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return codeRange;
        }
        /// <summary>
        /// 获取值域范围
        /// </summary>
        /// <param name="arrayList"></param>
        /// <returns></returns>
        private string getCodeRangeString(ArrayList arrayList)
        {
            // With two or more items a comma follows each one, and the Substring below removes the
            // trailing comma before the closing parenthesis; operator characters are then
            // stripped. For items that print as '>0' and '<100', the steps give '(>0,<100,', then
            // '(>0,<100)', and finally '(0,100)', the form that GetTranslateString reads.
            string codeRange = "(";
            foreach (ItemInfoCur item in arrayList)
            {
                codeRange += item.ToString();
                if (arrayList.Count > 1)
                {
                    codeRange += ",";
                }
            }
            codeRange = codeRange.Substring(0, codeRange.Length - 1);
            codeRange += ")";
            codeRange = codeRange.Replace(">", "");
            codeRange = codeRange.Replace("=", "");
            codeRange = codeRange.Replace("<", "");
            codeRange = codeRange.Replace("!", "");
            return codeRange;
        }

        private string getCodeRangeStringEx(ArrayList arrayList)
        {
            string codeRange = string.Empty;
            // Fewer than two conditions give an empty string, and only the first two are
            // described. Two-character operators are replaced before '<' and '>', so '<=0' reads
            // 小于等于0 and not 小于=0. The second part is joined with 并且 only when it is non-empty.
            if (arrayList != null && arrayList.Count >= 2)
            {
                ItemInfoCur cur1 = arrayList[0] as ItemInfoCur;
                ItemInfoCur cur2 = arrayList[1] as ItemInfoCur;
                
                if (!string.IsNullOrEmpty(cur1.ToString()))
                {
                    codeRange += cur1.ToString().Replace("<=", "小于等于").
                        Replace(">=", "大于等于").Replace("<", "小于").Replace(">", "大于").Replace("!=", "不等于");
                }
                if (!string.IsNullOrEmpty(cur2.ToString()))
                {
                    codeRange +="并且";
                    codeRange += cur2.ToString().Replace("<=", "小于等于").
                    Replace(">=", "大于等于").Replace("<", "小于").Replace(">", "大于").Replace("!=", "不等于");
                }
            }
            return codeRange;
        }
        private int getAllCount(CheckField checkField)
        {
            int count = 0;
            ITable layerClass = checkField.GetSourceTable();
            // RowCount(null) counts every row in the source table, with no where clause.
            count += layerClass.RowCount(null);
            return count;
        }

        /// <summary>
        /// 判断单值域
        /// </summary>
        /// <param name="value"></param>
        /// <param name="lstCondition"></param>
        /// <returns></returns>
        private bool CheckRange(double value, ArrayList lstCondition)
        {
            try
            {
                // Every condition must hold, so the list works as an AND: with '>' 0 and '<=' 100,
                // a value of 0 fails while 50 and 100 pass. Conditions with a blank bound, or with
                // an operator other than the five handled, are ignored. A null list accepts any
                // value.
                if (lstCondition != null)
                {
                    foreach (ItemInfoCur item in lstCondition)
                    {
                        if (item.Objectvalue.ToString().Trim() != "")
                        {
                            double compareValue = Convert.ToDouble(item.Objectvalue.ToString());

                            if (item.Rendervalue.ToString() == ">")
                            {
                                if (value <= compareValue)
                                    return false;
                            }
                            else if (item.Rendervalue.ToString() == ">=")
                            {
                                if (value < compareValue)
                                    return false;
                            }
                            else if (item.Rendervalue.ToString() == "!=")
                            {
                                // '!=' rejects only a value exactly equal to the bound, with no
                                // tolerance.
                                if (value == compareValue)
                                    return false;
                            }
                            else if (item.Rendervalue.ToString() == "<")
                            {
                                if (value >= compareValue)
                                    return false;
                            }
                            else if (item.Rendervalue.ToString() == "<=")
                            {
                                if (value > compareValue)
                                    return false;
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // A bound that cannot be parsed is logged and makes the value count as out of
                // range, so the row is reported.
                AddLogMessage(error.Message);
                return false;
            }
            return true;
        }
     

    }
}
