/*
 * Drives the whole program on a small personal geodatabase that holds one structure, one attribute
 * and one topology fault. A task is made through the task list and new-task dialog. The main
 * window is then started again and the task reopened from the list, then auto checked. The
 * ERRORINFO rows in the task's error.mdb are compared with the expected faults. Finally the dangle
 * is located from the error list, and the map must be centred on it. The finally block deletes the
 * task folder under CheckTasks, which is named after the fixed work folder name.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerUI.Private.TaskMgr;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Interface;
using Xunit;
using static Valralia.Tests.TestData;
using static Valralia.Tests.WorkAreaData;

namespace Valralia.Tests.Link
{
    /// <summary>Task list, auto check and error list with the shipped scheme: its data model reaches the data of a task made in the task list and read back from its file; a dangle is located from the error list.</summary>
    public class ShippedSchemeTaskTests
    {
        [Fact]
        public void TaskFromTheListWithTheShippedSchemeFindsTheAttributeAndStructureFaults()
        {
            string root = NewFolder(), mdb = Path.Combine(root, "data", "data.mdb");
            // The task name takes the first six characters of this run's folder name, so runs in
            // different folders list differently named tasks.
            string work = Path.Combine(root, "工作"), name = "任务" + Path.GetFileName(root).Substring(0, 6);
            IWorkspace ws = NewWorkspace(mdb);
            ISpatialReference cgcs = new SpatialReferenceEnvironmentClass().CreateProjectedCoordinateSystem(4547);
            // XZQ is missing (structure, C001); the 2nd DLTB parcel has no DLBM (attribute, A001);
            // the 4th XZQJX line hangs free at both ends (topology, D001).
            RulesData.AddFeatureClass(ws, "XZQJX", esriGeometryType.esriGeometryPolyline, cgcs,
                "LINESTRING(0 0,10 0)", "LINESTRING(10 0,10 10)", "LINESTRING(10 10,0 0)", "LINESTRING(20 20,30 30)");
            RulesData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon, cgcs, new[] { F("DLBM") },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "011" },
                new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", null });
            RulesData.AddFeatureClass(ws, "JBNTBHTB", esriGeometryType.esriGeometryPolygon, cgcs, new[] { F("DLBM") },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "011" });
            AddTable(ws, "JBNTXZDJB", new[] { F("XZQDM") }, new object[] { "420100" });
            string scheme = Path.Combine(Application.StartupPath, "Scheme", "基本检查方案.ckschm");

            var form = WorkAreaData.StartMain();
            CheckTask created = null;
            try
            {
                // Each WhenShown handler is registered before the click that opens its form. The
                // new-task handler is therefore set up inside the list handler, just before 新建 is
                // pressed.
                WorkAreaData.WhenShown<FormTaskList>(list =>
                {
                    WorkAreaData.WhenShown<FormNewTask>(dlg =>
                    {
                        // The boxes are taken by position: 0 name, 1 work folder, 3 data .mdb, 4
                        // scheme file. Box 2 keeps its default.
                        List<TextBox> boxes = WorkAreaData.All(dlg).OfType<TextBox>().ToList();
                        boxes[0].Text = name;
                        boxes[1].Text = work;
                        boxes[3].Text = mdb;
                        boxes[4].Text = scheme;
                        WorkAreaData.ClickButton(dlg, "确定");
                    });
                    WorkAreaData.ClickButton(list, "新建");
                    // The task the list holds after creation is kept so it can later be told apart
                    // from the one read back.
                    created = list.SelectedTask;
                    WorkAreaData.ClickButton(list, "关闭");
                });
                form.Buttons["InitSelectTask"].PerformClick();
                // The program is started again: the task is read back from its .cktsk and opened.
                WorkAreaData.CloseOthers(form);
                form = WorkAreaData.StartMain();
                WorkAreaData.WhenShown<FormTaskList>(list =>
                {
                    // Only the row whose task has this run's name is selected before 打开.
                    foreach (ListViewItem item in WorkAreaData.All(list).OfType<ListView>().First().Items) item.Selected = ((CheckTask)item.Tag).Name == name;
                    WorkAreaData.ClickButton(list, "打开");
                });
                form.Buttons["InitSelectTask"].PerformClick();
                CheckTask task = ApplicationUtility.CurrentRuntime.CurrentTask;
                Assert.Equal(name, task?.Name);
                Assert.NotNull(created);
                // A different instance with the same name shows that the current task was loaded
                // from the file, not reused from the first session.
                Assert.NotSame(created, task);

                string log = null;
                // The filter picks the auto-check window by its Name. The run's log is kept only
                // for the assertion message.
                WorkAreaData.WhenShown<Form>(dlg =>
                {
                    WorkAreaData.ClickButton(dlg, "开始检查");
                    log = WorkAreaData.All(dlg).OfType<Valralia.ADF.GIS.CheckerUI.Runtime.UCBatchExcuteRuntime>().Single().LogText;
                    WorkAreaData.ClickButton(dlg, "关闭");
                }, f => f.Name == "AutoForm");
                form.Buttons["InitExcuteAutoCheck"].PerformClick();

                // The error database is opened as an Access file through the OLE driver at the
                // task folder's error.mdb.
                IDBHelper db = DBHelper.Create(DBHelper.enumDBType.Access, DBHelper.enumDBDriver.OLE);
                db.DBPath = Path.Combine(task.GetTaskFolder(), "error.mdb");
                DataTable t = db.DoQueryEx("select CHECKITEMCODE, LAYERNAME, ERRORFEATUREOID from ERRORINFO");
                // Each row becomes "code layer:oid", and the rows are sorted so their order in the
                // table does not matter. For example, the DLTB parcel without DLBM gives "A001
                // DLTB:2". The missing XZQ gives OID -1. The free line gives two D001 rows for the
                // same OID, one per loose end.
                List<string> errors = t.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + ":" + r[2]).OrderBy(s => s).ToList();
                // The dangle's OID is its copy's in topology.gdb: the task's data went there when the task
                // was made (OIDs 1-4), and the rule empties and refills that class (5-8).
                Assert.True(new List<string> { "A001 DLTB:2", "C001 XZQ:-1", "D001 XZQJX:8", "D001 XZQJX:8" }.SequenceEqual(errors), string.Join(", ", errors) + "\n" + log);

                // 全部数据 into the map, 自动检查结果, the dangle item, 定位 on its first dangle: the view centres on that point.
                var area = form.MainPanel.Controls.OfType<Valralia.ADF.GIS.CheckerUI.Runtime.UCMapPreviewControl>().Single();
                // The scheme list is the first ListBox whose first item is 全部数据. The double-click
                // is raised directly because there is no real mouse.
                ListBox schemes = WorkAreaData.All(area).OfType<ListBox>().First(l => l.Items.Count > 0 && l.Items[0].ToString() == "全部数据");
                schemes.SelectedIndex = 0;
                Raise(schemes, "OnDoubleClick", System.EventArgs.Empty);
                form.Buttons["InitAutoCheck"].PerformClick();
                TreeView tree = WorkAreaData.All(area).OfType<Valralia.ADF.GIS.CheckerUI.Runtime.UCErrorResultEx>().Single().Tree;
                // The nested tree is flattened, and the one node tagged with the D001 check item
                // is opened.
                TreeNode node = tree.Nodes.Cast<TreeNode>().SelectMany(Flatten).Single(n => (n.Tag as CheckItem)?.CheckItemCode == "D001");
                Raise(tree, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0));
                var list = WorkAreaData.All(form).OfType<Valralia.ADF.GIS.CheckerUI.Runtime.UCErrorList>().Single();
                // The expected centre is read from the focused error's location record before 定位
                // is pressed, so both sides come from the same error.
                IPoint dangle = (IPoint)ErrorLoactionInfo.GetLocationInfo(list.FocusedError.ID).Element.Geometry;
                WorkAreaData.All(list).OfType<ToolStrip>().First().Items.Cast<ToolStripItem>().First(i => i.Text == "定位").PerformClick();
                IEnvelope extent = area.UCMapPreview.MainMap.Extent;
                // The view's centre must match the dangle to three decimal places in X and Y.
                Assert.Equal(dangle.X, (extent.XMin + extent.XMax) / 2, 3);
                Assert.Equal(dangle.Y, (extent.YMin + extent.YMax) / 2, 3);
            }
            finally
            {
                WorkAreaData.CloseOthers(form);
                // The task folder is found under the startup folder's CheckTasks by the work
                // folder's name. Removing it keeps later runs, which use the same name, from
                // finding this task.
                string folder = Path.Combine(Application.StartupPath, "CheckTasks", Path.GetFileName(work));
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
