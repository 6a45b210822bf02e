/*
 * Checks that basic farmland protection patch polygons do not cross village administrative
 * boundaries, using a geodatabase topology between the checked polygon layers and the
 * administrative-division layer. CheckParaValid must pass first. It checks layer geometry types,
 * that both source feature classes exist, and that the XZQDM field exists and passes
 * CheckXZQDMViliage. Execute runs the base setup, builds the topology with the
 * area-covered-by-area rule, copies the topology errors into results through TopologyHelper and
 * removes the topology dataset. GetErrorDescription turns each error into a message keyed by the
 * feature's BSM value.
 */
using System;
using System.Linq;
using Valralia.ADF.GIS.CheckerCore.Results;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Rules;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 标准检测－基本农田保护片块不可跨村级行政区（箭头指向左图层）
    /// </summary>
    [Serializable]
    public class AreaCoveredByAreaClass2 : MultiRelationLayerTopologyRuleBase
    {
        public AreaCoveredByAreaClass2()
        {
            AliasName = "基本农田保护片块不可跨村级行政区";
            Name = "AreaCoveredByAreaClass2";
            helpString = "基本农田保护片块不可跨村级行政区";
            // This rule type holds only until Execute, which replaces it after base.Execute
            // succeeds and before the topology is built.
            topologyRuleType = esriTopologyRuleType.esriTRTAreaNoOverlapArea;
        }
        //预检测处理：待检图层均为面图层，行政区图层为村级代码
        public override bool CheckParaValid()
        {
            //检测的层应该均为面
            foreach (var d in OriginDataset.CheckClassList)
            {
                // Every class in CheckClassList must be a polygon layer. The first non-polygon
                // class ends validation with false, so later classes are not examined.
                if (d.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    AddLogMessage("待检数据集中参加拓扑的源图层：" + d.Name + "不是面图层，无法进行检查！");
                    return false;
                }
            }
            // xzqClass holds the administrative (XZQ) layer, read from DestinationClass, as the
            // log message below states.
            IFeatureClass xzqClass = DestinationClass.GetSourceFeatureClass();
            if (xzqClass == null)
            {
                AddLogMessage("行政区（XZQ）图层不存在或为空，跳过该项检查");
                return false;
            }
            // Only the first check class is tested for a source feature class. With an empty
            // CheckClassList this stays null, so validation fails at the next test.
            IFeatureClass jbntbhpkClass = null;
            if (OriginDataset.CheckClassList.Count > 0)
            {
                jbntbhpkClass = OriginDataset.CheckClassList[0].GetSourceFeatureClass();
            }
            if (jbntbhpkClass == null)
            {
                AddLogMessage("基本农田保护片块（JBNTBHPK）图层不存在或为空，跳过该项检查");
                return false;
            }

            if (xzqClass.Fields.FindField("XZQDM") < 0)
            {
                AddLogMessage("行政区（XZQ）图层行政区代码（XZQDM）字段不存在，跳过该检查");
                return false;
            }
            // This runs only after the XZQDM field is known to exist. A false result stops
            // validation before the destination geometry type and base checks run.
            if (!CheckXZQDMViliage(xzqClass))
            {
                AddLogMessage("行政区（XZQ）图层中行政区代码（XZQDM）字段值不是村级代码，跳过该检查");
                return false;
            }
            if (DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }
            // Base validation runs last, so it is reached only when every rule-specific condition
            // above holds.
            if (!base.CheckParaValid())
            {
                return false;
            }
            return true;
        }
        //执行
        public override bool Execute()
        {
            try
            {
                if (!base.Execute())
                {
                    return false;
                }
                // The rule type is reassigned here, before BuildTopology, so the topology always
                // uses the area-covered-by-area rule.
                topologyRuleType = esriTopologyRuleType.esriTRTAreaCoveredByArea;
                if (!BuildTopology())
                {
                    return false;
                }
                TopologyHelper helper = new TopologyHelper();
                string sFlag = GetRuleFlag();
                // Errors are appended to the shared results list through the ref argument, tagged
                // with the flag from GetRuleFlag.
                helper.GetTopoErrorFeature(currentTopology, topologyRuleType, this, sFlag, ref results);
                //如果执行过程中出现异常，也将会删除拓扑数据集
                if (!DeleteTopoDataset())
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, and the method returns false.
                LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                // The finally block runs on every exit path, including the early returns and the
                // catch. So DeleteTopoDataset is called again here even after the call inside the
                // try has run.
                DeleteTopoDataset();
            }

            return true;
        }
        //获取错误描述
        public override string GetErrorDescription(IFeatureClass oraiginFeatureClass, int oraiginFeatureID,
            IFeatureClass targetFeatureClass, int targetFeatureID, ICheckError error)
        {
            string strErrDesc = string.Empty;
            try
            {
                // The description is keyed by the origin feature's BSM field, not its object ID.
                // Any exception in this block, including a failed GetFeature, leaves the empty
                // string as the result.
                IFeature feature = oraiginFeatureClass.GetFeature(oraiginFeatureID);
                int featureid = GetErrorBSMValue(feature);

                IGeometry geoLocate = error.ErrorLocateInfo.Element.Geometry;

                //基本农田保护片块
                string strOriginName1 = ((IDataset)oraiginFeatureClass).Name;
                string strOriginName2 = base.TranslateLayerName(strOriginName1);

                // For a layer JBNTBHPK whose translated name is T and a feature with BSM 1024, the
                // message reads T(JBNTBHPK)图层标识码(BSM)为1024的要素跨了村界.
                strErrDesc = string.Format("{0}({1})图层标识码(BSM)为{2}的要素跨了村界", strOriginName2, strOriginName1, featureid);
            }
            catch
            {
            }
            return strErrDesc;
        }
        private int GetErrorBSMValue(IFeature feature)
        {
            // Returns -1 when the BSM field is missing or reading it throws. Convert.ToInt32 runs
            // outside the try, so a value it cannot convert, such as DBNull, throws to the caller,
            // whose catch then yields an empty description.
            object objvalue = -1;
            int iIndex = feature.Fields.FindField("BSM");

            if (iIndex < 0)
            {
                objvalue = -1;
            }
            else
            {
                try
                {
                    objvalue = feature.get_Value(iIndex);
                }
                catch
                {
                    objvalue = -1;
                }
            }

            return Convert.ToInt32(objvalue);
        }
    }
}
