/*
 * Internal enum with two form kinds; Magnifier, at zero, is the default.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	internal enum FormType
	{
		Magnifier,
		Viewer
	}
}
