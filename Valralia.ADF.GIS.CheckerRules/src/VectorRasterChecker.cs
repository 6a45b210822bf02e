/*
 * Prepares an interactive check instead of finding errors in Execute, which only defers to the
 * base rule. CheckControl validates the parameters, gathers the feature classes of SrcDataset that
 * can be opened, and hands them under a single key to a UCVectorRasterChecker. It also handles a
 * re-run by asking the user and clearing earlier errors for this item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.ProcessMonitor;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerRules.UI.Report;
using Valralia.ADF.MIS.Utility.Definition;
using Valralia.ADF.GIS.Utility.Helper;
using Valralia.ADF.GIS.CheckerRules.UI;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.GIS.CheckerRules.UI.Checker;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 栅格矢量一致性检查
    /// </summary>
    [Serializable]
    public class VectorRasterChecker : RuleBase
    {
        /// <summary>
        /// Backs SrcDataset; its CheckClassList supplies the feature classes handed to the control.
        /// </summary>
        private CheckDataset _srcDataset;

        public VectorRasterChecker()
        {
            this.name = "VectorRasterChecker";
            this.aliasName = "栅格矢量一致性检查 ";
            this.helpString = "栅格矢量一致性检查 ";
            this.Category = "图数一致性检查";
        }

        #region 属性

        /// <summary>
        /// 检查图层
        /// </summary>
        [Category("参数")]
        [DisplayName("检查图层")]
        [Description("检查图层")]
        public CheckDataset SrcDataset
        {
            get
            {
                return _srcDataset;
            }
            set
            {
                _srcDataset = value;
            }
        }
        #endregion

        #region 检查大类方法
         /// <summary>
        /// 检查大类方法
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            try
            {
                if (!base.CheckParaValid())
                {
                    return false;
                }
                // A null dataset, a null list and an empty list all fail, reported with a message
                // dialog rather than a log entry.
                if (_srcDataset == null || _srcDataset.CheckClassList == null ||　　_srcDataset.CheckClassList.Count == 0)
                {
                    DevMessageUtil.ShowMessageDialog("未设置参考图层");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The exception is both logged and recorded as a rule message, and validation
                // fails.
                LogHelper.Error.Append(ex);
                this.AddLogMessage(ex.Message);
                return false;
            }
            
            return true;
        }

        public override bool Execute()
        {
            return base.Execute();
        }

        /// <summary>
        /// Returns the configured control, or null when validation fails or anything throws.
        /// CheckParaValid runs again here, so a missing dataset shows its dialog from this path
        /// too.
        /// </summary>
        public override object CheckControl(CheckerCore.CheckItem rulebase, bool isViewCheckResult)
        {
            try
            {
                if (!this.CheckParaValid())
                {
                    return null;
                }
                UCVectorRasterChecker uc = new UCVectorRasterChecker();

                Dictionary<string, List<IFeatureClass>> dicData = new Dictionary<string, List<IFeatureClass>>();
                List<IFeatureClass> lstClss = new List<IFeatureClass>();

                foreach (CheckClass cc in _srcDataset.CheckClassList)
                {
                    // Classes whose source cannot be opened are left out, so the list may end up
                    // empty.
                    IFeatureClass fc = cc.GetSourceFeatureClass();
                    if (fc != null)
                    {
                        lstClss.Add(fc);
                    }                 
                }

                // Every class goes under one fixed key, so the control receives a single group.
                dicData.Add("基本农田分布图", lstClss);

                uc.ChkDtList = dicData;
                // The user is asked only when running rather than viewing results and the current
                // task was already checked interactively. Yes marks the control for a re-check and
                // clears this item's earlier errors; No leaves IsReCheck untouched and keeps them.
                if (!isViewCheckResult && ApplicationUtility.CurrentRuntime.CurrentTask.HasInteropChecked)
                {
                    if (DevMessageUtil.ShowMsgYesNo("已经执行过交互检查，是否重新执行？").Equals(System.Windows.Forms.DialogResult.Yes))
                    {
                        uc.IsReCheck = true;
                        this.ClearErrorInfo(this.Item.CheckItemCode);
                    }
                }

                return uc;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                this.AddLogMessage(ex.Message);
                return null;
            }
        }
        #endregion
    }
}
