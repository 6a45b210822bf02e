/*
 * Checks that every polygon in the source check classes lies inside a polygon of the destination
 * class, which the messages call the administrative-district (XZQ) layer. It does this through a
 * geodatabase topology that uses the area-covered-by-area rule. CheckParaValid must pass first:
 * every source class and the destination must be polygon layers, and the destination must exist
 * and hold at least one feature. Execute then runs the base setup, calls BuildTopology, collects
 * the topology errors into the shared results list through TopologyHelper, and deletes the
 * topology dataset. GetErrorDescription builds each error message from the source feature's BSM
 * value, and GetHtmlContent lists the source layers as an HTML table.
 */
using System;
using System.Linq;
using System.Text;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Rules;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;
using System.Data;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 面层内要素不能超过行政区范围检查
    /// </summary>
    [Serializable]
    public class AreaCoveredByAreaClass : MultiRelationLayerTopologyRuleBase
    {
        /// <summary>
        /// The constructor sets the topology rule type, and Execute assigns the same value again
        /// before the topology is built.
        /// </summary>
        public AreaCoveredByAreaClass()
        {
            AliasName = "面层内要素不能超过行政区范围";
            //系统自动识别Name为基类IRule的Name属性
            base.Name = "AreaCoveredByArea";
            base.helpString = "多边形要素中的每一个多边形都被另一个要素类中的多边形覆盖";
            topologyRuleType = esriTopologyRuleType.esriTRTAreaCoveredByAreaClass;
        }

        #region
        /// <summary>
        /// The checks run in order and stop at the first failure, so base validation runs only
        /// after all local checks pass. A single non-polygon source class fails the whole rule; it
        /// is not skipped.
        /// </summary>
        public override bool CheckParaValid()
        {
            foreach (CheckClass checkClass in OriginDataset.CheckClassList)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    AddLogMessage("待检数据集中参加拓扑的源图层：" + checkClass.Name + "不是面图层，无法进行检查！");
                    return false;
                }
            }

            IFeatureClass pFeatureClass = DestinationClass.GetSourceFeatureClass();
            if (null == pFeatureClass)
            {
                AddLogMessage("行政区（XZQ）图层不存在，跳过该检查");
                return false;
            }

            // An empty destination layer returns false just like a missing one, so the rule is
            // skipped with a log message.
            if (pFeatureClass.FeatureCount(null) == 0)
            {
                AddLogMessage("行政区（XZQ）图层为空，跳过该检查");
                return false;
            }
            if (DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }
            
            if (!base.CheckParaValid())
                return false;
            return true;

        }

        public override bool Execute()
        {
            try
            {
                //执行基类的
                if (!base.Execute())
                    return false;
                this.topologyRuleType = esriTopologyRuleType.esriTRTAreaCoveredByAreaClass;

                #region 拓扑规则等
                if (!BuildTopology())
                    return false;
                TopologyHelper topologyHelper = new TopologyHelper();
                string ruleFlag = this.GetRuleFlag();
                // Errors are appended to this.results through the ref parameter, and the rule
                // itself and its flag go with them.
                topologyHelper.GetTopoErrorFeature(currentTopology, this.topologyRuleType, this, ruleFlag, ref this.results);
                if (!DeleteTopoDataset())
                    return false;
                #endregion
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                // finally runs on every exit, including the early returns and a caught exception.
                // On success DeleteTopoDataset therefore runs twice and must cope with that.
                // Exceptions are logged, and the method then returns false.
                DeleteTopoDataset();
            }
            return true;
        }

        /// <summary>
        /// Only the origin feature is read, so the message names only the uncovered source feature.
        /// Any exception, such as an unknown feature ID, is swallowed and an empty string is
        /// returned.
        /// </summary>
        public override string GetErrorDescription(
            IFeatureClass oraiginFeatureClass, int oraiginFeatureID, IFeatureClass targetFeatureClass, int targetFeatureID, ICheckError error)
        {
            string msg = string.Empty;
            try
            {
                IFeature oraiginFeature = oraiginFeatureClass.GetFeature(oraiginFeatureID);
                int iOraiginBsmValue = GetErrorBSMValue(oraiginFeature);

                IGeometry errGeometry = error.ErrorLocateInfo.Element.Geometry;

                string layerName = ((IDataset)oraiginFeatureClass).Name;
                string layerAlisName = TranslateLayerName(layerName);
                msg = string.Format("{0}({1})图层存在标识码(BSM)为{2}的要素超出行政区范围", layerAlisName, layerName, iOraiginBsmValue);
            }
            catch
            { 
            }
            return msg;
        }
        #endregion
        /// <summary>
        /// Returns the BSM field as an int, or -1 when the field is absent or reading it throws.
        /// Convert.ToInt32 sits outside the try, so a DBNull or non-numeric value throws there, and
        /// the caller's catch absorbs it.
        /// </summary>
        private int GetErrorBSMValue(IFeature feature)
        {
            object objValue = -1;
            int bsmIndex = feature.Fields.FindField("BSM");
            if (bsmIndex < 0)
                objValue = -1;
            else
            {
                try
                {
                    objValue = feature.get_Value(bsmIndex);
                }
                catch
                {
                    objValue = -1;
                }
            }

            return Convert.ToInt32(objValue);
        }

        public override string GetHtmlContent()
        {
            // With no source check classes there is nothing to list, so an empty string is
            // returned.
            if (OriginDataset.CheckClassList == null || OriginDataset.CheckClassList.Count == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            try
            {
                DataTable dt = new DataTable();
                DataRow dr = null;

                #region 生成dataTable
                dt.Columns.Add("序号", Type.GetType("System.String"));
                dt.Columns.Add("层要素", Type.GetType("System.String"));
                dt.Columns.Add("属性表名", Type.GetType("System.String"));
                // j counts only non-null entries, so classes [A, null, B] get row numbers 1 and 2,
                // not 1 and 3.
                int j = 1;
                for (int i = 0; i < OriginDataset.CheckClassList.Count; i++)
                {
                    if (OriginDataset.CheckClassList[i] != null)
                    {
                        dr = dt.NewRow();
                        dr["序号"] = j;
                        dr["层要素"] = OriginDataset.CheckClassList[i].Name;
                        dr["属性表名"] = OriginDataset.CheckClassList[i].AliasName;
                        dt.Rows.Add(dr);
                        j++;
                    }
                }
                #endregion

                sb.Append(DataTableToHtmlTable(dt));
            }
            catch (Exception ex)
            {
                // The table is appended only after it is complete, so on an exception the builder
                // is still empty and an empty string is returned.
                LogHelper.Error.Append(ex);
            }
            return sb.ToString();
        }
    }
}
