/*
 * Base for rules checked through a geodatabase topology built in a temporary workspace. After the
 * generic rule checks, CheckParaValid deletes any leftover feature dataset named "dataset". It
 * then has TaskDataProvider initialise the topology workspace and stores the dataset name that
 * provider reports on the current task. TopologyDatasetName later reads that name lazily, falling
 * back to "dataset". The class also offers helpers that map layer names to and from their topology
 * copies using a suffix from TopologyUtility, and DeleteTopoDataset for clearing the temporary
 * data after a run.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public abstract class TopologyRuleBase : RuleBase
    {
        /// <summary>
        /// The default tolerance, which derived classes pass to TopologyHelper.CreateTopology when
        /// they create the topology.
        /// </summary>
        protected double topologyTolerance = 0.01;//create topo's tolerance
        private string topologyName;
        private string topologyDatasetName;

        #region	构造函数	...

        public TopologyRuleBase()
        {
            this.category = "空间图形数据检查";
            this.Name = "TopologyRuleBase";
            this.AliasName = "拓扑检查规则基类";
        }

        #endregion

        #region	属性	....

        [CategoryAttribute("参数"),
         DescriptionAttribute("创建拓扑的容限"),
         DisplayName("拓扑容限:"),
         ReadOnly(false), Browsable(true)]
        public virtual double TopologyTolerance
        {
            get { return topologyTolerance; }
            set { topologyTolerance = value; }
        }

        [DisplayName("拓扑名称:"),
         ReadOnly(true),
          CategoryAttribute("扩展属性"),
          Browsable(false),System.ComponentModel.Description ("拓扑名称")]
        public virtual string TopologyName
        {
            get { return topologyName; }
            set { topologyName = value; }
        }

        [ReadOnly(true),
         DisplayName("拓扑数据集名称:"),
         CategoryAttribute("扩展属性"),
         Browsable(false), System.ComponentModel.Description("拓扑数据集名称")]
        public virtual string TopologyDatasetName
        {
            get
            {
                // The name is cached on first read. A later change to the task's TopoDatasetName
                // is not seen unless this property is set again or was still empty.
                if (string.IsNullOrEmpty(this.topologyDatasetName))
                {
                    this.topologyDatasetName = GetTopDatasetName();
                }
                return this.topologyDatasetName;
            }
            set { this.topologyDatasetName = value; }
        }

        #endregion

        #region	公共方法	...
        /// <summary>
        /// 检查当前规则参数是否可用
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            // Runs only after the generic checks pass, so a rejected rule leaves the temporary
            // workspace untouched.
            if (!CreateTopoDataset())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            return base.Execute();
        }
        /// <summary>
        /// 自动生成拓扑层名称(原有图层名称+扩展名)
        /// </summary>
        /// <param name="topLayerName"></param>
        /// <returns></returns>
        public virtual string GetOrgLayerName(string topLayerName)
        {
            string strExtend = TopologyUtility.GetTopLayerExtend();
            // Cuts at the last occurrence of the suffix. For example, with suffix S, "JBNTS" gives
            // "JBNT". If the suffix is absent, LastIndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException.
            int iEndIndex = topLayerName.LastIndexOf(strExtend);
            string layerName = topLayerName.Substring(0, iEndIndex);
            return layerName;
        }
        /// <summary>
        /// 获得原始图层与拓扑数据库图层的一致性名称,将原始图层名称加入拓扑扩展名作为拓扑数据库中的名称
        /// </summary>
        /// <param name="orgLayerName"></param>
        /// <returns></returns>
        public virtual string GetTopLayerName(string orgLayerName)
        {
            string extend = TopologyUtility.GetTopLayerExtend();
            // The inverse of GetOrgLayerName: for example, "JBNT" with suffix S gives "JBNTS".
            string topLayerName = orgLayerName + extend;
            return topLayerName;
        }
        /// <summary>
        /// 获取拓扑数据集的名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetTopDatasetName()
        {
            string topoDatasetName = string.Empty;
            // A missing runtime or task is tolerated here and leads to the "dataset" fallback.
            if (ApplicationUtility.CurrentRuntime != null && ApplicationUtility.CurrentRuntime.CurrentTask != null)
            {
                topoDatasetName = ApplicationUtility.CurrentRuntime.CurrentTask.TopoDatasetName;
            }
            if (string.IsNullOrEmpty(topoDatasetName))
            {
                topoDatasetName = "dataset";
            }
            return topoDatasetName;
        }
        #endregion

        #region	私有方法	...
        /// <summary>
        /// 打开拓扑数据集所在的工作空间获取指定数据集(如果存在，直接打开，否则创建)
        /// </summary>
        /// <returns></returns>
        private bool CreateTopoDataset()
        {
            try
            {
                if (ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp == null)
                {
                    AddLogMessage("打开拓扑数据集失败！");
                    return false;
                }
                // The result of the deletion is not checked, so initialisation proceeds even if
                // the old dataset could not be removed.
                DeleteTopoDataset();//首先要删除已经存在的数据集(避免数据集字段主键等发生变化)

                string topoDatasetName = string.Empty;
                var pTask = ApplicationUtility.CurrentRuntime.CurrentTask;
                TaskDataProvider pProvider = new TaskDataProvider(pTask);
                // InitTopoWorkspace fills topoDatasetName through ref. Storing it on the task
                // makes it the value later read by GetTopDatasetName.
                pProvider.InitTopoWorkspace(ref topoDatasetName);//导入原始数据集
                ApplicationUtility.CurrentRuntime.CurrentTask.TopoDatasetName = topoDatasetName;
            }
            catch (Exception err)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(err);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 删除要素数据集
        /// </summary>
        /// <returns></returns>
        protected bool DeleteTopoDataset()
        {
            try
            {
                IFeatureWorkspace featureWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp as IFeatureWorkspace;
                // Only a dataset named exactly "dataset" is looked for. When it does not exist,
                // the method counts as succeeding.
                if (DataTransferManger.IsExistOfFeatureDataset(featureWorkspace, "dataset"))
                {
                    /*删掉“拓扑空间”工作空间中的“dataset”数据集：
                     * 因“任务”没有属性标明临时数据集名字，删掉时仅用“dataset”,如果今后任务增加该属性，且可用于此处，
                     * 则应替代。
                     * 该数据集逐次出现时，删除后重建，pName仍为“dataset"
                     */
                    bool bDeleted = DataTransferManger.DeleteFeatureDataset(featureWorkspace, "dataset");
                    if (!bDeleted)
                    {
                        AddLogMessage("删除临时数据集失败！");
                        return false;
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception, including a null current task, is logged and returns false.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(err);
                return false;
            }
            return true;
        }
        #endregion
    }
}
