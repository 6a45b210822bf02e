/*
 * Checks that the features of a line layer lie on the boundaries of features in a polygon layer,
 * using a geodatabase topology with the line-covered-by-area-boundary rule. CheckParaValid
 * confirms that the inherited origin class is a line layer and the destination class is a polygon
 * layer. Execute builds the topology and has TopologyHelper copy the topology errors into results.
 * It then deletes the topology dataset, which it also tries to do on failure. GetErrorDescription
 * supplies the text for each error.
 */
using System;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 此规则用以检查行政区界线层要素是否与行政区面层要素边界重合
    /// </summary>
    [Serializable]
    public class LinePolyChecker : RelationLayerTopologyRuleBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LinePolyChecker()
        {
            category = "空间数据基本检查";
            AliasName = "线面拓扑关系";
            Name = "LinePolyChecker";
            helpString = "此规则用以检查行政区界线层要素是否与行政区面层要素边界重合";

            // Rule type: each line from the origin layer must be covered by the boundaries of the
            // destination polygons.
            topologyRuleType = esriTopologyRuleType.esriTRTLineCoveredByAreaBoundary;
        }

        public override bool CheckParaValid()
        {
            try
            {
                // Base validation runs first. An exception anywhere in this block, such as one
                // from an unset origin or destination class, is reported as missing parameters.
                if (!base.CheckParaValid())
                {
                    return false;
                }

                if (OriginClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    AddLogMessage("待检数据集中参加拓扑的源图层：" + OriginClass.Name + "不是线图层，无法进行检查！");
                    return false;
                }
                if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是面图层，无法进行检查！");
                    return false;
                }
            }
            catch(Exception)
            {
                AddLogMessage("未设置检查参数");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 重写执行
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                if (!base.Execute())
                {
                    return false;
                }

                // Reassigned before BuildTopology so that both the topology and the error query
                // use this rule, even if the field changed after construction.
                topologyRuleType = esriTopologyRuleType.esriTRTLineCoveredByAreaBoundary;

                if (!BuildTopology())
                {
                    return false;
                }

                Valralia.ADF.GIS.CheckerCore.TopologyHelper topoHelper = new Valralia.ADF.GIS.CheckerCore.TopologyHelper();
                // The rule flag is passed to GetTopoErrorFeature as its filter ID, and the errors
                // it finds are appended to results.
                string filterID = GetRuleFlag();
                topoHelper.GetTopoErrorFeature(currentTopology, topologyRuleType, this, filterID, ref results);

                // The topology dataset is removed after the errors are read; a failed delete makes
                // the run report false even though results were already filled.
                if (!DeleteTopoDataset())
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                AddLogMessage("拓扑检查执行失败：" + ex.Message);
                // Cleanup is attempted on failure too; its result is ignored because false is
                // returned either way.
                DeleteTopoDataset();
                return false;
            }
            return true;

        }

        /// <summary>
        /// 拓扑检查错误类型为线必须被区的边界覆盖
        /// </summary>
        /// <param name="oraiginFeatureClass">拓扑原始要素类</param>
        /// <param name="oraiginFeatureID">拓扑原始要素ID</param>
        /// <param name="targetFeatureClass">拓扑参考要素类</param>
        /// <param name="targetFeatureID">拓扑参考要素ID</param>
        /// <param name="error">检查到的错误</param>
        /// <returns>检查描述</returns>
        public override string GetErrorDescription(ESRI.ArcGIS.Geodatabase.IFeatureClass oraiginFeatureClass, int oraiginFeatureID, ESRI.ArcGIS.Geodatabase.IFeatureClass targetFeatureClass, int targetFeatureID, ICheckError error)
        {
            try
            {
                // Only the BSM stored on the error is used; the feature classes and IDs passed in
                // do not affect the text. If formatting fails, the description is empty.
                string description = String.Format("行政区界线（XZQJX）图层中，标识码（BSM）为{0}的要素与行政区边界不一致",
                        error.ErrorFeatureBSM);
                return description;
            }
            catch
            {
                return "";
            }
        }
    }
}
