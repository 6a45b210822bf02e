/*
 * Finds a feature geometry near a given point and records where it was hit, for an interactive
 * snapping tool. StartSnapping is the entry point. It needs m_CurPoint, and outside edit mode it
 * also needs m_pMap and m_ActiveView. It gathers candidate layers and then calls GetHitFeature.
 * GetHitFeature resets the hit state, queries features with a buffered spatial filter, and runs
 * HitTest on each shape until one succeeds. Results are left in public fields for callers to read:
 * IsHit, m_FactPoint, the part and segment indices, and the snapped feature and class.
 */
using System;
using System.Collections;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Runtime.InteropServices;
using Valralia.ADF.MIS.Utility.Core;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class Snapping
    {
        public IActiveView m_ActiveView = null;
        public System.Collections.ArrayList m_pLayers = null;
        public IMap m_pMap = null;
        public IPoint m_FactPoint = null;

        /// <summary>
        /// Which part of a geometry HitTest looks for, vertices by default.
        /// </summary>
        public esriGeometryHitPartType m_GeometryHitPartType = esriGeometryHitPartType.esriGeometryPartVertex;
        private double m_hitDistance = 0;
        public int m_hitPartIndex = -1;
        public int m_hitSegmentIndex = -1;
        public bool m_bRightSide = false;
        /// <summary>
        /// Passed to CommonUtil.GetDistance to derive the HitTest tolerance whenever
        /// m_bhasSetDistance is false.
        /// </summary>
        public int m_PixelNum = 10;
        public double m_CurrentDistance = 0;
        /// <summary>
        /// When true, m_CurrentDistance is used as given. When false, it is overwritten before each
        /// HitTest by the value derived from m_PixelNum.
        /// </summary>
        public bool m_bhasSetDistance = false;

        public bool IsHit = false;
        /// <summary>
        /// With IsAuto true, every StartSnapping sets IsVDown and searches. With IsAuto false, a
        /// search runs only while a caller has set IsVDown.
        /// </summary>
        public bool IsAuto = true;
        public bool IsVDown = false;
        public IPoint m_CurPoint = null;

        /// <summary>
        /// False searches the layer list, and true searches only m_CurrentEditLayer or
        /// m_CurrentSnapFeature.
        /// </summary>
        public bool m_IsUseInEdit = false;
        public ILayer m_CurrentEditLayer = null;
        public IFeature m_CurrentSnapFeature = null;

        public IFeature m_CurrentSnappedFeature = null;
        public IFeatureClass m_CurrentSnappedClass = null;

        /// <summary>
        /// A feature layer whose dataset name equals this value is skipped in the layer-list
        /// search.
        /// </summary>
        public string currentLayerName = string.Empty;


        /// <summary>
        /// 捕捉构造函数
        /// </summary>
        public Snapping()
        {

        }

        /// <summary>
        /// 得到当前点对应的捕捉地物
        /// </summary>
        /// <param name="pPoint">当前点</param>
        private void GetHitFeature(IPoint pPoint)
        {
            // Clearing the results first means a failed search leaves IsHit false, both indices at
            // -1 and no snapped feature. m_FactPoint is not cleared here.
            m_CurrentSnappedFeature = null;
            m_CurrentSnappedClass = null;
            IsHit = false;
            m_hitPartIndex = -1;
            m_hitSegmentIndex = -1;

            IFeatureLayer pFeatureLayer = null;
            IFeature pFeature = null;
            IFeatureCursor pFeatureCursor = null;
            IHitTest pHitTest = null;
            ITopologicalOperator pTop = null;
            IGeometry pGeometry = null;
            // One point object receives the hit location from HitTest and, on a hit, becomes
            // m_FactPoint.
            IPoint pHitPoint = new PointClass();
            IGeometry pGN = null;
            if (m_IsUseInEdit == false)
            {
                for (int i = 0; i < m_pLayers.Count; i++)
                {
                    pFeatureLayer = (IFeatureLayer)m_pLayers[i];
                    if (currentLayerName == ((IDataset)pFeatureLayer.FeatureClass).Name) continue;
                    // The search area is the point buffered by GetDistance for 10. It is tagged
                    // with the map's spatial reference and then projected into the layer's, so the
                    // spatial filter compares in the layer's coordinates.
                    pTop = (ITopologicalOperator)pPoint;
                    pGeometry = pTop.Buffer(CommonUtil.GetDistance(ref m_ActiveView, 10));
                    pGeometry.SpatialReference = m_pMap.SpatialReference;
                    pGeometry.Project(pFeatureLayer.AreaOfInterest.SpatialReference);
                    try
                    {
                        pFeatureCursor = CommonUtil.DoSpatialFilter(pFeatureLayer,
                            pGeometry, esriSpatialRelEnum.esriSpatialRelIntersects);
                    }
                    catch (Exception ex)
                    {
                        // A layer whose query throws is skipped, and the search goes on with the
                        // next layer.
                        continue;
                    }
                    pFeature = pFeatureCursor.NextFeature();
                    while (pFeature != null)
                    {
                        pGN = pFeature.ShapeCopy;
                        // The shape copy is projected back to the map's reference so HitTest
                        // measures against pPoint in the same coordinates.
                        pGN.Project(m_pMap.SpatialReference);
                        pHitTest = (IHitTest)pGN;
                        // The tolerance is recomputed for each candidate unless a caller fixed it
                        // through m_bhasSetDistance.
                        if (m_bhasSetDistance == false)
                        {
                            m_CurrentDistance = CommonUtil.GetDistance(ref m_ActiveView, m_PixelNum);
                        }
                        if (pHitTest.HitTest(pPoint, m_CurrentDistance, m_GeometryHitPartType, pHitPoint,
                            ref m_hitDistance, ref m_hitPartIndex, ref m_hitSegmentIndex, ref m_bRightSide))
                        {
                            m_FactPoint = pHitPoint;
                            IsHit = true;
                            pGN = null;
                            m_CurrentSnappedFeature = pFeature;
                            m_CurrentSnappedClass = pFeatureLayer.FeatureClass;
                            // The first feature to pass HitTest wins, taken in cursor order rather
                            // than by smallest hit distance.
                            break;
                        }
                        pGN = null;
                        pFeature = pFeatureCursor.NextFeature();
                    }
                    // The cursor is released for every searched layer, whether or not it gave a
                    // hit.
                    if (Marshal.IsComObject(pFeatureCursor)) Marshal.ReleaseComObject(pFeatureCursor);
                    // This also stops the layer loop, so layers earlier in m_pLayers take
                    // priority.
                    if (IsHit == true)
                        break;

                }
            }
            else
            {
                // In edit mode a search needs a target. With neither set, nothing is tested and
                // the cleared state stands.
                if (m_CurrentEditLayer == null && m_CurrentSnapFeature == null) return;
                // A fixed feature is tested alone. Otherwise every feature of the edit layer near
                // the point is tried.
                if (m_CurrentSnapFeature == null)
                {
                    pFeatureLayer = (IFeatureLayer)m_CurrentEditLayer;
                    pTop = (ITopologicalOperator)pPoint;
                    pGeometry = pTop.Buffer(CommonUtil.GetDistance(ref m_ActiveView, 10));
                    pGeometry.SpatialReference = m_pMap.SpatialReference;
                    pGeometry.Project(pFeatureLayer.AreaOfInterest.SpatialReference);
                    try
                    {
                        pFeatureCursor = CommonUtil.DoSpatialFilter(pFeatureLayer,
                            pGeometry, esriSpatialRelEnum.esriSpatialRelIntersects);
                    }
                    catch (Exception ex)
                    {
                        // Here a failing query ends the search with no hit.
                        return;
                    }
                    while ((pFeature = pFeatureCursor.NextFeature()) != null)
                    {
                        pGN = pFeature.ShapeCopy;
                        pGN.Project(m_pMap.SpatialReference);
                        pHitTest = (IHitTest)pGN;
                        if (m_bhasSetDistance == false)
                        {
                            m_CurrentDistance = CommonUtil.GetDistance(ref m_ActiveView, m_PixelNum);
                        }
                        if (pHitTest.HitTest(pPoint, m_CurrentDistance, m_GeometryHitPartType, pHitPoint,
                            ref m_hitDistance, ref m_hitPartIndex, ref m_hitSegmentIndex, ref m_bRightSide))
                        {
                            m_FactPoint = pHitPoint;
                            IsHit = true;
                            pGN = null;
                            m_CurrentSnappedClass = pFeatureLayer.FeatureClass;
                            m_CurrentSnappedFeature = pFeature;
                            break;
                        }
                        pGN = null;
                    }
                    if (Marshal.IsComObject(pFeatureCursor)) Marshal.ReleaseComObject(pFeatureCursor);
                }
                else
                {
                    pFeature = m_CurrentSnapFeature;
                    pGN = pFeature.ShapeCopy;
                    pGN.Project(m_pMap.SpatialReference);
                    pHitTest = (IHitTest)pGN;
                    if (m_bhasSetDistance == false)
                    {
                        m_CurrentDistance = CommonUtil.GetDistance(ref m_ActiveView, m_PixelNum);
                    }
                    if (pHitTest.HitTest(pPoint, m_CurrentDistance, m_GeometryHitPartType, pHitPoint,
                            ref m_hitDistance, ref m_hitPartIndex, ref m_hitSegmentIndex, ref m_bRightSide))
                    {
                        m_FactPoint = pHitPoint;
                        IsHit = true;
                        m_CurrentSnappedFeature = pFeature;
                        // The class is taken from the feature itself because no layer is involved
                        // in this case.
                        m_CurrentSnappedClass = pFeature.Class as IFeatureClass;
                    }
                    pGN = null;
                }
            }
        }

        /// <summary>
        /// 判断图层是否可见
        /// </summary>
        /// <param name="pLayer"></param>
        /// <param name="pMap"></param>
        /// <returns></returns>
        private bool IsVisible(ILayer pLayer, IMap pMap)
        {
            // Example: with MinimumScale 50000, a map at 1:100000 hides the layer. With
            // MaximumScale 1000, a map at 1:500 hides it.
            if (pLayer.Visible == false)
                return false;
            // A scale limit of 0 means no limit. Both limits are tested for 0 explicitly.
            if (pLayer.MinimumScale < pMap.MapScale && pLayer.MinimumScale != 0)
                return false;
            if (pLayer.MaximumScale > pMap.MapScale && pLayer.MaximumScale != 0)
                return false;
            return true;
        }
        /// <summary>
        /// 开始捕捉
        /// </summary>
        public void StartSnapping()
        {
            // IsHit is reset before any early return, so a call without m_CurPoint reports no hit.
            IsHit = false;
            if (m_CurPoint == null)
                return;

            if (m_IsUseInEdit == false)
            {
                // Outside edit mode the candidate list is rebuilt from the map on every call.
                // Clearing the old list also empties any list object handed in earlier, and when
                // m_pMap is null the list stays empty.
                if (m_pLayers != null)
                    m_pLayers.Clear();
                if (m_pMap == null)
                    return;
                m_pLayers = new System.Collections.ArrayList();
                ILayer pLayer = null;
                IFeatureLayer pFeatureLayer = null;
                IGdbRasterCatalogLayer pRasterCatLayer = null;
                // Only top-level layers of the map are walked. A group layer is not an
                // IFeatureLayer, so its members are not added.
                for (int i = 0; i < m_pMap.LayerCount; i++)
                {
                    pLayer = m_pMap.get_Layer(i);
                    if (IsVisible(pLayer, m_pMap))
                    {
                        pFeatureLayer = pLayer as IFeatureLayer;
                        if (pFeatureLayer != null)
                        {
                            // Raster catalog layers are also feature layers, so they are excluded
                            // here explicitly.
                            pRasterCatLayer = pLayer as IGdbRasterCatalogLayer;
                            if (pRasterCatLayer == null)
                                m_pLayers.Add(pLayer);
                        }
                    }
                }
            }
            else
            {
                if (m_CurrentEditLayer == null && m_CurrentSnapFeature == null) return;
            }

            // IsVDown stays true after this, so turning IsAuto off later still searches until a
            // caller clears IsVDown.
            if (IsAuto == true)
            {
                IsVDown = true;
            }
            if (IsVDown == true)
            {
                GetHitFeature(m_CurPoint);
            }
        }
        /// <summary>
        /// 得到捕捉光标
        /// </summary>
        /// <returns></returns>
        public int GetSnappingCursor()
        {
            // The result is the cursor's native handle as an int: the vertex-edit cursor when the
            // last search hit, and the move cursor otherwise.
            if (IsHit == true)
            {
                int hCur = ResourceBagUtil.CursorVertexEdit.Handle.ToInt32() ;
                return hCur;
            }
            else
                return ResourceBagUtil.CursorMove.Handle.ToInt32();
        }
    }
}
