/*
 * Base for rules that read the data model of the data under check. CheckParaValid takes the
 * CheckObject of the second entry in the current task's DataObjectLst as a CheckDataStruct, and
 * fails if that object is absent or of another type. Both list helpers read checkStruct, so they
 * depend on that call having succeeded first.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public abstract class VectorStructRuleBase : RuleBase
    {
        /// <summary>
        /// Null until CheckParaValid succeeds.
        /// </summary>
        protected CheckDataStruct checkStruct;
        public VectorStructRuleBase()
        {
            this.category = "空间数据基本检查";
        }
        #region 规则方法

        /// <summary>
        /// 检查规则参数的合理性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            checkStruct = ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst[1].CheckObject as CheckDataStruct;//待检数据
            if (this.checkStruct == null)
            {
                AddLogMessage("未设置数据模型！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行检查过程
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            return base.Execute();
        }

        #endregion
        /// <summary>
        /// 获取模型中的要素类集合（只是主数据集下面的要素类）
        /// </summary>
        /// <returns></returns>
        protected IList<CheckClass> GetModelCheckClassList()
        {
            IList<CheckClass> checkClassList = new List<CheckClass>();

            // Datasets are expanded into their classes. Any other child item is added directly
            // through an "as CheckClass" cast, so an item of another type is added as null.
            System.Collections.ArrayList childItems = this.checkStruct.ChildItems;
            for (int i = 0; i < childItems.Count; i++)
            {
                if (childItems[i] is CheckDataset)
                {
                    CheckDataset checkDataSets = (CheckDataset)childItems[i];
                    foreach (CheckClass checkClass in checkDataSets.CheckClassList)
                    {
                        checkClassList.Add(checkClass);
                    }
                }
                else//为了兼容今后不是单一数据集的情况
                {
                    checkClassList.Add(childItems[i] as CheckClass);
                }
            }
            return checkClassList;
        }

        /// <summary>
        /// Child datasets contribute nothing here. Every other item is added through an "as
        /// CheckTable" cast, so items of another type become null entries.
        /// </summary>
        protected IList<CheckTable> GetModelCheckTableList()
        {
            IList<CheckTable> checkClassList = new List<CheckTable>();

            System.Collections.ArrayList childItems = this.checkStruct.ChildItems;
            for (int i = 0; i < childItems.Count; i++)
            {
                if (childItems[i] is CheckDataset)
                {

                }
                else//为了兼容今后不是单一数据集的情况
                {
                    checkClassList.Add(childItems[i] as CheckTable);
                }
            }
            return checkClassList;
        }
    }
}
