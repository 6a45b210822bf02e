/*
 * Topology rule that reports line ends touching no other line. CheckParaValid accepts the dataset
 * if at least one participating class is a line layer, and it logs the names of the classes that
 * are not. Execute runs the base checks and builds the topology. It then asks TopologyHelper for
 * the LineNoDangles errors of each check class and appends them to results.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 线悬挂点规则
    /// </summary>
    [Serializable()]
    public class LineNoDangles : SingleLayerTopologyRuleBase
    {
        /// <summary>
        /// 构造线悬挂点规则
        /// </summary>
        public LineNoDangles()
        {
            Name = "LineNoDangles";
            AliasName = "悬挂点检查";
            helpString = "不允许线要素有悬结点，即每一条线段的端点都不能孤立，必须和本要素中其他要素或和自身相接触。例如，宗地边界线段不能有悬结点。违反规则的地方将产生点错误，修正的方法是将有悬点的线段延伸到其他要素上，或者将长出的部分截断后删除。";
            topologyRuleType = esriTopologyRuleType.esriTRTLineNoDangles;
        }

        /// <summary>
        /// 检查传入参数是否合法
        /// </summary>
        /// <returns>合法返回true，否则返回false</returns>
        public override bool CheckParaValid()
        {
            // Non-line classes are gathered into a comma-separated list of names and counted apart
            // from line classes. For example, Road as a line and Parcel as a polygon give
            // iValidNumb 1 and strFileNames Parcel, so a message is logged and true is returned.
            if (!base.CheckParaValid()) return false;
            int iValidNumb = 0;
            string strFileNames = "";

            //检查的任务中所有的拓扑的要素均必须是线图层
            foreach (CheckClass checkClass in checkFD.CheckClassList)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (strFileNames == "")
                        strFileNames = checkClass.Name;
                    else
                        strFileNames = strFileNames + "," + checkClass.Name;
                }
                else
                    iValidNumb++;
            }

            // Validation fails only when no class is a line layer.
            if (iValidNumb == 0)
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }

            // Non-line layers produce only a log message, not a failure.
            if (strFileNames != "")
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + strFileNames + "不是线图层，将不会进行检查！");
            }

            return true;
        }

        /// <summary>
        /// 执行一致性检查规则中的检查方法
        /// </summary>
        /// <returns>成功返回true，否则返回false</returns>
        public override bool Execute()
        {
            //检查配置参数是否满足执行要求
            if (!base.Execute())
            {
                return false;
            }
            // The rule type is set again before the topology is built, because BuildTopology and
            // the error lookup both rely on this field.
            topologyRuleType = esriTopologyRuleType.esriTRTLineNoDangles;

            //构建拓扑
            if (!BuildTopology()) return false;

            TopologyHelper topologyHelper = new TopologyHelper();
            List<CheckError> errorList = new List<CheckError>();
            foreach (CheckClass checkClass in checkFD.CheckClassList)
            {
                // errorList is passed by reference for every class, and whatever it holds after
                // the call is appended to results.
                topologyHelper.GetTopoErrorFeature(currentTopology, topologyRuleType, this, checkClass.Name, ref errorList);
                if (errorList.Count > 0)
                {
                    results.AddRange(errorList);
                }
            }

            return true;
        }
    }
}
