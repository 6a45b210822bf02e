/*
 * Runs one quality-check task inside a worker process and reports every step to a main process by
 * sending WM_COPYDATA messages to that process's main window. InitObjects loads the task from a
 * binary file and places it on the shared ApplicationUtility.CurrentRuntime, so it must run before
 * SingleProcessCheck. SingleProcessCheck opens the task, backs up the previous run's error data,
 * increments the version and subscribes to the scheme's progress and log events. It then runs an
 * optional catalog check and checks each data object, and ends with an over or exception message.
 * Outgoing text has the form "Kind;flag;text" and goes through SendCheckMessage. From the main
 * process side, CreateProcess and KillProcess start and stop a SingleChecker.exe worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Resources;
using System.Runtime.InteropServices;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Windows.Forms;
using System.Threading;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.Common;


namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 单进程质检工具
    /// </summary>
    public class SingleProcessCheckTask
    {

        /// <summary>
        /// Win32 message id for WM_COPYDATA: the receiving window gets a CopyDataStruct that points
        /// to the text.
        /// </summary>
        public static readonly int WM_COPYDATA = 0x004A;
        /// <summary>
        /// Combined with SystemPathUtility.AppRootFolder in CreateProcess to locate the worker
        /// executable.
        /// </summary>
        public static readonly string Const_Pro_Name = "SingleChecker.exe";

        /// <summary>
        /// 发送消息
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(int hWnd, int Msg, int wParam, ref CopyDataStruct lParam);

        /// <summary>
        /// Id of the process whose MainWindowHandle receives every message sent by
        /// SendCheckMessage.
        /// </summary>
        private int _mainProcessId;
        /// <summary>
        /// The worker started by CreateProcess; a later CreateProcess call kills it if it is still
        /// running before starting a new one.
        /// </summary>
        private System.Diagnostics.Process _curProcess;
        private bool isHide = true;//默认值是True
        public bool IsStart = false;
        public bool IsHide
        {
            get { return isHide; }
            set { isHide = value; }
        }
        /// <summary>
        /// 当前进程ID
        /// </summary>
        private int _currentProcessId;

        /// <summary>
        /// Sent as wParam with every message so the receiver can tell which worker spoke.
        /// SingleProcessCheck sets it to the own process id, and CreateProcess sets it to the
        /// child's id.
        /// </summary>
        public int CurrentProcessId
        {
            get { return _currentProcessId; }
            set { _currentProcessId = value; }
        }

        /// <summary>
        /// 主进程ID
        /// </summary>
        public int MainProcessId
        {
            get { return _mainProcessId; }
            set { _mainProcessId = value; }
        }

        /// <summary>
        /// 要质检的任务
        /// </summary>
        private CheckTask _currentTask;

        public CheckTask CurrentTask
        {
            get { return _currentTask; }
            set { _currentTask = value; }
        }

        /// <summary>
        /// 是否质检目录
        /// </summary>
        private bool _isCheckCatalog = false;

        public bool IsCheckCatalog
        {
            get { return _isCheckCatalog; }
            set { _isCheckCatalog = value; }
        }

        /// <summary>
        /// 当前任务在所以任务中的索引
        /// </summary>
        private int _currentCount = 0;

        /// <summary>
        /// Together with AllCount, this is used only in the start-of-task log text, e.g.
        /// CurrentCount 2 and AllCount 5 give "第【2/5】".
        /// </summary>
        public int CurrentCount
        {
            get { return _currentCount; }
            set { _currentCount = value; }
        }

        /// <summary>
        /// 当前批中有多少任务
        /// </summary>
        private int _allCount = 0;

        public int AllCount
        {
            get { return _allCount; }
            set { _allCount = value; }
        }

        /// <summary>
        /// Exceptions are logged and swallowed. If deserialization fails, or the file does not hold
        /// a CheckTask, _currentTask stays null and SingleProcessCheck then sends nothing at all.
        /// </summary>
        public void InitObjects(int proId, string taskPath)
        {
            try
            {
                _mainProcessId = proId;
                _currentTask = SerializationUtility.DeSerializationBinFromFile(taskPath) as CheckTask;

                // The runtime is created once per process and reused; only its CurrentTask is
                // replaced.
                if (ApplicationUtility.CurrentRuntime == null)
                {
                    ApplicationUtility.CurrentRuntime = new CheckerRuntime();
                }

                ApplicationUtility.CurrentRuntime.CurrentTask = _currentTask;

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

        }

        public void InitObjects(MultiProcessParameter paras)
        {
            try
            {
                _mainProcessId = paras.MasterControlProcessID;
                // Only the first path in TaskPathList is used. An empty list throws here, and the
                // catch below logs it.
                _currentTask = SerializationUtility.DeSerializationBinFromFile(paras.TaskPathList[0]) as CheckTask;
                _isCheckCatalog = paras.IsCheckCatalog;
                _currentCount = paras.CurrentCount;
                _allCount = paras.AllCount;

                if (ApplicationUtility.CurrentRuntime == null)
                {
                    ApplicationUtility.CurrentRuntime = new CheckerRuntime();
                }

                ApplicationUtility.CurrentRuntime.CurrentTask = _currentTask;

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 单进程质检
        /// </summary>
        public void SingleProcessCheck()
        {
            try
            {
                if (_currentTask != null)
                {
                    // An unmarked task is not checked; the main process is told "OVER" at once.
                    if (!_currentTask.Marked)
                    {
                        SendCheckMessage(_mainProcessId, "OVER");
                        return;
                    }

                    // A failed Open is reported as an error log line (flag 1) and ends the run.
                    if (!_currentTask.Open())
                    {
                        string strError = "Log;1;拷贝任务数据失败";

                        SendCheckMessage(_mainProcessId, strError);
                        return;
                    }

                    _currentProcessId = Process.GetCurrentProcess().Id;
                    //修改版本号 加1
                    if (_currentTask.Version + 1 > 1)
                    {
                        ErrorInfoBake.DropTable(_currentTask.Version.ToString());
                        ErrorInfoBake.CreateTable(_currentTask.Version.ToString());
                        ErrorInfoBake.CopyData(_currentTask.Version.ToString());

                        CheckErrorDAL.Clear();
                    }

                    // Incremented only after the backup, so the backup table is named after the
                    // previous version.
                    _currentTask.Version += 1;

                    string strMessage = string.Empty;
                    if (_currentTask.Scheme != null)
                    {
                        // The handlers translate scheme events into "Rule;", "Item;" and "Log;"
                        // messages for the main process.
                        _currentTask.Scheme.OnRuleProgress += new ExecuteProgressEventHandler(Scheme_OnRuleProgress);
                        _currentTask.Scheme.OnItemProgress += new ExecuteProgressEventHandler(Scheme_OnItemProgress);
                        _currentTask.Scheme.OnLogChanged += new ExecuteLogEventHandler(Scheme_OnLogChanged);
                        IExecuteControler executeControler = null;

                        //判断是否需要目录质检
                        if (_isCheckCatalog == true)
                        {
                            // Catalog failures, such as a missing catalog data source, are
                            // reported as error logs and do not stop the per-object checks below.
                            try
                            {
                                string name = _currentTask.Scheme.CatalogDataObject.DataSourceLink.FoldDataSource.DataFileName;
                                _currentTask.CurrentCheckObject = _currentTask.Scheme.CatalogDataObject;
                                _currentTask.Scheme.GetCheckItemsByType(EnumCheckObjectType.CatalogType);
                                DateTime start = DateTime.Now;
                                executeControler = _currentTask.Scheme;
                                _currentTask.CurrentCheckObject = _currentTask.Scheme.CatalogDataObject;
                                _currentTask.Scheme.ChkTask = _currentTask;

                                strMessage = string.Format("{0}开始对目录：{1} 进行目录完整性检查。",
                                    start.ToString(), _currentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName);
                                SendLogMessage(strMessage);
                                // The elapsed time logged afterwards covers the span from before
                                // Start until Start returns.
                                executeControler.Start();

                                DateTime end = DateTime.Now;
                                string timeSpan = GetTimeSpan(start, end);
                                strMessage = string.Format("{0}目录 ：{1} 目录完整性检查完成。共耗时:{2}",
                                   System.DateTime.Now.ToString(), _currentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName, timeSpan);
                                SendLogMessage(strMessage);
                            }
                            catch (Exception ex)
                            {
                                //报该目录下数据解析出错
                                SendCheckMessage(_mainProcessId, "Log;1;" + ex.Message);
                            }
                        }

                        // Per-object checks run only if the scheme has at least one check item;
                        // the OVER message is sent either way.
                        if (_currentTask.Scheme.IsExistCheckItem())
                        {
                            string curTaskName = _currentTask.Name;
                            IList<GwDataObject> objectLst = _currentTask.DataObjectLst;
                            DateTime taskStart = DateTime.Now;

                            strMessage = string.Format("{0}开始对第【{1}/{2}】个{4}：{3} 进行质检。",
                                    taskStart.ToString(), _currentCount, _allCount, curTaskName, "任务");

                            SendLogMessage(strMessage);
                            //质检项检查
                            long allCount = objectLst.Count;
                            long currentCount = 0;
                            foreach (GwDataObject gwDataObj in objectLst)
                            {
                                currentCount += 1;
                                _currentTask.CurrentCheckObject = gwDataObj;
                                List<CheckItem> checkitems = _currentTask.Scheme.GetCheckItemsByType(gwDataObj.CheckObjectType);
                                // Objects with no check items for their type are skipped without a
                                // log line, but currentCount still advances. For example, with 3
                                // objects where the second has no items, the logs show 1/3 and
                                // 3/3.
                                if (checkitems.Count > 0)
                                {
                                    // NCount is set from the current object before Start, so the
                                    // scheme sees the value for this object.
                                    ApplicationUtility.NCount = gwDataObj.GetNvalue();
                                    DateTime start = DateTime.Now;
                                    executeControler = _currentTask.Scheme;
                                    _currentTask.Scheme.ChkTask = _currentTask;

                                    strMessage = string.Format("{0}开始对第【{1}】个{5}第【{2}/{3}】个数据：{4} 进行质检。",
                                      taskStart.ToString(), _currentCount, currentCount, allCount, Path.GetFileNameWithoutExtension(gwDataObj.DataSourceLink.ToString()), "任务");
                                    SendLogMessage(strMessage);

                                    executeControler.Start();

                                    DateTime end = DateTime.Now;
                                    string timeSpan = GetTimeSpan(start, end);
                                    strMessage = string.Format("{0} 数据：{1} 质检完成。共耗时:{2}",
                                       System.DateTime.Now.ToString(), Path.GetFileNameWithoutExtension(gwDataObj.DataSourceLink.ToString()), timeSpan);
                                    SendLogMessage(strMessage);
                                }
                            }
                        }

                        // Sent after the catalog and object checks, even when there were no check
                        // items.
                        SendCheckMessage(_mainProcessId, Definition.CONST_PROCESS_OVER);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception not caught earlier is written to the log file, and the main
                // process is told with CONST_PROCESS_EXCEPTION.
                MultiProcessParameterHelper.WriteLog(ex.Message);
                SendCheckMessage(_mainProcessId, Definition.CONST_PROCESS_EXCEPTION);
            }
        }

        //获取完成质检所耗费的时间
        private string GetTimeSpan(DateTime startTime, DateTime endTime)
        {
            // Spans of one second or more show hours, minutes and seconds, e.g. 75.4 s gives
            // "0小时1分15秒". Shorter spans show only milliseconds, e.g. 0.25 s gives "250毫秒".
            TimeSpan ts = endTime - startTime;
            string result = string.Empty;
            if (ts.TotalSeconds >= 1)
            {
                result = string.Format("{0}小时{1}分{2}秒", ts.Hours, ts.Minutes, ts.Seconds);
            }
            else
            {
                result = string.Format("{0}毫秒", ts.Milliseconds);
            }

            return result;
        }

        private void Scheme_OnRuleProgress(object sender, ProgressEventArgs progressArgs)
        {
            string message = progressArgs.Message;
            // For example, Count 10, CurrentValue 3 and Message "x" give "Rule;10;3;x".
            message = "Rule;" + progressArgs.Count.ToString() + ";" + progressArgs.CurrentValue.ToString() + ";" + message;
            SendCheckMessage(_mainProcessId, message);
        }

        private void Scheme_OnLogChanged(object sender, LogEventEventArgs args)
        {
            string strMessage = string.Empty;
            // The second field carries the exception flag: 1 for exceptions, 0 for ordinary log
            // text.
            if (args.IsException)
            {
                strMessage = "Log;1;" + args.Message;
            }
            else
            {
                strMessage = "Log;0;" + args.Message;
            }
            SendCheckMessage(_mainProcessId, strMessage);
        }

        private void Scheme_OnItemProgress(object sender, ProgressEventArgs progressArgs)
        {
            string message = progressArgs.Message;
            message = "Item;" + progressArgs.Count.ToString() + ";" + progressArgs.CurrentValue.ToString() + ";" + message;
            SendCheckMessage(_mainProcessId, message);
        }

        #region CopyDataStruct 结构
        /// <summary>
        /// Field order matches the Win32 COPYDATASTRUCT; lpData is marshaled as a pointer to an
        /// ANSI string.
        /// </summary>
        private struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
        #endregion

        /// <summary>
        /// 发送Windows消息
        /// </summary>
        /// <param name="proID">接受主窗体id</param>
        /// <param name="Text">文本</param>
        private void SendCheckMessage(int proID, string Text)
        {
            string strMsg = Text;
            // Empty text is not sent.
            if (strMsg.Length <= 0) //没有消息内容
            {
                return;
            }

            Process proc = Process.GetProcessById(proID);
            if (proc == null)
            {
                return;
            }

            // The byte count is computed with Encoding.Default to match the ANSI marshaling of
            // lpData, plus 1 for the terminating null. For example, "Log;0;ok" is 8 bytes, giving
            // cbData 9.
            byte[] sarr = System.Text.Encoding.Default.GetBytes(strMsg);
            int len = sarr.Length;
            CopyDataStruct cd;
            cd.dwData = (IntPtr)100;
            cd.lpData = strMsg;//message为要发送的字符串
            cd.cbData = len + 1;

            // SendMessage is synchronous, so this call blocks until the main window has handled
            // the message.
            SendMessage(proc.MainWindowHandle.ToInt32(), WM_COPYDATA, _currentProcessId, ref cd);
        }

        private void SendLogMessage(string message)
        {
            string strMessage = "Log;0;" + message;
            SendCheckMessage(_mainProcessId, strMessage);
        }

        /// <summary>
        /// Kills a previous worker that is still running, starts the executable from the
        /// application root with the given arguments and records its id. It returns null if
        /// starting fails.
        /// </summary>
        public System.Diagnostics.Process CreateProcess(string arguments)
        {
            try
            {
                if (_curProcess != null)
                {
                    if (!_curProcess.HasExited)
                    {
                        _curProcess.Kill();
                    }
                }

                string strAppPath = System.IO.Path.Combine(SystemPathUtility.AppRootFolder, Const_Pro_Name);
                ProcessStartInfo startInfo = new ProcessStartInfo(strAppPath, arguments);
                _curProcess = Process.Start(startInfo);
                _currentProcessId = _curProcess.Id;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }


            return _curProcess;
        }

        /// <summary>
        /// Returns false when Kill throws; with no worker started it returns true without doing
        /// anything.
        /// </summary>
        public bool KillProcess()
        {
            try
            {
                if (_curProcess != null)
                {
                    _curProcess.Kill();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }

            return true;
        }
        /// <summary>
        /// The text is sent unchanged, with no "Log;" prefix, so callers must format it themselves.
        /// </summary>
        public void SendMessge(string message)
        {
            SendCheckMessage(_mainProcessId, message);
        }
        public bool Pause()
        {
            try
            {
            }
            catch 
            {
                return false;
            }

            return true;
        }

        public bool Continue()
        {
            try
            {
                if (_curProcess != null)
                {
                    if ((System.Threading.Thread.CurrentThread.ThreadState & System.Threading.ThreadState.Suspended) != 0)
                    {
                        System.Threading.Thread.CurrentThread.Resume();
                    }
                    // The continue notice is sent only when a worker process has been created by
                    // this instance.
                    SendCheckMessage(_mainProcessId, Definition.CONST_PROCESS_CONTINUE);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
