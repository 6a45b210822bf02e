/*
 * Decides whether two features, one from each side of a shared boundary segment, can be matched.
 * CanMatch2Features and CanMatch2FeaturesInGraphic choose a geometry test from the first feature's
 * type. Polygons go to IsTwoPolygonCanMatchInGeometry, which compares the vertices of both shapes
 * that lie near the segment. Two open polylines pass if any pair of their endpoints is within
 * tolerance. CanMatch2Features then compares the attributes at the listed field indexes and can
 * report enumAttDiff, while the graphic variant stops after the geometry test.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.CommonUtil;

using Valralia.ADF.GIS.CheckerCore.Gather;
using L = Valralia.ADF.MIS.Utility.Log.Language;

using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;

using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class MatchHelper
    {        
        /// <summary>
        /// 检查两个要素是否可以匹配
        /// </summary>
        /// <param name="pFea1"></param>
        /// <param name="pFea2"></param>
        /// <param name="pSegment"></param>
        /// <param name="tolerance"></param>
        /// <param name="fieldIndexList"></param>
        /// <returns></returns>
        public static enumMatchCheckResult CanMatch2Features(IFeature pFea1,IFeature pFea2, ISegment pSegment, double tolerance, List<int> fieldIndexList)
        {
            // Null features return enumUnMatch before any geometry is read. For non-null features
            // pSegment must be non-null, because its spatial reference is read next, ahead of
            // every branch.
            if (pFea1 == null || pFea2 == null)
            {
                return enumMatchCheckResult.enumUnMatch;
            }

            ISpatialReference pSR = pSegment.SpatialReference;
            //面数据求闭合面积
            if (pFea1.Shape.GeometryType == esriGeometryType.esriGeometryPolygon)
            {
                // The branch is chosen only by pFea1's shape type, and pFea2 is passed to the
                // polygon test as is. Any other type, or a polyline paired with a non-polyline,
                // skips geometry and goes straight to the attribute comparison.
                if (!MatchHelper.IsTwoPolygonCanMatchInGeometry(pFea1, pFea2, pSegment, tolerance))
                {
                    return enumMatchCheckResult.enumUnMatch;
                }
            }
            //线数据求端点
            else if (pFea1.Shape.GeometryType == esriGeometryType.esriGeometryPolyline && pFea2.Shape.GeometryType == esriGeometryType.esriGeometryPolyline)
            {
                double minValue = 999999999.0, value11 = 999999999.0, value12 = 999999999.0, value21 = 999999999.0, value22 = 999999999.0;
                IPolyline pPL1 = pFea1.Shape as IPolyline;
                IPolyline pPL2 = pFea2.Shape as IPolyline;

                //如果闭合的线则不检查
                if (pPL1.IsClosed)
                {
                    // A closed first polyline returns enumCanMatch here, so neither its endpoints
                    // nor the attributes are compared.
                    return enumMatchCheckResult.enumCanMatch;
                }

                IPoint pPoint11, pPoint12, pPoint21, pPoint22;
                pPoint11 = pPL1.FromPoint;
                pPoint12 = pPL1.ToPoint;
                pPoint21 = pPL2.FromPoint;
                pPoint22 = pPL2.ToPoint;
                // Endpoints are projected into the segment's reference only when it has one;
                // otherwise distances are taken in the shapes' own coordinates.
                if (pSR != null)
                {
                    pPoint11.Project(pSR);
                    pPoint12.Project(pSR);
                    pPoint21.Project(pSR);
                    pPoint22.Project(pSR);
                }

                // The four distances pair each end of the first line with each end of the second,
                // so the lines can meet head to head or head to tail in either digitizing
                // direction.
                IProximityOperator pProximityOperator1 = (IProximityOperator)pPoint11;
                value11 = pProximityOperator1.ReturnDistance(pPoint21);
                value12 = pProximityOperator1.ReturnDistance(pPoint22);

                IProximityOperator pProximityOperator2 = (IProximityOperator)pPoint12;
                value21 = pProximityOperator2.ReturnDistance(pPoint21);
                value22 = pProximityOperator2.ReturnDistance(pPoint22);

                if (value11 < minValue)
                {
                    minValue = value11;
                }
                if (value12 < minValue)
                {
                    minValue = value12;
                }
                if (value21 < minValue)
                {
                    minValue = value21;
                }
                if (value22 < minValue)
                {
                    minValue = value22;
                }

                // Only the closest pair has to be within tolerance, and equality passes. With
                // tolerance 0.5 and distances 3, 0.2, 4 and 5, minValue is 0.2 and the geometry
                // test succeeds.
                if (minValue > tolerance)
                {
                    return enumMatchCheckResult.enumUnMatch;
                }
            }

            //最后进行属性的检查，这样属性的正确与否，就完全在于怎么调用了
            if (!CommonUtility.CompareAttribute(pFea1, pFea2, fieldIndexList))
            {
                // This is reached only after the geometry test passes, so enumAttDiff means the
                // shapes line up but CommonUtility.CompareAttribute found the listed fields
                // unequal.
                return enumMatchCheckResult.enumAttDiff;
            }

            return enumMatchCheckResult.enumCanMatch;
        }

        /// <summary>
        /// 检查两个要素是否可以匹配
        /// </summary>
        /// <param name="pFea1"></param>
        /// <param name="pFea2"></param>
        /// <param name="pSegment"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static enumMatchCheckResult CanMatch2FeaturesInGraphic(IFeature pFea1, IFeature pFea2, ISegment pSegment, double tolerance)
        {
            // Uses the same geometry tests as CanMatch2Features, but endpoints are measured
            // without projection and no attributes are compared. Only enumUnMatch or enumCanMatch
            // can come back.
            if (pFea1 == null || pFea2 == null)
            {
                return enumMatchCheckResult.enumUnMatch;
            }

            //面数据求闭合面积
            if (pFea1.Shape.GeometryType == esriGeometryType.esriGeometryPolygon)
            {
                if (!MatchHelper.IsTwoPolygonCanMatchInGeometry(pFea1, pFea2, pSegment, tolerance))
                {
                    return enumMatchCheckResult.enumUnMatch;
                }
            }
            //线数据求端点
            else if (pFea1.Shape.GeometryType == esriGeometryType.esriGeometryPolyline && pFea2.Shape.GeometryType == esriGeometryType.esriGeometryPolyline)
            {
                double minValue = 999999999.0, value11 = 999999999.0, value12 = 999999999.0, value21 = 999999999.0, value22 = 999999999.0;
                IPolyline pPL1 = pFea1.Shape as IPolyline;
                IPolyline pPL2 = pFea2.Shape as IPolyline;

                //如果闭合的线则不检查
                if (pPL1.IsClosed)
                {
                    return enumMatchCheckResult.enumCanMatch;
                }
                // Distances are taken straight from FromPoint and ToPoint, so the segment's
                // spatial reference plays no part in this branch.
                IProximityOperator pProximityOperator1 = (IProximityOperator)pPL1.FromPoint;
                value11 = pProximityOperator1.ReturnDistance(pPL2.FromPoint);
                value12 = pProximityOperator1.ReturnDistance(pPL2.ToPoint);

                IProximityOperator pProximityOperator2 = (IProximityOperator)pPL1.ToPoint;
                value21 = pProximityOperator2.ReturnDistance(pPL2.FromPoint);
                value22 = pProximityOperator2.ReturnDistance(pPL2.ToPoint);

                if (value11 < minValue)
                {
                    minValue = value11;
                }
                if (value12 < minValue)
                {
                    minValue = value12;
                }
                if (value21 < minValue)
                {
                    minValue = value21;
                }
                if (value22 < minValue)
                {
                    minValue = value22;
                }

                if (minValue > tolerance)
                {
                    return enumMatchCheckResult.enumUnMatch;
                }
            }

            return enumMatchCheckResult.enumCanMatch;
        }

        /// <summary>
        /// 检查两个面是否可以匹配
        /// </summary>
        /// <param name="pFeatureIn">下发过来的面</param>
        /// <param name="pFeatureOut">由下发的面抽取的面</param>
        /// <param name="pSegment"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static bool IsTwoPolygonCanMatchInGeometry(IFeature pFeatureIn, IFeature pFeatureOut, ISegment pSegment, double tolerance)
        {
            // Counts the vertices of pFeatureIn within tolerance of pSegment (nTotalIn). For each
            // of them it checks whether pFeatureOut has a partner near the same segment
            // (nTotalOut), and the polygons match only when every such vertex found one.
            try
            {
                ISpatialReference pSR = pSegment.SpatialReference;
                IPointCollection pPointColIn = pFeatureIn.ShapeCopy as IPointCollection;
                IPointCollection pPointColOut = pFeatureOut.ShapeCopy as IPointCollection;
                // A shape that is not a point collection fails the test at once.
                if (pPointColIn == null || pPointColOut == null)
                {
                    return false;
                }

                IPoint pPoint1 = null;
                IPoint pPoint2 = null;
                IProximityOperator pProximityOperator1 = null;
                IProximityOperator pProximityOperator2 = null;

                double value = 0.0;
                int nTotalIn = 0;
                int nTotalOut = 0;
                double nDistance = 0.0, nDistance2 = 0.0;

                for (int i = 0; i < pPointColIn.PointCount; i++)
                {
                    pPoint1 = pPointColIn.get_Point(i);
                    if (pSR != null)
                    {
                        pPoint1.Project(pSR);
                    }
                    pProximityOperator1 = (IProximityOperator)pPoint1;
                    nDistance = pProximityOperator1.ReturnDistance(pSegment);
                    // Nearness to the segment uses <=, while the match tests below use <. A vertex
                    // exactly at tolerance from the segment is therefore counted, but a partner
                    // exactly at tolerance from that vertex is not.
                    if (nDistance <= tolerance)
                    {
                        nTotalIn = nTotalIn + 1;
                        for (int j = 0; j < pPointColOut.PointCount; j++)
                        {
                            pPoint2 = pPointColOut.get_Point(j);
                            if (pSR != null)
                            {
                                pPoint2.Project(pSR);
                            }
                            pProximityOperator2 = (IProximityOperator)pPoint2;
                            nDistance2 = pProximityOperator2.ReturnDistance(pSegment);
                            // Only out vertices that also sit near the segment are tried. Each one
                            // either matches directly or triggers a fallback that measures from
                            // the in vertex to the whole out shape. With tolerance 0.01, an in
                            // vertex 0.02 from the nearest out vertex but 0.003 from an out edge
                            // still counts.
                            if (nDistance2 <= tolerance)
                            {
                                value = pProximityOperator1.ReturnDistance(pPoint2);
                                if (value < tolerance)
                                {
                                    nTotalOut = nTotalOut + 1;
                                    break;
                                }
                                IGeometry pShapeOut = pFeatureOut.ShapeCopy;
                                if (pSR != null)
                                {
                                    pShapeOut.Project(pSR);
                                }
                                value = pProximityOperator1.ReturnDistance(pShapeOut);
                                if (value < tolerance)
                                {
                                    nTotalOut = nTotalOut + 1;
                                    break;
                                }
                            }
                        }
                    }

                }
                // If no vertex of pFeatureIn lies near the segment, both counts stay 0 and the
                // polygons are reported as matching.
                if (nTotalIn == nTotalOut)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any ArcObjects failure while reading, projecting or measuring is logged and
                // treated as no match.
                LogHelper.Error.Append(ex);
                return false;
            }

            return false;
        }
    }
}
