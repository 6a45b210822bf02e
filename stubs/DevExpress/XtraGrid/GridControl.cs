// Stand-in for DevExpress (DevExpress.XtraGrid GridControl): a control showing its DataSource in an inner DataGridView through its MainView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class ViewCollection : ItemCollection<BaseView> { }

    public class GridControl : UserControl, ISupportInitialize, INavigatableControl
    {
        public const int InvalidRowHandle = int.MinValue;

        internal readonly DataGridView Grid;
        private object _dataSource;
        private string _dataMember = "";
        private BaseView _mainView;
        private int _initCount;
        private bool _binding;
        internal bool Syncing;

        public GridControl()
        {
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                RowHeadersWidth = 24,
                BackgroundColor = SystemColors.Window,
                BorderStyle = System.Windows.Forms.BorderStyle.None,
            };
            Controls.Add(Grid);
            WireGrid();
        }

        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                if (_mainView == null && value != null) MainView = new GridView();
                Bind();
            }
        }
        public BaseView MainView
        {
            get { return _mainView; }
            set
            {
                _mainView = value;
                if (value != null)
                {
                    value.SetGridControl(this);
                    if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                }
                Bind();
            }
        }
        public ViewCollection ViewCollection { get; } = new ViewCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        /// <summary>The rows the data source gives (a DataTable gives its DefaultView).</summary>
        internal IList List
        {
            get
            {
                if (_dataSource == null) return null;
                try { return ListBindingHelper.GetList(_dataSource, _dataMember) as IList; }
                catch (ArgumentException) { return null; }
            }
        }

        public void BeginInit() { _initCount++; }
        public void EndInit() { if (_initCount > 0) _initCount--; Bind(); }

        int INavigatableControl.Position { get { return _mainView is ColumnView v && v.FocusedRowHandle >= 0 ? v.FocusedRowHandle : -1; } }
        int INavigatableControl.RecordCount { get { return _mainView == null ? 0 : _mainView.RowCount; } }
        void INavigatableControl.DoAction(NavigatorButtonType type)
        {
            ColumnView v = _mainView as ColumnView;
            if (v == null) return;
            switch (type)
            {
                case NavigatorButtonType.First: v.MoveFirst(); break;
                case NavigatorButtonType.Prev: v.MovePrev(); break;
                case NavigatorButtonType.PrevPage: v.MovePrevPage(); break;
                case NavigatorButtonType.Next: v.MoveNext(); break;
                case NavigatorButtonType.NextPage: v.MoveNextPage(); break;
                case NavigatorButtonType.Last: v.MoveLast(); break;
                case NavigatorButtonType.Append: v.AddNewRow(); break;
                case NavigatorButtonType.Remove: v.DeleteRow(v.FocusedRowHandle); break;
                case NavigatorButtonType.EndEdit: v.UpdateCurrentRow(); break;
                case NavigatorButtonType.CancelEdit: v.CancelUpdateCurrentRow(); break;
            }
        }

        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); Bind(); }

        /// <summary>Shows the data source through the main view's columns and options.</summary>
        internal void Bind()
        {
            if (_initCount > 0 || _binding) return;
            _binding = true;
            try { BindCore(); }
            finally { _binding = false; }
        }

        private void BindCore()
        {
            ColumnView view = _mainView as ColumnView;
            if (view != null && view.Columns.Count == 0 && view.OptionsBehaviorBase.AutoPopulateColumns && List != null) view.PopulateColumns();
            Syncing = true;
            try
            {
                // Each Bind clears and rebuilds every DataGridView column from the view and resets
                // the data source, so a width a user dragged or a sort is lost. DevExpress instead
                // updates its columns in place.
                Grid.DataSource = null;
                Grid.Columns.Clear();
                ApplyOptions(view);
                if (view != null && view.Columns.Count > 0)
                {
                    Grid.AutoGenerateColumns = false;
                    foreach (GridColumn col in view.DisplayColumns())
                    {
                        DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn
                        {
                            DataPropertyName = col.FieldName,
                            HeaderText = view.HeaderTextOf(col),
                            Name = string.IsNullOrEmpty(col.Name) ? col.FieldName : col.Name,
                            Tag = col,
                            ReadOnly = !col.OptionsColumn.AllowEdit || col.OptionsColumn.ReadOnly,
                            SortMode = DataGridViewColumnSortMode.Automatic,
                        };
                        if (col.Width > 0) c.Width = col.Width;
                        if (!string.IsNullOrEmpty(col.DisplayFormat.FormatString)) c.DefaultCellStyle.Format = col.DisplayFormat.FormatString;
                        Grid.Columns.Add(c);
                    }
                }
                else Grid.AutoGenerateColumns = true;
                if (_dataSource != null)
                {
                    Grid.DataMember = _dataMember;
                    Grid.DataSource = _dataSource;
                }
            }
            catch (Exception) { }
            finally { Syncing = false; }
            view?.AfterBind();
        }

        private void ApplyOptions(ColumnView view)
        {
            GridView gv = view as GridView;
            if (gv == null) return;
            // Column headers stay visible for a banded view even with ShowColumnHeaders off,
            // because in this stub the band captions are carried inside the column header text.
            Grid.ColumnHeadersVisible = gv.OptionsView.ShowColumnHeaders || gv is BandedGridView;
            Grid.RowHeadersVisible = gv.OptionsView.ShowIndicator;
            Grid.MultiSelect = gv.OptionsSelection.MultiSelect;
            Grid.AutoSizeColumnsMode = gv.OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            Grid.AllowUserToResizeColumns = gv.OptionsCustomization.AllowColumnResizing;
            Grid.AllowUserToOrderColumns = gv.OptionsCustomization.AllowColumnMoving;
            Grid.CellBorderStyle = gv.OptionsView.ShowHorzLines || gv.OptionsView.ShowVertLines ? DataGridViewCellBorderStyle.Single : DataGridViewCellBorderStyle.None;
            AppearanceObject row = gv.Appearance.Row;
            if (row.TextOptions.HAlignment == HorzAlignment.Center) Grid.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            else if (row.TextOptions.HAlignment == HorzAlignment.Far) Grid.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            if (!row.BackColor.IsEmpty) Grid.DefaultCellStyle.BackColor = row.BackColor;
            if (!row.ForeColor.IsEmpty) Grid.DefaultCellStyle.ForeColor = row.ForeColor;
            if (gv.OptionsView.EnableAppearanceOddRow && !gv.Appearance.OddRow.BackColor.IsEmpty) Grid.AlternatingRowsDefaultCellStyle.BackColor = gv.Appearance.OddRow.BackColor;
            if (gv.IndicatorWidth > 0) Grid.RowHeadersWidth = gv.IndicatorWidth;
        }

        private void WireGrid()
        {
            Grid.CurrentCellChanged += (s, e) =>
            {
                if (Syncing || !(_mainView is ColumnView v) || !Grid.ContainsFocus) return;
                if (Grid.CurrentCell != null) v.FocusFromGrid(Grid.CurrentCell.RowIndex, Grid.CurrentCell.OwningColumn?.Tag as GridColumn);
            };
            Grid.DataBindingComplete += (s, e) =>
            {
                if (_mainView is ColumnView v && Grid.IsHandleCreated) Grid.BeginInvoke((Action)(() => SyncFocus(v.FocusedRowHandle)));
            };
            Grid.SelectionChanged += (s, e) =>
            {
                if (Syncing || !(_mainView is ColumnView v) || !Grid.ContainsFocus) return;
                v.SelectionFromGrid(Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index));
            };
            Grid.MouseDoubleClick += (s, e) => (_mainView as ColumnView)?.RaiseMouse("DoubleClick", e);
            Grid.MouseClick += (s, e) => (_mainView as ColumnView)?.RaiseMouse("Click", e);
            Grid.MouseDown += (s, e) => (_mainView as ColumnView)?.RaiseMouse("MouseDown", e);
            Grid.MouseUp += (s, e) => (_mainView as ColumnView)?.RaiseMouse("MouseUp", e);
            Grid.MouseMove += (s, e) => (_mainView as ColumnView)?.RaiseMouse("MouseMove", e);
            Grid.KeyDown += (s, e) => (_mainView as ColumnView)?.RaiseKeyDown(e);
            Grid.Scroll += (s, e) => { if (e.ScrollOrientation == ScrollOrientation.VerticalScroll) (_mainView as ColumnView)?.RaiseTopRowChanged(); };
            Grid.CellMouseClick += (s, e) =>
            {
                if (e.RowIndex < 0 || !(_mainView is GridView gv)) return;
                GridColumn col = e.ColumnIndex >= 0 ? Grid.Columns[e.ColumnIndex].Tag as GridColumn : null;
                gv.RaiseRowClick(e.RowIndex, col, e);
            };
            Grid.CellBeginEdit += (s, e) =>
            {
                if (!(_mainView is ColumnView v)) return;
                GridColumn col = Grid.Columns[e.ColumnIndex].Tag as GridColumn;
                e.Cancel = !v.CanEdit(col);
            };
            Grid.CellValueChanged += (s, e) =>
            {
                if (Syncing || e.RowIndex < 0 || e.ColumnIndex < 0 || !(_mainView is ColumnView v)) return;
                GridColumn col = Grid.Columns[e.ColumnIndex].Tag as GridColumn;
                v.RaiseCellValueChanged(e.RowIndex, col, Grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            };
            Grid.CellFormatting += (s, e) =>
            {
                if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(_mainView is GridView gv)) return;
                gv.FormatCell(e.RowIndex, Grid.Columns[e.ColumnIndex].Tag as GridColumn, e);
            };
            Grid.CellPainting += (s, e) =>
            {
                if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(_mainView is GridView gv)) return;
                gv.PaintCell(Grid.Columns[e.ColumnIndex].Tag as GridColumn, e);
            };
            Grid.RowPostPaint += (s, e) => (_mainView as GridView)?.PaintIndicator(Grid, e);
        }

        internal void SyncFocus(int rowHandle)
        {
            if (Syncing || rowHandle < 0 || rowHandle >= Grid.Rows.Count) return;
            Syncing = true;
            try
            {
                DataGridViewCell cell = Grid.Rows[rowHandle].Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
                if (cell != null) Grid.CurrentCell = cell;
            }
            catch (Exception) { }
            finally { Syncing = false; }
        }
    }
}
