/*
 * Checks that numeric field values of vector layers meet configured range conditions. Execute
 * walks existFields with progress reports. It skips fields with no conditions, non-numeric field
 * types and enum-valued fields, and calls CheckByField for the rest. CheckByField reads the
 * layer's features through the current check item's where clause and tests each non-blank value
 * against every condition with CheckRange. Each failing feature with a BSM field becomes a
 * CheckError in results. getCodeRangeStringEx turns the first two conditions into Chinese text for
 * both the error messages and the HTML summary built by GetHtmlContent.
 */
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Plugins.Attribute;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility.EnvironmentSetting;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable()]
    public class VectorRangeDomain : VectorFieldsRuleBase
    {
        public VectorRangeDomain()
        {
            // aliasName set here is also reused in the starting progress message of Execute.
            name = "VectorRangeDomain";
            aliasName = "图层字段值域范围检查";
            helpString = "检查图层数值型字段值内容是否在范围内，例如“TBMJ”字段在国土行业要求值域[10,50]之间为正确，否则为错误。";
        }

        /// <summary>
        /// 检查参数合法性
        /// </summary> 
        public override bool CheckParaValid()
        {
            // No checks are added beyond the base class, so the result is exactly the base result.
            if (!base.CheckParaValid())
            {
                return false;
            }
            return true;
        }

       
       
        public override bool Execute()
        {
            // Stops before any field is checked when the base preparation reports failure.
            if (!base.Execute())
                return false;
            int fieldCount = 0;
            int curIndex = 0;
            ProgressEventArgs progressArgs = new ProgressEventArgs();
            // Progress and TotalCount count fields, not features, so one large layer advances the
            // bar by a single step.
            fieldCount = existFields.Count;
            progressArgs.Count = fieldCount;
            progressArgs.Message = "开始执行" + aliasName;
            InvokeProgress(progressArgs);
            this.TotalCount = fieldCount;
            foreach (CheckField curField in existFields)
            {
                curIndex++;
                progressArgs.Message = string.Format("正在检查[第{0}/{1}]个字段：{2}", curIndex, fieldCount, curField.Name);
                progressArgs.CurrentValue = curIndex;
                InvokeProgress(progressArgs);
                ArrayList arrayList = curField.DigiValueInfos;
                // Fields without range conditions are skipped with no log entry.
                if (arrayList == null || arrayList.Count == 0)
                {
                    continue;
                }
                else
                {
                    // Only long, double, float and short fields can be compared numerically; other
                    // types are logged and skipped. The log text does not name the field.
                    if (curField.FieldType != enumFieldType.FieldTypeLong && curField.FieldType != enumFieldType.FieldTypeDouble &&
                        curField.FieldType != enumFieldType.FieldTypeFloat && curField.FieldType != enumFieldType.FieldTypeShort)
                    {
                        AddLogMessage("该字段类型不支持范围域检查！");
                        continue;
                    }
                    // A field configured with enumerated values is excluded even when its storage
                    // type is numeric.
                    if (curField.FieldValueType == enumFieldValueType.FieldValueEnum)
                    {
                        AddLogMessage("该字段类型不支持范围域检查！");
                        continue;
                    }
                    // The result of CheckByField is not used; Execute returns true once every
                    // field is visited.
                    CheckByField(curField);
                }
            }
            return true;
        }

        private bool CheckByField(CheckField checkField)
        {
            // The readable condition text is built once per field and reused in every error
            // message for that field.
            string conditionString = getCodeRangeStringEx(checkField.DigiValueInfos);
            //同时满足对多个子类的检查
            IQueryFilter queryfilter = new QueryFilterClass();
            string whereClase = "";


            // The where clause comes from the current check item for this rule and layer; a blank
            // clause becomes null on the filter, so every feature is read.
            if (ApplicationUtility.CurCheckItem.WhereClauses != null &&
                ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                whereClase = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, checkField.CheckClass.Name);
            }
            if (whereClase.Trim() == "")
            {
                queryfilter.WhereClause = null;
            }
            else
            {
                queryfilter.WhereClause = whereClase;
            }
            IFeatureClass curClass = checkField.GetSourceFeatureClass();
            // A non-recycling cursor returns a separate feature object on each call, which is
            // needed because failing features are kept in the error's Tag and ExtendedAttribute.
            IFeatureCursor _curCursor = curClass.Search(queryfilter, false);
            IFeature curFeature = null;
            CheckError errorNode = null;
            while ((curFeature = _curCursor.NextFeature()) != null)
            {
                // The field position is looked up on every feature; when the field is absent the
                // feature is skipped rather than reported.
                if (curFeature.Fields.FindField(checkField.Name) < 0)
                {
                    continue;
                }
                else
                {
                    object value = curFeature.get_Value(curFeature.Fields.FindField(checkField.Name));
                    //2014.02.06 OBJECTID改为BSM
                    int bsmIndex = curFeature.Fields.FindField("BSM");
                    // Errors are identified by BSM, so features of a class without a BSM field are
                    // never checked and produce no errors.
                    if (bsmIndex < 0)
                    {
                        continue;
                    }
                    string strBSMValue = curFeature.get_Value(bsmIndex).ToString();

                    // Null and blank values are treated as passing; only present values are
                    // compared.
                    if (!Convert.IsDBNull(value) && !string.IsNullOrEmpty(value.ToString().Trim()))
                    {
                        // Every accepted field type is numeric, so the value is compared as a
                        // double whatever its storage width.
                        double exactValue = Convert.ToDouble(value);
                        if (!CheckRange(exactValue, checkField.DigiValueInfos))
                        {
                            errorNode = new CheckError();
                            errorNode.Rule = this;
                            errorNode.LayerName = checkField.CheckClass.Name;
                            // The message combines the translated layer name and layer code, the
                            // BSM label and value, the field alias and code, the readable
                            // condition and the actual value.
                            errorNode.ErrorDescription = string.Format
                                ("{0}({1})图层{2}为{3}" + "的要素{4}({5})字段数值范围错误，应该{6},实际值为{7}",
                                TranslateLayerName(checkField.CheckClass.Name), 
                                checkField.CheckClass.Name,
                                ApplicationUtility.BSMString,
                                strBSMValue,
                                checkField.AliasName, 
                                checkField.Name, 
                                conditionString, 
                                exactValue);

                            errorNode.FieldName = checkField.Name;
                            errorNode.ErrorFeatureOID = curFeature.OID;
                            errorNode.ErrorOldOID = curFeature.OID;
                            errorNode.Tag = curFeature;
                            errorNode.ExtendedAttribute = curFeature;
                            // The error location is taken from the failing feature itself.
                            errorNode.ErrorLocateInfo = this.GetLoacation(curFeature);
                            errorNode.ErrorFeatureBSM = strBSMValue;
                            //设置错误扩展字段的值
                            SetErrorExtentKeyValue(ref errorNode, curFeature);
                            //处理错误等级
                            ProcessErrorLevel(checkField.CheckClass, curFeature, ref errorNode);

                            results.Add(errorNode);
                        }
                    }
                }
            }

            // Only the cursor is released; features referenced by errors stay alive in results.
            ComReleaser.ReleaseCOMObject(_curCursor);
            return true;
        }
        /// <summary>
        /// Strips parentheses and comparison signs, then splits on commas and uses only the first
        /// two parts. For example, "(10,50)" becomes "10,50" and yields "大于10小于50范围内", "10," yields
        /// "大于10", and ",50" yields "小于50". Input with no comma, or with both parts empty, comes
        /// back as the stripped text.
        /// </summary>
        private string GetTranslateString(string codeRange)
        {
            try
            {
                if (string.IsNullOrEmpty(codeRange))
                    return "";
                 codeRange = codeRange.Replace("(","").Replace(")","").Replace(">", "").Replace("<", "").Replace("=", "").Replace(">", "").Replace("<", "").Replace("=", "");
                string[] fieldValueList = codeRange.Split(new char[1] { ',' });
                if (fieldValueList.Length < 2)
                    return codeRange;
                if (!string.IsNullOrEmpty(fieldValueList[0]) && string.IsNullOrEmpty(fieldValueList[1]))
                {
                    return string.Format("大于{0}", fieldValueList[0]);
                }
                else if (string.IsNullOrEmpty(fieldValueList[0]) && !string.IsNullOrEmpty(fieldValueList[1]))
                {
                    return string.Format("小于{0}", fieldValueList[1]);
                }
                else if (!string.IsNullOrEmpty(fieldValueList[0]) && !string.IsNullOrEmpty(fieldValueList[1]))
                {
                    return string.Format("大于{0}小于{1}范围内", fieldValueList[0], fieldValueList[1]);
                }
            }
            catch (Exception ex)
            {   
                LogHelper.Error.Append(ex);
            }
            return codeRange;
        }
        /// <summary>
        /// Wraps each item's text in parentheses, adding a comma after each item when there is more
        /// than one; items "A" and "B" give "(A,B,)".
        /// </summary>
        private string getCodeRangeString(ArrayList arrayList)
        {
            string conditionString = "(";
            foreach (ItemInfoCur curIt in arrayList)
            {
                conditionString += curIt.ToString();
                if (arrayList.Count > 1)
                {
                    conditionString += ",";
                }
            }
            conditionString += ")";
            return conditionString;
        }

        /// <summary>
        /// Needs at least two conditions and uses only the first two; with fewer, the result is
        /// empty. Two-character operators are replaced before "&lt;" and "&gt;", so "&lt;=" is not
        /// turned into "小于=". Items reading "&gt;=10" and "&lt;=50" give "大于等于10并且小于等于50". When
        /// only the second item has text, the result starts with "并且".
        /// </summary>
        private string getCodeRangeStringEx(ArrayList arrayList)
        {
            string conditionString = string.Empty;
            if (arrayList != null && arrayList.Count >= 2)
            {                
                ItemInfoCur ii0 = arrayList[0] as ItemInfoCur;
                ItemInfoCur ii1 = arrayList[1] as ItemInfoCur;
                if (!string.IsNullOrEmpty(ii0.ToString()))
                {
                    conditionString += ii0.ToString().Replace("<=", "小于等于")
                    .Replace(">=", "大于等于").Replace("<", "小于").Replace(">", "大于").
                    Replace("!=", "不等于");
                }
                if (!string.IsNullOrEmpty(ii1.ToString()))
                {
                    conditionString += "并且";
                    conditionString += ii1.ToString().Replace("<=", "小于等于")
                   .Replace(">=", "大于等于").Replace("<", "小于").Replace(">", "大于").
                   Replace("!=", "不等于");
                }
            }
            return conditionString;
        }
        /// <summary>
        /// 获取该图层的全部图斑
        /// </summary>
        /// <param name="checkField"></param>
        /// <returns></returns>
        private int getAllCount(CheckField checkField)
        {
            // FeatureCount(null) counts every feature of the source class and ignores the check
            // item's where clause.
            int countResult = 0;
            IFeatureClass curClass = checkField.GetSourceFeatureClass();
            countResult += curClass.FeatureCount(null);
            return countResult;
        }
        /// <summary>
        /// 判断对应属性值是否满足
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool CheckRange(double value,ArrayList lstCondition)
        {      
            // All conditions must hold. Items with a blank value are skipped, and operators other
            // than the five handled, including "=", are ignored. A null list passes. For value 60
            // with ">=10" and "<=50", the first condition holds and the second fails, so the
            // result is false.
            double valueTemp;
            try
            {
                if (lstCondition != null)
                {
                    foreach (ItemInfoCur item in lstCondition)
                    {
                        if (item.Objectvalue.ToString().Trim() == "")
                            continue;
                        valueTemp = Convert.ToDouble(item.Objectvalue.ToString());
                        if (item.Rendervalue.ToString() == ">")
                        {
                            if (value > valueTemp)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (item.Rendervalue.ToString() == ">=")
                        {
                            if (value >= valueTemp)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (item.Rendervalue.ToString() == "!=")
                        {
                            if (value != valueTemp)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (item.Rendervalue.ToString() == "<")
                        {
                            if (value < valueTemp)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (item.Rendervalue.ToString() == "<=")
                        {
                            if (value <= valueTemp)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A condition value that cannot be converted to a number is logged and counts as a
                // failure for this feature.
                this.AddLogMessage(ex.Message); 
                return false;
            }
            return true;
        }
        public override string GetHtmlContent()
        {
            // The table lists every configured field in CheckFields, not only the existFields that
            // Execute checks, so skipped fields appear too.
            List<CheckField> lstFields = new List<CheckField>();
            if (this.CheckFields != null)
            foreach (CheckField checkField in this.CheckFields.Fields)
            {
                lstFields.Add(checkField);
            }
            // lstFields is never null here, so only an empty field list leads to the empty string.
            if (lstFields == null || lstFields.Count == 0)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            DataTable dt = new DataTable();
            DataRow dr = null;
            dt.Columns.Add("图层名称", Type.GetType("System.String"));
            dt.Columns.Add("图层代码", Type.GetType("System.String"));
            dt.Columns.Add("字段名称", Type.GetType("System.String"));
            dt.Columns.Add("字段代码", Type.GetType("System.String"));
            dt.Columns.Add("值域范围", Type.GetType("System.String"));
            for (int i = 0; i < lstFields.Count; i++)
            {
                dr = dt.NewRow();
                dr["图层名称"] = TranslateLayerName(lstFields[i].CheckClassName);
                dr["图层代码"] = lstFields[i].CheckClassName;
                dr["字段名称"] = lstFields[i].AliasName;
                dr["字段代码"] = lstFields[i].Name;
                // Uses the same readable condition text as the error messages, so a field with
                // fewer than two conditions shows an empty range cell.
                dr["值域范围"] = getCodeRangeStringEx(lstFields[i].DigiValueInfos);
                dt.Rows.Add(dr);
            }
            string[] strCols = new string[2] { "图层名称", "图层代码" };
            // The layer name and layer code column names are passed to ShowHTMLTable together with
            // the table.
            sb.Append(ShowHTMLTable(dt,strCols));
            return sb.ToString();
        }
    }
}
