/*
 * Abstract base for rules whose input is a check dataset. The dataset sits in a protected field
 * that is exposed as a property-grid parameter. Validation extends the base check so that a
 * missing dataset is logged and rejected. Execute only forwards to the base, so subclasses add
 * their own work after calling it.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 以待检数据集为输入的规则基类
    /// </summary>
    [Serializable]
    public abstract class CheckDatasetRuleBase : RuleBase
    {
        /// <summary>
        /// 待检数据集
        /// </summary>
        protected CheckDataset checkFD;

        /// <summary>
        /// 缺省构造函数
        /// </summary>
        public CheckDatasetRuleBase()
        {
            // Subclass constructors run after this one, so they keep this category unless they
            // assign their own.
            category = "图形检查规则";
        }

        /// <summary>
        /// 获取或设置检查图层集合
        /// </summary>
        [Description("需要进行检查的图层集合"), DisplayName("检查图层集合"), Category("参数")]
        public CheckDataset CheckDataset
        {
            get { return checkFD; }
            set { checkFD = value; }
        }

        /// <summary>
        /// 检查参数合法性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (checkFD == null)
            {
                AddLogMessage("未设置检查图层集合！");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 执行检查的方法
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
