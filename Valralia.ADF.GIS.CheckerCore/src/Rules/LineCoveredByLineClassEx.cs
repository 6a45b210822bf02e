/*
 * Batch version of the line-covered-by-line rule: one line layer is checked against each line
 * layer in a reference set. Execute builds a separate LineCoveredByLineClass for each reference
 * layer, validates it and runs it, then adds its TotalCount and results to this rule's own. A
 * reference layer with the same name as the checked layer, compared without case, is skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 线元素要被另一定制图层中的线元素覆盖
    /// </summary>
    [Serializable]
    public class LineCoveredByLineClassEx : RuleBase
    {
        private CheckClass _originLineLayer;
        private CheckDataset _checkDataSet;

        public LineCoveredByLineClassEx()
        {
            category = "两图层关系拓扑检查规则基类";
            name = "LineCoveredByLineClassEx";
            aliasName = "线段必须被另一要素类中的线段覆盖(批量)";
            helpString = "某个要素类中的线段必须被另一要素类中的线段覆盖。例如，公交线路必须在道路上行驶。" +
                                            "违反规则的地方将产生线错误，修正的方法是将错误线段删除，再重新输入正确的。";
        }

        [DisplayName("线图层")]
        [Description("待检查线图层")]
        [Category("参数")]
        public CheckClass OriginLineLayer
        {
            get { return this._originLineLayer; }
            set
            {
                // Null is accepted so the parameter can be cleared; any non-line layer throws at
                // assignment.
                if (value != null)
                {
                    if (value.FeatureLayerType != enumFeatureLayerType.FTLine)
                    {
                        throw new Exception("必须为线图层");
                    }
                }

                _originLineLayer = value;
            }
        }

        [Description("参照线图层集合")]
        [DisplayName("线图层集合")]
        [Category("参数")]
        public CheckDataset CheckDataSet
        {
            get { return this._checkDataSet; }
            set
            {
                if (value != null)
                {
                    // Every layer in the set must be a line layer, or the whole set is rejected.
                    foreach (CheckClass checkClass in value.CheckClassList)
                    {
                        if (checkClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                        {
                            throw new Exception("必须选择线图层");
                        }
                    }
                }
                _checkDataSet = value;
            }
        }

        public override bool CheckParaValid()
        {
            if (_originLineLayer == null || _checkDataSet == null)
                return false;

            foreach (CheckClass checkClass in _checkDataSet.CheckClassList)
            {
                // A same-name reference layer only produces a warning and does not fail
                // validation; Execute then skips it.
                if (checkClass.Name.ToUpper().Equals(_originLineLayer.Name.ToUpper()))
                {
                    InvokeLogMessage(this, "警告：待检查图层和参照图层集合有相同图层，改图层不能为参照。", false);
                    break;
                }
            }
            return base.CheckParaValid();
        }

        public override bool Execute()
        {
            // The base result is ignored, so execution continues whatever base.Execute returns.
            base.Execute();

            for (int m = 0; m < this._checkDataSet.CheckClassList.Count; m++)
            {
                if (_originLineLayer.Name.ToUpper() == _checkDataSet.CheckClassList[m].Name.ToUpper()) //排除与主图层相同的数据
                {
                    continue;
                }
                LineCoveredByLineClass lineCrossLineRule = new LineCoveredByLineClass();
                lineCrossLineRule.OriginClass = this._originLineLayer;
                lineCrossLineRule.DestinationClass = _checkDataSet.CheckClassList[m];
                // A reference layer that fails validation is logged as failed and skipped while
                // the others still run.
                if (!lineCrossLineRule.CheckParaValid())
                {
                    InvokeLogMessage(this, "图层" + _checkDataSet.CheckClassList[m].Name + "检查失败", true);
                    continue;
                }
                lineCrossLineRule.Execute();

                // Totals add up over the reference layers, so a line checked against three layers
                // is counted three times.
                this.TotalCount += lineCrossLineRule.TotalCount;
                this.results.AddRange(lineCrossLineRule.Results);
            }

            return true;
        }
    }
}
