/*
 * Modal property grid editor for choosing the fields of an enum value check. It takes the data
 * object from the current designer, or failing that from the running task's scheme, and hands it
 * with the current checker to a FormEnumcheckFiledsSelect dialog. On OK the form's Fields come
 * back as the new value; otherwise the original value is kept. The form is cached in a field and
 * reused until it is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class EnumValueCheckFieldsUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// 字段集合设计界面
        /// </summary>
        private FormEnumcheckFiledsSelect frmFieldsSet;

        /// <summary>
        /// 获取编辑方式
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }


        /// <summary>
        /// 编辑值
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService != null)
            {
                //判断value值来实例化自己的checker类
                CheckMetaFields checker = null;
                // A non-null value is cast directly to CheckMetaFields, so any other type throws
                // out of EditValue; a null value starts from a new EnumValueCheckFields.
                if(value != null)
                {
                    //对应value值的类型
                    checker = (CheckMetaFields)value;
                }
                else if (checker == null)
                {
                    checker = new EnumValueCheckFields();
                }
                else
                {
                    checker.Fields.Clear();
                }
                // Design, desktop and runtime modes are accepted; any other mode returns the value
                // untouched.
                if ((ApplicationUtility.ApplicationMode == enumApplicationMode.DesignMode) ||
                    (ApplicationUtility.ApplicationMode == enumApplicationMode.DesktopMode || ApplicationUtility.ApplicationMode == enumApplicationMode.RuntimeMode ))
                {
                    // The designer's data object takes precedence, and CurrentDesigner is read
                    // first in every accepted mode; the runtime task's catalog object is used only
                    // when the designer has none.
                    if (ApplicationUtility.CurrentDesigner.CurrentGwDataObject != null)
                    {
                        // The cached form is recreated only when missing or disposed, so repeated
                        // edits reuse one window.
                        if (frmFieldsSet == null || frmFieldsSet.IsDisposed == true)
                        {
                            frmFieldsSet = new FormEnumcheckFiledsSelect();
                        }

                        frmFieldsSet.InitObjects(enumFieldCollectionCheckType.enumEnumValueCheck, ApplicationUtility.CurrentDesigner.CurrentGwDataObject, checker);

                        if (frmFieldsSet.ShowDialog() == DialogResult.OK)
                        {
                            // The as-cast yields null when the form's Fields is not an
                            // EnumValueCheckFields, so OK can return null.
                            return frmFieldsSet.Fields as EnumValueCheckFields;
                        }
                    }
                    else if (ApplicationUtility.CurrentRuntime.CurrentTask != null && ApplicationUtility.CurrentRuntime.CurrentTask.Scheme != null && ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.CatalogDataObject != null)
                    {
                        if (frmFieldsSet == null || frmFieldsSet.IsDisposed == true)
                        {
                            frmFieldsSet = new FormEnumcheckFiledsSelect();
                        }

                        frmFieldsSet.InitObjects(enumFieldCollectionCheckType.enumEnumValueCheck, ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.CatalogDataObject, checker);

                        if (frmFieldsSet.ShowDialog() == DialogResult.OK)
                        {
                            return frmFieldsSet.Fields as EnumValueCheckFields;
                        }
                    }
                }
                // Reached on cancel or when neither data object is available; the original value
                // is returned.
                return value;
            }
            return value;
        }
    }
}
