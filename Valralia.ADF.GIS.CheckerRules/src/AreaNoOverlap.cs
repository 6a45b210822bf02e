/*
 * Checks that polygons within each checked layer do not overlap, using a single-layer geodatabase
 * topology with the no-overlap rule. CheckParaValid needs at least one polygon layer. It logs any
 * non-polygon layers but does not fail on them, and then defers to the base checks. Execute runs
 * the base setup and builds the topology. It then gathers errors class by class into a reused
 * list, copies them into results and deletes the topology dataset. GetHtmlContent lists the
 * checked layers as an HTML table for the report.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Results;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Rules;
using System.Text;
using ESRI.ArcGIS.Geodatabase;
using System.Linq;
using System.Data;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 片块内不重叠
    /// </summary>
    [Serializable]
    public class AreaNoOverlap : SingleLayerTopologyRuleBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AreaNoOverlap()
        {
            AliasName = "面层内要素是否重叠";
            Name = "AreaNoOverlap";
            helpString = "同一多边形要素类中多边形之间不能重叠（几个多边形边界共享一个点或共享一条边不算重叠）。例如，宗地之间不能有重叠，行政区不能有重叠。重叠的部分将产生多边形错误，修正错误的方法有三种：一是删除重叠部分，留出空白；二是将重叠的部分并到某个多边形；三是在重叠部分新增多边形，并删除原来的重叠部分。";
            topologyRuleType = esriTopologyRuleType.esriTRTAreaNoOverlap;
        }

        /// <summary>
        /// 参数预检查
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            try
            {
                // iCount counts polygon layers and layerName gathers the other layers' names,
                // comma-separated. For layers A (polygon), B (line) and C (point), iCount ends at
                // 1 and layerName is B,C.
                int iCount = 0;
                string layerName = "";
                //检测的层必须是面图层
                foreach (var item in this.checkFD.CheckClassList)
                {
                    if (item.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                    {
                        if (layerName == "")
                        {
                            layerName = item.Name;
                        }
                        else
                        {
                            layerName = layerName + "," + item.Name;
                        }
                    }
                    else
                    {
                        iCount++;
                    }
                }

                //全部不是面
                if (iCount == 0)
                {
                    // Having no polygon layer at all fails validation.
                    AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不是面图层，将不会进行检查！");
                    return false;
                }
                //部分不是面
                if (layerName != "")
                {
                    // Non-polygon layers alongside polygon ones are only logged, and validation
                    // goes on to the base checks.
                    AddLogMessage("待检数据集中参加拓扑的图层：" + layerName + "不是面图层，将不会进行检查！");
                }
            }
            catch (Exception ex)
            {
                // An exception while inspecting the layers fails validation without reaching the
                // base checks.
                LogHelper.Error.Append(ex);
                return false;
            }

            if (!base.CheckParaValid())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行检测
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                //公共参数
                if (!base.Execute())
                {
                    return false;
                }

                // The field is set again before BuildTopology, so the topology is built with the
                // no-overlap rule whatever value it held before.
                topologyRuleType = esriTopologyRuleType.esriTRTAreaNoOverlap;

                //创建拓扑
                if (!BuildTopology())
                {
                    return false;
                }

                TopologyHelper helper = new TopologyHelper();

                List<CheckError> lstError = new List<CheckError>();
                foreach (CheckClass ck in checkFD.CheckClassList)
                {
                    // One list is reused for every class. AddRange copies its elements into
                    // results, so clearing it for the next class does not remove errors already
                    // recorded.
                    if (lstError.Count > 0)
                    {
                        lstError.Clear();
                    }
                    //获取同一要素错误
                    helper.GetTopoErrorFeature(ck, currentTopology, topologyRuleType, this, ck.Name, ref lstError);

                    if (lstError.Count > 0)
                    {
                        results.AddRange(lstError);
                    }
                }
                //删除拓扑数据集
                if (!DeleteTopoDataset())
                {
                    return false;
                }        
            }
            catch (Exception ex)
            {
                // An exception is logged and reported as false. On this path the topology dataset
                // deletion above does not run, because this method has no finally block.
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取统计表信息
        /// </summary>
        /// <returns></returns>
        public override string GetHtmlContent()
        {
            // With no check classes the report section is an empty string rather than an empty
            // table.
            if (checkFD == null || checkFD.CheckClassList == null ||checkFD.CheckClassList.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

                DataTable dt = new DataTable();

                DataRow dr = null;

                dt.Columns.Add("序号", System.Type.GetType("System.String"));//1
                dt.Columns.Add("图层名称", System.Type.GetType("System.String"));
                dt.Columns.Add("图层代码", System.Type.GetType("System.String"));//2
                dt.Columns.Add("图层类型", System.Type.GetType("System.String"));

                // There is one row per check class, in list order and numbered from 1. The type
                // column is the fixed text 面状 for every row, without reading the layer's geometry
                // type.
                for (int i = 0; i < checkFD.CheckClassList.Count; i++)
                {
                    dr = dt.NewRow();

                    dr["序号"] = i + 1;
                    dr["图层名称"] = checkFD.CheckClassList[i].AliasName;
                    dr["图层代码"] = checkFD.CheckClassList[i].Name;
                    dr["图层类型"] = "面状";

                    dt.Rows.Add(dr);
                }

            sb.Append(DataTableToHtmlTable(dt));

            return sb.ToString();
        }
    }
}
