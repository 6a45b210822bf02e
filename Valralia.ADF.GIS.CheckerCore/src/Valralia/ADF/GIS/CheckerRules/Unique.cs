/*
 * Checks that a field's values do not repeat within each checked layer and records one error per
 * layer where they do. Execute first sums the filtered feature counts of all fields into
 * TotalCount and reports the start of progress. It then asks GetUniqueValues, for each field, for
 * the distinct values and the filtered count. Fewer distinct values than features adds a
 * layer-level CheckError. A null result from GetUniqueValues stops the whole check with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class Unique:FieldsRuleBase
    {
        /// <summary>
        /// Sets the rule name and the display alias that later appears in progress messages.
        /// </summary>
        public Unique()
        {
            name = "Unique";
            aliasName = "唯一值检查";
        }

        /// <summary>
        /// 检查规则参数的合法性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Adds no checks of its own, so validity rests entirely on the base field rule.
            if (!base.CheckParaValid())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 对数据进行质量检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            int tmpTotalCount = 0;
            int progressIndex = 0;
            string strTmpWhere = string.Empty;
            IQueryFilter queryFilter = new QueryFilterClass();

            //先计算出总数
            foreach (CheckField checkField in this.existFields)
            {
                // A null or empty where clause leaves WhereClause null, so FeatureCount counts the
                // whole layer.
                strTmpWhere = GetWhereClause(this, checkField.CheckClass.Name);
                if (string.IsNullOrEmpty(strTmpWhere))
                {
                    queryFilter.WhereClause = null;
                }
                else
                {
                    queryFilter.WhereClause = strTmpWhere;
                }
                tmpTotalCount += checkField.CheckClass.GetSourceFeatureClass().FeatureCount(queryFilter);
            }
            // For example, fields on layers with 100 and 40 matching features give a TotalCount of
            // 140.
            TotalCount = tmpTotalCount;

            // One ProgressEventArgs instance is reused for the start message and for every
            // per-field update.
            ProgressEventArgs progressEventArgs = new ProgressEventArgs();
            progressEventArgs.Count = tmpTotalCount;
            progressEventArgs.Message = "开始执行" + this.aliasName;
            InvokeProgress(progressEventArgs);
            foreach (CheckField checkField in this.existFields)
            {
                int fieldNotNullCount = 0;
                IFeatureClass featureClass = checkField.GetSourceFeatureClass();
                IList<String> uniqueValues = GetUniqueValues(featureClass, checkField, ref fieldNotNullCount);
                // A layer whose values cannot be read leaves the check incomplete, so it fails.
                if (uniqueValues == null)
                {
                    return false;
                }
                // Progress advances by each field's filtered count, so after the last field
                // CurrentValue matches the total computed above.
                progressIndex += fieldNotNullCount;
                progressEventArgs.CurrentValue = progressIndex;
                progressEventArgs.Message = "正在检查" + checkField.Name;
                InvokeProgress(progressEventArgs);

                // Fewer distinct values than features means at least one value repeats, e.g. 10
                // features holding 8 distinct values.
                if (fieldNotNullCount > uniqueValues.Count)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = checkField.CheckClass.Name;
                    // FeatureCount(null) counts every feature of the layer, so 10 features with 8
                    // distinct values give errorNum 2.
                    int errorNum = featureClass.FeatureCount(null) - uniqueValues.Count;
                    error.ErrorDescription = string.Format("{0}层{1}字段所有要素的值共有{2}个值，不符合唯一值规则。",
                            checkField.CheckClass.Name, checkField.Name, errorNum);

                    error.FieldName = checkField.Name;
                    // The error describes the layer as a whole, so -1 marks that no single feature
                    // is attached.
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    this.results.Add(error);
                }
            }
            return true;
        }

        /// <summary>
        /// Appends a comma after each value, then cuts the last one, so ["a","b"] becomes "a,b".
        /// </summary>
        private string getValues(IList<string> UniqueValues)
        {
            string values = "";
            for (int i = 0; i < UniqueValues.Count; i++)
            {
                values += UniqueValues[i]+",";
            }
            return values.Substring(0, values.Length - 1);
        }

        /// <summary>
        /// 获取唯一值
        /// </summary>
        /// <returns></returns>
        public IList<String> GetUniqueValues(IFeatureClass featureClass, CheckField checkField,ref int count)
        {
            IList<String> results = new List<String>();

            try
            {
                IQueryFilter queryFilter = new QueryFilterClass();
                // Uses the same per-layer where clause as Execute's counting pass, so the
                // statistics cover the same features.
                string strTmpWhere = GetWhereClause(this, checkField.CheckClass.Name);
                if (strTmpWhere.Trim() == "")
                {
                    queryFilter.WhereClause = null;
                }
                else
                {
                    queryFilter.WhereClause = strTmpWhere;
                }

                ICursor cursor = null;
                if (queryFilter.WhereClause == "")
                {
                    cursor = featureClass.Search(null, false) as ICursor; 
                }
                else
                {
                    cursor = featureClass.Search(queryFilter,false) as ICursor;
                }

                // Returned through the ref parameter so Execute can compare it with the number of
                // distinct values.
                count = featureClass.FeatureCount(queryFilter);
                // DataStatistics reads the cursor to collect the distinct values of the named
                // field, each stored in its string form.
                IDataStatistics dataStatistics = new DataStatistics();
                dataStatistics.Field = checkField.Name;
                dataStatistics.Cursor = cursor;
                System.Collections.IEnumerator enumerator = dataStatistics.UniqueValues;
                enumerator.Reset();
                while (enumerator.MoveNext())
                {
                    object value = enumerator.Current;
                    results.Add(value.ToString());
                }
                // The cursor is a COM object and is released explicitly once the statistics have
                // been read.
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(cursor);
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as null instead of thrown, which Execute treats
                // as a failed check.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
            return results;
        }
    }
}
