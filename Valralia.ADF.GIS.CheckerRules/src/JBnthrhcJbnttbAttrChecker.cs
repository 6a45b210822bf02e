/*
 * Compares the farmland in/out layer with the farmland protection layer feature by feature. For
 * each in/out feature whose HRHCLXDM is '0' or '1', a spatial search finds a protection polygon
 * related to its shape. The first protection polygon found has its JBNTTBBH compared with the
 * feature's HRHCTBBH as text. A mismatch becomes a CheckError carrying both BSM values, the layer
 * names, location, extent and error level, and it is appended to results. The two CheckField
 * properties must be set before running, because both CheckParaValid and Execute read them.
 * Progress is reported once before the loop and after each feature.
 */
using System;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.SymbolUI;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 基本农田划入划出层、基本农田图斑层中的基本农田图斑编号是否一致
    /// </summary>
    [Serializable]
    public class JbnthrhcJbnttbAttrChecker : RuleBase
    {
        #region 字段

        /// <summary>
        /// Field names read from the two layers; CONST_JBNTBH holds the protection layer's
        /// plot-number field name.
        /// </summary>
        private const string CONST_BSM = "BSM";
        private const string CONST_HRHCTBBH = "HRHCTBBH";
        private const string CONST_JBNTBH = "JBNTTBBH";
        private const string CONST_HRHCLXDM = "HRHCLXDM";

        /// <summary>
        /// Each CheckField selects its layer (GetSourceFeatureClass) and its CheckClass, which is
        /// used for error levels. Null until set through the properties.
        /// </summary>
        private CheckField _hrhcCheckField = null;
        private CheckField _bhtbCheckField = null;

        #endregion

        #region 构造函数

        public JbnthrhcJbnttbAttrChecker()
        {
            name = "JbnthrhcJbnttbAttrChecker";
            category = "空间属性数据标准符合性检查";
            aliasName = "基本农田划入划出层、基本农田图斑层中的基本农田图斑编号是否一致";
            helpString = "此规则用于检查基本农田划入划出层、基本农田保护图斑层中的基本农田图斑编号是否一致";
        }

        #endregion

        #region properties

        /// <summary>
        /// Editable parameter for the in/out layer. CheckParaValid rejects a null value, and
        /// Execute takes the layer to scan from it.
        /// </summary>
        [Description("待检图层字段")]
        [DisplayName("待检图层字段")]
        [Category("参数")]
        public CheckField HrhcCheckField
        {
            get { return _hrhcCheckField; }
            set { _hrhcCheckField = value; }
        }

        /// <summary>
        /// Editable parameter for the protection layer that is searched spatially; it must also be
        /// non-null.
        /// </summary>
        [DisplayName("参考图层字段")]
        [Category("参数")]
        [Description("参考图层字段")]
        public CheckField BhtbCheckField
        {
            get { return _bhtbCheckField; }
            set { _bhtbCheckField = value; }
        }

        #endregion

        #region Override Method

        public override bool CheckParaValid()
        {
            // Base validation runs first, so its own messages come before the field-parameter
            // checks here.
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (_hrhcCheckField == null)
            {
                this.AddLogMessage("划入划出层图斑编号字段设置错误或没有设置，将跳过此检查项");
                return false;
            }
            if (_bhtbCheckField == null)
            {
                this.AddLogMessage("基本农田保护层图斑编号字段设置错误或没有设置，将跳过此检查项");
                return false;
            }
            return true;
        }

        public override bool Execute()
        {
            try
            {
                // The return value of base.Execute is ignored, so the check continues even if the
                // base step reports failure.
                base.Execute();
                IFeatureClass hrhcFeaCls = _hrhcCheckField.GetSourceFeatureClass();
                if (hrhcFeaCls == null)
                {
                    this.AddLogMessage("划入划出层不存在，将跳过此检查项");
                    return false;
                }
                IFeatureClass bhtbFeaCls = _bhtbCheckField.GetSourceFeatureClass();
                if (bhtbFeaCls == null)
                {
                    this.AddLogMessage("基本农田保护层不存在，将跳过此检查项");
                    return false;
                }
                //判断属性字段是否存在于该矢量数据集文件中,如果不存在则给出提示
                if (hrhcFeaCls.Fields.FindField(CONST_HRHCLXDM) < 0)
                {
                    this.AddLogMessage("字段划入划出类型代码(HRHCLXDM)不存在，将跳过此检查项");
                    return false;
                }
                if (hrhcFeaCls.Fields.FindField(CONST_HRHCTBBH) < 0)
                {
                    this.AddLogMessage("字段划入划出图斑编号(HRHCTBBH)不存在，将跳过此检查项");
                    return false;
                }
                if (hrhcFeaCls.Fields.FindField(CONST_BSM) < 0)
                {
                    this.AddLogMessage("字段标识码(BSM)不存在，将跳过此检查项");
                    return false;
                }
                if (bhtbFeaCls.Fields.FindField(CONST_JBNTBH) < 0)
                {
                    this.AddLogMessage("字段基本农田图斑编号(JBNTBH)不存在，将跳过此检查项");
                    return false;
                }
                if (bhtbFeaCls.Fields.FindField(CONST_BSM) < 0)
                {
                    this.AddLogMessage("字段标识码(BSM)不存在，将跳过此检查项");
                    return false;
                }

                IQueryFilter queryFilter = new QueryFilterClass();
                // This produces the clause "HRHCLXDM"='0' or "HRHCLXDM"='1', with the field name
                // quoted and the codes compared as strings. Features with other codes or null
                // codes are not scanned.
                queryFilter.WhereClause = string.Format("\"{0}\"='0' or \"{1}\"='1'", CONST_HRHCLXDM, CONST_HRHCLXDM);
                IFeatureCursor hrhcFeaCursor = hrhcFeaCls.Search(queryFilter, false);
                // The same filter is counted separately so the progress total matches the number
                // of features the cursor will return.
                int featureCount = hrhcFeaCls.FeatureCount(queryFilter);
                int index = 0;

                IFeature feature = null;
                ProgressEventArgs e = new ProgressEventArgs();
                e.Count = featureCount;
                e.CurrentValue = 0;
                base.InvokeProgress(e);
                while ((feature = hrhcFeaCursor.NextFeature()) != null)
                {
                    index++;
                    ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                    pSpatialFilter.Geometry = feature.Shape;
                    // With esriSpatialRelContains, the search returns protection features whose
                    // shape lies inside the current in/out feature's shape. Only the first one
                    // returned is compared, and features with no match produce no error.
                    pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains;
                    pSpatialFilter.GeometryField = hrhcFeaCls.ShapeFieldName;
                    IFeatureCursor bhtbFeatureCusor = bhtbFeaCls.Search(pSpatialFilter, false);
                    IFeature bhtbFea = bhtbFeatureCusor.NextFeature();
                    if (bhtbFea != null)
                    {
                        int hrhcidx = feature.Fields.FindField(CONST_HRHCTBBH);
                        string hrhcValue = feature.get_Value(hrhcidx).ToString();
                        int bhtbidx = bhtbFea.Fields.FindField(CONST_JBNTBH);
                        string bhtbValue = bhtbFea.get_Value(bhtbidx).ToString();
                        // Both values are compared as text, so "A01" against "A01" passes and
                        // "A01" against "A02" is reported. Comparison is exact and case-sensitive,
                        // with no trimming.
                        if (!hrhcValue.Equals(bhtbValue))
                        {
                            int hrhcBsmIdx = feature.Fields.FindField(CONST_BSM);
                            string hrhcBsmValue = feature.get_Value(hrhcBsmIdx).ToString();
                            int bhtbBsmIdx = bhtbFea.Fields.FindField(CONST_BSM);
                            string bhtbBsmValue = bhtbFea.get_Value(bhtbBsmIdx).ToString();
                            // A BSM that is blank after trimming appears as "空" in the message.
                            // For example, a blank BSM on the in/out side and "77" on the
                            // protection side gives "…标识码为空的要素…标识码为77的…".
                            string errorDesc = string.Format("基本农田划入划出(JBNTHRHC)层标识码为{0}的要素划入划出图斑编号(HRHCTBBH)与基本农田保护图斑(JBNTBHTB)层中标识码为{1}的基本农田图斑编号(JBNTBH)不一致"
                                , hrhcBsmValue.Trim() == string.Empty ? "空" : hrhcBsmValue.Trim(), bhtbBsmValue.Trim() == string.Empty ? "空" : bhtbBsmValue.Trim());
                            CheckError error = new CheckError();
                            // ErrorFeatureBSM is left unset when the BSM text is empty, while the
                            // description still shows "空".
                            if (!string.IsNullOrEmpty(hrhcBsmValue))
                            {
                                error.ErrorFeatureBSM = hrhcBsmValue;
                            }

                            error.ErrorDescription = errorDesc;
                            error.ErrorFeatureOID = feature.OID;
                            error.ErrorOldOID = feature.OID;
                            error.LayerName = ((IDataset)hrhcFeaCls).Name;
                            error.RelatedLayerName = ((IDataset)bhtbFeaCls).Name;
                            error.Rule = this;
                            error.ErrorLocateInfo = GetLoacation(feature);
                            SetErrorExtentKeyValue(ref error, feature);
                            this.ProcessErrorLevel(this._hrhcCheckField.CheckClass, feature, ref error);
                            results.Add(error);
                        }
                    }
                    // The per-feature search cursor is released on each pass, so open cursors do
                    // not pile up over a large layer.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(bhtbFeatureCusor);
                    e.CurrentValue = index;
                    base.InvokeProgress(e);
                }
                // Runs only after the whole loop finishes without an exception.
                AreaCountEx.ExecAreaCount();
            }
            catch (Exception ex)
            {
                // On an exception, the errors already added to results stay there and the method
                // returns false.
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }
        #endregion
    }
}
