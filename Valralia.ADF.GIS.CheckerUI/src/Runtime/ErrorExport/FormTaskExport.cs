/*
 * Lets the user pick check tasks, output kinds and a folder, then exports the results and logs
 * each step in the dialog's log box. Export maps every checked output name back to its ITEM_
 * constant and hands it to ExportItem. The three summary reports each write one document covering
 * all checked tasks. The other outputs go into a subfolder per task, inside a TaskErrorDbScope
 * held for that task. A failing output is logged and the next one still runs. IsShowSaveAs must be
 * set before InitObjects, which fills both lists and the default folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Point = System.Drawing.Point;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerUI.Runtime.ErrorExport
{
    /// <summary>
    /// 成果输出：选择任务、输出内容与输出目录，导出错误统计报告、错误图形、按图层的错误要素和
    /// 汇总报告（ExportAreaReport、ExportAreaReportEx、ExportProvinceReport）。导出后窗体保持打开，
    /// “关闭”以 Cancel 返回。
    /// </summary>
    public class FormTaskExport : XtraForm
    {
        /// <summary>
        /// Each constant is the position of its name in ItemNames. Export recovers the constant
        /// from the checked name with Array.IndexOf, so the two must stay in step.
        /// </summary>
        private const int ITEM_WORDSTAT = 0, ITEM_ERRORSHAPE = 1, ITEM_LAYERERRORS = 2, ITEM_AREAREPORT = 3,
            ITEM_AREAREPORTEX = 4, ITEM_PROVINCEREPORT = 5, ITEM_SAVEAS = 6;
        /// <summary>
        /// These strings are both the list captions and the keys that Export and SetItemChecked
        /// look items up by.
        /// </summary>
        private static readonly string[] ItemNames =
        {
            "错误统计报告（Word）", "错误图形（Shape）", "错误要素按图层（个人数据库）", "基本农田划出地块耕地情况汇总",
            "基本农田划定统计表", "全省质检结果汇总", "任务另存"
        };

        private readonly CheckedListBox _lstTasks = new CheckedListBox();
        private readonly CheckedListBox _lstItems = new CheckedListBox();
        private readonly TextBox _txtFolder = new TextBox();
        private readonly TextBox _txtLog = new TextBox();
        /// <summary>
        /// Set by InitObjects and read by LstTasks_ItemCheck to allow only one checked task.
        /// </summary>
        private bool _isSingleSelect;

        public FormTaskExport()
        {
            Text = "成果输出";
            ClientSize = new Size(620, 480);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;

            GroupBox grpTasks = new GroupBox { Text = "检查任务", Location = new Point(8, 8), Size = new Size(296, 220) };
            _lstTasks.Dock = DockStyle.Fill;
            _lstTasks.CheckOnClick = true;
            // Checking a task runs the single-selection rule before the new state is applied.
            _lstTasks.ItemCheck += LstTasks_ItemCheck;
            grpTasks.Controls.Add(_lstTasks);
            GroupBox grpItems = new GroupBox { Text = "输出内容", Location = new Point(314, 8), Size = new Size(298, 220) };
            _lstItems.Dock = DockStyle.Fill;
            _lstItems.CheckOnClick = true;
            grpItems.Controls.Add(_lstItems);

            Label lblFolder = new Label { Text = "输出目录：", AutoSize = true, Location = new Point(8, 242) };
            _txtFolder.Location = new Point(80, 238);
            _txtFolder.Width = 440;
            Button btnBrowse = new Button { Text = "浏览...", Location = new Point(528, 236), Width = 84 };
            // The browser opens at the folder currently typed and only replaces it when confirmed
            // with OK.
            btnBrowse.Click += (s, e) =>
            {
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                {
                    dlg.SelectedPath = _txtFolder.Text;
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        _txtFolder.Text = dlg.SelectedPath;
                    }
                }
            };

            _txtLog.Location = new Point(8, 270);
            _txtLog.Size = new Size(604, 164);
            _txtLog.Multiline = true;
            _txtLog.ReadOnly = true;
            _txtLog.ScrollBars = ScrollBars.Vertical;

            Button btnExport = new Button { Text = "导出", Location = new Point(436, 444), Width = 84 };
            btnExport.Click += (s, e) => Export();
            // Only the close button carries a DialogResult, so a modal dialog stays open after 导出
            // and closes with Cancel.
            Button btnClose = new Button { Text = "关闭", Location = new Point(528, 444), Width = 84, DialogResult = DialogResult.Cancel };
            CancelButton = btnClose;

            Controls.AddRange(new Control[] { grpTasks, grpItems, lblFolder, _txtFolder, btnBrowse, _txtLog, btnExport, btnClose });
        }

        /// <summary>是否提供“任务另存”（把任务文件夹复制到输出目录）。在 InitObjects 之前设置。</summary>
        public bool IsShowSaveAs { get; set; }

        /// <summary>输出目录，默认为第一个任务文件夹下的“成果输出”。</summary>
        public string OutputFolder
        {
            get { return _txtFolder.Text.Trim(); }
            set { _txtFolder.Text = value; }
        }

        /// <summary>The export log shown in the dialog.</summary>
        public string LogText
        {
            get { return _txtLog.Text; }
        }

        /// <summary>
        /// 列出任务（全部勾选；isSingleSelect 为 true 时只勾选并只允许勾选一个）和输出内容。
        /// </summary>
        public void InitObjects(List<CheckTask> tasks, bool isSingleSelect)
        {
            _isSingleSelect = isSingleSelect;
            _lstTasks.Items.Clear();
            if (tasks != null)
            {
                foreach (CheckTask task in tasks)
                {
                    // In single-select mode the list is empty only when the first task is added,
                    // so only that task starts checked. Otherwise every task starts checked.
                    _lstTasks.Items.Add(task, !isSingleSelect || _lstTasks.Items.Count == 0);
                }
            }
            _lstItems.Items.Clear();
            for (int i = 0; i < ItemNames.Length; i++)
            {
                // The save-as output is left out unless IsShowSaveAs is already true. Setting the
                // property later does not add it.
                if (i == ITEM_SAVEAS && !IsShowSaveAs)
                {
                    continue;
                }
                // Only the Word statistics and the error shapes start checked.
                _lstItems.Items.Add(ItemNames[i], i == ITEM_WORDSTAT || i == ITEM_ERRORSHAPE);
            }
            CheckTask first = tasks != null && tasks.Count > 0 ? tasks[0] : null;
            if (first != null)
            {
                string folder = first.GetTaskFolder();
                // The default falls back from the task folder to WorkPath, then to an empty
                // string. For example, with no folder and a null WorkPath the result is the
                // relative path 成果输出.
                OutputFolder = Path.Combine(string.IsNullOrEmpty(folder) ? first.WorkPath ?? string.Empty : folder, "成果输出");
            }
        }

        /// <summary>Checks (or unchecks) an output by its name as listed.</summary>
        public void SetItemChecked(string itemName, bool isChecked)
        {
            // A name that is not listed, such as the hidden save-as item, gives -1 and is ignored.
            int index = _lstItems.Items.IndexOf(itemName);
            if (index >= 0)
            {
                _lstItems.SetItemChecked(index, isChecked);
            }
        }

        /// <summary>按勾选的任务和内容导出到输出目录，逐项写日志。</summary>
        public void Export()
        {
            List<CheckTask> tasks = new List<CheckTask>();
            foreach (object obj in _lstTasks.CheckedItems)
            {
                tasks.Add((CheckTask)obj);
            }
            // Export refuses to run with no task or no output checked, and only logs the reason.
            if (tasks.Count == 0 || _lstItems.CheckedItems.Count == 0)
            {
                Log("请勾选任务和输出内容。");
                return;
            }
            string folder = OutputFolder;
            if (string.IsNullOrEmpty(folder))
            {
                Log("请选择输出目录。");
                return;
            }
            Cursor = Cursors.WaitCursor;
            try
            {
                // The output folder and any missing parents are created before any output is
                // written. A failure here is not caught per item: it propagates after the cursor
                // is reset.
                Directory.CreateDirectory(folder);
                foreach (object obj in _lstItems.CheckedItems)
                {
                    // Only names from ItemNames are ever in the list, so the index found is one of
                    // the ITEM_ constants.
                    int item = Array.IndexOf(ItemNames, (string)obj);
                    // Each output has its own try block so one failure is logged and the remaining
                    // outputs still run.
                    try
                    {
                        ExportItem(item, tasks, folder);
                    }
                    catch (Exception ex)
                    {
                        Log(ItemNames[item] + " 导出失败：" + ex.Message);
                        Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                    }
                }
                // This is logged even when some outputs failed; their failures appear in the
                // earlier lines.
                Log("导出完成：" + folder);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The three summary reports take all tasks at once and return. Every other item falls
        /// through to the loop that handles the tasks one by one.
        /// </summary>
        private void ExportItem(int item, List<CheckTask> tasks, string folder)
        {
            switch (item)
            {
                case ITEM_AREAREPORT:
                    // Only this report first makes sure every task has its area counts.
                    CountAreas(tasks);
                    ExportAreaReport area = new ExportAreaReport();
                    area.CheckTaskList = tasks;
                    area.FullName = Path.Combine(folder, "基本农田划出地块耕地情况汇总.doc");
                    area.CreatReoprt();
                    // LogFile checks that the file exists, so a report that wrote nothing is
                    // logged as 未生成.
                    LogFile(area.FullName);
                    return;
                case ITEM_AREAREPORTEX:
                    ExportAreaReportEx areaEx = new ExportAreaReportEx();
                    areaEx.CheckTaskList = tasks;
                    areaEx.FullName = Path.Combine(folder, "基本农田划定统计表.doc");
                    areaEx.CreatReoprt();
                    LogFile(areaEx.FullName);
                    return;
                case ITEM_PROVINCEREPORT:
                    ExportProvinceReport province = new ExportProvinceReport();
                    province.CheckTaskList = tasks;
                    province.FullName = Path.Combine(folder, "全省质检结果汇总.doc");
                    province.CreatReoprt();
                    LogFile(province.FullName);
                    return;
            }
            foreach (CheckTask task in tasks)
            {
                // Each task gets a subfolder named after the task, so two tasks with the same name
                // share one folder.
                string taskFolder = Path.Combine(folder, task.Name);
                Directory.CreateDirectory(taskFolder);
                // The scope is held for the task while its output runs and is disposed before the
                // next task.
                using (new TaskErrorDbScope(task))
                {
                    switch (item)
                    {
                        case ITEM_WORDSTAT:
                            CheckErrorStatistic statistic = new CheckErrorStatistic();
                            statistic.TableName = "ERRORINFO";
                            statistic.TaskVersion = 1;
                            statistic.ExportWordStatisticTable(taskFolder, task);
                            // The log expects the statistics file to be named DLG_ plus the task
                            // name plus .doc. Any other name is logged as not generated.
                            LogFile(Path.Combine(taskFolder, "DLG_" + task.Name + ".doc"));
                            break;
                        case ITEM_ERRORSHAPE:
                            ExportErrorShape(task, taskFolder);
                            break;
                        case ITEM_LAYERERRORS:
                            ExportLayerErrors(task, taskFolder);
                            break;
                        case ITEM_SAVEAS:
                            string source = task.GetTaskFolder();
                            if (!string.IsNullOrEmpty(source) && Directory.Exists(source))
                            {
                                // TrimEnd keeps a trailing separator from making GetFileName
                                // empty. A source ending in \A\ is copied to taskFolder\A.
                                CopyFolder(source, Path.Combine(taskFolder, Path.GetFileName(source.TrimEnd('\\', '/'))));
                                // When the task folder is empty or missing, nothing is copied and
                                // nothing is logged.
                                Log(task.Name + "：任务已另存到 " + taskFolder);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 汇总报告读各任务错误库的 GDAreaCount：尚未统计的任务先统计（AreaCount 统计当前任务，
        /// 逐个任务切换后还原）。
        /// </summary>
        private static void CountAreas(List<CheckTask> tasks)
        {
            // AreaCount works on the runtime's current task, so each task is made current in turn.
            // The original task is put back in the finally block even if counting throws.
            CheckTask current = ApplicationUtility.CurrentRuntime.CurrentTask;
            try
            {
                foreach (CheckTask task in tasks)
                {
                    ApplicationUtility.CurrentRuntime.CurrentTask = task;
                    // Counting only runs for tasks that CheckIsCount reports as not yet counted.
                    if (!CheckerCore.Utility.AreaCount.CheckIsCount())
                    {
                        CheckerCore.Utility.AreaCount.ExecAreaCount();
                    }
                }
            }
            finally
            {
                ApplicationUtility.CurrentRuntime.CurrentTask = current;
            }
        }

        /// <summary>错误的定位图形写成 点/线/面 三个 Shape 文件（GenerateShapeFile）。</summary>
        private void ExportErrorShape(CheckTask task, string taskFolder)
        {
            // The errors come from CheckError.SelectAll inside the task's scope set up by
            // ExportItem.
            List<ICheckError> errors = new List<ICheckError>(CheckError.SelectAll());
            IWorkspace workspace = GetDlgWorkspace(task);
            ISpatialReference sr = null;
            if (workspace != null)
            {
                // The first feature class in the task's DLG workspace that has a spatial reference
                // supplies it for the shapes.
                foreach (IFeatureClass fc in CommonUtil.GetAllFeatureClassInWorkspace(workspace))
                {
                    sr = ((IGeoDataset)fc).SpatialReference;
                    if (sr != null) break;
                }
            }
            if (sr == null)
            {
                // When there is no workspace or no class has a reference, an unknown coordinate
                // system is used.
                sr = new UnknownCoordinateSystemClass();
            }
            GenerateSpaceData generator = new GenerateShapeFile(Path.Combine(taskFolder, "错误图形.shp"), errors, sr, esriGeometryType.esriGeometryPoint);
            int code = generator.CreateSpaceData();
            // CreateSpaceData returns 0 on success. Any other code is logged as a failure along
            // with the code.
            Log(string.Format("{0}：错误图形 {1} 个错误，{2}", task.Name, errors.Count, code == 0 ? "已写入 " + taskFolder : "写入失败（" + code + "）"));
        }

        /// <summary>按图层把出错要素从任务数据复制到个人数据库（ErrorShapeExport）。</summary>
        private void ExportLayerErrors(CheckTask task, string taskFolder)
        {
            // Every row of the error table is read, and each becomes one row of the table built
            // below.
            DataTable errors = ApplicationUtility.GlobalDBHelper.DoQueryEx("select * from " + CheckErrorDAL.TABLE_NAME);
            // These columns are the input that ErrorShapeExport.Export is given.
            DataTable table = new DataTable();
            table.Columns.Add("F_ID", typeof(int));
            table.Columns.Add("ErrorOID", typeof(int));
            table.Columns.Add("ErrorOldOID", typeof(int));
            table.Columns.Add("IsConfimed", typeof(int));
            table.Columns.Add("TopoLayerName", typeof(string));
            table.Columns.Add("LayerName", typeof(string));
            table.Columns.Add("TaskDataFile", typeof(string));
            table.Columns.Add("Rule", typeof(string));
            table.Columns.Add("ErrorDes", typeof(string));
            table.Columns.Add("ErrorLevel", typeof(string));
            table.Columns.Add("Extended", typeof(object));
            if (errors != null)
            {
                foreach (DataRow row in errors.Rows)
                {
                    // ERRORID fills both F_ID and ErrorOID, with null read as 0. A null
                    // ERROROLDOID becomes -1. IsConfimed is 1 when ISEXCEPTION is 0 or null and 0
                    // otherwise, so ISEXCEPTION 1 gives 0. LAYERNAME fills both layer columns.
                    int id = ToInt(row["ERRORID"], 0);
                    table.Rows.Add(id, id, ToInt(row["ERROROLDOID"], -1), ToInt(row["ISEXCEPTION"], 0) == 0 ? 1 : 0,
                        Convert.ToString(row["LAYERNAME"]), Convert.ToString(row["LAYERNAME"]), Convert.ToString(row["TASKDATAFILE"]),
                        Convert.ToString(row["RULE"]), Convert.ToString(row["ERRORDESCRIPTION"]), Convert.ToString(row["ERRORLEVEL"]), DBNull.Value);
                }
            }
            ErrorShapeExport export = new ErrorShapeExport();
            // ErrorShapeExport's own messages are written into the same dialog log.
            export.OnLogChange += Log;
            // The workspace may be null when the task has no DLG source.
            bool ok = export.Export(table, ErrorShapeExport.enumExportDataType.enumExportDataTypePersonalGDB, GetDlgWorkspace(task), taskFolder, task.Name);
            // A false result is logged as nothing to export.
            Log(string.Format("{0}：错误要素按图层 {1} 条，{2}", task.Name, table.Rows.Count, ok ? "已写入 " + taskFolder : "没有可导出的错误或数据"));
        }

        /// <summary>
        /// The DLG workspace of the first vector data object is preferred. Otherwise the task's own
        /// DataSource is used, and null is returned when neither has a DLG source.
        /// </summary>
        private static IWorkspace GetDlgWorkspace(CheckTask task)
        {
            if (task.DataObjectLst != null)
            {
                GwDataObject dataObject = task.DataObjectLst.Find(o => o.CheckObjectType == EnumCheckObjectType.VectorType);
                if (dataObject != null && dataObject.DataSourceLink != null && dataObject.DataSourceLink.DLGDataSource != null)
                {
                    return dataObject.DataSourceLink.DLGDataSource.Workspace;
                }
            }
            return task.DataSource != null && task.DataSource.DLGDataSource != null ? task.DataSource.DLGDataSource.Workspace : null;
        }

        /// <summary>
        /// null and DBNull both give the supplied default. Other values go through Convert.ToInt32,
        /// which throws on text that is not a number.
        /// </summary>
        private static int ToInt(object value, int empty)
        {
            return value == null || value == DBNull.Value ? empty : Convert.ToInt32(value);
        }

        /// <summary>
        /// The copy recurses depth-first and overwrites files that already exist. Each target
        /// directory is created first, so empty subfolders are copied too.
        /// </summary>
        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(source))
            {
                CopyFolder(dir, Path.Combine(target, Path.GetFileName(dir)));
            }
        }

        /// <summary>
        /// ItemCheck fires before the new state applies. Unchecking the others calls
        /// SetItemChecked, which raises this handler again with Unchecked and returns at once.
        /// Unchecking the only checked task is allowed, and Export then reports that no task is
        /// checked.
        /// </summary>
        private void LstTasks_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!_isSingleSelect || e.NewValue != CheckState.Checked)
            {
                return;
            }
            for (int i = 0; i < _lstTasks.Items.Count; i++)
            {
                if (i != e.Index)
                {
                    _lstTasks.SetItemChecked(i, false);
                }
            }
        }

        /// <summary>
        /// The log line depends on whether the expected file now exists on disk.
        /// </summary>
        private void LogFile(string path)
        {
            Log(File.Exists(path) ? "已输出：" + path : "未生成：" + path);
        }

        private void Log(string message)
        {
            // Each message goes on its own line at the end of the read-only log, which LogText
            // exposes.
            _txtLog.AppendText(message + Environment.NewLine);
        }
    }
}
