/*
 * Checks three configured feature classes: one carrying HRHCLXDM and BSM, one carrying TZLXDM, and
 * a village polygon class carrying XZQDM. Problems found are added to the inherited results as
 * CheckError objects. Execute confirms the classes and key fields exist and that every XZQDM has
 * at least nine characters, then runs CheckIntersectValidEx. That method intersects the layers
 * with the ArcGIS geoprocessor into temporary classes and, for each nine-character XZQDM prefix,
 * flags regions where HRHCLXDM '0' overlap is under 90 percent of the TZLXDM '00'/'01' area. The
 * other check methods make related per-feature or per-region comparisons with the same code
 * filters, using the Intersect and Clip wrappers at the end, which write next to the first input
 * and reopen the output by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataManagementTools;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// The only instance fields are the three CheckClass parameters below, so with Serializable any
    /// object assigned to them is serialized with the rule; findings go to the inherited results
    /// collection, which every check method appends to rather than replaces.
    /// </summary>
    [Serializable]
    public class JbnthrhcBldkAttrChecker : RuleBase
    {
        /// <summary>
        /// 标识码
        /// </summary>
        private const string CONST_BSM = "BSM";    
        /// <summary>
        /// 划入划出类型
        /// </summary>
        private const string CONST_HRHCLXDM = "HRHCLXDM";
        /// <summary>
        /// 调整类型
        /// </summary>
        private const string CONST_TZLXDM = "TZLXDM";
        /// <summary>
        /// 行政区名称
        /// </summary>
        private const string CONST_XZQMC = "XZQMC";   
        /// <summary>
        /// 行政区代码
        /// </summary>
        private const string CONST_XZQDM = "XZQDM";
        


        /// <summary>
        /// Parameter for the class read through HRHCLXDM and BSM; CheckParaValid rejects a null
        /// value, and Execute calls GetSourceFeatureClass on it without a further null test.
        /// </summary>
        CheckClass _hrhcCheckClass = null;
        /// <summary>
        /// Parameter for the class filtered on TZLXDM and summed through its area field; a null
        /// value fails CheckParaValid.
        /// </summary>
        CheckClass _ghtzCheckClass = null;
        /// <summary>
        /// Village polygon parameter whose XZQDM values, cut to nine characters, group the area
        /// comparison; a null value fails CheckParaValid.
        /// </summary>
        CheckClass _villageCheckClass = null;

        /// <summary>
        /// Sets the inherited identity strings: the internal rule name and the category, alias and
        /// help text shown for the rule.
        /// </summary>
        public JbnthrhcBldkAttrChecker()
        {
            name = "JbnthrhcBldkAttrChecker";
            category = @"空间属性数据标准符合性检查";
            aliasName = @"基本农田划入划出层中保留基本农田地块数据正确性检查";
            helpString = "此规则检查两个方面的内容:一是检查基本农田划入划出图层地块数据的正确性，二是检查基本农田划入划出图层中保留地块面积的合理性";
        }

        #region 属性定义
        /// <summary>
        /// Description, DisplayName and Category are System.ComponentModel attributes, so a
        /// PropertyGrid bound to the rule shows these three parameters together under one category.
        /// </summary>
        [Description("待检参数1（基本农田划入划出层）"), DisplayName("待检参数1（基本农田划入划出层）"), Category("参数")]
        public CheckClass HrhcCheckClass
        {
            get { return _hrhcCheckClass; }
            set { _hrhcCheckClass = value; }
        }
        [Description("待检参数2（规划基本农田调整层）"), DisplayName("待检参数2（规划基本农田调整层）"), Category("参数")]
        public CheckClass GhtzCheckClass
        {
            get { return _ghtzCheckClass; }
            set { _ghtzCheckClass = value; }
        }
        [Description("村级行政区图层"), DisplayName("村级行政区图层"), Category("参数")]
        public CheckClass VillageCheckClass
        {
            get { return _villageCheckClass; }
            set { _villageCheckClass = value; }
        }
        #endregion

        #region 规则方法
        /// <summary>
        /// 检查参数有效性
        /// </summary>
        public override bool CheckParaValid()
        {
            // Base validation runs first; when it fails, none of the parameter tests below run and
            // no extra message is logged.
            if (!base.CheckParaValid())
            {
                return false;
            }
            // Parameters are tested in a fixed order and only the first missing one is logged, so
            // a rule with all three unset produces one message, not three.
            if (_hrhcCheckClass == null)
            {
                base.AddLogMessage("基本农田划入划出(JBNTHRHC)设置错误或没有设置，将跳过此检查项");
                return false;
            }
            if (_ghtzCheckClass == null)
            {
                base.AddLogMessage("规划基本农田调整(GHJBNTTZ)设置错误或没有设置，将跳过此检查项");
                return false;
            }
            if (_villageCheckClass == null)
            {
                base.AddLogMessage("外部数据行政区(XZQ)设置错误或没有设置，将跳过此检查项");
                return false;
            }

            return true;
        }
        /// <summary>
        /// A false return means the check was skipped or failed, with one log message per early
        /// exit; problems that were found go into results, and the method still returns true for
        /// them.
        /// </summary>
        public override bool Execute()
        {
            //执行基类方法
            base.Execute();

            //获取待检图层要素类,若为空,则返回
            IFeatureClass hrhcFeatureClass = _hrhcCheckClass.GetSourceFeatureClass();
            // GetSourceFeatureClass can return null even for a configured parameter, so each class
            // is tested before any field lookup uses it.
            if (hrhcFeatureClass == null)
            {
                base.AddLogMessage("基本农田划入划出(JBNTHRHC)不存在，将跳过此检查项");
                return false;
            }
            IFeatureClass ghtzFeatureClass = _ghtzCheckClass.GetSourceFeatureClass();
            if (ghtzFeatureClass == null)
            {
                base.AddLogMessage("规划基本农田调整(GHJBNTTZ)不存在，将跳过此检查项");
                return false;
            }
            IFeatureClass villageFeatureClass = _villageCheckClass.GetSourceFeatureClass();
            if (villageFeatureClass == null)
            {
                base.AddLogMessage("外部数据行政区(XZQ)图层不存在，将跳过此检查项");
                return false;
            }
			//检查字段是否存在
			if (hrhcFeatureClass.Fields.FindField(CONST_HRHCLXDM) < 0)
			{
                // FindField returns -1 for a missing name; the else-if chain stops at the first
                // missing field, testing HRHCLXDM and BSM on the first class, then TZLXDM, then
                // XZQDM.
                base.AddLogMessage("划入划出类型代码(HRHCLXDM)不存在，将跳过此检查项");
				return false;
			}
			else if (hrhcFeatureClass.Fields.FindField(CONST_BSM) < 0)
			{
                base.AddLogMessage("标识码(BSM)不存在，将跳过此检查项");
				return false;
			}
			else if (ghtzFeatureClass.Fields.FindField(CONST_TZLXDM) < 0)
			{
                base.AddLogMessage("调整类型代码(TZLXDM)不存在，将跳过此检查项");
				return false;
			}
			else if (villageFeatureClass.Fields.FindField(CONST_XZQDM) < 0)
			{
                base.AddLogMessage("外部数据行政区(XZQ)图层字段行政区代码(XZQDM)不存在，将跳过此检查项");
				return false;
			}

            //检查外部数据中行政区（XZQ）图层行政区代码（XZQDM）字段取值是否符合《标识码编制规则》取值要求，若不是9位，跳过检查项
            //并记日志提示
            if (!CheckXZQDMValid(villageFeatureClass))
            {
                // This test must come before CheckIntersectValidEx, which takes Substring(0, 9) of
                // every XZQDM and would throw ArgumentOutOfRangeException on a shorter value.
                base.AddLogMessage("外部数据中行政区（XZQ）图层行政区代码（XZQDM）字段取值不符合标准");
                return false;
            }

            //检查检查比例，规划基本农田调整层中的保留和新增地块总面积须大于90%，否则报错:划入划出中所有行政区求交择保留要素了大于90%
            try
            {
                // Found regions are added to results inside the call; an exception it logs and
                // rethrows lands in the catch below.
                CheckIntersectValidEx(hrhcFeatureClass, ghtzFeatureClass, villageFeatureClass);
            }
            catch (System.Exception)
            {
                base.AddLogMessage("乡级保留地块面积比例检查执行失败，将跳过此检查项");
                // Topology is cleared on this failure path as well, so both exits after the area
                // check leave the task in the same state.
                ApplicationUtility.CurrentRuntime.CurrentTask.ClearTopology();
                return false;
            }
            //清空拓扑临时属性
            ApplicationUtility.CurrentRuntime.CurrentTask.ClearTopology();
            return true;
        }

        /// <summary>
        /// 检查行政区代码是否都为9位
        /// </summary>
        private bool CheckXZQDMValid(IFeatureClass villageFeatureClass)
        {
            // Returns false at the first XZQDM that is null, empty or shorter than nine
            // characters; longer codes pass, and a database null turns into an empty string
            // through ToString and fails. An exception is logged and also gives false, while an
            // empty class gives true.
            IFeature feature = null;
            IFeatureCursor cursor = null;
            try
            {
                // The cursor does not recycle, so each NextFeature returns its own object; the
                // finally block releases whatever the feature variable holds at exit, which is
                // null after a full scan.
                cursor = villageFeatureClass.Search(null, false);

                while ((feature = cursor.NextFeature()) != null)
                {
                    // Execute has already confirmed XZQDM exists on this class before calling
                    // here, so FindField does not return -1.
                    string xzqdm = feature.get_Value(feature.Fields.FindField(CONST_XZQDM)).ToString();
                    // The empty branch simply continues the scan; only the else branch ends it.
                    if (!string.IsNullOrEmpty(xzqdm) && xzqdm.Length >= 9)
                    {

                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                ComReleaser.ReleaseCOMObject(feature);
                ComReleaser.ReleaseCOMObject(cursor);
            }
        }

        /// <summary>
        /// 检查地块一致性
        /// </summary>
        private void CheckSpaceSame(IFeatureClass hrhcFeatureClass, IFeatureClass ghtzFeatureClass)
        {
            // Reports HRHCLXDM '0' features of the first class lying outside the union of TZLXDM
            // '00'/'01' features of the second class, in two passes: features disjoint from the
            // union, then features the union's boundary crosses. A feature cannot satisfy both
            // tests, so each is reported at most once. Exceptions are logged and swallowed, and
            // errors added before the throw stay in results.
            try
            {
                IQueryFilter queryFilter = new QueryFilterClass();
                // The field name fills both placeholders; the double quotes make it a quoted
                // identifier, and the codes are compared as strings.
                queryFilter.WhereClause = string.Format("\"{0}\"='00' or \"{1}\"='01'", CONST_TZLXDM, CONST_TZLXDM);
                IFeatureCursor cursor = ghtzFeatureClass.Search(queryFilter, false);
                IGeometry geoUnion = new PolygonClass();
                IFeature feat = cursor.NextFeature();
                // With no matching feature the method returns before any spatial search, so no
                // error is raised even if the first class has HRHCLXDM '0' features.
                if (feat == null)
                {
                    return;
                }
                geoUnion = feat.Shape;
                while (feat != null)
                {
                    // Each Union returns a new geometry, so geoUnion grows one shape at a time;
                    // the cursor is released only after the last feature.
                    geoUnion = (geoUnion as ITopologicalOperator).Union(feat.Shape);
                    feat = cursor.NextFeature();
                }
                CommonUtil.ReleaseComObject(cursor);

                ISpatialFilter spatialFilter = new SpatialFilterClass();
                spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelRelation;
                // DE-9IM pattern with F for interior/interior, interior/boundary,
                // boundary/interior and boundary/boundary, so it matches features sharing no point
                // with the union, that is, disjoint from it.
                spatialFilter.SpatialRelDescription = "FF*FF****";
                spatialFilter.Geometry = geoUnion;
                IFeatureCursor cursor1 = hrhcFeatureClass.Search(spatialFilter, false);
                IFeature feature = null;
                while ((feature = cursor1.NextFeature()) != null)
                {
                    int fieldIndex = feature.Fields.FindField(CONST_HRHCLXDM);
                    string strType = (feature.get_Value(fieldIndex)).ToString();
                    // The test is on the ToString form, so an integer field holding 0 matches too,
                    // while a null value, which becomes an empty string, does not.
                    if (strType == "0")
                    {
                        int bsmIndex = feature.Fields.FindField(CONST_BSM);
                        string bsmValue = (feature.get_Value(bsmIndex)).ToString();
                        string desc = string.Format("基本农田划入划出(JBNTHRHC)层标识码为{0}的要素不在规划基本农田调整(GHJBNTTZ)层范围内", bsmValue);
                        CheckError error = new CheckError();
                        // An empty BSM leaves ErrorFeatureBSM at its default, but the description
                        // still embeds the empty value.
                        if (!string.IsNullOrEmpty(bsmValue))
                        {
                            error.ErrorFeatureBSM = bsmValue;
                        }
                        error.ErrorDescription = desc;
                        error.ErrorFeatureOID = feature.OID;
                        error.ErrorOldOID = feature.OID;
                        error.LayerName = (hrhcFeatureClass as IDataset).Name;
                        error.RelatedLayerName = (ghtzFeatureClass as IDataset).Name;
                        error.Rule = this;
                        error.ErrorLocateInfo = GetLoacation(feature);
                        SetErrorExtentKeyValue(ref error, feature);
                        // The error level here is taken from the first class's CheckClass settings
                        // for this feature.
                        ProcessErrorLevel(_hrhcCheckClass, feature, ref error);
                        this.results.Add(error);
                    }
                }

                //外侧判断
                spatialFilter = new SpatialFilterClass();
                // A polygon crossed by the union's boundary line lies partly inside and partly
                // outside the union, a case the disjoint pass above cannot match.
                spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelCrosses;
                // The union's boundary is a polyline and serves as the filter geometry for the
                // crosses test.
                spatialFilter.Geometry = (geoUnion as ITopologicalOperator).Boundary;
                cursor1 = hrhcFeatureClass.Search(spatialFilter, false);

                feature = null;
                while ((feature = cursor1.NextFeature()) != null)
                {
                    int fieldIndex1 = feature.Fields.FindField(CONST_HRHCLXDM);
                    string strType = (feature.get_Value(fieldIndex1)).ToString();
                    if (strType == "0")
                    {
                        int bsmIndex = feature.Fields.FindField(CONST_BSM);
                        string bsmValue = (feature.get_Value(bsmIndex)).ToString();
                        string desc = string.Format("基本农田划入划出(JBNTHRHC)层标识码为{0}的要素不在规划基本农田调整(GHJBNTTZ)层范围内", bsmValue);

                        CheckError error = new CheckError();
                        if (!string.IsNullOrEmpty(bsmValue))
                        {
                            error.ErrorFeatureBSM = bsmValue;
                        }
                        error.ErrorDescription = desc;
                        error.ErrorFeatureOID = feature.OID;
                        error.ErrorOldOID = feature.OID;
                        error.LayerName = (hrhcFeatureClass as IDataset).Name;
                        error.RelatedLayerName = (ghtzFeatureClass as IDataset).Name;
                        error.Rule = this;
                        error.ErrorLocateInfo = GetLoacation(feature);
                        SetErrorExtentKeyValue(ref error, feature);
                        ProcessErrorLevel(_hrhcCheckClass, feature, ref error);
                        this.results.Add(error);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 基本农田划入划出层与规划基本农田调整层做相等检查
        /// </summary>
        private bool CheckSpaceSameEx(IFeatureClass hrhcFeatureClass, IFeatureClass ghtzFeatureClass)
        {
            // Copies TZLXDM '00'/'01' features of the second class into a temporary class, clips
            // the first class by it, and checks every HRHCLXDM '0' feature: a clipped piece with
            // the same BSM must exist and its Shape_Area must differ by no more than the
            // tolerance, otherwise an error is added. Returns false when the copy or clip cannot
            // be opened or any step throws; both temporary classes are deleted at the end and in
            // the catch.
            IFeatureClass tempFeatclass = null;
            IFeatureClass clipFeatclass = null;
            try
            {
                ESRI.ArcGIS.Geoprocessor.Geoprocessor gp = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();
                gp.OverwriteOutput = true;

                IDataset trgDataset = ghtzFeatureClass as IDataset;
                IWorkspace pWorkspace = trgDataset.Workspace;
                string trgfilePath = pWorkspace.PathName;
                // The copy is written into the second class's feature dataset under its name plus
                // _ToFeatures; with OverwriteOutput set, a class already holding that name is
                // replaced.
                string dsname = ghtzFeatureClass.FeatureDataset.Name;
                string pathName = trgfilePath + @"\" + dsname;

                //创建一个临时目标文件类   
                string tempTragetname = trgDataset.Name + "_ToFeatures";
                // Same code filter as CheckSpaceSame, given to the FeatureClassToFeatureClass tool
                // as its where clause so that only those features are copied.
                string definition = string.Format("\"{0}\"='00' or \"{1}\"='01'", CONST_TZLXDM, CONST_TZLXDM);
                FeatureClassToFeatureClass featureClassToShp = new FeatureClassToFeatureClass();
                featureClassToShp.in_features = ghtzFeatureClass;
                featureClassToShp.out_path = pathName;
                featureClassToShp.out_name = tempTragetname;
                featureClassToShp.where_clause = definition;
                gp.Execute(featureClassToShp, null);
                IFeatureWorkspace pFeatWs = pWorkspace as IFeatureWorkspace;
                tempFeatclass = pFeatWs.OpenFeatureClass(tempTragetname);
                if (tempFeatclass == null)
                {
                    base.AddLogMessage("规划调整图层不存在，将跳过此检查项");
                    return false;
                }
                // Tolerance for clip clustering, area cleanup and the area comparison: 0.0001 for
                // shapefile input; for MDB input the later test replaces 0.000001 with 0.001, so
                // every input other than shapefile ends at 0.001.
                double feaTol = 0.001;
                if (ApplicationUtility.CurrentRuntime.CurrentTask.InputType == enumInputType.enumShapeFile)
                {
                    feaTol = 0.0001;
                }
                if (ApplicationUtility.CurrentRuntime.CurrentTask.InputType == enumInputType.enumMdbFile)
                {
                    feaTol = 0.000001;
                }
                if (ApplicationUtility.CurrentRuntime.CurrentTask.InputType == enumInputType.enumMdbFile)
                {
                    feaTol = 0.001;
                }
                //对质检图层与规划图层作裁剪操作
                clipFeatclass = GetClipFeatClass(hrhcFeatureClass, tempFeatclass, "", feaTol);
                // GetClipFeatClass logs and returns null on any exception; the empty name argument
                // makes it use the first class's name plus _Clip.
                if (clipFeatclass == null)
                {
                    base.AddLogMessage("划入划出图层有自相交错误");
                    return false;
                }
                // The inherited DisAreaFeatures is applied to the clipped class with the same
                // tolerance before any area is read from it.
                base.DisAreaFeatures(clipFeatclass, feaTol);

                IFeature feature = null;
                IFeatureCursor cursor = hrhcFeatureClass.Search(null, false);
                int curValue = 0;
                ProgressEventArgs pProgressEventArg = new ProgressEventArgs();
                pProgressEventArg.CurrentValue = curValue;
                // Progress counts every feature of the first class, not only HRHCLXDM '0' ones, so
                // each pass of the loop advances it by one.
                pProgressEventArg.Count = hrhcFeatureClass.FeatureCount(null);
                base.InvokeProgress(pProgressEventArg);
                while ((feature = cursor.NextFeature()) != null)
                {
                    int fieldIndex = feature.Fields.FindField(CONST_HRHCLXDM);
                    string strType = (feature.get_Value(fieldIndex)).ToString();
                    //质检调整类型为保留和调入地块
                    if (strType == "0")
                    {
                        string bsmValue = (feature.get_Value(feature.Fields.FindField(CONST_BSM))).ToString();
                        IQueryFilter spatialFilter = new QueryFilterClass();
                        // BSM is embedded without quotes, so the lookup is a numeric comparison
                        // against the clipped class's BSM.
                        spatialFilter.WhereClause = string.Format("\"BSM\"={0}", bsmValue);

                        // desc stays empty when the feature passes; both failure cases below set
                        // the same message text.
                        string desc = "";
                        //如果调整层中找不到这个地块，报错*
                        if (clipFeatclass.FeatureCount(spatialFilter) == 0)
                        {
                            desc = string.Format("基本农田划入划出(JBNTHRHC)层标识码为{0}的要素不在保留和调入的规划基本农田调整(GHJBNTTZ)范围内", bsmValue);
                        }
                        else
                        {
                            IFeature feature1 = null;
                            IFeatureCursor cursor1 = clipFeatclass.Search(spatialFilter, false);
                            feature1 = cursor1.NextFeature();
                            //判断面积是否相等
                            double targetArea = 0;
                            // Only the first clipped row with this BSM is compared, and a value
                            // that fails to parse stays 0. Example: 250.0 on the feature against
                            // 249.5 on its clipped piece differs by 0.5, above a 0.001 tolerance,
                            // so the feature is reported because part of it fell outside the
                            // copied features.
                            double sourceArea = 0;
                            double.TryParse((feature.get_Value(feature.Fields.FindField("Shape_Area"))).ToString(), out targetArea);
                            double.TryParse((feature1.get_Value(feature1.Fields.FindField("Shape_Area"))).ToString(), out sourceArea);
                            if (Math.Abs(targetArea - sourceArea) > feaTol)
                            {
                                desc = string.Format("基本农田划入划出(JBNTHRHC)层标识码为{0}的要素不在保留和调入的规划基本农田调整(GHJBNTTZ)范围内", bsmValue);
                            }
                            CommonUtil.ReleaseComObject(cursor1);
                        }
                        if (!string.IsNullOrEmpty(desc))
                        {
                            CheckError error = new CheckError();
                            error.Rule = this;
                            error.ErrorFeatureBSM = bsmValue;
                            error.ErrorOldOID = feature.OID;
                            error.ErrorFeatureOID = feature.OID;
                            error.FieldName = CONST_BSM;
                            error.ErrorDescription = desc;
                            error.LayerName = (hrhcFeatureClass as IDataset).Name;
                            error.RelatedLayerName = (ghtzFeatureClass as IDataset).Name;
                            error.ErrorLocateInfo = GetLoacation(feature);
                            SetErrorExtentKeyValue(ref error, feature);
                            // Unlike CheckSpaceSame, the error level here comes from the second
                            // class's CheckClass.
                            ProcessErrorLevel(_ghtzCheckClass, feature, ref error);
                            this.results.Add(error);
                        }
                    }
                    curValue++;
                    pProgressEventArg.CurrentValue = curValue;
                    base.InvokeProgress(pProgressEventArg);
                }
                CommonUtil.ReleaseComObject(cursor);

                //删除临时要素类
                IDataset dataOrigal = tempFeatclass as IDataset;
                // A temporary class is removed only when CanDelete allows it; otherwise it stays
                // in the workspace.
                if (dataOrigal.CanDelete())
                {
                    dataOrigal.Delete();
                }
                IDataset dataClip = clipFeatclass as IDataset;
                if (dataClip.CanDelete())
                {
                    dataClip.Delete();
                }

            }
            catch (System.Exception ex)
            {
                //删除临时要素类
                if (tempFeatclass != null && (tempFeatclass as IDataset).CanDelete())
                {
                    (tempFeatclass as IDataset).Delete();
                }
                if (clipFeatclass != null && (clipFeatclass as IDataset).CanDelete())
                {
                    (clipFeatclass as IDataset).Delete();
                }

                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 相交地块共用检查方法,相交图斑有共用要素必须相等
        /// </summary>
        private void CheckIntersectValidEx(IFeatureClass hrhcFeatureClass, IFeatureClass ghtzFeatureClass, IFeatureClass villageFeatureClass)
        {
            // The tolerance by input type differs from the other methods. MDB uses 0.01. The task's
            // input types have no file geodatabase, so the geodatabase test also reads enumMdbFile
            // and the MDB line after it decides.
            double feaTol = 0.001;
            if (ApplicationUtility.CurrentRuntime.CurrentTask.InputType == enumInputType.enumShapeFile)
            {
                feaTol = 0.0001;
            }
            if (ApplicationUtility.CurrentRuntime.CurrentTask.InputType == enumInputType.enumMdbFile)
            {
                feaTol = 0.0001;
            }
            if (ApplicationUtility.CurrentRuntime.CurrentTask.InputType == enumInputType.enumMdbFile)
            {
                feaTol = 0.01;
            }

            // For each nine-character XZQDM prefix, compares the TZLXDM '00'/'01' area inside
            // those villages with the part also covered by HRHCLXDM '0' features, and adds an
            // error below 90 percent. The three output names are fixed, and the intersect helper
            // overwrites any existing classes of these names.
            string targetName = "hrhcAndGhtz";
            string sourceName = "vigAndGhtz";
            string targetName2 = "vigAndHrhcGhtz";
            
            //求相交图层，保留属性字段
            IFeatureClass intersectfeaW = null;
            IFeatureClass sourceIntersefeaW = null;
            IFeatureClass targetIntersefeaW = null;
            try
            {
                // Intersect of the first and second classes, written next to the first class; with
                // join_attributes ALL, each piece carries HRHCLXDM, BSM and TZLXDM side by side.
                intersectfeaW = GetIntersectFeatClass(hrhcFeatureClass, ghtzFeatureClass, targetName, feaTol);

                // Village polygons cut by the second class: each piece carries XZQDM and TZLXDM
                // and supplies the denominator for its region.
                sourceIntersefeaW = GetIntersectFeatClass(villageFeatureClass, ghtzFeatureClass, sourceName, feaTol);

                // Villages intersected with the first result, so each piece holds XZQDM, TZLXDM
                // and HRHCLXDM for the numerator; a failed intersect returns null, and the first
                // Search on it throws into the catch below.
                targetIntersefeaW = GetIntersectFeatClass(villageFeatureClass, intersectfeaW, targetName2, feaTol);

                IFeature villageFeature = null;
                IFeatureCursor villageFeatureCursor = villageFeatureClass.Search(null, false);
                // Prefixes already handled: villages sharing a prefix are covered by one LIKE
                // query, so later ones are skipped.
                List<string> xzqdmList = new List<string>();
                while ((villageFeature = villageFeatureCursor.NextFeature()) != null)
                {
                    double xzqGhgtzArea = 0;
                    double xzqHrHcHaveArea = 0;
                    double curRatio = 0;
                    string xzqdmValue = (villageFeature.get_Value(villageFeature.Fields.FindField(CONST_XZQDM))).ToString();
                    // Execute has rejected XZQDM values shorter than nine characters before this
                    // runs, so the cut does not throw here; a code such as 123456789012 becomes
                    // 123456789.
                    xzqdmValue = xzqdmValue.Substring(0, 9);
                    if (xzqdmList.Contains(xzqdmValue))
                    {
                        //村级行政区中有重复记录
                        continue;
                    }
                    else
                    {
                        xzqdmList.Add(xzqdmValue);
                        // Single quotes are doubled so the prefix stays a valid SQL string literal
                        // inside the LIKE pattern.
                        string xzqdmFilterValue = xzqdmValue.Replace("'", "''");

                        //求这个行政区区域内规划调整图层保留和新增地块面积
                        IQueryFilter spatialFilter = new QueryFilterClass();
                        // The parentheses keep the OR of the two TZLXDM codes apart from the XZQDM
                        // condition; without them AND binds first, and every '00' piece in any
                        // region would match.
                        spatialFilter.WhereClause = string.Format("(\"{0}\"='00' or \"{1}\"='01') and \"XZQDM\" like '{2}%'", CONST_TZLXDM, CONST_TZLXDM, xzqdmFilterValue);
                        IFeatureCursor tempCursor1 = sourceIntersefeaW.Search(spatialFilter, false);
                        IDataStatistics dataStatistics = new DataStatisticsClass();
                        // The field name is taken from the second class's AreaField and looked up
                        // on the intersect output.
                        dataStatistics.Field = ghtzFeatureClass.AreaField.Name;
                        dataStatistics.Cursor = tempCursor1 as ICursor;
                        IStatisticsResults results1 = dataStatistics.Statistics;
                        xzqGhgtzArea = results1.Sum;


                        //求这个行政区区域内基本农田划入划出图层是保留地块面积（和行政区图斑相交的部分）
                        IQueryFilter spatialFilter1 = new QueryFilterClass();
                        // {0} appears twice in this format, so one argument fills both TZLXDM
                        // slots; HRHCLXDM '0' limits the overlap to those features.
                        spatialFilter1.WhereClause = string.Format("(\"{0}\"='00' or \"{0}\"='01') and \"{1}\"='0' and \"XZQDM\" like '{2}%'", CONST_TZLXDM, CONST_HRHCLXDM, xzqdmFilterValue);
                        IFeatureCursor tempCursor = targetIntersefeaW.Search(spatialFilter1, false);
                        IDataStatistics dataStatistics2 = new DataStatisticsClass();
                        dataStatistics2.Field = targetIntersefeaW.AreaField.Name;
                        dataStatistics2.Cursor = tempCursor as ICursor;
                        IStatisticsResults results2 = dataStatistics2.Statistics;
                        xzqHrHcHaveArea = results2.Sum;
                        // Both sums are rounded to four decimals before the ratio, so the test and
                        // the message use the same numbers.
                        xzqHrHcHaveArea = Math.Round(xzqHrHcHaveArea, 4);

                        xzqGhgtzArea = Math.Round(xzqGhgtzArea, 4);
                        // A region with no TZLXDM '00'/'01' area gets a ratio of 100, so it is
                        // never flagged and no division by zero happens.
                        if (xzqGhgtzArea != 0)
                        {
                            // Example: overlap 850.5 over a base of 1000 gives 850.5 / 1000 * 100
                            // = 85.05, below 90, so an error is added; 900 over 1000 gives exactly
                            // 90 and passes.
                            curRatio = Math.Round(xzqHrHcHaveArea / xzqGhgtzArea * 100, 4);
                        }
                        else
                        {
                            curRatio = 100;
                        }
                        if (curRatio < 90)
                        {
                            string description = string.Format("行政区代码为{0}的乡中，基本农田划入划出(JBNTHRHC)与规划基本农田调整(GHJBNTTZ)重叠面积为{1}，规划基本农田调整(GHJNTTTZ)图层的保留和调入地块面积为{2}，两者比例为{3}%，小于90%", xzqdmValue, xzqHrHcHaveArea, xzqGhgtzArea,curRatio.ToString("0.0000"));
                            // Region-level error: only the description and layer names are set,
                            // with no feature OID, BSM or location.
                            CheckError error = new CheckError();
                            error.ErrorDescription = description;
                            error.LayerName = (villageFeatureClass as IDataset).Name;
                            error.RelatedLayerName = (hrhcFeatureClass as IDataset).Name;
                            error.Rule = this;
                            this.results.Add(error);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                // Rethrown so that Execute's catch logs its own message and clears topology; the
                // finally block below still runs first.
                throw;
            }
            finally
            {
                // Each temporary class is deleted if it was created and CanDelete allows it,
                // whether the loop finished or threw.
                if (intersectfeaW != null && (intersectfeaW as IDataset).CanDelete())
                {
                    (intersectfeaW as IDataset).Delete();
                }
                if (sourceIntersefeaW != null && (sourceIntersefeaW as IDataset).CanDelete())
                {
                    (sourceIntersefeaW as IDataset).Delete();
                }
                if (targetIntersefeaW != null && (targetIntersefeaW as IDataset).CanDelete())
                {
                    (targetIntersefeaW as IDataset).Delete();
                }
            }
        }

        /// <summary>
        /// 相交地块共用检查方法,相交图斑有共用要素必须相等
        /// </summary>
        /// <param name="hrhcFeatureClass">基本农田划入划出图层</param>
        /// <param name="ghtzFeatureClass">规划基本农田调整图层</param>
        /// <param name="villageFeatureClass">村级行政区图层</param>
        private void CheckIntersectValid(IFeatureClass hrhcFeatureClass, IFeatureClass ghtzFeatureClass, IFeatureClass villageFeatureClass)
        {
            // Per-region area comparison built another way: it intersects the first and second
            // classes directly, sums per village with spatial filters, accumulates per-prefix
            // totals in a DataTable, then applies the same 90 percent test. Exceptions are logged
            // and swallowed, and the intersect class is deleted only when the method reaches its
            // end without throwing.
            try
            {
                // Same tolerance pattern as CheckSpaceSameEx: 0.0001 for shapefile input and 0.001
                // otherwise, since the second MDB test overrides 0.000001.
                double feaTol = 0.001;
                if (ApplicationUtility.CurrentRuntime.CurrentTask.InputType == enumInputType.enumShapeFile)
                {
                    feaTol = 0.0001;
                }
                if (ApplicationUtility.CurrentRuntime.CurrentTask.InputType == enumInputType.enumMdbFile)
                {
                    feaTol = 0.000001;
                }
                if (ApplicationUtility.CurrentRuntime.CurrentTask.InputType == enumInputType.enumMdbFile)
                {
                    feaTol = 0.001;
                }

                ESRI.ArcGIS.Geoprocessor.Geoprocessor gp = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();
                gp.OverwriteOutput = true;
                IDataset trgDataset = hrhcFeatureClass as IDataset;
                IDataset srcDataset = ghtzFeatureClass as IDataset;
                IWorkspace pWorkspace = trgDataset.Workspace;
                string trgfilePath = pWorkspace.PathName;
                // Both input paths and the output path are built from the second class's feature
                // dataset name, so the first class is addressed inside that same dataset.
                string targetPath = System.IO.Path.Combine(trgfilePath, ghtzFeatureClass.FeatureDataset.Name + @"\" + trgDataset.Name);
                string srcPath = System.IO.Path.Combine(trgfilePath, ghtzFeatureClass.FeatureDataset.Name + @"\" + srcDataset.Name);
                string tempInterName = srcDataset.Name + "_Intersect";
                string pathName = System.IO.Path.Combine(trgfilePath, ghtzFeatureClass.FeatureDataset.Name + @"\" + tempInterName);

                //求质检图层与规划图件图层相交部分的要素
                ESRI.ArcGIS.AnalysisTools.Intersect intersect = new ESRI.ArcGIS.AnalysisTools.Intersect();
                intersect.in_features = targetPath + ";" + srcPath;
                intersect.out_feature_class = pathName;
                intersect.join_attributes = "ALL";
                intersect.output_type = "INPUT";
                intersect.cluster_tolerance = feaTol;
                gp.Execute(intersect, null);

                IFeatureWorkspace pFeatWs = pWorkspace as IFeatureWorkspace;
                // Reopened by its bare name from the first class's workspace; a null result ends
                // the method before any statistics.
                IFeatureClass intersectFeatClass = pFeatWs.OpenFeatureClass(tempInterName);
                if (intersectFeatClass == null)
                {
                    return;
                }
                base.DisAreaFeatures(intersectFeatClass, feaTol);

                //按行政区代码汇总规划面积和重叠面积
                DataTable areaTable = new DataTable();
                // Columns are typed string, so the sums are stored as text and parsed back both
                // when accumulating and when testing.
                areaTable.Columns.Add("RegionCode", typeof(string));
                areaTable.Columns.Add("GHMJ", typeof(string));
                areaTable.Columns.Add("CDMJ", typeof(string));

                IFeature villageFeature = null;
                IFeatureCursor villageFeatureCursor = villageFeatureClass.Search(null, false);
                while ((villageFeature = villageFeatureCursor.NextFeature()) != null)
                {
                    double ghtzArea = 0;
                    double hrhcArea = 0;
                    string xzqdmValue = (villageFeature.get_Value(villageFeature.Fields.FindField(CONST_XZQDM))).ToString();
                    xzqdmValue = xzqdmValue.Substring(0, 9);

                    //求这个行政区范围内规划调整图层保留和新增地块面积
                    ISpatialFilter spatialFilter = new SpatialFilterClass();
                    // Contains with the village shape as query geometry selects only features
                    // lying wholly inside that village; a feature straddling a village boundary is
                    // counted for neither village.
                    spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains;
                    spatialFilter.Geometry = villageFeature.Shape;
                    spatialFilter.GeometryField = villageFeatureClass.ShapeFieldName;
                    // Without parentheses the two codes are ORed as the whole attribute condition,
                    // and the filter applies the spatial relation alongside it.
                    spatialFilter.WhereClause = string.Format("\"{0}\"='00' or \"{1}\"='01'", CONST_TZLXDM, CONST_TZLXDM);
                    IFeatureCursor ghtzCursor = ghtzFeatureClass.Search(spatialFilter, false);
                    IDataStatistics dataStatistics = new DataStatisticsClass();
                    dataStatistics.Field = ghtzFeatureClass.AreaField.Name;
                    dataStatistics.Cursor = ghtzCursor as ICursor;
                    IStatisticsResults statisticsResults = dataStatistics.Statistics;
                    ghtzArea = statisticsResults.Sum;

                    //求这个行政区范围内相交图层中保留地块面积
                    spatialFilter.WhereClause = string.Format("(\"{0}\"='00' or \"{0}\"='01') and \"{1}\"='0'", CONST_TZLXDM, CONST_HRHCLXDM);
                    // The filter keeps its geometry and relation; only the where clause changes,
                    // adding HRHCLXDM '0' for the intersect output.
                    IFeatureCursor intersectCursor = intersectFeatClass.Search(spatialFilter, false);
                    dataStatistics = new DataStatisticsClass();
                    dataStatistics.Field = intersectFeatClass.AreaField.Name;
                    dataStatistics.Cursor = intersectCursor as ICursor;
                    statisticsResults = dataStatistics.Statistics;
                    hrhcArea = statisticsResults.Sum;

                    int rowIndex = -1;
                    // Linear search for a row with the same prefix, so villages sharing a prefix
                    // add to one row instead of each getting their own.
                    for (int i = 0; i < areaTable.Rows.Count; i++)
                    {
                        if (areaTable.Rows[i]["RegionCode"].ToString() == xzqdmValue)
                        {
                            rowIndex = i;
                            break;
                        }
                    }
                    if (rowIndex == -1)
                    {
                        DataRow row = areaTable.NewRow();
                        row["RegionCode"] = xzqdmValue;
                        row["GHMJ"] = ghtzArea;
                        row["CDMJ"] = hrhcArea;
                        areaTable.Rows.Add(row);
                    }
                    else
                    {
                        // Accumulation example: a row holding 400 in GHMJ plus a village sum of
                        // 250 becomes 650.
                        areaTable.Rows[rowIndex]["GHMJ"] = ghtzArea + double.Parse(areaTable.Rows[rowIndex]["GHMJ"].ToString());
                        areaTable.Rows[rowIndex]["CDMJ"] = hrhcArea + double.Parse(areaTable.Rows[rowIndex]["CDMJ"].ToString());
                    }
                }

                for (int i = 0; i < areaTable.Rows.Count; i++)
                {
                    double xzqGhgtzArea = 0;
                    double xzqHrHcHaveArea = 0;
                    double.TryParse(areaTable.Rows[i]["GHMJ"].ToString(), out xzqGhgtzArea);
                    double.TryParse(areaTable.Rows[i]["CDMJ"].ToString(), out xzqHrHcHaveArea);
                    xzqHrHcHaveArea = Math.Round(xzqHrHcHaveArea, 4);
                    xzqGhgtzArea = Math.Round(xzqGhgtzArea, 4);
                    // When GHMJ is 0 the division yields NaN (0/0) or positive infinity, and
                    // neither compares below 90, so such a region is not reported, matching the
                    // default of 100 in CheckIntersectValidEx.
                    double curRatio = Math.Round(xzqHrHcHaveArea / xzqGhgtzArea * 100, 4);
                    if (curRatio < 90)
                    {
                        string description = string.Format("行政区代码为{0}的乡中，基本农田划入划出(JBNTHRHC)与规划基本农田调整(GHJBNTTZ)重叠面积为{1}，规划基本农田调整(GHJNTTTZ)图层的保留和调入地块面积为{2}，两者比例为{3}%，小于90%", areaTable.Rows[i]["RegionCode"].ToString(), xzqHrHcHaveArea, xzqGhgtzArea, curRatio.ToString("0.0000"));
                        CheckError error = new CheckError();
                        error.ErrorDescription = description;
                        error.LayerName = (villageFeatureClass as IDataset).Name;
                        error.RelatedLayerName = (hrhcFeatureClass as IDataset).Name;
                        error.Rule = this;
                        this.results.Add(error);
                    }
                }

                //删除临时要素类
                IDataset intersectData = intersectFeatClass as IDataset;
                if (intersectData.CanDelete())
                {
                    intersectData.Delete();
                }
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 相交方法
        /// </summary>
        protected IFeatureClass GetIntersectFeatClass(IFeatureClass srcFeatClass, IFeatureClass trgFeatClass, string name, double tolerance)
        {
            // Runs the Intersect tool on two classes and returns the output opened from the first
            // class's workspace, or null after logging if any step throws, a null input included.
            IFeatureClass resFeaClass = null;
            try
            {
                ESRI.ArcGIS.Geoprocessor.Geoprocessor gp = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();
                // Overwriting lets the fixed output names used by CheckIntersectValidEx be reused
                // run after run.
                gp.OverwriteOutput = true;

                IDataset trgDataset = srcFeatClass as IDataset;
                IDataset srcDataset = trgFeatClass as IDataset;
                IWorkspace pWorkspace = trgDataset.Workspace;
                string trgfilePath = pWorkspace.PathName;
                // Paths rather than objects go to the tool, joined by a semicolon with the first
                // class first; shapefile classes get a .shp suffix from GetFeatureClassPath.
                string srcFclassName = GetFeatureClassPath(srcFeatClass);
                string trgFclassName = GetFeatureClassPath(trgFeatClass);
                // An empty name falls back to "<second class name>_Intersect". The output goes
                // into the first class's feature dataset, or its workspace when it has none, and
                // is reopened by its bare name.
                string tempInterName = name;
                if (string.IsNullOrEmpty(name))
                {
                    tempInterName = srcDataset.Name + "_Intersect";
                }
                string pathName = System.IO.Path.Combine(GetContainerPath(srcFeatClass), tempInterName);

                //求质检图层与规划图件图层相交部分的要素
                ESRI.ArcGIS.AnalysisTools.Intersect intersect = new ESRI.ArcGIS.AnalysisTools.Intersect();
                intersect.in_features = srcFclassName + ";" + trgFclassName;
                intersect.out_feature_class = pathName;
                // ALL keeps every attribute of both inputs on each output piece, which the
                // callers' where clauses on XZQDM, TZLXDM and HRHCLXDM depend on.
                intersect.join_attributes = "ALL";
                // INPUT gives output of the lowest input dimension, so two polygon inputs yield
                // polygons, whose area the callers sum.
                intersect.output_type = "INPUT";
                intersect.cluster_tolerance = tolerance;
                gp.Execute(intersect, null);

                // The output was written into the first class's container, so reopening it by bare
                // name from that workspace finds it.
                resFeaClass = (pWorkspace as IFeatureWorkspace).OpenFeatureClass(tempInterName);
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }

            return resFeaClass;
        }

        /// <summary>
        /// Returns the workspace path, with the feature dataset name appended when the class sits
        /// in one, e.g. &lt;workspace&gt;\DS for a class in dataset DS; it serves both tool input
        /// paths and output locations.
        /// </summary>
        private static string GetContainerPath(IFeatureClass featClass)
        {
            string path = (featClass as IDataset).Workspace.PathName;
            if (featClass.FeatureDataset != null)
            {
                path = System.IO.Path.Combine(path, featClass.FeatureDataset.Name);
            }
            return path;
        }

        private static string GetFeatureClassPath(IFeatureClass featClass)
        {
            IDataset dataset = featClass as IDataset;
            string path = System.IO.Path.Combine(GetContainerPath(featClass), dataset.Name);
            // Folder workspaces hold shapefiles, so the tool needs the file name, e.g.
            // <folder>\A.shp for class A; geodatabase classes keep the bare name.
            if (dataset.Workspace.Type == esriWorkspaceType.esriFileSystemWorkspace)
            {
                path += ".shp";
            }
            return path;
        }

        /// <summary>
        /// 将输入图层与裁剪图层进行裁剪运算
        /// </summary>
        protected IFeatureClass GetClipFeatClass(IFeatureClass srcFeatClass, IFeatureClass trgFeatClass, string name, double tolreance)
        {
            // Clips the first class by the second into a class named by name, or the first class's
            // name plus _Clip when name is empty, inside the first class's container. The output
            // is reopened by bare name from that workspace; null is returned after logging on any
            // exception.
            IFeatureClass clippedFeatClass = null;
            try
            {
                ESRI.ArcGIS.Geoprocessor.Geoprocessor gp = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();
                gp.OverwriteOutput = true;

                IDataset srcDataset = srcFeatClass as IDataset;

                string tempInterName = srcDataset.Name + "_Clip";
                if (!string.IsNullOrEmpty(name))
                {
                    tempInterName = name;
                }

                String filePath = srcDataset.Workspace.PathName;
                if (srcFeatClass.FeatureDataset != null)
                {
                    filePath = System.IO.Path.Combine(filePath, srcFeatClass.FeatureDataset.Name);
                }
                String outfile = filePath + "\\" + tempInterName;

                //求质检图层与规划图件图层相交部分的要素

                ESRI.ArcGIS.AnalysisTools.Clip clip = new ESRI.ArcGIS.AnalysisTools.Clip();
                clip.in_features = srcFeatClass;
                // Unlike GetIntersectFeatClass, the feature class objects are passed straight to
                // the tool rather than paths.
                clip.clip_features = trgFeatClass;
                // The cluster tolerance is the one the caller chose for its input type.
                clip.cluster_tolerance = tolreance;
                clip.out_feature_class = outfile;
                gp.Execute(clip, null);

                clippedFeatClass = (srcDataset.Workspace as IFeatureWorkspace).OpenFeatureClass(tempInterName);

                return clippedFeatClass;
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
        }
        #endregion
    }
}
