/*
 * Drives the check program's main window through its buttons, dialogs and context menus, then
 * asserts on the task file, the map view, the error lists and the stored errors. Each test builds
 * its own data, scheme and work folder, then opens a task through NewAndOpenTask before doing
 * anything else. A dialog handler is always registered with WhenShown before the click that brings
 * the dialog up, and the handler fills it in and closes it. Results picked up inside a handler go
 * into locals set to null or -1 first, so a dialog that never appeared makes the assertion fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore.DAL;
using Valralia.ADF.GIS.CheckerUI;
using Valralia.ADF.GIS.CheckerUI.Private.TaskMgr;
using Valralia.ADF.GIS.CheckerUI.Runtime;
using Xunit;
using static Valralia.Tests.WorkAreaData;

namespace Valralia.Tests.WorkArea
{
    /// <summary>The work area, driven by the main window's buttons on a task made through the task list.</summary>
    public class WorkAreaTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a folder of its own, so runs do not share data files.
        /// </summary>
        readonly string _root = TestData.NewFolder();
        /// <summary>
        /// Six random hex characters make the task name unique, so a task left over from another
        /// test never matches _name in the task list.
        /// </summary>
        readonly string _mdb, _scheme, _name = "任务" + Guid.NewGuid().ToString("N").Substring(0, 6);
        // The work folder holds only the program's output: a check clears every other folder in it.
        readonly string _work;
        readonly FrmMain _form;

        public WorkAreaTests()
        {
            // The scheme built here holds check items 1001 and 2001, as
            // TaskIsCreatedOpenedAndDeletedFromTheTaskList asserts.
            _mdb = WorkAreaData.DataAndScheme(_root, out _scheme, manual: true);
            // A fresh, empty subfolder of _root, so that only the program writes into it.
            _work = Path.Combine(_root, "工作" + Guid.NewGuid().ToString("N").Substring(0, 8));
            _form = WorkAreaData.StartMain();
        }

        public void Dispose()
        {
            WorkAreaData.CloseOthers(_form);
            // The task's own folder is named after the last segment of _work, as in TaskFile, and
            // is removed with everything the program wrote into it.
            string folder = Path.Combine(Application.StartupPath, "CheckTasks", Path.GetFileName(_work));
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        /// <summary>
        /// For example, with _work ending in 工作ab12cd34 and _name 任务1a2b3c, this is
        /// CheckTasks\工作ab12cd34\任务1a2b3c.cktsk under the startup folder.
        /// </summary>
        string TaskFile => Path.Combine(Application.StartupPath, "CheckTasks", Path.GetFileName(_work), _name + ".cktsk");

        void Click(string button) => _form.Buttons[button].PerformClick();

        /// <summary>
        /// Task-list dialogs are read through their first ListView, whose item tags are the
        /// CheckTask objects.
        /// </summary>
        static ListView List(Form dlg) => WorkAreaData.All(dlg).OfType<ListView>().First();

        /// <summary>新建 in the task list: name, work folder, data.mdb, scheme file (the test's, unless given), 确定.</summary>
        void NewTask(FormTaskList list, string scheme = null)
        {
            WorkAreaData.WhenShown<FormNewTask>(dlg =>
            {
                // The text boxes are filled by their position in the dialog; box 2 is left as the
                // dialog sets it.
                List<TextBox> boxes = WorkAreaData.All(dlg).OfType<TextBox>().ToList();
                boxes[0].Text = _name;
                boxes[1].Text = _work;
                boxes[3].Text = _mdb;
                // A null scheme falls back to the scheme built for this test.
                boxes[4].Text = scheme ?? _scheme;
                WorkAreaData.ClickButton(dlg, "确定");
            });
            WorkAreaData.ClickButton(list, "新建");
        }

        /// <summary>选择任务 → 新建 → 打开.</summary>
        CheckTask NewAndOpenTask(string scheme = null)
        {
            // Both steps run inside the task list's handler, so the new task is opened before the
            // list closes.
            WorkAreaData.WhenShown<FormTaskList>(list =>
            {
                NewTask(list, scheme);
                WorkAreaData.ClickButton(list, "打开");
            });
            Click("InitSelectTask");
            // Opening the task makes it the runtime's current task, which is what the caller gets
            // back.
            return ApplicationUtility.CurrentRuntime.CurrentTask;
        }

        /// <summary>
        /// Single throws if the main panel holds no work area or more than one.
        /// </summary>
        UCMapPreviewControl WorkArea => _form.MainPanel.Controls.OfType<UCMapPreviewControl>().Single();

        /// <summary>Double-click on "全部数据" in the map-scheme panel.</summary>
        void LoadAllData()
        {
            // The map-scheme list is the list box whose first entry is 全部数据; First throws if no
            // such list box exists yet.
            ListBox schemes = WorkAreaData.All(WorkArea).OfType<ListBox>().First(l => l.Items.Count > 0 && l.Items[0].ToString() == "全部数据");
            schemes.SelectedIndex = 0;
            // The double-click is raised through the control's OnDoubleClick rather than by mouse
            // input, so no real cursor is needed.
            Raise(schemes, "OnDoubleClick", EventArgs.Empty);
        }

        [Fact]
        public void TaskDataLoadsIntoTheMapAndItsMetadataShows()
        {
            CheckTask task = NewAndOpenTask();
            LoadAllData();

            AxMapControl map = WorkArea.UCMapPreview.MainMap;
            // Layer names are sorted before comparing, so the order in which layers are added to
            // the map does not matter.
            Assert.Equal(new[] { "DLTB", "KZD" }, Enumerable.Range(0, map.LayerCount).Select(i => ((IDataset)((IFeatureLayer)map.get_Layer(i)).FeatureClass).Name).OrderBy(n => n).ToArray());
            // Loading shows the data; the task keeps all its data objects (catalog and vector).
            Assert.Equal(new[] { EnumCheckObjectType.CatalogType, EnumCheckObjectType.VectorType }, task.DataObjectLst.Select(o => o.CheckObjectType).ToArray());

            // Stays null if the metadata dialog never shows, and the Contains checks below then
            // fail.
            List<string> shown = null;
            WorkAreaData.WhenShown<FormMetaView>(dlg =>
            {
                // The second column of the metadata list holds the values.
                shown = dlg.Items.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToList();
                dlg.Close();
            });
            // The metadata command lives in the task catalog tree's context menu.
            ContextMenuStrip menu = WorkArea.ucTaskCatalog.Tree.ContextMenuStrip;
            menu.Items.Cast<ToolStripItem>().First(i => i.Text == "查看元数据").PerformClick();
            Assert.Contains(_name, shown);
            Assert.Contains("方案", shown);
            Assert.Contains(_mdb, shown);
        }

        [Fact]
        public void TaskIsCreatedOpenedAndDeletedFromTheTaskList()
        {
            CheckTask task = NewAndOpenTask();

            Assert.Equal(_name, task?.Name);
            Assert.True(File.Exists(TaskFile));
            // Opening a new task also creates error.mdb in the task folder.
            Assert.True(File.Exists(Path.Combine(task.GetTaskFolder(), "error.mdb")));
            Assert.Equal(new[] { "1001", "2001" }, task.Scheme.CheckItems.Select(i => i.CheckItemCode).ToArray());

            // Starts at -1 so the later check for 0 fails if the handler never ran.
            int left = -1;
            WorkAreaData.WhenShown<FormTaskList>(list =>
            {
                // Only rows of this test's task are selected, so a delete cannot touch tasks left
                // by other tests.
                foreach (ListViewItem item in List(list).Items) item.Selected = ((CheckTask)item.Tag).Name == _name;
                WorkAreaData.ClickButton(list, "删除");
                // Counted after 删除 returns, while the list is still open.
                left = List(list).Items.Cast<ListViewItem>().Count(i => ((CheckTask)i.Tag).Name == _name);
                WorkAreaData.ClickButton(list, "关闭");
            });
            Click("InitSelectTask");
            Assert.Equal(0, left);
            Assert.False(File.Exists(TaskFile));
        }

        /// <summary>A new task's layers reach its topology.gdb: 要素统计 counts them there (DLTB also as DLTBGJ, which the area statistics read).</summary>
        [Fact]
        public void NewTaskDataReachesItsTopologyDatabase()
        {
            CheckTask task = NewAndOpenTask();
            string[] rows = null;
            // XtraForm matches many dialogs, so the filter on the title picks out the
            // feature-count dialog.
            WorkAreaData.WhenShown<DevExpress.XtraEditors.XtraForm>(dlg =>
            {
                // Each row becomes "name:count" from columns 0 and 3.
                rows = WorkAreaData.All(dlg).OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + ":" + i.SubItems[3].Text).ToArray();
                dlg.Close();
            }, f => f.Text == "要素个数统计");
            // The View_Locate button is what brings up the count dialog in this test.
            Click("View_Locate");

            // The ordinal sort puts DLTB before DLTBGJ, and a null rows fails the comparison.
            Assert.Equal(new[] { "DLTB:3", "DLTBGJ:3", "KZD:2" }, rows?.OrderBy(r => r, StringComparer.Ordinal).ToArray());
            Assert.Equal(enumInputType.enumMdbFile, task.InputType);
        }

        /// <summary>自动检查 → 开始检查 → 关闭; returns the run's log.</summary>
        string RunAutoCheck()
        {
            string log = null;
            // The auto-check dialog is matched by its Name, AutoForm.
            WorkAreaData.WhenShown<Form>(dlg =>
            {
                WorkAreaData.ClickButton(dlg, "开始检查");
                // Read after 开始检查 returns, so it holds the run's log, used later as the message of
                // a failing assertion.
                log = WorkAreaData.All(dlg).OfType<UCBatchExcuteRuntime>().Single().LogText;
                WorkAreaData.ClickButton(dlg, "关闭");
            }, f => f.Name == "AutoForm");
            Click("InitExcuteAutoCheck");
            return log;
        }

        [Fact]
        public void ANewTaskWithATakenNameIsRefusedAndTheFirstKept()
        {
            CheckTask first = NewAndOpenTask();
            // The creation time read from the saved task is compared after the second 新建 to show
            // that the file was not written again.
            DateTime created = SerializationUtility.DeSerializationBin<CheckTask>(TaskFile).CreationTime;
            int listed = -1;
            WorkAreaData.WhenShown<FormTaskList>(list =>
            {
                NewTask(list);
                listed = List(list).Items.Cast<ListViewItem>().Count(i => ((CheckTask)i.Tag).Name == _name);
                WorkAreaData.ClickButton(list, "关闭");
            });
            Click("InitSelectTask");

            // One row with this name means the duplicate was never added.
            Assert.Equal(1, listed);
            Assert.Equal(created, SerializationUtility.DeSerializationBin<CheckTask>(TaskFile).CreationTime);
            // The current task is still the very object the first opening returned.
            Assert.Same(first, ApplicationUtility.CurrentRuntime.CurrentTask);
        }

        [Fact]
        public void AutoCheckStoresTheNullErrorsInTheTaskErrorMdb()
        {
            CheckTask task = NewAndOpenTask();
            string log = RunAutoCheck();

            // Stored errors are queried by their check item code, 1001.
            IList<ICheckError> errors = new CheckErrorDAL().Select("CHECKITEMCODE = '1001'");
            Assert.True(errors.Count == 2, log);
            // OIDs are sorted, so the order the errors were stored in does not matter.
            Assert.Equal(new[] { 2, 3 }, errors.Select(e => e.ErrorFeatureOID).OrderBy(i => i).ToArray());
            // The task state after the run is read back from the saved task file.
            Assert.Equal(EnumCheckTaskState.AutoCheck, SerializationUtility.DeSerializationBin<CheckTask>(TaskFile).TaskState);
        }
    
        [Fact]
        public void ErrorListShowsTheErrorsAndLocatesOneOnTheMap()
        {
            CheckTask task = NewAndOpenTask();
            RunAutoCheck();
            LoadAllData();
            Click("InitAutoCheck");

            TreeView tree = WorkAreaData.All(WorkArea).OfType<UCErrorResultEx>().Single().Tree;
            // Flatten walks every level of the tree; exactly one node may carry a CheckItem tag.
            TreeNode itemNode = tree.Nodes.Cast<TreeNode>().SelectMany(Flatten).Single(n => n.Tag is CheckItem);
            // The node text is the item name with its error count in brackets.
            Assert.Equal("地类名称非空(2)", itemNode.Text);
            // A left double-click (click count 2) on the item node is what fills the error list.
            Raise(tree, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(itemNode, MouseButtons.Left, 2, 0, 0));

            UCErrorList list = WorkAreaData.All(_form).OfType<UCErrorList>().Single();
            Assert.Equal(new[] { 2, 3 }, list.Errors.Select(e => e.ErrorFeatureOID).OrderBy(i => i).ToArray());

            // The grid view sits in the private field _view and is read by reflection to set the
            // focused row.
            var view = (DevExpress.XtraGrid.Views.Grid.GridView)typeof(UCErrorList).GetField("_view", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(list);
            // Focuses the row of the error on OID 3.
            view.FocusedRowHandle = list.Errors.IndexOf(list.Errors.First(e => e.ErrorFeatureOID == 3));
            WorkAreaData.All(list).OfType<ToolStrip>().First().Items.Cast<ToolStripItem>().First(i => i.Text == "定位").PerformClick();
            // The view is centred on the error's parcel (20..30, 0..10) and holds it whole.
            ESRI.ArcGIS.Geometry.IEnvelope extent = WorkArea.UCMapPreview.MainMap.Extent;
            // Parcel 20..30 by 0..10 has its centre at (25, 5), checked to 3 decimal places; a
            // width from 10 to 30 holds the whole parcel without zooming far out.
            Assert.Equal(25, (extent.XMin + extent.XMax) / 2, 3);
            Assert.Equal(5, (extent.YMin + extent.YMax) / 2, 3);
            Assert.InRange(extent.Width, 10.0, 30.0);
        }

        [Fact]
        public void ErrorIsLocatedOnAllItsRelatedFeatures()
        {
            CheckTask task = NewAndOpenTask();
            LoadAllData();
            // A KZD error whose related features are the three DLTB parcels, not listed in order.
            CheckError error = new CheckError { LayerName = "KZD", ErrorOldOID = 1, RelatedLayerName = "DLTB", RelatedFeatures = "2,1,3", CheckObjectFile = _mdb };
            // Locating is called directly, without the error list.
            Valralia.ADF.GIS.CheckerUI.LocationHelper.LocateAutoCheckError(error, WorkArea.UCMapPreview.MainMap.Map, task);
            // The view is centred on the three parcels together (0..30, 0..10).
            ESRI.ArcGIS.Geometry.IEnvelope extent = WorkArea.UCMapPreview.MainMap.Extent;
            // Parcels spanning x 0..30 centre at 15 whatever order the OIDs are listed in.
            Assert.Equal(15, (extent.XMin + extent.XMax) / 2, 3);
            Assert.Equal(5, (extent.YMin + extent.YMax) / 2, 3);
        }

        /// <summary>画点 on the map with a finding on DLTB (图斑边界有误); returns its category.</summary>
        string DrawFinding()
        {
            // The 画点 button may sit on any tool strip of the work area.
            WorkAreaData.All(WorkArea).OfType<ToolStrip>().SelectMany(b => b.Items.Cast<ToolStripItem>()).First(i => i.Text == "画点").PerformClick();
            // The tool is taken after the click, so it is the point-drawing tool that the button
            // set.
            ESRI.ArcGIS.SystemUI.ITool tool = WorkArea.UCMapPreview.MainMap.CurrentTool;
            string category = null;
            WorkAreaData.WhenShown<FormArtiCheckInfo>(dlg =>
            {
                // Read before any field is set, so it is the category the dialog starts with.
                category = dlg.Category;
                dlg.LayerName = "DLTB";
                dlg.Description = "图斑边界有误";
                WorkAreaData.ClickButton(dlg, "确定");
            });
            // Button 1 pressed at screen position (20, 20) places the point; the double-click ends
            // the drawing and brings up the finding dialog.
            tool.OnMouseDown(1, 0, 20, 20);
            tool.OnDblClick();
            return category;
        }

        [Fact]
        public void DrawnFindingIsStoredAndShownInTheManualResults()
        {
            CheckTask task = NewAndOpenTask();
            LoadAllData();
            // Manual check mode is entered before drawing.
            Click("InitExcuteAcitCheck");

            string category = DrawFinding();

            // The manual results: the manual item in the work area's check-item tree (人工检查 mode).
            TreeView tree = WorkAreaData.All(WorkArea).OfType<UCErrorResultEx>().Single().Tree;
            TreeNode itemNode = tree.Nodes.Cast<TreeNode>().SelectMany(Flatten).Single(n => n.Tag is CheckItem);
            Raise(tree, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(itemNode, MouseButtons.Left, 2, 0, 0));
            UCErrorList list = WorkAreaData.All(_form).OfType<UCErrorList>().Single();
            ICheckError finding = list.Errors.Single();
            Assert.False(string.IsNullOrEmpty(category));
            Assert.Equal("2001", finding.CheckItemCode);
            // The stored description is the category, a full-width colon, then the entered text.
            Assert.Equal(category + "：图斑边界有误", finding.ErrorDescription);
            Assert.Equal("DLTB", finding.LayerName);
            Assert.Equal(enumCheckErrorType.ArticialCheck, finding.Classify);
        }

        [Fact]
        public void DrawnFindingIsLocatedOnTheMap()
        {
            NewAndOpenTask();
            LoadAllData();
            Click("InitExcuteAcitCheck");
            DrawFinding();

            TreeView tree = WorkAreaData.All(WorkArea).OfType<UCErrorResultEx>().Single().Tree;
            Raise(tree, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(tree.Nodes.Cast<TreeNode>().SelectMany(Flatten).Single(n => n.Tag is CheckItem), MouseButtons.Left, 2, 0, 0));
            UCErrorList list = WorkAreaData.All(_form).OfType<UCErrorList>().Single();
            // The drawn location is fetched by the error's ID; for a point its XMin and YMin are
            // the point's coordinates.
            LoactionInfo drawn = ArtiCheckInfo.GetLocationInfo(list.Errors.Single().ID);
            WorkAreaData.All(list).OfType<ToolStrip>().First().Items.Cast<ToolStripItem>().First(i => i.Text == "定位").PerformClick();
            // The view is centred on the drawn point.
            ESRI.ArcGIS.Geometry.IEnvelope extent = WorkArea.UCMapPreview.MainMap.Extent;
            // The view's centre should equal the drawn point.
            Assert.Equal(drawn.XMin, (extent.XMin + extent.XMax) / 2, 3);
            Assert.Equal(drawn.YMin, (extent.YMin + extent.YMax) / 2, 3);
        }

        [Fact]
        public void ImportedCoordinatesGiveThePlanePositionErrors()
        {
            CheckTask task = NewAndOpenTask();
            LoadAllData();
            // The manual check is started from the task catalog, before any ribbon check button.
            CatalogMenu("开始人工检查");

            // K1 measured 0.3 east and 0.4 north of the map (0.5 off), K2 1.0 south of it.
            string file = Path.Combine(_root, "检查点.txt");
            // K1 lies 0.5 from (5, 5) and K2 1.0 from (15, 5).
            File.WriteAllText(file, "点名,X,Y\nK1,5.3,5.4\nK2,15,4\n");
            // The dialog is filled when 平面位置精度 opens it below.
            WorkAreaData.WhenShown<FormPlanePositionError>(dlg =>
            {
                dlg.LoadFile(file);
                WorkAreaData.ClickButton(dlg, "确定");
            });
            UCErrorList list = WorkAreaData.All(_form).OfType<UCErrorList>().Single();
            var import = WorkAreaData.All(list).OfType<ToolStrip>().First().Items.OfType<ToolStripDropDownButton>().Single(i => i.Text == "导入坐标");
            import.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "平面位置精度").PerformClick();

            Assert.Equal(new[] { 0.5, 1.0 }, list.Errors.Select(e => Math.Round(e.PositionPrecisionInfo.DistanceError, 6)).OrderBy(d => d).ToArray());
            // Both imported points are stored as errors under the code 平面位置中误差.
            Assert.Equal(2, new CheckErrorDAL().Select("CHECKITEMCODE = '平面位置中误差'").Count);
            // The mean square error of 0.5 and 1.0 is √((0.25 + 1.0) / 2) = √0.625 ≈ 0.7906.
            Assert.Equal(Math.Sqrt((0.25 + 1.0) / 2), list.ucPlanePositionError.MeanSquareError, 6);
        }

        void CatalogMenu(string text) => WorkArea.ucTaskCatalog.Tree.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();

        [Fact]
        public void ManualCheckAfterTheAutoCheckEnablesItsResultsAndFinishesTheTask()
        {
            NewAndOpenTask();
            RunAutoCheck();
            Click("InitExcuteAcitCheck");
            // After an auto check, starting the manual check enables the 人工检查结果 button.
            Assert.True(_form.Buttons["InitArctiCheck"].Enabled);

            CatalogMenu("结束人工检查");
            // Ending the manual check saves the task as Finished.
            Assert.Equal(EnumCheckTaskState.Finished, SerializationUtility.DeSerializationBin<CheckTask>(TaskFile).TaskState);
        }

        /// <summary>The shipped scheme's manual item: 人工检查 opens its control, 人工检查结果 shows the finding drawn meanwhile.</summary>
        [Fact]
        public void ShippedSchemeManualCheckOpensItsControlAndShowsTheFinding()
        {
            // The shipped scheme is read from the Scheme folder under the startup path.
            NewAndOpenTask(Path.Combine(Application.StartupPath, "Scheme", "基本检查方案.ckschm"));
            LoadAllData();
            Click("InitExcuteAcitCheck");
            // Entering manual check with this scheme puts exactly one of its checker controls into
            // the work area.
            Assert.Single(WorkAreaData.All(WorkArea).OfType<Valralia.ADF.GIS.CheckerRules.UCVectorRasterChecker>());
            DrawFinding();

            // 人工检查结果: the work area's check-item tree holds the manual item with its finding.
            Click("InitArctiCheck");
            TreeView tree = WorkAreaData.All(WorkArea).OfType<UCErrorResultEx>().Single().Tree;
            // The count of 1 in the node text is the point drawn just before.
            Assert.Equal("保护图斑图数一致性(1)", tree.Nodes.Cast<TreeNode>().SelectMany(Flatten).Single(n => n.Tag is CheckItem).Text);
        }

        [Fact]
        public void CheckResultDockShowsTheOpenedTaskAndItsAutoCheckErrors()
        {
            CheckTask task = NewAndOpenTask();
            // The result dock is shown with the main window and follows the opened task.
            var result = WorkAreaData.All(_form).OfType<Valralia.ADF.GIS.CheckerUI.Runtime.Evaluate.UI.UCCheckResult>().Single();
            Assert.Same(task, result.CurrentTask);

            RunAutoCheck();
            // The row for item 1001 counts the two errors the auto check found.
            Assert.Equal(2, result.Result.Rows.Cast<System.Data.DataRow>().Single(r => (string)r["检查项编号"] == "1001")["错误数"]);
        }

        /// <summary>Loading the task data puts in every feature class of a feature dataset that also holds a table.</summary>
        [Fact]
        public void TaskDataLoadsTheFeatureClassesBesideATableInAFeatureDataset()
        {
            // The extra objects go into the test's data.mdb before any task is made from it.
            IWorkspace ws = TestData.OpenWorkspace(_mdb);
            TestData.AddTable(ws, "QSDW", new[] { TestData.F("QSDWMC") });
            TestData.AddFeatureClass(ws, "DS", "XZDW", ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline, new ESRI.ArcGIS.Geometry.UnknownCoordinateSystemClass(), new (string, esriFieldType)[0]);
            // This moves the table QSDW into the feature dataset DS through the geodatabase's own
            // catalog table, so DS holds a table beside XZDW.
            ws.ExecuteSQL("UPDATE GDB_FeatureClasses SET Dataset = 'DS' WHERE Name = 'QSDW'");
            NewAndOpenTask();
            LoadAllData();

            AxMapControl map = WorkArea.UCMapPreview.MainMap;
            // Only feature classes become layers, so XZDW joins DLTB and KZD while the table QSDW
            // does not.
            Assert.Equal(new[] { "DLTB", "KZD", "XZDW" }, Enumerable.Range(0, map.LayerCount).Select(i => ((IDataset)((IFeatureLayer)map.get_Layer(i)).FeatureClass).Name).OrderBy(n => n).ToArray());
        }
    }
}
