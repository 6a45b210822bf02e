/*
 * Lists eight column attribute values, one per editor name, CA_LOOKUPEDIT through CA_TEXTEDIT;
 * CA_LOOKUPEDIT is first, so it is the default zero value.
 */
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerUI
{
	public enum ColumnAttribute
	{
		CA_LOOKUPEDIT,
		CA_COMBOBOX,
		CA_CHECKEDIT,
		CA_SPINEDIT,
		CA_TIMEEDIT,
		CA_CALCEDIT,
		CA_DATEEDIT,
		CA_TEXTEDIT
	}
}
