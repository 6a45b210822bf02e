/*
 * Holds a configuration DataTable and its name for a property grid. CigTableUITypeEditor fills
 * both from a dialog and sets the name to a fixed label.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// These attributes make a property grid show this type through CigTableConverter and edit it
    /// with the modal CigTableUITypeEditor, which returns a new instance on OK.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(CigTableConverter))]
    [Editor(typeof(CigTableUITypeEditor), typeof(UITypeEditor))]
    public class CongigTable
    {
        private string tableName = null; //配置信息表名称
        private DataTable cigTable = null; //配置信息表

        public CongigTable()
        {

        }

        /// <summary>
        /// 配置信息表名称
        /// </summary>
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }
        /// <summary>
        /// 配置信息表
        /// </summary>
        public DataTable CigTable
        {
            get { return cigTable; }
            set { cigTable = value; }
        }
    }
}
