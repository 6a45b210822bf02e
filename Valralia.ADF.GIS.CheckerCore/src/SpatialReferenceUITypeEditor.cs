/*
 * Property-grid editor that edits a VectorSpatialReference in a modal dialog. The dialog and the
 * last reference are kept on the editor instance, so a null value reuses the reference from the
 * previous edit instead of a new default. The dialog opens only in the listed application modes
 * and when the designer has a current data object, or the running task has a current check object
 * or a catalog data object; OK returns the dialog's reference, while every other path, including a
 * logged exception, returns the incoming value.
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
    /// 空间参考设置界面类型转换器
    /// </summary>
    [Serializable]
    public class SpatialReferenceUITypeEditor : UITypeEditor
    {
        FormSpatialReference frmSpatialReference;
        VectorSpatialReference spatialRef;

        //游标是否能直接获得数据结构数据
        public static bool IsCanUseStruct = false;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {           
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (edSvc != null)
                {
                    if (frmSpatialReference == null)
                    {
                        frmSpatialReference = new FormSpatialReference();
                    }

                    // A non-null value must be a VectorSpatialReference and replaces the
                    // remembered one; a default is created only on the first null edit.
                    if (value != null)
                    {
                        spatialRef = (VectorSpatialReference)value;
                    }
                    else if (spatialRef == null)
                    {
                        spatialRef = new VectorSpatialReference();
                    }
                    // The reference is handed to the dialog before any mode or context check, so
                    // it is set even when no dialog appears.
                    frmSpatialReference.SpatialRef = spatialRef;
                    if(ApplicationUtility.ApplicationMode==enumApplicationMode.DesignMode||ApplicationUtility.ApplicationMode==enumApplicationMode.DesktopMode||ApplicationUtility.ApplicationMode==enumApplicationMode.RuntimeMode )
                    {
                        if(ApplicationUtility.CurrentDesigner.CurrentGwDataObject!=null)
                        {
                            if (frmSpatialReference.ShowDialog().Equals(DialogResult.OK))
                            {
                                // Storing the result means the next null edit starts from this
                                // reference.
                                spatialRef = frmSpatialReference.SpatialRef;
                                return spatialRef;
                            }
                        }
                        else if(ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject!=null)
                        {
                            if (frmSpatialReference.ShowDialog().Equals(DialogResult.OK))
                            {
                                spatialRef = frmSpatialReference.SpatialRef;
                                return spatialRef;
                            }
                        }
                        else if (ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.CatalogDataObject != null)
                        {
                            if (frmSpatialReference.ShowDialog().Equals(DialogResult.OK))
                            {
                                spatialRef = frmSpatialReference.SpatialRef;
                                return spatialRef;
                            }
                        }
                    }
                   
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
            return value;
        }
    }
}
