/*
 * Draws geometries as temporary graphic elements in an ArcGIS active view's graphics container,
 * and clears them again. Yellow symbols are built lazily and cached per geometry family.
 * AddGeometryToMap has InitSymbol pick the cached symbol into the shared m_Symbol field, then
 * passes the geometry to the private AddCreateElement, which wraps it in the matching element
 * type. A green frame symbol is built once by the static constructor and can be replaced through
 * FrameGeometrySymbol. GetRightSymbol returns new cyan symbols on each call, and the public
 * AddCreateElement overload also tags the element with a custom string and hands it back.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using System;
using System.Drawing;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 过程符号:
    ///  1.内存元素的图形符号生成
    ///  2.元素的增加和删除
    /// </summary>
    public class DrawElementHelper
    {
        /// <summary>
        /// Each cached symbol is built once by InitSymbol, on the first geometry of its family, and
        /// then shared by every later call because the fields are static.
        /// </summary>
        private static ISimpleMarkerSymbol MarkerSelectSymbol = null;
        private static ISimpleLineSymbol LineSelectSymbol=null;
        private static ISimpleFillSymbol AreaSelectSymbol = null;
        /// <summary>
        /// Holds the symbol InitSymbol chose last; for a geometry type InitSymbol does not handle
        /// it keeps the previous choice, or null if no supported type was seen yet.
        /// </summary>
        private static ISymbol m_Symbol = null;
        /// <summary>
        /// 缺口、重叠的图形样式
        /// </summary>
        private static ISymbol frameGeometrySymbol = null;
        /// <summary>
        /// The static constructor runs once, before the first member access, so FrameGeometrySymbol
        /// is already populated when first read.
        /// </summary>
        static DrawElementHelper()
        {
            InitDefaultSymbol();
        }
        /// <summary>
        /// 删除所有元素
        /// </summary>
        /// <param name="activeView"></param>
        public static void DeleteAllElements(IActiveView activeView)
        {
            // The active view must also be a graphics container, as a map or page layout is, for
            // the delete call to work.
            IGraphicsContainer pGraphicsContainer = activeView as IGraphicsContainer;
            pGraphicsContainer.DeleteAllElements();
            // Null data and a null envelope redraw the geography phase of the whole visible
            // extent, so the removed elements disappear at once.
            activeView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
        }

        /// <summary>
        /// 添加几何图形到内存
        /// </summary>
        /// <param name="activeView">评估视图</param>
        /// <param name="delExistedEle">是否删除之前的元素</param>
        /// <param name="refresh">是否立即刷新</param>
        /// <param name="pGeo">几何图形</param>
        /// <param name="pSymbol">元素的图形（默认几何图形的颜色为黄色，非线即面）</param>
        public static void AddGeometryToMap(IGeometry pGeo, IActiveView pActiveView,
            bool delExistedEle, bool refresh, ISymbol pSymbol)
        {
            // InitSymbol runs even when a symbol is supplied, because the null fallback on the
            // next lines reads m_Symbol, which InitSymbol sets as a side effect.
            InitSymbol(pGeo.GeometryType);
            if (pSymbol == null)
            {
                pSymbol = m_Symbol;
            }
            // Geometry types without a branch in AddCreateElement add nothing, and its errors are
            // swallowed, so this call never reports failure.
            AddCreateElement(pGeo, pActiveView, pSymbol, delExistedEle);
            // With refresh false, the new element shows only at the next redraw triggered
            // elsewhere, which lets callers add many elements and refresh once.
            if (refresh)
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
        }
        /// <summary>
        /// 缺口、重叠的图形样式
        /// </summary>
        public static ISymbol FrameGeometrySymbol
        {
            // The setter replaces the shared style for all users; InitDefaultSymbol runs only from
            // the static constructor, so setting null later is never undone here.
            get { return DrawElementHelper.frameGeometrySymbol; }
            set { DrawElementHelper.frameGeometrySymbol = value; }
        }

        private static void InitDefaultSymbol()
        {
            // Solid green fill (System.Drawing Green is 0,128,0) with a 1-point green solid
            // outline.
            if (frameGeometrySymbol == null)
            {
                ISimpleFillSymbol pSym = new SimpleFillSymbol();
                pSym.Style = esriSimpleFillStyle.esriSFSSolid;
                pSym.Color = GetColor(Color.Green.R, Color.Green.G, Color.Green.B);
                pSym.Outline = MakeNewSimpleLineSymbol(Color.Green, 1, esriSimpleLineStyle.esriSLSSolid) as ILineSymbol;
                frameGeometrySymbol = pSym as ISymbol;
            }
        }

        /// <summary>
        /// 初始化图形
        /// </summary>
        /// <param name="pType"></param>
        private static void InitSymbol(esriGeometryType pType)
        {
            // Envelopes and polygons share one fill symbol because AddCreateElement draws both as
            // filled elements.
            if (pType == esriGeometryType.esriGeometryEnvelope || pType == esriGeometryType.esriGeometryPolygon)
            {
                if (AreaSelectSymbol == null)
                {
                    AreaSelectSymbol = new SimpleFillSymbol();
                    AreaSelectSymbol.Style = esriSimpleFillStyle.esriSFSSolid;
                    AreaSelectSymbol.Color = GetColor(Color.Yellow.R, Color.Yellow.G, Color.Yellow.B);
                    AreaSelectSymbol.Outline = MakeNewSimpleLineSymbol(Color.Yellow, 1, esriSimpleLineStyle.esriSLSSolid) as ILineSymbol;
                }
                m_Symbol = AreaSelectSymbol as ISymbol;
            }
            else if (pType == esriGeometryType.esriGeometryPolyline || pType == esriGeometryType.esriGeometryCircularArc)
            {
                // Circular arcs share the line symbol because AddCreateElement draws an arc as a
                // polyline in a LineElement.
                if (LineSelectSymbol == null)
                {
                    LineSelectSymbol = new SimpleLineSymbol();
                    LineSelectSymbol.Color = GetColor(Color.Yellow.R, Color.Yellow.G, Color.Yellow.B);
                    LineSelectSymbol.Width = 1;
                    LineSelectSymbol.Style = esriSimpleLineStyle.esriSLSSolid;
                }
                m_Symbol = LineSelectSymbol as ISymbol;
            }
            else if (pType == esriGeometryType.esriGeometryMultipoint || pType == esriGeometryType.esriGeometryPoint)
            {
                // Points and multipoints share a yellow X marker of size 4.
                if (MarkerSelectSymbol == null)
                {                             
                    MarkerSelectSymbol = new SimpleMarkerSymbol();
                    MarkerSelectSymbol.Color = GetColor(Color.Yellow.R, Color.Yellow.G, Color.Yellow.B);
                    MarkerSelectSymbol.Size = 4;
                    MarkerSelectSymbol.Style = esriSimpleMarkerStyle.esriSMSX;
                }
                m_Symbol = MarkerSelectSymbol as ISymbol;
            }
        }

        /// <summary>
        /// Copies 0–255 channel values into an ArcObjects RgbColor, so System.Drawing colors can be
        /// used through their R, G and B.
        /// </summary>
        private static RgbColor GetColor(int r, int g, int b)
        {
            RgbColor pColor = new RgbColor();
            pColor.Red = r;
            pColor.Green = g;
            pColor.Blue = b;
            return pColor;
        }
        /// <summary>
        /// Returned as ISymbol; callers cast it to ILineSymbol to use it as a fill outline.
        /// </summary>
        private static ISymbol MakeNewSimpleLineSymbol(Color color, int width, esriSimpleLineStyle style)
        {
            ISimpleLineSymbol pSimpleLineSymbol = new SimpleLineSymbol();
            pSimpleLineSymbol.Width = width;
            pSimpleLineSymbol.Color = GetColor(color.R, color.G, color.B);
            pSimpleLineSymbol.Style = style;
            return pSimpleLineSymbol as ISymbol;
        }
        #region 
        /// <summary>
        /// 增加创建一个元素
        /// </summary>
        /// <param name="geom"></param>
        /// <param name="av"></param>
        /// <param name="sym"></param>
        /// <param name="delExistedEle"></param>
        private static void AddCreateElement(IGeometry geom, IActiveView av,ISymbol sym, bool delExistedEle)
        {
            // Any exception, for example from a symbol that does not match the geometry's element
            // type, ends the call silently; elements added before it stay in the container.
            try
            {
                IGraphicsContainer pGraphicsContainer = av as IGraphicsContainer;
                if (delExistedEle == true)
                {
                    // Removes every element in the container, not only those this helper added.
                    pGraphicsContainer.DeleteAllElements();
                }

                IElement pEle;
                // Each branch creates the element type that fits the geometry and sets the symbol
                // interface that element needs.
                if (geom.GeometryType == esriGeometryType.esriGeometryEnvelope)
                {
                    pEle = new RectangleElement();
                    pEle.Geometry = geom;
                    IFillShapeElement pFillElement = pEle as IFillShapeElement;
                    // The "as" cast gives a null symbol instead of throwing when sym is not a fill
                    // symbol; the polygon branch uses a direct cast, which throws into the catch.
                    pFillElement.Symbol = sym as IFillSymbol;
                    pGraphicsContainer.AddElement(pFillElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolyline)
                {
                    pEle = new LineElement();
                    pEle.Geometry = geom;
                    ILineElement pLineElement = pEle as ILineElement;
                    pLineElement.Symbol = (ILineSymbol)sym;
                    pGraphicsContainer.AddElement(pLineElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolygon)
                {
                    pEle = new PolygonElement();
                    pEle.Geometry = geom;
                    IFillShapeElement pFillElement = pEle as IFillShapeElement;
                    pFillElement.Symbol = (IFillSymbol)sym;
                    pGraphicsContainer.AddElement(pFillElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryCircularArc)
                {
                    // A circular arc is a segment, not a geometry an element accepts, so it is
                    // appended to a new polyline; passing Type.Missing for before and after adds
                    // it at the end.
                    IPolyline pline = new PolylineClass();
                    ISegmentCollection segCollection = (ISegmentCollection)pline;
                    object before = Type.Missing;
                    object after = Type.Missing;
                    segCollection.AddSegment((ISegment)geom, ref before, ref after);
  
                    pEle = new LineElement();
                    pEle.Geometry = pline;
                    ILineElement pLineElement = pEle as ILineElement;
                    pLineElement.Symbol = (ILineSymbol)sym;
                    pGraphicsContainer.AddElement(pLineElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryMultipoint)
                {
                    // Each vertex becomes its own marker element: a multipoint of three points
                    // adds three elements, and an empty one adds none.
                    IPointCollection pPoints = (IPointCollection)geom;
                    for (int i = 0; i < pPoints.PointCount; i++)
                    {
                        pEle = new MarkerElement();
                        pEle.Geometry = pPoints.get_Point(i);
                        IMarkerElement pMark = pEle as IMarkerElement;
                        pMark.Symbol = (IMarkerSymbol)sym;
                        pGraphicsContainer.AddElement(pMark as IElement, 1);
                    }
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    pEle = new MarkerElement();
                    pEle.Geometry = geom;
                    IMarkerElement pMark = pEle as IMarkerElement;
                    pMark.Symbol = (IMarkerSymbol)sym;
                    pGraphicsContainer.AddElement(pMark as IElement, 1);
                }
            }
            catch (Exception e)
            {
                return;
            }
        }
        /// <summary>
        /// 获取合适的样式
        /// </summary>
        /// <param name="pType"></param>
        /// <returns></returns>
        public static ISymbol GetRightSymbol(esriGeometryType pType)
        {
            // Unlike InitSymbol, every call creates new cyan symbols, so callers can change the
            // result without affecting the cached yellow ones. Unhandled geometry types return
            // null, and so does any exception.
            try
            {
                ISymbol rtSymbol = null;
                if (pType == esriGeometryType.esriGeometryEnvelope || pType == esriGeometryType.esriGeometryPolygon)
                {
                    ISimpleFillSymbol AreaSymbol = new SimpleFillSymbol();
                    AreaSymbol.Style = esriSimpleFillStyle.esriSFSSolid;
                    AreaSymbol.Color = GetColor(Color.Cyan.R, Color.Cyan.G, Color.Cyan.B);
                    AreaSymbol.Outline = MakeNewSimpleLineSymbol(Color.Cyan, 1, esriSimpleLineStyle.esriSLSSolid) as ILineSymbol;
                    rtSymbol = AreaSymbol as ISymbol;
                }
                else if (pType == esriGeometryType.esriGeometryPolyline || pType == esriGeometryType.esriGeometryCircularArc)
                {
                    ISimpleLineSymbol LineSymbol = new SimpleLineSymbol();
                    LineSymbol.Color = GetColor(Color.Cyan.R, Color.Cyan.G, Color.Cyan.B);
                    LineSymbol.Width = 1;
                    LineSymbol.Style = esriSimpleLineStyle.esriSLSSolid;
                    rtSymbol = LineSymbol as ISymbol;
                }
                else if (pType == esriGeometryType.esriGeometryMultipoint || pType == esriGeometryType.esriGeometryPoint)
                {
                    ISimpleMarkerSymbol MarkerSymbol = new SimpleMarkerSymbol();
                    MarkerSymbol.Color = GetColor(Color.Cyan.R, Color.Cyan.G, Color.Cyan.B);
                    MarkerSymbol.Size = 4;
                    MarkerSymbol.Style = esriSimpleMarkerStyle.esriSMSX;
                    rtSymbol = MarkerSymbol as ISymbol;
                }
                return rtSymbol;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 增加创建一个扩展属性的元素
        /// </summary>
        /// <param name="geom"></param>
        /// <param name="av"></param>
        /// <param name="sym"></param>
        /// <param name="delExistedEle"></param>
        public static void AddCreateElement(IGeometry geom, IActiveView av, ISymbol sym,
            bool delExistedEle, string extendProperty, out IElement element)
        {
            // Set first so the out value is null when the geometry type has no branch or an
            // exception occurs.
            element = null;
            try
            {
                IGraphicsContainer pGraphicsContainer = av as IGraphicsContainer;
                if (delExistedEle == true)
                {
                    // As in the private overload, this clears every element in the container
                    // before adding the new one.
                    pGraphicsContainer.DeleteAllElements();
                }

                IElement pEle = null;
                if (geom.GeometryType == esriGeometryType.esriGeometryEnvelope)
                {
                    pEle = new RectangleElement();
                    pEle.Geometry = geom;
                    IFillShapeElement pFillElement = pEle as IFillShapeElement;
                    pFillElement.Symbol = sym as IFillSymbol;
                    pGraphicsContainer.AddElement(pFillElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolyline)
                {
                    pEle = new LineElement();
                    pEle.Geometry = geom;
                    ILineElement pLineElement = pEle as ILineElement;
                    pLineElement.Symbol = (ILineSymbol)sym;
                    pGraphicsContainer.AddElement(pLineElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolygon)
                {
                    pEle = new PolygonElement();
                    pEle.Geometry = geom;
                    IFillShapeElement pFillElement = pEle as IFillShapeElement;
                    pFillElement.Symbol = (IFillSymbol)sym;
                    pGraphicsContainer.AddElement(pFillElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryCircularArc)
                {
                    IPolyline pline = new PolylineClass();
                    ISegmentCollection segCollection = (ISegmentCollection)pline;
                    object before = Type.Missing;
                    object after = Type.Missing;
                    segCollection.AddSegment((ISegment)geom, ref before, ref after);

                    pEle = new LineElement();
                    pEle.Geometry = pline;
                    ILineElement pLineElement = pEle as ILineElement;
                    pLineElement.Symbol = (ILineSymbol)sym;
                    pGraphicsContainer.AddElement(pLineElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryMultipoint || geom.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    pEle = new MarkerElement();
                    pEle.Geometry = geom;
                    IMarkerElement pMark = pEle as IMarkerElement;
                    pMark.Symbol = (IMarkerSymbol)sym;
                    pGraphicsContainer.AddElement(pMark as IElement, 1);
                }
                // pEle stays null only for geometry types without a branch, so the property is set
                // on every element that was added.
                if (pEle != null)
                { 
                    IElementProperties pro = pEle as IElementProperties;
                    // The string is stored on the element itself, so it can be read back from
                    // element properties to identify this element later.
                    pro.CustomProperty = extendProperty;
                }
                element = pEle; 
                // This overload always refreshes the geography phase; the private overload leaves
                // refreshing to its caller.
                av.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
            catch (Exception e)
            {
                // Exceptions end the call with element null, unless the failure came after the
                // assignment above.
                return;
            }
        }
#endregion
    }
}
