/*
 * Checks that points of one layer lie on vertices of lines in a set of line layers, or, when
 * MustOnVertex is false, that they do not. CheckParaValid requires a point origin class and a
 * destination dataset made only of line classes. Execute runs CheckFeatClass once per destination
 * class, walking the filtered points with a non-recycling cursor. For each point,
 * CheckFeatureValue buffers it by the tolerance and queries for intersecting lines, and
 * IsInLineVertex then tests each candidate, with a CheckError recorded for every failing
 * point-line pair. Any exception stops Execute, which logs it and returns false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 指定点必须在线的节点上，否则该节点为错误点
    /// 如电杆在电力线上。
    /// </summary>
    [Serializable]
    public class PointInLineVertex : RuleBase
    {
        /// <summary>
        /// 点图层
        /// </summary>
        protected CheckClass originClass;
        /// <summary>
        /// 线图层
        /// </summary>
        protected CheckDataset destinationDataSet;

        /// <summary>
        /// Sets the rule's direction and defaults to false. When true, a point is reported for each
        /// nearby line whose vertices it misses; when false, it is reported for each nearby line it
        /// sits on a vertex of.
        /// </summary>
        private bool _MustOnVertex;
        /// <summary>
        /// Serves both as the buffer distance when searching for nearby lines and as the hit-test
        /// radius for vertices; it defaults to 0.
        /// </summary>
        private double _tolerance;


        /// <summary>
        /// 构造函数，必须要有
        /// </summary>
        public PointInLineVertex()
            : base()
        {
            this.AliasName = "点必须在线的节点上";
            this.category = "拓扑检查规则";
            this.Name = "PointInLineVertex";
            this.helpString = "指定点必须在线的节点上，否则该节点为错误点。如电杆在电力线上。";
        }

        /// <summary>
        /// 源检查图层
        /// </summary>
        [Category("参数"), Description("需要进行检查的源图层"), DisplayName("源检查图层")]
        public virtual CheckClass OriginClass
        {
            get { return originClass; }
            set { originClass = value; }
        }

        /// <summary>
        /// 获取线目标要素类数据集
        /// </summary>
        [Category("参数"), Description("需要进行检查的参照图层集合"), DisplayName("参照检查数据集")]
        public virtual CheckDataset DestinationDataSet
        {
            get { return destinationDataSet; }
            set { destinationDataSet = value; }
        }

        [Category("参数"), Description("是：必须有节点；否：必须没有节点"),
        DisplayName("检查类型")]
        public bool MustOnVertex
        {
            get
            {
                return _MustOnVertex;
            }
            set
            {
                _MustOnVertex = value;
            }
        }

        [DisplayName("容差"), Category("参数")]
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
        /// <summary>
        /// 验证输入的参数的合法性
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // A missing origin class or destination dataset fails without a log message, unlike
            // the type checks below.
            if (this.originClass == null)
            {
                return false;
            }
            if (this.originClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
            {
                AddLogMessage("待检数据集中参加拓扑的源图层：" + this.originClass.Name + "不是点图层，无法进行检查！");
                return false;
            }
            if (this.destinationDataSet == null)
            {
                return false;
            }
            // One non-line class rejects the whole rule, while an empty class list passes and
            // Execute then checks nothing.
            foreach (CheckClass item in this.destinationDataSet.CheckClassList)
            {
                if (item.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    AddLogMessage("待检数据集中参加拓扑的参照图层：" + item.Name + "不是线图层，无法进行检查！");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 执行规则检查的方法
        /// </summary>
        /// <returns>成功返回True，失败返回False</returns>
        public override bool Execute()
        {
            //依据记录集作循环
            foreach (CheckClass item in this.destinationDataSet.CheckClassList)
            {
                IFeatureClass pPtFc = this.OriginClass.GetSourceFeatureClass();
                IFeatureClass pPlFc = item.GetSourceFeatureClass();
                //添加
                if (this.results == null)
                {
                    this.results = new List<CheckError>();
                }
                // The first exception from any class ends the whole run: later line classes are
                // not checked and false is returned.
                try
                {
                    CheckFeatClass(pPtFc, pPlFc);
                }
                catch (Exception ex)
                {
                    this.AddLogMessage("检查出现异常！信息：" + ex.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 检查拓扑一个要素
        /// </summary>
        private void CheckFeatClass(IFeatureClass ptFeatClass, IFeatureClass plFeatClass)
        {
            try
            {
                int iCount = 0;
                int iPos = 0;
                IQueryFilter pQueryFilter = null;

                // The filter is looked up by the point layer's name; with none, the query filter
                // stays null and all points are counted and searched.
                string strFilter = GetWhereClause(this, ((IDataset)ptFeatClass).Name);
                if (!string.IsNullOrEmpty(strFilter))
                {
                    pQueryFilter = new QueryFilterClass();
                    pQueryFilter.WhereClause = strFilter;
                }

                ProgressEventArgs args = new ProgressEventArgs();

                // The count uses the same filter as the cursor, so CurrentValue ends equal to
                // Count.
                iCount = ptFeatClass.FeatureCount(pQueryFilter);
                args.Count = iCount;
                TotalCount += iCount;
                IFeatureCursor pFeatCursor = null;
                // A non-recycling cursor gives a separate feature object per row. This matters
                // because each error keeps its feature in Tag and ExtendedAttribute.
                pFeatCursor = ptFeatClass.Search(pQueryFilter, false);

                IFeature pFeat = pFeatCursor.NextFeature();
                string strLayerName = ((IDataset)ptFeatClass).Name;
                string strRelatedLayerName = ((IDataset)plFeatClass).Name;
                while (pFeat != null)
                {
                    iPos++;
                    CheckError error;

                    // ShapeCopy is passed because CheckFeatureValue may simplify the geometry in
                    // place, which leaves the feature's own shape untouched.
                    List<IFeature> pFeatList = CheckFeatureValue(pFeat.ShapeCopy, plFeatClass);
                    //判断查询结果
                    if (pFeatList.Count <= 0)
                    {
                        //创建错误描述
                        error = new CheckError();
                        // With no line within the tolerance, the point is reported as not on a
                        // vertex whatever MustOnVertex is set to.
                        error.Rule = this;
                        error.ErrorFeatureOID = pFeat.OID;
                        error.ErrorOldOID = pFeat.OID;
                        error.Tag = pFeat;
                        error.LayerName = strLayerName;
                        error.RelatedLayerName = strRelatedLayerName;
                        error.ErrorDescription = "点不在线的节点上";
                        error.Tag = pFeat;
                        error.ExtendedAttribute = pFeat;
                        results.Add(error);
                    }
                    else
                    {
                        for (int i = 0; i < pFeatList.Count; i++)
                        {
                            // Candidates that are not polylines are skipped. Example: a point lies
                            // within tolerance of two lines but on a vertex of only one. With
                            // MustOnVertex true, one error is added for the other line; with
                            // MustOnVertex false, one error is added for the line it touches.
                            IGeometry pGeo = pFeatList[i].Shape;
                            if (pGeo is IPolyline)
                            {
                                bool bIsInLineVertex = IsInLineVertex(pGeo as IPolyline, pFeat.Shape as IPoint, this._tolerance);
                                if (this._MustOnVertex && !bIsInLineVertex)
                                {
                                    error = new CheckError();
                                    error.Rule = this;
                                    error.ErrorFeatureOID = pFeat.OID;
                                    error.ErrorOldOID = pFeat.OID;
                                    error.Tag = pFeat;
                                    error.LayerName = strLayerName;
                                    error.RelatedLayerName = strRelatedLayerName;
                                    error.ErrorDescription = "点不在线的节点上";
                                    error.Tag = pFeat;
                                    error.ExtendedAttribute = pFeat;
                                    results.Add(error);
                                }
                                else if (!this._MustOnVertex)
                                {
                                    if (bIsInLineVertex)
                                    {
                                        error = new CheckError();
                                        error.Rule = this;
                                        error.ErrorFeatureOID = pFeat.OID;
                                        error.ErrorOldOID = pFeat.OID;
                                        error.Tag = pFeat;
                                        error.LayerName = strLayerName;
                                        error.RelatedLayerName = strRelatedLayerName;
                                        error.ErrorDescription = "点在线的节点上";
                                        error.Tag = pFeat;
                                        error.ExtendedAttribute = pFeat;
                                        results.Add(error);
                                    }
                                }
                            }
                        }
                    }
                    // Progress is reported after every point with its 1-based position.
                    args.CurrentValue = iPos;
                    InvokeProgress(args);
                    pFeat = pFeatCursor.NextFeature();
                }
                // The cursor is released explicitly once the loop ends, so the COM object does not
                // wait for garbage collection.
                if (System.Runtime.InteropServices.Marshal.IsComObject(pFeatCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatCursor);
            }
            catch
            {
                // Rethrows unchanged so that Execute's handler logs the message and stops.
                throw;
            }
        }

        private List<IFeature> CheckFeatureValue(IGeometry pGeo, IFeatureClass pFeatClass)
        {
            List<IFeature> pList = new List<IFeature>();
            try
            {
                ITopologicalOperator pOper = pGeo as ITopologicalOperator;
                if (pOper.IsKnownSimple)
                {
                    pOper.Simplify();
                }
                // The buffer turns the point into a search area of radius _tolerance, so lines
                // within that distance count as candidates even if they do not touch the point.
                IGeometry pPolygon = pOper.Buffer(this._tolerance);
                ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                pSpatialFilter.Geometry = pPolygon;
                pSpatialFilter.GeometryField = pFeatClass.ShapeFieldName;
                // Intersects keeps every line that touches or crosses the buffer.
                pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                IFeatureCursor pFeatCursor = pFeatClass.Search(pSpatialFilter, false);
                IFeature pFeat = pFeatCursor.NextFeature();
                while (pFeat != null)
                {
                    pList.Add(pFeat);
                    pFeat = pFeatCursor.NextFeature();
                }
                if (System.Runtime.InteropServices.Marshal.IsComObject(pFeatCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatCursor);
                return pList;
            }
            catch (Exception ex)
            {
                // On failure the features gathered so far are returned; an empty list makes
                // CheckFeatClass report the point as not on a vertex.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return pList;
            }
        }

        /// <summary>
        /// 判断要素点是否在线的节点上
        /// </summary>
        /// <param name="polyline"></param>
        /// <param name="queryPoint"></param>
        /// <param name="searchRadius"></param>
        /// <returns></returns>
        private bool IsInLineVertex(IPolyline polyline, IPoint queryPoint, double searchRadius)
        {
            // ipNewPoint receives the nearest hit vertex and the ref arguments receive the
            // distance and the part and segment indexes; only the boolean result is used.
            IPoint ipNewPoint = new PointClass();
            double HitDist = 0;
            int HitPartIndex = 0;
            int HitSegmentIndex = 0;
            bool HitRight = false;
            IHitTest ipHitTest = (IHitTest)polyline;
            // esriGeometryPartVertex tests the polyline's vertices, endpoints included, so true
            // means some vertex lies within searchRadius of the point.
            bool ret = ipHitTest.HitTest(queryPoint,
                searchRadius, esriGeometryHitPartType.esriGeometryPartVertex,
                ipNewPoint, ref HitDist, ref HitPartIndex, ref HitSegmentIndex, ref HitRight);
            return ret;
        }
    }
}
