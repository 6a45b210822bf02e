/*
 * Holds the path of one check result file; the attributes link it to CheckFileConverter, which
 * shows it in a property grid as its file name, and to a custom UI type editor.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 支持序列化的检查结果文件
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(CheckFileConverter))]
    [Editor(typeof(CheckFileUITypeEditor), typeof(UITypeEditor))]
    public class CheckFile
    {
        private string _filePath;
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }
    }
}
