using System;
using System.IO;
using System.Windows.Forms;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Interface;

namespace Valralia.ADF.MIS.Core
{
    /// <summary>Run-time environment of the program: database mode, its helper and the current user.</summary>
    public static class SysEnvironment
    {
        static DBHelper dbHelper;

        /// <summary>Whether check objects (schemes, tasks) are kept in a database instead of files.</summary>
        public static bool IsUseDB { get; set; }

        /// <summary>The database helper of the environment; the process-wide helper unless one is set.</summary>
        public static DBHelper DBHelper
        {
            get { return dbHelper ?? DB.Public.DBHelper.GlobalDBHelper as DBHelper; }
            set { dbHelper = value; }
        }

        public static int UserID { get; set; }
    }

    /// <summary>Application root objects.</summary>
    public static class AppRoot
    {
        static IDBHelper db;

        /// <summary>The system database: Template\Tasks.mdb beside the program unless another one is set.</summary>
        public static IDBHelper DB
        {
            get
            {
                if (db == null)
                {
                    db = new AccessDBHelper();
                    db.DBPath = Path.Combine(Path.Combine(Application.StartupPath, "Template"), "Tasks.mdb");
                }
                return db;
            }
            set { db = value; }
        }
    }

    /// <summary>Names of attributes the program reads from features.</summary>
    public static class MemberConst
    {
        /// <summary>Point name field of control points.</summary>
        public const string ATTR_DOTMARK = "DM";
    }
}
