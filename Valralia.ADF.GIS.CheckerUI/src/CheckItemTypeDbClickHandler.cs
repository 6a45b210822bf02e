/*
 * Declares a void callback type that passes one CheckItemType to its handlers.
 */
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void CheckItemTypeDbClickHandler(CheckItemType itemType);
}
