/*
 * Tests for evaluation, Word statistics, task export and scheme viewing, driven through
 * CheckedTaskSession. Most tests follow one order: RunCheck stores the check's errors, Start
 * brings up the main UI, WorkAreaData.WhenShown registers a handler for a dialog type, and Click
 * presses a ribbon button by name. The handler copies what it needs into locals and closes the
 * dialog, and the assertions run on those locals after Click returns. Other tests call the
 * exporters, report builders and shape writers directly on small temporary workspaces and read the
 * output back with NPOI or ArcObjects.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using NPOI.XWPF.UserModel;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerUI;
using Valralia.ADF.GIS.CheckerUI.Runtime.ErrorExport;
using Valralia.ADF.GIS.CheckerUI.Runtime.Evaluate.UI;
using Valralia.ADF.GIS.CheckerUI.SchemeView;
using Xunit;

namespace Valralia.Tests.ResultsAndTools
{
    /// <summary>Evaluation, Word statistics, task export and scheme view, each from its ribbon button.</summary>
    public class EvaluateExportTests
    {
        /// <summary>质量评价 shows the item's confirmed errors and the deduction score (100 - 2 x 10).</summary>
        [Fact]
        public void EvaluationShowsScoresFromTheStoredErrors()
        {
            using (CheckedTaskSession s = new CheckedTaskSession())
            {
                s.RunCheck();
                s.Start();
                DataTable table = null;
                string scoreText = null;
                // The handler is registered before the click so it is in place when FormEvaluate
                // appears; it reads the table and the score label, then closes the dialog.
                WorkAreaData.WhenShown<FormEvaluate>(dlg =>
                {
                    UCCheckEvaluate uc = dlg.Controls.OfType<UCCheckEvaluate>().Single();
                    table = uc.QualityTable;
                    // Only the label that contains 扣分得分 is kept; FirstOrDefault leaves scoreText
                    // null if no such label exists, and then the Contains assertions below fail.
                    scoreText = WorkAreaData.All(uc).OfType<Label>().Select(l => l.Text).FirstOrDefault(t => t.Contains("扣分得分"));
                    dlg.Close();
                });
                s.Click("InitEvaluate");
                Assert.NotNull(table);
                // Single also fails if the row for 地类名称非空 is missing or appears twice.
                DataRow row = table.Rows.Cast<DataRow>().Single(r => (string)r[QualityStatisticUtil.CONST_ELEMENTNAME] == "地类名称非空");
                Assert.Equal(2, Convert.ToInt32(row[QualityStatisticUtil.CONST_NORMALERROR]));
                // Two errors at 10 points each: 100 - 20 = 80.0, which is passing.
                Assert.Contains("扣分得分：80.0", scoreText);
                Assert.Contains("结论：合格", scoreText);
            }
        }

        /// <summary>
        /// Deductions are floored at 50 (2 errors of type 3 would give 0) and a score under 80
        /// concludes 不合格.
        /// </summary>
        [Fact]
        public void EvaluationFloorsTheScoreAndFailsTheTask()
        {
            using (CheckedTaskSession s = new CheckedTaskSession())
            {
                // The error type is changed before RunCheck, so the stored errors carry type 3.
                s.Task.Scheme.CheckItems[0].ErrorType = enumErrorType.ErrorType3;
                s.RunCheck();
                // The control is built without its form. CheckTaskList is set before InitObjects,
                // which builds the labels that are searched below.
                UCCheckEvaluate uc = new UCCheckEvaluate();
                uc.CheckTaskList = new System.Collections.Generic.List<CheckTask> { s.Task };
                uc.InitObjects();
                string scoreText = WorkAreaData.All(uc).OfType<Label>().Select(l => l.Text).First(t => t.Contains("扣分得分"));
                // Two type-3 errors would bring the score to 0, so the 50.0 here is the floor; 50
                // is under 80, which gives 不合格.
                Assert.Contains("扣分得分：50.0", scoreText);
                Assert.Contains("结论：不合格", scoreText);
            }
        }

        /// <summary>
        /// With families nested under one root type (as the shipped scheme nests them) each family
        /// is scored and charted, with its items listed under it.
        /// </summary>
        [Fact]
        public void EvaluationScoresAndChartsEachNestedFamily()
        {
            using (CheckedTaskSession s = new CheckedTaskSession())
            {
                // A new family holding a not-null rule on DLTB.TBMJ is nested under the scheme's
                // first item type, next to the existing 类别 content.
                CheckItemType family = new CheckItemType("面积检查");
                family.ChildItems.Add(TestData.Item("1002", "图斑面积非空", TestData.NotNullRule(TestData.OpenWorkspace(s.DataPath), "DLTB", "TBMJ")));
                ((CheckItemType)s.Task.Scheme.ItemTypes[0]).ChildItems.Add(family);
                // The scheme's item list is refreshed and the task is saved before the check runs,
                // so the check and the evaluation both see the added item.
                s.Task.Scheme.RefreshCheckItems();
                new Valralia.ADF.GIS.CheckerUI.Private.TaskMgr.FileCheckTaskOper(string.Empty).SaveTask(s.Task);
                s.RunCheck();
                s.Start();
                string[] rows = null, bars = null;
                WorkAreaData.WhenShown<FormEvaluate>(dlg =>
                {
                    UCCheckEvaluate uc = dlg.Controls.OfType<UCCheckEvaluate>().Single();
                    // Each row becomes "element:mark". Only families carry a score mark here; the
                    // scheme row and the item rows have empty marks.
                    rows = uc.QualityTable.Rows.Cast<DataRow>().Select(r => r[QualityStatisticUtil.CONST_ELEMENTNAME] + ":" + r[QualityStatisticUtil.CONST_SUBELEMENTMARK]).ToArray();
                    // Each point of the chart's first series becomes "argument:value".
                    bars = WorkAreaData.All(uc).OfType<DevExpress.XtraCharts.ChartControl>().Single().Series[0].Points.Select(p => p.Argument + ":" + p.Values[0]).ToArray();
                    dlg.Close();
                });
                s.Click("InitEvaluate");
                // Rows are in tree order: the scheme, 类别 with its two errors (80), its item, then
                // the new family with no errors (100) and its item.
                Assert.Equal(new[] { "方案:", "类别:80", "地类名称非空:", "面积检查:100", "图斑面积非空:" }, rows);
                // Only the families are charted, not the scheme or the individual items.
                Assert.Equal(new[] { "类别:80", "面积检查:100" }, bars);
            }
        }

        /// <summary>
        /// Reads a .doc file written by the exporters. It returns all paragraph texts, one per
        /// line, followed by every table row with its cells joined by "|", so assertions can match
        /// a label and its value as "项目名称|name".
        /// </summary>
        internal static string DocText(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                XWPFDocument doc = new XWPFDocument(fs);
                return string.Join("\n", doc.Paragraphs.Select(p => p.Text)) + "\n" +
                    string.Join("\n", doc.Tables.SelectMany(t => t.Rows).Select(r => string.Join("|", r.GetTableCells().Select(c => c.GetText()))));
            }
        }

        /// <summary>导出统计表 writes the DLG report into the chosen folder with the task's name and its rule's error count.</summary>
        [Fact]
        public void Export2WordWritesTheTaskFigures()
        {
            using (CheckedTaskSession s = new CheckedTaskSession())
            {
                s.RunCheck();
                s.Start();
                // The output folder is created first, and WhenFolderDialog answers the folder
                // prompt with it.
                string outDir = Path.Combine(s.Root, "word");
                Directory.CreateDirectory(outDir);
                CheckedTaskSession.WhenFolderDialog(outDir);
                s.Click("InitExport2Word");
                // The report name is "DLG_" plus the task name, written directly into the chosen
                // folder.
                string text = DocText(Path.Combine(outDir, "DLG_" + s.Task.Name + ".doc"));
                Assert.Contains("项目名称|" + s.Task.Name, text);
                // This is the first statistics row: number 1, category 类别, and the rule's message
                // with its 2 errors.
                Assert.Contains("1|类别|检查规则【非空检查】存在2个错误项。", text);
            }
        }

        /// <summary>
        /// 成果输出 exports the Word statistics of the task into the chosen folder, the located
        /// error (the self-intersecting parcel found by AreaNotSelfIntersectCheck) as an error shape,
        /// and the faulty features by layer into a personal geodatabase.
        /// </summary>
        [Fact]
        public void TaskExportWritesReportAndErrorShapes()
        {
            // This check needs its own layer. LXDW is added to the session's data below, with a
            // bow-tie polygon whose edges cross at (5,5).
            CheckItem selfIntersect = TestData.Item("2001", "面自相交", new Valralia.ADF.GIS.CheckerRules.AreaNotSelfIntersectCheck
            {
                CheckDataset = RulesData.Dataset(RulesData.Class("LXDW", enumFeatureLayerType.FTPolygon))
            });
            using (CheckedTaskSession s = new CheckedTaskSession(ws => TestData.AddFeatureClass(ws, "LXDW", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("DLMC") }, new object[] { "POLYGON((0 0,10 10,10 0,0 10,0 0))", "b" }), selfIntersect))
            {
                s.RunCheck();
                s.Start();
                string outDir = Path.Combine(s.Root, "out");
                string log = null;
                WorkAreaData.WhenShown<FormTaskExport>(dlg =>
                {
                    // The output folder and the per-layer personal geodatabase option are set
                    // before the 导出 button is pressed. The dialog's log is kept as the message for
                    // the file assertions below.
                    dlg.OutputFolder = outDir;
                    dlg.SetItemChecked("错误要素按图层（个人数据库）", true);
                    WorkAreaData.All(dlg).OfType<Button>().Single(b => b.Text == "导出").PerformClick();
                    log = dlg.LogText;
                    dlg.Close();
                });
                s.Click("InitOutPut");
                // Output goes into a subfolder named after the task, not directly into the chosen
                // folder.
                string taskDir = Path.Combine(outDir, s.Task.Name);
                Assert.True(File.Exists(Path.Combine(taskDir, "DLG_" + s.Task.Name + ".doc")), log);
                Assert.Contains(s.Task.Name, DocText(Path.Combine(taskDir, "DLG_" + s.Task.Name + ".doc")));
                // The _gon suffix marks the polygon error shapes.
                Assert.True(File.Exists(Path.Combine(taskDir, "错误图形_gon.shp")), log);
                IFeatureWorkspace byLayer = (IFeatureWorkspace)TestData.OpenWorkspace(Directory.GetFiles(taskDir, "*.mdb").Single());
                // The per-layer geodatabase holds one copy per faulty feature: the two DLTB
                // features from the session's not-null errors and the single LXDW bow tie.
                Assert.Equal(2, byLayer.OpenFeatureClass("DLTB").FeatureCount(null));
                Assert.Equal(1, byLayer.OpenFeatureClass("LXDW").FeatureCount(null));
                IFeatureClass shapes = ((IFeatureWorkspace)TestData.OpenWorkspace(taskDir)).OpenFeatureClass("错误图形_gon");
                Assert.Equal(1, shapes.FeatureCount(null));
                IFeature shape = shapes.Search(null, false).NextFeature();
                Assert.Equal(esriGeometryType.esriGeometryPolygon, shape.Shape.GeometryType);
                // The error shape carries the item name and the checked layer as attributes.
                Assert.Equal("面自相交", shape.get_Value(shapes.FindField(GenerateSpaceData.CON_CHECKITEMNAME)));
                Assert.Equal("LXDW", shape.get_Value(shapes.FindField(GenerateSpaceData.CON_CHECKLAYER)));
            }
        }

        /// <summary>Exporting the same layer twice leaves the source class's fields as they were, and both copies get the error fields once.</summary>
        [Fact]
        public void ErrorLayerExportKeepsTheSourceFields()
        {
            string dir = TestData.NewFolder();
            IFeatureClass src = TestData.AddFeatureClass(TestData.NewWorkspace(Path.Combine(dir, "src.mdb")), "DLTB", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("DLMC") }, new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田" });
            // The field count is read before the export so the test can show that
            // CreateFeatureClass, which takes src by ref, does not add the error fields to the
            // source class.
            int before = src.Fields.FieldCount;
            IFeatureWorkspace target = (IFeatureWorkspace)TestData.NewWorkspace(Path.Combine(dir, "out.mdb"));

            IFeatureClass first = ExportUtility.CreateFeatureClass(ref src, ref target, "DLTB", "");
            // A second copy into the same target under another name must get the same field set as
            // the first copy, so the error fields are added exactly once per copy.
            IFeatureClass second = ExportUtility.CreateFeatureClass(ref src, ref target, "DLTB2", "");

            Assert.Equal(before, src.Fields.FieldCount);
            Assert.Equal(first.Fields.FieldCount, second.Fields.FieldCount);
        }

        /// <summary>The error copy of a layer with no attribute of its own still carries the error's description, rule and layer.</summary>
        [Fact]
        public void ErrorCopyOfLayerWithoutAttributesKeepsErrorFields()
        {
            string dir = TestData.NewFolder();
            // The layer has no attribute fields of its own, only its geometry, so the error fields
            // are all the copy has beyond that.
            IFeatureClass src = TestData.AddFeatureClass(TestData.NewWorkspace(Path.Combine(dir, "data.mdb")), "LXDW", esriGeometryType.esriGeometryPolygon,
                new (string, esriFieldType)[0], new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))" });
            IFeatureWorkspace target = (IFeatureWorkspace)TestData.NewWorkspace(Path.Combine(dir, "errors.mdb"));
            IFeatureClass tar = ExportUtility.CreateFeatureClass(ref src, ref target, "LXDW", "");
            DataTable errors = new DataTable();
            errors.Columns.Add("ErrorOID", typeof(int));
            errors.Columns.Add("ErrorOldOID", typeof(int));
            // The remaining columns are added as text.
            foreach (string c in new[] { "LayerName", "Rule", "ErrorDes", "ErrorLevel" }) errors.Columns.Add(c);
            // The row holds the new OID 1, the source OID 1, the layer "LXDW_面", rule 2001, the
            // description and the level.
            errors.Rows.Add(1, 1, "LXDW_面", "2001", "面自相交", "重");

            TransferResult result;
            Assert.True(new ErrorFeatureCopyOp().CopyFeatures(src, tar, errors.Select(), out result));

            // The stored LayerName is "LXDW", without the "_面" that the error row carries.
            Assert.Equal(new object[] { "面自相交", "2001", "LXDW" }, DirectCallData.Rows((ESRI.ArcGIS.Geodatabase.ITable)tar, "ErrorDes", "Rule", "LayerName").Single());
        }

        /// <summary>The delineation report's header row 2 holds 划出's 小计 alone and one 其中：耕地 cell over its four columns.</summary>
        [Fact]
        public void AreaReportHeaderJoinsTheFourCultivatedLandCells()
        {
            string root = TestData.NewFolder();
            // The data sits under three nested folders whose names give region codes and names;
            // the report reads its location from this path.
            string data = Path.Combine(root, "450000广西壮族自治区第07批", "450100南宁市", "450102兴宁区", "data.mdb");
            TestData.NewWorkspace(data);
            CheckTask task = TestData.OpenTask(root, data, TestData.Scheme("方案"));
            string doc = Path.Combine(root, "report.doc");

            // The builder is given the task list and the output path before CreatReoprt writes the
            // document.
            new ExportAreaReportEx { CheckTaskList = new System.Collections.Generic.List<CheckTask> { task }, FullName = doc }.CreatReoprt();

            using (FileStream fs = File.OpenRead(doc))
            {
                // From the second row of the first table, the tenth cell onward, each cell becomes
                // "text:span". A cell without a gridSpan element spans one column.
                string[] row2 = new XWPFDocument(fs).Tables[0].Rows[1].GetTableCells().Skip(9)
                    .Select(c => c.GetText() + ":" + (c.GetCTTc().tcPr.gridSpan == null ? "1" : c.GetCTTc().tcPr.gridSpan.val)).ToArray();
                Assert.Equal(new[] { "小计:1", "其中：耕地:4", "其中：建设用地:1", "其中：其他用地:1" }, row2);
            }
        }

        /// <summary>查看方案 lists the task scheme's category, item and rule.</summary>
        [Fact]
        public void SchemeViewListsTheSchemeItems()
        {
            using (CheckedTaskSession s = new CheckedTaskSession())
            {
                s.Start();
                string[] nodes = null;
                WorkAreaData.WhenShown<FormViewScheme>(dlg =>
                {
                    // Flatten gives the whole tree in pre-order, so the scheme's root node comes
                    // first.
                    nodes = Flatten(dlg.SchemeTree.Nodes).Select(n => n.Text).ToArray();
                    dlg.Close();
                });
                s.Click("ViewScheme");
                Assert.NotNull(nodes);
                Assert.Equal("方案", nodes[0]);
                Assert.Contains("类别", nodes);
                Assert.Contains("1001 地类名称非空", nodes);
                // Five nodes in all, counting the scheme, the category, the item and the nodes
                // under it.
                Assert.Equal(5, nodes.Length);
            }
        }

        /// <summary>
        /// Depth-first, pre-order: each node comes before its descendants, and siblings stay in
        /// tree order.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Flatten(n.Nodes)));

        /// <summary>Error shapes written a second time to the same path report failure, as the class of that name is there already.</summary>
        [Fact]
        public void ErrorShapesWrittenAgainToTheSamePathReportFailure()
        {
            string shp = Path.Combine(TestData.NewFolder(), "错误图形.shp");
            ESRI.ArcGIS.Carto.IElement element = new ESRI.ArcGIS.Carto.PolygonElementClass();
            element.Geometry = TestData.Geometry("POLYGON((0 0,6 0,6 2,0 2,0 0))", esriGeometryType.esriGeometryPolygon);
            // One error, located by a polygon element 6 by 2.
            var errors = new System.Collections.Generic.List<ICheckError> { new CheckError { CheckItemName = "面自相交", ErrorLocateInfo = new ErrorLoactionInfo { Element = element } } };
            ISpatialReference sr = new UnknownCoordinateSystemClass();
            // The first write returns 0. The class is named with the _gon suffix even though the
            // geometry type argument is Point.
            Assert.Equal(0, new GenerateShapeFile(shp, errors, sr, esriGeometryType.esriGeometryPoint).CreateSpaceData());
            // The second write to the same path returns 3, and the feature count below shows it
            // added nothing: the class still holds one feature.
            Assert.Equal(3, new GenerateShapeFile(shp, errors, sr, esriGeometryType.esriGeometryPoint).CreateSpaceData());
            Assert.Equal(1, ((IFeatureWorkspace)TestData.OpenWorkspace(Path.GetDirectoryName(shp))).OpenFeatureClass("错误图形_gon").FeatureCount(null));
        }
    }
}
