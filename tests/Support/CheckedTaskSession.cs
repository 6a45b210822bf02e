using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerRules;
using Valralia.ADF.GIS.CheckerUI;
using Valralia.ADF.GIS.CheckerUI.Private.TaskMgr;

namespace Valralia.Tests
{
    /// <summary>
    /// A checked task stored where the program finds its tasks (CheckTasks\container\name.cktsk),
    /// the main window started over it, the task picked in the task list as a user picks it, and
    /// "when dialog X opens, do Y" for the modal dialogs the buttons open.
    /// </summary>
    public sealed class CheckedTaskSession : IDisposable
    {
        public readonly string Root = TestData.NewFolder();
        public readonly string DataPath;
        public readonly CheckTask Task;
        public FrmMain Form;
        private readonly string _containerFolder;

        /// <summary>
        /// DLTB (3 parcels, 2 with an empty DLMC) in data.mdb; a scheme whose one item (code 1001,
        /// error type 1) checks DLMC not null; the check run by CheckTaskContainer.Start (2 errors
        /// in error.mdb); the task saved to the program's task folder.
        /// </summary>
        public CheckedTaskSession(Action<IWorkspace> moreData = null, params CheckItem[] moreItems) : this("data.mdb", moreData, moreItems)
        {
        }

        /// <summary>The same over data\dataName: a .mdb, or a shapefile folder.</summary>
        public CheckedTaskSession(string dataName, Action<IWorkspace> moreData, params CheckItem[] moreItems)
        {
            DataPath = Path.Combine(Root, "data", dataName);
            IWorkspace ws = TestData.NewWorkspace(DataPath);
            TestData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("DLMC"), TestData.F("TBMJ", esriFieldType.esriFieldTypeDouble) },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田", 100.0 },
                new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", null, 100.0 },
                new object[] { "POLYGON((20 0,30 0,30 10,20 10,20 0))", "", 100.0 });
            moreData?.Invoke(ws);
            CheckItem item = TestData.Item("1001", "地类名称非空", TestData.NotNullRule(ws, "DLTB", "DLMC"));
            item.ErrorType = enumErrorType.ErrorType1;
            CheckScheme scheme = TestData.Scheme("方案", new[] { item }.Concat(moreItems).ToArray());
            Task = TestData.OpenTask(Root, DataPath, scheme, "T" + Guid.NewGuid().ToString("N").Substring(0, 6));
            // The task file goes to CheckTasks\<part of WorkPath from the container name on>.
            Task.TaskContainerName = Path.GetFileName(Root);
            _containerFolder = Path.Combine(Application.StartupPath, "CheckTasks", Task.TaskContainerName);
            new FileCheckTaskOper(string.Empty).SaveTask(Task);
        }

        /// <summary>Runs the task's check in this process (Core's container), storing its errors.</summary>
        public void RunCheck()
        {
            CheckTaskContainer container = new CheckTaskContainer();
            container.Tasks.Add(Task);
            container.Start();
        }

        /// <summary>Starts the main window and opens this task from the task list (选择任务 → 打开).</summary>
        public FrmMain Start()
        {
            Form = new FrmMain();
            Form.Show();
            Application.DoEvents();
            WorkAreaData.WhenShown<FormTaskList>(dlg =>
            {
                ListView list = WorkAreaData.All(dlg).OfType<ListView>().First();
                foreach (ListViewItem it in list.Items) it.Selected = ((CheckTask)it.Tag).Name == Task.Name;
                dlg.OpenSelected();
            });
            Click("InitSelectTask");
            return Form;
        }

        public void Click(string button) => Form.Buttons[button].PerformClick();

        /// <summary>When a folder dialog opens, picks the folder and presses OK.</summary>
        public static void WhenFolderDialog(string folder)
        {
            Type formType = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic);
            Timer timer = new Timer { Interval = 200 };
            int ticks = 0;
            timer.Tick += delegate
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => formType.IsInstanceOfType(f) && f.Visible);
                if (dlg == null && ++ticks < 50) return;
                timer.Stop();
                timer.Dispose();
                if (dlg == null) return;
                FolderBrowserDialog owner = (FolderBrowserDialog)formType.GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
                owner.SelectedPath = folder;
                ((Button)typeof(FolderBrowserDialog).GetField("okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner)).PerformClick();
            };
            timer.Start();
        }

        public void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList()) f.Close();
            if (Form != null)
            {
                Form.Close();
                Form.Dispose();
            }
            if (Directory.Exists(_containerFolder)) Directory.Delete(_containerFolder, true);
        }
    }
}
