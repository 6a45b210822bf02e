/*
 * Lists five gradient directions; Vertical, at zero, is the default value.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public enum GradientMode
	{
		Vertical,
		VerticalCenter,
		Horizontal,
		HorizontalCenter,
		Diagonal
	}
}
