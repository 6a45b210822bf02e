/*
 * Opens a task from the template over a small polygon layer, runs its scheme through
 * CheckTaskContainer.Start, and reads the stored errors back with CheckErrorDAL. MdbTaskWithNulls
 * and CheckedTask are also used by the error store and quality tests. Their three parcels and two
 * faulty names therefore fix the counts those tests expect. Container events are collected into
 * lists, so the assertions can inspect log and progress text after Start returns, and the log
 * serves as the failure message.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.DAL;
using Valralia.ADF.GIS.CheckerRules;
using Xunit;

namespace Valralia.Tests.Core
{
    /// <summary>A task opened from the template, a scheme run by CheckTaskContainer.Start, errors read back from error.mdb.</summary>
    public class RunCheckTests
    {
        /// <summary>Three parcels, two with an empty DLMC: the scheme's NotNull item stores two errors.</summary>
        internal static CheckTask MdbTaskWithNulls(out string root, string data = "data.mdb")
        {
            root = TestData.NewFolder();
            // The theory sets data to data.mdb, data.gdb or shp, so one setup covers each kind of
            // storage.
            string mdb = Path.Combine(root, "data", data);
            Directory.CreateDirectory(Path.GetDirectoryName(mdb));
            IWorkspace ws = TestData.NewWorkspace(mdb);
            // Feature 2 has a null DLMC and feature 3 an empty one. Both must be flagged and
            // feature 1 must not.
            TestData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("DLMC"), TestData.F("TBMJ", esriFieldType.esriFieldTypeDouble) },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田", 100.0 },
                new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", null, 100.0 },
                new object[] { "POLYGON((20 0,30 0,30 10,20 10,20 0))", "", 100.0 });
            // The rule reads DLTB from this same workspace, so the item checks the layer just
            // written.
            CheckScheme scheme = TestData.Scheme("方案", TestData.Item("1001", "地类名称非空", TestData.NotNullRule(ws, "DLTB", "DLMC")));
            return TestData.OpenTask(root, mdb, scheme);
        }

        /// <summary>The task above, checked once by the container.</summary>
        internal static CheckTask CheckedTask(out string root)
        {
            CheckTask task = MdbTaskWithNulls(out root);
            CheckTaskContainer container = new CheckTaskContainer();
            container.Tasks.Add(task);
            container.Start();
            return task;
        }

        [Theory]
        [InlineData("data.mdb", 1)]
        [InlineData("data.gdb", 1)]
        [InlineData("shp", 0)] // shapefile FIDs start at 0
        public void ContainerStartStoresTheRuleErrorsInTheTaskErrorMdb(string data, int firstOid)
        {
            CheckTask task = MdbTaskWithNulls(out string root, data);
            CheckTaskContainer container = new CheckTaskContainer();
            container.Tasks.Add(task);
            List<string> logs = new List<string>();
            List<string> progress = new List<string>();
            container.OnTaskLogChanged += (s, e) => logs.Add(e.Message);
            container.OnItemProgress += (s, e) => progress.Add(e.Message);
            container.Start();

            // If the check fails, the collected log is shown as the message.
            Assert.True(task.HasAutoChecked, string.Join("\n", logs));
            Assert.Contains(progress, m => m.Contains("1001"));
            Assert.Contains(logs, m => m.Contains("质检完成"));
            // The error store is created under work, in a folder named for the task.
            Assert.True(File.Exists(Path.Combine(root, "work", "质检任务_T1", "error.mdb")));
            IList<ICheckError> errors = new CheckErrorDAL().Select("CHECKITEMCODE = '1001'");
            // The second and third features are flagged. They have OIDs 2 and 3 in an mdb or GDB,
            // and 1 and 2 in a shapefile.
            Assert.Equal(new[] { firstOid + 1, firstOid + 2 }, errors.Select(e => e.ErrorFeatureOID).OrderBy(i => i).ToArray());
            Assert.All(errors, e => Assert.Equal("DLTB", e.LayerName));
            Assert.All(errors, e => Assert.Equal("DLMC", e.FieldName));
        }

        [Fact]
        public void ItemWithAMissingLayerFailsAndADisabledItemIsSkippedWhileTheOthersRun()
        {
            string root = TestData.NewFolder();
            string mdb = Path.Combine(root, "data", "data.mdb");
            IWorkspace ws = TestData.NewWorkspace(mdb);
            TestData.AddFeatureClass(ws, "XZQ", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("XZQMC") },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", null });
            // DLTB is never created in this workspace, so this item fails when it runs.
            CheckItem missing = TestData.Item("2001", "图层缺失", TestData.NotNullRule(ws, "DLTB", "DLMC"));
            CheckItem disabled = TestData.Item("3001", "未启用", TestData.NotNullRule(ws, "XZQ", "XZQMC"));
            disabled.AllowExecute = false;
            // The item order is missing, working, disabled: the first item's failure must not stop
            // the second from running.
            CheckScheme scheme = TestData.Scheme("方案", missing, TestData.Item("1001", "名称非空", TestData.NotNullRule(ws, "XZQ", "XZQMC")), disabled);
            CheckTask task = TestData.OpenTask(root, mdb, scheme);
            CheckTaskContainer container = new CheckTaskContainer();
            container.Tasks.Add(task);
            List<string> logs = new List<string>();
            container.OnTaskLogChanged += (s, e) => logs.Add(e.Message);
            container.Start();

            // The disabled item is left out of the total of two.
            Assert.Contains(logs, m => m.Contains("总共2,  已成功1,  已失败1"));
            Assert.True(task.TaskItems.Single(i => i.CheckItemCode == "2001").IsExecuteError);
            Assert.False(task.TaskItems.Single(i => i.CheckItemCode == "3001").Executed);
            // Only the working item's error on the null XZQMC is stored.
            Assert.Equal(new[] { "1001" }, new CheckErrorDAL().Select("").Select(e => e.CheckItemCode).Distinct().ToArray());
        }

        [Fact]
        public void StopWhileATaskStartsChecksNothing()
        {
            CheckTask task = MdbTaskWithNulls(out _);
            CheckTaskContainer container = new CheckTaskContainer();
            container.Tasks.Add(task);
            // Stop is called as soon as the task reports progress, and the test then finds nothing
            // checked and no stored errors.
            container.OnTaskProgress += (s, e) => container.Stop();
            container.Start();
            Assert.False(task.HasAutoChecked);
            Assert.Equal(0, new CheckErrorDAL().SelectCount(""));
        }

        [Fact]
        public void UnmarkedTaskIsSkipped()
        {
            CheckTask task = MdbTaskWithNulls(out _);
            // Clearing the mark makes Start pass over the task.
            task.Marked = false;
            CheckTaskContainer container = new CheckTaskContainer();
            container.Tasks.Add(task);
            container.Start();
            Assert.False(task.HasAutoChecked);
            // The version stays 0 because no run took place.
            Assert.Equal(0, task.Version);
        }
    }
}
