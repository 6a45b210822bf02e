/*
 * Defines a two-layer topology check that requires each boundary of the origin polygon layer to be
 * covered by boundaries of the destination polygon layer. Validation adds a polygon test for both
 * layers after the base checks. Execution relies on the base chain to prepare the topology dataset
 * and copy both layers into it, then builds a topology with this single rule and collects its
 * errors into the shared results.
 */
using System;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 某个多边形要素类的边界线在另一个多边形要素类的边界上
    /// </summary>
    [Serializable]
    public class AreaBoundaryCoveredByAreaBoundary : RelationLayerTopologyRuleBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AreaBoundaryCoveredByAreaBoundary()
        {
            AliasName = "某个多边形要素类的边界线在另一个多边形要素类的边界上";
            Name = "AreaBoundaryCoveredByAreaBoundary";
            helpString = "某个多边形要素类的边界线在另一个多边形要素类的边界上。例如，县、市边界上必须有乡、镇边界，而且前者的边界必须被后者所重合。违反规则的地方将产生线错误，修正的方法是手工编辑边界。";
            topologyRuleType = esriTopologyRuleType.esriTRTAreaBoundaryCoveredByAreaBoundary;
        }

        /// <summary>
        /// 检查参数合法性：规定必须按照GB24356-2009中规定的几项数据检查进行检查
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Base validation runs first because it confirms both layers resolve to source feature
            // classes before FeatureLayerType is read on them below.
            if (!base.CheckParaValid())
            {
                return false;
            }

            //必须是面
            if (OriginClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的源图层：" + OriginClass.Name + "不是面图层，无法进行检查！");
                return false;
            }
            if (DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 两个图层拓扑不变的规则都可执行这个方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
                return false;

            //生成拓扑
            topologyRuleType = esriTopologyRuleType.esriTRTAreaBoundaryCoveredByAreaBoundary;
            // BuildTopology uses the topology dataset that base.Execute opened and filled, so it
            // must come after that call.
            if (!BuildTopology())
                return false;

            //执行拓扑规则
            TopologyHelper pTopologyHelper = new TopologyHelper();
            string ruleFlag = GetRuleFlag();
            // Errors of this rule type found in currentTopology are added to results by reference,
            // tagged with ruleFlag, which is the origin layer name followed by the destination
            // layer name.
            pTopologyHelper.GetTopoErrorFeature(currentTopology,topologyRuleType, this,ruleFlag, ref results);
            
            return true;
        }
    }
}
