/*
 * Wraps one file path string so a property grid can show it through DbPathConvert and edit it
 * through DbFilePathUITypeEditor; the class itself only stores FileFullPath.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace Valralia.ADF.GIS.CheckerCore
{
    [TypeConverter(typeof(DbPathConvert))]
    [Editor(typeof(DbFilePathUITypeEditor), typeof(UITypeEditor))]
    [Serializable]
    public class DbFilePath
    {

        #region "属性"

        private string fileFullPath;
        /// <summary>
        /// 变量发布包路径
        /// </summary>
        public string FileFullPath
        {
            get { return fileFullPath; }
            set { fileFullPath = value; }
        }
        #endregion
    }

}
