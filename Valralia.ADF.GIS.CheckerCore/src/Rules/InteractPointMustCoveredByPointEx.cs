/*
 * Checks a line class for crossing points and tests each point against a second feature class,
 * recording one error per point that breaks the chosen option. Execute walks the line features and
 * finds other lines that intersect each one. It computes their point intersections, buffers each
 * point by the tolerance and queries the target class inside that buffer. MustNotHaveFeature
 * decides whether a found target feature (true) or a missing one (false) is the error. A list of
 * finished line OIDs makes each crossing pair be tested from one side only, so a pair is not
 * reported twice.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using System.Windows.Forms;
namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 两线相交处必须有其他地物
    /// </summary>
    [Serializable]
    public class InteractPointMustCoveredByPointEx : RuleBase
    {
        /// <summary>
        /// Line class whose crossings are searched; the setter keeps it to line layers or null.
        /// </summary>
        private CheckClass _LineLayer;
        private CheckClass _TargetClass;
        /// <summary>
        /// False, the default, makes a crossing with no target feature nearby an error; true makes
        /// a crossing with one nearby an error.
        /// </summary>
        private bool _MustNotHaveFeature;
        /// <summary>
        /// Buffer radius around each crossing point when querying the target class; defaults to
        /// 0.01, and the setter rejects values at or below zero.
        /// </summary>
        private double _tolorance = 0.01;
        public InteractPointMustCoveredByPointEx()
        {
            name = "InteractPointMustCoveredByPointEx";
            aliasName = "两线相交处必须有其他地物(同层内)";
            helpString = "两线相交处必须有其他地物,如道路相交处是否存在路口";
            category = "拓扑检查规则";
        }

        [System.ComponentModel.DisplayName("线图层")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("线图层")]
        public CheckClass LineLayer
        {
            get { return _LineLayer; }
            set 
            {
                // Null is accepted and clears the layer; a non-line layer shows a message and
                // leaves the previous value in place.
                if (value != null && value.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("必须选择线图层");
                    return;
                }
                _LineLayer = value;
            }
        }

        [System.ComponentModel.DisplayName("要素图层")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("要素图层")]
        public CheckClass TargetClass
        {
            get { return _TargetClass; }
            set { _TargetClass = value; }
        }

        [System.ComponentModel.DisplayName("检查选项")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("True：两线相交处不能有其他地物；False：两线相交处必须有其他地物")]
        public bool MustNotHaveFeature
        {
            get { return _MustNotHaveFeature; }
            set { _MustNotHaveFeature = value; }
        }
        [System.ComponentModel.DisplayName("容差")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("检查容差，单位：米")]
        public double Tolorance
        {
            get { return _tolorance; }
            set
            {
                // An invalid value shows a message and returns without assigning, so the old
                // tolerance stays.
                if (value <= 0)
                {
                    Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("容差不可以小于等于0");
                    return;
                }
                _tolorance = value;
            }
        }

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;
            // Execute needs both classes, so a missing one makes the rule invalid before it runs.
            if (_LineLayer == null || _TargetClass == null) return false;
            return true;
        }

        public override bool Execute()
        {
            try
            {
                // For each pair of crossing lines in LineLayer, every crossing point is tested
                // against TargetClass and one error is added per point that breaks the
                // MustNotHaveFeature option. The method returns false when the base check fails,
                // the line class is missing, or the scan throws; the exception is then logged.
                if (!base.Execute()) return false;
                IFeatureClass lineFeaturecLass = _LineLayer.GetSourceFeatureClass();
                IFeatureClass targetFeatureClass = _TargetClass.GetSourceFeatureClass();
                if (lineFeaturecLass == null) return false;

                IList<int> finishList = new List<int>();

                IQueryFilter qf = null;
                string whereClause = GetWhereClause(this, _LineLayer.Name);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    qf = new QueryFilterClass();
                    qf.WhereClause = whereClause;
                }

                // Uses the same filter as the scan below, so the progress total matches the
                // features visited; an empty selection ends the check as successful with no
                // errors.
                int totalCount = lineFeaturecLass.FeatureCount(qf);
                if (totalCount == 0) return true;
                ProgressEventArgs e = new ProgressEventArgs();
                e.Count = totalCount;
                // Recycling cursor: the next NextFeature call reuses the returned feature object,
                // so geometry is taken with ShapeCopy.
                IFeatureCursor featureCursor = lineFeaturecLass.Search(qf, true);
                IFeature feature = null;
                ISpatialFilter spatialFilter = new SpatialFilterClass();
                // The line layer's filter also applies to candidate crossing lines, so only
                // filtered lines take part on either side of a pair.
                if (!string.IsNullOrEmpty(whereClause))
                {
                    spatialFilter.WhereClause = whereClause;
                }
                int count = 0;
                while ((feature = featureCursor.NextFeature()) != null)
                {
                    // Lets the UI process pending messages during the long scan.
                    System.Windows.Forms.Application.DoEvents();
                    count++;
                    e.CurrentValue = count;
                    InvokeProgress(e);

                    //空间查询选择出叠置的地图要素
                    spatialFilter.Geometry = feature.ShapeCopy;
                    spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                    spatialFilter.GeometryField = lineFeaturecLass.ShapeFieldName;
                    IFeatureCursor darCursor = lineFeaturecLass.Search(spatialFilter, true);
                    IFeature darFeature = null;
                    ISpatialFilter spFilter = null;
                    while ((darFeature = darCursor.NextFeature()) != null)
                    {
                        // Skips the line itself, which the intersects query returns, and partners
                        // that were already outer features.
                        if (darFeature.OID == feature.OID || finishList.Contains(darFeature.OID))
                        {
                            continue;
                        }
                        // Point-dimension intersection of the two shapes; two lines may meet at
                        // several points, and each one is handled separately below.
                        IGeometry geo = (feature.ShapeCopy as ITopologicalOperator).Intersect(darFeature.ShapeCopy, esriGeometryDimension.esriGeometry0Dimension);
                        for (int i = 0; i < (geo as IPointCollection).PointCount; i++)
                        {
                            IPoint jointPoint = (geo as IPointCollection).get_Point(i);
                            spFilter = new SpatialFilterClass();
                            // A target feature counts as present when it meets the tolerance
                            // buffer around the crossing point, not only the exact point.
                            spFilter.Geometry = (jointPoint as ITopologicalOperator).Buffer(_tolorance);
                            spFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelRelation;
                            spFilter.GeometryField = targetFeatureClass.ShapeFieldName;
                            // DE-9IM pattern: T requires the interiors of the buffer and the
                            // target geometry to intersect, and the asterisks leave the other
                            // cells unconstrained.
                            spFilter.SpatialRelDescription = "T********";
                            string tWhere = GetWhereClause(this, _TargetClass.Name);
                            if (!string.IsNullOrEmpty(tWhere))
                            {
                                spFilter.WhereClause = tWhere;
                            }
                            IFeatureCursor curT = targetFeatureClass.Search(spFilter, true); ;
                            // Only existence matters, so a single NextFeature is read.
                            IFeature feaT = curT.NextFeature();
                            string errDesString = "要素{0}和要素{1}相交处在图层【{2}】{3}要素";
                            // Error when a target feature is found but must not be there; the word
                            // inserted into the description marks the target as present.
                            if (feaT != null && _MustNotHaveFeature)
                            {
                                CheckError err = new CheckError()
                                {
                                    ErrorDescription = string.Format(errDesString, feature.OID, darFeature.OID, _TargetClass.Name, "有"),
                                    ErrorFeatureOID = feature.OID,
                                    ErrorOldOID = feature.OID,
                                    RelatedFeatures = darFeature.OID.ToString(),
                                    LayerName = _LineLayer.Name,
                                    RelatedLayerName = _TargetClass.Name,
                                    Rule = this
                                };
                                err.ErrLocation = new ErrorLocation();
                                err.ErrLocation.LocationPoints = new List<string>();
                                // The location is stored as the crossing point's X and Y joined by
                                // a comma.
                                err.ErrLocation.LocationPoints.Add(string.Format("{0},{1}", jointPoint.X, jointPoint.Y));
                                results.Add(err);
                            }
                            else if(feaT == null && !_MustNotHaveFeature)
                            {
                                // Error when no target feature is found but one is required; the
                                // inserted word marks it as absent. The two remaining combinations
                                // add nothing.
                                CheckError err = new CheckError()
                                {
                                    ErrorDescription = string.Format(errDesString, feature.OID, darFeature.OID, _TargetClass.Name, "没有"),
                                    ErrorFeatureOID = feature.OID,
                                    ErrorOldOID = feature.OID,
                                    RelatedFeatures = darFeature.OID.ToString(),
                                    LayerName = _LineLayer.Name,
                                    RelatedLayerName = _TargetClass.Name,
                                    Rule = this
                                };
                                err.ErrLocation = new ErrorLocation();
                                err.ErrLocation.LocationPoints = new List<string>();
                                err.ErrLocation.LocationPoints.Add(string.Format("{0},{1}", jointPoint.X, jointPoint.Y));
                                results.Add(err);
                            }

                            // Released for each crossing point, since a new cursor is opened for
                            // every one.
                            ComReleaser.ReleaseCOMObject(curT);
                        }
                    }
                    ComReleaser.ReleaseCOMObject(darCursor);

                    // Added only after all partners are handled, so pairs with this line are
                    // skipped when later lines are the outer feature.
                    finishList.Add(feature.OID);
                }
                ComReleaser.ReleaseCOMObject(featureCursor);


            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }

            return true;
        }
    }
}
