/*
 * Topology rule that reports intersections between line features in the same layer. CheckParaValid
 * accepts the dataset only when at least one of the chosen classes is a line layer, and it logs
 * the names of any classes that are not. Execute relies on the base class to copy the data and
 * open the classes, builds a topology with the line-intersection rule type, and then gathers that
 * rule's errors class by class into results.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using stdole;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesFile;

using Valralia.ADF.GIS.CheckerCore.Properties;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 线不能相交
    /// </summary>
    [Serializable]
    public class LineNoIntersection : SingleLayerTopologyRuleBase
    {
        public LineNoIntersection()
        {
            Name = "LineNoIntersection";
            AliasName = "同一层中的两个线要素不能相交";
            helpString = "同一要素中，线与线不能相交，例如，河流、宗地边界（这里不是多边形边界，是线要素）。违反规则的地方产生线错误，修正的方法是重合处合并，相交处打断。";

            topologyRuleType = ESRI.ArcGIS.Geodatabase.esriTopologyRuleType.esriTRTLineNoIntersection;
        }

        #region 检查参数设置

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            //增加对线图层的过滤
            int iCountLine = 0;
            // Collects non-line class names joined by commas; for example, classes A and B that
            // are not lines give "A,B".
            string strNotLine = "";
            foreach (CheckClass checkClass in checkFD.CheckClassList)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (strNotLine == "")
                    {
                        strNotLine = checkClass.Name;
                    }
                    else
                    {
                        strNotLine = strNotLine + "," + checkClass.Name;
                    }
                }
                else
                {
                    iCountLine++;
                }
            }

            // Fails only when no class at all is a line layer. A mix of line and other classes
            // passes, with a log message that names the others.
            if (iCountLine == 0)
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }

            if (strNotLine != "")
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + strNotLine + "不是线图层，将不会进行检查！");
            }

            return true;
        }
        #endregion

        public override bool Execute()
        {
            if (!base.Execute()) return false;
            // topologyRuleType is NonSerialized, so a rule restored by deserialization has lost
            // the value the constructor set. Assigning it again here, before BuildTopology, makes
            // CreateTopology add the intended rule.
            topologyRuleType = ESRI.ArcGIS.Geodatabase.esriTopologyRuleType.esriTRTLineNoIntersection;


            // BuildTopology uses topoFeatureDataset and topoLayerList, which base.Execute
            // prepares, so it has to run after that call.
            if (!BuildTopology()) return false;

            TopologyHelper tHelper = new TopologyHelper();
            List<CheckError> errorList = new List<CheckError>();

            //检查拓扑错误要素
            foreach (CheckClass item in checkFD.CheckClassList)
            {
                // Whatever errorList holds after each call is appended to results.
                tHelper.GetTopoErrorFeature(currentTopology, topologyRuleType, this, item.Name, ref errorList);
                if (errorList.Count > 0)
                {
                    results.AddRange(errorList);
                }
            }

            return true;
        }
    }
}
