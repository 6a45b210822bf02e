/*
 * Declares a void callback passing a CheckTask and an enumCheckErrorType.
 */
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void OnOperateErrorFinishedEventHandler(CheckTask task, enumCheckErrorType operatorType);
}
