/*
 * Modal property grid editor that picks a .txt control point file, preselecting the current file
 * when it exists. A new ControlPointConfigFile is returned only when ValidateFileContent accepts
 * the chosen file; cancel or any error returns the previous value.
 */
using System;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.UIEditor.TypeEditor
{
    /// <summary>
    /// 控制点配置文件类型编辑器
    /// </summary>
    [Serializable]
    class ControlPointConfigFileUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// 获取编辑方式
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Title = "选择控制点配置文件";
                dialog.Filter = "*.txt|*.txt";
                if (value != null)
                {
                    // The current value's string form serves as the starting file name only when a
                    // file exists at that path.
                    string path = value.ToString();
                    if (File.Exists(path))
                    {
                        dialog.FileName = path;
                    }
                }
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    if (ControlPointConfigFile.ValidateFileContent(dialog.FileName))
                    {
                        return new ControlPointConfigFile(dialog.FileName);
                    }
                    else
                    {
                        // Invalid content is thrown, caught just below and only logged, so the
                        // user gets the old value back without a message from this method.
                        throw new Exception("文件内容格式错误！");
                    }
                }
                return value;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return value;
            }
        }
    }
}
