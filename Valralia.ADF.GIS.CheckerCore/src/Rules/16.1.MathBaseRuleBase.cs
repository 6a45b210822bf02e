/*
 * Abstract base for rules in the mathematical-basis category. It sets that category and adds a
 * CheckFCs dataset parameter, which validation requires to be set. Execute adds nothing to the
 * base behaviour.
 */
using System;
using System.ComponentModel;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.Utility;
namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 数学基础规则基本实现
    /// </summary>
    [Serializable]
    public abstract class MathBaseRuleBase : RuleBase
    {
        ///<summary>
        ///检查图层
        ///</summary>
        protected CheckDataset checkFCs = null;


        /// <summary>
        /// 初始化MathBaseRuleBase新实例
        /// </summary>
        public MathBaseRuleBase()
        {
            category = "数学基础规则";
        }

        /// <summary>
        /// 待检查的图层。
        /// </summary>
        [Category("参数")]
        [Description("需要进行检查的图层")]
        [DisplayName("检查图层集合")]
        public CheckDataset CheckFCs
        {
            get { return checkFCs; }
            set { checkFCs = value; }
        }


        /// <summary>
        /// 检查参数合法性。
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            // The base check runs first and a failure there ends validation early. Once this
            // returns true, derived rules can rely on checkFCs being non-null.
            if (checkFCs == null)
            {
                AddLogMessage("未设置检查图层！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 运行检查。
        /// </summary>
        public override bool Execute()
        {
            return base.Execute();
        }

    }
}
