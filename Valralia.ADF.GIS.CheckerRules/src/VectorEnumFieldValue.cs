/*
 * Checks vector layer fields against enumerated code lists and reports every feature whose value
 * falls outside its field's list. For each configured field whose layer opens, a SQL where clause
 * is built that selects out-of-list values, optionally including nulls and empty strings, and
 * every feature it matches becomes a CheckError. CheckParaValid must run before Execute, because
 * it fills existFields, which both the pre-count and the per-field query loop read. Execute first
 * totals the matching features to size the progress bar, then queries each enum field while
 * sharing one running counter. GetHtmlContent separately renders an HTML table of the checked
 * layers and their feature codes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Text;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 矢量字段值枚举值域检查
    /// </summary>
    [Serializable]
    public class VectorEnumFieldValue : RuleBase
    {
        /// <summary>
        /// Configured fields; only those with a non-empty CodeValues list and the FieldValueEnum
        /// value type are actually queried in Execute.
        /// </summary>
        private CheckFields _enumCheckFields;
        /// <summary>
        /// When true (the default), null values, and for string fields also empty strings, count as
        /// errors; when false, they are excluded from the where clause.
        /// </summary>
        private bool _hasCheckNull = true;

        /// <summary>
        /// Not serialized, so CheckParaValid rebuilds it after the rule is deserialized; fields
        /// whose source feature class could not be opened are left out.
        /// </summary>
        [NonSerialized]
        protected List<CheckField> existFields;
        public VectorEnumFieldValue()
        {
            this.name = "VectorEnumFieldValue";
            this.aliasName = "矢量字段值枚举值域检查";
            this.category = "空间属性数据标准符合性检查";
            this.helpString = "字段取值是否符合《调整版》中规定的枚举范围";
        }

        [Category("参数")]
        [Description("检查字段")]
        [DisplayName("检查字段")]
        public CheckFields EnumCheckFields
        {
            get { return _enumCheckFields; }
            set { _enumCheckFields = value; }
        }


        /// <summary>
        /// 是否检查空值，默认为true
        /// </summary>
        [DisplayName("是否检查空值")]
        [Description("是否检查空值")]
        [Category("参数")]
        public bool HasCheckNull
        {
            get { return _hasCheckNull; }
            set { _hasCheckNull = value; }
        }



        /// <summary>
        /// Fails when the base check fails, when no fields are configured, or when none of the
        /// configured fields' feature classes can be opened; on success, existFields holds only the
        /// openable fields.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;

            if (_enumCheckFields == null || _enumCheckFields.Fields.Count == 0)
            {
                base.AddLogMessage("未设置检查字段！");
                return false;
            }

            existFields = new List<CheckField>();
            IFeatureClass pFCTmp;
            foreach (CheckField pField in _enumCheckFields.Fields)
            {
                pFCTmp = pField.GetSourceFeatureClass();
                // A null feature class means the layer failed to open; that field is dropped
                // instead of failing the whole rule.
                if (pFCTmp == null)
                    continue;

                existFields.Add(pField); 
            }

            if (existFields.Count == 0)
            {
                base.AddLogMessage(string.Format("规则定义的所有图层均打开失败！"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only when an exception escapes; a field whose query returns false is
        /// simply skipped.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                // iCount表示当前已经判断的条件的总数
                base.Execute();
                int iAllCount = 0;
                int iCount = 0;
                ProgressEventArgs argsProgress = new ProgressEventArgs();
                // The total is the sum of per-field matching feature counts, that is, the expected
                // number of errors, which is what the progress counter is measured against.
                iAllCount = getAllCount(existFields);
                base.TotalCount = iAllCount;
                argsProgress.Count = iAllCount;
                argsProgress.Message = "开始执行" + this.aliasName;
                base.InvokeProgress(argsProgress);

                foreach (CheckField checkField in existFields)
                {
                    ArrayList pStrArray = checkField.CodeValues;
                    // Fields with no code list or a non-enum value type are not checked.
                    if (pStrArray == null || pStrArray.Count == 0 || checkField.FieldValueType != enumFieldValueType.FieldValueEnum)
                        continue;

                    // iCount is passed by ref, so the progress counter keeps increasing across
                    // fields instead of restarting at zero for each field.
                    if (!CheckBySQLQuery(checkField, ref iCount, argsProgress)) continue;
                }
            }
            catch (Exception pEx)
            {
                //记录日志
                LogHelper.Error.Append(pEx);
                return false;

            }
            return true;
        }

        /// <summary>
        /// Returns an empty string when there are no check classes; on an exception, the error is
        /// logged and whatever HTML was built so far is returned.
        /// </summary>
        public override string GetHtmlContent()
        {
            StringBuilder sbHtml = new StringBuilder();

            try
            {
                // The class list comes from the second entry of the current task's data objects.
                IList<CheckClass> checkClassList = GetCheckClassList(ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst[1].CheckObject as CheckDataStruct);

                if (checkClassList == null || checkClassList.Count == 0)
                    return string.Empty;

                sbHtml.Append("<p class=MsoNormal>&nbsp;&nbsp;&nbsp;&nbsp;检查下表中图层的要素代码取值是否正确，且每个图层中要素代码值是否唯一。 </p>");
                sbHtml.Append("<div style=\"width:100%; text-align:center;\">");
                sbHtml.Append("<p class=MsoCaption><span lang=X-NONE style='font-family:黑体;font-size:14px;'>表1 空间要素对应要素代码表</span></p>");
                DataTable pTable = new DataTable();
                DataRow pNewRow = null;
                pTable.Columns.Add("序号", Type.GetType("System.String"));
                pTable.Columns.Add("层要素", Type.GetType("System.String"));
                pTable.Columns.Add("属性表名", Type.GetType("System.String"));
                pTable.Columns.Add("要素代码", Type.GetType("System.String"));
                int iLayerIndex = 1;

                for (int m = 0; m < checkClassList.Count; m++)
                {
                    // Null entries and the layers XZQ, GHJBNTTZ, DLTBGJ and XZQGJ, compared
                    // case-insensitively through ToUpper, get no row.
                    if (checkClassList[m] == null || checkClassList[m].Name.ToUpper() == "XZQ" || checkClassList[m].Name.ToUpper() == "GHJBNTTZ" || checkClassList[m].Name.ToUpper() == "DLTBGJ" || checkClassList[m].Name.ToUpper() == "XZQGJ")
                        continue;

                    pNewRow = pTable.NewRow();
                    pNewRow["序号"] = iLayerIndex;
                    pNewRow["层要素"] = checkClassList[m].Name;
                    pNewRow["属性表名"] = checkClassList[m].AliasName;
                    pNewRow["要素代码"] = GetYSDMByClass(checkClassList[m]); 
                    pTable.Rows.Add(pNewRow);

                    // Incremented only when a row is added, so skipped layers leave no gap in the
                    // numbering.
                    iLayerIndex++;
                }
                sbHtml.Append(DataTableToHtmlTable(pTable));
                sbHtml.Append("</div>");
 

                
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return sbHtml.ToString();

        }

        #region 私有方法

        /// <summary>
        /// Every feature the where clause returns is an error, because the clause itself selects
        /// values outside the code list. Returns true when the clause is empty and there is nothing
        /// to check, and false when the checked field or the BSM field is missing.
        /// </summary>
        private bool CheckBySQLQuery(CheckField checkField, ref int iCount, ProgressEventArgs progressArgs)
        {
            //SQL 查询
            //检查数据库中要素代码字段值是否在指定字段值范围内；
            string whereString = this.getWhereClause(checkField);

            if (string.IsNullOrEmpty(whereString)) return true;

            string strFieldCodeValues = "";
            for (int n = 0; n < checkField.CodeValues.Count; n++)
            {
                strFieldCodeValues += checkField.CodeValues[n] + ",";
            }
            strFieldCodeValues = strFieldCodeValues.Substring(0, strFieldCodeValues.Length - 1);

            IQueryFilter pQueryFilter = new QueryFilterClass();
            pQueryFilter.WhereClause = whereString;
            IFeatureClass pTagFeatureClass = checkField.GetSourceFeatureClass();

            // If the field does not exist in the class, the query would fail, so the check stops
            // before searching.
            if (pTagFeatureClass.Fields.FindField(checkField.Name) < 0) return false;

            // A non-recycling cursor returns a separate feature object for each row, which matters
            // because each feature is kept in CheckError.Tag.
            IFeatureCursor ipFeatureCursor = pTagFeatureClass.Search(pQueryFilter, false);

            CheckError pCheckError = null;
            IFeature pFeature = null;
            while ((pFeature = ipFeatureCursor.NextFeature()) != null)
            {
                iCount++;

                if (pFeature.Fields.FindField(checkField.Name) < 0) continue;
                string value = pFeature.get_Value(pFeature.Fields.FindField(checkField.Name)).ToString();

                // 获取该要素的BSM
                int pIdx = pFeature.Fields.FindField("BSM");
                if (pIdx < 0) { base.AddLogMessage("缺少标识码字段"); return false; }
                // A missing BSM field ends this field's check at the first feature; errors already
                // added for earlier features stay in results.
                string errorBSM = pFeature.get_Value(pIdx).ToString();

                pCheckError = new CheckError();
                pCheckError.Rule = this;
                pCheckError.ErrorFeatureBSM = errorBSM;
                pCheckError.LayerName = checkField.CheckClassName;
                // The value is shown as 空 when it is empty or whitespace, which includes null
                // values, since those read as DBNull and convert to an empty string.
                pCheckError.ErrorDescription = string.Format("{0}({1})图层标识码(BSM)为{2}的要素字段{3}({4})的取值为{5}，取值错误，不符合《标准》",
                    TranslateLayerName(checkField.CheckClassName), checkField.CheckClassName, errorBSM, checkField.AliasName, checkField.Name, string.IsNullOrEmpty(value.Trim()) ? "空" : value);
                pCheckError.FieldName = checkField.Name;
                pCheckError.ErrorFeatureOID = pFeature.OID;
                pCheckError.ErrorOldOID = pFeature.OID;
                pCheckError.ErrorLocateInfo = GetLoacation(pFeature);
                pCheckError.Tag = pFeature;
                results.Add(pCheckError);
                // Progress is reported once per error found, using the running count across all
                // fields.
                progressArgs.CurrentValue = iCount;
                InvokeProgress(progressArgs);

            }
            // The cursor is released only after the loop has walked every matching feature.
            ComReleaser.ReleaseCOMObject(ipFeatureCursor);
            return true;
        }


        //统计该要素的所有条目;
        private int getAllCount(List<CheckField> pFields)
        {
            // Sums FeatureCount over existFields using each field's where clause; fields whose
            // clause is empty add nothing, and any exception is logged and yields a total of 0.
            try
            {
                int iAllCount = 0;
                IFeatureClass pFeatureClass = null;
                IQueryFilter pQueryFilter = null;
                string strWhereClause;

                foreach (CheckField pField in existFields)
                {
                    strWhereClause = getWhereClause(pField);
                    if (!string.IsNullOrEmpty(strWhereClause))
                    {
                        pQueryFilter = new QueryFilterClass();
                        pQueryFilter.WhereClause = strWhereClause;
                        pFeatureClass = pField.GetSourceFeatureClass();
                        iAllCount += pFeatureClass.FeatureCount(pQueryFilter);
                    }
                }
                return iAllCount;
            }
            catch (Exception ex)
            {
                //记录日志
                LogHelper.Error.Append(ex);
                return 0;
            }
        }

        //获取该字段对应的条件;
        private string getWhereClause(CheckField checkField)
        {
            // Builds the clause that selects values outside CodeValues, ANDed with the rule's own
            // filter for the layer; on an exception it returns an empty string, which makes
            // callers skip the field.
            try
            {
                // Rule-level filter for this layer, taken from the base class and ANDed onto the
                // value clause at the end.
                string ruleWhere = GetWhereClause(this, checkField.CheckClassName);

                string strWhereClause = string.Empty;
                ArrayList pStrArray = checkField.CodeValues;
                if (pStrArray != null && pStrArray.Count > 0)
                {
                    // Any field type other than string takes this branch, where codes are inserted
                    // without quotes.
                    if (checkField.FieldType != enumFieldType.FieldTypeString && checkField.FieldType != enumFieldType.FieldTypeString)
                    {
                        //数字类型
                        strWhereClause = checkField.Name + " not in( ";
                        for (int j = 0; j < pStrArray.Count; j++)
                        {
                            strWhereClause += "" + pStrArray[j].ToString() + ",";
                        }
                        strWhereClause = strWhereClause.Substring(0, strWhereClause.Length - 1) + ") ";
                        // Numeric codes are inserted unquoted; with codes 1, 2, 3 the clause is
                        // "DM not in( 1,2,3) ", plus "and DM is not null" when the field is
                        // nullable ("or DM is null" when HasCheckNull is set).
                        if (checkField.IsNullable)
                        {
                            // The parentheses keep the OR grouped, so a later AND with the rule
                            // filter applies to both alternatives; non-nullable fields get no null
                            // clause at all.
                            strWhereClause = _hasCheckNull ? "(" + strWhereClause + " or " + checkField.Name + " is null)" : strWhereClause + " and " + checkField.Name + "  is not null ";
                        }
                    }
                    else
                    {
                        //字符类型
                        strWhereClause = checkField.Name + " not in( ";
                        for (int j = 0; j < pStrArray.Count; j++)
                        {
                            // Single quotes inside a code are doubled, so a code O'K becomes
                            // 'O''K' in the list.
                            strWhereClause = strWhereClause + "'" + pStrArray[j].ToString().Replace("'", "''") + "',";
                        }
                        // TrimEnd strips the final comma, so codes A and B give "DM not in(
                        // 'A','B') ".
                        strWhereClause = strWhereClause.TrimEnd(',') + ") ";

                        // Empty strings and nulls are reported as errors when HasCheckNull is set;
                        // otherwise they are excluded from the string branch.
                        if (_hasCheckNull)
                        {
                            strWhereClause = "(" + strWhereClause + " or " + checkField.Name + " is null)";
                        }
                        else
                        {
                            // The explicit '' exclusion is needed because an empty string is not
                            // in the code list and would otherwise be matched by not in.
                            strWhereClause = strWhereClause + " and " + checkField.Name + " not in ('')";
                            strWhereClause = strWhereClause + " and " + checkField.Name + " is not null";
                        }
                    }
                }
                if (ruleWhere.Trim() != "")
                {
                    // Both sides are parenthesized, so an OR inside either part cannot change how
                    // the AND binds.
                    strWhereClause = string.Format("({0}) and ({1})", strWhereClause, ruleWhere);
                }
                return strWhereClause;
            }
            catch (Exception ex)
            {
                //记录日志
                LogHelper.Error.Append(ex);
                return "";
            }
        }

        #endregion 私有方法
    }
}
