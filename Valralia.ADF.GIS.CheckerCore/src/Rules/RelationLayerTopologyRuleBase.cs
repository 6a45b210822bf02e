/*
 * Base for topology checks that relate an origin layer to a destination layer. Execution is staged
 * across the inheritance chain: TopologyRuleBase.Execute prepares the task's topology workspace,
 * then ValidateTopoDataset opens the topology feature dataset and copies both layers into it,
 * recording the copied feature count as TotalCount. Subclasses then call BuildTopology, which
 * commits any open edit session, creates a topology named for this rule, adds both copied feature
 * classes and one rule of type topologyRuleType, and validates it. The opened dataset and created
 * topology live in non-serialized fields between these calls, so BuildTopology needs a prior
 * successful Execute on the same instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using System.Xml.Serialization;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 关于两个要素拓扑规则的基类
    /// </summary>
    [Serializable]
    public abstract class RelationLayerTopologyRuleBase : TopologyRuleBase
    {
        /// <summary>
        /// 源图层
        /// </summary>
        protected CheckClass originClass;

        /// <summary>
        /// 参照图层
        /// </summary>
        protected CheckClass destinationClass;

        /// <summary>
        /// 待检数据源所有要素类集合
        /// </summary>
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;

        /// <summary>
        /// 拓扑规则类型
        /// </summary>
        [NonSerialized]
        protected esriTopologyRuleType topologyRuleType;

        /// <summary>
        /// 当前拓扑指针，拓扑检查完毕后需要删除
        /// </summary>
        [NonSerialized]
        protected ITopology currentTopology;

        /// <summary>
        /// 临时拓扑数据集
        /// </summary>
        [NonSerialized]
        private IFeatureDataset topoFeatureDataset;

        /// <summary>
        /// 临时拓扑数据库
        /// </summary>
        [NonSerialized]
        private IFeatureWorkspace pFeatureWorkspace;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public RelationLayerTopologyRuleBase()
            : base()
        {
            Name = "RelationLayerTopologyRuleBase";
            AliasName = "两图层关系拓扑检查规则基类";
        }

        /// <summary>
        /// 源检查图层
        /// </summary>
        [Description("需要进行检查的源图层")]
        [DisplayName("源检查图层")]
        [Category("参数")]
        public virtual CheckClass OriginClass
        {
            get { return originClass; }
            set { originClass = value; }
        }

        /// <summary>
        /// 参照检查图层
        /// </summary>
        [Description("需要进行检查的参照图层")]
        [DisplayName("参照检查图层")]
        [Category("参数")]
        public virtual CheckClass DestinationClass
        {
            get { return destinationClass; }
            set { destinationClass = value; }
        }

        #region 公共方法
        /// <summary>
        /// 参数校验
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // After base validation both CheckClass objects are dereferenced, so they must be
            // assigned before this runs; each must resolve to a source feature class, and the
            // first layer that does not is logged by name and ends validation.
            if (!base.CheckParaValid())
                return false;

            //源图层
            if (originClass.GetSourceFeatureClass() == null)
            {
                AddLogMessage("待检数据集中参加拓扑的源图层：" + originClass.Name + "不存在或为空，无法进行检查！");
                return false;
            }

            //参照图层
            if (destinationClass.GetSourceFeatureClass() == null)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + destinationClass.Name + "不存在或为空，无法进行检查！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行检查方法:
        /// </summary>
        /// <returns>返回检查的结果列表。</returns>
        public override bool Execute()
        {
            // The inherited stage makes the topology workspace ready; the dataset can only be
            // opened and filled once that succeeds.
            if (!base.Execute())
                return false;

            //是否成功拷贝数据到拓扑数据集
            if (!ValidateTopoDataset())
                return false;

            return true;
        }


        #endregion
       
        #region 保护方法
        /// <summary>
        /// 将相关图层拷贝到拓扑库
        /// </summary>
        /// <returns></returns>
        private bool InitTopologyData()
        {
            bool bRes = false;
            try
            {
                //拷贝数据
                TopologyDataProvider dataProvider = new TopologyDataProvider();
                // The origin layer is listed first and the destination second, and both are copied
                // in one CopyData call together with this rule's WhereClauses.
                List<CheckClass> classList = new List<CheckClass>();
                classList.Add(originClass);
                classList.Add(destinationClass);
                dataProvider.CheckClassList = classList;
                // Data is read from the current check object's data source workspace and written
                // into the task's topology workspace, inside the dataset named by
                // TopologyDatasetName.
                dataProvider.SourceWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;
                dataProvider.TargetWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                dataProvider.TargetFeatureDatasetName = TopologyDatasetName; 
                dataProvider.WhereClauses = this.WhereClauses; 
                int nTotalCount = 0; 
                // CopyData reports the copied feature count through nTotalCount, which becomes the
                // rule's TotalCount; the count is stored even when CopyData returns false.
                bRes = dataProvider.CopyData(this,ref nTotalCount);
                //数据转移时统计了总数
                TotalCount = nTotalCount;
            }
            catch (Exception e)
            {
                // An exception during copying is logged and reported as a failed copy instead of
                // being propagated.
                LogHelper.Error.Append(e);
                bRes = false;
            }
            return bRes;
        }

        /// <summary>
        /// 如果编辑状态里有数据，提交编辑
        /// </summary>
        private void StopEdit(IFeatureDataset featureDataset)
        {
            // Pending edits in the topology workspace are saved before a topology is created in
            // the dataset; when no edit session is active nothing is done.
            IWorkspaceEdit workspaceEdit = featureDataset.Workspace as IWorkspaceEdit;
            if (workspaceEdit.IsBeingEdited())
            {
                workspaceEdit.StopEditOperation();
                workspaceEdit.StopEditing(true);
            }
        }

        /// <summary>
        /// 创建指定数据库中指定名称的拓扑结构
        /// </summary>
        /// <param name="featureDataset"></param>
        /// <param name="strTopoName"></param>
        /// <param name="topology"></param>
        /// <returns></returns>
        private bool CreateTopology(IFeatureDataset featureDataset, string strTopoName, ref ITopology topology)
        {
            TopologyHelper pTopologyHelper = new TopologyHelper();
            // The topology is created with topologyTolerance, 0.01 unless changed through
            // TopologyTolerance.
            topology = pTopologyHelper.CreateTopology(featureDataset, strTopoName, topologyTolerance);
            if (topology == null)
            {
                AddLogMessage("创建拓扑失败");
                return false;
            }

            //向Topology中添加要素类，并不能保证一定能添加成功；
            IFeatureClass originFeatureClass = originClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
            IFeatureClass destinationFeatureClass = destinationClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
            pTopologyHelper.AddTopoLayer(originFeatureClass, topology);
            pTopologyHelper.AddTopoLayer(destinationFeatureClass, topology);

            //现在规则都加上
            if (!pTopologyHelper.AddTopoRule(topology, originFeatureClass, destinationFeatureClass, topologyRuleType, originClass.SubTypes.SelSubtype, destinationClass.SubTypes.SelSubtype))
            {
                // Adding the rule, limited to the selected subtype of each layer, failed; the rule
                // type name is logged.
                AddLogMessage("添加拓扑规则:" + topologyRuleType.ToString() + "出错");
                return false;
            }

            // A null result from ValidateTopology counts as failure, while currentTopology still
            // holds the created topology through the ref parameter.
            if (pTopologyHelper.ValidateTopology(topology) == null)
            {
                AddLogMessage("验证拓扑:" + strTopoName + "出错");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 打开拓扑数据集，并将数据导入，这样保证数据一直在更新
        /// </summary>
        /// <returns></returns>
        protected bool ValidateTopoDataset()
        {
            //临时拓扑数据库
            pFeatureWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace as IFeatureWorkspace;
            // The cast yields null when the task has no topology workspace or it is not a feature
            // workspace, and the check stops with a log message.
            if (pFeatureWorkspace == null)
            {
                AddLogMessage("打开拓扑数据库失败！");
                return false;
            }

            try
            {
                // Opening can throw when no dataset with TopologyDatasetName exists; the exception
                // is logged and the check fails before any data is copied.
                topoFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(TopologyDatasetName);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }

            //加载待检图层到拓扑库
            if (!InitTopologyData())
            {
                // Any copy failure is reported as no layer having been imported into the topology
                // database.
                AddLogMessage("拓扑数据库中未导入任何图层！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 创建拓扑：并返回是否操作成功
        /// </summary>
        /// <returns></returns>
        protected bool BuildTopology()
        {
            // The name is obtained from TopologyUtility for this rule and stored in TopologyName
            // before the topology is created with it.
            TopologyName = TopologyUtility.GetTopologyName(this);

            //将编辑状态中的内容提交，否则在拓扑中创建数据集失败
            StopEdit(topoFeatureDataset);
            //创建拓扑
            return CreateTopology(topoFeatureDataset, TopologyName, ref currentTopology);
        }


        /// <summary>
        /// 拓扑规则的标识字段:源图层和参照图层的组合
        /// </summary>
        /// <returns></returns>
        protected string GetRuleFlag()
        {
            // Names are joined with no separator, so origin "A" with destination "BC" gives "ABC";
            // a null layer is skipped.
            string ruleFlag = "";
            if (originClass != null)
            {
                ruleFlag += originClass.Name;
            }
            if (destinationClass != null)
            {
                ruleFlag += destinationClass.Name;
            }
            return ruleFlag;
        }

        #endregion
    }
}
