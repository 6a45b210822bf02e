/*
 * A panel for checking the joins between raster images. Layers given through CheckedRasLayers
 * appear in a checked list, and Check compares every pair of checked layers that have a non-empty
 * extent. CheckPair decides from the extent overlaps whether a pair are east-west or north-south
 * neighbours. For neighbours it measures the gap (positive) or overlap (negative) across the join
 * and how far the edges along it are misaligned, and adds a row. Results go into a new DataTable
 * that is bound to the grid and kept in Result. The tolerance comes from the spin box, where 0
 * means the larger cell size of the two images.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Point = System.Drawing.Point;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// DOM 影像接边检查：对勾选的影像图层两两比较范围，找出东西向、南北向相邻的影像，
    /// 计算接边处的缝隙（正）或重叠（负）与边线错位，超出容差（默认一个像元）即报告。
    /// </summary>
    public class UCDOMJBCheckPro : XtraUserControl
    {
        private readonly CheckedListBox _lstLayers = new CheckedListBox();
        private readonly NumericUpDown _spnTolerance = new NumericUpDown { DecimalPlaces = 3, Maximum = 100000, Width = 90 };
        private readonly GridControl _grid = new GridControl();
        private readonly GridView _view = new GridView();
        private readonly Label _lblInfo = new Label { AutoSize = true };
        /// <summary>
        /// Holds the list exactly as passed in, including any items that are not raster layers.
        /// </summary>
        private IList _checkedRasLayers;

        public UCDOMJBCheckPro()
        {
            Panel top = new Panel { Dock = DockStyle.Top, Height = 34 };
            Label lblTitle = new Label { Text = "影像接边检查    容差（地图单位，0 为一个像元）：", AutoSize = true, Location = new Point(8, 9) };
            _spnTolerance.Location = new Point(320, 5);
            Button btnCheck = new Button { Text = "检查", Location = new Point(420, 4), Width = 70 };
            btnCheck.Click += (s, e) => Check();
            Button btnClose = new Button { Text = "关闭", Location = new Point(498, 4), Width = 70 };
            // Closing removes the control from its parent and disposes it, so it cannot be shown
            // again.
            btnClose.Click += (s, e) => { if (Parent != null) Parent.Controls.Remove(this); Dispose(); };
            _lblInfo.Location = new Point(580, 9);
            top.Controls.AddRange(new Control[] { lblTitle, _spnTolerance, btnCheck, btnClose, _lblInfo });

            _lstLayers.Dock = DockStyle.Fill;
            _lstLayers.CheckOnClick = true;
            // The column field names equal the DataTable column names, so the grid binds to them
            // by name; only the gap column gets a caption showing its sign.
            foreach (string name in new[] { "影像1", "影像2", "接边方向", "缝隙", "错位", "结论" })
            {
                _view.Columns.AddVisible(name, name == "缝隙" ? "缝隙(+)/重叠(-)" : name);
            }
            _view.OptionsBehavior.Editable = false;
            _grid.MainView = _view;
            _grid.Dock = DockStyle.Fill;

            SplitContainer split = new SplitContainer { Size = new Size(960, 560), Dock = DockStyle.Fill, SplitterDistance = 220 };
            split.Panel1.Controls.Add(_lstLayers);
            split.Panel2.Controls.Add(_grid);
            Controls.Add(split);
            Controls.Add(top);
        }

        /// <summary>参与检查的影像图层（IRasterLayer），全部列出并勾选。</summary>
        public IList CheckedRasLayers
        {
            get { return _checkedRasLayers; }
            set
            {
                _checkedRasLayers = value;
                _lstLayers.Items.Clear();
                if (value != null)
                {
                    foreach (object obj in value)
                    {
                        if (obj is IRasterLayer)
                        {
                            // Each raster layer is added already checked; objects of other types
                            // are left out of the list.
                            _lstLayers.Items.Add(new LayerItem((IRasterLayer)obj), true);
                        }
                    }
                }
                _lblInfo.Text = string.Format("共 {0} 幅影像", _lstLayers.Items.Count);
            }
        }

        /// <summary>The rows of the last check: 影像1, 影像2, 接边方向, 缝隙, 错位, 结论.</summary>
        public DataTable Result { get; private set; }

        /// <summary>检查勾选影像之间的接边。</summary>
        public void Check()
        {
            DataTable table = new DataTable();
            table.Columns.Add("影像1", typeof(string));
            table.Columns.Add("影像2", typeof(string));
            table.Columns.Add("接边方向", typeof(string));
            table.Columns.Add("缝隙", typeof(double));
            table.Columns.Add("错位", typeof(double));
            table.Columns.Add("结论", typeof(string));
            List<LayerItem> items = new List<LayerItem>();
            // Only checked layers with a non-empty extent take part; a layer with no extent is
            // silently left out.
            foreach (object obj in _lstLayers.CheckedItems)
            {
                LayerItem item = (LayerItem)obj;
                if (item.Extent != null && !item.Extent.IsEmpty)
                {
                    items.Add(item);
                }
            }
            int bad = 0;
            for (int i = 0; i < items.Count; i++)
            {
                // Each unordered pair is compared once: n images give n(n-1)/2 comparisons, for
                // example 4 give 6.
                for (int j = i + 1; j < items.Count; j++)
                {
                    if (CheckPair(items[i], items[j], table))
                    {
                        bad++;
                    }
                }
            }
            // Each run builds a new table, replacing the previous result.
            Result = table;
            _grid.DataSource = table;
            _lblInfo.Text = string.Format("共 {0} 幅影像，{1} 处接边，{2} 处超限", items.Count, table.Rows.Count, bad);
        }

        /// <summary>Adds a row when a and b are neighbours; true when the join exceeds the tolerance.</summary>
        private bool CheckPair(LayerItem a, LayerItem b, DataTable table)
        {
            // The tolerance is read for each pair. At 0 it becomes the larger cell size of the two
            // images; cell sizes 0.5 and 1.0, for example, give 1.0.
            double tol = (double)_spnTolerance.Value;
            if (tol <= 0)
            {
                tol = Math.Max(a.CellSize, b.CellSize);
            }
            IEnvelope ea = a.Extent, eb = b.Extent;
            // Side by side: the sheets share more than half of the smaller height and the gap
            // between them is under a tenth of the smaller width; likewise one above the other.
            double overlapY = Math.Min(ea.YMax, eb.YMax) - Math.Max(ea.YMin, eb.YMin);
            // Negative when the extents are apart horizontally; its size is then the horizontal
            // distance between them.
            double overlapX = Math.Min(ea.XMax, eb.XMax) - Math.Max(ea.XMin, eb.XMin);
            double minW = Math.Min(ea.XMax - ea.XMin, eb.XMax - eb.XMin);
            double minH = Math.Min(ea.YMax - ea.YMin, eb.YMax - eb.YMin);
            string direction;
            double gap, shift;
            // Example: A spans x 0–100 and B x 100.5–200, both y 0–100. overlapY = 100 > 50 and
            // overlapX = −0.5 < 50, so they join east-west with gap 0.5 and misalignment 0.
            if (overlapY > minH / 2 && overlapX < minW / 2)
            {
                // The image with the smaller XMin is the western one; when the two are equal, a
                // counts as west.
                LayerItem west = ea.XMin <= eb.XMin ? a : b, east = west == a ? b : a;
                gap = east.Extent.XMin - west.Extent.XMax;
                // The misalignment is the larger of the differences between the bottom edges and
                // between the top edges.
                shift = Math.Max(Math.Abs(west.Extent.YMin - east.Extent.YMin), Math.Abs(west.Extent.YMax - east.Extent.YMax));
                direction = "东西";
                // Reassigning a and b makes the row list the western (or southern) image first.
                a = west; b = east;
            }
            else if (overlapX > minW / 2 && overlapY < minH / 2)
            {
                LayerItem south = ea.YMin <= eb.YMin ? a : b, north = south == a ? b : a;
                gap = north.Extent.YMin - south.Extent.YMax;
                shift = Math.Max(Math.Abs(south.Extent.XMin - north.Extent.XMin), Math.Abs(south.Extent.XMax - north.Extent.XMax));
                direction = "南北";
                a = south; b = north;
            }
            else
            {
                // Pairs that overlap more than half in both directions or in neither, such as
                // diagonal neighbours, get no row and are not counted.
                return false;
            }
            // The limit is a tenth of the larger of minW and minH; minW 100 and minH 80 give 10.
            // Only a positive gap can exceed it, so a large overlap still gets a row.
            if (gap > Math.Max(minW, minH) / 10)
            {
                return false;
            }
            // Verdicts combine: gap 2, misalignment 3 and tolerance 1 give "存在缝隙、接边错位".
            string result = "接边正常";
            if (gap > tol) result = "存在缝隙";
            else if (gap < -tol) result = "存在重叠";
            if (shift > tol) result = result == "接边正常" ? "接边错位" : result + "、接边错位";
            // Values are rounded to 3 decimals only for display; the verdict above uses the
            // unrounded numbers.
            table.Rows.Add(a.Name, b.Name, direction, Math.Round(gap, 3), Math.Round(shift, 3), result);
            // Any verdict other than normal counts toward the figure reported as over the limit.
            return result != "接边正常";
        }

        /// <summary>
        /// Extent and cell size are read once, when CheckedRasLayers is set, and are not refreshed
        /// for later checks.
        /// </summary>
        private class LayerItem
        {
            public readonly string Name;
            public readonly IEnvelope Extent;
            public readonly double CellSize;

            public LayerItem(IRasterLayer layer)
            {
                Name = layer.Name;
                IGeoDataset geo = layer as IGeoDataset;
                // Extent is null when the layer does not implement IGeoDataset; Check then skips
                // that layer.
                Extent = geo == null ? null : geo.Extent;
                IRasterProps props = layer.Raster as IRasterProps;
                IPnt cell = props == null ? null : props.MeanCellSize();
                // The larger absolute value of the X and Y cell sizes is used, or 0 when the
                // raster exposes no IRasterProps.
                CellSize = cell == null ? 0 : Math.Max(Math.Abs(cell.X), Math.Abs(cell.Y));
            }

            public override string ToString()
            {
                // The checked list shows this text for each item.
                return Name;
            }
        }
    }
}
