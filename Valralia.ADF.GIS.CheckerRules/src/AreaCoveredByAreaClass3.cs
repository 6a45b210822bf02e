/*
 * Checks whether the polygons of the origin check classes lie within the polygons of the
 * destination class, using a geodatabase topology. CheckParaValid must pass first. It requires
 * every origin class and the destination class to be polygon layers, and both source feature
 * classes to exist. Execute switches the rule type to area-covered-by-area-class and builds the
 * topology. It then passes the topology errors, with this rule and its flag, to TopologyHelper to
 * fill results, and finally removes the topology dataset. GetErrorDescription writes each error's
 * text from the feature's JBNTTBBH value.
 */
using System;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 基本农田保护图斑与基本农田保护片块空间范围一致性检查
    /// </summary>
    [Serializable]
    public class AreaCoveredByAreaClass3 : MultiRelationLayerTopologyRuleBase
    {

        /// <summary>
        /// The no-overlap rule type set here lasts only until Execute, which replaces it with the
        /// covered-by type before building the topology.
        /// </summary>
        public AreaCoveredByAreaClass3()
        {
            base.AliasName = "基本农田保护图斑与基本农田保护片块空间范围一致性检查";
            base.Name = "AreaCoveredByAreaClass3";
            this.helpString = "多边形要素中的每一个多边形都被另一个要素类中的多边形覆盖";
            this.topologyRuleType = esriTopologyRuleType.esriTRTAreaNoOverlapArea;
        }

        public override bool CheckParaValid()
        {

            // Validation stops at the first non-polygon origin class and logs its name.
            foreach (CheckClass checkClass in this.OriginDataset.CheckClassList)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    base.AddLogMessage("待检数据集中参加拓扑的源图层：" + checkClass.Name + "不是面图层，无法进行检查！");
                    return false;
                }

            }

            IFeatureClass refFeatureClass = this.DestinationClass.GetSourceFeatureClass();
            if (refFeatureClass == null)
            {
                base.AddLogMessage("基本农田保护片块（JBNTBHPK）图层不存在或为空，跳过该项检查");
                return false;
            }

            // Only the first origin class is tested for a source feature class. An empty class
            // list counts as missing.
            IFeatureClass originFeatureClass = null;
            if (this.OriginDataset.CheckClassList.Count > 0)
            {
                originFeatureClass = this.OriginDataset.CheckClassList[0].GetSourceFeatureClass();
            }
            if (originFeatureClass == null)
            {
                base.AddLogMessage("基本农田保护图斑（JBNTBHTB）图层不存在或为空，跳过该项检查");
                return false;
            }

            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                base.AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            // Base validation runs last, so the layer-specific messages are logged before any
            // check in the base class.
            if (!base.CheckParaValid())
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 检查入口
        /// </summary>
        public override bool Execute()
        {
            try
            {
                // A false result from the base Execute ends the check before any topology is
                // built.
                if (!base.Execute())
                {
                    return false;
                }

                //利用检查条件的控制面，建立拓扑

                this.topologyRuleType = esriTopologyRuleType.esriTRTAreaCoveredByAreaClass;

                //建立拓扑
                if (!this.BuildTopology())
                {
                    return false;
                }

                //记录错误
                TopologyHelper topologyHelper = new TopologyHelper();
                // The flag from GetRuleFlag and results, passed by reference, go to
                // GetTopoErrorFeature together with the covered-by rule type.
                string flag = this.GetRuleFlag();

                topologyHelper.GetTopoErrorFeature(currentTopology, this.topologyRuleType, this, flag, ref results);
                // A failed delete makes Execute return false even after errors were collected.
                if (!this.DeleteTopoDataset())
                {
                    return false;
                }
            }
            catch(Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                // The topology dataset is deleted again here, so it is removed even when building
                // or error collection throws. Exceptions are logged, and Execute then
                // returns false.
                this.DeleteTopoDataset();
            }
            return true;
        }

        /// <summary>
        /// 获取错误描述
        /// </summary>
        /// <param name="oraiginFeatureClass">这是参检要素对应要素类</param>
        /// <param name="targetFeatureClass">这是拓扑规则对应的要素类</param>
        public override string GetErrorDescription(IFeatureClass oraiginFeatureClass, int oraiginFeatureID,
            IFeatureClass targetFeatureClass, int targetFeatureID, ICheckError error)
        {
            // Any exception during the lookup or formatting is swallowed, so the caller gets an
            // empty description instead of a failure.
            string errorDescription = string.Empty;
            try
            {
                //获取错误要素的编号
                IFeature feature = oraiginFeatureClass.GetFeature(oraiginFeatureID);
                string errorBsmValue = this.GetErrorBSMValue(feature);//当前有错误的要素的图班编号
                IGeometry pGeometryFea = error.ErrorLocateInfo.Element.Geometry;

                string originFeatureClassName = (oraiginFeatureClass as IDataset).Name;
                // Both the translated alias and the dataset name appear in the text. For example,
                // alias A and dataset JBNTBHTB give "A(JBNTBHTB)图层…".
                string aliasLayerName = base.TranslateLayerName(originFeatureClassName);
                errorDescription = string.Format("{0}({1})图层基本农田保护图斑编号(JBNTTBBH)为{2}的要素，不位于基本农田保护片块(JBNTBHPK)图层范围内",
                    aliasLayerName, originFeatureClassName, errorBsmValue); 
            }
            catch
            {
            }
            return errorDescription;
        }

        /// <summary>
        /// Returns the JBNTTBBH value as text. It returns "-1" when the field is absent, and 空
        /// (empty) when the value is blank or only whitespace.
        /// </summary>
        private string GetErrorBSMValue(IFeature feature)
        {
            int fieldIndex = feature.Fields.FindField("JBNTTBBH");
            if (fieldIndex < 0)
            {
                return "-1";
            }
            string value = CommonUtil.GetStringValue(feature.get_Value(fieldIndex));
            if (value.Trim() == string.Empty)
            {
                return "空"; 
            }
            return value;
        }
    }
}
