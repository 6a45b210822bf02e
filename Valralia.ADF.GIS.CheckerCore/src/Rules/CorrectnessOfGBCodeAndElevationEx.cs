/*
 * Checks contour lines by their GB code. A feature whose code matches the intermediate-curve code
 * must have an elevation that is a multiple of the contour interval. A feature whose code matches
 * the index-curve code must have a multiple of five intervals, or four when the interval is 2.5.
 * CheckParaValid resolves the configured fields to their classes and opens the feature classes.
 * Execute then calls CheckFeatureClass, which settles the interval, scans the filtered features
 * and passes each one to CheckFeatureValue. The interval is kept in the contourInterval field,
 * which is written during the scan and read per feature. getElevDist, Sort and computerElevDist
 * estimate an interval as the most common gap between sorted distinct positive elevations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using System.Runtime.InteropServices;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// The feature class handles are marked NonSerialized, so a deserialized rule holds null
    /// handles until CheckParaValid opens the classes again.
    /// </summary>
    [Serializable]
    public class CorrectnessOfGBCodeAndElevationEx : RuleBase
    {
        /// <summary>
        /// Both fields must belong to the same layer; CheckParaValid rejects them if their class
        /// names differ, ignoring case.
        /// </summary>
        protected CheckField elevationField = null;
        protected CheckField gbField = null;
        protected string gbValueSCurve;
        protected string gbValueJCurve;
        /// <summary>
        /// Overwritten by CheckFeatureClass on every run, so a value set through the property does
        /// not survive a check.
        /// </summary>
        protected double contourInterval;

        protected CheckClass eleClass;
        protected CheckClass gbClass;

        /// <summary>
        /// Opened by CheckParaValid; Execute reads eleFeatureClass from here and never opens it
        /// itself.
        /// </summary>
        [NonSerialized]
        private IFeatureClass eleFeatureClass;
        [NonSerialized]
        private IFeatureClass gbFeatureClass;

        /// <summary>
        /// 等高线赋值规则
        /// </summary>
        public CorrectnessOfGBCodeAndElevationEx()
            : base()
        {
            this.category = "图形检查规则";
            this.name = "CorrectnessOfGBCodeAndElevationEx";
            this.aliasName = "等高线赋值检查(等高距自动获取)";
            this.helpString = "利用等高线GB码检查高程值的正确性。";

        }


        [Description("请选择等高线图层中的高程值字段")]
        [DisplayName("待检查等高线图层中的高程值字段")]
        [Category("参数")]
        public CheckField ElevationField
        {
            get { return this.elevationField; }
            set { this.elevationField = value; }
        }

        [Description("请选择等高线图层中的GB码字段")]
        [DisplayName("参照检查的等高线图层中的GB码字段")]
        [Category("参数")]
        public CheckField GBField
        {
            get { return this.gbField; }
            set { this.gbField = value; }
        }

        [Description("请设置等高线图层中的首曲线GB码")]
        [DisplayName("参照检查的等高线图层中的首曲线GB码")]
        [Category("参数")]
        public string GBValueSCurve
        {
            get { return this.gbValueSCurve; }
            set { this.gbValueSCurve = value; }
        }

        [Description("请设置等高线图层中的计曲线GB码")]
        [DisplayName("参照检查的等高线图层中的计曲线GB码")]
        [Category("参数")]
        public string GBValueJCurve
        {
            get { return this.gbValueJCurve; }
            set { this.gbValueJCurve = value; }
        }

        /// <summary>
        /// Hidden from the property grid because the check fills the interval in itself.
        /// </summary>
        [Description("请设置等高线图层的等高距")]
        [DisplayName("参照检查的等高线图层的等高距")]
        [Browsable(false)]
        [Category("参数")]
        public double ContourInterval
        {
            get { return this.contourInterval; }
            set { this.contourInterval = value; }
        }

        /// <summary>
        /// Fails at the first missing or unusable setting, logs why, and leaves the handles opened
        /// up to that point in their fields.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (this.elevationField == null)
            {
                AddLogMessage(string.Format("未设置待检查的高程线图层中的高程值字段！"));
                return false;
            }
            this.eleClass = this.elevationField.CheckClass;
            if (this.eleClass == null)
            {
                AddLogMessage(string.Format("未设置待检查的高程线图层！"));
                return false;
            }

            this.eleFeatureClass = this.eleClass.GetSourceFeatureClass();
            if (this.eleFeatureClass == null)
            {
                AddLogMessage(string.Format("打开待检查的高程点图层：{0}失败！", this.eleClass.Name));
                return false;
            }

            if (this.gbField == null)
            {
                AddLogMessage(string.Format("未设置参照检查的等高线图层中的GB码字段！"));
                return false;
            }
            this.gbClass = this.gbField.CheckClass;
            if (this.gbClass == null)
            {
                AddLogMessage(string.Format("未设置参照检查的等高线图层！"));
                return false;
            }

            this.gbFeatureClass = this.gbClass.GetSourceFeatureClass();
            if (this.gbFeatureClass == null)
            {
                AddLogMessage(string.Format("打开参照的等高线图层：{0}失败！", this.gbClass.Name));
                return false;
            }

            // The comparison is case-insensitive, so "Terl" and "TERL" count as the same layer.
            if (this.eleClass.Name.ToUpper() != this.gbClass.Name.ToUpper())
            {
                AddLogMessage(string.Format("高程值字段：{0}与GB码字段{1} 在不同图层！", this.eleClass.Name, this.gbClass.Name));
                return false;
            }
            // The two GB codes are compared as exact strings in CheckFeatureValue, so they must be
            // written as they are stored in the field.
            if (string.IsNullOrEmpty(this.gbValueSCurve))
            {
                AddLogMessage("未设置首曲线GB码！");
                return false;
            }
            if (string.IsNullOrEmpty(this.gbValueJCurve))
            {
                AddLogMessage("未设置计曲线GB码！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行规则
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            // Errors from earlier runs are kept; new ones are appended to the same list.
            if (this.results == null)
            {
                this.results = new List<CheckError>();
            }

            try
            {
                // A failed scan is only logged. Execute still returns true, and only an exception
                // makes it return false.
                if (!this.CheckFeatureClass(this.eleFeatureClass))
                {
                    AddLogMessage("待检查等高线图层:" + ((IDataset)this.eleFeatureClass).Name + "检查出错！");
                }
                return true;
            }
            catch (Exception ex)
            {
                AddLogMessage("检查出现异常！信息：" + ex.Message);
                return false;
            }
        }

        private bool CheckFeatureClass(IFeatureClass featClass)
        {
            try
            {
                int featCount = 0;
                int validCount = 0;
                ProgressEventArgs args = new ProgressEventArgs();

                //查找条件
                IQueryFilter pQueryFilter = new QueryFilterClass();
                // A blank or whitespace-only where clause becomes null, so every feature in the
                // class is counted and scanned.
                string strWhereClause = base.GetWhereClause(this, this.ElevationField.CheckClass.Name);
                if (strWhereClause.Trim() == "")
                {
                    pQueryFilter.WhereClause = null;
                }
                else
                {
                    pQueryFilter.WhereClause = strWhereClause;
                }
                // The count uses the same filter as the cursor below, so the progress maximum
                // matches the number of features visited.
                featCount = featClass.FeatureCount(pQueryFilter);
                args.Count = featCount;
                this.TotalCount += featCount;

                IDataset dataset = featClass as IDataset;
                // The workspace path without its extension is the key into the interval table; for
                // example, "D:\data\H50.gdb" gives the key "H50".
                string fileName = System.IO.Path.GetFileNameWithoutExtension(dataset.Workspace.PathName);

                // A table entry takes priority over computing the interval from the data.
                // TryGetValue writes straight into the contourInterval field.
                Dictionary<string, double> elevateDic = CommonUtility.GetElvateDist();
                if (elevateDic.ContainsKey(fileName))
                {
                    elevateDic.TryGetValue(fileName, out contourInterval);
                }
                else
                {
                    // The computed interval also lands in contourInterval by ref. If it cannot be
                    // computed, no feature is checked.
                    if (!Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.GetElevDist(featClass, elevationField.Name, ref contourInterval))
                    {
                        string strLog = string.Format("自动计算图层{0}的等高距失败!", featClass.AliasName);
                        AddLogMessage(strLog);
                        return false;
                    }
                }

                // Both indexes are looked up in the checked class, which CheckParaValid ensured is
                // the same layer as the GB field's class.
                int idxFieldEle = featClass.Fields.FindField(this.elevationField.Name);
                int idxFieldGB = featClass.Fields.FindField(this.gbField.Name);

                IFeatureCursor pFeatureCursor = featClass.Search(pQueryFilter, false);
                IFeature pFeature = pFeatureCursor.NextFeature();
                string layref = ((IDataset)featClass).Name;
                string gbValue = "";
                double eleValue = 0;
                while (pFeature != null)
                {
                    validCount++;
                    gbValue = pFeature.get_Value(idxFieldGB).ToString();
                    object eleObj = pFeature.get_Value(idxFieldEle);
                    // A null, DBNull or blank elevation becomes 0, which CheckFeatureValue always
                    // reports as an error.
                    eleValue = (eleObj == null || Convert.IsDBNull(eleObj) || eleObj.ToString().Trim() == "") ? 0 : Convert.ToDouble(eleObj);

                    string desc = string.Empty;
                    // A true result means the feature is wrong, and desc then holds the message.
                    if (CheckFeatureValue(gbValue, eleValue, ref desc))
                    {
                        CheckError error = new CheckError();
                        error.Rule = this;
                        error.ErrorFeatureOID = pFeature.OID;
                        error.ErrorOldOID = pFeature.OID;
                        // Tag and ExtendedAttribute both hold the feature object itself, not a
                        // copy of its values.
                        error.Tag = pFeature;
                        error.ExtendedAttribute = pFeature;
                        error.LayerName = layref;
                        error.ErrorDescription = desc;
                        results.Add(error);
                    }
                    // Progress is raised once per feature, whether or not an error was found.
                    args.CurrentValue = validCount;
                    InvokeProgress(args);

                    pFeature = pFeatureCursor.NextFeature();
                }

                if (Marshal.IsComObject(pFeatureCursor)) Marshal.ReleaseComObject(pFeatureCursor);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }


        /// <summary>
        /// 检查等高线要素的高程值的正确性
        /// </summary>
        /// <param name="gbValue">指定等高线的GB码</param>
        /// <param name="eleValue">指定等高线的高程值</param>
        /// <param name="errorDesc">错误描述</param>
        /// <returns>true 有错误，false 没有错误</returns>
        private bool CheckFeatureValue(string gbValue, double eleValue, ref string errorDesc)
        {
            // Any exception inside the check counts as "no error", so a feature that throws is
            // silently passed.
            try
            {
                bool hasError = false;
                double tempEleValue = 0;
                // A zero elevation is rejected before the GB code is looked at.
                if (eleValue == 0)
                {
                    errorDesc = "等高线高程值错误！高程值为：0";
                    return true;
                }
                // This is the index-curve multiplier. With an interval of 5, index curves need
                // multiples of 25; with 2.5 they need multiples of 10.
                int gbValue5;
                if(this.contourInterval==2.5)
                {
                    gbValue5=4;
                }
                else
                {
                    gbValue5=5;
                }
                // With an interval of 5, an intermediate curve at 1235 gives 1235 % 5 = 0, which
                // passes. The same height as an index curve gives 1235 % 25 = 10, which fails.
                if (gbValue == gbValueSCurve)
                {
                    tempEleValue = eleValue % contourInterval;
                }
                else if (gbValue == this.GBValueJCurve)
                {
                    tempEleValue = eleValue % (contourInterval * gbValue5);
                }
                else
                {
                    // tempEleValue stays 0 in this branch, so this message is not overwritten by
                    // the elevation check below.
                    errorDesc = "高程值不符合GB码表示的高程值，该国标码即不是首曲线GB码也不是计曲线GB码，错误GB码为：" + gbValue.ToString();
                    hasError = true;
                }
                // The test is exact, with no tolerance. Any nonzero remainder, however small, is
                // reported.
                double value = tempEleValue;
                if (0 != value)
                {
                    errorDesc = "等高线高程值错误！高程值为：" + Math.Round(eleValue, 2);
                    hasError = true;
                }
                return hasError;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 自动获取等高距
        /// </summary>
        /// <param name="terlFeatClass"></param>
        /// <param name="elevlation"></param>
        /// <returns></returns>
        private bool getElevDist(IFeatureClass terlFeatClass, ref double elevlation)
        {
            try
            {
                // Scans every feature without a filter, so the estimate ignores the rule's where
                // clause.
                IFeatureCursor terlCursor = terlFeatClass.Search(null, false);
                int iele = terlFeatClass.Fields.FindField(elevationField.Name);
                List<double> eleList = new List<double>();
                IFeature terlFeature = terlCursor.NextFeature();
                while (null != terlFeature)
                {
                    double ele = Convert.ToDouble(terlFeature.get_Value(iele));
                    // Zero, negative and repeated elevations are skipped, so the list holds
                    // distinct positive heights only.
                    if (ele > 0 && eleList.Contains(ele) == false)
                    {
                        eleList.Add(ele);
                    }
                    terlFeature = terlCursor.NextFeature();
                }
                // computerElevDist needs ascending order, because it takes differences of
                // neighbours.
                Sort(ref eleList);
                elevlation = computerElevDist(eleList);
                // The cursor is released only after a successful scan. Any exception returns false
                // and leaves elevlation unchanged.
                if (System.Runtime.InteropServices.Marshal.IsComObject(terlCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(terlCursor);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// An ascending bubble sort. The exchange flag is true after a pass with no swap, which
        /// ends the outer loop early.
        /// </summary>
        private void Sort(ref List<double> sortList)
        {
            int i, j;
            double temp;
            bool exchange = false;
            // The non-short-circuit & still evaluates both operands. The loop runs while passes
            // remain and the last pass swapped something.
            for (j = 1; j < sortList.Count & !exchange; j++)
            {
                exchange = true;
                for (i = 0; i < sortList.Count - j; i++)
                {
                    if (sortList[i] > sortList[i + 1])
                    {
                        exchange = false;
                        temp = sortList[i];
                        sortList[i] = sortList[i + 1];
                        sortList[i + 1] = temp;
                    }
                }
            }
        }

        private double computerElevDist(List<double> elevValues)
        {
            // elevDistList keeps every gap, with repeats, for counting; elevDist keeps each
            // distinct gap once, in the order it first appears.
            List<double> elevDistList = new List<double>();
            List<double> elevDist = new List<double>();
            for (int i = 0; i < elevValues.Count; i++)
            {
                // Only neighbouring pairs are compared; for example, heights 100, 105, 110, 120
                // give the gaps 5, 5 and 10.
                if ((i + 1) < elevValues.Count)
                {
                    double dist = elevValues[i + 1] - elevValues[i];
                    if (dist > 0)
                    {
                        elevDistList.Add(dist);
                        if (elevDist.Contains(dist) == false)
                        {
                            elevDist.Add(dist);
                        }
                    }
                }
            }

            // A single distinct gap is returned at once. An empty or one-element input gives no
            // gaps and ends with 0.
            if (elevDist.Count == 1)
            {
                return elevDist[0];
            }

            // The strict > keeps the first gap seen among equal counts. In the example, 5 occurs
            // twice and 10 once, so 5 is returned.
            int maxCount = 0;
            double mostFrequentDist = 0;
            for (int i = 0; i < elevDist.Count; i++)
            {
                if (getCount(elevDistList, elevDist[i]) > maxCount)
                {
                    maxCount = getCount(elevDistList, elevDist[i]);
                    mostFrequentDist = elevDist[i];
                }
            }
            return mostFrequentDist;
        }

        /// <summary>
        /// Counts exact matches, so gaps that differ only by floating-point rounding are counted as
        /// different values.
        /// </summary>
        private int getCount(List<double> elevDistList, double mathValue)
        {
            int count = 0;
            for (int i = 0; i < elevDistList.Count; i++)
            {
                if (elevDistList[i] == mathValue)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
