/*
 * Declares an internal sender plus DataObjectEventArgs event signature, usable only inside this
 * assembly.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	internal delegate void DataObjectEventHandler(object sender, DataObjectEventArgs args);
}
