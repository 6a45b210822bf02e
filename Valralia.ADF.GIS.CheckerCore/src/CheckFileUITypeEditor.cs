/*
 * Property-grid editor for a CheckFile value that lets the user pick a .txt file in a modal open
 * dialog. EditValue supplies a new CheckFile when the value is null and passes its FilePath to
 * OpenFiles by reference. It then writes the result back, so the same object returns with its path
 * possibly replaced.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class CheckFileUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            CheckFile checkFile = null;
            if (value == null)
            {
                checkFile = new CheckFile();
            }
            else
            {
                // A value of any type other than CheckFile makes this cast throw.
                checkFile = (CheckFile)value;
            }

            string filePath = checkFile.FilePath;
            OpenFiles(ref filePath);
            checkFile.FilePath = filePath;
            return checkFile;
        }

        /// <summary>
        /// filePath changes only when the dialog returns OK. On cancel, or on an exception (which
        /// is logged), the caller's path is left as it was.
        /// </summary>
        private void OpenFiles(ref string filePath)
        {
            try
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                openFileDialog1.Title = "选择配置文件";
                openFileDialog1.Filter = "TXT文件(*.txt)|*.txt";
                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filePath = openFileDialog1.FileName;
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
    }
}
