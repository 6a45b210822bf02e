/*
 * Registers a data-completeness rule. The constructor sets its name, category, alias and help
 * text. CheckParaValid and Execute both return true without reading any data, so running the rule
 * never adds an error.
 */
using System;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.IocServices.Interface;
using Valralia.ADF.MIS.IocServices.EventService;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class EmplyCatalogStructureFrameCheck : RuleBase
    {
        public EmplyCatalogStructureFrameCheck()
        {
            name = "EmplyCatalogStructureFrameCheck";
            category = "数据完整性检查";
            aliasName = "是否符合“汇交要求”规定的文件格式";
            helpString = "检查文件格式是否符合“汇交要求”";
        }

        public override bool CheckParaValid()
        {
            return true;
        }

        public override bool Execute()
        {
            return true;
        }
    }
}
