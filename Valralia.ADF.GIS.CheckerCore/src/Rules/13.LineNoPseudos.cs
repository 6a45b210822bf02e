/*
 * Topology rule that flags pseudo nodes on line layers by using the ArcGIS esriTRTLineNoPseudos
 * rule. Validation requires at least one line layer among the classes of the checked feature
 * dataset; other layer types only produce a warning. Execute builds the topology through the base
 * class and then collects the topology errors class by class into results.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// LineNoPseudos，检查伪节点。
    /// </summary>
    [Serializable] 
    public class LineNoPseudos : SingleLayerTopologyRuleBase
    {
        /// <summary>
        /// LineNoPseudos构造函数。
        /// </summary>
        public LineNoPseudos()
        {
            Name = "LineNoPseudos";
            AliasName = "伪节点检查";
            helpString = "不能有伪结点，即线段的端点不能仅仅是两个端点的接触点（自身首位接触是例外），例如河流。违反规则的地方将产生点错误，修正的方法是将伪结点两边的线段合并为一个条线，伪结点自然消除。";
            // The rule type is also set again in Execute, before BuildTopology.
            topologyRuleType = esriTopologyRuleType.esriTRTLineNoPseudos;
        }

        /// <summary>
        /// 检查参数合法性。
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            int count = 0;
            string strTmp = "";
            // Example: classes Rivers (line), Lakes (polygon) and Wells (point) give count 1 and
            // strTmp "Lakes,Wells", so a warning is logged and validation still passes.
            foreach (CheckClass checkClass in checkFD.CheckClassList)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (strTmp == "")
                    {
                        strTmp = checkClass.Name;
                    }
                    else
                    {
                        strTmp = strTmp + "," + checkClass.Name;
                    }
                }
                else
                {
                    count++;
                }
            }
            // Only a dataset with no line classes at all fails validation.
            if (count == 0)
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }

            if (strTmp != "")
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + strTmp + "不是线图层，将不会进行检查！");
            }
            return true;
        }
 
        /// <summary>
        /// 运行检查。
        /// </summary>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            // Set again here so BuildTopology uses the pseudo-node rule even if the field was
            // changed after construction.
            topologyRuleType = esriTopologyRuleType.esriTRTLineNoPseudos;
            if (!BuildTopology())
            {
                return false;
            }

            TopologyHelper topoHelper = new TopologyHelper();
            List<CheckError> chkErrList = new List<CheckError>();

            // Every class in the list is queried, including non-line ones. chkErrList is a single
            // list passed by reference to each call, and its full contents after each call are
            // appended to results.
            foreach (CheckClass checkClass in checkFD.CheckClassList)
            {
                topoHelper.GetTopoErrorFeature(currentTopology, topologyRuleType, this, checkClass.Name, ref chkErrList);
                if (chkErrList.Count > 0)
                {
                    results.AddRange(chkErrList);
                }
            }

            // Returns true once the topology is built, whether or not errors were found.
            return true;
        }
    }
}
