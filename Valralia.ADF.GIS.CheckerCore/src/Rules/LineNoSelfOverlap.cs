/*
 * Runs a single-layer topology check that flags line features overlapping themselves.
 * CheckParaValid has to pass first: it requires at least one line layer in checkFD and logs any
 * other layers, which stay in the list. Execute then runs the base setup, builds a topology
 * holding only this rule, and gathers the errors for each layer into results.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 线不自相重叠规则
    /// </summary>
    [Serializable]
    public class LineNoSelfOverlap : SingleLayerTopologyRuleBase
    {
        public LineNoSelfOverlap()
        {
            Name = "LineNoSelfOverlap";
            AliasName = "线不自相重叠";
            helpString = "线要素不能和自己重叠，例如，街道。违反规则的地方产生线错误，修正的方法是截断、删除重叠部分。";
            topologyRuleType = esriTopologyRuleType.esriTRTLineNoSelfOverlap;
        }


        /// <summary>
        /// 检查参数是否合法
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            //首先调用父类的合法性检查
            if (!base.CheckParaValid())
            {
                return false;
            }
            //还具备的条件：
            //1、单要素数据集并且要素图层必须是线
            int countLine = 0;
            string strOtherName = "";
            // Counts the line layers and joins the names of all the others with commas. For
            // example, line layer A and polygon layers B and C give countLine 1 and "B,C".
            foreach (CheckClass cClass in checkFD.CheckClassList)
            {
                if (cClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (strOtherName == "")
                        strOtherName = cClass.Name;
                    else
                        strOtherName += "," + cClass.Name;
                }
                else
                {
                    countLine += 1;
                }
            }
            if (countLine == 0)
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }
            // Non-line layers only produce a log message here. The method still returns true, so
            // checking goes ahead for the line layers.
            if (strOtherName != "")
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + strOtherName + "不是线图层，将不会进行检查！");
            }
            return true;
        }

        public override bool Execute()
        {
            //调用父类中的构建拓扑的方法
            if (!base.Execute())
            {
                return false;
            }

            // Set again just before BuildTopology and the error query, so both use the line
            // self-overlap rule whatever value base.Execute left in the field.
            topologyRuleType = esriTopologyRuleType.esriTRTLineNoSelfOverlap;

            //调用父类中的 构建一个只有本拓扑图层的拓扑 方法
            if (!BuildTopology())
            {
                return false;
            }

            //开始计算规则
            TopologyHelper th = new TopologyHelper();
            List<CheckError> list_check = new List<CheckError>();
            foreach (CheckClass cClass in checkFD.CheckClassList)
            {
                // list_check is passed by ref and reused across layers. results takes its contents
                // after each call whenever it holds any errors.
                th.GetTopoErrorFeature(currentTopology, topologyRuleType, this, cClass.Name, ref list_check);
                if (list_check.Count > 0)
                {
                    results.AddRange(list_check);
                }
            }
            return true;
        }
    }
}
