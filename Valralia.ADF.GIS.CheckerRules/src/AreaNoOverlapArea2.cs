/*
 * Reports overlaps between polygons of the origin layer and polygons of the destination layer,
 * using an ArcGIS topology with the area-no-overlap-area rule. CheckParaValid must succeed first:
 * both layers must exist, the destination must contain features and be a polygon layer, and the
 * base checks must pass. Execute then runs the base step, builds the topology, collects the rule's
 * errors into the shared results list through TopologyHelper, and deletes the temporary topology
 * dataset. Each error message is built from the BSM of the origin feature involved.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Rules;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataManagementTools;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.SymbolUI;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 基本农田划入划出层与规划基本农田调整属性是否一致
    /// </summary>
    [Serializable]
    public class AreaNoOverlapArea2 : RelationLayerTopologyRuleBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AreaNoOverlapArea2()
        {
            AliasName = "基本农田划入划出层中划入基本农田与规划基本农田调整属性是否一致";
            Name = "AreaNoOverlapArea2";
            helpString = @"基本农田划入划出层中，划入的基本农田不包含在规划基本农田调整图层中的调入和保留的基本农田地块内。即判断基本农田划入划出层中“划入划出类型代码（HRHCLXDM）”字段值为1的图斑，是否在规划基本农田调整图层中“调整类型代码（TZLXDM）”字段值为01或00的图斑范围内。如果是，报错。";

            // With the no-overlap rule, any shared area between an origin polygon and a
            // destination polygon becomes an error. This is the opposite of the covered-by rules,
            // where missing coverage is the error.
            topologyRuleType = esriTopologyRuleType.esriTRTAreaNoOverlapArea;
        }

        /// <summary>
        /// 判断检查项是否合法
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            //判断源图层是否存在
            IFeatureClass originFeatureClass = this.OriginClass.GetSourceFeatureClass();
            if (originFeatureClass == null)
            {
                this.AddLogMessage("基本农田划入划出层（JBNTHRHC）图层不存在，跳过该检查");
                return false;
            }
            //规划调整为空时忽略
            IFeatureClass destFeatureClass = this.DestinationClass.GetSourceFeatureClass();
            if (destFeatureClass == null)
            {
                this.AddLogMessage("规划基本农田调整（GHJBNTTZ）图层不存在，跳过该检查");
                return false;
            }

            // Counting with a null filter covers the whole layer, so only a completely empty
            // destination skips the check. The origin layer is never counted.
            if (destFeatureClass.FeatureCount(null) == 0)
            {
                this.AddLogMessage("规划基本农田调整（GHJBNTTZ）图层为空，跳过该检查");
                return false;
            }

            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                this.AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            // The base checks run last, after the missing-layer, empty-layer and geometry-type
            // messages have had their chance to be logged.
            if (!base.CheckParaValid())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                //设置拓扑规则
                this.topologyRuleType = esriTopologyRuleType.esriTRTAreaNoOverlapArea;

                // A false from any step ends the run. The finally block still removes the topology
                // dataset on those early returns.
                if (!base.Execute())
                {
                    return false;
                }

                if (!this.BuildTopology())
                {
                    return false;
                }

                TopologyHelper check_helper = new TopologyHelper();
                string rule_flag = this.GetRuleFlag();
                // The overlaps found are added to the shared results field, which is passed by
                // ref.
                check_helper.GetTopoErrorFeature(this.currentTopology, this.topologyRuleType, this, rule_flag, ref this.results);

                if (!DeleteTopoDataset())
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the method returns false.
                LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                // Runs on every exit path. After a successful run it repeats the delete already
                // done in the try block, and its return value is discarded.
                DeleteTopoDataset();
            }
            return true;
        }

        /// <summary>
        ///自定义拓扑检查结果信息
        /// </summary>
        /// <param name="oraiginFeatureClass">源图层</param>
        /// <param name="oraiginFeatureID">源图层要素编号</param>
        /// <param name="targetFeatureClass">参考图层</param>
        /// <param name="targetFeatureID">参考图层要素编号</param>
        /// <param name="error">错误</param>
        /// <returns>自定义错误信息</returns>
        public override string GetErrorDescription(ESRI.ArcGIS.Geodatabase.IFeatureClass oraiginFeatureClass,
            int oraiginFeatureID, ESRI.ArcGIS.Geodatabase.IFeatureClass targetFeatureClass, int targetFeatureID, ICheckError error)
        {
            string errorDes = string.Empty;
            // A failure anywhere in this block is swallowed and the empty description is returned.
            // For example, an origin feature with BSM 310 yields "…标识码（BSM）为310的要素与规划基本农田调整…有重叠".
            try
            {
                IFeature oraiginFeature = oraiginFeatureClass.GetFeature(oraiginFeatureID);

                //图斑编号
                int bsm = GetErrorBSMValue(oraiginFeature);

                errorDes = string.Format("基本农田划入划出（JBNTHRHC）图层中标识码（BSM）为{0}的要素与规划基本农田调整（GHJBNTTZ）图层中的调入和保留的基本农田地块有重叠", bsm);
            }
            catch
            {
            }
            return errorDes;
        }

        /// <summary>
        /// 获取错误要素标识码值
        /// </summary>
        /// <param name="feature">错误要素</param>
        /// <returns>错误要素标识码值</returns>
        private int GetErrorBSMValue(IFeature feature)
        {
            // Gives -1 when BSM is missing or reading it throws. A readable value such as 310 is
            // converted with Convert.ToInt32, which throws for DBNull or non-numeric text instead
            // of returning -1.
            object bsmValue = -1;
            //判断该属性字段是否存在于该矢量数据集文件中,如果不存在则返回-1
            int indexField = feature.Fields.FindField("BSM");

            if (indexField < 0)
            {
                bsmValue = -1;
            }
            else
            {
                try
                {
                    bsmValue = feature.get_Value(indexField);
                }
                catch
                {
                    bsmValue = -1;
                }
            }

            return Convert.ToInt32(bsmValue);
        }

        /// <summary>
        ///重写GetHtmlContent(),设置其html格式
        /// </summary>
        /// <returns>返回html文本</returns>
        public override string GetHtmlContent()
        {
            // This rule supplies no HTML; the empty string is returned.
            return string.Empty;
        }
    }
}
