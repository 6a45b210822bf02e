/*
 * Flags polygon features that contain a very sharp corner. CheckParaValid sorts the dataset's
 * check classes and keeps each polygon class's source feature class, both in a list and in a map
 * back to its check class. Execute then runs CheckLayer on each kept class, which reads the
 * features passing the rule's where clause, tests each shape with HasLessAngle, adds a CheckError
 * for each hit and reports progress. HasLessAngle hands the segments of each boundary ring to
 * CalculatorAngle, which measures the corner at each vertex in degrees against AngleTol.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.SystemUI;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class LessAngleCheck : CheckDatasetRuleBase
    {
        /// <summary>
        /// The default tolerance is 30 degrees.
        /// </summary>
        public LessAngleCheck()
        {
            name = "LessAngleCheck";
            aliasName = "最小锐角";
            algleTol = 30.0;
            helpString = "闭合面要素或合理的线要素不应当存在特别小的锐角。";
        }

        #region 属性
        /// <summary>
        /// The tolerance is in degrees. CalculatorAngle converts to degrees before comparing, and
        /// HasLessAngle flags only results above 0 and below this value.
        /// </summary>
        private double algleTol = 0.0;
        [Description("设置最小打折角度")]
        [Category("参数")]
        [DisplayName("角度")]
        public double AngleTol
        {
            get { return algleTol; }
            set { algleTol = value; }
        }
        #endregion

        /// <summary>
        /// These lists are not serialized, so on a deserialized rule both are null until
        /// CheckParaValid rebuilds them. In this class they are filled only there, so
        /// CheckParaValid must run before Execute on the same instance.
        /// </summary>
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;
        [NonSerialized]
        protected Dictionary<IFeatureClass, CheckClass> lstCheckClass;

        #region 方法
        public override bool CheckParaValid()
        {
            // Base validation runs first; if it fails, no list is built.
            if (base.CheckParaValid() == false)
            {
                return false;
            }
            else
            {
                int nValidCount = 0;
                string strInvalid = string.Empty;
                IFeatureClass pFeatClass = null;
                // Both collections are rebuilt on each call, so a repeated validation keeps no
                // classes from the previous run.
                this.lstFeatureClass = new List<IFeatureClass>();
                this.lstCheckClass = new Dictionary<IFeatureClass, CheckClass>();
                foreach (CheckClass chkclass in this.checkFD.CheckClassList)
                {
                    // Only polygon classes go forward; the names of all others are joined with
                    // commas into one log line.
                    if (chkclass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                    {
                        if (strInvalid == string.Empty)
                        {
                            strInvalid = chkclass.Name;
                        }
                        else
                        {
                            strInvalid = strInvalid + "," + chkclass.Name;
                        }
                    }
                    else
                    {
                        // The class is counted before its source is fetched, so a polygon class
                        // with a missing feature class still counts. If every source is missing,
                        // validation passes with an empty list and Execute checks nothing.
                        nValidCount = nValidCount + 1;
                        pFeatClass = chkclass.GetSourceFeatureClass();
                        if (pFeatClass == null)
                        {
                            base.AddLogMessage("待检数据集中参加检查的图层:" + chkclass.Name +"不存在或为空，将不会进行检查！");
                        }
                        else
                        {
                            this.lstFeatureClass.Add(pFeatClass);
                            // The map is keyed by the feature class object, so two check classes
                            // returning the same object would make Add throw.
                            this.lstCheckClass.Add(pFeatClass, chkclass);
                        }
                    }
                }
                // Validation fails only when there is no polygon class at all; other kinds are
                // logged and skipped.
                if (nValidCount == 0)
                {
                    base.AddLogMessage("待检数据集中参加拓扑的图层：" + this.checkFD.ToString() + "均不是面图层，将不会进行检查！");
                    return false;
                }
                else
                {
                    if (strInvalid != "")
                    {
                        base.AddLogMessage("待检数据集中参加拓扑的图层：" + strInvalid + "不是线图层，将不会进行检查！");
                    }
                }
                return true;
            }
        }

        public override bool Execute()
        {
            if (base.Execute() == false)
            {
                return false;
            }
            IFeatureClass pFeatClass = null;
            // A layer that fails is logged and the loop moves on; Execute still returns true.
            for (int i = 0; i < this.lstFeatureClass.Count; i++)
            {
                pFeatClass = this.lstFeatureClass[i] as IFeatureClass;
                if (this.CheckLayer(pFeatClass) == false)
                {
                    base.AddLogMessage("待检数据集中参加检查的图层:" + (pFeatClass as IDataset).Name + "检查出错！");
                }
            }
            return true;
        }

        private bool CheckLayer(IFeatureClass featureClass)
        {
            int nCount = 0;
            int i = 0;
            ProgressEventArgs args = new ProgressEventArgs();

            IQueryFilter pFilter = new QueryFilterClass();
            // The where clause is looked up by check class name through the map built in
            // CheckParaValid. A blank clause becomes null, so every feature is read.
            string strWhere = base.GetWhereClause(this, this.lstCheckClass[featureClass].Name);
            if (strWhere.Trim() == "")
            {
                pFilter.WhereClause = null;
            }
            else
            {
                pFilter.WhereClause = strWhere;
            }

            // Recycling is off, so each NextFeature call returns its own feature object. This
            // matters because every error keeps its feature in Tag.
            IFeatureCursor pFeatureCursor = featureClass.Search(pFilter, false);
            IFeature pFeature = pFeatureCursor.NextFeature();
            string name = (featureClass as IDataset).Name;
            // The count uses the same filter, so the progress total matches what the cursor
            // returns. TotalCount accumulates across all layers.
            nCount = featureClass.FeatureCount(pFilter);
            args.Count = nCount;
            base.TotalCount = base.TotalCount + nCount;
            IList<IPoint> pPointList = null;
            while (pFeature != null)
            {
                i = i + 1;
                // ShapeCopy passes a copy, so the Simplify call inside HasLessAngle cannot change
                // the stored feature's shape.
                if (HasLessAngle(pFeature.ShapeCopy, this.algleTol))
                {
                    CheckError item = new CheckError();
                    item.Rule = this;
                    item.ErrorFeatureOID = pFeature.OID;
                    item.ErrorOldOID = pFeature.OID;

                    item.Tag = pFeature; //存储要素
                    item.ExtendedAttribute = pFeature;

                    item.LayerName = name;
                    item.ErrorDescription = string.Format("要素ID为{0}的面存在最小锐角错误。", item.ErrorFeatureOID);
                    item.ExtendedAttribute = pPointList;
                    results.Add(item);
                }
                // Progress is reported for every feature read, whether or not it had an error.
                args.CurrentValue = i;
                //更新进度条
                InvokeProgress(args);
                pFeature = pFeatureCursor.NextFeature();
            }
            // The COM cursor is released right away instead of waiting for the garbage collector.
            if (System.Runtime.InteropServices.Marshal.IsComObject(pFeatureCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatureCursor);
            return true;
        }

        private static bool HasLessAngle(IGeometry pGeometry, double tolAngle)
        {
            try
            {
                IGeometry pGeo = null;
                // Simplify runs first so Boundary works on a valid shape. For a polygon, Boundary
                // is a polyline with one path per ring, and after Simplify exterior rings run
                // clockwise.
                ITopologicalOperator pTopoOp = pGeometry as ITopologicalOperator;
                pTopoOp.Simplify();
                pGeo = pTopoOp.Boundary;
                object missing = Type.Missing;
                IGeometryCollection pGeometryColl = pGeo as IGeometryCollection;
                IPolyline pPolyline = new PolylineClass();
                // A hit in any ring ends the test at once.
                for (int i = 0; i < pGeometryColl.GeometryCount; i++)
                {
                    ESRI.ArcGIS.esriSystem.IArray pSegments = new ESRI.ArcGIS.esriSystem.ArrayClass();
                    ISegmentCollection pSegmentColl = pGeometryColl.get_Geometry(i) as ISegmentCollection;
                    int j = 0;
                    for (j = 0; j < pSegmentColl.SegmentCount; j++)
                    {
                        ISegment pSeg = pSegmentColl.get_Segment(j);
                        // Segments are stored as ILine2, so CalculatorAngle works on each
                        // segment's end points.
                        pSegments.Add(pSeg as ILine2);
                    }
                    double dblMin = CalculatorAngle(pSegments, tolAngle);
                    // Zero is excluded, so a spike where a ring doubles straight back
                    // (CalculatorAngle returns 0) is not reported. The -1 "nothing found" result
                    // is never above 0, so it never counts.
                    if (dblMin < tolAngle && dblMin > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // The error is logged and the feature is treated as passing.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 处理单个线要素
        /// </summary>
        /// <param name="pArray"></param>
        /// <param name="tolAngle"></param>
        /// <returns></returns>
        private static double CalculatorAngle(ESRI.ArcGIS.esriSystem.IArray pArray, double tolAngle)
        {
            // Walks the vertices of one closed ring, where segment i meets segment i+1. It returns
            // the first angle below tolAngle, not the smallest. It returns 0 at once for a
            // doubled-back vertex, skips a straight inner vertex, returns 180 for a straight
            // closing vertex, and -1 when nothing qualifies or on error.
            try
            {
                for (int i = 0; i < pArray.Count; i++)
                {
                    ILine pLine1 = pArray.get_Element(i) as ILine;
                    if (i == pArray.Count - 1)
                    {
                        ILine2 pLine = pArray.get_Element(pArray.Count - 1) as ILine2;
                        ILine2 pLine2 = pArray.get_Element(0) as ILine2;
                        double dblLine1 = pLine.Angle;
                        double dblLine2 = pLine2.Angle;
                        double angle = 0;
                        double dbVal1, dbVal2;
                        double dbValue;

                        double x, y, x1, y1;
                        // The first vector points back from the shared vertex along the last
                        // segment, and the second points forward along the first segment, so the
                        // angle between them is the closing corner.
                        x = pLine.FromPoint.X - (pLine.ToPoint).X;
                        y = pLine.FromPoint.Y - (pLine.ToPoint).Y;
                        x1 = (pLine2.ToPoint).X - pLine2.FromPoint.X;
                        y1 = (pLine2.ToPoint).Y - pLine2.FromPoint.Y;

                        dbValue = (x * x1 + y * y1);

                        dbVal1 = (x * x + y * y) * (x1 * x1 + y1 * y1);
                        // The cosine is the dot product divided by the product of the lengths. A
                        // zero-length segment makes this 0/0, which is NaN; every later comparison
                        // on NaN is false, so that vertex is skipped.
                        dbValue = dbValue / System.Math.Sqrt(dbVal1);
                        if (dbValue >= 1.0)
                        {
                            return 0;
                        }
                        else
                        {
                            if (dbValue <= -1.0)
                            {
                                return 180;
                            }
                            else
                            {
                                dbVal2 = System.Math.Acos(dbValue);
                                // A negative cross product flips the angle, and adding a full turn
                                // maps it into 0 to 2π. The result is the corner on the right of
                                // travel: going north then east gives 90, while north then west
                                // gives 270, so clockwise rings get their inside corner.
                                if (((x) * (y1) - (x1) * (y)) < 0)
                                {
                                    dbVal2 *= -1;
                                }
                                if (dbVal2 < 0)
                                {
                                    dbVal2 += 6.28318530717957;
                                }
                                angle = 180 * dbVal2 / 3.14159265358979;
                                if (angle < tolAngle)
                                {
                                    return angle;
                                }
                                continue;
                            }
                        }
                    }
                    else
                    {
                        ILine2 pLine = pArray.get_Element(i) as ILine2;
                        ILine2 pLine2 = pArray.get_Element(i + 1) as ILine2;
                        double dblLine1 = pLine.Angle;
                        double dblLine2 = pLine2.Angle;
                        double angle = 0;
                        double dbVal1, dbVal2;
                        double dbValue;

                        double x, y, x1, y1;
                        // The first vector points back along segment i from the shared vertex, and
                        // the second points forward along segment i+1.
                        x = pLine.FromPoint.X - (pLine.ToPoint).X;
                        y = pLine.FromPoint.Y - (pLine.ToPoint).Y;
                        x1 = (pLine2.ToPoint).X - pLine2.FromPoint.X;
                        y1 = (pLine2.ToPoint).Y - pLine2.FromPoint.Y;

                        dbValue = (x * x1 + y * y1);

                        dbVal1 = (x * x + y * y) * (x1 * x1 + y1 * y1);
                        dbValue = dbValue / System.Math.Sqrt(dbVal1);
                        if (dbValue >= 1.0)
                        {
                            return 0;
                        }
                        else
                        {
                            if (dbValue <= -1.0)
                            {
                                continue;
                            }
                            else
                            {
                                dbVal2 = System.Math.Acos(dbValue);
                                if (((x) * (y1) - (x1) * (y)) < 0)
                                {
                                    dbVal2 *= -1;
                                }
                                if (dbVal2 < 0)
                                {
                                    dbVal2 += 6.28318530717957;
                                }
                                // Worked example for (0,1)->(10,0) then (10,0)->(0,0): the vectors
                                // are (-10,1) and (-10,0). The cosine is 100/√10100 ≈ 0.995 and
                                // acos ≈ 0.0997 rad. The cross product is 10, so the sign stays
                                // and the angle is about 5.71°, below the default 30.
                                angle = 180 * dbVal2 / 3.14159265358979;

                                if (angle < tolAngle)
                                {
                                    return angle;
                                }
                                continue;
                            }
                        }
                    }
                }
                // This is reached when no vertex falls below the tolerance, including when the
                // segment list is empty.
                return -1;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                // The error is logged and -1 is returned, so HasLessAngle treats the ring as
                // passing.
                return -1;
            }
        }

        #endregion
    }
}
