/*
 * Base for rules that check a topology relation between an origin and a destination layer.
 * CheckParaValid runs the base checks and then ValidateTopoDataset, which opens the topology
 * dataset in the task's temporary workspace and copies both layers into it. BuildTopology, called
 * later by subclasses, names the topology, ends any open edit session and builds a topology with
 * the two copied classes and one rule. topoFeatureDataset is set by ValidateTopoDataset and read
 * by BuildTopology, so validation must succeed before building. currentTopology holds the result
 * for subclasses to read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore.Messages;
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 两个图层关系检查规则基类
    /// </summary>
    [Serializable]
    public abstract class RelationLayerTopologyRuleBase : TopologyRuleBase
    {
        /// <summary>
        /// The two layer parameters are the only fields here that are serialized with the rule.
        /// </summary>
        protected CheckClass originClass;
        protected CheckClass destinationClass;

        /// <summary>
        /// Runtime-only state: after deserialization these fields hold default values until the
        /// validate and build steps run again.
        /// </summary>
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;

        [NonSerialized]
        protected esriTopologyRuleType topologyRuleType;

        [NonSerialized]
        protected ITopology currentTopology;

        /// <summary>
        /// Set only in ValidateTopoDataset and passed to StopEdit and CreateTopology by
        /// BuildTopology.
        /// </summary>
        [NonSerialized]
        private IFeatureDataset topoFeatureDataset;

        [NonSerialized]
        private IFeatureWorkspace pFeatureWorkspace;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public RelationLayerTopologyRuleBase()
        {
            Name = "RelationLayerTopologyRuleBase";
            AliasName = "两图层关系拓扑检查规则基类";
        }


        /// <summary>
        /// 源检查图层
        /// </summary>
        [System.ComponentModel.Description("需要进行检查的源图层"), System.ComponentModel.DisplayName("源检查图层"),
         System.ComponentModel.Category("参数"), ]
        public virtual CheckClass OriginClass
        {
            get
            {
                return this.originClass;
            }
            set
            {
                this.originClass = value;
            }
        }

        /// <summary>
        /// 参照检查图层
        /// </summary>
        [System.ComponentModel.Description("需要进行检查的参照图层"), System.ComponentModel.Category("参数"), System.ComponentModel.DisplayName("参照检查图层"), ]
        public virtual CheckClass DestinationClass
        {
            get
            {
                return this.destinationClass;
            }
            set
            {
                this.destinationClass = value;
            }
        }

        /// <summary>
        /// 验证参数有效性
        /// 如果参数无效，需要把错误写入字段messages中
        /// </summary>
        /// <returns>返回false，则参数验证失败</returns>
        public override bool CheckParaValid()
        {
            // Base checks run first; if they fail, no temporary data is opened or copied.
            if (!base.CheckParaValid())
            {
                return false;
            }

            //验证当前拓扑结构
            if (!ValidateTopoDataset())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 具体的规则执行体
        /// 检查结果以Messages或MessageXml的形式返回
        /// </summary>
        public override bool Execute()
        {
            // Pass-through so subclasses can override it and call BuildTopology inside their own
            // execution.
            return base.Execute();
        }

        /// <summary>
        /// 初始化拓扑数据
        /// </summary>
        private bool InitTopologyData()
        {
            bool bRet = false;
            try
            {
                //初始化拓扑数据
                TopologyDataProvider provider = new TopologyDataProvider();
                List<CheckClass> lstChecklayer = new List<CheckClass>();
                // Origin is added before destination, so both layers go to the provider in one
                // copy pass.
                lstChecklayer.Add(originClass);
                lstChecklayer.Add(destinationClass);
                provider.CheckClassList = lstChecklayer;

                //拓扑临时数据库
                provider.SourceWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                // Data is copied from the task's TopoWorkspace into the temporary workspace, under
                // the dataset that ValidateTopoDataset opened.
                provider.TargetWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp;
                provider.TargetFeatureDatasetName = TopologyDatasetName;

                //设置筛选条件
                provider.WhereClauses = WhereClauses;

                //记录数
                int totalCount = 0;
                // CopyData fills totalCount by ref, and that count is stored in TotalCount even
                // when CopyData returns false. If an exception is thrown, TotalCount keeps its old
                // value.
                bRet = provider.CopyData(this, ref totalCount);
                TotalCount = totalCount;
            }
            catch (Exception ex)
            {
                // Any exception during setup or copying is logged and reported as failure instead
                // of being thrown again.
                LogHelper.Error.Append(ex);
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// 停止图层编辑
        /// </summary>
        /// <param name="featureDataset">拓扑要素集</param>
        private void StopEdit(IFeatureDataset featureDataset)
        {
            IWorkspaceEdit pWorkspaceEdit = featureDataset.Workspace as IWorkspaceEdit;
            // Only an active edit session is closed. StopEditing(true) saves the edits, so the
            // temporary workspace can then be used for a new topology.
            if (pWorkspaceEdit.IsBeingEdited())
            {
                pWorkspaceEdit.StopEditOperation();
                pWorkspaceEdit.StopEditing(true);
                return;
            }
            return;
        }

        /// <summary>
        /// 创建拓扑
        /// </summary>
        /// <param name="featureDataset">拓扑要素集</param>
        /// <param name="strTopoName">拓扑名称</param>
        /// <param name="topology">创建的拓扑</param>
        private bool CreateTopology(IFeatureDataset featureDataset, string strTopoName, ref ITopology topology)
        {
            TopologyHelper topoHelper = new TopologyHelper();
            // The cluster tolerance comes from the topologyTolerance field. A null return is
            // treated as failure.
            topology = topoHelper.CreateTopology(featureDataset, strTopoName, topologyTolerance);
            if (topology == null)
            {
                AddLogMessage("创建拓扑失败");
                return false;
            }

            //获取源图层类
            IFeatureClass pSourceFeatureClass = originClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp);
            IFeatureClass pTargetFeatureClass = destinationClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp);


            // Both classes join the topology before the rule is added, because the rule refers to
            // them as members.
            topoHelper.AddTopoLayer(pSourceFeatureClass, topology);
            topoHelper.AddTopoLayer(pTargetFeatureClass, topology);
            //添加拓扑规则
            if (!topoHelper.AddTopoRule(topology, pSourceFeatureClass, pTargetFeatureClass, topologyRuleType,
                                       originClass.SubTypes.SelSubtype, destinationClass.SubTypes.SelSubtype))
            {
                // A failed rule is logged and creation stops before validation.
                AddLogMessage("添加拓扑规则:" + topologyRuleType.ToString() + "出错");
                return false;
            }


            //拓扑效验
            IEnvelope pDirtyFeatures = topoHelper.ValidateTopology(topology);
            // Only a null envelope counts as failure. A non-null envelope counts as success, even
            // if it covers no area.
            if (null == pDirtyFeatures)
            {
                AddLogMessage("验证拓扑:" + strTopoName + "出错");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 验证重建拓扑
        /// </summary>
        protected bool ValidateTopoDataset()
        {
            //打开拓扑数据库
            pFeatureWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp as IFeatureWorkspace;
            // The as-cast gives null when the temporary workspace is missing or is not a feature
            // workspace.
            if (pFeatureWorkspace == null)
            {
                AddLogMessage("打开拓扑数据库失败！");
                return false;
            }
            //定位拓扑要素集
            try
            {
                // If the dataset named by TopologyDatasetName does not exist, the exception is
                // logged and false is returned without a rule log message.
                topoFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(TopologyDatasetName);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }

            //初始化拓扑数据 加载的是倒入的临时图层类
            if (!InitTopologyData())
            {
                // This message is logged for any failure of InitTopologyData, including exceptions
                // raised while copying.
                AddLogMessage("拓扑数据库中未导入任何图层！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 建立拓扑（创建拓扑、添加拓扑规则、验证拓扑）
        /// </summary>
        protected bool BuildTopology()
        {
            // TopologyName is assigned first so that CreateTopology and later code use the same
            // name.
            TopologyName = TopologyUtility.GetTopologyName(this);

            //停止编辑态
            StopEdit(topoFeatureDataset);

            //创建拓扑
            return CreateTopology(topoFeatureDataset, TopologyName, ref currentTopology);
        }

        /// <summary>
        /// 获取当前检查规则的标志描述。
        /// </summary>
        /// <returns>string object.</returns>
        protected string GetRuleFlag()
        {
            // The names are joined with no separator: origin "Roads" and destination "Parcels"
            // give "RoadsParcels". A null class adds nothing, and if both are null the result is
            // an empty string.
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
    }
}
