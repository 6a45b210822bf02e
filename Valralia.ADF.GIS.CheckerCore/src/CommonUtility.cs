/*
 * Static helpers for checking edge-matching between adjacent map sheets. The helpers build strip
 * or rectangle polygons from lines and points, and pull features out of selection sets or cursors,
 * filtered by whether each feature lies mostly inside a sheet geometry. They also decide whether
 * two features across a seam match by distance, shape and attribute values, find the seam segment
 * of a sheet boundary, and read a sheet elevation-interval table and spatial reference details.
 * GetMatchLine supplies the seam segment and its orientation that the seam-aware CanMatch2Features
 * overloads take, FeatureInGeometry drives the filtered GetFeatures overloads, and
 * CompareAttribute and GetFeatureOID are shared by several methods. The class holds no fields, so
 * calls share no state and need no order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Valralia.ADF.MIS.Utility;
using System.IO;
using Valralia.ADF.MIS.Utility.CommonClass;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class CommonUtility
    {
        #region 公共方法（非数据库操作相关）
        /// <summary>
        /// 按给定距离在平面坐标系下生成面（忽略大地坐标系）
        /// </summary>
        public static IGeometry BufferFlat(IGeometry pGeo, double distance)
        {
            // Builds a polygon from the input's vertices by plain coordinate offsets, with no
            // buffer operator and no spatial reference handling; null comes back for any other
            // geometry type or if a step throws.
            IPoint pP1 = null;
            IPoint pNewPoint = null;
            IPolygon pPolygon = new PolygonClass();

            IPolygon pPy = null;
            object O = Type.Missing;
            object O1 = Type.Missing;
            try
            {
                // A point gives a square of side 2 * distance centred on it, added clockwise:
                // point (100, 200) with distance 5 gives (95,195), (95,205), (105,205), (105,195).
                if (pGeo.GeometryType == esriGeometryType.esriGeometryPoint)//点
                {
                    pP1 = pGeo as IPoint;
                    IPointCollection pPoints = new PolygonClass();
                    pNewPoint = new PointClass();
                    pNewPoint.PutCoords(pP1.X - distance, pP1.Y - distance);
                    pPoints.AddPoint(pNewPoint, ref O, ref O1);
                    pNewPoint = new PointClass();
                    pNewPoint.PutCoords(pP1.X - distance, pP1.Y + distance);
                    pPoints.AddPoint(pNewPoint, ref O, ref O1);
                    pNewPoint = new PointClass();
                    pNewPoint.PutCoords(pP1.X + distance, pP1.Y + distance);
                    pPoints.AddPoint(pNewPoint, ref O, ref O1);
                    pNewPoint = new PointClass();
                    pNewPoint.PutCoords(pP1.X + distance, pP1.Y - distance);
                    pPoints.AddPoint(pNewPoint, ref O, ref O1);
                    pPy = pPoints as IPolygon;
                    return pPy;
                }
                else if (pGeo.GeometryType == esriGeometryType.esriGeometryPolyline)//线
                {
                    // A line gives a band: first its vertices shifted by +distance in both x and
                    // y, then its original vertices in reverse order, so line (0,0)-(10,0) with
                    // distance 1 yields (1,1), (11,1), (10,0), (0,0).
                    IPolyline pPyLn = pGeo as IPolyline;
                    IPointCollection pPtCol = pPolygon as IPointCollection;
                    pPtCol.AddPointCollection(pPyLn as IPointCollection);
                    // The polygon starts empty, so this loop covers exactly the line's points
                    // added just above and shifts each by (distance, distance).
                    for (int i = 0; i < pPtCol.PointCount; i++)
                    {
                        IPoint pPt = pPtCol.get_Point(i);
                        pPt.PutCoords(pPt.X + distance, pPt.Y + distance);
                        pPtCol.UpdatePoint(i, pPt);
                    }
                    IPointCollection pPtc = pPyLn as IPointCollection;
                    // Walking the original line backwards closes the band without the ring
                    // crossing itself between the shifted run and the original run.
                    for (int i = pPtc.PointCount - 1; i >= 0; i--)
                    {
                        IPoint pPt = pPtc.get_Point(i);
                        pPtCol.AddPoint(pPt, ref O, ref O1);
                    }
                    pPy = pPtCol as IPolygon;
                    return pPy;
                }
                else if (pGeo.GeometryType == esriGeometryType.esriGeometryPolygon)
                {
                    // A polygon gives a copy shifted by distance in x and y; the polygon passed in
                    // is left as it was.
                    IPointCollection pPtCol = (pGeo as IClone).Clone() as IPointCollection;
                    // Every vertex, the closing one included, moves by the same (distance,
                    // distance), so with distance 2 a vertex at (3,4) becomes (5,6); shape and
                    // area are kept.
                    for (int i = 0; i < pPtCol.PointCount; i++)
                    {
                        IPoint pPt = pPtCol.get_Point(i);
                        pPt.PutCoords(pPt.X + distance, pPt.Y + distance);
                        pPtCol.UpdatePoint(i, pPt);
                    }
                    pPy = pPtCol as IPolygon;
                    return pPy;
                }
            }
            catch (Exception)
            {
               
            }
            // Reached for geometry types other than point, polyline and polygon, or after an
            // exception, so the result is null in those cases.
            return pPy;
        }

        /// <summary>
        /// 获取最小值
        /// </summary>
        public static double GetMinValue(double[] Values, ref int MinValueIndex)
        {
            // Returns the smallest value and writes its index; the comparison is strict, so ties
            // keep the earliest index, e.g. {4, 2, 2} gives 2 at index 1. An empty or null array
            // throws inside the try, which sets the index to -1 and returns 0.
            try
            {
                double minValue = Convert.ToDouble(Values[0]);
                MinValueIndex = 0;
                // A single element returns at once with index 0, the same result the loop would
                // give.
                if (Values.Length == 1)
                {
                    MinValueIndex = 0;
                    return minValue;
                }
                else
                {
                    for (int i = 1; i < Values.Length; i++)
                    {
                        double dblvalue = Convert.ToDouble(Values[i]);
                        if (dblvalue < minValue)
                        {
                            MinValueIndex = i;
                            minValue = dblvalue;
                        }
                    }
                    return minValue;
                }
            }
            catch
            {
                // The -1 index is the only way to tell a failure from a genuine minimum of 0.
                MinValueIndex = -1;
                return 0;
            }
        }

        /// <summary>
        /// 来自合并长短线，取最大值
        /// </summary>
        public static double GetMaxValue(double[] Values, ref int MaxValueIndex)
        {
            // Mirror of the double[] minimum search with > instead of <; ties again keep the first
            // index, so {3, 7, 7} gives 7 at index 1, and empty or null input gives 0 with index
            // -1.
            try
            {
                double value = Convert.ToDouble(Values[0]);
                MaxValueIndex = 0;
                if (Values.Length == 1)
                {
                    MaxValueIndex = 0;
                    return value;
                }
                else
                {
                    for (int i = 1; i < Values.Length; i++)
                    {
                        double dblvalue = Convert.ToDouble(Values[i]);
                        if (dblvalue > value)
                        {
                            MaxValueIndex = i;
                            value = dblvalue;
                        }
                    }
                    return value;
                }
            }
            catch
            {
                MaxValueIndex = -1;
                return 0;
            }
        }

        /// <summary>
        /// 获取最小值
        /// </summary>
        private object GetMinValue(object[] Values, ref int MinValueIndex)
        {
            try
            {
                double minValue = Convert.ToDouble(Values[0]);
                MinValueIndex = 0;
                if (Values.Length == 1)
                {
                    MinValueIndex = 0;
                    // The success result is a boxed double, while the failure path at the end
                    // returns a boxed int 0, so callers that unbox should convert rather than
                    // cast.
                    return minValue;
                }
                else
                {
                    for (int i = 1; i < Values.Length; i++)
                    {
                        double dblvalue = Convert.ToDouble(Values[i]);
                        if (dblvalue < minValue)
                        {
                            MinValueIndex = i;
                            minValue = dblvalue;
                        }
                    }
                    return minValue;
                }
            }
            catch
            {
                MinValueIndex = -1;
                return 0;
            }
        }
        #endregion 公共方法


        #region 地理处理相关（SelectionSet < == > List）
        /// <summary>
        ///  根据feature选择集计算要素集列表
        /// </summary>
        /// <param name="arrayFeatures">feature列表</param>
        /// <param name="SelectionSet">要素选择集</param>
        public static bool GetFeatures(ISelectionSet SelectionSet,ref List<IFeature> arrayFeatures)
        {
            try
            {
                // The caller's list is emptied first, so a false result leaves it empty or holding
                // the features read before the failure.
                arrayFeatures.Clear();
                ICursor Cursor = null;
                IFeatureCursor pfeatcursor = null;
                // A null filter returns every selected row; non-recycling mode gives each row its
                // own object, which is required because the features are kept in the list after
                // the cursor moves on.
                SelectionSet.Search(null, false, out Cursor);
                pfeatcursor = Cursor as IFeatureCursor;
                // A cursor that is not a feature cursor yields false with the list already
                // cleared.
                if (pfeatcursor == null)
                    return false;
                IFeature pFeat = null;
                pFeat = pfeatcursor.NextFeature();
                while (pFeat != null)
                {
                    arrayFeatures.Add(pFeat);
                    pFeat = pfeatcursor.NextFeature();
                }
                // The cursor's COM reference is released after the loop; the features placed in
                // the list remain referenced by the list.
                if (Marshal.IsComObject(pfeatcursor)) Marshal.ReleaseComObject(pfeatcursor);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 根据要素选择集获取要素列表
        /// </summary>
        public static bool GetFeatures(ISelectionSet SelectionSet, ref List<IFeature> arrayFeatures, int InOrOut, IGeometry pMatchGeo)
        {
            try
            {
                // InOrOut 0 keeps features that FeatureInGeometry judges mostly inside pMatchGeo
                // and 1 keeps the rest; any other value walks every feature, adds none and still
                // returns true.
                arrayFeatures.Clear();
                ICursor Cursor = null;
                IFeatureCursor pfeatcursor = null;
                SelectionSet.Search(null, false, out Cursor);
                pfeatcursor = Cursor as IFeatureCursor;
                if (pfeatcursor == null)
                    return false;
                IFeature pCurFeat = pfeatcursor.NextFeature();
                while (pCurFeat != null)
                {
                    if (InOrOut == 0)
                    {
                        if (FeatureInGeometry(pCurFeat, pMatchGeo))
                            arrayFeatures.Add(pCurFeat);
                    }
                    else if (InOrOut == 1)
                    {
                        if (!FeatureInGeometry(pCurFeat, pMatchGeo))
                            arrayFeatures.Add(pCurFeat);
                    }
                    pCurFeat = pfeatcursor.NextFeature();
                    // DoEvents pumps pending window messages between features so the UI keeps
                    // responding on large selections; UI event handlers can therefore run in the
                    // middle of this loop.
                    Application.DoEvents();
                }
                if (Marshal.IsComObject(pfeatcursor)) Marshal.ReleaseComObject(pfeatcursor);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 根据要素选择集弄出要素字典
        /// </summary>
        /// <param name="SelectionSet">选择集</param>
        /// <param name="arrayFeatures">要素字典</param>
        public static bool GetFeatures(ISelectionSet SelectionSet, ref Dictionary<int,IFeature> arrayFeatures, int InOrOut, IGeometry pMatchGeo)
        {
            try
            {
                // Features are keyed by GetFeatureOID; Dictionary.Add throws on a repeated key,
                // for example two features whose OID cannot be read and both map to -1, which ends
                // in the catch and returns false with the entries added so far left in place.
                arrayFeatures.Clear();
                ICursor Cursor = null;
                IFeatureCursor pfeatcursor = null;
                SelectionSet.Search(null, false, out Cursor);
                int oid = -1;
                pfeatcursor = Cursor as IFeatureCursor;
                if (pfeatcursor == null)
                    return false;
                IFeature pCurFeat = pfeatcursor.NextFeature();
                while (pCurFeat != null)
                {
                    if (InOrOut == 0)
                    {
                           if(FeatureInGeometry(pCurFeat, pMatchGeo))
                           {
                               oid = GetFeatureOID(pCurFeat);
                               arrayFeatures.Add(oid,pCurFeat);
                           }
                    }
                    else if (InOrOut == 1)
                    {
                      if(!FeatureInGeometry(pCurFeat, pMatchGeo))
                      {
                          oid = GetFeatureOID(pCurFeat);
                          arrayFeatures.Add(oid,pCurFeat);
                      }
                    }
                    pCurFeat = pfeatcursor.NextFeature();
                    Application.DoEvents();
                }
                if (Marshal.IsComObject(pfeatcursor)) Marshal.ReleaseComObject(pfeatcursor);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 得到不在给定要素数组中的要素
        /// </summary>
        public static List<IFeature> GetFeaturesNotInList(ISelectionSet SelectionSet, List<int> NotInArrayFeatures)
        {
            // Keeps every selected feature whose OID is absent from NotInArrayFeatures;
            // List.Contains scans linearly, so cost grows with the product of both sizes. The
            // result is never null: failures return whatever was collected up to that point.
            List<IFeature> featurelist = new List<IFeature>();
            try
            {
                ICursor Cursor = null;
                IFeatureCursor pfeatcursor = null;
                SelectionSet.Search(null, false, out Cursor);
                pfeatcursor = Cursor as IFeatureCursor;
                if (pfeatcursor == null)
                    return featurelist;
                IFeature pCurFeat = pfeatcursor.NextFeature();
                while (pCurFeat != null)
                {
                        int oid = GetFeatureOID(pCurFeat);
                        if (!NotInArrayFeatures.Contains(oid))
                        {
                            featurelist.Add(pCurFeat);
                        }
                    pCurFeat = pfeatcursor.NextFeature();
                    Application.DoEvents();

                }
                if (Marshal.IsComObject(pfeatcursor)) Marshal.ReleaseComObject(pfeatcursor);
                return featurelist;
            }
            catch
            {
                return featurelist;
            }
        }

        /// <summary>
        /// 获取要素列表
        /// </summary>
        public static bool GetFeatures(IFeatureCursor insideFeatureCursor, ref List<IFeature> arrayFeatures, int InOrOut, IGeometry pMatchGeo)
        {
            try
            {
                // The cursor belongs to the caller and is not released here; on return it has been
                // read to its end, or to where an exception stopped it. The list is cleared even
                // when the cursor is null.
                arrayFeatures.Clear();
                if (insideFeatureCursor == null)
                    return false;
                IFeature pFeat = null;
                pFeat = insideFeatureCursor.NextFeature();
                while (pFeat != null)
                {
                    if (InOrOut == 0)
                    {
                            if (FeatureInGeometry(pFeat, pMatchGeo))
                            {
                                arrayFeatures.Add(pFeat);
                            }
                    }
                    else if (InOrOut == 1)
                    {
                            if (!FeatureInGeometry(pFeat, pMatchGeo))
                            {
                                arrayFeatures.Add(pFeat);
                            }
                    }
                    pFeat = insideFeatureCursor.NextFeature();
                    Application.DoEvents();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion 地理处理相关 

        /// <summary>
        /// 判断要素相交，只针对图幅内容
        /// </summary>
        private static bool FeatureInGeometry(IFeature pFea, IGeometry pGeo)
        {
            // Decides whether a feature lies mostly within pGeo: a polyline by more than half of
            // its length, a polygon by more than half of its area; any other shape type, a null
            // argument or an exception gives false.
            if (pFea == null || pGeo == null)
                return false;
            try
            {
                if (pFea.Shape.GeometryType == esriGeometryType.esriGeometryPolyline)
                {
                    // pGeo is simplified in place when it is not simple, because the topological
                    // operators need simple geometry; the caller's geometry object can therefore
                    // change.
                    ITopologicalOperator2 pTopo = pGeo as ITopologicalOperator2;
                    if (pTopo == null)
                        return false;
                    if (!pTopo.IsSimple)
                    {
                        pTopo.Simplify();
                    }

                    IGeometry pG = pFea.ShapeCopy;
                    // The feature copy is projected into pGeo's reference only when the copy has
                    // an unknown coordinate system and pGeo does not; in every other case both are
                    // used as they come.
                    if (pG.SpatialReference is IUnknownCoordinateSystem &&  !(pGeo.SpatialReference is IUnknownCoordinateSystem))
                    {
                        pG.Project(pGeo.SpatialReference);
                    }

                    // The part of the line within pGeo must be longer than half the line, strictly.
                    // With a line 10 long, 6 within counts and 5 does not.
                    IGeometry pInter = pTopo.Intersect(pG, esriGeometryDimension.esriGeometry1Dimension);
                    if (pInter == null)
                        return false;
                    if (pInter.IsEmpty)
                        return false;

                    // The length the intersection is measured against comes from a fresh
                    // ShapeCopy, not from the copy pG that may have been projected.
                    IPolyline pLn = pFea.ShapeCopy as IPolyline;
                    if ((pInter as IPolyline).Length > pLn.Length * 0.5)
                        return true;

                }
                else if (pFea.Shape.GeometryType == esriGeometryType.esriGeometryPolygon)
                {
                    // Polygons skip the simplify step; with a feature area of 100, an intersection
                    // of 50.0 is not enough and 50.1 is, since the test is strictly greater than
                    // half.
                    ITopologicalOperator pTopo = pGeo as ITopologicalOperator;
                    if (pTopo == null)
                        return false;

                    IGeometry pG = pFea.ShapeCopy;
                    if (pG.SpatialReference is IUnknownCoordinateSystem && !(pGeo.SpatialReference is IUnknownCoordinateSystem))
                    {
                        pG.Project(pGeo.SpatialReference);
                    }

                    IGeometry pInter = pTopo.Intersect(pG, esriGeometryDimension.esriGeometry2Dimension);
                    if (pInter == null)
                        return false;
                    if (pInter.IsEmpty)
                        return false;
                    IArea pArea = pInter as IArea;
                    IArea pArea2 = pFea.ShapeCopy as IArea;

                    if (pArea.Area > pArea2.Area * 0.5)
                        return true;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the method falls through to return false.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
            return false;
        }

        /// <summary>
        /// 求Feature中点
        /// </summary>
        private static IPoint GetCenterPoint(IGeometry pGeometry)
        {
            // A point input returns the same point object; any other geometry gets a new point at
            // its envelope centre, e.g. envelope X 2..10 and Y 0..4 gives (6, 2).
            IPoint pPoint = null;
            try
            {
                if (pGeometry.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    pPoint = pGeometry as IPoint;
                }
                else
                {
                    pPoint = new PointClass();
                    IEnvelope pEnvelop = pGeometry.Envelope;
                    double dblX = (pEnvelop.XMax - pEnvelop.XMin) / 2 + pEnvelop.XMin;
                    double dblY = (pEnvelop.YMax - pEnvelop.YMin) / 2 + pEnvelop.YMin;
                    pPoint.PutCoords(dblX, dblY);
                }
            }
            catch
            { }
            // A null geometry throws before the point is created and null is returned; if the
            // envelope read fails after creation, the point comes back without coordinates.
            return pPoint;
        }

        /// <summary>
        /// 线生成多边形
        /// </summary>
        public static IPolygon LineBuffer(ISegment pSegment, double tolerance)
        {
            // Builds a rectangle of width tolerance on one side of the segment. With asRatio
            // false, 0 and Length are the two end positions, and the negative length places each
            // normal on the side opposite a positive one; e.g. (0,0)-(10,0) with tolerance 2 gives
            // corners (0,0), (10,0), (10,±2), (0,±2).
            IPointCollection pPointCollection = new PolygonClass();
            ILine pLine = new LineClass();
            ILine pLineOpposite = new LineClass();
            pSegment.QueryNormal(esriSegmentExtension.esriExtendAtFrom, 0, false, -1 * tolerance, pLine);
            pSegment.QueryNormal(esriSegmentExtension.esriExtendAtFrom, pSegment.Length, false, -1 * tolerance, pLineOpposite);
            object o = Type.Missing;
            object o1 = Type.Missing;
            // The ring runs from, to, offset-to, offset-from and repeats the start point, so it is
            // closed explicitly.
            pPointCollection.AddPoint(pSegment.FromPoint, ref o, ref o1);
            pPointCollection.AddPoint(pSegment.ToPoint, ref o, ref o1);
            pPointCollection.AddPoint(pLineOpposite.ToPoint, ref o, ref o1);
            pPointCollection.AddPoint(pLine.ToPoint, ref o, ref o1);
            pPointCollection.AddPoint(pSegment.FromPoint, ref o, ref o1);
            IPolygon pPoly = pPointCollection as IPolygon;
            return pPoly;
        }

        /// <summary>
        /// 线生成多边形
        /// </summary>
        public static IPolygon LineBuffer(IPolyline polyLine, double tolerance)
        {
            // Builds a strip along a whole polyline by joining two chains: the line's own
            // vertices, and offset points at the line's start and at the end of each segment. E.g.
            // (0,0)-(10,0)-(10,10) with tolerance 1 gets offsets at the start of the first
            // segment, the end of the first and the end of the second. At a bend only the incoming
            // segment's end is offset.
            IPointCollection pPointCollection = new PolygonClass();
            ILine pLine = new LineClass();
            ILine pLineOpposite = new LineClass();
            IPointCollection pPointCollection1 = new PolygonClass();
            IPointCollection pPointCollection2 = new PolygonClass();
            IPoint pStopPoint = null;
            object O = Type.Missing;
            object O1 = Type.Missing;
            ISegmentCollection pSegmentCollection=polyLine as ISegmentCollection;
            ISegment pSegment = null;
            for (int i = 0; i < pSegmentCollection.SegmentCount; i++)
            {
                pSegment = pSegmentCollection.get_Segment(i);
                // Only the first segment seeds both chains with its start point and that point's
                // offset; pStopPoint also closes the ring at the end. The polyline must have at
                // least one segment for pStopPoint to be set.
                if (pStopPoint == null)
                {
                    pStopPoint = pSegment.FromPoint;
                    pSegment.QueryNormal(esriSegmentExtension.esriExtendAtFrom, 0, false, -1 * tolerance, pLine);
                    pPointCollection1.AddPoint(pStopPoint, ref O, ref O1);
                    pPointCollection2.AddPoint(pLine.ToPoint, ref O, ref O1);
                }
                pSegment.QueryNormal(esriSegmentExtension.esriExtendAtFrom, pSegment.Length, false, -1 * tolerance, pLineOpposite);
                pPointCollection1.AddPoint(pSegment.ToPoint, ref O, ref O1);
                pPointCollection2.AddPoint(pLineOpposite.ToPoint, ref O, ref O1);
            }
            IPointCollection pPointCollection3 = new PolygonClass();
            // The offset chain is reversed so the ring runs out along the line and back along the
            // offsets.
            for (int i = pPointCollection2.PointCount - 1; i >= 0; i--)
            {
                pPointCollection3.AddPoint(pPointCollection2.get_Point(i),ref O,ref O1);
            }
            pPointCollection.AddPointCollection(pPointCollection1);
            pPointCollection.AddPointCollection(pPointCollection3);
            pPointCollection.AddPoint(pStopPoint, ref O, ref O1);
            IPolygon pPoly = pPointCollection as IPolygon;
            return pPoly;
        }

        /// <summary>
        /// 返回一条平移线
        /// </summary>
        public static ILine GetParallelLine(ILine line, double tolerance)
        {
            // Returns a copy of the line of the same length, shifted sideways by tolerance, made
            // from the tips of the normals at both ends; e.g. (0,0)-(10,0) with tolerance 2 gives
            // (0,±2)-(10,±2), and -2 gives the other side.
            ILine pLine =new LineClass();
            ILine pLineFrom = new LineClass();
            ILine pLineTo = new LineClass();
            line.QueryNormal(esriSegmentExtension.esriExtendAtFrom, 0, false, -1 * tolerance, pLineFrom);
            line.QueryNormal(esriSegmentExtension.esriExtendAtFrom, line.Length, false, -1 * tolerance, pLineTo);
            pLine.FromPoint = pLineFrom.ToPoint;
            pLine.ToPoint = pLineTo.ToPoint;
            return pLine;
        }

        /// <summary>
        /// 返回一条平移线
        /// </summary>
        public static ILine GetParallelLine(ISegment pSegment, double tolerance)
        {
            // Same construction for any segment; an ILine argument binds to the ILine overload,
            // which is the more specific one.
            ILine pLine = new LineClass();
            ILine pLineFrom = new LineClass();
            ILine pLineTo = new LineClass();
            pSegment.QueryNormal(esriSegmentExtension.esriExtendAtFrom, 0, false, -1 * tolerance, pLineFrom);
            pSegment.QueryNormal(esriSegmentExtension.esriExtendAtFrom, pSegment.Length, false, -1 * tolerance, pLineTo);
            pLine.FromPoint = pLineFrom.ToPoint;
            pLine.ToPoint = pLineTo.ToPoint;
            return pLine;
        }

        /// <summary>
        /// 判断两个要素是否匹配的处理（距离及属性）
        /// </summary>
        /// <returns>0 不能比较；-1 不匹配；-2 属性不匹配；1 匹配</returns>
        public static int CanMatch2Features2(IFeature pFea1, IFeature pFea2, double tolerance, List<int> fieldIndexList)
        {
            if (pFea1 == null || pFea2 == null)
            {
                return 0;
            }

            // Shapes are read through Shape rather than ShapeCopy. Touching or overlapping shapes
            // give distance 0, and a distance exactly equal to tolerance still passes because the
            // test is strictly greater.
            IProximityOperator pProxi1 = pFea1.Shape as IProximityOperator;
            pProxi1.ReturnDistance(pFea2.Shape);
            if (pProxi1.ReturnDistance(pFea2.Shape) > tolerance)
            {
                return -1;//不匹配
            }

            // Attributes are only compared once the distance check has passed, so a far-apart pair
            // reports -1 even when its attributes also differ.
            if (!CompareAttribute(pFea1, pFea2, fieldIndexList))
            {
                return -2;//属性不匹配
            }

            return 1;
        }


        /// <summary>
        /// 判断两个要素是否匹配的处理
        /// 面要素：与接边线两侧的平行线求交判断是否匹配
        /// 线要素：距离及属性匹配
        /// </summary>
        /// <returns>0 不能比较；-1 不匹配；-2 属性不匹配；1 匹配</returns>
        public static int CanMatch2Features(IFeature pFea1, IFeature pFea2, ISegment pSegment, bool isVertix, double tolerance, List<int> fieldIndexList)
        {
            if (pFea1 == null || pFea2 == null)
            {
                return 0;
            }
            // Same distance gate as the other overloads; after it, polygons also face a seam test,
            // while lines and points go straight to the attribute comparison.
            IProximityOperator pProxi1 = pFea1.Shape as IProximityOperator;
            pProxi1.ReturnDistance(pFea2.Shape);
            if (pProxi1.ReturnDistance(pFea2.Shape) > tolerance)
            {
                return -1;//不匹配
            }

            if (pFea1.Shape.GeometryType == esriGeometryType.esriGeometryPolygon)
            {
                try
                {
                    //判断边界线和图框线之间是否在容限范围内
                    ITopologicalOperator top1 = pFea1.ShapeCopy as ITopologicalOperator;
                    ITopologicalOperator top2 = pFea2.ShapeCopy as ITopologicalOperator;
                    // GetParallelLine with -tolerance and +tolerance gives probe lines on opposite
                    // sides of the seam; pFea1 is cut by the first and pFea2 by the second, so
                    // which feature is probed on which side depends on the segment's direction and
                    // on argument order.
                    ILine line = GetParallelLine(pSegment, -1 * tolerance);
                    ILine line1 = GetParallelLine(pSegment, tolerance);
                    object O = Type.Missing;
                    object O1 = Type.Missing;
                    //构造平行线的上下线
                    IPolyline polyline = new PolylineClass();
                    IPointCollection ptCol = polyline as IPointCollection;
                    ptCol.AddPoint(line.FromPoint, ref O, ref O1);
                    ptCol.AddPoint(line.ToPoint, ref O, ref O1);

                    IPolyline polyline1 = new PolylineClass();
                    IPointCollection ptCol1 = polyline1 as IPointCollection;
                    ptCol1.AddPoint(line1.FromPoint, ref O, ref O1);
                    ptCol1.AddPoint(line1.ToPoint, ref O, ref O1);
                    //两个图斑和平行线求交取交集的envelope
                    IGeometry geo = top1.Intersect(polyline,esriGeometryDimension.esriGeometry1Dimension);
                    IGeometry geo1 = top2.Intersect(polyline1,esriGeometryDimension.esriGeometry1Dimension);
                    bool isIntersect = false;
                    // isVertix true means a vertical seam, so the two stretches are compared as Y
                    // intervals; otherwise as X intervals. If the larger end-to-end gap reaches
                    // the sum of both lengths, the intervals do not overlap (touching counts as
                    // not overlapping): Y 0..4 and 6..9 give max(2, 9) = 9 >= 4 + 3, hence -1,
                    // while Y 0..4 and 2..6 give 6 < 8 and go on.
                    if (isVertix)
                    {
                        double double_height1 = Math.Abs(geo.Envelope.YMax - geo1.Envelope.YMin);
                        double double_height2 = Math.Abs(geo.Envelope.YMin - geo1.Envelope.YMax);
                        double double_height = double_height1 > double_height2 ? double_height1 : double_height2;
                        isIntersect = double_height >= geo.Envelope.Height + geo1.Envelope.Height;
                    }
                    else
                    {
                        double double_width1 = Math.Abs(geo.Envelope.XMax - geo1.Envelope.XMin);
                        double double_width2 = Math.Abs(geo.Envelope.XMin - geo1.Envelope.XMax);
                        double double_width = double_width1 > double_width2 ? double_width1 : double_width2;
                        isIntersect = double_width >= geo.Envelope.Width + geo1.Envelope.Width;
                    }
                    //两个交集的envelope互不重叠则判断为不匹配
                    if (isIntersect)
                    {
                        return -1;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the seam test is logged and the polygon is then judged on
                    // attributes alone, as if the seam test had passed.
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                }
            }


            //判断属性是否匹配
            if (!CompareAttribute(pFea1, pFea2, fieldIndexList))
            {
                return -2;//属性不匹配
            }

            return 1;
        }


        /// <summary>
        /// 判断两个要素是否匹配的处理
        /// 面要素：两个图斑缓冲后求交，按交集宽度判断是否匹配
        /// 线要素：距离及属性匹配
        /// </summary>
        /// <returns>0 不能比较；-1 不匹配；-2 属性不匹配；1 匹配</returns>
        public static int CanMatch2Features(IFeature pFea1, IFeature pFea2, bool isVertix, double tolerance, List<int> fieldIndexList)
        {
            if (pFea1 == null || pFea2 == null)
            {
                return 0;
            }
            // Same distance gate; polygons are then buffered by tolerance and the overlap of the
            // two buffers is measured along the seam direction given by isVertix.
            IProximityOperator pProxi1 = pFea1.Shape as IProximityOperator;
            pProxi1.ReturnDistance(pFea2.Shape);
            if (pProxi1.ReturnDistance(pFea2.Shape) > tolerance)
            {
                return -1;//不匹配
            }

          
            if (pFea1.Shape.GeometryType == esriGeometryType.esriGeometryPolygon)
            {
                try
                {
                    ITopologicalOperator top1 = pFea1.ShapeCopy as ITopologicalOperator;
                    ITopologicalOperator top2 = pFea2.ShapeCopy as ITopologicalOperator;
                    //两个图斑缓冲后求交

                    IGeometry geo = top1.Buffer(tolerance);
                    IGeometry geo1 = top2.Buffer(tolerance);
                    ITopologicalOperator top = geo as ITopologicalOperator;
                    IGeometry geo2 =top.Intersect(geo1, esriGeometryDimension.esriGeometry2Dimension);
                    double double_height = 0;
                    if (isVertix)
                    {
                        double_height = geo2.Envelope.Height;
                    }
                    else
                    {
                        double_height = geo2.Envelope.Width;
                    }
                    // The overlap's extent along the seam must reach ten times the tolerance: with
                    // tolerance 0.5 an overlap 4.9 long gives -1 and one 5.0 long goes on to the
                    // attribute check.
                    if (double_height < 10 * tolerance)
                    {
                        return -1;
                    }
                }
                catch (Exception ex)
                {
                    // As in the seam-probe overload, an exception here is logged and the pair is
                    // then judged on attributes alone.
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                }

            }


            //判断属性是否匹配
            if (!CompareAttribute(pFea1, pFea2, fieldIndexList))
            {
                return -2;//属性不匹配
            }

            return 1;
        }

        /// <summary>
        /// 判断两个要素是否匹配的处理（距离及属性）
        /// </summary>
        /// <returns>0 不能比较；-1 不匹配；-2 属性不匹配；1 匹配</returns>
        public static int CanMatch2Features(IFeature pFea1, IFeature pFea2, IEnvelope Range, double tolerance, List<int> fieldIndexList)
        {
            if (pFea1 == null || pFea2 == null)
            {
                return 0;
            }

            #region 考虑同图内相交的情况
            // Result depends on the distance gate and the attribute comparison only, exactly as in
            // CanMatch2Features2.
            IProximityOperator pProxi1 = pFea1.Shape as IProximityOperator;
            pProxi1.ReturnDistance(pFea2.Shape);
            if (pProxi1.ReturnDistance(pFea2.Shape) > tolerance)
            {
                return -1;//不匹配
            }

            if (!CompareAttribute(pFea1, pFea2, fieldIndexList))
            {
                return -2;//属性不匹配
            }
            #endregion

            return 1;
        }
       

        /// <summary>
        /// 判断给定的两个要素是否匹配
        /// </summary>
        public static bool CanMatch2Features(IFeature pFea1, IFeature pFea2, double tolerance, List<int> fieldIndexList)
        {
            if (pFea1 == null || pFea2 == null)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// 判断两个要素是否在容限内
        /// </summary>
        public static bool CanMatch2Features(IFeature pFea1, IFeature pFea2, double tolerance)
        {
            if (pFea1 == null || pFea2 == null)
            {
                return false;
            }
            // Works on shape copies and returns true when the closest distance is at most
            // tolerance, equality included; the result is the same as InTolerance.
            IProximityOperator pro1 = pFea1.ShapeCopy as IProximityOperator;
            if (pro1.ReturnDistance(pFea2.ShapeCopy) > tolerance)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据地理距离判断两个要素是否满足容限以及属性是否相等
        /// </summary>
        /// <param name="fieldIndexList">属性ID集合</param>
        public static bool CanMatch2Features(IFeature pFea1, IFeature pFea2, double tolerance, List<int> fieldIndexList,ref enumMatchErrorType ErrType)
        {
            // Checks run in a fixed order and the first one to fail sets ErrType: missing feature,
            // then distance, then attributes, then the polygon contact test. A pair that is both
            // too far apart and different in attributes reports enumBeyondTolerance.
            if (pFea1 == null || pFea2 == null)
            {
                ErrType = enumMatchErrorType.enumOthers;
                return false;
            }

            IProximityOperator pro1 = pFea1.ShapeCopy as IProximityOperator;
            if (pro1.ReturnDistance(pFea2.ShapeCopy) > tolerance)
            {
                ErrType = enumMatchErrorType.enumBeyondTolerance;
                return false;
            }
            if (!CompareAttribute(pFea1, pFea2, fieldIndexList))
            {
                ErrType = enumMatchErrorType.enumDifferAttributes;
                return false;
            }
            // Only polygons get the contact test; lines and points that pass distance and
            // attributes are reported as matches.
            if (pFea1.ShapeCopy.GeometryType == esriGeometryType.esriGeometryPolygon)
            {
                ITopologicalOperator pTop1 = (pFea1.ShapeCopy) as ITopologicalOperator;

                //判断是否面相交
                IGeometry pGeo = pTop1.Intersect(pFea2.ShapeCopy, esriGeometryDimension.esriGeometry2Dimension);
                if (!pGeo.IsEmpty)
                {
                    ErrType = enumMatchErrorType.enumNone;
                    return true;
                }
                else //判断是否线相交
                {
                    pGeo = pTop1.Intersect(pFea2.ShapeCopy, esriGeometryDimension.esriGeometry1Dimension);
                    if (!pGeo.IsEmpty)
                    {
                        ErrType = enumMatchErrorType.enumNone;
                        return true;
                    }
                }

                //判断是否点相交
                pGeo = pTop1.Intersect(pFea2.ShapeCopy, esriGeometryDimension.esriGeometry0Dimension);
                if (!pGeo.IsEmpty)
                {
                    try
                    {
                        // Only the first intersection point is examined, even when the polygons
                        // touch at several points.
                        IPointCollection pPtColInter = pGeo as IPointCollection;
                        IPoint pPt = pPtColInter.get_Point(0);

                        IPointCollection pPtCol2 = pFea2.ShapeCopy as IPointCollection;
                        int pt2PtCount = pPtCol2.PointCount;
                        int touchVertexIndex = -1;
                        // The loop stops one short of the last point because a closed ring repeats
                        // its first point there, so each distinct vertex is checked once.
                        for (int i = 0; i < pPtCol2.PointCount - 1; i++)
                        {
                            IPoint pPt2 = pPtCol2.get_Point(i);
                            if (ObjectIsEqual(pPt2, pPt))
                            {
                                touchVertexIndex = i;
                                break;
                            }
                        }

                        // When the touch point is not a vertex of pFea2, pFea1's vertices are
                        // searched and pro1 switches to pFea2, so the found vertex's neighbours
                        // are always measured against the other polygon; in the first case pro1 is
                        // still pFea1's operator.
                        if (touchVertexIndex == -1)
                        {
                            pro1 = pFea2.ShapeCopy as IProximityOperator;
                            pPtCol2 = pFea1.ShapeCopy as IPointCollection;
                            pt2PtCount = pPtCol2.PointCount;
                            for (int i = 0; i < pPtCol2.PointCount - 1; i++)
                            {
                                IPoint pPt1 = pPtCol2.get_Point(i);
                                if (ObjectIsEqual(pPt1, pPt))
                                {
                                    touchVertexIndex = i;
                                    break;
                                }
                            }


                        }

                        if (touchVertexIndex == -1)
                        {
                            ErrType = enumMatchErrorType.enumOthers;
                            return false;
                        }
                        IPoint pNextPoint = null;
                        IPoint pPrevPoint = null;
                        if (touchVertexIndex > -1)
                        {
                            // Neighbours are taken one index either side; at index 0 the previous
                            // point is read from the last index of the collection.
                            if (touchVertexIndex == 0)
                            {
                                pNextPoint = pPtCol2.get_Point(1);
                                pPrevPoint = pPtCol2.get_Point(pt2PtCount - 1);
                            }
                            else
                            {
                                pNextPoint = pPtCol2.get_Point(touchVertexIndex + 1);
                                pPrevPoint = pPtCol2.get_Point(touchVertexIndex - 1);
                            }
                        }

                        // Nearest points on the other polygon to each neighbour of the touch
                        // vertex; the distances tell whether the edges leaving the vertex stay
                        // close to that polygon.
                        IPoint ptFrom = new PointClass();
                        pro1.QueryNearestPoint(pPrevPoint, esriSegmentExtension.esriNoExtension, ptFrom);
                        IPoint ptTo = new PointClass();
                        pro1.QueryNearestPoint(pNextPoint, esriSegmentExtension.esriNoExtension, ptTo);


                        IProximityOperator proFrom = ptFrom as IProximityOperator;
                        double dfromdist = proFrom.ReturnDistance(pPrevPoint);
                        IProximityOperator proTo = ptTo as IProximityOperator;
                        double dtodist = proTo.ReturnDistance(pNextPoint);


                        // The smaller of the two neighbour distances decides: with dfromdist 0.3,
                        // dtodist 1.2 and tolerance 0.5 the 0.3 is used and the pair matches; with
                        // both at 0.8 the result is enumPolygonIntersectOnePoint.
                        if (dfromdist >= dtodist)
                        {
                            if (dtodist > tolerance)
                            {
                                ErrType = enumMatchErrorType.enumPolygonIntersectOnePoint;
                                return false;
                            }
                            else
                            {
                                ErrType = enumMatchErrorType.enumNone;
                                return true;
                            }
                        }
                        else
                        {
                            if (dfromdist > tolerance)
                            {
                                ErrType = enumMatchErrorType.enumPolygonIntersectOnePoint;
                                return false;
                            }
                            else
                            {
                                ErrType = enumMatchErrorType.enumNone;
                                return true;
                            }
                        }
                    }
                    catch
                    {
                        // Any failure in the vertex test, such as reading a neighbour index past
                        // the end, reports enumOthers.
                        ErrType = enumMatchErrorType.enumOthers;
                        return false;
                    }
                }
            }
            // Reached by non-polygons, and by polygons with no contact of any dimension, after
            // distance and attributes have passed.
            ErrType = enumMatchErrorType.enumNone;
            return true;
        }

        /// <summary>
        /// 属性值是否完全一致
        /// </summary>
        public static bool CompareAttribute(IFeature insideFeature, IFeature outsideFeature, List<int> fieldIndexList)
        {
            try
            {
                // The same field index is read from both features, so both must have the same
                // field layout at the listed indexes. A null reference fails, but DBNull from
                // empty fields is not null and two DBNull values compare equal. Equals on boxed
                // values needs matching types (int 5 differs from double 5.0), and strings compare
                // case-sensitively. An empty list gives true.
                int fieldCount = fieldIndexList.Count;
                    for (int i = 0; i < fieldCount;i++)
                    {
                        object insideValue = insideFeature.get_Value(fieldIndexList[i]);
                        object outsideValue = outsideFeature.get_Value(fieldIndexList[i]);
                        if (insideValue == null || outsideValue == null)
                        {
                            return false;
                        }
                        else
                        {
                            if (!insideValue.Equals(outsideValue))
                            {
                                return false;
                            }
                        }
                    }
            }
            catch (Exception ex)
            {
                // A bad index or a null list throws; the exception is logged and the pair is
                // treated as not equal.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断两个要素是否在容限内 直线接边用
        /// </summary>
        public static bool InTolerance(IFeature pFea1, IFeature pFea2, double tolerance)
        {
            if (pFea1 == null || pFea2 == null)
            {
                return false;
            }
            // Distance gate only: true when the closest distance between shape copies is at most
            // tolerance, equality included.
            IProximityOperator pro1 = pFea1.ShapeCopy as IProximityOperator;
            if (pro1.ReturnDistance(pFea2.ShapeCopy) > tolerance)
            {
                return false;
            }
            return true;
        }
          

        /// <summary>
        /// 比较两个对象的内容是否相等
        /// </summary>
        /// <param name="object1">对象1</param>
        /// <param name="object2">对象2</param>
        /// <returns>如果相等返回true，否则返回false</returns>
        public static bool ObjectIsEqual(object object1, object object2)
        {
            try
            {
                // Two nulls are equal and one null is not. Otherwise both objects must implement
                // IClone: an object that does not becomes null after the cast, the IsEqual call
                // throws, and the catch returns false, so even two equal strings compare unequal
                // here.
                if (object1 == null && object2 == null)
                {
                    return true;
                }
                else if (object1 == null || object2 == null)
                {
                    return false;
                }
                IClone pClone1 = object1 as IClone;
                IClone pClone2 = object2 as IClone;

                if (pClone1.IsEqual(pClone2))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
   
        /// <summary>
        /// Returns -1 for a null feature or an OID that cannot be read. Features with HasOID give
        /// OID directly; otherwise the value is read from the field named by the table's OID field
        /// name. A missing field (FindField -1) or a DBNull value throws inside the try and leaves
        /// -1.
        /// </summary>
        public static int GetFeatureOID(IFeature feature)
        {
            int oid = -1;
            if (feature == null)
                return oid;

            if (feature.HasOID)
            {
                return feature.OID;
            }

            try
            {
                string pStrOIDName = feature.Table.OIDFieldName;
                int OIDFieldIndex = feature.Fields.FindField(pStrOIDName);

                oid = Convert.ToInt32(feature.get_Value(OIDFieldIndex));
            }
            catch
            { }

            return oid;
        }
        /// <summary>
        /// 获取两要素相交线组
        /// </summary>
        public static ISegmentCollection GetIntersectLine(IGeometry pGeometry, ISegment pSegment, double XYTolerance)
        {
            // Finds the part of the seam segment that lies near the geometry: the buffer distance
            // is the actual gap plus 3 * XYTolerance so the buffer always reaches the seam. E.g.
            // gap 0.2 and XYTolerance 0.001 buffer by 0.203, and a touching geometry by 0.003.
            // Null is returned when nothing overlaps or a step throws.
            if (pGeometry == null || pSegment == null)
            {
                return null;
            }
            ILine pLine = new LineClass();
            ISegmentCollection pInterSegcollection = null;
            try
            {
                //构成相接缝的要素，判断距离，选取较大的作为buffer值
                IProximityOperator pProx = pGeometry as IProximityOperator;
                IPolyline pSourcePl = SegmentToPolyline(pSegment, pGeometry.SpatialReference);
                double proxDist = pProx.ReturnDistance(pSourcePl);
                proxDist = proxDist + 3 * XYTolerance;
                //buffer分析
                ITopologicalOperator pOper = pGeometry as ITopologicalOperator;
                IGeometry pBufGeomOne = null;
                pBufGeomOne = pOper.Buffer(proxDist);
                pOper = pBufGeomOne as ITopologicalOperator;

                IGeometry pInterGeo = pOper.Intersect(pSourcePl, esriGeometryDimension.esriGeometry1Dimension);
                if (!pInterGeo.IsEmpty)
                {
                    IPolyline pEdge = pInterGeo as IPolyline;
                    // The 1-dimensional intersection is a polyline, returned through its segment
                    // collection so callers can walk the overlapped seam pieces.
                    pInterSegcollection = pEdge as ISegmentCollection;
                    return pInterSegcollection;
                }
            }
            catch
            {
            }
            return pInterSegcollection;
        }

        /// <summary>
        /// 获取线要素端点在容限内时对应的接边线段端点
        /// </summary>
        public static List<IPoint> GetInTolerancePoints(IGeometry pGeometry, ISegment pSegment, double Tolerance)
        {
            List<IPoint> pPointsInTolerance = new List<IPoint>();
            if (pGeometry == null || pSegment == null)
            {
                return pPointsInTolerance;
            }
            if (pGeometry.GeometryType != esriGeometryType.esriGeometryPolyline)
            {
                return pPointsInTolerance;
            }
            ILine pLine = new LineClass();

            try
            {
                // Maps line ends to seam ends by position: a close feature From gives the seam
                // FromPoint and a close feature To gives the seam ToPoint, so both must run in the
                // same direction for the pairing to mean anything. Only polylines are handled;
                // other types and errors give an empty list.
                IPolyline pSourcePl = SegmentToPolyline(pSegment, pGeometry.SpatialReference);

                IProximityOperator pProx = pSourcePl as IProximityOperator;
                IPolyline plDist = pGeometry as IPolyline;
                double dblDistFrom = pProx.ReturnDistance(plDist.FromPoint);
                double dblDistTo = pProx.ReturnDistance(plDist.ToPoint);
                // With tolerance 1: From 0.5 and To 3 give the seam From only; From 3 and To 0.2
                // give the seam To only; both 0.5 give both. A distance exactly at tolerance
                // differs by branch: From 1 and To 3 give nothing, while From 1 and To 0.2 give
                // both seam ends.
                if (dblDistFrom > Tolerance)
                {
                    if (dblDistTo < Tolerance)
                    {
                        pPointsInTolerance.Add(pSourcePl.ToPoint);
                    }
                }
                else
                {
                    if (dblDistTo > Tolerance)
                    {
                        if (dblDistFrom < Tolerance)
                        {
                            pPointsInTolerance.Add(pSourcePl.FromPoint);
                        }
                    }
                    else
                    {
                        pPointsInTolerance.Add(pSourcePl.FromPoint);
                        pPointsInTolerance.Add(pSourcePl.ToPoint);
                    }
                }
            }
            catch
            {
            }
            return pPointsInTolerance;
        }

        /// <summary>
        /// 线段转线
        /// </summary>
        public static IPolyline SegmentToPolyline(ISegment seg, ISpatialReference spatialReference)
        {
            try
            {
                // Wraps the single segment in a new polyline and assigns the given reference to it
                // without projecting; null is returned if either step throws.
                ISegmentCollection pColl = new PolylineClass();
                object o = Type.Missing;
                object o1 = Type.Missing;
                pColl.AddSegment(seg, ref o, ref o1);
                IPolyline pLine = pColl as IPolyline;
                pLine.SpatialReference = spatialReference;

                return pLine;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取相应边界匹配线
        /// </summary>
        public static ISegment GetMatchLine(IFeatureClass checkFeatureClass1, IFeatureClass checkFeatureClass2, MatchBoundaryObject pBoundary,ref bool isVertix)
        {
            // Picks one side of a sheet frame as the seam: the frame's outline is split into
            // sides, each side is labelled left, right, top or bottom, and the side is chosen by
            // which neighbour-sheet path the second feature class's workspace matches. isVertix is
            // set true for left or right, meaning a vertical seam.
            ISegment pMatchSeg = null;
            int segIndex = -1;
            try
            {
                //获取某一图幅范围
                IGeometry pPageGeo = pBoundary.Boundary;
                ITopologicalOperator pOper = pPageGeo as ITopologicalOperator;
                if (pOper == null)
                {
                    return null;
                }
                if (!pOper.IsSimple)
                {
                    pOper.Simplify();
                }
                // The frame is simplified first because Boundary needs simple geometry; its
                // boundary polyline supplies the sides.
                IPolyline pBndPolyLine = pOper.Boundary as IPolyline;
                if (pBndPolyLine == null)
                {
                    return null;
                }
                ISegmentCollection pBndSegs = pBndPolyLine as ISegmentCollection;
                //获取接边参数方法类
                BetweenJoinHelper joinHelper = new BetweenJoinHelper();
                // A non-empty geometry name loads the helper's neighbour paths for that sheet;
                // otherwise the helper is used as constructed.
                if (pBoundary.GeometryName != "")
                {
                    joinHelper.InitDLGObject(pBoundary.GeometryName);
                }
                IDataset dataSet1 = checkFeatureClass1 as IDataset;
                string folder1 = dataSet1.Workspace.PathName;
                string folder2 = "";
                IDataset dataSet2 = checkFeatureClass2 as IDataset;
                folder2 = dataSet2.Workspace.PathName;
                
                    int indexLeft = 0;
                    int indexRight = 0;
                    int indexTop = 0;
                    int indexBottom = 0;
                    // The outline must have at least four segments, or get_Segment throws and the
                    // method logs and returns null; only the first four are labelled, so a frame
                    // with extra vertices along a side would be misread.
                    ISegment pSeg1 = pBndSegs.get_Segment(0);
                    ISegment pSeg2 = pBndSegs.get_Segment(1);
                    ISegment pSeg3 = pBndSegs.get_Segment(2);
                    ISegment pSeg4 = pBndSegs.get_Segment(3);
                    // A side counts as horizontal when its envelope is wider than tall, so an
                    // exact 45-degree side counts as vertical.
                    bool horizon1 = (pSeg1.Envelope.Width > pSeg1.Envelope.Height);
                    bool horizon2 = (pSeg2.Envelope.Width > pSeg2.Envelope.Height);
                    bool horizon3 = (pSeg3.Envelope.Width > pSeg3.Envelope.Height);
                    bool horizon4 = (pSeg4.Envelope.Width > pSeg4.Envelope.Height);
                    IList<bool> horizons = new List<Boolean>();
                    horizons.Add(horizon1);
                    horizons.Add(horizon2);
                    horizons.Add(horizon3);
                    horizons.Add(horizon4);
                    // Each side is compared with the first other side of the same orientation. For
                    // frame (0,0)-(10,8) with side 0 from (0,0) to (0,8), side 0 skips horizontal
                    // side 1 and meets vertical side 2 with XMax 10, so 0 < 10 makes it left.
                    // Sides with equal YMax count as bottom, and an index never assigned stays 0.
                    for (int i = 0; i < 4;i++)
                    {
                        bool curIsHori = horizons[i];
                        for (int j = 0; j < 4; j++)
                        {
                            if (j != i)
                            {
                                bool isHori = horizons[j];
                                if (isHori)
                                {
                                    if (curIsHori)
                                    {
                                        if (pBndSegs.get_Segment(i).Envelope.YMax >
                                            pBndSegs.get_Segment(j).Envelope.YMax)
                                        {
                                            indexTop = i;
                                            break;
                                        }
                                        else
                                        {
                                            indexBottom = i;
                                            break;
                                        }
                                    }
                                   
                                }
                                else
                                {
                                    if (!curIsHori && !isHori)
                                    {
                                        if (pBndSegs.get_Segment(i).Envelope.XMax <
                                            pBndSegs.get_Segment(j).Envelope.XMax)
                                        {
                                            indexLeft = i;
                                            break;
                                        }
                                        else
                                        {
                                            indexRight = i;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                // Paths are compared as exact, case-sensitive strings; when none matches, segIndex
                // stays -1, null is returned and isVertix keeps the caller's value.
                if (folder2 == joinHelper.RightJoinDataPath)
                {
                    segIndex = indexRight;
                    isVertix = true;
                }
                else if (folder2 == joinHelper.BottomJoinDataPath)
                {
                    segIndex = indexBottom;
                    isVertix = false;
                }
                else if (folder2 == joinHelper.LeftJoinDataPath)
                {
                    segIndex = indexLeft;
                    isVertix = true;
                }
                else if (folder2 == joinHelper.TopJoinDataPath)
                {
                    segIndex = indexTop;
                    isVertix = false;
                }
                if (segIndex != -1)
                {
                    pMatchSeg = pBndSegs.get_Segment(segIndex);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
            return pMatchSeg;
        }

        /// <summary>
        /// 获取相应边界匹配线
        /// </summary>
        public static ISegment GetMatchLine(IFeatureClass checkFeatureClass1, IFeatureClass checkFeatureClass2, MatchBoundaryObject pBoundary, ref enumJoinDirection direct)
        {
            // Same side labelling and path matching as the isVertix overload, but the chosen side
            // is reported as an enumJoinDirection; direct is left unchanged when no path matches.
            ISegment pMatchSeg = null;
            int segIndex = -1;
            try
            {
                //获取某一图幅范围
                IGeometry pPageGeo = pBoundary.Boundary;
                ITopologicalOperator pOper = pPageGeo as ITopologicalOperator;
                if (pOper == null)
                {
                    return null;
                }
                if (!pOper.IsSimple)
                {
                    pOper.Simplify();
                }
                IPolyline pBndPolyLine = pOper.Boundary as IPolyline;
                if (pBndPolyLine == null)
                {
                    return null;
                }
                ISegmentCollection pBndSegs = pBndPolyLine as ISegmentCollection;
                //获取接边参数方法类
                BetweenJoinHelper joinHelper = new BetweenJoinHelper();
                if (pBoundary.GeometryName != "")
                {
                    joinHelper.InitDLGObject(pBoundary.GeometryName);
                }
                IDataset dataSet1 = checkFeatureClass1 as IDataset;
                string folder1 = dataSet1.Workspace.PathName;
                string folder2 = "";
                IDataset dataSet2 = checkFeatureClass2 as IDataset;
                folder2 = dataSet2.Workspace.PathName;

                int indexLeft = 0;
                int indexRight = 0;
                int indexTop = 0;
                int indexBottom = 0;
                ISegment pSeg1 = pBndSegs.get_Segment(0);
                ISegment pSeg2 = pBndSegs.get_Segment(1);
                ISegment pSeg3 = pBndSegs.get_Segment(2);
                ISegment pSeg4 = pBndSegs.get_Segment(3);
                bool horizon1 = (pSeg1.Envelope.Width > pSeg1.Envelope.Height);
                bool horizon2 = (pSeg2.Envelope.Width > pSeg2.Envelope.Height);
                bool horizon3 = (pSeg3.Envelope.Width > pSeg3.Envelope.Height);
                bool horizon4 = (pSeg4.Envelope.Width > pSeg4.Envelope.Height);
                IList<bool> horizons = new List<Boolean>();
                horizons.Add(horizon1);
                horizons.Add(horizon2);
                horizons.Add(horizon3);
                horizons.Add(horizon4);
                for (int i = 0; i < 4; i++)
                {
                    bool curIsHori = horizons[i];
                    for (int j = 0; j < 4; j++)
                    {
                        if (j != i)
                        {
                            bool isHori = horizons[j];
                            if (isHori)
                            {
                                if (curIsHori)
                                {
                                    if (pBndSegs.get_Segment(i).Envelope.YMax >
                                        pBndSegs.get_Segment(j).Envelope.YMax)
                                    {
                                        indexTop = i;
                                        break;
                                    }
                                    else
                                    {
                                        indexBottom = i;
                                        break;
                                    }
                                }

                            }
                            else
                            {
                                if (!curIsHori && !isHori)
                                {
                                    if (pBndSegs.get_Segment(i).Envelope.XMax <
                                        pBndSegs.get_Segment(j).Envelope.XMax)
                                    {
                                        indexLeft = i;
                                        break;
                                    }
                                    else
                                    {
                                        indexRight = i;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (folder2 == joinHelper.RightJoinDataPath)
                {
                    segIndex = indexRight;
                    direct = enumJoinDirection.Right;
                }
                else if (folder2 == joinHelper.BottomJoinDataPath)
                {
                    segIndex = indexBottom;
                    direct = enumJoinDirection.Bottom;
                }
                else if (folder2 == joinHelper.LeftJoinDataPath)
                {
                    segIndex = indexLeft;
                    direct = enumJoinDirection.Left;
                }
                else if (folder2 == joinHelper.TopJoinDataPath)
                {
                    segIndex = indexTop;
                    direct = enumJoinDirection.Top;
                }
                if (segIndex != -1)
                {
                    pMatchSeg = pBndSegs.get_Segment(segIndex);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
            return pMatchSeg;
        }

        
        /// <summary>
        /// 获得本图幅已知高程距
        /// </summary>
        /// <returns>Key：图幅号</returns>
        public static Dictionary<string, double> GetElvateDist()
        {
            // Reads a sheet-to-elevation-interval table from the Template folder under the
            // application's startup path; a missing file, a bad number or a repeated sheet key
            // throws and the whole result is null rather than partial.
            Dictionary<string, double> ElevateDist = new Dictionary<string, double>();
            try
            {
                string fileFullName = Application.StartupPath + @"\Template\图幅等高距.txt";
                using (FileStream fileStream = new FileStream(fileFullName, FileMode.Open, FileAccess.Read))
                {
                    string sLine = string.Empty;
                    // The table is decoded as GBK text.
                    StreamReader streamReader = new StreamReader(fileStream, Encoding.GetEncoding("GBK"));
                    while ((sLine = streamReader.ReadLine()) != null)
                    {
                        // Full-width commas are normalised to ASCII commas so both separators
                        // split the same way.
                        sLine = sLine.Replace("，", ",");
                        string[] objectArray = sLine.Split(',');
                        // Lines with fewer than two fields are skipped and fields after the second
                        // are ignored; "A1,10" and "A1，10" both give key "A1" with value 10,
                        // parsed with the current culture.
                        if (objectArray.Length >= 2)
                        {
                            ElevateDist.Add(objectArray[0], Convert.ToDouble(objectArray[1]));
                        }
                    }
                    streamReader.Close();
                    fileStream.Close();
                }
                return ElevateDist;
            }
            catch(Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 获得投影参数信息
        /// </summary>
        public static VectorSpatialReference GetVectorRefBySpatialRef(ISpatialReference sr)
        {
            // Copies coordinate system details into a VectorSpatialReference. A geographic system
            // fills datum and names; anything else is treated as projected. A null or unknown
            // reference makes the projected cast null, so the call throws after the type has
            // already been set to projected, and the object comes back with its other fields at
            // their defaults.
            VectorSpatialReference aVectorSpatialReference = new VectorSpatialReference();
            try
            {

                if (sr is IGeographicCoordinateSystem)
                {
                    IGeographicCoordinateSystem geoSR = sr as IGeographicCoordinateSystem;
                    aVectorSpatialReference.EnumSpatialType = enumSpatialReferenceType.GeographyCordinateSystem;
                    aVectorSpatialReference.DatumRef = SpatialReferenceHelper.getDatumRef(geoSR.Datum);
                    aVectorSpatialReference.Abbreviation = geoSR.Abbreviation;
                    aVectorSpatialReference.Alias = geoSR.Alias;
                    aVectorSpatialReference.Name = geoSR.Name;
                    aVectorSpatialReference.Remarks = geoSR.Remarks;                
                }
                else
                {
                    // GetParameters fills this 25-slot array with the projection's parameters, and
                    // the scale factor is then picked out of it by SpatialReferenceHelper.
                    IParameter[] aIParameter = new IParameter[25];
                    IProjectedCoordinateSystem projectedSR = sr as IProjectedCoordinateSystem;
                    aVectorSpatialReference.EnumSpatialType = enumSpatialReferenceType.projectCordinateSystem;
                    aVectorSpatialReference.CentralMeridian = projectedSR.get_CentralMeridian(true);
                    aVectorSpatialReference.FalseEasting = projectedSR.FalseEasting;
                    aVectorSpatialReference.FalseNorthing = projectedSR.FalseNorthing;
                    aVectorSpatialReference.DatumRef = SpatialReferenceHelper.getDatumRef(projectedSR.GeographicCoordinateSystem.Datum);
                    aVectorSpatialReference.Abbreviation = projectedSR.Abbreviation;
                    aVectorSpatialReference.Alias = projectedSR.Alias;
                    aVectorSpatialReference.Name = projectedSR.Name;
                    aVectorSpatialReference.Remarks = projectedSR.Remarks;
                    ((IProjectedCoordinateSystem4GEN)projectedSR).GetParameters(ref aIParameter);
                    aVectorSpatialReference.ScaleFactor = SpatialReferenceHelper.getScale_Factor(aIParameter);
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
            return aVectorSpatialReference;
        }
    }
}
