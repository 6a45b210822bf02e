/*
 * Calls public entry points of the checker's UI and core assemblies directly and checks their
 * visible results. These cover scheme files created, saved, opened and deleted, and
 * delivery-folder trees graded by the two structure builders. They also cover planning sheets
 * imported from Excel into geodatabase tables, features copied or converted between workspaces,
 * and stored errors listed, exported to XML and located on a map. The rest cover table previews,
 * raster property export, link-point commands, logs and users. Most tests build their data in a
 * fresh folder through TestData, and any dialog a call opens is answered beforehand through the
 * DirectCallData or CheckedTaskSession hooks, so those registrations must come before the call.
 * Tests that write into the shared scheme or model folders delete or restore their files in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using NPOI.HSSF.UserModel;
using IWorkbook = NPOI.SS.UserModel.IWorkbook;
using ISheet = NPOI.SS.UserModel.ISheet;
using ITable = ESRI.ArcGIS.Geodatabase.ITable;
using Valralia.ADF.GIS;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerUI;
using Valralia.ADF.GIS.CheckerUI.Log;
using Valralia.ADF.GIS.CheckerUI.Runtime;
using Valralia.ADF.GIS.CheckerUI.Runtime.LogManager;
using Valralia.ADF.MIS.DB.Public;
using Xunit;

namespace Valralia.Tests.DirectCalls
{
    /// <summary>Public calls of the UI part that the program does not reach.</summary>
    public class DirectCallTests
    {
        /// <summary>A scheme is named in FormNew, saved, and opened again through the open dialog.</summary>
        [Fact]
        public void SchemeIsCreatedSavedAndOpenedAgain()
        {
            // Creates the system folders first, because the scheme file below is written into
            // SchemeFolder.
            SystemPathUtility.EnsureSysDirectorys();
            // Six hex characters of a new Guid give a different scheme name on each run, so it
            // cannot clash with a scheme already saved there.
            string name = "scheme_" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // SchemeFolder is held with backslashes; swapping them for the platform separator
            // gives the path that the assertions and the finally block use.
            string file = Path.Combine(SystemPathUtility.SchemeFolder.Replace('\\', Path.DirectorySeparatorChar), name + ".ckschm");
            try
            {
                string created;
                // Registers a handler for the next FormNew shown. It types the name and accepts,
                // so Create returns without a user and reports that name through its out
                // parameter.
                DirectCallData.WhenDialog<FormNew>(f => { f.CheckOMName = name; f.Accept(); });
                Assert.True(CheckOMUtility.Create(enumCheckOMType.CheckScheme, out created));
                Assert.Equal(name, created);

                // Save writes <name>.ckschm into the scheme folder, after which GetCheckOMs lists
                // the scheme under its bare name.
                Assert.True(CheckOMUtility.Save(enumCheckOMType.CheckScheme, new CheckScheme { Name = created }, created));
                Assert.True(File.Exists(file));
                Assert.Contains(name, CheckOMUtility.GetCheckOMs(enumCheckOMType.CheckScheme));

                // The open dialog is answered with the saved file. Open then returns the name
                // through its out parameter, along with the scheme read back from disk.
                DirectCallData.WhenFileDialog(file);
                string opened;
                CheckScheme scheme = CheckOMUtility.Open<CheckScheme>(enumCheckOMType.CheckScheme, out opened);
                Assert.Equal(name, opened);
                Assert.Equal(name, scheme.Name);
            }
            finally { File.Delete(file); }
        }

        /// <summary>A delivery folder with one report missing, one with the wrong batch and a stray file, through both tree builders.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DeliveryFolderGivesMissingAndMisnamedFindings(bool batch)
        {
            // The root name carries the code 450101 and batch 07, and the report names inside are
            // graded against them.
            string root = Path.Combine(TestData.NewFolder(), "450101南宁第07批基本农田数据库电子成果数据");
            string docs = Path.Combine(root, "0.省级数据库建设文档");
            Directory.CreateDirectory(docs);
            // Batch 07 matches the root, so this list is Exist. The report below says 08 and is a
            // FileNameError. The pre-check report is never written and is reported Miss, and
            // 说明.txt matches nothing and is More.
            File.WriteAllText(Path.Combine(docs, "450101第07批基本农田数据库汇交资料清单.pdf"), "x");
            File.WriteAllText(Path.Combine(docs, "450101第08批基本农田数据库建设成果报告.pdf"), "x");
            File.WriteAllText(Path.Combine(docs, "说明.txt"), "x");

            // Both builders must give the same grading; the single-file builder gets null for its
            // package and for its third argument.
            ValidDirNode tree = batch ? new DataStructureValidityBatch().CreateFileTree(root, "2020", EnumTreeType.checkData)
                : new DataStructureValidity().CreateFileTree(root, null, null, "2020", EnumTreeType.checkData, enumInputType.enumMdbFile);

            Assert.Equal(EnumVailidFileType.Exist, tree.VailidFileType);
            // The first child of the root is the node for the documents folder.
            ValidDirNode docNode = (ValidDirNode)tree.ChildNodes[0];
            // Child nodes are keyed by name, so each file's state is checked without relying on
            // their order.
            Dictionary<string, EnumVailidFileType> found = docNode.ChildNodes.ToDictionary(n => n.Name, n => n.VailidFileType);
            Assert.Equal(EnumVailidFileType.Exist, found["450101第07批基本农田数据库汇交资料清单.pdf"]);
            Assert.Equal(EnumVailidFileType.FileNameError, found["450101第08批基本农田数据库建设成果报告.pdf"]);
            Assert.Equal(EnumVailidFileType.Miss, found["450101第07批基本农田数据库预检报告.pdf"]);
            Assert.Equal(EnumVailidFileType.More, found["说明.txt"]);
            // There are exactly four nodes, so the misnamed 08 report takes the place of its
            // expected 07 name instead of adding a separate Miss node.
            Assert.Equal(4, found.Count);
            // No city folder was created, so the builder adds a placeholder node named *市, marked
            // Miss.
            Assert.Contains(tree.ChildNodes, n => n.Name == "*市" && n.VailidFileType == EnumVailidFileType.Miss);
        }

        /// <summary>The batch builder goes through a county folder without a vector folder (its stray file is redundant) and a vector folder whose layer is named by its bare key (a name error).</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CountyWithoutVectorFolderOrWithBareLayerNameIsChecked(bool vector)
        {
            SystemPathUtility.EnsureSysDirectorys();
            string root = Path.Combine(TestData.NewFolder(), "450101南宁第07批基本农田数据库电子成果数据");
            // City 450100 and county 450102 share their first four digits, 4501, so the county
            // folder name itself is accepted.
            string county = Path.Combine(root, "450100南宁市", "450102兴宁区");
            Directory.CreateDirectory(county);
            File.WriteAllText(Path.Combine(county, "说明.txt"), "x");
            // Only in the vector case, a workspace is created at 1.矢量数据 holding a polygon class
            // XZQ with field XZQDM; otherwise the county folder holds just the stray file.
            if (vector) TestData.AddFeatureClass(TestData.NewWorkspace(Path.Combine(county, "1.矢量数据")), "XZQ", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("XZQDM") });

            ValidDirNode tree = new DataStructureValidityBatch().CreateFileTree(root, "2020", EnumTreeType.checkData);

            // Walks from the root to the city folder 450100南宁市 and then to its single child, the
            // county node.
            ValidDirNode countyNode = (ValidDirNode)((ValidDirNode)tree.ChildNodes.Single(n => n.Name == "450100南宁市")).ChildNodes.Single();
            Assert.Equal(EnumVailidFileType.More, countyNode.ChildNodes.Single(n => n.Name == "说明.txt").VailidFileType);
            // The layer named only XZQ, its bare key, is graded LayerNameError rather than Exist.
            if (vector)
                Assert.Equal(EnumVailidFileType.LayerNameError, ((ValidDirNode)countyNode.ChildNodes.Single(n => n.Name == "1.矢量数据")).ChildNodes.Single(n => n.Name == "XZQ").VailidFileType);
        }

        /// <summary>A cloned name rule gets its own custom rule: editing the clone's leaves the original as it was.</summary>
        [Fact]
        public void ClonedNameRuleKeepsItsOwnCustomRule()
        {
            NameRuler original = new NameRuler(EnumCustomNameRulerType.String, "JBNT");
            // Clone must copy the CustomNameRuler object as well. If the two shared it, the change
            // on the next line would also show in the original.
            NameRuler clone = original.Clone();
            clone.CustomNameRuler.CustomString = "XZQ";
            Assert.Equal("JBNT", original.CustomNameRuler.CustomString);
            Assert.Equal("XZQ", clone.CustomNameRuler.CustomString);
        }

        /// <summary>The main window's structure check, no task open, asks for a delivery folder and shows its tree, each part with its state (layers by the shipped scheme).</summary>
        [Fact]
        public void StructureCheckShowsMissingRedundantAndMisnamedParts()
        {
            // The session provides a temporary root and holds the main form assigned below, and it
            // is disposed when the block ends.
            using (CheckedTaskSession session = new CheckedTaskSession())
            {
                string root = Path.Combine(session.Root, "450101南宁第07批基本农田数据库电子成果数据");
                string docs = Path.Combine(root, "0.省级数据库建设文档");
                Directory.CreateDirectory(docs);
                // Only the misnamed 08 report and a stray file go into the documents folder, and
                // the pre-check report stays absent.
                File.WriteAllText(Path.Combine(docs, "450101第08批基本农田数据库建设成果报告.pdf"), "x");
                File.WriteAllText(Path.Combine(docs, "说明.txt"), "x");
                // The county's workspace holds DLTB only, so XZQ, which the shipped scheme
                // expects, must come out as Miss.
                IWorkspace ws = TestData.NewWorkspace(Path.Combine(root, "450100南宁市", "450102兴宁区", "1.矢量数据", "4501022020sde.mdb"));
                TestData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("DLBM") });
                // Opens the main window with no task, the state in which the structure command
                // asks for a folder.
                session.Form = WorkAreaData.StartMain();

                // The folder dialog is answered before the click, because the command opens it
                // while handling the click.
                CheckedTaskSession.WhenFolderDialog(root);
                session.Click("CheckDataStructure");
                // Single fails unless the command has left exactly one structure form open.
                FormDataStructureValidity form = Application.OpenForms.OfType<FormDataStructureValidity>().Single();
                // The text box and button are found by type; clicking the button runs the check
                // with the value just typed.
                DirectCallData.Find<TextBox>(form).Text = "2020";
                DirectCallData.Find<Button>(form).PerformClick();

                List<ValidFileSystem> shown = new List<ValidFileSystem>();
                // The delegate is declared as null first so that its body can call itself. It
                // gathers the Tag of every tree node, each parent before its children.
                Action<TreeNodeCollection> collect = null;
                collect = nodes => { foreach (TreeNode n in nodes) { shown.Add((ValidFileSystem)n.Tag); collect(n.Nodes); } };
                collect(DirectCallData.Find<TreeView>(form).Nodes);
                // Each finding is matched by name and state anywhere in the tree, not by its
                // position.
                Assert.Contains(shown, n => n.Name == "450101第07批基本农田数据库预检报告.pdf" && n.VailidFileType == EnumVailidFileType.Miss);
                Assert.Contains(shown, n => n.Name == "说明.txt" && n.VailidFileType == EnumVailidFileType.More);
                Assert.Contains(shown, n => n.Name == "450101第08批基本农田数据库建设成果报告.pdf" && n.VailidFileType == EnumVailidFileType.FileNameError);
                Assert.Contains(shown, n => n.Name == "XZQ" && n.VailidFileType == EnumVailidFileType.Miss);
            }
        }

        /// <summary>FormNew refuses a name already saved (in any case) and empty names; a deleted scheme is gone.</summary>
        [Fact]
        public void UsedSchemeNameIsRefusedAndDeletedSchemeIsGone()
        {
            SystemPathUtility.EnsureSysDirectorys();
            string name = "UsedName_" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string file = Path.Combine(SystemPathUtility.SchemeFolder.Replace('\\', Path.DirectorySeparatorChar), name + ".ckschm");
            try
            {
                // Saving a scheme under this name makes the name taken before FormNew is tried.
                Assert.True(CheckOMUtility.Save(enumCheckOMType.CheckScheme, new CheckScheme { Name = name }, name));
                // FormNew is built directly, with the scheme type and label, and is never shown,
                // so Accept can be called several times in a row.
                using (FormNew form = new FormNew { CheckOMType = enumCheckOMType.CheckScheme, LabelName = CheckOMUtility.CheckScheme })
                {
                    // The upper-cased name still counts as taken, so the comparison ignores case.
                    // A refused Accept leaves DialogResult at None.
                    form.CheckOMName = name.ToUpper();
                    form.Accept();
                    Assert.Equal(DialogResult.None, form.DialogResult);
                    // A name made only of spaces is refused as empty.
                    form.CheckOMName = "  ";
                    form.Accept();
                    Assert.Equal(DialogResult.None, form.DialogResult);
                    // A free name is accepted and sets DialogResult to OK.
                    form.CheckOMName = name + "_2";
                    form.Accept();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }

                // DelCheckOM removes the file, and the name disappears from the listing.
                Assert.True(CheckOMUtility.DelCheckOM(name, enumCheckOMType.CheckScheme));
                Assert.False(File.Exists(file));
                Assert.DoesNotContain(name, CheckOMUtility.GetCheckOMs(enumCheckOMType.CheckScheme));
            }
            finally { File.Delete(file); }
        }

        /// <summary>A data model set as default is the default read back.</summary>
        [Fact]
        public void DefaultModelIsSavedAndReadBack()
        {
            SystemPathUtility.EnsureSysDirectorys();
            // The default model lives under the program folder, shared by every run, so its bytes
            // are kept first and put back in finally.
            string file = Path.Combine(Application.StartupPath, "DataModel", "default.ckdst");
            byte[] before = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                // Saved as default under the name 模型, it is read back as default.ckdst with its
                // Name set to default, not to the name given.
                CheckOMUtility.SaveAsDefault(enumCheckOMType.DataModel, new CheckDataStruct { Name = "模型" }, "模型");

                string name;
                object back = CheckOMUtility.GetDefaultCheckOM(enumCheckOMType.DataModel, out name);
                Assert.Equal("default.ckdst", name);
                Assert.Equal("default", Assert.IsType<CheckDataStruct>(back).Name);
            }
            finally
            {
                // Restores the earlier default, or removes the file when none existed before.
                if (before != null) File.WriteAllBytes(file, before); else File.Delete(file);
            }
        }

        /// <summary>The last scheme named in the shipped LastScheme.ini (its name ends with the input type) is loaded for that input.</summary>
        [Fact]
        public void LastSchemeIsLoadedForItsInputType()
        {
            SystemPathUtility.EnsureSysDirectorys();
            // The shipped LastScheme.ini names one scheme for mdb and one for shp input but none
            // for VCT input, so LoadScheme returns null there.
            Assert.Equal("基本检查方案mdb", Util.LoadScheme(enumInputType.enumMdbFile).Name);
            Assert.Equal("基本检查方案shp", Util.LoadScheme(enumInputType.enumShapeFile).Name);
            Assert.Null(Util.LoadScheme(enumInputType.enumVCTFile));
        }

        /// <summary>A wrong root name stops the check; a city folder without counties lacks them; a county folder must share the city's first four digits.</summary>
        [Theory]
        [InlineData("450101南宁第7批基本农田数据库电子成果数据", null, null, EnumVailidFileType.FloderNameError)]
        [InlineData("450101南宁第07批基本农田数据库电子成果数据", "450100南宁市", null, EnumVailidFileType.Exist)]
        [InlineData("450101南宁第07批基本农田数据库电子成果数据", "450100南宁市", "450202城中区", EnumVailidFileType.FloderNameError)]
        internal void DeliveryFolderNamesAreChecked(string rootName, string city, string county, EnumVailidFileType expected)
        {
            // There are three cases. The batch written 第7批 instead of two digits makes the root a
            // FloderNameError with no children. A city without counties is Exist with a
            // placeholder. County 450202 fails because 4502 differs from the city's 4501.
            string root = Path.Combine(TestData.NewFolder(), rootName);
            Directory.CreateDirectory(root);
            // City and county folders are created only when the case supplies them.
            if (city != null) Directory.CreateDirectory(Path.Combine(root, city));
            if (county != null) Directory.CreateDirectory(Path.Combine(root, city, county));

            // A package named 模板 is passed. The documents folder is never created, so in both city
            // cases the first child is Miss.
            ValidDirNode tree = new DataStructureValidity().CreateFileTree(root, new DataPackage { Name = "模板" }, null, "2020", EnumTreeType.checkData, enumInputType.enumMdbFile);

            // With a bad root name the builder stops at once, leaving the tree with its state and
            // no children.
            if (city == null)
            {
                Assert.Equal(expected, tree.VailidFileType);
                Assert.Empty(tree.ChildNodes);
                return;
            }
            Assert.Equal(EnumVailidFileType.Miss, tree.ChildNodes[0].VailidFileType);
            ValidDirNode cityNode = (ValidDirNode)tree.ChildNodes.Single(n => n.Name == city);
            if (county != null)
            {
                Assert.Equal(EnumVailidFileType.Exist, cityNode.VailidFileType);
                Assert.Equal(expected, cityNode.ChildNodes.Single(n => n.Name == county).VailidFileType);
                return;
            }
            Assert.Equal(expected, cityNode.VailidFileType);
            // A city folder without counties gets one placeholder child, *县, marked Miss, while
            // the city itself stays Exist.
            Assert.Equal("*县", cityNode.ChildNodes.Single().Name);
            Assert.Equal(EnumVailidFileType.Miss, cityNode.ChildNodes.Single().VailidFileType);
        }

        /// <summary>A planning sheet's indicator lands in its table with its dictionary code; old rows, the total row and indicators not in the dictionary are not kept.</summary>
        [Fact]
        public void ExcelSheetLandsInItsTable()
        {
            string dir = TestData.NewFolder();
            string xls = Path.Combine(dir, "ghkzzb.xls");
            IWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            // The rows are a title, a header, the indicator names from column 1, one county's
            // values and a 合计 total row. 未列指标 has no entry in the dictionary inserted below.
            string[][] cells = { new[] { "规划控制指标表" }, new[] { "行政区", "规划指标" }, new[] { "", "耕地保有量", "未列指标" }, new[] { "某县", "1200", "5" }, new[] { "合计", "1200", "5" } };
            for (int i = 0; i < cells.Length; i++)
                for (int j = 0; j < cells[i].Length; j++)
                    (sheet.GetRow(i) ?? sheet.CreateRow(i)).CreateCell(j).SetCellValue(cells[i][j]);
            using (FileStream fs = File.Create(xls)) book.Write(fs);

            IWorkspace ws = TestData.NewWorkspace(Path.Combine(dir, "gh.mdb"));
            // The table starts with one row whose XZQDM is old; that row must be gone after the
            // import.
            TestData.AddTable(ws, "T_GHKZZB", new[] { TestData.F("XZQDM"), TestData.F("ZBLXDM"), TestData.F("MJ", esriFieldType.esriFieldTypeDouble) },
                new object[] { "old", "0", 1.0 });

            Excel2Mdb import = new Excel2Mdb();
            import.XZQDM = "450101";
            string dic = Path.Combine(dir, "error.mdb");
            // The dictionary lives in a copy of the template error.mdb. InitDB opens the copy, and
            // the inserts below then go through DBHelper.GlobalDBHelper.
            File.Copy(Path.Combine(Application.StartupPath, "Template", "error.mdb"), dic);
            Assert.True(CommonUtil.InitDB(dic));
            DBHelper.GlobalDBHelper.DoSQL("insert into DicManager(F_DICKEY,F_DICNAME) values ('GHZB','规划主要控制指标代码')");
            // Only 耕地保有量 gets a code, 101, under the key GHZB. The import writes that code, not
            // the name, into ZBLXDM.
            DBHelper.GlobalDBHelper.DoSQL("insert into DicDetail(F_ID,F_COCE,F_NAME,F_DICKEY) values (1,'101','耕地保有量','GHZB')");

            import.GHKZZBB2Mdb(xls, ws, "GHKZZB");

            List<object[]> rows = DirectCallData.Rows(((IFeatureWorkspace)ws).OpenTable("T_GHKZZB"), "XZQDM", "ZBLXDM", "MJ");
            Assert.Single(rows);
            // The single stored row has the XZQDM set on the importer rather than the sheet's
            // county name, code 101, and the text 1200 stored as the double 1200.0.
            Assert.Equal(new object[] { "450101", "101", 1200.0 }, rows[0]);
        }

        /// <summary>In the main indicator sheet a name or attribute not in the dictionary skips only its row or field; the rows after it are stored.</summary>
        [Fact]
        public void IndicatorSheetKeepsRowsAfterAnUnknownName()
        {
            string dir = TestData.NewFolder();
            string xls = Path.Combine(dir, "zykzzb.xls");
            // There are three data rows. The first has an unknown indicator name and is skipped.
            // The second is 耕地保有量 with an empty 目标年 cell and an unknown attribute. The third is a
            // complete 基本农田保护面积 row.
            string[][] cells = { new[] { "主要控制指标表" }, new[] { "指标", "基期年", "目标年", "规划目标年", "属性" }, new[] { "", "面积", "面积", "面积", "" },
                new[] { "未列指标", "1", "2", "3", "约束性" }, new[] { "耕地保有量", "1200", "", "1000", "未列属性" }, new[] { "基本农田保护面积", "900", "850", "800", "约束性" } };
            DirectCallData.WriteSheet(xls, cells);

            IWorkspace ws = TestData.NewWorkspace(Path.Combine(dir, "gh.mdb"));
            esriFieldType d = esriFieldType.esriFieldTypeDouble;
            TestData.AddTable(ws, "T_ZYKZZB", new[] { TestData.F("XZQDM"), TestData.F("ZBDM"), TestData.F("JQNMJ", d), TestData.F("JQMBNMJ", d), TestData.F("GHMBNMJ", d), TestData.F("ZBSXDM") });

            Excel2Mdb import = new Excel2Mdb();
            import.XZQDM = "450101";
            string dic = Path.Combine(dir, "error.mdb");
            File.Copy(Path.Combine(Application.StartupPath, "Template", "error.mdb"), dic);
            Assert.True(CommonUtil.InitDB(dic));
            DBHelper.GlobalDBHelper.DoSQL("insert into DicManager(F_DICKEY,F_DICNAME) values ('ZB','规划主要控制指标代码')");
            DBHelper.GlobalDBHelper.DoSQL("insert into DicManager(F_DICKEY,F_DICNAME) values ('SX','规划主要控制指标属性代码')");
            DBHelper.GlobalDBHelper.DoSQL("insert into DicDetail(F_ID,F_COCE,F_NAME,F_DICKEY) values (1,'101','耕地保有量','ZB')");
            DBHelper.GlobalDBHelper.DoSQL("insert into DicDetail(F_ID,F_COCE,F_NAME,F_DICKEY) values (2,'102','基本农田保护面积','ZB')");
            // Two indicator codes are stored under ZB, and one attribute code, 1 for 约束性, is
            // stored under SX.
            DBHelper.GlobalDBHelper.DoSQL("insert into DicDetail(F_ID,F_COCE,F_NAME,F_DICKEY) values (3,'1','约束性','SX')");

            import.TDLYZYTKZBB2Mdb(xls, ws, "ZYKZZB");

            List<object[]> rows = DirectCallData.Rows(((IFeatureWorkspace)ws).OpenTable("T_ZYKZZB"), "XZQDM", "ZBDM", "JQNMJ", "JQMBNMJ", "GHMBNMJ", "ZBSXDM");
            // The unknown name drops only its own row, so both rows after it are stored.
            Assert.Equal(2, rows.Count);
            // The empty 目标年 cell is stored as 0.0, and the unknown attribute leaves only ZBSXDM as
            // DBNull while the rest of the row is kept.
            Assert.Equal(new object[] { "450101", "101", 1200.0, 0.0, 1000.0, DBNull.Value }, rows[0]);
            Assert.Equal(new object[] { "450101", "102", 900.0, 850.0, 800.0, "1" }, rows[1]);
        }

        /// <summary>A sheet read with its header row as column names keeps its rows when an area cell is empty.</summary>
        [Fact]
        public void SheetWithEmptyAreaCellIsRead()
        {
            string xls = Path.Combine(TestData.NewFolder(), "mj.xls");
            // The header is ZBDM and JQNMJ, followed by 101 with an empty area and 102 with 12.5.
            string[][] cells = { new[] { "ZBDM", "JQNMJ" }, new[] { "101", "" }, new[] { "102", "12.5" } };
            DirectCallData.WriteSheet(xls, cells);

            DataTable table = Excel2Mdb.GetExcelTableByComEx(xls, 1);

            Assert.NotNull(table);
            // Flattened row by row, ZBDM stays text, the empty cell reads as DBNull and 12.5 as a
            // double. The row with the empty cell is not dropped.
            Assert.Equal(new object[] { "101", DBNull.Value, "102", 12.5 }, table.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray).ToArray());
        }

        /// <summary>A personal geodatabase is created and a shapefile's features copied into it, a field renamed by the map.</summary>
        [Fact]
        public void PersonalGeodatabaseReceivesShapefileFeatures()
        {
            string dir = TestData.NewFolder();
            string shpDir = Path.Combine(dir, "shp");
            Directory.CreateDirectory(shpDir);
            // Two 10 by 10 squares side by side, with DLMC values 水田 and 旱地 and BZ values a and b.
            IFeatureClass src = TestData.AddFeatureClass(TestData.OpenWorkspace(shpDir), "DLTB", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("DLMC"), TestData.F("BZ") },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田", "a" },
                new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", "旱地", "b" });

            IWorkspace pgdb = new NewDataBase().CreateNewDatabase_PGDB(dir + "\\new.mdb"); // the program's path form
            Assert.NotNull(pgdb);
            Assert.True(File.Exists(Path.Combine(dir, "new.mdb")));
            // The target class is created from the source's definition and is reopened below under
            // the source's name, DLTB.
            IFeatureClass tar = new CreateOp().CreateSimpleFeatCls(pgdb, src);
            Assert.NotNull(tar);
            FieldNameMap map = new FieldNameMap();
            // The pair fills target field BZ from source field DLMC, so after the copy BZ holds 水田
            // and 旱地 instead of a and b.
            map.Add("BZ", "DLMC");

            // The return value is the number of features copied.
            Assert.Equal(2, CopyOp.CopyFeatures(src, tar, null, map, true));

            IFeatureClass back = ((IFeatureWorkspace)TestData.OpenWorkspace(Path.Combine(dir, "new.mdb"))).OpenFeatureClass("DLTB");
            List<object[]> rows = DirectCallData.Rows((ITable)back, "BZ");
            Assert.Equal(new[] { "水田", "旱地" }, rows.Select(r => r[0]).ToArray());
            // Feature 2 is the second square, 10 by 10, so its area is 100 to six decimal places.
            Assert.Equal(100.0, ((IArea)back.GetFeature(2).Shape).Area, 6);
        }

        /// <summary>The data tool copies a shapefile into a personal geodatabase class: same-named fields by default, else by the field pairs given.</summary>
        [Theory]
        [InlineData(null, "水田", "")]
        [InlineData("DLMC>BZ", "", "水田")]
        public void DataToolCopiesFieldsByNameOrByPairs(string pair, string expectedDlmc, string expectedBz)
        {
            // With no pairs, the same-named DLMC is copied and BZ stays empty. With the pair
            // DLMC>BZ, source DLMC goes into BZ and target DLMC stays empty.
            string dir = TestData.NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "shp"));
            IFeatureClass src = TestData.AddFeatureClass(TestData.OpenWorkspace(Path.Combine(dir, "shp")), "DLTB", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("DLMC") }, new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田" });
            IFeatureClass tar = TestData.AddFeatureClass(TestData.NewWorkspace(Path.Combine(dir, "t.mdb")), "DLTB", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("DLMC"), TestData.F("BZ") });
            System.Collections.ArrayList pairs = null;
            if (pair != null)
                pairs = new System.Collections.ArrayList { new Valralia.ADF.GIS.Utility.SrcVsDesField { srcName = pair.Split('>')[0], desName = pair.Split('>')[1] } };

            Assert.True(DataProcessToolSeal.CopyFeatures(ref src, ref tar, pairs));

            object[] row = DirectCallData.Rows((ITable)tar, "DLMC", "BZ").Single();
            // DBNull becomes an empty string, so an empty field compares equal whether it is
            // stored as null or as empty text.
            Assert.Equal(expectedDlmc, Convert.ToString(row[0] is DBNull ? "" : row[0]));
            Assert.Equal(expectedBz, Convert.ToString(row[1] is DBNull ? "" : row[1]));
            // Geometry is copied as well: feature 1 is the 10 by 10 square.
            Assert.Equal(100.0, ((IArea)tar.GetFeature(1).Shape).Area, 6);
        }

        /// <summary>Copying or converting a shapefile's features into a personal geodatabase class keeps the values of the fields both hold.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DataToolKeepsAttributesOfCommonFields(bool convert)
        {
            string dir = TestData.NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "shp"));
            // Both classes get the same three fields, so every field is common to source and
            // target.
            var fields = new[] { TestData.F("DLBM"), TestData.F("DLMC"), TestData.F("TBMJ", esriFieldType.esriFieldTypeDouble) };
            IFeatureClass src = TestData.AddFeatureClass(TestData.OpenWorkspace(Path.Combine(dir, "shp")), "DLTB", esriGeometryType.esriGeometryPolygon,
                fields, new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "011", "水田", 100.0 });
            IFeatureClass tar = TestData.AddFeatureClass(TestData.NewWorkspace(Path.Combine(dir, "t.mdb")), "DLTB", esriGeometryType.esriGeometryPolygon, fields);

            // ConvertFeature and CopyFeatures without pairs must leave the same stored row.
            Assert.True(convert ? DataProcessToolSeal.ConvertFeature(src, tar) : DataProcessToolSeal.CopyFeatures(ref src, ref tar));

            Assert.Equal(new object[] { "011", "水田", 100.0 }, DirectCallData.Rows((ITable)tar, "DLBM", "DLMC", "TBMJ").Single());
        }

        /// <summary>A personal geodatabase's feature class is converted into a feature dataset of a file geodatabase, with its features and attributes.</summary>
        [Fact]
        public void GeodatabaseClassIsConvertedIntoAnother()
        {
            string dir = TestData.NewFolder();
            IFeatureClass src = TestData.AddFeatureClass(TestData.NewWorkspace(Path.Combine(dir, "a.mdb")), "DLTB", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("DLMC") }, new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田" }, new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", "旱地" });
            IFeatureWorkspace target = (IFeatureWorkspace)TestData.NewWorkspace(Path.Combine(dir, "b.gdb"));
            // The target holds a dataset JBNT, created with an unknown coordinate system.
            target.CreateFeatureDataset("JBNT", new UnknownCoordinateSystemClass());

            // The second argument is null, and the class is written as DLTB2 into dataset JBNT.
            Assert.True(DataProcessToolSeal.ConvertFeatureData(src, null, ref target, esriSpatialRelEnum.esriSpatialRelIntersects, "DLTB2", "JBNT"));

            IFeatureClass back = ((IFeatureWorkspace)TestData.OpenWorkspace(Path.Combine(dir, "b.gdb"))).OpenFeatureClass("DLTB2");
            // The new class sits in JBNT and keeps both features' DLMC values in source order.
            Assert.Equal("JBNT", back.FeatureDataset.Name);
            Assert.Equal(new[] { "水田", "旱地" }, DirectCallData.Rows((ITable)back, "DLMC").Select(r => r[0]).ToArray());
        }

        /// <summary>Converting into a feature dataset the target does not hold puts the class straight into the workspace.</summary>
        [Fact]
        public void GeodatabaseClassIsConvertedIntoTheWorkspaceWhenTheDatasetIsMissing()
        {
            string dir = TestData.NewFolder();
            IFeatureClass src = TestData.AddFeatureClass(TestData.NewWorkspace(Path.Combine(dir, "a.mdb")), "DLTB", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("DLMC") }, new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田" });
            IFeatureWorkspace target = (IFeatureWorkspace)TestData.NewWorkspace(Path.Combine(dir, "b.gdb"));

            // The same call is made, but this target holds no JBNT dataset.
            Assert.True(DataProcessToolSeal.ConvertFeatureData(src, null, ref target, esriSpatialRelEnum.esriSpatialRelIntersects, "DLTB2", "JBNT"));

            IFeatureClass back = ((IFeatureWorkspace)TestData.OpenWorkspace(Path.Combine(dir, "b.gdb"))).OpenFeatureClass("DLTB2");
            // A null FeatureDataset shows the class was placed at the workspace's top level.
            Assert.Null(back.FeatureDataset);
            Assert.Equal("水田", DirectCallData.Rows((ITable)back, "DLMC").Single()[0]);
        }

        /// <summary>The stored errors of a check item are listed in the error list and exported to XML from its toolbar.</summary>
        [Fact]
        public void ErrorListExportsStoredErrorsToXml()
        {
            string dir = TestData.NewFolder();
            // The task's data path does not exist; the task is opened so the errors added below
            // have a task to be stored with.
            TestData.OpenTask(dir, "/nowhere/data.mdb", TestData.Scheme("方案"));
            Assert.True(new CheckError { CheckItemCode = "2001", CheckItemName = "面积非空", LayerName = "DLTB", ErrorDescription = "面积为空", ErrorFeatureOID = 3, Classify = enumCheckErrorType.AutoCheck }.Add());
            Assert.True(new CheckError { CheckItemCode = "2001", CheckItemName = "面积非空", LayerName = "DLTB", ErrorDescription = "面积为零", ErrorFeatureOID = 7, Classify = enumCheckErrorType.AutoCheck }.Add());
            // A third error, under item 3001, must stay out of the list filtered by 2001.
            Assert.True(new CheckError { CheckItemCode = "3001", CheckItemName = "编码唯一", LayerName = "XZQ", ErrorDescription = "编码重复", ErrorFeatureOID = 1, Classify = enumCheckErrorType.AutoCheck }.Add());
            string xml = Path.Combine(dir, "errors.xml");

            using (UCErrorList list = new UCErrorList())
            {
                // Lists only the AutoCheck errors of item 2001, which are the two added above.
                list.ShowErrors("2001", enumCheckErrorType.AutoCheck);
                Assert.Equal(2, list.Errors.Count);
                // Answers the save dialog that the export button opens.
                DirectCallData.WhenFileDialog(xml);
                // The toolbar button captioned 导出XML is found by its text and clicked.
                DirectCallData.Find<ToolStrip>(list).Items.Cast<ToolStripItem>().Single(i => i.Text == "导出XML").PerformClick();
            }

            XElement[] errors = XDocument.Load(xml).Root.Elements().ToArray();
            Assert.Equal(2, errors.Length);
            Func<XElement, string, string> value = (e, n) => e.Elements().First(x => x.Name.LocalName == n).Value;
            // Values are sorted before comparing, because the export order is not part of the
            // check.
            Assert.Equal(new[] { "面积为空", "面积为零" }, errors.Select(e => value(e, "ErrorDescription")).OrderBy(v => v).ToArray());
            Assert.Equal(new[] { "3", "7" }, errors.Select(e => value(e, "ErrorFeatureOID")).OrderBy(v => v).ToArray());
            // A fresh manager, given no errors, returns false and creates no file.
            Assert.False(new CheckResultManager().ExportToXML(Path.Combine(dir, "none.xml")));
            Assert.False(File.Exists(Path.Combine(dir, "none.xml")));
        }

        /// <summary>An error of the current task is located: its layer joins the map and the view zooms to the source feature.</summary>
        [Fact]
        public void ErrorIsLocatedOnTheMap()
        {
            string dir = TestData.NewFolder();
            string mdb = Path.Combine(dir, "data.mdb");
            TestData.AddFeatureClass(TestData.NewWorkspace(mdb), "DLTB", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("DLMC") },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田" }, new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", "旱地" });
            CheckTask task = TestData.OpenTask(dir, mdb, TestData.Scheme("方案"));
            // OID 2 is the second square, spanning 10 to 20 by 0 to 10, and TaskDataFile ties the
            // error to the task's data file.
            CheckError error = new CheckError { LayerName = "DLTB", ErrorFeatureOID = 2, ErrorOldOID = 2, TaskDataFile = task.DataSource.DLGDataSource.DataFileName };

            using (ESRI.ArcGIS.Controls.AxMapControl map = new ESRI.ArcGIS.Controls.AxMapControl())
            {
                MapManager mapManager = new MapManager();
                mapManager.SetMapControl(map);
                new CheckResultManager { Mapmanager = mapManager }.LocateError(error);

                // The layer is named after the layer name, an underscore and the task name, and it
                // is the first layer in the map.
                Assert.Equal("DLTB_" + task.Name, map.Map.get_Layer(0).Name);
                // Worked through: the 10 by 10 square centred at (15,5) grows 1.5 times to 15 by
                // 15. It then widens to 20 by 15 to fit 4:3, giving X from 5 to 25 and Y from -2.5
                // to 12.5.
                ESRI.ArcGIS.Geometry.IEnvelope view = map.ActiveView.Extent;
                Assert.Equal(new[] { -2.5, 12.5 }, new[] { view.YMin, view.YMax }); // the feature's extent 1.5 times, fitted to the 4:3 control
                Assert.Equal(new[] { 5.0, 25.0 }, new[] { view.XMin, view.XMax });
            }
        }

        /// <summary>A personal geodatabase table is found by its catalog path and previewed row by row.</summary>
        [Fact]
        public void TablePreviewsItsRows()
        {
            string mdb = Path.Combine(TestData.NewFolder(), "data.mdb");
            IWorkspace ws = TestData.NewWorkspace(mdb);
            TestData.AddTable(ws, "GDMJ", new[] { TestData.F("XZQDM"), TestData.F("MJ", esriFieldType.esriFieldTypeDouble) },
                new object[] { "450101", 12.5 }, new object[] { "450102", 7.0 }, new object[] { "450103", 3.25 });

            // The catalog path is the mdb file path followed by the table name.
            ITable table = DataPreview.GetTable(Path.Combine(mdb, "GDMJ"), EnumCatalogDataType.PGDBTable);
            Assert.NotNull(table);
            using (UCPreviewTable preview = new UCPreviewTable())
            {
                // Init, SourceTable and BoundData are called in this order before the grid holds
                // any data.
                preview.Init();
                preview.SourceTable = table;
                preview.BoundData();
                DevExpress.XtraGrid.GridControl grid = DirectCallData.Find<DevExpress.XtraGrid.GridControl>(preview);
                // The grid's source is a DataView, and its Table holds the rows loaded.
                DataTable shown = ((DataView)grid.DataSource).Table;
                Assert.Equal(3, shown.Rows.Count);
                Assert.Equal("450102", shown.Rows[1]["XZQDM"].ToString());
                // MJ comes back as a double, 3.25 in the third row.
                Assert.Equal(3.25, Convert.ToDouble(shown.Rows[2]["MJ"]));
            }
        }

        /// <summary>A feature class (personal geodatabase or shapefile) previews its rows, the shape column as its geometry kind.</summary>
        [Theory]
        [InlineData("data.mdb", EnumCatalogDataType.PGDBFeatureClass, "DLTB")]
        [InlineData("shp", EnumCatalogDataType.Shapefile, "DLTB.shp")]
        public void FeatureClassPreviewsItsRows(string container, EnumCatalogDataType type, string item)
        {
            // The mdb case creates a personal geodatabase, while the shapefile case opens a plain
            // folder, whose item is then DLTB.shp.
            string path = Path.Combine(TestData.NewFolder(), container);
            IWorkspace ws;
            if (container.EndsWith(".mdb")) ws = TestData.NewWorkspace(path);
            else { Directory.CreateDirectory(path); ws = TestData.OpenWorkspace(path); }
            TestData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("DLMC") },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田" }, new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", "旱地" });

            // The item path is the container path joined with the class or file name.
            ITable table = DataPreview.GetTable(Path.Combine(path, item), type);
            Assert.NotNull(table);
            using (UCPreviewTable preview = new UCPreviewTable())
            {
                preview.Init();
                preview.SourceTable = table;
                preview.BoundData();
                DataTable shown = ((DataView)DirectCallData.Find<DevExpress.XtraGrid.GridControl>(preview).DataSource).Table;
                Assert.Equal(new[] { "水田", "旱地" }, shown.Rows.Cast<DataRow>().Select(r => r["DLMC"].ToString()).ToArray());
                string shapeColumn = ((IFeatureClass)table).ShapeFieldName;
                // The shape column shows the geometry kind, Polygon, instead of coordinates.
                Assert.Equal("Polygon", shown.Rows[0][shapeColumn].ToString());
            }
        }

        /// <summary>Focusing a previewed feature selects it on no layer when the map shows only another feature class.</summary>
        [Fact]
        public void FeaturePreviewSelectsNothingOnALayerOfAnotherClass()
        {
            string mdb = Path.Combine(TestData.NewFolder(), "data.mdb");
            IWorkspace ws = TestData.NewWorkspace(mdb);
            TestData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("DLMC") },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田" }, new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", "旱地" });
            // ROAD has no attribute fields, only two lines, and it is the only layer put on the
            // map.
            IFeatureClass road = TestData.AddFeatureClass(ws, "ROAD", esriGeometryType.esriGeometryPolyline, new (string, esriFieldType)[0],
                new object[] { "LINESTRING(0 0,1 1)" }, new object[] { "LINESTRING(1 1,2 2)" });

            using (ESRI.ArcGIS.Controls.AxMapControl map = new ESRI.ArcGIS.Controls.AxMapControl())
            using (UCPreviewTable preview = new UCPreviewTable())
            {
                map.Map.AddLayer(new ESRI.ArcGIS.Carto.FeatureLayerClass { FeatureClass = road });
                preview.Init();
                // The preview is tied to the map so that a focused row can select on the map's
                // layers.
                preview.SetMapControl(map);
                preview.SourceTable = DataPreview.GetTable(Path.Combine(mdb, "DLTB"), EnumCatalogDataType.PGDBFeatureClass);
                preview.BoundData();
                ((DevExpress.XtraGrid.Views.Grid.GridView)DirectCallData.Find<DevExpress.XtraGrid.GridControl>(preview).MainView).FocusedRowHandle = 1;

                // Focusing row 1 of DLTB leaves the map's selection empty, because no layer on the
                // map shows DLTB.
                Assert.Equal(0, map.Map.SelectionCount);
            }
        }

        /// <summary>A raster's properties are exported to the XML file picked in the save dialog.</summary>
        [Fact]
        public void RasterPropertiesExportToXml()
        {
            string dir = TestData.NewFolder();
            // An ASCII grid of 4 columns and 3 rows, lower-left corner at 100,200 and cells of 5,
            // opened from its folder.
            File.WriteAllText(Path.Combine(dir, "dem.asc"), "ncols 4\nnrows 3\nxllcorner 100\nyllcorner 200\ncellsize 5\nNODATA_value -9999\n1 2 3 4\n5 6 7 8\n9 10 11 12\n");
            IRasterDataset ds = ((IRasterWorkspace)new RasterWorkspaceFactoryClass().OpenFromFile(dir, 0)).OpenRasterDataset("dem.asc");
            string xml = Path.Combine(dir, "dem.xml");

            // The property object reads the dataset, and ExportToXML takes its path from the
            // dialog answered next.
            LocalRasterPropetry prop = new LocalRasterPropetry(ds);
            DirectCallData.WhenFileDialog(xml);
            prop.ExportToXML();

            XElement root = XDocument.Load(xml).Root;
            Func<string, string> value = n => root.Descendants().First(e => e.Name.LocalName == n).Value;
            Assert.Equal("4", value("列数"));
            Assert.Equal("3", value("行数"));
            Assert.Equal(dir, value("文件夹"));
            Assert.Equal("文件型栅格", value("数据类型"));
            // Edges from the header: top is 200 + 3×5 = 215, bottom is 200, left is 100 and right
            // is 100 + 4×5 = 120.
            Assert.Equal(new[] { "215", "200", "100", "120" }, new[] { value("上"), value("下"), value("左"), value("右") });
        }

        /// <summary>A projected raster exports its latitude of origin, not its central meridian, as 起始纬度.</summary>
        [Fact]
        public void ProjectedRasterExportsItsLatitudeOfOrigin()
        {
            string dir = TestData.NewFolder();
            // A one-cell grid is enough, because only the coordinate system matters here.
            File.WriteAllText(Path.Combine(dir, "dem.asc"), "ncols 1\nnrows 1\nxllcorner 0\nyllcorner 0\ncellsize 5\n1\n");
            IRasterDataset ds = ((IRasterWorkspace)new RasterWorkspaceFactoryClass().OpenFromFile(dir, 0)).OpenRasterDataset("dem.asc");
            // CGCS2000 3-degree Gauss-Kruger zone at 114E: latitude of origin 0.
            ((IRasterProps)ds.CreateDefaultRaster()).SpatialReference = new SpatialReferenceEnvironmentClass().CreateProjectedCoordinateSystem(4547);
            string xml = Path.Combine(dir, "dem.xml");

            DirectCallData.WhenFileDialog(xml);
            new LocalRasterPropetry(ds).ExportToXML();

            XElement root = XDocument.Load(xml).Root;
            Func<string, string> value = n => root.Descendants().First(e => e.Name.LocalName == n).Value;
            // The two expected values differ, 114 and 0, so writing the central meridian into 起始纬度
            // would fail the check.
            Assert.Equal(new[] { "114", "0" }, new[] { value("中央经线"), value("起始纬度") });
        }

        /// <summary>The link-point commands are enabled by the shared helper and delete its points.</summary>
        [Fact]
        public void LinkPointCommandsShowAndDeletePoints()
        {
            ShowLinkPointTable show = new ShowLinkPointTable();
            DeleteLinkPointTable delete = new DeleteLinkPointTable();
            using (ESRI.ArcGIS.Controls.AxMapControl map = new ESRI.ArcGIS.Controls.AxMapControl())
            {
                // OnCreate hooks each command to the map control.
                show.OnCreate(map.Object);
                delete.OnCreate(map.Object);
                // Init resets the shared helper. With no point pairs and no operator layer, both
                // commands are disabled.
                RasterAdjustHelper.Init();
                Assert.False(show.Enabled);
                Assert.False(delete.Enabled);
                // One point pair is enough to enable delete.
                RasterAdjustHelper.m_RasterAdjustHelper.AddPointPair(new PointClass { X = 1, Y = 2 }, new PointClass { X = 10, Y = 20 });
                Assert.True(delete.Enabled);
                // Show also needs an operator layer, so it becomes enabled only after one is set.
                RasterAdjustHelper.m_RasterAdjustHelper.m_OperatorLayer = new ESRI.ArcGIS.Carto.RasterLayerClass();
                Assert.True(show.Enabled);

                // Deleting empties the source point collection, which disables delete again.
                delete.OnClick();

                Assert.Equal(0, RasterAdjustHelper.m_RasterAdjustHelper.m_SourcePointColn.PointCount);
                Assert.False(delete.Enabled);
            }
        }

        /// <summary>Log records are exported to XML and shown in the log result panel.</summary>
        [Fact]
        public void LogRecordsExportAndShow()
        {
            string xml = Path.Combine(TestData.NewFolder(), "log.xml");
            LogsManager logs = new LogsManager();
            // DirectCallData.LogRecord supplies the record type, and XZQ's record is the failed
            // one, with ResultLog 字段缺失.
            logs.LogRecords.Add(new DirectCallData.LogRecord { LayerName = "DLTB", LogInfo = "入库3条", ResultLog = "成功", IsSuccessed = true });
            logs.LogRecords.Add(new DirectCallData.LogRecord { LayerName = "XZQ", LogInfo = "入库0条", ResultLog = "字段缺失", IsSuccessed = false });

            Assert.True(logs.ExportToXML(xml));
            // Records are written in the order they were added, so index 1 is XZQ's.
            XElement[] records = XDocument.Load(xml).Root.Elements().ToArray();
            Assert.Equal(2, records.Length);
            Assert.Equal("字段缺失", records[1].Elements().First(e => e.Name.LocalName == "ResultLog").Value);

            using (DevExpress.XtraBars.Docking.DockPanel result = new DevExpress.XtraBars.Docking.DockPanel())
            using (DevExpress.XtraBars.Docking.DockPanel info = new DevExpress.XtraBars.Docking.DockPanel())
            {
                LogHelper helper = new LogHelper();
                // InitLogUI builds the log controls into the two dock panels. ShowLogs then binds
                // the records to the result panel's grid as a DataTable.
                helper.InitLogUI(result, info);
                helper.UCLogResult.ShowLogs(logs);
                DataGridView grid = helper.UCLogResult.Controls.OfType<DataGridView>().Single();
                DataTable shown = (DataTable)grid.DataSource;
                Assert.Equal(2, shown.Rows.Count);
                // IsSuccessed is held as a bool column, false for the second record.
                Assert.Equal(false, shown.Rows[1]["IsSuccessed"]);
            }
        }

        /// <summary>A user is added to the UserManager table of a copy of Tasks.mdb and listed.</summary>
        [Fact]
        public void UserIsAddedAndListed()
        {
            string mdb = Path.Combine(TestData.NewFolder(), "Tasks.mdb");
            // Works on a copy of the template Tasks.mdb, so the shipped file is left unchanged.
            File.Copy(Path.Combine(Application.StartupPath, "Template", "Tasks.mdb"), mdb);
            DBHelper db = DBHelper.Create(DBHelper.enumDBType.eMDBConnection, DBHelper.enumDBDriver.eADO);
            db.DBPath = mdb;
            Assert.True(db.connect());
            // The apostrophe in the user name must be stored and read back exactly as written.
            UserManager user = new UserManager { ID = "u1", UserName = "O'Brien", UserPassword = "pw", UserLevel = "1", DB = db };
            Assert.True(user.Insert());
            // A UserManager with only a connection, and no ID or name, is not inserted.
            Assert.False(new UserManager { DB = db }.Insert());

            DataTable users = UserManagerDAL.GetUserManagerDAL().Select(db);
            DataRow row = users.Rows.Cast<DataRow>().Single(r => r["ID"].ToString() == "u1");
            Assert.Equal("O'Brien", row["UserName"].ToString());

            // Delete removes the user's row, so u1 is no longer listed.
            Assert.True(user.Delete());
            Assert.DoesNotContain(UserManagerDAL.GetUserManagerDAL().Select(db).Rows.Cast<DataRow>(), r => r["ID"].ToString() == "u1");
        }

        /// <summary>A band with a colour map shows its first colour, given as an OLE colour.</summary>
        [Fact]
        public void RasterColormapShowsItsFirstColour()
        {
            // GetColormapInfo is private, so it is reached through reflection, using the stub band
            // defined below.
            string text = (string)typeof(RasterProperty).GetMethod("GetColormapInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(new RasterProperty(), new object[] { new ColormapBand() });
            // 0x0080FF has FF in its low byte, read as red 255, then 80 as green 128 and 00 as
            // blue 0.
            Assert.Equal("R:255 G:128 B:0", text);
        }

        /// <summary>Last, pressed while a filter shows fewer rows than are loaded, loads each row of the table once.</summary>
        [Fact]
        public void TablePreviewLastUnderAFilterLoadsEachRowOnce()
        {
            string mdb = Path.Combine(TestData.NewFolder(), "data.mdb");
            // 1003 rows, with N holding the text of each number from 0 to 1002.
            TestData.AddTable(TestData.NewWorkspace(mdb), "GDMJ", new[] { TestData.F("N") }, Enumerable.Range(0, 1003).Select(i => new object[] { i.ToString() }).ToArray());
            using (UCPreviewTable preview = new UCPreviewTable())
            {
                preview.Init();
                preview.SourceTable = DataPreview.GetTable(Path.Combine(mdb, "GDMJ"), EnumCatalogDataType.PGDBTable);
                preview.BoundData();
                DataTable shown = ((DataView)DirectCallData.Find<DevExpress.XtraGrid.GridControl>(preview).DataSource).Table;
                // The filter leaves one row visible out of those loaded.
                shown.DefaultView.RowFilter = "N = '5'";
                DevExpress.XtraEditors.ControlNavigator navigator = DirectCallData.Find<DevExpress.XtraEditors.ControlNavigator>(preview);
                // Last is pressed through the navigator's own button.
                navigator.PerformClick(navigator.Buttons.Last);
                Assert.Equal(1003, shown.Rows.Count);
                // All 1003 rows are present once each, and the last holds 1002; a count above 1003
                // would mean rows were loaded twice.
                Assert.Equal("1002", shown.Rows[1002]["N"].ToString());
            }
        }

        /// <summary>One band whose colour map starts with orange (OLE colours keep red in the low byte).</summary>
        private class ColormapBand : IRasterBandCollection, IRasterBand, IRasterColormap
        {
            /// <summary>
            /// The stub answers as a one-band collection, as that band, and as the band's colour
            /// map; members without a value here return null.
            /// </summary>
            public int Count => 1;
            public IRasterBand Item(int index) => this;
            public IRasterBand get_BandByName(string name) => this;
            public IEnumRasterBand Bands => null;
            public string Bandname => "Band_1";
            public IRasterColormap Colormap => this;
            public void HasColormap(out bool hasColormap) { hasColormap = true; }
            public void HasStatistics(out bool hasStatistics) { hasStatistics = false; }
            public IRasterStatistics Statistics => null;
            /// <summary>
            /// The colours are OLE integers, and only the first one is expected in the returned
            /// text.
            /// </summary>
            public object Colors => new[] { 0x0080FF, 0xFFFFFF };
        }
    }
}
