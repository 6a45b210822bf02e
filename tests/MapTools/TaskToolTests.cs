using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerUI;
using Valralia.ADF.GIS.CheckerUI.Private.TaskMgr;
using Valralia.ADF.GIS.CheckerUI.Runtime.AreaCount;
using Xunit;

namespace Valralia.Tests.MapTools
{
    /// <summary>Tools on the task the user opened: its sheet's frame, feature counts and farmland area statistics.</summary>
    public class TaskToolTests : IDisposable
    {
        private readonly string _root = TestData.NewFolder();
        private readonly CheckTask _task;
        private readonly FrmMain _form;

        /// <summary>A w by h rectangle (metres) with its lower left corner at x, y.</summary>
        private static string Rect(double x, double y, double w, double h) =>
            FormattableString.Invariant($"POLYGON(({x} {y},{x + w} {y},{x + w} {y + h},{x} {y + h},{x} {y}))");

        /// <summary>
        /// The task's checked data (its topology database) holds: JBNTBHTB 1.5 ha in 2 parcels; GHJBNTTZ 1 + 0.5 ha of
        /// types 00/01 and 1 ha of type 02; JBNTHRHC 1 ha moved in over parcels of slope grade 2 and 5 (0.5 ha each) and
        /// 1 ha moved out over arable land of grade 4 (0.5 ha), building land (0.25 ha) and other land (0.25 ha); DLTBGJ
        /// those 4 parcels; XZDW (in the feature dataset) 2 points, on CGCS2000 3-degree zone 39. The task is saved where the
        /// program finds its tasks, then the main window opens it from the task list.
        /// </summary>
        public TaskToolTests()
        {
            // The data folder is named as its map sheet.
            string mdb = Path.Combine(_root, "J50G012034", "data.mdb");
            TestData.NewWorkspace(mdb);
            _task = TestData.OpenTask(_root, mdb, TestData.Scheme("方案"), "T" + Guid.NewGuid().ToString("N").Substring(0, 6));
            _task.Xzqdm = "410101";
            IWorkspace topo = _task.TopoWorkspace;
            TestData.AddFeatureClass(topo, "JBNTBHTB", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("BH") },
                new object[] { Rect(0, 0, 100, 100), "1" }, new object[] { Rect(200, 0, 100, 50), "2" });
            TestData.AddFeatureClass(topo, "GHJBNTTZ", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("TZLXDM") },
                new object[] { Rect(0, 0, 100, 100), "00" }, new object[] { Rect(200, 0, 50, 100), "01" }, new object[] { Rect(400, 0, 100, 100), "02" });
            TestData.AddFeatureClass(topo, "JBNTHRHC", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("HRHCLXDM") },
                new object[] { Rect(0, 200, 100, 100), "1" }, new object[] { Rect(0, 400, 100, 100), "2" });
            TestData.AddFeatureClass(topo, "DLTBGJ", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("DLBM"), TestData.F("GDPDJ") },
                new object[] { Rect(0, 200, 50, 100), "011", "2" }, new object[] { Rect(50, 200, 50, 100), "013", "5" },
                new object[] { Rect(0, 400, 50, 100), "012", "4" }, new object[] { Rect(50, 400, 50, 50), "201", "" });
            // The point layer sits in the topology database's feature dataset, as the checks copy layers there.
            IFeatureClass points = TestData.AddFeatureClass(TestData.OpenWorkspace(mdb), null, "XZDW", esriGeometryType.esriGeometryPoint,
                new SpatialReferenceEnvironmentClass().CreateProjectedCoordinateSystem(4527), new[] { TestData.F("GB") });
            points = ((IFeatureWorkspace)topo).OpenFeatureDataset("dataset").CreateFeatureClass("XZDW", points.Fields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
            foreach (string wkt in new[] { "POINT(1 1)", "POINT(2 2)" })
            {
                IFeature f = points.CreateFeature();
                f.Shape = TestData.Geometry(wkt, esriGeometryType.esriGeometryPoint);
                f.Store();
            }
            _task.TaskContainerName = Path.GetFileName(_root);
            new FileCheckTaskOper(string.Empty).SaveTask(_task);

            _form = Ui.Start();
            WorkAreaData.WhenShown<FormTaskList>(dlg =>
            {
                foreach (ListViewItem item in WorkAreaData.All(dlg).OfType<ListView>().First().Items) item.Selected = ((CheckTask)item.Tag).Name == _task.Name;
                WorkAreaData.All(dlg).OfType<Button>().First(b => b.Text == "打开").PerformClick();
            });
            _form.Buttons["InitSelectTask"].PerformClick();
        }

        public void Dispose()
        {
            Ui.Close(_form);
            string folder = Path.Combine(Application.StartupPath, "CheckTasks", _task.TaskContainerName);
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        /// <summary>
        /// The frame dialog offers the sheet the task's data is named after: OK draws its frame, built on Xian 1980 and projected to
        /// the data's CGCS2000 zone 39 with longitude and latitude kept: its corners are the sheet's CGCS2000 corners to the
        /// millimetre.
        /// </summary>
        [Fact]
        public void FrameOfTheTasksSheetIsDrawn()
        {
            WorkAreaData.WhenShown<FormDrawFrameInMap>(dlg => Ui.Find<Button>(dlg, "btnOK").PerformClick());
            _form.Buttons["InitMapFrameTool"].PerformClick();

            ESRI.ArcGIS.Controls.AxMapControl map = _form.MainPanel.Controls.OfType<Valralia.ADF.GIS.CheckerUI.Runtime.UCMapPreviewControl>().Single().UCMapPreview.MainMap;
            ESRI.ArcGIS.Carto.IGraphicsContainer graphics = map.ActiveView.GraphicsContainer;
            graphics.Reset();
            IEnvelope frame = graphics.Next().Geometry.Envelope;
            Assert.Null(graphics.Next());
            Assert.Equal(39419361.7246, frame.XMin, 0.001); // south-west corner, 116.0625E 39.5N
            Assert.Equal(4374379.6764, frame.YMin, 0.001); // south-east, 116.125E 39.5N
            Assert.Equal(39424782.6549, frame.XMax, 0.001); // north-east, 116.125E 39.5417N
            Assert.Equal(4379059.9470, frame.YMax, 0.001); // north-west, 116.0625E 39.5417N
            // The map zooms to the frame.
            IEnvelope view = map.Extent;
            Assert.True(view.XMin <= frame.XMin && view.XMax >= frame.XMax && view.YMin <= frame.YMin && view.YMax >= frame.YMax && view.Width < 2 * frame.Width,
                "view: " + view.XMin + ", " + view.XMax);
        }

        [Fact]
        public void FeatureCountsMatchTheData()
        {
            string[][] rows = null;
            string total = null;
            WorkAreaData.WhenShown<XtraForm>(dlg =>
            {
                rows = Ui.Find<ListView>(dlg, "lvFeatureCount").Items.Cast<ListViewItem>()
                    .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
                total = Ui.Find<Label>(dlg, "lblTotal").Text;
                dlg.Close();
            }, f => f.Text == "要素个数统计");
            _form.Buttons["View_Locate"].PerformClick();

            Assert.NotNull(rows);
            Assert.Equal(new[] { "DLTBGJ:面:4", "GHJBNTTZ:面:3", "JBNTBHTB:面:2", "JBNTHRHC:面:2", "XZDW:点:2" },
                rows.Select(r => r[0] + ":" + r[2] + ":" + r[3]).OrderBy(r => r));
            Assert.Contains("点要素 2，线要素 0，面要素 11，注记 0；合计 13 个要素", total);
        }

        [Fact]
        public void FarmlandAreasMatchTheDataAndExportToExcel()
        {
            string folder = Path.Combine(_root, "export");
            Directory.CreateDirectory(folder);
            DataRow shown = null;
            WorkAreaData.WhenShown<FormAreaCountEx>(dlg =>
            {
                shown = ((DataTable)Ui.Find<GridControl>(dlg, "gridControlData").DataSource).Rows[1];
                WhenFolderDialog(folder);
                Ui.Find<SimpleButton>(dlg, "btnExport").PerformClick();
                dlg.Close();
            });
            _form.Buttons["View_CountArea"].PerformClick();

            Assert.NotNull(shown);
            string[] expected = { "410101", "", "1.5", "1.5", "0.5", "1", "0.5", "0.5", "1", "0.5", "0", "0.5", "0", "0.25", "0.25" };
            Assert.Equal(expected, shown.ItemArray.Select(Convert.ToString));

            // The sheet: 3 band rows, the column numbers 1-15, then the region's figures.
            string xls = Directory.GetFiles(folder, "*.xls").Single();
            Assert.Equal("基本农田划出地块耕地情况统计.xls", Path.GetFileName(xls));
            using (FileStream fs = File.OpenRead(xls))
            {
                ISheet sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                Assert.Equal("行政区", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("15", sheet.GetRow(3).GetCell(14).ToString());
                Assert.Equal(expected, Enumerable.Range(0, 15).Select(c => sheet.GetRow(4).GetCell(c)?.ToString() ?? ""));
            }
        }

        /// <summary>When a folder dialog opens, picks the folder and presses OK.</summary>
        private static void WhenFolderDialog(string folder)
        {
            Type formType = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic);
            WorkAreaData.WhenShown<Form>(dlg =>
            {
                FolderBrowserDialog owner = (FolderBrowserDialog)formType.GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
                owner.SelectedPath = folder;
                ((Button)typeof(FolderBrowserDialog).GetField("okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner)).PerformClick();
            }, formType.IsInstanceOfType);
        }
    }
}
