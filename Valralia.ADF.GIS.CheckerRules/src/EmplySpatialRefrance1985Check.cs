/*
 * Declares a checker rule that only sets its name, category, alias and help text. Parameter
 * validation and execution both return true directly, and its HTML report is the base class's
 * table covering all layers.
 */
using System;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 高程系统是否采用1985国家高程基准
    /// </summary>
    [Serializable]
    public class EmplySpatialRefrance1985Check : RuleBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public EmplySpatialRefrance1985Check()
        {
            // The name matches the class name; category, alias and help text are the labels shown
            // for this rule.
            name = "EmplySpatialRefrance1985Check";
            category = "空间数据基本检查";
            aliasName = "高程系统是否采用“1985国家高程基准";
            helpString = "高程系统是否采用“1985国家高程基准";
        }

        /// <summary>
        /// 参数合法性检查
        /// </summary>
        /// <returns>
        /// True|False
        /// </returns>
        public override bool CheckParaValid()
        {
            return true;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns>
        /// True|False
        /// </returns>
        public override bool Execute()
        {
            return true;

        }

        /// <summary>
        /// Returns the base class's all-layer table rather than a table built by this rule.
        /// </summary>
        public override string GetHtmlContent()
        {
            return base.GetAllLayerHtmlTable();
        }

    }
}
