/*
 * Shared base for topology rules that relate one or more origin layers to a single reference
 * layer. After the base prepares the temporary topology dataset, CheckParaValid opens that dataset
 * in the temporary topology workspace and copies the origin and reference classes into it.
 * BuildTopology then creates a topology there, adds the copied classes, adds one rule per origin
 * class, and validates it. The dataset opened during CheckParaValid is kept in a field that
 * BuildTopology reuses, so CheckParaValid must run on the same instance first. GetRuleFlag builds
 * the identifier that derived rules pass along with the collected errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public abstract class MultiRelationLayerTopologyRuleBase : TopologyRuleBase
    {
        /// <summary>
        /// The origin dataset and the reference class are serialized with the rule. The COM handles
        /// below are NonSerialized and are recreated on each run.
        /// </summary>
        protected CheckDataset _originDataset;
        protected CheckClass destinationClass;
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;
        [NonSerialized]
        protected esriTopologyRuleType topologyRuleType;
        [NonSerialized]
        protected ITopology currentTopology;
        /// <summary>
        /// Set by ValidateTopoDataset and read by BuildTopology. It is null until validation has
        /// run.
        /// </summary>
        [NonSerialized]
        private IFeatureDataset topoFeatureDataset;
        [NonSerialized]
        private IFeatureWorkspace pFeatureWorkspace;

        public MultiRelationLayerTopologyRuleBase()
        {
            this.Name = "RelationLayerTopologyRuleBase";
            this.AliasName = "多个图层关系拓扑检查规则基类";
        }

        #region 属性

        [CategoryAttribute("参数"), DescriptionAttribute("需要进行检查的图层集合"),DisplayName("检查图层集合")]
        public CheckDataset OriginDataset
        {
            get { return _originDataset; }
            set{ _originDataset = value;}
        }
        [Description("需要进行检查的参照图层"), CategoryAttribute("参数"), DisplayName("参照检查图层")]
        public virtual CheckClass DestinationClass
        {
            get { return destinationClass; }
            set { destinationClass = value; }
        }

        #endregion
        public override bool CheckParaValid()
        {
            // The base check recreates the temporary dataset through TaskDataProvider, and only
            // then is that dataset opened below. Reversing these steps would open a dataset that
            // is about to be deleted.
            if (!base.CheckParaValid())
            {
                return false;
            }
            //验证构造拓扑的环境
            if (!ValidateTopoDataset())
            {
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            return base.Execute();
        }

        /// <summary>
        /// 初始化要参与拓扑数据，将原始数据中的要参与拓扑的数据投置到拓扑工作空间中
        /// </summary>
        /// <returns></returns>
        private bool InitTopologyData()
        {
            bool bSuccess = false;

            try
            {
                //创建拓扑数据提供者
                TopologyDataProvider provider = new TopologyDataProvider();
                // Origin classes are listed first and the reference class last, so CopyData
                // receives both sides together with the rule's WhereClauses.
                List<CheckClass> lstCheckClass = new List<CheckClass>();
                foreach (CheckClass checkClass in OriginDataset.CheckClassList)
                {
                    lstCheckClass.Add(checkClass);
                }
                lstCheckClass.Add(destinationClass);
                provider.CheckClassList = lstCheckClass;//设置图层列表
                provider.SourceWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                provider.TargetWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp;
                provider.TargetFeatureDatasetName = this.TopologyDatasetName;
                provider.WhereClauses = this.WhereClauses;
                //进度设置

                int iMax = 0;
                // CopyData fills iMax, which becomes this rule's TotalCount for progress
                // reporting.
                bSuccess = provider.CopyData(this, ref iMax);//导入原始数据集
                TotalCount = iMax;
            }
            catch (Exception err)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(err);
                bSuccess = false;
            }
            return bSuccess;
        }
        /// <summary>
        /// 修正拓扑对应工作空间重置编辑状态
        /// </summary>
        /// <param name="featureDataset"></param>
        private void StopEdit(IFeatureDataset featureDataset)
        {
            //判断开始编辑，确定是否存在
            IWorkspaceEdit workspaceEdit = featureDataset.Workspace as IWorkspaceEdit;
            // Pending edits are saved by StopEditing(true) before the topology is created on this
            // dataset.
            if (workspaceEdit.IsBeingEdited())
            {
                workspaceEdit.StopEditOperation();
                workspaceEdit.StopEditing(true);
            }
        }
        /// <summary>
        /// 创建拓扑
        /// </summary>
        /// <param name="featureDataset"></param>
        private bool CreateTopology(IFeatureDataset featureDataset, string strTopoName, ref ITopology topology)
        {
            TopologyHelper helper = new TopologyHelper();
            //创建拓扑，根据拓扑数据集以及容限
            topology = helper.CreateTopology(featureDataset, strTopoName, topologyTolerance);

            if (topology == null)
            {
                AddLogMessage("创建拓扑失败");
                return false;
            }

            // Classes are reopened from the temporary workspace, so the topology is built on the
            // copies and not on the source data.
            IFeatureClass destClass = this.destinationClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp);
            foreach (var cls in OriginDataset.CheckClassList)
            {
                IFeatureClass orgClass = cls.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp);
                helper.AddTopoLayer(orgClass, topology);
            }
            helper.AddTopoLayer(destClass, topology);
            //添加拓扑规则
            foreach (var cls in OriginDataset.CheckClassList)
            {
                IFeatureClass orgClass = cls.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp);
                // One rule is added per origin class, from origin to reference, limited to the
                // selected subtype on each side. A rule that fails to add is logged and stops the
                // build before validation.
                if (!helper.AddTopoRule(topology, orgClass, destClass, topologyRuleType, cls.SubTypes.SelSubtype, this.destinationClass.SubTypes.SelSubtype))
                {
                    AddLogMessage("添加拓扑规则:" + topologyRuleType.ToString() + "出错");
                    return false;
                }
            }
            //验证拓扑
            if (helper.ValidateTopology(topology) == null)
            {
                AddLogMessage("验证拓扑:" + strTopoName + "出错");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 验证拓扑数据集对应的工作空间
        /// </summary>
        /// <returns></returns>
        protected bool ValidateTopoDataset()
        {
            pFeatureWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp as IFeatureWorkspace;
            if (pFeatureWorkspace == null)
            {
                AddLogMessage("打开拓扑数据库失败！");
                return false;
            }
            try
            {
                // OpenFeatureDataset throws when the dataset does not exist. That exception is
                // logged and returns false without a user message.
                topoFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(this.TopologyDatasetName);
            }
            catch (Exception err)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(err);
                return false;
            }
            //初始化数据库中
            if (!InitTopologyData())
            {
                AddLogMessage("拓扑数据库中未导入任何图层！");
                return false;
            }

            return true;
        }
        /// <summary>
        /// 构造拓扑准备数据，并构造拓扑
        /// </summary>
        /// <returns></returns>
        protected bool BuildTopology()
        {
            // The generated name is stored in TopologyName before it is used to create the
            // topology.
            this.TopologyName = TopologyUtility.GetTopologyName(this);

            StopEdit(topoFeatureDataset);
            return CreateTopology(topoFeatureDataset, this.TopologyName, ref currentTopology);
        }
        /// <summary>
        ///构造错误结果的个体标示 
        /// </summary>
        /// <returns></returns>
        protected string GetRuleFlag()
        {
            string flag = "";
            // Null origin entries are skipped. Names are concatenated with no separator, in list
            // order followed by the reference class.
            foreach (var cls in OriginDataset.CheckClassList)
            {
                if (cls != null)
                {
                    flag += cls.Name;
                }
            }
            if (destinationClass != null)
            {
                flag += destinationClass.Name;
            }
            return flag;
        }
    }
}
