/*
 * Declares two ICheckError callbacks; the Ex form also passes an EnumCheckObjectType.
 */
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void DoubleClickEventHandler(ICheckError chkError);

	public delegate void DoubleClickEventHandlerEx(ICheckError chkError, EnumCheckObjectType enumCheckObjectType);
}
