/*
 * Declares a void callback that passes a RuleBase rule to its handlers.
 */
using Valralia.ADF.GIS.CheckerCore.Rules;

namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void OnCheckControlActivedEventHandler(RuleBase rule);
}
