/*
 * Drives the main window through CheckedTaskSession: each test saves a checked task, starts
 * FrmMain over it, presses toolbar buttons by name with Click, and then checks the files, forms or
 * map state those buttons leave behind. Handlers that answer dialogs are registered before the
 * click that shows them. Programs the buttons launch are replaced by shell scripts placed first on
 * PATH. Each script appends its arguments to calls.txt, and the test reads that file. PATH and any
 * edited configuration files are put back in finally blocks, so a failing test leaves no changes
 * for later tests.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerUI;
using Valralia.ADF.GIS.CheckerUI.Runtime;
using Xunit;

namespace Valralia.Tests.ResultsAndTools
{
    /// <summary>Check log, settings, geometry check, DOM edge join.</summary>
    public class ToolTests
    {
        /// <summary>The auto check writes 检查日志.log in the task folder; 检查日志 opens it with notepad.exe.</summary>
        [Fact]
        public void CheckLogIsWrittenAndOpened()
        {
            using (CheckedTaskSession s = new CheckedTaskSession())
            {
                s.Start();
                // Registered before the click, so the handler is already waiting when the form
                // named AutoForm appears. It runs the check from the runtime control, closes that
                // control, then closes the dialog.
                WorkAreaData.WhenShown<Form>(dlg =>
                {
                    UCBatchExcuteRuntime run = WorkAreaData.All(dlg).OfType<UCBatchExcuteRuntime>().Single();
                    WorkAreaData.All(run).OfType<Button>().Single(b => b.Text == "开始检查").PerformClick();
                    WorkAreaData.All(run).OfType<Button>().Single(b => b.Text == "关闭").PerformClick();
                    dlg.Close();
                }, f => f.Name == "AutoForm");
                s.Click("InitExcuteAutoCheck");
                // The log path is Root/work/质检任务_<task name>/检查日志.log.
                string log = Path.Combine(s.Root, "work", "质检任务_" + s.Task.Name, "检查日志.log");
                Assert.True(File.Exists(log));
                Assert.NotEqual(0, new FileInfo(log).Length);

                string bin = Path.Combine(s.Root, "bin");
                string calls = Path.Combine(bin, "calls.txt");
                Directory.CreateDirectory(bin);
                // The stub is a sh script that appends its arguments to calls.txt. The single
                // quotes keep a Root containing spaces as one path.
                File.WriteAllText(Path.Combine(bin, "notepad.exe"), "#!/bin/sh\necho \"$@\" >> '" + calls + "'\n");
                // WaitForExit makes sure the stub is executable before the button can launch it.
                System.Diagnostics.Process.Start("chmod", "+x '" + Path.Combine(bin, "notepad.exe") + "'").WaitForExit();
                string path = Environment.GetEnvironmentVariable("PATH");
                // Prepending bin with the Unix ':' separator makes this stub win over any real
                // program of the same name.
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                try
                {
                    s.Click("InitLogView");
                    // The launched process runs on its own, so the test polls for calls.txt up to
                    // 50 × 100 ms = 5 s.
                    for (int i = 0; i < 50 && !File.Exists(calls); i++) System.Threading.Thread.Sleep(100);
                }
                finally
                {
                    // Restored even when the click throws, so later tests see the real PATH.
                    Environment.SetEnvironmentVariable("PATH", path);
                }
                // Trim drops the newline added by echo. Backslashes are turned into '/' so a
                // Windows-style argument still equals the Path.Combine result.
                Assert.Equal(log, File.ReadAllText(calls).Trim().Replace('\\', '/'));
            }
        }

        /// <summary>帮助 and 质检细则 open the shipped documents.</summary>
        [Theory(Skip = "Mono 6.8 on Linux cannot shell-open a non-executable document: Process.Start(file.chm) throws Win32Exception (Access denied) before any handler (xdg-open) is started.")]
        [InlineData("InitSysHelp")]
        [InlineData("InitRulesView")]
        public void HelpDocumentsOpen(string button)
        {
            using (CheckedTaskSession s = new CheckedTaskSession())
            {
                s.Start();
                string bin = Path.Combine(s.Root, "bin");
                string calls = Path.Combine(bin, "calls.txt");
                Directory.CreateDirectory(bin);
                // Same stub technique as the log test, here standing in for xdg-open.
                File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$@\" >> '" + calls + "'\n");
                System.Diagnostics.Process.Start("chmod", "+x '" + Path.Combine(bin, "xdg-open") + "'").WaitForExit();
                string path = Environment.GetEnvironmentVariable("PATH");
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                try
                {
                    s.Click(button);
                    for (int i = 0; i < 50 && !File.Exists(calls); i++) System.Threading.Thread.Sleep(100);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", path);
                }
                Assert.EndsWith(".chm", File.ReadAllText(calls).Trim());
            }
        }

        /// <summary>环境设置 applies the reference scale to the map and the submit count to Config\SysConfig.ini.</summary>
        [Fact]
        public void SettingsApplyToMapAndConfig()
        {
            string ini = Path.Combine(Application.StartupPath, "Config", "SysConfig.ini");
            // Snapshots are null when a file is absent. In that case nothing is written back.
            string iniBefore = File.Exists(ini) ? File.ReadAllText(ini) : null;
            // ConfigurationUserLevel.None gives the executable's own .config file, which is
            // snapshotted the same way.
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            string configBefore = File.Exists(config.FilePath) ? File.ReadAllText(config.FilePath) : null;
            using (CheckedTaskSession s = new CheckedTaskSession())
            {
                try
                {
                    s.Start();
                    s.Click("InitSysEnvironmentSetting");
                    // Single with f.Visible fails unless exactly one settings window is showing.
                    FrmSysEnviromentSetting dlg = Application.OpenForms.OfType<FrmSysEnviromentSetting>().Single(f => f.Visible);
                    WorkAreaData.All(dlg).OfType<NumericUpDown>().Single(c => c.Name == "spnReferenceScale").Value = 5000;
                    WorkAreaData.All(dlg).OfType<NumericUpDown>().Single(c => c.Name == "spnSubmitCount").Value = 321;
                    WorkAreaData.All(dlg).OfType<Button>().Single(b => b.Text == "确定").PerformClick();
                    // Pressing 确定 must hide the dialog.
                    Assert.False(dlg.Visible);
                    UCMapPreviewControl workArea = s.Form.MainPanel.Controls.OfType<UCMapPreviewControl>().Single();
                    Assert.Equal(5000, workArea.UCMapPreview.MapControl.MainMap.Map.ReferenceScale);
                    Assert.Contains("错误提交数量=321", File.ReadAllText(ini));
                }
                finally
                {
                    if (iniBefore != null) File.WriteAllText(ini, iniBefore);
                    if (configBefore != null) File.WriteAllText(config.FilePath, configBefore);
                    // Reloads appSettings from the restored file, so the in-memory values match
                    // the disk again.
                    System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                }
            }
        }

        /// <summary>
        /// 几何检查 runs CheckGeometry over the task's data (a personal geodatabase, or shapefiles
        /// named with .shp); 几何检查结果 lists the self-intersecting parcel.
        /// </summary>
        [Theory]
        [InlineData("data.mdb", 2)]
        [InlineData("shapes", 1)] // shapefile FIDs start at 0
        public void GeometryCheckListsTheSelfIntersectingPolygon(string dataName, int featureId)
        {
            // LXDW holds a square and a bow-tie. The bow-tie ring 0 0 → 10 10 → 10 0 → 0 10
            // crosses itself at (5,5). As the second feature it gets OID 2 in the .mdb, or FID 1
            // in a shapefile.
            using (CheckedTaskSession s = new CheckedTaskSession(dataName, ws => TestData.AddFeatureClass(ws, "LXDW", esriGeometryType.esriGeometryPolygon,
                new[] { TestData.F("DLMC") },
                new object[] { "POLYGON((0 0,10 0,10 10,0 10,0 0))", "a" },
                new object[] { "POLYGON((0 0,10 10,10 0,0 10,0 0))", "b" })))
            {
                s.Start();
                s.Click("InitCheckGeometry");
                // The geometry check writes its results to CheckGeometry.mdb in the task's work
                // folder.
                Assert.True(File.Exists(Path.Combine(s.Root, "work", "质检任务_" + s.Task.Name, "CheckGeometry.mdb")));
                s.Click("InitCheckResult");
                FormCheckGeometry dlg = Application.OpenForms.OfType<FormCheckGeometry>().Single();
                // Single requires exactly one result row, so the valid square must not be
                // reported.
                DataRow row = dlg.ResultTable.Rows.Cast<DataRow>().Single();
                Assert.Equal("LXDW", row["图层"]);
                Assert.Equal(featureId, row["要素ID"]);
                Assert.Equal("自相交", row["错误类型"]);
            }
        }

        /// <summary>The DOM edge-join control opens with the folder's two images as raster layers and finds their join.</summary>
        [Fact]
        public void DomJoinControlOpensWithTheRasterLayers()
        {
            using (CheckedTaskSession s = new CheckedTaskSession())
            {
                s.Start();
                string dom = Path.Combine(s.Root, "dom");
                Directory.CreateDirectory(dom);
                // Two 20 x 20 images of 0.2 m cells side by side, 0.3 m apart (over one cell): west 0..4, east 4.3..8.3.
                foreach (var (name, x) in new[] { ("a", "0.1"), ("b", "4.4") })
                {
                    using (Bitmap bmp = new Bitmap(20, 20)) bmp.Save(Path.Combine(dom, name + ".png"), ImageFormat.Png);
                    // World-file lines are the x cell size, two rotations, the negative y cell
                    // size, then x and y of the upper-left cell centre. The centre 0.1 therefore
                    // gives a left edge of 0.1 − 0.1 = 0, and y 3.9 puts the top edge at 4.0.
                    File.WriteAllText(Path.Combine(dom, name + ".pgw"), "0.2\n0\n0\n-0.2\n" + x + "\n3.9\n");
                }
                // FrmMain keeps its generator in the private field _generator, so reflection reads
                // it to call ImagesJBCheck directly.
                MainFormGenerator generator = (MainFormGenerator)typeof(FrmMain).GetField("_generator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s.Form);
                // Armed before ImagesJBCheck, so the timer is ready to pick the dom folder when
                // the folder dialog opens.
                CheckedTaskSession.WhenFolderDialog(dom);
                generator.ImagesJBCheck();
                UCDOMJBCheckPro uc = s.Form.MainPanel.Controls.OfType<UCDOMJBCheckPro>().Single();
                Assert.Equal(new[] { "a.png", "b.png" }, uc.CheckedRasLayers.Cast<IRasterLayer>().Select(l => l.Name).ToArray());
                uc.Check();
                DataRow row = uc.Result.Rows.Cast<DataRow>().Single();
                Assert.Equal("东西", row["接边方向"]);
                // The gap is 4.3 − 4.0 = 0.3, the distance between the west image's right edge and
                // the east image's left edge.
                Assert.Equal(0.3, row["缝隙"]);
                Assert.Equal("存在缝隙", row["结论"]);
            }
        }
    }
}
