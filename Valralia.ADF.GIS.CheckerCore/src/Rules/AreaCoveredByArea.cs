/*
 * Topology rule requiring each polygon of the origin layer to lie within a single polygon of the
 * destination layer. CheckParaValid runs the base checks and then rejects any layer that is not a
 * polygon layer, logging the reason. Execute runs the base step, builds the topology for this rule
 * type and passes it to TopologyHelper, which gathers the violating features into results.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using Valralia.ADF.GIS.Utility;


namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 每个多边形要素都要被另一个要素类中的单个多边形覆盖
    /// </summary>
    /// <remarks></remarks>
    [Serializable()]
    public class AreaCoveredByArea : RelationLayerTopologyRuleBase
    {
        public AreaCoveredByArea()
            : base()
        {
            AliasName = "每个多边形要素都要被另一个要素类中的单个多边形覆盖";
            Name = "AreaCoveredByArea";
            helpString = "每个多边形要素都要被另一个要素类中的单个多边形覆盖。例如，建筑物多边形必须在宗地多边形内，不能出现跨越。不满足规则的地方产生多边形错误，修正的方法是调整第一类多边形，使它们不要和第二类有交叉，或者扩大第二个要素类中的某些多边形，使它们能覆盖第一类中的错误多边形。";
            topologyRuleType = esriTopologyRuleType.esriTRTAreaCoveredByArea;
        }

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // Both layers must be polygons; the origin is tested first, so only the first mismatch
            // is logged before the check stops.
            if (OriginClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                this.AddLogMessage("待检数据集中参加拓扑的源图层：" + OriginClass.Name + "不是面图层，无法进行检查！");
                return false;
            }
            if (DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                this.AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是面图层，无法进行检查！");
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
            // Set again before BuildTopology so the topology is built for this rule even if the
            // field was changed after construction.
            topologyRuleType = esriTopologyRuleType.esriTRTAreaCoveredByArea;
            if (!BuildTopology())
            {
                return false;
            }
            TopologyHelper tempTopo = new TopologyHelper();
            string strRuleFlag = GetRuleFlag();
            // results is passed by reference so the helper can add to it or replace it.
            tempTopo.GetTopoErrorFeature(currentTopology, topologyRuleType, this, strRuleFlag, ref results);
            return true;

        }
    }
}
