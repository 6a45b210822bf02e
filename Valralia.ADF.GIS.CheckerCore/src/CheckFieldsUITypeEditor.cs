/*
 * Property-grid editor that opens a modal field-selection dialog for a CheckFields value. One
 * dialog is created per editor instance and reused; it is loaded from the designer's current data
 * object, or failing that the running task's catalog data object, and its selection is returned
 * when the user clicks OK. Without an editor service, in any other application mode, with no data
 * object, or when the dialog is cancelled, the incoming value comes back unchanged.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 检查的字段集合界面类型转换器
    /// </summary>
    [Serializable]
    public class CheckFieldsUITypeEditor : UITypeEditor
    {
        FormFieldsSelect frmfieldselect;

        //游标是否能直接获得数据结构数据
        public static bool isCanUseStruct = false;
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));            
            if (edSvc != null)
            {
                CheckFields selectFields = null;

                if (frmfieldselect == null)
                {
                    frmfieldselect = new FormFieldsSelect();
                }

                // A non-null value must be a CheckFields or the cast throws; a null value starts
                // the dialog from a new empty CheckFields.
                if (value != null)
                {
                    selectFields = (CheckFields)value;
                }
                else if (selectFields == null)
                {
                    selectFields = new CheckFields();
                }
                else
                {
                    selectFields.Fields.Clear();    //值改变的时候，把SelectFields清空重新赋值
                }

                if(ApplicationUtility.ApplicationMode==enumApplicationMode.DesignMode||ApplicationUtility.ApplicationMode==enumApplicationMode.DesktopMode||ApplicationUtility.ApplicationMode==enumApplicationMode.RuntimeMode )
                {
                    GwDataObject dataObject = null;
                    // The designer's data object takes priority; the runtime task's catalog object
                    // is used only when the designer has none.
                    if(ApplicationUtility.CurrentDesigner.CurrentGwDataObject!=null)
                    {
                        dataObject = ApplicationUtility.CurrentDesigner.CurrentGwDataObject;
                    }
                    else if(ApplicationUtility.CurrentRuntime.CurrentTask != null)
                    {
                        dataObject = ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.CatalogDataObject;
                    }
                    
                    if (dataObject != null)
                    {
                        
                        frmfieldselect.InitObject(dataObject);
                        frmfieldselect.Multiselect = true;  //字段统一设置为可以多选
                        frmfieldselect.SetFields(selectFields);
                        if (frmfieldselect.ShowDialog().Equals(DialogResult.OK))
                        {
                            // On OK the dialog's selection is returned in place of the incoming
                            // object.
                            selectFields = frmfieldselect.GetSelectFields();
                            return selectFields;
                        }
                    }
                   
                }    
            }
            return value;
        }
    }
}
