/*
 * Loads the check scheme file found in Scheme beside the executable and runs it in full over a
 * personal geodatabase built with planted faults. It then compares every stored error against an
 * exact sorted list. The scheme's data model is bound to the task's data source, and the task is
 * set on the scheme, before Start runs.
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
using Xunit;
using static Valralia.Tests.TestData;

namespace Valralia.Tests.Rules
{
    /// <summary>The check scheme that ships with the program (Template\Scheme, made by tools/MakeScheme).</summary>
    public class ShippedSchemeTests
    {
        [Fact]
        public void ShippedScheme_FindsOneFaultPerFamily()
        {
            string file = Path.Combine(Application.StartupPath, "Scheme", "基本检查方案.ckschm");
            CheckScheme scheme = SerializationUtility.DeSerializationBin<CheckScheme>(file);
            Assert.NotNull(scheme);

            string root = NewFolder();
            IWorkspace ws = NewWorkspace(Path.Combine(root, "data.mdb"));
            ISpatialReferenceFactory3 srf = new SpatialReferenceEnvironmentClass();
            // The two projected systems differ, so JBNTBHTB does not match the other layers.
            ISpatialReference cgcs = srf.CreateProjectedCoordinateSystem(4547), xian = srf.CreateProjectedCoordinateSystem(2364);
            // XZQ is missing (structure); JBNTBHTB is in another coordinate system (mathematical basis).
            RulesData.AddFeatureClass(ws, "XZQJX", esriGeometryType.esriGeometryPolyline, cgcs,
                "LINESTRING(0 0,10 0)", "LINESTRING(10 0,10 10)", "LINESTRING(10 10,0 0)", "LINESTRING(20 20,30 30)");
            // Feature 2 has a null DLBM, and feature 3 is a self-crossing ring.
            RulesData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon, cgcs, new[] { F("DLBM") },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "011" },
                new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", null },
                new object[] { "POLYGON((20 0,30 10,30 0,20 10,20 0))", "012" });
            // The second polygon carries an inner ring.
            RulesData.AddFeatureClass(ws, "JBNTBHTB", esriGeometryType.esriGeometryPolygon, xian, new[] { F("DLBM") },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "011" },
                new object[] { "POLYGON((20 0,30 0,30 10,20 10,20 0),(22 2,22 4,24 4,24 2,22 2))", "011" });
            // Row 2 has a null XZQDM.
            AddTable(ws, "JBNTXZDJB", new[] { F("XZQDM") }, new object[] { "420100" }, new object[] { null });
            CheckTask task = OpenTask(root, Path.Combine(root, "data.mdb"), scheme);
            // The task's vector data is checked against the scheme's data model, bound to that data.
            scheme.DataStruct.DataSource = task.CurrentCheckObject.DataSourceLink;
            task.CurrentCheckObject.CheckObject = scheme.DataStruct;
            scheme.ChkTask = task;

            scheme.Start();

            DataTable t = ApplicationUtility.GlobalDBHelper.DoQueryEx("select CHECKITEMCODE, LAYERNAME, ERRORFEATUREOID from ERRORINFO");
            // Each error becomes "code layer:OID" and the list is sorted, so the comparison does
            // not depend on run order.
            List<string> errors = t.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + ":" + r[2]).OrderBy(s => s).ToList();
            // OID −1 marks errors about a whole layer: the missing XZQ and JBNTBHTB's coordinate
            // system. D001 XZQJX:4 is listed twice because both stored records are expected.
            Assert.Equal(new List<string> { "A001 DLTB:2", "B001 JBNTXZDJB:2", "C001 XZQ:-1", "D001 XZQJX:4", "D001 XZQJX:4",
                "E001 JBNTBHTB:2", "F001 DLTB:3", "G001 JBNTBHTB:-1" }, errors);
        }
    }
}
