/*
 * Base for topology rules that check one set of feature classes against a single topology rule
 * type. CheckParaValid requires a CheckDataset with at least one class. Execute, through
 * ValidateTopoDataset, opens the dataset named TopologyDatasetName in the task's topology
 * workspace, copies the chosen classes into it and keeps every class it can then open in
 * topoLayerList. A subclass sets topologyRuleType and calls BuildTopology, which ends any edit
 * session and creates and validates a topology over those classes, leaving it in currentTopology
 * for error collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using stdole;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesFile;

using Valralia.ADF.GIS.CheckerCore.Properties;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 单图层拓扑检查规则的基类
    /// </summary>
    [Serializable]
    public abstract class SingleLayerTopologyRuleBase : TopologyRuleBase
    {
        /// <summary>
        /// Base constructors run first, so a subclass constructor such as LineNoIntersection's
        /// overwrites these names with its own.
        /// </summary>
        public SingleLayerTopologyRuleBase()
        {
            Name = "SingleLayerTopologyRuleBase";
            AliasName = "单图层拓扑检查规则基类";
        }

        #region Properties(30)
        protected CheckDataset checkFD;
        /// <summary>
        /// 用于拓扑检查的数据集
        /// </summary>
        [Category("参数")]
        [DisplayName("检查图层集合")]
        [Description("需要进行检查的图层集合")]
        public CheckDataset CheckDataset
        {
            get { return checkFD; }
            set
            {
                checkFD = value;
            }
        }
        #endregion

        /// <summary>
        /// Fails when the base check fails, when no dataset is set, or when its class list is null
        /// or empty, and logs a message for each of the last two cases.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (checkFD == null)
            {
                AddLogMessage("未设置检查图层集合！");
                return false;
            }

            //增加检查
            List<CheckClass> classList = checkFD.CheckClassList;
            if (classList == null || classList.Count == 0)
            {
                AddLogMessage("待检数据集中没有选中任何参加拓扑的图层！");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns true only when the base run succeeded, the topology dataset opened, data was
        /// copied, and at least one class could be opened from the topology workspace.
        /// </summary>
        public override bool Execute()
        {
            if (!base.Execute()) 
                return false;
            if (!ValidateTopoDataset())
                return false;
            return true;
        }

        /// <summary>
        /// These fields are working state for a single run, filled by ValidateTopoDataset and
        /// BuildTopology. Because they are NonSerialized, a deserialized rule starts without them
        /// and Execute has to rebuild them.
        /// </summary>
        [NonSerialized]
        protected List<IFeatureClass> topoLayerList;
        [NonSerialized]
        protected ESRI.ArcGIS.Geodatabase.esriTopologyRuleType topologyRuleType;
        [NonSerialized]
        protected ITopology currentTopology;
        [NonSerialized]
        protected IFeatureDataset topoFeatureDataset;
        [NonSerialized]
        private IFeatureWorkspace pFeatureWorkspace;
        /// <summary>
        /// Opens the class by its CheckClass name. A missing class or any open failure is logged
        /// and returns null. A workspace that is not an IFeatureWorkspace leaves pFeatureWk null,
        /// and the resulting exception is caught and also ends in null.
        /// </summary>
        private IFeatureClass getCheckFC(IRule pRule, CheckClass checkClass, IWorkspace targetTopoWkspace)
        {
            string className = checkClass.Name;
            IFeatureWorkspace pFeatureWk = targetTopoWkspace as IFeatureWorkspace;
            try {
                return pFeatureWk.OpenFeatureClass(className);
            } catch (Exception ex) {
                MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 初始化拓扑数据信息
        /// </summary>
        /// <returns></returns>
        private bool InitTopologyData() {
            // Copies the checked classes, filtered by WhereClauses, from the current check
            // object's DLG source workspace into TopologyDatasetName in the topology workspace.
            // The number of copied features becomes TotalCount. Any exception makes the method
            // return false and leaves TotalCount unchanged.
            bool hasData = false;
            try {
                TopologyDataProvider topoDataProvider = new TopologyDataProvider();
                topoDataProvider.CheckClassList = checkFD.CheckClassList;
                topoDataProvider.SourceWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;
                topoDataProvider.TargetWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                topoDataProvider.TargetFeatureDatasetName = TopologyDatasetName;
                topoDataProvider.WhereClauses = WhereClauses;
                int iCopyTotal = 0;
                hasData =   topoDataProvider.CopyData(this, ref iCopyTotal);
                TotalCount = iCopyTotal;
            } catch (Exception ex) {
                MIS.Utility.Log.LogHelper.Error.Append(ex);
                hasData = false;
            }
            return hasData;
        }
        /// <summary>
        /// When the dataset's workspace is in an edit session, this closes the current edit
        /// operation and then stops editing with true, which saves the pending edits.
        /// </summary>
        private void StopEdit(IFeatureDataset featureDataset)
        {
            IWorkspaceEdit workspaceEdit = featureDataset.Workspace as IWorkspaceEdit;
            if (workspaceEdit.IsBeingEdited())
            {
                workspaceEdit.StopEditOperation();
                workspaceEdit.StopEditing(true);
            }
        }
        /// <summary>
        /// Returns false, after logging the step, when creation fails, when any rule cannot be
        /// added, or when validation returns null or throws. The topology is assigned through the
        /// ref parameter before the rules are added, so after a rule or validation failure the
        /// caller still holds the created topology.
        /// </summary>
        private bool CreateTopology(IFeatureDataset featureDataset, string strTopoName, ref ITopology topology)
        {
            TopologyHelper tHelper = new TopologyHelper();

            //创建拓扑
            topology = tHelper.CreateTopology(featureDataset, strTopoName,topologyTolerance);
            if (topology == null)
            {
                AddLogMessage("创建拓扑失败");
                return false;
            }

            //添加参与拓扑的图层
            foreach (IFeatureClass featureClass in topoLayerList)
            {
                tHelper.AddTopoLayer(featureClass, topology);
            }

             
            //添加拓扑规则，并校验
            {
                // One rule is added per class, each limited to that class's selected subtype; -1
                // is used when no subtype is selected.
                int subtypeIndex = -1;
                foreach (IFeatureClass pFeatureClass in topoLayerList)
                {
                    subtypeIndex = this.getSubtypeByClass(pFeatureClass);
                    // A rule that fails to add is logged and stops the build before validation.
                    if (!tHelper.AddTopoRule(topology, pFeatureClass, topologyRuleType, subtypeIndex)) {
                        AddLogMessage((pFeatureClass as IDataset).Name + "添加拓扑规则:" + topologyRuleType.ToString() + "出错");
                        return false;
                    }
                }
                try
                {
                    // Validation returning null is reported as empty layers, while an exception is
                    // reported as a validation failure. Either way no errors are collected.
                    if (null == tHelper.ValidateTopology(topology))
                    {
                        AddLogMessage("检查图层为空！");
                        return false;
                    }
                }
                catch (System.Exception)
                {
                    AddLogMessage("验证拓扑失败！");
                    return false;
                }
               
                return true;
            }
        }

        /// <summary>
        /// Matches the dataset name to a CheckClass without regard to case, and the first match
        /// wins; for example, ROAD matches a CheckClass named Road. Returns -1 when the object is
        /// not an IDataset, when no class matches, or when the matching class has null SubTypes.
        /// Otherwise it returns SelSubtype.
        /// </summary>
        private int getSubtypeByClass(IFeatureClass featureClass)
        {
            int subtypeIndex = -1;
            IDataset dataSet = featureClass as IDataset;
            if (dataSet == null)
            {
                return subtypeIndex;
            }

            //获取当前类的subtypeindex
            List<CheckClass> list = checkFD.CheckClassList;
            CheckClass checkClass = null;
            for (int index = 0; index < list.Count; index++)
            {
                checkClass = list[index];
                if (checkClass.Name.ToLower() == dataSet.Name.ToLower())
                {
                    if (checkClass.SubTypes == null)
                    {
                        break;
                    }
                    subtypeIndex = checkClass.SubTypes.SelSubtype;

                    break;
                }
            }
            return subtypeIndex;
        }


        /// <summary>
        /// 拓扑数据检查
        /// </summary>
        /// <returns></returns>
        protected bool ValidateTopoDataset()
        {
            // The dataset and the layers below both come from TopoWorkspace, where
            // InitTopologyData copies them.
            pFeatureWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace as IFeatureWorkspace;

            //获取拓扑数据集
            if (pFeatureWorkspace == null)
            {
                AddLogMessage("打开拓扑数据库失败！");
                return false;
            }
            try
            {
                // The dataset must already exist in the topology workspace, because it is opened
                // here before InitTopologyData copies classes into it. When opening fails, the
                // exception goes only to the error log and not to the rule's log messages.
                topoFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(TopologyDatasetName);
            }
            catch (System.Exception ex)
            {
                MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }

            //初始化拓扑数据
            if (!InitTopologyData())
            {
                AddLogMessage("拓扑数据库中未导入任何图层！");
                return false;
            }

            //添加参加拓扑的图层
            IFeatureClass targetFeatureClass = null;          
            // The list is recreated on every call, so classes from an earlier run are not carried
            // forward.
            topoLayerList = new List<IFeatureClass>();

            for (int i = 0; i < checkFD.CheckClassList.Count; i++)
            {
                targetFeatureClass = getCheckFC(this, checkFD.CheckClassList[i], ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
                if (targetFeatureClass == null)
                {
                    AddLogMessage("待检数据集中参加拓扑的图层:" + checkFD.CheckClassList[i].Name + "不存在或为空，将不会进行检查！");
                    // A class that cannot be opened is skipped with a log message, and the run
                    // goes on as long as at least one class opens.
                    continue;
                }
                topoLayerList.Add(targetFeatureClass);
            }
            if (topoLayerList.Count == 0)
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不存在，将不会进行检查！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 创建拓扑
        /// </summary>
        /// <returns></returns>
        protected bool BuildTopology()
        {
            // Relies on state left by ValidateTopoDataset: topoFeatureDataset must already be
            // open, because StopEdit reads its workspace, and topoLayerList must already be
            // filled. The created topology is stored in currentTopology, where subclasses read
            // their errors from.
            TopologyName = TopologyUtility.GetTopologyName(this);
            List<CheckClass> classList = checkFD.CheckClassList;
            //创建拓扑之前，首先停止编辑
            StopEdit(topoFeatureDataset);

            //创建拓扑
            return CreateTopology(topoFeatureDataset, TopologyName, ref currentTopology);
        }
    }
}
