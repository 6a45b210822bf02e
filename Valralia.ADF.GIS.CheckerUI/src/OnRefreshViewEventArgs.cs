/*
 * Declares a parameterless void callback, carrying no data to handlers.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void OnRefreshViewEventHandler();
}
