/*
 * Checks that point features lie inside, or outside, the polygons of several target layers, where
 * a point on a boundary does not count as inside. CheckParaValid makes sure the origin layer is a
 * point layer and tries to open each target layer by name from the current task's workspace,
 * logging those it cannot open. It fails only when none of them open. Execute loops over the
 * target set, runs a PointProperlyInsideArea for each target with the same origin and MustInArea
 * option, and adds up its totals and results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 点要素必须或不能在区要素内
    /// </summary>
    [Serializable]
    public class PointProperlyInsideMiltiArea : RuleBase
    {
        private CheckClass originClass;
        private CheckDataset checkFD;
        /// <summary>
        /// True requires each point to be inside a polygon; false requires it to be outside.
        /// </summary>
        private bool _mustInArea;

        #region 扩展属性
        /// <summary>
        /// 拓扑图层数据集名称
        /// </summary>
        private string topologyDatasetName;
        /// <summary>
        /// The dataset and class list are runtime objects and are not serialized; lstFeatureClass
        /// is rebuilt on each validation.
        /// </summary>
        [NonSerialized]
        protected IFeatureDataset topoFeatureDataset;
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;

        #endregion

        public PointProperlyInsideMiltiArea()
        {
            this.Category = "拓扑检查规则";
            this.AliasName = "点要素必须或不能在多个要素类多边形要素内";
            this.Name = "PointProperlyInsideMiltiArea";
            this.helpString = "点要素必须或不能在多个要素类多边形要素内（在边界上不算）。";
        }

        #region 规则参数
        [Category("参数"),
         DisplayName("源检查图层"),
         Description("需要进行检查的源图层")]
        public virtual CheckClass OriginClass
        {
            get { return originClass; }
            set { originClass = value; }
        }

        [Category("参数"),
         DisplayName("检查目标图层集合"),
         Description("需要进行检查的目标图层集合")]
        public CheckDataset CheckDataset
        {
            get { return checkFD; }
            set { checkFD = value; }
        }

        [Category("参数"),
         DisplayName("检查选项"),
         Description("True：点必须在面内；False：点不能在面内")]
        public bool MustInArea
        {
            get { return _mustInArea; }
            set { _mustInArea = value; }
        }
        #endregion

        #region 扩展属性
        [Category("扩展属性"),
         DisplayName("拓扑数据集名称:"),
         Description("拓扑数据集名称"),
         Browsable(false),
         ReadOnly(true)]
        public virtual string TopologyDatasetName
        {
            get { return this.topologyDatasetName; }
            set { this.topologyDatasetName = value; }
        }
        #endregion

        /// <summary>
        /// 校验拓扑规则参数
        /// </summary>
        /// <returns>bool</returns>
        public override bool CheckParaValid()
        {
            // Base validation runs only when MustInArea is true; with false only the checks below
            // apply.
            if (_mustInArea)
            {
                if (!base.CheckParaValid())
                    return false;
            }

            //拓扑图层必须是点图层
            if (this.OriginClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
            {
                this.AddLogMessage("待检数据集中参加拓扑的源图层：" + this.OriginClass.Name + "不是点图层，无法进行检查！");
                return false;
            }
            if (checkFD == null)
            {
                AddLogMessage("未设置检查图层集合！");
                return false;
            }
            List<CheckClass> checkClassList = checkFD.CheckClassList;
            IFeatureClass tmpFeatureClass = null;
            // Only used to count how many targets could be opened; Execute still runs the whole
            // CheckDataset list, and each per-target rule validates its own target.
            lstFeatureClass = new List<IFeatureClass>();
            for (int m = 0; m < checkClassList.Count; m++)
             {    
                 tmpFeatureClass = this.getCheckFC(this, checkClassList[m],
                     ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace);
                if (tmpFeatureClass == null)
                 {
                     AddLogMessage("待检数据集中参加拓扑的图层:" + checkClassList[m].Name + "不存在或为空，将不会进行检查！");
                 }
                else
                 {
                     lstFeatureClass.Add(tmpFeatureClass);
                 }
            }
            // One openable target is enough; with three targets of which two are missing, two
            // warnings are logged and validation still passes.
            if (lstFeatureClass.Count == 0)
             {
                 AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不存在，将不会进行检查！");
                 return false;
             }

            return true;
        }

        /// <summary>
        /// 规则的执行主程序
        /// </summary>
        /// <returns>bool</returns>
        public override bool Execute()
        {
            base.Execute();
            // Reset so that repeated runs do not keep adding to an earlier total.
            TotalCount = 0;

            // A fresh PointProperlyInsideArea instance is made for every target, so each pass
            // starts with no earlier results.
            PointProperlyInsideArea ruleTemp = new PointProperlyInsideArea();
            foreach (CheckClass checkClass in checkFD.CheckClassList)
            {
                try
                {
                    ruleTemp = new PointProperlyInsideArea();
                    ruleTemp.OriginClass = OriginClass;
                    ruleTemp.DestinationClass = checkClass;
                    ruleTemp.MustInArea = _mustInArea;
                    // A target that fails the single-layer validation is skipped quietly and adds
                    // nothing to the totals.
                    if (!ruleTemp.CheckParaValid())
                        continue;
                    ruleTemp.Execute();
                    TotalCount += ruleTemp.TotalCount;
                    if (ruleTemp.Results.Count > 0)
                        this.results.AddRange(ruleTemp.Results);
                }
                catch (Exception e)
                {
                    // A failing target is logged and the loop goes on with the next one.
                    LogHelper.Error.Append(e);
                }
            }
            return true;
        }

        #region 私 有 方 法
        /// <summary>
        /// 获取检查的要素类
        /// </summary>
        private IFeatureClass getCheckFC(IRule pRule, CheckClass checkClass, IWorkspace targetTopoWkspace)
        {
            string name = checkClass.Name;

            // If the workspace is not a feature workspace, the cast gives null and the call below
            // throws inside the try, so the method returns null.
            IFeatureWorkspace pFeaWS = targetTopoWkspace as IFeatureWorkspace;
            try
            {
                // Opening a class that does not exist throws, which is caught here and returned as
                // null, so the caller sees it as missing.
                IFeatureClass featureClass = pFeaWS.OpenFeatureClass(name);

                return featureClass;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return null;
            }
            
        }
        #endregion
    }
}
