using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Shows an edge-join error between map sheets: draws the frame of the sheet whose number the
    /// error carries (ExtendedAttribute) on the map; the error feature itself is flashed by the caller.
    /// </summary>
    class BetweenJoinDisplay
    {
        private readonly AxMapControl m_MapControl;

        public BetweenJoinDisplay(AxMapControl pMapControl)
        {
            m_MapControl = pMapControl;
        }

        public void Dispaly(IFeatureLayer featureLayer, CheckError currentError)
        {
            string mapNumber = currentError == null ? null : currentError.ExtendedAttribute as string;
            if (string.IsNullOrEmpty(mapNumber)) return;
            // The frame is built as the rule built it: with or without the zone number in X.
            bool hasDH = !(currentError.Rule is FeatureJoinBetweenFrame rule) || rule.IsHasDH;
            IGeometry frame = CommonUtil.GetFreameGeometry(mapNumber, hasDH);
            if (frame == null || frame.IsEmpty) return;
            DrawElementHelper.AddGeometryToMap(frame, m_MapControl.ActiveView, true, false, DrawElementHelper.FrameGeometrySymbol);
        }
    }
}
