/*
 * Declares a void callback that receives one TreeNodeEventArgs, with no sender.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void OnBookMarkDoubleClickEventHandler(TreeNodeEventArgs args);
}
