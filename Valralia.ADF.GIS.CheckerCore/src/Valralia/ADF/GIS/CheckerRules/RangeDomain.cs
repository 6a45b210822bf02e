/*
 * Checks numeric field values in feature classes against configured comparison conditions and
 * records each feature whose value fails them as a CheckError in results. Execute runs the base
 * checks and reports progress per field. Fields with no conditions, a non-numeric type or
 * enum-valued content only produce a log message; other fields go to CheckByField. CheckByField
 * filters features by the current check item's where clause, skips null values and asks CheckRange
 * whether the value satisfies every condition. Failing features are stored with the condition text
 * built by getCodeRangeString.
 */
using System;
using System.Collections;
using System.Data;
using ESRI.ArcGIS.Geoprocessor;

using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.FieldRules;
using Valralia.ADF.GIS.CheckerCore.Utility;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class RangeDomain : FieldsRuleBase
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public RangeDomain()
        {
            //规则名称
            this.name = "RangeDomain";
            //规则别名
            this.aliasName = "范围值域检查";

        }
        #endregion

        #region CheckRule成员
        /// <summary>
        /// 检查是否设置了规则参数
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Returns exactly what the base validation returns; the early return and the final
            // return yield the same value.
            Boolean bRet = false;
            //对类型和字段检查
            bRet = base.CheckParaValid();
            if (!bRet)
                return bRet;
            
            return bRet;
        }


        /// <summary>
        /// 执行检查过程
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Base validation must pass first; nothing is checked or logged here otherwise.
            if (!base.Execute())
                return false;

            int allCount = 0;
            int allFields = 0;
            ProgressEventArgs progress = new ProgressEventArgs();
            // Progress and TotalCount are counted in fields, not features, so one step is reported
            // per field whatever its feature count.
            allFields = existFields.Count;
            progress.Count = allFields;
            progress.Message = "开始执行" + aliasName;


            this.InvokeProgress(progress);
            this.TotalCount = allFields;
            
            #region 进行字段范围检查

            //判断当前字段符不符合检查规则
            foreach (CheckField checkField in existFields)
            {
                allCount += 1;
                progress.Message = string.Format("正在检查[第{0}/{1}]个字段：{2}", allCount, allFields, checkField.Name);
                progress.CurrentValue = allCount;
                this.InvokeProgress(progress);
                // Each entry in DigiValueInfos is one comparison (operator plus value), and
                // CheckRange requires all of them to hold together.
                ArrayList lstCondition = checkField.DigiValueInfos;
                if (lstCondition == null || lstCondition.Count == 0)
                {
                    AddLogMessage("未设置值域范围！");
                }
                else if (checkField.FieldType != enumFieldType.FieldTypeDouble && checkField.FieldType != enumFieldType.FieldTypeFloat
                    && checkField.FieldType != enumFieldType.FieldTypeLong && checkField.FieldType != enumFieldType.FieldTypeShort)
                {
                    AddLogMessage("该字段类型不支持范围域检查！");
                }
                else if (checkField.FieldValueType == enumFieldValueType.FieldValueEnum)
                {
                    AddLogMessage("该字段类型不支持范围域检查！");
                }
                else
                {
                    CheckByField(checkField);
                }
            }
            #endregion

            // Returns true even when fields were skipped or errors were found; failures show up
            // only in the log and in results.
            return true;
        }

        /// <summary>
        /// 对某一个字段进行范围检查
        /// </summary>
        /// <param name="checkField">检查字段对象</param>
        /// <returns>true：检查过程正确，false：检查出现异常</returns>
        private bool CheckByField(CheckField checkField)
        {
            // The condition text is built once per field and reused in every error description for
            // that field.
            string strExp = getCodeRangeString(checkField.DigiValueInfos);

            #region 进行该字段的值域范围检查

            //图层查询过滤条件
           IQueryFilter queryFilter = new QueryFilterClass();
            //该图层的查询条件设置
            string strWhereClause = "";
            // strWhereClause starts as an empty string, so when either level of where-clause
            // configuration is missing the filter below is left unset.
            if (ApplicationUtility.CurCheckItem.WhereClauses != null)
            {
                if (ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
                {
                    strWhereClause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, checkField.CheckClass.Name);
                }
            }
            // A blank clause becomes a null WhereClause, which makes the search return every
            // feature of the class.
            if (strWhereClause.Trim() == "")
                queryFilter.WhereClause = null;
            else
                queryFilter.WhereClause = strWhereClause;
            IFeatureClass inputFeatureClass = checkField.GetSourceFeatureClass();


            //图层要素检索
            IFeatureCursor searchCursor = inputFeatureClass.Search(queryFilter, false);
            //获得下一个要素
            IFeature searchFeature = searchCursor.NextFeature();

            CheckError checkerror = null;
            while (searchFeature != null)
            {
                //判断该要素的当前是否在字段所定义的范围内
                object rawValue = searchFeature.get_Value(searchFeature.Fields.FindField(checkField.Name));
                // Null and DBNull values are skipped, so empty attributes are never reported as
                // out of range.
                if (rawValue == null || rawValue == DBNull.Value)
                {
                    searchFeature = searchCursor.NextFeature();
                    continue;
                }
                // Values are compared as doubles whichever numeric field type they come from.
                double value = (Convert.ToDouble(rawValue));
                if (!CheckRange(value, checkField.DigiValueInfos))
                {
                    checkerror = new CheckError();
                    checkerror.Rule = this;
                    checkerror.LayerName = checkField .CheckClass.Name;
                    checkerror.ErrorDescription = "["+checkField .ToString ()+"]的值为:" + value+",设定的值域范围为:"+strExp;
                    checkerror.FieldName = checkField.Name;
                    checkerror.ErrorFeatureOID = searchFeature.OID;
                    // The current OID is written to both ErrorFeatureOID and ErrorOldOID.
                    checkerror.ErrorOldOID = searchFeature.OID;
                    //将当前检查出的key信息放置难在要素的Tag中
                    checkerror.Tag = searchFeature;
                    checkerror.ExtendedAttribute = searchFeature;
                    results.Add(checkerror);
                }
                searchFeature = searchCursor.NextFeature();
            }
            //释放对象
            ComReleaser.ReleaseCOMObject(searchCursor);
            #endregion
            return true;

        }

        /// <summary>
        /// 返回编码域字符串
        /// </summary>
        /// <param name="arrayList"></param>
        /// <returns></returns>
        private string getCodeRangeString(ArrayList arrayList)
        {
            // Joins each condition's ToString with commas inside parentheses: three items a, b, c
            // give "(a,b,c)", one item gives "(a)", and an empty list gives "()".
            string strExp = "(";
            int index = 0;
            foreach (ItemInfoCur itemInfoCur in arrayList)
            {
                strExp += itemInfoCur.ToString();
                index++;
                // Adds a comma after every item except the last.
                if (arrayList.Count > 1 && index < arrayList.Count)
                {
                    strExp += ",";
                }
            }
            strExp += ")";

            return strExp;

        }
        /// <summary>
        /// 获取某一个图层的总记录数
        /// </summary>
        /// <param name="checkField">检查字段对象</param>
        /// <returns></returns>
        private int getAllCount(CheckField checkField)
        {
            int count = 0;
            IFeatureClass inputFeatureClass = checkField.GetSourceFeatureClass();
            // Passing a null filter counts every feature in the class, ignoring any configured
            // where clause.
            count = count + inputFeatureClass.FeatureCount(null);
            return count;
        }
        /// <summary>
        /// 判断数值是否在给定的值域集合中
        /// </summary>
        /// <param name="value">要判断的数值</param>
        /// <param name="lstCondition">数值范围</param>
        /// <returns></returns>
        private bool CheckRange(double value, ArrayList lstCondition)
        {
            Boolean bRet = false;
           
            try
            {
                // A null list returns true, so the value counts as in range.
                if (lstCondition != null)
                {
                    foreach (ItemInfoCur itemInfoCur in lstCondition)
                    {
                      
                        // Conditions with a blank value are ignored, as are operators other than
                        // the five handled below.
                        if (itemInfoCur.Objectvalue.ToString().Trim() != "")
                        {
                      
                            double dValue =Convert .ToDouble (itemInfoCur.Objectvalue.ToString());
                            
                            // Each branch returns false as soon as its comparison fails; with ">="
                            // 0 and "<" 100, the value 100 fails at "<" because 100 >= 100, while
                            // 50 passes both and reaches the final true.
                            if (itemInfoCur.Rendervalue.ToString() == ">")
                            {
                                if (value <= dValue)
                                {
                                    return false;
                                }
                            }
                            else if (itemInfoCur.Rendervalue.ToString() == ">=")
                            {
                                if (value < dValue)
                                {
                                    return false;
                                }
                            }
                            else if (itemInfoCur.Rendervalue.ToString() == "!=")
                            {
                                // "!=" uses exact double equality, so 2.0000001 does not match a
                                // configured 2.
                                if (value == dValue)
                                {
                                    return false;
                                }
                            }
                            else if (itemInfoCur.Rendervalue.ToString() == "<")
                            {
                                if (value >= dValue)
                                {
                                    return false;
                                }
                            }
                            else if (itemInfoCur.Rendervalue.ToString() == "<=")
                            {
                                if (value > dValue)
                                {
                                    return false;
                                }
                            }
                           
                        }
                    }    
                }
              
             
                
                return true;
               
            }
            catch (Exception ex)
            {
                // Any exception, for example a condition value that cannot be converted to double,
                // is logged and the value is treated as out of range, which makes the caller
                // record an error.
                AddLogMessage(ex.Message);
                bRet = false;
            }
            return bRet;

        }



        #endregion

    }
}
