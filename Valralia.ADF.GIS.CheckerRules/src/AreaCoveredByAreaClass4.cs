/*
 * Checks whether polygons in the origin layers lie inside the reference polygon layer by building
 * a geodatabase topology with an area-covered-by-area-class rule and turning its errors into check
 * results. CheckParaValid must run first. It verifies that both sides are polygon layers that open
 * and carry the HRHCLXDM and TZLXDM fields, then calls the base chain, which rebuilds the
 * temporary topology dataset and copies the data into it. Execute then builds and validates the
 * topology, collects its errors under a flag made from the layer names, and removes the temporary
 * dataset. GetErrorDescription turns each error into a message carrying the offending feature's
 * BSM value.
 */
using System;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 地块一致性检查：基本农田划入划出(JBNTHRHC)图层要素应位于规划基本农田调整(GHJBNTTZ)图层范围内
    /// </summary>
    [Serializable]
    public class AreaCoveredByAreaClass4 : MultiRelationLayerTopologyRuleBase
    {
        /// <summary>
        /// The rule type set here is the one the base's CreateTopology adds for each origin class.
        /// </summary>
        public AreaCoveredByAreaClass4()
        {
            this.AliasName = "地块一致性检查";
            this.Name = "AreaCoveredByAreaClass4";
            this.helpString = "地块一致性检查";
            this.topologyRuleType = esriTopologyRuleType.esriTRTAreaCoveredByAreaClass;
        }
        /// <summary>
        /// 检查参数合理性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // A single non-polygon origin class rejects the rule before the reference layer is
            // even opened.
            foreach (var cls in OriginDataset.CheckClassList)
            {
                if (cls.FeatureLayerType != enumFeatureLayerType.FTPolygon)//检查图层不是面图层
                {
                    AddLogMessage("待检数据集中参加拓扑的源图层：" + cls.Name + "不是面图层，无法进行检查！");
                    return false;
                }
            }
            IFeatureClass planCls = this.DestinationClass.GetSourceFeatureClass();
            if(planCls == null)
            {
                 AddLogMessage("规划基本农田调整(GHJBNTTZ)图层不存在或为空，跳过该检查");
                return false;
            } 
            // Only the first origin class is tested for the HRHCLXDM field. An empty class list
            // leaves actualClass null, so the check fails with the missing-layer message.
            IFeatureClass actualClass = null;
            if (OriginDataset.CheckClassList.Count > 0)
            {
                actualClass = OriginDataset.CheckClassList[0].GetSourceFeatureClass();
            }
            if(actualClass == null)
            {
                 AddLogMessage("基本农田划入划出(JBNTHRHC)图层不存在或为空，跳过该检查");
                return false;
            } 

            if (actualClass.Fields.FindField("HRHCLXDM") < 0)//不存在字段HRHCLXDM
            {
                AddLogMessage("基本农田划入划出(JBNTHRHC)图层划入划出类型代码(HRHCLXDM)字段不存在，跳过该项检查");
                return false;
            }

            if (planCls.Fields.FindField("TZLXDM") < 0)//不存在TZLXDM字段
            {
                AddLogMessage("规划基本农田调整(GHJBNTTZ)图层调整类型代码(TZLXDM)字段不存在，跳过该项检查");
                return false;
            }
            if (DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)//检查图层不是面图层
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            // The base check runs last, so the base chain's deletion and refilling of the
            // temporary topology dataset happens only after every type and field test here has
            // passed.
            if (!base.CheckParaValid())
            {
                return false;
            }


            return true;
        }
        /// <summary>
        /// 执行检查过程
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
                // The field is NonSerialized, and the constructor does not run when an instance is
                // deserialized. Setting it again here ensures BuildTopology uses the intended rule
                // type in that case too.
                this.topologyRuleType = esriTopologyRuleType.esriTRTAreaCoveredByAreaClass;
                //构造拓扑准备数据，并构造拓扑
                if (!BuildTopology())
                {
                    return false;
                }
                //获取在拓扑数据集上发生的错误，封装入error集合
                TopologyHelper helper = new TopologyHelper();
                // The flag is the origin class names followed by the reference name, with no
                // separator. For example, JBNTHRHC and GHJBNTTZ give "JBNTHRHCGHJBNTTZ". Errors
                // are appended to results through the ref argument.
                string strIndividualFlag = GetRuleFlag();
                helper.GetTopoErrorFeature(this.currentTopology, this.topologyRuleType, this, strIndividualFlag, ref results);

                if (!DeleteTopoDataset())
                {
                    return false;
                }
            }
            catch (Exception err)
            {
                // Any exception is logged and reported as failure, and the finally block still
                // clears the temporary dataset.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(err);
                return false;
            }
            finally
            {
                // 清空过程中生成的临时数据
                DeleteTopoDataset();
            }

            return true;
        }

        /// <summary>
        /// 返回错误信息描述
        /// </summary>
        /// <param name="oraiginFeatureClass"></param>
        /// <param name="oraiginFeatureID"></param>
        /// <param name="targetFeatureClass"></param>
        /// <param name="targetFeatureID"></param>
        /// <returns></returns>
        public override string GetErrorDescription(IFeatureClass oraiginFeatureClass,
            int oraiginFeatureID, IFeatureClass targetFeatureClass, int targetFeatureID, ICheckError error)
        {
            string strDescription = string.Empty;
            try
            {
                // Any failure from here on, such as a missing feature ID, is swallowed by the
                // empty catch, and the caller receives an empty description.
                IFeature feature = oraiginFeatureClass.GetFeature(oraiginFeatureID);
                int iBSM = GetErrorBSMValue(feature);//获取BSM属性
                string strOriginOID = string.Empty;

                string strTargetOID = string.Empty;

                IGeometry errorGeo = error.ErrorLocateInfo.Element.Geometry;
                string lyrEn = (oraiginFeatureClass as IDataset).Name;
                string lyrCn = TranslateLayerName(lyrEn);
                // Example: a JBNTHRHC feature with BSM 12 gives a message naming the layer by its
                // translated name, then "(JBNTHRHC)", then BSM 12.
                strDescription = string.Format("{0}({1})图层标识码(BSM)为{2}的要素，不位于规划基本农田调整(GHJBNTTZ)图层保留和调入地块范围内", lyrCn,lyrEn, iBSM);
            }
            catch
            {
            }
            return strDescription;
        }
        /// <summary>
        /// 获取错误几何对象包含的BSM字段的值
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        private int GetErrorBSMValue(IFeature feature)
        {
            // Returns -1 when the feature has no BSM field or when reading the value throws. A
            // null BSM comes back as DBNull, which Convert.ToInt32 cannot convert. That exception
            // reaches GetErrorDescription, whose catch yields an empty description.
            object fieldValue = -1;
            int iindex = feature.Fields.FindField("BSM");
            if(iindex < 0)
            {
                fieldValue = -1;
            }
            else
            {
                try
                {
                    fieldValue = feature.get_Value(iindex);
                }
                catch
                {
                    fieldValue = -1;
                }
            }
            return Convert.ToInt32(fieldValue);
        }
    }
}
