/*
 * Checks points of the origin layer against polygons of the destination layer in one of two modes,
 * chosen by MustInArea. When it is true, a topology rule requires points to be properly inside
 * polygons, and TopologyHelper collects the errors. When it is false, the code scans the points
 * itself and flags each one that falls within any polygon, reporting progress after each point.
 * Both modes append CheckError entries to the shared results list.
 */
using System;
using ESRI.ArcGIS.ADF;
using DevExpress.XtraBars;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using System.Xml.Serialization;
using System.ComponentModel;
using Valralia.ADF.MIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 点要素必须或不能在多边形要素内
    /// </summary>
    [Serializable]
    public class PointProperlyInsideArea : RelationLayerTopologyRuleBase
    {
        /// <summary>
        /// The constructor sets no topology rule type; the MustInArea setter and Execute assign it.
        /// </summary>
        public PointProperlyInsideArea()
        {
            Category = "拓扑检查规则";
            AliasName = "点要素必须或不能在多边形要素内";
            Name = "PointProperlyInsideArea";
            helpString = "点要素必须或不能在多边形要素内（在边界上不算）。";
        }

        #region 参数

        private bool _MustInArea;
        [Description("True：点必须在面内；False：点不能在面内")]
        [DisplayName("检查选项")]
        [System.ComponentModel.CategoryAttribute("参数")]
        public bool MustInArea
        {
            get { return _MustInArea; }
            set
            {
                if (_MustInArea)
                    topologyRuleType = esriTopologyRuleType.esriTRTPointProperlyInsideArea;//15;
                _MustInArea = value;
            }
        }
        #endregion

        public override bool CheckParaValid()
        {
            // Base validation runs only in topology mode; the manual scan relies on just the two
            // layer type checks below.
            if (_MustInArea)
            {
                if (!base.CheckParaValid())
                    return false;
            }

            if (OriginClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
            {
                AddLogMessage("待检数据集中参加拓扑的源图层：" + OriginClass.Name + "不是点图层，无法进行检查！");
                return false;
            }
            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            if (_MustInArea)
            {
                if (!base.Execute())
                {
                    return false;
                }

                // Set right before BuildTopology so that the built topology uses the
                // properly-inside rule.
                topologyRuleType = esriTopologyRuleType.esriTRTPointProperlyInsideArea;//15;
                if (!BuildTopology())
                    return false;

                TopologyHelper topoHelper = new TopologyHelper();
                string ruleFlag = GetRuleFlag();
                topoHelper.GetTopoErrorFeature(currentTopology, topologyRuleType, this, ruleFlag, ref results);
            }
            else
            {
                ProgressEventArgs e = new ProgressEventArgs();
                // In manual mode, a feature class that cannot be opened stops the check with an
                // exception instead of a false return.
                IFeatureClass pPointFeatCls = originClass.GetSourceFeatureClass();
                if (pPointFeatCls == null)
                {
                    throw new Exception("打开图层" + originClass.Name + "失败！");
                }
                IFeatureClass pPolygonFeatCls = destinationClass.GetSourceFeatureClass();
                if (pPolygonFeatCls == null)
                {
                    throw new Exception("打开图层" + destinationClass.Name + "失败！");
                }
                IQueryFilter pQueryFilter = null;
                string strOriginWhereClause = null;
                // A null filter counts and reads every point; a where clause configured for the
                // origin layer narrows both the count and the cursor in the same way, so progress
                // totals match the loop.
                if (!string.IsNullOrEmpty(strOriginWhereClause = GetWhereClause(this, originClass.Name)))
                {
                    pQueryFilter = new QueryFilterClass();
                    pQueryFilter.WhereClause = strOriginWhereClause;
                }

                e.Count = pPointFeatCls.FeatureCount(pQueryFilter);
                this.TotalCount = e.Count;
                IFeatureCursor pFeatCursor = pPointFeatCls.Search(pQueryFilter, false);
                IFeature pFeat = pFeatCursor.NextFeature();
                int currObj = 0;
                while (pFeat != null)
                {
                    currObj++;
                    //获取用于选择的空间过滤条件
                    ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                    // With zero tolerance the point itself is tested. Otherwise a disc with the
                    // tolerance as radius, e.g. 0.5 map units, must lie wholly within a polygon to
                    // match, so points closer than 0.5 to a boundary are not flagged.
                    pSpatialFilter.Geometry = this.topologyTolerance == 0 ? pFeat.Shape : (pFeat.Shape as ITopologicalOperator).Buffer(this.topologyTolerance);
                    pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelWithin;
                    string strDestWhereClause = null;
                    if (!string.IsNullOrEmpty(strDestWhereClause = this.WhereClauses.GetWhereClause(this, destinationClass.Name)))
                    {
                        pSpatialFilter.WhereClause = strDestWhereClause;
                    }
                    IFeatureCursor pPolyCursor = pPolygonFeatCls.Search(pSpatialFilter, false);
                    IFeature pPolyFeat = pPolyCursor.NextFeature();
                    // One matching polygon is enough to record the point as an error; further
                    // polygons are not read.
                    if (pPolyFeat != null)
                    {
                        CheckError curEr = new CheckError();
                        curEr.ErrorDescription = string.Format("ID为{0}的要素在多边形内", pFeat.OID);
                        curEr.ErrorFeatureOID = pFeat.OID;

                        curEr.ErrorOldOID = pFeat.OID;
                        curEr.LayerName = originClass.Name;
                        curEr.RelatedLayerName = destinationClass.Name;
                        curEr.Rule = this;
                        results.Add(curEr);
                    }

                    // Each point's polygon cursor is released before moving on, so COM cursors do
                    // not accumulate over the loop.
                    ComReleaser.ReleaseCOMObject(pPolyCursor);
                    pFeat = pFeatCursor.NextFeature();

                    e.CurrentValue = currObj;
                    InvokeProgress(e);
                }
                if (System.Runtime.InteropServices.Marshal.IsComObject(pFeatCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatCursor);
            }
            return true;
        }
    }
}
