// Stand-in for DevExpress (DevExpress.XtraGrid.Columns, Views.BandedGrid): grid columns, bands and the .xls export of a view (NPOI).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    public class GridColumn
    {
        private bool _visible;
        private int _visibleIndexKey = -1;
        private string _caption = "", _fieldName = "";
        private int _width = 75;

        public string Name { get; set; } = "";
        public string FieldName { get { return _fieldName; } set { _fieldName = value ?? ""; Changed(); } }
        public string Caption { get { return _caption; } set { _caption = value ?? ""; Changed(); } }
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (value && !_visible && _visibleIndexKey < 0) _visibleIndexKey = int.MaxValue / 2;
                _visible = value;
                Changed();
            }
        }
        public int VisibleIndex
        {
            get
            {
                if (!_visible) return -1;
                if (View == null) return _visibleIndexKey;
                int i = 0;
                foreach (GridColumn c in View.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndexKey).ThenBy(c => c.AbsoluteIndex))
                {
                    if (c == this) return i;
                    i++;
                }
                return -1;
            }
            set { _visibleIndexKey = value; _visible = value >= 0; Changed(); }
        }
        internal int VisibleIndexKey { get { return _visibleIndexKey; } }
        public int AbsoluteIndex { get { return View == null ? -1 : View.Columns.IndexOf(this); } }
        public int Width { get { return _width; } set { _width = value; Changed(); } }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public ColumnView View { get; internal set; }
        public string GetTextCaption() { return string.IsNullOrEmpty(Caption) ? FieldName : Caption; }
        private void Changed() { if (View?.GridControl != null && View.GridControl.MainView == View) View.GridControl.Bind(); }
        public override string ToString() { return GetTextCaption(); }
    }

    public class GridColumnCollection : ItemCollection<GridColumn>
    {
        internal ColumnView View { get; set; }
        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = View;
            base.InsertItem(index, item);
            Refresh();
        }
        protected override void RemoveItem(int index) { this[index].View = null; base.RemoveItem(index); Refresh(); }
        protected override void ClearItems() { foreach (GridColumn c in this) c.View = null; base.ClearItems(); Refresh(); }
        private void Refresh() { if (View?.GridControl != null && View.GridControl.MainView == View) View.GridControl.Bind(); }
        protected virtual GridColumn CreateColumn() { return new GridColumn(); }
        public GridColumn AddField(string fieldName) { GridColumn c = CreateColumn(); c.FieldName = fieldName; c.Name = "col" + fieldName; Add(c); return c; }
        public GridColumn AddVisible(string fieldName) { GridColumn c = AddField(fieldName); c.Visible = true; return c; }
        public GridColumn AddVisible(string fieldName, string caption) { GridColumn c = AddVisible(fieldName); c.Caption = caption; return c; }
        public GridColumn ColumnByFieldName(string fieldName) { return this.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)); }
        public GridColumn ColumnByName(string name) { return this.FirstOrDefault(c => c.Name == name); }
        public GridColumn this[string fieldName] { get { return ColumnByFieldName(fieldName) ?? ColumnByName(fieldName); } }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    using DevExpress.XtraGrid.Columns;

    public class BandedGridColumn : GridColumn
    {
        private GridBand _band;
        public GridBand OwnerBand
        {
            get { return _band; }
            set
            {
                if (_band == value) return;
                _band?.Columns.Remove(this);
                _band = value;
                if (value != null && !value.Columns.Contains(this)) value.Columns.Add(this);
                View?.LayoutChanged();
            }
        }
    }

    public class BandedGridColumnCollection : GridColumnCollection
    {
        protected override GridColumn CreateColumn() { return new BandedGridColumn(); }
        public new BandedGridColumn this[string fieldName] { get { return (BandedGridColumn)base[fieldName]; } }
    }

    public class GridBandColumnCollection : List<BandedGridColumn> { }

    public class GridBand
    {
        public GridBand() { Children = new GridBandCollection(null, this); }
        public string Caption { get; set; } = "";
        public string Name { get; set; } = "";
        public bool Visible { get; set; } = true;
        public GridBandCollection Children { get; }
        public GridBandColumnCollection Columns { get; } = new GridBandColumnCollection();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public GridBand ParentBand { get; internal set; }
        public BandedGridView View { get; internal set; }
        public bool HasChildren { get { return Children.Count > 0; } }
        public override string ToString() { return Caption; }
    }

    public class GridBandCollection : ItemCollection<GridBand>
    {
        private readonly BandedGridView _view;
        private readonly GridBand _parent;
        internal GridBandCollection(BandedGridView view, GridBand parent) { _view = view; _parent = parent; }
        private BandedGridView View { get { return _view ?? _parent?.View; } }
        protected override void InsertItem(int index, GridBand item)
        {
            item.ParentBand = _parent;
            SetView(item, View);
            base.InsertItem(index, item);
            View?.LayoutChanged();
        }
        protected override void ClearItems()
        {
            foreach (GridBand b in this) { b.ParentBand = null; SetView(b, null); }
            base.ClearItems();
            View?.LayoutChanged();
        }
        private static void SetView(GridBand band, BandedGridView view)
        {
            band.View = view;
            foreach (GridBand c in band.Children) SetView(c, view);
        }
        public GridBand AddBand(string caption) { GridBand b = new GridBand { Caption = caption }; Add(b); return b; }
    }

    public class BandedGridOptionsView : GridOptionsView
    {
    }

    public class BandedGridView : GridView
    {
        public BandedGridView() { Bands = new GridBandCollection(this, null); }
        protected override GridColumnCollection CreateColumnCollection() { return new BandedGridColumnCollection(); }
        protected override GridOptionsView CreateOptionsView() { return new BandedGridOptionsView(); }
        public new BandedGridColumnCollection Columns { get { return (BandedGridColumnCollection)base.Columns; } }
        public new BandedGridOptionsView OptionsView { get { return (BandedGridOptionsView)base.OptionsView; } }
        public GridBandCollection Bands { get; }

        /// <summary>Leaf bands in header order (left to right).</summary>
        internal IEnumerable<GridBand> LeafBands()
        {
            Stack<GridBand> stack = new Stack<GridBand>(Bands.Where(b => b.Visible).Reverse());
            while (stack.Count > 0)
            {
                GridBand b = stack.Pop();
                if (!b.HasChildren) { yield return b; continue; }
                foreach (GridBand c in b.Children.Where(c => c.Visible).Reverse()) stack.Push(c);
            }
        }
        internal static IEnumerable<GridBand> PathOf(GridBand band)
        {
            List<GridBand> path = new List<GridBand>();
            for (GridBand b = band; b != null; b = b.ParentBand) path.Insert(0, b);
            return path;
        }
        internal bool IsShown(GridBand band)
        {
            for (GridBand b = band; b != null; b = b.ParentBand)
                if (b.ParentBand == null) return b.View == this && Bands.Contains(b);
            return false;
        }
        internal override IEnumerable<GridColumn> DisplayColumns()
        {
            List<GridColumn> visible = base.DisplayColumns().ToList();
            List<GridColumn> result = new List<GridColumn>();
            foreach (GridBand leaf in LeafBands())
                result.AddRange(visible.Where(c => ((BandedGridColumn)c).OwnerBand == leaf));
            result.AddRange(visible.Where(c => !result.Contains(c)));
            return result;
        }
        /// <summary>
        /// Unlike DevExpress, which draws band panels in their own header rows above the column
        /// headers, this stub joins captions with line breaks into one column header text. The
        /// captions run from the root band down to the column's band, then the column's own caption
        /// follows. For example, bands "Sales" &gt; "Q1" over column "Amount" give "Sales", "Q1"
        /// and "Amount" on three lines. With ShowColumnHeaders off, only the band captions remain,
        /// unless the column has no shown band.
        /// </summary>
        internal override string HeaderTextOf(GridColumn column)
        {
            GridBand band = (column as BandedGridColumn)?.OwnerBand;
            List<string> parts = band != null && IsShown(band) ? PathOf(band).Select(b => b.Caption).ToList() : new List<string>();
            if (OptionsView.ShowColumnHeaders || parts.Count == 0) parts.Add(base.HeaderTextOf(column));
            return string.Join(Environment.NewLine, parts);
        }
    }

    public class AdvBandedGridView : BandedGridView { }
}

namespace DevExpress.XtraGrid.Views.Base
{
    using DevExpress.XtraGrid.Columns;

    /// <summary>Writes what a view shows (band headers, column headers, rows) as an .xls workbook.</summary>
    internal static class XlsExporter
    {
        internal static void Export(ColumnView view, string fileName)
        {
            if (view == null) throw new InvalidOperationException("no view to export");
            List<GridColumn> cols = view.DisplayColumns().ToList();
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            int r = 0;
            BandedGridView banded = view as BandedGridView;
            if (banded != null && banded.Bands.Count > 0)
            {
                List<List<GridBand>> paths = cols.Select(c => ((BandedGridColumn)c).OwnerBand).Select(b => b != null && banded.IsShown(b) ? BandedGridView.PathOf(b).ToList() : new List<GridBand>()).ToList();
                int depth = paths.Count == 0 ? 0 : paths.Max(p => p.Count);
                for (int level = 0; level < depth; level++, r++)
                {
                    IRow row = sheet.CreateRow(r);
                    int start = 0;
                    while (start < cols.Count)
                    {
                        GridBand band = level < paths[start].Count ? paths[start][level] : null;
                        int end = start;
                        while (end + 1 < cols.Count && band != null && level < paths[end + 1].Count && paths[end + 1][level] == band) end++;
                        row.CreateCell(start).SetCellValue(band == null ? "" : band.Caption);
                        if (end > start) sheet.AddMergedRegion(new CellRangeAddress(r, r, start, end));
                        start = end + 1;
                    }
                }
            }
            IRow header = sheet.CreateRow(r++);
            for (int c = 0; c < cols.Count; c++) header.CreateCell(c).SetCellValue(cols[c].Caption ?? "");
            for (int h = 0; h < view.RowCount; h++, r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < cols.Count; c++)
                {
                    object v = view.GetRowCellValue(h, cols[c]);
                    ICell cell = row.CreateCell(c);
                    if (v == null || v == DBNull.Value) continue;
                    if (v is IConvertible && !(v is string) && !(v is DateTime) && !(v is bool) && !(v is char))
                        cell.SetCellValue(Convert.ToDouble(v));
                    else cell.SetCellValue(view.GetRowCellDisplayText(h, cols[c]));
                }
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write)) book.Write(fs);
        }
    }
}
