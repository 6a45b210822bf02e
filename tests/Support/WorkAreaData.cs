using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerRules;
using Valralia.ADF.GIS.CheckerUI;

namespace Valralia.Tests
{
    /// <summary>
    /// The work-area tests' data: data.mdb with DLTB (3 parcels, the 2nd and 3rd with an empty DLMC), KZD (control
    /// points K1 at 5,5 and K2 at 15,5) and a scheme
    /// file (.ckschm) whose one item 1001 checks DLMC not null; the main window and "when dialog X
    /// opens, do Y".
    /// </summary>
    public static class WorkAreaData
    {
        /// <summary>Makes root\data\data.mdb and root\方案.ckschm; returns the mdb path.</summary>
        /// <remarks>With manual, the scheme also holds manual item 2001 (人工检查).</remarks>
        public static string DataAndScheme(string root, out string schemeFile, bool manual = false)
        {
            string mdb = Path.Combine(root, "data", "data.mdb");
            IWorkspace ws = TestData.NewWorkspace(mdb);
            TestData.AddFeatureClass(ws, "DLTB", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("DLMC"), TestData.F("TBMJ", esriFieldType.esriFieldTypeDouble) },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "水田", 100.0 },
                new object[] { "POLYGON((10 0,20 0,20 10,10 10,10 0))", null, 100.0 },
                new object[] { "POLYGON((20 0,30 0,30 10,20 10,20 0))", "", 100.0 });
            TestData.AddFeatureClass(ws, "KZD", esriGeometryType.esriGeometryPoint, new[] { TestData.F("DM") },
                new object[] { "POINT(5 5)", "K1" }, new object[] { "POINT(15 5)", "K2" });
            CheckClass cls = new CheckClass { Name = "DLTB" };
            CheckField field = new CheckField { Name = "DLMC", CheckClassName = "DLTB", FieldType = enumFieldType.FieldTypeString };
            cls.CheckFields.Add(field);
            cls.Workspace = ws;
            CheckFields fields = new CheckFields();
            fields.Fields.Add(field);
            CheckItem item = TestData.Item("1001", "地类名称非空", new NotNull { CheckFields = fields });
            item.ErrorType = enumErrorType.ErrorType1;
            CheckItem manualItem = new CheckItem { CheckItemCode = "2001", Name = "人工检查", AllowExecute = true, IsManual = true, CheckObjectType = EnumCheckObjectType.VectorType };
            manualItem.Rules.Add(new Valralia.ADF.GIS.CheckerCore.Rules.RuleBase { AliasName = "人工检查" });
            CheckScheme scheme = manual ? TestData.Scheme("方案", item, manualItem) : TestData.Scheme("方案", item);
            DataPackage catalog = new DataPackage { Name = "data", CheckObjectType = EnumCheckObjectType.CatalogType };
            catalog.DataSourceLink = new DataLink();
            catalog.DataSourceLink.FoldDataSource = new FolderDataSource();
            catalog.DataSourceLink.FoldDataSource.DataFileName = Path.GetDirectoryName(mdb);
            // The data model DLTB belongs to, as the program's schemes carry it (a vector folder of the catalog).
            CheckDataStruct model = new CheckDataStruct { Name = "数据模型" };
            model.ChildItems.Add(cls);
            catalog.AddChild(new DataFolder { Name = "矢量数据", CheckObjectType = EnumCheckObjectType.VectorType, CheckObject = model });
            scheme.CatalogDataObject = catalog;
            scheme.InitObject();
            schemeFile = Path.Combine(root, "方案.ckschm");
            SerializationUtility.SerializationBin(scheme, schemeFile);
            return mdb;
        }

        /// <summary>The main window, shown.</summary>
        public static FrmMain StartMain()
        {
            if (ApplicationUtility.CurrentRuntime != null) ApplicationUtility.CurrentRuntime.CurrentTask = null;
            FrmMain form = new FrmMain();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Runs act on the first visible open form of type T once it shows (a modal dialog a click opens).</summary>
        public static void WhenShown<T>(Action<T> act, Func<T, bool> which = null) where T : Form
        {
            Timer timer = new Timer { Interval = 200 };
            int ticks = 0;
            timer.Tick += delegate
            {
                T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (which == null || which(f)));
                if (dlg == null && ++ticks < 50) return;
                timer.Stop();
                timer.Dispose();
                if (dlg != null) act(dlg);
            };
            timer.Start();
        }

        public static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        public static void Raise(Control c, string method, EventArgs e) =>
            c.GetType().GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });

        public static IEnumerable<TreeNode> Flatten(TreeNode n) => new[] { n }.Concat(n.Nodes.Cast<TreeNode>().SelectMany(Flatten));

        public static void ClickButton(Control owner, string text) => All(owner).OfType<Button>().First(b => b.Text == text).PerformClick();

        public static void CloseOthers(Form main)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != main).ToList()) f.Close();
            main.Close();
            main.Dispose();
        }
    }
}
