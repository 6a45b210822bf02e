/*
 * Each test builds a new data.mdb holding features with known faults, describes its layers as
 * CheckClass objects, wraps one rule in a CheckItem and opens a CheckTask over those classes. It
 * then compares what RulesData.Run returns, as "layer:id" strings, with the faulty features. Rules
 * that read the task's topology.gdb need CopyToTopology called after OpenTask and before Run. Some
 * tests also read the ERRORINFO table through the global DB helper, or reopen the source
 * workspace, to check what the run left behind.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerRules;
using Xunit;
using static Valralia.Tests.TestData;

namespace Valralia.Tests.GP
{
    /// <summary>Geoprocessing rules run through CheckItem.Execute over the stand-in Geoprocessor, on data with known faults.</summary>
    public class GeoprocessingRuleTests
    {
        /// <summary>
        /// Returns a fresh personal geodatabase in a new folder and hands that folder back through
        /// root. OpenTask is given the same root, and a later test reopens data.mdb from it.
        /// </summary>
        static IWorkspace Mdb(out string root)
        {
            // A new folder per call keeps one test's data.mdb and task files apart from every
            // other test's.
            root = NewFolder();
            return NewWorkspace(Path.Combine(root, "data.mdb"));
        }

        /// <summary>The task's layers copied into its topology.gdb by the Core's data provider (the topology rules of Valralia.ADF.GIS.CheckerRules read them there).</summary>
        static void CopyToTopology(CheckTask task, IWorkspace data, params string[] layers)
        {
            // The topology workspace has to exist before the provider copies into it, so this call
            // must come first.
            task.InitTopoWorkspace();
            // Only the layers named in SrcFcList are copied, so a two-layer rule needs both of its
            // layer names passed here.
            var provider = new TaskDataProvider(task) { SourceWorkspace = data, SrcFcList = new List<string>(layers) };
            // A false result from the copy fails the test at this point, before the rule runs
            // against missing layers.
            Assert.True(provider.CopyTaskVecotrData());
        }

        [Fact]
        public void PointOverCheckOne_ReportsCoincidentPointsByBsm()
        {
            const string layer = "JZD";   // second pass pairs FID_JZD with FID_JZD_12
            IWorkspace ws = Mdb(out string root);
            // Points 1 and 2 both sit at (0 0) and point 3 is alone at (5 5), so there is exactly
            // one coincident pair.
            RulesData.AddFeatureClass(ws, layer, esriGeometryType.esriGeometryPoint, new UnknownCoordinateSystemClass(),
                new[] { F("BSM", esriFieldType.esriFieldTypeInteger) },
                new object[] { "POINT(0 0)", 1 }, new object[] { "POINT(0 0)", 2 }, new object[] { "POINT(5 5)", 3 });
            // The CheckClass describes the BSM field as a long, matching the integer field that
            // was just created.
            CheckClass jzd = RulesData.Class(layer, enumFeatureLayerType.FTPoint, ("BSM", enumFieldType.FieldTypeLong));
            CheckItem item = Item("P1", "点重叠", new PointOverCheckOne { CheckDataset = RulesData.Dataset(jzd) });
            CheckTask task = RulesData.OpenTask(root, new[] { item }, jzd);
            CopyToTopology(task, ws, layer);

            // The pair yields one error, reported under id 1, which is both the first point's OID
            // and its BSM. Point 3 is not reported.
            Assert.Equal(new List<string> { layer + ":1" }, RulesData.Run(item));
        }

        /// <summary>A line running over itself is reported, and the topology dataset the rule built is not left in the task's temporary topology database.</summary>
        [Fact]
        public void LineNoSelfOverlap_ReportsOverlapAndRemovesItsTopology()
        {
            IWorkspace ws = Mdb(out string root);
            // The first line runs from 0 to 10 and then back to 5, so its span from 5 to 10 lies
            // over itself. The second line is plain, which leaves only ROAD:1.
            RulesData.AddFeatureClass(ws, "ROAD", esriGeometryType.esriGeometryPolyline, new UnknownCoordinateSystemClass(), "LINESTRING(0 0,10 0,5 0)", "LINESTRING(0 5,10 5)");
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine);
            LineNoSelfOverlap rule = new LineNoSelfOverlap { CheckDataset = RulesData.Dataset(road) };
            CheckItem item = Item("L1", "线自重叠", rule);
            CheckTask task = RulesData.OpenTask(root, new[] { item }, road);
            CopyToTopology(task, ws, "ROAD");

            Assert.Equal(new List<string> { "ROAD:1" }, RulesData.Run(item));
            // After the run, no feature dataset with the rule's TopologyDatasetName may remain in
            // TopoWorkspaceTemp.
            Assert.False(DataTransferManger.IsExistOfFeatureDataset((IFeatureWorkspace)task.TopoWorkspaceTemp, rule.TopologyDatasetName));
        }

        [Fact]
        public void PointOverCheckTwo_ReportsPointOnAPointOfTheOtherLayer()
        {
            IWorkspace ws = Mdb(out string root);
            // JZD point 2 at (5 5) shares its place with KZD point 2. JZD point 1 at (0 0) has no
            // partner.
            RulesData.AddFeatureClass(ws, "JZD", esriGeometryType.esriGeometryPoint, new UnknownCoordinateSystemClass(), "POINT(0 0)", "POINT(5 5)");
            // KZD's lone point at (9 9) is never expected in the result, because only JZD entries
            // are asserted.
            RulesData.AddFeatureClass(ws, "KZD", esriGeometryType.esriGeometryPoint, new UnknownCoordinateSystemClass(), "POINT(9 9)", "POINT(5 5)");
            CheckClass jzd = RulesData.Class("JZD", enumFeatureLayerType.FTPoint), kzd = RulesData.Class("KZD", enumFeatureLayerType.FTPoint);
            CheckItem item = Item("P2", "点重叠(两图层)", new Valralia.ADF.GIS.CheckerCore.Rules.PointOverCheckTwo { OriginClass = jzd, DestinationClass = kzd });
            // No layers are copied into topology.gdb here, unlike the topology rule tests.
            RulesData.OpenTask(root, new[] { item }, jzd, kzd);

            // Only JZD:2 is expected: the origin-layer point that sits on a point of the
            // destination layer.
            Assert.Equal(new List<string> { "JZD:2" }, RulesData.Run(item));
        }

        /// <summary>
        /// These two constants are shared by most of the tests below. Square, from 0 to 10 on both
        /// axes, serves as the reference area or a plain valid patch.
        /// </summary>
        const esriGeometryType Polygon = esriGeometryType.esriGeometryPolygon;
        const string Square = "POLYGON((0 0,10 0,10 10,0 10,0 0))";

        /// <summary>
        /// GeometryCheck writes each layer's CheckGeometry table into the task's TempWks\TempWks.mdb,
        /// which stays after the first layer: the second layer is checked too, and a rerun of the item
        /// finds the same errors again (stored beside the first run's).
        /// </summary>
        [Fact]
        public void GeometryCheck_ChecksEveryLayerAgainOnARerun()
        {
            IWorkspace ws = Mdb(out string root);
            // The ring's two diagonals cross at (25 5), which makes the polygon self-intersecting.
            const string Bowtie = "POLYGON((20 0,30 10,30 0,20 10,20 0))";
            // DLTB holds Square as OID 1 and Bowtie as OID 2. JBNTBHTB holds Bowtie alone, as OID
            // 1.
            RulesData.AddFeatureClass(ws, "DLTB", Polygon, new UnknownCoordinateSystemClass(), Square, Bowtie);
            RulesData.AddFeatureClass(ws, "JBNTBHTB", Polygon, new UnknownCoordinateSystemClass(), Bowtie);
            CheckClass dltb = RulesData.Class("DLTB", enumFeatureLayerType.FTPolygon), tb = RulesData.Class("JBNTBHTB", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("F1", "图斑几何正确性", new Valralia.ADF.GIS.CheckerCore.Rules.GeometryCheck { CheckDataset = RulesData.Dataset(dltb, tb) });
            RulesData.OpenTask(root, new[] { item }, dltb, tb);

            // Only the bowties are reported, one from each layer, so the second layer is checked
            // as well as the first.
            Assert.Equal(new List<string> { "DLTB:2", "JBNTBHTB:1" }, RulesData.Run(item));
            // The second run returns both runs' errors, so each entry appears twice and the list
            // has four entries.
            Assert.Equal(new List<string> { "DLTB:2", "DLTB:2", "JBNTBHTB:1", "JBNTBHTB:1" }, RulesData.Run(item));
        }

        [Fact]
        public void VectorUnique_ReportsRepeatedValueThroughTempCopy()
        {
            IWorkspace ws = Mdb(out string root);
            // This uses TestData.AddFeatureClass, which takes no coordinate system argument. Rows
            // 1 and 2 share the value "x", and row 3 holds "y".
            AddFeatureClass(ws, "ROAD", esriGeometryType.esriGeometryPolyline, new[] { F("CODE") },
                new object[] { "LINESTRING(0 0,1 1)", "x" }, new object[] { "LINESTRING(1 1,2 2)", "x" }, new object[] { "LINESTRING(2 2,3 3)", "y" });
            CheckClass road = RulesData.Class("ROAD", enumFeatureLayerType.FTLine, ("CODE", enumFieldType.FieldTypeString));
            // CheckFields is built from the CODE field looked up on the class through its indexer.
            CheckItem item = Item("U1", "唯一", new VectorUnique { CheckFields = RulesData.Fields(road["CODE"]) });
            RulesData.OpenTask(root, new[] { item }, road);

            // With the extra true argument, the single expected entry carries the field name CODE
            // and the id -1 rather than a row OID.
            Assert.Equal(new List<string> { "ROAD:-1:CODE" }, RulesData.Run(item, true));
        }

        [Theory]
        [InlineData("DataScopeChecker")]   // Clip by the buffered reference area into temp.mdb
        [InlineData("AreaCoveredByArea")]  // Intersect with the reference area into temp.mdb
        public void AreaRules_ReportPatchPartlyOutsideTheReferenceAreaByBsmAndShapeArea(string rule)
        {
            IWorkspace ws = Mdb(out string root);
            // XZQ holds one polygon, Square, as the reference area.
            RulesData.AddFeatureClass(ws, "XZQ", Polygon, new UnknownCoordinateSystemClass(), Square);
            // Patch 1 (1..4) lies wholly inside Square. Patch 2 (8..14) overlaps Square only over
            // 8..10, which is 4 of its 36 square units.
            RulesData.AddFeatureClass(ws, "JBNTBHTB", Polygon, new UnknownCoordinateSystemClass(), new[] { F("BSM", esriFieldType.esriFieldTypeInteger), F("JBNTTBBH") },
                new object[] { "POLYGON((1 1,4 1,4 4,1 4,1 1))", 1, "A" }, new object[] { "POLYGON((8 8,14 8,14 14,8 14,8 8))", 2, "B" });
            CheckClass xzq = RulesData.Class("XZQ", enumFeatureLayerType.FTPolygon), tb = RulesData.Class("JBNTBHTB", enumFeatureLayerType.FTPolygon);
            // Casting the last branch gives the conditional a common type, RuleBase, for both rule
            // classes.
            Valralia.ADF.GIS.CheckerCore.Rules.RuleBase r = rule == "DataScopeChecker"
                ? new DataScopeChecker { RefClass = xzq, CheckDataset = RulesData.Dataset(tb), Tolerence = 0.01 }
                : (Valralia.ADF.GIS.CheckerCore.Rules.RuleBase)new AreaCoveredByArea { OriginClass = tb, DestinationClass = xzq };
            CheckItem item = Item("S1", rule, r);
            CheckTask task = RulesData.OpenTask(root, new[] { item }, xzq, tb);
            // Both the checked layer and the reference layer are copied, since the rule relates
            // one to the other.
            CopyToTopology(task, ws, "JBNTBHTB", "XZQ");

            // Both rules report only patch 2. Its BSM and its OID are both 2.
            Assert.Equal(new List<string> { "JBNTBHTB:2" }, RulesData.Run(item));
        }

        [Fact]
        public void DataScopeChecker_ReportsLinePartlyOutsideTheReferenceAreaByShapeLength()
        {
            // Lines are compared with their clipped copy by Shape_Length: the line inside passes.
            IWorkspace ws = Mdb(out string root);
            RulesData.AddFeatureClass(ws, "XZQ", Polygon, new UnknownCoordinateSystemClass(), Square);
            RulesData.AddFeatureClass(ws, "XZJX", esriGeometryType.esriGeometryPolyline, new UnknownCoordinateSystemClass(), new[] { F("BSM", esriFieldType.esriFieldTypeInteger) },
                new object[] { "LINESTRING(1 1,4 4)", 1 }, new object[] { "LINESTRING(5 5,14 5)", 2 });
            CheckClass xzq = RulesData.Class("XZQ", enumFeatureLayerType.FTPolygon), jx = RulesData.Class("XZJX", enumFeatureLayerType.FTLine);
            CheckItem item = Item("S2", "DataScopeChecker", new DataScopeChecker { RefClass = xzq, CheckDataset = RulesData.Dataset(jx), Tolerence = 0.01 });
            RulesData.OpenTask(root, new[] { item }, xzq, jx);

            Assert.Equal(new List<string> { "XZJX:2" }, RulesData.Run(item));
        }

        /// <summary>
        /// Two-layer topology rules on polygon layers: parcel 1 lies inside the reference square,
        /// parcel 2 outside it. Covered-by rules report parcel 2, the no-overlap rule parcel 1.
        /// </summary>
        [Theory]
        [InlineData("AreaCoveredByAreaClass2", "JBNTBHPK:2")]
        [InlineData("AreaCoveredByAreaClass3", "JBNTBHTB:2")]
        [InlineData("AreaNoOverlapArea2", "JBNTHRHC:1")]
        public void PolygonTopologyRules_ReportPatchesByTheirOwnRule(string rule, string expected)
        {
            // The layer name is taken from the expected string, so each case builds the layer its
            // rule reports on.
            string layer = expected.Split(':')[0];
            IWorkspace ws = Mdb(out string root);
            RulesData.AddFeatureClass(ws, "XZQ", Polygon, new UnknownCoordinateSystemClass(), new[] { F("XZQDM") }, new object[] { Square, "110101001001" });
            // Parcel 1 (1..4) lies inside Square. Parcel 2 (12..14) does not touch Square at all.
            RulesData.AddFeatureClass(ws, layer, Polygon, new UnknownCoordinateSystemClass(), new[] { F("BSM", esriFieldType.esriFieldTypeInteger) },
                new object[] { "POLYGON((1 1,4 1,4 4,1 4,1 1))", 1 }, new object[] { "POLYGON((12 12,14 12,14 14,12 14,12 12))", 2 });
            CheckClass xzq = RulesData.Class("XZQ", enumFeatureLayerType.FTPolygon), tb = RulesData.Class(layer, enumFeatureLayerType.FTPolygon);
            // OriginDataset is set for the two covered-by rules, while AreaNoOverlapArea2 takes
            // OriginClass instead.
            Valralia.ADF.GIS.CheckerCore.Rules.RuleBase r = rule == "AreaCoveredByAreaClass2" ? new AreaCoveredByAreaClass2 { OriginDataset = RulesData.Dataset(tb), DestinationClass = xzq }
                : rule == "AreaCoveredByAreaClass3" ? new AreaCoveredByAreaClass3 { OriginDataset = RulesData.Dataset(tb), DestinationClass = xzq }
                : (Valralia.ADF.GIS.CheckerCore.Rules.RuleBase)new AreaNoOverlapArea2 { OriginClass = tb, DestinationClass = xzq };
            CheckItem item = Item("T1", rule, r);
            CheckTask task = RulesData.OpenTask(root, new[] { item }, xzq, tb);
            CopyToTopology(task, ws, layer, "XZQ");

            // Each case expects a single entry: parcel 2 for the covered-by rules and parcel 1 for
            // the no-overlap rule.
            Assert.Equal(new List<string> { expected }, RulesData.Run(item));
        }

        [Fact]
        public void AreaCoveredByArea_KeepsTheReferenceLayerAfterTheCheck()
        {
            IWorkspace ws = Mdb(out string root);
            RulesData.AddFeatureClass(ws, "XZQ", Polygon, new UnknownCoordinateSystemClass(), Square);
            // The one patch lies inside Square, so the rule should find nothing.
            RulesData.AddFeatureClass(ws, "JBNTBHTB", Polygon, new UnknownCoordinateSystemClass(), new[] { F("BSM", esriFieldType.esriFieldTypeInteger), F("JBNTTBBH") },
                new object[] { "POLYGON((1 1,4 1,4 4,1 4,1 1))", 1, "A" });
            CheckClass xzq = RulesData.Class("XZQ", enumFeatureLayerType.FTPolygon), tb = RulesData.Class("JBNTBHTB", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("S2", "面被面覆盖", new AreaCoveredByArea { OriginClass = tb, DestinationClass = xzq });
            RulesData.OpenTask(root, new[] { item }, xzq, tb);

            // No errors are expected for a patch wholly covered by XZQ.
            Assert.Empty(RulesData.Run(item));
            // data.mdb is reopened from disk, and XZQ must still hold its single feature after the
            // rule has run.
            Assert.Equal(1, ((IFeatureWorkspace)OpenWorkspace(Path.Combine(root, "data.mdb"))).OpenFeatureClass("XZQ").FeatureCount(null));
        }

        [Fact]
        public void JbnthrhcBldkAttrChecker_ReportsVillageWhereInOutPatchesCoverTooLittleOfThePlan()
        {
            // Layers in a feature dataset, as the rule reads them. Village 002's plan block (10..20) is only 20% covered by in/out patches of type 0.
            IWorkspace ws = Mdb(out string root);
            // GPData puts all three layers into the feature dataset JBNT. Village 001 is Square
            // (area 100), and village 002 spans 10..20 by 0..10 (also area 100).
            GPData.AddPolygonsInDataset(ws, "JBNT", "XZQ", new[] { F("XZQDM") },
                new object[] { Square, "110101001" }, new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", "110101002" });
            // The plan polygons repeat the two village shapes, with type codes 00 and 01.
            GPData.AddPolygonsInDataset(ws, "JBNT", "GHJBNTTZ", new[] { F("TZLXDM") },
                new object[] { Square, "00" }, new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", "01" });
            // Patch 1 fills Square. Patch 2 covers 10..12, which is 2 of village 002's 10 units of
            // width, so it has area 20.
            GPData.AddPolygonsInDataset(ws, "JBNT", "JBNTHRHC", new[] { F("BSM", esriFieldType.esriFieldTypeInteger), F("HRHCLXDM") },
                new object[] { Square, 1, "0" }, new object[] { "POLYGON((10 0,12 0,12 10,10 10,10 0))", 2, "0" });
            CheckClass xzq = RulesData.Class("XZQ", enumFeatureLayerType.FTPolygon), tz = RulesData.Class("GHJBNTTZ", enumFeatureLayerType.FTPolygon),
                hrhc = RulesData.Class("JBNTHRHC", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("H1", "划入划出", new JbnthrhcBldkAttrChecker { HrhcCheckClass = hrhc, GhtzCheckClass = tz, VillageCheckClass = xzq });
            RulesData.OpenTask(root, new[] { item }, xzq, tz, hrhc);

            // The entry carries id 0 rather than a village OID. The village is identified only
            // through the error description checked next.
            Assert.Equal(new List<string> { "XZQ:0" }, RulesData.Run(item));
            // Filtering on CHECKITEMCODE 'H1' keeps rows from other items out. The first matching
            // row must name village 110101002.
            Assert.Contains("110101002", (string)Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx("select ERRORDESCRIPTION from ERRORINFO where CHECKITEMCODE = 'H1'").Rows[0][0]);
        }

        [Fact]
        public void JbnthrhcBldkAttrChecker_ReportsTheSameVillageForLayersOutsideAFeatureDataset()
        {
            // The same data as above, as standalone feature classes.
            IWorkspace ws = Mdb(out string root);
            // These are the same shapes and attribute values as the test above, with no feature
            // dataset around them.
            RulesData.AddFeatureClass(ws, "XZQ", Polygon, new UnknownCoordinateSystemClass(), new[] { F("XZQDM") },
                new object[] { Square, "110101001" }, new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", "110101002" });
            RulesData.AddFeatureClass(ws, "GHJBNTTZ", Polygon, new UnknownCoordinateSystemClass(), new[] { F("TZLXDM") },
                new object[] { Square, "00" }, new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", "01" });
            RulesData.AddFeatureClass(ws, "JBNTHRHC", Polygon, new UnknownCoordinateSystemClass(), new[] { F("BSM", esriFieldType.esriFieldTypeInteger), F("HRHCLXDM") },
                new object[] { Square, 1, "0" }, new object[] { "POLYGON((10 0,12 0,12 10,10 10,10 0))", 2, "0" });
            CheckClass xzq = RulesData.Class("XZQ", enumFeatureLayerType.FTPolygon), tz = RulesData.Class("GHJBNTTZ", enumFeatureLayerType.FTPolygon),
                hrhc = RulesData.Class("JBNTHRHC", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("H2", "划入划出", new JbnthrhcBldkAttrChecker { HrhcCheckClass = hrhc, GhtzCheckClass = tz, VillageCheckClass = xzq });
            RulesData.OpenTask(root, new[] { item }, xzq, tz, hrhc);

            // The result is the same single XZQ:0 entry as when the layers sit in a feature
            // dataset.
            Assert.Equal(new List<string> { "XZQ:0" }, RulesData.Run(item));
        }

        [Fact]
        public void LayersMjAttrChecker_ReportsBlockAreaDifferingFromItsTableAndTableRowWithoutBlock()
        {
            // The blocks and the JBNTBHPKZR table are copied into temp.mdb (FeatureClassToFeatureClass, TableToTable) and compared in SQL.
            IWorkspace ws = Mdb(out string root);
            const esriFieldType D = esriFieldType.esriFieldTypeDouble;
            // Block 1 (P1) and block 2 (P2) each record JBNTMJ 10 and GDMJ 10.
            RulesData.AddFeatureClass(ws, "JBNTBHPK", Polygon, new UnknownCoordinateSystemClass(), new[] { F("BSM", esriFieldType.esriFieldTypeInteger), F("BHPKBH"), F("JBNTMJ", D), F("GDMJ", D) },
                new object[] { Square, 1, "P1", 10.0, 10.0 }, new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", 2, "P2", 10.0, 10.0 });
            // P1's two rows sum to 6 + 4 = 10 for both areas, which matches block 1. P2's row has
            // ZJBNTMJ 5 against 10, a mismatch, and ZGDMJ 10, which matches. P9 has no block at
            // all.
            AddTable(ws, "JBNTBHPKZR", new[] { F("BHPKBH"), F("ZJBNTMJ", D), F("ZGDMJ", D) },
                new object[] { "P1", 6.0, 6.0 }, new object[] { "P1", 4.0, 4.0 }, new object[] { "P2", 5.0, 10.0 }, new object[] { "P9", 1.0, 1.0 });
            CheckClass pk = RulesData.Class("JBNTBHPK", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("M1", "面积一致性", new LayersMjAttrChecker { PolygonLayer = pk });
            RulesData.OpenTask(root, new[] { item }, pk);

            // JBNTBHPK:2 is block 2 with its differing area. JBNTBHPK:0 is the P9 table row, which
            // has no block OID.
            Assert.Equal(new List<string> { "JBNTBHPK:0", "JBNTBHPK:2" }, RulesData.Run(item));
        }

        [Fact]
        public void LineCoveredByAreaBoundary_ReportsLineOffTheParcelBoundary()
        {
            IWorkspace ws = Mdb(out string root);
            RulesData.AddFeatureClass(ws, "JX", esriGeometryType.esriGeometryPolyline, new UnknownCoordinateSystemClass(), "LINESTRING(0 0,10 0)", "LINESTRING(2 2,8 8)");
            RulesData.AddFeatureClass(ws, "ZD", Polygon, new UnknownCoordinateSystemClass(), Square);
            CheckClass jx = RulesData.Class("JX", enumFeatureLayerType.FTLine), zd = RulesData.Class("ZD", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("B1", "线被面边界覆盖", new LineCoveredByAreaBoundary { OriginClass = jx, DestinationClass = zd });
            CheckTask task = RulesData.OpenTask(root, new[] { item }, jx, zd);
            CopyToTopology(task, ws, "JX", "ZD");

            Assert.Equal(new List<string> { "JX:2" }, RulesData.Run(item));
        }

        [Fact]
        public void AreaNotSelfIntersectCheckEx_ReportsBowTieFromCheckGeometry()
        {
            IWorkspace ws = Mdb(out string root);
            // Parcel 2 is the bowtie, whose diagonals cross at (25 5). Parcel 1 is the valid
            // Square.
            RulesData.AddFeatureClass(ws, "PARCEL", Polygon, new UnknownCoordinateSystemClass(), new[] { F("BSM", esriFieldType.esriFieldTypeInteger) },
                new object[] { Square, 1 }, new object[] { "POLYGON((20 0,30 10,30 0,20 10,20 0))", 2 });
            CheckClass parcel = RulesData.Class("PARCEL", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("X1", "自相交", new AreaNotSelfIntersectCheckEx { CheckDataset = RulesData.Dataset(parcel) });
            CheckTask task = RulesData.OpenTask(root, new[] { item }, parcel);
            CopyToTopology(task, ws, "PARCEL");

            // Only the bowtie, parcel 2, is reported.
            Assert.Equal(new List<string> { "PARCEL:2" }, RulesData.Run(item));
        }

        /// <summary>
        /// Two parcels leaving a planted hole (4..6) between them: the gaps, which belong to no
        /// parcel (OriginOID 0), are reported as 存在缝隙, the hole and (as in ArcGIS) the outer
        /// boundary.
        /// </summary>
        [Fact]
        public void AreaNoGapsCustomEx_ReportsTheHoleBetweenParcels()
        {
            IWorkspace ws = Mdb(out string root);
            // The left parcel is notched over x 4..5 and the right parcel over x 5..6, both
            // between y 4 and 6. Together the notches leave a 2 by 2 hole at 4..6, 4..6.
            RulesData.AddFeatureClass(ws, "PARCEL", Polygon, new UnknownCoordinateSystemClass(),
                "POLYGON((0 0,5 0,5 4,4 4,4 6,5 6,5 10,0 10,0 0))", "POLYGON((5 0,10 0,10 10,5 10,5 6,6 6,6 4,5 4,5 0))");
            CheckClass parcel = RulesData.Class("PARCEL", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("G1", "缝隙", new Valralia.ADF.GIS.CheckerCore.Rules.AreaNoGapsCustomEx { CheckDataSet = RulesData.Dataset(parcel) });
            RulesData.OpenTask(root, new[] { item }, parcel);

            // The returned list is not checked here. The gap descriptions are read from ERRORINFO
            // instead.
            RulesData.Run(item);
            System.Data.DataTable t = Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx("select ERRORDESCRIPTION from ERRORINFO");
            // Only rows with exactly this description are counted, so any other errors the rule
            // writes do not change the count of 2.
            Assert.Equal(2, t.Rows.Cast<System.Data.DataRow>().Count(r => Equals(r[0], "存在缝隙")));
        }

        /// <summary>Two parcels with a strip between them: the strip and the outer boundary are each reported once.</summary>
        [Fact]
        public void AreaNoGapsCustomEx_ReportsEachGapOnce()
        {
            IWorkspace ws = Mdb(out string root);
            // The left parcel (0..4) and right parcel (6..10) are closed above and below by strips
            // at y 10..12 and y -2..0. This encloses a strip at x 4..6, y 0..10.
            RulesData.AddFeatureClass(ws, "PARCEL", Polygon, new UnknownCoordinateSystemClass(),
                "POLYGON((0 0,4 0,4 10,0 10,0 0))", "POLYGON((6 0,10 0,10 10,6 10,6 0))", "POLYGON((0 10,10 10,10 12,0 12,0 10))", "POLYGON((0 -2,10 -2,10 0,0 0,0 -2))");
            CheckClass parcel = RulesData.Class("PARCEL", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("G2", "缝隙", new Valralia.ADF.GIS.CheckerCore.Rules.AreaNoGapsCustomEx { CheckDataSet = RulesData.Dataset(parcel) });
            RulesData.OpenTask(root, new[] { item }, parcel);

            // Two errors are expected, the enclosed strip and the outer boundary, with neither one
            // repeated.
            Assert.Equal(2, RulesData.Run(item).Count);
        }

        [Fact]
        public void LandTypeChecker_ReportsFarmlandOverNonFarmLandType()
        {
            IWorkspace ws = Mdb(out string root);
            // Both layers share this field list, so the two layers have matching schemas.
            var fields = new[] { F("BSM", esriFieldType.esriFieldTypeInteger), F("DLBM"), F("DLBZ"), F("JBNTLX", esriFieldType.esriFieldTypeInteger) };
            // Patch 1 (0..4, 0..4) lies inside land patch 10, coded 011. Patch 2 (6..10, 0..4)
            // lies inside land patch 11, coded 031.
            RulesData.AddFeatureClass(ws, "JBNTBHTB", Polygon, new UnknownCoordinateSystemClass(), fields,
                new object[] { "POLYGON((0 0,4 0,4 4,0 4,0 0))", 1, "011", "", 1 }, new object[] { "POLYGON((6 0,10 0,10 4,6 4,6 0))", 2, "011", "", 1 });
            // DLTB splits 0..10 at x = 5 into patch 10 (code 011) and patch 11 (code 031).
            RulesData.AddFeatureClass(ws, "DLTB", Polygon, new UnknownCoordinateSystemClass(), fields,
                new object[] { "POLYGON((0 0,5 0,5 5,0 5,0 0))", 10, "011", "", 0 }, new object[] { "POLYGON((5 0,10 0,10 5,5 5,5 0))", 11, "031", "", 0 });
            CheckClass tb = RulesData.Class("JBNTBHTB", enumFeatureLayerType.FTPolygon), dltb = RulesData.Class("DLTB", enumFeatureLayerType.FTPolygon);
            // The error carries the OID of the Intersect output row (here the second row, patch 2 over land type 031).
            CheckItem item = Item("L1", "地类符合性", new LandTypeChecker { SrcClass = tb, TrgClass = dltb });
            RulesData.OpenTask(root, new[] { item }, tb, dltb);

            // Only the patch 2 over 031 pair is reported, as JBNTBHTB:2.
            Assert.Equal(new List<string> { "JBNTBHTB:2" }, RulesData.Run(item));
        }

        /// <summary>A topology error whose origin patch holds a null BSM is still reported, and so are the errors after it.</summary>
        [Fact]
        public void AreaCoveredByAreaClass2_ReportsPatchesWithANullBsm()
        {
            IWorkspace ws = Mdb(out string root);
            // The XZQDM value is stored along with Square.
            RulesData.AddFeatureClass(ws, "XZQ", Polygon, new UnknownCoordinateSystemClass(), new[] { F("XZQDM") }, new object[] { Square, "110101001001" });
            // Both patches lie outside Square. The first has a null BSM and the second has BSM 2.
            RulesData.AddFeatureClass(ws, "JBNTBHPK", Polygon, new UnknownCoordinateSystemClass(), new[] { F("BSM", esriFieldType.esriFieldTypeInteger) },
                new object[] { "POLYGON((12 12,14 12,14 14,12 14,12 12))", null }, new object[] { "POLYGON((16 16,18 16,18 18,16 18,16 16))", 2 });
            CheckClass xzq = RulesData.Class("XZQ", enumFeatureLayerType.FTPolygon), pk = RulesData.Class("JBNTBHPK", enumFeatureLayerType.FTPolygon);
            CheckItem item = Item("T3", "跨村界", new AreaCoveredByAreaClass2 { OriginDataset = RulesData.Dataset(pk), DestinationClass = xzq });
            CheckTask task = RulesData.OpenTask(root, new[] { item }, xzq, pk);
            // Both layers are copied into topology.gdb before the run.
            CopyToTopology(task, ws, "JBNTBHPK", "XZQ");

            // Both patches are reported, the null-BSM patch as id 1 and then patch 2.
            Assert.Equal(new List<string> { "JBNTBHPK:1", "JBNTBHPK:2" }, RulesData.Run(item));
        }
    }
}
