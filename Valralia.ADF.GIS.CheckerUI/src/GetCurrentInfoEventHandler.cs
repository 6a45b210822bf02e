/*
 * Declares a void callback that reports the current step as an int.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void GetCurrentInfoEventHandler(int currentStep);
}
