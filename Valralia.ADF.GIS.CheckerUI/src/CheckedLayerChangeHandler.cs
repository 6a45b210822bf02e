/*
 * Declares a void callback that carries a layer name as its only argument.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void CheckedLayerChangeHandler(string strLayerName);
}
