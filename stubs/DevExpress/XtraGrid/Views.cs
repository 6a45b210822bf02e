// Stand-in for DevExpress (DevExpress.XtraGrid.Views.Base/Grid): views that read rows and cells back from their GridControl's data source, with options, appearances and events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.Data
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(CollectionChangeAction action, int controllerRow) { Action = action; ControllerRow = controllerRow; }
        public CollectionChangeAction Action { get; }
        public int ControllerRow { get; }
    }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class FocusedColumnChangedEventArgs : EventArgs
    {
        public FocusedColumnChangedEventArgs(GridColumn prevFocusedColumn, GridColumn focusedColumn) { PrevFocusedColumn = prevFocusedColumn; FocusedColumn = focusedColumn; }
        public GridColumn PrevFocusedColumn { get; }
        public GridColumn FocusedColumn { get; }
    }
    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, object value, string displayText, int listSourceRowIndex) { Column = column; Value = value; DisplayText = displayText; ListSourceRowIndex = listSourceRowIndex; }
        public GridColumn Column { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
        public int ListSourceRowIndex { get; }
    }
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(Graphics graphics, Rectangle bounds, int rowHandle, GridColumn column, object cellValue, string displayText)
        { Graphics = graphics; Bounds = bounds; RowHandle = rowHandle; Column = column; CellValue = cellValue; DisplayText = displayText; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public string DisplayText { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool Handled { get; set; }
    }
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public class ColumnViewOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowIncrementalSearch { get; set; }
        public bool AutoPopulateColumns { get; set; } = true;
    }

    /// <summary>Common part of the grid views: rows and cells of the GridControl's data source.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        private GridControl _grid;
        public string Name { get; set; } = "";
        public GridControl GridControl { get { return _grid; } set { SetGridControl(value); } }
        internal void SetGridControl(GridControl grid) { _grid = grid; }
        /// <summary>
        /// Counts every item of the bound list in this stub, while DevExpress counts the view's
        /// rows after filtering and grouping, so the two differ on a filtered or grouped view.
        /// </summary>
        public virtual int RowCount { get { return DataList?.Count ?? 0; } }
        internal IList DataList { get { return _grid?.List; } }
        internal DataGridView Grid { get { return _grid?.MainView == this ? _grid.Grid : null; } }
        internal virtual void AfterBind() { }

        public virtual void RefreshData() { if (_grid != null && _grid.MainView == this) { _grid.Grid.Refresh(); AfterBind(); } }
        public void LayoutChanged() { _grid?.Bind(); }
        /// <summary>
        /// Empty in this stub; in DevExpress, BeginInit and EndInit bracket setup so that layout
        /// updates wait until EndInit is called.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event KeyEventHandler KeyDown;
        internal void RaiseMouse(string which, MouseEventArgs e)
        {
            switch (which)
            {
                case "Click": Click?.Invoke(this, e); break;
                case "DoubleClick": DoubleClick?.Invoke(this, e); break;
                case "MouseDown": MouseDown?.Invoke(this, e); break;
                case "MouseUp": MouseUp?.Invoke(this, e); break;
                case "MouseMove": MouseMove?.Invoke(this, e); break;
            }
        }
        internal void RaiseKeyDown(KeyEventArgs e) { KeyDown?.Invoke(this, e); }

        public virtual void ExportToXls(string fileName) { XlsExporter.Export(this as ColumnView, fileName); }
    }

    public abstract class ColumnView : BaseView
    {
        private int _focused = GridControl.InvalidRowHandle;
        private GridColumn _focusedColumn;
        private readonly SortedSet<int> _selected = new SortedSet<int>();

        protected ColumnView() { Columns = CreateColumnCollection(); Columns.View = this; }
        protected virtual GridColumnCollection CreateColumnCollection() { return new GridColumnCollection(); }
        public GridColumnCollection Columns { get; }
        internal abstract ColumnViewOptionsBehavior OptionsBehaviorBase { get; }

        public int FocusedRowHandle
        {
            get { return _focused; }
            set
            {
                if (value != GridControl.InvalidRowHandle && !IsValidRowHandle(value)) return;
                int prev = _focused;
                _focused = value;
                GridControl?.SyncFocus(value);
                if (prev != value) FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, value));
            }
        }
        internal void FocusFromGrid(int row, GridColumn column)
        {
            if (column != null && column != _focusedColumn)
            {
                GridColumn prevCol = _focusedColumn;
                _focusedColumn = column;
                FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(prevCol, column));
            }
            if (row == _focused) return;
            int prev = _focused;
            _focused = row;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, row));
        }
        internal override void AfterBind()
        {
            int count = RowCount;
            if (count == 0) { if (_focused != GridControl.InvalidRowHandle) FocusFromGrid(GridControl.InvalidRowHandle, null); }
            else if (_focused < 0 || _focused >= count) FocusedRowHandle = 0;
            else GridControl?.SyncFocus(_focused);
            _selected.RemoveWhere(h => h >= count);
        }

        public bool IsValidRowHandle(int rowHandle) { return rowHandle >= 0 && rowHandle < RowCount; }

        /// <summary>
        /// The row handle is used directly as the index into the bound list here; in DevExpress
        /// handles follow the view's sorted order and group rows get negative handles, so a handle
        /// need not equal the list index there.
        /// </summary>
        public object GetRow(int rowHandle) { return IsValidRowHandle(rowHandle) ? DataList[rowHandle] : null; }
        public DataRow GetDataRow(int rowHandle)
        {
            object row = GetRow(rowHandle);
            return row is DataRowView drv ? drv.Row : row as DataRow;
        }

        private PropertyDescriptor Property(string fieldName)
        {
            IList list = DataList;
            if (list == null || string.IsNullOrEmpty(fieldName)) return null;
            return ListBindingHelper.GetListItemProperties(list).Find(fieldName, true);
        }
        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            object row = GetRow(rowHandle);
            if (row == null) return null;
            if (row is DataRowView drv) return drv.Row.Table.Columns.Contains(fieldName) ? drv[fieldName] : null;
            return Property(fieldName)?.GetValue(row);
        }
        public object GetRowCellValue(int rowHandle, GridColumn column) { return column == null ? null : GetRowCellValue(rowHandle, column.FieldName); }
        /// <summary>
        /// Uses only the column's DisplayFormat, so CustomColumnDisplayText handlers do not change
        /// the result here, unlike DevExpress, where the returned text includes that event's
        /// changes.
        /// </summary>
        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            object v = GetRowCellValue(rowHandle, column);
            return column == null ? Convert.ToString(v) : column.DisplayFormat.GetDisplayText(v);
        }

        public void MoveFirst() { if (RowCount > 0) FocusedRowHandle = 0; }
        public void MoveLast() { if (RowCount > 0) FocusedRowHandle = RowCount - 1; }
        public void MovePrev() { if (_focused > 0) FocusedRowHandle = _focused - 1; }
        public void MoveNext() { if (_focused + 1 < RowCount) FocusedRowHandle = _focused + 1; }
        public void MoveBy(int delta) { if (RowCount > 0) FocusedRowHandle = Math.Max(0, Math.Min(RowCount - 1, Math.Max(0, _focused) + delta)); }
        public void MovePrevPage() { MoveBy(-PageRows); }
        public void MoveNextPage() { MoveBy(PageRows); }
        private int PageRows { get { DataGridView g = Grid; return g != null && g.DisplayedRowCount(false) > 0 ? g.DisplayedRowCount(false) : 10; } }

        internal void SelectionFromGrid(IEnumerable<int> rows)
        {
            _selected.Clear();
            foreach (int r in rows) _selected.Add(r);
            RaiseSelectionChanged(CollectionChangeAction.Refresh, GridControl.InvalidRowHandle);
        }
        private void RaiseSelectionChanged(CollectionChangeAction action, int row) { SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(action, row)); }

        public void DeleteRow(int rowHandle)
        {
            object row = GetRow(rowHandle);
            if (row == null) return;
            if (row is DataRowView drv) drv.Delete(); else DataList.RemoveAt(rowHandle);
            _selected.Clear();
            RefreshData();
        }
        /// <summary>
        /// A new DataRowView is committed at once with EndEdit in this stub; in DevExpress the new
        /// row stays pending until it is posted, for example by UpdateCurrentRow, and
        /// CancelUpdateCurrentRow can drop it.
        /// </summary>
        public void AddNewRow()
        {
            if (DataList is IBindingList bl && bl.AllowNew)
            {
                object row = bl.AddNew();
                if (row is DataRowView drv) drv.EndEdit();
                RefreshData();
                FocusedRowHandle = DataList.IndexOf(row);
            }
        }
        /// <summary>
        /// Always returns true in this stub, even if the grid's EndEdit fails; in DevExpress the
        /// result is false when the row cannot be posted, for example when it fails validation.
        /// </summary>
        public bool UpdateCurrentRow() { Grid?.EndEdit(); return true; }
        public void CancelUpdateCurrentRow() { Grid?.CancelEdit(); }
        public void PopulateColumns()
        {
            Columns.Clear();
            IList list = DataList;
            if (list == null) return;
            int i = 0;
            foreach (PropertyDescriptor pd in ListBindingHelper.GetListItemProperties(list))
                Columns.Add(new GridColumn { FieldName = pd.Name, Caption = pd.DisplayName, Name = "col" + pd.Name, VisibleIndex = i++ });
        }

        internal bool CanEdit(GridColumn column)
        {
            if (!OptionsBehaviorBase.Editable || OptionsBehaviorBase.ReadOnly) return false;
            if (column != null && (!column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly)) return false;
            CancelEventArgs e = new CancelEventArgs();
            ShowingEditor?.Invoke(this, e);
            return !e.Cancel;
        }
        internal void RaiseCellValueChanged(int row, GridColumn column, object value) { CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(row, column, value)); }
        internal void RaiseTopRowChanged() { TopRowChanged?.Invoke(this, EventArgs.Empty); }

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FocusedColumnChangedEventHandler FocusedColumnChanged;
        public event CellValueChangedEventHandler CellValueChanged;
        public event SelectionChangedEventHandler SelectionChanged;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler TopRowChanged;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        internal string DisplayTextOf(GridColumn column, int row, object value, string text)
        {
            if (CustomColumnDisplayText == null || column == null) return text;
            CustomColumnDisplayTextEventArgs e = new CustomColumnDisplayTextEventArgs(column, value, text, row);
            CustomColumnDisplayText(this, e);
            return e.DisplayText;
        }

        /// <summary>Visible columns in display order.</summary>
        internal virtual IEnumerable<GridColumn> DisplayColumns()
        {
            return Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndexKey).ThenBy(c => c.AbsoluteIndex);
        }
        internal virtual string HeaderTextOf(GridColumn column) { return string.IsNullOrEmpty(column.Caption) ? column.FieldName : column.Caption; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ColumnAutoWidth { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
    }

    public class GridOptionsBehavior : ColumnViewOptionsBehavior
    {
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class GridOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
    }

    public class RowCellClickEventArgs : MouseEventArgs
    {
        public RowCellClickEventArgs(MouseEventArgs e, int rowHandle, GridColumn column, object cellValue)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; Column = column; CellValue = cellValue; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
    }
    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

    public class RowClickEventArgs : MouseEventArgs
    {
        public RowClickEventArgs(MouseEventArgs e, int rowHandle) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; }
        public int RowHandle { get; }
    }
    public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);

    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }
    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, object cellValue) { RowHandle = rowHandle; Column = column; CellValue = cellValue; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class IndicatorObjectInfoArgs
    {
        public string DisplayText { get; set; } = "";
    }

    public class RowIndicatorCustomDrawEventArgs : EventArgs
    {
        public RowIndicatorCustomDrawEventArgs(Graphics graphics, Rectangle bounds, int rowHandle) { Graphics = graphics; Bounds = bounds; RowHandle = rowHandle; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public int RowHandle { get; }
        public IndicatorObjectInfoArgs Info { get; } = new IndicatorObjectInfoArgs();
        public bool Handled { get; set; }
    }
    public delegate void RowIndicatorCustomDrawEventHandler(object sender, RowIndicatorCustomDrawEventArgs e);

    public class GridView : ColumnView
    {
        private readonly GridOptionsView _optionsView;
        public GridView() { _optionsView = CreateOptionsView(); }
        protected virtual GridOptionsView CreateOptionsView() { return new GridOptionsView(); }
        public GridOptionsView OptionsView { get { return _optionsView; } }
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        internal override ColumnViewOptionsBehavior OptionsBehaviorBase { get { return OptionsBehavior; } }
        public string GroupPanelText { get; set; } = "";
        public int IndicatorWidth { get; set; } = -1;

        public GridHitInfo CalcHitInfo(Point pt)
        {
            GridHitInfo info = new GridHitInfo { HitPoint = pt };
            DataGridView g = Grid;
            if (g == null) return info;
            DataGridView.HitTestInfo h = g.HitTest(pt.X, pt.Y);
            info.RowHandle = h.RowIndex >= 0 ? h.RowIndex : GridControl.InvalidRowHandle;
            info.Column = h.ColumnIndex >= 0 ? g.Columns[h.ColumnIndex].Tag as GridColumn : null;
            switch (h.Type)
            {
                case DataGridViewHitTestType.Cell: info.HitTest = GridHitTest.RowCell; break;
                case DataGridViewHitTestType.RowHeader: info.HitTest = GridHitTest.RowIndicator; break;
                case DataGridViewHitTestType.ColumnHeader: info.HitTest = GridHitTest.Column; break;
                case DataGridViewHitTestType.TopLeftHeader: info.HitTest = GridHitTest.ColumnPanel; break;
                case DataGridViewHitTestType.HorizontalScrollBar: info.HitTest = GridHitTest.HScrollBar; break;
                case DataGridViewHitTestType.VerticalScrollBar: info.HitTest = GridHitTest.VScrollBar; break;
                default: info.HitTest = GridHitTest.EmptyRow; break;
            }
            return info;
        }

        public event RowCellClickEventHandler RowCellClick;
        public event RowClickEventHandler RowClick;
        public event RowStyleEventHandler RowStyle;
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event RowIndicatorCustomDrawEventHandler CustomDrawRowIndicator;

        internal void RaiseRowClick(int row, GridColumn column, MouseEventArgs e)
        {
            RowClick?.Invoke(this, new RowClickEventArgs(e, row));
            if (column != null) RowCellClick?.Invoke(this, new RowCellClickEventArgs(e, row, column, GetRowCellValue(row, column)));
        }

        internal void FormatCell(int row, GridColumn column, DataGridViewCellFormattingEventArgs e)
        {
            if (RowStyle != null)
            {
                RowStyleEventArgs rs = new RowStyleEventArgs(row);
                RowStyle(this, rs);
                Apply(rs.Appearance, e.CellStyle);
            }
            if (column == null) return;
            if (RowCellStyle != null)
            {
                RowCellStyleEventArgs cs = new RowCellStyleEventArgs(row, column, e.Value);
                RowCellStyle(this, cs);
                Apply(cs.Appearance, e.CellStyle);
            }
            Apply(column.AppearanceCell, e.CellStyle);
            string text = column.DisplayFormat.GetDisplayText(e.Value);
            string shown = DisplayTextOf(column, row, e.Value, text);
            if (shown != text || column.DisplayFormat.FormatType != FormatType.None) { e.Value = shown; e.FormattingApplied = true; }
        }
        private static void Apply(AppearanceObject a, DataGridViewCellStyle style)
        {
            if (!a.BackColor.IsEmpty) style.BackColor = a.BackColor;
            if (!a.ForeColor.IsEmpty) style.ForeColor = a.ForeColor;
            if (a.Options.UseFont) style.Font = a.Font;
        }

        internal void PaintCell(GridColumn column, DataGridViewCellPaintingEventArgs e)
        {
            if (CustomDrawCell == null) return;
            string text = Convert.ToString(e.FormattedValue);
            RowCellCustomDrawEventArgs a = new RowCellCustomDrawEventArgs(e.Graphics, e.CellBounds, e.RowIndex, column, e.Value, text);
            CustomDrawCell(this, a);
            if (a.Handled) { e.Handled = true; return; }
            Apply(a.Appearance, e.CellStyle);
            if (a.DisplayText != text)
            {
                e.PaintBackground(e.ClipBounds, (e.State & DataGridViewElementStates.Selected) != 0);
                Color fore = (e.State & DataGridViewElementStates.Selected) != 0 ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
                TextRenderer.DrawText(e.Graphics, a.DisplayText, e.CellStyle.Font, e.CellBounds, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                e.Handled = true;
            }
        }

        internal void PaintIndicator(DataGridView g, DataGridViewRowPostPaintEventArgs e)
        {
            if (CustomDrawRowIndicator == null || !g.RowHeadersVisible) return;
            Rectangle bounds = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, g.RowHeadersWidth, e.RowBounds.Height);
            RowIndicatorCustomDrawEventArgs a = new RowIndicatorCustomDrawEventArgs(e.Graphics, bounds, e.RowIndex);
            CustomDrawRowIndicator(this, a);
            if (!a.Handled && !string.IsNullOrEmpty(a.Info.DisplayText))
                TextRenderer.DrawText(e.Graphics, a.Info.DisplayText, g.RowHeadersDefaultCellStyle.Font ?? g.Font, bounds, g.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest
    {
        None, Column, ColumnEdge, ColumnButton, ColumnFilterButton, ColumnPanel, RowCell, RowIndicator, RowGroupButton, Row, RowEdge,
        GroupPanel, GroupPanelColumn, Footer, RowFooter, EmptyRow, HScrollBar, VScrollBar, FilterPanel, Band, BandPanel
    }

    public class GridHitInfo
    {
        public GridHitTest HitTest { get; set; }
        public int RowHandle { get; set; } = GridControl.InvalidRowHandle;
        public GridColumn Column { get; set; }
        public Point HitPoint { get; set; }
    }
}
