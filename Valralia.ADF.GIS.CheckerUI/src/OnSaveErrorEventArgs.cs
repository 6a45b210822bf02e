/*
 * Declares a void callback that hands one ICheckError to its handlers.
 */
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void OnSaveErrorEventHandler(ICheckError chkError);
}
