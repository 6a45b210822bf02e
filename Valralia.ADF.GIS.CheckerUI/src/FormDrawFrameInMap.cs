/*
 * Collects map-sheet numbers and a datum, then on OK builds one frame polygon per distinct valid
 * number through MapNoUtil. When given a task, InitUI preselects the datum from the task's
 * spatial-reference text and finds the first known coordinate system of its data. It enables
 * projection only when that system is projected, and prefills the number from the checked file's
 * name when that parses as a sheet number. Accept checks every entry before building anything, so
 * one bad number leaves the form open and MapFrame unchanged. Frames are in geographic coordinates
 * of the chosen datum unless projection is checked and a data system was found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.DevExpressEx;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Asks for map-sheet numbers and a datum and turns each number into its sheet frame (a polygon in degrees,
    /// projected to the task data's coordinate system when asked). On OK, MapFrame holds the frames to draw.
    /// </summary>
    public class FormDrawFrameInMap : Form
    {
        /// <summary>
        /// The combo's item index is an index into this array, so the captions added below must
        /// keep the same order.
        /// </summary>
        private static readonly enumDatum[] Datums = { enumDatum.enumBEIJING1954, enumDatum.enumXIAN1980, enumDatum.enumCGCS2000 };
        private readonly TextBox _numbers = new TextBox { Name = "txtMapNumbers", Multiline = true, ScrollBars = ScrollBars.Vertical };
        private readonly ComboBox _datum = new ComboBox { Name = "cmbDatum", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox _project = new CheckBox { Name = "chkProject", Text = "投影到任务数据的坐标系", Enabled = false };
        private ISpatialReference _dataReference;

        public FormDrawFrameInMap()
        {
            Text = "绘制图幅";
            ClientSize = new Size(340, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Add(new Label { Text = "图幅号（每行一个）:" }, 10, 10, 320, 20);
            Add(_numbers, 10, 32, 320, 150);
            Add(new Label { Text = "坐标系:" }, 10, 193, 60, 20);
            Add(_datum, 75, 190, 255, 22);
            foreach (enumDatum d in Datums) _datum.Items.Add(d == enumDatum.enumBEIJING1954 ? "北京1954坐标系" : d == enumDatum.enumXIAN1980 ? "西安1980坐标系" : "2000国家大地坐标系");
            // Xi'an 1980 is selected until InitUI picks from a task.
            _datum.SelectedIndex = 1;
            Add(_project, 10, 220, 320, 22);
            Button ok = Add(new Button { Name = "btnOK", Text = "确定" }, 170, 260, 75, 27);
            Button cancel = Add(new Button { Name = "btnCancel", Text = "取消", DialogResult = DialogResult.Cancel }, 255, 260, 75, 27);
            ok.Click += delegate { Accept(); };
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The sheet frames (IGeometry polygons) built on OK.</summary>
        public List<IGeometry> MapFrame { get; private set; }

        /// <summary>Takes the task's datum and coordinate system, and its data's sheet number when its name is one.</summary>
        public void InitUI(CheckTask task)
        {
            if (task == null) return;
            string sr = task.SpatialRefStr ?? string.Empty;
            // "2000" is tested first. For example, "CGCS2000 ..." gives index 2, text holding
            // "1954" or "Beijing" gives 0, and anything else, including empty text, gives 1.
            _datum.SelectedIndex = sr.Contains("2000") ? 2 : sr.Contains("1954") || sr.IndexOf("Beijing", StringComparison.OrdinalIgnoreCase) >= 0 ? 0 : 1;
            _dataReference = DataReference(task);
            _project.Enabled = _dataReference is IProjectedCoordinateSystem;
            // Projection is checked by default whenever it is allowed.
            _project.Checked = _project.Enabled;
            // Trailing slashes are trimmed so a folder path yields its last folder name; for
            // example "D:\in\ABC\" gives "ABC".
            string name = string.IsNullOrEmpty(task.CheckFilePath) ? null : Path.GetFileNameWithoutExtension(task.CheckFilePath.TrimEnd('\\', '/'));
            if (IsMapNumber(name)) _numbers.Text = name.ToUpper();
        }

        private T Add<T>(T control, int x, int y, int w, int h) where T : Control
        {
            control.SetBounds(x, y, w, h);
            Controls.Add(control);
            return control;
        }

        private static bool IsMapNumber(string number)
        {
            if (string.IsNullOrEmpty(number)) return false;
            double w = 0, e = 0, s = 0, n = 0;
            long scale = 0;
            // Only the boolean result is used; the returned bounds and scale are discarded.
            return MapNoUtil.GetLBFormMapNum(number.Trim().ToUpper(), ref w, ref e, ref s, ref n, ref scale);
        }

        /// <summary>The coordinate system of the task data's first feature class (topology database, else the input data).</summary>
        private static ISpatialReference DataReference(CheckTask task)
        {
            // The topology workspace is tried before the original one. A workspace that is null,
            // not a feature workspace or fails to open is passed over.
            foreach (Func<IWorkspace> open in new Func<IWorkspace>[] { () => task.TopoWorkspace, () => task.OriginalWorkspace })
            {
                try
                {
                    IFeatureWorkspace ws = open() as IFeatureWorkspace;
                    if (ws == null) continue;
                    foreach (string name in VectorDataOperator.GetFCsName((IWorkspace)ws))
                    {
                        ISpatialReference sr = (ws.OpenFeatureClass(name) as IGeoDataset)?.SpatialReference;
                        // Classes without a reference, or with an unknown coordinate system, are
                        // skipped, and the first other one wins.
                        if (sr != null && !(sr is IUnknownCoordinateSystem)) return sr;
                    }
                }
                catch (Exception)
                {
                    // 该数据打不开时不投影
                }
            }
            // Null here leaves the projection box disabled, and Accept then uses the geographic
            // system of the chosen datum.
            return null;
        }

        private void Accept()
        {
            List<string> numbers = new List<string>();
            List<string> invalid = new List<string>();
            // Numbers may be split by lines, commas, semicolons, spaces or tabs. Each is trimmed
            // and upper-cased, and a repeat of an accepted number is ignored.
            foreach (string part in _numbers.Text.Split(new[] { '\r', '\n', ',', '，', ';', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string number = part.Trim().ToUpper();
                if (numbers.Contains(number)) continue;
                if (IsMapNumber(number)) numbers.Add(number); else invalid.Add(number);
            }
            // Any invalid entry blocks the whole list and names the bad entries, so nothing is
            // built.
            if (invalid.Count > 0) { DevMessageUtil.ShowMessageDialog("无效的图幅号: " + string.Join(", ", invalid.ToArray())); return; }
            if (numbers.Count == 0) { DevMessageUtil.ShowMessageDialog("请输入图幅号！"); return; }
            // Math.Max turns a missing selection (-1) into the first datum.
            enumDatum datum = Datums[Math.Max(0, _datum.SelectedIndex)];
            // The sheet bounds always follow the chosen datum; only the output system changes when
            // projection is used.
            ISpatialReference target = _project.Checked && _dataReference != null ? _dataReference : SpatialReferenceUtil.CreateGCSSpatialReference(datum);
            MapFrame = new List<IGeometry>();
            foreach (string number in numbers) MapFrame.Add(MapNoUtil.GetGeometryByMapNumber(number, datum, target));
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
