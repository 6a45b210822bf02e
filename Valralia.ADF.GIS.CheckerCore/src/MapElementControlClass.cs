using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Helper graphics of a map tool: draws geometries as elements in the active view's graphics
    /// container with the symbols set, and removes exactly the elements it added.
    /// </summary>
    public class MapElementControlClass : IMapElementControl
    {
        /// <summary>
        /// Null until SetActiveView is called. AddElementToMap then draws nothing, and
        /// ClearAllElements only forgets the tracked elements.
        /// </summary>
        private IActiveView _activeView;
        private IMarkerFillSymbol _pointSymbol;
        private ISimpleLineSymbol _lineSymbol;
        private ISimpleFillSymbol _areaSymbol;
        private ITextSymbol _textSymbol;
        private readonly List<IElement> _elements = new List<IElement>();

        public void SetActiveView(ref IActiveView av) { _activeView = av; }
        /// <summary>
        /// Point elements use only the MarkerSymbol held inside this fill symbol.
        /// </summary>
        public void SetSymbol(IMarkerFillSymbol PointSymbol) { _pointSymbol = PointSymbol; }
        public void SetSymbol(ITextSymbol TextSymbol) { _textSymbol = TextSymbol; }
        public void SetSymbol(ISimpleLineSymbol LineSymbol) { _lineSymbol = LineSymbol; }
        public void SetSymbol(ISimpleFillSymbol AreaSelectSymbol) { _areaSymbol = AreaSelectSymbol; }
        /// <summary>
        /// Any argument may be null. A null symbol leaves new elements of that kind with their
        /// default symbol.
        /// </summary>
        public void SetSymbol(IMarkerFillSymbol PointSymbol, ISimpleLineSymbol LineSymbol, ISimpleFillSymbol AreaSelectSymbol, ITextSymbol TextSymbol)
        {
            _pointSymbol = PointSymbol; _lineSymbol = LineSymbol; _areaSymbol = AreaSelectSymbol; _textSymbol = TextSymbol;
        }

        public void AddElementToMap(IGeometry pGeo) { AddElementToMap(pGeo, null); }

        /// <summary>Adds the geometry as an element (named SymName when given) and refreshes the view.</summary>
        public void AddElementToMap(IGeometry pGeo, string SymName)
        {
            // A null or empty geometry, or a missing view, adds nothing and skips the refresh.
            if (pGeo == null || pGeo.IsEmpty || _activeView == null) return;
            IElement element;
            switch (pGeo.GeometryType)
            {
                case esriGeometryType.esriGeometryPoint:
                case esriGeometryType.esriGeometryMultipoint:
                    IMarkerElement marker = new MarkerElementClass();
                    if (_pointSymbol != null && _pointSymbol.MarkerSymbol != null) marker.Symbol = _pointSymbol.MarkerSymbol;
                    element = (IElement)marker;
                    break;
                case esriGeometryType.esriGeometryPolyline:
                case esriGeometryType.esriGeometryLine:
                    ILineElement line = new LineElementClass();
                    if (_lineSymbol != null) line.Symbol = _lineSymbol;
                    element = (IElement)line;
                    break;
                // Every other geometry type, polygon included, is drawn through a polygon element
                // with the area symbol.
                default:
                    IFillShapeElement fill = new PolygonElementClass();
                    if (_areaSymbol != null) fill.Symbol = _areaSymbol;
                    element = (IElement)fill;
                    break;
            }
            element.Geometry = pGeo;
            if (!string.IsNullOrEmpty(SymName)) ((IElementProperties)element).Name = SymName;
            // The second argument is the z-order given to the new element.
            _activeView.GraphicsContainer.AddElement(element, 0);
            // Only elements recorded here are removed by ClearAllElements. Other elements in the
            // container stay.
            _elements.Add(element);
            RefreshView();
        }

        public void ClearAllElements()
        {
            // The tracking list is cleared even without a view, so the elements drawn earlier are
            // no longer tracked.
            if (_activeView != null)
                foreach (IElement element in _elements) _activeView.GraphicsContainer.DeleteElement(element);
            _elements.Clear();
            RefreshView();
        }

        public void RefreshView()
        {
            // Only the graphics phase is redrawn, over the whole view because no envelope is
            // passed.
            if (_activeView != null) _activeView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }
    }
}
