/*
 * Controls graphic elements on a map view: adding geometries, optionally by symbol name, clearing
 * them, setting symbols and the active view, and refreshing.
 */
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace Valralia.ADF.GIS.CheckerCore
{
    public interface IMapElementControl
    {
        void AddElementToMap(IGeometry pGeo);
        void AddElementToMap(IGeometry pGeo, string SymName);
        void ClearAllElements();
        /// <summary>
        /// Takes the view by ref, so an implementation may swap the caller's reference.
        /// </summary>
        void SetActiveView(ref IActiveView av);
        void SetSymbol(IMarkerFillSymbol PointSymbol);
        void SetSymbol(IMarkerFillSymbol PointSymbol, ISimpleLineSymbol LineSymbol, ISimpleFillSymbol AreaSelectSymbol, ITextSymbol TextSymbol);
        void SetSymbol(ITextSymbol TextSymbol);
        void SetSymbol(ISimpleLineSymbol LineSymbol);
        void SetSymbol(ISimpleFillSymbol AreaSelectSymbol);
        void RefreshView();
    }
}
