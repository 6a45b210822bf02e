/*
 * Two callbacks carrying a check flag and a CheckTask; the Ex form adds an enumCheckErrorType.
 */
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void NotityArtiCheckEventHandler(bool isCheck, CheckTask task);

	public delegate void NotityArtiCheckExEventHandler(bool isCheck, CheckTask task, enumCheckErrorType operationType);
}
