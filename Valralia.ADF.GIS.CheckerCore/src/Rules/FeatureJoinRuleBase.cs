/*
 * Base for edge-join rules, which check where features meet at a boundary. It sets the rule
 * category, exposes the layer set to check as a property-grid parameter, and validates that set
 * before execution. Validation fails only when the set is missing or has no line or area layers;
 * point layers are reported as skipped. Execute adds nothing beyond the base rule.
 */
using System;
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 要素接边检查的基类
    /// </summary>
    [System.Serializable()]
    public abstract class FeatureJoinRuleBase : RuleBase
    {
        /// <summary>
        /// 检查图层集合
        /// </summary>
        protected CheckDataset checkFD;
        /// <summary>
        /// 构造函数
        /// </summary>
        public FeatureJoinRuleBase()
        {
            // Sets the category under which these rules are grouped.
            this.category = "接边检查规则";
        }
        #region 执行条件

        /// <summary>
        ///需要进行检查的图层集合
        /// </summary>
        [System.ComponentModel.Description("需要进行检查的图层集合")]
        [System.ComponentModel.DisplayName("检查图层集合")]
        [System.ComponentModel.Category("参数")]
        public CheckDataset CheckDataset
        {
            get { return checkFD; }
            set { checkFD = value; }
        }
        #endregion
        /// <summary>
        /// 检查规则的执行条件
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // Base validation runs first, so this message is logged only when the base parameters
            // are valid.
            if (this.checkFD == null)
            {
                AddLogMessage("未设置检查图层集合！");
                return false;
            }
            int lineOrAreaCount = 0;
            string pointLyrName = "";
            // Every non-point layer type counts toward lineOrAreaCount, and point layer names are
            // joined with commas for the warning below.
            foreach (CheckClass checkLyr in checkFD.CheckClassList)
            {
                if (checkLyr.FeatureLayerType == enumFeatureLayerType.FTPoint)
                {
                    if (pointLyrName == "")
                    {
                        pointLyrName = checkLyr.Name;
                    }
                    else
                    {
                        pointLyrName += "," + checkLyr.Name;
                    }
                }
                else
                {
                    lineOrAreaCount += 1;
                }
            }
            // A set made up only of point layers fails here, because nothing in it could be
            // joined.
            if (lineOrAreaCount == 0)
            {
                AddLogMessage("待检数据集中的图层：" + this.checkFD.ToString() + "均不是线或者面图层，将不会进行检查！");
                return false;
            }
            // For example, with point layers A and C and line layer B, this logs "A,C" as skipped
            // and still returns true, because the count of line or area layers is 1.
            if (pointLyrName != "")
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + pointLyrName + "是点图层，将不会进行检查！");
            }
            return true;
        }
        /// <summary>
        /// 执行要素拓扑检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            return true;
        }
    }
}
