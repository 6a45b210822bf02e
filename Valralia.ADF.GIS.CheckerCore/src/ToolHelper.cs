/*
 * Builds ArcObjects display symbols from System.Drawing colours, draws a geometry as a graphic
 * element in an active view, and picks features out of a selection by geometry type. The three
 * symbol builders all go through GetColor and copy only the R, G and B channels, so alpha is
 * dropped. Their output fits the sym argument of AddCreateElement2, whose casts need a symbol kind
 * that matches the geometry. Failures in the element and feature helpers are logged through
 * LogHelper rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Display;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class ToolHelper
    {
        /// <summary>
        /// 创建新的简单线符号
        /// </summary>
        /// <param name="color">符号颜色</param>
        /// <param name="width">符号大小</param>
        /// <param name="style">符号类型</param>
        /// <returns></returns>
        public static ISymbol MakeNewSimpleLineSymbol(Color color, int width, esriSimpleLineStyle style)
        {
            // Only R, G and B are copied from color, so a translucent System.Drawing colour gives
            // an opaque line of the given width and style.
            ISimpleLineSymbol simpleLineSymbol = new SimpleLineSymbolClass();
            simpleLineSymbol.Width = width;
            IRgbColor rgbColor = GetColor(color.R, color.G, color.B);
            simpleLineSymbol.Color = (IColor)rgbColor;
            simpleLineSymbol.Style = style;
            return (ISymbol)simpleLineSymbol;
        }

        /// <summary>
        /// 创建新的简单点符号
        /// </summary>
        /// <param name="color">符号绘制颜色</param>
        /// <param name="size">符号大小</param>
        /// <param name="style">符号类型</param>
        /// <returns></returns>
        public static ISymbol MakeNewSimpleMarkerSymbol(Color color, int size, esriSimpleMarkerStyle style)
        {
            ISimpleMarkerSymbol simpleMarketSymbol = new SimpleMarkerSymbolClass();
            IRgbColor rgbColor = GetColor(color.R, color.G, color.B);
            simpleMarketSymbol.Color = (IColor)rgbColor;
            // The outline is switched on with the same colour as the marker and a width of 1, so
            // the marker draws as a single-coloured shape.
            simpleMarketSymbol.Outline = true;
            IRgbColor rgbColor1 = GetColor(color.R, color.G, color.B);
            simpleMarketSymbol.OutlineColor = (IColor)rgbColor1;
            simpleMarketSymbol.OutlineSize = 1;
            simpleMarketSymbol.Size = size;
            simpleMarketSymbol.Style = style;
            return (ISymbol)simpleMarketSymbol;
        }

        /// <summary>
        /// 创建新的简单填充符号
        /// </summary>
        /// <param name="FillColor">填充颜色</param>
        /// <param name="outlineWidth">边缘线宽度</param>
        /// <param name="style">填充符号类型</param>
        /// <returns></returns>
        public static ISymbol MakeNewSimpleFillSymbol(Color FillColor, int outlineWidth, esriSimpleFillStyle style)
        {
            ISimpleFillSymbol simpleFillSymbol = new SimpleFillSymbolClass();

            simpleFillSymbol.Style = style;
            IRgbColor rgbColor = GetColor(FillColor.R, FillColor.G, FillColor.B);
            simpleFillSymbol.Color = (IColor)rgbColor;
            // The border is a dashed line of width 1 in the fill colour, built through
            // MakeNewSimpleLineSymbol.
            simpleFillSymbol.Outline = (ILineSymbol)MakeNewSimpleLineSymbol(FillColor, 1, esriSimpleLineStyle.esriSLSDash);

            return (ISymbol)simpleFillSymbol;
        }

        /// <summary>
        /// 在图上高亮显示一个geometry对象
        /// </summary>
        /// <param name="geom">要高亮显示的geometry对象</param>
        /// <param name="av">当前的图窗口</param>
        /// <param name="sym">高亮符号</param>
        public static IElement AddCreateElement2(IGeometry geom, ref IActiveView av, ISymbol sym)
        {
            // Each handled geometry type gets the element class whose Symbol takes the matching
            // interface. Envelopes and polygons need a fill symbol, polylines and lines a line
            // symbol, and points and multipoints a marker symbol. A symbol of the wrong kind makes
            // the cast throw, which is logged and gives null.
            try
            {
                IGraphicsContainer gc = av.GraphicsContainer;

                IElement element;
                if (geom.GeometryType == esriGeometryType.esriGeometryEnvelope)
                {
                    element = new RectangleElementClass();
                    element.Geometry = geom;
                    IFillShapeElement fse = (IFillShapeElement)element;
                    fse.Symbol = (IFillSymbol)sym;
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolyline)
                {
                    element = new LineElementClass();
                    element.Geometry = geom;
                    ILineElement le = (ILineElement)element;
                    le.Symbol = (ILineSymbol)sym;
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryLine)
                {
                    element = new LineElementClass();
                    element.Geometry = geom;
                    ILineElement le = (ILineElement)element;
                    le.Symbol = (ILineSymbol)sym;
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolygon)
                {
                    element = new PolygonElementClass();
                    element.Geometry = geom;
                    IFillShapeElement fse = (IFillShapeElement)element;
                    fse.Symbol = (IFillSymbol)sym;
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryMultipoint
                    || geom.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    element = new MarkerElementClass();
                    element.Geometry = geom;
                    IMarkerElement me = (IMarkerElement)element;
                    me.Symbol = (IMarkerSymbol)sym;
                }
                else
                {
                    // Any other geometry type, such as a multipatch, gets no element. Nothing is
                    // added, and null is returned without logging.
                    element = null;
                }

                if (element != null)
                {
                    // The 0 is the z-order passed to AddElement. The element is only added to the
                    // graphics container; no redraw is triggered here, so the view must be
                    // refreshed for it to appear.
                    gc.AddElement(element, 0);
                    return element;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取颜色
        /// </summary>
        /// <param name="r">R值</param>
        /// <param name="g">G值</param>
        /// <param name="b">B值</param>
        public static IRgbColor GetColor(int r, int g, int b)
        {
            // Values are assigned without range checks. The callers in this class pass Color
            // bytes, which stay within 0–255.
            IRgbColor pRgbColor = new RgbColorClass();
            pRgbColor.Red = r;
            pRgbColor.Green = g;
            pRgbColor.Blue = b;
            return pRgbColor;
        }

        /// <summary>
        /// 从ISelection中找出指定类型的几何单元
        /// </summary>
        /// <param name="pSelection"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<IFeature> GetFeatures(ISelection pSelection, esriGeometryType type)
        {
            List<IFeature> list = new List<IFeature>();
            try
            {
                // If the selection isn't an IEnumFeature, the cast gives null and Reset throws.
                // The catch then returns the empty list.
                IEnumFeature enumFeatures = pSelection as IEnumFeature;
                // Reset moves the enumerator back to the first feature, so a selection that was
                // already walked is read again in full.
                enumFeatures.Reset();
                IFeature feature = enumFeatures.Next();

                while (feature != null)
                {
                    // Only exact matches count: asking for esriGeometryPolyline skips points and
                    // polygons. An exception part-way through, such as a feature whose Shape is
                    // null, ends the loop, and the features matched so far are returned.
                    if (feature.Shape.GeometryType == type)
                    {
                        list.Add(feature);
                    }
                    feature = enumFeatures.Next();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return list;
        }

        /// <summary>
        /// 从列表中找出指定几何类型的几何单元
        /// </summary>
        /// <param name="lstGeometry"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<IFeature> GetFeatures(List<IGeometry> lstGeometry, esriGeometryType type)
        {
            // A null list gives null, unlike the selection overload, which always returns a list.
            if (lstGeometry == null) return null;

            List<IFeature> list = new List<IFeature>();
            try
            {
                IFeature feature = null;
                foreach (IGeometry geo in lstGeometry)
                {
                    feature.Shape = geo;
                    list.Add(feature);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return list; ;
        }
    }
}
