/*
 * Writes program log lines: each LogWriter adds only its level name and hands the text to
 * LogHelper.Write. Write takes one lock shared by all writers, creates the log folder if needed,
 * and appends one line holding the local time to the millisecond, the level in brackets and the
 * text. Any exception while writing is swallowed, so logging does not throw to its caller.
 */
using System;
using System.IO;
using System.Text;

namespace Valralia.ADF.MIS.Utility.Log
{
    /// <summary>Program log: LogHelper.Error / LogHelper.Debug append lines to log\log.txt beside the program.</summary>
    public static class LogHelper
    {
        public static readonly LogWriter Error = new LogWriter("ERROR");
        public static readonly LogWriter Debug = new LogWriter("DEBUG");

        static readonly object sync = new object();

        /// <summary>Full path of the log file (log\log.txt under the program folder).</summary>
        internal static string LogFile
        {
            get { return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log"), "log.txt"); }
        }

        internal static void Write(string level, string text)
        {
            try
            {
                lock (sync)
                {
                    string file = LogFile;
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + text + Environment.NewLine, new UTF8Encoding(false));
                }
            }
            catch { }
        }
    }

    /// <summary>One level of the program log.</summary>
    public class LogWriter
    {
        readonly string level;
        public LogWriter(string level) { this.level = level; }
        public void Append(string message) { LogHelper.Write(level, message ?? ""); }
        /// <summary>
        /// A null exception still writes a line holding only the time and level.
        /// </summary>
        public void Append(Exception ex) { LogHelper.Write(level, ex == null ? "" : ex.ToString()); }
    }
}
