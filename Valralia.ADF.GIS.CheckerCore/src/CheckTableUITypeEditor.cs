/*
 * Property-grid editor that lets the user choose a single CheckTable from the current designer's
 * data structure in a layer-selection form. The form and the last chosen table are kept in fields.
 * Both carry over between edits made through the same editor instance, and the previous table is
 * preselected.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 类CheckTable的UITypeEditor，用于Property属性上
    /// </summary>
    public class CheckTableUITypeEditor : UITypeEditor
    {
        private FormLayersSelect frmLayersSelect;
        private CheckTable curCheckTable;              //当前选中的checktable

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without the forms editor service, no dialog is shown and the value comes back
            // unchanged.
            IWindowsFormsEditorService srv = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (srv != null)
            {
                if (frmLayersSelect == null)
                {
                    frmLayersSelect = new FormLayersSelect();
                }

                if (value != null && value is CheckTable)
                {
                    // A null or non-CheckTable value leaves curCheckTable as it was, so the table
                    // from an earlier edit is preselected.
                    curCheckTable = value as CheckTable;
                }

                // Picking is only offered in DesignMode or DesktopMode with a loaded data structure.
                // Otherwise the incoming value comes back unchanged.
                if (Utility.ApplicationUtility.ApplicationMode == enumApplicationMode.DesignMode || Utility.ApplicationUtility.ApplicationMode == enumApplicationMode.DesktopMode)
                {
                    if (Utility.ApplicationUtility.CurrentDesigner.CurrentDataStruct != null)
                    {
                        frmLayersSelect.Init(Utility.ApplicationUtility.CurrentDesigner.CurrentDataStruct);
                        frmLayersSelect.MultSelect = false;
                        frmLayersSelect.SetSelectTables(curCheckTable);
                        // A new table is returned only when the user confirms and the form has a
                        // selection. Cancel or an empty selection falls through and returns the
                        // original value.
                        if (frmLayersSelect.ShowDialog().Equals(DialogResult.OK) && frmLayersSelect.GetSelectTable() != null)
                        {
                            curCheckTable = frmLayersSelect.GetSelectTable();
                            return curCheckTable;
                        }
                    }
                }
            }

            return value;
        }
    }
}
