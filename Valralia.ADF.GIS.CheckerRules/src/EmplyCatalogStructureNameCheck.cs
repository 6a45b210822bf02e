/*
 * Defines a completeness rule for directory structure and file naming whose parameter check and
 * Execute both report success without reading any data. Two protected helpers turn a
 * CheckDataStruct's mixed child items into flat lists: one of layers, opening up datasets, and one
 * of tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility.XML;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class EmplyCatalogStructureNameCheck : RuleBase
    {
        # region 初始化
        public EmplyCatalogStructureNameCheck()
        {
            this.name = "EmplyCatalogStructureNameCheck";
            this.category = @"数据完整性检查";
            this.aliasName = @"是否符合“汇交要求”对目录结构和文件命名的要求";
            this.helpString = "是否符合“汇交要求”对目录结构和文件命名的要求";

        }
        # endregion

        # region 外部接口

        public override bool CheckParaValid()
        {
            return true;
        }

        public override bool Execute()
        {
            return true;
        }

        /// <summary>
        /// Datasets are opened up into their CheckClassList members. Every other child item is
        /// added through an 'as' cast, so an item that is not a CheckClass is added as null rather
        /// than skipped.
        /// </summary>
        protected IList<CheckClass> GetModelCheckClassList(CheckDataStruct checkStruct)
        {
            ArrayList dataList = checkStruct.ChildItems;
            IList<CheckClass> allCheckLayerList = new List<CheckClass>();
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i] is CheckDataset)
                {
                    CheckDataset currSet = (CheckDataset)dataList[i];
                    foreach (CheckClass currClass in currSet.CheckClassList)
                    {
                        allCheckLayerList.Add(currClass);
                    }
                }
                else
                {
                    allCheckLayerList.Add(dataList[i] as CheckClass);
                }
            }
            return allCheckLayerList;
        }

        /// <summary>
        /// Dataset items are skipped along with their contents. Other items are cast with 'as', so
        /// a non-table item is added to the result as null.
        /// </summary>
        protected IList<CheckTable> GetModelCheckTableList(CheckDataStruct checkStruct)
        {
            ArrayList dataList = checkStruct.ChildItems;
            IList<CheckTable> allCheckTableList = new List<CheckTable>();
            for (int i = 0; i < dataList.Count; i++)
            {
                if (!(dataList[i] is CheckDataset))
                {
                    allCheckTableList.Add(dataList[i] as CheckTable);
                }
            }
            return allCheckTableList;
        }
        #endregion
    }
}
