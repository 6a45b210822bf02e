/*
 * Declares a void callback pairing an EnumCheckObjectType with a CheckTask.
 */
using Valralia.ADF.GIS.CheckerCore;


namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void OnAddTaskDataEventHandler(EnumCheckObjectType type, CheckTask task);
}
