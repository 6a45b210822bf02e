/*
 * Checks that polygons of the origin layer are covered by polygons of the destination layer by
 * building an ArcGIS topology with the area-covered-by-area-class rule. Validation must come
 * first: CheckParaValid requires both feature classes to exist, the destination to be non-empty
 * and polygonal, and the base checks to pass. Execute then builds the topology, lets
 * TopologyHelper append the rule's errors to the shared results list, and deletes the temporary
 * topology dataset in every case. Each error is described by the BSM of the offending origin
 * feature.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 基本农田划入划出层与规划基本农田调整属性是否一致
    /// </summary>
    [Serializable]
    public class AreaCoveredByArea3 : RelationLayerTopologyRuleBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AreaCoveredByArea3()
        {
            this.AliasName = "基本农田划入划出层中划出的基本农田与规划基本农田调整图层关系";
            this.Name = "AreaCoveredByArea3";
            helpString = @"基本农田划入划出层中，划出的地块必须在规划调整图层中的调入和保留的基本农田地块内。即基本农田划入划出中“划入划出类型代码（HRHCLXDM）”字段值为2的要素，必须在规划基本农田调整图层中“调整类型代码（TZLXDM）”字段值为01或00的图斑范围内。如果不是，报错。";

            // Execute sets this field again before building the topology, so the covered-by rule
            // is what actually runs.
            this.topologyRuleType = ESRI.ArcGIS.Geodatabase.esriTopologyRuleType.esriTRTAreaCoveredByAreaClass;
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
                this.AddLogMessage("规划基本农田调整图层（GHJBNTTZ）图层不存在，跳过该检查");
                return false;
            }
            // The destination is counted without a filter, so a layer with zero features of any
            // kind skips the check. The origin layer is only required to exist.
            if (destFeatureClass.FeatureCount(null) == 0)
            {
                this.AddLogMessage("规划基本农田调整图层（GHJBNTTZ）图层为空，跳过该检查");
                return false;
            }

            if (DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                this.AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            // Base validation runs only after these layer-specific checks have passed.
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
                this.topologyRuleType = esriTopologyRuleType.esriTRTAreaCoveredByAreaClass;

                // Each step short-circuits with false. Because of the finally block, cleanup still
                // runs after a failed base step or a failed topology build.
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
                // TopologyHelper writes found errors into this rule's results field through the
                // ref argument.
                check_helper.GetTopoErrorFeature(this.currentTopology, this.topologyRuleType, this, rule_flag, ref this.results);

                if (!DeleteTopoDataset())
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and Execute then returns false.
                LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                // This cleanup runs after every return and after exceptions. When the run
                // succeeds, it runs a second time after the delete inside the try block.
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
            // If GetFeature or the BSM conversion throws, the catch leaves errorDes empty. For
            // example, BSM 88 yields "…标识码（BSM）为88的要素不在规划基本农田调整…".
            try
            {
                IFeature oraiginFeature = oraiginFeatureClass.GetFeature(oraiginFeatureID);

                //图斑编号
                int bsm = GetErrorBSMValue(oraiginFeature);

                errorDes = string.Format("基本农田划入划出（JBNTHRHC）中标识码（BSM）为{0}的要素不在规划基本农田调整（GHJBNTTZ）图层中调入和保留的基本农田地块范围内", bsm);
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
            // The value starts at -1 and stays -1 when the BSM field is absent or reading it
            // fails. Otherwise the stored value, such as 88, is returned through Convert.ToInt32,
            // which throws on values it cannot convert.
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
            // Returns an empty string; this rule adds no HTML.
            return string.Empty;
        }
    }
}
