/*
 * Topology check that flags polygons in the origin layer that contain no point from the
 * destination layer; points on a polygon's boundary do not count. CheckParaValid runs the base
 * checks, then requires a polygon origin layer and a point destination layer, and logs the first
 * mismatch it finds. Execute runs the base step and builds the topology. It then hands the
 * topology to TopologyHelper, which adds this rule's errors to results, tagged with the value from
 * GetRuleFlag.
 */
using System;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.Utility.FeatureUtility;
using Valralia.ADF.GIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Function;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore.Interop;
using Valralia.ADF.GIS.CheckerCore.Init;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class AreaContainPoint : RelationLayerTopologyRuleBase
    {


        public AreaContainPoint()
        {
            this.AliasName = "多边形内必须包含点要素";
            this.Name = "AreaContainPoint";
            this.helpString = "多边形内必须包含点要素（边界上的点不算）（附图7）。例如，规定宗地内至少有一个地址点。不包含点的多边形被视为错误，修正的方法是在错误多边形内补一个点，或者将多余的多边形删除。";
            // Ties the rule to the geodatabase topology rule type; Execute sets the same value
            // again just before the topology is built.
            this.topologyRuleType = esriTopologyRuleType.esriTRTAreaContainPoint;
        }

        public override bool CheckParaValid()
        {
            if (base.CheckParaValid() == false)
                return false;
            if (this.OriginClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的源图层：" + this.OriginClass.Name + "不是面图层，无法进行检查！");
                return false;
            }
            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是点图层，无法进行检查！");
                return false;
            }
            return true;
        }

        public override  bool Execute()
        {
            // A false result from base.Execute or from BuildTopology ends the run before any
            // errors are collected.
            if (base.Execute() == false)
            {
                return false;
            }
            this.topologyRuleType = esriTopologyRuleType.esriTRTAreaContainPoint;
            //建立拓扑
            if (this.BuildTopology() == false)
            {
                return false;
            }
            TopologyHelper topHelper = new TopologyHelper();
            string orginClassModelName = GetRuleFlag();
           topHelper.GetTopoErrorFeature( currentTopology, topologyRuleType, 
                                     this, orginClassModelName,ref results);
           return true;
        }

    }
}
