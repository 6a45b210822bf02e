/*
 * Topology rule requiring each line in the origin layer to be covered by lines of the destination
 * layer. It follows the same path as AreaCoveredByArea: base validation plus a check that both
 * layers are line layers, then base execution, topology building for this rule type, and
 * collection of errors into results through TopologyHelper.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.Geoprocessing;
using Valralia.ADF.GIS.Utility;
namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 线段必须被另一要素类中的线段覆盖
    /// </summary>
    /// <remarks></remarks>
    [Serializable()]
    public class LineCoveredByLineClass : RelationLayerTopologyRuleBase
    {
        public LineCoveredByLineClass() : base()
        {
            Name = "LineCoveredByLineClass";
            AliasName = "线段必须被另一要素类中的线段覆盖";
            helpString = "某个要素类中的线段必须被另一要素类中的线段覆盖。例如，公交线路必须在道路上行驶。违反规则的地方将产生线错误，修正的方法是将错误线段删除，再重新输入正确的。";
            topologyRuleType = esriTopologyRuleType.esriTRTLineCoveredByLineClass;
        }

        public override bool CheckParaValid()
        {          
            if (!base.CheckParaValid())
            {
                return false;
            }
            // The origin is tested before the destination, so only the first non-line layer is
            // reported.
            if (OriginClass.FeatureLayerType != enumFeatureLayerType.FTLine)
            {
                this.AddLogMessage("待检数据集中参加拓扑的源图层：" + OriginClass.Name + "不是线图层，无法进行检查！");
                return false;
            }
            if (DestinationClass.FeatureLayerType != enumFeatureLayerType.FTLine)
            {
                this.AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是线图层，无法进行检查！");
                return false;
            }
            return true;
        }
        
        public override Boolean Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            // Reassigned so that BuildTopology and the error query use this rule type whatever the
            // field held before.
            topologyRuleType = esriTopologyRuleType.esriTRTLineCoveredByLineClass;
            if (!BuildTopology())
            {
                return false;
            }
            TopologyHelper tempTopo = new TopologyHelper();
            string strRuleFlag = GetRuleFlag();
            // Errors are read only after BuildTopology succeeds; a failed build returns false
            // before results is touched in this method.
            tempTopo.GetTopoErrorFeature(currentTopology, topologyRuleType, this, strRuleFlag, ref results);
            return true;
        }
    }
}
