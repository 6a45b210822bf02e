/*
 * Checks that the polygon boundaries of the origin layer are covered by the boundaries of the
 * destination layer, using a temporary topology with a single boundary-coverage rule. Execute runs
 * the base step, sets the rule type, builds the topology, collects its errors into results through
 * TopologyHelper, and then deletes the topology dataset. Each error's text names the failing
 * feature by its BSM.
 */
using System;

using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.Utility.Data;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;


namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class XzqFwCheck :RelationLayerTopologyRuleBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public XzqFwCheck()
        {
            this.name = "XzqFwCheck";
            this.aliasName = "县级及县级以上行政区范围是否与本次基本农田划定所依据的行政区范围一致";
            this.helpString = "此规则用于检查基本农田数据库中XZQ图层的数据范围是否与正确 ";
            this.Category ="空间数据基本检查";
        }

        /// <summary>
        /// 检测检测参数的正确性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // Both layers must be polygon layers for the area-boundary rule; a layer of any other
            // type is logged by name and fails validation.
            if (this.OriginClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                 AddLogMessage("待检数据集中参加拓扑的源图层：" + OriginClass.Name + "不是面图层，无法进行检查！");
                return false;
            }
            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检测行政区图层范围是否一致
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            //调用基类执行
            if (!base.Execute())
            {
                return false;
            }
            //设置拓扑规则类型
            this.topologyRuleType = esriTopologyRuleType.esriTRTAreaBoundaryCoveredByAreaBoundary;
            //建立拓扑
            if (!base.BuildTopology())
            {
                return false;
            }
            TopologyHelper opologyHelper = new TopologyHelper();
            string ruleFlag = GetRuleFlag();
            // Errors are added to results by reference, each tagged with the flag from
            // GetRuleFlag.
            opologyHelper.GetTopoErrorFeature(this.currentTopology, this.topologyRuleType, this, ruleFlag, ref this.results);
            //删除建立的拓扑图
            if (!base.DeleteTopoDataset())
            {
                // A failed deletion returns false, although the errors found above stay in
                // results.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取错误的描述
        /// </summary>
        /// <param name="oraiginFeatureClass"></param>
        /// <param name="oraiginFeatureID"></param>
        /// <param name="targetFeatureClass"></param>
        /// <param name="targetFeatureID"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public override string GetErrorDescription(IFeatureClass oraiginFeatureClass, int oraiginFeatureID, IFeatureClass targetFeatureClass, int targetFeatureID,ICheckError error)
        {
            try
            {
                string errorInfo;
                // Only the error's BSM is used; the feature classes and IDs passed in are ignored,
                // and any exception gives an empty description.
                errorInfo = String.Format("行政区（XZQ）图层中，标识码（BSM）为{0}的要素与基本农田划定所依据的行政区范围不一致", error.ErrorFeatureBSM);
                return errorInfo;
            }
            catch
            {
                return "";
            }
        }
   
    }
    
}
