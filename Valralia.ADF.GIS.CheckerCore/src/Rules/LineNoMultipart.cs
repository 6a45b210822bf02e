/*
 * Topology rule that reports line features made of more than one part. CheckParaValid accepts the
 * topology dataset if at least one of its classes is a line layer and logs the names of any
 * others. Execute builds the topology for this rule type and then collects the topology errors
 * class by class into results.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 单线图层线必须为简单线
    /// </summary>
    [Serializable]
    public class LineNoMultipart : SingleLayerTopologyRuleBase
    {
        public LineNoMultipart()
        {
            this.Name = "LineNoMultipart";
            this.AliasName = "线必须为简单线";
            this.helpString = "线要素必须单独，不能相互接触、重叠。违反规则的地方产生线错误，修正的方法是将接触的地方合并，" +
                                            "成为一个要素，或移动后分离。";
            this.topologyRuleType = esriTopologyRuleType.esriTRTLineNoMultipart;
        }

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;

            //拓扑数据集的图层必须是线图层

            int lineCount = 0;
            // Collects the names of non-line classes as a comma list; for example, classes A
            // (line), B and C (polygons) give "B,C", are logged, and validation still passes.
            string notLineId = "";
            foreach (CheckClass classObj in this.checkFD.CheckClassList)
            {
                if (classObj.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (notLineId == "")
                        notLineId = classObj.Name;
                    else
                        notLineId += "," + classObj.Name;
                    continue;
                }
                lineCount++;
            }
            // Validation fails only when no class at all is a line layer.
            if (lineCount == 0)
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }
            if (notLineId != "")
                AddLogMessage("待检数据集中参加拓扑的图层：" + notLineId + "不是线图层，将不会进行检查！");
            return true;
        }

        public override bool Execute()
        {
            if (!base.Execute())
                return false;

            // The rule type is set again right before BuildTopology, which builds the topology for
            // this rule.
            topologyRuleType = esriTopologyRuleType.esriTRTLineNoMultipart;
            if (!this.BuildTopology())
                return false;

            TopologyHelper topoHelper = new TopologyHelper();
            // One list is passed by ref to GetTopoErrorFeature for every class, and its contents
            // are added to this.results after each call.
            List<CheckError> results = new List<CheckError>();
            foreach (CheckClass classObj in this.checkFD.CheckClassList)
            {
                topoHelper.GetTopoErrorFeature(this.currentTopology,
                                                      this.topologyRuleType,
                                                      this, classObj.Name,
                                                      ref results);
                if (results.Count > 0)
                    this.results.AddRange(results);
            }
            return true;
        }
    }
}
