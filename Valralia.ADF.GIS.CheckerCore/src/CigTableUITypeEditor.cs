using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class CigTableUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Each accepted edit gives a new instance, so a table already given to another property
        /// is left as it was.
        /// </summary>
        private CongigTable cigTable = new CongigTable();

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal style makes the grid show a "..." button that opens the spreadsheet dialog.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                FormExcelToDt fTemp = new FormExcelToDt();
                // If the dialog is closed with anything other than OK, or an exception is logged,
                // the method returns the given value, so the property keeps it.
                if (fTemp.ShowDialog() == DialogResult.OK)
                {

                    cigTable = new CongigTable();
                    cigTable.CigTable = fTemp.CigTable;
                    cigTable.TableName = "配置信息表";
                    return cigTable;
                }

            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return value;
        }
    }
}
