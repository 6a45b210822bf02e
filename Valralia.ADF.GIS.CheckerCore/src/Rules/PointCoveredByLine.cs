/*
 * Defines the point-covered-by-line topology check. The origin layer must be a point layer and the
 * destination layer a line layer. Execute then builds a topology and has TopologyHelper collect
 * this rule's errors into results. CheckParaValid and Execute each run the base version first and
 * return false if it fails.
 */
using System;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class PointCoveredByLine:RelationLayerTopologyRuleBase
    {
        public PointCoveredByLine()
        {
            // The alias text is the same string as the TopologyUtility catalogue entry for
            // esriTRTPointCoveredByLine.
            this.AliasName = "点必须被线覆盖";
            this.Name = "PointCoveredByLine";
            this.helpString = "点要素必须在线要素之上。例如，点要素代表河流上的航标灯，线要素代表河流，航标灯必须位于河流上。另一个例子是：汽车站（点要素类）必须在道路（线要素类）上。不满足该规则的点要素被标记为错误";
            this.topologyRuleType = esriTopologyRuleType.esriTRTPointCoveredByLine;
        }
        public override bool CheckParaValid()
        {
            if(!base.CheckParaValid())
            return false;

            // Each failing layer check logs a message naming the layer and returns false before
            // any later check runs.
            if (this.OriginClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
            {
                AddLogMessage("待检数据集中参加拓扑的源图层：" + OriginClass.Name + "不是点图层，无法进行检查！");
                return false;
            }
            if (DestinationClass.FeatureLayerType!=enumFeatureLayerType.FTLine)
            {
                this.AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是线图层，无法进行检查！");
                return false;
            }

            return true;
        }
        public override bool Execute()
        {
            if(!base.Execute())
            return false;            
            // Reassigned so that the helper below receives this rule type even if the field
            // changed after construction.
            this.topologyRuleType = esriTopologyRuleType.esriTRTPointCoveredByLine;
            if (!BuildTopology())
                return false;
            TopologyHelper topoHelper = new TopologyHelper();
            string strRuleFlag = this.GetRuleFlag();
            // results is passed by ref so the helper can add this rule's error features to it;
            // Execute returns true whenever the topology was built.
            topoHelper.GetTopoErrorFeature(this.currentTopology, topologyRuleType, this, strRuleFlag,ref results);
            return true;
        }
    }
}
