/*
 * Reports every feature whose checked field holds a value, for each field in existFields inherited
 * from FieldsRuleBase. Execute makes two passes. The first sums the matching feature counts to
 * size the progress bar; the second runs the same filter and turns each returned feature into an
 * error. getWhereClause builds that filter, so the database returns only non-null rows, and the
 * loop records errors without inspecting values.
 */
using System;

using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using ESRI.ArcGIS.Geometry;
namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class NullCheck : FieldsRuleBase
    {
        public NullCheck()
        {
            name = "NullCheck";
            aliasName = "必空检查";
            helpString = "检查某字段值内容必须为空，若该字段值不为空，则报错。";
        }

        /// <summary>
        /// Adds no checks beyond the base rule's.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;
            return true;
        }
        public override bool Execute()
        {
            if (!base.Execute())
                return false;
            // nErrorCount runs across all fields so CurrentValue climbs toward the summed Count,
            // while nCount restarts for each field and feeds the message.
            int nTotalCount = 0;
            int nErrorCount = 0;
            int nCount;
            IFeatureClass pFeatureClass;
            IFeatureCursor pFeatureCursor;
            IQueryFilter pQueryFilter;
            //设置进度函数上界
            foreach (CheckField pField in this.existFields)
            {
                //对每个要素类进行检查
                pFeatureClass = pField.GetSourceFeatureClass();
                //设置查询过滤条件
                pQueryFilter = new QueryFilterClass();
                pQueryFilter.WhereClause = this.getWhereClause(pField);
                // Each field adds its own non-null count; for example, fields matching 4 and 6
                // features give a total of 10.
                nTotalCount += pFeatureClass.FeatureCount(pQueryFilter);
            }
            //激活进度条
            ProgressEventArgs args = new ProgressEventArgs();
            args.Count = nTotalCount;
            this.TotalCount = nTotalCount;
            //添加进度设置
            foreach (CheckField pField in this.existFields)
            {
                nCount = 0;
                //对每个要素类进行检查
                pFeatureClass = pField.CheckClass.GetSourceFeatureClass();
                //设置查询过滤条件
                pQueryFilter = new QueryFilterClass();
                // Uses the same filter as the first pass, so this field's errors match the count
                // it contributed.
                pQueryFilter.WhereClause = this.getWhereClause(pField);
                //根据查询条件查找要素
                pFeatureCursor = pFeatureClass.Search(pQueryFilter, false);

                // The search above uses a non-recycling cursor, so each feature stored in Tag and
                // ExtendedAttribute stays a separate object.
                IFeature pFeature;
                // Reused as this field's own count for the progress text, for example record 3 of
                // 6.
                nTotalCount = pFeatureClass.FeatureCount(pQueryFilter);
                //遍历所有要素,只要找出非空的要素即输出
                pFeature = pFeatureCursor.NextFeature();
                while (pFeature != null)
                {
                    // Every returned row already passed the IS NOT NULL test, so each one is an
                    // error.
                    nErrorCount++;
                    nCount++;
                    //添加检查错误信息
                    CheckError pError = new CheckError();
                    pError.Rule = this;
                    pError.ErrorFeatureOID = pFeature.OID;
                    pError.ErrorOldOID = pFeature.OID;
                    pError.Tag = pFeature;
                    pError.ExtendedAttribute = pFeature;
                    pError.LayerName = pField.CheckClass.Name;
                    pError.ErrorDescription = string.Format("要素{0}的字段{1}值不为空。",pError.ErrorFeatureOID,pField.Name);
                    pError.FieldName = pField.Name;
                    results.Add(pError);

                    args.CurrentValue = nErrorCount;
                    args.Message = "正在检查：" + pFeatureClass.AliasName + ",第" + nCount + "/" + nTotalCount + "条记录";
                    this.InvokeProgress(args);

                    pFeature = pFeatureCursor.NextFeature();
                }

                // Frees this field's cursor before the next field is searched.
                ComReleaser.ReleaseCOMObject(pFeatureCursor);
            }
            return true;
        }

        #region 获取值非空的Where条件语句
        /// <summary>
        /// 获取sql语句，在图层中寻找值非空的字段
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private string getWhereClause(CheckField field)
        {
            string strWhere = "";
            //查询条件从界面获得
            if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                // The user clause comes from the current check item only when both it and its
                // clause list exist; otherwise strWhere stays empty and only the null test
                // applies.
                strWhere = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, field.CheckClass.Name);
            }
            // With field NAME and a user clause "KIND = 1", this builds "NAME IS NOT NULL and (KIND
            // = 1)".
            string strNewWhere = field.Name + " IS NOT NULL";
            if (strWhere.Trim() != "")
            {
                // The parentheses keep an OR in the user clause inside the filter: "A = 1 or B =
                // 2" becomes "NAME IS NOT NULL and (A = 1 or B = 2)", not a match on B = 2 alone.
                strNewWhere += " and (" + strWhere + ")";
            }
            return strNewWhere;
        }
        #endregion
    }
}
