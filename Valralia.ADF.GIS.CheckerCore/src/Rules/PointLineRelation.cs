/*
 * Checks whether a given point lies on a polyline feature, on one of its vertices, or on one of
 * its end points, within a distance tolerance. All inputs are held in fields, so callers set
 * InPoint, InFeaClass, Tolerate and optionally WhereClause before calling one of the three public
 * checks. Each check buffers the point by the tolerance and queries the feature class for
 * polylines that intersect that buffer and match the where clause, keeping copies of their shapes.
 * The vertex and end-point checks then find the point on each shape nearest the input point and
 * compare it, by exact X and Y equality, with that shape's vertices or with its first and last
 * points.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ADFOfArcGIS = ESRI.ArcGIS.ADF;

using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 类名：PointLineRelation
    /// 功能：点与平面线库关系检查方法
    /// </summary>
    [Serializable]
    public class PointLineRelation
    {
        /// <summary>
        /// Empty by default, so the spatial filter carries an empty attribute condition unless a
        /// caller sets one.
        /// </summary>
        private string _whereClause = string.Empty;
        /// <summary>
        /// Distance used to buffer the input point; a negative value makes CreateBuffer return
        /// null, so every check returns false.
        /// </summary>
        private double _tolerate;
        private IPoint _inPoint;
        private IFeatureClass _inFeaClass;
        /// <summary>
        /// 查询条件
        /// </summary>
        public String WhereClause
        {
            get
            {
                return _whereClause;
            }
            set
            {
                _whereClause = value;
            }
        }

        /// <summary>
        /// 指定点
        /// </summary>
        public IPoint InPoint
        {
            set
            {
                _inPoint = value;
            }
        }

        /// <summary>
        /// 指定要素类
        /// </summary>
        public IFeatureClass InFeaClass
        {
            set
            {
                _inFeaClass = value;
            }
        }

        /// <summary>
        /// 距离容限
        /// </summary>
        public double Tolerate
        {
            set
            {
                _tolerate = value;
            }
        }

        /// <summary>
        /// 检查制度：检查点是否在线状要素上
        /// </summary>
        /// <returns></returns>
        public bool IsPointInLineMethod()
        {
            IGeometry geo = CreateBuffer();
            // A null buffer means no point was set or the tolerance is negative, and no check can
            // proceed.
            if (geo == null)
            {
                return false;
            }
            List<IGeometry> lstGeo = new List<IGeometry>();
            // True when at least one matching polyline intersects the buffer; the collected shapes
            // are not needed for this check.
            return IsHasLine(geo, ref lstGeo);
        }

        /// <summary>
        /// 检查制度：检查点是否在线的顶点上
        /// </summary>
        /// <returns></returns>
        public bool IsPointInVertex()
        {
            IGeometry geo = CreateBuffer();
            if (geo == null)
            {
                return false;
            }
            List<IGeometry> lstGeo = new List<IGeometry>();
            // Only lines found inside the buffer are candidates for the vertex comparison.
            if (!IsHasLine(geo, ref lstGeo))
            {
                return false;
            }
            else
            {
                return IsPointInVertex(lstGeo);
            }
        }

        /// <summary>
        /// 检查制度：检查点是否在线的端点上
        /// </summary>
        /// <returns></returns>
        public bool IsPointInEndOrStartPoint()
        {
            IGeometry geo = CreateBuffer();
            if (geo == null)
            {
                return false;
            }
            List<IGeometry> lstGeo = new List<IGeometry>();
            // Only lines found inside the buffer are candidates for the end-point comparison.
            if (!IsHasLine(geo, ref lstGeo))
            {
                return false;
            }
            else
            {
                return IsPointInEndOrStartPoint(lstGeo);
            }
        }

        /// <summary>
        /// 生成缓冲区
        /// </summary>
        /// <returns></returns>
        private IGeometry CreateBuffer()
        {
            IGeometry pGeometry = null;
            ITopologicalOperator pTopologicalOper = null;
            if (_inPoint == null)
            {
                return pGeometry;
            }
            pTopologicalOper = _inPoint as ITopologicalOperator;
            if (_tolerate < 0)
            {
                return pGeometry;
            }
            // Buffering a point gives a disc of radius _tolerate, e.g. point (10,20) with
            // tolerance 0.5 covers X from 9.5 to 10.5.
            pGeometry = pTopologicalOper.Buffer(_tolerate);
            return pGeometry;
        }

        /// <summary>
        /// 判断缓冲区里是否有线，有，得到线的集合
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="lstGeo"></param>
        /// <returns></returns>
        private bool IsHasLine(IGeometry geo, ref List<IGeometry> lstGeo)
        {
            IFeatureCursor cursor = null;
            try
            {
                if (geo == null)
                {
                    return false;
                }
                // Non-polyline classes yield false here instead of being searched.
                if (_inFeaClass == null || _inFeaClass.ShapeType != esriGeometryType.esriGeometryPolyline)
                {
                    return false;
                }

                ISpatialFilter SpatialFilter = new SpatialFilterClass();
                SpatialFilter.Geometry = geo;
                SpatialFilter.GeometryField = _inFeaClass.ShapeFieldName;
                // Intersecting the disc matches any line that passes within the tolerance of the
                // point.
                SpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                SpatialFilter.WhereClause = _whereClause;
                // A recycling cursor reuses one feature object across NextFeature calls, which is
                // why each shape is stored with ShapeCopy rather than Shape.
                cursor = _inFeaClass.Search(SpatialFilter, true);
                IFeature fea = cursor.NextFeature();
                if (fea == null)
                {
                    // The cursor is released on each exit path: here, after the loop, and in the
                    // catch block.
                    ReleaseCursor(cursor as ICursor);
                    return false;
                }
                while (fea != null)
                {
                    lstGeo.Add(fea.ShapeCopy);
                    fea = cursor.NextFeature();
                }
                ReleaseCursor(cursor as ICursor);
                return true;
            }
            catch (Exception ex)
            {
                // Query errors are logged and reported as if no line was found.
                LogHelper.Error.Append(ex);

                ReleaseCursor(cursor as ICursor);
                return false;
            }
        }

        /// <summary>
        /// 释放游标
        /// </summary>
        /// <param name="cursor"></param>
        private void ReleaseCursor(ICursor cursor)
        {
            if (cursor != null)
            {
                // Releases the COM reference immediately instead of waiting for garbage collection
                // to free the cursor.
                ADFOfArcGIS.ComReleaser.ReleaseCOMObject(cursor);
            }
            cursor = null;
        }

        /// <summary>
        /// 检查制度：检查点是否在线的顶点上
        /// </summary>
        /// <param name="lstGeo"></param>
        /// <returns></returns>
        private bool IsPointInVertex(List<IGeometry> lstGeo)
        {
            if (_inPoint == null)
            {
                return false;
            }
            if (lstGeo == null || lstGeo.Count == 0)
            {
                return false;
            }
            // Returns true at the first line whose nearest point to the input point falls exactly
            // on one of that line's vertices.
            foreach (IGeometry geo in lstGeo)
            {
                if (geo != null)
                {
                    IPointCollection pPCollection = geo as IPointCollection;
                    for (int i = 0; i < pPCollection.PointCount; i++)
                    {
                        pPCollection.get_Point(i);
                        // Return ture if there are point vertex is same as neast point vertex
                        if (pPCollection.get_Point(i).X == GetNearestPoint(geo).X && pPCollection.get_Point(i).Y == GetNearestPoint(geo).Y)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 检查制度：检查点是否在线的端点上
        /// </summary>
        /// <param name="lstGeo"></param>
        /// <returns></returns>
        private bool IsPointInEndOrStartPoint(List<IGeometry> lstGeo)
        {
            if (_inPoint == null)
            {
                return false;
            }
            if (lstGeo == null || lstGeo.Count == 0)
            {
                return false;
            }
            foreach (IGeometry geo in lstGeo)
            {
                if (geo != null)
                {
                    IPointCollection pPCollection = geo as IPointCollection;
                    // Index 0 and PointCount - 1 are the first and last vertices of the whole
                    // collection; for a multipart line these are the start of the first part and
                    // the end of the last part.
                    IPoint p1 = pPCollection.get_Point(0);
                    IPoint p2 = pPCollection.get_Point(pPCollection.PointCount - 1);
                    IPoint nearPoint = GetNearestPoint(geo);
                    // E.g. line (0,0)-(10,0) and input (-0.2,0.1): the nearest point is (0,0),
                    // which equals p1, so the result is true; input (3,1) gives (3,0) and the
                    // result is false.
                    if ((nearPoint.X == p1.X && nearPoint.Y == p1.Y) || (nearPoint.X == p2.X && nearPoint.Y == p2.Y))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 判断点是否在几何图形内
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool isPointInGeometry(IGeometry geo, IPoint point)
        {
            if (geo == null)
            {
                return false;
            }
            if (point == null)
            {
                return false;
            }
            IRelationalOperator pRelationalOperator = geo as IRelationalOperator;
            // Tests whether the point lies inside geo, using geo's relational operator.
            return pRelationalOperator.Contains(point as IGeometry);
        }

        /// <summary>
        /// 得到离几何图形最近的电
        /// </summary>
        /// <param name="geo"></param>
        /// <returns></returns>
        private IPoint GetNearestPoint(IGeometry geo)
        {
            IPoint nearPoint = null;
            if (_inPoint == null)
            {
                return nearPoint;
            }
            if (geo == null)
            {
                return nearPoint;
            }

            IProximityOperator pProximityOp = geo as IProximityOperator;
            // esriNoExtension keeps the result on the actual segments, so an input lying beyond an
            // end of the line snaps to that end point, which the end-point check relies on.
            nearPoint = pProximityOp.ReturnNearestPoint(_inPoint, esriSegmentExtension.esriNoExtension);

            return nearPoint;
        }
    }
}
