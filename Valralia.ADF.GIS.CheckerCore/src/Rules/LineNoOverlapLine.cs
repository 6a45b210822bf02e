/*
 * Topology rule that reports lines overlapping between two line feature classes. Unlike the dangle
 * rule, validation fails as soon as any source class in _checkDataset is not a line layer. Execute
 * runs the base checks and builds the topology, then leaves error collection to BeginCheck in the
 * base class.
 */
using System;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
	/// 线要素类之间不能重叠
	/// </summary>
	[Serializable()]
    public class LineNoOverlapLine : RelationLayerTopologyRuleBase2
    {
        /// <summary>
        /// 构造线要素类之间不能重叠规则
        /// </summary>
        public LineNoOverlapLine()
		{
			Name = "LineNoOverlapLine";
			AliasName="两个线要素类中的线段不能重叠";
			helpString="两个线要素类中的线段不能重叠。例如，道路和铁路不能相互重叠。违反规则的地方产生线错误，根据实际需要编辑、修正。";			
			topologyRuleType=esriTopologyRuleType.esriTRTLineNoOverlapLine;
		}

        /// <summary>
        /// 检查传入参数是否合法
        /// </summary>
        /// <returns>合法返回true，否则返回false</returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;

            //检查的任务中所有的拓扑的要素均必须是线图层
            foreach (CheckClass checkClass in _checkDataset.CheckClassList)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    // The first non-line layer ends validation, and only that layer is named in
                    // the log.
                    AddLogMessage("待检数据集中参加拓扑的源图层：" + checkClass.Name + "不是线图层，无法进行检查！");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 执行一致性检查规则中的检查方法
        /// </summary>
        /// <returns>成功返回true，否则返回false</returns>
        public override bool Execute()
        {
            //检查配置参数是否满足执行要求
            if (!base.Execute())
            {
                return false;
            }

            //构建拓扑
            if (!BuildTopology()) return false;

            topologyRuleType = esriTopologyRuleType.esriTRTLineNoOverlapLine;
            // The rule type is set just before BeginCheck, which receives this rule as its
            // argument.
            return BeginCheck(this);
        }
    }
}
