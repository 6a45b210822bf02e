/*
 * A modal property-grid editor for choosing one check field from a field-selection dialog.
 * EditValue wraps the current field (or a new one) in a collection to preselect it, then takes the
 * data object from the designer or, failing that, the runtime task's catalog. It prepares the
 * dialog with that data object and, on OK, returns the first selected field. When there is no
 * editor service, the application mode does not match, no data object is found or the dialog is
 * cancelled, the incoming value is returned unchanged.
 */
using System;
using System.Drawing.Design;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.ComponentModel;
using System.Windows.Forms.Design;
using Valralia.ADF.MIS.Utility.DevExpressEx;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class CheckFieldUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Created on the first EditValue call and reused by later calls on the same editor
        /// instance.
        /// </summary>
        private FormFieldsSelect frmFieldSelect;
        public static bool IsCanUseStruct;

        public CheckFieldUITypeEditor()
          : base()
        {
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show an ellipsis button that opens EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // GetService gives null when the host offers no Windows Forms editor service, and the
            // original value is then returned.
            IWindowsFormsEditorService windowsFormsEditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (windowsFormsEditorService != null)
            {
                CheckField checkField = null;
                if (this.frmFieldSelect == null)
                    this.frmFieldSelect = new FormFieldsSelect();
                // Throws InvalidCastException if the property value is not a CheckField.
                if (value != null)
                    checkField = (CheckField)value;
                else
                    checkField = new CheckField();
                // A one-item collection, so SetFields can preselect the field being edited.
                CheckFields fields = new CheckFields();
                if (fields != null)
                    fields.Fields.Add(checkField);
                if (ApplicationUtility.ApplicationMode == enumApplicationMode.DesignMode || ApplicationUtility.ApplicationMode == enumApplicationMode.DesktopMode || ApplicationUtility.ApplicationMode == enumApplicationMode.RuntimeMode)
                {
                    GwDataObject gwDataObject = null;
                    // The designer's data object takes priority, and the runtime task's catalog is
                    // used only when the designer has none.
                    if (ApplicationUtility.CurrentDesigner.CurrentGwDataObject != null)
                        gwDataObject = ApplicationUtility.CurrentDesigner.CurrentGwDataObject;
                    else if (ApplicationUtility.CurrentRuntime.CurrentTask != null && ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.DataStruct != null)
                        gwDataObject = ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.CatalogDataObject;
                    if (gwDataObject != null)
                    {
                        this.frmFieldSelect.InitObject(gwDataObject);
                        this.frmFieldSelect.Multiselect = false;
                        this.frmFieldSelect.SetFields(fields);
                        if (this.frmFieldSelect.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
                        {
                            fields = this.frmFieldSelect.GetSelectFields();
                            // OK with no selection returns null, which clears the property.
                            if (fields == null || fields.Fields.Count == 0)
                                return null;
                            // With several fields selected, the user is warned but the first one
                            // is still returned.
                            if (fields.Fields.Count > 1)
                                DevMessageUtil.ShowMessageDialog("只能选择一个字段!");
                            checkField = fields[0];
                            return checkField;
                        }
                    }
                }
            }
            // Reached on cancel or any unmet condition, leaving the property as it was.
            return value;
        }
    }
}
