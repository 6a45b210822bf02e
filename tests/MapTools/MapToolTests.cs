using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using Valralia.ADF.GIS.CheckerUI;
using Valralia.ADF.GIS.CheckerUI.Runtime;
using Valralia.ADF.GIS.OpenDataDialog;
using Xunit;

namespace Valralia.Tests.MapTools
{
    /// <summary>The main window sized as on a screen, and driving its dialogs.</summary>
    internal static class Ui
    {
        public static FrmMain Start()
        {
            FrmMain form = new FrmMain();
            form.Show();
            // Xvfb has no window manager to maximize the window: give it a screen's size.
            form.WindowState = FormWindowState.Normal;
            form.Size = new System.Drawing.Size(1280, 960);
            Application.DoEvents();
            return form;
        }

        public static void Close(FrmMain form)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList()) f.Close();
            form.Close();
            form.Dispose();
        }

        public static T Find<T>(Control c, string name) where T : Control => WorkAreaData.All(c).OfType<T>().First(x => x.Name == name);
    }

    /// <summary>The map tools of the main window, each run from its ribbon button, on data the user adds.</summary>
    public class MapToolTests : IDisposable
    {
        private readonly FrmMain _form;
        private readonly UCMapPreviewControl _workArea;
        private readonly string _root = TestData.NewFolder();

        public MapToolTests()
        {
            _form = Ui.Start();
            _workArea = _form.MainPanel.Controls.OfType<UCMapPreviewControl>().Single();
        }

        public void Dispose() => Ui.Close(_form);

        private AxMapControl Map => _workArea.UCMapPreview.MainMap;

        private void Click(string button) => _form.Buttons[button].PerformClick();

        /// <summary>A dock panel of the work area, by its title.</summary>
        private Control Panel(string title) => WorkAreaData.All(_workArea).OfType<Label>().First(l => l.Text == title).Parent.Parent;

        private static void PressEnter(Control c) =>
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(Keys.Enter) });

        /// <summary>
        /// data.mdb (or a shapefile folder) with a polygon class DLTB (parcel 1: 0..10, parcel 2: 20..30) and a
        /// point class XZDW (1: in parcel 1, 2: far away, 3: 5 east of parcel 2).
        /// </summary>
        private string MakeData(string name = "data.mdb")
        {
            string mdb = Path.Combine(_root, name);
            IWorkspace ws = TestData.NewWorkspace(mdb);
            TestData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("DLBM"), TestData.F("QSDWMC") },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "011", "甲村" },
                new object[] { "POLYGON((20 0,30 0,30 10,20 10,20 0))", "201", "乙村" });
            TestData.AddFeatureClass(ws, "XZDW", esriGeometryType.esriGeometryPoint, new[] { TestData.F("GB") },
                new object[] { "POINT(5 5)", "1001" }, new object[] { "POINT(50 50)", "1002" }, new object[] { "POINT(35 5)", "1003" });
            return mdb;
        }

        /// <summary>Adds data through the open-data dialog as a user does: types the location, picks the names, OK.</summary>
        private void AddData(string location, params string[] names)
        {
            WorkAreaData.WhenShown<GwOpenDataDialog>(dlg =>
            {
                TextBox path = WorkAreaData.All(dlg).OfType<TextBox>().Single();
                path.Text = location;
                PressEnter(path);
                ListView list = WorkAreaData.All(dlg).OfType<ListView>().Single();
                foreach (ListViewItem item in list.Items) item.Selected = names.Contains(item.Text);
                WorkAreaData.All(dlg).OfType<Button>().Single(b => b.Text == "确定").PerformClick();
            });
            Click("InitAddData");
        }

        /// <summary>Feature classes of an .mdb; shapefiles and a picture (a raster) of a folder.</summary>
        [Theory]
        [InlineData("data.mdb")]
        [InlineData("shapes")]
        public void AddDataPutsLayersInMapAndPanelsAndGraphicsFollowTheButtons(string location)
        {
            string data = MakeData(location);
            bool folder = !location.EndsWith(".mdb");
            if (folder)
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(8, 8)) bmp.Save(Path.Combine(data, "img.png"), System.Drawing.Imaging.ImageFormat.Png);
            AddData(data, "DLTB", "XZDW", "img.png");
            string[] layers = Enumerable.Range(0, Map.LayerCount).Select(i => Map.get_Layer(i).Name).ToArray();
            Assert.Equal(folder ? new[] { "img.png", "XZDW", "DLTB" } : new[] { "XZDW", "DLTB" }, layers);
            Assert.Equal(2, ((IFeatureLayer)Map.get_Layer(layers.Length - 1)).FeatureClass.FeatureCount(null));
            if (folder) Assert.IsAssignableFrom<IRasterLayer>(Map.get_Layer(0));

            Control scheme = Panel("地图方案"), toc = Panel("图层"), eagle = Panel("鹰眼");
            Assert.True(scheme.Visible);
            Click("View_MapSchemaVisible");
            Click("View_MapLegendVisible");
            Click("View_EagleVisible");
            Assert.False(scheme.Visible);
            Assert.True(toc.Visible);
            Assert.Equal(layers, WorkAreaData.All(toc).OfType<TreeView>().Single().Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.True(eagle.Visible);
            Assert.Equal(layers.Length, WorkAreaData.All(eagle).OfType<AxMapControl>().Single().LayerCount);
            // Closing the legend panel itself releases its button.
            WorkAreaData.All(toc).OfType<Button>().Single(b => b.Text == "×").PerformClick();
            Assert.False(toc.Visible);
            Assert.False(_form.Buttons["View_MapLegendVisible"].Down);
            Assert.True(_form.Buttons["View_EagleVisible"].Down);

            IGraphicsContainer graphics = Map.ActiveView.GraphicsContainer;
            graphics.AddElement(new MarkerElementClass { Geometry = new PointClass { X = 5, Y = 5 } }, 0);
            Click("InitClearGraphies");
            graphics.Reset();
            Assert.Null(graphics.Next());
        }

        private void ScreenPoint(double x, double y, out int px, out int py) =>
            Map.ActiveView.ScreenDisplay.DisplayTransformation.FromMapPoint(new PointClass { X = x, Y = y }, out px, out py);

        /// <summary>Clicks (or drags a box) on the map with the tool the identify button made current; returns the identify form.</summary>
        private Form Identify(ITool tool, bool dragBox)
        {
            // A click on the first parcel away from the point; or a box over the first parcel and its point.
            ScreenPoint(2, 2, out int x, out int y);
            tool.OnMouseDown(1, 0, x, y);
            if (dragBox)
            {
                ScreenPoint(8, 8, out x, out y);
                tool.OnMouseMove(1, 0, x, y);
            }
            tool.OnMouseUp(1, 0, x, y);
            Application.DoEvents();
            return Application.OpenForms.OfType<Valralia.ADF.GIS.GeoDB.FormIdentity>().Single();
        }

        /// <summary>A click finds the parcel; a box the parcel and the point; a box after choosing the layer only the parcel.</summary>
        [Theory]
        [InlineData("click", new[] { "DLTB:1" })]
        [InlineData("box", new[] { "DLTB:1", "XZDW:1" })]
        [InlineData("DLTB", new[] { "DLTB:1" })]
        public void IdentifyListsTheClickedFeaturesFieldsWithDictionaryAliases(string how, string[] expected)
        {
            AddData(MakeData(), "DLTB", "XZDW");
            Valralia.ADF.MIS.Core.AppRoot.DB.DoSQL("insert into DICLAYERFIELD(Field_name, Field_alias) values('QSDWMC', '权属单位名称')");
            try
            {
                Click("View_Identify");
                ITool tool = Map.CurrentTool;
                Assert.NotNull(tool);
                Form info = Identify(tool, how != "click");
                if (how == "DLTB")
                {
                    ComboBox scope = Ui.Find<ComboBox>(info, "cmbIdentifyLayer");
                    scope.SelectedIndex = scope.Items.IndexOf("DLTB");
                    info = Identify(tool, true);
                }

                Assert.True(info.Visible);
                TreeView tree = Ui.Find<TreeView>(info, "treeFeatures");
                Assert.Equal(expected, tree.Nodes.Cast<TreeNode>().Select(n => n.Text + ":" + n.Nodes.Count).OrderBy(t => t));
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "DLTB").Nodes[0];
                Dictionary<string, string> fields = Ui.Find<ListView>(info, "lvFields").Items.Cast<ListViewItem>()
                    .ToDictionary(i => i.Text, i => i.SubItems[1].Text);
                Assert.Equal("011", fields["DLBM"]);
                Assert.Equal("甲村", fields["权属单位名称"]);
                Assert.Equal("面", fields["SHAPE"]);
            }
            finally
            {
                Valralia.ADF.MIS.Core.AppRoot.DB.DoSQL("delete from DICLAYERFIELD where Field_name = 'QSDWMC'");
            }
        }

        private IFeatureLayer Layer(string name) =>
            (IFeatureLayer)Enumerable.Range(0, Map.LayerCount).Select(i => Map.get_Layer(i)).Single(l => l.Name == name);

        private int[] Selected(string layer)
        {
            IEnumIDs ids = ((IFeatureSelection)Layer(layer)).SelectionSet.IDs;
            List<int> list = new List<int>();
            ids.Reset();
            for (int id = ids.Next(); id >= 0; id = ids.Next()) list.Add(id);
            return list.OrderBy(i => i).ToArray();
        }

        private static void DoubleClick(ListBox list, string item)
        {
            list.SelectedIndex = list.Items.IndexOf(item);
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Selects through the attribute query dialog (the SQL search button), as a new selection: the clause
        /// "field = value" built as a user builds it, from the field list, the "=" button and the field's unique values.
        /// </summary>
        private void SqlSelect(string layer, string field, string value)
        {
            Click("View_SqlSearch");
            Form dlg = Application.OpenForms.OfType<Valralia.ADF.GIS.GeoQuery.SqlQueryDialog>().Single();
            ComboBox layers = Ui.Find<ComboBox>(dlg, "cmbLayer");
            layers.SelectedIndex = layers.Items.IndexOf(layer);
            DoubleClick(Ui.Find<ListBox>(dlg, "lstFields"), field);
            WorkAreaData.All(dlg).OfType<Button>().Single(b => b.Text == "=").PerformClick();
            Ui.Find<Button>(dlg, "btnUnique").PerformClick();
            DoubleClick(Ui.Find<ListBox>(dlg, "lstValues"), value);
            Assert.Equal(field + " = " + value, Ui.Find<TextBox>(dlg, "txtWhere").Text);
            Ui.Find<Button>(dlg, "btnOK").PerformClick();
            Assert.False(dlg.Visible);
        }

        [Fact]
        public void SqlSpatialAndBufferQueriesSelectTheExpectedFeatures()
        {
            AddData(MakeData(), "DLTB", "XZDW");

            SqlSelect("DLTB", "DLBM", "'011'");
            Assert.Equal(new[] { 1 }, Selected("DLTB"));

            // The points that lie within the selected parcel.
            WorkAreaData.WhenShown<Valralia.ADF.GIS.GeoQuery.SpatialQueryDialog>(dlg =>
            {
                CheckedListBox targets = Ui.Find<CheckedListBox>(dlg, "lstLayers");
                targets.SetItemChecked(targets.Items.IndexOf("DLTB"), false);
                ComboBox relation = Ui.Find<ComboBox>(dlg, "cmbRelation");
                relation.SelectedIndex = relation.Items.IndexOf("完全位于选择要素内");
                Ui.Find<Button>(dlg, "btnOK").PerformClick();
            });
            Click("View_SpatialSearch");
            Assert.Equal(new[] { 1 }, Selected("XZDW"));

            // Within 8 of point 3: the point itself and parcel 2 (5 away), not parcel 1.
            Map.Map.ClearSelection();
            SqlSelect("XZDW", "GB", "'1003'");
            WorkAreaData.WhenShown<Valralia.ADF.GIS.GeoQuery.BufferDialog>(dlg =>
            {
                Ui.Find<NumericUpDown>(dlg, "numDistance").Value = 8;
                Ui.Find<Button>(dlg, "btnOK").PerformClick();
            });
            Click("View_BufferSearch");
            Assert.Equal(new[] { 2 }, Selected("DLTB"));
            Assert.Equal(new[] { 3 }, Selected("XZDW"));
            IGraphicsContainer graphics = Map.ActiveView.GraphicsContainer;
            graphics.Reset();
            Assert.IsAssignableFrom<IPolygon>(graphics.Next().Geometry);
        }

        [Fact]
        public void ExportViewWritesTheMapPicture()
        {
            AddData(MakeData(), "DLTB");
            // Without a user the save dialog takes its default answer: 地图视图.jpg in the current folder.
            string picture = Path.GetFullPath("地图视图.jpg");
            File.Delete(picture);
            try
            {
                Click("View_ExportView");
                Assert.True(File.Exists(picture));
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(picture))
                {
                    Assert.Equal(Map.ClientSize, bmp.Size);
                    // The parcels' outlines are drawn: the picture is not blank.
                    int dark = 0;
                    for (int x = 0; x < bmp.Width; x += 2)
                        for (int y = 0; y < bmp.Height; y += 2)
                            if (bmp.GetPixel(x, y).GetBrightness() < 0.6f) dark++;
                    Assert.True(dark > 50, "dark pixels: " + dark);
                }
            }
            finally
            {
                File.Delete(picture);
            }
        }

        private List<IElement> Graphics()
        {
            IGraphicsContainer graphics = Map.ActiveView.GraphicsContainer;
            List<IElement> list = new List<IElement>();
            graphics.Reset();
            for (IElement e = graphics.Next(); e != null; e = graphics.Next()) list.Add(e);
            return list;
        }

        /// <summary>
        /// The profile names a layer and the GB codes whose features get a direction symbol: points (GB text) are
        /// rotated by their Angle, lines (GB integer) get the direction line symbol; other codes and layers none.
        /// </summary>
        [Theory]
        [InlineData("InitViewPointAngle", "有向点符号配置.ini", "[DXD]\r\nA1 有向点\r\n")]
        [InlineData("InitViewLineAngle", "有向线符号配置.ini", "[DXX]\r\n100 有向线\r\n")]
        public void DirectionSymbolsAreAddedForTheProfilesCodes(string button, string profile, string text)
        {
            IWorkspace ws = TestData.NewWorkspace(Path.Combine(_root, "dir.mdb"));
            TestData.AddFeatureClass(ws, "DXD", esriGeometryType.esriGeometryPoint, new[] { TestData.F("GB"), TestData.F("Angle", esriFieldType.esriFieldTypeDouble) },
                new object[] { "POINT(1 1)", "A1", 45.0 }, new object[] { "POINT(2 2)", "B2", 10.0 }, new object[] { "POINT(3 3)", "A1", 90.0 });
            TestData.AddFeatureClass(ws, "DXX", esriGeometryType.esriGeometryPolyline, new[] { TestData.F("GB", esriFieldType.esriFieldTypeInteger) },
                new object[] { "LINESTRING(0 0,5 5)", 100 }, new object[] { "LINESTRING(0 5,5 0)", 200 }, new object[] { "LINESTRING(1 0,1 5)", 100 });
            AddData(Path.Combine(_root, "dir.mdb"), "DXD", "DXX");

            string file = Path.Combine(Application.StartupPath, "Template", "profile", profile);
            byte[] shipped = File.ReadAllBytes(file);
            File.WriteAllText(file, text, System.Text.Encoding.GetEncoding("GB2312"));
            try
            {
                Click(button);
            }
            finally
            {
                File.WriteAllBytes(file, shipped);
            }
            List<IElement> added = Graphics();
            if (button == "InitViewPointAngle")
            {
                Assert.All(added, e => Assert.IsAssignableFrom<IPoint>(e.Geometry));
                Assert.Equal(new[] { 45.0, 90.0 }, added.Select(e => ((IMarkerElement)e).Symbol.Angle).OrderBy(a => a));
            }
            else
            {
                Assert.Equal(2, added.Count);
                // The two GB 100 lines start on y = 0; the GB 200 line starts on y = 5.
                Assert.All(added, e => Assert.Equal(0, ((IPointCollection)e.Geometry).get_Point(0).Y));
                Assert.All(added, e => Assert.IsAssignableFrom<ILineElement>(e));
            }
        }

        /// <summary>A list holding an invalid sheet number is refused: the dialog stays open and Cancel draws nothing.</summary>
        [Fact]
        public void InvalidSheetNumberDrawsNoFrame()
        {
            bool stayedOpen = false;
            WorkAreaData.WhenShown<FormDrawFrameInMap>(dlg =>
            {
                Ui.Find<TextBox>(dlg, "txtMapNumbers").Text = "J50D003005 X99Z";
                Ui.Find<Button>(dlg, "btnOK").PerformClick();
                stayedOpen = dlg.Visible;
                Ui.Find<Button>(dlg, "btnCancel").PerformClick();
            });
            Click("InitMapFrameTool");
            Assert.True(stayedOpen);
            Assert.Empty(Graphics());
        }
    }
}
