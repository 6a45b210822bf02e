/*
 * Checks scale conformance by summing an area field over every feature of a feature class and
 * requiring that total to be at least a hectare value summed from a reference table, converted to
 * square metres. CheckParaValid confirms that the class, the table, the reference field and the
 * ZBDM and XZQDM fields exist, and Execute calls it again itself before computing. Only table rows
 * with ZBDM '02' are used, narrowed to one region code when one can be derived from the current
 * task's name. A shortfall yields a single CheckError marked 不合格.
 */
using System;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Rules;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.DevExpressEx;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 检查规模符合性
    /// </summary>
    [Serializable]
    public class ScaleChecker : RuleBase
    {
        /// <summary>
        /// Area field summed over all features of its source class with no filter; the comparison
        /// in Execute treats it as square metres.
        /// </summary>
        private CheckField checkField;
        /// <summary>
        /// Summed only over indicator-table rows whose ZBDM is '02' (and of the task's region, when known), in hectares.
        /// </summary>
        private CheckField refField;
        private double tolerance = 0.01;

        public ScaleChecker()
        {
            this.name = "ScaleChecker";
            this.aliasName = "规模符合性检查";
            this.helpString = "检查基本农田保护图斑层基本农田面积是否不小于土地利用规划中基本农田面积";
            this.Category = "图数一致性检查";
        } 

        [Category("参数"), Description("检查字段"), DisplayName("检查字段")]
        public CheckField SrcCheckField
        {
            get { return checkField; }
            set
            {
                checkField = value;
            }
        }

        [Category("参数"), Description("参考字段"), DisplayName("参考字段")]
        public CheckField RefField
        {
            get { return refField; }
            set
            {
                refField = value;
            }
        }

        [Category("参数"), Description("容差"), DisplayName("容差")]
        public double Tolerance
        {
            get { return tolerance; }
            set
            {
                tolerance = value;
            }
        }

        public override bool CheckParaValid()
        {
            try
            {
                // Each failed check is logged and returns false; exceptions while resolving the
                // sources are logged and also return false.
                if (!base.CheckParaValid()) return false;
                if (checkField == null )
                {
                    base.AddLogMessage("检查字段未设置");
                    return false;
                }
                IFeatureClass pFeaClass = checkField.GetSourceFeatureClass();
                if (pFeaClass == null)
                {
                    base.AddLogMessage("检查图层不存在");
                    return false;
                }
                if (pFeaClass.FindField(checkField.Name) == -1)
                {
                    base.AddLogMessage("检查字段不存在");
                    return false;
                }
                if (refField == null)
                {
                    base.AddLogMessage("土地利用主要调控表未设置");
                    return false;
                }
                ITable pTable = refField.GetSourceTable();
                if (pTable == null)
                {
                    base.AddLogMessage("土地利用主要调控表不存在");
                    return false;
                }
                // The reference field name is trimmed of spaces before lookup.
                if (pTable.FindField(refField.Name.Trim()) == -1)
                {
                    base.AddLogMessage("土地利用主要调控表" + refField.Name + "字段不存在");
                    return false;
                }
                if (pTable.FindField("ZBDM") == -1)
                {
                    base.AddLogMessage(refField.CheckTable.Name + "中指标代码字段[ZBDM]不存在");
                    return false;
                }
                if (pTable.FindField("XZQDM") == -1)
                {
                    base.AddLogMessage(refField.CheckTable.Name + "中行政区代码字段[XZQDM]不存在");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        public override bool Execute()
        {
            try
            {
                base.Execute();
                // Validation runs again here, so every run re-resolves the sources even if
                // CheckParaValid was already called.
                if (!this.CheckParaValid()) return false;
                IFeatureClass pFeaClass = checkField.GetSourceFeatureClass();
                ICursor pCursor = (ICursor)pFeaClass.Search(null, false);
                IDataStatistics pDataStat = new DataStatisticsClass();
                pDataStat.Field = checkField.Name;
                pDataStat.Cursor = pCursor;
                IStatisticsResults pResults = pDataStat.Statistics;
                double srcValue = pResults.Sum;
                CommonUtil.ReleaseComObject(pCursor);
                CommonUtil.ReleaseComObject(pFeaClass);
                ITable pTable = refField.GetSourceTable();
                // Repeats the field check from CheckParaValid against the freshly opened table.
                if (pTable.Fields.FindField(this.refField.Name.Trim()) < 0)
                {
                    this.AddLogMessage(string.Format("字段{0}不存在,将跳过此检查项", this.refField.Name));
                    return false;
                }
                string xzqdm = null;
                // A region code is derived only when the task name has at least six characters. A
                // null or empty result leaves the filter on ZBDM alone, so the '02' rows of every
                // region are summed.
                if (ApplicationUtility.CurrentRuntime.CurrentTask.Name.Length >= 6)
                {
                    xzqdm = CommonUtil.Get_XJ_XZQDM_From_FloderName(ApplicationUtility.CurrentRuntime.CurrentTask.Name);
                }

            
                IQueryFilter pQueryFilter = new QueryFilterClass();
                pQueryFilter.WhereClause = "ZBDM = '02'";
                if (!string.IsNullOrEmpty(xzqdm))
                {
                    // The region code is appended to the where clause as a quoted literal.
                    pQueryFilter.WhereClause += " AND XZQDM = '" + xzqdm + "'";
                }
                ICursor pCursor2 = pTable.Search(pQueryFilter, false);
                // RowCount runs its own query with the same filter; zero rows fail the check
                // instead of comparing against zero.
                int pRowCount = pTable.RowCount(pQueryFilter);
                if (pRowCount == 0)
                {
                    this.AddLogMessage("土地利用主要调控指标表中没有基本农田指标，导致检查失败");
                    return false;
                }
                IDataStatistics pDataSta2 = new DataStatisticsClass();
                // Dots, then spaces, are trimmed from both ends of the field name before the
                // statistics run.
                pDataSta2.Field = this.refField.Name.Trim(new char[] { '.' }).Trim(new char[] { ' ' });
                pDataSta2.Cursor = pCursor2;
                IStatisticsResults result2 = pDataSta2.Statistics;
                double refValue = result2.Sum;
                CommonUtil.ReleaseComObject(pCursor2);
                CommonUtil.ReleaseComObject(pTable);
                // Example: a reference sum of 12.5 ha becomes 125000 m², so a source sum of
                // 124999.9 is reported, while 125000 or more passes.
                if (srcValue < refValue * 10000.0)   //单位不一样，检查字段单位为m2，而参考字段单位为公顷
                {
                    CheckError pError = new CheckError();
                    pError.Rule = this;
                    pError.CheckItemName = base.Item.Name;
                    pError.CheckItemCode = base.Item.CheckItemCode;
                    pError.Classify = enumCheckErrorType.AutoCheck;
                    pError.ErrorDescription = string.Format("基本农田保护图斑(JBNTBHTB)中基本农田面积为{0}，土地利用主要调控指标表中基本农田面积为{1}，前者小于后者，不符合要求", srcValue,refValue * 10000.0);
                    pError.ExtentValue = "不合格";
                    pError.LayerName = this.SrcCheckField.CheckClassName;
                    this.results.Add(pError);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// This rule supplies no custom control.
        /// </summary>
        public override object CheckControl(CheckItem rulebase, bool isViewCheckResult)
        {
            return null;
        }



    }
}
