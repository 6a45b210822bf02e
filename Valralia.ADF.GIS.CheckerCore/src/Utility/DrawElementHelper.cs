/*
 * Draws geometries as temporary graphic elements on an ArcGIS active view, using a red highlight
 * symbol chosen by geometry type. AddGeometryToMap first has InitSymbol pick one of three cached
 * static symbols, building it on first use, and store it in the shared m_Symbol. It uses that
 * symbol when the caller passes none, then hands off to AddCreateElement, which wraps the geometry
 * in the matching element class and adds it to the view's graphics container. GetRightSymbol
 * builds the same kinds of symbols fresh on every call, with width-2 lines instead of 1, and reads
 * or writes none of the static state. The frame symbol is created once by the static constructor
 * and can be replaced through FrameGeometrySymbol.
 */
using System;
using Valralia.ADF.GIS.CheckerCore.Checker;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public class DrawElementHelper
    {
        /// <summary>
        /// Caches for point, line and area highlight symbols. InitSymbol builds each one on first
        /// use and reuses it afterwards, so a change made to one of these objects affects every
        /// later call that falls back to the default symbol.
        /// </summary>
        private static ISimpleMarkerSymbol MarkerSelectSymbol;
        private static ISimpleLineSymbol LineSelectSymbol;
        private static ISimpleFillSymbol AreaSelectSymbol;
        /// <summary>
        /// Symbol most recently chosen by InitSymbol, which AddGeometryToMap reads right after
        /// calling it, so the two must run in that order. For a geometry type InitSymbol does not
        /// handle, this keeps whatever the previous call left, which is null before any handled
        /// type has been seen.
        /// </summary>
        private static ISymbol m_Symbol;
        /// <summary>
        /// Filled once by the static constructor. A value assigned through FrameGeometrySymbol
        /// replaces it for good, null included, because InitDefaultSymbol does not run again.
        /// </summary>
        private static ISymbol frameGeometrySymbol;
        /// <summary>
        /// Runs before the class is first used, so FrameGeometrySymbol returns the default hollow
        /// frame symbol unless it has been set.
        /// </summary>
        static DrawElementHelper()
        {
            InitDefaultSymbol();
        }
        /// <summary>
        /// 删除所有的图形，但不删除文本配置
        /// </summary>
        /// <param name="activeView"></param>
        public static void  DeleteAllElements(IActiveView activeView)
        {
            // The cast throws InvalidCastException if the view does not implement
            // IGraphicsContainer. The null arguments to PartialRefresh redraw the graphics phase
            // over the whole view.
            IGraphicsContainer mGraphicsContainer = (IGraphicsContainer)activeView;
            mGraphicsContainer.DeleteAllElements();
            activeView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }
        /// <summary>
        /// 显示几何图形
        /// </summary>
        /// <param name="pGeo">要显示的几何图形</param>
        /// <param name="pActiveView">当前活动视图</param>
        /// <param name="delExistedEle"></param>
        /// <param name="refresh"></param>
        /// <param name="pSymbol">显示符号，为空时使用默认符号</param>
        public static void AddGeometryToMap(IGeometry pGeo, IActiveView pActiveView, bool delExistedEle, bool refresh,ISymbol pSymbol)
        {
            //首先设置相应地图符号
            InitSymbol(pGeo.GeometryType);
            // InitSymbol has just set m_Symbol for this geometry type, so the fallback matches
            // pGeo. A null pGeo fails at the GeometryType read, before anything is drawn.
            if (pSymbol == null)
            {
                pSymbol = m_Symbol;
            }
            // With delExistedEle true the container is cleared before the new element is added, so
            // only this geometry stays on the view.
            AddCreateElement(pGeo, pActiveView, pSymbol, delExistedEle);
            // Passing refresh as false lets a caller add several geometries and redraw once at the
            // end.
            if (refresh)
            {
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
        }
       

        /// <summary>
        /// 获取或设置边框几何图形符号
        /// </summary>
        public static ISymbol FrameGeometrySymbol
        {
            set { frameGeometrySymbol = value; }
            get { return frameGeometrySymbol; }
        }
        private static void InitDefaultSymbol()
        {
            if (frameGeometrySymbol == null)
            {
                ISimpleFillSymbol pSimpleFillSymbol = new SimpleFillSymbolClass() as ISimpleFillSymbol;
                // Hollow style leaves the interior unpainted, so the red fill color is not visible
                // and only the green width-1 outline is drawn.
                pSimpleFillSymbol.Style = esriSimpleFillStyle.esriSFSHollow;
                pSimpleFillSymbol.Color = GetColor(255, 0, 0);
                pSimpleFillSymbol.Outline = MakeNewSimpleLineSymbol(System.Drawing.Color.Green, 1, esriSimpleLineStyle.esriSLSSolid) as ILineSymbol;
                frameGeometrySymbol = pSimpleFillSymbol as ISymbol;
            }
        }

        private static void InitSymbol(esriGeometryType pType)
        {

            // Envelopes and polygons share a hollow fill with a red outline, polylines and
            // circular arcs share a red line, and points and multipoints share a red diamond of
            // size 4.
            if (pType == esriGeometryType.esriGeometryEnvelope || pType == esriGeometryType.esriGeometryPolygon)
            {
                if (AreaSelectSymbol == null)
                {
                    AreaSelectSymbol = new SimpleFillSymbolClass();
                    AreaSelectSymbol.Style = esriSimpleFillStyle.esriSFSHollow;
                    AreaSelectSymbol.Color = GetColor(255, 0, 0);
                    AreaSelectSymbol.Outline = MakeNewSimpleLineSymbol(System.Drawing.Color.Red, 1, esriSimpleLineStyle.esriSLSSolid) as ILineSymbol;
                }
                m_Symbol = AreaSelectSymbol as ISymbol;
            }
            else if (pType == esriGeometryType.esriGeometryPolyline || pType == esriGeometryType.esriGeometryCircularArc)
            {
                if (LineSelectSymbol == null)
                {
                    LineSelectSymbol = new SimpleLineSymbolClass();
                    LineSelectSymbol.Color = GetColor(255, 0, 0);
                    LineSelectSymbol.Width = 1;
                    LineSelectSymbol.Style = esriSimpleLineStyle.esriSLSSolid;
                }
                m_Symbol = LineSelectSymbol as ISymbol;
            }
            else if (pType == esriGeometryType.esriGeometryMultipoint || pType == esriGeometryType.esriGeometryPoint)
            {
                if (MarkerSelectSymbol == null)
                {
                    MarkerSelectSymbol = new SimpleMarkerSymbolClass();
                    MarkerSelectSymbol.Color = GetColor(255, 0, 0);
                    MarkerSelectSymbol.Size = 4;
                    MarkerSelectSymbol.Style = esriSimpleMarkerStyle.esriSMSDiamond;
                }
                m_Symbol = MarkerSelectSymbol as ISymbol;
            }
        }
        /// <summary>
        /// Builds an ArcObjects RGB color from 0–255 components. For example, 255, 0, 0 gives the
        /// pure red used by every highlight symbol here.
        /// </summary>
        private static RgbColor GetColor(int r, int g, int b)
        {
            RgbColor pColor = new RgbColorClass();
            pColor.Red = r;
            pColor.Green = g;
            pColor.Blue = b;
            return pColor;
        }
        /// <summary>
        /// 建立实显的符号实例
        /// </summary>
        /// <param name="color"><see cref="Color"/></param>
        /// <param name="width"></param>
        /// <param name="style">
        /// <see cref="esriSimpleLineStyle.esriSLSDash"/>
        /// <see cref="esriSimpleLineStyle.esriSLSNull"/>
        /// <see cref="esriSimpleLineStyle.esriSLSSolid"/>
        /// </param>
        /// <returns></returns>
        private static ISymbol MakeNewSimpleLineSymbol(System.Drawing.Color color, int width, esriSimpleLineStyle style)
        {
            // Only R, G and B are copied from the System.Drawing color and the alpha channel is
            // dropped, so Color.Green becomes RGB 0, 128, 0.
            ISimpleLineSymbol pSimpleLineSymbol = new SimpleLineSymbolClass();
            pSimpleLineSymbol.Width = width;
            pSimpleLineSymbol.Color = GetColor(color.R, color.G, color.B);
            pSimpleLineSymbol.Style = style;
            return (ISymbol)pSimpleLineSymbol;

        }


        /// <summary>
        /// 添加Element
        /// </summary>
        /// <param name="geom">Element的几何对象</param>
        /// <param name="av">当前活动视图</param>
        /// <param name="sym">该Element的显示符号</param>
        private static void AddCreateElement(IGeometry geom, IActiveView av, ISymbol sym, bool delExistedEle)
        {
            // Each branch wraps the geometry in the element class that can draw it, casts sym to
            // the symbol kind that element needs, and adds it with z-order argument 1. A symbol of
            // the wrong kind makes the cast throw, and the catch below absorbs it, so nothing is
            // added. Geometry types outside these six branches add nothing.
            try
            {
                IGraphicsContainer pGC = (IGraphicsContainer)av;

                if (delExistedEle)
                    pGC.DeleteAllElements();

                if (geom.GeometryType == esriGeometryType.esriGeometryEnvelope)
                {
                    IElement ele = new RectangleElementClass();
                    ele.Geometry = geom;
                    IFillShapeElement FE = (IFillShapeElement)ele;
                    FE.Symbol = (IFillSymbol)sym;
                    pGC.AddElement((IElement)FE, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolyline)
                {
                    IElement ele = new LineElementClass();
                    ele.Geometry = geom;
                    ILineElement skLineElement = (ILineElement)ele;
                    skLineElement.Symbol = (ILineSymbol)sym;
                    pGC.AddElement((IElement)skLineElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolygon)
                {
                    IElement ele = new PolygonElementClass();
                    ele.Geometry = geom;
                    IFillShapeElement PE = (IFillShapeElement)ele;
                    PE.Symbol = (IFillSymbol)sym;
                    pGC.AddElement((IElement)PE, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryCircularArc)
                {
                    // A circular arc is a segment rather than a polyline, so it is appended as the
                    // only segment of a new polyline before being given to the line element. The
                    // Type.Missing before and after arguments append it at the end.
                    IPolyline pol = new PolylineClass();
                    ISegmentCollection segmentCol = (ISegmentCollection)pol;
                    object missingType = Type.Missing;
                    object missingType1 = Type.Missing;
                    segmentCol.AddSegment((ISegment)geom, ref missingType, ref missingType1);
                    IElement ele = new LineElementClass();
                    ele.Geometry = pol;
                    ILineElement skLineElement = (ILineElement)ele;
                    skLineElement.Symbol = (ILineSymbol)sym;
                    pGC.AddElement((IElement)skLineElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryMultipoint)
                {
                    // Each point of a multipoint becomes its own marker element with the same
                    // symbol, so an empty multipoint adds nothing.
                    IPointCollection pPoints = (IPointCollection)geom;
                    for (int i = 0; i < pPoints.PointCount; i++)
                    {
                        IElement ptEle = new MarkerElementClass();
                        ptEle.Geometry = pPoints.get_Point(i);
                        IMarkerElement ptMarkerElement = (IMarkerElement)ptEle;
                        ptMarkerElement.Symbol = (IMarkerSymbol)sym;
                        pGC.AddElement((IElement)ptMarkerElement, 1);
                    }
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    IElement ele = new MarkerElementClass();
                    ele.Geometry = geom;
                    IMarkerElement skMarkerElement = (IMarkerElement)ele;
                    skMarkerElement.Symbol = (IMarkerSymbol)sym;
                    pGC.AddElement((IElement)skMarkerElement, 1);

                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// 初始化几何对象显示符号
        /// 可以修改为在系统参数设置里设置不同几何对象类型的显示符号，然后在配置文件中存储
        /// </summary>
        /// <param name="pType"></param>
        /// <returns></returns>
        public static ISymbol GetRightSymbol(esriGeometryType pType)
        {
            // Returns a new symbol on every call, so callers can change it without touching the
            // cached defaults. Any geometry type outside the three groups yields null, and so does
            // an exception while building the symbol.
            try
            {
                ISymbol pSymbol = null;
                if (pType == esriGeometryType.esriGeometryEnvelope || pType == esriGeometryType.esriGeometryPolygon)
                {
                    ISimpleFillSymbol pSimpleFillSymbol = new SimpleFillSymbolClass() as ISimpleFillSymbol;
                    pSimpleFillSymbol.Style = esriSimpleFillStyle.esriSFSHollow;
                    pSimpleFillSymbol.Color = GetColor(255, 0, 0);
                    // Width 2 here against 1 in InitSymbol, so symbols from this method draw
                    // thicker outlines and lines than AddGeometryToMap's defaults.
                    pSimpleFillSymbol.Outline = MakeNewSimpleLineSymbol(System.Drawing.Color.Red, 2, esriSimpleLineStyle.esriSLSSolid) as ILineSymbol;
                    pSymbol = pSimpleFillSymbol as ISymbol;

                }
                else if (pType == esriGeometryType.esriGeometryPolyline || pType == esriGeometryType.esriGeometryCircularArc)
                {
                    ISimpleLineSymbol pSimpleLineSymbol = new SimpleLineSymbolClass() as ISimpleLineSymbol;
                    pSimpleLineSymbol.Color = GetColor(255, 0, 0);
                    pSimpleLineSymbol.Width = 2;
                    pSimpleLineSymbol.Style = esriSimpleLineStyle.esriSLSSolid;
                    pSymbol = pSimpleLineSymbol as ISymbol;
                }
                else if (pType == esriGeometryType.esriGeometryMultipoint || pType == esriGeometryType.esriGeometryPoint)
                {
                    ISimpleMarkerSymbol pSimleMarkerSymbol = new SimpleMarkerSymbolClass() as ISimpleMarkerSymbol;
                    pSimleMarkerSymbol.Color = GetColor(255, 0, 0);
                    pSimleMarkerSymbol.Size = 4;
                    pSimleMarkerSymbol.Style = esriSimpleMarkerStyle.esriSMSDiamond;
                    pSymbol = pSimleMarkerSymbol as ISymbol;
                }
                return pSymbol;
            }
            catch
            {
                return null;
            }
        }


    }
}
