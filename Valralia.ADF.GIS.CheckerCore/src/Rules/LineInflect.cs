/*
 * Flags polylines that contain two consecutive sharp vertices, where each interior angle is below
 * a tolerance that defaults to 30 degrees. CheckParaValid keeps only the line classes whose source
 * can be opened, storing them in lstFeatureClass. Execute uses that list to total the filtered
 * feature count for progress, then hands each class to CheckLayer. CheckLayer walks the class with
 * a cursor and runs CheckLine2 on each shape. Each flagged feature becomes a CheckError carrying
 * the sharp vertices as points and as "X,Y" strings. CheckLine is a projection-based variant of
 * the same test and relies on CalcPLinePointRP, ProPoint, SqrtDist and Slope.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable()]
    public class LineInflect : CheckDatasetRuleBase
    {
        #region Private

        /// <summary>
        /// Approximation of pi used only in CheckLine's tangent. Angle uses Math.PI instead.
        /// </summary>
        private const double PI = 3.1415926;
        /// <summary>
        /// Tolerance in degrees. A vertex whose interior angle is below it counts as sharp.
        /// </summary>
        private double algleTol;
        /// <summary>
        /// These fields are not serialized, so after deserialization they stay null until
        /// CheckParaValid rebuilds them.
        /// </summary>
        [NonSerialized()]
        protected List<IFeatureClass> lstFeatureClass;
        /// <summary>
        /// Maps each opened feature class back to its CheckClass. It is keyed by the feature class
        /// object, so adding the same one twice would make Dictionary.Add throw.
        /// </summary>
        [NonSerialized()]
        protected Dictionary<IFeatureClass, CheckClass> lstCheckClass;

        #endregion

        #region Public

        public LineInflect()
        {
            this.name = "LineInflect";
            this.aliasName = "线打折";
            this.algleTol = 30;
            this.helpString = "打折就是一条线段两端存在着两个连续的锐角或直角，并且该线段的节点数大于等于6个。";
        }

        #endregion

        #region Interface Property
        /// <summary>
        /// 设置最小打折角度
        /// </summary>
        [DisplayName("角度"), Category("参数")]
        [Description("设置最小打折角度")]
        public double AngleTol
        {
            get { return this.algleTol; }
            set { this.algleTol = value; }
        }
        #endregion
        #region 业务逻辑
        /// <summary>
        /// Rebuilds both lists on every call. Execute iterates lstFeatureClass, which is only
        /// assigned here. The method returns false only when the base check fails or when no class
        /// is a line class.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            int iLineFeatureClassCount = 0;
            string strNonLineFeatureClasses = string.Empty;
            IFeatureClass fc = null;

            lstFeatureClass = new List<IFeatureClass>();
            lstCheckClass = new Dictionary<IFeatureClass, CheckClass>();
            foreach (CheckClass chkClass in checkFD.CheckClassList)
            {
                // Non-line classes are skipped, and their names are joined with commas for a
                // single log line.
                if (chkClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (string.IsNullOrEmpty(strNonLineFeatureClasses))
                        strNonLineFeatureClasses = chkClass.Name;
                    else
                        strNonLineFeatureClasses += "," + chkClass.Name;

                    continue;
                }
                // A line class is counted even when its source cannot be opened. Such a class
                // avoids the "no line layers" failure but is only logged, never checked.
                iLineFeatureClassCount += 1;
                fc = chkClass.GetSourceFeatureClass();
                if (fc == null)
                {
                    this.AddLogMessage("待检数据集中参加检查的图层:" + chkClass.Name + "不存在或为空，将不会进行检查！");
                }
                else
                {
                    lstFeatureClass.Add(fc);
                    lstCheckClass.Add(fc, chkClass);
                }
            }

            // Returns false only when every class is a non-line class. Missing sources alone do
            // not cause a failure.
            if (iLineFeatureClassCount == 0)
            {
                this.AddLogMessage("待检数据集中参加拓扑的图层：" + this.checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }
            if (strNonLineFeatureClasses != "")
            {
                this.AddLogMessage("待检数据集中参加拓扑的图层：" + strNonLineFeatureClasses + "不是线图层，将不会进行检查！");
            }

            return true;
        }

        /// <summary>
        /// Two passes over lstFeatureClass. The first totals the feature counts under each layer's
        /// where clause, and the second checks each layer. A failing layer is logged and does not
        /// stop the others.
        /// </summary>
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
            int iTotalFeatureCount = 0;
            int iCurrent = 0;
            IFeatureClass fc = null;
            string whereClause = string.Empty;


            // One filter is reused for counting. Its WhereClause is overwritten per layer, and
            // null means all rows.
            IQueryFilter queryFilter = new QueryFilterClass();

            for (int i = 0; i < lstFeatureClass.Count; i += 1)
            {
                fc = lstFeatureClass[i];
                whereClause = this.GetWhereClause(this, ((IDataset)fc).Name);
                if (string.IsNullOrEmpty(whereClause))
                    queryFilter.WhereClause = null;
                else
                    queryFilter.WhereClause = whereClause;
                // This uses the same where clause that CheckLayer builds, so the total matches the
                // number of features CheckLayer visits.
                iTotalFeatureCount += fc.FeatureCount(queryFilter);
            }
            ProgressEventArgs progressArgs = new ProgressEventArgs();
            progressArgs.Count = iTotalFeatureCount;
            this.TotalCount = iTotalFeatureCount;            
            for (int i = 0; i < lstFeatureClass.Count; i++)
            {
                fc = lstFeatureClass[i];
                // iCurrent is passed by reference so the count keeps rising across layers toward
                // the overall total.
                if (!this.CheckLayer(fc, progressArgs, ref iCurrent))
                {
                    this.AddLogMessage("待检数据集中参加检查的图层:" + ((IDataset)fc).Name + "检查出错！");
                }
            }

            return true;
        }

        /// <summary>
        /// Walks every feature matching the layer's where clause. Each feature whose shape
        /// CheckLine2 flags is turned into a CheckError added to results.
        /// </summary>
        private bool CheckLayer(IFeatureClass featureClass, ProgressEventArgs progressArgs, ref int iCurrent)
        {
            IQueryFilter pQueryFilter = new QueryFilterClass();
            string whereClause = this.GetWhereClause(this, ((IDataset)featureClass).Name);
            if (whereClause.Trim() == "")
                pQueryFilter.WhereClause = null;
            else
                pQueryFilter.WhereClause = whereClause;
            // With recycling off, each row gets its own feature object, which matters because
            // flagged features are kept in the error's Tag.
            IFeatureCursor cursor = featureClass.Search(pQueryFilter, false);
            IFeature feature = cursor.NextFeature();
            IPolyline pPolyline = null;
            string className = ((IDataset)featureClass).Name;
            IList<IPoint> tmpErrorPoints = null;
            while (feature != null)
            {
                iCurrent += 1;
        
                // ShapeCopy returns a copy of the geometry. The cast assumes a line geometry,
                // which CheckParaValid ensures by admitting only line classes.
                pPolyline = (IPolyline)feature.ShapeCopy;


                if (CheckLine2(pPolyline, algleTol, out tmpErrorPoints))
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    // The same OID fills both the current and the old feature OID.
                    error.ErrorFeatureOID = feature.OID;
                    error.ErrorOldOID = feature.OID;
                    error.Tag = feature;
                    error.ExtendedAttribute = feature;
                    error.LayerName = className;
                    error.ErrorDescription = string.Format("要素ID为{0}的线打折，检查时最小打折角度容限为{1}度。", error.ErrorFeatureOID, AngleTol);
                    error.ExtendedAttribute = tmpErrorPoints;//把错误点集放着拓扑错误附加信息中
                    error.ErrLocation = new ErrorLocation();
                    error.ErrLocation.LocationPoints = ConvertPoint2String(tmpErrorPoints);//把错误点集放着拓扑错误附加信息中
                    results.Add(error);
                }
                // Progress is reported after every feature, whether it was flagged or not.
                progressArgs.CurrentValue = iCurrent;
                this.InvokeProgress(progressArgs);
                feature = cursor.NextFeature();
            }
            // The cursor is released explicitly once all rows are read.
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(cursor);

            return true;
        }

        /// <summary>
        /// Turns each point into an "X,Y" string using the default double formatting. If an
        /// exception is thrown, it is logged and the strings built so far are returned.
        /// </summary>
        private List<string> ConvertPoint2String(IList<IPoint> errorPoints)
        {
            List<string> lstStrError = new List<string>();
            try
            {
                string strError = string.Empty;

                foreach (IPoint iP in errorPoints)
                {
                    strError = iP.X.ToString() + "," + iP.Y.ToString();

                    lstStrError.Add(strError);
                }
            }
            catch (Exception e)
            {
                // A null list also lands here, so the result is then an empty list.
                LogHelper.Error.Append(e);
            }
            return lstStrError;
        }

        #endregion
        #region 打折工具移植代码
        /// <param name="pPLine"></param>
        /// <param name="fAngleTor"></param>
        /// <param name="errorPoints"></param>
        /// <returns>true ：打折；false :不打折</returns>
        private bool CheckLine(IPolyline pPLine, double fAngleTor,out  IList<IPoint> errorPoints)
        {
            //默认初始值为false,抛出错误的假设状态
            bool bInflect = false;
            //返回的信息
            int nPoints = 0;
            // For each window of three vertices, the last one is projected onto the line through
            // the first two. The squared perpendicular distance is compared with k² times the
            // squared distance from the foot to the middle vertex, i.e. the squared tangent of the
            // angle against the squared tangent of the tolerance.
            IPointCollection pCollection = CalcPLinePointRP(pPLine, out nPoints);
            //然后获得两线段夹角的公式

            double k = Math.Tan(PI * fAngleTor / 180);
            // For a 30° tolerance, k ≈ 0.577 and fAngleLimit ≈ 0.333.
            double fAngleLimit = 0;
            //保证斜率的大于0
            if (k >= 0)
            {
                fAngleLimit = k * k;
            }
            else
            {
                fAngleLimit = (0 - k * k);
            }
            //取得斜率后，下一步是求线每段的斜率

            //尝试之
            errorPoints = new List<IPoint>();
            // Only lines with more than six vertices, i.e. at least seven, are examined.
            if (nPoints > 6)
            {
                // i stops at nPoints - 3 so that the shifted window below can still read vertex i
                // + 2.
                for (int i = 1; i < nPoints - 2; i++)
                {
                    IPoint startPoint = pCollection.get_Point(i - 1);
                    IPoint waitPoint = pCollection.get_Point(i);
                    IPoint myPoint = pCollection.get_Point(i + 1);
 
                    //分数等于斜率计算

                        IPoint proP = ProPoint(myPoint, startPoint, waitPoint);
                        //下面的判断语句保证当 垂足落到了直线上，而非延长线上，其意义为：
                        //求线段夹角，必须保证垂足落到线上，否则两线段不构成夹角
                        if (!((startPoint.X != waitPoint.X) && ((System.Math.Abs(proP.X - startPoint.X) != (System.Math.Abs(proP.X - waitPoint.X) + System.Math.Abs(waitPoint.X - startPoint.X))) || proP.X == waitPoint.X)))
                        {

                        }
                        else
                        {
                            // The X test above and this Y test run the distance comparison only
                            // when the two defining points differ in that coordinate. The foot's
                            // coordinate must also either equal waitPoint's or not place waitPoint
                            // between startPoint and the foot. Otherwise the empty branch skips
                            // the window.
                            if (!((startPoint.Y != waitPoint.Y) && ((Math.Abs(proP.Y - startPoint.Y) != (System.Math.Abs(proP.Y - waitPoint.Y) + Math.Abs(waitPoint.Y - startPoint.Y))) || proP.Y == waitPoint.Y)))
                            {
                            }
                            else
                            {

                                //分数等于斜率计算
                                double dDistOne = SqrtDist(proP, waitPoint);
                                double dDistTwo = SqrtDist(myPoint, proP);
                                // flg1: the angle at waitPoint is within the squared-tangent
                                // limit.
                                bool flg1 = dDistTwo < fAngleLimit * dDistOne;

                                // The window shifts one vertex forward to test the next vertex the
                                // same way.
                                startPoint = pCollection.get_Point(i);
                                waitPoint = pCollection.get_Point(i + 1);
                                myPoint = pCollection.get_Point(i + 2);

                                proP = ProPoint(myPoint, startPoint, waitPoint);
                                //下面的判断语句保证当 垂足落到了直线上，而非延长线上，其意义为：
                                //求线段夹角，必须保证垂足落到线上，否则两线段不构成夹角
                                if (!((startPoint.X != waitPoint.X) && ((System.Math.Abs(proP.X - startPoint.X) != (System.Math.Abs(proP.X - waitPoint.X) + System.Math.Abs(waitPoint.X - startPoint.X))) || proP.X == waitPoint.X)))
                                {
                                }
                                else
                                {
                                    if (!((startPoint.Y != waitPoint.Y) && ((Math.Abs(proP.Y - startPoint.Y) != (System.Math.Abs(proP.Y - waitPoint.Y) + Math.Abs(waitPoint.Y - startPoint.Y))) || proP.Y == waitPoint.Y)))
                                    {

                                    }
                                    else
                                    {

                                        double dDistSix = SqrtDist(proP, waitPoint);
                                        double dDistSev = SqrtDist(myPoint, proP);
                                        bool flg2 = dDistSev < fAngleLimit * dDistSix;

                                        //如果满足上面两式子，基本可以判断为落到了直线上
                                        //如果满足上面两式子，则该此段线打折
                                        if (flg1 && flg2)
                                        {
                                            bInflect = true;
                                        }

                                        //计数该段线打折次数
                                        if (bInflect)
                                        {
                                            // The two middle vertices of the pair are recorded,
                                            // and Contain prevents the same coordinate from being
                                            // added twice.
                                            if (!Contain(errorPoints, startPoint))
                                            {
                                                errorPoints.Add(startPoint);
                                            }

                                            if (!Contain(errorPoints, waitPoint))
                                            {
                                                errorPoints.Add(waitPoint);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                }//for循环得到的nCount次数为要计算打折"次数"的尝试
            }
            return bInflect;
        }
        /// <summary>
        /// 替代之前的CheckLine方法
        /// 因为之前一个根本问题的原因是算法的错误，现在根本解决了，不再需要里面那么多判定检查的代码
        /// </summary>
        /// <param name="pPLine"></param>
        /// <param name="fAngleTor"></param>
        /// <param name="errorPoints"></param>
        /// <returns></returns>
        private bool CheckLine2(IPolyline pPLine, double fAngleTor, out  IList<IPoint> errorPoints)
        {
            // Slides a window along the vertices and computes the interior angle at vertices i and
            // i + 1. The line counts as inflected when both are nonzero and below fAngleTor. Any
            // exception yields false with errorPoints set to null.
            try
            {
                //默认初始值为false,抛出错误的假设状态
                bool bInflect = false;
                bool flg1 = false;
                bool flg2 = false;

                double dAngl1 = 0;
                double dAngl2 = 0;

                //返回的信息
                int nPoints = 0;
                IPointCollection pCollection = pPLine as IPointCollection;
                nPoints = pCollection.PointCount;
                errorPoints = new List<IPoint>();
                // Lines with six or fewer vertices are never flagged.
                if (nPoints > 6)
                {
                    IPoint pt1, pt2, pt3;
                    bool bTmp = false;
                    // i runs from 1 to nPoints - 3, so between the two windows every interior
                    // vertex from 1 to nPoints - 2 gets its angle tested.
                    for (int i = 1; i < nPoints - 2; i++)
                    {
                        bTmp = false;
                        pt1 = pCollection.get_Point(i - 1);
                        pt2 = pCollection.get_Point(i);
                        pt3 = pCollection.get_Point(i + 1);

                        // This is the interior angle at pt2, i.e. vertex i, between its two
                        // neighbouring segments.
                        dAngl1 = Angle(pt1, pt2, pt3);
                        flg1 = dAngl1 < fAngleTor;
                        // An angle of exactly 0 means the line doubles straight back. It is
                        // excluded, so it does not count as sharp.
                        if (dAngl1 == 0)
                        {
                            flg1 = false;
                        }

                        if (flg1)
                        {
                            // The window moves one step forward, so the angle below is at vertex i
                            // + 1.
                            pt1 = pCollection.get_Point(i);
                            pt2 = pCollection.get_Point(i + 1);
                            pt3 = pCollection.get_Point(i + 2);

                            dAngl2 = Angle(pt1, pt2, pt3);
                            flg2 = dAngl2 < fAngleTor;
                            if (dAngl2 == 0)
                            {
                                flg2 = false;
                            }
                            if (flg2)
                            {
                                if (flg1 && flg2)
                                {
                                    bTmp = true;
                                }
                            }

                            // pt1 and pt2 are now vertices i and i + 1, the two sharp vertices.
                            // For example, with a tolerance of 30 and angles of 20° at vertex 3
                            // and 25° at vertex 4, both vertices are recorded. A run of sharp
                            // vertices 2, 3 and 4 gives the pairs (2,3) and (3,4), and vertex 3 is
                            // stored once.
                            if (bTmp)
                            {
                                bInflect = true;
                                if (!Contain(errorPoints, pt1))
                                {
                                    errorPoints.Add(pt1);
                                }
                                if (!Contain(errorPoints, pt2))
                                {
                                    errorPoints.Add(pt2);
                                }
                            }
                        }
                    }
                }
                return bInflect;
            }
            catch
            {
                // The out parameter must be assigned on every path, including this one.
                errorPoints = null;
                return false;
            }
        }

        /// <summary>
        /// 计算夹角
        /// </summary>
        /// <param name="pntA"></param>
        /// <param name="pntB"></param>
        /// <param name="pntC"></param>
        /// <returns></returns>
        private double Angle(IPoint pntA, IPoint pntB, IPoint pntC)
        {
            // Computes the angle at pntB with the law of cosines: cos = (|AB|² + |CB|² − |AC|²) /
            // (2·|AB|·|CB|). For example, A(1,0), B(0,0), C(0,1) gives nm = 1, dm = 1, dl = 2, so
            // cos = 0 and the angle is 90°.
            double dAngle = 0;//角度
            double cosfi = 0;//角度的余弦值
            double nm = 0;//向量ab的长度的平方
            nm = (pntA.X - pntB.X) * (pntA.X - pntB.X) + (pntA.Y - pntB.Y) * (pntA.Y - pntB.Y);
            
            double dA = Math.Sqrt(nm);
            double dm = 0;//向量cb的长度的平方
            dm = (pntC.X - pntB.X) * (pntC.X - pntB.X) + (pntC.Y - pntB.Y) * (pntC.Y - pntB.Y);
            
            double dB = Math.Sqrt(dm);
            double dl = 0;//向量ac的长度的平方
            dl = (pntA.X - pntC.X) * (pntA.X - pntC.X) + (pntA.Y - pntC.Y) * (pntA.Y - pntC.Y);
            
            double dC = Math.Sqrt(dl);

            double dTmp = 2 * dA * dB;
            if (dTmp == 0)
            {
                // A zero-length side returns 180, which is never below a sensible tolerance, so
                // repeated vertices are not reported as sharp.
                return 180;
            }

            cosfi = (nm + dm - dl) / dTmp;
            // If rounding pushes cosfi outside [-1, 1], Math.Acos returns NaN. Every comparison
            // with NaN is false, so such a vertex is not flagged.
            dAngle = Math.Acos(cosfi) * 180 / Math.PI;

            return dAngle;
        }
        /// <summary>
        /// 判断是否包含有该点
        /// </summary>
        /// <param name="errorPoints"></param>
        /// <param name="errPoint"></param>
        /// <returns></returns>
        private bool Contain(IList<IPoint> errorPoints, IPoint errPoint)
        {
            // Points count as equal when IPoint.Compare returns 0. Any exception is swallowed, and
            // the method then reports "not contained".
            bool b = false;
            try
            {
                foreach (IPoint p in errorPoints)
                {
                    b = (p.Compare(errPoint) == 0);
                    if (b)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// //求取获得这段线有几个点：  nCount作用为：计算这段线包含的点的个数。
        /// </summary>
        /// <param name="pLine"></param>
        /// <param name="nPoints"></param>
        /// <returns></returns>
        private IPointCollection CalcPLinePointRP(IPolyline pLine, out int nPoints)
        {
            //          ************************** Calc Number  点的数目 Begin **************************
            IPointCollection pPts = null;
            // The polyline is used directly as its own point collection, and its vertex count is
            // returned through nPoints.
            pPts = (IPointCollection)pLine;
            nPoints = pPts.PointCount;
            return pPts;
            //           *************************** Calc Number  点的数目 End **************************
        }
        /// <summary>
        /// 求点在线中的垂足
        /// </summary>
        /// <param name="point"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        private IPoint ProPoint(IPoint point, IPoint startPoint, IPoint endPoint)
        {
            // Returns the foot of the perpendicular from point onto the line through startPoint
            // and endPoint. Slope's -9999 marks a vertical line, and 0 marks a horizontal one.
            Point retPoint = new PointClass();
            //如果两点斜率等于0,则点的垂足点就为直线的X坐标与点的X坐标相等
            double fSlope = Slope(startPoint, endPoint);
            if (fSlope == -9999)
            {
                retPoint.X = startPoint.X;
                retPoint.Y = point.Y;
            }
            else if (fSlope == 0)
            {
                retPoint.X = point.X;
                retPoint.Y = startPoint.Y;
            }
            else
            {
                // A point already on the line is its own foot.
                if ((point.Y - startPoint.Y - (point.X - startPoint.X) * fSlope) == 0)
                {
                    retPoint.X = point.X;
                    retPoint.Y = point.Y;
                }
                else
                {
                    //求出垂足点
                    retPoint.X = (int)((point.X + System.Math.Pow(fSlope, 2) * startPoint.X + fSlope * (point.Y - startPoint.Y)) / (1 + System.Math.Pow(fSlope, 2)));
                    // Uses x = (px + m²·sx + m·(py − sy)) / (1 + m²), with y taken from the line
                    // equation. For example, start (0,0), slope 1 and point (2,0) give x = (2 + 0
                    // + 0) / 2 = 1 and y = 1.
                    retPoint.Y = (int)(fSlope * (retPoint.X - startPoint.X) + startPoint.Y);
                }
            }
            return retPoint;
        }
        /// <summary>
        /// 求线段长度
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        private double SqrtDist(IPoint pt1, IPoint pt2)
        {
            // Returns the squared distance, since no square root is taken, and returns -1 when
            // either point is null.
            if (pt1 == null || pt2 == null)
            {
                return -1;
            }
            double d = System.Math.Pow(pt2.X - pt1.X, 2) + System.Math.Pow(pt2.Y - pt1.Y, 2);

            return d;
        }

        /// <summary>
        /// 计算直线斜率:如果直线与X轴平行,返回0;如或直线与Y轴平行返回-9999
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        private double Slope(IPoint pt1, IPoint pt2)
        {
            // The X test runs first, so two identical points also return -9999.
            if (pt1.X == pt2.X)
            {
                return -9999;
            }
            if (pt1.Y == pt2.Y)
            {
                return 0;
            }

            double fSlope = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);
            return fSlope;
        }
        #endregion
    }
}
