/*
 * Base for graphic checks that work on a single layer, held through the CheckClass property;
 * validation fails with a log message when no layer is set, and Execute adds nothing to the
 * inherited behaviour.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;


namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 图形检查规则基类
    /// </summary>
    [Serializable]
    public abstract class CheckClassRuleBase : RuleBase
    {
        /// <summary>
        /// 需要检查的图层
        /// </summary>
        protected CheckClass checkFC;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CheckClassRuleBase()
        {
            // Places these rules in the graphic-check category, while topology rules use the
            // logical-consistency category.
            category = "图形检查规则";
        }
       
        /// <summary>
        /// 需要进行检查的图层
        /// </summary>
        [Description("需要进行检查的图层")]
        [DisplayName("检查图层")]
        [Category("参数")]
        public CheckClass CheckClass
        {
            get { return checkFC; }
            set { checkFC = value; }
        }

        /// <summary>
        /// 参数校验
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;

            // Once this passes, subclasses can read checkFC without a null test.
            if (checkFC == null)
            {
                AddLogMessage("未设置检查图层！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行检查过程。
        /// </summary>
        /// <returns>返回检查的结果列表。</returns>
        public override bool Execute()
        {
            return base.Execute();
        }
    }
}
