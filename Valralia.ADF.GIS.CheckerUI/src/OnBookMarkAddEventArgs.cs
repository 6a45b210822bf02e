/*
 * Declares a parameterless void callback, so handlers get no event data.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void OnBookMarkAddEventHandler();
}
