/*
 * Checks that numeric fields of configured extension tables hold values inside ranges written as
 * comparison conditions, and records an error for each row that falls outside. CheckParaValid must
 * run first, because it fills existFields with the configured fields whose source table resolves.
 * Execute then walks existFields and passes each double, long or short field that has conditions
 * and is not enum-valued to CheckByField. CheckByField scans the table's rows, tests each value
 * with CheckRange and adds a CheckError to results for each failure. GetHtmlContent separately
 * summarizes the configured fields and their ranges as an HTML table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Data;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// Serializable, so the configured checkFields go with the rule when it is serialized, but
    /// existFields is excluded and must be rebuilt by CheckParaValid afterwards.
    /// </summary>
    [Serializable]
    public class KZB_TableRangeDomain : RuleBase
    {


        protected CheckFields checkFields;
        [NonSerialized]
        protected List<CheckField> existFields;
        /// <summary>
        /// Sets the identity strings; aliasName also appears in the start message of Execute's
        /// progress.
        /// </summary>
        public KZB_TableRangeDomain()
            : base()
        {
            name = "KZB_TableRangeDomain";
            category = "空间属性数据标准符合性检查";
            aliasName = "扩展表字段值域范围检查";
            helpString = "检查扩展表数值型字段值内容是否在范围内，例如“TBMJ”字段在国土行业要求值域（0，无穷大）之间为正确，否则为错误";
        }

        #region 字段

        /// <summary>
        /// 检查字段
        /// </summary>
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.DisplayName("检查字段")]
        [System.ComponentModel.Description("需要进行检查的字段集合")]
        public CheckFields CheckFields
        {
            get
            {
                return checkFields;
            }
            set
            {
                IList<string> lstCheckTableName = new List<string>();
                foreach (CheckField pField in value.Fields)
                {

                    if (pField.CheckTableName != null && !lstCheckTableName.Contains(pField.CheckTableName))
                    {
                        lstCheckTableName.Add(pField.CheckTableName);
                    }
                }
                
                    // The value is stored as given, and CheckParaValid later drops any field whose
                    // table cannot be found.
                    this.checkFields = value;
            }
        }

        #endregion

        #region 接口重写

        /// <summary>
        /// Rebuilds existFields from scratch on each call. A configured field with no source table
        /// is dropped without a message, and validation fails only when every field has been
        /// dropped.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            //获取可用参数
            if (checkFields == null || checkFields.Fields.Count == 0)
            {
                AddLogMessage("未设置检查字段！");
                return false;
            }

            existFields = new List<CheckField>();
            ITable pInTable;
          
            //获取存在字段的层
            foreach (CheckField pField in CheckFields.Fields)
            {
                pInTable = pField.GetSourceTable();
                if (pInTable != null)
                {
                    existFields.Add(pField);

                }
            }

            if (existFields.Count == 0)
            {
                AddLogMessage(string.Format("待检数据中没有基本农田保护片块责任扩展表或者扩展表名称错误"));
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

                //获取参数
                int iAllCount = 0;//进度条信息
                 int iCount = 0;//进度条信息

                ProgressEventArgs progressArgs = new ProgressEventArgs();
                // Progress counts fields, not rows. With three usable fields, Count and TotalCount
                // are 3, and CurrentValue steps through 1, 2 and 3 as each field starts.
                iAllCount = existFields.Count;
                progressArgs.Count = iAllCount;
                progressArgs.Message = "开始执行" + aliasName;
                InvokeProgress(progressArgs);
                TotalCount = iAllCount;
                //检查
                foreach (CheckField checkField in existFields)//循环每个字段
                {
                    iCount++;
                    progressArgs.Message = string.Format("正在检查[第{0}/{1}]个字段：{2}", iCount, iAllCount, checkField.Name);
                    progressArgs.CurrentValue = iCount;
                    InvokeProgress(progressArgs);

                    //数值型
                    ArrayList lstInfo = checkField.DigiValueInfos;
                    // A field without range conditions is skipped, since CheckRange would accept
                    // every value.
                    if (lstInfo == null || lstInfo.Count == 0)
                    {
                        continue;
                    }

                    //检查
                    if (checkField.FieldType == enumFieldType.FieldTypeDouble || checkField.FieldType == enumFieldType.FieldTypeLong || checkField.FieldType == enumFieldType.FieldTypeShort || checkField.FieldType == enumFieldType.FieldTypeLong)
                    {
                        // Enum-valued fields are left out even when their type is numeric.
                        if (checkField.FieldValueType != enumFieldValueType.FieldValueEnum)
                        {
                            // The bool returned by CheckByField is not used. An exception thrown
                            // inside it ends the loop through the catch below.
                            CheckByField(checkField);
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining fields and makes the rule return false, while
                // errors already added to results stay there.
                LogHelper.Error.Append(ex);
               
                 AddLogMessage("设置的字段不正确");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the report from the configured CheckFields rather than existFields, so fields
        /// whose table was missing still appear. Each row shows the table, the field and the range
        /// text from getCodeRangeStringEx, and an empty field set gives an empty string.
        /// </summary>
        public override string GetHtmlContent()
        {
            List<CheckField> fields = new List<CheckField>();
            if (CheckFields != null)
            foreach (CheckField field in CheckFields.Fields)
            {
                fields.Add(field);
            }
            if (fields == null || fields.Count == 0)
            {
                return string.Empty;
            }
            System.Text.StringBuilder html = new System.Text.StringBuilder();


            //组织检查结果
            DataTable dt = new DataTable();
            DataRow row = null;
            dt.Columns.Add("表格名称", System.Type.GetType("System.String"));
            dt.Columns.Add("表格代码", System.Type.GetType("System.String"));
            dt.Columns.Add("字段名称", System.Type.GetType("System.String"));
            dt.Columns.Add("字段代码", System.Type.GetType("System.String"));
            dt.Columns.Add("值域范围", System.Type.GetType("System.String"));
            
                for (int i = 0; i < fields.Count; i++)
                {
                    row = dt.NewRow();
                    row["表格名称"] = fields[i].CheckTable.AliasName;
                    row["表格代码"] = fields[i].CheckTable.Name;
                    row["字段名称"] = fields[i].AliasName;
                    row["字段代码"] = fields[i].Name;
                    row["值域范围"] = getCodeRangeStringEx(fields[i].DigiValueInfos);
                    dt.Rows.Add(row);
                }

                // The base helper receives the table together with the names of the two
                // table-level columns.
                html.Append(ShowHTMLTable(dt, new string[] { "表格名称", "表格代码" }));
            

            return html.ToString();
        }

        #endregion
       /// <summary>
        /// 根据字段检查
        /// </summary>
        /// <param name="checkField"></param>
        private bool CheckByField(CheckField checkField)
        {
            // The readable range is built once per field and reused in every error message for
            // that field.
            string strInfo=getCodeRangeStringEx(checkField.DigiValueInfos);
            IQueryFilter pQueryFilter = new QueryFilterClass();

            string where = "";
            // The check item's where clause for this table narrows the rows. A blank clause means
            // every row of the table is read.
            if (ApplicationUtility.CurCheckItem.WhereClauses != null &&
               ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                where = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, checkField.CheckTable.Name);
            }
            // A blank clause becomes null, so the search returns every row.
            if (where.Trim() == "")
            {
                pQueryFilter.WhereClause = null;
            }
            else
            {
                pQueryFilter.WhereClause =where;
            }
            ITable pTable=checkField.GetSourceTable();
            // The cursor does not recycle, so each IRow it returns is a separate object.
            ICursor pCur=pTable.Search(pQueryFilter, false);
            IRow pCurRow = null;
            while ((pCurRow=pCur.NextRow())!=null)
            {
                // The field index is looked up again on each row, and a row lacking the field is
                // skipped.
                if (pCurRow.Fields.FindField(checkField.Name) >= 0)//存在
                {
                    object objValue = pCurRow.get_Value(pCurRow.Fields.FindField(checkField.Name));
                    // Null values and blank text are skipped, so this rule never reports missing
                    // data.
                    if (!Convert.IsDBNull(objValue))
                    {
                        if (string.IsNullOrEmpty(objValue.ToString().Trim()))
                        {
                            continue;
                        }
                        double dVal = Convert.ToDouble(objValue);
                        if (!CheckRange(dVal, checkField.DigiValueInfos))
                        {
                            CheckError checkError = new CheckError();
                            checkError.Rule = this;
                            checkError.LayerName = checkField.CheckTable.Name;
                            //扩展表ObjectID为xx的记录字段xx(XX)数值范围错误，应该为xx,实际值为xx
                            checkError.ErrorDescription = string.Format("扩展表{0}({1})ObjectID为{2}的记录字段{3}({4})数值范围错误，应该为{5},实际值为{6}", TranslateLayerName(checkField.CheckTable.Name), checkField.CheckTable.Name, pCurRow.OID, checkField.AliasName, checkField.Name, strInfo,dVal.ToString("#0.00"));
                            checkError.FieldName = checkField.Name;
                            checkError.ErrorFeatureOID = pCurRow.OID;
                            checkError.ErrorOldOID = pCurRow.OID;
                           results.Add(checkError);
                        }

                    }
                }
            }
            // Releases the cursor once the scan has finished.
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCur);
            return true;
        }

        /// <summary>
        /// Turns range text into words by removing the parentheses and splitting on commas. (0,)
        /// gives 大于0, (,100) gives 小于100, and (0,100) gives 大于0小于100范围内. Text without a comma comes
        /// back stripped, (,) falls through and returns the bare comma, and only the first two
        /// parts are read.
        /// </summary>
        private string GetTranslateString(string codeRange)
        {
            try
            {
                if (string.IsNullOrEmpty(codeRange))
                {
                    return "";
                }
                codeRange = codeRange.Replace("(", "").Replace(")", "");
                string[] array = codeRange.Split(',');
                if((array.Length<2))
                {
                    return codeRange;
                }
                if(!String.IsNullOrEmpty(array[0])&&String.IsNullOrEmpty(array[1]))
                {
                    return string.Format("大于{0}",array[0]);
                }

                if (String.IsNullOrEmpty(array[0]) && !String.IsNullOrEmpty(array[1]))
                {
                    return string.Format("小于{0}", array[1]);
                }

                if (!string.IsNullOrEmpty(array[0]) && !String.IsNullOrEmpty(array[1]))
                {
                    return string.Format("大于{0}小于{1}范围内", array[0],array[1]);
                }

            }
            catch (Exception ex)
            {

                // An error is logged, and the stripped text is returned instead.
                LogHelper.Error.Append(ex);
            }
            return codeRange;
        }
        /// <summary>
        /// 获取取值集合的字符串
        /// </summary>
        /// <param name="arrayList"></param>
        /// <returns></returns>
        private string getCodeRangeString(ArrayList arrayList)
        {
            // Joins the items into a parenthesized list and strips the comparison characters. For
            // two items whose text is >0 and <100, the loop yields (>0,<100, and the cut below
            // makes it (>0,<100. A closing parenthesis is then added and the operators removed,
            // giving (0,100).
            String strInfo = "(";
            foreach (ItemInfoCur aItem in arrayList)
            {
                strInfo += aItem;
                // A comma follows each item only when there are several, and the Substring below
                // then drops the last character.
                if (arrayList.Count > 1)
                {
                    strInfo += ",";
                }
            }
            strInfo = strInfo.Substring(0, strInfo.Length - 1);
            strInfo += ")";
            strInfo = strInfo.Replace(">", "").Replace("=", "").Replace("<", "").Replace("!", "");
            return strInfo;
        }

        /// <summary>
        /// 获取取值集合的字符串
        /// </summary>
        /// <param name="arrayList"></param>
        /// <returns></returns>
        private string getCodeRangeStringEx(ArrayList arrayList)
        {
            // Builds a phrase from the first two conditions only, and returns empty text when
            // there are fewer than two.
            String strInfo = string.Empty;

            if(arrayList != null && arrayList.Count>=2)
            {
                ItemInfoCur startValue=arrayList[0] as ItemInfoCur;
                ItemInfoCur endValue=arrayList[1] as ItemInfoCur;
                if (!string.IsNullOrEmpty(startValue.ToString()))
                {
                    // Two-character operators are replaced before their one-character forms, so <=
                    // becomes 小于等于 rather than 小于 followed by =. For example, items >0 and <=100
                    // give 大于0并且小于等于100.
                    strInfo += startValue.ToString().Replace("<=", "小于等于").Replace(">=", "大于等于").Replace("<", "小于").Replace(">", "大于").Replace("!=", "不等于");
                }
                if (!string.IsNullOrEmpty(endValue.ToString()))
                {
                    // The joining word is added whenever the second item has text, even if the
                    // first item was empty.
                    strInfo +="并且";
                    strInfo += endValue.ToString().Replace("<=", "小于等于").Replace(">=", "大于等于").Replace("<", "小于").Replace(">", "大于").Replace("!=", "不等于");
                }
            }
            return strInfo;
        }
        /// <summary>
        /// Counts every row of the field's table without applying any where clause.
        /// </summary>
        private int getAllCount(CheckField checkField)//获取待检查记录总数
        {
            int iCount = 0;
            ITable pTable = checkField.GetSourceTable();
            iCount += pTable.RowCount(null);

            return iCount;
        }

        /// <summary>
        /// Returns true only when the value meets every condition in the list, so the conditions
        /// combine as AND. Conditions with a blank value are ignored, as are operators other than
        /// &gt;, &gt;=, !=, &lt; and &lt;=, and a null list accepts everything. With &gt;0 and
        /// &lt;=100, the value 0 fails the first condition, 100 passes both, and 100.5 fails the
        /// second.
        /// </summary>
        private bool CheckRange(Double value, ArrayList lstCondition)
        {
            try
            {
                double dTmp;
                if (lstCondition != null)
                {
                    foreach (ItemInfoCur aItem in lstCondition)//加载信息
                    {
                        if (aItem.Objectvalue.ToString().Trim() != "")
                        {
                            // The bound is parsed on each call, and a bound that is not numeric
                            // throws into the catch below.
                            dTmp = Convert.ToDouble(aItem.Objectvalue.ToString());
                            if (aItem.Rendervalue.ToString() == ">")
                            {
                                if (value <= dTmp)
                                {
                                    return false;
                                }
                            }
                            else if (aItem.Rendervalue.ToString() == ">=")
                            {
                                if (value < dTmp)
                                {
                                    return false;
                                }
                            }
                            else if (aItem.Rendervalue.ToString() == "!=")
                            {
                                if (value == dTmp)
                                {
                                    return false;
                                }
                            }
                            else if (aItem.Rendervalue.ToString() == "<")
                            {
                                if (value >= dTmp)
                                {
                                    return false;
                                }
                            }
                            else if (aItem.Rendervalue.ToString() == "<=")
                            {
                                if (value > dTmp)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A condition that cannot be parsed logs its message and counts as out of range,
                // so the row is reported.
                AddLogMessage(ex.Message);
                return false;
            }
            return true;

        }
    }
}
