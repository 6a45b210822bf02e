/*
 * Returns a bool per enumControlType; with several subscribers, invocation yields only the last
 * handler's result.
 */
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate bool OnLoadCoordinateImportUIEventHandler(enumControlType type);
}
