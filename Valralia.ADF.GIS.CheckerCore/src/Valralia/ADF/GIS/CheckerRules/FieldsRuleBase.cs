/*
 * Abstract base for attribute rules driven by a set of check fields. The CheckFields setter
 * refuses field sets that contain blob, geometry or unknown fields. CheckParaValid then keeps in
 * existFields only the fields whose source feature class opens, and fails when none does.
 * Subclasses read existFields after validation, while Execute only forwards to the base.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using System.Collections.Generic;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using ESRI.ArcGIS.Geodatabase;
using System.Collections;

namespace Valralia.ADF.GIS.CheckerRules    
{
    /// <summary>
    /// 以检查字段为输入的规则基类
    /// </summary>
    [Serializable]
    public abstract class FieldsRuleBase : RuleBase
    {
        /// <summary>
        /// 需要进行检查的字段集合
        /// </summary>
        protected CheckFields checkFields;
        /// <summary>
        /// Not serialized and filled only by CheckParaValid, so it is null until validation has
        /// run.
        /// </summary>
        [NonSerialized]
        protected List<CheckField> existFields;
        /// <summary>
        /// 构造函数
        /// </summary>
        public FieldsRuleBase()
        {
            category = "属性精度检查";
        }

        /// <summary>
        /// 需要进行检查的字段集合
        /// </summary>
        [Description("需要进行检查的字段集合"), DisplayName("检查字段"), Category("参数")]
        public CheckFields CheckFields
        {
            get
            {
                return checkFields;
            }
            set
            {
                IList<string> layNameNames = new List<string>();
                foreach (CheckField v in value.Fields)
                {
                    if ((v.CheckClass != null) && (!layNameNames.Contains(v.CheckClassName)))
                        layNameNames.Add(v.CheckClassName);
                }
                // A single non-comparable field shows a dialog and returns before assignment, so
                // the previous field set stays in place.
                foreach (CheckField v in value.Fields)
                {
                    if ((v.FieldType == enumFieldType.FieldTypeBlob ||
                        v.FieldType == enumFieldType.FieldTypeGeometry ||
                        v.FieldType == enumFieldType.FieldTypeUnknown)
                        )
                    {
                        DevMessageUtil.ShowMessageDialog("存在不可比较的字段，如：二进制、几何字段、未知字段");
                        return;
                    }
                }
                this.checkFields = value;
            }
        }
        /// <summary>
        /// 检查参数合法性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (checkFields == null || this.checkFields.Fields.Count == 0)
            {
                AddLogMessage("未设置检查字段！");
                return false;
            }
            existFields = new List<CheckField>();
            IFeatureClass tempFeatureClass;
            foreach (CheckField checkField in this.CheckFields.Fields)
            {
                // A field whose layer cannot be opened is logged and dropped rather than failing
                // validation. For example, if one of three fields has a layer that fails to open,
                // existFields ends with two entries.
                tempFeatureClass = checkField.GetSourceFeatureClass();
                if (tempFeatureClass == null)
                {
                    AddLogMessage(string.Format("打开{0}所在的图层失败！", checkField.Name));
                    continue;
                }
                this.existFields.Add(checkField);
            }
            // Validation fails only when the layer of every field failed to open.
            if (this.existFields.Count == 0)
            {
                AddLogMessage(string.Format("规则定义的所有图层均打开失败！"));
                return false;
            }
            return true;
        }
        /// <summary>
        /// 执行检查的方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            return true;
        }
    }
}
