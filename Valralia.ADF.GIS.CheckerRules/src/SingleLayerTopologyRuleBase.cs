/*
 * Prepares and builds a single-layer geodatabase topology for a rule that checks consistency among
 * features. CheckParaValid does the setup as well as the checks: after the parameter tests it
 * opens the dataset named by TopologyDatasetName in the task's temporary topology workspace,
 * copies the selected classes there through TopologyDataProvider, and reopens them as feature
 * classes in lstFeatureClass. BuildTopology depends on that state. It stops editing on the
 * dataset's workspace, creates the topology, adds each collected class as a layer, adds
 * topologyRuleType for each class with its selected subtype, and validates. Only the checked
 * dataset is serialized; every other field is runtime state rebuilt by CheckParaValid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using System.ComponentModel;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 本规则只检查当前已经存在拓扑的要素间的一致性，没有拓扑的要素之间的一致性也不检查
    /// </summary>
    [Serializable]
    public abstract class SingleLayerTopologyRuleBase : TopologyRuleBase
    {
        #region 成员
        /// <summary>
        /// The only serialized member; its class names drive copying, opening and subtype lookup.
        /// </summary>
        protected CheckDataset checkFD;

        /// <summary>
        /// Filled by ValidateTopoDataset with the classes that opened in the temporary workspace.
        /// BuildTopology relies on this list and on topoFeatureDataset, and both are set only by
        /// ValidateTopoDataset.
        /// </summary>
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;        
        /// <summary>
        /// Rule type that CreateTopology adds for every class; this class reads it but does not
        /// assign it.
        /// </summary>
        [NonSerialized]
        protected esriTopologyRuleType topologyRuleType;
        /// <summary>
        /// Receives the topology through the ref parameter of CreateTopology. It stays assigned
        /// even when adding a rule or validating fails afterwards.
        /// </summary>
        [NonSerialized]
        protected ITopology currentTopology;
        [NonSerialized]
        protected IFeatureDataset topoFeatureDataset;
        [NonSerialized]
        IFeatureWorkspace pFeatureWorkspace = null;
        #endregion

        #region 构造函数
        public SingleLayerTopologyRuleBase()
        {
            this.Name = "SingleLayerTopologyRuleBase";
            this.AliasName = "单图层拓扑检查规则基类";
        }
        #endregion
        
        #region 公有属性
        [Category("参数"), Description("需要进行检查的图层集合"), DisplayName("检查图层集合")]
        public CheckDataset CheckDataset
        { 
            get { return checkFD;  } 
            set { checkFD = value; } 
        }
        #endregion

        #region 公有方法
        /// <summary>
        /// Returns false at the first failed step and logs a message for each step made here. A
        /// true result also means the data has been copied and topoFeatureDataset and
        /// lstFeatureClass are set.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            //检查数据集是否设置
            if (checkFD == null)
            {
                this.AddLogMessage("未设置检查图层集合！");
                return false;
            }
            //检查图层集合数据是否存在
            List<CheckClass> lstClasses = checkFD.CheckClassList;
            if (lstClasses == null || lstClasses.Count == 0)
            {
                this.AddLogMessage("待检数据集中没有选中任何参加拓扑的图层！");
                return false;
            }
            if (!ValidateTopoDataset())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds no step of its own to the base run.
        /// </summary>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 私有方法
       
        #region 得到当前需要检查的要素类
        /// <summary>
        /// Opens the class by its name alone. If the class is missing from the temporary workspace,
        /// or the workspace is not an IFeatureWorkspace, the exception is logged and null is
        /// returned instead of stopping the caller.
        /// </summary>
        private IFeatureClass getCheckFC(Valralia.ADF.GIS.CheckerCore.Rules.IRule pRule, CheckClass checkClass, IWorkspace targetTopoWkspace)
        {
            string strName = checkClass.Name;
            IFeatureWorkspace pFW=targetTopoWkspace as IFeatureWorkspace;
            try
            {
                return pFW.OpenFeatureClass(strName);
            }
            catch(Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
        }
        #endregion

        #region 初始化拓扑数据
        /// <summary>
        /// Copies the selected classes from the task's topology workspace into its temporary one,
        /// inside the dataset named TopologyDatasetName and filtered by WhereClauses. The count
        /// returned through the ref argument becomes TotalCount. Any exception is logged and
        /// reported as false.
        /// </summary>
        private bool InitTopologyData()
        {
            bool bCreateTopoData = false;
            try
            {
                TopologyDataProvider topoDataProvider = new TopologyDataProvider();
                topoDataProvider.CheckClassList = checkFD.CheckClassList;
                topoDataProvider.SourceWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                topoDataProvider.TargetWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp;
                topoDataProvider.TargetFeatureDatasetName = this.TopologyDatasetName;
                topoDataProvider.WhereClauses = this.WhereClauses;
                int nLuyeOIDCount = 0;
                bCreateTopoData = topoDataProvider.CopyData(this, ref nLuyeOIDCount);
                this.TotalCount = nLuyeOIDCount;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                bCreateTopoData = false;
            }

            return bCreateTopoData;
        }
        #endregion

        #region 停止图层集合的编辑
        /// <summary>
        /// StopEditing(true) saves pending edits before ending the session; a workspace that is not
        /// being edited is left alone.
        /// </summary>
        private void StopEdit(IFeatureDataset featureDataset)
        {
            IWorkspaceEdit pWorkSpaceEdit = featureDataset.Workspace as IWorkspaceEdit;
            if (pWorkSpaceEdit.IsBeingEdited())
            {
                 pWorkSpaceEdit.StopEditOperation();
                 pWorkSpaceEdit.StopEditing(true);
            }
        }
        #endregion

        #region 创建拓扑工具类
        /// <summary>
        /// All layers are added before any rule, and validation comes last. A null topology, a
        /// failed rule or a null validated envelope each end with false and a log message;
        /// exceptions are logged and also give false.
        /// </summary>
        private bool CreateTopology(IFeatureDataset featureDataset, string strTopoName, ref ITopology topology)
        {
            try
            {
               
                TopologyHelper pTopoHelper = new TopologyHelper(); ;
                topology = pTopoHelper.CreateTopology(featureDataset, strTopoName, topologyTolerance);
                if (topology == null)
                {
                    this.AddLogMessage("创建拓扑失败");
                    return false;
                }
                foreach (IFeatureClass featureClass in lstFeatureClass)
                {
                    pTopoHelper.AddTopoLayer(featureClass, topology);
                }
                
                int subtype = -1;
                foreach (IFeatureClass featureClass in lstFeatureClass)
                {
                    subtype = getSubtypeByClass(featureClass);
                    // A failed rule is logged and fails creation before validation.
                    if (!pTopoHelper.AddTopoRule(topology, featureClass, topologyRuleType, subtype))
                    {
                        this.AddLogMessage(((IDataset)featureClass).Name + "添加拓扑规则:" + topologyRuleType.ToString() + "出错");
                        return false;
                    }
                }
                IEnvelope pTopoGraph = pTopoHelper.ValidateTopology(topology);
                if (pTopoGraph == null)
                {
                    this.AddLogMessage("验证拓扑失败！");
                    return false;
                }
            }
            catch(Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }
        #endregion

        #region 依据图层得到其子类型（如果没有子类型则返回-1）
        /// <summary>
        /// Matches by case-insensitive name and takes the first match. Example: a class named
        /// "dltb" against a check class "DLTB" whose SubTypes.SelSubtype is 2 returns 2. No match,
        /// no SubTypes, or an object that is not an IDataset returns -1.
        /// </summary>
        private int getSubtypeByClass(IFeatureClass featureClass)
        {
            int subtype = -1;
            IDataset dataset=featureClass as IDataset;
            if(dataset==null)
            {
                return subtype;
            }
            List<CheckClass> lstCheckClass = checkFD.CheckClassList;
            CheckClass checkClass=null;
            //判断检查项中是否有子类型
            for (int i = 0; i < lstCheckClass.Count;i++ )
            {
                checkClass=lstCheckClass[i];
                if (checkClass.Name.ToLower() == dataset.Name.ToLower())
                {
                    if (checkClass.SubTypes == null)
                    {
                        break;
                    }
                    subtype = checkClass.SubTypes.SelSubtype;
                    break;
                }
            }
            return subtype;
        }
        #endregion

        #region 验证拓扑数据集
        protected bool ValidateTopoDataset()
        {
            // A task workspace that is not a feature workspace fails here, before anything is
            // copied.
            pFeatureWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp as IFeatureWorkspace;
            if (pFeatureWorkspace == null)
            {
                this.AddLogMessage("打开拓扑数据库失败！");
                return false;
            }
            try
            {
                // A dataset that cannot be opened throws; the exception is logged and validation
                // fails.
                topoFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(this.TopologyDatasetName);
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }

            if (!InitTopologyData())
            {
                this.AddLogMessage("拓扑数据库中未导入任何图层！");
                return false;
            }

            //创建检查项对应的要素类列表
            IFeatureClass pFC = null;
            // Rebuilt on every call, so repeated validation does not accumulate classes. Classes
            // that fail to open are dropped without a message, and only an empty result stops the
            // check.
            lstFeatureClass = new List<IFeatureClass>();
            for (int i = 0; i < checkFD.CheckClassList.Count; i++)
            {
                pFC = getCheckFC(this, checkFD.CheckClassList[i], ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspaceTemp);
                if (pFC != null)
                {
                    lstFeatureClass.Add(pFC);
                }
            }
            if (lstFeatureClass.Count == 0)
            {
                this.AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不存在，将不会进行检查！");
                return false;
            }
            return true;
        }
        #endregion

        #region 创建拓扑
        protected bool BuildTopology()
        {
            bool createFlag = false;
            try
            {
                // The name from TopologyUtility is stored on the rule before CreateTopology
                // creates the topology under it.
                this.TopologyName = TopologyUtility.GetTopologyName(this);
                List<CheckClass> lstCheckClasses = checkFD.CheckClassList;
                //在创建临时拓扑数据集前停止目标工作空间的编辑，临时数据集的编辑必须要求目标工作空间的编辑是停止的，否则创建临时数据集的过程无法写入数据
                StopEdit(topoFeatureDataset);
                createFlag = this.CreateTopology(topoFeatureDataset, this.TopologyName, ref currentTopology);
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            return createFlag;
        }
        #endregion
       
        #endregion
    }
}
