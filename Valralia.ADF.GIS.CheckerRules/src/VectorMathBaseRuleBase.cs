/*
 * Abstract base for the vector spatial-reference rules. It sets their shared category and holds
 * the configured layer dataset, which subclasses read through checkFCs.
 */
using System;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.IocServices.Interface;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF;
using System.Windows.Forms;
using Valralia.ADF.GIS.Utility;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public abstract class VectorMathBaseRuleBase : RuleBase
    {
        /// <summary>
        /// 需要进行数学基础检查的图层集合
        /// </summary>
        protected CheckDataset checkFCs;

        public VectorMathBaseRuleBase()
        {
            category = "空间数据基本检查";
        }

        /// <summary>
        /// 需要进行数学基础检查的图层集合
        /// </summary>
        [System.ComponentModel.Description("需要进行检查的图层")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.DisplayName("检查图层集合")]
        public CheckDataset CheckFCs
        {
            get { return checkFCs; }
            set { checkFCs = value; }
        }

        /// <summary>
        /// Extends the base validation with a check that the layer dataset is set, so a subclass
        /// that validates through this method can read checkFCs without its own null test.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (checkFCs == null)
            {
                AddLogMessage("未设置检查图层！");
                return false;
            }
            return true;
        }

        public override bool Execute()
        {
            return base.Execute();
        }
    }
}
