/*
 * Checks that each layer set up for this rule has a spatial reference built on the expected
 * spheroid, and records one layer-level error for each layer that fails. Execute first drops
 * configured classes whose source feature class cannot be opened. For each remaining layer it
 * reads the spatial reference, reduces a projected system to its geographic system, and compares
 * the spheroid's semi-axes after truncating them to integers. Errors go into the shared results
 * list, which Execute resets at its start, and progress is reported once for each layer examined.
 * A second path, IsSpatialReferenceEqual and its check helpers, compares datum, false offsets,
 * central meridian and scale factor against a VectorSpatialReference within a fixed absolute
 * tolerance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;


using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility.Data;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
     /// <summary>
    /// 平面坐标系统检查
    /// </summary>
    [Serializable]
    public class PlaneCoordinateSystemCheck : VectorMathBaseRuleBase
    {
        /// <summary>
        /// 空间参考信息
        /// </summary>
        [NonSerialized]
        protected VectorSpatialReference layerMathBase;

        /// <summary>
        /// 构造函数默认赋值
        /// </summary>
        public PlaneCoordinateSystemCheck()
        {
            // These four values identify the rule and label it in lists and help; the alias and
            // help text name the coordinate system that the axis comparison in Execute tests for.
            this.name = "PlaneCoordinateSystemCheck";
            this.category = "空间数据基本检查";
            this.aliasName = "平面坐标系统是否采用“1980西安坐标系”";
            this.helpString = "平面坐标系统是否采用“1980西安坐标系”";
        }

        #region 属性
        /// <summary>
        /// 获取和设置图层的空间参考
        /// </summary>
        [Category("参数")]
        [DisplayName("空间参考")]
        [Description("图层的空间参考")]
        protected VectorSpatialReference LayerMathBase
        {
            // The backing field is not serialized, so after the rule is deserialized this returns
            // null until it is assigned again.
            get { return layerMathBase; }
            set { layerMathBase = value; }
        }
         /// <summary>
        /// 是否检测空间参考未知，默认值为False
        /// </summary>
        private bool _hasCheckUnknown = false;

        /// <summary>
        /// 是否检测空间参考未知
        /// </summary>
        [Category("参数")]
        [Description("空间参考未知是否检查,True参与检查False不参与检查")]
        [DisplayName("空间参考未知是否检查")]
        public bool HasCheckUnknown
        {
            // When false, which is the default, a reference named Unknown is not reported for that
            // reason alone in Execute and is treated like any other non-null reference.
            get { return _hasCheckUnknown; }
            set { _hasCheckUnknown = value; }
        }
        /// <summary>
        /// 属性RegionCode
        /// </summary>
        protected string RegionCode
        {
            get
            {
                // Returns an empty string unless the current task's name has at least six
                // characters; only then is the code derived from the name by CommonUtil. A null
                // CurrentRuntime or CurrentTask makes this getter throw.
                string regionCode = string.Empty;
                if (ApplicationUtility.CurrentRuntime.CurrentTask.Name.Length >= 6)
                {
                    regionCode = CommonUtil.Get_XJ_XZQDM_From_FloderName(ApplicationUtility.CurrentRuntime.CurrentTask.Name);
                }
                return regionCode;
            }
        }
        #endregion
        /// <summary>
        /// 检测参数
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Adds no checks of its own, so validity is whatever the base rule decides.
            if (!base.CheckParaValid())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行检测，检测图层的平面坐标系统
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                // Results are reset on every run so that a repeated Execute does not keep errors
                // from an earlier pass.
                if (this.results == null)
                {
                    results = new List<CheckError>();
                }
                else
                {
                    results.Clear();
                }
                int totalCount = 0;
                int index = 0;
                // Progress Count and TotalCount come from every configured class, including those
                // the next loop discards.
                totalCount = this.checkFCs.CheckClassList.Count;

                index = 0;
                ProgressEventArgs progressArgs = new ProgressEventArgs();
                progressArgs.Count = totalCount;
                this.TotalCount = totalCount;
                //将数据库中不存在的图层剔除
                List<CheckClass> lstClass = new List<CheckClass>();
                IFeatureClass fc;
                // Only classes whose source feature class can be opened are kept; the others are
                // dropped without an error record.
                foreach (CheckClass checkClass in this.checkFCs.CheckClassList)
                {
                    fc = checkClass.GetSrcFeatureClassFromOriginalData();
                    if (fc != null)
                    {
                        lstClass.Add(checkClass);
                    }
                }
                if (lstClass.Count == 0)
                {
                    // With no layer that can be opened, the run fails and leaves results empty.
                    return false;
                }
                //对CheckFCData中的每一个CheckClass
                foreach (CheckClass checkClass in lstClass)
                {
                    index++;
                    string errorDes = string.Empty;


                    // The feature class is fetched again for each kept class and cast to
                    // IGeoDataset to reach its spatial reference.
                    fc = checkClass.GetSrcFeatureClassFromOriginalData();
                    IGeoDataset inGeoDataSet = fc as IGeoDataset;
                    ISpatialReference sprf = inGeoDataSet.SpatialReference;
                    // A missing reference, or, when HasCheckUnknown is on, one named "Unknown" in
                    // any letter case, is a layer-level error. OID -1 marks that no single feature is involved.
                    if (sprf == null || (_hasCheckUnknown && sprf.Name.ToUpper() == "Unknown".ToUpper()))
                    {
                        errorDes = string.Format("{0}({1})图层空间参考信息为空", checkClass.AliasName, checkClass.Name);
                        CheckError errorAnother = new CheckError();
                        errorAnother.Rule = this;
                        errorAnother.Tag = fc;
                        errorAnother.LayerName = checkClass.Name;
                        errorAnother.ErrorOldOID = -1;
                        errorAnother.ErrorFeatureOID = -1;
                        errorAnother.ErrorDescription = errorDes;
                        ProcessErrorLevel(enumFeatureLevel.VIP);
                        results.Add(errorAnother);
                    }
                    else
                    {
                        // A projected reference is reduced to its underlying geographic system; a
                        // reference that is neither projected nor geographic leaves sour null and
                        // produces no error.
                        IGeographicCoordinateSystem sour = null;
                        IProjectedCoordinateSystem iPC = sprf as IProjectedCoordinateSystem;
                        if (iPC != null)
                        {
                            sour = iPC.GeographicCoordinateSystem;
                        }
                        else
                        {
                            sour = sprf as IGeographicCoordinateSystem;
                        }
                        if (sour != null)
                        {
                            // The axes are truncated, not rounded, before an exact comparison:
                            // 6356755.9 becomes 6356755 and passes, while 6378137.0 becomes
                            // 6378137 and fails the major-axis test. A difference in either axis
                            // reports the layer.
                            int semiMajorAxis = (int)sour.Datum.Spheroid.SemiMajorAxis;
                            int semiMinorAxis = (int)sour.Datum.Spheroid.SemiMinorAxis;
                            if (semiMajorAxis != 6378140 || semiMinorAxis != 6356755)
                            {
                                errorDes = string.Format("{0}({1})图层的平面坐标系统不是“1980西安坐标系”", checkClass.AliasName, checkClass.Name);
                                CheckError error = new CheckError();
                                error.Rule = this;
                                error.Tag = fc;
                                error.LayerName = checkClass.Name;
                                error.ErrorOldOID = -1;
                                error.ErrorFeatureOID = -1;
                                error.ErrorDescription = errorDes;
                                ProcessErrorLevel(enumFeatureLevel.VIP);
                                results.Add(error);
                            }
                        }
                    }
                    // - 通知进度
                    progressArgs.CurrentValue = index;
                    // Progress is raised after each layer is examined, whether or not an error was
                    // recorded, and CurrentValue counts only the kept layers.
                    progressArgs.Message = "正在检查" + checkClass.Name;
                    InvokeProgress(progressArgs);
                }
              
            }
            catch (Exception error)
            {
                // Any exception ends the run with false after its message is logged, including the
                // one thrown for a feature class that does not expose IGeoDataset. Errors already
                // added stay in results.
                AddLogMessage(error.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 进行图层的平面坐标系统检测
        /// </summary>
        /// <param name="SourceSpatialRef"></param>
        /// <param name="LayerMathBase"></param>
        /// <param name="errorDes"></param>
        /// <returns></returns>
        private bool IsSpatialReferenceEqual(ISpatialReference SourceSpatialRef, VectorSpatialReference LayerMathBase, ref string errorDes)
        {
            // The name test here is case-sensitive and uses the non-short-circuit &. An exact
            // "Unknown" returns false only while HasCheckUnknown is off.
            if (SourceSpatialRef.Name == "Unknown" & !_hasCheckUnknown)
            {
                errorDes = "未设置空间参考";
                return false;
            }
            else if (SourceSpatialRef is IGeographicCoordinateSystem)
            {
                IGeographicCoordinateSystem geogSys = (SourceSpatialRef as IGeographicCoordinateSystem);
                IDatum datum = geogSys.Datum;
                // A geographic system is judged only on its spheroid, through checkDatum.
                return this.checkDatum(datum, LayerMathBase.DatumRef, ref errorDes);

            }
            else if (SourceSpatialRef is IProjectedCoordinateSystem)
            {
                IProjectedCoordinateSystem pProj = (SourceSpatialRef as IProjectedCoordinateSystem);
                IDatum datum = pProj.GeographicCoordinateSystem.Datum;
                // Projected systems are compared in a fixed order: spheroid, false easting, false
                // northing, central meridian, then scale factor. The first mismatch sets errorDes
                // and stops the comparison.
                if (!this.checkDatum(datum, LayerMathBase.DatumRef, ref errorDes))
                {
                    return false;
                }
                if (!this.checkFalseEasting(pProj.FalseEasting, LayerMathBase.FalseEasting))
                {
                    errorDes = "东偏不同";
                    return false;
                }
                if (!this.checkFalseNorthing(pProj.FalseNorthing, LayerMathBase.FalseNorthing))
                {
                    errorDes = "北偏不同";
                    return false;
                }
                // get_CentralMeridian is called with true for its inDegrees argument, so the
                // reference central meridian must also be in degrees.
                if (!this.checkFalseCentralMeridian(pProj.get_CentralMeridian(true), LayerMathBase.CentralMeridian))
                {
                    errorDes = "中央子午线不同";
                    return false;
                }
                // A reference scale factor of -1 means the scale factor is not compared.
                if (LayerMathBase.ScaleFactor != -1)
                {
                    if (!this.checkScaleFactor(pProj.ScaleFactor, LayerMathBase.ScaleFactor))
                    {
                        errorDes = "比例因子不同";
                        return false;
                    }
                }
                return true;
            }
            else
            {
                // Any other kind of reference fails without setting errorDes, so the caller still
                // sees whatever text the variable held before the call.
                return false;
            }
        }

        /// <summary>
        /// 检验比例因子
        /// </summary>
        /// <param name="layerScaleFactor"></param>
        /// <param name="referenceScaleFactor"></param>
        /// <returns></returns>
        private bool checkScaleFactor(double layerScaleFactor, double referenceScaleFactor)
        {
            // Like the easting, northing and meridian helpers below, this returns true exactly
            // when isEqual accepts the pair.
            if (!this.isEqual(layerScaleFactor, referenceScaleFactor))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检验中央子午线
        /// </summary>
        /// <param name="referenceCentralMeridian"></param>
        /// <param name="layerCentralMeridian"></param>
        /// <returns></returns>
        private bool checkFalseCentralMeridian(double layerCentralMeridian, double referenceCentralMeridian)
        {
            if (!this.isEqual(layerCentralMeridian, referenceCentralMeridian))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检验北偏
        /// </summary>
        /// <param name="layerFalseNorthing"></param>
        /// <param name="referenceFalseNorthing"></param>
        /// <returns></returns>
        private bool checkFalseNorthing(double layerFalseNorthing, double referenceFalseNorthing)
        {
            if (!this.isEqual(layerFalseNorthing, referenceFalseNorthing))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检验东偏
        /// </summary>
        /// <param name="referenceFalseEasting"></param>
        /// <param name="layerFalseEasting"></param>
        /// <returns></returns>
        private bool checkFalseEasting(double layerFalseEasting, double referenceFalseEasting)
        {
            if (!this.isEqual(layerFalseEasting, referenceFalseEasting))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检验EX
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool checkHas(double p)
        {
            // Returns false when the integer part of p prints with eight characters: 12345678.9
            // gives "12345678" and false, 1234567.0 gives true, and -1234567 also gives false
            // because of its minus sign.
            if (((int)p).ToString().Length == 8)
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// 检验椭球体
        /// </summary>
        /// <param name="iDatum"></param>
        /// <param name="datumReference"></param>
        /// <param name="errorDes"></param>
        /// <returns></returns>
        private bool checkDatum(IDatum iDatum, DatumReference datumReference, ref string errorDes)
        {
            // Flattening is tested first, then the semi-major and then the semi-minor axis;
            // errorDes names only the first property that differs.
            if (!this.isEqual(iDatum.Spheroid.Flattening, datumReference.SpheroidRef.Flattening))
            {
                errorDes = "扁率不同";
                return false;
            }
            else if (!this.isEqual(iDatum.Spheroid.SemiMajorAxis, datumReference.SpheroidRef.SemiMajorAxis))
            {
                errorDes = "长半轴不同";
                return false;
            }
            else if (!this.isEqual(iDatum.Spheroid.SemiMinorAxis, datumReference.SpheroidRef.SemiMinorAxis))
            {
                errorDes = "短半轴不同";
                return false;
            }
            return true;
        }
        /// <summary>
        /// 定义精度
        /// </summary>
        private const double CONST_PRECISION = 0.00000000001;
        /// <summary>
        /// 检验是否相同的关键
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        private bool isEqual(double d1, double d2)
        {
            // The tolerance is absolute and the comparison strict: 0.9996 and 0.9996000000000005
            // compare equal, while false eastings that differ by 0.001 do not. Near 6378140,
            // adjacent doubles are about 1e-9 apart, so for semi-axes this test amounts to exact
            // equality.
            if ((Math.Abs(d1 - d2) < CONST_PRECISION))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取检测结果HTML片段
        /// </summary>
        /// <returns></returns>
        public override string GetHtmlContent()
        {
            // The report table lists every configured class, including any that Execute skipped
            // because it could not be opened.
            return base.GetCheckListLayerHtmlTable(this.CheckFCs.CheckClassList);
        }
    }
}
