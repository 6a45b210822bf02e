using System;
using System.IO;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.DB.Public.Interface;

namespace Valralia.ADF.GIS.CheckerUI.Runtime
{
    /// <summary>
    /// Points ApplicationUtility.GlobalDBHelper (where CheckError, QulityInfo and the error DALs
    /// read) at a task's own error.mdb for the scope's life, then puts the previous helper back.
    /// The current task's database is already the global one, so nothing changes for it.
    /// </summary>
    internal sealed class TaskErrorDbScope : IDisposable
    {
        private readonly IDBHelper _previous;
        private readonly IDBHelper _opened;

        public TaskErrorDbScope(CheckTask task)
        {
            _previous = ApplicationUtility.GlobalDBHelper;
            if (task == null || (ApplicationUtility.CurrentRuntime != null && ReferenceEquals(ApplicationUtility.CurrentRuntime.CurrentTask, task)))
            {
                return;
            }
            string path = task.GetErrorPersonalGDB();
            if (string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(task.GetTaskFolder()))
            {
                path = Path.Combine(task.GetTaskFolder(), "error.mdb");
            }
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }
            _opened = new Valralia.ADF.MIS.DB.Access.AccessDBHelper();
            _opened.DBPath = path;
            ApplicationUtility.GlobalDBHelper = _opened;
        }

        public void Dispose()
        {
            if (_opened == null)
            {
                return;
            }
            _opened.DisConnect();
            ApplicationUtility.GlobalDBHelper = _previous;
        }
    }
}
