/*
 * Base for rules that run one topology rule type over every pair of layers in a configured
 * CheckDataset. CheckParaValid requires a non-empty layer list and opens the topology feature
 * dataset. BuildTopology then uses that dataset to end any edit session and create a topology
 * containing all the layers. BeginCheck walks each unordered pair, adds a rule of
 * topologyRuleType, validates, collects errors into results and removes the rules again, so the
 * topology holds one rule at a time. The methods share state through instance fields, so
 * ValidateTopoDataset, BuildTopology and BeginCheck must succeed in that order.
 */
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessor;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 多图层关系拓扑检查规则基类
    /// </summary>
    [Serializable]
    public abstract class RelationLayerTopologyRuleBase2 : TopologyRuleBase
    {
        /// <summary>
        /// The only serialized parameter; the [NonSerialized] fields below are runtime state set
        /// during a run.
        /// </summary>
        protected CheckDataset _checkDataset;
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;
        [NonSerialized]
        protected esriTopologyRuleType topologyRuleType;
        /// <summary>
        /// Set by ValidateTopoDataset and read by BuildTopology.
        /// </summary>
        [NonSerialized]
        private IFeatureDataset topoFeatureDataset;
        /// <summary>
        /// Filled by CreateTopology through its ref parameter and used for every pair in
        /// ExcuteTopoCheck.
        /// </summary>
        [NonSerialized]
        protected ITopology currentTopology;
        [NonSerialized]
        private IFeatureWorkspace pFeatureWorkspace;
        /// <summary>
        /// Created in CreateTopology; ExcuteTopoCheck depends on it, so BuildTopology must succeed
        /// before BeginCheck.
        /// </summary>
        [NonSerialized]
        private TopologyHelper topoUtil;
        /// <summary>
        /// Name of the topology last created, used in validation-failure log messages.
        /// </summary>
        private string topName = string.Empty;

        /// <summary>
        /// 规则构造函数
        /// </summary>
        public RelationLayerTopologyRuleBase2()
        {
            this.Name = "RelationLayerTopologyRuleBase";
            this.AliasName = "多图层关系拓扑检查规则基类";
        }

        #region 属性


        /// <summary>
        /// 检查图层名称
        /// </summary>
        /// <returns></returns>
        [Description("需要进行检查的图层集合")]
        [DisplayName("检查图层集合")]
        [Category("参数")]
        public CheckDataset CheckDataset
        {
            get
            {
                return this._checkDataset;
            }
            set
            {
                this._checkDataset = value;
            }
        }
        #endregion

        #region 重载函数
        /// <summary>
        /// 检查参数是否合法
        /// </summary>
        /// <returns>是否合法</returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // A null dataset and an empty layer list are both rejected with the same message.
            if (this._checkDataset == null || this._checkDataset.CheckClassList.Count == 0)
            {
                this.AddLogMessage("未设置待检测的图层集合！");
                return false;
            }
            //验证拓扑数据集
            if (!this.ValidateTopoDataset())
            {
                return false;
            }
            return true;
        }
        #region InitTopologyData

        /// <summary>
        /// 为拓扑检查准备数据
        /// </summary>
        /// <returns>是否操作成功</returns>
        private bool InitTopologyData()
        {
            bool bRes = false;
            try
            {
                // Copies the configured layers from the source workspace into the task's topology
                // workspace under the task's dataset name, applying WhereClauses; the copied item
                // count becomes TotalCount.
                TopologyDataProvider dataProvider = new TopologyDataProvider();
                dataProvider.CheckClassList = this._checkDataset.CheckClassList;
                dataProvider.SourceWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;
                //目标数据库
                dataProvider.TargetWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                //数据集名称
                this.TopologyDatasetName = ApplicationUtility.CurrentRuntime.CurrentTask.TopoDatasetName;
                dataProvider.TargetFeatureDatasetName = this.TopologyDatasetName;
                //查询条件
                dataProvider.WhereClauses = this.WhereClauses;
                //总数据条数
                int itemCount = 0;
                bRes = dataProvider.CopyData(this, ref itemCount);
                this.TotalCount = itemCount;
            }
            catch (Exception e)
            {
                // Any exception is logged and reported as failure.
                LogHelper.Error.Append(e);
                bRes = false;
            }
            return bRes;
        }
        #endregion

        /// <summary>
        /// 开始执行检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Adds nothing to the base; the pairwise check itself runs through BeginCheck.
            return base.Execute();
        }

        /// <summary>
        /// 停止检查拓扑数据集的编辑
        /// </summary>
        /// <param name="featureDataset"></param>
        private void StopEdit(IFeatureDataset featureDataset)
        {
            // Edits are saved with StopEditing(true) only when an edit session is open; otherwise
            // nothing happens.
            IWorkspaceEdit pWorkspaceEdit = featureDataset.Workspace as IWorkspaceEdit;
            if (pWorkspaceEdit.IsBeingEdited())
            {
                pWorkspaceEdit.StopEditOperation();
                //保存到数据库
                pWorkspaceEdit.StopEditing(true);
            }
        }

        /// <summary>
        /// 创建一个拓扑
        /// </summary>
        /// <param name="featureDataset"></param>
        /// <param name="strTopoName"></param>
        /// <param name="topology"></param>
        private bool CreateTopology(IFeatureDataset featureDataset, string strTopoName, ref ITopology topology)
        {
            topoUtil = new TopologyHelper();
            topName = strTopoName;
            // topologyTolerance comes from the base class. A null topology is logged and returns
            // false before any layer is added.
            topology = topoUtil.CreateTopology(featureDataset, strTopoName, topologyTolerance);
            if (topology == null)
            {
                this.AddLogMessage("创建拓扑失败");
                return false;
            }
            //设置数据范围
            IFeatureClass pFeatureClass = null;
            // Each layer is added using its feature class in the topology workspace, not the
            // source workspace.
            foreach (CheckClass cc in this._checkDataset.CheckClassList)
            {
                pFeatureClass = cc.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
                topoUtil.AddTopoLayer(pFeatureClass, topology);
            }
            return true;
        }

        /// <summary>
        /// 执行拓扑检查
        /// </summary>
        private void ExcuteTopoCheck(Valralia.ADF.GIS.CheckerCore.Rules.IRule rule)
        {
            List<CheckClass> checkLayers = this._checkDataset.CheckClassList;
            IWorkspace pWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
            int checkLayerCount = checkLayers.Count;
            //如果参数中只有一个层则不进行检查
            if(checkLayerCount == 1)
            {
                // With one layer there is no pair; with none, the loops below simply do not run.
                return;
            }
            //多图层关系拓扑检查两两检查的次数＝参加检查图层数*（参加检查图层数-1）/2
            int itemCount = (checkLayerCount - 1) * checkLayerCount / 2;
            int count = 0;
            ProgressEventArgs msg = new ProgressEventArgs();
            msg.Count = itemCount;
            CheckClass checkLayer = null;
            CheckClass checkLayer2 = null;
            //拓扑关系中的图层
            IFeatureClass topoFeatureClass = null;
            IFeatureClass topoFeatureClass2 = null;
            string checkLayerNames = string.Empty;
            for (int i = 0; i < checkLayers.Count; i++)
            {
                checkLayer = checkLayers[i];
                topoFeatureClass = checkLayer.GetSrcFeatClassFromTopoWks(pWorkspace);
                // j starts after i so each pair is checked once, with layer i as the first class
                // of the rule and each layer's selected subtype passed along.
                for (int j = i + 1; j < checkLayers.Count; j++)
                {
                    count++;
                    checkLayer2 = checkLayers[j];
                    topoFeatureClass2 = checkLayer2.GetSrcFeatClassFromTopoWks(pWorkspace);
                    // The two names are joined without a separator and used only as a label for
                    // logging and error collection.
                    checkLayerNames = checkLayer.Name + checkLayer2.Name;
                    //添加拓扑规则
                    if (!topoUtil.AddTopoRule(currentTopology, topoFeatureClass, topoFeatureClass2, topologyRuleType, checkLayer.SubTypes.SelSubtype, checkLayer2.SubTypes.SelSubtype))
                    {
                        LogHelper.Debug.Append("添加拓扑规则:" + topologyRuleType.ToString() + "出错");
                        // A pair whose rule cannot be added is skipped, and no progress message is
                        // sent for it.
                        continue;
                    }
                    //验证拓扑
                    ESRI.ArcGIS.Geometry.IEnvelope tmpTopology = topoUtil.ValidateTopology(currentTopology);
                    if (tmpTopology == null)
                    {
                        LogHelper.Debug.Append("验证拓扑:[" + checkLayerNames + "]" + topName + "出错");
                        // Rules are removed before moving on so the failed rule does not take part
                        // in the next pair's validation.
                        DeleteToRules(currentTopology);
                        continue;
                    }
                   
                    // Errors for this pair are appended to results, and then every rule is deleted
                    // so the topology again holds none.
                    topoUtil.GetTopoErrorFeature2(currentTopology, topologyRuleType, rule, checkLayerNames, ref results);
                    //移除规则
                    DeleteToRules(currentTopology);
                   
                    msg.CurrentValue = count;
                    msg.Message = string.Format("正在检查图层：{0} 与 图层：{1} 的【{2}】", checkLayer.Name, checkLayer2.Name, rule.AliasName);
                    this.InvokeProgress(msg);
                }
            }
        }

        //删除栓接规则
        private bool DeleteToRules(ITopology pTopology)
        {
            try
            {
                // Deletes each rule as the enumerator returns it. A failure is logged and returns
                // false, a value the callers here do not read.
                ITopologyRuleContainer pTopRuleContainer = pTopology as ITopologyRuleContainer;
                IEnumRule pEnumRule = pTopRuleContainer.Rules;
                pEnumRule.Reset();
                ESRI.ArcGIS.Geodatabase.IRule iRule = null;
                ITopologyRule pTopoRule = null;
                iRule = pEnumRule.Next();
                while (iRule != null)
                {
                    pTopoRule = iRule as ITopologyRule;
                    pTopRuleContainer.DeleteRule(pTopoRule);
                    iRule = pEnumRule.Next();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        #endregion
        #region 检查算法部分
        /// <summary>
        /// 验证拓扑数据集
        /// </summary>
        /// <returns></returns>
        protected bool ValidateTopoDataset()
        {
            //打开拓扑数据库
            pFeatureWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace as IFeatureWorkspace;
            if (pFeatureWorkspace == null)
            {
                this.AddLogMessage("打开拓扑数据库失败！");
                return false;
            }
            try
            {
                // TopologyDatasetName must name an existing feature dataset; a failure to open it
                // is logged and yields false.
                topoFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(this.TopologyDatasetName);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 建立拓扑数据集准备数据
        /// </summary>
        protected bool BuildTopology()
        {
            //构造项目拓扑名称
            this.TopologyName = TopologyUtility.GetTopologyName(this);
            // Requires ValidateTopoDataset to have succeeded first. The edit session must be
            // stopped before the topology is created.
            //停止编辑，如果不先停止，后面的拓扑建立不成功
            this.StopEdit(topoFeatureDataset);
            //创建拓扑
            return CreateTopology(topoFeatureDataset, TopologyName, ref currentTopology);
        }
        #endregion

        /// <summary>
        /// 开始检查执行
        /// </summary>
        public bool BeginCheck(Valralia.ADF.GIS.CheckerCore.Rules.IRule rule)
        {
            try
            {
                // Any exception ends the pair loop and returns false without logging; errors
                // already added to results remain there.
                this.ExcuteTopoCheck(rule);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
