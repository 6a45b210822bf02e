/*
 * Wraps a single file name; the attributes attach a converter and a UI editor so a property grid
 * can show and edit it.
 */
using System;
using Valralia.ADF.GIS.OpenDataDialog;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable()]
    [System.ComponentModel.TypeConverter(typeof(OpenIndexFileConverter))]
    [Editor(typeof(OpenIndexFileUITypeEditor), typeof(UITypeEditor))]
    public class OpenIndexFile
    {     
        private string fileName;

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

    }
}
