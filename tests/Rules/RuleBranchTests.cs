/*
 * Tests for behaviour shared by the rule families: per-layer WhereClauses, missing fields, empty
 * layers, field quoting per workspace type, the error cap, and a few RuleBase helpers reached by
 * reflection. Data builds a fixed ROAD line class and a DJB table, and tests add further classes
 * where they need them. RulesData describes the checked layers, opens a task over the folder, and
 * runs an item. Results are compared as "LAYER:OID" strings, with a field name added in some
 * tests; -1 stands for an error on the whole layer rather than on one feature.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerRules;
using Valralia.ADF.GIS.CheckerUI;
using Xunit;
using static Valralia.Tests.TestData;

namespace Valralia.Tests.Rules
{
    /// <summary>Branches the rule families share: per-layer WhereClause, missing field, empty layer, quoting per workspace type.</summary>
    public class RuleBranchTests
    {
        /// <summary>
        /// A short alias for the string field type used in most of the layer descriptions.
        /// </summary>
        const enumFieldType S = enumFieldType.FieldTypeString;

        /// <summary>
        /// Builds the shared fixture. ROAD has NAME values "a", null, "" and null with CODE x, x,
        /// y, y; DJB has BH "1", null and null with CODE x, x and y. In a personal geodatabase
        /// their OIDs run from 1.
        /// </summary>
        static IWorkspace Data(string path)
        {
            IWorkspace ws = NewWorkspace(path);
            AddFeatureClass(ws, "ROAD", esriGeometryType.esriGeometryPolyline, new[] { F("NAME"), F("CODE") },
                new object[] { "LINESTRING(0 0,1 1)", "a", "x" },
                new object[] { "LINESTRING(1 1,2 2)", null, "x" },
                new object[] { "LINESTRING(2 2,3 3)", "", "y" },
                new object[] { "LINESTRING(3 3,4 4)", null, "y" });
            AddTable(ws, "DJB", new[] { F("BH"), F("CODE") },
                new object[] { "1", "x" }, new object[] { null, "x" }, new object[] { null, "y" });
            return ws;
        }

        [Fact]
        public void WhereClausePerLayer_LimitsWhatFieldRulesCheck()
        {
            string root = NewFolder();
            Data(Path.Combine(root, "data.mdb"));
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("NAME", S), ("CODE", S));
            CheckTable djb = RulesData.Table("DJB", ("BH", S), ("CODE", S));
            NotNull notNull = new NotNull { CheckFields = RulesData.Fields(road["NAME"]) };
            TableNotNull tableNotNull = new TableNotNull { CheckFields = RulesData.Fields(djb["BH"]) };
            CheckItem item = Item("W1", "按图层条件", notNull, tableNotNull);
            item.WhereClauses = new WhereClauses();
            // Each clause is keyed by the rule object and then by layer name, so the two rules in
            // one item get different conditions.
            item.WhereClauses.CheckItemClauses[notNull] = new Dictionary<string, string> { { "ROAD", "CODE = 'x'" } };
            item.WhereClauses.CheckItemClauses[tableNotNull] = new Dictionary<string, string> { { "DJB", "CODE = 'y'" } };
            RulesData.OpenTask(root, new[] { item }, road, djb);

            // Worked: with CODE = 'x', ROAD rows 1 ("a") and 2 (null) are checked, so only row 2
            // is reported. With CODE = 'y', DJB row 3 alone is checked, and its BH is null.
            Assert.Equal(new List<string> { "DJB:3", "ROAD:2" }, RulesData.Run(item));
        }

        /// <summary>定值检查 with a per-layer WhereClause: the NULL row outside the clause (ROAD:4) is not reported.</summary>
        [Fact]
        public void WhereClausePerLayer_LimitsTheNullRowsOfTheGivenValueCheck()
        {
            string root = NewFolder();
            Data(Path.Combine(root, "data.mdb"));
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("NAME", S), ("CODE", S));
            GivenValue given = new GivenValue { CheckField = road["NAME"], ValueForCheck = "a" };
            CheckItem item = Item("W2", "定值", given);
            item.WhereClauses = new WhereClauses();
            item.WhereClauses.CheckItemClauses[given] = new Dictionary<string, string> { { "ROAD", "CODE = 'x'" } };
            RulesData.OpenTask(root, new[] { item }, road);

            // The clause selects ROAD rows 1 and 2. Row 1 equals "a"; row 2 is null and is
            // reported. Rows 3 and 4 fall outside the clause.
            Assert.Equal(new List<string> { "ROAD:2" }, RulesData.Run(item));
        }

        [Fact]
        public void WhereClauseWithOr_StaysInsideTheRuleCondition()
        {
            // NullCheck lists filled NAME values, EunmCodeDomain values outside the code list ("Ab" is a code as written).
            string root = NewFolder();
            IWorkspace ws = Data(Path.Combine(root, "data.mdb"));
            // LAND has rows (DM "Ab", NUM 1, KIND "1"), ("zz", 5, "1") and ("zz", 5, "2").
            AddFeatureClass(ws, "LAND", esriGeometryType.esriGeometryPolyline, new[] { F("DM"), F("NUM", esriFieldType.esriFieldTypeInteger), F("KIND") },
                new object[] { "LINESTRING(0 0,1 1)", "Ab", 1, "1" },
                new object[] { "LINESTRING(1 1,2 2)", "zz", 5, "1" },
                new object[] { "LINESTRING(2 2,3 3)", "zz", 5, "2" });
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("NAME", S), ("CODE", S));
            CheckClass land = RulesData.Class("LAND", enumFeatureLayerType.FTLine, ("DM", S), ("NUM", enumFieldType.FieldTypeLong), ("KIND", S));
            land["DM"].CodeValues = new System.Collections.ArrayList { "Ab" };
            land["DM"].IsNullable = true;
            land["NUM"].CodeValues = new System.Collections.ArrayList { 1 };
            // Both fields are treated as enumerations; DM allows only "Ab" and NUM allows only 1.
            land["DM"].FieldValueType = land["NUM"].FieldValueType = enumFieldValueType.FieldValueEnum;
            NullCheck nullCheck = new NullCheck { CheckFields = RulesData.Fields(road["NAME"]) };
            EunmCodeDomain codeDomain = new EunmCodeDomain { CheckFields = RulesData.Fields(land["DM"], land["NUM"]) };
            CheckItem item = Item("W2", "条件含或", nullCheck, codeDomain);
            item.WhereClauses = new WhereClauses();
            item.WhereClauses.CheckItemClauses[nullCheck] = new Dictionary<string, string> { { "ROAD", "CODE = 'y' or CODE = 'x'" } };
            item.WhereClauses.CheckItemClauses[codeDomain] = new Dictionary<string, string> { { "LAND", "KIND = '1' or KIND = '3'" } };
            RulesData.OpenTask(root, new[] { item }, road, land);

            // The ROAD clause covers all four rows, and rows 1 ("a") and 3 ("") are the filled
            // ones. The LAND clause covers rows 1 and 2: row 1 matches both code lists, while row
            // 2's "zz" and 5 are both reported. Row 3 stays out because the or clause limits the
            // whole scan.
            Assert.Equal(new List<string> { "LAND:2:DM", "LAND:2:NUM", "ROAD:1:NAME", "ROAD:3:NAME" }, RulesData.Run(item, true));
        }

        [Fact]
        public void WhereClausePerLayer_LimitsWhatUniqueRulesCount()
        {
            string root = NewFolder();
            Data(Path.Combine(root, "data.mdb"));
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("NAME", S), ("CODE", S));
            CheckTable djb = RulesData.Table("DJB", ("BH", S), ("CODE", S));
            VectorUnique layerUnique = new VectorUnique { CheckFields = RulesData.Fields(road["CODE"]) };
            TableBHUniqueCheck tableUnique = new TableBHUniqueCheck { CheckFields = RulesData.Fields(djb["CODE"]) };
            CheckItem layerItem = Item("W2", "图层唯一", layerUnique);
            CheckItem tableItem = Item("W3", "表格编号唯一", tableUnique);
            layerItem.WhereClauses = new WhereClauses();
            layerItem.WhereClauses.CheckItemClauses[layerUnique] = new Dictionary<string, string> { { "ROAD", "CODE = 'x'" } };
            tableItem.WhereClauses = new WhereClauses();
            tableItem.WhereClauses.CheckItemClauses[tableUnique] = new Dictionary<string, string> { { "DJB", "BH = '1'" } };
            RulesData.OpenTask(root, new[] { layerItem, tableItem }, road, djb);

            // ROAD's x repeats among the selected features, its y only among the others; DJB's x
            // repeats only in a row the clause leaves out.
            Assert.Equal(new List<string> { "ROAD:-1" }, RulesData.Run(layerItem));
            // DJB's clause keeps only row 1, so no CODE value can repeat.
            Assert.Empty(RulesData.Run(tableItem));
        }

        /// <summary>扩展表编号唯一 over a double field: only the repeated value 1 is reported, not 2 as well.</summary>
        [Fact]
        public void ExtensionTableUnique_CountsEachValueOfADoubleField()
        {
            string root = NewFolder();
            // Three rows with BH 1.0, 1.0 and 2.0.
            AddTable(NewWorkspace(Path.Combine(root, "data.mdb")), "KZB", new[] { F("BH", esriFieldType.esriFieldTypeDouble) },
                new object[] { 1.0 }, new object[] { 1.0 }, new object[] { 2.0 });
            CheckTable kzb = RulesData.Table("KZB", ("BH", enumFieldType.FieldTypeDouble));
            CheckItem item = Item("U1", "扩展表编号唯一", new KZB_TableBHUniqueCheck { CheckFields = RulesData.Fields(kzb["BH"]) });
            RulesData.OpenTask(root, new[] { item }, kzb);

            // A single layer-level entry: only 1.0 repeats.
            Assert.Equal(new List<string> { "KZB:-1" }, RulesData.Run(item));
        }

        /// <summary>
        /// The same NotNull check runs over a personal geodatabase, a file geodatabase and a
        /// shapefile folder. firstOid is the OID of the first ROAD row in each: 1 for the
        /// geodatabases, 0 for shapefiles.
        /// </summary>
        [Theory]
        [InlineData("data.mdb", 1)]
        [InlineData("data.gdb", 1)]
        [InlineData("shp", 0)]
        public void NullChecks_QuoteFieldsForEachWorkspaceType(string data, int firstOid)
        {
            string root = NewFolder();
            Data(Path.Combine(root, data));
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("NAME", S), ("CODE", S));
            CheckItem item = Item("Q1", "非空", new NotNull { CheckFields = RulesData.Fields(road["NAME"]) });
            OpenTask(root, Path.Combine(root, data), Scheme("S", item));
            CheckDataStruct model = new CheckDataStruct { Name = "模型" };
            model.ChildItems.Add(road);
            // The data model is tied to the data source link of the task that OpenTask just made
            // current.
            model.DataSource = ApplicationUtilityTask().CurrentCheckObject.DataSourceLink;

            int f = firstOid;
            // NotNull flags the null NAMEs and the empty one too, which are the second to fourth
            // rows. That gives OIDs 2, 3, 4 when firstOid is 1, and 1, 2, 3 for shapefiles.
            Assert.Equal(new List<string> { "ROAD:" + (f + 1), "ROAD:" + (f + 2), "ROAD:" + (f + 3) }, RulesData.Run(item));
        }

        static CheckTask ApplicationUtilityTask() => Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask;

        /// <summary>要素关系检查 over a date source field and a numeric one: REF row 2 holds a date and a text found in no source row.</summary>
        [Fact]
        public void FeatureRelationCheck_QuotesDatesAndReportsTextMatchingNoNumber()
        {
            string root = NewFolder();
            IWorkspace ws = NewWorkspace(Path.Combine(root, "data.mdb"));
            // SRC has one row: date 2020-01-02 and number 1.
            AddTable(ws, "SRC", new[] { F("D", esriFieldType.esriFieldTypeDate), F("N", esriFieldType.esriFieldTypeInteger) },
                new object[] { new System.DateTime(2020, 1, 2), 1 });
            // REF row 1 (2020-01-02, "1") matches SRC. Row 2 (2021-05-06, "abc") matches in
            // neither field.
            AddTable(ws, "REF", new[] { F("RD", esriFieldType.esriFieldTypeDate), F("RN") },
                new object[] { new System.DateTime(2020, 1, 2), "1" }, new object[] { new System.DateTime(2021, 5, 6), "abc" });
            System.Data.DataTable config = new System.Data.DataTable();
            for (int i = 0; i < 8; i++) config.Columns.Add("C" + i);
            // Two empty rows come before the mapping rows. Each mapping row puts the source table
            // in column 3, its field in 4, the reference table in 6 and its field in 7.
            config.Rows.Add(); config.Rows.Add();
            config.Rows.Add(null, null, null, "SRC", "D", null, "REF", "RD");
            config.Rows.Add(null, null, null, "SRC", "N", null, "REF", "RN");
            CheckItem item = Item("R1", "要素关系", new Valralia.ADF.GIS.CheckerCore.Rules.FeatureRelationCheck { CigTable = new CongigTable { CigTable = config } });
            RulesData.OpenTask(root, new[] { item });

            // REF row 2 is reported once for the unmatched date and once for the text, which
            // matches no number.
            Assert.Equal(new List<string> { "REF:2", "REF:2" }, RulesData.Run(item));
        }

        [Fact]
        public void MissingFieldAndEmptyLayer_AreReportedOrSkipped()
        {
            string root = NewFolder();
            IWorkspace ws = Data(Path.Combine(root, "data.mdb"));
            // EMPTY is created with a NAME field but no rows.
            AddFeatureClass(ws, "EMPTY", esriGeometryType.esriGeometryPolyline, new[] { F("NAME") });
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("NAME", S), ("NOFIELD", S));
            CheckClass empty = RulesData.Class("EMPTY", enumFeatureLayerType.FTLine, ("NAME", S));
            CheckTable djb = RulesData.Table("DJB", ("BH", S), ("NOFIELD", S));
            CheckItem missing = Item("M0", "缺字段", new NotNull { CheckFields = RulesData.Fields(road["NOFIELD"]) });
            CheckItem notNull = Item("M1", "非空", new NotNull { CheckFields = RulesData.Fields(road["NAME"], empty["NAME"]) });
            CheckItem tableNotNull = Item("M2", "表格非空", new TableNotNull { CheckFields = RulesData.Fields(djb["NOFIELD"], djb["BH"]) });
            CheckItem layers = Item("M3", "图层完整性", new LayerIntegrality());
            CheckTask task = RulesData.OpenTask(root, new[] { missing, notNull, tableNotNull, layers }, road, empty, djb);
            // The scheme is pointed at its task before the items are executed directly.
            task.Scheme.ChkTask = task;

            // A layer rule over a field the layer lacks does not run; the table rule skips that field.
            Assert.False(missing.Execute());
            // The failed run leaves no errors stored under M0.
            Assert.Empty(RulesData.Errors("M0"));
            // NOFIELD is absent from the data; only the ROAD NAME rows with null or empty values
            // are reported, and EMPTY adds none.
            Assert.Equal(new List<string> { "ROAD:2", "ROAD:3", "ROAD:4" }, RulesData.Run(notNull));
            // The missing NOFIELD is skipped, and BH is null in DJB rows 2 and 3.
            Assert.Equal(new List<string> { "DJB:2", "DJB:3" }, RulesData.Run(tableNotNull));
            // The layer integrity rule reports the empty layer as a whole.
            Assert.Equal(new List<string> { "EMPTY:-1" }, RulesData.Run(layers));
        }

        /// <summary>
        /// 环境设置 capping errors at 2 without asking (超出时询问 off): the scheme's check stores the
        /// first 2 of the 3 errors, and ERRORBASEINFO counts 3 found, 2 saved.
        /// </summary>
        [Fact]
        public void ErrorCapWithoutAsking_StoresTheFirstErrors()
        {
            string root = NewFolder();
            Data(Path.Combine(root, "data.mdb"));
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("NAME", S));
            CheckTask task = RulesData.OpenTask(root, new[] { Item("X2", "非空", new NotNull { CheckFields = RulesData.Fields(road["NAME"]) }) }, road);
            // The settings form is shared through GetSingle. Its cap checkbox and limit are saved
            // here and restored in the finally block, so the other tests see the original
            // settings.
            FrmSysEnviromentSetting settings = FrmSysEnviromentSetting.GetSingle();
            settings.Init(null);
            CheckBox cap = WorkAreaData.All(settings).OfType<CheckBox>().Single(c => c.Name == "chkIsOpenMaxErrorCountDef");
            NumericUpDown max = WorkAreaData.All(settings).OfType<NumericUpDown>().Single(c => c.Name == "spnMaxErrorCount");
            bool capBefore = cap.Checked;
            decimal maxBefore = max.Value;
            try
            {
                cap.Checked = true;
                max.Value = 2;
                // Apply makes the changed values take effect before the scheme starts.
                settings.Apply();
                task.Scheme.ChkTask = task;
                task.Scheme.Start();
                // NAME is null or empty in rows 2, 3 and 4. With a cap of 2, rows 2 and 3 are
                // stored.
                Assert.Equal(new List<string> { "ROAD:2", "ROAD:3" }, RulesData.Errors("X2"));
                System.Data.DataRow info = Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx("select F_ALLCOUNT, F_SAVECOUNT from ERRORBASEINFO").Rows[0];
                // F_ALLCOUNT counts all 3 errors found, and F_SAVECOUNT counts the 2 that were
                // kept.
                Assert.Equal("3:2", info[0] + ":" + info[1]);
            }
            finally
            {
                cap.Checked = capBefore;
                max.Value = maxBefore;
                settings.Apply();
                settings.Dispose();
            }
        }

        /// <summary>A feature whose BSM is null gives the promised -1 and leaves the error's BSM unset.</summary>
        [Fact]
        public void BsmHelpers_TakeANullBsmAsNoValue()
        {
            IFeatureClass fc = AddFeatureClass(NewWorkspace(Path.Combine(NewFolder(), "data.mdb")), "ROAD", esriGeometryType.esriGeometryPolyline,
                new[] { F("BSM", esriFieldType.esriFieldTypeInteger) }, new object[] { "LINESTRING(0 0,1 1)", null });
            // Both helpers are non-public instance methods and are reached by reflection.
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // The args array is shared, so the CheckError passed to SetErrorBSMValue is the one
            // inspected afterwards. Feature 1's BSM is null.
            object[] args = { fc.GetFeature(1), new CheckError() };
            Assert.Equal(-1, typeof(RuleBase).GetMethod("GetErrorBSMValue", flags).Invoke(new RuleBase(), new[] { args[0] }));
            typeof(RuleBase).GetMethod("SetErrorBSMValue", flags).Invoke(new RuleBase(), args);
            Assert.Null(((CheckError)args[1]).ErrorFeatureBSM);
        }

        /// <summary>Rows sharing a merged value get one spanning cell: the second row writes only its own cell.</summary>
        [Fact]
        public void HtmlTable_WritesAMergedCellOnlyInTheFirstRowOfItsSpan()
        {
            var dt = new System.Data.DataTable();
            dt.Columns.Add("A");
            dt.Columns.Add("B");
            dt.Rows.Add("x", "1");
            dt.Rows.Add("x", "2");
            dt.Rows.Add("y", "3");
            string html = (string)typeof(RuleBase).GetMethod("DataTableToHtmlTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null,
                new[] { typeof(System.Data.DataTable), typeof(List<int>) }, null).Invoke(new RuleBase(), new object[] { dt, new List<int> { 0 } });
            // Splitting on "<tr" leaves any text before the first row in element 0, so Skip(1)
            // gives one piece per row. Each piece's count of "<td" is its number of pieces minus
            // one.
            string[] rows = html.Split(new[] { "<tr" }, System.StringSplitOptions.None);
            // The expected counts are 2, 2, 1, 2: both x rows sit under one A cell, so the second
            // x row writes only its B cell.
            Assert.Equal(new[] { 2, 2, 1, 2 }, rows.Skip(1).Select(r => r.Split(new[] { "<td" }, System.StringSplitOptions.None).Length - 1));
            // rows[2] is the first x row, and it holds the cell that spans two rows.
            Assert.Contains("rowspan=2 ", rows[2]);
        }

        /// <summary>
        /// A scan that fails is not shown as success: the unique-value rules over a field DJB or ROAD
        /// lacks, and 两线相交处必须有其他地物 whose target layer NODE is not in the data, leave their
        /// items not run.
        /// </summary>
        [Fact]
        public void FailedScans_LeaveTheItemNotRun()
        {
            string root = NewFolder();
            Data(Path.Combine(root, "data.mdb"));
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("NAME", S), ("NOFIELD", S));
            // NODE is described for the task, but no such class exists in the data.
            CheckClass node = RulesData.Class("NODE", enumFeatureLayerType.FTPoint);
            CheckTable djb = RulesData.Table("DJB", ("NOFIELD", S));
            CheckItem unique = Item("F1", "扩展表编号唯一", new KZB_TableBHUniqueCheck { CheckFields = RulesData.Fields(djb["NOFIELD"]) });
            CheckItem crossing = Item("F2", "相交处地物", new InteractPointMustCoveredByPointEx { LineLayer = road, TargetClass = node });
            CheckItem tableUnique = Item("F3", "表格编号唯一", new TableBHUniqueCheck { CheckFields = RulesData.Fields(djb["NOFIELD"]) });
            CheckItem layerUnique = Item("F4", "图层唯一", new VectorUnique { CheckFields = RulesData.Fields(road["NOFIELD"]) });
            CheckItem valueUnique = Item("F5", "唯一值", new Unique { CheckFields = RulesData.Fields(road["NOFIELD"]) });
            CheckItem[] items = { unique, crossing, tableUnique, layerUnique, valueUnique };
            CheckTask task = RulesData.OpenTask(root, items, road, node, djb);
            task.Scheme.ChkTask = task;

            foreach (CheckItem item in items)
            {
                // The return value is not checked; the assertion reads each item's IsExecuteError
                // flag instead.
                item.Execute();
            }
            // An empty list of names means every item was marked as failed.
            Assert.Empty(items.Where(i => !i.IsExecuteError).Select(i => i.Name));
        }
    }
}
