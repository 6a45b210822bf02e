using System;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.MIS.Utility
{
    /// <summary>
    /// Whether the program may show windows to a user. With VALRALIA_NONINTERACTIVE=1 (tests, batch
    /// runs) message boxes and progress windows are not shown: the message is logged and the default
    /// answer (Yes/OK) is returned.
    /// </summary>
    public static class Interaction
    {
        public static bool IsInteractive
        {
            get { return Environment.GetEnvironmentVariable("VALRALIA_NONINTERACTIVE") != "1"; }
        }

        /// <summary>Shows a message box, or logs the text and returns the default answer when no user is there.</summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (!IsInteractive)
            {
                LogHelper.Debug.Append("[" + caption + "] " + text);
                switch (buttons)
                {
                    case MessageBoxButtons.YesNo: case MessageBoxButtons.YesNoCancel: return DialogResult.Yes;
                    case MessageBoxButtons.RetryCancel: return DialogResult.Retry;
                    case MessageBoxButtons.AbortRetryIgnore: return DialogResult.Ignore;
                    default: return DialogResult.OK;
                }
            }
            return MessageBox.Show(text ?? "", caption, buttons, icon);
        }
    }

    /// <summary>The program folder.</summary>
    public static class SystemPathUtility
    {
        public static string AppRootFolder = Application.StartupPath;
    }
}

namespace Valralia.ADF.MIS.Utility.DevExpressEx
{
    /// <summary>Message boxes of the program.</summary>
    public static class DevMessageUtil
    {
        public static DialogResult ShowMessageDialog(string message)
        {
            return Interaction.Show(message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult ShowErrorMessage(string message)
        {
            return Interaction.Show(message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static DialogResult ShowMsgYesNo(string message)
        {
            return Interaction.Show(message, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        public static DialogResult ShowMsgOkCancel(string message)
        {
            return Interaction.Show(message, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }
    }
}

namespace Valralia.ADF.MIS.Core.Public.util
{
    public static class GUIUtil
    {
        public static DialogResult ShowMessageDialog(string message)
        {
            return Valralia.ADF.MIS.Utility.Interaction.Show(message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}

namespace Valralia.ADF.MIS.Utility.Core
{
    /// <summary>Trace messages of the program, written to the log.</summary>
    public static class TraceHandler
    {
        public static void AddDebugMsg(string message) { LogHelper.Debug.Append(message); }
        public static void AddErrorMsg(Exception ex) { LogHelper.Error.Append(ex); }
        public static void AddErrorMsg(string message) { LogHelper.Error.Append(message); }
    }
}

namespace Valralia.ADF.MIS.Utility.Log
{
    /// <summary>Texts of the program's messages.</summary>
    public static class Language
    {
    }
}
