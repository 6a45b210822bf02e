/*
 * Defines a data-integrity rule whose constructor sets its name, category, alias and help text,
 * while parameter validation and execution both return true without inspecting anything, so
 * running the rule never fails and never adds errors.
 */
using System;
using Valralia.ADF.GIS.CheckerCore.Rules;


namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary> 实体目录结构打开检查规则
    /// </summary>
    [Serializable]
    public class EmplyCatalogStructureOpenCheck : RuleBase
    {
        #region 构造
        public EmplyCatalogStructureOpenCheck()
        {
            name = "EmplyCatalogStructureOpenCheck";
            category = "数据完整性检查";
            aliasName = "数据文件能否正常打开";
            helpString = "检查数据文件是否有效，是否能够打开查看";
        }
        #endregion

        #region 方法
        /// <summary>
        /// 重写基类参数验证接口
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            return true;
        }
        /// <summary>
        /// 执行检查接口
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            return true;
        }
        #endregion
    }
}
