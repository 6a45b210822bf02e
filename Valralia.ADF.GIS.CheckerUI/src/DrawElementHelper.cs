/*
 * Draws temporary graphics (envelope outlines, polygon borders from coordinate strings, error
 * lines and symbol-styled geometries) onto an ArcGIS active view through its graphics container.
 * Public entry points build a geometry and a symbol, then funnel into AddGeometryToMap, which
 * picks a default symbol by geometry type when none is given and hands off to AddCreateElement.
 * AddCreateElement wraps the geometry in the matching element kind, adds it to the container and
 * records it in a static list that DeleteAllElements clears. All state is static and shared by
 * every caller: the element list, the lazily built default symbols and the last symbol chosen by
 * InitSymbol. A caller passing refresh = false must trigger a graphics redraw itself before the
 * new element appears.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Drawing;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// DrawElementHelper 的摘要说明。
    /// </summary>
    public class DrawElementHelper
    {
        /// <summary>
        /// Receives every element added through AddCreateElement and is emptied only by
        /// DeleteAllElements.
        /// </summary>
        private static List<IElement> drawEelementContainer = new List<IElement>();

        /// <summary>
        /// Default point, line and area symbols, each built on first need by InitSymbol and then
        /// reused for every later call.
        /// </summary>
        private static ISimpleMarkerSymbol MarkerSelectSymbol;
        private static ISimpleLineSymbol LineSelectSymbol;
        private static ISimpleFillSymbol AreaSelectSymbol;
        /// <summary>
        /// Last symbol chosen by InitSymbol; AddGeometryToMap reads it right after calling
        /// InitSymbol, so the two calls must stay in that order.
        /// </summary>
        private static ISymbol m_Symbol;
        /// <summary>
        /// Runs before the first use of any static member, so frameGeometrySymbol already holds its
        /// default when FrameGeometrySymbol is first read.
        /// </summary>
        static DrawElementHelper()
        {
            InitDefaultSymbol();
        }
        /// <summary>
        /// 删除地图上所有的图形元素
        /// </summary>
        public static void DeleteAllElements(IActiveView activeView)
        {
            // Removes every graphic in the view's container, including ones this class did not
            // add, and then refreshes only the graphics draw phase.
            IGraphicsContainer pGC = (IGraphicsContainer)activeView;
            pGC.DeleteAllElements();
            drawEelementContainer.Clear();
            activeView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }
        /// <summary>
        /// 绘制外包框
        /// </summary>
        /// <param name="pEnvelop"></param>
        /// <param name="pActiveView"></param>
        public static void DrawEnvelopBorder(IEnvelope pEnvelop, IActiveView pActiveView, bool delExistedEle, bool refresh)
        {
            // Any exception here is caught and dropped, so a failure means nothing is drawn and
            // the caller is not told.
            try
            {
                // The envelope is drawn as an outline polyline and not as a rectangle element, so
                // the red dashed border symbol applies and no fill is painted.
                IPolyline pPolyLine = GenerPolyLineFromEnvelope(pEnvelop);
                AddGeometryToMap(pPolyLine, pActiveView, delExistedEle, refresh, GetEnvelopeBorderSymbol());
            }
            catch
            {

            }
        }
        /// <summary>
        /// 绘制多边形边界
        /// </summary>
        /// <param name="pointValLst"></param>
        /// <param name="pActiveView"></param>
        /// refresh
        /// false-->不刷新地图
        /// true-->刷新地图
        public static void DrawPolygonBorder(List<string> pointValLst, ISpatialReference pSrf, ISpatialReference pMapSrf, IActiveView pActiveView, bool delExistedEle, bool refresh)
        {
            // Every point string is expected as "x,y". A parse failure throws out of the loop, is
            // caught below, and nothing at all is drawn.
            try
            {
                IPolyline pPolyLine = new PolylineClass();
                IPointCollection pointCollection = pPolyLine as IPointCollection;
                object pObjBefore = Type.Missing;
                object pObjAfter = Type.Missing;
                // These locals are reused for every entry. Each point is still a fresh PointClass,
                // so the collection never shares one point object.
                double x = 0;
                double y = 0;
                IPoint pPnt = null;
                foreach (string pntStrTemp in pointValLst)
                {
                    string[] valsTemp = pntStrTemp.Split(',');
                    // An entry with fewer than two comma-separated parts is skipped. Parts after
                    // the second are ignored, so "3.5,7.25,0" gives the point (3.5, 7.25).
                    if (valsTemp.Length >= 2)
                    {
                        // double.Parse uses the current culture, so the decimal separator in the
                        // strings must match it.
                        x = double.Parse(valsTemp[0]);
                        y = double.Parse(valsTemp[1]);

                        pPnt = new PointClass();
                        pPnt.X = x;
                        pPnt.Y = y;
                        // With no source reference the coordinates are assumed to be in the map's
                        // reference already and are used unchanged. Otherwise each point is
                        // tagged, snapped to that reference's grid and projected into pMapSrf.
                        if (pSrf != null)
                        {
                            pPnt.SpatialReference = pSrf;
                            pPnt.SnapToSpatialReference();
                            pPnt.Project(pMapSrf);
                        }
                        // Points are appended in list order and the path is not closed, so the
                        // list must repeat its first point at the end to draw a closed border.
                        pointCollection.AddPoint(pPnt, ref pObjBefore, ref pObjAfter);
                    }
                }
                AddGeometryToMap(pPolyLine, pActiveView, delExistedEle, refresh, GetEnvelopeBorderSymbol());

            }
            catch
            {

            }
        }
        /// <summary>
        /// 绘制错误边线
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <param name="pActiveView"></param>
        public static void DrawErrorLine(IGeometry pGeometry, IActiveView pActiveView, bool delExistedEle, bool refresh)
        {
            try
            {
                // Builds a new red dash-dot-dot line symbol of width 1 on every call, separate
                // from the cached default line symbol.
                ISimpleLineSymbol pSimpleLineSymbol = new SimpleLineSymbolClass();
                pSimpleLineSymbol.Color = GetColor(Color.Red.R, Color.Red.G, Color.Red.B);
                pSimpleLineSymbol.Style = esriSimpleLineStyle.esriSLSDashDotDot;
                pSimpleLineSymbol.Width = 1;
                ISymbol pSymbol = pSimpleLineSymbol as ISymbol;
                // The error geometry is not type-checked here. AddCreateElement adds nothing for a
                // type it does not handle, and a polygon given this line symbol ends up with a
                // null fill symbol after the cast.
                AddGeometryToMap(pGeometry,pActiveView, delExistedEle, refresh, pSymbol);
            }
            catch
            {

            }
        }
        /// <summary>
        /// 将几何对象绘制到地图上
        /// </summary>
        /// <param name="pGeo"></param>
        public static void AddGeometryToMap(IGeometry pGeo, IActiveView pActiveView, bool delExistedEle, bool refresh, ISymbol pSymbol)
        {
            // 设置符号属性
            if (pSymbol == null)
            {
                // With no symbol given, the default is chosen by geometry type. For a type
                // InitSymbol does not cover, m_Symbol keeps whatever an earlier call left in it,
                // or null if no call has set it.
                InitSymbol(pGeo.GeometryType);
                pSymbol = m_Symbol;
            }
            // When delExistedEle is true this clears and refreshes the view before the new element
            // is added.
            AddCreateElement(pGeo, pActiveView, pSymbol, delExistedEle);

            if (refresh)
            {
                // Only the graphics phase is redrawn, across the whole view, since no data or
                // envelope is passed.
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
        }
        /// <summary>
        /// Holds a frame symbol that callers can read or replace. The drawing methods in this class
        /// do not read it.
        /// </summary>
        public static ISymbol FrameGeometrySymbol
        {
            get { return DrawElementHelper.frameGeometrySymbol; }
            set { DrawElementHelper.frameGeometrySymbol = value; }
        }
        private static ISymbol frameGeometrySymbol;
        /// <summary>
        /// 初始化图形符号属性
        /// </summary>
        private static void InitDefaultSymbol()
        {
            // Builds the default only if nothing has been set yet: a hollow fill with a purple
            // solid outline of width 1. The ForestGreen fill colour does not show because the
            // style is hollow.
            if (frameGeometrySymbol == null)
            {
                ISimpleFillSymbol temSymbol = new SimpleFillSymbolClass();
                temSymbol.Style = esriSimpleFillStyle.esriSFSHollow;
                temSymbol.Color = GetColor(Color.ForestGreen.R, Color.ForestGreen.G, Color.ForestGreen.B);
                temSymbol.Outline = MakeNewSimpleLineSymbol(Color.Purple, 1, esriSimpleLineStyle.esriSLSSolid) as ILineSymbol;
                frameGeometrySymbol = temSymbol as ISymbol;
            }

        }
        /// <summary>
        /// 获得外接框的线符号
        /// </summary>
        /// <returns></returns>
        public static ISymbol GetEnvelopeBorderSymbol()
        {
            try
            {
                // Returns a new red dashed line of width 1 on each call, so callers may change the
                // result without touching other drawings. It returns null only if building the
                // symbol throws.
                ISimpleLineSymbol pSimpleLineSymbol = new SimpleLineSymbolClass();
                pSimpleLineSymbol.Color = GetColor(Color.Red.R, Color.Red.G, Color.Red.B);
                pSimpleLineSymbol.Width = 1;
                pSimpleLineSymbol.Style = esriSimpleLineStyle.esriSLSDash;
                ISymbol pSymbol = pSimpleLineSymbol as ISymbol;
                return pSymbol;
            }
            catch
            {

            }

            return null;
        }

        private static void InitSymbol(esriGeometryType pType)
        {
            // Envelope and polygon share the hollow area symbol, which draws only its red outline.
            if ((pType == esriGeometryType.esriGeometryEnvelope) || (pType == esriGeometryType.esriGeometryPolygon))
            {
                if (AreaSelectSymbol == null)
                {
                    AreaSelectSymbol = new SimpleFillSymbolClass();
                    AreaSelectSymbol.Style = esriSimpleFillStyle.esriSFSHollow;
                    AreaSelectSymbol.Color = GetColor(Color.Yellow.R, Color.Yellow.G, Color.Yellow.B);
                    AreaSelectSymbol.Outline = MakeNewSimpleLineSymbol(Color.Red, 1, esriSimpleLineStyle.esriSLSSolid) as ILineSymbol;
                }
                m_Symbol = AreaSelectSymbol as ISymbol;
            }
            else if ((pType == esriGeometryType.esriGeometryPolyline) || (pType == esriGeometryType.esriGeometryCircularArc))
            {
                // Circular arcs use the line symbol because AddCreateElement draws them as a
                // one-segment polyline.
                if (LineSelectSymbol == null)
                {
                    LineSelectSymbol = new SimpleLineSymbolClass();
                    LineSelectSymbol.Color = GetColor(Color.Red.R, Color.Red.G, Color.Red.B);
                    LineSelectSymbol.Width = 1;
                    LineSelectSymbol.Style = esriSimpleLineStyle.esriSLSSolid;
                }
                m_Symbol = LineSelectSymbol as ISymbol;
            }
            else if ((pType == esriGeometryType.esriGeometryMultipoint) || (pType == esriGeometryType.esriGeometryPoint))
            {
                // Points and multipoints share a red X marker of size 10 with a red outline.
                if (MarkerSelectSymbol == null)
                {
                    MarkerSelectSymbol = new SimpleMarkerSymbolClass();
                    MarkerSelectSymbol.Color = GetColor(Color.Red.R, Color.Red.G, Color.Red.B);

                    MarkerSelectSymbol.Size = 10;
                    MarkerSelectSymbol.Outline = true;
                    MarkerSelectSymbol.OutlineSize = 1;
                    MarkerSelectSymbol.OutlineColor = GetColor(Color.Red.R, Color.Red.G, Color.Red.B);
                    MarkerSelectSymbol.Style = esriSimpleMarkerStyle.esriSMSX;
                }
                m_Symbol = MarkerSelectSymbol as ISymbol;
            }
        }

        /// <summary>
        /// Takes int channels so it accepts the byte values of System.Drawing.Color, 0 to 255, for
        /// example Color.Red gives (255, 0, 0).
        /// </summary>
        private static RgbColor GetColor(int r, int g, int b)
        {
            RgbColor color = new RgbColorClass();
            color.Red = r;
            color.Green = g;
            color.Blue = b;

            return color;
        }

        /// <summary>
        /// Wraps a System.Drawing colour into an ArcGIS simple line symbol. It serves as the
        /// outline of the fill symbols above.
        /// </summary>
        private static ISymbol MakeNewSimpleLineSymbol(Color color, int width, esriSimpleLineStyle style)
        {
            ISimpleLineSymbol newLineSymbol = new SimpleLineSymbolClass();
            newLineSymbol.Width = width;
            newLineSymbol.Color = GetColor(color.R, color.G, color.B);
            newLineSymbol.Style = style;

            return newLineSymbol as ISymbol;

        }

        private static void AddCreateElement(IGeometry geom, IActiveView av, ISymbol sym, bool delExistedEle)
        {
            try
            {
                // The cast requires a view that is also a graphics container, such as a map or
                // page layout. Any failure from here on is logged and not rethrown.
                IGraphicsContainer container = (IGraphicsContainer)av;
                //删除画的图形
                if (delExistedEle)
                {
                    DeleteAllElements(av);
                }

                IElement newElement = null;
                // Each branch builds the element that matches the geometry type and casts the
                // symbol to the kind that element needs. A symbol of the wrong kind becomes null
                // after the cast.
                if (geom.GeometryType == esriGeometryType.esriGeometryEnvelope)
                {
                    newElement = new RectangleElementClass();
                    newElement.Geometry = geom;
                    IFillShapeElement pFillShapeElement = newElement as IFillShapeElement;
                    pFillShapeElement.Symbol = sym as IFillSymbol;
                    // Each element is added with zorder 1.
                    container.AddElement(pFillShapeElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolyline)
                {
                    newElement = new LineElementClass();
                    newElement.Geometry = geom;
                    ILineElement pLineElement = newElement as ILineElement;
                    pLineElement.Symbol = sym as ILineSymbol;
                    container.AddElement(pLineElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolygon)
                {
                    newElement = new PolygonElementClass();
                    newElement.Geometry = geom;
                    IFillShapeElement pFillShapeElement = newElement as IFillShapeElement;
                    pFillShapeElement.Symbol = sym as IFillSymbol;
                    container.AddElement(pFillShapeElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryCircularArc)
                {
                    // An arc is a segment, not a path geometry. It is placed alone in a new
                    // polyline so a line element can carry it.
                    IPolyline newPath = new PolylineClass();
                    ISegmentCollection segCollection = newPath as ISegmentCollection;
                    object before = Type.Missing, after = Type.Missing;
                    segCollection.AddSegment(geom as ISegment, ref before, ref after);
                    newElement = new LineElementClass();
                    newElement.Geometry = newPath;
                    ILineElement pLineElement = newElement as ILineElement;
                    pLineElement.Symbol = sym as ILineSymbol;
                    container.AddElement(pLineElement as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryMultipoint)
                {
                    // Each vertex gets its own marker element and is recorded in the list here.
                    // newElement stays null in this branch, so the shared add at the end does not
                    // run for multipoints.
                    IPointCollection pPoints = geom as IPointCollection;
                    for (int i = 0; i < pPoints.PointCount; i++)
                    {
                        IElement pointElement = new MarkerElementClass();
                        // An empty multipoint adds no element.
                        pointElement.Geometry = pPoints.get_Point(i);
                        IMarkerElement pMarkElement = pointElement as IMarkerElement;
                        pMarkElement.Symbol = sym as IMarkerSymbol;
                        container.AddElement(pMarkElement as IElement, 1);
                        drawEelementContainer.Add(pointElement);
                    }
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    newElement = new MarkerElementClass();
                    newElement.Geometry = geom;
                    IMarkerElement pMarkElement = newElement as IMarkerElement;
                    pMarkElement.Symbol = sym as IMarkerSymbol;
                    container.AddElement(pMarkElement as IElement, 1);
                }
                // Geometry types not matched above leave newElement null, so nothing is added to
                // the container or recorded.
                if (newElement != null)
                {
                    drawEelementContainer.Add(newElement);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        /// <summary>
        /// Returns cyan-based symbols for areas and lines, new on every call. Other geometry types
        /// return null.
        /// </summary>
        public static ISymbol GetRightSymbol(esriGeometryType pType)
        {
            try
            {
                ISymbol pSymbol = null;
                if ((pType == esriGeometryType.esriGeometryEnvelope) || (pType == esriGeometryType.esriGeometryPolygon))
                {
                    ISimpleFillSymbol area = new SimpleFillSymbolClass();
                    area.Style = esriSimpleFillStyle.esriSFSHollow;
                    area.Color = GetColor(Color.Cyan.R, Color.Cyan.G, Color.Cyan.B);
                    area.Outline = MakeNewSimpleLineSymbol(Color.ForestGreen, 1, esriSimpleLineStyle.esriSLSSolid) as ILineSymbol;
                    pSymbol = area as ISymbol;
                }
                else if ((pType == esriGeometryType.esriGeometryPolyline) || (pType == esriGeometryType.esriGeometryCircularArc))
                {
                    ISimpleLineSymbol line = new SimpleLineSymbolClass();
                    line.Color = GetColor(Color.Cyan.R, Color.Cyan.G, Color.Cyan.B);
                    line.Width = 1;
                    line.Style = esriSimpleLineStyle.esriSLSSolid;
                    pSymbol = line as ISymbol;
                }
                else if ((pType == esriGeometryType.esriGeometryMultipoint) || (pType == esriGeometryType.esriGeometryPoint))
                {
                    // Unlike the other branches, this one overwrites the shared MarkerSelectSymbol
                    // field. Later default point symbols from InitSymbol then reuse this same
                    // instance.
                    MarkerSelectSymbol = new SimpleMarkerSymbolClass();
                    MarkerSelectSymbol.Color = GetColor(Color.Red.R, Color.Red.G, Color.Red.B);

                    MarkerSelectSymbol.Size = 10;
                    MarkerSelectSymbol.Outline = true;
                    MarkerSelectSymbol.OutlineSize = 1;
                    MarkerSelectSymbol.OutlineColor = GetColor(Color.Red.R, Color.Red.G, Color.Red.B);
                    MarkerSelectSymbol.Style = esriSimpleMarkerStyle.esriSMSX;
                    pSymbol = MarkerSelectSymbol as ISymbol;
                }

                return pSymbol;
            }
            catch
            {

            }

            return null;
        }

        /// <summary>
        /// Draws straight onto the screen display with no screen cache, once per pass, and sleeps
        /// interval milliseconds after each pass. For example, flashCount 3 and interval 200 block
        /// the calling thread for about 600 ms.
        /// </summary>
        private static void FlashElement(int flashCount, int interval, IElement pElement, IActiveView pActiveView, ISymbol pSymbol)
        {
            IScreenDisplay pScreenDisplay = pActiveView.ScreenDisplay;
            pScreenDisplay.StartDrawing(0, (System.Int16)esriScreenCache.esriNoScreenCache);
            pScreenDisplay.SetSymbol(pSymbol);
            IGeometry pGeometry = pElement.Geometry;

            for (int i = 0; i < flashCount; i++)
            {
                // Only points, multipoints, polylines and polygons are drawn. Any other type still
                // sleeps on each pass but draws nothing.
                switch (pGeometry.GeometryType)
                {
                    case esriGeometryType.esriGeometryPoint:
                        pScreenDisplay.DrawPoint(pGeometry);
                        break;
                    case esriGeometryType.esriGeometryMultipoint:
                        pScreenDisplay.DrawMultipoint(pGeometry);
                        break;
                    case esriGeometryType.esriGeometryPolyline:
                        pScreenDisplay.DrawPolyline(pGeometry);
                        break;
                    case esriGeometryType.esriGeometryPolygon:
                        pScreenDisplay.DrawPolygon(pGeometry);
                        break;
                }
                Thread.Sleep(interval);
            }
            // Must pair with StartDrawing above. If a draw call throws, this line is never
            // reached.
            pScreenDisplay.FinishDrawing();
        }

        /// <summary>
        /// Traces the envelope clockwise from top-left and repeats the first corner to close the
        /// ring. For XMin 0, YMin 0, XMax 10, YMax 5 the ring is (0,5), (10,5), (10,0), (0,0),
        /// (0,5).
        /// </summary>
        private static IPolygon GenerPolygonFromEnvelope(IEnvelope pEnvelop)
        {
            IPolygon pPolygon = null;
            try
            {
                // Each corner takes the envelope's spatial reference, so the result stays in the
                // envelope's coordinate system.
                pPolygon = new PolygonClass();
                IPointCollection pointCollec = pPolygon as IPointCollection;
                IPoint pPnt = null;
                object pObjBefore = Type.Missing;
                object pObjAfter = Type.Missing;

                pPnt = new PointClass();
                pPnt.X = pEnvelop.XMin;
                pPnt.Y = pEnvelop.YMax;
                pPnt.SpatialReference = pEnvelop.SpatialReference;
                pointCollec.AddPoint(pPnt, ref pObjBefore, ref pObjAfter);

                pPnt = new PointClass();
                pPnt.X = pEnvelop.XMax;
                pPnt.Y = pEnvelop.YMax;
                pPnt.SpatialReference = pEnvelop.SpatialReference;
                pointCollec.AddPoint(pPnt, ref pObjBefore, ref pObjAfter);

                pPnt = new PointClass();
                pPnt.X = pEnvelop.XMax;
                pPnt.Y = pEnvelop.YMin;
                pPnt.SpatialReference = pEnvelop.SpatialReference;
                pointCollec.AddPoint(pPnt, ref pObjBefore, ref pObjAfter);

                pPnt = new PointClass();
                pPnt.X = pEnvelop.XMin;
                pPnt.Y = pEnvelop.YMin;
                pPnt.SpatialReference = pEnvelop.SpatialReference;
                pointCollec.AddPoint(pPnt, ref pObjBefore, ref pObjAfter);

                pPnt = new PointClass();
                pPnt.X = pEnvelop.XMin;
                pPnt.Y = pEnvelop.YMax;
                pPnt.SpatialReference = pEnvelop.SpatialReference;
                pointCollec.AddPoint(pPnt, ref pObjBefore, ref pObjAfter);

            }
            catch
            {

            }

            // On an exception this returns whatever was built so far, or null if the polygon could
            // not be created.
            return pPolygon;
        }

        /// <summary>
        /// Uses the same corner order as GenerPolygonFromEnvelope, but builds an open polyline
        /// whose last point equals its first, so it draws as a closed outline with no fill.
        /// </summary>
        private static IPolyline GenerPolyLineFromEnvelope(IEnvelope pEnvelop)
        {
            IPolyline pPolyLine = null;
            try
            {
                pPolyLine = new PolylineClass();
                IPointCollection pointCollec = pPolyLine as IPointCollection;
                IPoint pPnt = null;
                object pObjBefore = Type.Missing;
                object pObjAfter = Type.Missing;

                pPnt = new PointClass();
                pPnt.X = pEnvelop.XMin;
                pPnt.Y = pEnvelop.YMax;
                pPnt.SpatialReference = pEnvelop.SpatialReference ;
                pointCollec.AddPoint(pPnt, ref pObjBefore, ref pObjAfter);

                pPnt = new PointClass();
                pPnt.X = pEnvelop.XMax;
                pPnt.Y = pEnvelop.YMax;
                pPnt.SpatialReference = pEnvelop.SpatialReference;
                pointCollec.AddPoint(pPnt, ref pObjBefore, ref pObjAfter);

                pPnt = new PointClass();
                pPnt.X = pEnvelop.XMax;
                pPnt.Y = pEnvelop.YMin;
                pPnt.SpatialReference = pEnvelop.SpatialReference;
                pointCollec.AddPoint(pPnt, ref pObjBefore, ref pObjAfter);

                pPnt = new PointClass();
                pPnt.X = pEnvelop.XMin;
                pPnt.Y = pEnvelop.YMin;
                pPnt.SpatialReference = pEnvelop.SpatialReference;
                pointCollec.AddPoint(pPnt, ref pObjBefore, ref pObjAfter);

                pPnt = new PointClass();
                pPnt.X = pEnvelop.XMin;
                pPnt.Y = pEnvelop.YMax;
                pPnt.SpatialReference = pEnvelop.SpatialReference;
                pointCollec.AddPoint(pPnt, ref pObjBefore, ref pObjAfter);
            }
            catch
            {

            }

            // On an exception this returns a partly built polyline, or null if creation failed.
            // DrawEnvelopBorder passes either one on to AddGeometryToMap as it is.
            return pPolyLine;
        }

    }
}
