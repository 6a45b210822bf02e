/*
 * Checks that the values of configured fields fall within each field's list of allowed codes. For
 * each field, getWhereClause builds a SQL filter that selects only the violating rows, so every
 * feature the cursor returns becomes one CheckError in results. Execute first sums the matches
 * through getAllCount to set TotalCount. It then runs CheckBySQLQuery for each field that has
 * codes and the enum value type, sharing one running count so progress advances across all fields.
 * CheckParaValid applies the same two field filters and logs each field it skips.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 枚举值域检查
    /// </summary>
    [Serializable]
    public class EunmCodeDomain : FieldsRuleBase
    {
        /// <summary>
        /// This is created fresh in each Execute and reused for every progress report;
        /// NonSerialized keeps it out of the saved rule.
        /// </summary>
        [NonSerialized]
        private ProgressEventArgs progressArgs;

        #region 构造函数

        /// <summary>
        /// Sets the rule's internal name and its display alias; the alias starts the first progress
        /// message in Execute.
        /// </summary>
        public EunmCodeDomain()
        {
            name = "EunmCodeDomain";
            aliasName = "枚举值域检查";
        }
        #endregion

        #region 重载父类

        /// <summary>
        /// Returns true only when the base checks pass and at least one field has a non-empty code
        /// list and the enum value type; a rule whose fields all fail is invalid.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;

            int iCount = 0;
            System.Collections.ArrayList alCodes;
            foreach (CheckField checkField in existFields)
            {
                alCodes = checkField.CodeValues;
                if (alCodes == null || alCodes.Count == 0)
                {
                    AddLogMessage("图层" + checkField.CheckClassName + "的字段[" + checkField.Name + "]未设置枚举值集合！");
                    continue;
                }

                if (checkField.FieldValueType != enumFieldValueType.FieldValueEnum)
                {
                    AddLogMessage("图层" + checkField.CheckClassName + "的字段[" + checkField.Name + "]类型不支持枚举值域检查！");
                    continue;
                }
                iCount++;
            }

            if (iCount == 0)
                return false;

            return true;
        }

        public override bool Execute()
        {
            if (!base.Execute())
                return false;

            int iAllCount = 0;
            int iCount = 0;

            progressArgs = new ProgressEventArgs();

            //统计总数
            iAllCount = getAllCount(existFields);
            // The total is the number of rows matching each field's non-empty filter, and progress
            // CurrentValue climbs toward it.
            TotalCount = iAllCount;

            progressArgs.Count = iAllCount;
            progressArgs.Message = "开始执行" + this.aliasName;
            base.InvokeProgress(progressArgs);

            System.Collections.ArrayList alCodes;
            foreach (CheckField pField in existFields)
            {
                alCodes = pField.CodeValues;
                if (alCodes == null || alCodes.Count == 0)
                {
                    continue;
                }

                if (pField.FieldValueType != enumFieldValueType.FieldValueEnum)
                {
                    continue;
                }
                // iCount is passed by ref so numbering continues from the previous field instead
                // of restarting at zero.
                CheckBySQLQuery(pField, ref iCount);
            }

            return true;
        }
        #endregion

        #region 私有方法
        private bool CheckBySQLQuery(CheckField checkField, ref int iCount)
        {
            string strWhereClause = getWhereClause(checkField);
            // An empty clause means there were no codes or building the clause failed, so the
            // field has nothing to report.
            if (strWhereClause == "")
                return true;

            // The codes are joined only for the error text; codes 1, 2, 3 become "1,2,3" once the
            // trailing comma is cut.
            string enumCodes = "";
            int i;
            for (i = 0; i < checkField.CodeValues.Count; i++)
            {
                enumCodes = enumCodes + checkField.CodeValues[i] + ",";
            }
            enumCodes = enumCodes.Substring(0, enumCodes.Length - 1);

            IQueryFilter pFilter = new QueryFilterClass();
            pFilter.WhereClause = strWhereClause;

            IFeatureClass featureClass = checkField.GetSourceFeatureClass();
            IFeatureCursor pCursor = featureClass.Search(pFilter, false);
            CheckError referError = null;
            IFeature pFeature = pCursor.NextFeature();
            while (pFeature != null)
            {
                // Every feature the filter returns is a violation, so each one counts toward
                // progress and yields an error.
                iCount++;
                string value = pFeature.get_Value(pFeature.Fields.FindField(checkField.Name)).ToString();
                referError = new CheckError();
                referError.Rule = this;
                referError.LayerName = checkField.CheckClass.Name;
                referError.ErrorDescription = string.Format("[{0}]的值：{1}不在值域范围内[{2}]。", checkField.ToString(), value, enumCodes);
                referError.FieldName = checkField.Name;
                referError.ErrorFeatureOID = pFeature.OID;
                referError.ErrorOldOID = pFeature.OID;
                referError.Tag = pFeature;

                results.Add(referError);

                //消息传递
                progressArgs.CurrentValue = iCount;
                base.InvokeProgress(progressArgs);

                pFeature = pCursor.NextFeature();
            }

            // Releases the COM cursor once all rows are read rather than leaving it to garbage
            // collection.
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
            return true;
        }

        /// <summary>
        /// 获取查询条件
        /// </summary>
        /// <param name="checkField"></param>
        /// <returns></returns>
        private string getWhereClause(CheckField checkField)
        {
            try
            {
                // This is the extra filter for this layer from the base class; when it is blank,
                // the code condition is returned alone.
                string baseString = GetWhereClause(this, checkField.CheckClass.Name);
                string enumValueStr = string.Empty;
                System.Collections.ArrayList alCodes = checkField.CodeValues;
                if (alCodes != null && alCodes.Count > 0)
                {
                    // Fields that are neither string nor date get an unquoted list; strings and
                    // dates go to the quoted branch below.
                    if (checkField.FieldType != enumFieldType.FieldTypeString && checkField.FieldType != enumFieldType.FieldTDateTime)
                    {
                        enumValueStr = checkField.Name + " not in( ";
                        for (int i = 0; i < alCodes.Count; i++)
                        {
                            enumValueStr += "" + alCodes[i].ToString() + ",";
                        }

                        // For field CODE and codes 1, 2, 3, this yields "CODE not in( 1,2,3) ",
                        // with the last comma dropped before the closing bracket.
                        enumValueStr = enumValueStr.Substring(0, enumValueStr.Length - 1) + ") ";

                        //如果字段不可为空，那么判断值为空时是一个基于值域本身检查的错误
                        if (!checkField.IsNullable)
                        {
                            // A NULL value never satisfies not in, so without this clause empty
                            // values in a non-nullable field would go unreported.
                            enumValueStr += " or " + checkField.Name + "  is null ";
                        }

                    }
                    else//字符串，不区分大小写
                    {
                        // String and date fields come here. Each code is added as given and in its
                        // all-lower and all-upper forms, so "Ab" becomes 'Ab','ab','AB'. Single
                        // quotes are doubled to keep them inside the SQL literal.
                        enumValueStr = checkField.Name + " not in( ";
                        for (int i = 0; i < alCodes.Count; i++)
                        {
                            //添加大小写敏感
                            enumValueStr += "'" + alCodes[i].ToString().Replace("'", "''") + "',";
                            enumValueStr += "'" + alCodes[i].ToString().ToLower().Replace("'", "''") + "',";
                            enumValueStr += "'" + alCodes[i].ToString().ToUpper().Replace("'", "''") + "',";
                        }
                        enumValueStr = enumValueStr.TrimEnd(',') + ") ";

                        // Nullable string fields exclude nulls explicitly; in either case a NULL
                        // value does not match not in, so empty string values are not reported.
                        if (checkField.IsNullable)
                        {
                            enumValueStr += " and " + checkField.Name + " is not null";
                        }
                    }
                }

                // The base filter is added only when it has non-blank text and a code condition exists.
                if (enumValueStr != "" && baseString.Trim() != "")
                    enumValueStr = "(" + enumValueStr + ") and (" + baseString + ")";
                return enumValueStr;
            }
            catch (Exception e)
            {
                // Any failure is logged and turned into an empty clause, which both callers treat
                // as skipping the field.
                ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return "";
            }
        }

        /// <summary>
        /// 统计总数
        /// </summary>
        /// <param name="pFields"></param>
        /// <returns></returns>
        private int getAllCount(List<CheckField> pFields)
        {
            // Sums FeatureCount over each field whose clause is non-empty, using the same clause
            // the later query runs.
            int iAllCount = 0;
            IFeatureClass pFeatureClass = null;
            IQueryFilter pFilter = null;
            foreach (CheckField pField in existFields)
            {
                string strWhereClause = getWhereClause(pField);
                if (string.IsNullOrEmpty(strWhereClause))
                    continue;

                pFilter = new QueryFilterClass();
                pFilter.WhereClause = strWhereClause;
                pFeatureClass = pField.GetSourceFeatureClass();

                iAllCount = iAllCount + pFeatureClass.FeatureCount(pFilter);
            }

            return iAllCount;
        }
        #endregion        
    }
}
