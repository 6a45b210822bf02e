/*
 * Gives vector field rules a shared field list, a validation step and a default category. The
 * CheckFields setter rejects the whole collection if any field is of blob, geometry or unknown
 * type; it shows a dialog and keeps the previous value. CheckParaValid keeps only the fields whose
 * source feature class can be opened, storing them in existFields, and fails if none remain.
 * existFields is not serialized and is filled only in CheckParaValid, so it stays null until that
 * method runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.DevExpressEx;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public abstract class VectorFieldsRuleBase : RuleBase
    {
        protected CheckFields checkFields;
        /// <summary>
        /// This is rebuilt on every validation and is a subset of checkFields.Fields in the same
        /// order.
        /// </summary>
        [NonSerialized]
        protected List<CheckField> existFields;

        public VectorFieldsRuleBase()
        {
            this.category = "空间属性数据标准符合性检查";
        }
        #region 属性
        [Description("需要进行检查的字段集合")]
        [DisplayName("检查字段")]
        [Category("参数")]
        public CheckFields CheckFields
        {
            get { return checkFields; }
            set
            {
                IList<string> tableNames = new List<string>();
                foreach (CheckField checkField in value.Fields)
                {
                    if (checkField.CheckClass != null)
                    {
                        if (!tableNames.Contains(checkField.CheckClassName))
                            tableNames.Add(checkField.CheckClassName);
                    }
                }
                foreach (CheckField checkField in value.Fields)
                {
                    // A single field of a type that cannot be compared rejects the whole
                    // assignment, because of the return below.
                    if (checkField.FieldType == Valralia.ADF.GIS.CheckerCore.enumFieldType.FieldTypeBlob
                        || checkField.FieldType == Valralia.ADF.GIS.CheckerCore.enumFieldType.FieldTypeGeometry
                        || checkField.FieldType == Valralia.ADF.GIS.CheckerCore.enumFieldType.FieldTypeUnknown)
                    {
                        DevMessageUtil.ShowMessageDialog("存在不可比较的字段，如：二进制、几何字段、未知字段");
                        return;
                    }
                }
                checkFields = value;
            }
        }
        #endregion

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;

            // A null collection and an empty one are treated the same way: the rule logs a message
            // and is not run.
            if (checkFields == null || checkFields.Fields.Count == 0)
            {
                AddLogMessage("未设置检查字段！");
                return false;
            }
            existFields = new List<CheckField>();
            foreach (CheckField checkField in CheckFields.Fields)
            {
                // Fields whose layer cannot be opened are dropped without a log entry. Only the
                // all-failed case is reported.
                var featureClass = checkField.GetSourceFeatureClass();
                if (featureClass != null)
                    existFields.Add(checkField);
            }
            if (existFields.Count == 0)
            {
                AddLogMessage(string.Format("规则定义的所有图层均打开失败！"));
                return false;
            }
            return true;
        }
        public override bool Execute()
        {
            return base.Execute();
        }
    }
}
