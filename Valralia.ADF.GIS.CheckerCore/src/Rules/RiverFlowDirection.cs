/*
 * Checks river lines against contour lines in two ways: whether each river runs downhill, and
 * whether it crosses contours at too sharp an angle. For each river feature, contours crossing it
 * at exactly one point are collected and sorted by distance along the river. A rise in elevation
 * between consecutive crossings is reported as a flow-direction error. The same sorted crossings
 * then feed a climb-slope check, which smooths both lines and measures the crossing angle against
 * AngleTolerance. CheckParaValid opens the river and contour feature classes that Execute and
 * CheckLayer later work on.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Valralia.ADF.GIS.IO;
using Valralia.ADF.GIS.CheckerForm.Utility;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.AnalysisTools;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
      /// <summary>
    /// 水系流向检查
    /// </summary>
     [Serializable]
    public class RiverFlowDirection : CheckClassRuleBase
    {
        /// <summary>
        /// 等高线要素类等高线值字段
        /// </summary>
         protected CheckField elevationField;
        /// <summary>
        /// 等高线要素类(主要为等高线图层，兼容数字场景格式)
        /// </summary>
        protected CheckClass terlClass;

        /// <summary>
        /// Both feature classes are opened in CheckParaValid and are not serialized. After the rule
        /// is deserialized, they stay null until CheckParaValid runs again.
        /// </summary>
        [NonSerialized]
        private IFeatureClass hydlFeatureClass;

        [NonSerialized]
        private IFeatureClass terlFeatureClass;

        /// <summary>
        /// The angle is in degrees, with a default of 30. A negative value turns off the
        /// climb-slope check in CheckLayer.
        /// </summary>
        protected double angleTolerance = 30;

         /// <summary>
        /// 构造函数。
        /// </summary>
        public RiverFlowDirection()
        {
            name = "RiverFlowDirection";
            aliasName = "“水系流向”检查";
            helpString = "水系流向检查是指河流等需从地势高的地方流向低的地方，双向水渠、水渠存在由低向高的情况，该质检项用来检查河流要素类。";
        }

         [Description("请选择等高线图层中的高程值字段")]
        [DisplayName("参照检查的等高线图层中的高程值字段")]
        [Category("参数")]
        public CheckField ElevationField
        {
            get { return this.elevationField; }
            set { this.elevationField = value; }

        }

         [DisplayName("水系爬坡角度容差(单位：度)")]
        [Category("参数")]
        [Description("请设置水系爬坡检查的容差角度")]
        public double AngleTolerance
         {
             get { return angleTolerance; }
             set { angleTolerance = value; }
         }
        /// <summary>
        /// 参数检查
        /// </summary>
        /// <returns></returns>
         public override bool CheckParaValid()
        {

            if (!base.CheckParaValid())
            {
                return false;
            }

            // Execute only works on the classes opened here, so this method must succeed before
            // Execute runs.
            hydlFeatureClass = checkFC.GetSourceFeatureClass();
            if (hydlFeatureClass == null)
            {
                AddLogMessage(string.Format("打开待检查的水系图层：{0}失败！", checkFC.Name));
                return false;
            }

            if (elevationField == null)
            {
                AddLogMessage(string.Format("未设置参照检查的等高线图层中的高程值字段！"));
                return false;
            }

            // The contour layer is not chosen separately; it is the class that owns the selected
            // elevation field.
            this.terlClass = this.elevationField.CheckClass;
            if (terlClass == null)
            {
                AddLogMessage(string.Format("未设置参照检查的等高线图层！"));
                return false;
            }

            terlFeatureClass = terlClass.GetSourceFeatureClass();
            if (terlFeatureClass == null)
            {
                AddLogMessage(string.Format("打开参照的等高线图层：{0}失败！", terlClass.Name));
                return false;
            }

            // A negative tolerance is not treated as invalid. It is only logged, and CheckLayer
            // then skips the climb-slope check for every feature.
            if (angleTolerance < 0)
            {
                AddLogMessage(string.Format("水系爬坡容差角度设置为负值时，将不做水系爬坡检查。", angleTolerance));
            }

            return true;
        }

        /// <summary>
        /// 检查的主函数
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            if (results == null)
            {
                results = new List<CheckError>();
            }

            // Any exception from the layer check is logged and turned into a false result instead
            // of being thrown.
            try
            {
                CheckLayer(hydlFeatureClass, terlFeatureClass);
            }
            catch (Exception error)
            {
                AddLogMessage("检查出现异常！信息：" + error.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查河流图层
        /// </summary>
        /// <param name="hydlFClass"></param>
        /// <param name="terlFClass"></param>
        /// <returns></returns>
         private bool CheckLayer(IFeatureClass hydlFClass, IFeatureClass terlFClass)
        {
            int totalRowCount = 0;
            int hydlCount = 0;
            ProgressEventArgs pArg = new ProgressEventArgs();

            IQueryFilter pFilter = new QueryFilterClass();
            string whereClause = GetWhereClause(this, this.CheckClass.Name);
            // A blank filter becomes null, so every river feature is searched.
            if (whereClause.Trim() == "")
            {
                pFilter.WhereClause = null;
            }
            else
            {
                pFilter.WhereClause = whereClause;
            }

            // Recycling is off because each feature object is kept in the CheckError it produces.
            // A recycling cursor would reuse that object for the next row.
            IFeatureCursor pCursor = hydlFClass.Search(pFilter, false);

            IFeature pFeature = pCursor.NextFeature();
            IPolyline pPolyline = null;
            IList<IFeature> pHydlFeatures = null;

            totalRowCount = hydlFClass.FeatureCount(pFilter);
            // The count is added to any earlier TotalCount rather than replacing it.
            this.TotalCount = this.TotalCount + totalRowCount;
            pArg.Count = totalRowCount;
            
            CrossesFeature[] sortedArray;
            CheckError pCheckError = null;

            List<IPoint> lstCrossPoints = null;
            

            while (pFeature != null)
            {
                hydlCount = hydlCount + 1;

                // ShapeCopy gives this loop its own geometry. The smoothing in
                // CheckRiverClimbSlope changes this copy in place, after CheckPolyLine has already
                // used it unsmoothed.
                pPolyline = pFeature.ShapeCopy as IPolyline;

                // CheckPolyLine replaces pHydlFeatures with a new list and returns the sorted
                // crossings. The related-feature text must be built before the climb-slope check
                // clears and refills that list.
                if (CheckPolyLine(pPolyline, terlFClass, ref pHydlFeatures, out sortedArray))
                {
                    pCheckError = new CheckError();
                    pCheckError.Rule = this;
                    pCheckError.ErrorFeatureOID = pFeature.OID;
                    pCheckError.ErrorOldOID = pFeature.OID;
                    pCheckError.Tag = pFeature;
                    pCheckError.ExtendedAttribute = pFeature;
                    pCheckError.LayerName = checkFC.Name;
                    pCheckError.RelatedLayerName = terlClass.Name;
                    pCheckError.RelatedFeatures = getRelatedFeatures(pHydlFeatures);

                    pCheckError.ErrorDescription = string.Format("要素ID为{0}的河流有流向错误，参照检查出错误的等高线要素ID为{1}", pCheckError.ErrorFeatureOID, pCheckError.RelatedFeatures);

                    results.Add(pCheckError);
                }

                // The climb-slope check reuses the sorted crossings from the flow-direction check.
                // It does nothing when that array is null, which happens when fewer than two
                // contours cross.
                if (angleTolerance >= 0 && CheckRiverClimbSlope(pPolyline, sortedArray, pFeature, ref pHydlFeatures, ref lstCrossPoints))
                {
                    pCheckError = new CheckError();
                    pCheckError.Rule = this;
                    pCheckError.ErrorFeatureOID = pFeature.OID;
                    pCheckError.ErrorOldOID = pFeature.OID;
                    pCheckError.Tag = pFeature;
                    pCheckError.LayerName = checkFC.Name;
                    pCheckError.RelatedLayerName = terlClass.Name;
                    pCheckError.RelatedFeatures = getRelatedFeatures(pHydlFeatures);
                    if (pCheckError.ErrLocation == null)
                    {
                        pCheckError.ErrLocation = new ErrorLocation();
                    }

                    // Each flagged crossing point becomes one error location, in the same order as
                    // the flagged contours.
                    pCheckError.ErrLocation.LocationPoints  =ConvertPoints2SerialLst(lstCrossPoints);
                    pCheckError.ErrorDescription = string.Format("要素ID为{0}的河流存在水系爬坡，参照检查出错误的等高线要素ID为{1}", 
                        pCheckError.ErrorFeatureOID, pCheckError.RelatedFeatures);

                    results.Add(pCheckError);

                }


                //这里这样写是为了计算进度条
                pArg.CurrentValue = hydlCount;
                // The progress count is the number of river features read so far, out of the total
                // counted before the loop.
                InvokeProgress(pArg);
                pFeature = pCursor.NextFeature();
            }

            if (System.Runtime.InteropServices.Marshal.IsComObject(pCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pCursor);

            return true;

        }

        /// <summary>
        /// 转换相交后多线的形式
        /// </summary>
        /// <param name="lstErrorFeatures"></param>
        /// <returns></returns>
         private string getRelatedFeatures(IList<IFeature> lstErrorFeatures)
        {
            // Joins the feature OIDs with commas; for example, OIDs 12, 40 and 7 give "12,40,7".
            // The last OID is appended after the loop, so the list must hold at least one feature.
            // Both callers only reach this after their check has added one.
            string strRelatedFeatures = string.Empty;

            IFeature pSectionFeature = null;
            for (int j = 0; j < lstErrorFeatures.Count - 1; j++)
            {
                pSectionFeature = lstErrorFeatures[j];
                strRelatedFeatures = strRelatedFeatures + pSectionFeature.OID + ",";
            }
            strRelatedFeatures = strRelatedFeatures + lstErrorFeatures[lstErrorFeatures.Count - 1].OID;

            return strRelatedFeatures;
        }

        /// <summary>
        /// 检查线状图层线状要素流向精度
        /// </summary>
        /// <param name="pPolyline"></param>
        /// <param name="terlFClass"></param>
        /// <returns></returns>
         private bool CheckPolyLine(IPolyline pPolyline, IFeatureClass terlFClass, ref IList<IFeature> lstErrorFeatures, out CrossesFeature[] SortArray)
        {
            SortArray = null;
            //水系是否有流向错误
            bool IsError = false;

            try
            {
                CrossesFeature pCrossFeatures;

                //初始化错误水系要素类集合
                lstErrorFeatures = new List<IFeature>();

                IList<CrossesFeature> crossesFeatures = getCrossesFeatures(pPolyline, terlFClass);

                // With fewer than two crossings there is no pair to compare. SortArray then stays
                // null, so the climb-slope check does nothing for this river either.
                if (crossesFeatures == null || crossesFeatures.Count <= 1)
                {
                    return false;
                }

                //计算交叉后的交点位置
                for (int i = 0; i < crossesFeatures.Count; i++)
                {
                    pCrossFeatures = crossesFeatures[i];
                    // Stores how far along the river, from its first vertex, each crossing lies.
                    // This is the key the sort uses.
                    pCrossFeatures.DistanceToFromPoint = getDistanceToFromPoint(pCrossFeatures.CrossPoint, pPolyline);
                }

                //交叉等高线按照远近排序
                SortArray = new CrossesFeature[crossesFeatures.Count];
                crossesFeatures.CopyTo(SortArray, 0);
                BubbleSorter pBubble = new BubbleSorter();
                // Afterwards SortArray runs in the river's digitized direction, from the crossing
                // nearest its start to the farthest.
                pBubble.Sort(ref SortArray);

                

                // Elevation must not rise between consecutive crossings. For crossings at 10, 40
                // and 70 with elevations 120, 110 and 115, the pair 110 < 115 is found. The 110
                // contour is recorded, and the scan stops at that first rise.
                for (int i = 0; i < SortArray.Length - 1; i++)
                {
                    if (SortArray[i].GetElevValue(elevationField.Name) < SortArray[i + 1].GetElevValue(elevationField.Name))
                    {
                        IsError = true;
                        lstErrorFeatures.Add(SortArray[i].RelFeature);
                        break;
                    }
                }
            }
            catch (Exception err)
            {
                // A failure while testing one river is logged and counted as no error, so the
                // other rivers are still checked.
                LogHelper.Error.Append(err);
                return false;
            }

            return IsError;
        }

        /// <summary>
        /// 检查是否存在水系爬坡
        /// </summary>
        /// <param name="pPolyline"></param>
        /// <param name="SortArray"></param>
        /// <param name="hydlfeature"></param>
        /// <param name="lstErrorFeatures"></param>
        /// <param name="lstCrossPoint"></param>
        /// <returns></returns>
        private bool CheckRiverClimbSlope(IPolyline pPolyline, CrossesFeature [] SortArray ,
            IFeature hydlfeature, ref IList<IFeature> lstErrorFeatures, ref List<IPoint> lstCrossPoint)
        {
            // The list passed in still holds the flow-direction result, so it is emptied and
            // reused. The crossing-point list is reset the same way.
            if (lstErrorFeatures == null)
            {
                lstErrorFeatures = new List<IFeature>();
            }

            if (lstErrorFeatures.Count > 0)
            {
                lstErrorFeatures.Clear();
            }

            if (lstCrossPoint == null)
            {
                lstCrossPoint = new List<IPoint>();
            }
            else
            {
                lstCrossPoint.Clear();
            }
            
            if (SortArray == null || SortArray.Length == 0)
            {
                return false;
            }

            // The river copy is generalized once, in place, before the loop. Each contour copy is
            // generalized inside the loop.
            try
            {
                //平滑水系要素，准备计算交角
                IPolyline pHydlLn = DouglasPoikerSmooth(pPolyline);

                CrossesFeature pCrossFeature = null;
                IPolyline pTerlLn = null;
                IPoint pCrossedPt = null;
                IPoint pNearTerlPt = null;
                IPoint pNearHydlPt = null;

                double angle = 0.0;
                bool bError = false;

                for (int i = 0; i < SortArray.Length; i++)
                {
                    pCrossFeature = SortArray[i];
                    int index = pCrossFeature.RelFeature.OID;
                    pTerlLn = pCrossFeature.RelFeature.ShapeCopy as IPolyline;

                    // A contour with no usable line geometry is skipped, and the remaining
                    // crossings are still tested.
                    if (pTerlLn == null || pTerlLn.IsEmpty)
                    {
                        continue;
                    }

                    //平滑水系等高线要素，准备计算交角
                    pCrossedPt = pCrossFeature.CrossPoint;
                    pTerlLn = DouglasPoikerSmooth(pTerlLn);
                    // Projects the crossing point onto the smoothed river and onto the smoothed
                    // contour. The angle is measured between the directions from the crossing
                    // point to these two projections.
                    pNearTerlPt = GetNearestPoint(pCrossedPt, pHydlLn);
                    pNearHydlPt = GetNearestPoint(pCrossedPt, pTerlLn);

                    if (pNearTerlPt == null || pNearHydlPt == null)
                    {
                        return false;
                    }

                    //计算交角
                    angle = GetAngle(pCrossedPt, pNearTerlPt, pNearHydlPt);

                    

                    // Angles within 0.001 of 0 or 180 degrees are not flagged. Otherwise, with a
                    // tolerance of 30, an acute angle below 30 (say 20) or an obtuse angle above
                    // 150 (say 160) flags the crossing, while 45, 90 and 135 pass.
                    bError = false;

                    //线方向锐角错误判断
                    if (angle < 0.001 || Math.Abs(180 - angle)< 0.001)
                    {
                        bError = false;
                    }
                    else if (angle < 90 && angle < angleTolerance)
                    {
                        bError = true;
                    }//线方向钝角错误判断
                    else if (angle > 90 && angle > (180 - angleTolerance))
                    {
                        bError = true;
                    }

                    if (bError)
                    {
                        // Every flagged crossing is recorded, not just the first one; the contours
                        // and the points are kept at matching positions.
                        lstErrorFeatures.Add(pCrossFeature.RelFeature);

                        lstCrossPoint.Add(pCrossedPt);
                    }
                }

                if (lstErrorFeatures.Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception err)
            {
                LogHelper.Error.Append(err);
                return false;
            }
        }
        
        
        /// <summary>
        /// 获取两线段的交角
        /// </summary>
        /// <param name="basePoint"></param>
        /// <param name="leftPoint"></param>
        /// <param name="rightPoint"></param>
        /// <returns></returns>
        private double GetAngle(IPoint basePoint, IPoint leftPoint, IPoint rightPoint)
        {
            // Each ILine.Angle is the direction of a segment from basePoint, in radians. Their
            // absolute difference is converted to degrees and folded into 0 to 180. For example,
            // directions of 170 and -170 degrees differ by 340, which folds to 20.
            ILine line1 = new LineClass();
            line1.FromPoint = basePoint;
            line1.ToPoint = leftPoint;
            line1.SpatialReference = basePoint.SpatialReference;

            ILine line2 = new LineClass();
            line2.FromPoint = basePoint;
            line2.ToPoint = rightPoint;
            line2.SpatialReference = basePoint.SpatialReference;

            double angle = Math.Abs(line1.Angle - line2.Angle);
            double angledu = angle * 180 / Math.PI;
            if (angledu > 180)
            {
                angledu = 360 - angledu;
            }
            return angledu;
        }

        private IPolyline DouglasPoikerSmooth(IPolyline polyline)
        {
            // The generalize tolerance is in the line's map units. Lines with no spatial
            // reference, or with a geographic one, get a much smaller tolerance suited to degrees.
            double generalCriterion = 0.3;
            if (polyline.SpatialReference == null || polyline.SpatialReference is IGeographicCoordinateSystem)
            {
                generalCriterion = 3.5e-06;
            }
            else
            {
                generalCriterion = 0.3;
            }

            IPolyline tmpPolyline = null;
            IPolycurve pPolycurve = polyline as IPolycurve;
            if (pPolycurve == null)
            {
                tmpPolyline = polyline;
            }
            else
            {
                // Generalize changes the given polyline itself and returns the same object. Both
                // callers pass copies taken with ShapeCopy.
                pPolycurve.Generalize(generalCriterion);
                tmpPolyline = pPolycurve as IPolyline;
            }
            return tmpPolyline;
        }

        /// <summary>
        /// 寻找离交点最近的水系要素的点
        /// </summary>
        /// <param name="CrossPoint"></param>
        /// <param name="pPolyline"></param>
        /// <returns></returns>
        private IPoint GetNearestPoint(IPoint CrossPoint, IPolyline pPolyline)
        {
            IPoint pNearestPoint = new PointClass();
            bool bRight = false;
            double resDist = 0;
            double distFromStart = 0;
            bool bOnRHS = false;

            ICurve pCurve = pPolyline as ICurve;
            // In this call, the fifth argument receives the distance along the curve and the sixth
            // the distance from it. Only the nearest point written into pNearestPoint is used
            // here.
            pCurve.QueryPointAndDistance(esriSegmentExtension.esriExtendTangentAtFrom,
                CrossPoint, bRight, pNearestPoint, ref resDist, ref distFromStart, ref bOnRHS);

            return pNearestPoint;
        }

        /// <summary>
        /// 获取和水系相交的等高线几何要素
        /// </summary>
        /// <param name="pPolyline"></param>
        /// <param name="terlFClass"></param>
        /// <returns></returns>
        private IList<CrossesFeature> getCrossesFeatures(IPolyline pPolyline, IFeatureClass terlFClass)
        {
            IList<CrossesFeature> lstCrossesFeature = new List<CrossesFeature>();

            //创建空间查询
            ISpatialFilter pSFilter = new SpatialFilterClass();
            pSFilter.Geometry = pPolyline;
            //满足空间交叉
            pSFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelCrosses;
            //提供空间查询时的字段
            pSFilter.GeometryField = terlFClass.ShapeFieldName;

            IFeatureCursor pCursor = terlFClass.Search(pSFilter, false);
            IFeature pFeature = pCursor.NextFeature();
            CrossesFeature pCrossesFeature = null;

            IPoint pCrossPoint = null;
            while (pFeature != null)
            {
                //求和水系的交点
                pCrossPoint = getCrossPoint(pPolyline, pFeature);

                // getCrossPoint returns null unless the river and the contour meet at exactly one
                // point. Contours crossing more than once, or failing to intersect cleanly, are
                // left out.
                if (pCrossPoint != null)
                {
                    pCrossesFeature = new CrossesFeature(pFeature);
                    pCrossesFeature.CrossPoint = pCrossPoint;

                    lstCrossesFeature.Add(pCrossesFeature);
                }
                //进入下条数据
                pFeature = pCursor.NextFeature();
            }
            //释放内存
            if (System.Runtime.InteropServices.Marshal.IsComObject(pCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pCursor);

            return lstCrossesFeature;

        }

        /// <summary>
        /// 获取要素相交处的几何要素
        /// </summary>
        /// <param name="pPolyline"></param>
        /// <param name="pFeature"></param>
        /// <returns></returns>
        private IPoint getCrossPoint(IPolyline pPolyline, IFeature pFeature)
        {
            IPoint pCrossPoint = null;
            IGeometry pGeom = null;

            try
            {
                //求俩要素的IGeometry
                IGeometry pGeom1 = pFeature.ShapeCopy;
                IGeometry pGeom2 = pPolyline as IGeometry;
                ITopologicalOperator2 pTopo = pGeom2 as ITopologicalOperator2;
                //获取要素相交处的几何要素
                pGeom = pTopo.Intersect(pGeom1, esriGeometryDimension.esriGeometry0Dimension);

                IMultipoint pMulpoint = null;
                IPoint pPoint = null;
                // An empty intersection leaves the result null.
                if (!pGeom.IsEmpty)
                {
                    if (pGeom is IMultipoint)
                    {
                        pMulpoint = pGeom as IMultipoint;
                        IPointCollection pPointColl = pMulpoint as IPointCollection;

                        // A multipoint with two or more points is treated as no crossing.
                        if (pPointColl.PointCount == 1)
                        {
                            pCrossPoint = pPointColl.get_Point(0);
                        }
                        else
                        {
                            pCrossPoint = null;
                        }
                    }
                    else
                    {
                        pPoint = pGeom as IPoint;
                        pCrossPoint = pPoint;
                    }
                }

            }
            catch (Exception err)
            {
                // A failed intersection is logged, and null is returned, so that contour is
                // ignored.
                LogHelper.Error.Append(err);
            }
            return pCrossPoint;
        }

        /// <summary>
        /// 求得起点相水系起点的距离
        /// </summary>
        /// <param name="CrossPoint"></param>
        /// <param name="pPolyline"></param>
        /// <returns></returns>
        private double getDistanceToFromPoint(IPoint CrossPoint, IPolyline pPolyline)
        {
            IPoint pNearestPoint = null;
            bool bRight = false;
            double resDist = 0;
            double distFromStart = 0;
            bool bOnRHS = false;

            ICurve pCurve = pPolyline as ICurve;
            // The third argument, false, asks for map units rather than a ratio. The fifth
            // argument, resDist, receives the distance along the river from its first vertex, and
            // that value is returned.
            pCurve.QueryPointAndDistance(esriSegmentExtension.esriExtendTangentAtFrom,
                CrossPoint, bRight, pNearestPoint, ref resDist, ref distFromStart, ref bOnRHS);

            double distance = 0;
            distance = resDist;

            return distance;
        }
    }
}
