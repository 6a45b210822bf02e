/*
 * Checks whether each configured layer's spatial reference matches a template spatial reference
 * held in layerMathBase. Execute first drops layers whose source feature class cannot be opened,
 * then runs IsSpatialReferenceEqual on each remaining layer. That method compares the spheroid,
 * and for projected systems also the false easting, false northing, central meridian and
 * (optionally) scale factor, stopping at the first difference. Every numeric comparison goes
 * through isEqual with an absolute tolerance of 1e-11. Each mismatching layer yields one
 * CheckError whose description names the differing parameter, and progress is reported once per
 * layer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable()]
    public class CoordinateSystemConsistency:MathBaseRuleBase
    {
        /// <summary>
        /// Template spatial reference that every layer is compared against. Execute reads its Name
        /// when it builds messages, so it needs a value before a run.
        /// </summary>
        protected VectorSpatialReference layerMathBase;
        /// <summary>
        /// Absolute tolerance for every compared number. For example, semi-major axes of 6378137
        /// and 6378137.000001 differ by 1e-6, far above 1e-11, so they count as different.
        /// </summary>
        private const double CONST_PRECISION = 1e-11;

        /// <summary>
        /// 图层的空间参考
        /// </summary>
        [DisplayName("空间参考"), Category("参数"), Description("图层的空间参考")]
        public VectorSpatialReference LayerMathBase
        {
            get
            {
                return layerMathBase;
            }
            set
            {
                layerMathBase = value;
            }
        }

        public CoordinateSystemConsistency()
        {
            name = "CoordinateSystemConsistency";
            aliasName = "空间参考检查";
        }

        /// <summary>
        /// Adds no checks of its own, so validity is exactly what the base rule decides.
        /// </summary>
        public override bool CheckParaValid()
        {
            //要先检查矢量检查项目
            if (!base.CheckParaValid())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行规则检查，如果规则需要用到数据任务中的数据，请在调用此方法前确保数据已解析
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                // The list instance is reused but cleared, so errors from an earlier run never mix
                // with this one.
                if (results == null)
                {
                    results = new List<CheckError>();
                }
                else
                {
                    results.Clear();
                }

                // The progress total counts every configured class, including classes whose source
                // turns out to be missing below.
                int iTotalLayerCount = checkFCs.CheckClassList.Count;
                int iCurrent = 0;
                ProgressEventArgs progressArgs = new ProgressEventArgs();
                progressArgs.Count = iTotalLayerCount;
                TotalCount = iTotalLayerCount;
                List<CheckClass> validCheckClasses = new List<CheckClass>();
                // First pass: classes whose source feature class cannot be opened are logged and
                // left out, so the comparison loop sees only layers that can be opened.
                foreach (CheckClass checkClass in checkFCs.CheckClassList)
                {
                    IFeatureClass fc = checkClass.GetSourceFeatureClass();
                    if (fc == null)
                    {
                        AddLogMessage("* 质检数据源中不存在图层[" + checkClass.ToString() + "]!");
                        continue;
                    }
                    validCheckClasses.Add(checkClass);
                }
                // When no class can be opened, the rule reports failure instead of an empty pass.
                if (validCheckClasses.Count == 0)
                {
                    return false;
                }

                foreach (CheckClass checkClass in validCheckClasses)
                {
                    iCurrent+= 1;
                    string errorDes = string.Empty;
                    IFeatureClass fc = checkClass.GetSourceFeatureClass();
                    // The feature class is cast to IGeoDataset to reach its spatial reference.
                    IGeoDataset iGeoDataset = (IGeoDataset)fc;
                    ISpatialReference srs = iGeoDataset.SpatialReference;

                    // A mismatch produces one error per layer, not per feature, so both OIDs are
                    // -1. errorDes holds the name of the first parameter that differed.
                    if(!IsSpatialReferenceEqual(srs, layerMathBase, ref errorDes))
                    {
                        CheckError error = new CheckError();
                        error.Rule = this;
                        error.Tag = fc;
                        error.LayerName = checkClass.Name;
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        error.ErrorDescription = checkClass.Name + "数学基础与标准模版不符合:标准模版的数学基础是"
                            + layerMathBase.Name + ",实际数学基础是" + ((IGeoDataset)fc).SpatialReference.Name + ",其中：" + errorDes;
                        results.Add(error);
                    }
                    // Progress advances once per compared layer.
                    progressArgs.CurrentValue = iCurrent;
                    progressArgs.Message = "正在检查" + checkClass.Name;
                    InvokeProgress(progressArgs);
                }


                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception ends the whole run with false. Errors already added stay in
                // results.
                AddLogMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Geographic references are judged on their spheroid alone. Projected references are
        /// judged on the spheroid of their underlying geographic system, then false easting, false
        /// northing, central meridian and scale factor, in that order. The first difference sets
        /// errorDes and returns false.
        /// </summary>
        private bool IsSpatialReferenceEqual(ISpatialReference SourceSpatialRef, VectorSpatialReference LayerMathBase, ref string  errorDes)
        {
            if (SourceSpatialRef is IGeographicCoordinateSystem)
            {
                IGeographicCoordinateSystem geogSR = SourceSpatialRef as IGeographicCoordinateSystem;
                return checkDatum(geogSR.Datum, LayerMathBase.DatumRef, ref errorDes);
            }
            else if (SourceSpatialRef is IProjectedCoordinateSystem)
            {
                IProjectedCoordinateSystem projectedSR = SourceSpatialRef as IProjectedCoordinateSystem;

                if (!checkDatum(projectedSR.GeographicCoordinateSystem.Datum, LayerMathBase.DatumRef, ref errorDes))
                {
                    return false;
                }

                if (!checkFalseEasting(projectedSR.FalseEasting, layerMathBase.FalseEasting))
                {
                    errorDes = "东偏不同";
                    return false;
                }

                if (!checkFalseNorthing(projectedSR.FalseNorthing, layerMathBase.FalseNorthing))
                {
                    errorDes = "北偏不同";
                    return false;
                }

                // The true argument requests the central meridian in degrees.
                if (!checkFalseCentralMeridian(projectedSR.get_CentralMeridian(true), layerMathBase.CentralMeridian))
                {
                    errorDes = "中央子午线不同";
                    return false;
                }

                // A template ScaleFactor of -1 turns this comparison off. Any other value must
                // match within CONST_PRECISION.
                if (layerMathBase.ScaleFactor != -1 && !checkScaleFactor(projectedSR.ScaleFactor, layerMathBase.ScaleFactor))
                {
                    errorDes = "比例因子不同";
                    return false;
                }

                return true;
                
            }
            // A reference that is neither geographic nor projected, such as an unknown coordinate
            // system, fails with errorDes left unchanged.
            return false;
        }

        /// <summary>
        /// This method and the three after it are plain wrappers around isEqual for a single
        /// parameter.
        /// </summary>
        private bool checkScaleFactor(double sourceScaleFactor, double templateScaleFactor)
        {
            if (!isEqual(sourceScaleFactor, templateScaleFactor))
            {
                return false;
            }
            return true;
        }

        private bool checkFalseCentralMeridian(double sourceCentralMeridian, double templateCentralMeridian)
        {
            if (!isEqual(sourceCentralMeridian, templateCentralMeridian))
            {
                return false;
            }
            return true;
        }

        private bool checkFalseNorthing(double sourceFalseNorthing, double templateFalseNorthing)
        {
            if (!isEqual(sourceFalseNorthing, templateFalseNorthing))
            {
                return false;
            }
            return true;
        }

        private bool checkFalseEasting(double sourceFalseEasting, double templateFalseEasting)
        {
            if (!isEqual(sourceFalseEasting, templateFalseEasting))
            {
                return false;
            }
             return true;
        }

        /// <summary>
        /// Only the spheroid's shape is compared, in the order flattening, semi-major axis,
        /// semi-minor axis. The datum's name is never consulted, so two datums on numerically
        /// identical spheroids pass.
        /// </summary>
        private bool checkDatum(IDatum iDatum, DatumReference datumReference, ref string errorDes)
        {
            if (!isEqual(iDatum.Spheroid.Flattening, datumReference.SpheroidRef.Flattening))
            {
                errorDes = "扁率不同";
                return false;
            }
            if (!isEqual(iDatum.Spheroid.SemiMajorAxis, datumReference.SpheroidRef.SemiMajorAxis))
            {
                errorDes = "长半轴不同";
                return false;
            }
            if (!isEqual(iDatum.Spheroid.SemiMinorAxis, datumReference.SpheroidRef.SemiMinorAxis))
            {
                errorDes = "短半轴不同";
                return false;
            }
            return true;
        }

        /// <summary>
        /// The comparison is strict less-than, so a difference of exactly CONST_PRECISION counts as
        /// unequal. For example, 0.5 vs 0.5 + 5e-12 is equal, while 0.5 vs 0.5 + 2e-11 is not.
        /// </summary>
        private bool isEqual(double d1, double d2)
        {
            if (Math.Abs(d1 - d2) < CONST_PRECISION)
            {
                return true;
            }
            else return false;
        }
    }
}
