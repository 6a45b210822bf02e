/*
 * Flags features whose checked field text contains any word from a configured dictionary. Execute
 * first counts the features in every checked layer, using each layer's where clause, to size the
 * progress bar. It then scans each layer, and isContain collects every dictionary word found in
 * the field value, joined by 、. Each hit adds a CheckError that carries the feature in Tag. Any
 * exception is logged and makes Execute return false.
 */
using System;
using System.Data;
using System.Linq;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 敏感词检查(根据字典)
    /// </summary>
    [Serializable]
    public class SensitiveWordCheck:FieldsRuleBase
    {
        /// <summary>
        /// The words to look for; only the values of its inner Values collection are matched.
        /// </summary>
        protected CheckerCore.EnumValuesEx dicValues;//字典值

        /// <summary>
        /// 构造函数，初始化name和aliasName
        /// </summary>
        public SensitiveWordCheck()
        {
            name = "SensitiveWordCheck";
            aliasName = "敏感词审查(根据字典配置)";
        }

        /// <summary>
        /// 字典
        /// </summary>
        [System.ComponentModel.Description("存储敏感词的字典")]
        [System.ComponentModel.Category("敏感词设置")]
        [System.ComponentModel.DisplayName("字典")]
        public CheckerCore.EnumValuesEx DicValues
        {
            get { return dicValues; }
            set { dicValues = value; }
        }

        #region 重写基类接口

        /// <summary>
        /// 规则参数检查
        /// </summary>
        /// <returns>检查结果</returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // No extra parameters are checked. A null dictionary makes isContain throw during
            // Execute, which logs the error and returns false.
            return true;
        }


        /// <summary>
        /// 执行指定检查项的规则
        /// </summary>
        /// <returns>执行结果</returns>
        public override bool Execute()
        {
            try
            {
                if (!base.Execute())
                {
                    return false;
                }
                int totalCount = 0;
                int curCount = 0;
                ESRI.ArcGIS.Geodatabase.IFeatureClass pFeatureClass = null;
                ESRI.ArcGIS.Geodatabase.IFeatureCursor pFeatureCursor = null;
                ESRI.ArcGIS.Geodatabase.IQueryFilter qf = null;
                ESRI.ArcGIS.Geodatabase.IFeature pFeature = null;


                foreach (CheckerCore.CheckField cf in existFields)
                {
                    pFeatureClass = cf.GetSourceFeatureClass();
                    qf = new ESRI.ArcGIS.Geodatabase.QueryFilterClass();
                    // An empty where clause places no restriction, so every feature of the layer
                    // is counted.
                    qf.WhereClause = getWhereClause(cf);
                    totalCount += pFeatureClass.FeatureCount(qf);
                }

                //进程进度初始化
                CheckerCore.ProgressEventArgs progressArgs = new CheckerCore.ProgressEventArgs();
                progressArgs.Count = totalCount;
                ////以下为真正的检查过程
                //存储每条检查结果
                CheckerCore.CheckError error = null;
                string log = string.Empty;
                string sensitiveWords = string.Empty;
                //循环查询结果集，进行敏感词检查
                foreach (CheckerCore.CheckField cf in existFields)
                {
                    pFeatureClass = cf.GetSourceFeatureClass();
                    qf = new ESRI.ArcGIS.Geodatabase.QueryFilterClass();
                    qf.WhereClause = getWhereClause(cf);
                    // A non-recycling cursor returns a new feature object on each NextFeature,
                    // which is needed because the feature is kept in error.Tag after the loop
                    // moves on.
                    pFeatureCursor = pFeatureClass.Search(qf, false);
                    // Every feature matching the layer's where clause is read, and only the configured field is tested.
                    int index = pFeatureClass.FindField(cf.Name);
                    string tmpVal=string.Empty;
                    int tmpCount=0;
                    int count = pFeatureClass.FeatureCount(qf);
                    pFeature = pFeatureCursor.NextFeature();
                    while (pFeature != null)
                    {
                        curCount++;
                        tmpCount++;
                        //获取字段值
                        tmpVal = pFeature.get_Value(index).ToString();
                        // isContain resets sensitiveWords on every call, so the words listed in
                        // the message belong to this feature only.
                        if (isContain(tmpVal, ref sensitiveWords))
                        {
                            //构造result
                            error = new CheckerCore.CheckError();
                            error.ErrorFeatureOID = pFeature.OID;
                            error.ErrorOldOID = pFeature.OID;
                            error.Rule = this;
                            error.Tag = pFeature;
                            error.FieldName = cf.Name;
                            error.LayerName = cf.CheckClassName;
                            log = string.Format("图层{0}:要素{1}的字段{2}值包含敏感词【{3}】",cf.CheckClassName,pFeature.OID,cf.Name,sensitiveWords);
                            error.ErrorDescription = log;
                            results.Add(error);
                        }

                        //调用进度
                        progressArgs.CurrentValue = curCount;
                        // Progress is reported after each feature, with curCount running across
                        // all layers.
                        InvokeProgress(progressArgs);
                        pFeature = pFeatureCursor.NextFeature();
                    }
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureCursor);

                }
                return true;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }
        #endregion

        #region 私有函数

        /// <summary>
        /// 获取当前检查项中图层的where字句
        /// </summary>
        /// <param name="field">字段名</param>
        /// <returns>where字句</returns>
        private string getWhereClause(CheckerCore.CheckField field)
        {
            string retV = "";
            // The clauses are read from the application-wide current check item; an empty string
            // is returned when none are configured.
            if (Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CurCheckItem.WhereClauses != null
                 && Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                retV = CheckerCore.Utility.ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, field.CheckClass.Name);
            }
            return retV;

        }

        /// <summary>
        /// 是否包含敏感词
        /// </summary>
        /// <param name="strVal">输入</param>
        /// <param name="word">输出包含的敏感词</param>
        /// <returns>是否包含</returns>
        private bool isContain(string strVal,ref string word)
        {
            // Cleared first so that words from an earlier call do not carry over.
            word = string.Empty;
            foreach (string s in dicValues.Values.Values)
            {
                // string.Contains matches ordinal and case-sensitive substrings, and every word is
                // tested, so "ABC" with words "AB" and "BC" yields "AB、BC、" before trimming.
                if (strVal.Contains(s))
                {
                    word += s+"、";
                }
            }
            if (string.IsNullOrEmpty(word))
            {
                return false;
            }
            // Removes the trailing separator, so "AB、BC、" becomes "AB、BC".
            word = word.Substring(0, word.LastIndexOf("、"));
            return true;
        }
        #endregion
    }
}
