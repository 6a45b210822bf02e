/*
 * Checks that polygons of the origin layer lie inside polygons of the destination layer, using an
 * ArcGIS topology built with the area-covered-by-area-class rule. CheckParaValid gates the run:
 * both layers must resolve to feature classes, the destination must hold at least one feature and
 * be a polygon layer, and the base checks must pass. Execute then runs the base step, builds the
 * topology, has TopologyHelper collect the rule's errors into the shared results list, and removes
 * the temporary topology dataset. GetErrorDescription words an error from the BSM value of the
 * origin feature.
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
    /// 基本农田划入划出层中划入的基本农田必须在基本农田图斑层的图斑内
    /// </summary>
    [Serializable]
    public class AreaCoveredByArea2 : RelationLayerTopologyRuleBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AreaCoveredByArea2()
        {
            AliasName = "基本农田划入划出层中划入基本农田与基本农田保护图斑属性是否一致";
            Name = "AreaCoveredByArea2";
            helpString = @"基本农田划入划出层中，划入的基本农田必须在基本农田图斑层的图斑内。即判断基本农田划入划出层中“划入划出类型代码（HRHCLXDM）”字段值为1的要素，是否包含在基本农田保护图斑层的范围内。如果不是，报错。";

            // Execute assigns this same value again before building, so the topology uses this
            // rule even if the field was changed after construction.
            topologyRuleType = esriTopologyRuleType.esriTRTAreaCoveredByAreaClass;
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

            //参考图层为空时忽略
            IFeatureClass destFeatureClass = this.DestinationClass.GetSourceFeatureClass();
            if (destFeatureClass == null)
            {
                this.AddLogMessage("基本农田保护图斑（JBNTBHTB）图层不存在，跳过该检查");
                return false;
            }
            // FeatureCount(null) counts every feature with no filter. An empty protection layer
            // stops the check here, but the origin layer's feature count is not tested.
            if (destFeatureClass.FeatureCount(null) == 0)
            {
                this.AddLogMessage("基本农田保护图斑（JBNTBHTB）图层为空，跳过该检查");
                return false;
            }

            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                this.AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            // The rule's own checks run before the base checks. A missing or empty layer is
            // therefore reported with these specific messages, and base validation is not reached.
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

                // Each step returns false at its first failure. The finally block runs on every
                // exit, so the temporary topology dataset is also deleted when base.Execute or
                // BuildTopology fails.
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
                // Errors found in the built topology are appended to the shared results field,
                // which is passed by ref.
                check_helper.GetTopoErrorFeature(this.currentTopology, this.topologyRuleType, this, rule_flag, ref this.results);

                if (!DeleteTopoDataset())
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                // On the success path this runs after the explicit delete above, so
                // DeleteTopoDataset is called twice; its result is ignored here.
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
            // Any exception, for example from GetFeature with an unknown object ID, is swallowed
            // and leaves the description empty. For example, a BSM of 5021 yields
            // "…标识码（BSM）为5021的要素超出…".
            try
            {
                IFeature oraiginFeature = oraiginFeatureClass.GetFeature(oraiginFeatureID);

                //图斑编号
                int bsm = GetErrorBSMValue(oraiginFeature);

                errorDes = string.Format("基本农田划入划出（JBNTHRHC）图层中标识码（BSM）为{0}的要素超出基本农田保护图斑（JBNTBHTB）范围", bsm);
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
            // Returns -1 when the class has no BSM field or reading the value throws. A stored
            // 5021 converts to 5021. A value Convert.ToInt32 cannot convert, such as DBNull or
            // non-numeric text, throws out of this method, and GetErrorDescription turns that into
            // an empty description.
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
            // No HTML content is produced for this rule.
            return string.Empty;
        }
    }
}
