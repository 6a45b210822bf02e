/*
 * Runs a list of check items inside a worker process and reports each step to a controlling
 * process through WM_COPYDATA window messages. InitObjects must run first: it copies the task,
 * item list and counters from the parameter object, reads the error-limit settings from the
 * application configuration, and prepares the shared runtime, topology workspace and spatial
 * reference. SingleProcessCheck then executes each item, turning its progress, log and error-save
 * events into 'IMP;'-prefixed text messages. It records finished items in a text file and ends
 * with a message carrying the success and error counts. CreateProcess and KillProcess start and
 * stop the SingleChecker.exe worker from the controlling side.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Analyst3DTools;
using DevExpress.XtraTreeList.Nodes;

using Valralia.ADF.MIS.Utility.Core;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.NDB;
using Valralia.ADF.MIS.Utility.Xml;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.TopoEngine.Model;
using System.Configuration;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 单进程检查项
    /// </summary>
    [Serializable]
    public class SingleProcessCheckItem
    {
        /// <summary>
        /// Win32 SendMessage with a CopyDataStruct passed by reference, used in SendCheckMessage
        /// for WM_COPYDATA; SendMessage returns only after the receiving window has handled the
        /// message.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(int hWnd, int Msg, int wParam, ref CopyDataStruct lParam);
        /// <summary>
        /// WM_COPYDATA消息
        /// </summary>
        public static readonly int WM_COPYDATA = 0x4A;

        /// <summary>
        /// 检查子进程名称
        /// </summary>
        public static readonly string Const_Pro_Name = "SingleChecker.exe";

        /// <summary>
        /// These defaults stay in effect when InitObjects fails before its configuration reads:
        /// limit checking on, 5000 errors, no prompt.
        /// </summary>
        private bool _isOpenMaxErrorCountDef = true;
        private int _maxErrorCount = 5000;
        private bool _isAskforMaxErrorCount = false;

        /// <summary>
        /// IsHide
        /// </summary>
        private bool isHide = true;
        /// <summary>
        /// 获取或设置执行的窗口状态
        /// </summary>
        public bool IsHide
        {
            get { return isHide; }
            set { isHide = value; }
        }

        private int _mainProcessId;
        private int _currentProcessId;
        /// <summary>
        /// The last worker started by CreateProcess, kept so that a second start or KillProcess can
        /// end it.
        /// </summary>
        private System.Diagnostics.Process _curProcess;
        /// <summary>
        /// 启动过程
        /// </summary>
        public bool IsStart = false;

        /// <summary>
        /// 获取或设置当前进程ID
        /// </summary>
        public int CurrentProcessId
        {
            get { return _currentProcessId; }
            set { _currentProcessId = value; }
        }
        /// <summary>
        /// 获取或设置主进程ID
        /// </summary>
        public int MainProcessId
        {
            get { return _mainProcessId; }
            set { _mainProcessId = value; }
        }

        /// <summary>
        /// 获取或设置检查任务
        /// </summary>
        public CheckTask CurrentTask
        {
            get { return _currentTask; }
            set { _currentTask = value; }
        }
        /// <summary>
        /// 获取或设置检查项集合
        /// </summary>
        public List<CheckItem> LstCheckItem
        {
            get { return _lstCheckItem; }
            set { _lstCheckItem = value; }
        }
        /// <summary>
        /// 获取或设置总数
        /// </summary>
        public int AllCount
        {
            get { return _allCount; }
            set { _allCount = value; }
        }
        /// <summary>
        /// 获取或设置当前进度
        /// </summary>
        public int CurrentCount
        {
            get { return _currentCount; }
            set { _currentCount = value; }
        }
        /// <summary>
        /// 获取或设置成功个数
        /// </summary>
        public int SuccessCount
        {
            get { return _successCount; }
            set { _successCount = value; }
        }
        /// <summary>
        /// 获取或设置错误个数
        /// </summary>
        public int ErrorCount
        {
            get { return _errorCount; }
            set { _errorCount = value; }
        }

        private CheckTask _currentTask;
        private List<CheckItem> _lstCheckItem;
        private int _allCount;
        private int _currentCount;
        private int _successCount;
        private int _errorCount;

        private bool isExecuteError = false;
        public bool IsExecuteError
        {
            set { isExecuteError = value; }
            get { return isExecuteError; }
        }

        /// <summary>
        /// 初始化相关对象
        /// </summary>
        /// <param name="paras"></param>
        public void InitObjects(CheckItemMultiProcessParameter paras)
        {
            try
            {
                // The controlling process id is the target of every message this object sends.
                _mainProcessId = paras.MasterControlProcessID;

                //获取待检查的数据集合等等
                _currentTask = paras.Task;

                _lstCheckItem = paras.LstCheckItem;

                _currentCount = paras.CurrentCount;

                _successCount = paras.SuccessCount;

                _errorCount = paras.ErrorCount;

                _allCount = paras.AllCount;

                // Each key must be present: a missing key makes ToUpper or ToString throw, the
                // outer catch only logs it, and the remaining setup is skipped. A non-numeric
                // MaxErrorCount fails the same way.
                _isOpenMaxErrorCountDef = System.Configuration.ConfigurationManager.AppSettings["IsOpenMaxErrorCountDef"].ToUpper() == "TRUE";
                _isAskforMaxErrorCount = System.Configuration.ConfigurationManager.AppSettings["IsAskforMaxErrorCount"].ToUpper() == "TRUE";
                _maxErrorCount = Convert.ToInt32(ConfigurationManager.AppSettings["MaxErrorCount"].ToString());

                // The runtime is shared application state: an existing one is reused, and only its
                // CurrentTask is replaced.
                if (ApplicationUtility.CurrentRuntime == null)
                {
                    ApplicationUtility.CurrentRuntime = new CheckerRuntime();
                }

                // The topology workspace is opened here when needed and is closed by
                // SingleProcessCheck after its loop.
                if (_currentTask.TopoWorkspace == null)
                {
                    //拓扑环境
                    _currentTask.InitTopoWorkspace();
                }
                ApplicationUtility.CurrentRuntime.CurrentTask = _currentTask;

                //坐标系
                ESRI.ArcGIS.Geometry.ISpatialReference pSpatialReference = null;
                // The parameter's WKT is applied first. The task's own WKT, when present, replaces
                // it and also sets the runtime task's SpatialRef. If converting the task WKT
                // throws, the parameter's reference is kept.
                if (!string.IsNullOrEmpty(paras.SpatialRef))
                {
                    pSpatialReference = SpatialReferenceUtil.CreateSpatialReferenceFromWkt(paras.SpatialRef);
                }

                if (!string.IsNullOrEmpty(paras.Task.SpatialRefStr))
                {
                    try
                    {
                        pSpatialReference = SpatialReferenceUtil.CreateSpatialReferenceFromWkt(paras.Task.SpatialRefStr);
                        VectorSpatialReference vsr = this.SetTaskSpatialReference(pSpatialReference);
                        Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask.SpatialRef = vsr;
                    }
                    catch (Exception ex)
                    {
                        Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                    }
                }
                // The reference chosen above, or null when neither WKT is given, becomes the
                // application-wide check projection.
                ApplicationUtility.CheckPrjInfo = pSpatialReference;
                _currentTask.InitTaskInfo();

            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 设置参考系
        /// </summary>
        /// <param name="sr"></param>
        /// <returns></returns>
        private VectorSpatialReference SetTaskSpatialReference(ESRI.ArcGIS.Geometry.ISpatialReference sr)
        {
            VectorSpatialReference vSR = new VectorSpatialReference();
            try
            {
                // Geographic references fill the datum and naming fields. Any other reference is
                // cast as projected, and a failed cast or query is logged and returns null.
                if (sr is ESRI.ArcGIS.Geometry.IGeographicCoordinateSystem)
                {
                    ESRI.ArcGIS.Geometry.IGeographicCoordinateSystem geoCS =
                        (ESRI.ArcGIS.Geometry.IGeographicCoordinateSystem)sr;
                    vSR.EnumSpatialType = enumSpatialReferenceType.GeographyCordinateSystem;
                    vSR.DatumRef = SpatialReferenceHelper.getDatumRef(geoCS.Datum);
                    vSR.Abbreviation = geoCS.Abbreviation;
                    vSR.Alias = geoCS.Alias;
                    vSR.Name = geoCS.Name;
                    vSR.Remarks = geoCS.Remarks;
                }
                else
                {
                    // A 25-slot buffer that GetParameters fills in place; the helper then picks
                    // the scale factor out of it.
                    ESRI.ArcGIS.Geometry.IParameter[] pPara = new ESRI.ArcGIS.Geometry.IParameter[25];
                    ESRI.ArcGIS.Geometry.IProjectedCoordinateSystem prjCS =
                      (ESRI.ArcGIS.Geometry.IProjectedCoordinateSystem)sr;
                    vSR.EnumSpatialType = enumSpatialReferenceType.projectCordinateSystem;
                    vSR.CentralMeridian = prjCS.get_CentralMeridian(true);
                    vSR.FalseEasting = prjCS.FalseEasting;
                    vSR.FalseNorthing = prjCS.FalseNorthing;
                    vSR.DatumRef = SpatialReferenceHelper.getDatumRef(prjCS.GeographicCoordinateSystem.Datum);
                    vSR.Abbreviation = prjCS.Abbreviation;
                    vSR.Alias = prjCS.Alias;
                    vSR.Name = prjCS.Name;
                    vSR.Remarks = prjCS.Remarks;
                    ESRI.ArcGIS.Geometry.IProjectedCoordinateSystem4GEN pjcs =
                        (ESRI.ArcGIS.Geometry.IProjectedCoordinateSystem4GEN)prjCS;
                    pjcs.GetParameters(ref pPara);
                    vSR.ScaleFactor = SpatialReferenceHelper.getScale_Factor(pPara);
                }
            }
            catch (Exception ex)
            {
                TraceHandler.AddErrorMsg(ex);
                return null;
            }
            return vSR;
        }

        /// <summary>
        /// 单进程检查
        /// </summary>
        public void SingleProcessCheck()
        {
            try
            {
                //要检查的总OID数目
                int allCount = _allCount;

                //当前进度
                int currentCount = _currentCount;

                // The counters are local copies that start from the values InitObjects received,
                // so the numbers sent continue from the caller's totals.
                int iSuccessCount = _successCount;

                int iErrorCount = _errorCount;

                string strMessage = string.Empty;

                foreach (CheckItem item in _lstCheckItem)
                {
                    try
                    {
                        // Only items that are allowed to run advance the position, e.g. starting
                        // at 3 with two allowed items and one that is not allowed, the position
                        // ends at 5.
                        if (item.AllowExecute)
                        {
                            currentCount++;
                        }

                        // Each item code is registered once; later runs find it and skip the
                        // insert.
                        if (!CheckItemRegister.IsExist(item.CheckItemCode))
                        {
                            CheckItemRegister register = new CheckItemRegister();
                            register.Code = item.CheckItemCode;
                            register.Name = item.Name;
                            register.Insert();
                        }

                        // The handlers added next are removed again in the finally block, so they
                        // do not pile up on an item that runs more than once.
                        item.Scheme = this._currentTask.Scheme;
                        //注册事件
                        item.OnItemProgress += new ExecuteProgressEventHandler(item_OnProgress);
                        item.OnRuleProgress += new ExecuteProgressEventHandler(InvokeRuleProgress);
                        item.OnLogChanged += new ExecuteLogEventHandler(item_OnLogChanged);
                        // The error-limit handler is attached only when limiting is enabled in
                        // configuration.
                        if (_isOpenMaxErrorCountDef)
                        {
                            item.BeforeSaveError2DB += new CheckItem.BeforeSaveError2DBEventHandler(item_BeforeSaveError2DB);
                        }

                        //执行
                        strMessage = "正在执行检查项:" + item.Name;
                        ShowProgerss(item, allCount, currentCount, strMessage);
                        // Success is counted whenever Execute returns true; false counts as an
                        // error only for items allowed to run, and an exception counts as neither.
                        if (item.Execute())
                        {
                            iSuccessCount++;
                            item.Executed = true;
                        }
                        else
                        {
                            if (item.AllowExecute)
                            {
                                iErrorCount++;
                            }
                        }
                    }
                    catch (Exception exce)
                    {
                        strMessage = "检查项 " + item.CheckItemCode + " [" + item.Name + "]" + "出现异常:" +
                                     exce.Message;
                        // The exception is reported to the controlling process and the loop
                        // continues with the next item.
                        ShowException( strMessage);
                    }
                    finally
                    {
                        //反注册事件
                        item.OnItemProgress -= new ExecuteProgressEventHandler(item_OnProgress);
                        // Removing with a new delegate instance works because delegates compare
                        // equal by target and method.
                        item.OnRuleProgress -= new ExecuteProgressEventHandler(InvokeRuleProgress);
                        item.OnLogChanged -= new ExecuteLogEventHandler(item_OnLogChanged);
                        if (_isOpenMaxErrorCountDef)
                        {
                            item.BeforeSaveError2DB -= new CheckItem.BeforeSaveError2DBEventHandler(item_BeforeSaveError2DB);
                        }
                    }
                    // An execution error writes 'CODE False', a completed item writes 'CODE True',
                    // and an item that is neither writes nothing.
                    if (item.IsExecuteError == true)
                        WriteFailedToINI(item);
                    else if (item.Executed)
                    {
                        WriteToINI(item);
                    }
                }
                //关闭拓扑工作空间
                _currentTask.CloseTopoWorkspace();

                //总体完成：成功数;错误数
                SendCheckMessage(_mainProcessId, string.Format("IMP;{0};{1};{2}", Definition.CONST_PROCESS_OVER, iSuccessCount, iErrorCount));
            }
            catch (Exception exc)
            {
                // A failure outside the per-item handling, such as a null item list, is written to
                // the parameter log and sent as an exception message; the closing counts are then
                // not sent.
                MultiProcessParameterHelper.WriteLog(exc.Message);
                ShowException(exc.Message);
            }
        }

        /// <summary>
        /// 创建进程
        /// </summary>
        /// <param name="arguments">参数</param>
        /// <returns></returns>
        public Process CreateProcess(string arguments)
        {
            try
            {
                // Only one worker is tracked: one that is still running is killed before the next
                // starts.
                if (_curProcess != null && !_curProcess.HasExited)
                {
                    _curProcess.Kill();
                }
                // The worker executable is expected in the application root folder; a start
                // failure is logged and null is returned.
                string strProSource = System.IO.Path.Combine(SystemPathUtility.AppRootFolder, Const_Pro_Name);
                ProcessStartInfo startInfo = new ProcessStartInfo(strProSource, arguments);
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
        /// 终止进程
        /// </summary>
        /// <returns></returns>
        public bool KillProcess()
        {
            try
            {
                // A null process means nothing was started and counts as success; an exception
                // from Kill is logged and returns false.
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
        /// 暂停
        /// </summary>
        /// <returns></returns>
        public bool Pause()
        {
            return true;
        }
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="message"></param>
        public void SendMessge(string message)
        {
            SendCheckMessage(_mainProcessId, message);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="proID"></param>
        /// <param name="Text"></param>
        private void SendCheckMessage(int proID, string Text)
        {
            string strMsg = Text;
            // Empty text is not sent at all.
            if (strMsg.Length <= 0)
            {
                return;
            }
            Process process = Process.GetProcessById(proID);
            if (process == null)
            {
                return;
            }
            // The byte count uses the system default ANSI encoding and adds one byte, room for a
            // terminating zero, e.g. 'IMP;Log;0;ok' is 12 bytes and sends cbData 13.
            byte[] sarr = System.Text.Encoding.Default.GetBytes(strMsg);
            int len = sarr.Length;

            //发送消息
            CopyDataStruct cds;
            cds.dwData = (IntPtr)100;
            cds.lpData = strMsg;
            cds.cbData = len + 1;
            // The message goes to the controlling process's main window, with that process's own
            // id passed as wParam.
            SendMessage(process.MainWindowHandle.ToInt32(), WM_COPYDATA,
                        proID,
                        ref cds);
        }
        /// <summary>
        /// 进度消息显示
        /// </summary>
        /// <param name="item"></param>
        /// <param name="allCount"></param>
        /// <param name="currentValue"></param>
        /// <param name="executeMessage"></param>
        private void ShowProgerss(CheckItem item, int allCount, int currentValue, string executeMessage)
        {
            // Item progress format: 'IMP;Item;total;position;text', built from the loop counters
            // in SingleProcessCheck.
            string strMessage = "IMP;Item;" + allCount + ";" + currentValue + ";" + executeMessage;
            SendCheckMessage(_mainProcessId, strMessage);
        }
        /// <summary>
        /// 检查项进度事件
        /// </summary>
        /// <param name="sender">事件来源</param>
        /// <param name="progressArgs">执行参数，包含当前进度等消息</param>
        private void item_OnProgress(object sender, ProgressEventArgs progressArgs)
        {
            // Reuses the Item message format, but is filled from the event's own count and
            // position instead of the loop counters.
            string strMessage = "IMP;Item;" + progressArgs.Count + ";" + progressArgs.CurrentValue + ";" +
                         progressArgs.Message;
            SendCheckMessage(_mainProcessId, strMessage);
        }
        /// <summary>
        /// 检查规则进度事件
        /// </summary>
        /// <param name="sender">事件来源</param>
        /// <param name="args">执行参数，包含当前进度等消息</param>
        public void InvokeRuleProgress(object sender, ProgressEventArgs args)
        {
            // Rule progress differs from item progress only by the 'Rule' tag.
            string strMessage = "IMP;Rule;" + args.Count + ";" + args.CurrentValue + ";" + args.Message;
            SendCheckMessage(_mainProcessId, strMessage);
        }

        /// <summary>
        /// 检查项日志事件
        /// </summary>
        /// <param name="sender">事件来源</param>
        /// <param name="args">执行参数，包含当前日志等消息</param>
        private void item_OnLogChanged(object sender, LogEventEventArgs args)
        {
            string strMessage = string.Empty;
            // The third field flags exceptions: 'IMP;Log;1;text' for an exception,
            // 'IMP;Log;0;text' otherwise.
            if (args.IsException)
            {
                strMessage = "IMP;Log;1;" + args.Message;
            }
            else
            {
                strMessage = "IMP;Log;0;" + args.Message;
            }
            SendCheckMessage(_mainProcessId, strMessage);
        }

        private void item_BeforeSaveError2DB(object sender, CheckItem.BeforeSaveError2DBEventArgs e)
        {
            // Only strictly more errors than the limit trigger capping: with a limit of 5000, 5000
            // errors are all saved, while 7200 are cut to 5000 unless the prompt is enabled and
            // answered No.
            if (e.TotalErrorCount > _maxErrorCount)
            {
                if (_isAskforMaxErrorCount)
                {
                    string message = "检查规则“" + e.Rule.AliasName + "”的检查项“" + e.CheckItem.Name + "”的错误数已超过最大值 "
                                     + _maxErrorCount + "，系统将放弃错误的记录，是否继续？"
                                     + "\r\n\r\n    点击“是”，系统将只记录前" + _maxErrorCount
                                     + "个错误；"
                                     + "\r\n    点击“否”，系统将记录所有错误，这将耗费较长时间。";
                    // Answering No leaves the event arguments unchanged, so every error is saved.
                    if (Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMsgYesNo(message) == DialogResult.Yes)
                    {
                        e.CancelSaveAllError = true;
                        e.NeedSavedErrorCount = _maxErrorCount;
                    }
                }
                else
                {
                    // Without asking, only the first maximum-count errors are saved.
                    e.CancelSaveAllError = true;
                    e.NeedSavedErrorCount = _maxErrorCount;
                }

            }
        }
        /// <summary>
        /// 检查异常
        /// </summary>
        /// <param name="message"></param>
        private void ShowException(string message)
        {
            // Exception text is sent as 'IMP;Exception;message'.
            string strMessage = "IMP;Exception;" + message;
            SendCheckMessage(_mainProcessId, strMessage);
        }

        /// <summary>
        /// 写入到Ini文件
        /// </summary>
        /// <param name="item"></param>
        private void WriteToINI(CheckItem item)
        {
            try
            {
                // Written as the code, a space and the Executed flag; SingleProcessCheck calls
                // this only when Executed is true, so the line reads 'CODE True'.
                string strValue = item.CheckItemCode + " " + item.Executed.ToString();
                TxtFile.TxtWriteValue(strValue);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 写入执行失败到Ini文件
        /// </summary>
        /// <param name="item"></param>
        private void WriteFailedToINI(CheckItem item)
        {
            try
            {
                // Always writes False, whatever the item's Executed flag holds.
                string strValue = item.CheckItemCode + " False";
                TxtFile.TxtWriteValue(strValue);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
    }
}
