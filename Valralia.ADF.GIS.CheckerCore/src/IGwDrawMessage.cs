/*
 * Declares the events raised when drawing an element finishes and when a feature is selected with
 * point information; the selection handler answers with a bool.
 */
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    #region event

    public delegate void OnDrawElementFinishEventHandler(DrawElementEventArgs arg);
    public delegate bool OnSelectedFeatureEventHandler(PointInfo pointInfo, IFeature feature);

    #endregion

    public interface IGwDrawMessageEvents
    {
        event OnDrawElementFinishEventHandler OnDrawElemntFinishEvent;
        event OnSelectedFeatureEventHandler OnSelectedFeatureEvent;
    }
}
