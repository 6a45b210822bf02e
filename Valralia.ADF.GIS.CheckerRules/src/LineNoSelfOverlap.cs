/*
 * Checks that line features in the layers of a feature dataset do not overlap themselves, using a
 * geodatabase topology with the line-no-self-overlap rule. CheckParaValid requires every layer in
 * checkFD to be a line layer. Execute builds the topology and collects errors for each layer
 * through TopologyHelper, labelled as self-overlap. It appends those errors to results and then
 * deletes the topology dataset. GetHtmlContent lists the layers, each with a fixed line type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 线要素不能和自己重叠检查
    /// </summary>
    [Serializable]
    public class LineNoSelfOverlap : SingleLayerTopologyRuleBase
    {
        public LineNoSelfOverlap()
        {
            this.Name = "LineNoSelfOverlap";
            this.AliasName = "线不自相重叠检查";
            this.helpString = "线要素不能和自己重叠，例如，街道。违反规则的地方产生线错误，修正的方法是截断、删除重叠部分。";
            this.topologyRuleType = esriTopologyRuleType.esriTRTLineNoSelfOverlap;
        }
        /// <summary>
        /// 检查规则参数
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            //调用基类的检查
            if (!base.CheckParaValid())
            {
                return false;
            }

            //检查是否全都是线类型图层
            int lineLayerCount = 0;
            // The names of non-line layers are joined with commas for the log. Example: layers A
            // (line), B (polygon) and C (point) give "B,C", and validation fails.
            string sTemp = "";
            foreach (CheckClass layer in this.checkFD.CheckClassList)
            {
                if (layer.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (sTemp == "")
                    {
                        sTemp = layer.Name;
                    }
                    else
                    {
                        sTemp = sTemp + "," + layer.Name;
                    }
                }
                else
                {
                    lineLayerCount++;
                }
            }

            // When no layer is a line layer, a different message names the whole dataset instead.
            if (lineLayerCount == 0)
            {
                this.AddLogMessage("待检数据集中参加拓扑的图层：" + this.checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }

            if (sTemp != "")
            {
                this.AddLogMessage("待检数据集中参加拓扑的图层：" + sTemp + "不是线图层，将不会进行检查！");
                return false;
            }
            return true;
        }
        public override bool Execute()
        {
            //调用基类的检查
            if (!base.Execute())
            {
                return false;
            }
            // The rule type is set again before BuildTopology, so the field holds the self-overlap
            // rule at that point even if it changed after construction.
            this.topologyRuleType = esriTopologyRuleType.esriTRTLineNoSelfOverlap;
            //构建拓扑
            if (!this.BuildTopology())
            {
                return false;
            }

            TopologyHelper helper = new TopologyHelper();
            // The same list is passed by reference for every layer; after each helper call,
            // whatever it holds is appended to results.
            List<CheckError> featureErrors = new List<CheckError>();
            //检查每一个图层
            foreach (CheckClass layer in this.checkFD.CheckClassList)
            {
                //获取拓扑错误
                helper.GetTopoErrorFeatureNewDescription(layer, layer.FeatureLayerType, "自重叠", this.currentTopology, this.topologyRuleType, this, layer.Name, ref featureErrors);
                if (featureErrors.Count > 0)
                {
                    this.results.AddRange(featureErrors);
                }
            }
            //删除拓扑数据集
            if (!this.DeleteTopoDataset())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取HTML内容（在检查项排序时使用）
        /// </summary>
        /// <returns></returns>
        public override string GetHtmlContent()
        {
            if (checkFD == null || checkFD.CheckClassList == null || checkFD.CheckClassList.Count == 0)
            {
                return string.Empty;
            }

            //获取参数表信息
            StringBuilder sb = new StringBuilder();

            //添加参数表格
            DataTable paraTable = new DataTable();
            DataRow dr = null;

            paraTable.Columns.Add("序号", System.Type.GetType("System.String"));
            paraTable.Columns.Add("图层名称", System.Type.GetType("System.String"));
            paraTable.Columns.Add("图层代码", System.Type.GetType("System.String"));
            paraTable.Columns.Add("图层类型", System.Type.GetType("System.String"));
            for (int i = 0; i < checkFD.CheckClassList.Count; i++)
            {
                dr = paraTable.NewRow();
                // Sequence numbers start at 1, and every row shows the type as line, matching the
                // validation that accepts only line layers.
                dr["序号"] = i + 1;
                dr["图层名称"] = this.checkFD.CheckClassList[i].AliasName;
                dr["图层代码"] = this.checkFD.CheckClassList[i].Name;
                dr["图层类型"] = "线状";
                paraTable.Rows.Add(dr);
            }
            sb.Append(this.DataTableToHtmlTable(paraTable));

            //返回HTML内容
            return sb.ToString();
        }

    }
}
