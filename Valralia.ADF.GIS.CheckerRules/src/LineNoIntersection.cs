/*
 * Checks that no two line features in the same layer intersect. It builds a geodatabase topology
 * with the line-no-intersection rule over the configured dataset and turns the topology's errors
 * into CheckError entries. CheckParaValid requires at least one line layer. Execute builds the
 * topology, collects errors per class through TopologyHelper, then deletes the topology dataset.
 * GetErrorDescription builds one error's message from the BSM values of the two features, and
 * GetHtmlContent lists the checked layers as an HTML table.
 */
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.MIS.Utility.Log;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 同一图层中的两个线要素不能相交
    /// </summary>
    [Serializable]
    public class LineNoIntersection : SingleLayerTopologyRuleBase
    {
        public LineNoIntersection()
        {
            this.Name = "LineNoIntersection";
            this.AliasName =  "同一层中的两个线要素不能相交";
            this.helpString = "同一要素中，线与线不能相交，例如，河流、宗地边界（这里不是多边形边界，是线要素）。违反规则的地方产生线错误，" +
                "修正的方法是重合处合并，相交处打断。";
            this.topologyRuleType = esriTopologyRuleType.esriTRTLineNoIntersection;
        }

        //拓扑参数检查
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;

            // Names of non-line layers are joined with commas into one log message; they do not
            // fail validation as long as one line layer exists.
            int iAvailableLyrCount = 0;
            string szInvalideLayers = "";
            foreach (CheckClass cls in checkFD.CheckClassList)
            {
                if (cls.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (szInvalideLayers == "")
                        szInvalideLayers = cls.Name;
                    else
                        szInvalideLayers = szInvalideLayers + "," + cls.Name;
                }
                else
                    iAvailableLyrCount++;
            }
            if (iAvailableLyrCount == 0)
            {
                base.AddLogMessage("待检数据集中参加拓扑的图层：" + this.checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }

            if (szInvalideLayers != "")
            {
                base.AddLogMessage("待检数据集中参加拓扑的图层：" + szInvalideLayers + "不是线图层，将不会进行检查！");
            }

            return true;
        }

        public override bool Execute()
        {
            if (!base.Execute()) return false;
               

            // Set again before building, so the topology uses this rule even if the field changed
            // after construction.
            topologyRuleType = esriTopologyRuleType.esriTRTLineNoIntersection;
            // A failure to build the topology ends Execute with false before any errors are
            // collected.
            if (!BuildTopology()) return false;
           
            TopologyHelper helper = new TopologyHelper();
            List<CheckError> list = new List<CheckError>();
            foreach (CheckClass cls in checkFD.CheckClassList)
            {
                helper.GetTopoErrorFeature(cls, currentTopology, topologyRuleType, this, cls.Name, ref list);
                if (list.Count > 0)
                    results.AddRange(list);
            }

            // A failure to delete the topology returns false, but the errors already added to
            // results stay.
            if (!DeleteTopoDataset()) return false;
            return true;
        }

        /// <summary>
        /// 获得error对象自定义的错误描述。如为空则返回规则默认的错误描述
        /// </summary>
        public override string GetErrorDescription(IFeatureClass oraiginFeatureClass, int oraiginFeatureID, IFeatureClass targetFeatureClass, int targetFeatureID, ICheckError error)
        {
            string description = string.Empty;

            //line 和 line 相交
            try
            {
                //获得第一个要素
                IFeature feature1 = oraiginFeatureClass.GetFeature(oraiginFeatureID);
                // Both features are read from the origin class; an id that does not exist throws,
                // and the empty catch then returns an empty description.
                IFeature feature2 = oraiginFeatureClass.GetFeature(targetFeatureID);
                
                //获得两个要素的ID
                int featureID1 = GetErrorBSMValue(feature1);
                int featureID2 = GetErrorBSMValue(feature2);
                
                //获得error的坐标
                IGeometry geoTemp = error.ErrorLocateInfo.Element.Geometry;
                string layerName = oraiginFeatureClass.AliasName + "（" + ((IDataset)oraiginFeatureClass).Name + "）";
                // Points and polylines give the same message; any other error geometry leaves the
                // description empty.
                if (geoTemp is IPoint)
                {
                    description = string.Format("{2}图层中，标识码（BSM）为{0}的要素与标识码（BSM）为{1}的要素相交", featureID1,featureID2, layerName);
                }
                else if (geoTemp is IPolyline)
                {
                    description = string.Format("{2}图层中，标识码（BSM）为{0}的要素与标识码（BSM）为{1}的要素相交", featureID1, featureID2, layerName);
                }
            }
            catch
            {
            }

            return description;
        }

        ///获得属性表中标识出错要素要素ID的字段的值
        private int GetErrorBSMValue(IFeature feature)
        {
            // Yields -1 when the feature has no BSM field or reading it throws; otherwise the
            // stored value is converted to int.
            object objValue = -1;
            int fieldIndex = feature.Fields.FindField("BSM");
            if (fieldIndex < 0)
            {
                objValue = -1;
            }
            else
            {
                try
                {
                    objValue = feature.get_Value(fieldIndex);
                }
                catch
                {
                    objValue = -1;
                }
            }
            return Convert.ToInt32(objValue);
        }

        /// <summary>
        /// 获得检查结果的HTML表格
        /// </summary>
        public override string GetHtmlContent()
        {
            // With no check classes the result is an empty string, not an empty table.
            if(checkFD == null || checkFD.CheckClassList == null || checkFD.CheckClassList.Count == 0)
            {
                return string.Empty;
            }
            StringBuilder html = new StringBuilder();
            DataTable table = new DataTable();
            DataRow row = null;
            table.Columns.Add("序号", System.Type.GetType("System.String"));
            table.Columns.Add("图层名称", System.Type.GetType("System.String"));
            table.Columns.Add("图层代码", System.Type.GetType("System.String"));
            table.Columns.Add("图层类型", System.Type.GetType("System.String"));
            // One row per check class, numbered from 1, with the layer type fixed to line.
            for (int i = 0; i < checkFD.CheckClassList.Count; i++)
            {
                row = table.NewRow();
                row["序号"] = (i + 1);
                row["图层名称"] = checkFD.CheckClassList[i].AliasName;
                row["图层代码"] = checkFD.CheckClassList[i].Name;
                row["图层类型"] = "线状";
                table.Rows.Add(row);
            }
            html.Append(DataTableToHtmlTable(table));
            return html.ToString();
        }
    }
}
