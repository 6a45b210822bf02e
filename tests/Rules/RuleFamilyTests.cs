/*
 * Runs real checker rules end to end against small geodatabases, folders and files that each hold
 * known faults. Most tests follow one order: write the data, describe the expected model with
 * RulesData.Class or RulesData.Table, wrap a configured rule in a CheckItem, bind items and model
 * to the folder with RulesData.OpenTask, and only then call RulesData.Run. Run yields one
 * "layer:OID" string per error, with ":field" appended when its second argument is true. Some
 * tests instead call helpers directly, such as TopologyHelper, CommonUtility's frame split and
 * flat buffer, and the config-table editor. Two tests also check that stored data was left
 * unchanged after a rule ran.
 */
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerRules;
using Xunit;
using static Valralia.Tests.TestData;

namespace Valralia.Tests.Rules
{
    /// <summary>Real rules of each family run through CheckItem.Execute on data with known faults; the errors read back from the task's error.mdb.</summary>
    public class RuleFamilyTests
    {
        /// <summary>
        /// Shorthand for the string model type, which most model fields in these tests use.
        /// </summary>
        const enumFieldType S = enumFieldType.FieldTypeString;
        /// <summary>
        /// Shorthand for the polyline geometry type, which most layers here use.
        /// </summary>
        const esriGeometryType Line = esriGeometryType.esriGeometryPolyline;

        /// <summary>
        /// Each call makes a fresh folder with data.mdb inside, so tests never share data. The
        /// folder comes back through root because RulesData.OpenTask is given the folder, and file
        /// checks resolve paths against it.
        /// </summary>
        static IWorkspace Mdb(out string root)
        {
            root = NewFolder();
            return NewWorkspace(Path.Combine(root, "data.mdb"));
        }

        [Fact]
        public void AttributeRules_ReportNullAndDuplicateValues()
        {
            IWorkspace ws = Mdb(out string root);
            // Each row starts with the WKT geometry, followed by the values in the order of the
            // field list. Here NAME holds "a", null and "" on rows 1 to 3, and CODE holds "x"
            // twice.
            AddFeatureClass(ws, "ROAD", Line, new[] { F("NAME"), F("CODE") },
                new object[] { "LINESTRING(0 0,1 1)", "a", "x" },
                new object[] { "LINESTRING(1 1,2 2)", null, "x" },
                new object[] { "LINESTRING(2 2,3 3)", "", "y" });
            // RIVER's CODE values r1 and r2 differ from each other and from ROAD's values. Any
            // duplicate can therefore only come from ROAD.
            AddFeatureClass(ws, "RIVER", Line, new[] { F("CODE") },
                new object[] { "LINESTRING(0 0,1 1)", "r1" },
                new object[] { "LINESTRING(1 1,2 2)", "r2" });
            // The model class names its fields with model types. Its indexer, as in road["NAME"],
            // hands those field objects to the rules.
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("NAME", S), ("CODE", S));
            CheckClass river = RulesData.Class("RIVER", enumFeatureLayerType.FTLine, ("CODE", S));
            CheckItem notNull = Item("A1", "非空", new NotNull { CheckFields = RulesData.Fields(road["NAME"]) });
            // Unique is given fields from two classes in one list. The expected result still names
            // only the class whose own values repeat.
            CheckItem unique = Item("A2", "唯一", new Unique { CheckFields = RulesData.Fields(road["CODE"], river["CODE"]) });
            // The task must be opened after the items and model classes exist, because it receives
            // them as arguments.
            RulesData.OpenTask(root, new[] { notNull, unique }, road, river);

            // Row 2 is null and row 3 is an empty string, and both are expected as errors. Row 1
            // ("a") passes.
            Assert.Equal(new List<string> { "ROAD:2", "ROAD:3" }, RulesData.Run(notNull));
            // "x" on rows 1 and 2 is one duplicate. It is expected once, with OID -1 rather than
            // either row's number.
            Assert.Equal(new List<string> { "ROAD:-1" }, RulesData.Run(unique));
        }

        [Fact]
        public void TableRules_ReportEmptyCells()
        {
            IWorkspace ws = Mdb(out string root);
            // A table has no geometry, so each row holds only values. Row 2 lacks BH, and row 3
            // lacks MJ, a double field.
            AddTable(ws, "DJB", new[] { F("BH"), F("MJ", esriFieldType.esriFieldTypeDouble) },
                new object[] { "001", 1.5 }, new object[] { null, 2.0 }, new object[] { "003", null });
            CheckTable djb = RulesData.Table("DJB", ("BH", S), ("MJ", enumFieldType.FieldTypeDouble));
            CheckItem item = Item("B1", "表格非空", new TableNotNull { CheckFields = RulesData.Fields(djb["BH"], djb["MJ"]) });
            RulesData.OpenTask(root, new[] { item }, djb);

            // With true, each error carries its field. One row can therefore be reported per empty
            // cell, here BH on row 2 and MJ on row 3.
            Assert.Equal(new List<string> { "DJB:2:BH", "DJB:3:MJ" }, RulesData.Run(item, true));
        }

        /// <summary>Text cells holding '' are empty too, in a local database as elsewhere; enum rules check nulls (and blank codes) by default.</summary>
        [Fact]
        public void TableRules_ReportBlankTextAndNullCodes()
        {
            IWorkspace ws = Mdb(out string root);
            // BH holds "001", "", "003" and "004". DM holds "a", "c", null and "" against the code
            // list {a, b}.
            AddTable(ws, "DJB", new[] { F("BH"), F("DM") },
                new object[] { "001", "a" }, new object[] { "", "c" }, new object[] { "003", null }, new object[] { "004", "" });
            CheckTable djb = RulesData.Table("DJB", ("BH", S), ("DM", S));
            // Both the code list and the enum value type are set on the model field before
            // OpenTask. The two enum rules read them from that field.
            djb["DM"].CodeValues.AddRange(new[] { "a", "b" });
            djb["DM"].FieldValueType = enumFieldValueType.FieldValueEnum;
            CheckItem notNull = Item("B2", "表格非空", new TableNotNull { CheckFields = RulesData.Fields(djb["BH"]) });
            CheckItem codes = Item("B3", "表格枚举值", new TableEnumCodeDomain { EnumCheckFields = RulesData.Fields(djb["DM"]) });
            CheckItem values = Item("B4", "表格枚举取值", new TableEnumFieldValue { EnumCheckFields = RulesData.Fields(djb["DM"]) });
            RulesData.OpenTask(root, new[] { notNull, codes, values }, djb);

            // Only BH is checked for emptiness. Row 2's '' is its only empty cell, even though DM
            // has empty cells too.
            Assert.Equal(new List<string> { "DJB:2" }, RulesData.Run(notNull));
            // The code rule rejects "c" (row 2), which is not in {a, b}, as well as the null (row
            // 3) and the blank (row 4).
            Assert.Equal(new List<string> { "DJB:2", "DJB:3", "DJB:4" }, RulesData.Run(codes));
            // The value rule also reports "c" and the null, but the expected list leaves out row
            // 4's blank code.
            Assert.Equal(new List<string> { "DJB:2", "DJB:3" }, RulesData.Run(values));
        }

        [Fact]
        public void StructureRules_CompareDataModelWithData()
        {
            IWorkspace ws = Mdb(out string root);
            // The data layer has NAME and EXTRA, one row, and no CODE field.
            AddFeatureClass(ws, "ROAD", Line, new[] { F("NAME"), F("EXTRA") }, new object[] { "LINESTRING(0 0,1 1)", "a", "b" });
            // The model lists the OID, shape and length fields besides NAME and CODE. The expected
            // result names only CODE and EXTRA, so those system fields are matched.
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("OBJECTID", enumFieldType.FieldTypeOID),
                ("SHAPE", enumFieldType.FieldTypeGeometry), ("SHAPE_Length", enumFieldType.FieldTypeDouble), ("NAME", S), ("CODE", S));
            // BUILDING exists only in the model. No feature class of that name is written to
            // data.mdb.
            CheckClass building = RulesData.Class("BUILDING", enumFeatureLayerType.FTPolygon, ("NAME", S));
            CheckItem layers = Item("C1", "图层完整性", new LayerIntegrality());
            CheckItem props = Item("C2", "属性完整性", new PropertyIntegrality());
            RulesData.OpenTask(root, new[] { layers, props }, road, building);

            // A layer missing from the data is reported once, with OID -1.
            Assert.Equal(new List<string> { "BUILDING:-1" }, RulesData.Run(layers));
            // Both directions of mismatch count: CODE is in the model but not the data, and EXTRA
            // is in the data but not the model. Each is reported against the layer, not a row.
            Assert.Equal(new List<string> { "ROAD:-1:CODE", "ROAD:-1:EXTRA" }, RulesData.Run(props, true));
        }

        [Fact]
        public void TopologyRules_ReportDanglesThroughTheTopology()
        {
            IWorkspace ws = Mdb(out string root);
            RulesData.AddFeatureClass(ws, "ROAD", Line, new UnknownCoordinateSystemClass(),
                "LINESTRING(0 0,10 0)", "LINESTRING(10 0,10 10)", "LINESTRING(10 10,0 0)", "LINESTRING(20 20,30 30)");
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine);
            CheckItem item = Item("D1", "悬挂点", new LineNoDangles { CheckDataset = RulesData.Dataset(road) });
            RulesData.OpenTask(root, new[] { item }, road);

            Assert.Equal(new List<string> { "ROAD:4", "ROAD:4" }, RulesData.Run(item));
        }

        /// <summary>A feature dataset named dataset holding a line class and the topologies T1 and T2.</summary>
        static ITopologyContainer TwoTopologies(IWorkspace ws)
        {
            // This overload puts ROAD inside a feature dataset named "dataset" with no attribute
            // fields. The dataset is then used as the topology container.
            ITopologyContainer topologies = (ITopologyContainer)AddFeatureClass(ws, "dataset", "ROAD", Line, new UnknownCoordinateSystemClass(), new (string, esriFieldType)[0]).FeatureDataset;
            // Both topologies are created with cluster tolerance 0, -1 as the error count
            // argument, and an empty configuration keyword.
            topologies.CreateTopology("T1", 0, -1, "");
            topologies.CreateTopology("T2", 0, -1, "");
            return topologies;
        }

        /// <summary>Creating a topology removes every topology the dataset held, and DeleteAllTopologies removes them all.</summary>
        [Fact]
        public void TopologyHelper_RemovesEveryTopologyOfTheDataset()
        {
            // The root folder is discarded because no task is opened. Only the dataset is needed.
            ITopologyContainer topologies = TwoTopologies(Mdb(out _));
            TopologyHelper helper = new TopologyHelper();

            // The dataset held T1 and T2 before this call. A count of 1 afterwards means only T3
            // remains.
            Assert.NotNull(helper.CreateTopology((IFeatureDataset)topologies, "T3", 0));
            Assert.Equal(1, topologies.TopologyCount);
            // T4 is added outside the helper, so DeleteAllTopologies has to remove one it did not
            // create.
            topologies.CreateTopology("T4", 0, -1, "");
            helper.DeleteAllTopologies((IFeatureDataset)topologies);
            Assert.Equal(0, topologies.TopologyCount);
        }

        /// <summary>Clearing a topology dataset, or the task's topology database, removes every topology the dataset held.</summary>
        [Fact]
        public void TopologyDataset_IsClearedOfEveryTopology()
        {
            IWorkspace ws = Mdb(out string root);
            // The task is opened with no items, only to get at its topology workspace.
            CheckTask task = RulesData.OpenTask(root, new CheckItem[0]);
            // This must run before task.TopoWorkspace is read on the next line, which builds a
            // second "dataset" with two topologies inside it.
            task.InitTopoWorkspace();
            ITopologyContainer inData = TwoTopologies(ws), inTask = TwoTopologies(task.TopoWorkspace);

            // Clearing is done by dataset name within the given workspace, and the call is
            // expected to return true.
            Assert.True(DataTransferManger.ClearTopolgyDataset("dataset", (IFeatureWorkspace)ws));
            // This clears the copy held in the task's own topology workspace. It is separate from
            // the data workspace cleared above.
            task.ClearTopology();
            Assert.Equal(0, inData.TopologyCount);
            Assert.Equal(0, inTask.TopologyCount);
        }

        [Fact]
        public void GeometryRules_ReportHoles()
        {
            IWorkspace ws = Mdb(out string root);
            // Polygon 1 is a plain square. Polygon 2 has an outer ring from 20 to 30 and an inner
            // ring from (22 2) to (24 4), which is a 2 by 2 hole.
            RulesData.AddFeatureClass(ws, "PARCEL", esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(),
                "POLYGON((0 0,10 0,10 10,0 10,0 0))", "POLYGON((20 0,30 0,30 10,20 10,20 0),(22 2,22 4,24 4,24 2,22 2))");
            CheckClass parcel = RulesData.Class("PARCEL", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("E1", "空洞", new MustNotHaveIsland { CheckLayers = RulesData.Dataset(parcel) });
            RulesData.OpenTask(root, new[] { item }, parcel);

            // Only the polygon with an inner ring is expected, once.
            Assert.Equal(new List<string> { "PARCEL:2" }, RulesData.Run(item));
        }

        /// <summary>The sharp corner (10 0) comes after a straight vertex (5 0) of the ring and is still reported.</summary>
        [Fact]
        public void LessAngle_ReportsASharpCornerAfterAStraightVertex()
        {
            IWorkspace ws = Mdb(out string root);
            // Polygon 1 is a square with four 90° corners. Polygon 2's ring runs (10 0)→(5 0)→(0
            // 0)→(0 2)→(10 0). At (10 0) the edges head toward (-1, 0) and (-10, 2), which is
            // about 11.3°. At (5 0) the angle is 180°, at (0 0) it is 90°, and at (0 2) it is
            // about 78.7°.
            RulesData.AddFeatureClass(ws, "PARCEL", esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(),
                "POLYGON((0 0,0 10,10 10,10 0,0 0))", "POLYGON((10 0,5 0,0 0,0 2,10 0))");
            CheckClass parcel = RulesData.Class("PARCEL", enumFeatureLayerType.FTPolygon);
            // With AngleTol 30, only the 11.3° corner falls below the limit, so polygon 2 is
            // reported once.
            CheckItem item = Item("E3", "锐角", new LessAngleCheck { CheckDataset = RulesData.Dataset(parcel), AngleTol = 30 });
            RulesData.OpenTask(root, new[] { item }, parcel);

            Assert.Equal(new List<string> { "PARCEL:2" }, RulesData.Run(item));
        }

        /// <summary>
        /// Line-area rules with their option off: 线是否在面的边界上 = false reports the line lying on an
        /// area's boundary (1); 必须穿过面要素 (MustNotCross = false) reports the lines crossing no area (1, 3).
        /// </summary>
        [Fact]
        public void LineAreaRules_WithTheOptionOff_ReportTheLinesOnABoundaryOrCrossingNoArea()
        {
            IWorkspace ws = Mdb(out string root);
            // Area 1 spans 0 to 10 in x and y, and area 2 spans 20 to 30 in x.
            RulesData.AddFeatureClass(ws, "AREA", esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(),
                "POLYGON((0 0,0 10,10 10,10 0,0 0))", "POLYGON((20 0,20 10,30 10,30 0,20 0))");
            // Road 1 runs exactly along area 1's bottom edge (y 0). Road 2 goes up x 5 from y -5
            // to 15, entering and leaving area 1. Road 3, from (50 50) to (60 60), is far from
            // both areas.
            RulesData.AddFeatureClass(ws, "ROAD", Line, new UnknownCoordinateSystemClass(),
                "LINESTRING(0 0,10 0)", "LINESTRING(5 -5,5 15)", "LINESTRING(50 50,60 60)");
            // Both rules share the same two layers but are configured separately, each with its
            // option set to false.
            CheckClass area = RulesData.Class("AREA", enumFeatureLayerType.FTPolygon), road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine);
            CheckItem onBoundary = Item("E4", "线在面边界上", new IsPolylineInBoundaryOfPolygon { LineClass = road, LstPolygonDataset = RulesData.Dataset(area), IsInBoundaryofPolygon = false });
            CheckItem mustCross = Item("E5", "线穿过面", new LineNoCrossArea2 { CheckLine = road, CheckAreaDataset = RulesData.Dataset(area), MustNotCross = false });
            RulesData.OpenTask(root, new[] { onBoundary, mustCross }, area, road);

            Assert.Equal(new List<string> { "ROAD:1" }, RulesData.Run(onBoundary));
            Assert.Equal(new List<string> { "ROAD:1", "ROAD:3" }, RulesData.Run(mustCross));
        }

        /// <summary>Two lines that cross are one connected piece although their union has four paths; only the group of two apart lines is reported.</summary>
        [Fact]
        public void ConnectivityCheck_ReportsOnlyTheGroupWhoseLinesAreApart()
        {
            // Group "a" is two lines crossing at (5 5). Group "b" is two parallel lines at y 0 and
            // y 10, spanning x 20 to 30 and 10 units apart.
            IWorkspace ws = Mdb(out string root);
            AddFeatureClass(ws, "ROAD", Line, new[] { F("NAME") },
                new object[] { "LINESTRING(0 5,10 5)", "a" }, new object[] { "LINESTRING(5 0,5 10)", "a" },
                new object[] { "LINESTRING(20 0,30 0)", "b" }, new object[] { "LINESTRING(20 10,30 10)", "b" });
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("NAME", S));
            // Lines are grouped by NAME, so connectivity is judged only among lines with the same
            // value.
            CheckItem item = Item("E3", "连通性", new ConnectivityCheck { LineLayerFields = RulesData.Fields(road["NAME"]) });
            RulesData.OpenTask(root, new[] { item }, road);

            // Only group "b" is reported, once and with OID -1 rather than either of its lines.
            Assert.Equal(new List<string> { "ROAD:-1" }, RulesData.Run(item));
        }

        /// <summary>Line 2 meets line 1 and line 3 at shared vertices: each pair is reported once, and no line with itself.</summary>
        [Fact]
        public void RealNodeCheck_ReportsEachCrossingPairOnce()
        {
            IWorkspace ws = Mdb(out string root);
            RulesData.AddFeatureClass(ws, "ROAD", Line, new UnknownCoordinateSystemClass(),
                "LINESTRING(0 5,5 5,10 5)", "LINESTRING(5 0,5 5,5 10,5 15)", "LINESTRING(0 10,5 10,10 10)");
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine);
            CheckItem item = Item("E4", "实交", new RealNodeCheck { CheckDataset = RulesData.Dataset(road) });
            CheckTask task = RulesData.OpenTask(root, new[] { item }, road);
            // The topology workspace has to exist before the source lines are copied into it.
            task.InitTopoWorkspace();
            // The provider copies the listed source classes, here only ROAD, from ws into the
            // task's topology workspace. The copy is expected to succeed.
            Assert.True(new TaskDataProvider(task) { SourceWorkspace = ws, SrcFcList = new List<string> { "ROAD" } }.CopyTaskVecotrData());

            // The rule reads the lines from the task's topology copy, which numbers them anew.
            List<string> errors = RulesData.Run(item);
            // Two errors for two pairs means no pair is counted twice and no line is paired with
            // itself. Comparing the two strings checks that they differ.
            Assert.Equal(2, errors.Count);
            Assert.NotEqual(errors[0], errors[1]);
        }

        /// <summary>A point inside a polygon of the first of two target layers is reported once, not again for the second layer.</summary>
        [Fact]
        public void PointProperlyInsideMiltiArea_ReportsAPointInsideOnceOverTwoTargets()
        {
            IWorkspace ws = Mdb(out string root);
            // Point 1 (5 5) lies inside the DLTB square from 0 to 10. Point 2 (50 50) is outside
            // both target layers.
            RulesData.AddFeatureClass(ws, "JZD", esriGeometryType.esriGeometryPoint, new UnknownCoordinateSystemClass(), "POINT(5 5)", "POINT(50 50)");
            // DLTB is the first target. JBNT, at x 100 to 110, is far from both points.
            RulesData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(), "POLYGON((0 0,10 0,10 10,0 10,0 0))");
            RulesData.AddFeatureClass(ws, "JBNT", esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(), "POLYGON((100 0,110 0,110 10,100 10,100 0))");
            CheckClass jzd = RulesData.Class("JZD", enumFeatureLayerType.FTPoint);
            CheckClass dltb = RulesData.Class("DLTB", enumFeatureLayerType.FTPolygon), jbnt = RulesData.Class("JBNT", enumFeatureLayerType.FTPolygon);
            // MustInArea = false turns the rule into one that reports points lying inside an area.
            CheckItem item = Item("E5", "点不在面内", new PointProperlyInsideMiltiArea { OriginClass = jzd, CheckDataset = RulesData.Dataset(dltb, jbnt), MustInArea = false });
            RulesData.OpenTask(root, new[] { item }, jzd, dltb, jbnt);

            Assert.Equal(new List<string> { "JZD:1" }, RulesData.Run(item));
        }

        [Fact]
        public void ElevationConsistency_ReportsPointsThatDisagreeWithTheContourSurface()
        {
            IWorkspace ws = Mdb(out string root);
            var gc = new[] { F("GC", esriFieldType.esriFieldTypeDouble) };
            // The contours are vertical lines at x 10, 20, 30 and 40, and each one's GC equals its
            // x.
            AddFeatureClass(ws, "TERL", Line, gc, new object[] { "LINESTRING(10 0,10 30)", 10.0 }, new object[] { "LINESTRING(20 0,20 30)", 20.0 },
                new object[] { "LINESTRING(30 0,30 30)", 30.0 }, new object[] { "LINESTRING(40 0,40 30)", 40.0 });
            // Point 1 (x 15, GC 15) and point 3 (x 35, GC 32) lie within their bracketing
            // contours, 10 to 20 and 30 to 40. Point 2 (x 25, GC 50) lies above its 20 to 30
            // interval, and point 4 (x 22, GC 3) lies below it.
            AddFeatureClass(ws, "TERP", esriGeometryType.esriGeometryPoint, gc, new object[] { "POINT(15 15)", 15.0 }, new object[] { "POINT(25 10)", 50.0 },
                new object[] { "POINT(35 20)", 32.0 }, new object[] { "POINT(22 5)", 3.0 });
            CheckClass terl = RulesData.Class("TERL", enumFeatureLayerType.FTLine, ("GC", enumFieldType.FieldTypeDouble));
            CheckClass terp = RulesData.Class("TERP", enumFeatureLayerType.FTPoint, ("GC", enumFieldType.FieldTypeDouble));
            // The point and line elevations come from the two GC fields, and ElevDist is set to
            // 10.
            CheckItem item = Item("E2", "点线高程一致", new ElevationConsistencyOfPointAndLine { PointElevationField = terp["GC"], LineElevationField = terl["GC"], ElevDist = 10 });
            RulesData.OpenTask(root, new[] { item }, terl, terp);

            // The surface through the contours rises with x: points 2 and 4 lie outside their contour interval, 1 and 3 inside.
            Assert.Equal(new List<string> { "TERP:2", "TERP:4" }, RulesData.Run(item));
        }

        /// <summary>
        /// In longitude and latitude a river bending within a few hundredths of a degree crosses contours 110 and 100
        /// downhill at steep angles: neither a flow nor a climb error.
        /// </summary>
        [Fact]
        public void RiverFlowDirection_InDegrees_ReportsNoClimbForARiverCrossingContoursSteeply()
        {
            IWorkspace ws = Mdb(out string root);
            // Both layers share one geographic reference, so all coordinates are in degrees.
            ISpatialReference cgcs = new SpatialReferenceEnvironmentClass().CreateGeographicCoordinateSystem(4490);
            // The river is digitized northward, from latitude 39.99 to 40.03, bending in longitude
            // between 114 and 114.015. Its second vertex lies at latitude 40.
            RulesData.AddFeatureClass(ws, "HYDL", Line, cgcs, "LINESTRING(114 39.99,114.01 40,114.005 40.01,114.015 40.02,114.01 40.03)");
            // Contour 110 runs along latitude 40 and contour 100 along latitude 40.02. The river
            // meets 110 first and 100 later.
            RulesData.AddFeatureClass(ws, "TERL", Line, cgcs, new[] { F("GC", esriFieldType.esriFieldTypeDouble) },
                new object[] { "LINESTRING(113.9 40,114.1 40)", 110.0 }, new object[] { "LINESTRING(113.9 40.02,114.1 40.02)", 100.0 });
            CheckClass hydl = RulesData.Class("HYDL", enumFeatureLayerType.FTLine);
            CheckClass terl = RulesData.Class("TERL", enumFeatureLayerType.FTLine, ("GC", enumFieldType.FieldTypeDouble));
            // The check reads its elevations from TERL's GC field through the field object.
            CheckItem item = Item("E4", "水系流向", new RiverFlowDirection { CheckClass = hydl, ElevationField = terl["GC"] });
            RulesData.OpenTask(root, new[] { item }, hydl, terl);

            // No error of any kind is expected.
            Assert.Empty(RulesData.Run(item));
        }

        [Fact]
        public void ContourElevationRule_ChecksTheContoursAfterOneWithoutElevation()
        {
            IWorkspace ws = Mdb(out string root);
            var fields = new[] { F("GB"), F("GC", esriFieldType.esriFieldTypeDouble) };
            // Contour 1 (x 0) has no elevation, and contour 2 (x 5) has 35. Contours 3 to 6 (x 10
            // to 40) carry 10 to 40, matching their x.
            AddFeatureClass(ws, "TERL", Line, fields, new object[] { "LINESTRING(0 0,0 30)", "S", null }, new object[] { "LINESTRING(5 0,5 30)", "S", 35.0 },
                new object[] { "LINESTRING(10 0,10 30)", "S", 10.0 }, new object[] { "LINESTRING(20 0,20 30)", "S", 20.0 },
                new object[] { "LINESTRING(30 0,30 30)", "S", 30.0 }, new object[] { "LINESTRING(40 0,40 30)", "S", 40.0 }, new object[] { "LINESTRING(50 0,50 30)", "J", 50.0 });
            CheckClass terl = RulesData.Class("TERL", enumFeatureLayerType.FTLine, ("GB", S), ("GC", enumFieldType.FieldTypeDouble));
            // The rule reads the code field to tell S contours from J contours, using the two
            // values given here.
            CheckItem item = Item("E3", "等高线赋值", new CorrectnessOfGBCodeAndElevationEx { ElevationField = terl["GC"], GBField = terl["GB"], GBValueSCurve = "S", GBValueJCurve = "J" });
            RulesData.OpenTask(root, new[] { item }, terl);

            // The interval comes out 10: contour 1 has no elevation (read as 0) and contour 2 lies between two levels.
            Assert.Equal(new List<string> { "TERL:1", "TERL:2" }, RulesData.Run(item));
        }

        /// <summary>The scarp (1, elevation 100) has contour 110 on its left and 90 on its right; its own elevation is on neither side.</summary>
        [Fact]
        public void DirectionOfFeature_ComparesTheContoursBesideAScarpWithoutItsOwnElevation()
        {
            IWorkspace ws = Mdb(out string root);
            // The scarp, coded K, runs from (0 0) to (0 30), so its left side is negative x.
            // Contour 2 (110) lies 3 units to the left, and contour 3 (90) lies 3 units to the
            // right.
            AddFeatureClass(ws, "TERL", Line, new[] { F("GB"), F("GC", esriFieldType.esriFieldTypeDouble) }, new object[] { "LINESTRING(0 0,0 30)", "K", 100.0 },
                new object[] { "LINESTRING(-3 0,-3 30)", "S", 110.0 }, new object[] { "LINESTRING(3 0,3 30)", "S", 90.0 });
            CheckClass terl = RulesData.Class("TERL", enumFeatureLayerType.FTLine, ("GB", S), ("GC", enumFieldType.FieldTypeDouble));
            EnumValues codes = new EnumValues();
            // Only code K is entered in the dictionary. The S contours serve as the neighbours
            // that are compared.
            codes.Values["K"] = "K";
            // The rule type is written with its full namespace.
            CheckItem item = Item("E6", "地物朝向", new Valralia.ADF.GIS.CheckerCore.Rules.DLG.TopologyRule.Interact.DirectionOfFeature
                { ContourLineLayer = terl, ContourValue = 5, ContourValueField = terl["GC"], GBField = terl["GB"], Dictionary = codes });
            RulesData.OpenTask(root, new[] { item }, terl);

            // Only the scarp is expected. The two contours beside it produce no error of their
            // own.
            Assert.Equal(new List<string> { "TERL:1" }, RulesData.Run(item));
        }

        [Fact]
        public void GeoprocessingRules_ReportSelfIntersectingPolygon()
        {
            IWorkspace ws = Mdb(out string root);
            // Polygon 2's ring (20 0)→(30 10)→(30 0)→(20 10)→(20 0) is a bow tie. Its edges (20
            // 0)-(30 10) and (30 0)-(20 10) cross at (25 5). Polygon 1 is a plain square.
            RulesData.AddFeatureClass(ws, "PARCEL", esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(),
                "POLYGON((0 0,10 0,10 10,0 10,0 0))", "POLYGON((20 0,30 10,30 0,20 10,20 0))");
            CheckClass parcel = RulesData.Class("PARCEL", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("F1", "要素正确性", new GeometryCheck { CheckDataset = RulesData.Dataset(parcel) });
            RulesData.OpenTask(root, new[] { item }, parcel);

            Assert.Equal(new List<string> { "PARCEL:2" }, RulesData.Run(item));
        }

        [Fact]
        public void MathematicalBasis_ReportsLayerInAnotherCoordinateSystem()
        {
            IWorkspace ws = Mdb(out string root);
            ISpatialReferenceFactory3 srf = new SpatialReferenceEnvironmentClass();
            // The two layers get different projected systems, and only the first is used as the
            // reference below.
            ISpatialReference cgcs = srf.CreateProjectedCoordinateSystem(4527), xian = srf.CreateProjectedCoordinateSystem(2364);
            RulesData.AddFeatureClass(ws, "ROAD", Line, cgcs, "LINESTRING(0 0,1 1)");
            RulesData.AddFeatureClass(ws, "RIVER", Line, xian, "LINESTRING(0 0,1 1)");
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine), river = RulesData.Class("RIVER", enumFeatureLayerType.FTLine);
            // The reference is derived from ROAD's own spatial reference, so ROAD matches by
            // construction.
            CheckItem item = Item("G1", "空间参考", new CoordinateSystemConsistency { CheckFCs = RulesData.Dataset(road, river), LayerMathBase = CommonUtility.GetVectorRefBySpatialRef(cgcs) });
            RulesData.OpenTask(root, new[] { item }, road, river);

            // The layer with the other system is reported once, with OID -1.
            Assert.Equal(new List<string> { "RIVER:-1" }, RulesData.Run(item));
        }

        [Fact]
        public void EdgeMatching_ReportsSliverAlongTheSheetFrame()
        {
            // Map sheet J50G001001 (1:10000): longitude 114 to 114.0625, latitude 39.9583 to 40; the data file is named by the sheet.
            // The rule builds the frame in the Gauss-Kruger 3-degree zone 38 (central meridian 114, so the west edge is x 38500000).
            string root = NewFolder();
            // The data file itself carries the sheet name, so this test builds its own folder and
            // file instead of calling Mdb.
            IWorkspace ws = NewWorkspace(Path.Combine(root, "J50G001001.mdb"));
            // Parcel 1 lies at least 900 m from the west edge. Parcel 2 is a 0.3 m wide sliver
            // between 0.2 and 0.5 m east of x 38500000.
            RulesData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(),
                "POLYGON((38500900 4425200,38504300 4425200,38504300 4428500,38500900 4428500,38500900 4425200))",
                "POLYGON((38500000.2 4426000,38500000.5 4426000,38500000.5 4426100,38500000.2 4426100,38500000.2 4426000))");
            // Roads ending on the west edge (1), 0.5 m short of it (2), running 5 m past it (3).
            RulesData.AddFeatureClass(ws, "ROAD", Line, new UnknownCoordinateSystemClass(), "LINESTRING(38500000 4426500,38500100 4426500)",
                "LINESTRING(38500000.5 4426600,38500100 4426600)", "LINESTRING(38499995 4426700,38500100 4426700)");
            CheckClass dltb = RulesData.Class("DLTB", enumFeatureLayerType.FTPolygon), road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine);
            // The distances above should be read against Cluster 0.1 and BufferTol 1. The sliver
            // and road 2 lie between the two tolerances, while road 3 crosses the edge.
            CheckItem item = Item("H1", "图幅内接边", new FeatureJoinInFrame { CheckDataset = RulesData.Dataset(dltb, road), Cluster = 0.1, BufferTol = 1 });
            // This overload names the data file within root in place of the default data.mdb.
            RulesData.OpenTask(root, "J50G001001.mdb", new[] { item }, dltb, road);

            // Road 1, which ends exactly on the edge, and parcel 1, far inside, are not expected.
            Assert.Equal(new List<string> { "DLTB:2", "ROAD:2", "ROAD:3" }, RulesData.Run(item));
        }

        [Fact]
        public void EdgeMatching_ReportsMismatchedPairsAlongTheSharedEdgeOfProjectedSheets()
        {
            // Sheets J50G001001 and its right neighbour J50G001002 share the meridian 114.0625E; on CGCS2000 3-degree zone 38
            // (TM series, Snyder eqs. 8-9/8-10) that edge runs through x 38505339.451 at 39.97N, 38505338.673 at 39.98N and
            // 38505337.895 at 39.99N. Road 1 joins, road 2 meets its neighbour 5 m apart, road 3 joins with another name.
            string root = NewFolder();
            // Both sheets use this one projected system, so their coordinates can be compared
            // directly.
            ISpatialReference cgcs = new SpatialReferenceEnvironmentClass().CreateProjectedCoordinateSystem(4526);
            var name = new[] { F("NAME") };
            // Each sheet sits in a subfolder of root named after it, with a data file of the same
            // name.
            RulesData.AddFeatureClass(NewWorkspace(Path.Combine(root, "J50G001001", "J50G001001.mdb")), "ROAD", Line, cgcs, name,
                new object[] { "LINESTRING(38505000 4426199.871,38505339.451 4426199.871)", "a" },
                new object[] { "LINESTRING(38505000 4427310.212,38505338.673 4427310.212)", "b" },
                new object[] { "LINESTRING(38505000 4428420.556,38505337.895 4428420.556)", "c" });
            // At y 4427315.212 the neighbour's road 2 starts 5 m north of its partner's end at
            // 4427310.212. Its road 3 starts on its partner's end but is named "x" rather than
            // "c".
            RulesData.AddFeatureClass(NewWorkspace(Path.Combine(root, "J50G001002", "J50G001002.mdb")), "ROAD", Line, cgcs, name,
                new object[] { "LINESTRING(38505339.451 4426199.871,38505700 4426199.871)", "a" },
                new object[] { "LINESTRING(38505338.673 4427315.212,38505700 4427315.212)", "b" },
                new object[] { "LINESTRING(38505337.895 4428420.556,38505700 4428420.556)", "x" });
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("NAME", S));
            // NAME is the attribute compared across the joins.
            CheckItem item = Item("H2", "图幅间接边", new FeatureJoinBetweenFrame { CheckFields = RulesData.Fields(road["NAME"]) });
            // The task opens only the first sheet. The neighbour is found next to it under root,
            // which the expected ROAD:-1 shows.
            RulesData.OpenTask(root, Path.Combine("J50G001001", "J50G001001.mdb"), new[] { item }, road);

            // Road 2 unmatched on both sides (the neighbour's as OID -1), road 3 with different attributes; road 1 passes.
            Assert.Equal(new List<string> { "ROAD:-1", "ROAD:2", "ROAD:3" }, RulesData.Run(item));
        }

        /// <summary>Of the features selected near a sheet edge, only those mostly inside (0) or not (1) the sheet frame are kept.</summary>
        [Fact]
        public void EdgeMatching_SelectedFeaturesAreSplitByTheSheetFrame()
        {
            IWorkspace ws = Mdb(out _);
            // Parcel 1 (1 to 4) lies wholly inside the frame. Parcel 2 (20 to 24) lies wholly
            // outside it.
            IFeatureClass parcels = RulesData.AddFeatureClass(ws, "PARCEL", esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(),
                "POLYGON((1 1,4 1,4 4,1 4,1 1))", "POLYGON((20 1,24 1,24 4,20 4,20 1))");
            // A null filter selects every feature of the class into a snapshot selection.
            ISelectionSet selected = parcels.Select(null, esriSelectionType.esriSelectionTypeSnapshot, esriSelectionOption.esriSelectionOptionNormal, null);
            IGeometry frame = Geometry("POLYGON((0 0,10 0,10 10,0 10,0 0))", esriGeometryType.esriGeometryPolygon);
            List<IFeature> inside = new List<IFeature>(), outside = new List<IFeature>();

            // Mode 0 fills inside, and mode 1 below fills outside. Both lists start empty and both
            // calls are expected to return true.
            Assert.True(CommonUtility.GetFeatures(selected, ref inside, 0, frame));
            Assert.True(CommonUtility.GetFeatures(selected, ref outside, 1, frame));
            Assert.Equal(new[] { 1 }, inside.ConvertAll(f => f.OID));
            Assert.Equal(new[] { 2 }, outside.ConvertAll(f => f.OID));
        }

        /// <summary>A line's flat buffer is the polygon between the line and its copy shifted by the distance in x and y; the line itself is left as it was.</summary>
        [Fact]
        public void EdgeMatching_FlatBufferOfALineIsAPolygonAndLeavesTheLine()
        {
            // A 10-unit horizontal line.
            IGeometry line = Geometry("LINESTRING(0 0,10 0)", Line);

            // Shifted by 5 in x and y, the polygon is the parallelogram (0 0), (10 0), (15 5), (5
            // 5). Its base is 10 and its height 5, giving an area of 50.
            IPolygon buffer = Assert.IsAssignableFrom<IPolygon>(CommonUtility.BufferFlat(line, 5));
            Assert.Equal(50, ((IArea)buffer).Area, 6);
            // The length and start point are checked after buffering to show that the input
            // geometry was not moved.
            Assert.Equal(10, ((IPolyline)line).Length, 6);
            Assert.Equal(0, ((IPolyline)line).FromPoint.X);
        }

        /// <summary>
        /// The right neighbour of J50G001001 is stored in zone 38 without its zone number (CM 114E): point 1 has its
        /// namesake across the shared edge there, point 2 does not; the neighbour keeps its spatial reference.
        /// </summary>
        [Fact]
        public void FeatureJoinUnique_ReadsANeighbourInAnotherSystemWithoutAlteringIt()
        {
            string root = NewFolder();
            ISpatialReferenceFactory3 srf = new SpatialReferenceEnvironmentClass();
            var name = new[] { F("NAME") };
            string neighbour = Path.Combine(root, "J50G001002", "J50G001002.mdb");
            RulesData.AddFeatureClass(NewWorkspace(Path.Combine(root, "J50G001001", "J50G001001.mdb")), "GCP", esriGeometryType.esriGeometryPoint,
                srf.CreateProjectedCoordinateSystem(4526), name, new object[] { "POINT(38505339 4426200)", "a" }, new object[] { "POINT(38505338.3 4427310)", "b" });
            RulesData.AddFeatureClass(NewWorkspace(neighbour), "GCP", esriGeometryType.esriGeometryPoint,
                srf.CreateProjectedCoordinateSystem(4547), name, new object[] { "POINT(505339.9 4426200)", "a" }, new object[] { "POINT(505339.1 4427310)", "c" });
            CheckClass gcp = RulesData.Class("GCP", enumFeatureLayerType.FTPoint, ("NAME", S));
            CheckItem item = Item("H3", "邻接图幅要素", new FeatureJoinUnqiue { CheckFields = RulesData.Fields(gcp["NAME"]) });
            RulesData.OpenTask(root, Path.Combine("J50G001001", "J50G001001.mdb"), new[] { item }, gcp);

            Assert.Equal(new List<string> { "GCP:1" }, RulesData.Run(item));
            IFeatureClass stored = ((IFeatureWorkspace)OpenWorkspace(neighbour)).OpenFeatureClass("GCP");
            Assert.Equal(4547, ((IGeoDataset)stored).SpatialReference.FactoryCode);
        }

        /// <summary>
        /// 下发数据一致性检查: the delivered small parcel 2 lies in the issued parcel, but its buffer holds
        /// no issued parcel, so parcel 2 is reported (beside the differing feature count).
        /// </summary>
        [Fact]
        public void DataConsistency_ReportsTheDeliveredFeatureThatHoldsNoIssuedFeature()
        {
            // The delivered PARCEL holds a square from 20 to 30 and a 1 by 1 square at (1 1). The
            // issued file holds one square from 0 to 10, so the feature counts differ, 2 against
            // 1.
            IWorkspace ws = Mdb(out string root);
            RulesData.AddFeatureClass(ws, "PARCEL", esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(),
                "POLYGON((20 20,30 20,30 30,20 30,20 20))", "POLYGON((1 1,2 1,2 2,1 2,1 1))");
            string issued = Path.Combine(NewFolder(), "issued.mdb");
            RulesData.AddFeatureClass(NewWorkspace(issued), "PARCEL", esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(),
                "POLYGON((0 0,10 0,10 10,0 10,0 0))");
            System.Data.DataTable config = new System.Data.DataTable();
            // The configuration table has eight columns named C0 to C7.
            for (int i = 0; i < 8; i++) config.Columns.Add("C" + i);
            // The first two rows stay empty. The third row names PARCEL in C3 and C6.
            config.Rows.Add(); config.Rows.Add();
            config.Rows.Add(null, null, null, "PARCEL", null, null, "PARCEL", null);
            DataSourceContainer sources = new DataSourceContainer();
            // The issued data is reached through an Access data source that points at the separate
            // file.
            sources.DataSources.Add(new AccessDataSource { DataFileName = issued });
            CheckItem item = Item("C1", "下发数据一致性", new DataConsistency { DsContainer = sources, CigTable = new CongigTable { CigTable = config } });
            // No model classes are passed. The rule finds PARCEL through its configuration.
            RulesData.OpenTask(root, new[] { item });

            Assert.Equal(new List<string> { "PARCEL:-1", "PARCEL:2" }, RulesData.Run(item));
        }

        [Fact]
        public void FileRules_ReportPathsToMissingFiles()
        {
            IWorkspace ws = Mdb(out string root);
            // Row 1 stores "a.jpg" and row 2 stores "b.jpg". Only a.jpg is written to root below.
            AddTable(ws, "ZP", new[] { F("WJLJ") }, new object[] { "a.jpg" }, new object[] { "b.jpg" });
            File.WriteAllText(Path.Combine(root, "a.jpg"), "");
            System.Data.DataTable index = new System.Data.DataTable("INDEX");
            // The index columns are named by FilePathCheck's own constants, so the rule finds them
            // by name.
            foreach (string c in new[] { FilePathCheck.FLD_INDEX_TABLECODE, FilePathCheck.FLD_INDEX_TABLENAME, FilePathCheck.FLD_INDEX_FIELDS, FilePathCheck.FLD_INDEX_ROOTPATH })
                index.Columns.Add(c);
            // The root path ends with the separator, so it can prefix the stored file names.
            index.Rows.Add("ZP", "照片", "WJLJ", root + Path.DirectorySeparatorChar);
            string indexFile = Path.Combine(root, "index.xml");
            // Writing the schema keeps the column definitions in the XML that the rule's index
            // file reads.
            index.WriteXml(indexFile, System.Data.XmlWriteMode.WriteSchema);
            CheckItem item = Item("I1", "文件路径", new FilePathCheck { OpenDlg = new OpenIndexFile { FileName = indexFile } });
            RulesData.OpenTask(root, new[] { item });

            // Only b.jpg is absent from disk, so row 2 is expected.
            Assert.Equal(new List<string> { "ZP:2" }, RulesData.Run(item));
        }

        [Fact]
        public void ManualVectorRasterRule_OpensItsControlWithRasterAndVector()
        {
            IWorkspace ws = Mdb(out string root);
            // One polygon from 0 to 10 in x and y.
            RulesData.AddFeatureClass(ws, "JBNTBHTB", esriGeometryType.esriGeometryPolygon, new UnknownCoordinateSystemClass(), "POLYGON((0 0,10 0,10 10,0 10,0 0))");
            string rasters = Directory.CreateDirectory(Path.Combine(root, "2.栅格图数据")).FullName;
            using (var bmp = new System.Drawing.Bitmap(4, 4)) bmp.Save(Path.Combine(rasters, "map.png"), System.Drawing.Imaging.ImageFormat.Png);
            // The world file gives 2.5-unit pixels, no rotation, and the upper-left pixel at x 0,
            // y 10. The 4 by 4 image thus spans about 10 units, like the polygon.
            File.WriteAllText(Path.Combine(rasters, "map.pgw"), "2.5\n0\n0\n-2.5\n0\n10\n");
            CheckClass tb = RulesData.Class("JBNTBHTB", enumFeatureLayerType.FTPolygon);
            VectorRasterChecker rule = new VectorRasterChecker { SrcDataset = RulesData.Dataset(tb) };
            CheckItem item = Item("J1", "栅格矢量一致性", rule);
            // The item is marked manual. Run is then expected to return no errors, and the control
            // is examined instead.
            item.IsManual = true;
            RulesData.OpenTask(root, new[] { item }, tb);

            Assert.Empty(RulesData.Run(item));
            // CheckControl is expected to return the vector-raster control for this item.
            var uc = Assert.IsType<UCVectorRasterChecker>(rule.CheckControl(item, false));
            using (var form = new System.Windows.Forms.Form())
            {
                form.Controls.Add(uc);
                // The control is placed on a shown form and DoEvents is called before its maps are
                // read, so it has a chance to load them.
                form.Show();
                System.Windows.Forms.Application.DoEvents();
                // The target map is expected to hold only the vector layer, named after the model
                // class.
                Assert.Equal(1, uc.ucTarMap.Map.LayerCount);
                Assert.Equal("JBNTBHTB", uc.ucTarMap.Map.get_Layer(0).Name);
                // The check map is expected to hold a single raster layer.
                Assert.Equal(1, uc.ucCheckMap.Map.LayerCount);
                Assert.IsAssignableFrom<ESRI.ArcGIS.Carto.IRasterLayer>(uc.ucCheckMap.Map.get_Layer(0));
            }
        }

        /// <summary>A line counts as inside the sheet frame when more than half its length lies within it, straight or bent.</summary>
        [Fact]
        public void EdgeMatching_SelectedLinesAreSplitByTheirLengthWithinTheSheetFrame()
        {
            // Road 1, from x 1 to 8, lies wholly inside the frame. Road 2 is 24 long (2 + 3 + 19)
            // with only x 9 to 10 inside. Road 3 is 10 long with 8 of it inside.
            IFeatureClass roads = RulesData.AddFeatureClass(Mdb(out _), "ROAD", Line, new UnknownCoordinateSystemClass(),
                "LINESTRING(1 5,8 5)", "LINESTRING(9 5,11 5,11 8,30 8)", "LINESTRING(2 5,12 5)");
            ISelectionSet selected = roads.Select(null, esriSelectionType.esriSelectionTypeSnapshot, esriSelectionOption.esriSelectionOptionNormal, null);
            IGeometry frame = Geometry("POLYGON((0 0,10 0,10 10,0 10,0 0))", esriGeometryType.esriGeometryPolygon);
            List<IFeature> inside = new List<IFeature>(), outside = new List<IFeature>();

            // Road 3 is more than half inside, so it counts as inside with road 1. Road 2, with 1
            // of 24 inside, counts as outside.
            Assert.True(CommonUtility.GetFeatures(selected, ref inside, 0, frame));
            Assert.True(CommonUtility.GetFeatures(selected, ref outside, 1, frame));
            Assert.Equal(new[] { 1, 3 }, inside.ConvertAll(f => f.OID));
            Assert.Equal(new[] { 2 }, outside.ConvertAll(f => f.OID));
        }

        /// <summary>A polygon's flat buffer is its copy shifted by the distance in x and y; the polygon itself is left as it was.</summary>
        [Fact]
        public void EdgeMatching_FlatBufferOfAPolygonIsItsShiftedCopy()
        {
            // A 10 by 10 square at the origin.
            IGeometry square = Geometry("POLYGON((0 0,10 0,10 10,0 10,0 0))", esriGeometryType.esriGeometryPolygon);

            // A shift of 5 in x and y moves the envelope from 0–10 to 5–15 on both axes.
            IEnvelope moved = Assert.IsAssignableFrom<IPolygon>(CommonUtility.BufferFlat(square, 5)).Envelope;
            Assert.Equal(new[] { 5.0, 5.0, 15.0, 15.0 }, new[] { moved.XMin, moved.YMin, moved.XMax, moved.YMax });
            // The source square's envelope still starts at 0 after buffering.
            Assert.Equal(0, square.Envelope.XMin);
        }

        /// <summary>Configuration tables read in turn through one editor go to their own properties; the first stays when the second is read.</summary>
        [Fact]
        public void ConfigTableEditor_GivesEachEditItsOwnTable()
        {
            // One editor instance is reused for both edits.
            CigTableUITypeEditor editor = new CigTableUITypeEditor();
            System.Data.DataTable[] read = { new System.Data.DataTable("a"), new System.Data.DataTable("b") };
            var given = new List<CongigTable>();
            foreach (System.Data.DataTable table in read)
            {
                // The handler is registered before each EditValue. The dialog opened by that edit
                // then receives this iteration's table and closes with OK.
                DirectCallData.WhenDialog<FormExcelToDt>(f => { typeof(FormExcelToDt).GetProperty("CigTable").SetValue(f, table); f.DialogResult = System.Windows.Forms.DialogResult.OK; });
                // All three arguments are null, and the returned value is cast to CongigTable and
                // kept in order.
                given.Add((CongigTable)editor.EditValue(null, null, null));
            }

            // Assert.Same checks that each result holds the very table its own dialog supplied,
            // not a copy or the later table.
            Assert.Same(read[0], given[0].CigTable);
            Assert.Same(read[1], given[1].CigTable);
        }

        /// <summary>
        /// 目录及文件规范性: folder A of the catalog model must hold a subfolder SUB and the file
        /// 质量检查报告.doc; A is delivered empty, so the missing file is reported.
        /// </summary>
        [Fact]
        public void CatalogIntegrality_ReportsAMissingFileBesideANecessarySubfolder()
        {
            // Mdb is called only to create the root folder and its data.mdb. The workspace is not
            // used.
            Mdb(out string root);
            // Folder A exists on disk but is empty, so neither SUB nor the report file is present.
            Directory.CreateDirectory(Path.Combine(root, "A"));
            DataFolder a = new DataFolder { Name = "A", DataNameRuler = new NameRuler() };
            a.AddChild(new DataFolder { Name = "SUB", Necessary = true, DataNameRuler = new NameRuler() });
            a.AddChild(new DataFile { Name = "质量检查报告", FileExtension = ".doc", Necessary = true, DataNameRuler = new NameRuler() });
            // The package is named after root's folder, so the catalog model's top matches the
            // delivered folder.
            DataPackage catalog = new DataPackage { Name = Path.GetFileName(root), CheckObjectType = EnumCheckObjectType.CatalogType };
            catalog.AddChild(a);
            var rule = new Valralia.ADF.GIS.CheckerRules.Rules.CatalogIntegrality();
            CheckScheme scheme = Scheme("S", Item("K1", "目录", rule));
            scheme.CatalogDataObject = catalog;
            // This overload takes a scheme rather than RulesData's items and classes.
            OpenTask(root, Path.Combine(root, "data.mdb"), scheme);
            // The scheme's task is read from the runtime after OpenTask, so it picks up the task
            // that call just opened.
            scheme.ChkTask = Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask;

            // The item is executed directly, and its errors are read from rule.Results rather than
            // through RulesData.Run.
            Assert.True(scheme.CheckItems[0].Execute());
            // Contains only checks that the file message is present. Any message about SUB is
            // neither required nor excluded.
            Assert.Contains(rule.Results, e => e.ErrorDescription == @"..\A中质量检查报告.doc文件缺失");
        }

        /// <summary>图层、表格和扩展表属性字段的长度、小数位数: MJ allows 2 decimal places, and only the value with 3 is reported.</summary>
        [Fact]
        public void VectorFieldQuality_ReportsValuesWithTooManyDecimalPlaces()
        {
            IWorkspace ws = Mdb(out string root);
            // ROAD's MJ holds 1.25 (2 decimals) and 1.125 (3 decimals).
            AddFeatureClass(ws, "ROAD", Line, new[] { F("MJ", esriFieldType.esriFieldTypeDouble) },
                new object[] { "LINESTRING(0 0,1 1)", 1.25 }, new object[] { "LINESTRING(1 1,2 2)", 1.125 });
            // The table holds the same two values, so each checker sees one good row and one bad
            // row.
            AddTable(ws, "DJB", new[] { F("MJ", esriFieldType.esriFieldTypeDouble) }, new object[] { 1.25 }, new object[] { 1.125 });
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("MJ", enumFieldType.FieldTypeDouble));
            CheckTable djb = RulesData.Table("DJB", ("MJ", enumFieldType.FieldTypeDouble));
            // The limit of 2 decimal places is set on both model fields before the task is opened.
            road["MJ"].FloatLength = djb["MJ"].FloatLength = 2;
            CheckItem item = Item("Q1", "字段小数位数", new VectorDataFieldQualityChecker());
            CheckItem table = Item("Q2", "表格字段小数位数", new DataFieldQualityChecker());
            CheckItem extension = Item("Q3", "扩展表字段小数位数", new KZB_DataFieldQualityChecker());
            RulesData.OpenTask(root, new[] { item, table, extension }, road, djb);

            // The excess is reported against the layer and field, with OID -1 rather than row 2.
            Assert.Equal(new List<string> { "ROAD:-1:MJ" }, RulesData.Run(item, true));
            Assert.Equal(new List<string> { "DJB:-1:MJ" }, RulesData.Run(table, true));
            // The extension-table checker is expected to report the same table field as the table
            // checker.
            Assert.Equal(new List<string> { "DJB:-1:MJ" }, RulesData.Run(extension, true));
        }
    }
}
