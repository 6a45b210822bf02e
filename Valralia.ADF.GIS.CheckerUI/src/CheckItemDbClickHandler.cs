/*
 * Declares a void callback type that hands one CheckItem to its subscribers.
 */
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void CheckItemDbClickHandler(CheckItem item);
}
