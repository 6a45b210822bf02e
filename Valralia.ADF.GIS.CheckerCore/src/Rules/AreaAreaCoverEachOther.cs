/*
 * Topology rule for two polygon layers whose polygons must cover each other. The constructor sets
 * the display names, help text and the ESRI AreaAreaCoverEachOther rule type. CheckParaValid adds,
 * after the base checks, a requirement that both the origin and the destination layer are polygon
 * layers. Execute runs the base steps, builds the topology, then has TopologyHelper append the
 * topology errors for this rule to results.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Rules;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 拓扑规则(面-面)：两个面要素类中要素要相互覆盖
    /// </summary>
    [Serializable]
    public class AreaAreaCoverEachOther : RelationLayerTopologyRuleBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AreaAreaCoverEachOther()
        {
            AliasName = "两个要素类中的多边形要相互覆盖";
            Name = "AreaAreaCoverEachOther";
            helpString = "两个要素类中的多边形要相互覆盖，外边界要一致。例如，土壤层范围和地质层范围应一致。违反规则的地方将产生多边形错误，修正错误的方法是在重叠不到的地方增加多边形，或者调整、删除不重叠的部分。";
            topologyRuleType = ESRI.ArcGIS.Geodatabase.esriTopologyRuleType.esriTRTAreaAreaCoverEachOther;

        }

        #region 方法Override

        /// <summary>
        /// 规则参数检查（基类的方法）
        /// </summary>
        /// <returns>检查结果</returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // Each of the two layers is checked on its own, and a log message names the layer that
            // failed; the first failure stops the check.
            if (this.OriginClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的源图层：" + OriginClass.Name + "不是面图层，无法进行检查！");
                return false;
            }
            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            return true;
        }


        /// <summary>
        /// 执行当前检查规则（基类的方法）
        /// </summary>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            // The rule type is set again just before use, so the value passed to
            // GetTopoErrorFeature below is this rule's type even if the field was changed after
            // construction.
            this.topologyRuleType = ESRI.ArcGIS.Geodatabase.esriTopologyRuleType.esriTRTAreaAreaCoverEachOther;

            if (!this.BuildTopology())
            {
                return false;
            }

            TopologyHelper th = new TopologyHelper();
            //获取当前错误规则标记
            string ruleFlag = GetRuleFlag();
            // Errors are added to results through the ref parameter and tagged with ruleFlag;
            // Execute returns true whether or not any errors were found.
            th.GetTopoErrorFeature(currentTopology, this.topologyRuleType, this, ruleFlag, ref results);


            return true;
        }


        #endregion
    }
}
