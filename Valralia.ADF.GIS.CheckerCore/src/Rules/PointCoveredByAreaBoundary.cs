/*
 * Runs a topology check that requires every point of the origin layer to lie on a boundary of the
 * destination polygon layer. CheckParaValid rejects the rule unless the origin is a point layer
 * and the destination is a polygon layer. Execute then builds the topology and passes error
 * collection to TopologyHelper, which fills the shared results list.
 */
using System;
using ESRI.ArcGIS.ADF;
using DevExpress.XtraBars;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using System.Xml.Serialization;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 点必须被另外一个面层的边界所覆盖
    /// </summary>
    [Serializable]
    public class PointCoveredByAreaBoundary : RelationLayerTopologyRuleBase
    {
        public PointCoveredByAreaBoundary()
        {
            AliasName = "点必须被另外一个面层的边界所覆盖";
            Name = "PointCoveredByAreaBoundary";
            helpString = "点必须在多边形边界上。例如，有一个点要素类代表公共汽车站，另有一个多边形要素类代表地块，按本规则，公共汽车站必须位于地块的边界上。另一个例子是行政界碑必须落在行政区多边形的边界上。不满足该规则的点要素被标记为错误";
            topologyRuleType = esriTopologyRuleType.esriTRTPointCoveredByAreaBoundary;//13
        }

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;

            if (OriginClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
            {
                AddLogMessage("待检数据集中参加拓扑的源图层：" + OriginClass.Name + "不是点图层，无法进行检查！");
                return false;
            }
            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            // The rule type is set again right before BuildTopology, so the topology is always
            // built for this rule whatever the field held before.
            topologyRuleType = esriTopologyRuleType.esriTRTPointCoveredByAreaBoundary;//13
            if (!BuildTopology())
                return false;

            TopologyHelper topoHelper = new TopologyHelper();
            string ruleFlag = GetRuleFlag();
            // Errors are appended to the shared results list, passed by ref, and are tagged with
            // this rule and its flag.
            topoHelper.GetTopoErrorFeature(currentTopology, topologyRuleType, this, ruleFlag, ref results);
            return true;
        }
    }
}
