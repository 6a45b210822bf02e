/*
 * Lets a property grid pick a text file through a modal dialog opened in the task folder and turns
 * it into a DicMapInfoInput. EditValue resolves the chosen path, checks that the file exists, then
 * GetDicInfo reads the file line by line into FilterValues. Error messages reach the user via a
 * dialog in EditValue, while read errors in GetDicInfo are only logged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    internal class DicMapInfoInputUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// A cancelled dialog keeps the given value; without one it returns a new DicMapInfoInput
        /// whose TxtPath is empty and FilterValues is null. Null comes back only when opening the
        /// dialog throws.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            string filepath = string.Empty;
            try
            {
                System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
                openFile.RestoreDirectory = true;
                // The dialog starts in SystemPathUtility.TaskFolder; RestoreDirectory puts the
                // process's current directory back after the dialog closes.
                openFile.InitialDirectory = SystemPathUtility.TaskFolder;
                openFile.Title = "打开图幅信息配置文件";
                openFile.Filter = "图幅信息配置文件(*.txt) |*.txt";
                if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filepath = openFile.FileName;
                }
                else if (value != null)
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("打开失败！原因：" + ex.Message);
                return null;
            }
            DicMapInfoInput dmii = new DicMapInfoInput();
            dmii.TxtPath = filepath;
            if (!string.IsNullOrEmpty(filepath))
            {
                // For a path that no longer exists, TxtPath still keeps the path while
                // FilterValues stays null and a message is shown.
                if (!File.Exists(filepath))
                {
                    dmii.FilterValues = null;
                    Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("文件打开失败！");
                    return dmii;
                }
            }
            // An empty filepath (dialog cancelled with no prior value) makes GetDicInfo return
            // null, so FilterValues ends up null.
            dmii.FilterValues = GetDicInfo(filepath);
            return dmii;
        }

        /// <summary>
        /// Keeps every line that is not empty, trimmed; whitespace-only lines still pass the check
        /// and become "" after Trim, e.g. lines "A", "", "  B ", "   " give ["A", "B", ""]. Any
        /// exception is logged and null returned.
        /// </summary>
        private List<string> GetDicInfo(string filePath)
        {
            try
            {
                if (filePath == null)
                { return null; }
                if (string.IsNullOrEmpty(filePath))
                { return null; }
                FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                StreamReader reader = new StreamReader(stream);
                //从开始读  
                reader.BaseStream.Seek(0, SeekOrigin.Begin);  //开始位置  
                List<string> strColumns = new List<string>();
                string line = reader.ReadLine();
                while (line != null)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        strColumns.Add(line.Trim());
                    }
                    line = reader.ReadLine();
                }
                reader.Close();
                return strColumns;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }
    }
}
