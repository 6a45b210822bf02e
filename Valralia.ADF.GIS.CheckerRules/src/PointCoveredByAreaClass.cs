/*
 * Implements a geodatabase topology rule that requires every point in the origin point layers to
 * lie inside a polygon of the destination polygon layer. CheckParaValid validates the layer types
 * and the destination's contents before the base checks. Execute builds a topology with the
 * point-covered-by-area rule, lets TopologyHelper append its errors to results, and deletes the
 * topology dataset. GetErrorDescription supplies each error's text from the origin feature's BSM
 * value, and GetHtmlContent lists the origin layers.
 */
using System;
using System.Text;
using System.Data;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;

using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;

using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 检查点层内点对象是否超出行政区范围
    /// </summary>
    [Serializable()]
    public class PointCoveredByAreaClass : MultiRelationLayerTopologyRuleBase
    {
        public PointCoveredByAreaClass()
            : base()
        {
            AliasName = "点层内要素不能超过行政区范围";
            this.Name = "PointCoveredByAreaClass";
            this.helpString = "点要素中的每一个点都被另一个要素类中的多边形覆盖";
            // The rule type set here is the one BuildTopology applies.
            topologyRuleType = ESRI.ArcGIS.Geodatabase.esriTopologyRuleType.esriTRTPointCoveredByAreaClass;
        }

        
        #region IRule 成员

        /// <summary>
        /// Fails on the first origin layer that is not a point layer. Next it requires the
        /// destination to resolve, to contain features, and to be a polygon layer, and only then
        /// runs the base checks.
        /// </summary>
        public override bool CheckParaValid()
        {
            foreach (var originFC in OriginDataset.CheckClassList)
            {
                if (originFC.FeatureLayerType != enumFeatureLayerType.FTPoint)
                {
                    AddLogMessage("待检数据集中参加拓扑的源图层：" + originFC.Name + "不是点图层，无法进行检查！");
                    return false;
                }
            }

            IFeatureClass destinationFC = DestinationClass.GetSourceFeatureClass();
            if (destinationFC == null)
            {
                AddLogMessage("行政区（XZQ）图层不存在，跳过该检查");
                return false;
            }
            // FeatureCount with a null filter counts every feature, so an empty destination layer
            // stops the check.
            if (destinationFC.FeatureCount(null) == 0)
            {
                AddLogMessage("行政区（XZQ）图层为空，跳过该检查");
                return false;
            }

            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是点图层，无法进行检查！");
                return false;
            }

            if (!base.CheckParaValid())
            {
                return false;
            }
            return true;
        }

        public override bool Execute()
        {
            try
            {
                if (!base.Execute())
                {
                    return false;
                }

                // Reassigns the rule type right before BuildTopology, so the topology is built
                // with this rule whatever value the field held.
                topologyRuleType = esriTopologyRuleType.esriTRTPointCoveredByAreaClass;
                if (!this.BuildTopology())
                {
                    return false;
                }

                TopologyHelper topoHelper = new TopologyHelper();
                string ruleFlag = GetRuleFlag();
                // results is passed by ref, so the helper appends topology errors to this rule's
                // list.
                topoHelper.GetTopoErrorFeature(this.currentTopology, this.topologyRuleType, this, ruleFlag, ref results);

                //成功删除拓扑数据集才算成功
                if (!DeleteTopoDataset())
                {
                    return false;
                }
            }catch(Exception err)
            {
                LogHelper.Error.Append(err);
                return false;
            }
            finally
            {
                // Runs on every exit, including after a successful delete above. Its return value
                // is ignored here, so a cleanup failure cannot change the outcome.
                DeleteTopoDataset();
            }
            return true;
        }

        /// <summary>
        /// Builds the text from the origin feature alone. Any exception, including a failed BSM
        /// conversion, is swallowed, and an empty description is returned.
        /// </summary>
        public override string GetErrorDescription(IFeatureClass oraiginFeatureClass, int oraiginFeatureID, IFeatureClass targetFeatureClass, int targetFeatureID, ICheckError error)
        {
            string strDesc = string.Empty;
            try
            {
                IFeature originFeature = oraiginFeatureClass.GetFeature(oraiginFeatureID);
                // Gives -1 when the feature has no BSM field.
                int bsmOriginValue = GetErrorBSMValue(originFeature);

                IGeometry pGeo = error.ErrorLocateInfo.Element.Geometry;
                string strOriginFeatureClass = ((IDataset)oraiginFeatureClass).Name;
                string location = TranslateLayerName(strOriginFeatureClass);

                strDesc = string.Format("{0}({1})图层存在标识码(BSM)为{2}的要素超出行政区范围", location, strOriginFeatureClass,
                    bsmOriginValue);

            }
            catch
            { }
            return strDesc;

        }
        #endregion
       

        /// <summary>
        /// Falls back to -1 when the BSM field is missing or reading it throws. Otherwise
        /// Convert.ToInt32 converts the stored value, so a text value "1234" becomes 1234, and a
        /// non-numeric value throws to the caller.
        /// </summary>
        private int GetErrorBSMValue(IFeature feature)
        {
            object bsmValue = -1;

            int bsmIndex = feature.Fields.FindField("BSM");
            if (bsmIndex < 0)
            {
                bsmValue = -1;
            }
            else
            {
                try
                {
                    bsmValue = feature.get_Value(bsmIndex);
                }
                catch
                {
                    bsmValue = -1;
                }
            }

            return Convert.ToInt32(bsmValue);
        }

        /// <summary>
        /// Null entries are skipped, and index counts only the rows actually added. For example,
        /// entries A, null, B are numbered 1 and 2. Errors are logged, and whatever was built so
        /// far is returned.
        /// </summary>
        public override string GetHtmlContent()
        {
            if (this.OriginDataset.CheckClassList == null || OriginDataset.CheckClassList.Count == 0)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            try
            {
                DataTable tableCompLayer = new DataTable();
                DataRow datarow = null;
                tableCompLayer.Columns.Add("序号", System.Type.GetType("System.String"));
                tableCompLayer.Columns.Add("层要素", System.Type.GetType("System.String"));
                tableCompLayer.Columns.Add("属性表名", System.Type.GetType("System.String"));
                int index = 1;
                for (int i = 0; i < OriginDataset.CheckClassList.Count; i++)
                {
                    if (OriginDataset.CheckClassList[i] != null)
                    {
                        datarow = tableCompLayer.NewRow();
                        datarow["序号"] = index;
                        datarow["层要素"] = OriginDataset.CheckClassList[i].Name;
                        datarow["属性表名"] = OriginDataset.CheckClassList[i].AliasName;
                        tableCompLayer.Rows.Add(datarow);
                        index++;
                    }
                }
                sb.Append(DataTableToHtmlTable(tableCompLayer));
            }
            catch (System.Exception er)
            {
                LogHelper.Error.Append(er);
            }

            return sb.ToString();
        }
    }
}
