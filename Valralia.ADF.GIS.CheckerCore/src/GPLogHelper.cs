/*
 * Sends log messages to one FormGPLog window, created once by the static constructor; SetLog
 * passes text to it and ShowLog opens it as a modal dialog.
 */
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    public static class GPLogHelper
    {
        static FormGPLog frmGPLog;
        static GPLogHelper()
        {
            frmGPLog = new FormGPLog();
        }
        public static void SetLog(string message)
        {
            if (frmGPLog != null)
            {
                frmGPLog.SetLog(message);
            }
        }
        public static void ShowLog()
        {
            if (frmGPLog != null)
            {
                frmGPLog.ShowDialog();
            }
        }
    }
}
