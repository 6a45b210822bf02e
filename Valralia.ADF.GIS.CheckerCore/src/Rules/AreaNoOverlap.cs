/*
 * Flags polygons that overlap other polygons within the same feature class, using a topology rule.
 * The constructor sets the display text and the topology rule type. CheckParaValid counts the
 * polygon layers among the dataset's check classes. It rejects the rule when none are polygons,
 * and otherwise only logs the names of the layers that are not polygons. Execute runs the base
 * steps, builds the topology, then gathers topology errors class by class into results.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class AreaNoOverlap : SingleLayerTopologyRuleBase
    {
        public AreaNoOverlap()
        {
            this.AliasName = "同一多边形要素类中多边形之间不能重叠";
            this.Name = "AreaNoOverlap";
            base.helpString = "同一多边形要素类中多边形之间不能重叠（几个多边形边界共享一个点或共享一条边不算重叠）。例如，宗地之间不能有重叠，行政区不能有重叠。重叠的部分将产生多边形错误，修正错误的方法有三种：一是删除重叠部分，留出空白；二是将重叠的部分并到某个多边形；三是在重叠部分新增多边形，并删除原来的重叠部分。";
            base.topologyRuleType = esriTopologyRuleType.esriTRTAreaNoOverlap;
        }
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // The counter tracks polygon layers, while the names of all other layers are joined
            // with commas into one warning; for example, two line layers A and B give "A,B".
            int iPolygonLclsCount = 0;
            string warningMessage = "";
            foreach (CheckClass lcls in this.checkFD.CheckClassList)
            {
                if (lcls.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    if (warningMessage == "")
                    {
                        warningMessage = lcls.Name;
                    }
                    else
                    {
                        warningMessage = warningMessage + "," + lcls.Name;
                    }
                }
                else
                {
                    iPolygonLclsCount++;
                }
            }
            // The rule is rejected only when no polygon layer was found, which includes an empty
            // class list; a mix of layer types passes with a warning.
            if (iPolygonLclsCount == 0)
            {
                this.AddLogMessage("待检数据集中参加拓扑的图层：" + this.checkFD.ToString() + "均不是面图层，将不会进行检查！");
                return false;
            }
            if (warningMessage != "")
            {
                this.AddLogMessage("待检数据集中参加拓扑的图层：" + warningMessage + "不是面图层，将不会进行检查！");
            }
            return true;
        }
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            base.topologyRuleType = esriTopologyRuleType.esriTRTAreaNoOverlap;
            if (!base.BuildTopology())
            {
                return false;
            }
            TopologyHelper topologyHelper = new TopologyHelper();
            // One list is reused for every class, and it is cleared before each call so that
            // results receives only the errors of the class just queried, not those of earlier
            // classes a second time.
            List<CheckError> pErrorFeatures = new List<CheckError>();
            foreach (CheckClass checkclass in this.checkFD.CheckClassList)
            {
                if (pErrorFeatures.Count > 0)
                {
                    pErrorFeatures.Clear();
                }
                // Errors are fetched per class by its name from the topology that BuildTopology
                // prepared above.
                topologyHelper.GetTopoErrorFeature(currentTopology, topologyRuleType, this, checkclass.Name, ref pErrorFeatures);
                if (pErrorFeatures.Count > 0)
                {
                    results.AddRange(pErrorFeatures);
                }
            }
            return true;
        }

    }
}
