/*
 * Checks each feature of one configured layer for attribute consistency. It runs two area formulas
 * over the TBMJ, TKMJ, XZDWMJ, LXDWMJ, TKXS and JBNTMJ fields, checks the DLBM/DLMC pair against a
 * code-name dictionary, and checks the GDLX value against the DLBM code. CheckParaValid confirms
 * that the layer and dictionary parameters are set. Execute then walks the layer once with a
 * cursor, reads the fields of each feature, and adds one CheckError to the shared results list for
 * each failed test, so one feature can produce up to four errors. The layer, dictionary and
 * tolerance are public properties that must be set before Execute runs.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerRules.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerRules.BaseData;
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 图层内属性一致性检查
    /// </summary>
    [Serializable]
    public class LayerInAttrChecker : RuleBase
    {
        /// <summary>
        /// These field names are looked up by name on every feature. The BSM value is copied into
        /// each error so the feature can be identified in the report.
        /// </summary>
        private const string CONST_BSM = "BSM";

        //* 基本农田面积
        private const string CONST_JBNTMJ = "JBNTMJ";

        //* 图斑面积
        private const string CONST_JBNTTBMJ = "TBMJ";

        //* 扣除地类面积
        private const string CONST_KCDLMJ = "TKMJ";

        //* 现状道路面积
        private const string CONST_XZDWMJ = "XZDWMJ";

        //* 临修道路面积
        private const string CONST_LXDWMJ = "LXDWMJ";

        //* 扣除系数
        private const string CONST_KCXS = "TKXS";

        // * 地类编码
        private const string CONST_DLBM = "DLBM";

        // * 地类名称
        private const string CONST_DLMC = "DLMC";

        // * 耕地类型
        private const string CONST_GDLX = "GDLX";

        /// <summary>
        /// Layer whose features are checked. Execute opens its source feature class and also passes
        /// the layer to ProcessErrorLevel for every error.
        /// </summary>
        private CheckClass _srcCheckLayer;
        /// <summary>
        /// Code-name pairs scanned by IsSame. CheckParaValid rejects a null value, so IsSame can
        /// read DicDetails without a null test.
        /// </summary>
        private CheckDicDetails _checkDicDetails;

        /// <summary>
        /// 容差
        /// </summary>
        protected double _tolerence = 0.01;

        /// <summary>
        /// Sets the rule's identifying name, category and display texts for the base rule.
        /// </summary>
        public LayerInAttrChecker()
        {
            this.name = "LayerInAttrChecker";
            this.category = "空间属性数据标准符合性检查";
            this.aliasName = "图层内属性一致性检查";
            this.helpString = "图层内属性一致性检查";
        }

        /// <summary>
        /// 检查参数名称：检查图层;
        /// </summary>
        [DisplayName("检查图层")]
        [Description("检查图层")]
        [Category("参数")]
        public CheckClass SrcCheckLayer
        {
            get
            {
                return _srcCheckLayer;
            }
            set
            {
                _srcCheckLayer = value;
            }
        }

        /// <summary>
        /// 参数名称：地类编码名称字典
        /// </summary>
        [Description("地类编码名称字典")]
        [DisplayName("地类编码名称字典")]
        [Category("参数")]
        public CheckDicDetails SourseCheckDicDetails
        {
            get
            {
                return _checkDicDetails;
            }
            set
            {
                _checkDicDetails = value;
            }
        }

        /// <summary>
        /// 参数名称：容差
        /// </summary>
        [Description("容差")]
        [DisplayName("容差")]
        [Category("参数")]
        public double Tolerence
        {
            get
            {
                return _tolerence;
            }
            set
            {
                _tolerence = value;
            }
        }

        /// <summary>
        /// 参数检查
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            //父类参数检查
            if (!base.CheckParaValid())
            {
                return false;
            }
            // The base checks run first. Each missing parameter logs a message and returns false,
            // so the rule is skipped rather than failing later inside Execute.
            if (_srcCheckLayer == null)
            {
                base.AddLogMessage("检查数据中不存在JBNTBHTB图层，将跳过此项检查");
                return false;
            }
            if (_checkDicDetails == null)
            {
                base.AddLogMessage("检查数据中不存在地类编码名称字典，将跳过此项检查");
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            try
            {
                // The base Execute runs before the source feature class is opened. A null feature
                // class logs the layer name and ends the check with false.
                base.Execute();
                IFeatureClass jbntbhFC = _srcCheckLayer.GetSourceFeatureClass();
                if (jbntbhFC == null)
                {
                    base.AddLogMessage(string.Format("图层{0}不存在,将跳过此项检查。", _srcCheckLayer.Name));
                    return false;
                }
                // A null filter selects every feature. Recycling is off, so each NextFeature call
                // returns a separate feature object.
                IFeatureCursor jbntbhCursor = jbntbhFC.Search(null, false);
                IFeature srcFeat = null;

                ProgressEventArgs progressArgs = new ProgressEventArgs();
                // Total for progress reporting; CurrentValue is advanced once per feature at the
                // end of the loop.
                progressArgs.Count = jbntbhFC.FeatureCount(null);
                int iCount = 0;

                while ((srcFeat = jbntbhCursor.NextFeature()) != null)
                {
                    int bsmIndex = srcFeat.Fields.FindField(CONST_BSM);
                    string bsm = srcFeat.Value[bsmIndex].ToString();

                    int jbntmjIndex = srcFeat.Fields.FindField(CONST_JBNTMJ);//基本农田面积
                    // A missing area field stops the whole check with false. Errors already added
                    // for earlier features stay in results.
                    if (jbntmjIndex < 0)
                    {
                        base.AddLogMessage(string.Format("字段{0}不存在。", CONST_JBNTMJ));
                        return false;
                    }
                    decimal jbntmj = new decimal(0);
                    // TryParse leaves the value at 0 when the field is null or not numeric, so an
                    // empty area counts as zero in the formulas below.
                    decimal.TryParse(srcFeat.Value[jbntmjIndex].ToString(), out jbntmj);

                    int tbmjIndex = srcFeat.Fields.FindField(CONST_JBNTTBMJ);//图斑面积
                    if (tbmjIndex < 0)
                    {
                        base.AddLogMessage(string.Format("字段{0}不存在。", CONST_JBNTTBMJ));
                        return false;
                    }
                    decimal tbmj = new decimal(0);
                    decimal.TryParse(srcFeat.Value[tbmjIndex].ToString(), out tbmj);

                    int tkmjIndex = srcFeat.Fields.FindField(CONST_KCDLMJ);//扣除地类面积
                    if (tkmjIndex < 0)
                    {
                        base.AddLogMessage(string.Format("字段{0}不存在。", CONST_KCDLMJ));
                        return false;
                    }
                    decimal tkmj = new decimal(0);
                    decimal.TryParse(srcFeat.Value[tkmjIndex].ToString(), out tkmj);

                    int xzdwmjIndex = srcFeat.Fields.FindField(CONST_XZDWMJ);//现状道路面积
                    if (xzdwmjIndex < 0)
                    {
                        base.AddLogMessage(string.Format("字段{0}不存在。", CONST_XZDWMJ));
                        return false;
                    }
                    decimal xzdwmj = new decimal(0);
                    decimal.TryParse(srcFeat.Value[xzdwmjIndex].ToString(), out xzdwmj);

                    int tkxsIndex = srcFeat.Fields.FindField(CONST_KCXS);//扣除系数
                    if (tkxsIndex < 0)
                    {
                        base.AddLogMessage(string.Format("字段{0}不存在。", CONST_KCXS));
                        return false;
                    }
                    decimal tkxs = new decimal(0);
                    decimal.TryParse(srcFeat.Value[tkxsIndex].ToString(), out tkxs);

                    int lxdwmjIndex = srcFeat.Fields.FindField(CONST_LXDWMJ);//临修道路面积
                    if (lxdwmjIndex < 0)
                    {
                        base.AddLogMessage(string.Format("字段{0}不存在。", CONST_LXDWMJ));
                        return false;
                    }
                    decimal lxdwmj = new decimal(0);
                    decimal.TryParse(srcFeat.Value[lxdwmjIndex].ToString(), out lxdwmj);

                    // Expected JBNTMJ is TBMJ minus the three deducted areas. For example, TBMJ
                    // 100, TKMJ 5, XZDWMJ 3 and LXDWMJ 2 give 90; a stored 89.5 differs by 0.5,
                    // which is at least the 0.01 default, so it is reported.
                    decimal jbntmjRight = (tbmj - tkmj - xzdwmj - lxdwmj);
                    decimal jbntmjErrorValue = Math.Abs(jbntmj - jbntmjRight);
                    if (jbntmjErrorValue >= decimal.Parse(_tolerence.ToString()))
                    {
                        string message = string.Format("基本农田保护图斑(JBNTBHTB)中标识码(BSM)为{0}的要素，基本农田面积(JBNTMJ)不等于基本农田图斑面积(JBNTTBMJ)减去其它各分项面积之和，前者为{1}，后者为{2}，相差{3}", bsm, jbntmj, jbntmjRight, jbntmjErrorValue);

                        //加入结果集
                        var error = new CheckError();
                        // Each error records the feature's BSM and OID, the layer name as both its
                        // own and its related layer, and a location. The base class then fills in
                        // the extent and sets the error level from the layer and the feature.
                        error.ErrorFeatureBSM = bsm;
                        error.ErrorDescription = message;
                        error.ErrorFeatureOID = srcFeat.OID;
                        error.ErrorOldOID = srcFeat.OID;
                        error.LayerName = ((IDataset)jbntbhFC).Name;
                        error.RelatedLayerName = ((IDataset)jbntbhFC).Name;
                        error.Rule = this;
                        error.ErrorLocateInfo = this.GetLoacation(srcFeat);
                        base.SetErrorExtentKeyValue(ref error, srcFeat);
                        base.ProcessErrorLevel(_srcCheckLayer, srcFeat, ref error);
                        results.Add(error);
                    }
                    // Expected TKMJ is the area left after the two road areas, multiplied by TKXS.
                    // For example, (100 - 3 - 2) × 0.05 = 4.75, so a stored TKMJ of 5 differs by
                    // 0.25 and is reported. The two area tests run independently, so one feature
                    // can fail both.
                    decimal tkmjRight = (tbmj - xzdwmj - lxdwmj) * tkxs;
                    decimal tkmjErrorValue = Math.Abs(tkmj - tkmjRight);//* 扣除地类面积
                    if (tkmjErrorValue >= decimal.Parse(_tolerence.ToString()))
                    {
                        string message = string.Format("基本农田保护图斑(JBNTBHTB)中标识码(BSM)为{0}的要素，扣除地类面积(TKMJ)不等于基本农田图斑面积(JBNTTBMJ)减去其它各分项面积后再乘以扣除系数的值，前者为{1}，后者为{2}，两者相差{3}", bsm, tkmj, tkmjRight, tkmjErrorValue);

                        //加入结果集
                        var error = new CheckError();
                        error.ErrorFeatureBSM = bsm;
                        error.ErrorDescription = message;
                        error.ErrorFeatureOID = srcFeat.OID;
                        error.ErrorOldOID = srcFeat.OID;
                        error.LayerName = ((IDataset)jbntbhFC).Name;
                        error.RelatedLayerName = ((IDataset)jbntbhFC).Name;
                        error.Rule = this;
                        error.ErrorLocateInfo = this.GetLoacation(srcFeat);
                        base.SetErrorExtentKeyValue(ref error, srcFeat);
                        base.ProcessErrorLevel(_srcCheckLayer, srcFeat, ref error);
                        results.Add(error);
                    }

                    // DLBM and DLMC must appear together as one code-name pair in the dictionary.
                    // A feature whose pair is absent is reported, and when the dictionary is empty
                    // every feature is reported.
                    int dlbmIndex = srcFeat.Fields.FindField(CONST_DLBM);
                    string dlbm = srcFeat.Value[dlbmIndex].ToString();
                    int dlmcIndex = srcFeat.Fields.FindField(CONST_DLMC);
                    string dlmc = srcFeat.Value[dlmcIndex].ToString();
                    if (!IsSame(dlbm, dlmc))
                    {
                        string message = string.Format("基本农田保护图斑(JBNTBHTB)图层中，标识码(BSM)为{0}的要素，地类编码(DLBM)为“{1}”，地类名称(DLMC)为“{2}”，二者不匹配", bsm, dlbm, dlmc);

                        //加入结果集
                        var error = new CheckError();
                        error.ErrorFeatureBSM = bsm;
                        error.ErrorDescription = message;
                        error.ErrorFeatureOID = srcFeat.OID;
                        error.ErrorOldOID = srcFeat.OID;
                        error.LayerName = ((IDataset)jbntbhFC).Name;
                        error.RelatedLayerName = ((IDataset)jbntbhFC).Name;
                        error.Rule = this;
                        error.ErrorLocateInfo = this.GetLoacation(srcFeat);
                        base.SetErrorExtentKeyValue(ref error, srcFeat);
                        base.ProcessErrorLevel(_srcCheckLayer, srcFeat, ref error);
                        results.Add(error);
                    }

                    int gdlxIndex = srcFeat.Fields.FindField(CONST_GDLX);
                    string gdlx = srcFeat.Value[gdlxIndex].ToString();
                    // Only a GDLX of TT or PD, in any letter case, is tested; for those, DLBM must
                    // be 011, 012 or 013. An empty or different GDLX never produces this error.
                    if (CheckGDLXRight(gdlx.ToUpper())&& !CheckIsFarm(dlbm))
                    {
                        string message = string.Format("基本农田保护图斑(JBNTBHTB)图层中，标识码(BSM)为{0}的要素，地类编码(DLBM)为“{1}”，耕地类型(GDLX)为“{2}”，二者不匹配", bsm, dlbm, gdlx);

                        //加入结果集
                        var error = new CheckError();
                        error.ErrorFeatureBSM = bsm;
                        error.ErrorDescription = message;
                        error.ErrorFeatureOID = srcFeat.OID;
                        error.ErrorOldOID = srcFeat.OID;
                        error.LayerName = ((IDataset)jbntbhFC).Name;
                        error.RelatedLayerName = ((IDataset)jbntbhFC).Name;
                        error.Rule = this;
                        error.ErrorLocateInfo = this.GetLoacation(srcFeat);
                        base.SetErrorExtentKeyValue(ref error, srcFeat);
                        base.ProcessErrorLevel(_srcCheckLayer, srcFeat, ref error);
                        results.Add(error);
                    }

                    // Progress is reported only after all four tests of the feature have run.
                    iCount++;
                    progressArgs.CurrentValue = iCount;
                    InvokeProgress(progressArgs);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and makes the result false. Errors collected before the
                // exception remain in results.
                LogHelper.Error.Append(ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否匹配
        /// </summary>
        /// <param name="dlbm">地类编码</param>
        /// <param name="dlmc">地类名称</param>
        /// <returns></returns>
        private bool IsSame(string dlbm, string dlmc)
        {
            // Linear scan over every dictionary entry. Matching is exact and case-sensitive on
            // both code and name, and it stops at the first entry that matches both.
            bool isSame = false;
            foreach (CheckDicDetail dicDetail in _checkDicDetails.DicDetails)
            {
                if (dicDetail.DicCode.Equals(dlbm) && dicDetail.DicName.Equals(dlmc))
                {
                    isSame = true;
                    break;
                }
            }
            return isSame;
        }

        /// <summary>
        /// 是否农村地类
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool CheckIsFarm(string value)
        {
            // Exact string match, so codes are compared with their leading zero; for example, "11"
            // does not match "011".
            List<string> farmList = new List<string>() { "011", "012", "013" };
            return farmList.Contains(value);
        }

        /// <summary>
        /// TT or PD
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool CheckGDLXRight(string value)
        {
            // The value is upper-cased again here, so callers may pass it in any letter case.
            List<string> faciList = new List<string>() { "TT", "PD" };
            return faciList.Contains(value.ToUpper());
        }
    }
}
