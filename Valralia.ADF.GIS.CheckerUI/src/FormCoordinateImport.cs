/*
 * Loads a point list from a coordinate text file into a DataTable and a dictionary that maps a new
 * IPoint to each row. Both are replaced whole on every load and shown in the grid. The browse
 * button calls LoadFile, and OK closes with DialogResult.OK only when at least one point was read.
 * The enumControlType given to the constructor sets the title and decides whether lines without Z
 * are dropped. FormPlanePositionError adds a method choice and an image path to the same options
 * panel, which it reaches through the protected fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerUI.Runtime;
using Valralia.ADF.MIS.Utility.DevExpressEx;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 坐标导入: reads a coordinate text file, one point a line: point name, X, Y and optionally Z,
    /// separated by commas, tabs or spaces (lines that do not parse, e.g. a header, are skipped).
    /// DicDots maps each point to its row (点名, X, Y, Z); elevation checks keep only points with Z.
    /// </summary>
    public class FormCoordinateImport : XtraForm
    {
        protected readonly TextBox txtFile = new TextBox { Dock = DockStyle.Fill };
        protected readonly DataGridView gridDots = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };
        /// <summary>
        /// Three columns (label, editor, button); added controls fill each row left to right, three
        /// to a row.
        /// </summary>
        protected readonly TableLayoutPanel options = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 3, AutoSize = true, Padding = new Padding(4) };
        private readonly enumControlType _type;

        public FormCoordinateImport() : this(enumControlType.Standard) { }

        public FormCoordinateImport(enumControlType type)
        {
            _type = type;
            // Standard gives "坐标导入". Any other type appends its rule name, or the enum name when
            // RuleNameOf returns null.
            Text = type == enumControlType.Standard ? "坐标导入" : "坐标导入（" + (UCErrorList.RuleNameOf(type) ?? type.ToString()) + "）";
            ClientSize = new Size(520, 380);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            options.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80));
            options.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            options.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40));
            var browse = new Button { Text = "...", Dock = DockStyle.Fill };
            browse.Click += (s, e) =>
            {
                using (var dlg = new OpenFileDialog { Filter = "坐标文件(*.txt;*.csv;*.dat)|*.txt;*.csv;*.dat|所有文件(*.*)|*.*" })
                    if (dlg.ShowDialog(this) == DialogResult.OK) LoadFile(dlg.FileName);
            };
            options.Controls.Add(new Label { Text = "坐标文件", TextAlign = ContentAlignment.MiddleLeft, Dock = DockStyle.Fill });
            options.Controls.Add(txtFile);
            options.Controls.Add(browse);
            var ok = new Button { Text = "确定" };
            ok.Click += (s, e) =>
            {
                // An empty point set keeps the dialog open, which covers both no file chosen and a
                // file with no usable lines.
                if (DicDots.Count == 0) { DevMessageUtil.ShowMessageDialog("请选择有效的坐标文件！"); return; }
                DialogResult = DialogResult.OK;
            };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.Add(cancel);
            bar.Controls.Add(ok);
            // The grid is added first, so the top options panel and the bottom button bar dock
            // before it and it fills what remains.
            Controls.Add(gridDots);
            Controls.Add(options);
            Controls.Add(bar);
            CancelButton = cancel;
        }

        /// <summary>Elevation checks need the points' Z.</summary>
        private bool NeedsZ => _type == enumControlType.ElevationPointError || _type == enumControlType.ContourElevationError || _type == enumControlType.DEMElevationError;

        /// <summary>
        /// Each accepted line gets its own new point object as a key, so repeated names or
        /// coordinates still produce separate entries.
        /// </summary>
        public Dictionary<IPoint, DataRow> DicDots { get; private set; } = new Dictionary<IPoint, DataRow>();
        public DataTable Dots { get; private set; }

        /// <summary>Reads the file (UTF-8, or GB2312 when it is not valid UTF-8); returns the number of points.</summary>
        public int LoadFile(string fileName)
        {
            txtFile.Text = fileName;
            var table = new DataTable("Dots");
            table.Columns.Add("点名", typeof(string));
            table.Columns.Add("X", typeof(double));
            table.Columns.Add("Y", typeof(double));
            table.Columns.Add("Z", typeof(double));
            var dots = new Dictionary<IPoint, DataRow>();
            foreach (string line in ArtiCheckHelper.ReadTextLines(fileName))
            {
                // Example: "P1，100.5, 200.25\t12" splits into ["P1", "100.5", "200.25", "12"].
                // Empty entries are removed, so runs of spaces count as one separator.
                string[] parts = line.Split(new[] { ',', '，', '\t', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3) continue;
                double x, y, z = 0;
                // A line whose second or third token is not a number, such as a header "点名 X Y",
                // is skipped.
                if (!TryNumber(parts[1], out x) || !TryNumber(parts[2], out y)) continue;
                // A fourth token that does not parse leaves hasZ false, and the row's Z is stored
                // as DBNull.
                bool hasZ = parts.Length > 3 && TryNumber(parts[3], out z);
                // For the three elevation checks, lines without a usable Z are dropped rather than
                // kept with an empty Z.
                if (!hasZ && NeedsZ) continue;
                DataRow row = table.Rows.Add(parts[0].Trim(), x, y, hasZ ? (object)z : DBNull.Value);
                IPoint point = new PointClass();
                point.PutCoords(x, y);
                if (hasZ) point.Z = z;
                dots.Add(point, row);
            }
            // The form's results change only after the whole file has been read; the path box was
            // already updated at the start.
            Dots = table;
            DicDots = dots;
            gridDots.DataSource = table;
            return dots.Count;
        }

        private static bool TryNumber(string s, out double value)
        {
            // Invariant culture means '.' is the only decimal mark. Float style allows a sign and
            // an exponent, such as "-1.5E3".
            return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }

    /// <summary>
    /// 平面位置中误差: the coordinate import plus how the check points were measured — in the field
    /// (Normal) or read from a scanned map image (ByBitImage, whose path is BitImagePath).
    /// </summary>
    public class FormPlanePositionError : FormCoordinateImport
    {
        private readonly ComboBox _method = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox _image = new TextBox { Dock = DockStyle.Fill };

        public FormPlanePositionError(enumControlType type) : base(type)
        {
            Text = "平面位置中误差检查";
            _method.Items.AddRange(new object[] { "外业实测检查点", "扫描图像采集检查点" });
            _method.SelectedIndex = 0;
            // The image path box is enabled only while the scanned-image method is selected.
            _method.SelectedIndexChanged += (s, e) => _image.Enabled = PositionCheckMethod == enumPositionCheckMethod.ByBitImage;
            _image.Enabled = false;
            var browse = new Button { Text = "...", Dock = DockStyle.Fill };
            browse.Click += (s, e) =>
            {
                using (var dlg = new OpenFileDialog { Filter = "图像文件(*.tif;*.jpg;*.bmp;*.png)|*.tif;*.jpg;*.bmp;*.png" })
                    if (dlg.ShowDialog(this) == DialogResult.OK) _image.Text = dlg.FileName;
            };
            options.Controls.Add(new Label { Text = "检查方式", TextAlign = ContentAlignment.MiddleLeft, Dock = DockStyle.Fill });
            options.Controls.Add(_method);
            // An empty label fills the third cell so the image row starts at the first column.
            options.Controls.Add(new Label());
            options.Controls.Add(new Label { Text = "扫描图像", TextAlign = ContentAlignment.MiddleLeft, Dock = DockStyle.Fill });
            options.Controls.Add(_image);
            options.Controls.Add(browse);
        }

        public enumPositionCheckMethod PositionCheckMethod
        {
            // Index 1 maps to ByBitImage; any other index, including none selected, maps to
            // Normal.
            get { return _method.SelectedIndex == 1 ? enumPositionCheckMethod.ByBitImage : enumPositionCheckMethod.Normal; }
            set { _method.SelectedIndex = value == enumPositionCheckMethod.ByBitImage ? 1 : 0; }
        }

        public string BitImagePath
        {
            // Returns the text as typed or chosen, whatever the selected method.
            get { return _image.Text; }
            set { _image.Text = value; }
        }
    }
}
