/*
 * Provides a modal property-grid editor for NullValueCheckFields. EditValue picks a data object to
 * list fields from: the designer's open object if there is one, otherwise the running task's
 * scheme catalog. It passes that object and the current fields to a selection form set up for the
 * not-null check. The form's result replaces the value only when the user confirms with OK.
 */
using DevExpress.XtraTreeList;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;


namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class NullValueCheckFieldsUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// The form is cached across edits and rebuilt only when it is missing or has been
        /// disposed, so the same dialog instance is reused while it is alive.
        /// </summary>
        private FormEnumcheckFiledsSelect frmFieldsSet = null;
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without the Windows Forms editor service, nothing is shown and the incoming value is
            // returned unchanged.
            IWindowsFormsEditorService edit = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edit != null)
            {
                CheckMetaFields fields = null;
                if (value != null)
                {
                    // A non-null value must be a NullValueCheckFields, or this cast throws.
                    fields = (NullValueCheckFields)value;
                }
                else//如果生成新的对象，新对象被值
                {
                    if (fields == null)
                    {
                        // A fresh, empty field set is built so the form has something to start
                        // from; it is discarded unless the dialog returns OK.
                        fields = new NullValueCheckFields();
                    }
                    else
                    {
                        fields.Fields.Clear();
                    }
                }
                // The dialog is offered only in design, desktop and runtime modes; in any other
                // mode the original value comes back.
                if (ApplicationUtility.ApplicationMode == enumApplicationMode.DesignMode || ApplicationUtility.ApplicationMode == enumApplicationMode.DesktopMode
                    || ApplicationUtility.ApplicationMode == enumApplicationMode.RuntimeMode)
                {//新手设计器 专业设计器
                    // The designer's open data object takes priority; the runtime task's scheme
                    // catalog is used only when no designer object is present.
                    if (ApplicationUtility.CurrentDesigner.CurrentGwDataObject != null)
                    {//打开文件
                        if (frmFieldsSet == null || frmFieldsSet.IsDisposed)
                        {
                            frmFieldsSet = new FormEnumcheckFiledsSelect();
                        }
                        frmFieldsSet.InitObjects(enumFieldCollectionCheckType.enumNotNullCheck,//非空检查
                            ApplicationUtility.CurrentDesigner.CurrentGwDataObject, fields);
                        if (frmFieldsSet.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            return frmFieldsSet.Fields as NullValueCheckFields;
                        }
                    }
                    else if (ApplicationUtility.CurrentRuntime.CurrentTask != null
                        && ApplicationUtility.CurrentRuntime.CurrentTask.Scheme != null
                        && ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.CatalogDataObject != null)
                    {
                        if (frmFieldsSet == null || frmFieldsSet.IsDisposed)
                        {
                            frmFieldsSet = new FormEnumcheckFiledsSelect();
                        }
                        frmFieldsSet.InitObjects(enumFieldCollectionCheckType.enumNotNullCheck,//非空检查
                           ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.CatalogDataObject, fields);
                        if (frmFieldsSet.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            return frmFieldsSet.Fields as NullValueCheckFields;
                        }
                    }
                }
            }
            // Reached on cancel, in an unsupported mode, or when no data object is available, so a
            // null value stays null.
            return value;
        }
    }
}
