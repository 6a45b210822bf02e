/*
 * Declares a void callback that receives one FeatureLocateEventArgs.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void NotityLocateFeatureEventHandler(FeatureLocateEventArgs locateArgs);
}
