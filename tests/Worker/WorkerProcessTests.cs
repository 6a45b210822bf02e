using System.Diagnostics;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.DAL;
using Valralia.ADF.GIS.CheckerRules;
using Xunit;

namespace Valralia.Tests.Worker
{
    /// <summary>
    /// The check in worker-process mode (IsItemMultiProcess): CheckScheme saves a copy of the task and its items in
    /// MultiProcessInfo\ProcessParameter.psp and starts SingleChecker.exe through SingleProcessCheckItem;
    /// the worker runs the items, stores their errors in the task's error.mdb and lists them in ItemExcuted.txt.
    /// </summary>
    public class WorkerProcessTests
    {
        [Fact]
        public void WorkerRunsTheSavedItemsAndStoresTheirErrorsInTheTaskErrorMdb()
        {
            string root = TestData.NewFolder();
            string mdb = Path.Combine(root, "data", "data.mdb");
            Directory.CreateDirectory(Path.GetDirectoryName(mdb));
            IWorkspace data = TestData.NewWorkspace(mdb);
            CheckField field = new CheckField { Name = "DLMC", CheckClassName = "DLTB", FieldType = enumFieldType.FieldTypeString,
                CheckClass = new CheckClass { Name = "DLTB" } };
            NotNull rule = new NotNull { CheckFields = new CheckFields() };
            rule.CheckFields.Fields.Add(field);
            CheckTask task = TestData.OpenTask(root, mdb, TestData.Scheme("方案", TestData.Item("1001", "地类名称非空", rule)));
            // A layer's workspace does not travel to the worker: there a field rule finds the layer by name
            // in the task's topology workspace (CheckField.GetSourceFeatureClass; topology rules import
            // the data there) and reads it from the task's data (CheckClass.GetSourceFeatureClass).
            foreach (IWorkspace ws in new[] { data, TestData.OpenWorkspace(task.GetTopologyPersonalGDB()) })
                TestData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon, new[] { TestData.F("DLMC") },
                    new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田" },
                    new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", null });

            // The parameters as CheckScheme.SingleProcessCheck writes them for one batch.
            CheckItemMultiProcessParameter par = new CheckItemMultiProcessParameter(Process.GetCurrentProcess().Id);
            par.Task = task.Clone() as CheckTask;
            par.LstCheckItem = task.Scheme.GetCheckItemsByType(EnumCheckObjectType.VectorType).Select(i => i.Clone() as CheckItem).ToList();
            par.AllCount = par.LstCheckItem.Count;
            string psp = SystemPathUtility.AppRootFolder + "\\MultiProcessInfo\\ProcessParameter.psp";
            Directory.CreateDirectory(Path.GetDirectoryName(psp));
            File.Delete(psp);
            SerializationUtility.SerializationBin(par, psp);
            TxtFile.TxtDelete();

            // What the worker runs once its licence check passes (the check always refuses here).
            SingleProcessCheckItem worker = new SingleProcessCheckItem();
            worker.InitObjects(SerializationUtility.DeSerializationBinFromFile(psp) as CheckItemMultiProcessParameter);
            worker.SingleProcessCheck();

            Assert.Equal(new[] { "1001 True" }, TxtFile.TxtReadValue());
            ICheckError error = Assert.Single(new CheckErrorDAL().Select("CHECKITEMCODE = '1001'"));
            Assert.Equal(2, error.ErrorFeatureOID);
            Assert.Equal("DLMC", error.FieldName);
        }
    }
}
