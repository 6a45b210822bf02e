/*
 * Shows the rows of an ArcGIS ITable in a DevExpress grid and ties the grid to a map control.
 * BoundData counts the rows, builds a DataTable with one string column per field, loads the first
 * 1000 rows into it and binds its view to the grid. The navigator's Last and Next buttons load
 * further rows into that same bound table. Focusing or double-clicking a row finds the feature
 * with that row's object ID, selects it on its layer and zooms the map to it. SetMapControl and
 * SourceTable must be set before BoundData, and curdr carries the chosen row from the grid events
 * to the zoom code.
 */
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI
{
    using System;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.Utils;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;
    using DevExpress.XtraGrid.Views.Grid;
    using System.Drawing;
    using System.ComponentModel;
    using ESRI.ArcGIS.Controls;

    /// <summary>
    /// 显示ITable的控件
    /// <para>功能：可以分页显示无要素几何的属性表</para>
    /// <para>提供两种方法创建表：1。根据ITable来创建 2.为数据绑定给定的表</para>
    /// <para>当给定第一行记录的起始行号和终止行号则会自动计算记录数</para>
    /// </summary>
    public class UCPreviewTable : XtraUserControl
    {
        #region 成员变量
        private IContainer components;

        /// <summary>
        /// 以DataTable为基础来绑定数据源
        /// </summary>
        private DataTable CurrentDataTable;//当前数据表，用来显示数据的
        /// <summary>
        /// 创建一个和显示数据表结构一样的空表
        /// </summary>
        private DataTable EmptyDataTable;//空的数据表，用来在绑定数据时创建新的内存表

        /// <summary>
        /// 前行号
        /// </summary>
        private int CurrentRowNum = 0;

        /// <summary>
        /// 表中总共的行数
        /// </summary>
        private int TableRowCount;

        /// <summary>
        /// 查询条件
        /// </summary>
        private IQueryFilter pFilter;

        /// <summary>
        /// 当前ITable
        /// </summary>
        private ITable pCurTable=null;

        /// <summary>
        /// Map control given by SetMapControl and used for selection, graphics clearing and
        /// zooming; if it was never set, the row events throw and the exception is only logged.
        /// </summary>
        private AxMapControl mainmap;
        /// <summary>
        /// 当前数据表，用来数据绑定时创建新的结构相同的显示数据表的
        /// </summary>
        private DataTable pCurDataTable = null;
        #endregion

        #region 设计器代码
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
                Unloadme();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private DevExpress.XtraGrid.Views.Grid.GridView TableMainView;
        private DevExpress.XtraGrid.GridControl gridCtrlTable;
        private DevExpress.XtraEditors.PanelControl panDataOp;
        private DevExpress.XtraEditors.ControlNavigator ctrlNavigator;
        private DevExpress.XtraEditors.PanelControl panGridControl;
        private DevExpress.XtraEditors.LabelControl lblTimeUse;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.TableMainView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridCtrlTable = new DevExpress.XtraGrid.GridControl();
            this.panDataOp = new DevExpress.XtraEditors.PanelControl();
            this.lblTimeUse = new DevExpress.XtraEditors.LabelControl();
            this.ctrlNavigator = new DevExpress.XtraEditors.ControlNavigator();
            this.panGridControl = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.TableMainView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridCtrlTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panDataOp)).BeginInit();
            this.panDataOp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panGridControl)).BeginInit();
            this.panGridControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // TableMainView
            // 
            this.TableMainView.GridControl = this.gridCtrlTable;
            this.TableMainView.Name = "TableMainView";
            this.TableMainView.OptionsBehavior.Editable = false;
            this.TableMainView.OptionsBehavior.ReadOnly = true;
            this.TableMainView.FocusedRowChanged += TableMainView_FocusedRowChanged;
            this.TableMainView.TopRowChanged += new EventHandler(this.TableMainView_TopRowChanged);
            this.TableMainView.DoubleClick += TableMainView_DoubleClick;
            this.TableMainView.MouseDown += TableMainView_MouseDown;
            // 
            // gridCtrlTable
            // 
            this.gridCtrlTable.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.gridCtrlTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridCtrlTable.Location = new System.Drawing.Point(2, 2);
            this.gridCtrlTable.MainView = this.TableMainView;
            this.gridCtrlTable.Name = "gridCtrlTable";
            this.gridCtrlTable.Size = new System.Drawing.Size(547, 472);
            this.gridCtrlTable.TabIndex = 0;
            this.gridCtrlTable.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.TableMainView});
            // 
            // panDataOp
            // 
            this.panDataOp.AutoSize = true;
            this.panDataOp.Controls.Add(this.lblTimeUse);
            this.panDataOp.Controls.Add(this.ctrlNavigator);
            this.panDataOp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panDataOp.Location = new System.Drawing.Point(0, 0);
            this.panDataOp.Name = "panDataOp";
            this.panDataOp.Size = new System.Drawing.Size(551, 476);
            this.panDataOp.TabIndex = 2;
            // 
            // lblTimeUse
            // 
            this.lblTimeUse.Location = new System.Drawing.Point(338, 10);
            this.lblTimeUse.Name = "lblTimeUse";
            this.lblTimeUse.Size = new System.Drawing.Size(24, 14);
            this.lblTimeUse.TabIndex = 4;
            this.lblTimeUse.Text = "耗时";
            this.lblTimeUse.Visible = false;
            // 
            // ctrlNavigator
            // 
            this.ctrlNavigator.Location = new System.Drawing.Point(2, 6);
            this.ctrlNavigator.Name = "ctrlNavigator";
            this.ctrlNavigator.NavigatableControl = this.gridCtrlTable;
            this.ctrlNavigator.ShowToolTips = true;
            this.ctrlNavigator.Size = new System.Drawing.Size(290, 20);
            this.ctrlNavigator.TabIndex = 3;
            this.ctrlNavigator.Text = "controlNavigator1";
            this.ctrlNavigator.TextLocation = DevExpress.XtraEditors.NavigatorButtonsTextLocation.End;
            this.ctrlNavigator.ButtonClick += new DevExpress.XtraEditors.NavigatorButtonClickEventHandler(this.ctrlNavigator_ButtonClick);
            // 
            // panGridControl
            // 
            this.panGridControl.Controls.Add(this.gridCtrlTable);
            this.panGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panGridControl.Location = new System.Drawing.Point(0, 0);
            this.panGridControl.Name = "panGridControl";
            this.panGridControl.Size = new System.Drawing.Size(551, 476);
            this.panGridControl.TabIndex = 3;
            // 
            // UCPreviewTable
            // 
            this.Controls.Add(this.panGridControl);
            this.Controls.Add(this.panDataOp);
            this.Name = "UCPreviewTable";
            this.Size = new System.Drawing.Size(551, 476);
            ((System.ComponentModel.ISupportInitialize)(this.TableMainView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridCtrlTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panDataOp)).EndInit();
            this.panDataOp.ResumeLayout(false);
            this.panDataOp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panGridControl)).EndInit();
            this.panGridControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion

        #region 1.构造，析构，初始化

        public UCPreviewTable()
        {
            InitializeComponent();
            Valralia.ADF.MIS.Utility.DevExpressEx.DevControlUtil.InitGridControl(ref this.TableMainView);
            // Turns editing on over the designer setting; Init turns it off again, so the final
            // state depends on whether Init is called.
            this.TableMainView.OptionsBehavior.Editable = true;
        }

        /// <summary>
        /// Must be called before any row is focused or double-clicked, since both grid events use
        /// the map straight away.
        /// </summary>
        public void SetMapControl(AxMapControl MainMap)
        {
            mainmap = MainMap;
        }

        /// <summary>
        /// 绑定的ITable数据源
        /// </summary>
        public ITable SourceTable
        {
            // The second assignment is the one that counts; BoundData reads this field to decide
            // whether there is anything to load.
            set
            {
                pCurTable = null;
                pCurTable = value;
            }
            get
            {
                return pCurTable;
            }
        }
        /// <summary>
        /// 绑定的DataTable数据源
        /// </summary>
        public DataTable SourceDataTable
        {
            set
            {
                pCurDataTable = value;
            }
            get
            {
                return pCurDataTable;
            }
        }
        /// <summary>
        /// Detaches the grid and clears its columns before a new bind, so columns from an earlier
        /// table do not stay in the grid. The loaded table is emptied and disposed, but the field
        /// still refers to it until BoundData assigns a new one.
        /// </summary>
        public void ClearData()
        {
            gridCtrlTable.DataSource = null;
            this.gridCtrlTable.Refresh();
            this.TableMainView.RefreshData();
            this.TableMainView.Columns.Clear();
            this.lblTimeUse.Visible = false;
            if (this.EmptyDataTable != null)
            {
                this.EmptyDataTable.Clear();
            }
            if (this.CurrentDataTable != null)
            {
                this.CurrentDataTable.Rows.Clear();
                this.CurrentDataTable.Dispose();
            }
        }
        /// <summary>
        /// Sets Chinese hints on the navigator buttons and hides the remove, edit, end-edit,
        /// cancel-edit and append buttons, so the navigator can only move through records.
        /// </summary>
        public void Init()
        {
            this.TableMainView.OptionsView.ColumnAutoWidth = false;
            this.TableMainView.GroupPanelText = "将列拖动到此处进行分组";
            this.TableMainView.OptionsBehavior.AllowIncrementalSearch = true;
            this.TableMainView.OptionsBehavior.Editable = false;
            this.ctrlNavigator.ShowToolTips = true;
            this.ctrlNavigator.Buttons.NextPage.Hint = "下一页";
            this.ctrlNavigator.Buttons.Next.Hint = "下一条记录";
            this.ctrlNavigator.Buttons.Prev.Hint = "前一条记录";
            this.ctrlNavigator.Buttons.PrevPage.Hint = "前一页";
            this.ctrlNavigator.Buttons.First.Hint = "第一条记录";
            this.ctrlNavigator.Buttons.Last.Hint = "最后一条记录";
            this.ctrlNavigator.Buttons.Remove.Hint = "删除当前记录";
            this.ctrlNavigator.Buttons.CancelEdit.Hint = "取消编辑";
            this.ctrlNavigator.Buttons.Edit.Hint = "编辑当前记录";
            this.ctrlNavigator.Buttons.EndEdit.Hint = "停止编辑";
            this.ctrlNavigator.Buttons.Append.Hint = "添加记录";
            this.ctrlNavigator.Buttons.Remove.Visible = false;
            this.ctrlNavigator.Buttons.CancelEdit.Visible = false;
            this.ctrlNavigator.Buttons.Edit.Visible = false;
            this.ctrlNavigator.Buttons.EndEdit.Visible = false;
            this.ctrlNavigator.Buttons.Append.Visible = false;
        }

        #endregion
        #region 2.绑定数据

        /// <summary>
        /// Loading order matters: count rows, build the column schema, keep a schema-only copy,
        /// then fetch rows 1 to 1000 and bind. Exceptions at each step are shown in a message box
        /// rather than thrown.
        /// </summary>
        public void BoundData()
        {
            try
            {
                ClearData();
                // Before the count is known the navigator shows a total of zero, and it stays that
                // way if no source table is set.
                this.ctrlNavigator.TextStringFormat = 0 + "条记录中的第{0}条";
                if (this.pCurTable == null)
                {
                    return;
                }
                this.pFilter = new QueryFilterClass();
                // An empty where clause makes RowCount count every row in the table.
                this.pFilter.WhereClause = "";
                try
                {
                    // If counting fails, TableRowCount keeps whatever value it had before, and
                    // that value feeds the navigator text and the paging checks.
                    this.TableRowCount = pCurTable.RowCount(this.pFilter);//总记录数
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
                // For example, with 2500 rows the navigator text becomes "2500条记录中的第{0}条", and the
                // navigator fills in the current position.
                this.ctrlNavigator.TextStringFormat = this.TableRowCount + "条记录中的第{0}条";
                if (pCurTable != null)
                {
                    DataTable pTempTable=new DataTable();
                    pTempTable = CreatEmptyTable(pCurTable);
                    if (pTempTable == null)
                    {                        
                        // A schema that could not be built leaves nothing to page through, so the
                        // count is zeroed and the later navigator checks fetch nothing.
                        TableRowCount = 0;
                        return;
                    }
                    // Schema-only copy used by the navigator handler as a template for each chunk
                    // of rows, so the chunk has the same columns when it is merged.
                    this.EmptyDataTable = pTempTable.Clone();
                    this.CurrentDataTable = pTempTable;
                    this.CurrentRowNum = 1000;
                    // StartRow is 1-based, so this fetches rows 1 to 1000, or fewer if the table
                    // is shorter.
                    GetDataFormITable(pCurTable, ref CurrentDataTable, 1, CurrentRowNum);//显示前1000行
                    try
                    {
                        // The grid is bound to this table's DefaultView, and MergeTwoTable adds
                        // rows to this same table, so later chunks appear in the grid without
                        // rebinding.
                        this.gridCtrlTable.DataSource = CurrentDataTable.DefaultView;
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                    pTempTable = null;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        #endregion

        #region 成员函数
        /// <summary>
        /// Drops the ITable reference and detaches the grid; Dispose calls it only when components
        /// is not null.
        /// </summary>
        private void Unloadme()
        {
            pCurTable = null;
            this.gridCtrlTable.DataSource = null;
        }

        #endregion

        #region 分页按钮及其使用函数
        /// <summary>
        /// Fetches more rows only while fewer rows are loaded than the counted total. The elapsed
        /// milliseconds from TickCount are shown in the timing label after every click, even one
        /// that fetched nothing.
        /// </summary>
        private void ctrlNavigator_ButtonClick(object sender, NavigatorButtonClickEventArgs e)
        {
            long lngStart = System.Environment.TickCount;
            int t = 0;
            // t is the number of rows already loaded into the grid, counted in the loaded table
            // and not in the view, which a filter or grouping shortens; none before a table is
            // bound. Nothing is fetched once it reaches the total count.
            t = this.CurrentDataTable == null ? 0 : this.CurrentDataTable.Rows.Count;
            this.CurrentRowNum = t;
            if (t < TableRowCount)
            {
                DataTable tempDatatable = new DataTable();
                // NextPage fetches nothing here, so it only moves within rows that are already
                // loaded.
                if (e.Button == this.ctrlNavigator.Buttons.NextPage)
                {
                }
                else if (e.Button == this.ctrlNavigator.Buttons.Last)
                {
                    // Last, NextPage and Next are disabled while the rest of the table loads and
                    // enabled again afterwards. GetDataFormITable pumps UI messages, so the user
                    // could otherwise click them again during the load.
                    e.Button.Enabled = false;
                    this.ctrlNavigator.Buttons.NextPage.Enabled = false;
                    this.ctrlNavigator.Buttons.Next.Enabled = false;
                    tempDatatable = this.EmptyDataTable.Clone();
                    this.CurrentRowNum = TableRowCount;
                    // Large tables are loaded in chunks of 10000 rows. For example, with 600000
                    // rows and 1000 loaded, count is 61: the first 59 passes bring t to 591000,
                    // the 60th loads the last 9000 rows and the 61st finds none. Each pass reopens
                    // a cursor from the first row and steps past the t rows already loaded.
                    if (TableRowCount > 500000)
                    {
                        int count = TableRowCount / 10000;
                        count = count + 1;
                        for (int i = 1; i <= count; i++)
                        {
                            GetDataFormITable(pCurTable, ref tempDatatable, t + 1, 10000);
                            this.CurrentDataTable = MergeTwoTable(CurrentDataTable, tempDatatable);
                            t = this.CurrentDataTable.Rows.Count;
                            tempDatatable.Rows.Clear();
                        }
                    }
                    else
                    {
                        // Asks for TableRowCount rows starting after the loaded ones; the cursor
                        // ends first, so this loads everything that remains.
                        GetDataFormITable(pCurTable, ref tempDatatable, t + 1, TableRowCount);
                        this.CurrentDataTable = MergeTwoTable(CurrentDataTable, tempDatatable);
                        t = this.CurrentDataTable.Rows.Count;
                        tempDatatable.Rows.Clear();
                    }
                    e.Button.Enabled = true;
                    this.ctrlNavigator.Buttons.NextPage.Enabled = true;
                    this.ctrlNavigator.Buttons.Next.Enabled = true;
                    tempDatatable = null;

                }
                else
                {
                    if (e.Button == this.ctrlNavigator.Buttons.Next)
                    {

                        // FocusedRowHandle is zero-based, so with 1000 rows loaded this holds when
                        // handle 998, the second-last loaded row, is focused; rows 1001 to 1010
                        // are then fetched. The handle counts rows in the view, so with grouping
                        // or filtering it may not match the loaded table.
                        if (t == this.TableMainView.FocusedRowHandle + 2)
                        {


                            tempDatatable = this.EmptyDataTable.Clone();
                            GetDataFormITable(pCurTable, ref tempDatatable, t + 1, 10);
                            this.CurrentDataTable = MergeTwoTable(CurrentDataTable, tempDatatable);
                            t = this.CurrentDataTable.Rows.Count;
                            tempDatatable.Rows.Clear();
                            tempDatatable = null;

                        }
                    }
                }
                // Records how many rows are now loaded.
                this.CurrentRowNum = this.CurrentDataTable.Rows.Count;

            }
            long lngEnd = System.Environment.TickCount;
            this.lblTimeUse.Visible = true;
            this.lblTimeUse.Text = "耗时：" + Convert.ToString(lngEnd - lngStart) + "毫秒";
        }

        #endregion
        #region 获取属性信息的函数

        /// <summary>
        /// Builds one column per field, in field order, because GetDataFormITable writes each value
        /// by field index. Columns added by name alone are string columns. A duplicate name gets
        /// the field index appended: if field 5 is named NAME and NAME already exists, the column
        /// becomes NAME5. On an exception a message is shown and null is returned.
        /// </summary>
        private DataTable CreatEmptyTable(ITable pTable)
        {
            try
            {

                DataTable pDataTable = new DataTable();
                IFields pFs = pTable.Fields;
                IField pF = null;
                for (int i = 0; i < pTable.Fields.FieldCount; i++)
                {
                    pF = pTable.Fields.get_Field(i);
                    string pStr=pF.Name ;
                    foreach (DataColumn dc in pDataTable.Columns)
                    {
                        if (dc.ColumnName == pStr)
                        {
                            pStr += Convert.ToString(i);
                        }
                    }
                    pDataTable.Columns.Add(pStr);
                }
                return pDataTable;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }
        /// <summary>
        /// Creates an in-memory record set with the source table's fields through IRecordSetInit
        /// and returns the ITable behind it. On an exception a message is shown and null is
        /// returned.
        /// </summary>
        private ITable CreatEmptyTb(ITable pTable)
        {
            try
            {
                ITable pTab = null;
                IRecordSetInit pRI = new RecordSetClass();
                IFields pfs=pTable.Fields;
                pRI.CreateTable(pTable.Fields );
                pRI.Insert();
                IRecordSet pR = (IRecordSet)pRI;
                pTab = pR.Table;
                pR = null;
                pRI = null;
                for (int i = 0; i < pTab.Fields.FieldCount; i++)
                {
                    IField pA=pTab.Fields.get_Field(i);
                    string name = pA.AliasName;
                }
                return pTab;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
            
        }
        /// <summary>
        /// 将ITable的数据转化到DataTable中，如果是要素类可以获取非几何值
        /// </summary>
        /// <param name="pTable">ITable</param>
        /// <param name="pOutDataTable">转入到的内存表</param>
        /// <param name="StartRow">起始行，由1开始</param>
        /// <param name="RowCount">转换表长度</param>
        public void GetDataFormITable(ITable pTable, ref DataTable pOutDataTable, int StartRow,int RowCount)
        {
            // Opens a new cursor on every call, so rows before StartRow are read and skipped each
            // time. With StartRow 1001, 1000 rows are stepped over first. The output table must
            // have one column per field, in field order, such as the table from CreatEmptyTable.
            int sTotal = 0;
            try
            {
                ICursor pInsCursor = null;
                // A null filter with a non-recycling cursor returns every row, and each row object
                // can be kept while the next one is read.
                pInsCursor = pTable.Search(null, false);
                IRow pInRow = pInsCursor.NextRow();
                int n = 1;
                while (n < StartRow)  //小于记录输出起点的累加不会显示在DataTable中
                {
                    pInRow = pInsCursor.NextRow();
                    n++;
                    // Pumps pending UI messages while rows are skipped or copied, which keeps the
                    // window responsive but lets other grid and navigator events run during a
                    // load.
                    Application.DoEvents();
                }
                int i = 0; //向datatable中插入记录
                IFields pInF = pTable.Fields;
                int pInFC = pTable.Fields.FieldCount;
                DataRow pNewRow = null;
                // Stops at the end of the cursor or after RowCount rows, whichever comes first, so
                // asking for more rows than remain is harmless.
                while (pInRow != null && i < RowCount)
                {
                    pNewRow = pOutDataTable.NewRow();
                    IField pField = null;
                    for (int j = 0; j < pInFC; j++)
                    {
                        pField = pInRow.Fields.get_Field(j);
                        if (pField.Type == esriFieldType.esriFieldTypeGeometry)
                        {                          
                            // A geometry value is not copied. Instead the geometry type's enum
                            // name, minus its 12-character "esriGeometry" prefix, is stored:
                            // esriGeometryPolygon becomes "Polygon".
                            pNewRow[j] = pField.GeometryDef.GeometryType.ToString().Substring(12);
                        }
                        else
                        {
                            pNewRow[j] = pInRow.get_Value(j);
                        }
                    }

                    pOutDataTable.Rows.Add(pNewRow);
                    i++;
                    pNewRow = null;
                    Application.DoEvents();
                    pInRow = pInsCursor.NextRow();
                }
                // Releases the cursor and the last row read, which is null when the cursor ran to
                // its end.
                ComReleaser.ReleaseCOMObject(pInsCursor);
                ComReleaser.ReleaseCOMObject(pInRow);
            }
            catch (Exception a)
            {
                MessageBox.Show(Convert.ToString(sTotal) + a.Message);
            }
            // Clears the shared query filter field after every load, including loads started from
            // the navigator.
            pFilter = null;
        }

        /// <summary>
        /// 将表2的内容合并到表1中
        /// </summary>
        /// <param name="pTable1"></param>
        /// <param name="pTable2"></param>
        /// <returns></returns>
        private DataTable MergeTwoTable(DataTable pTable1, DataTable pTable2)
        {
            if (!(pTable1 == null) & !(pTable2 == null))
            {
                if (pTable1.Rows.Count < 1500000)
                {
                    pTable1.Merge(pTable2, false);
                }
                else
                {
                    foreach (DataRow pDataRow in pTable2.Rows)
                    {
                        DataRow pNewDataRow = pTable1.NewRow();
                        pNewDataRow.ItemArray = pDataRow.ItemArray;
                        pTable1.Rows.Add(pNewDataRow);
                    }
                }
            }
            return pTable1;
        }

        #endregion
        #region 表控件事件响应

        private void TableMainView_TopRowChanged(object sender, EventArgs e)
        {
        }

        private void TableMainView_MouseDown(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Row behind the last focused or double-clicked grid row; ZoomToSelectFeature reads its
        /// object ID column.
        /// </summary>
        DataRow curdr;
        /// <summary>
        /// 表控件双击事件
        /// <para>定位到要素或是记录的几何范围</para>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableMainView_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                //判断是否是双击，如果是双击则定位到要素
                MouseEventArgs m = (MouseEventArgs)e;
                // The event arguments are cast to MouseEventArgs to get the click point; if the
                // cast fails, the exception is caught below and only logged.
                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo info = TableMainView.CalcHitInfo(new Point(m.X, m.Y));
                if ((info.HitTest == GridHitTest.RowCell) || (info.HitTest == GridHitTest.RowIndicator))
                {
                    // Group rows have negative handles and no data row, so the focused row is used
                    // instead. If that is negative too, curdr keeps the row from the previous
                    // event.
                    if (info.RowHandle >= 0)
                    {
                        curdr = TableMainView.GetDataRow(info.RowHandle);
                    }
                    else
                    {
                        if (TableMainView.FocusedRowHandle >= 0)
                        {
                            curdr = TableMainView.GetDataRow(TableMainView.FocusedRowHandle);
                        }
                    }
                    if (curdr == null)
                    {
                        return;
                    }
                    // Clears the map's selection and all graphic elements before zooming, so only
                    // the new feature stays highlighted.
                    mainmap.Map.ClearSelection();
                    IGraphicsContainer pGraphicsContainer = (IGraphicsContainer)this.mainmap.ActiveView;
                    pGraphicsContainer.DeleteAllElements();
                    mainmap.ActiveView.Refresh();
                    ZoomToSelectFeature();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);                
            }
        }
        /// <summary>
        /// Works only when SourceTable is a feature class; a plain table makes the cast throw, and
        /// the calling event logs the exception. The object ID is read from the grid column named
        /// after the OID field, for example giving the where clause "OBJECTID = 42". The first
        /// matching feature is selected on the map layer that shows its class, and the map zooms to
        /// it. Nothing happens if no feature or layer is found.
        /// </summary>
        private void ZoomToSelectFeature()
        {
            IFeatureClass featCls = (IFeatureClass)this.SourceTable;
            int OID = int.Parse(curdr[featCls.OIDFieldName].ToString());
            IQueryFilter pFilter = new SpatialFilterClass();
            pFilter.WhereClause = featCls.OIDFieldName + " = " + OID;
            IFeatureCursor Featcur = featCls.Search(pFilter, false);
            IFeature feat = Featcur.NextFeature();
            IMap pMap = mainmap.Map;
            ILayer pLayer = null;
            if (feat != null)
            {
                pLayer = GetLayerByFeature(ref pMap, ref feat);
                if (pLayer != null)
                {
                    mainmap.Map.SelectFeature(pLayer, feat);
                    LocateFeat(mainmap.ActiveView, feat);
                    mainmap.ActiveView.Refresh();
                }
            }
        }

        #region 地图定位要素

        /// <summary>
        /// Sets the map extent to the padded feature envelope and redraws.
        /// </summary>
        private void LocateFeat(IActiveView activeView, IFeature feature)
        {
            IEnvelope newExtent = GetEnvelope(feature);
            activeView.Extent = newExtent;
            activeView.Refresh();
        }



        private IEnvelope GetEnvelope(IFeature feat)
        {
            IEnvelope pEnv = feat.Extent;
            return this.GetExpandEnvelope(pEnv);
        }

        /// <summary>
        /// Moves each corner outward by distance, which widens the envelope by distance on every
        /// side. A 10 × 0 line with distance 10 becomes a 30 × 20 box.
        /// </summary>
        private void ExtentEnvelope(IEnvelope envelope, double distance)
        {
            IPoint leftLower = null;

            leftLower = envelope.UpperLeft;
            leftLower.X = leftLower.X - distance;
            leftLower.Y = leftLower.Y + distance;
            envelope.UpperLeft = leftLower;

            leftLower = envelope.UpperRight;
            leftLower.X = leftLower.X + distance;
            leftLower.Y = leftLower.Y + distance;
            envelope.UpperRight = leftLower;

            leftLower = envelope.LowerLeft;
            leftLower.X = leftLower.X - distance;
            leftLower.Y = leftLower.Y - distance;
            envelope.LowerLeft = leftLower;

            leftLower = envelope.LowerRight;
            leftLower.X = leftLower.X + distance;
            leftLower.Y = leftLower.Y - distance;
            envelope.LowerRight = leftLower;
        }

        private IEnvelope GetExpandEnvelope(IEnvelope pEnv)
        {
            //边界外扩
            if (pEnv.Height == 0 && pEnv.Width == 0)
            {
                ExtentEnvelope(pEnv, 500); 
                return pEnv;
            }
            if (pEnv.Height == 0)
            {
                ExtentEnvelope(pEnv, pEnv.Width); 
                return pEnv;
            }
            if (pEnv.Width == 0)
            {
                ExtentEnvelope(pEnv, pEnv.Height); 
                return pEnv;
            }
            pEnv.Expand(1.2, 1.2, true);
            return pEnv;
        }

        /// <summary>
        /// Finds the first layer whose feature class is the same object as the feature's class.
        /// Top-level feature layers and the direct children of top-level group layers are checked,
        /// but nothing deeper. Returns null when no layer matches.
        /// </summary>
        private ILayer GetLayerByFeature(ref IMap pMap, ref IFeature pFeature)
        {
            IFeatureClass pFeatCls = pFeature.Class as IFeatureClass;
            ILayer pLayer = null;
            IFeatureLayer pFeatLayer = null;
            for (int j = 0; j < pMap.LayerCount; j++)
            {
                pLayer = pMap.get_Layer(j);
                pFeatLayer = pLayer as IFeatureLayer;
                if (pFeatLayer != null) //同一个要素类判断
                {
                    if (pFeatLayer.FeatureClass != pFeatCls) continue;
                    return pLayer;
                }
                else if (pLayer is IGroupLayer)
                {
                    ICompositeLayer pComLayer = (ICompositeLayer)pLayer;
                    ILayer pSubLayer = null;
                    for (int i = 0; i < pComLayer.Count; ++i)
                    {
                        pSubLayer = pComLayer.get_Layer(i);
                        if (pSubLayer is IFeatureLayer && ((IFeatureLayer)pSubLayer).FeatureClass == pFeatCls)
                        {
                            return pSubLayer;
                        }
                    }
                }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Does the same clearing and zooming as a double-click, but for every focus change,
        /// including moves made with the navigator buttons. GetDataRow returns null for group rows,
        /// and those are skipped.
        /// </summary>
        private void TableMainView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            //定位到要素
            try
            {
                curdr = TableMainView.GetDataRow(TableMainView.FocusedRowHandle);
                if (curdr == null)
                {
                    return;
                }
                mainmap.Map.ClearSelection();
                IGraphicsContainer pGraphicsContainer = (IGraphicsContainer)this.mainmap.ActiveView;
                pGraphicsContainer.DeleteAllElements();
                mainmap.ActiveView.Refresh();
                ZoomToSelectFeature();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        #endregion

    }
}
