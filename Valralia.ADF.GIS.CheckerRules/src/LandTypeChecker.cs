/*
 * Implements a consistency check between a source polygon layer and a reference land-use layer.
 * The two are overlaid with the ArcGIS Intersect tool, and each intersected piece is tested
 * against the land-use codes its JBNTLX value allows. Pieces that fail are grouped by the source
 * feature's BSM into one CheckError each, with the reference BSMs of all failing pieces joined by
 * ";". SrcClass, TrgClass and Tolerance must be set before Execute runs. Execute writes the
 * grouped errors to the inherited results and clears the current task's topology on both success
 * and failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Rules;
using ESRI.ArcGIS.Geoprocessor;
using System.ComponentModel;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;


namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// Serializable check rule whose parameters are edited through the property grid attributes
    /// below and whose work is done in Execute.
    /// </summary>
    [Serializable]
    public class LandTypeChecker : RuleBase
    {
        /// <summary>
        /// Field names Execute requires before it intersects: DLBM and DLBZ in the reference layer,
        /// and BSM in both layers.
        /// </summary>
        private const String CONST_DLBM = "DLBM";
        private const String CONST_DLBZ = "DLBZ";
        private const String CONST_BSM = "BSM";
        private CheckClass _srcClass = null;
        private CheckClass _trgClass = null;
        private IFeatureClass _trgFeatureClass = null;  
        /// <summary>
        /// Passed as the Intersect cluster tolerance, in the units of the data's coordinate system.
        /// </summary>
        private double _tolerance = 0.001;
        private string _extentValue = string.Empty;

        /// <summary>
        /// Fills the display name, alias, help text and category fields inherited from RuleBase.
        /// </summary>
        public LandTypeChecker()
        {
            name = "LandTypeChecker";
            aliasName = "地类符合性检查 ";
            helpString = "检查基本农田保护图斑与地类图斑层地类是否一致";

            Category = "图数一致性检查";
        }
        /// <summary>
        /// Layer under check. Its feature class is the first Intersect input, so its fields keep
        /// their plain names in the output, and its AliasName appears in progress messages.
        /// </summary>
        [Category("参数")]
        [Description("检查图层")]
        [DisplayName("检查图层")]
        public CheckClass SrcClass
        {
            get
            {
                return _srcClass;
            }
            set
            {
                _srcClass = value;
            }
        }

        /// <summary>
        /// Reference layer. Its feature class is the second Intersect input and supplies the
        /// land-use code, remark and BSM values read from the output.
        /// </summary>
        [DisplayName("参考图层")]
        [Category("参数")]
        [Description("参考图层")]
        public CheckClass TrgClass
        {
            get
            {
                return _trgClass;
            }
            set
            {
                _trgClass = value;
            }
        }
        public IFeatureClass TrgFeatureClass
        {
            get
            {
                return _trgFeatureClass;
            }
            set
            {
                _trgFeatureClass = value;
            }
        }

        /// <summary>
        /// Cluster tolerance for the overlay, defaulting to 0.001.
        /// </summary>
        [Category("参数")]
        [Description("容差")]
        [DisplayName("容差")]
        public double Tolerance
        {
            get
            {
                return _tolerance;
            }
            set
            {
                _tolerance = value;
            }
        }
        public string ExtentValue
        {
            get
            {
                return _extentValue;
            }
            set
            {
                _extentValue = value;
            }
        }
        /// <summary>
        /// 检查条件
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Fails as soon as the inherited Execute reports false, before the layer check runs.
            if (!base.Execute())
            {
                return false;
            }
            // Only the source layer is required here; the reference layer and the required fields
            // are checked later, inside Execute.
            if (_srcClass == null)
            {
                AddLogMessage("为设置检查图层");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                // Keyed by the source feature's BSM, so each source feature yields at most one
                // error no matter how many of its pieces fail.
                Dictionary<string/*CheckError.ErrorFeatureBSM*/, CheckError> dic = new Dictionary<string,CheckError>();
                base.Execute();
                IFeatureClass farmLandFC = this._srcClass.GetSourceFeatureClass();
                IFeatureClass landuseFC = this._trgClass.GetSourceFeatureClass();
                if (farmLandFC == null)
                {
                    AddLogMessage(string.Format("基本农田保护图斑(JBNTBHTB)不存在，将跳过此检查项"));
                    return false;
                }
                if (landuseFC == null)
                {
                    AddLogMessage(string.Format("外部数据地类图斑(DLTB)不存在，将跳过此检查项"));
                    return false;
                }
                // All six field checks run before the overlay, so a missing field ends the check
                // without writing an Intersect output.
                if (landuseFC.Fields.FindField(LandTypeChecker.CONST_DLBM) < 0)
                {
                    AddLogMessage(string.Format("字段地类编码(DLBM)不存在，将跳过此检查项"));
                    return false;
                }
                if (landuseFC.Fields.FindField(LandTypeChecker.CONST_DLBZ) < 0)
                {
                    AddLogMessage(string.Format("字段地类备注(DLBZ)不存在，将跳过此检查项"));
                    return false;
                }
                if (farmLandFC.Fields.FindField(LandTypeChecker.CONST_BSM) < 0)
                {
                    AddLogMessage(string.Format("基本农田保护图班标识码(BSM)字段不存在，将跳过此检查项"));
                    return false;
                }
                if (landuseFC.Fields.FindField(LandTypeChecker.CONST_BSM) < 0)
                {
                    AddLogMessage(string.Format("地类图班标识码(BSM)字段不存在，将跳过此检查项"));
                    return false;
                }
                IFeatureClass intersectFC = null;
                // The output is written next to the source feature class and overwrites any
                // earlier output; a null result covers every failure inside GPIntersect.
                intersectFC = GPIntersect(farmLandFC, landuseFC, null, _tolerance);
                if (intersectFC == null)
                {
                    AddLogMessage("拓扑验证失败");
                    return false;
                }
                ProgressEventArgs arg = new ProgressEventArgs();
                int totalCount = 0;
                int currentVal = 0;
                IFeatureCursor fCursor = null;
                IFeature feature = null;
                // Every piece of the overlay is visited, and its total count drives the progress
                // reports.
                fCursor = intersectFC.Search(null, false);
                totalCount = intersectFC.FeatureCount(null);
                arg.Count = totalCount;
                arg.CurrentValue = currentVal;
                while ((feature = fCursor.NextFeature()) != null)
                {
                    // Intersect gives the second input's clashing field names a "_1" suffix, so
                    // BSM here is the source identifier and BSM_1, DLBM_1 and DLBZ_1 are the
                    // reference layer's values.
                    int idxBSM = feature.Fields.FindField(CONST_BSM);
                    int idxDLBM = feature.Fields.FindField("DLBM_1");
                    int idxDLBZ = feature.Fields.FindField("DLBZ_1");
                    string oldValBSM = CommonUtil.GetStringValue(feature.get_Value(idxBSM));
                    string oldValDLBM = CommonUtil.GetStringValue(feature.get_Value(idxDLBM));
                    string oldValDLBZ = CommonUtil.GetStringValue(feature.get_Value(idxDLBZ));
                    int idxDLTB = feature.Fields.FindField("BSM_1");
                    string relatedBSM = CommonUtil.GetStringValue(feature.get_Value(idxDLTB));
                    int idxJBNTLX = feature.Fields.FindField("JBNTLX");
                    // Selects the rule: 1 allows only the 01x codes, 2 allows the listed codes
                    // marked K, and 3 allows either. Any other value raises no error but is still
                    // counted for progress.
                    int intJBNTLX = CommonUtil.GetIntegerValue(feature.get_Value(idxJBNTLX));
                    if (intJBNTLX == 1)
                    {
                        
                        // Type 1 accepts only DLBM 011, 012 or 013; for example a piece with DLBM
                        // "021" fails whatever its DLBZ holds.
                        if (oldValDLBM != "013" && oldValDLBM != "011" && oldValDLBM != "012")
                        {
                            CheckError checkerror = null;
                            // The first failing piece of a source feature creates the error, and
                            // its OID and location are the ones reported.
                            if (!dic.ContainsKey(oldValBSM))
                            {

                                string description = string.Format("基本农田保护图斑(JBNTBHTB)标识码(BSM)为{0}的要素对应空间范围的地类图斑(DLTB)层包含了除耕地类以外但未标示合理说明（名特优新农产品基地）的其它地类", oldValBSM);
                                checkerror = new CheckError();
                                checkerror.ErrorDescription = description;
                                checkerror.ErrorFeatureBSM = oldValBSM;
                                // Both OID fields hold the intersect output feature's OID, not the
                                // source feature's.
                                checkerror.ErrorFeatureOID = feature.OID;
                                checkerror.ErrorOldOID = feature.OID;
                                checkerror.RelatedFeatures = relatedBSM;
                                // Layer names come from the input feature classes, not from the
                                // intersect output.
                                checkerror.LayerName = (farmLandFC as IDataset).Name;
                                checkerror.RelatedLayerName = (landuseFC as IDataset).Name;
                                checkerror.ErrorLocateInfo = base.GetLoacation(feature);
                                checkerror.Rule = this;
                                checkerror.ExtentValue = string.Empty;
                                dic.Add(oldValBSM, checkerror);
                            }
                            else
                            {
                                checkerror = dic[oldValBSM];
                                // Later failing pieces only extend the related list. For example,
                                // reference BSMs "A" then "B" give "A;B", and repeats are kept.
                                checkerror.RelatedFeatures = checkerror.RelatedFeatures + ";" + relatedBSM; 
                            }
                        }
                    }
                    else if (intJBNTLX == 2)
                    {
                        // A type 2 piece passes only if DLBM is one of 021, 022, 023, 031, 033,
                        // 042 or 114 and DLBZ is "K" in either case. For example 021 with "k"
                        // passes, 021 with an empty remark fails, and 011 with "K" fails.
                        if ((oldValDLBM != "021" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "022" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "023" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "031" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "033" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "042" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "114" || oldValDLBZ.ToUpper() != "K"))
                        {

                            CheckError checkerror = null;
                            if (!dic.ContainsKey(oldValBSM))
                            {

                                string description = string.Format("基本农田保护图斑(JBNTBHTB)标识码(BSM)为{0}的要素对应空间范围的地类图斑(DLTB)层包含了除可调整地类以外但未标示合理说明（名特优新农产品基地）的其它地类", oldValBSM);
                                checkerror = new CheckError();
                                checkerror.ErrorDescription = description;
                                checkerror.ErrorFeatureBSM = oldValBSM;
                                checkerror.ErrorFeatureOID = feature.OID;
                                checkerror.ErrorOldOID = feature.OID;
                                checkerror.RelatedFeatures = relatedBSM;
                                checkerror.LayerName = (farmLandFC as IDataset).Name;
                                checkerror.RelatedLayerName = (landuseFC as IDataset).Name;
                                checkerror.ErrorLocateInfo = base.GetLoacation(feature);
                                checkerror.Rule = this;
                                checkerror.ExtentValue = string.Empty;
                                dic.Add(oldValBSM, checkerror);
                            }
                            else
                            {
                                checkerror = dic[oldValBSM];
                                checkerror.RelatedFeatures = checkerror.RelatedFeatures + ";" + relatedBSM;
                            }
                        }
                    }
                    else if (intJBNTLX == 3)
                    {
                        // Type 3 combines both rules: a piece fails only when it is neither an 01x
                        // code nor one of the listed codes marked K.
                        if (oldValDLBM != "013" && oldValDLBM != "011" && oldValDLBM != "012")
                        {
                            if ((oldValDLBM != "021" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "022" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "023" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "031" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "033" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "042" || oldValDLBZ.ToUpper() != "K")
                            && (oldValDLBM != "114" || oldValDLBZ.ToUpper() != "K"))
                            {

                                // Same grouping as the other types; only the description text
                                // differs.
                                CheckError checkerror = null;
                                if (!dic.ContainsKey(oldValBSM))
                                {

                                    string description = string.Format("基本农田保护图斑(JBNTBHTB)标识码(BSM)为{0}的要素对应空间范围的地类图斑(DLTB)层包含了除耕地、可调整地类以外但未标示合理说明（名特优新农产品基地）的其它地类", oldValBSM);
                                    checkerror = new CheckError();
                                    checkerror.ErrorDescription = description;
                                    checkerror.ErrorFeatureBSM = oldValBSM;
                                    checkerror.ErrorFeatureOID = feature.OID;
                                    checkerror.ErrorOldOID = feature.OID;
                                    checkerror.RelatedFeatures = relatedBSM;
                                    checkerror.LayerName = (farmLandFC as IDataset).Name;
                                    checkerror.RelatedLayerName = (landuseFC as IDataset).Name;
                                    checkerror.ErrorLocateInfo = base.GetLoacation(feature);
                                    checkerror.Rule = this;
                                    checkerror.ExtentValue = string.Empty;
                                    dic.Add(oldValBSM, checkerror);
                                }
                                else
                                {
                                    checkerror = dic[oldValBSM];
                                    checkerror.RelatedFeatures = checkerror.RelatedFeatures + ";" + relatedBSM;
                                }
                            }
                        }

                    }
                    // Progress advances for every piece, including those that pass or have an
                    // unhandled type.
                    currentVal++;
                    arg.CurrentValue = currentVal;
                    arg.Message = "正在检查：" + this.SrcClass.AliasName + ",第" + currentVal + "/" + totalCount + "个图斑";
                    base.InvokeProgress(arg);
                }
                // Errors reach the results only after the whole loop, so an exception during the
                // loop adds none of them.
                foreach (KeyValuePair<string, CheckError> checkerror in dic)
                {
                    results.Add(checkerror.Value);
                }
                // Runs on the success path; the catch block repeats it so the topology is cleared
                // on failure too.
                ApplicationUtility.CurrentRuntime.CurrentTask.ClearTopology();
            }

            catch (Exception ex)
            {
                // Any exception, including one from reading a missing field, is logged and turns
                // the whole check into a false result.
                ApplicationUtility.CurrentRuntime.CurrentTask.ClearTopology();
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
            
        }

        #region 使用Gp工具处理数据
        /// <summary>
        /// Runs the Intersect tool on two feature classes and opens its output from the first
        /// input's workspace. Each full path is the workspace path, then the feature dataset name
        /// if there is one, then the class name, joined by backslashes. With a null outName, an
        /// input named "X" inside dataset "D" writes "&lt;workspace&gt;\D\X_Intersect". Any
        /// exception is logged and returns null.
        /// </summary>
        private IFeatureClass GPIntersect(IFeatureClass inputFeatureClass, IFeatureClass intersectFeatureClass, string outName, double tolerance)
        {
            IFeatureClass result = null;
            try
            {
                Geoprocessor gp = new Geoprocessor();
                // Lets repeated runs replace the previous output of the same name instead of
                // failing.
                gp.OverwriteOutput = true;
                ESRI.ArcGIS.AnalysisTools.Intersect intersect = new ESRI.ArcGIS.AnalysisTools.Intersect();
                IDataset ds = (IDataset)inputFeatureClass;
                string outPath = ds.Workspace.PathName;
                string outFeatureClassName = ((IDataset)inputFeatureClass).Name + "_Intersect";
                if (inputFeatureClass.FeatureDataset != null)
                {
                    outPath += "\\" + inputFeatureClass.FeatureDataset.Name;
                }
                if (!String.IsNullOrEmpty(outName))
                {
                    outFeatureClassName = outName;
                }
                outPath += "\\" + outFeatureClassName;
                string inputFeaturePath = ((IDataset)inputFeatureClass).Workspace.PathName;
                if (inputFeatureClass.FeatureDataset != null)
                {
                    inputFeaturePath += "\\" + inputFeatureClass.FeatureDataset.Name;
                }
                inputFeaturePath += "\\" + ((IDataset)inputFeatureClass).Name;
                string intersectFeaturePath = ((IDataset)intersectFeatureClass).Workspace.PathName;
                if (intersectFeatureClass.FeatureDataset != null)
                {
                    intersectFeaturePath += "\\" + intersectFeatureClass.FeatureDataset.Name;
                }
                intersectFeaturePath += "\\" + ((IDataset)intersectFeatureClass).Name;

                // The tool takes a semicolon-separated input list, and this order decides which
                // input's clashing fields receive the "_1" suffix.
                intersect.in_features = inputFeaturePath + ";" + intersectFeaturePath;
                intersect.out_feature_class = outPath;
                intersect.cluster_tolerance = tolerance;
                gp.Execute(intersect, null);

                // Opened by name alone from the input's workspace, which finds the class whether
                // or not it sits in a feature dataset.
                result = ((IFeatureWorkspace)ds.Workspace).OpenFeatureClass(outFeatureClassName);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
            return result;
        }
        /// <summary>
        /// Runs the Clip tool, building the output location the same way as GPIntersect and passing
        /// the feature class objects directly as tool inputs. Returns null after logging when
        /// anything throws.
        /// </summary>
        private IFeatureClass GPClip(IFeatureClass inputFeatureClass, IFeatureClass clipFeatureClass, string outName, double tolerance)
        {
            IFeatureClass result = null;
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                ESRI.ArcGIS.AnalysisTools.Clip clip = new ESRI.ArcGIS.AnalysisTools.Clip();
                IDataset ds = (IDataset)inputFeatureClass;
                string outPath = ds.Workspace.PathName;
                // Used only when outName is null or empty.
                string outFeatureClassName = inputFeatureClass + "_clip";
                if (inputFeatureClass.FeatureDataset != null)
                {
                    outPath += "\\" + inputFeatureClass.FeatureDataset.Name;
                }
                if (!String.IsNullOrEmpty(outName))
                {
                    outFeatureClassName = outName;
                }
                outPath += "\\" + outFeatureClassName;

                clip.in_features = inputFeatureClass;
                clip.clip_features = clipFeatureClass;
                clip.cluster_tolerance = tolerance;
                clip.out_feature_class = outPath;

                gp.Execute(clip, null);

                result = ((IFeatureWorkspace)ds.Workspace).OpenFeatureClass(outFeatureClassName);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
            return result;
        }
        /// <summary>
        /// Runs the Feature Class To Feature Class tool, copying the features of inputFeatureClass
        /// that match whereClause. The output location is built as in GPIntersect, and
        /// filterFeaturesName is both the tool's output name and the name opened afterwards.
        /// Returns null after logging when anything throws.
        /// </summary>
        private IFeatureClass GPFeatureClassToFeatureClass(IFeatureClass inputFeatureClass, string filterFeaturesName, string whereClause)
        {
            IFeatureClass result = null;
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                ESRI.ArcGIS.ConversionTools.FeatureClassToFeatureClass featureClassToFeatureClass = new ESRI.ArcGIS.ConversionTools.FeatureClassToFeatureClass();
                IDataset ds = (IDataset)inputFeatureClass;
                string outPath = ds.Workspace.PathName;
                string outFeatureClassName = inputFeatureClass + "_FcToFc";
                if (inputFeatureClass.FeatureDataset != null)
                {
                    outPath += "\\" + inputFeatureClass.FeatureDataset.Name;
                }
                if (!String.IsNullOrEmpty(filterFeaturesName))
                {
                    outFeatureClassName = filterFeaturesName;
                }
                outPath += "\\" + outFeatureClassName;

                featureClassToFeatureClass.in_features = inputFeatureClass;              
                featureClassToFeatureClass.out_path = outPath;
                featureClassToFeatureClass.out_name = filterFeaturesName;
                featureClassToFeatureClass.where_clause = whereClause;

                gp.Execute(featureClassToFeatureClass, null);

                result = ((IFeatureWorkspace)ds.Workspace).OpenFeatureClass(outFeatureClassName);

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
            return result;
        }
        #endregion

        
    }
    /// <summary>
    /// Int-backed button states numbered 0 to 3. NoLinkage equals HasRasterAdjust combined bitwise
    /// with Linkage, so the values are distinct states, not flags to be OR-ed together.
    /// </summary>
    public enum enumBtnEnableState : int
    {
        /// <summary>
        /// 初始状态
        /// </summary>
        Init = 0x0,
        /// <summary>
        /// 已经调整状态,上图操作产生,但未选择block对象
        /// </summary>
        HasRasterAdjust = 0x1,
        /// <summary>
        /// 联动状态(与被联动状态互为冲突状态)
        /// </summary>
        Linkage = 0x2,
        /// <summary>
        ///  非联动状态(与联动状态互为冲突状态)
        /// </summary>
        NoLinkage = 0x3,

    }
}
