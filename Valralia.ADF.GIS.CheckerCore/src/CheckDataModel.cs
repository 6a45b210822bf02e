/*
 * Defines the table and column names for the check-task table and the check-scheme table as named
 * constants, so that SQL built elsewhere can refer to these columns without literal strings. Both
 * classes hold only constants and an empty constructor.
 */
using System.Windows.Forms;
using System.Data.OleDb;
using System.Xml.Serialization;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.IO.Could;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Enum;
using Valralia.ADF.MIS.Utility.IO;
using Valralia.ADF.MIS.Core;
using Valralia.ADF.MIS.DB.IO;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Column-name constants for the check-task table. The value of each constant is the exact
    /// column name that appears in SQL, so code that maps a column should match on the string
    /// value.
    /// </summary>
    public class CheckTaskFieldDef
    {
        /// <summary>
        /// The table that the column constants in this class belong to.
        /// </summary>
        public const string TABLE_NAME = "TBCHECK_TASK";
        public const string FLD_NAME_F_ID = "F_ID";
        public const string FLD_NAME_F_NAME = "F_NAME";
        public const string FLD_NAME_F_STATE = "F_STATE";
        public const string FLD_NAME_F_CREATETIME = "F_CREATETIME";
        public const string FLD_NAME_F_TASKSCORE = "F_TASKSCORE";
        public const string FLD_NAME_F_TASKTYPE = "F_TASKTYPE";
        public const string FLD_NAME_F_TASKPATH = "F_TASKPATH";
        public const string FLD_NAME_F_DESCRIPTION = "F_DESCRIPTION";
        public const string FLD_NAME_F_CREATOR = "F_CREATOR";
        public const string FLD_NAME_F_SCHEMEID = "F_SCHEMEID";
        public const string FLD_NAME_F_AUTOCHECK = "F_STATE";
        public const string FLD_NAME_F_INTEPROCHECK = "F_STATE";
        public const string FLD_NAME_F_DATASOURCE = "F_DATASOURCE";
        public const string FLD_NAME_F_ISEXECUTED = "F_ISEXECUTED";
        public const string FLD_NAME_F_ALLOWEXECUTE = "F_ALLOWEXECUTE";
        public const string FLD_NAME_F_TOPODATASETNAME = "F_TOPODATASETNAME";
        public const string FLD_NAME_F_MARKED = "F_MARKED";
        public const string FLD_NAME_F_VERSION = "F_VERSION";
        public const string FLD_NAME_F_TOPODATASOURCE = "F_TOPODATASOURCE";
        public CheckTaskFieldDef()
        {

        }
    }

    /// <summary>
    /// Column-name constants for the check-scheme table, used in the same way as the task-table
    /// constants.
    /// </summary>
    public class CheckSchemaFieldDef
    {
        /// <summary>
        /// The table that the column constants in this class belong to.
        /// </summary>
        public const string TABLE_NAME = "TBCHECK_SCHEME";
        public const string FLD_NAME_F_ID = "F_ID";
        public const string FLD_NAME_F_NAME = "F_NAME";
        public const string FLD_NAME_F_TYPE = "F_TYPE";
        public const string FLD_NAME_F_CREATOR = "F_CREATOR";
        public const string FLD_NAME_F_USERID = "F_USERID";
        public const string FLD_NAME_F_CONTENT = "F_CONTENT";
        public const string FLD_NAME_F_CREATETIME = "F_CREATETIME";
        public const string FLD_NAME_F_ISDEFAULT = "F_ISDEFAULT";
        public CheckSchemaFieldDef()
        {

        }
    }
}
