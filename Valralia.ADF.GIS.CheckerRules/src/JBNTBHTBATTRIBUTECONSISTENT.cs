/*
 * Checks every feature of one configured protected-farmland patch layer for consistency between
 * slope grade, cultivated-land type, deduction coefficient, deduction type and deduction
 * land-class code. CheckParaValid must pass first; it confirms that the layer and all five field
 * parameters are set. Execute then opens the feature class, resolves the five field indexes once
 * and passes them to CheckSpaceSame, which walks the features with a cursor. Each violation goes
 * through AddError, which builds a CheckError carrying the feature's OID and BSM and appends it to
 * the results list inherited from RuleBase.
 */
using System;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.IocServices.Interface;
using System.Data;
using System.Windows.Forms;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class JBNTBHTBATTRIBUTECONSISTENT : RuleBase
    {
        /// <summary>
        /// The identifier field is read from each feature by this fixed name. The five checked
        /// fields, by contrast, come from parameters.
        /// </summary>
        private const string CONST_BSM= "BSM";

        #region 参考属性 定义
        /// <summary>
        /// These are set through the public parameter properties below. The layer supplies the
        /// feature class and the name used in errors, and each CheckField supplies only the field
        /// name that Execute looks up.
        /// </summary>
        private CheckClass _cypCheckClass;
        private CheckField _cypCheck_GDLX;
        private CheckField _cypCheck_PDJB;
        private CheckField _cypCheck_TKXS;
        private CheckField _cypCheck_KCLX;
        private CheckField _cypCheck_KCDLBM;
        #endregion

        public JBNTBHTBATTRIBUTECONSISTENT()
        {
            name = "JBNTBHTBATTRIBUTECONSISTENT";
            category = "空间属性数据标准符合性检查";
            aliasName = "基本农田保护图斑属性一致性检查";
            helpString = "检查基本农田保护图斑(JBNTBHTB)图层内，耕地类型（GDLX）与耕地坡度级(PDJB)之间的关系、坡度级别（PDJB）与扣除系数（TKXS）关系、扣除类型(KCLX)与扣除地类编码(KCDLBM)的关系；";
        }

        #region 属性定义
        [System.ComponentModel.DisplayName("待检图层（基本农田保护图斑图层）")]
        [System.ComponentModel.Description("待检图层（基本农田保护图斑图层）")]
        [System.ComponentModel.Category("参数")]
        public CheckClass CYPCheckClass
        {
            get { return _cypCheckClass; }
            set { _cypCheckClass = value; }
        }

        [System.ComponentModel.DisplayName("参考字段（保护图斑图层耕地类型）")]
        [System.ComponentModel.Description("参考字段（保护图斑图层耕地类型）")]
        [System.ComponentModel.Category("参数")]
        public CheckField CYPCheck_GDLX
        {
            get { return _cypCheck_GDLX; }
            set { _cypCheck_GDLX = value; }
        }

        [System.ComponentModel.DisplayName("参考字段（保护图斑图层耕地坡度级别）")]
        [System.ComponentModel.Description("参考字段（保护图斑图层耕地坡度级别）")]
        [System.ComponentModel.Category("参数")]
        public CheckField CYPCheck_PDJB
        {
            get { return _cypCheck_PDJB; }
            set { _cypCheck_PDJB = value; }
        }

        [System.ComponentModel.DisplayName("参考字段（保护图斑图层扣除系数）")]
        [System.ComponentModel.Description("参考字段（保护图斑图层扣除系数）")]
        [System.ComponentModel.Category("参数")]
        public CheckField CYPCheck_TKXS
        {
            get { return _cypCheck_TKXS; }
            set { _cypCheck_TKXS = value; }
        }


        [System.ComponentModel.DisplayName("参考字段（保护图斑图层扣除类型）")]
        [System.ComponentModel.Description("参考字段（保护图斑图层扣除类型）")]
        [System.ComponentModel.Category("参数")]
        public CheckField CYPCheck_KCLX
        {
            get { return _cypCheck_KCLX; }
            set { _cypCheck_KCLX = value; }
        }

        [System.ComponentModel.DisplayName("参考字段（保护图斑图层扣除地类编码）")]
        [System.ComponentModel.Description("参考字段（保护图斑图层扣除地类编码）")]
        [System.ComponentModel.Category("参数")]
        public CheckField CYPCheck_KCDLBM
        {
            get { return _cypCheck_KCDLBM; }
            set { _cypCheck_KCDLBM = value; }
        }

        #endregion

        /// <summary>
        /// Validates in order: the base checks, then the layer, then each field parameter. The
        /// first missing item logs a message and returns false, so later missing items are not
        /// reported in the same run.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            // 保护图斑图层”的图层是否已经被设置
            if (_cypCheckClass == null)
            {
                AddLogMessage("保护图斑图层设置错误或没有设置，将跳过此检查项");
                return false;
            }

            // 检查字段”的信息是否已经设置
            if (_cypCheck_GDLX == null)
            {
                AddLogMessage("保护图斑图层耕地类型字段设置错误或没有设置，将跳过此检查项");
                return false;
            }

            if (_cypCheck_PDJB == null)
            {
                AddLogMessage("保护图斑图层耕地坡度级别设置错误或没有设置，将跳过此检查项");
                return false;
            }

            if (_cypCheck_TKXS == null)
            {
                AddLogMessage("保护图斑图层扣除系数设置错误或没有设置，将跳过此检查项");
                return false;
            }

            if (_cypCheck_KCLX == null)
            {
                AddLogMessage("保护图斑图层扣除类型设置错误或没有设置，将跳过此检查项");
                return false;
            }

            if (_cypCheck_KCDLBM == null)
            {
                AddLogMessage("保护图斑图层扣除地类编码设置错误或没有设置，将跳过此检查项");
                return false;
            }

            // 返回检查结果
            return true;
        }

        /// <summary>
        /// The result of base.Execute is not used. Each lookup below logs and returns false before
        /// any feature is read, so a layer missing any of the five fields yields no errors. Once
        /// the scan has run, the method returns true, even if the scan hit an exception.
        /// </summary>
        public override bool Execute()
        {
            // 预加载
            base.Execute();

            #region 对“保护图斑图层”数据的加载

            // 保护图斑图层
            IFeatureClass cypFeatureClass = _cypCheckClass.GetSourceFeatureClass();
            // A null feature class means the configured layer could not be opened from its source.
            if (cypFeatureClass == null)
            {
                AddLogMessage("保护图斑图层不存在，将跳过此检查项");
                return false;  
            }

            // 耕地类型
            int _cypCheck_GDLX_index = cypFeatureClass.Fields.FindField(_cypCheck_GDLX.Name);
            // FindField returns -1 for a name not in the class. The indexes are resolved once here
            // and reused for every feature, because all rows from the cursor share this schema.
            if (_cypCheck_GDLX_index < 0)
            {
                AddLogMessage("保护图斑图层耕地类型字段(GDLX)不存在，将跳过此检查项");
                return false;  
            }

            // 耕地坡度级别
            int _cypCheck_PDJB_index = cypFeatureClass.Fields.FindField(_cypCheck_PDJB.Name);
            if (_cypCheck_PDJB_index < 0)
            {
                AddLogMessage("保护图斑图层耕地坡度级别(PDJB)不存在，将跳过此检查项");
                return false;
            }


            // 扣除系数
            int _cypCheck_TKXS_index = cypFeatureClass.Fields.FindField(_cypCheck_TKXS.Name);
            if (_cypCheck_TKXS_index < 0)
            {
                AddLogMessage("保护图斑图层扣除系数(TKXS)不存在，将跳过此检查项");
                return false;
            }


            // 扣除类型
            int _cypCheck_KCLX_index = cypFeatureClass.Fields.FindField(_cypCheck_KCLX.Name);
            if (_cypCheck_KCLX_index < 0)
            {
                AddLogMessage("保护图斑图层扣除类型(KCLX)不存在，将跳过此检查项");
                return false;
            }

            // 扣除地类编码
            int _cypCheck_KCDLBM_index = cypFeatureClass.Fields.FindField(_cypCheck_KCDLBM.Name);
            if (_cypCheck_KCDLBM_index < 0)
            {
                AddLogMessage("保护图斑图层扣除地类编码(KCDLBM)不存在，将跳过此检查项");
                return false;
            }

            // 属性一致性检查
            CheckSpaceSame(cypFeatureClass,
                _cypCheck_GDLX_index,
                _cypCheck_PDJB_index,
                _cypCheck_TKXS_index,
                _cypCheck_KCLX_index,
                _cypCheck_KCDLBM_index);
            #endregion
            return true;
        }
        #region 属性一致性检查
      
        /// <summary>
        /// Reads each feature once and applies three independent tests, so one feature can produce
        /// up to three errors. For example, PDJB "1", GDLX "01", KCLX "TK", TKXS 0.2 and KCDLBM
        /// "122" trigger all three. Any exception ends the walk and is only written to the error
        /// log; errors added before it stay in results.
        /// </summary>
        private void CheckSpaceSame(IFeatureClass cypFeatureClass,
            int _cypCheck_GDLX_index, int _cypCheck_PDJB_index, int _cypCheck_TKXS_index,
            int _cypCheck_KCLX_index, int _cypCheck_KCDLBM_index)
        {
            try
            {
                // A null filter selects every feature. Passing false turns off recycling, so each
                // NextFeature call returns a separate feature object.
                IFeatureCursor cypCursor = cypFeatureClass.Search(null, false);
                IFeature CYP_pFeature = cypCursor.NextFeature();
                while (CYP_pFeature != null)
                {
                    #region 公共信息
                    // 标识码
                    int BSM_Index = CYP_pFeature.Fields.FindField(CONST_BSM);
                    string BSM = CYP_pFeature.get_Value(BSM_Index).ToString();

                    // Convert.ToString turns DBNull into an empty string. A null text field
                    // therefore behaves like a blank one in the tests below, and Trim never sees
                    // null.
                    string GDLX = System.Convert.ToString(CYP_pFeature.get_Value(_cypCheck_GDLX_index));
                    string PDJB = System.Convert.ToString(CYP_pFeature.get_Value(_cypCheck_PDJB_index));
                    // A null TKXS is read as NaN, so it never counts as 0.
                    object TKXS_Value = CYP_pFeature.get_Value(_cypCheck_TKXS_index);
                    double TKXS = System.Convert.IsDBNull(TKXS_Value) ? double.NaN : System.Convert.ToDouble(TKXS_Value);
                    string KCLX = System.Convert.ToString(CYP_pFeature.get_Value(_cypCheck_KCLX_index));
                    string KCDLBM = System.Convert.ToString(CYP_pFeature.get_Value(_cypCheck_KCDLBM_index));
                    #endregion

                    // Only the exact string "1" counts here. PDJB is not trimmed, so a value with
                    // surrounding spaces skips both slope-grade tests.
                    if (PDJB == "1")
                    {
                        if (!string.IsNullOrEmpty(GDLX.Trim()))
                        {
                            string error = string.Format("基本农田保护图斑(JBNTBHTB)，标识码(BSM)为{0}的要素存在属性一致性错误，坡度级别(PDJB)为1级时，耕地类型（GDLX)不为空，取值不符合《调整版》要求", BSM);
                            AddError(CYP_pFeature, error, BSM);
                        }

                        // A blank KCLX is detected after trimming, but "TK" must match exactly.
                        // For example, PDJB "1", KCLX "" and TKXS 0 pass, while TKXS 0.5 is
                        // reported.
                        if (string.IsNullOrEmpty(KCLX.Trim()) || KCLX=="TK")
                        {
                            if (TKXS != 0)
                            {
                                string error =string.Format("基本农田保护图斑(JBNTBHTB)，标识码(BSM)为{0}的要素存在属性一致性错误，坡度级别(PDJB)为1级且扣除类型为空或者TK时，扣除系数(TKXS)不为0，取值不符合《调整版》要求", BSM);
                                AddError(CYP_pFeature, error, BSM);
                            }
                        }
                    }

                    // Runs regardless of slope grade. KCDLBM is trimmed, so " 123" passes, while
                    // an empty or null code is reported whenever KCLX is exactly "TK".
                    if (KCLX == "TK")
                    {
                        if (KCDLBM.Trim() != "123")
                        {
                            string error =string.Format("基本农田保护图斑(JBNTBHTB)，标识码(BSM)为{0}的要素存在属性一致性错误， 扣除类型(KCLX)为TK时，扣除地类编码(KCDLBM)不为123，取值不符合《调整版》要求", BSM);
                            AddError(CYP_pFeature, error, BSM);
                        }
                    }

                    CYP_pFeature = cypCursor.NextFeature();
                }

                // 释放相关资源
                ComReleaser.ReleaseCOMObject(cypCursor);
                ComReleaser.ReleaseCOMObject(CYP_pFeature);
            }
            catch (Exception ex)
            {
                // The exception is only logged; Execute still returns true.
                LogHelper.Error.Append(ex);
            }
        }
        #endregion

        #region 检查记录方法
        /// <summary>
        /// Fills one CheckError from the feature and the configured layer. The OID goes into both
        /// the current and old OID, and the layer name into both layer fields. BSM is set only when
        /// non-empty. Base helpers then set the extent key and error level before the error is
        /// appended to results.
        /// </summary>
        private void AddError(IFeature feature, string errorMessage, string value_bsm)
        {
            CheckError checkError = new CheckError();
            if (!string.IsNullOrEmpty(value_bsm))
            {
                checkError.ErrorFeatureBSM = value_bsm;
            }

            checkError.ErrorDescription = errorMessage;
            checkError.ErrorFeatureOID = feature.OID;
            checkError.ErrorOldOID = feature.OID;
            checkError.LayerName = _cypCheckClass.Name;
            checkError.RelatedLayerName = _cypCheckClass.Name;
            checkError.Rule = this;
            checkError.ErrorLocateInfo = GetLoacation(feature);

            //设置范围关键字
            SetErrorExtentKeyValue(ref checkError, feature);

            //处理错误级别
            ProcessErrorLevel(_cypCheckClass, feature, ref checkError);

            results.Add(checkError);
        }
        #endregion
    }
}
