/*
 * Wraps one shared Snapping instance behind static members and draws a circular marker at the
 * snapped point. Every caller in the process works on the same state, so settings made by one tool
 * stay in force for the next. InitSnap binds the map and creates the marker element and its two
 * fill symbols. It should run before StartSnap, because the marker methods return early without a
 * map. A typical cycle sets CurrentPoint, optionally sets CurrentDistance, calls StartSnap, then
 * reads HasSnapped, SnappedPoint, the snapped feature and SnappedCursor.
 */
using System;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using stdole;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class SnappingToolHelper
    {
        /// <summary>
        /// Created once for the type, and every static member reads or writes its public fields.
        /// </summary>
        private static Snapping m_Snapping = new Snapping();
        /// <summary>
        /// The single marker element, toggled between the two symbols below. InitSnap sets all
        /// three.
        /// </summary>
        private static IElement m_SnappedElement = null;
        private static ISymbol m_TransparentSymbol = null;
        private static ISymbol m_OpacitySymbol = null;
        private static bool m_IsHighLightSnappedPoint = true;

        /// <summary>
        /// 设置是否捕捉后是否显示标记
        /// </summary>
        public static bool HighLightSnappedPoint
        {
            set { m_IsHighLightSnappedPoint = value; }
        }

        /// <summary>
        /// 设置或得到当前地物
        /// </summary>
        public static IFeature CurrentSnapFeature
        {
            // Setting a feature clears the edit layer, so in edit mode only this one feature is
            // tested.
            set
            {
                m_Snapping.m_CurrentSnapFeature = value;
                m_Snapping.m_CurrentEditLayer = null;
            }
        }

        /// <summary>
        /// 得到当前捕捉的地物
        /// </summary>
        public static IFeature CurrentSnappedFeature
        {
            get
            {
                return m_Snapping.m_CurrentSnappedFeature;
            }
        }

        /// <summary>
        /// 得到当前捕捉的地物类
        /// </summary>
        public static IFeatureClass CurrentSnappedFeatureClass
        {
            get
            {
                return m_Snapping.m_CurrentSnappedClass;
            }
        }
        /// <summary>
        /// 设置或得到捕捉的范围
        /// </summary>
        public static int CurrentSnapPixelNum
        {
            set
            {
                m_Snapping.m_PixelNum = value;
            }
        }

        /// <summary>
        /// 设置或得到是否捕捉新建图层中的元素
        /// </summary>
        public static bool IsUseInEdit
        {
            get
            {
                return m_Snapping.m_IsUseInEdit;
            }
            set
            {
                m_Snapping.m_IsUseInEdit = value;
            }
        }

        /// <summary>
        /// 设置或得到捕捉的图层
        /// </summary>
        public static ILayer CurrentEditLayer
        {
            set
            {
                // Setting a layer clears any single feature, so the two edit-mode targets are
                // never both set through this class.
                m_Snapping.m_CurrentEditLayer = value;
                m_Snapping.m_CurrentSnapFeature = null;
            }
        }
        /// <summary>
        /// 设置或得到所有捕捉的图层
        /// </summary>
        public static System.Collections.ArrayList SnapLayers
        {
            set
            {
                // Outside edit mode this list is cleared and replaced on the next search, which
                // rebuilds it from the map's visible layers.
                m_Snapping.m_pLayers = value;
            }
        }

        /// <summary>
        /// 设置当前点
        /// </summary>
        public static IPoint SnappedPoint
        {
            get
            {
                return m_Snapping.m_FactPoint;
            }
            set
            {
                m_Snapping.m_FactPoint = value;
            }
        }
        /// <summary>
        /// 得到是否捕捉到要素
        /// </summary>
        public static bool HasSnapped
        {
            get
            {
                return m_Snapping.IsHit;
            }
            // Changing the flag alters which cursor SnappedCursor returns, because
            // GetSnappingCursor reads it.
            set
            {
                m_Snapping.IsHit = value;
            }
        }
        /// <summary>
        /// 设置或得到捕捉类型
        /// </summary>
        public static esriGeometryHitPartType SnapType
        {
            get
            {
                return m_Snapping.m_GeometryHitPartType;
            }
            set
            {
                m_Snapping.m_GeometryHitPartType = value;
            }
        }

        /// <summary>
        /// 设置当前点
        /// </summary>
        public static IPoint CurrentPoint
        {
            set
            {
                // The new point is stored for the next search.
                m_Snapping.m_CurPoint = value;
                // This clears the fixed distance, so CurrentDistance must be set after
                // CurrentPoint to take effect. Otherwise the tolerance comes from the pixel count.
                m_Snapping.m_bhasSetDistance = false;
            }
        }
        /// <summary>
        /// 设置当前捕捉距离
        /// </summary>
        public static double CurrentDistance
        {
            set
            {
                m_Snapping.m_CurrentDistance = value;
                m_Snapping.m_bhasSetDistance = true;
            }
        }

        /// <summary>
        /// 得到光标
        /// </summary>
        public static int SnappedCursor
        {
            get
            {
                return m_Snapping.GetSnappingCursor();
            }
        }

        /// <summary>
        /// 得到或设置自动状态
        /// </summary>
        public static bool IsAutoSnap
        {
            get
            {
                return m_Snapping.IsAuto;
            }
            set
            {
                m_Snapping.IsAuto = value;
            }
        }

        /// <summary>
        /// 得到或设置是否键盘监听
        /// </summary>
        public static bool IsVKeyDown
        {
            get
            {
                return m_Snapping.IsVDown;
            }
            set
            {
                m_Snapping.IsVDown = value;
            }
        }

        /// <summary>
        /// 得到最后捕捉的节点索引
        /// </summary>
        public static int SnappedVertexIndex
        {
            get
            {
                // This is the segment index from HitTest, which for a vertex hit is the vertex
                // index within the hit part. It is reset to -1 at the start of every
                // search and stays -1 when nothing is hit.
                return m_Snapping.m_hitSegmentIndex;
            }
        }

        /// <summary>
        /// 得到最后捕捉的线段索引
        /// </summary>
        public static int SnappedSegmentIndex
        {
            get
            {
                return m_Snapping.m_hitSegmentIndex;
            }
        }

        /// <summary>
        /// 得到最后捕捉时是否是右侧
        /// </summary>
        public static bool IsRightSide
        {
            get
            {
                return m_Snapping.m_bRightSide;
            }
        }
        /// <summary>
        /// 初始化捕捉工具，捕捉点位标记
        /// </summary>
        /// <param name="pMap">当前地图</param>
        public static void InitSnap(IMap pMap)
        {
            m_Snapping.m_pMap = pMap;
            m_Snapping.m_ActiveView = (IActiveView)pMap;
            // One colour object is reused: Red 45, Green 255, Blue 255, first with Transparency
            // 255 for the fill and then 0 for the outline.
            IRgbColor pColor = new RgbColorClass();
            pColor.Red = 45;
            pColor.Green = 255;
            pColor.Blue = 255;
            pColor.Transparency = 255;
            IFillSymbol pFillSymbol = new SimpleFillSymbolClass();
            pFillSymbol.Color = pColor;
            ILineSymbol pLine = new SimpleLineSymbolClass();
            pColor.Transparency = 0;
            pLine.Color = pColor;
            pFillSymbol.Outline = pLine;
            // Cloning here keeps m_OpacitySymbol apart from pFillSymbol, which is changed again
            // below.
            IClone pClone = (IClone)pFillSymbol;
            m_OpacitySymbol = (ISymbol)pClone.Clone();


            // The same symbol with fill transparency 0 becomes m_TransparentSymbol, which is used
            // to hide the marker.
            pColor.Transparency = 0;
            pFillSymbol.Color = pColor;
            pClone = (IClone)pFillSymbol;
            m_TransparentSymbol = (ISymbol)pClone.Clone();
            // The marker is a named ellipse element. It starts with the transparent symbol and is
            // added to the view's graphics at index 0.
            IEllipseElement pElement = new EllipseElementClass();
            IFillShapeElement pFillShapeElement = (IFillShapeElement)pElement;
            IElement pTempElement = (IElement)pFillShapeElement;
            ((IElementProperties)pTempElement).Name = "捕捉元素";
            m_SnappedElement = pTempElement;
            ChangeElementSymbol(m_TransparentSymbol);
            m_Snapping.m_ActiveView.GraphicsContainer.AddElement(m_SnappedElement, 0);
        }
        /// <summary>
        /// 开始捕捉
        /// </summary>
        public static void StartSnap()
        {
            // An earlier marker is hidden only when the previous search left a point.
            if (m_IsHighLightSnappedPoint && (m_Snapping.m_FactPoint != null))
                DeleteSnappedElement();
            // m_FactPoint is cleared so a miss leaves SnappedPoint null, since Snapping sets it
            // only on a hit.
            m_Snapping.m_FactPoint = null;
            m_Snapping.StartSnapping();
            if (m_IsHighLightSnappedPoint && (m_Snapping.m_FactPoint != null))
                AddSnappedElement(m_Snapping.m_FactPoint);
        }
        /// <summary>
        /// 添加一个Layer到图层中
        /// </summary>
        /// <param name="pLayer"></param>
        public static void AddSnapLayer(ILayer pLayer)
        {
            // Creates the list on first use and ignores a layer already present.
            if (m_Snapping.m_pLayers == null)
                m_Snapping.m_pLayers = new System.Collections.ArrayList();
            if (!m_Snapping.m_pLayers.Contains(pLayer))
                m_Snapping.m_pLayers.Add(pLayer);
        }
        /// <summary>
        /// 清除所有图层
        /// </summary>
        public static void ClearSnapLayers()
        {
            if (m_Snapping.m_pLayers == null)
                return;
            m_Snapping.m_pLayers.Clear();
        }
        public static void AddSnappedElement(IPoint pPoint)
        {
            if (m_Snapping.m_pMap == null)
                return;
            IActiveView pActiveView = m_Snapping.m_ActiveView;
            IGraphicsContainer pContainer = pActiveView.GraphicsContainer;

            // The marker's envelope is a square with half-width GetDistance(view, 5) around the
            // point.
            double pDistance = CommonUtil.GetDistance(ref pActiveView,5);
            IEnvelope pEnvelope = new EnvelopeClass();
            pEnvelope.XMax = pPoint.X + pDistance;
            pEnvelope.YMax = pPoint.Y + pDistance;
            pEnvelope.XMin = pPoint.X - pDistance;
            pEnvelope.YMin = pPoint.Y - pDistance;

            // An elliptic arc built on a square envelope is a full circle, and as the only segment
            // of a polygon it gives the marker's filled shape.
            IConstructEllipticArc pArc = new EllipticArcClass();
            pArc.ConstructEnvelope(pEnvelope);
            ISegment pSegment = (ISegment)pArc;
            ISegmentCollection pPolygon = new PolygonClass();
            object o = Type.Missing;
            object o1 = Type.Missing;
            pPolygon.AddSegment(pSegment, ref o, ref o1);

            IPolygon pNPolygon = (IPolygon)pPolygon;

            ChangeElementSymbol(m_OpacitySymbol);
            m_SnappedElement.Geometry = pNPolygon;
            // If UpdateElement fails, the element is added again at index 0 so the marker is back
            // in the container.
            try
            {
                pContainer.UpdateElement(m_SnappedElement);
            }
            catch
            {
                pContainer.AddElement(m_SnappedElement, 0);
            }
            // Only the marker's envelope is redrawn, in the graphics phase.
            pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, m_SnappedElement, pEnvelope);
        }
        /// <summary>
        /// 删除标记点
        /// </summary>
        public static void DeleteSnappedElement()
        {
            if (m_Snapping.m_pMap == null)
                return;

            IActiveView pActiveView = m_Snapping.m_ActiveView;
            IGraphicsContainer pContainer = pActiveView.GraphicsContainer;

            // Hiding swaps in the transparent symbol and keeps the element in the container, so
            // the next AddSnappedElement can update it in place.
            ChangeElementSymbol(m_TransparentSymbol);
            try
            {
                pContainer.UpdateElement(m_SnappedElement);
            }
            catch
            {
                pContainer.AddElement(m_SnappedElement, 0);
            }
            // The refresh area is the envelope of the last marker geometry, which covers where the
            // marker was drawn.
            pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, m_SnappedElement, m_SnappedElement.Geometry.Envelope);
        }
        private static void ChangeElementSymbol(ISymbol pSymbol)
        {
            // The element must be the fill shape element that InitSnap creates, so InitSnap has to
            // run before any symbol change.
            IFillShapeElement pFillShapeElement = (IFillShapeElement)m_SnappedElement;
            pFillShapeElement.Symbol = (IFillSymbol)pSymbol;
        }
    }
}
