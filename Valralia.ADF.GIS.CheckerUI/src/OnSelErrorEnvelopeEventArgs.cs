/*
 * Declares a callback with the usual sender and LocateEventArgs pair.
 */
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void OnSelErrorEnvelopeEventHandler(object sender, LocateEventArgs args);
}
