/*
 * Lists the check tasks of a CheckTaskContainer and lets the user open, create or delete one; all
 * storage goes through one CheckTaskOper. FormNewTask collects a name, work path, data path and
 * scheme file into a NewTaskManagerPara. FormTaskList.CreateTask builds a CheckTask from it: a
 * folder catalog object first, then one vector object per data path. It then opens the task,
 * copies the source layers and tables through TaskDataProvider, and saves the task. Opening a task
 * raises OnTaskDbClickEx with the operation type given to InitObjects, then closes the form with
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Core.Public.util;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>A task was picked (double-click or OK) to work on in the given operation mode.</summary>
    public delegate void TaskDbClickExEventHandler(CheckTask task, enumCheckErrorType operationType);
}

namespace Valralia.ADF.GIS.CheckerUI.Private.TaskMgr
{
    /// <summary>
    /// 质检任务列表：lists the container's tasks, opens one (OnTaskDbClickEx), creates a new task
    /// from a NewTaskManagerPara and deletes one; tasks are stored through FileCheckTaskOper.
    /// </summary>
    public class FormTaskList : XtraForm
    {
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
        private CheckTaskContainer _container;
        private enumCheckErrorType _operationType;
        /// <summary>
        /// Every existence check, scheme check, save and delete in this form goes through this
        /// single instance.
        /// </summary>
        private readonly CheckTaskOper _taskOper = new FileCheckTaskOper(string.Empty);

        public event TaskDbClickExEventHandler OnTaskDbClickEx;

        public FormTaskList()
        {
            Text = "质检任务";
            ClientSize = new Size(640, 400);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            _list.Columns.Add("任务名称", 160);
            _list.Columns.Add("状态", 110);
            _list.Columns.Add("工作路径", 240);
            _list.Columns.Add("创建时间", 120);
            // With RightToLeft flow, the first button added sits rightmost, so the buttons read
            // 打开, 新建, 删除, 关闭 from left to right.
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.Add(NewButton("关闭", (s, e) => Close()));
            bar.Controls.Add(NewButton("删除", (s, e) => DeleteSelected()));
            bar.Controls.Add(NewButton("新建", (s, e) => NewTask()));
            bar.Controls.Add(NewButton("打开", (s, e) => OpenSelected()));
            // The list is added before the bar, so the bar takes the bottom strip and the list
            // fills what is left.
            Controls.Add(_list);
            Controls.Add(bar);
            _list.DoubleClick += (s, e) => OpenSelected();
        }

        private static Button NewButton(string text, EventHandler click)
        {
            var b = new Button { Text = text, AutoSize = true };
            b.Click += click;
            return b;
        }

        /// <summary>Shows the container's tasks; the current task is selected.</summary>
        public void InitObjects(CheckTaskContainer container, enumCheckErrorType operationType, CheckTask currentTask)
        {
            _container = container;
            _operationType = operationType;
            _list.Items.Clear();
            // With no container the list stays empty and _container stays null, so CreateTask and
            // DeleteTask skip their container updates.
            if (container == null || container.Tasks == null) return;
            foreach (CheckTask task in container.Tasks)
            {
                var item = AddItem(task);
                // Matches by reference; MultiSelect is off, so at most one row ends up selected.
                if (task == currentTask) item.Selected = true;
            }
        }

        private ListViewItem AddItem(CheckTask task)
        {
            // The cells follow the four column headers. Tag keeps the task so SelectedTask and
            // DeleteTask can map a row back to its task. The time is shown to the minute.
            var item = new ListViewItem(new[] { task.Name, EnumDescription(task.TaskState), task.WorkPath, task.CreationTime.ToString("yyyy-MM-dd HH:mm") }) { Tag = task };
            _list.Items.Add(item);
            return item;
        }

        private static string EnumDescription(Enum value)
        {
            // GetField returns null when ToString does not produce a single member name (an
            // undefined or combined value), and the method then falls back to ToString.
            var field = value.GetType().GetField(value.ToString());
            var attrs = field == null ? null : field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            // Returns the first DescriptionAttribute text if the member has one; otherwise returns
            // the member name.
            return attrs != null && attrs.Length > 0 ? ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description : value.ToString();
        }

        public CheckTask SelectedTask
        {
            // Null when no row is selected or the row's Tag is not a CheckTask.
            get { return _list.SelectedItems.Count > 0 ? _list.SelectedItems[0].Tag as CheckTask : null; }
        }

        /// <summary>Opens the selected task: raises OnTaskDbClickEx and closes the list.</summary>
        public void OpenSelected()
        {
            CheckTask task = SelectedTask;
            if (task == null) return;
            // Handlers run while the form is still open. With no subscribers the form still closes
            // with OK, so a ShowDialog caller can read SelectedTask.
            OnTaskDbClickEx?.Invoke(task, _operationType);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void NewTask()
        {
            using (var dlg = new FormNewTask())
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                try
                {
                    // Validation failures, an invalid scheme and copy errors all reach the catch
                    // below as exceptions; a duplicate name instead returns null, and no row is
                    // added.
                    CheckTask task = CreateTask(dlg.Para);
                    // Clears the old selection so only the new row is selected.
                    if (task != null) _list.SelectedItems.Clear();
                    if (task != null) AddItem(task).Selected = true;
                }
                catch (Exception ex)
                {
                    LogHelper.Error.Append(ex);
                    DevMessageUtil.ShowMessageDialog(ex.Message);
                }
            }
        }

        /// <summary>
        /// Makes a task from what the new-task dialog gathered: the scheme file (.ckschm), the
        /// delivery folder as its catalog object and each data path as a vector data object, opens
        /// its folder (error.mdb from the template) and stores it. Null when the name is taken.
        /// </summary>
        public CheckTask CreateTask(NewTaskManagerPara para)
        {
            // This ArgumentException is caught in NewTask, logged and shown as a message.
            if (string.IsNullOrEmpty(para.TaskName) || string.IsNullOrEmpty(para.WorkPath))
                throw new ArgumentException("任务名称和工作路径不能为空！");
            // Trimming the separator lets GetFileName return the last folder: "D:\tasks\T1\"
            // becomes "D:\tasks\T1", giving the container name "T1". Without the trim, GetFileName
            // would return an empty name.
            string workPath = para.WorkPath.TrimEnd('\\', '/');
            CheckTask task = new CheckTask();
            task.Name = para.TaskName;
            task.WorkPath = workPath;
            task.Description = para.TaskDescription;
            task.Creator = Environment.UserName;
            task.CreationTime = DateTime.Now;
            task.TaskContainerName = Path.GetFileName(workPath);
            task.TaskState = EnumCheckTaskState.Created;
            task.Marked = true;
            task.AllowExecute = true;
            // The duplicate check runs before the scheme or any data is loaded, so a taken name
            // costs no work.
            if (_taskOper.Exist(task, task.TaskContainerName))
            {
                DevMessageUtil.ShowMessageDialog(string.Format("任务【{0}】已存在！", task.Name));
                return null;
            }
            // The scheme is loaded only from an existing file. SetTaskChekcSchema then decides
            // whether the task's scheme is usable; when it returns false, the throw below stops
            // creation.
            if (!string.IsNullOrEmpty(para.CheckSchemePath) && File.Exists(para.CheckSchemePath))
                task.Scheme = SerializationUtility.DeSerializationBin<CheckScheme>(para.CheckSchemePath);
            if (!_taskOper.SetTaskChekcSchema(task))
                throw new Exception("质检方案无效！");

            var objects = new List<GwDataObject>();
            string firstPath = null;
            if (para.CheckDatas != null)
            {
                foreach (KeyValuePair<GeoDataType, string> data in para.CheckDatas)
                {
                    // The first entry's path is taken before its type is checked, so it decides
                    // the data folder even if that type is skipped.
                    if (firstPath == null) firstPath = data.Value;
                    DataSourceBase source = null;
                    switch (data.Key)
                    {
                        case GeoDataType.Access: source = new AccessDataSource(); task.InputType = enumInputType.enumMdbFile; break;
                        // A file geodatabase leaves InputType as it was; only Access and shapefile
                        // set it.
                        case GeoDataType.gdb: source = new FileGDBDataSource(); break;
                        case GeoDataType.shape: source = new ShapeFileDataSource(); task.InputType = enumInputType.enumShapeFile; break;
                        default: continue;
                    }
                    source.DataFileName = data.Value;
                    // Checked against the scheme's data model (the rules read DataObjectLst[1].CheckObject).
                    var vector = new VectorDataPackage { Name = Path.GetFileName(data.Value), CheckObjectType = EnumCheckObjectType.VectorType, CheckObject = task.Scheme.DataStruct };
                    vector.DataSourceLink = new DataLink();
                    vector.DataSourceLink.DLGDataSource = source;
                    objects.Add(vector);
                }
            }
            // Picks the folder the catalog object points at. With no data it is the work path.
            // "D:\data\x.mdb" is a file, so it becomes "D:\data". "D:\data\shp" is a folder and is
            // kept. "D:\data\a.gdb" is a folder but ends in .gdb, so it becomes "D:\data".
            string dataFolder = firstPath == null ? workPath : (Directory.Exists(firstPath) && !firstPath.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase) ? firstPath : Path.GetDirectoryName(firstPath));
            var catalog = new DataPackage { Name = Path.GetFileName(dataFolder), CheckObjectType = EnumCheckObjectType.CatalogType };
            catalog.DataSourceLink = new DataLink();
            catalog.DataSourceLink.FoldDataSource = new FolderDataSource();
            catalog.DataSourceLink.FoldDataSource.DataFileName = dataFolder;
            // Inserting the catalog at index 0 puts the vector objects from index 1 onward. The
            // rules and the objects[1] lookup below depend on that order.
            objects.Insert(0, catalog);
            task.DataObjectLst = objects;
            task.CheckFilePath = dataFolder;
            task.DataSourcePath = dataFolder;
            task.DataSource.FoldDataSource = catalog.DataSourceLink.FoldDataSource;
            // The null-conditional chain skips schemes that have no catalog folder source.
            if (task.Scheme.CatalogDataObject?.DataSourceLink?.FoldDataSource != null)
                task.Scheme.CatalogDataObject.DataSourceLink.FoldDataSource.DataFileName = dataFolder;
            // A failed scheme initialisation is only logged, and creation goes on.
            try { task.Scheme.InitObject(); }
            catch (Exception ex) { LogHelper.Error.Append(ex); }

            task.Open();
            // Count > 1 means at least one vector object exists. Its data source's workspace is
            // the copy source, and only the first vector object is copied.
            if (objects.Count > 1) ProvideTaskData(task, objects[1].DataSourceLink.DLGDataSource.Workspace);
            // If the copy throws, the task is neither saved nor added to the container; NewTask
            // logs and shows the error.
            _taskOper.SaveTask(task);
            if (_container != null) _container.Tasks.Add(task);
            return task;
        }

        /// <summary>
        /// Copies the task's layers and tables into its topology.gdb (TaskDataProvider sets
        /// TopoWorkspace), where the feature counts, area statistics and topology rules read them;
        /// XZQ and DLTB also go in as XZQGJ and DLTBGJ, the names the area statistics read.
        /// </summary>
        private static void ProvideTaskData(CheckTask task, IWorkspace source)
        {
            if (source == null) return;
            // Feature-class names of the source; tables are gathered separately below because the
            // provider copies them in a separate call.
            List<string> layers = VectorDataOperator.GetFCsName(source);
            var tables = new List<string>();
            IEnumDataset names = source.get_Datasets(esriDatasetType.esriDTTable);
            for (IDataset ds = names.Next(); ds != null; ds = names.Next()) tables.Add(ds.Name);
            var provider = new TaskDataProvider(task) { SourceWorkspace = source, SrcFcList = layers };
            // The spatial reference is taken from the first feature class only; with no feature
            // classes SpatialR is left unset.
            if (layers.Count > 0) provider.SpatialR = ((IGeoDataset)((IFeatureWorkspace)source).OpenFeatureClass(layers[0])).SpatialReference;
            // Each layer change replaces the progress-bar message with the provider's text.
            provider.OnLayerChange += (message, index) => ProgressBarUtil.StartProgressBar(message);
            ProgressBarUtil.StartProgressBar("正在导入任务数据....");
            try
            {
                provider.CopyTaskVecotrData();
                // The same provider is reused, so SrcFcList must be replaced before each copy
                // call. The match is case-insensitive, so "xzq" or "Dltb" are included too.
                provider.SrcFcList = layers.FindAll(n => n.ToUpper() == "XZQ" || n.ToUpper() == "DLTB");
                provider.CopyTaskVecotrDataEx();
                provider.SrcFcList = tables;
                provider.CopyTaskTablesData();
            }
            finally
            {
                // The progress bar is stopped even when a copy throws; the exception still
                // propagates to the caller.
                ProgressBarUtil.StopProgressBar();
            }
        }

        private void DeleteSelected()
        {
            CheckTask task = SelectedTask;
            if (task == null) return;
            // Deletion needs an explicit Yes; any other answer leaves the task untouched.
            if (DevMessageUtil.ShowMsgYesNo(string.Format("确定删除任务【{0}】吗？", task.Name)) != DialogResult.Yes) return;
            DeleteTask(task);
        }

        /// <summary>Deletes the task's file and takes it out of the list and the container.</summary>
        public bool DeleteTask(CheckTask task)
        {
            // The row and the container entry are removed only after the store reports success, so
            // a failed delete leaves the list as it was.
            if (!_taskOper.DeleteTask(task)) return false;
            if (_container != null) _container.Tasks.Remove(task);
            foreach (ListViewItem item in _list.Items)
                if (item.Tag == task) { _list.Items.Remove(item); break; }
            return true;
        }
    }

    /// <summary>新建质检任务: gathers a NewTaskManagerPara.</summary>
    public class FormNewTask : XtraForm
    {
        private readonly TextBox _name = new TextBox(), _workPath = new TextBox(), _desc = new TextBox(), _data = new TextBox(), _scheme = new TextBox();
        private readonly ComboBox _dataType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        public FormNewTask()
        {
            Text = "新建质检任务";
            ClientSize = new Size(520, 230);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            // Only the three types that CreateTask maps to a data source are offered.
            foreach (GeoDataType t in new[] { GeoDataType.Access, GeoDataType.gdb, GeoDataType.shape }) _dataType.Items.Add(t);
            // Selecting index 0 means SelectedItem always has a value for the casts in BrowseData
            // and Para.
            _dataType.SelectedIndex = 0;
            // Each row fills three cells: label, input and an optional browse button.
            var grid = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, Padding = new Padding(6) };
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40));
            AddRow(grid, "任务名称", _name, null);
            AddRow(grid, "工作路径", _workPath, () => BrowseFolder(_workPath));
            AddRow(grid, "任务描述", _desc, null);
            AddRow(grid, "数据类型", _dataType, null);
            AddRow(grid, "待检数据", _data, () => BrowseData());
            AddRow(grid, "质检方案", _scheme, () => BrowseFile(_scheme, "质检方案(*.ckschm)|*.ckschm"));
            // A button's DialogResult closes the modal dialog with that result; NewTask continues
            // only on OK. No fields are checked here — empty names are rejected in CreateTask.
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.Add(cancel);
            bar.Controls.Add(ok);
            Controls.Add(grid);
            Controls.Add(bar);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private static void AddRow(TableLayoutPanel grid, string label, Control input, Action browse)
        {
            input.Dock = DockStyle.Fill;
            grid.Controls.Add(new Label { Text = label, TextAlign = ContentAlignment.MiddleLeft, Dock = DockStyle.Fill });
            grid.Controls.Add(input);
            // An empty Label fills the third cell so every row uses exactly three cells and the
            // next row starts in column one.
            if (browse == null) { grid.Controls.Add(new Label()); return; }
            var b = new Button { Text = "...", Dock = DockStyle.Fill };
            b.Click += (s, e) => browse();
            grid.Controls.Add(b);
        }

        private static void BrowseFolder(TextBox box)
        {
            using (var dlg = new FolderBrowserDialog())
                if (dlg.ShowDialog() == DialogResult.OK) box.Text = dlg.SelectedPath;
        }

        private static void BrowseFile(TextBox box, string filter)
        {
            using (var dlg = new OpenFileDialog { Filter = filter })
                if (dlg.ShowDialog() == DialogResult.OK) box.Text = dlg.FileName;
        }

        private void BrowseData()
        {
            // Access data is one .mdb file; file geodatabases and shapefiles are chosen as
            // folders.
            if ((GeoDataType)_dataType.SelectedItem == GeoDataType.Access) BrowseFile(_data, "个人地理数据库(*.mdb)|*.mdb");
            else BrowseFolder(_data);
        }

        public NewTaskManagerPara Para
        {
            get
            {
                var datas = new Dictionary<GeoDataType, string>();
                // The dictionary holds at most one entry, keyed by the chosen type. With an empty
                // data box it is empty, and CreateTask then uses the work path as the data folder.
                if (_data.Text.Trim().Length > 0) datas[(GeoDataType)_dataType.SelectedItem] = _data.Text.Trim();
                // Every field except the description is trimmed.
                return new NewTaskManagerPara(_name.Text.Trim(), _workPath.Text.Trim(), _desc.Text, datas, _scheme.Text.Trim());
            }
        }
    }
}
