/*
 * Checks whether each feature's attribute area matches its map area. It reads the area the
 * geodatabase keeps in the feature class's area field and compares it with the value in the chosen
 * attribute field. Any feature whose absolute difference exceeds the tolerance becomes a
 * CheckError in the results. Execute uses the area field without a null check, so CheckParaValid
 * is the step that rejects a missing field first.
 */
using System;
using System.ComponentModel;
using System.Data;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Config;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.Utility.CommonUtils;
using Valralia.ADF.GIS.Utility.ControlUtils;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 空间图形面积与相应属性字段标识的面积是否一致
    /// </summary>
    [Serializable]
    public class VectorAreaValueCheck : RuleBase
    {
        /// <summary>
        /// Each feature's value in this field identifies it in the message and the error record.
        /// </summary>
        private const string CONST_BSM = "BSM";

        public VectorAreaValueCheck()
        {
            name = "VectorAreaValueCheck";
            aliasName = "空间图形面积与相应属性字段标识的面积是否一致";
            helpString = "空间图形面积与相应属性字段标识的面积是否一致";
            Category = "图数一致性检查";
        }

        private CheckField _areaField;
        [Description("面积字段")]
        [DisplayName("面积字段")]
        [Category("参数")]
        public CheckField AreaField
        {
            get { return _areaField; }
            set { _areaField = value; }
        }

        /// <summary>
        /// The comparison is strictly greater than. An attribute of 100.00 with a map area of
        /// 100.005 differs by 0.005 and passes, while 100.02 differs by 0.02 and is reported.
        /// </summary>
        private double _tolerence = 0.01;
        [DisplayName("拓扑容差")]
        [Category("参数")]
        [Description("拓扑容差，单位：平方米")]
        public double Tolerence
        {
            get { return _tolerence; }
            set { _tolerence = value; }
        }

        /// <summary>
        /// Fails if the base checks fail, or logs a message and fails when no area field has been
        /// chosen.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (_areaField == null)
            {
                AddLogMessage("未设置面积字段。");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false only when the layer is missing or an exception occurs. Finding mismatches
        /// still returns true, with the mismatches added to results.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                base.Execute();

                IFeatureClass pFeatureClass = _areaField.GetSourceFeatureClass();
                //图层为空时直接退出
                if (pFeatureClass == null)
                {
                    this.AddLogMessage("层" + _areaField.CheckClassName + "不存在！");
                    return false;
                }
                // A null filter visits every feature, and with recycling off each feature is a
                // separate object.
                IFeatureCursor pCursor = pFeatureClass.Search(null, false);
                IFeature pCurFeature = null;

                ProgressEventArgs arg=new ProgressEventArgs();
                // The progress total is the layer's full feature count, matching the unfiltered
                // cursor.
                arg.Count = pFeatureClass.FeatureCount(null);
                int completed = 0;
                this.InvokeProgress(arg);
                while ((pCurFeature = pCursor.NextFeature()) != null)
                {
                    // The map area comes from the geodatabase-maintained area field, not from the
                    // attribute field the user chose.
                    IField pArea = pFeatureClass.AreaField;
                    int idx = pCurFeature.Fields.FindField(pArea.Name);
                    var drawAreaValue = CommonUtil.GetDoubleValue(pCurFeature.get_Value(idx));
                    string errorBsm = pCurFeature.get_Value(pCurFeature.Fields.FindField(CONST_BSM)).ToString();
                    double areaValue = CommonUtil.GetDoubleValue(pCurFeature.get_Value(pCurFeature.Fields.FindField(_areaField.Name)));
                    // The absolute value makes the check work the same whichever area is larger.
                    double areaDifference=Math.Abs(areaValue-drawAreaValue);

                    if (areaDifference > _tolerence)
                    {
                        string message = string.Format("{0}({1})图层标识码(BSM)为{2}的要素{3}({4})字段值为{5}，图上面积为{6}，二者不一致",
                            TranslateLayerName(_areaField.CheckClassName), _areaField.CheckClassName, errorBsm,
                            _areaField.AliasName, _areaField.Name, areaValue, drawAreaValue);
                        CheckError error = new CheckError();
                        error.ErrorDescription = message;
                        error.ErrorFeatureBSM = errorBsm;
                        error.ErrorFeatureOID = pCurFeature.OID;
                        error.ErrorOldOID = pCurFeature.OID;
                        error.LayerName = ((IDataset)pFeatureClass).Name;
                        error.RelatedLayerName = ((IDataset)pFeatureClass).Name;
                        error.Rule = this;
                        error.ErrorLocateInfo = GetLoacation(pCurFeature);
                        SetErrorExtentKeyValue(ref error, pCurFeature);

                        // The error is passed by reference so its level can be set from the
                        // checked class and feature before it is stored.
                        this.ProcessErrorLevel(_areaField.CheckClass, pCurFeature, ref error);

                        results.Add(error);
                    }

                    completed++;
                    this.InvokeProgress(arg);
                }
            }
            catch (Exception ex)
            {
                // Errors added before the exception stay in results.
                LogHelper.Error.Append(ex);
                return false;
            }

            return true;
        }
    }
}
