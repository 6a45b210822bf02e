/*
 * Finds duplicate polygons within each configured polygon layer. For every feature it searches the
 * same layer for features contained by the feature's buffered shape, and it reports those whose
 * area differs by no more than the area tolerance. CheckParaValid builds the layer dictionary,
 * leaving out non-polygon or missing layers with a log message. Execute depends on that
 * dictionary, which is not serialized, so validation must run first. Execute counts features to
 * size the progress, then CheckPolygon scans each layer, with one running counter shared across
 * layers. Each pair is reported at most once, under the feature visited first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 面重复检查。
    /// 在给定的容差范围内判断检查图层和参考图层的图形是否重复
    /// </summary>
    [Serializable]
    public class AreaRepetitive : RuleBase
    {
        private CheckDataset _Layers;

        /// <summary>
        /// Filled only by CheckParaValid, so it is null on a fresh or deserialized instance until
        /// validation runs.
        /// </summary>
        [NonSerialized]
        private Dictionary<CheckClass, IFeatureClass> _checkLayers;
        /// <summary>
        /// Buffer distance added around each feature before the containment search, in the layer's
        /// units.
        /// </summary>
        private double _Tolerance = 0.01;
        /// <summary>
        /// Largest absolute area difference still treated as a duplicate.
        /// </summary>
        private double _AreaTolerance = 0.01;

        public AreaRepetitive()
        {
            name =  "AreaRepetitive";
            aliasName = "面重复检查";
            category = "空间图形数据检查";
            helpString = "面图层的面和该层内其他面要素不能重复";
        }

        [DisplayName("待检查图层")]
        [Category("参数")]
        [Description("待检查面状图层")]
        public CheckDataset Layers
        {
            get
            {
                return _Layers;
            }
            set
            {
                _Layers = value;
            }
        }
        [Category("参数")]
        [DisplayName("检查容差")]
        public double Tolerance
        {
            get
            {
                return _Tolerance;
            }
            set
            {
                // A non-positive value shows a message and keeps the previous tolerance.
                if (value <= 0)
                {
                    DevMessageUtil.ShowMessageDialog("容差不能小于等于0");
                    return;
                }
                _Tolerance = value;
            }
        }
        [Category("参数")]
        [DisplayName("面积容差")]
        public double AreaTolerance
        {
            get
            {
                return _AreaTolerance;
            }
            set
            {
                // Zero is allowed and demands equal areas; a negative value shows a message and is
                // ignored.
                if (value < 0)
                {
                    DevMessageUtil.ShowMessageDialog("面积不能小于0");
                    return;
                }
                _AreaTolerance = value;
            }
        }

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;
            _checkLayers = new Dictionary<CheckClass, IFeatureClass>();
            // An unset or empty dataset fails validation, but bad individual layers are only
            // logged and left out, so validation can pass with nothing to check.
            if (_Layers == null || _Layers.CheckClassList.Count == 0)
            {
                base.AddLogMessage("未设置检查的面图层");
                return false;
            }
            IFeatureClass pFea = null;
            for (int i = 0; i < _Layers.CheckClassList.Count; i++)
            {
                if (_Layers.CheckClassList[i].FeatureLayerType == enumFeatureLayerType.FTPolygon)
                {
                    pFea = _Layers.CheckClassList[i].GetSourceFeatureClass();
                    if (pFea != null)
                    {
                        _checkLayers.Add(_Layers.CheckClassList[i], pFea);
                    }
                    else
                    {
                        base.AddLogMessage(string.Format("待检数据集中不存在图层{0}", _Layers.CheckClassList[i].AliasName));
                    }
                }
                else
                {
                    base.AddLogMessage("名称为：" + _Layers.CheckClassList[i].Name + " 的图层不是面图层");
                }
            }
            return true;
        }

        public override bool Execute()
        {

            if (!base.Execute()) return false;
            int total = 0;
            foreach (KeyValuePair<CheckClass, IFeatureClass> tmp in _checkLayers)
            {
                IQueryFilter queryFilter = null;
                // Uses the same where clause as CheckPolygon, so the total matches the features
                // that are actually visited.
                string whereClause = GetWhereClause(this, (tmp.Value as IDataset).Name);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = whereClause;
                }
                total += tmp.Value.FeatureCount(queryFilter);
            }
            ProgressEventArgs args = new ProgressEventArgs();
            args.Count = total;


            int iCurrent = 0;
            try
            {
                foreach (KeyValuePair<CheckClass, IFeatureClass> tmp in _checkLayers)
                {
                    // iCurrent is passed by reference, so progress keeps counting across layers
                    // instead of restarting.
                    CheckPolygon(tmp.Key, tmp.Value, args, ref iCurrent);
                }
                return true;
            }
            catch (Exception ex)
            {
                base.AddLogMessage(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Scans one layer: each feature is compared with the same-layer features its buffered
        /// shape contains, and near-equal areas are added to results.
        /// </summary>
        private void CheckPolygon(CheckClass chkCls, IFeatureClass pFcls, ProgressEventArgs args, ref int iCurrent)
        {
            try
            {
                IQueryFilter queryFilter = null;
                string name = (pFcls as IDataset).Name;
                string whereClause = GetWhereClause(this, name);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = whereClause;
                }
                IFeatureCursor pCur = pFcls.Search(queryFilter, false);
                IFeature pFeature = pCur.NextFeature();
                IList<int> oids = new List<int>();
                while (pFeature != null)
                {
                    // Pumps the UI message loop on each feature so progress can repaint during a
                    // long scan.
                    Application.DoEvents();
                    iCurrent++;
                    args.CurrentValue = iCurrent;
                    base.InvokeProgress(args);//执行进度

                    double area1 = (pFeature.Shape as IArea).Area;

                    ISpatialFilter spatialFilter = new SpatialFilterClass();
                    spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains;

                    // Example: with tolerance 0.01, a feature whose outline lies within 0.01 of
                    // this one is contained by the buffer and becomes a candidate.
                    spatialFilter.Geometry = (pFeature.Shape as ITopologicalOperator).Buffer(_Tolerance);

                    IFeatureCursor pCur2 = pFcls.Search(spatialFilter, false);
                    IFeature pFeature2 = pCur2.NextFeature();
                    while (pFeature2 != null)
                    {
                        // Features already visited as the outer feature are skipped, so a pair
                        // found from both sides is reported only once.
                        if (oids.Contains(pFeature2.OID))
                        {
                            pFeature2 = pCur2.NextFeature();
                            continue;
                        }
                        double area2 = (pFeature2.Shape as IArea).Area;
                        // The feature itself is among the results and is excluded by OID. Example:
                        // areas 500.004 and 500.000 with area tolerance 0.01 differ by 0.004 and
                        // count as duplicates.
                        if (pFeature.OID != pFeature2.OID && Math.Abs(area1 - area2) <= _AreaTolerance)
                        {
                            CheckError error = new CheckError();
                            int bsmIndex1 = pFeature.Fields.FindField("BSM");
                            int bsmIndex2 =pFeature2.Fields.FindField("BSM");
                            // The message uses BSM only when both features have that field;
                            // otherwise it shows OIDs.
                            if (bsmIndex1 >= 0 && bsmIndex2 >= 0)
                            {
                                string bsm1 = pFeature.get_Value(bsmIndex1).ToString();
                                string bsm2 = pFeature2.get_Value(bsmIndex2).ToString();
                                error.ErrorDescription = string.Format("{0}({1})图层内，标识码(BSM)为{2}的要素和标识码(BSM)为{3}的要素重叠",
                                TranslateLayerName(name), name, bsm1, bsm2);
                                error.ErrorFeatureBSM = bsm1;
                            }
                            else
                            {
                                error.ErrorDescription = string.Format("{0}({1})图层内，ID为{2}的要素和标识码(BSM)为{3}的要素重叠",
                                  TranslateLayerName(name), name, pFeature.OID, pFeature2.OID);
                            }
                     
                            error.ErrorFeatureOID = pFeature.OID;
                            error.ErrorOldOID = pFeature.OID;
                            error.LayerName = name;
                            error.RelatedFeatures = pFeature2.OID.ToString();
                            error.ErrorLocateInfo = GetLoacation(pFeature);
                            error.Rule = this;
                            SetErrorExtentKeyValue(ref error, pFeature);
                            results.Add(error);
                        }
                        pFeature2 = pCur2.NextFeature();
                    }
                    // The inner cursor is released for each outer feature, so only one inner
                    // cursor is open at a time.
                    if (Marshal.IsComObject(pCur2)) Marshal.ReleaseComObject(pCur2);
                    oids.Add(pFeature.OID);
                    pFeature = pCur.NextFeature();
                }
                if (Marshal.IsComObject(pCur)) Marshal.ReleaseComObject(pCur);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so Execute still returns true and goes on
                // to the remaining layers.
                LogHelper.Error.Append(ex);
            }
        }
    }
}
