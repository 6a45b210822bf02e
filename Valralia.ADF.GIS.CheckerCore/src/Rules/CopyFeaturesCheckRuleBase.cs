/*
 * Runs a check on copied features. Execute first runs the base rule, then prepares a topology
 * dataset in the task's topology workspace and stores its name on the current task. InitData then
 * reads that stored name, with "dataset" as the fallback, and copies the given check classes from
 * the checked object's source workspace into it. Because InitData depends on that name, Execute
 * should run first. DeleteTopoDataset removes the temporary dataset and the point-overlap classes
 * afterwards. The shared state is ApplicationUtility.CurrentRuntime.CurrentTask. Failures are
 * logged and reported as false, not thrown.
 */
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 拷贝要素类检查的基类
    /// </summary>
    [Serializable()]
    public abstract class CopyFeaturesCheckRuleBase : RuleBase
    {
        /// <summary>
        ///  构造函数
        /// </summary>
        public CopyFeaturesCheckRuleBase()
        {
            this.Name = "CopyFeaturesCheckRuleBase";
            this.AliasName = "要素拷贝后进行检查";
        }
        /// <summary>
        /// 检查规则的执行条件
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Topology setup happens only after the base rule's own execution succeeds; either failure
        /// returns false.
        /// </summary>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            if (!CreateTopoDataset())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true only if the copy succeeds. The number of features the provider reports is
        /// stored in TotalCount, and any exception is logged and turns into false.
        /// </summary>
        public bool InitData(List<CheckClass> checkList)
        {
            bool bRet = false;
            try
            {
                // Resolves to the name CreateTopoDataset stored on the task, or to "dataset" when
                // none is set.
                string topoDatasetname = GetTopDatasetName();
                TopologyDataProvider provider = new TopologyDataProvider();
                provider.CheckClassList = checkList;

                //这里认为shp目录下的文件和检测集被检层同一个数据源（shp,gdb）
                provider.SourceWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;
                // The copy's target is the same topology workspace that CreateTopoDataset
                // initialized.
                provider.TargetWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;

                provider.TargetFeatureDatasetName = topoDatasetname;
                // The rule's WhereClauses go to the provider, which uses them to filter what gets
                // copied.
                provider.WhereClauses = WhereClauses;

                int totalCount = 0;
                bRet = provider.CopyData(this, ref totalCount);
                this.TotalCount = totalCount;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// 创建拓扑数据集
        /// </summary>
        /// <returns></returns>
        private bool CreateTopoDataset()
        {
            try
            {
                #region 初始化拓扑数据集
                // A missing topology workspace is reported in the rule log rather than thrown.
                if (ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace == null)
                {
                    this.AddLogMessage("打开拓扑数据集失败！");
                    return false;
                }
                string topoDatasetname = string.Empty;
                CheckTask currentTask = ApplicationUtility.CurrentRuntime.CurrentTask;
                TaskDataProvider provider = new TaskDataProvider(currentTask);
                // InitTopoWorkspace fills topoDatasetname through the ref parameter. Storing it on
                // the task on the next line is what lets GetTopDatasetName find it later.
                provider.InitTopoWorkspace(ref topoDatasetname);
                ApplicationUtility.CurrentRuntime.CurrentTask.TopoDatasetName = topoDatasetname;
                #endregion
            }
            catch (Exception error)
            {
                LogHelper.Error.Append(error);

                return false;
            }
            return true;
        }
        /// <summary>
        /// 删除拓扑数据集
        /// </summary>
        public bool DeleteTopoDataset()
        {
            IFeatureWorkspace Workspace = null;
            try
            {
                Workspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace as IFeatureWorkspace;
                // The dataset name here is the fixed "dataset", not the one stored on the task. A
                // failed dataset deletion returns false before the feature classes are touched.
                if (DataTransferManger.IsExistOfFeatureDataset(Workspace, "dataset"))
                {
                    if (!DataTransferManger.DeleteFeatureDataset(Workspace, "dataset"))
                    {
                        this.AddLogMessage("删除临时数据集失败！");
                        return false;
                    }
                }
                // These two feature classes are removed whenever they exist, and the results of
                // their deletion calls are not checked.
                if (DataTransferManger.IsExistOfFeatureClass(Workspace, "PointOverCheck"))
                {
                    DataTransferManger.DeleteFeatureClass(Workspace, "PointOverCheck");
                }
                if (DataTransferManger.IsExistOfFeatureClass(Workspace, "PointOverCheck_1"))
                {
                    DataTransferManger.DeleteFeatureClass(Workspace, "PointOverCheck_1");
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }
        #region 私有方法
        /// <summary>
        /// 获取拓扑数据集的名称
        /// </summary>
        /// <returns></returns>
        private string GetTopDatasetName()
        {
            // Stays empty when there is no runtime or task, and then the fallback below applies.
            string topoDatasetname = string.Empty;
            if (ApplicationUtility.CurrentRuntime != null
                && ApplicationUtility.CurrentRuntime.CurrentTask != null)
            {
                topoDatasetname = ApplicationUtility.CurrentRuntime.CurrentTask.TopoDatasetName;
            }
            if (string.IsNullOrEmpty(topoDatasetname))
            {
                topoDatasetname = "dataset";
            }
            return topoDatasetname;
        }
        #endregion
    }
}
