/*
 * Gives structure-checking rules their data model, plus flat lists of the model's feature classes
 * and tables. CheckParaValid must run first. Once the base checks pass, it stores the model in
 * checkStruct, and the two list helpers read that field, returning empty lists while it is null.
 * The model comes from the task's current check object. If that gives none, it comes from the
 * first data object whose check object is a data model.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 数据结构类规则的基类：取任务的数据模型，列出模型中的要素类和表。
    /// </summary>
    [Serializable]
    public abstract class StructRuleBase : RuleBase
    {
        protected CheckDataStruct checkStruct;

        public StructRuleBase()
        {
            this.category = "空间数据基本检查";
        }

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // 当前检查对象的数据模型；没有时取任务数据对象中的第一个数据模型
            CheckTask task = ApplicationUtility.CurrentRuntime.CurrentTask;
            checkStruct = task.CurrentCheckObject == null ? null : task.CurrentCheckObject.CheckObject as CheckDataStruct;
            // Only reached when the current check object gave no model. The first data object
            // holding a CheckDataStruct wins and later ones are ignored.
            if (checkStruct == null && task.DataObjectLst != null)
            {
                foreach (GwDataObject dataObject in task.DataObjectLst)
                {
                    checkStruct = dataObject.CheckObject as CheckDataStruct;
                    if (checkStruct != null) break;
                }
            }
            if (this.checkStruct == null)
            {
                AddLogMessage("未设置数据模型！");
                return false;
            }
            return true;
        }

        /// <summary>模型中的要素类，数据集下的要素类展开列出</summary>
        protected IList<CheckClass> GetModelCheckClassList()
        {
            IList<CheckClass> list = new List<CheckClass>();
            if (checkStruct == null) return list;
            foreach (object child in checkStruct.ChildItems)
            {
                // Datasets are opened one level deep, so their classes appear in place, in
                // ChildItems order, alongside the top-level classes.
                if (child is CheckDataset dataset)
                {
                    foreach (CheckClass checkClass in dataset.CheckClassList)
                        list.Add(checkClass);
                }
                else if (child is CheckClass checkClass)
                {
                    list.Add(checkClass);
                }
            }
            return list;
        }

        /// <summary>模型中的独立表</summary>
        protected IList<CheckTable> GetModelCheckTableList()
        {
            IList<CheckTable> list = new List<CheckTable>();
            if (checkStruct == null) return list;
            foreach (object child in checkStruct.ChildItems)
            {
                if (child is CheckTable table)
                    list.Add(table);
            }
            return list;
        }
    }
}
