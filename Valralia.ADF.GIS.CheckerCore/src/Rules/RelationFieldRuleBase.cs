/*
 * Abstract base for attribute rules that take two fields, a code field and a content field, set
 * through the property grid. Its parameter check first runs RuleBase's own check and then requires
 * both fields. Execute adds nothing and passes straight to RuleBase.
 */
using System;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 属性检查规则,携带两个参考字段
    /// </summary>
    [Serializable]
    public abstract class RelationFieldRuleBase : RuleBase
    {
        public RelationFieldRuleBase()
        {
            // Puts every rule derived from this class in the attribute-check category unless a
            // subclass overwrites it.
            category = "属性检查规则";
        }

        #region "属性定义"
        protected CheckField checkField;
        protected CheckField checkField2;
        [System.ComponentModel.DisplayName("检查编码字段")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("需要进行检查的编码字段")]
        public CheckField CheckField
        {
            get { return checkField; }
            set
            {
                checkField = value;
            }
        }
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("需要进行检查的内容字段")]
        [System.ComponentModel.DisplayName("检查内容字段")]
        public CheckField CheckField2
        {
            get { return checkField2; }
            set
            {
                checkField2 = value;
            }
        }
        #endregion
        /// <summary>
        /// Checks in order: RuleBase's own check, then the code field, then the content field. The
        /// first failure logs a message and returns false.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;
            // A field whose name is the empty string counts as unset, the same as a null field.
            if (checkField == null || checkField.Name == "")
            {
                AddLogMessage("未设置检查编码字段！");
                return false;
            }
            if (checkField2 == null || checkField2.Name == "")
            {
                AddLogMessage("未设置检查内容字段！");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Adds no behaviour; the result is whatever RuleBase.Execute returns.
        /// </summary>
        public override bool Execute()
        {
            return base.Execute();
        }
    }
}
