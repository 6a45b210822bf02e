/*
 * Declares a void callback passing a row handle with its DataRow.
 */
using System.Data;

namespace Valralia.ADF.GIS.CheckerUI
{
	public delegate void OnMouseDownEventHandler(int rowHandle, DataRow dr);
}
