/*
 * Three column styles; ReadOnly, at zero, is the default for an unset value.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public enum ListViewColumnStyle
	{
		ReadOnly,
		EditBox,
		ComboBox
	}
}
