/*
 * Property-grid editor that opens a modal dictionary selection form to edit a CheckDicDetail
 * value. The form is created on the first edit and reused afterwards. The chosen detail replaces
 * the value only when the dialog returns OK.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore.Utility;
using DevExpress.XtraEditors.Repository;


namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class DicDetailUITypeEditor : UITypeEditor
    {
        private FormDicSelect frmDicSelect;
        /// <summary>
        /// Holds the last value seen or chosen and is kept across edits, so a null incoming value
        /// reuses it before falling back to a new CheckDicDetail.
        /// </summary>
        private CheckDicDetail _dicDetail;

        //获取编辑器样式模式
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            //返回模式化的样式编辑器，显示时是模式对话框
            return UITypeEditorEditStyle.Modal;
        }

        //获取编辑框
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (editorService != null)
            {
                if (frmDicSelect == null)
                {
                    frmDicSelect = new FormDicSelect();
                }

                if (value != null)
                {
                    _dicDetail = (CheckDicDetail)value;
                }
                else if (_dicDetail == null)
                {
                    _dicDetail = new CheckDicDetail();
                }

                // The dialog is shown only in design, desktop or runtime mode; in any other mode,
                // or without an editor service, the incoming value is returned unchanged. The form
                // is opened with ShowDialog; the editor service is only tested for presence.
                if (ApplicationUtility.ApplicationMode == enumApplicationMode.DesignMode
                    || ApplicationUtility.ApplicationMode == enumApplicationMode.DesktopMode ||     
                    ApplicationUtility.ApplicationMode== enumApplicationMode.RuntimeMode)
                {
                    if (frmDicSelect.ShowDialog() == DialogResult.OK)
                    {
                        _dicDetail = frmDicSelect.DicDetail;
                    }

                    // On cancel this is the incoming value, or the reused or new detail when that
                    // value was null.
                    return _dicDetail;
                }
            }
            return value;
        }
    }
}
