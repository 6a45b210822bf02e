/*
 * Property grid drop-down that edits an EnumTextInput as free text in a DevExpress MemoEdit,
 * prefilled with the current text and read back after the drop-down closes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    internal class EnumTextValuesUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// 提示按钮点击样式
        /// </summary>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// 实现自定义界面
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                System.Windows.Forms.Design.IWindowsFormsEditorService editorService =
                provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;
                if (editorService != null)
                {
                    DevExpress.XtraEditors.MemoEdit memo = new DevExpress.XtraEditors.MemoEdit();
                    if (value != null)
                    {
                        // A non-null value that is not an EnumTextInput makes the as-cast yield
                        // null and the dereference throw; the catch then logs it and returns the
                        // value unchanged.
                        string txtValues = (value as EnumTextInput).enumTextInput;
                        memo.Text = txtValues;
                    }

                    // DropDownControl blocks until the drop-down closes; a new EnumTextInput is
                    // returned every time, even when the text is unchanged.
                    editorService.DropDownControl(memo);
                    EnumTextInput retEnum = new EnumTextInput();
                    retEnum.enumTextInput = memo.Text;
                    return retEnum;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return value;
            }
            // Without an editor service the value is returned untouched.
            return value;
        }

    }
}
