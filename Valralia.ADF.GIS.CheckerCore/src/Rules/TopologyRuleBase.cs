/*
 * Base for topology-based checks. It holds the tolerance, topology name and topology dataset name
 * that subclasses share, and supplies the first execution stage: after the inherited steps
 * succeed, CreateTopoDataset has a TaskDataProvider for the current task initialize its topology
 * workspace and stores the returned dataset name on the task. The dataset name is resolved lazily
 * from the task, with a fixed fallback. DeleteTopoDataset removes the temporary dataset and two
 * helper point classes from the topology workspace. The layer-name mapping methods are virtual so
 * single rules can rename layers inside the topology.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 拓扑规则基类
    /// </summary>
    [Serializable]
    public abstract class TopologyRuleBase : RuleBase
    {
        /// <summary>
        /// 拓扑名称
        /// </summary>
        private string topologyName;

        /// <summary>
        /// 拓扑数据集名称
        /// </summary>
        private string topologyDatasetName;

        /// <summary>
        /// 拓扑容限
        /// </summary>
        protected double topologyTolerance = 0.01;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TopologyRuleBase()
        {
            //规则分类
            category = "逻辑一致性检查";
            // Subclass constructors run after this one and overwrite Name and AliasName with their
            // own values.
            Name = "TopologyRuleBase";
            AliasName = "拓扑检查规则基类";
        }

        /// <summary>
        /// 创建拓扑的容限
        /// </summary>
        [Category("参数")]
        [DisplayName("拓扑容限:")]
        [Browsable(true)]
        [Description("创建拓扑的容限")]
        [ReadOnly(false)]
        public virtual double TopologyTolerance
        {
            // Subclasses pass this value when creating a topology; it defaults to 0.01 and is
            // shown as editable in the property grid.
            get { return topologyTolerance; }
            set { topologyTolerance = value; }
        }

        /// <summary>
        /// 临时创建的拓扑名称
        /// </summary>
        [Category("扩展属性")]
        [DisplayName("拓扑名称:")]
        [Browsable(false)]
        [Description("拓扑名称")]
        [ReadOnly(true)]
        public virtual string TopologyName
        {
            get { return topologyName; }
            set { topologyName = value; }
        }

        /// <summary>
        /// 临时拓扑数据集名称
        /// </summary>
        [Category("扩展属性")]
        [DisplayName("拓扑数据集名称:")]
        [Browsable(false)]
        [Description("拓扑数据集名称")]
        [ReadOnly(true)]
        public virtual string TopologyDatasetName
        {
            // The name is resolved on first read when null or empty and cached afterwards;
            // assigning null or an empty value makes the next read resolve it again.
            get
            {
                //拓扑图层从任务获取
                if (string.IsNullOrEmpty(topologyDatasetName))
                {
                    topologyDatasetName = GetTopDatasetName();
                }
                return topologyDatasetName; 
            }
            set { topologyDatasetName = value; }
        }

        #region 公共方法

        /// <summary>
        /// 参数校验。
        /// </summary>
        /// <returns>返回参数校验是否成功的标志。</returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行拓扑规则的方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            // Runs only after RuleBase.Execute succeeds; if the topology workspace cannot be
            // prepared, the whole rule stops, including the subclass stages.
            if (!CreateTopoDataset())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据拓扑图层名称获得真正的数据库图层名称:要子类重写
        /// ps：大部分规则拓扑图层名称和真正数据库图层名称都是相同的，这个方法是针对个别图层的，例如：居民地–丰富注记，拓扑图层名称：居民地-2，真正数据库图层名称：居民地
        /// </summary>
        /// <param name="topLayerName"></param>
        /// <returns></returns>
        public virtual string GetOrgLayerName(string topLayerName)
        {
            //默认情况下：拓扑图层名称和数据库图层名称相同，子类可以重写
            string orgLayerName = topLayerName;
            // By default the name is returned unchanged, so each topology layer maps straight to
            // the database layer of the same name.
            return orgLayerName;
        }

        /// <summary>
        /// 获得拓扑图层名称:要子类重写
        /// ps：某些规则子类自定义了一些规则，需要以图层名+特定的后缀(即GetTopLayerExtend获得的字符串)，例如，PointInPolygon需要使用面层：居民地和点层：居民地-3（常规拓扑图层名称）
        /// </summary>
        /// <param name="orgLayerName">原始图层名称</param>
        /// <returns></returns>
        public virtual string GetTopLayerName(string orgLayerName)
        {
            // The suffix from TopologyUtility is appended with no separator, so layer "L" with
            // suffix "S" becomes "LS".
            string orgExtend = TopologyUtility.GetTopLayerExtend();
            string topLayerName = orgLayerName + orgExtend; //某些规则重写此方法：例如地貌里每一个拓扑图层都要加一个-3后缀
            return topLayerName;
        }

        /// <summary>
        /// 获得拓扑数据集名称 系统配置的数据集的名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetTopDatasetName()
        {
            string topDatasetName = string.Empty;
            // When the runtime or its task is missing, or the task holds no dataset name, the
            // fixed name below is used instead.
            if ((ApplicationUtility.CurrentRuntime != null) && (ApplicationUtility.CurrentRuntime.CurrentTask != null))
            {
                topDatasetName = ApplicationUtility.CurrentRuntime.CurrentTask.TopoDatasetName;
            }
            if (string.IsNullOrEmpty(topDatasetName))
            {
                topDatasetName = ("dataset"); //如果从任务中获得不到，取dataset
            }
            return topDatasetName;
        }

        #endregion

        #region 保护方法
        /// <summary>
        /// 检查拓扑数据集:不存在则新建
        /// </summary>
        /// <returns></returns>
        private bool CreateTopoDataset()
        {
            // A missing runtime or task throws inside this block and is logged and returned as
            // failure, like any other exception.
            try
            {
                //临时拓扑数据库
                if (ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace == null)
                {
                    AddLogMessage("打开拓扑数据集失败！");
                    return false;
                }
                //构建数据源
                string strTopoDatasetName = string.Empty;
                CheckTask currentTask = ApplicationUtility.CurrentRuntime.CurrentTask;
                TaskDataProvider provider = new TaskDataProvider(currentTask);
                // InitTopoWorkspace fills strTopoDatasetName by reference; writing it to the task
                // is what lets GetTopDatasetName read it later.
                provider.InitTopoWorkspace(ref strTopoDatasetName);
                ApplicationUtility.CurrentRuntime.CurrentTask.TopoDatasetName = strTopoDatasetName;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 在数据库中删除临时拓扑数据集
        /// </summary>
        /// <returns></returns>
        protected bool DeleteTopoDataset()
        {
            // Any exception, including a missing runtime or task, is logged and reported as false.
            try
            {
                //删除临时数据集:所有的都删除
                IFeatureWorkspace fw = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace as IFeatureWorkspace;
                // Deletes the dataset named "dataset" if it exists; a failed deletion is logged
                // and returns before the point classes are touched.
                if (DataTransferManger.IsExistOfFeatureDataset(fw, "dataset"))
                {
                    if (!DataTransferManger.DeleteFeatureDataset(fw, "dataset"))
                    {
                        AddLogMessage("删除临时数据集失败！");
                        return false;
                    }
                }

                //删除两个非空点图层
                if (DataTransferManger.IsExistOfFeatureClass(fw, "PointOverCheck"))
                {
                    // Each point class is removed only when present; these deletions return
                    // nothing that is checked, so only an exception makes the method fail here.
                    DataTransferManger.DeleteFeatureClass(fw, "PointOverCheck");
                }
                if (DataTransferManger.IsExistOfFeatureClass(fw, "PointOverCheck_1"))
                {
                    DataTransferManger.DeleteFeatureClass(fw, "PointOverCheck_1");
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

     
        #endregion
    }
}
