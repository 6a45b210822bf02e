/*
 * Runs a list of check tasks one after another, applying each task's check scheme to its data
 * objects and reporting progress and log text through events. StartInput drives the run. For each
 * marked, allowed task it prepares the work files and calls CheckTaskCanStart, which wires the
 * task's and the scheme's events to this container's forwarding handlers. It then starts the
 * scheme once per data object, and EndTaskCheck unhooks those handlers afterwards. executeControl
 * holds the scheme that is running so Stop and Continue can reach it, while IsCancel and IsPaused
 * are flags shared between the run loop and those control methods. Other members save tasks by
 * binary serialization and set ISEXCEPTION on stored errors, using an ini file and a relation
 * table read from Relations.mdb.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.Reflection;
using Valralia.ADF.MIS.Utility.Xml;
using Valralia.ADF.GIS.CheckerCore.ControlCenter.Common;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Core.Configuration;
using Valralia.ADF.GIS.CheckerCore.Resource;
using ESRI.ArcGIS.Geodatabase;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 分幅检查任务
    /// datafolder 分幅文件绝对路径
    /// scheme  检查方案
    /// </summary>
    /// 
    [Serializable]
    public class CheckTaskContainer : IExecuteControler
    {
        #region 任务属性

        //任务名称
        private string _name;
        //任务检查人员
        private string _creator;
        //任务创建时间
        private string _creationTime;
        //任务备注
        private string _description;
        //工作目录
        private string _workPath;
        //检查方案
        private CheckScheme _scheme;
        /// <summary>
        /// Points at the scheme that is running during StartInput, so Continue, Stop and
        /// SendMessage reach the live run; it is not serialized, so after a task container is
        /// deserialized it is null until a run assigns it.
        /// </summary>
        [NonSerialized]
        IExecuteControler executeControl;

        #endregion

        //索引
        int index = 0;
        private IList<CheckTask> _tasks;
        /// <summary>
        /// Recreated empty at the start of every StartInput.
        /// </summary>
        IList<string> lstCheckedCatalog;
        /// <summary>
        /// Text of the current task's log; StartInput empties it at the start of each task and
        /// Scheme_OnLogChanged appends the scheme's log lines, and the whole text is sent with
        /// OnTaskFinishedLogChanged when the task ends.
        /// </summary>
        string _currentTaskLog = "";

        CheckTask _currentTask;
        /// <summary>
        /// Set by Pause and cleared by Continue or Stop; Pause keeps spinning while it is true.
        /// </summary>
        bool IsPaused = false;
        /// <summary>
        /// Set by Stop and cleared by Start; StartInput reads it only once per task, before opening
        /// it, so a task already running is stopped through executeControl instead.
        /// </summary>
        bool IsCancel = false;

        string _subProccessState;
        #region 进度条事件

        public delegate void ProgressEventHandler(int iValue);
        public delegate void LayerProgressEventHandler(string message, int iValue);
        #endregion

        #region 事件
        /// <summary>
        /// Re-raised from the current task's initialization events by the currentTask_ handlers
        /// while a task is hooked up by CheckTaskCanStart.
        /// </summary>
        public event ProgressEventHandler OnInitProgressPositionChange;
        public event ProgressEventHandler OnInitProgressCountChange;
        public event LayerProgressEventHandler OnInitLayerChange;
        public event LayerProgressEventHandler OnInitLayerCountChange;
        public event ExecuteLogEventHandler OnLogChanged;

        /// <summary>
        /// OnItemProgress and OnRuleProgress re-raise the scheme's progress events, and
        /// OnTaskProgress and the two log events are raised by the container itself during
        /// StartInput.
        /// </summary>
        public event ExecuteProgressEventHandler OnItemProgress;
        public event ExecuteProgressEventHandler OnRuleProgress;
        public event ExecuteProgressEventHandler OnTaskProgress;
        public event ExecuteLogEventHandler OnTaskLogChanged;
        public event ExecuteTaskFinishedLogEventHandler OnTaskFinishedLogChanged;

        #endregion
        #region 属性

        public string SubProccessState
        {
            get { return _subProccessState; }
            set { _subProccessState = value; }
        }
        public IList<CheckTask> Tasks
        {
            get { return _tasks; }
            set { _tasks = value; }
        }
        public CheckTask CurrentTask
        {
            get { return _currentTask; }
            set { _currentTask = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public CheckScheme Scheme
        {
            get { return _scheme; }
            set
            {
                _scheme = value;
                // The new scheme is copied only into the tasks already in the list, so tasks added
                // after this assignment keep whatever scheme they had.
                RefreshSubTaskScheme(_scheme);
            }
        }
        public string Creator
        {
            get { return _creator; }
            set { _creator = value; }
        }
        public string CreationTime
        {
            get { return _creationTime; }
            set { _creationTime = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public string WorkPath
        {
            get { return _workPath; }
            set { _workPath = value; }
        }

        public int TaskIndex
        {
            get
            {
                // After the first call to Next this is 1, so it is one past the task Next last
                // returned.
                return index;
            }
        }
        public int Count
        {
            get
            {
                // Returns 0 rather than failing when the list has been set to null through Tasks.
                if (_tasks == null)
                {
                    return 0;
                }
                return _tasks.Count;
            }
        }
        #endregion

        #region 构造和析构

        public CheckTaskContainer()
        {
            _tasks = new List<CheckTask>();
        }
        #endregion

        #region  公共方法
        public void Reset()
        {
            // Rewinds the Next cursor only; CurrentTask keeps the task it last held.
            index = 0;
        }

        #endregion

        #region 内部方法
        /// <summary>
        /// 获取下一个子任务

        /// </summary>
        /// <returns></returns>
        public CheckTask Next()
        {
            // Returns the task at the cursor and makes it CurrentTask, then advances the cursor
            // even when it is already past the end. With two tasks, the calls return task 0, task
            // 1, then null on every later call until Reset, and CurrentTask stays on task 1.
            CheckTask set = null;
            try
            {
                if (_tasks == null)
                {
                    return null;
                }
                if (index >= 0 && index < _tasks.Count)
                {
                    set = _tasks[index];
                    _currentTask = set;
                }
                index++;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return set;
        }
        //开始任务
        public void StartInput()
        {
            // Runs every task in list order and is called by Start after the cancel flag is
            // cleared. Each marked task with data objects and AllowExecute set is counted as
            // curCount of count in the progress text, opened, and checked object by object. All
            // exceptions are logged and end the whole run, and the finally block still removes the
            // last current task's work files.
            if (_tasks == null)
                return;
            lstCheckedCatalog = new List<string>();
            int curCount = 0;
            int count = _tasks.Count;
            string message = "";
            string name = "";
            ProgressEventArgs pArgs = new ProgressEventArgs();
            pArgs.Count = count;
            try
            {
                if (_tasks.Count > 0)
                {
                    // The checker and employer shown in the header are taken from the first task
                    // only.
                    message = string.Format("检查人员：{0}\t检查单位：{1}\t", _tasks[0].Creator, _tasks[0].Employer);
                    _currentTaskLog = _currentTaskLog + message + "\n\n";
                    InvokeTaskLogMessage(this, message, false);
                }
                int executeTask = 0;
                foreach (CheckTask task in _tasks)
                {
                    // Work files are removed and then copied again before every task, including
                    // unmarked ones, so each run starts from a fresh copy.
                    task.RemoveFiels2Workpath();
                    task.CopyFiels2Workpath();
                    //执行检查的数据对象
                    task.ClearTopology();
                    task.ClearItemError();
                    //初始化检查项
                    task.InitTaskItems();
                    // Clears the log before each task so the finished-task event carries only that
                    // task's text.
                    _currentTaskLog = string.Empty;
                    if (!task.Marked)//如果没选取则不检查
                    {
                        curCount++;
                        continue;
                    }
                    _currentTask = task;
                    //记录当前检查的任务
                    ApplicationUtility.CurrentRuntime.CurrentTask = _currentTask;
                    List<GwDataObject> objects = task.DataObjectLst;
                    if (objects == null)
                        continue;
                    name = task.Name;
                    curCount++;
                    if (!task.AllowExecute)
                    {
                        message = string.Format("第【{0}/{1}】个{3}：{2} 用户放弃执行检查。", curCount, count, name, "任务");
                        _currentTaskLog = _currentTaskLog + message + "\n";
                        InvokeTaskLogMessage(this, message, false);
                        continue;
                    }
                    //更新子任务状态
                    pArgs.Message = string.Format("正在检查第【{0}/{1}】个{3}：{2} ", curCount, count, name,"任务");                    
                    // Progress is raised before the cancel check, so the last progress text a
                    // listener sees names the task that was about to start when Stop was called.
                    InvokeTaskProgress(this, pArgs);
                    if (IsCancel)
                    {
                        break;
                    }
                    //检查任务是否可以进行检查
                    if (!CheckTaskCanStart())
                    {
                        continue;
                    }
                    // This condition holds only when Version is already 1 or more. A task on its
                    // first run (Version 0) skips the backup and error clearing, then becomes
                    // Version 1; on the next run the backup table is named "1" before Version
                    // becomes 2.
                    if (task.Version + 1 > 1)
                    {
                        ErrorInfoBake.DropTable(task.Version.ToString());
                        ErrorInfoBake.CopyData2(task.Version.ToString());
                        //删除自动化检查错误
                        CheckErrorDAL.ClearAutoLocationErr();
                        CheckErrorDAL.ClearAutoErr();
                    }
                    task.Version = task.Version + 1;
                    //删除自动检查错误记录
                    CheckRuleErrorBaseInfo.DeleteAutoRecords(ApplicationUtility.GlobalDBHelper);
                    QulityInfo.Clear();

                    // When the scheme has no check items the task is only closed with
                    // EndTaskCheck: no logs, no finished event, and HasAutoChecked stays
                    // unchanged.
                    if (task.Scheme.IsExistCheckItem())
                    {
                        DateTime dt_s = DateTime.Now;
                        message = string.Format("{0}开始对第【{1}/{2}】个{4}：{3} 进行质检。", dt_s.ToString(), curCount, count, name, "任务");
                        _currentTaskLog = _currentTaskLog + message + "\n";
                        InvokeTaskLogMessage(this, message, false);
                        int total = objects.Count;
                        int objectIndex = 0;
                        //所有检查项总数
                        int all = 0;
                        int allIgnore = 0;
                        int allSuccess = 0;
                        int allError = 0;
                        int singleSucCount = 0;
                        int singErrorCount = 0;

                        foreach (GwDataObject obj in objects)
                        {
                            objectIndex++;
                            //每个数据对象
                            task.CurrentCheckObject = obj;
                            // The data model's workspace is not saved with the task or scheme: bind it to this object's data.
                            if (obj.CheckObject is CheckDataStruct model && obj.DataSourceLink?.DLGDataSource != null) model.DataSource = obj.DataSourceLink;
                            //获取符合的任务
                            List<CheckItem> items = task.Scheme.GetCheckItemsByType(obj.CheckObjectType);
                            // Objects whose type matches no check item are not checked, but the
                            // item counts are still recounted below.
                            if (items.Count != 0)
                            {
                                // Set globally just before the scheme runs on this object.
                                ApplicationUtility.NCount = obj.GetNvalue();

                                DateTime dt_s1 = DateTime.Now;
                                // The scheme is stored before Start so that Stop or Continue
                                // called while it runs reach it, and ChkTask is set first so the
                                // scheme can refer back to this task.
                                executeControl = task.Scheme;
                                task.Scheme.ChkTask = task;
                                //开始检查
                                executeControl.Start();
                                // The scheme's counters are added after each object, so all,
                                // allIgnore, allSuccess and allError are sums over every checked
                                // object of the task.
                                all = all + task.Scheme.ItemCount;
                                allIgnore = allIgnore + task.Scheme.IgoreCount;
                                allSuccess = allSuccess + task.Scheme.SuccessCount;
                                allError = allError + task.Scheme.ErrorCount;
                                DateTime dt_e1 = DateTime.Now;
                                string objectElapsed = GetTimeSpan(dt_s1, dt_e1);
                            }
                            //重新记录质检项成功和失败数量
                            singleSucCount = 0;
                            singErrorCount = 0;
                            GetItemErrorSuccessCount(task, ref singleSucCount, ref singErrorCount);
                        }

                        // The failed figure is derived, not counted: with all = 10 and
                        // singleSucCount = 7 the line reports 3 failed, which also covers ignored
                        // items.
                        message = string.Format(" ========== 全部质检项检查完成: 总共{0},  已成功{1},  已失败{2},  ==========", all, singleSucCount, all - singleSucCount);
                        _currentTaskLog = _currentTaskLog + message + "\n";
                        InvokeTaskLogMessage(this, message, false);
                        EndTaskCheck();
                        DateTime dt_e = DateTime.Now;
                        string taskElapsed = GetTimeSpan(dt_s, dt_e);
                        message = string.Format("{0} {3}：{1} 质检完成。共耗时:{2}", DateTime.Now.ToString(), name, taskElapsed,"任务");
                        _currentTaskLog = _currentTaskLog + message + "\n";
                        InvokeTaskLogMessage(this, message, false);
                        task.HasAutoChecked = true;
                        executeTask++;
                        // Adds a blank separator line after each executed task while fewer tasks
                        // have run than the list holds. With three tasks that all run, the
                        // separator follows the first and second tasks only.
                        if (executeTask > 0 && executeTask < _tasks.Count)
                        {
                            InvokeTaskLogMessage(this, "　　", false);
                        }
                        InvokeTaskFinishedLogMessage(this, _currentTaskLog, task, false);
                    }
                    else
                    {
                        EndTaskCheck();
                    }
                    pArgs.CurrentValue = curCount;
                    pArgs.Finish = false;
                    task.RemoveFiels2Workpath();
                }
                // Set only when the loop ends normally or through cancel; an exception skips it.
                pArgs.Finish = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                if (_currentTask != null)
                {
                    _currentTask.RemoveFiels2Workpath();
                }
            }
        }

        /// <summary>
        /// Gathers the Results of every task with AllowExecute set, in list order, whether or not
        /// the task was marked; tasks whose Results is null add nothing.
        /// </summary>
        public List<CheckError> GetErrorResults()
        {
            List<CheckError> results = new List<CheckError>();
            foreach (CheckTask task in _tasks)
            {
                if (!task.AllowExecute)
                {
                    continue;
                }
                if (task.Results !=  null)
                    results.AddRange(task.Results);
            }
            return results;
        }

        #region 私有方法

        /// <summary>
        /// Uses the components of the span, not its totals. 3725 seconds gives 1小时2分5秒 and 0.35
        /// seconds gives 350毫秒; whole days are not shown because Hours ranges only from 0 to 23.
        /// </summary>
        private string GetTimeSpan(DateTime startTime, DateTime endTime)
        {
            TimeSpan span = endTime - startTime;
            string timeSpan = string.Empty;
            if (span.TotalSeconds >= 1)
            {
                timeSpan = string.Format("{0}小时{1}分{2}秒", span.Hours, span.Minutes, span.Seconds);
            }
            else
            {
                timeSpan = string.Format("{0}毫秒", span.Milliseconds);
            }
            return timeSpan;
        }
        /// <summary>
        /// Adds to the caller's counters rather than setting them. An item counts as a success only
        /// when it was executed without error, and as an error whenever IsExecuteError is set; an
        /// item that is neither is counted in neither.
        /// </summary>
        private void GetItemErrorSuccessCount(CheckTask task, ref int successCount, ref int errorCount)
        {
            try
            {
                if (task.TaskItems == null)
                    return;

                List<CheckItem> items = task.TaskItems;
                foreach (CheckItem item in items)
                {
                    if (item.Executed && !item.IsExecuteError)
                        successCount++;
                    if (item.IsExecuteError)
                        errorCount++;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        //提取任务名
        private string GetTaskName(string folderName)
        {
            try
            {
                // Takes the text after the last backslash; with no backslash LastIndexOf returns
                // -1 and the whole string is returned, and on failure a random file name is used
                // instead.
                int index = folderName.LastIndexOf("\\");
                string name = folderName.Substring(index + 1);
                return name;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return Path.GetRandomFileName();
            }
        }

        #endregion

        #region 可执行任务接口
        /// <summary>
        /// 开始检查
        /// </summary>
        public void Start()
        {
            // Clears a previous Stop so the new run is not cancelled at its first task.
            IsCancel = false;
            StartInput();
        }
        /// <summary>
        /// 暂停检查
        /// </summary>
        public void Pause()
        {
            // Blocks the calling thread, sleeping 100 ms at a time and pumping window messages so
            // the UI stays responsive, until Continue or Stop clears the flag; the scheme itself
            // is not told to pause here.
            IsPaused = true;
            while (IsPaused)
            {
                System.Threading.Thread.Sleep(100);
                Application.DoEvents();
            }
        }
        /// <summary>
        /// 继续检查
        /// </summary>
        public void Continue()
        {
            //开始任务
            if (IsPaused)
            {
                IsPaused = false;
            }
            // Continuing is forwarded to the running scheme even when this container was not the
            // one paused.
            if (executeControl != null)
            {
                executeControl.Continue();
            }
        }
        /// <summary>
        /// 停止检查
        /// </summary>
        public void Stop()
        {
            // Clears the pause flag too, so a Pause loop waiting on this thread ends, and forwards
            // Stop to the running scheme.
            IsCancel = true;
            IsPaused = false;
            if (executeControl != null)
            {
                executeControl.Stop();
            }
        }
        #endregion

        #region 事件接口
        #region 初始化事件接口


       

        #endregion

        #region 执行任务的事件接口

       

        #endregion

        #endregion

        #region 私有方法
        private void RefreshSubTaskScheme(CheckScheme pScheme)
        {
            // Each task gets the result of Clone rather than the same instance assigned to Scheme.
            foreach (CheckTask task in _tasks)
            {
                task.Scheme = pScheme.Clone();
            }
        }

        #endregion

        #region 执行任务
        public void InvokeTaskProgress(object sender, ProgressEventArgs args)
        {
            if (OnTaskProgress != null)
            {
                // The null check covers the case with no subscribers, when the event field is
                // null.
                OnTaskProgress(sender, args);
            }
        }

        //日志信息
        void InvokeTaskLogMessage(object sender, string log, bool isException)
        {
            // Log text is sent as it is and is not stored here; callers append it to
            // _currentTaskLog themselves where it belongs in the task log.
            LogEventEventArgs logs = new LogEventEventArgs(log, isException);
            if (OnTaskLogChanged != null)
            {
                OnTaskLogChanged(sender, logs);
            }
        }
        void InvokeTaskFinishedLogMessage(object sender, string message, CheckTask checkTask, bool isException)
        {
            TaskFininshedLogEventArgs logs = new TaskFininshedLogEventArgs(message, checkTask, isException);
            if (OnTaskFinishedLogChanged != null)
            {
                OnTaskFinishedLogChanged(sender, logs);
            }
        }

        //检查任务是否可以进行检查
        private bool CheckTaskCanStart()
        {
            // Fails before any event is hooked up when there is no current task or scheme;
            // StartInput then skips the task.
            if (_currentTask == null || _currentTask.Scheme == null)
            {
                InvokeTaskLogMessage(this, string.Format("打开检查{0}失败！", "任务"), true);
                return false;
            }

            // The task's initialization events are hooked up before Open so progress raised while
            // opening already reaches this container's listeners.
            _currentTask.OnInitLayerCountChange += new CheckTask.LayerProgressEventHandler(currentTask_OnInitLayerCountChange);
            _currentTask.OnInitLayerChange += new CheckTask.LayerProgressEventHandler(currentTask_OnInitLayerChange);
            _currentTask.OnInitProgressCountChange += new CheckTask.ProgressEventHandler(currentTask_OnInitProgressCountChange);
            _currentTask.OnInitProgressPositionChange += new CheckTask.ProgressEventHandler(currentTask_OnInitProgressPositionChange);
            if (!_currentTask.Open())
            {
                InvokeTaskLogMessage(this, "打开待检数据失败！", true);
                return false;
            }
            //订阅执行检查的事件
            _currentTask.Scheme.OnRuleProgress += new ExecuteProgressEventHandler(Scheme_OnRuleProgress);
            _currentTask.Scheme.OnItemProgress += new ExecuteProgressEventHandler(Scheme_OnItemProgress);
            _currentTask.Scheme.OnLogChanged += new ExecuteLogEventHandler(Scheme_OnLogChanged);

            ApplicationUtility.CurrentRuntime.CurrentTask = _currentTask;
            return true;
        }
        //结束任务检查
        private void EndTaskCheck()
        {
            // Must follow a successful CheckTaskCanStart for the same task; removing a new
            // delegate works because delegates built on the same target and method compare equal.
            _currentTask.Executed = true;

            _currentTask.OnInitLayerCountChange -= new CheckTask.LayerProgressEventHandler(currentTask_OnInitLayerCountChange);
            _currentTask.OnInitLayerChange -= new CheckTask.LayerProgressEventHandler(currentTask_OnInitLayerChange);
            _currentTask.OnInitProgressCountChange -= new CheckTask.ProgressEventHandler(currentTask_OnInitProgressCountChange);
            _currentTask.OnInitProgressPositionChange -= new CheckTask.ProgressEventHandler(currentTask_OnInitProgressPositionChange);

            _currentTask.Scheme.OnRuleProgress -= new ExecuteProgressEventHandler(Scheme_OnRuleProgress);
            _currentTask.Scheme.OnItemProgress -= new ExecuteProgressEventHandler(Scheme_OnItemProgress);
            _currentTask.Scheme.OnLogChanged -= new ExecuteLogEventHandler(Scheme_OnLogChanged);
            // Topology is cleared after the handlers are removed, as StartInput also does before a
            // task starts.
            _currentTask.ClearTopology();
        }

        //保存任务
        void SaveTask2File()
        {
            // Saves CurrentTask as a .cktsk file next to its task folder; failures are only
            // logged.
            string filePath = _currentTask.taskFolder + "\\" + _currentTask.Name + ".cktsk";
            try
            {
                SerializationUtility.SerializationBin(_currentTask, filePath);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(string.Format("检查完成，但保存{0}失败！原因：{1}", "任务", ex.Message));
            }
        }
        //保存任务
        public bool SaveTask2File(CheckTask task, ref string filePath)
        {
            try
            {
                // The path is set before serializing, so on failure the caller still receives the
                // path that was attempted along with false.
                filePath = task.GetTaskFolder() + "\\" + task.Name + ".cktsk";
                SerializationUtility.SerializationBin(task, filePath);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(string.Format("检查完成，但保存{0}失败！原因：{1}", "任务", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// 多进程保存任务
        /// </summary>
        /// <param name="task"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool SaveTask4Process(CheckTask task, ref string filePath)
        {
            try
            {
                // The folder is created when missing, and any earlier file of the same name is
                // deleted first, so two tasks with the same Name share one file and the later save
                // replaces the earlier.
                string tempFolderPath = SystemPathUtility.AppRootFolder + "\\MultiProcessInfo";
                if (!Directory.Exists(tempFolderPath))
                {
                    Directory.CreateDirectory(tempFolderPath);
                }
                filePath = tempFolderPath + "\\" + task.Name + ".cktsk";
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                SerializationUtility.SerializationBin(task, filePath);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(string.Format("检查完成，但保存{0}失败！原因：{1}", "任务", ex.Message));
                return false;
            }
        }

        //任务质检页面布局
        void currentTask_OnInitLayerChange(string message, int iValue)
        {
            // The four currentTask_ handlers re-raise the current task's initialization events
            // unchanged to this container's listeners.
            if (OnInitLayerChange != null)
            {
                OnInitLayerChange(message, iValue);
            }
        }
        void currentTask_OnInitLayerCountChange(string message, int iValue)
        {
            if (OnInitLayerCountChange != null)
            {
                OnInitLayerCountChange(message, iValue);
            }
        }
        void currentTask_OnInitProgressPositionChange(int iValue)
        {
            if (OnInitProgressPositionChange != null)
            {
                OnInitProgressPositionChange(iValue);
            }
        }
        void currentTask_OnInitProgressCountChange(int iValue)
        {
            if (OnInitProgressCountChange != null)
            {
                OnInitProgressCountChange(iValue);
            }
        }


        //任务质检页面对数据的检查进度
        void Scheme_OnItemProgress(object sender, ProgressEventArgs progressArgs)
        {
            // Forwards the scheme's progress with the scheme's own sender and arguments.
            if (OnItemProgress != null)
            {
                OnItemProgress(sender, progressArgs);
            }
        }
        void Scheme_OnRuleProgress(object sender, ProgressEventArgs progressArgs)
        {
            if (OnRuleProgress != null)
            {
                OnRuleProgress(sender, progressArgs);
            }
        }
        void Scheme_OnLogChanged(object sender, LogEventEventArgs args)
        {
            // Appends the message before forwarding it, so the finished-task log contains every
            // scheme message whether or not anyone listens.
            _currentTaskLog = _currentTaskLog + args.Message + "\n";
            if (OnLogChanged != null)
            {
                OnLogChanged(sender, args);
            }
        }


        #endregion

        #region 执行完一个检查对象后释放内存
        private void ReleaseWorkspace(GwDataObject curDataObject)
        {
            // Releases only the first data source that is set, checked in this order: DLG, DEM,
            // DOM, DRG, then metadata.
            if (curDataObject.DataSourceLink.DLGDataSource != null)
            {
                curDataObject.DataSourceLink.DLGDataSource.ReleaseWorkspace();
            }
            else if (curDataObject.DataSourceLink.DEMDataSource != null)
            {
                curDataObject.DataSourceLink.DEMDataSource.ReleaseWorkspace();
            }
            else if (curDataObject.DataSourceLink.DOMDataSource != null)
            {
                curDataObject.DataSourceLink.DOMDataSource.ReleaseWorkspace();
            }
            else if (curDataObject.DataSourceLink.DRGDataSource != null)
            {
                curDataObject.DataSourceLink.DRGDataSource.ReleaseWorkspace();
            }
            else if (curDataObject.DataSourceLink.MetaDataSource != null)
            {
                curDataObject.DataSourceLink.MetaDataSource.ReleaseWorkspace();
            }
        }
        #endregion
        /// <summary>
        /// 向子进程发送退出消息
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="message"></param>
        public void SendMessage(int processId, string message)
        {
            //关闭进程
            executeControl.SendMessage(processId, message);
        }
        /// <summary>
        /// 例外处理
        /// </summary>
        /// <param name="errorPath"></param>
        /// <returns></returns>
        private bool Exception(string errorPath)
        {
            // Reads the exception rules, loads the relation table and, for each rule, marks the
            // errors of that check item whose EXTENTKEY is one of the matching object codes.
            // Returns false when the table is missing or something throws, and true otherwise.
            try
            {
                //例外配置计算得到RuleExceptionInfo
                List<RuleExceptionInfo> lstExceptionInfo = GetExceptionInfo();

                //例外关系表库表
                DataTable dt = GetRelation();

                if (dt == null)
                {
                    return false;
                }

                string lsRelName = string.Empty;
                DataRow[] rows = null;

                string objCodes = string.Empty;
                for (int i = 0; i < lstExceptionInfo.Count; i++)
                {
                    objCodes = string.Empty;

                    // Matches rows of the rule's layer whose RelType equals the rule's relation or
                    // is empty or null; both values are escaped because the filter uses
                    // DataTable.Select expression syntax with quoted strings.
                    lsRelName = string.Format("Dataset = '{0}' AND (RelType = '{1}' OR RelType = '' OR RelType IS NULL)", EscapeSqlValue(lstExceptionInfo[i].LayerName), EscapeSqlValue(lstExceptionInfo[i].Relation));
                    rows = dt.Select(lsRelName);
                    if (rows != null)
                    {
                        foreach (DataRow dr in rows)
                        {
                            // Builds a quoted, comma-separated list. Codes A1 and B'2 give
                            // 'A1','B''2', after the trailing comma is cut off below.
                            objCodes = objCodes + "'" + EscapeSqlValue(dr["OBJCODE"].ToString()) + "'" + ',';
                        }

                        if (!string.IsNullOrEmpty(objCodes))
                        {
                            objCodes = objCodes.Substring(0, objCodes.Length - 1);
                        }

                        //更新ErrorInfo的ISException
                        UpdateExceptionInfo(lstExceptionInfo[i].CheckItemName, objCodes, errorPath);
                    }
                }


            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }

            return true;
        }

        //转义查询字符串中的单引号
        private static string EscapeSqlValue(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted literal, for example
            // O'Neil becomes O''Neil; null is returned as null.
            if (value == null)
            {
                return value;
            }
            return value.Replace("'", "''");
        }

        //更新错误的Exception为true
        private bool UpdateExceptionInfo(string checkItemName, string code, string errorPath)
        {
            try
            {
                // The code list is inserted as it is because Exception has already quoted and
                // escaped each code.
                string sqlInfo = string.Format("UPDATE ERRORINFO SET ISEXCEPTION = 1 WHERE CHECKITEMCATEGORY = '{0}' AND (EXTENTKEY IN ({1}))", EscapeSqlValue(checkItemName), code);

                // The database helper is opened from errorPath only when no global helper exists
                // yet.
                if (ApplicationUtility.GlobalDBHelper == null)
                {
                    CommonUtil.InitDB(errorPath);
                }

                ApplicationUtility.GlobalDBHelper.DoSQL(sqlInfo);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }

            return true;
        }

        //获取ExceptRelation中的关系表关系
        private DataTable GetRelation()
        {
            DataTable dt = null;
            try
            {

                // Relations.mdb is looked for only in the folder holding the current check
                // object's DLG data file, without searching subfolders.
                string strFolder = Path.GetDirectoryName(ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.DataFileName);

                DirectoryInfo dirInfo = new DirectoryInfo(strFolder);

                FileInfo[] fileInfo = dirInfo.GetFiles("Relations.mdb", SearchOption.TopDirectoryOnly);
                if (fileInfo.Length == 0)
                {
                    return dt;
                }

                IWorkspace pWorkSpace = DataTransferManger.OpenPersonalGDBWorkSpace(fileInfo[0].FullName);
                if (pWorkSpace == null)
                {
                    return dt;
                }

                string tableName = "ExceptRelation";

                // The helper's workspace is set globally, and the finally block closes it on every
                // path, including the early returns.
                DBWorkspaceHelper.WorkSpace = pWorkSpace;
                string query = string.Format("SELECT * FROM {0}", tableName);
                dt = DBWorkspaceHelper.ExcuteQurey(query);

                if (dt == null)
                {
                    return dt;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                DBWorkspaceHelper.CloseDatabasae();
            }

            return dt;
        }

        private List<RuleExceptionInfo> GetExceptionInfo()
        {
            // The ini file is read as GB2312 from the profile folder under the template folder.
            string exceptonFile = SystemPathUtility.TemplateFolder + "\\" + "profile" + "\\检查结果例外配置文件.ini";

            StreamReader myreader = null;

            List<RuleExceptionInfo> lstExceptionInfo = null;
            try
            {
                using (myreader = new StreamReader(exceptonFile, Encoding.GetEncoding("GB2312")))
                {
                    string readLine = string.Empty;
                    string[] splits = null;

                    lstExceptionInfo = new List<RuleExceptionInfo>();
                    RuleExceptionInfo exceptonInfo = null;

                    while ((readLine = myreader.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(readLine))
                        {
                            // Splits on both the ASCII comma and the full-width comma. A line
                            // "ItemX，RoadLayer,touch" gives CheckItemName ItemX, LayerName
                            // RoadLayer and Relation touch; lines with fewer than three fields are
                            // skipped and any extra fields are ignored.
                            splits = readLine.Split(new Char[] { ',', '，' });

                            if (splits != null && splits.Length >= 3)
                            {
                                exceptonInfo = new RuleExceptionInfo();
                                exceptonInfo.CheckItemName = splits[0];
                                exceptonInfo.LayerName = splits[1];
                                exceptonInfo.Relation = splits[2];
                                lstExceptionInfo.Add(exceptonInfo);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                myreader.Close();
                myreader.Dispose();
            }

            // Rules are returned in file order.
            return lstExceptionInfo;
        }
    }
        #endregion
}
