/*
 * Builds a topology GDB holding moved-out polygons (JBNTHRHC), land parcels (DLTBGJ) and planned
 * farmland (GHJBNTTZ), runs AreaCount.ExecAreaCount, and reads the single GDAreaCount row back
 * from the task's error store. Each expected area is the plane area of a test polygon divided by
 * 10000, so a 100 by 100 square counts as 1.0. The second test keeps only parcels that lie in the
 * uncounted polygon. It shows that the share column is stored as zero when the moved-out total is
 * zero.
 */
using System.Data;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.DB.Access;
using Xunit;

namespace Valralia.Tests.Core
{
    /// <summary>Farmland moved out of protection, split by land class and slope grade, stored in GDAreaCount.</summary>
    public class AreaCountTests
    {
        [Fact]
        public void AreaCountSumsTheFarmlandInsideTheMovedOutParcels()
        {
            string root = TestData.NewFolder();
            CheckTask task = TestData.OpenTask(root, System.IO.Path.Combine(root, "data", "data.mdb"), TestData.Scheme("方案"));
            task.Xzqdm = "420102";
            // A freshly opened task has no stored count yet, so the later CheckIsCount result
            // really comes from ExecAreaCount.
            Assert.False(AreaCount.CheckIsCount());

            IWorkspace topo = TestData.OpenWorkspace(task.GetTopologyPersonalGDB());
            // Only the HRHCLXDM "2" square at the origin is counted as moved out. The "1" square
            // at y 200 holds parcel 3 and is ignored, as the zero PDJB4GDMJ and the second test
            // show.
            TestData.AddFeatureClass(topo, "JBNTHRHC", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("HRHCLXDM") },
                new object[] { "POLYGON((0 0,100 0,100 100,0 100,0 0))", "2" },
                new object[] { "POLYGON((0 200,100 200,100 300,0 300,0 200))", "1" });
            // Parcel 1 (code 011, 50 by 100) lies wholly inside the counted square and parcel 2
            // (code 201) lies half inside it. Parcel 3 lies in the uncounted square.
            TestData.AddFeatureClass(topo, "DLTBGJ", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("BSM"), TestData.F("DLBM"), TestData.F("TBDLMJ", esriFieldType.esriFieldTypeDouble), TestData.F("GDPDJ") },
                new object[] { "POLYGON((0 0,50 0,50 100,0 100,0 0))", "1", "011", 5000.0, "2" },
                new object[] { "POLYGON((50 0,150 0,150 100,50 100,50 0))", "2", "201", 10000.0, "" },
                new object[] { "POLYGON((0 200,100 200,100 300,0 300,0 200))", "3", "012", 10000.0, "4" });
            // Only the TZLXDM "01" rectangle of 40 by 50, which is 2000 square units, is expected
            // to count. Adding the "02" square would move GHJBNTMJ off 0.2.
            TestData.AddFeatureClass(topo, "GHJBNTTZ", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("TZLXDM") },
                new object[] { "POLYGON((0 0,40 0,40 50,0 50,0 0))", "01" },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "02" });
            task.TopoWorkspace = null;

            AreaCount.ExecAreaCount();

            Assert.True(AreaCount.CheckIsCount());
            AccessDBHelper db = new AccessDBHelper { DBPath = task.GetErrorPersonalGDB() };
            db.connect();
            DataRow row = db.DoQueryEx("select * from GDAreaCount").Rows[0];
            db.DisConnect();
            Assert.Equal("420102", row["RegionCode"].ToString());
            // HCMJ of 1.0 is the counted square's 10000. GDMJ of 0.5 is parcel 1's 5000, the only
            // farmland inside.
            Assert.Equal(1.0, System.Convert.ToDouble(row["HCMJ"]), 6);
            Assert.Equal(0.5, System.Convert.ToDouble(row["GDMJ"]), 6);
            Assert.Equal(0.5, System.Convert.ToDouble(row["PDJB3GDMJ"]), 6);
            Assert.Equal(0.0, System.Convert.ToDouble(row["PDJB4GDMJ"]), 6);
            Assert.Equal(0.2, System.Convert.ToDouble(row["GHJBNTMJ"]), 6);
            // The half of parcel 2 inside the square is 50 by 100, which gives 0.5.
            Assert.Equal(0.5, System.Convert.ToDouble(row["HCJSYDMJ"]), 6);
            // The share is GDMJ over HCMJ as a percentage: 0.5 / 1.0 * 100 = 50.
            Assert.Equal(50.0, System.Convert.ToDouble(row["HCGDZB"]), 2);
        }

        [Fact]
        public void AreaCountStoresAZeroShareWhenNothingIsMovedOut()
        {
            string root = TestData.NewFolder();
            CheckTask task = TestData.OpenTask(root, System.IO.Path.Combine(root, "data", "data.mdb"), TestData.Scheme("方案"));
            task.Xzqdm = "420102";
            IWorkspace topo = TestData.OpenWorkspace(task.GetTopologyPersonalGDB());
            TestData.AddFeatureClass(topo, "JBNTHRHC", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("HRHCLXDM") },
                new object[] { "POLYGON((0 200,100 200,100 300,0 300,0 200))", "1" });
            TestData.AddFeatureClass(topo, "DLTBGJ", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("BSM"), TestData.F("DLBM"), TestData.F("TBDLMJ", esriFieldType.esriFieldTypeDouble), TestData.F("GDPDJ") },
                new object[] { "POLYGON((0 200,100 200,100 300,0 300,0 200))", "3", "012", 10000.0, "4" });
            TestData.AddFeatureClass(topo, "GHJBNTTZ", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("TZLXDM") },
                new object[] { "POLYGON((0 0,40 0,40 50,0 50,0 0))", "01" });
            task.TopoWorkspace = null;

            AreaCount.ExecAreaCount();

            Assert.True(AreaCount.CheckIsCount());
            AccessDBHelper db = new AccessDBHelper { DBPath = task.GetErrorPersonalGDB() };
            db.connect();
            DataRow row = db.DoQueryEx("select * from GDAreaCount").Rows[0];
            db.DisConnect();
            // With nothing counted as moved out, HCMJ is 0 and the share is still stored, as 0.
            Assert.Equal(0.0, System.Convert.ToDouble(row["HCMJ"]), 6);
            Assert.Equal(0.0, System.Convert.ToDouble(row["HCGDZB"]), 2);
        }
    }
}
