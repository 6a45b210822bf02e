/*
 * Hosts a run of the automatic check for a CheckTaskContainer. InitTaskContainer lists the tasks.
 * Start copies the check marks back onto the tasks, subscribes to the container's progress and log
 * events, and calls container.Start. It then advances and saves the state of each marked task that
 * was auto-checked. The progress handlers update two progress bars and call Application.DoEvents,
 * so clicks on pause and stop can be handled during the run. Each finished task's log text is
 * written to 检查日志.log in its folder. The handlers are removed in finally, and ReturnCheckResult
 * fires after the run even when the run failed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerUI.Private.TaskMgr;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI.Runtime
{
    /// <summary>
    /// 自动检查: runs the automatic check of the container's marked tasks in this process
    /// (CheckTaskContainer.Start), showing task and item progress and the check log; pause,
    /// continue and stop reach the container. When the run ends each checked task's state moves
    /// on and is saved, its log is written to 检查日志.log in its folder, and ReturnCheckResult
    /// is raised.
    /// </summary>
    public class UCBatchExcuteRuntime : UserControl
    {
        /// <summary>
        /// Event signatures for the host: a close notification, the end of a run with its
        /// container, a worker-process message, and a plain close request.
        /// </summary>
        public delegate void NotifyClosedEventHandler(UCAutoCheckEventArgs eventArgs);
        public delegate void CheckResultEventHandler(object sender, CheckTaskContainer curTaskContainer);
        public delegate void OnFunctionExcute(object msg);
        public delegate void CloseUCAutoCheckEventHandler();

        public event NotifyClosedEventHandler onNotifyClosed;
        public event CheckResultEventHandler ReturnCheckResult;
        public event OnFunctionExcute OnFunctionExcuteEvent;
        public event CloseUCAutoCheckEventHandler onCloseUCAutoCheck;

        /// <summary>
        /// One entry per task of the container; its check state becomes the task's Marked flag when
        /// Start runs.
        /// </summary>
        private readonly CheckedListBox _tasks = new CheckedListBox { Dock = DockStyle.Top, Height = 110, CheckOnClick = true };
        private readonly ProgressBar _taskProgress = new ProgressBar { Dock = DockStyle.Top, Height = 18 };
        private readonly Label _itemLabel = new Label { Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ProgressBar _itemProgress = new ProgressBar { Dock = DockStyle.Top, Height = 14 };
        private readonly RichTextBox _log = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true };
        private readonly Button _btnStart = new Button { Text = "开始检查", AutoSize = true };
        private readonly Button _btnPause = new Button { Text = "暂停", AutoSize = true, Enabled = false };
        private readonly Button _btnStop = new Button { Text = "停止", AutoSize = true, Enabled = false };
        private readonly Button _btnClose = new Button { Text = "关闭", AutoSize = true };
        /// <summary>
        /// Set by the last pause/continue click; it decides whether the pause button pauses or
        /// continues next, and the stop button clears it.
        /// </summary>
        private bool _paused;

        public UCBatchExcuteRuntime()
        {
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.AddRange(new Control[] { _btnClose, _btnStop, _btnPause, _btnStart });
            Controls.Add(_log);
            Controls.Add(_itemProgress);
            Controls.Add(_itemLabel);
            Controls.Add(_taskProgress);
            Controls.Add(_tasks);
            Controls.Add(bar);
            _btnStart.Click += (s, e) => Start();
            _btnPause.Click += (s, e) => PauseOrContinue();
            // Clearing the paused flag on stop means the next click on the pause button pauses
            // rather than continues.
            _btnStop.Click += (s, e) => { TaskContainer?.Stop(); _paused = false; };
            _btnClose.Click += (s, e) => CloseRuntime();
        }

        public CheckTaskContainer TaskContainer { get; set; }
        public bool IsRunning { get; private set; }
        /// <summary>
        /// Plain text of the check log, without the red colouring of exception lines.
        /// </summary>
        public string LogText => _log.Text;

        /// <summary>Lists the container's tasks (checked when marked); false when it has none.</summary>
        public bool InitTaskContainer()
        {
            _tasks.Items.Clear();
            _log.Clear();
            // Returns false, with the list and log cleared, when there is no container or it has
            // no task.
            if (TaskContainer == null || TaskContainer.Tasks == null || TaskContainer.Tasks.Count == 0) return false;
            // A lone task starts checked even when not marked; with two or more tasks, only the
            // marked ones start checked.
            foreach (CheckTask task in TaskContainer.Tasks)
                _tasks.Items.Add(task, task.Marked || TaskContainer.Tasks.Count == 1);
            return true;
        }

        /// <summary>Runs the check of the checked tasks; returns when it has ended.</summary>
        public void Start()
        {
            // Ignored without a container or while a run is in progress; Start is public, so the
            // disabled start button alone does not prevent a second call.
            if (TaskContainer == null || IsRunning) return;
            // The list's items are the container's task objects, so writing the check boxes into
            // Marked hands the user's choice to the container.
            for (int i = 0; i < _tasks.Items.Count; i++) ((CheckTask)_tasks.Items[i]).Marked = _tasks.GetItemChecked(i);
            CheckTaskContainer container = TaskContainer;
            container.OnTaskProgress += Container_OnTaskProgress;
            container.OnItemProgress += Container_OnItemProgress;
            container.OnTaskLogChanged += Container_OnLog;
            // Task and container log messages share one handler and land in the same log box.
            container.OnLogChanged += Container_OnLog;
            container.OnTaskFinishedLogChanged += Container_OnTaskFinished;
            IsRunning = true;
            SetRunning(true);
            try
            {
                // Only the first marked task has its error database prepared here; later tasks are
                // prepared in the task-progress handler as the runtime's current task changes.
                foreach (CheckTask task in container.Tasks)
                    if (task.Marked) { EnsureTaskDB(task); break; }
                // The code below reads HasAutoChecked and TaskState, so it relies on the run
                // having ended when this call returns.
                container.Start();
                var oper = new FileCheckTaskOper(string.Empty);
                foreach (CheckTask task in container.Tasks)
                {
                    // Unmarked tasks, and tasks the run did not auto-check, keep their state and
                    // are not saved.
                    if (!task.Marked || !task.HasAutoChecked) continue;
                    // The state moves one step: Created becomes AutoCheck and Interop becomes
                    // Finished; any other state is saved unchanged.
                    if (task.TaskState == EnumCheckTaskState.Created) task.TaskState = EnumCheckTaskState.AutoCheck;
                    else if (task.TaskState == EnumCheckTaskState.Interop) task.TaskState = EnumCheckTaskState.Finished;
                    // A failed save is logged and does not stop the remaining tasks from being
                    // saved.
                    try { oper.SaveTask(task); } catch (Exception ex) { LogHelper.Error.Append(ex); }
                }
            }
            catch (Exception ex)
            {
                // A failure of the run is logged and also shown in red in the check log.
                LogHelper.Error.Append(ex);
                AppendLog(ex.Message, true);
            }
            finally
            {
                // Removing the handlers here means a later Start, which adds them again, does not
                // leave them attached twice.
                container.OnTaskProgress -= Container_OnTaskProgress;
                container.OnItemProgress -= Container_OnItemProgress;
                container.OnTaskLogChanged -= Container_OnLog;
                container.OnLogChanged -= Container_OnLog;
                container.OnTaskFinishedLogChanged -= Container_OnTaskFinished;
                IsRunning = false;
                SetRunning(false);
            }
            // Raised after the buttons are restored, whether or not the run failed; an exception
            // from a handler is logged instead of escaping the click.
            try { ReturnCheckResult?.Invoke(this, container); }
            catch (Exception ex) { LogHelper.Error.Append(ex); }
        }

        /// <summary>Points the error database at the task's error.mdb (opening the task when needed).</summary>
        private static void EnsureTaskDB(CheckTask task)
        {
            string folder = task.GetTaskFolder();
            string db = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, "error.mdb");
            // The task is opened when it has no folder, when there is no global database helper,
            // when the helper points at another path, or when the task's error.mdb is missing. For
            // example, a helper on A\error.mdb and a task in folder B leads to task.Open; a helper
            // already on B\error.mdb does not.
            if (db == null || ApplicationUtility.GlobalDBHelper == null || ApplicationUtility.GlobalDBHelper.DBPath != db || !File.Exists(db))
                task.Open();
        }

        private void SetRunning(bool running)
        {
            _btnStart.Enabled = !running;
            // Pause and stop can only be used during a run; the pause button's text is reset to 暂停
            // both at the start and at the end.
            _btnPause.Enabled = _btnStop.Enabled = running;
            _btnPause.Text = "暂停";
            // The task list is locked during a run, so the check marks cannot change after they
            // were copied into Marked.
            _tasks.Enabled = !running;
        }

        private void PauseOrContinue()
        {
            if (TaskContainer == null) return;
            // Toggles between pausing and continuing the container, and shows on the button the
            // action the next click will do.
            if (_paused)
            {
                _paused = false;
                _btnPause.Text = "暂停";
                TaskContainer.Continue();
            }
            else
            {
                _paused = true;
                _btnPause.Text = "继续";
                TaskContainer.Pause();
            }
        }

        private void Container_OnTaskProgress(object sender, ProgressEventArgs e)
        {
            // Maximum is at least 1 and Value is clamped into 0..Maximum, because ProgressBar
            // rejects values outside its range; for example, Count 0 and CurrentValue 3 give
            // Maximum 1 and Value 1.
            _taskProgress.Maximum = Math.Max(1, e.Count);
            _taskProgress.Value = Math.Min(_taskProgress.Maximum, Math.Max(0, e.CurrentValue));
            if (!string.IsNullOrEmpty(e.Message)) AppendLog(e.Message, false);
            CheckTask task = ApplicationUtility.CurrentRuntime?.CurrentTask;
            // While the run is not finished, the runtime's current task, if marked, has its error
            // database pointed at its own error.mdb as the run moves from task to task.
            if (!e.Finish && task != null && task.Marked) EnsureTaskDB(task);
            // Lets the form repaint and handle button clicks between progress events.
            Application.DoEvents();
        }

        private void Container_OnItemProgress(object sender, ProgressEventArgs e)
        {
            // Same clamping as for task progress; the label shows the current item's message.
            _itemProgress.Maximum = Math.Max(1, e.Count);
            _itemProgress.Value = Math.Min(_itemProgress.Maximum, Math.Max(0, e.CurrentValue));
            _itemLabel.Text = e.Message;
            Application.DoEvents();
        }

        private void Container_OnLog(object sender, LogEventEventArgs e)
        {
            AppendLog(e.Message, e.IsException);
        }

        /// <summary>A task's whole log is kept in its folder as 检查日志.log.</summary>
        private void Container_OnTaskFinished(object sender, TaskFininshedLogEventArgs e)
        {
            try
            {
                // A missing task or folder skips the write; the file is overwritten with the
                // event's message each time that task finishes.
                string folder = e.Task?.GetTaskFolder();
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                    File.WriteAllText(Path.Combine(folder, "检查日志.log"), e.Message ?? string.Empty, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        private void AppendLog(string message, bool isException)
        {
            // Moving the selection to the end first makes the colour apply to the text appended
            // next.
            _log.SelectionStart = _log.TextLength;
            _log.SelectionColor = isException ? Color.Red : SystemColors.WindowText;
            _log.AppendText(message + Environment.NewLine);
            _log.ScrollToCaret();
        }

        /// <summary>A message of a worker process for the container (e.g. "IMP;..." to end it).</summary>
        public void SendMessage(int processId, string message)
        {
            // Failures of the container are logged rather than thrown back to the caller.
            try { TaskContainer?.SendMessage(processId, message); }
            catch (Exception ex) { LogHelper.Error.Append(ex); }
        }

        /// <summary>A message from a worker process: logged and passed on.</summary>
        public void RecieveMessage(int processId, string message)
        {
            // Each worker message is shown with its process id in front, e.g. "[1234] text", and
            // the bare message is passed to OnFunctionExcuteEvent.
            AppendLog(string.Format("[{0}] {1}", processId, message), false);
            OnFunctionExcuteEvent?.Invoke(message);
        }

        private void CloseRuntime()
        {
            // Closing during a run stops the container first. Both close events are raised, and
            // the form is closed only when it was shown modally.
            if (IsRunning) TaskContainer?.Stop();
            onNotifyClosed?.Invoke(new UCAutoCheckEventArgs { IsClosed = true });
            onCloseUCAutoCheck?.Invoke();
            Form form = FindForm();
            if (form != null && form.Modal) form.Close();
        }
    }
}
