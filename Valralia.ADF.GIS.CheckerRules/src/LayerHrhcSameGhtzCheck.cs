/*
 * Checks that the polygons of the origin layers and the destination polygon layer cover each
 * other, using an ArcGIS topology with the area-area-cover-each-other rule across a set of origin
 * classes. CheckParaValid must pass first: every origin check class must be polygonal, the
 * destination and the first origin class must resolve to feature classes carrying TZLXDM and
 * HRHCLXDM respectively, and the base checks must succeed. Execute runs the base step, sets the
 * rule, builds the topology, collects errors into the shared results list through TopologyHelper,
 * and deletes the temporary topology dataset. Each error description is built from the BSM of the
 * origin feature.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 基本农田划入划出层中保留和划出的基本农田与规划基本农田调整图层中调入和保留的基本农田一致性检查
    /// </summary>
    [Serializable]
    public class LayerHrhcSameGhtzCheck : MultiRelationLayerTopologyRuleBase
    {
        /// <summary>
        /// Fields whose presence CheckParaValid requires: HRHCLXDM on the first origin class and
        /// TZLXDM on the destination.
        /// </summary>
        private const string CONST_HRHCLXDM = "HRHCLXDM";

        private const string CONST_TZLXDM = "TZLXDM";

        public LayerHrhcSameGhtzCheck()
        {
            name = "LayerHrhcSameGhtzCheck";
            aliasName = "基本农田划入划出层中保留和划出的基本农田与规划基本农田调整图层中调入和保留的基本农田一致性检查";
            category = "图层间属性一致性";
            helpString = "基本农田划入划出层中保留和划出的基本农田与规划基本农田调整图层中调入和保留的基本农田一致性检查";

            // Under the cover-each-other rule, any part of either layer's polygons that is not
            // matched by the other layer is reported.
            topologyRuleType = esriTopologyRuleType.esriTRTAreaAreaCoverEachOther;
        }

        /// <summary>
        /// 判断检查项是否合法
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Every class in the origin dataset must be a polygon layer. The first non-polygon
            // class ends validation with a message naming it.
            foreach (CheckClass checkclass in OriginDataset.CheckClassList)
            {
                //要素类是否存在
                if (checkclass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    this.AddLogMessage("待检数据集中参加拓扑的源图层：" + checkclass.Name + "不是面图层，无法进行检查！");
                    return false;
                }
            }

            IFeatureClass checkFeatureClass = this.DestinationClass.GetSourceFeatureClass();
            if (checkFeatureClass == null)
            {
                //图层不存在或者为空时忽略
                this.AddLogMessage("规划基本农田调整(GHJBNTTZ)图层不存在或为空，跳过该检查");
                return false;
            }

            IFeatureClass originFeatureClass = null;
            // With an empty CheckClassList, originFeatureClass stays null and the check is skipped
            // with the message below. Only the first class is checked for HRHCLXDM.
            if (this.OriginDataset.CheckClassList.Count > 0)
            {
                originFeatureClass = this.OriginDataset.CheckClassList[0].GetSourceFeatureClass();
            }
            if (originFeatureClass == null)
            {
                this.AddLogMessage("基本农田划入划出(JBNTHRHC)图层不存在或为空，跳过该检查");
                return false;
            }
            if (originFeatureClass.Fields.FindField(CONST_HRHCLXDM) < 0)
            {
                this.AddLogMessage("基本农田划入划出(JBNTHRHC)图层划入划出类型代码(" + CONST_HRHCLXDM + ")字段不存在，跳过该项检查");
                return false;
            }
            if (checkFeatureClass.Fields.FindField(CONST_TZLXDM) < 0)
            {
                this.AddLogMessage("规划基本农田调整(GHJBNTTZ)图层调整类型代码(" + CONST_TZLXDM + ")字段不存在，跳过该项检查");
                return false;
            }

            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                this.AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            // Base validation runs only after all the layer and field checks above have passed.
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
                // Unlike the single-layer rules, base.Execute runs before the rule type is set
                // here, and the topology is built only after both steps.
                if (!base.Execute())
                {
                    return false;
                }
                //设置拓扑规则
                this.topologyRuleType = esriTopologyRuleType.esriTRTAreaAreaCoverEachOther;

                if (!this.BuildTopology())
                {
                    return false;
                }

                TopologyHelper check_helper = new TopologyHelper();
                string rule_flag = this.GetRuleFlag();
                // The errors found are appended to this rule's results field, which is passed by
                // ref.
                check_helper.GetTopoErrorFeature(this.currentTopology, this.topologyRuleType, this, rule_flag, ref this.results);

                if (!DeleteTopoDataset())
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and Execute reports false.
                LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early returns above. After success it repeats
                // the delete already done inside the try block.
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

            try
            {
                // A null error, or a null ErrorLocateInfo or Element, throws at the geometry read
                // below. The catch then returns an empty description.
                IFeature oraiginFeature = oraiginFeatureClass.GetFeature(oraiginFeatureID);

                //获取错误要素标识码值
                int bsm = GetErrorBSMValue(oraiginFeature);

                ESRI.ArcGIS.Geometry.IGeometry geometry = error.ErrorLocateInfo.Element.Geometry;

                string name1 = ((IDataset)oraiginFeatureClass).Name;
                TranslateLayerName(name1);

                // For example, an origin feature with BSM 1203 yields
                // "…标识码（BSM）为1203的要素保留和划出的…范围不一致".
                errorDes = string.Format("基本农田划入划出（JBNTHRHC）中标识码（BSM）为{0}的要素保留和划出的基本农田与规划基本农田调整（GHJBNTTZ）图层中调入和保留的基本农田范围不一致", bsm);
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
            // Returns -1 when the BSM field is absent or reading it throws. Otherwise the value
            // goes through Convert.ToInt32, so 1203 stays 1203, while DBNull or non-numeric text
            // throws to GetErrorDescription.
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
    }
}
