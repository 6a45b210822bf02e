/*
 * Checks edge matching inside one map sheet: the sheet's frame polygon, found from the map number
 * in the current data file name, is shrunk inward by Cluster and by BufferTol, and features of
 * each non-point check class near the frame edge are tested. Execute builds both shrunk polygons,
 * the frame and the projection, gathers candidates with GetBuffFeature, drops polygons that reach
 * the deeper polygon with GetSubtractFeat, and records a CheckError for each failing feature.
 * Lines are judged by CheckLineOutFrame, CheckDangles and JoinSelf, which share the frame and
 * projection fields that Execute sets.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 图幅内接边检查
    /// </summary>
    [Serializable]
    public class FeatureJoinInFrame: FeatureJoinRuleBase
    {
        /// <summary>
        /// Set in Execute; CheckLineOutFrame tests endpoints against it, and CheckDangles measures
        /// endpoint distances to its boundary. Because it is not serialized, it only holds a value
        /// after Execute has run.
        /// </summary>
        [NonSerialized]
        private IGeometry m_pGeoFrame; //图框范围面
        /// <summary>
        /// Projection that line endpoints are projected into before any comparison; set in Execute,
        /// and fetched again from mapID by the helpers when it is null.
        /// </summary>
        [NonSerialized]
        private ISpatialReference m_prjSpatialReference;//当前投影
        /// <summary>
        /// Built from the map number in Execute and used to look up the projection.
        /// </summary>
        [NonSerialized]
        private MapID mapID;

        /// <summary>
        /// 构造
        /// </summary>
        public FeatureJoinInFrame()
        {
            this.name = "FeatureJoinInFrame";
            this.aliasName = "图幅内接边检查";
        }

        /// <summary>
        /// 缓冲容差
        /// </summary>
        private double bufferTol=1; //缓冲容差
        /// <summary>
        /// Inward buffer distance for the deeper polygon. With the default 1 and Cluster 0.1, the
        /// band tested for dangling ends lies between 0.1 and 1 inside the frame edge.
        /// </summary>
        [CategoryAttribute("参数")]
        [Description("获得接边要素的缓冲容差值")]
        [DisplayName("接边要素容差")]
        public double BufferTol
        {
            get { return bufferTol; }
            set { bufferTol = value; }
        }

        /// <summary>
        /// 聚类容差
        /// </summary>
        private double cluster = 0.1;
        /// <summary>
        /// Used in four ways: as the inward shrink of the candidate search polygon, as the distance
        /// an endpoint may lie outside the frame, as the dangle threshold near the boundary, and as
        /// the largest gap between a line's own ends that JoinSelf accepts.
        /// </summary>
        [Description("检查容差参数")]
        [DisplayName("接边容差:")]
        [CategoryAttribute("参数")]
        public double Cluster
        {
            get { return cluster; }
            set { cluster = value; }
        }

        /// <summary>
        /// 检查参数有效性
        /// </summary>
        /// <returns>有效性</returns>
        public override bool CheckParaValid()
        {
            // Adds no check of BufferTol or Cluster beyond the base rule's checks.
            if (!base.CheckParaValid())
                return false;

            return true;
        }

        /// <summary>
        /// 执行规则
        /// </summary>
        /// <returns>结果</returns>
        public override bool Execute()
        {
            // A false result from the base Execute stops the run before any geometry is built.
            if (!base.Execute())
                return false;

            //取得要素类接边容差大小的缓冲面
            String MapNumber = getMapNumber();
            mapID = new MapID(MapNumber);
            // Negative distances shrink the frame. For a 1000 x 1000 square frame with the
            // defaults, pPrecisionGeometry is about 999.8 on a side and pLenghtGeometry about 998.
            IGeometry pPrecisionGeometry = this.GetBufferGeometry(MapNumber,-1 * cluster);
            IGeometry pLenghtGeometry =  this.GetBufferGeometry(MapNumber, (-1)*this.bufferTol);

            // The unbuffered frame is fetched on its own, because GetBufferGeometry fetches and
            // buffers its own copy.
            m_pGeoFrame = CommonUtil.GetFreameGeometry(MapNumber); //得到图框
            m_prjSpatialReference = CommonUtil.getCurrentPRJSpatial(mapID);

            IFeatureClass pFeatureClass=null;
            CheckClass pCheckClass = null;
            CheckError checkError = null;

            ProgressEventArgs ea = new ProgressEventArgs();

            // The workspace is assigned before the loop, ahead of any GetSourceFeatureClass call.
            this.CheckDataset.Workspace = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
            for (int i = 0; i < this.CheckDataset.CheckClassList.Count; i++)
            {
                pCheckClass = this.CheckDataset.CheckClassList[i];
                pFeatureClass = pCheckClass.GetSourceFeatureClass();
                if (pFeatureClass != null)
                {
                    // Point classes are skipped entirely; every other layer type goes on to the
                    // candidate search.
                    if (pCheckClass.FeatureLayerType != enumFeatureLayerType.FTPoint)//面线特征要素类
                    {
                        //获得被缓冲的要素
                        System.Collections.ArrayList pArrayListBuff = GetBuffFeature(pPrecisionGeometry, ref pFeatureClass);
                        // Counts candidates before polygons are subtracted, so TotalCount can
                        // exceed the number of features actually tested.
                        this.TotalCount += pArrayListBuff.Count;
                        System.Collections.ArrayList pArrayListDelete;
                        //获得图幅内相离超过缓冲距离的要素用于比对排除
                        if (pCheckClass.FeatureLayerType == enumFeatureLayerType.FTPolygon)
                        {
                            // What remains are polygons that touch the Cluster-shrunk polygon but
                            // never reach the BufferTol-shrunk one; with the defaults, for
                            // example, a sliver lying 0.1 to 1 inside the edge.
                            pArrayListDelete = GetBuffFeature(pLenghtGeometry, ref pFeatureClass);
                            //从ArrayListBuff中剔除ArrayListDelete中共有的要素
                            GetSubtractFeat(ref pArrayListBuff, pArrayListDelete);
                        }

                        IFeature pFeat = null;

                        int nCount = pArrayListBuff.Count;
                        // Count is reset for each class, so progress restarts from 1 for every
                        // check class.
                        ea.Count = nCount;

                        int nProgress = 0;
                        for (int j = 0; j < pArrayListBuff.Count; j++)
                        {
                            //遍历每一个要素
                            nProgress++;
                            ea.CurrentValue = nProgress;
                            InvokeProgress(ea);

                            pFeat = (IFeature)(pArrayListBuff[j]);

                            // Any surviving feature of a non-line class is reported without
                            // further tests. A line is reported when an end lies more than Cluster
                            // outside the frame, or when CheckDangles and JoinSelf both return
                            // false.
                            if (pCheckClass.FeatureLayerType != enumFeatureLayerType.FTLine || CheckLineOutFrame(pFeat, m_pGeoFrame)
                                || (!CheckDangles(pFeat, pPrecisionGeometry, pLenghtGeometry, pFeatureClass, 0.1) && !JoinSelf(pFeat)))
                            {
                                checkError = new CheckError();
                                checkError.Rule = this;
                                checkError.ErrorFeatureOID = pFeat.OID;
                                checkError.ErrorOldOID = pFeat.OID;
                                // The error carries the feature itself in Tag and the frame
                                // polygon in ExtendedAttribute.
                                checkError.Tag = pFeat;
                                checkError.LayerName = pCheckClass.Name;
                                checkError.ErrorDescription =string.Format("要素{0}存在图幅内接边错误", pFeat.OID.ToString());
                                checkError.ExtendedAttribute = m_pGeoFrame;

                                this.results.Add(checkError);
                            }

                        }
                    }

                }
            }
            return true;
        }

        #region 私有函数
        /// <summary>
        /// [Coding] - 取得当前数据的图号
        /// </summary>
        /// <returns></returns>
        private String getMapNumber()
        {
            // The map number is the data file name without its folder or extension; a file named
            // ABC.mdb gives ABC.
            string mapnum = Path.GetFileNameWithoutExtension(ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.DataFileName);
            return mapnum;
        }

        /// <summary>
        /// [Coding] - 检查线要素是否有端点在图幅外
        /// </summary>
        /// <param name="pfeat">线要素</param>
        /// <param name="frameGeometry">图框范围面</param>
        /// <returns>true-存在端点在图幅外 false-两个端点都在图幅内</returns>
        private bool CheckLineOutFrame(IFeature pfeat, IGeometry frameGeometry)
        {
            //线要素
            if (pfeat.Shape.GeometryType != esriGeometryType.esriGeometryPolyline && pfeat.Shape.GeometryType != esriGeometryType.esriGeometryLine)
                return false;

            // Non-line shapes have already returned false above, so a polygon never counts as out
            // of frame.
            bool first;
            bool second;

            IPoint pfirst = new PointClass();
            IPoint psecond = new PointClass();

            //获取线要素的两个端点，并且投影为资料投影
            IPolyline polyline = null;
            polyline = (IPolyline)pfeat.Shape;
            polyline.QueryFromPoint(pfirst);
            polyline.QueryToPoint(psecond);
            // Fetched lazily in case the field is null when this helper runs.
            if (m_prjSpatialReference == null)
                m_prjSpatialReference = CommonUtil.getCurrentPRJSpatial(mapID);
            // Both endpoints are projected before the containment and distance tests against the
            // frame.
            pfirst.Project(m_prjSpatialReference);
            psecond.Project(m_prjSpatialReference);

            IRelationalOperator prelope = frameGeometry as IRelationalOperator;

            IProximityOperator ploImage = null;
            double distance = 0;
            double sdistance = 0;
            //判断两个端点是否在图幅内
            if (prelope.Contains(pfirst))//第一个点在图幅内
                first = false;
            else
            {
                ploImage = (IProximityOperator)pfirst;
                distance = ploImage.ReturnDistance(frameGeometry);//在图幅外则判断距离
                // With Cluster 0.1, an endpoint 0.05 outside the frame counts as inside, while one
                // 0.3 outside counts as out. A distance exactly equal to Cluster also counts as
                // inside.
                if (distance <= this.cluster)//在线外且距离小于聚类则为图框线错误
                    first = false;
                else//否则为在图幅外
                    first = true;
            }
            if (prelope.Contains(psecond))//第二个点
                second = false;
            else
            {
                ploImage = (IProximityOperator)psecond;
                sdistance = ploImage.ReturnDistance(frameGeometry);
                if (sdistance <= this.cluster)
                    second = false;
                else
                    second = true;
            }

            // One endpoint outside is enough to report the whole line.
            if (first || second)
                return true;

            return false;

        }

        /// <summary>
        /// [Coding] - 检查线的两端是否存在接近小于聚类容差的端点悬挂错误
        /// </summary>
        /// <param name="pfeat">线要素</param>
        /// <param name="pBigGeometry">外侧缓冲面</param>
        /// <param name="pSmallGeometry">内侧缓冲面</param>
        /// <param name="featureClass">要素类</param>
        /// <param name="tol">容差</param>
        /// <returns></returns>
        private bool CheckDangles(IFeature pfeat, IGeometry pBigGeometry, IGeometry pSmallGeometry, IFeatureClass featureClass, double tol)
        {
            // Any exception, such as a failed cast when either geometry is not a polygon, is
            // logged and the method returns false.
            try
            {
                bool first;
                bool second;

                IPoint pfirst = new PointClass();
                IPoint psecond = new PointClass();

                //获取线要素的两个端点，并且投影为资料投影
                IPolyline polyline = null;
                IPolygon pBigPolygon = null;
                IPolygon pSmallPolygon = null;
                IRelationalOperator pBigRelOpe = null;
                IRelationalOperator pSmallRelOpe = null;
                IFeatureCursor pFCursor = null;
                ISpatialFilter pSpatialFilter = null;
                IFeature pCheckFeature = null;

                // Execute passes the Cluster-shrunk polygon as the big one and the
                // BufferTol-shrunk polygon as the small one. So "in big but not in small" means
                // the endpoint lies in the band between them.
                pBigPolygon = (IPolygon)pBigGeometry;
                pSmallPolygon = (IPolygon)pSmallGeometry;
                // Non-line shapes skip all tests and reach the final false.
                if (pfeat.Shape.GeometryType == esriGeometryType.esriGeometryPolyline || pfeat.Shape.GeometryType == esriGeometryType.esriGeometryLine)
                {
                    polyline = (IPolyline)pfeat.Shape;
                    polyline.QueryFromPoint(pfirst);
                    polyline.QueryToPoint(psecond);
                    if (m_prjSpatialReference == null)
                        m_prjSpatialReference = CommonUtil.getCurrentPRJSpatial(mapID);
                    pfirst.Project(m_prjSpatialReference);
                    psecond.Project(m_prjSpatialReference);
                    pBigRelOpe = pBigPolygon as IRelationalOperator;
                    pSmallRelOpe = pSmallPolygon as IRelationalOperator;
                    //pfirst不在pSmallPolygon内且在pBigPolygon内时,检索是否存在相交的其他要素
                    first = true;
                    // An end outside the band stays true. An end inside the band becomes true only
                    // if another feature shares it.
                    if (!pSmallRelOpe.Contains(pfirst) && pBigRelOpe.Contains(pfirst))
                    {
                        first = false;
                        pSpatialFilter = new SpatialFilterClass();
                        pSpatialFilter.Geometry = pfirst;
                        pSpatialFilter.GeometryField = featureClass.ShapeFieldName;
                        pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                        //在pfeat之外存在相交要素
                        pFCursor = featureClass.Search(pSpatialFilter, false);
                        pCheckFeature = pFCursor.NextFeature();
                        // The first hit is discarded and only the second is tested, so the end
                        // counts as joined only when at least two features of the class intersect
                        // the endpoint.
                        pCheckFeature = pFCursor.NextFeature();

                        if (pCheckFeature != null)
                        {
                            first = true;
                        }
                    }

                    second = true;//确定该要素为接边要素

                    if (!pSmallRelOpe.Contains(psecond) && pBigRelOpe.Contains(psecond))
                    {
                        second = false;//视为非接边要素
                        pSpatialFilter = new SpatialFilterClass();
                        pSpatialFilter.Geometry = psecond;
                        pSpatialFilter.GeometryField = featureClass.ShapeFieldName;
                        pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                        pFCursor = featureClass.Search(pSpatialFilter, false);
                        pCheckFeature = pFCursor.NextFeature();
                        pCheckFeature = pFCursor.NextFeature();
                        //如果存在相交的其他要素
                        if (pCheckFeature != null)
                        {
                            second = true;
                        }
                    }

                    // Both ends either outside the band or joined, so the line is accepted as a
                    // proper edge line.
                    if (first)
                        if (second)
                            return true;

                    //首先判断需要确认的要素属于(1)一端端点在图幅外（内扩容差）,另一端端点在图幅内（外扩一点值）
                    //(2)两端端点都在图幅外（内扩容差和外扩一点之间，端点被缓冲容差缓冲后压到边线上）的其中一种
                    if (first || second)
                    {
                        IProximityOperator ploImage = null;
                        double distance1 = 0;
                        double distance2 = 0;
                        ploImage = (IProximityOperator)pfirst;
                        // Distances are measured to the frame's boundary line, not its area, so
                        // points inside the frame get positive distances too.
                        distance1 = ploImage.ReturnDistance(((ITopologicalOperator)m_pGeoFrame).Boundary); //取得点和图框线之间的距离
                        ploImage = (IProximityOperator)psecond;
                        distance2 = ploImage.ReturnDistance(((ITopologicalOperator)m_pGeoFrame).Boundary);
                        //<1>
                        if (first)//第一个点在图幅外时
                        {
                            // Example with Cluster 0.1: a first end 0.05 from the edge lies
                            // outside the Cluster-shrunk polygon and so stays true, and 0.05 < 0.1
                            // returns true. A first end 5 inside with the second end 0.5 inside
                            // and unjoined gives 5 < 0.5 false and 5 < 0.1 false, so the result is
                            // false.
                            if (distance1 < distance2 || distance1 < Cluster)
                                //小于聚类值全部视为图幅线错误 小于内扩容差视为错误
                                return true;
                        }
                        else
                        {
                            // Mirror of the first-end case, using the second end's distance.
                            if (distance2 < distance1 || distance2 < Cluster)
                                return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //记录异常信息
                LogHelper.Error.Append(ex);
            }

            // Also reached after a logged exception, for non-line shapes, and when both ends fail
            // the band test.
            return false;
        }
        /// <summary>
        /// [Coding] - 检查线要素是否端点自我接边
        /// </summary>
        /// <param name="pfeat">线要素</param>
        /// <returns>true-两端点自连（自我接边）</returns>
        private bool JoinSelf(IFeature pfeat)
        {
            try
            {
                double distance1;
                IPoint pfirst = new PointClass();
                IPoint psecond = new PointClass();

                //获取线要素的两个端点
                IPolyline polyline = null;
                // The non-short-circuit | evaluates both comparisons; the result matches ||.
                if (pfeat.Shape.GeometryType == esriGeometryType.esriGeometryPolyline | pfeat.Shape.GeometryType == esriGeometryType.esriGeometryLine)
                {
                    polyline = (IPolyline)pfeat.Shape;
                    polyline.QueryFromPoint(pfirst);
                    // These endpoints are not projected, so the distance is measured in the
                    // shape's own coordinate units.
                    polyline.QueryToPoint(psecond);

                    //检查自我接边
                    IProximityOperator ploImage = null;
                    ploImage = (IProximityOperator)pfirst;
                    // Ends 0.05 apart with Cluster 0.1 return true, so a closed or nearly closed
                    // line is not reported for a dangling end.
                    distance1 = ploImage.ReturnDistance(psecond);
                    //<3>
                    if (distance1 < Cluster)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                //记录异常信息
                LogHelper.Error.Append(ex);
                // A logged exception makes the line count as not self-joined.
                return false;
            }

            return false;
        }

        /// <summary>
        /// [Coding] - 取得接边检查要素的缓冲面
        /// </summary>
        /// <param name="MapNumber">图号</param>
        /// <param name="BufferDistance">缓冲半径（正 负）</param>
        /// <returns>缓冲面</returns>
        private IGeometry GetBufferGeometry(string MapNumber, double BufferDistance)
        {
            // The frame is fetched fresh on each call. A negative BufferDistance moves every edge
            // inward; -0.1, for example, pulls each side in by 0.1.
            IGeometry pGeoframe = CommonUtil.GetFreameGeometry(MapNumber);
            ITopologicalOperator pTo = (ITopologicalOperator)pGeoframe;
            pGeoframe = pTo.Buffer(BufferDistance);
            return pGeoframe;
        }
        /// <summary>
        /// [Coding] - 获得满足缓冲区条件的要素
        /// </summary>
        /// <param name="pSearGeometry">缓冲区几何</param>
        /// <param name="pFeatureClass">查询要素类</param>
        /// <returns></returns>
        private System.Collections.ArrayList GetBuffFeature(IGeometry pSearGeometry, ref IFeatureClass pFeatureClass)
        {
            // Returned empty when nothing intersects; after an exception, whatever features were
            // gathered before the failure are returned.
            System.Collections.ArrayList pArrayList = new System.Collections.ArrayList();

            ISpatialFilter pFilter = new SpatialFilterClass();
            try
            {
                pFilter.Geometry = pSearGeometry;
                pFilter.GeometryField = pFeatureClass.ShapeFieldName;
                pFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                // Recycling is off, so each NextFeature yields a separate feature object. The list
                // needs this because it keeps all of them, and a recycling cursor would reuse one
                // object.
                IFeatureCursor pCursor = pFeatureClass.Search(pFilter, false);
                IFeature pFeature = pCursor.NextFeature();
                while (pFeature != null)
                {
                    pArrayList.Add(pFeature);
                    pFeature = pCursor.NextFeature();
                }
                // Only locals are cleared; the ref parameter is never reassigned.
                pCursor = null;
                pFilter = null;
            }
            catch (Exception ex)
            {
                //记录异常信息
                LogHelper.Error.Append(ex);
            }


            return pArrayList;//返回接边要素集合
        }
        /// <summary>
        /// [Coding] - 从要素集合ArrayList中减去与小集合ArrayList重合的要素，方法是通过对比OID
        /// </summary>
        /// <param name="FromArraylist"></param>
        /// <param name="SmallArraylist"></param>
        private void GetSubtractFeat(ref System.Collections.ArrayList FromArraylist, System.Collections.ArrayList SmallArraylist)
        {
            try
            {
                IFeature pSmallFeat = null;
                IFeature pFromFeat = null;
                // Every small-list feature is compared by OID against every entry of the big list,
                // costing about count x count comparisons. On an exception, the list is left
                // partly subtracted.
                for (int i = 0; i < SmallArraylist.Count; i++)//遍历小集合要素
                {
                    pSmallFeat = (IFeature)(SmallArraylist[i]);
                    for (int n = 0; n < FromArraylist.Count; n++)//遍历大集合要素
                    {
                        pFromFeat = (IFeature)(FromArraylist[n]);
                        if (pSmallFeat.OID == pFromFeat.OID)
                        {
                            // Remove takes out the matched object from the list passed by ref,
                            // which Execute then iterates.
                            FromArraylist.Remove(pFromFeat);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //记录异常信息
                LogHelper.Error.Append(ex);
            }
        }
        #endregion


    }
}
