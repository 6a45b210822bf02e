/*
 * Wires the ribbon buttons of the quality-check main window to handlers, and builds and connects
 * the map preview, error list, check-result and batch-run controls that those handlers drive. The
 * host calls the Init*, View_* and similar methods once per button, passing the BarButtonItem;
 * each attaches an ItemClick handler that opens a dialog, sets a map tool or draws graphics on the
 * map. Most handlers share _ucMapPreViewControl and _mapControl, which InitMapPreviewControl
 * creates, and the task state in _currentTask, _currentTaskContainer, _operationType and
 * _isInCheck. InitMapPreviewControl must run before InitTaskUI, because InitErrorList reads
 * _mapControl.Map, and the buttons stored by InitAutoCheck, InitArctiCheck and InitLogView must
 * exist before SetEnableButtonByTaskCheckState runs. Switching tasks goes through ChangeTask,
 * which opens the task, points the error database at the task's error.mdb, updates the global
 * runtime and raises OnCurrentTaskChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Data;

using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;

using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.GlobeCore;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;

using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.MIS.Core;
using Valralia.ADF.MIS.Core.Public.interfaces;
using Valralia.ADF.MIS.Core.Public.util;
using Valralia.ADF.MIS.Business;
using Valralia.ADF.MIS.FrameWork;
using Valralia.ADF.MIS.DataSetModel.DataModel;
using Valralia.ADF.MIS.DB;
using Valralia.ADF.MIS.DB.Public.Interface;

using Valralia.ADF.GIS;
using Valralia.ADF.GIS.AeTools;
using Valralia.ADF.GIS.AeControls;
using Valralia.ADF.GIS.Catalog;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.CheckerRules;
using Valralia.ADF.GIS.OpenDataDialog;
using Valralia.ADF.GIS.AeTools;
using Valralia.ADF.GIS.CheckerUI.Runtime;
using Valralia.ADF.GIS.GeoQuery;
using Valralia.ADF.GIS.CheckerUI.SchemeView;
using Valralia.ADF.GIS.CheckerUI.Runtime.ErrorExport;
using Valralia.ADF.GIS.CheckerUI.Runtime.Evaluate.UI;
using Valralia.ADF.GIS.CheckerUI.Runtime.ResultView;
using Valralia.ADF.GIS.CheckerUI.Private.TaskMgr;
using Valralia.ADF.GIS.CheckerUI.RunTime;
using Valralia.ADF.GIS.CheckerUI.Runtime.AreaCount;
using Valralia.ADF.GIS.Symbol.UI;

using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// MainFormGenerator类
    /// 用于初始化主窗体（ribbonform）的布局和菜单项的事件绑定
    /// </summary>
    internal class MainFormGenerator
    {
        #region 事件声明
        /// <summary>
        /// 声明获取当前主窗体的委托
        /// </summary>
        public delegate Form GetMainFormEventHandler();

        /// <summary>
        /// 当前检查任务发生改变的委托
        /// </summary>
        /// <param name="task"></param>
        public delegate void OnCurrentTaskChangedEventHandler(CheckTask task);

        /// <summary>
        /// GetMainForm calls this to get the owner form for dialogs and for cursor changes. With no
        /// subscriber GetMainForm returns null, so Export2Word and btnExp2Word_ItemClick, which set
        /// the returned form's Cursor, need a subscriber before they run.
        /// </summary>
        public event GetMainFormEventHandler GetMainFormEvent;

        /// <summary>
        /// Raised only by ChangeTask, and only when the task really changes. Choosing the same task
        /// instance with the same Version refreshes the view without raising it.
        /// </summary>
        public event OnCurrentTaskChangedEventHandler OnCurrentTaskChanged;
        #endregion

        #region 声明窗体使用的变量
        /// <summary>
        /// Both help file names are joined to Application.StartupPath by the click handlers, which
        /// show a message and return when the file is not there.
        /// </summary>
        private const string CONST_HELP = "基本农田质检软件操作手册.chm";

        private const string CONST_RULEVIEW = "基本农田质检软件质检细则.chm";

        /// <summary>
        /// Passed to the map preview control's InitDB when InitMapPreviewControl creates that
        /// control. A control built earlier keeps the helper it was given at the time.
        /// </summary>
        IDBHelper _dbHelper;

        /// <summary>
        /// Host panel that receives the map preview and the image-check control. Its FindForm()
        /// result is the owner for the task list, evaluate, settings and identify windows.
        /// </summary>
        PanelControl _pnlMain;
       
        /// <summary>
        /// Handed to the map preview control only when InitMapPreviewControl creates it, so
        /// SetSplashBackMsg must be called before that first creation to take effect.
        /// </summary>
        ISimpleCallBack _callSplashMsg = null;

        /// <summary>
        /// One Identify tool, created on first need and reused by the identify button and by error
        /// double-clicks. Each use sets Owner and DtDic again and calls OnCreate with the main map
        /// before the tool is used.
        /// </summary>
        private Identify identify = null;

        /// <summary>
        /// Passed to AddCheckControlByRule when a manual check item opens. The view button sets it
        /// to true and the execute button sets it to false, so the same check control opens for
        /// viewing results or for running the check.
        /// </summary>
        private bool isViewCheckResult = false;

        UCMapPreviewControl _ucMapPreViewControl;
        /// <summary>
        /// Setting this only replaces the field. It does not subscribe the control's events, add it
        /// to the panel or refresh _mapControl. InitMapPreviewControl builds and wires a new
        /// control only when the field is null or disposed.
        /// </summary>
        public UCMapPreviewControl UCMapPreViewControl
        {
            get 
            { 
                return _ucMapPreViewControl;
            }
            set 
            {
                _ucMapPreViewControl = value; 
            }
        }

        /// <summary>
        /// The setter changes only the local field. Unlike ChangeTask, it leaves
        /// ApplicationUtility.CurrentRuntime.CurrentTask and the error database unchanged.
        /// </summary>
        public CheckTask CurrentTask
        {
            get
            {
                return _currentTask;
            }
            set
            {
                _currentTask = value;
            }
        }

        /// <summary>
        /// Follows the batch-run control: onNotifyClosed copies its IsClosed flag here, and both a
        /// returned check result and the close-auto-check event reset it to false.
        /// </summary>
        public bool IsUcBatchClosed
        {
            get
            {
                return _isUcBatchClosed;
            }
            set
            {
                _isUcBatchClosed = value;
            }
        }

        /// <summary>
        /// The ArcObjects MapControl inside the preview control. Most map actions in this class
        /// (drawing, locating, layer loading, tools) go through it. It stays null until
        /// InitMapPreviewControl creates the preview control.
        /// </summary>
        MapControl _mapControl;

        #region 叠加数据的临时变量
        /// <summary>
        /// OpenFiles fills these two lists from the data dialog's selection, clearing them first,
        /// and MapAddData turns their entries into layers. They are created lazily on the first
        /// OpenFiles call.
        /// </summary>
        private ArrayList m_lstFeatureClass;

        private ArrayList m_lstRasterDataset;

        #endregion        

        #region 几个导航面板
        DockPanel _dockTasks;

        /// <summary>
        /// Received from the second constructor and used to host _ucErrorList. ShowSomeDock,
        /// SetArtiCheckUI and the check item double-click handlers make it visible. SetAutoCheckUI
        /// hides it.
        /// </summary>
        DockPanel _dockPnlErrorList;

        DockPanel _dockPanelErrorResult;

        /// <summary>
        /// Also from the second constructor; InitCheckResult puts _ucCheckResult into it.
        /// </summary>
        DockPanel _dockPnlCheckResult;

        // 自动检查结果
        Valralia.ADF.GIS.CheckerUI.Runtime.Evaluate.UI.UCCheckResult _ucCheckResult;

        // 审核评价
        Valralia.ADF.GIS.CheckerUI.Runtime.Evaluate.UI.UCCheckEvaluate _ucCheckEvaluate;

        /// <summary>
        /// Created once by InitErrorList. Many handlers use it without a null check, so InitTaskUI
        /// must have run before those handlers fire.
        /// </summary>
        UCErrorList _ucErrorList;

        UCErrorResultEx _ucErrorResult;
        
        #endregion

        #region 批量处理容器界面

        DockPanel _dockPanel2;

        UCTaskList _ucTaskList;

        /// <summary>
        /// Replaced by a new instance each time AddTaskContainerToUI runs in auto-check mode.
        /// SendMessage and SetBatchTaskVisible always act on the instance current at the time.
        /// </summary>
        UCBatchExcuteRuntime ucBatchExcuteRuntime;

        #endregion

        CheckTaskContainer _currentTaskContainer;    //当前批量质检的任务容器
        
        /// <summary>
        /// Rows of the DICLAYERFIELD table, queried on the first identify request and kept for
        /// every later Identify tool setup.
        /// </summary>
        DataTable _dtDic;

        CheckTask _currentTask;

        /// <summary>
        /// Read in InitTaskUI. Only the exact, case-sensitive app setting value "true" turns it on;
        /// a missing key or any other value leaves it false.
        /// </summary>
        bool _isMultiProcess = false;   //是否使用多线程批量处理

        bool _isUcBatchClosed = false;

        /// <summary>
        /// Set by the second constructor and by the check buttons. AddTaskContainerToUI builds a
        /// batch-run control only while this is AutoCheck.
        /// </summary>
        enumCheckErrorType _operationType;  //录入的检查对象错误类型

        /// <summary>
        /// Set by ucTaskList_NotityArtiCheck. While it is true, the check buttons skip the
        /// SetArtiCheckUI switch and the Down toggling, and MainMap_OnKeyUp handles the Ctrl-key
        /// tool swap.
        /// </summary>
        bool _isInCheck;       //是否处于检查状态

        /// <summary>
        /// Stored by InitAutoCheck and InitArctiCheck so that handlers can toggle their Down state.
        /// SetEnableButtonByTaskCheckState dereferences both, and _btnLogView too.
        /// </summary>
        BarButtonItem _btnAutoCheck = null;
        BarButtonItem _btnArctiCheck = null;

        BarButtonItem _btnLogView = null;

        /// <summary>
        /// Supplied by the second constructor and used by btnSelectTask_ItemClick as the task list
        /// offered in the task dialog.
        /// </summary>
        List<CheckTask> _alltasks;

        bool _isCanCheck = false;

        /// <summary>
        /// Kept so that _ucMapPreViewControl_DockPanelVisibleChanged can set their Down state when
        /// the preview control reports a change in panel visibility.
        /// </summary>
        BarButtonItem _btnMapSchemaVisible;
        BarButtonItem _btnLegendVisible;
        BarButtonItem _btnEagleVisible;

        #endregion

        #region 构造函数
        

        /// <summary>
        /// 质检主界面构造方法
        /// </summary>
        /// <param name="mainForm">质检主界面</param>
        /// <param name="db">数据库</param>
        public MainFormGenerator(IDBHelper db, Form mainForm, PanelControl mainPanel)
        {  
            // Only the database helper and the host panel are kept here. The dock panels,
            // operation type, task container and task list stay unset, so InitTaskUI,
            // btnSelectTask_ItemClick and the check-running handlers need the second constructor.
            this._dbHelper = db;
            this._pnlMain = mainPanel;
        }

        /// <summary>
        /// 质检执行界面构造方法
        /// </summary>
        /// <param name="mainPanel">质检执行界面</param>
        /// <param name="db">数据库</param>
        public MainFormGenerator(IDBHelper db, PanelControl mainPanel, DockPanel dockPnlErrorList, enumCheckErrorType operationType, CheckTaskContainer checkTaskContainer,
            DockPanel dockPnlCheckResult, List<CheckTask> alltasks)
        {
            // Takes everything the check views need: the error-list and check-result dock panels,
            // the starting operation type, the batch task container and the full task list for the
            // task dialog.
            this._dbHelper = db;
            this._pnlMain = mainPanel;
            this._dockPnlErrorList = dockPnlErrorList;
            this._operationType = operationType;
            _currentTaskContainer = checkTaskContainer;
            this._dockPnlCheckResult = dockPnlCheckResult;
            _alltasks = alltasks;
        }
        #endregion

        #region 初始化通用工具菜单
        /// <summary>
        /// Builds the preview control only when none exists or the old one was disposed: it gets
        /// the splash callback and database, its events are wired, and it fills _pnlMain. InitDock
        /// then runs on every call. With isShowDock the control shows the task UI for the current
        /// container and mode. Without it, the control loads the container's layers for mapNoInfo.
        /// Errors are logged and shown in a dialog. BringToFront sits after the try block, so it
        /// runs whether or not the setup succeeded.
        /// </summary>
        public void InitMapPreviewControl(bool  isShowDock,MapNoInfo mapNoInfo)
        {
            try
            { 
                if (_ucMapPreViewControl == null || _ucMapPreViewControl.IsDisposed)
                {
                    _ucMapPreViewControl = new UCMapPreviewControl();
                    _ucMapPreViewControl.SetSplashBackMsg(_callSplashMsg);
                    _ucMapPreViewControl.InitDB(_dbHelper);
                    _ucMapPreViewControl.InitObjects();
                    
                    // Keeps the schema, legend and eagle buttons pressed or released to match the
                    // panels the control actually shows.
                    _ucMapPreViewControl.DockPanelVisibleChanged +=new UCMapPreviewControl.DockPanelVisibleChangedEventHandler(_ucMapPreViewControl_DockPanelVisibleChanged);

                    _ucMapPreViewControl.OnDrawElemntFinishEvent += new OnDrawElementFinishEventHandler(_ucMapPreViewControl_OnDrawElemntFinishEvent);
                    // These relayed events go to the same handlers used by UCTaskList and
                    // UCErrorResultEx. Whichever control raises them, they lead to ChangeTask,
                    // manual-check notices, data loading or the error list.
                    _ucMapPreViewControl.OnTaskDbClick += new TaskDbClickExEventHandler(ucTaskList_OnTaskDbClick);
                    _ucMapPreViewControl.OnNotityArtiCheck += new NotityArtiCheckExEventHandler(ucTaskList_NotityArtiCheck);
                    _ucMapPreViewControl.OnAddTaskData += new OnAddTaskDataEventHandler(ucTaskList_OnAddTaskDataEvent);

                    _ucMapPreViewControl.OnCheckItemDBClick += new CheckItemDbClickHandler(ucErrorResult_OnCheckItemDbClick);
                    _ucMapPreViewControl.OnCheckItemTypeDbClick += new CheckItemTypeDbClickHandler(ucErrorResult_OnCheckItemTypeDbClick);

                    // Key-up events from the main map reach MainMap_OnKeyUp, which swaps tools
                    // with the Ctrl key during a manual check.
                    _ucMapPreViewControl.OnMapControlKeyUp += new IMapControlEvents2_Ax_OnKeyUpEventHandler(MainMap_OnKeyUp);

                    _pnlMain.Controls.Add(_ucMapPreViewControl);

                    _ucMapPreViewControl.Dock = DockStyle.Fill;
                    
                    // Cached once here. Every later use of _mapControl is this inner ArcObjects
                    // control, not the wrapper.
                    _mapControl = _ucMapPreViewControl.UCMapPreview.MapControl.GwMapControl.Object as MapControl;
                }

                _ucMapPreViewControl.InitDock(isShowDock);

                // With isShowDock, the control shows the task tree for _currentTaskContainer in
                // the current mode. Without it, the control only loads the container's layers for
                // the map sheet in mapNoInfo.
                if(isShowDock) 
                { 
                    _ucMapPreViewControl.InitTaskUI(_currentTaskContainer, _operationType);
                }
                else
                {
                    _ucMapPreViewControl.InitLayer(_currentTaskContainer, mapNoInfo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                DevMessageUtil.ShowMessageDialog(ex.Message);
            }

            _ucMapPreViewControl.BringToFront();
        }

        /// <summary>
        /// Copies the three visibility flags onto the stored toggle buttons. If the View_* methods
        /// that store those buttons have not run, the resulting exception is logged and nothing
        /// else happens.
        /// </summary>
        private void _ucMapPreViewControl_DockPanelVisibleChanged(object sender, UCMapPreviewControl.DockPanelVisibleChangedEventArgs e)
        {
            try
            {
                _btnMapSchemaVisible.Down = e.MapSchemaVisible;
                _btnLegendVisible.Down = e.TocVisible;
                _btnEagleVisible.Down = e.EagleVisible;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        
        /// <summary>
        /// Runs after a drawing tool finishes an element. It tries to turn the element into a
        /// manual-check record using the category file in the Template folder. When no record
        /// results, the drawn element is removed from the graphics container and the view is
        /// redrawn. The current tool is then cleared whatever the result, so each drawing action
        /// produces at most one element.
        /// </summary>
        void _ucMapPreViewControl_OnDrawElemntFinishEvent(DrawElementEventArgs arg)
        {
            try
            {
                string configFile = System.Windows.Forms.Application.StartupPath + "\\" + "Template" + "\\" + "人工检查类别配置文件.txt";

                ArtiCheckInfo artiCheckInfo = ArtiCheckHelper.CreateNewArtiCheckInfo(arg.Element, arg.ElementType, _mapControl.Map, configFile);
                if (artiCheckInfo != null)
                {
                    CheckError error = CheckError.GetCheckError(artiCheckInfo.Id) as CheckError;
                    
                }
                else
                {
                    if (arg.Element != null)
                    {
                        // A drawing that did not become a record is removed from the graphics
                        // container and the view redrawn, so the map shows no element without a
                        // record.
                        IGraphicsContainer gc = _mapControl.ActiveView as IGraphicsContainer;
                        gc.DeleteElement(arg.Element);
                        _mapControl.ActiveView.Refresh();
                    }
                }

                _mapControl.CurrentTool = null;

            }
            catch (Exception ex)
            {
                DevMessageUtil.ShowMessageDialog(ex.Message);
            }
        }

        public void View_Identify(BarButtonItem btnView_Identify)
        {
            btnView_Identify.ItemClick += new ItemClickEventHandler(btnView_Identify_ItemClick);
        }

        /// <summary>
        /// Loads the layer-field dictionary on first use, then points the shared Identify tool at
        /// the main map and makes it the current tool. The next map click identifies features.
        /// Errors are only logged.
        /// </summary>
        private void btnView_Identify_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (_dtDic == null)
                {
                    string strSql = "Select * from DICLAYERFIELD";
                    _dtDic = AppRoot.DB.DoQueryEx(strSql);
                }

                if (identify == null)
                {
                    identify = new Identify();
                }

                identify.Owner = this._pnlMain.FindForm();
                identify.DtDic = _dtDic;
                identify.OnCreate(_ucMapPreViewControl.UCMapPreview.MapControl.MainMap.Object);
                _ucMapPreViewControl.UCMapPreview.MapControl.MainMap.CurrentTool = identify;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        public void View_SqlSearch(BarButtonItem btnView_SqlSearch)
        {
            btnView_SqlSearch.ItemClick += new ItemClickEventHandler(btnView_SqlSearch_ItemClick);
        }

        /// <summary>
        /// A new, modeless SQL query dialog opens on each click. It works on the inner MapControl
        /// of the preview and is owned by the form that GetMainForm returns, which may be null.
        /// </summary>
        private void btnView_SqlSearch_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {


                SqlQueryDialog sqlDlg = new SqlQueryDialog();
                sqlDlg.InitObjects(_ucMapPreViewControl.UCMapPreview.MapControl.GwMapControl.Object as MapControl,
                    this.GetMainForm());
                sqlDlg.Show();

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        public void View_SpatialSearch(BarButtonItem btnView_SpatialSearch)
        {
            btnView_SpatialSearch.ItemClick += new ItemClickEventHandler(btnView_SpatialSearch_ItemClick);
        }

        /// <summary>
        /// Runs a spatial query straight from the map's current selection through a new dialog. The
        /// second InitObjects argument is passed as null.
        /// </summary>
        private void btnView_SpatialSearch_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {

                SpatialQueryDialog spatialDlg = new SpatialQueryDialog();
                spatialDlg.InitObjects(_mapControl, null, this.GetMainForm());
                spatialDlg.QueryBySelection();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                DevMessageUtil.ShowMessageDialog(ex.Message);
            }
        }

        public void View_BufferSearch(BarButtonItem btnView_BufferSearch)
        {
            btnView_BufferSearch.ItemClick += new ItemClickEventHandler(btnView_BufferSearch_ItemClick);
        }

        /// <summary>
        /// Buffers the current selection. Unlike the neighbouring handlers there is no try/catch
        /// here, so an exception from the dialog goes to the bar manager's click dispatch.
        /// </summary>
        private void btnView_BufferSearch_ItemClick(object sender, ItemClickEventArgs e)
        {
            BufferDialog bufferDlg = new BufferDialog();
            bufferDlg.InitObjects(_mapControl, null, this.GetMainForm());
            bufferDlg.BufferBySelection();
        }

        public void View_ExportView(BarButtonItem btnViewExport)
        {
            btnViewExport.ItemClick += new ItemClickEventHandler(btnViewExport_ItemClick);
        }

        /// <summary>
        /// Hands the main map to GwMapToolExtension, which exports the current view to an image.
        /// </summary>
        private void btnViewExport_ItemClick(object sender, ItemClickEventArgs e)
        {
            GwMapToolExtension extTool = new GwMapToolExtension();
            extTool.ExportMapView2Picture(_ucMapPreViewControl.UCMapPreview.MapControl.MainMap);
        }

        /// <summary>
        /// The schema button starts pressed and the legend and eagle buttons start released. Later
        /// DockPanelVisibleChanged events overwrite these states to match the panels the control
        /// shows.
        /// </summary>
        public void View_MapSchemaVisible(BarButtonItem btnMapSchemaVisible)
        {
            _btnMapSchemaVisible = btnMapSchemaVisible;
            btnMapSchemaVisible.Down = true;
            btnMapSchemaVisible.ItemClick += new ItemClickEventHandler(btnMapSchemaVisible_ItemClick);
        }

        /// <summary>
        /// Reads the button's Down state after the click, so the schema panel follows whether the
        /// button is pressed. The legend and eagle handlers below do the same.
        /// </summary>
        void btnMapSchemaVisible_ItemClick(object sender, ItemClickEventArgs e)
        {
            _ucMapPreViewControl.SetMapSchemaVisible((e.Item as BarButtonItem).Down);
        }

        public void View_MapLegendVisible(BarButtonItem btnLegendVisible)
        {
            _btnLegendVisible = btnLegendVisible;
            btnLegendVisible.Down = false;
            btnLegendVisible.ItemClick += new ItemClickEventHandler(btnLegendVisible_ItemClick);
        }

        void btnLegendVisible_ItemClick(object sender, ItemClickEventArgs e)
        {
            _ucMapPreViewControl.SetTocVisible((e.Item as BarButtonItem).Down);
        }

        public void View_EagleVisible(BarButtonItem btnEagleVisible)
        {
            _btnEagleVisible = btnEagleVisible;
            btnEagleVisible.Down = false;
            btnEagleVisible.ItemClick += new ItemClickEventHandler(btnbtnEagleVisible_ItemClick);
        }

        void btnbtnEagleVisible_ItemClick(object sender, ItemClickEventArgs e)
        {
            _ucMapPreViewControl.SetEagleVisible((e.Item as BarButtonItem).Down);
        }

        public void View_Locate(BarButtonItem btnLocate)
        {
            btnLocate.ItemClick += new ItemClickEventHandler(btnLocate_ItemClick);
        }

        /// <summary>
        /// Whatever the button's name, this shows a modal 600×500 form with UCFeatureStatic. The
        /// form counts features in the current task's TopoWorkspace. With no CurrentTask, the
        /// resulting exception is logged and its message shown.
        /// </summary>
        private void btnLocate_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                XtraForm frm = new XtraForm();
                frm.Text = "要素个数统计";
                frm.MaximizeBox = false;
                frm.MinimizeBox = false;
                frm.ShowIcon = false;
                frm.StartPosition = FormStartPosition.CenterScreen;
                frm.Width = 600;
                frm.Height = 500;

                UCFeatureStatic ucStatic = new UCFeatureStatic();
                ucStatic.InitStaticInfo(this.CurrentTask.TopoWorkspace, CurrentTask);
                ucStatic.Dock = DockStyle.Fill;
                frm.Controls.Add(ucStatic);
                frm.ShowInTaskbar = false;
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                DevMessageUtil.ShowMessageDialog(ex.Message);
            }
        }

        public void View_CountArea(BarButtonItem barBtnGDTJ)
        {
            barBtnGDTJ.ItemClick += new ItemClickEventHandler(barBtnGDTJ_ItemClick);
        }

        /// <summary>
        /// Opens the area statistics form modally, with no owner. Errors are only logged.
        /// </summary>
        void barBtnGDTJ_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                FormAreaCountEx frmAreaCount = new FormAreaCountEx();
                frmAreaCount.Init();
                frmAreaCount.ShowDialog();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        public void InitClearGraphies(BarButtonItem btnClearGraphies)
        {
            btnClearGraphies.ItemClick += new ItemClickEventHandler(btnClearGraphies_ItemClick);
        }

        /// <summary>
        /// Returns early when the active view has no graphics container or the container holds no
        /// elements, so an empty map is not redrawn. Otherwise it deletes every element, then does
        /// a partial refresh of the geography phase and a full refresh.
        /// </summary>
        private void btnClearGraphies_ItemClick(object sender, ItemClickEventArgs e)
        {
            IGraphicsContainer pGraphicsConatiner = _ucMapPreViewControl.UCMapPreview.MapControl.GwMapControl.ActiveView.GraphicsContainer;
            if (pGraphicsConatiner == null)
            {
                return;
            }

            pGraphicsConatiner.Reset();
            IElement pElement = pGraphicsConatiner.Next();
            if (pElement == null)
            {
                return;
            }

            pGraphicsConatiner.DeleteAllElements();
            _ucMapPreViewControl.UCMapPreview.MapControl.GwMapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            _ucMapPreViewControl.UCMapPreview.MapControl.GwMapControl.ActiveView.Refresh();

        }
        #endregion
                 
        #region 初始化质检工具菜单.ChangeTaskVisible
        public void InitSelectTask(BarButtonItem btnSelectTask)
        {
            btnSelectTask.ItemClick += new ItemClickEventHandler(btnSelectTask_ItemClick);
        }

        /// <summary>
        /// Wraps _alltasks in a new container named for batch checks, with its first task as
        /// current, and shows FormTaskList modally over the host form. A double-click in that
        /// dialog reaches formTaskList_OnTaskDbClickEx.
        /// </summary>
        private void btnSelectTask_ItemClick(object sender, ItemClickEventArgs e)
        {

            FormTaskList taskForm = new FormTaskList();

            CheckTaskContainer newContainer = new CheckTaskContainer();
            newContainer.Name = string.Format("批量质检{0}", "任务");
            newContainer.Tasks = _alltasks;
            newContainer.CreationTime = DateTime.Now.ToString();
            // _alltasks is set only by the second constructor. With no task yet the list opens
            // empty, so a first task can be created there.
            newContainer.CurrentTask = _alltasks.Count > 0 ? _alltasks[0] : null;

            taskForm.InitObjects(newContainer, _operationType, _currentTask);
            taskForm.OnTaskDbClickEx += new TaskDbClickExEventHandler(formTaskList_OnTaskDbClickEx);
            taskForm.ShowDialog(_pnlMain.FindForm());
        }

        /// <summary>
        /// The chosen task becomes the only member of a new container that replaces
        /// _currentTaskContainer. Later batch runs, evaluation, geometry checks and export
        /// therefore see this one task. After ChangeTask, the catalog is rebuilt for the task. Only
        /// when it finds a file geodatabase dataset node does the preview switch to auto-check
        /// mode, close any manual check and reload the error results.
        /// </summary>
        private void formTaskList_OnTaskDbClickEx(CheckTask task, enumCheckErrorType operationType)
        {
            try
            {
                CheckTaskContainer newContainer = new CheckTaskContainer();
                newContainer.Name = string.Format("批量质检{0}", "任务");
                // Adds to the Tasks collection the new container already holds; no list is
                // assigned here.
                newContainer.Tasks.Add(task);
                newContainer.CreationTime = DateTime.Now.ToString();
                newContainer.CurrentTask = task;

                _currentTaskContainer = newContainer;

                ChangeTask(task, operationType);

                if (_ucMapPreViewControl.ucTaskCatalog != null)
                {
                    _ucMapPreViewControl.ucTaskCatalog.InitTaskDirectory(task);
                    if (_ucMapPreViewControl.ucTaskCatalog.FGDBDataSetNode != null)
                    {
                        _ucMapPreViewControl.ChangeTask(task, enumCheckErrorType.AutoCheck);
                        _ucMapPreViewControl.CloseManualCheck();
                        _ucMapPreViewControl.InitErrorResultList(task, enumCheckErrorType.AutoCheck);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        #region CheckGeometry
        public void InitCheckGeometry(BarButtonItem btnCheckGeometry)
        {
            btnCheckGeometry.ItemClick += new ItemClickEventHandler(btnCheckGeometry_ItemClick);
        }

        private void btnCheckGeometry_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Errors thrown by the geometry check are logged only. CheckGeometry already shows
                // its own completion dialog.
                CheckGeometry();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        public void InitCheckResult(BarButtonItem btnCheckResult)
        {
            btnCheckResult.ItemClick += new ItemClickEventHandler(btnCheckResult_ItemClick);
        }

        private void btnCheckResult_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Opens the modeless geometry-check result form for every task in the current
                // container.
                ShowCheckGeometryTable();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        #endregion

        #region Evaluate
        public void InitEvaluate(BarButtonItem btnEvaluate)
        {
            btnEvaluate.ItemClick += new ItemClickEventHandler(btnEvaluate_ItemClick);
        }

        /// <summary>
        /// The container's task list is cast with as, so a Tasks collection that is not a
        /// List&lt;CheckTask&gt; gives the evaluate control a null list. One UCCheckEvaluate is
        /// created once and reused. Each click builds a new FormEvaluate and moves the control into
        /// it. The task list and chart title are set before InitObjects, the container and current
        /// task after it. The progress bar stops before the modal dialog opens.
        /// </summary>
        private void btnEvaluate_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                List<CheckTask> list = _currentTaskContainer.Tasks as List<CheckTask>;

                ProgressBarUtil.StartProgressBar("正在加载审核评价功能，请稍候...");

                FormEvaluate fmEvaluate = new FormEvaluate();
                if (_ucCheckEvaluate == null)
                {
                    _ucCheckEvaluate = new UCCheckEvaluate();
                    _ucCheckEvaluate.Dock = DockStyle.Fill;
                }
                // In WinForms, adding a control to another parent's Controls takes it out of its
                // old parent, so the single evaluate control moves into each new dialog.
                fmEvaluate.Controls.Add(_ucCheckEvaluate);
                _ucCheckEvaluate.CheckTaskList = list;

                _ucCheckEvaluate.ChartTitle = "基本农田数据质检结果统计图";

                _ucCheckEvaluate.InitObjects();
                _ucCheckEvaluate.CurrentTaskContainer = _currentTaskContainer;
                _ucCheckEvaluate.CurrentCheckTask = _currentTask;

                _ucCheckEvaluate.BringToFront();
                ProgressBarUtil.StopProgressBar();

                fmEvaluate.ShowDialog(_pnlMain.FindForm());

            }
            catch (Exception ex)
            {
                // Stops the progress bar here as well, so an exception before StopProgressBar does
                // not leave the progress window open.
                LogHelper.Error.Append(ex.ToString());
                ProgressBarUtil.StopProgressBar();
            }
        }
        #endregion

        #region AutoCheck  ArctiCheck

        public void InitAutoCheck(BarButtonItem btnAutoCheck)
        {
            _btnAutoCheck = btnAutoCheck;
            btnAutoCheck.ItemClick += new ItemClickEventHandler(btnAutoCheck_ItemClick);
        }

        public void InitArctiCheck(BarButtonItem btnArctiCheck)
        {
            _btnArctiCheck = btnArctiCheck;
            btnArctiCheck.ItemClick += new ItemClickEventHandler(btnArctiCheck_ItemClick);
        }

        public void InitExcuteAutoCheck(BarButtonItem btnExcuteAutoCheck)
        {
            btnExcuteAutoCheck.ItemClick += new ItemClickEventHandler(btnExcuteAutoCheck_ItemClick);
        }

        public void InitExcuteAcitCheck(BarButtonItem btnExcuteAcitCheck)
        {
            btnExcuteAcitCheck.ItemClick += new ItemClickEventHandler(btnExcuteActiCheck_ItemClick);
        }

        /// <summary>
        /// Sets auto-check mode and opens the modal auto-check dialog. AddTaskContainerToUI gives
        /// the dialog a fresh batch-run control for the current container. ShowDialog blocks, so
        /// the rest runs after the dialog closes: unless a manual check is in progress, the view
        /// switches to auto-check errors and only the auto button stays pressed.
        /// </summary>
        private void btnExcuteAutoCheck_ItemClick(object sender, ItemClickEventArgs e)
        {
            _operationType = enumCheckErrorType.AutoCheck;

            ShowAutoCheckForm(enumCheckErrorType.AutoCheck);

            if (_isInCheck)
            {
                return;
            }

            SetArtiCheckUI(enumCheckErrorType.AutoCheck);

            _btnAutoCheck.Down = true;
            _btnArctiCheck.Down = false;
        }

        private void btnExcuteActiCheck_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Clearing the flag makes the check control open for running the check rather than for
            // viewing its results.
            isViewCheckResult = false;

            //执行人工检查时的界面
            List<CheckItem> items = ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.GetCheckItemByCheckType(enumCheckErrorType.ArticialCheck);

            // Only the first manual check item of the current runtime task's scheme is opened.
            // With none, nothing opens and the task's check flags are unchanged. No null check
            // guards ApplicationUtility.CurrentRuntime.CurrentTask.
            if (items.Count > 0)
            {
                ucErrorResult_OnCheckItemDbClick(items[0]);
                // The task has now run its manual check: its results can be viewed, and opening
                // the check again asks whether to redo it.
                ApplicationUtility.CurrentRuntime.CurrentTask.HasInteropChecked = true;
                SetEnableButtonByTaskCheckState(ApplicationUtility.CurrentRuntime.CurrentTask);
            }

            if (_isInCheck)
            {
                return;
            }

            SetArtiCheckUI(enumCheckErrorType.ArticialCheck);

            _btnArctiCheck.Down = true;
            _btnAutoCheck.Down = false;
        }

        /// <summary>
        /// Only switches the view to auto-check errors; nothing runs. It sets the mode, leaves the
        /// UI alone during a manual check, toggles the two buttons and selects the preview's
        /// "TabLayer" page.
        /// </summary>
        private void btnAutoCheck_ItemClick(object sender, ItemClickEventArgs e)
        {
            _operationType = enumCheckErrorType.AutoCheck;

            if (_isInCheck)
            {
                return;
            }

            SetArtiCheckUI(enumCheckErrorType.AutoCheck);

            _btnAutoCheck.Down = true;
            _btnArctiCheck.Down = false;

            _ucMapPreViewControl.SetSelectedTabPage("TabLayer");
        }

        private void btnArctiCheck_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Unlike the execute handler, this opens the first manual check item with the view
            // flag set and leaves the task's check flags unchanged.
            isViewCheckResult = true;
            //执行人工检查时的界面
            List<CheckItem> items = ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.GetCheckItemByCheckType(enumCheckErrorType.ArticialCheck);

            if (items.Count > 0)
            {
                ucErrorResult_OnCheckItemDbClick(items[0]);
            }

            if (_isInCheck)
            {
                return;
            }

            SetArtiCheckUI(enumCheckErrorType.ArticialCheck);

            _btnArctiCheck.Down = true;
            _btnAutoCheck.Down = false;

        }
        #endregion

        #region Coord

        public void InitCoordImport(BarButtonItem btnCoordImport)
        {
            btnCoordImport.ItemClick += new ItemClickEventHandler(btnCoordImport_ItemClick);
        }

        /// <summary>
        /// When the coordinate dialog returns OK, its point dictionary is drawn on the map by the
        /// preview control. No check is run from here.
        /// </summary>
        private void btnCoordImport_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {

                FormCoordinateImport frmCoordImport = new FormCoordinateImport();

                if (frmCoordImport.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _ucMapPreViewControl.LoadCoordinateFile(frmCoordImport.DicDots);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        #endregion

        #region FrameTool
        public void InitMapFrameTool(BarButtonItem btnMapFrameTool)
        {
            btnMapFrameTool.ItemClick += new ItemClickEventHandler(btnMapFrameTool_ItemClick);
        }

        /// <summary>
        /// The frame dialog is built from the current runtime task. Only an OK result passes the
        /// drawn frame to CreateMapFrame, together with the fixed name "fcindex".
        /// </summary>
        private void btnMapFrameTool_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                FormDrawFrameInMap frmMapFrame = new FormDrawFrameInMap();
                frmMapFrame.InitUI(ApplicationUtility.CurrentRuntime.CurrentTask);
                frmMapFrame.ShowInTaskbar = false;
                if (frmMapFrame.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    _ucMapPreViewControl.CreateMapFrame(frmMapFrame.MapFrame, "fcindex", null);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        #endregion

        #region 加载数据
        public void InitAddData(BarButtonItem btnAddData)
        {
            btnAddData.ItemClick += new ItemClickEventHandler(btnAddData_ItemClick);
        }

        /// <summary>
        /// MapAddData catches its own errors, so this catch adds a second layer of logging only.
        /// </summary>
        private void btnAddData_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                MapAddData();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        #endregion

        #region 图示符号表达
        public void InitViewPointAngle(BarButtonItem btnViewPointAngle)
        {
            btnViewPointAngle.ItemClick += new ItemClickEventHandler(btnViewPointAngle_ItemClick);
        }

        /// <summary>
        /// Draws direction arrows for points whose layer and GB code are listed in the
        /// directed-point configuration file.
        /// </summary>
        private void btnViewPointAngle_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                SymbolAnglePointAuto();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        public void InitViewLineAngle(BarButtonItem btnViewLineAngle)
        {
            btnViewLineAngle.ItemClick += new ItemClickEventHandler(btnViewLineAngle_ItemClick);
        }

        /// <summary>
        /// Same as the point version, but uses the directed-line configuration file.
        /// </summary>
        private void btnViewLineAngle_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                SymbolLinePositionAuto();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        #endregion

        #region Word统计表
        public void InitExport2Word(BarButtonItem btnExp2Word)
        {
            btnExp2Word.ItemClick += new ItemClickEventHandler(btnExp2Word_ItemClick);
        }

        /// <summary>
        /// Export2Word already stops the progress bar and resets the cursor in its own finally
        /// block. This finally does both again after the call returns.
        /// </summary>
        private void btnExp2Word_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                Export2Word();
            }
            catch (Exception ex)
            {
                DevMessageUtil.ShowMessageDialog(ex.Message);
            }
            finally
            {
                ProgressBarUtil.StopProgressBar();
                GetMainForm().Cursor = Cursors.Arrow;
            }
        }
        #endregion

        public void ViewScheme(BarButtonItem btnSchemeView)
        {
            btnSchemeView.ItemClick += new ItemClickEventHandler(btnSchemeView_ItemClick);
        }

        public void InitLogView(BarButtonItem btnLogView)
        {
            _btnLogView = btnLogView;
            btnLogView.ItemClick += new ItemClickEventHandler(btnLogView_ItemClick);
        }

        /// <summary>
        /// Does nothing when no task is current.
        /// </summary>
        void btnLogView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (this.CurrentTask != null)
            {
                string logFile = System.IO.Path.Combine(this.CurrentTask.GetTaskFolder(), "检查日志.log");
                if (File.Exists(logFile))
                {
                    // The task's log opens in Notepad only when the file exists; otherwise the
                    // click does nothing. The path is quoted so that it reaches the program as one
                    // argument, its spaces and backslashes kept.
                    Process.Start("notepad.exe", "\"" + logFile + "\"");
                }
            }
        }

        /// <summary>
        /// The progress bar stops before the modal scheme view opens, and again in the catch, so it
        /// never stays over the dialog.
        /// </summary>
        private void btnSchemeView_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                ProgressBarUtil.StartProgressBar("正在打开方案预览...");

                FormViewScheme schemeView = new FormViewScheme();
                schemeView.InitObjects();

                ProgressBarUtil.StopProgressBar();

                schemeView.ShowDialog(GetMainForm());
            }
            catch (Exception ex)
            {
                ProgressBarUtil.StopProgressBar();
                LogHelper.Error.Append(ex);
            }
        }
        #endregion

        #region 初始化任务界面
        /// <summary>
        /// Builds or refreshes the error list and check-result views inside the dock panels given
        /// to the second constructor, then reads the multi-process switch from the app settings.
        /// _mapControl must already exist, because InitErrorList reads its map.
        /// </summary>
        public void InitTaskUI()
        {
            HideSomeDock();
            InitErrorList();
            InitCheckResult();

            _isMultiProcess = ConfigurationManager.AppSettings["IsMultiProcess"] == "true" ? true : false;
        }

        /// <summary>
        /// The list is created and its events wired only once. Later calls update its CurrentTask
        /// and place it in the dock panel again. The events feed saving error images, locating
        /// errors, importing coordinates and deleting manual findings back into this class.
        /// </summary>
        private void InitErrorList()
        {
            if (_ucErrorList == null)
            {
                _ucErrorList = new UCErrorList();
                _ucErrorList.Dock = DockStyle.Fill;
                _ucErrorList.OnDoubleClickEx += new DoubleClickEventHandlerEx(ucErrorList_OnDoubleClickEx);
                _ucErrorList.OnSaveErrorEvent += new OnSaveErrorEventHandler(ucErrorList_OnSaveErrorEvent);
                _ucErrorList.OnRefesh += new TableRefeshEventHandler(ucErrorList_OnRefesh);
                _ucErrorList.OnOperateErrorFinished += new OnOperateErrorFinishedEventHandler(ucErrorList_OnAddErrorFinished);
                _ucErrorList.OnRefreshView += new OnRefreshViewEventHandler(ucErrorList_OnRefreshView);
                _ucErrorList.OnLoadCoordinateImportUI += new OnLoadCoordinateImportUIEventHandler(ucErrorList_OnLoadCoordinateImportUI);
                _ucErrorList.OnCheckControlActived += new OnCheckControlActivedEventHandler(_ucErrorList_OnCheckControlActived);
                _ucErrorList.NotityArtiCheckLocate += _ucTabErrors_NotityArtiCheckLocate;
                _ucErrorList.NotityArtiCheckDelete += _ucTabErrors_NotityArtiCheckDelete;
                // The list draws and reads manual findings on the main map, whichever way a
                // manual check is started.
                _ucErrorList.Map = _mapControl.Map;
            }

            _ucErrorList.CurrentTask = this._currentTask;

            this._dockPnlErrorList.Controls.Add(_ucErrorList);

            _ucErrorList.BringToFront();
        }

        void _ucErrorList_OnCheckControlActived(CheckerCore.Rules.RuleBase rule)
        {
        }

        /// <summary>
        /// The result control is created once. Every call loads it for _currentTask again and
        /// brings it to the front of its dock panel.
        /// </summary>
        private void InitCheckResult()
        {
            if (_ucCheckResult == null)
            {
                _ucCheckResult = new UCCheckResult();
                _ucCheckResult.Dock = DockStyle.Fill;
            }

            _ucCheckResult.InitObjects(_currentTask);
            this._dockPnlCheckResult.Controls.Add(_ucCheckResult);
            _ucCheckResult.BringToFront();
        }
        #endregion
       
        /// <summary>
        /// Must be called before InitMapPreviewControl first builds the preview control; after that
        /// the callback is not passed on.
        /// </summary>
        public void SetSplashBackMsg(ISimpleCallBack callSplashMsg)
        {
            _callSplashMsg = callSplashMsg;
        }

        /// <summary>
        /// Remembers the error in currentImageError and makes a new SaveErrorImage tool the current
        /// tool of _mapControl. When the tool reports an image, errImageSave_OnGetErrorImageEnvent
        /// stores the image on that error.
        /// </summary>
        private void ucErrorList_OnSaveErrorEvent(ICheckError chkError)
        {
            currentImageError = chkError;

            SaveErrorImage tool = new SaveErrorImage();
            tool.OnCreate(_mapControl.Object);
            tool.OnGetErrorImageEnvent += new SaveErrorImage.OnGetErrorImagesHandler(errImageSave_OnGetErrorImageEnvent);

            _mapControl.CurrentTool = tool;
        }

        /// <summary>
        /// Stores the image on the remembered error, writes it with Update and clears the current
        /// tool. If the image or the error is null, nothing is stored and the capture tool stays
        /// active.
        /// </summary>
        void errImageSave_OnGetErrorImageEnvent(Image image)
        {
            if (image != null && currentImageError != null)
            {
                currentImageError.ErrorImage = image;
                currentImageError.Update();

                _mapControl.CurrentTool = null;
            }
        }
        
        public void SetMapPreviewControlVisible()
        {
            if (_ucMapPreViewControl != null)
                _ucMapPreViewControl.BringToFront();
        }

        /// <summary>
        /// Does nothing until a batch-run control has been created.
        /// </summary>
        public void SetBatchTaskVisible()
        {
            if (ucBatchExcuteRuntime != null)
            {
                ucBatchExcuteRuntime.Show();
                ucBatchExcuteRuntime.BringToFront();
                // After an automatic check the control lives in the AutoForm dialog of ShowAutoCheckForm: show it again.
                (ucBatchExcuteRuntime.Parent as Form)?.ShowDialog();
            }
        }

        /// <summary>
        /// AddTaskContainerToUI builds a new batch-run control only in auto-check mode with a
        /// container present. Otherwise ucBatchExcuteRuntime keeps its earlier value, which must
        /// exist for Show. The error dock is hidden, the error list is set to show auto-check
        /// errors (manual area hidden, list cleared), and the preview switches to the given mode.
        /// </summary>
        public void SetAutoCheckUI(enumCheckErrorType operationType)
        {
            _operationType = operationType;
            AddTaskContainerToUI();

            ucBatchExcuteRuntime.Show();
            ucBatchExcuteRuntime.BringToFront();
            _dockPnlErrorList.Visibility = DockVisibility.Hidden;

            if (_ucErrorList != null)
            {
                _ucErrorList.CurrentTask = _currentTask;
                _ucErrorList.Show();
                _ucErrorList.BringToFront();
                _ucErrorList.SetArtiCheckVisible(false);
                _ucErrorList.ClearError();
            }

            _ucMapPreViewControl.OperationType = operationType;
            _ucMapPreViewControl.InitErrorResultList(_currentTask, operationType);
        }

        /// <summary>
        /// Each call builds a new 1120×700 dialog around the current batch-run control and shows it
        /// modally. The Controls collection initializer calls Controls.Add, which moves the control
        /// out of any earlier dialog.
        /// </summary>
        public void ShowAutoCheckForm(enumCheckErrorType operationType)
        {
            AddTaskContainerToUI();

            XtraForm frmAutoCheck = new DevExpress.XtraEditors.XtraForm
            {
                Text = "自动检查",
                AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F),
                AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font,
                ClientSize = new System.Drawing.Size(1120, 700),
                MaximizeBox = false,
                MinimizeBox = false,
                Name = "AutoForm",
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterParent,
                ShowIcon = false,
                Controls = { this.ucBatchExcuteRuntime }
            };

            frmAutoCheck.ShowDialog();
                        
        }

        /// <summary>
        /// When the map exists, the error list is bound to the current task, the map and the map's
        /// hook object, with the manual-entry area hidden and old errors cleared. The error dock is
        /// then shown, the map preview brought forward, and the error result list reloaded in the
        /// given mode. _ucErrorList must exist whenever _mapControl does.
        /// </summary>
        public void SetArtiCheckUI(enumCheckErrorType operationType)
        {
            _operationType = operationType;

            if (_mapControl != null)
            {
                _ucErrorList.CurrentTask = _currentTask;
                _ucErrorList.Map = _mapControl.Map;
                _ucErrorList.HookCtrl = _mapControl.Object;

                _ucErrorList.SetArtiCheckVisible(false);
                _ucErrorList.ClearError();
            }

            _dockPnlErrorList.Visibility = DockVisibility.Visible;

            _ucMapPreViewControl.UCMapPreview.BringToFront();

            _ucMapPreViewControl.OperationType = operationType;
            _ucMapPreViewControl.InitErrorResultList(_currentTask, operationType);
        }

        #region 质检任务处理消息
        /// <summary>
        /// Routes a message from the check process to the current batch-run control. The message is
        /// split on ';'. When its first field is exactly "IMP", it goes to SendMessage, otherwise
        /// to RecieveMessage: "IMP;x" is sent, while "abc;1", an empty string and null are
        /// received. With no batch control the message is dropped.
        /// </summary>
        public void SendMessage(int processId, string message)
        {
            try
            {
                UCBatchExcuteRuntime ucBatch = null;
                bool isNoteGis = false;

                if (!string.IsNullOrEmpty(message))
                {
                    string[] dd = message.Split(';');
                    if (dd.Length > 0 && dd[0] == "IMP")
                    {
                        isNoteGis = true;
                    }
                }

                ucBatch = ucBatchExcuteRuntime;

                if (ucBatch != null)
                {
                    if (isNoteGis)
                    {
                        ucBatch.SendMessage(processId, message);
                    }
                    else
                    {
                        ucBatch.RecieveMessage(processId, message);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        #endregion


        /// <summary>
        /// OpenFiles fills the two lists from the data dialog. DoEvents lets the window repaint
        /// after the dialog closes. When nothing was chosen the method returns. Each feature class
        /// becomes a layer named by its alias, each raster a layer named by its dataset, and each
        /// is added to the main map with a progress message. Any error stops the loop, and layers
        /// already added stay.
        /// </summary>
        public void MapAddData()
        {
            try
            {
                OpenFiles();

                Application.DoEvents();

                IFeatureClass pFeatureClass = null;
                IFeatureLayer pFeatureLayer = null;
                IRasterDataset pRasterDataset = null;
                IRasterLayer pRasterLayer = null;
                IDataset pDataset = null;

                if (m_lstFeatureClass.Count < 1 && m_lstRasterDataset.Count < 1)
                {
                    return;
                }

                for (int i = 0; i < m_lstFeatureClass.Count; i++)
                {
                    Application.DoEvents();

                    pFeatureClass = (IFeatureClass)m_lstFeatureClass[i];
                    pFeatureLayer = new FeatureLayer();
                    pFeatureLayer.FeatureClass = pFeatureClass;
                    pFeatureLayer.Name = pFeatureClass.AliasName;

                    ProgressBarUtil.StartProgressBar("正在加载数据:" + pFeatureLayer.Name);
                    this._ucMapPreViewControl.UCMapPreview.MapControl.MainMap.AddLayer(pFeatureLayer);

                    Application.DoEvents();

                    ProgressBarUtil.StopProgressBar();
                }

                for (int i = 0; i < m_lstRasterDataset.Count; i++)
                {
                    Application.DoEvents();

                    pRasterDataset = (IRasterDataset)m_lstRasterDataset[i];
                    pDataset = (IDataset)pRasterDataset;

                    ProgressBarUtil.StartProgressBar("正在加载数据:" + pDataset.Name);

                    pRasterLayer = new RasterLayer();
                    pRasterLayer.CreateFromDataset(pRasterDataset);
                    this._ucMapPreViewControl.UCMapPreview.MapControl.MainMap.AddLayer(pRasterLayer);

                    Application.DoEvents();

                    ProgressBarUtil.StopProgressBar();
                }

                ProgressBarUtil.StopProgressBar();
            }
            catch (Exception ex)
            {
                ProgressBarUtil.StopProgressBar();
                LogHelper.Error.Append(ex);
            }
        }

        public void SymbolAnglePoint()
        {
            try
            {
                IActiveView pActiveView = _ucMapPreViewControl.UCMapPreview.MapControl.MainMap.ActiveView;
                IMap pMap = _ucMapPreViewControl.UCMapPreview.MapControl.MainMap.Map;
                // The selection enumerator is set to return all fields, so GetAngle can read the
                // Angle attribute of each selected feature.
                IEnumFeature enumSelectedFeature = (IEnumFeature)pMap.FeatureSelection;
                ((IEnumFeatureSetup)enumSelectedFeature).AllFields = true;
                enumSelectedFeature.Reset();
                IFeature pFeature = enumSelectedFeature.Next();

                if (pFeature == null)
                {
                    DevMessageUtil.ShowMessageDialog("请先选择需要展示点方向的要素！");
                    return;
                }

                IGraphicsContainer gc = pActiveView as IGraphicsContainer;
                // Every graphic in the view is removed first, so only this run's arrows remain.
                gc.DeleteAllElements();

                while (pFeature != null)
                {
                    // Only point features get an arrow; other geometries in the selection are
                    // skipped. For an Angle value of 30, the Arrow1 marker is rotated to 330 by
                    // GetPointSymbolByAngle.
                    if (pFeature.Shape.GeometryType == esriGeometryType.esriGeometryPoint)
                    {
                        double angle = GetAngle(pFeature, "Angle");

                        IMarkerElement pMarkerElement = new MarkerElement();
                        pMarkerElement.Symbol = GetPointSymbolByAngle(angle) as IMarkerSymbol;
                        IElement pElement = pMarkerElement as IElement;
                        pElement.Geometry = pFeature.Shape;
                        // Drawing straight to the screen display shows the arrow at once. Adding
                        // it to the container keeps it across redraws.
                        pElement.Draw(pActiveView.ScreenDisplay, new CancelTracker());
                        gc.AddElement(pElement, 0);
                        gc.UpdateElement(pElement);
                    }

                    pFeature = enumSelectedFeature.Next();
                }

                // The selection is cleared and the selection phase redrawn over the fitted bounds,
                // so the selection highlight gives way to the arrows. A full refresh follows.
                pMap.ClearSelection();
                IEnvelope envelopeOrig = pActiveView.ScreenDisplay.DisplayTransformation.FittedBounds;
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, envelopeOrig);
                pActiveView.Refresh();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        public void SymbolAnglePointAuto()
        {
            try
            {
                // The configuration file is read from Template\profile under the startup folder;
                // the defined file name lists, per layer, the GB codes that get arrows.
                string configFile = System.Windows.Forms.Application.StartupPath + "\\" + "Template" + "\\" + "profile" + "\\" + Definition.CONST_FILENAME_DIRECTEDPOINT;

                SymbolFeatures(configFile);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Gives each selected polyline the "Arrow Right Middle Empty" line symbol as a graphic
        /// element, after removing all existing graphics. Features that are not polylines are
        /// skipped. If the style has no such symbol, GetPositionLineSym returns null and the
        /// element's Symbol is set to null.
        /// </summary>
        public void SymbolLinePosition()
        {
            try
            {
                IEnumFeature enumSelectedFeature = (IEnumFeature)_ucMapPreViewControl.UCMapPreview.MapControl.MainMap.Map.FeatureSelection;
                enumSelectedFeature.Reset();
                IFeature pFeature = enumSelectedFeature.Next();

                if (pFeature == null)
                {
                    DevMessageUtil.ShowMessageDialog("请先选择需要展示线方向的要素！");
                    return;
                }

                IActiveView pActiveView = _ucMapPreViewControl.UCMapPreview.MapControl.MainMap.ActiveView;
                IMap pMap = _ucMapPreViewControl.UCMapPreview.MapControl.MainMap.Map;

                IGraphicsContainer gc = pActiveView as IGraphicsContainer;
                gc.DeleteAllElements();

                while (pFeature != null)
                {
                    if (pFeature.Shape.GeometryType == esriGeometryType.esriGeometryPolyline)
                    {
                        ILineElement pLineElement = new LineElement();
                        pLineElement.Symbol = GetPositionLineSym() as ILineSymbol;
                        IElement pElement = pLineElement as IElement;
                        pElement.Geometry = pFeature.Shape;
                        pElement.Draw(pActiveView.ScreenDisplay, new CancelTracker());
                        gc.AddElement(pElement, 0);
                        gc.UpdateElement(pElement);
                    }

                    pFeature = enumSelectedFeature.Next();
                }

                pMap.ClearSelection();
                IEnvelope envelopeOrig = pActiveView.ScreenDisplay.DisplayTransformation.FittedBounds;
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, envelopeOrig);
                pActiveView.Refresh();

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        public void SymbolLinePositionAuto()
        {
            try
            {
                string configFile = System.Windows.Forms.Application.StartupPath + "\\" + "Template" + "\\" + "profile" + "\\" + Definition.CONST_FILENAME_DIRECTEDLINE;

                SymbolFeatures(configFile);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        #region ImagesJBCheck
        /// <summary>
        /// Lets the user pick a folder, turns each raster dataset in it into a layer through
        /// OpenRasterWorkspace, and shows the layers in a new UCDOMJBCheckPro on the host panel.
        /// Cancelling the folder dialog does nothing. Errors, including a folder the raster factory
        /// cannot open, are logged only.
        /// </summary>
        public void ImagesJBCheck()
        {
            try
            {

                FolderBrowserDialog fbDialog = new FolderBrowserDialog();

                IFilepathSniffer pFilePathSnifferFactory = null;
                string filepath = string.Empty;

                if (fbDialog.ShowDialog() == DialogResult.OK)
                {
                    pFilePathSnifferFactory = FilepathSnifferFactory.CreateSniffer(enumEsriDemFormat.enumTif);
                    string sDirectoryMTB = fbDialog.SelectedPath;
                    filepath = fbDialog.SelectedPath;
                    pFilePathSnifferFactory.SetSnifferDirectory(sDirectoryMTB);

                    pFilePathSnifferFactory.GetFilepathList();

                    UCDOMJBCheckPro ucDOMJBCheckPro = new UCDOMJBCheckPro();
                    ucDOMJBCheckPro.Dock = DockStyle.Fill;
                    IList rasterDatasets = new ArrayList();
                    IList rasterDIRector = null;
                    rasterDIRector = OpenRasterWorkspace(filepath);
                    for (int i = 0; i < rasterDIRector.Count; i++)
                    {
                        rasterDatasets.Add(rasterDIRector[i]);
                    }

                    ucDOMJBCheckPro.CheckedRasLayers = rasterDatasets;
                    if (!(_pnlMain.Controls.Contains(ucDOMJBCheckPro)))
                    {
                        this._pnlMain.Controls.Add(ucDOMJBCheckPro);
                    }
                    ucDOMJBCheckPro.BringToFront();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Opens the folder as a raster workspace and returns RasterLayer objects, not datasets,
        /// each named after its dataset. The workspace and factory COM objects are released after
        /// the loop. There is no try/catch, so a failure to open the folder reaches the caller.
        /// </summary>
        public IList OpenRasterWorkspace(string strpath)
        {
            IList rasterDatasets = new ArrayList();
            IWorkspaceFactory pRasterWorkspaceFactory = new RasterWorkspaceFactoryClass();
            IWorkspace pRasterWorkspace = pRasterWorkspaceFactory.OpenFromFile(strpath, 0);//影像地图工作空间

            IEnumDataset enDataset = pRasterWorkspace.get_Datasets(esriDatasetType.esriDTRasterDataset);
            IDataset pDataset = enDataset.Next();
            IRasterDataset pRasterDataset = null;
            IRasterLayer pRasterLayer = null;
            while (pDataset != null)
            {
                pRasterDataset = pDataset as IRasterDataset;
                pRasterLayer = new RasterLayer();
                pRasterLayer.CreateFromDataset(pRasterDataset);
                pRasterLayer.Name = pDataset.Name;
                rasterDatasets.Add(pRasterLayer);
                pDataset = enDataset.Next();
            }

            CommonUtil.ReleaseComObject(pRasterWorkspace);
            CommonUtil.ReleaseComObject(pRasterWorkspaceFactory);

            return rasterDatasets;
        }

        #endregion

        /// <summary>
        /// Returns true only when the error list could show the stored errors for the control type.
        /// The preview's result list is then reloaded in manual-check mode. Exceptions are logged
        /// and give false.
        /// </summary>
        private bool ShowCheckErrorList(enumControlType type)
        {
            bool isSuccess = false;

            try
            {
                if (_ucErrorList.ShowCheckErrorList(type))
                {
                    isSuccess = true;
                    _ucMapPreViewControl.InitErrorResultList(_currentTask, enumCheckErrorType.ArticialCheck);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return isSuccess;
        }

        /// <summary>
        /// For each task in the current container, finds the first vector data object that has a
        /// DLG workspace and runs the ArcGIS geometry check over every feature class in it.
        /// CheckLayer resets the shared isHaveError flag on each call. The early return on a null
        /// container still passes through finally, so the completion message is shown even then.
        /// Every other path returns true.
        /// </summary>
        public bool CheckGeometry()
        {
            try
            {
                bool isHaveError = false;

                ProgressBarUtil.StartProgressBar("正在进行图形正确性检查");

                if (_currentTaskContainer == null)
                {
                    return false;
                }
                List<GwDataObject> lstdataObject = null;
                GwDataObject dataObject = null;

                IWorkspace dlgWorkspace = null;
                List<IFeatureClass> lstFeatureClass = null;

                foreach (CheckTask task in _currentTaskContainer.Tasks)
                {
                    lstdataObject = task.DataObjectLst;
                    if (lstdataObject != null)
                    {

                        dataObject = lstdataObject.Find(delegate(GwDataObject temp)
                        {
                            return temp.CheckObjectType == EnumCheckObjectType.VectorType;
                        });
                        if (dataObject != null)
                        {
                            if (dataObject.DataSourceLink.DLGDataSource != null)
                            {
                                dlgWorkspace = dataObject.DataSourceLink.DLGDataSource.Workspace;
                                if (dlgWorkspace != null)
                                {
                                    lstFeatureClass = CommonUtil.GetAllFeatureClassInWorkspace(dlgWorkspace);
                                    CheckLayer(lstFeatureClass, task, ref isHaveError);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                ProgressBarUtil.StopProgressBar();
                DevMessageUtil.ShowMessageDialog("图形正确性检查完成！");
            }

            return true;
        }

        public bool ShowCheckGeometryTable()
        {
            // A modeless form is created for the container's task list. A null
            // _currentTaskContainer throws to the click handler, which logs it.
            FormCheckGeometry frmCheckGeo = new FormCheckGeometry();
            frmCheckGeo.InitUI(_currentTaskContainer.Tasks);
            frmCheckGeo.Show();

            return true;
        }

        /// <summary>
        /// 图形正确性检查
        /// </summary>
        /// <param name="task"></param>
        /// <param name="isHaveError"></param>
        /// <returns></returns>
        private bool CheckLayer(List<IFeatureClass> lstFeatureClass, CheckTask task, ref bool isHaveError)
        {
            IWorkspace wsp = null;
            IDataset dataset = null;
            IWorkspaceFactory accessFactory = null;
            IWorkspaceName accessWorkspaceNm = null;
            IWorkspace accessWorkspace = null;
            IDataset pDataset = null;
            IName accessName = null;
            IWorkspace topoWks = null;

            try
            {
                isHaveError = false;

                if (lstFeatureClass.Count == 0)
                {
                    return false;
                }

                string inFeatures = string.Empty;

                // Every path is built from the first class's workspace. This holds because
                // CheckGeometry passes classes from a single workspace.
                wsp = ((IDataset)lstFeatureClass[0]).Workspace;

                foreach (IFeatureClass fc in lstFeatureClass)
                {
                    dataset = (IDataset)fc;
                    if (dataset.Category == "Shapefile Feature Class")
                    {
                        inFeatures += wsp.PathName + "\\" + ((IDataset)fc).Name + ".shp;";
                    }
                    else
                    {
                        inFeatures += wsp.PathName + "\\" + ((IDataset)fc).Name + ";";
                    }
                }

                if (string.IsNullOrEmpty(inFeatures))
                {
                    return false;
                }

                // Removes the trailing ';'. For example, classes roads (a shapefile) and rivers in
                // C:\data give "C:\data\roads.shp;C:\data\rivers".
                inFeatures = inFeatures.Substring(0, inFeatures.Length - 1);

                accessFactory = new AccessWorkspaceFactoryClass();
                string work_folder = task.GetTaskFolder();

                if (!Directory.Exists(work_folder))
                {
                    return false;
                }

                // An existing CheckGeometry.mdb is reused through its workspace name; otherwise a
                // new personal geodatabase is created in the task folder. Both branches end as an
                // IWorkspaceName that is opened below.
                if (File.Exists(work_folder + "\\" + "CheckGeometry.mdb"))
                {
                    accessWorkspace = accessFactory.OpenFromFile(work_folder + "\\" + "CheckGeometry.mdb", 0);
                    pDataset = (IDataset)accessWorkspace;
                    accessWorkspaceNm = (IWorkspaceName)pDataset.FullName;
                }
                else
                {
                    accessWorkspaceNm = accessFactory.Create(work_folder, //Folder on disk that contains the personal geodatabase
                    "CheckGeometry",               //File name of the personal geodatabase
                    null,                                        //ESRI.ArcGIS.esriSystem.PropertySet do not need properties
                    0);
                }

                accessName = (IName)accessWorkspaceNm;

                //create a new personal geodatabase or open an existing one
                topoWks = (IWorkspace)accessName.Open();

                Geoprocessor pGP = new Geoprocessor();
                pGP.OverwriteOutput = true;
                CheckGeometry pCheckGeometry = new CheckGeometry();
                string strTableName = "ResultTable";

                pCheckGeometry.in_features = inFeatures;
                pCheckGeometry.out_table = topoWks.PathName + "\\" + strTableName;

                pGP.Execute(pCheckGeometry, null);

                bool isError = false;
                string strMsg = string.Empty;

                // Any geoprocessor message that contains "ERROR" in any letter case marks the run
                // as failed, and the result table is then not read.
                for (int i = 0; i < pGP.MessageCount; i++)
                {
                    strMsg = pGP.GetMessage(i);
                    if (strMsg.ToUpper().IndexOf("ERROR") >= 0)
                    {
                        isError = true;
                        break;
                    }
                }

                if (!isError)
                {
                    // Reading one row is enough: any row in the result table means at least one
                    // geometry problem, and the flag goes back to CheckGeometry.
                    ITable pTable = ((IFeatureWorkspace)topoWks).OpenTable(strTableName);
                    ICursor pCursor = pTable.Search(null, false);
                    IRow pRow = pCursor.NextRow();

                    if (pRow != null)
                    {
                        isHaveError = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }

            return true;
        }

        //获取点的地址位置
        private ErrorLoactionInfo GetLoacation(IFeature f)
        {
            // Wraps the feature's shape in a marker, polygon or line element that matches its
            // geometry type, and records the element type. Other geometry types leave Element
            // null. The global check projection, when set, becomes the spatial reference.
            // Exceptions are logged and give null.
            try
            {
                ErrorLoactionInfo loaInfo = new ErrorLoactionInfo();
                IElement e = null;

                switch (f.Shape.GeometryType)
                {
                    case esriGeometryType.esriGeometryPoint:
                        e = new MarkerElement();
                        e.Geometry = f.Shape;

                        loaInfo.ElementType = enumElementType.MarkerElement;
                        break;
                    case esriGeometryType.esriGeometryPolygon:
                        e = new PolygonElement();
                        e.Geometry = f.Shape;

                        loaInfo.ElementType = enumElementType.PolygonElement;
                        break;
                    case esriGeometryType.esriGeometryPolyline:
                        e = new LineElement();
                        e.Geometry = f.Shape;

                        loaInfo.ElementType = enumElementType.LineElement;
                        break;
                }

                if (ApplicationUtility.CheckPrjInfo != null)
                {
                    loaInfo.SpatialReference = ApplicationUtility.CheckPrjInfo;
                }
                loaInfo.Element = e;
                return loaInfo;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// Loads the gallery with only the bundled Template\ESRI.ServerStyle file and returns its
        /// "Arrow1" marker rotated to 360 minus the angle: 90 becomes 270. When the style has no
        /// such marker or reading it fails, the fallback is a 10-point cross in RGB (220, 220, 250)
        /// that uses the angle as given, not inverted. The style file is reloaded on every call.
        /// </summary>
        private ISymbol GetPointSymbolByAngle(double angle)
        {
            string path = System.Windows.Forms.Application.StartupPath + "\\" + "Template" + "\\" + "ESRI.ServerStyle";
            Dictionary<string, ESRI.ArcGIS.Display.IStyleGalleryItem> dicSym = new Dictionary<string, ESRI.ArcGIS.Display.IStyleGalleryItem>();
            ESRI.ArcGIS.Display.IStyleGallery pStyleGallery = new ESRI.ArcGIS.Display.ServerStyleGallery() as ESRI.ArcGIS.Display.IStyleGallery;

            ESRI.ArcGIS.Display.IStyleGalleryStorage pStyleGalleryStorage = pStyleGallery as ESRI.ArcGIS.Display.IStyleGalleryStorage;
            string sServerStylePath = Application.StartupPath + "\\" + "Template" + "\\" + "ESRI.ServerStyle";
            // Files are removed from the last index down, so each removal leaves the indices still
            // to visit unchanged.
            for (int i = pStyleGalleryStorage.FileCount - 1; i >= 0; i--)
            {
                string strFile = pStyleGalleryStorage.get_File(i);
                pStyleGalleryStorage.RemoveFile(strFile);
            }
            pStyleGalleryStorage.AddFile(sServerStylePath);


            dicSym.Clear();
            ESRI.ArcGIS.Display.IEnumStyleGalleryItem enumStyleItem = null;
            try
            {
                enumStyleItem = pStyleGallery.get_Items("Marker Symbols", "", "");

                enumStyleItem.Reset();

                ESRI.ArcGIS.Display.IStyleGalleryItem pStyleItem = enumStyleItem.Next();
                while (pStyleItem != null)
                {
                    if (pStyleItem.Name == "Arrow1")
                    {
                        ESRI.ArcGIS.Display.IMarkerSymbol pMarkerSym = pStyleItem.Item as ESRI.ArcGIS.Display.IMarkerSymbol;
                        pMarkerSym.Angle = 360d - angle;
                        return pMarkerSym as ISymbol;
                    }
                    pStyleItem = enumStyleItem.Next();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            ISimpleMarkerSymbol simpleMarkerSym = new SimpleMarkerSymbol();
            IRgbColor rgbColor = new RgbColor();
            rgbColor.Blue = 250;
            rgbColor.Red = 220;
            rgbColor.Green = 220;
            simpleMarkerSym.Color = rgbColor;
            simpleMarkerSym.Size = 10;
            simpleMarkerSym.Angle = angle;
            simpleMarkerSym.Style = esriSimpleMarkerStyle.esriSMSCross;

            return simpleMarkerSym as ISymbol;
        }

        //获取角度属性
        private double GetAngle(IFeature pFeature, string fldName)
        {
            double value = 0d;

            try
            {
                int idx = pFeature.Fields.FindField(fldName);
                if (idx != -1)
                {
                    object valueSrc = pFeature.get_Value(idx);
                    if (valueSrc != null)
                    {
                        try
                        {
                            value = Convert.ToDouble(valueSrc);
                        }
                        catch
                        {
                            value = 0d;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return value;
        }

        /// <summary>
        /// Resets the gallery to the bundled style file in the same way as GetPointSymbolByAngle
        /// and returns the line symbol named "Arrow Right Middle Empty", unrotated. It returns null
        /// when the style has no such symbol or reading it fails.
        /// </summary>
        private ISymbol GetPositionLineSym()
        {
            string path = System.Windows.Forms.Application.StartupPath + "\\" + "Template" + "\\" + "ESRI.ServerStyle";
            Dictionary<string, ESRI.ArcGIS.Display.IStyleGalleryItem> dicSym = new Dictionary<string, ESRI.ArcGIS.Display.IStyleGalleryItem>();
            ESRI.ArcGIS.Display.IStyleGallery pStyleGallery = new ESRI.ArcGIS.Display.ServerStyleGallery() as ESRI.ArcGIS.Display.IStyleGallery;

            ESRI.ArcGIS.Display.IStyleGalleryStorage pStyleGalleryStorage = pStyleGallery as ESRI.ArcGIS.Display.IStyleGalleryStorage;
            string sServerStylePath = Application.StartupPath + "\\" + "Template" + "\\" + "ESRI.ServerStyle";
            for (int i = pStyleGalleryStorage.FileCount - 1; i >= 0; i--)
            {
                string strFile = pStyleGalleryStorage.get_File(i);
                pStyleGalleryStorage.RemoveFile(strFile);
            }
            pStyleGalleryStorage.AddFile(sServerStylePath);


            dicSym.Clear();

            ESRI.ArcGIS.Display.IEnumStyleGalleryItem enumStyleItem = null;
            try
            {
                enumStyleItem = pStyleGallery.get_Items("Line Symbols", "", "");
                enumStyleItem.Reset();

                ESRI.ArcGIS.Display.IStyleGalleryItem pStyleItem = enumStyleItem.Next();
                while (pStyleItem != null)
                {
                    if (pStyleItem.Name == "Arrow Right Middle Empty")
                    {
                        ESRI.ArcGIS.Display.ILineSymbol LineSym = pStyleItem.Item as ESRI.ArcGIS.Display.ILineSymbol;
                        return LineSym as ISymbol;
                    }
                    pStyleItem = enumStyleItem.Next();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns null when nobody handles GetMainFormEvent.
        /// </summary>
        private Form GetMainForm()
        {
            if (GetMainFormEvent != null)
            {
                return GetMainFormEvent();
            }
            return null;
        }

        /// <summary>
        /// Does nothing without a container or outside auto-check mode. Otherwise
        /// ucBatchExcuteRuntime ends up as a new control bound to _currentTaskContainer, with its
        /// close, result, function and close-auto-check events wired to this class.
        /// InitTaskContainer returning false, or an exception, leads to a failure message.
        /// </summary>
        private void AddTaskContainerToUI()
        {
            if (_currentTaskContainer == null)
            {
                return;
            }

            if (_operationType != enumCheckErrorType.AutoCheck)
            {
                return;
            }

            try
            {
                if (ucBatchExcuteRuntime == null)
                {
                    ucBatchExcuteRuntime = new UCBatchExcuteRuntime();
                    ucBatchExcuteRuntime.onNotifyClosed += new UCBatchExcuteRuntime.NotifyClosedEventHandler(ucBatchExcuteRuntime_onNotifyClosed);
                    ucBatchExcuteRuntime.ReturnCheckResult += new UCBatchExcuteRuntime.CheckResultEventHandler(ucBatchExcuteRuntime_ReturnCheckResult);
                    ucBatchExcuteRuntime.OnFunctionExcuteEvent += new UCBatchExcuteRuntime.OnFunctionExcute(ucBatchExcuteRuntime_OnFunctionExcuteEvent);
                    ucBatchExcuteRuntime.onCloseUCAutoCheck += new UCBatchExcuteRuntime.CloseUCAutoCheckEventHandler(ucBatchExcuteRuntime_CloseUCAutoCheck);
                }
                // A fresh control replaces the field on every call, so ShowAutoCheckForm always
                // hosts a control built for the container current at that moment.
                ucBatchExcuteRuntime = new UCBatchExcuteRuntime();
                ucBatchExcuteRuntime.onNotifyClosed += new UCBatchExcuteRuntime.NotifyClosedEventHandler(ucBatchExcuteRuntime_onNotifyClosed);
                ucBatchExcuteRuntime.ReturnCheckResult += new UCBatchExcuteRuntime.CheckResultEventHandler(ucBatchExcuteRuntime_ReturnCheckResult);
                ucBatchExcuteRuntime.OnFunctionExcuteEvent += new UCBatchExcuteRuntime.OnFunctionExcute(ucBatchExcuteRuntime_OnFunctionExcuteEvent);
                ucBatchExcuteRuntime.onCloseUCAutoCheck += new UCBatchExcuteRuntime.CloseUCAutoCheckEventHandler(ucBatchExcuteRuntime_CloseUCAutoCheck);

                ucBatchExcuteRuntime.TaskContainer = _currentTaskContainer;
                ucBatchExcuteRuntime.Dock = DockStyle.Fill;

                bool isItemMultiProcess = ConfigurationManager.AppSettings["IsItemMultiProcess"] == "true" ? true : false;

                if (!ucBatchExcuteRuntime.InitTaskContainer())
                {
                    DevMessageUtil.ShowMessageDialog(string.Format("初始化批量检查{0}失败！", "任务"));
                    return;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                DevMessageUtil.ShowMessageDialog(string.Format("初始化批量检查{0}失败！原因：{1}", "任务", ex.Message));
            }
        }

        /// <summary>
        /// Unlike the parameterless overload, this one adopts the given container as
        /// _currentTaskContainer. It wires three events, without onCloseUCAutoCheck, and places the
        /// new control on _pnlMain only when InitTaskContainer succeeds.
        /// </summary>
        private void AddTaskContainerToUI(CheckTaskContainer curTaskContainer)
        {
            if (curTaskContainer == null)
            {
                return;
            }

            if (_operationType != enumCheckErrorType.AutoCheck)
            {
                return;
            }

            try
            {
                _currentTaskContainer = curTaskContainer;

                ucBatchExcuteRuntime = new UCBatchExcuteRuntime();
                ucBatchExcuteRuntime.TaskContainer = curTaskContainer;
                ucBatchExcuteRuntime.Dock = DockStyle.Fill;

                ucBatchExcuteRuntime.onNotifyClosed += new UCBatchExcuteRuntime.NotifyClosedEventHandler(ucBatchExcuteRuntime_onNotifyClosed);
                ucBatchExcuteRuntime.ReturnCheckResult += new UCBatchExcuteRuntime.CheckResultEventHandler(ucBatchExcuteRuntime_ReturnCheckResult);
                ucBatchExcuteRuntime.OnFunctionExcuteEvent += new UCBatchExcuteRuntime.OnFunctionExcute(ucBatchExcuteRuntime_OnFunctionExcuteEvent);

                if (ucBatchExcuteRuntime.InitTaskContainer())
                {
                    _pnlMain.Controls.Add(ucBatchExcuteRuntime);
                    ucBatchExcuteRuntime.BringToFront();
                }
                else
                {
                    DevMessageUtil.ShowMessageDialog(string.Format("初始化批量检查{0}失败！", "任务"));
                    return;
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                DevMessageUtil.ShowMessageDialog(string.Format("初始化批量检查{0}失败！原因：{1}", "任务", ex.Message));
            }
        }

        /// <summary>
        /// The task list control is created once, with its mode and events, and placed in
        /// _dockTasks, whose visibility is forced on. Each call adds the container's tasks to the
        /// tree and opens the first task through ucTaskList_OnTaskDbClick. An empty container
        /// throws there and is logged.
        /// </summary>
        private void AddTaskList(CheckTaskContainer curTaskContainer, enumCheckErrorType operationType)
        {
            try
            {
                if (curTaskContainer == null)
                {
                    return;
                }

                if (_ucTaskList == null)
                {
                    _ucTaskList = new UCTaskList();
                    _ucTaskList.OperationType = operationType;
                    _ucTaskList.Dock = DockStyle.Fill;
                    _ucTaskList.OnTaskDbClickEx += new TaskDbClickExEventHandler(ucTaskList_OnTaskDbClick);
                    _ucTaskList.NotityArtiCheckEx += new NotityArtiCheckExEventHandler(ucTaskList_NotityArtiCheck);
                    _ucTaskList.OnAddTaskDataEvent += new OnAddTaskDataEventHandler(ucTaskList_OnAddTaskDataEvent);

                    _dockTasks.Controls.Add(_ucTaskList);
                    if (_dockTasks.Visibility != DockVisibility.Visible)
                    {
                        _dockTasks.Visibility = DockVisibility.Visible;
                    }
                }

                _ucTaskList.AddTask2Tree(curTaskContainer);

                ucTaskList_OnTaskDbClick(curTaskContainer.Tasks[0], operationType);

                if (_dockPanel2 != null)
                {
                    _dockPanel2.ActiveChild = _dockTasks;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        private void ucTaskList_OnAddTaskDataEvent(EnumCheckObjectType type, CheckTask task)
        {
            // MateDataType (元数据) loads all task data in layer order; MetaDataTypeDLG (the
            // metadata file) opens the metadata viewer; any other type loads only matching data.
            if (type == EnumCheckObjectType.MateDataType)
            {
                AddTaskData2Map(task);
            }
            else if (type == EnumCheckObjectType.MetaDataTypeDLG)
            {
                FormMetaView frmMetaView = new FormMetaView();
                frmMetaView.InitObject(task);
                frmMetaView.ShowDialog();
            }
            else
            {
                AddTaskData2Map(type, task);
            }

            //叠加后刷新地图
            UCMapPreViewControl.ExecuteCommand(enumGwAeTool.cmdRedrawmap.ToString());
        }

        private void ViewMetadata()
        {
        }

        /// <summary>
        /// Shows the global runtime's task container in the task list in the current mode.
        /// </summary>
        private void ShowTaskList()
        {
            CheckTaskContainer tskContainer = ApplicationUtility.CurrentRuntime.TaskContainer;

            AddTaskList(tskContainer, _operationType);
        }

        /// <summary>
        /// If the runtime already holds this task instance with the same Version, only the view is
        /// refreshed. Otherwise the task is opened and the error database is pointed at the task
        /// folder's error.mdb before the runtime switches. Old graphics are cleared, ShowMapControl
        /// reloads the views, the check-result control is reloaded and listeners are told.
        /// _ucCheckResult must exist, which InitTaskUI ensures.
        /// </summary>
        private void ChangeTask(CheckTask task, enumCheckErrorType operationType)
        {
            //切换task时，判定task是否发生改变，没发生改变则不再切换task操作
            if (ApplicationUtility.CurrentRuntime.CurrentTask != null && ApplicationUtility.CurrentRuntime.CurrentTask == task &&
                ApplicationUtility.CurrentRuntime.CurrentTask.Version == task.Version)
            {
                ShowMapControl(task, operationType);

                return;
            }

            task.Open();
            string dbPath = task.GetTaskFolder() + "\\" + "error.mdb";
            // The database switch comes before ShowMapControl, so the error lists it reloads are
            // read with the new task's error database in place.
            CommonUtil.InitDB(dbPath);

            ApplicationUtility.CurrentRuntime.CurrentTask = task;
            //刷新显示
            ClearElements();
            ShowMapControl(task, operationType);
            _ucCheckResult.InitObjects(task);

            if (OnCurrentTaskChanged != null)
            {
                OnCurrentTaskChanged(task);
            }
        }

        /// <summary>
        /// Same as the clear-graphics button but without redrawing; ChangeTask redraws through the
        /// views it reloads.
        /// </summary>
        private void ClearElements()
        {
            IGraphicsContainer pGraphicsConatiner = _ucMapPreViewControl.UCMapPreview.MapControl.GwMapControl.ActiveView.GraphicsContainer;
            if (pGraphicsConatiner == null)
            {
                return;
            }

            pGraphicsConatiner.Reset();
            IElement pElement = pGraphicsConatiner.Next();
            if (pElement == null)
            {
                return;
            }

            pGraphicsConatiner.DeleteAllElements();
        }

        /// <summary>
        /// Reloads the map schema, records the task as _currentTask, shows the error dock, reloads
        /// the error results for the mode and clears the error list. In manual-check mode the list
        /// is also bound to the task so that new findings go to it.
        /// </summary>
        private void ShowMapControl(CheckTask task, enumCheckErrorType operationType)
        {
            _ucMapPreViewControl.ReloadMapSchema();

            this._currentTask = task;

            ShowSomeDock();

            _ucMapPreViewControl.InitErrorResultList(task, operationType);
            _ucErrorList.ClearError();

            if (operationType == enumCheckErrorType.ArticialCheck)
            {
                _ucErrorList.CurrentTask = task;
            }
        }

        /// <summary>
        /// Clears all map layers, then loads only the task's data objects that match the requested
        /// type. A vector request loads vector workspaces. Either raster request loads both DOM and
        /// DEM objects, so asking for DEM also adds the task's DOM rasters. Errors such as a null
        /// data list are logged, and layers already added stay.
        /// </summary>
        private void AddTaskData2Map(EnumCheckObjectType type, CheckTask tsk)
        {
            IRasterDataset pRasterDataset = null;
            IWorkspace wsp = null;

            try
            {
                _mapControl.ClearLayers();
                if (tsk != null && tsk.DataObjectLst.Count > 0)
                {
                    foreach (GwDataObject dataObject in tsk.DataObjectLst)
                    {
                        switch (dataObject.CheckObjectType)
                        {
                            case EnumCheckObjectType.VectorType:
                                if (type == EnumCheckObjectType.VectorType)
                                {
                                    wsp = dataObject.DataSourceLink.DLGDataSource.Workspace;
                                    AddFeatureClasses(wsp);
                                }
                                break;
                            case EnumCheckObjectType.RasterDOMType:
                                if (type == EnumCheckObjectType.RasterDEMType || type == EnumCheckObjectType.RasterDOMType)
                                {
                                    pRasterDataset = (dataObject.DataSourceLink.DOMDataSource as RasterDataSource).GetRasterDataset();
                                    AddRasterLayer(pRasterDataset);
                                }
                                break;
                            case EnumCheckObjectType.RasterDEMType:
                                if (type == EnumCheckObjectType.RasterDEMType || type == EnumCheckObjectType.RasterDOMType)
                                {
                                    pRasterDataset = (dataObject.DataSourceLink.DEMDataSource as RasterDataSource).GetRasterDataset();
                                    AddRasterLayer(pRasterDataset);
                                }
                                break;
                            case EnumCheckObjectType.MetaDataTypeDEM:
                                break;
                            case EnumCheckObjectType.MetaDataTypeDOM:
                                break;
                            case EnumCheckObjectType.MetaDataTypeDLG:
                                break;
                            case EnumCheckObjectType.OtherDataType:
                                break;
                            case EnumCheckObjectType.MateDataType:
                                break;
                            case EnumCheckObjectType.CatalogType:
                                break;
                            case EnumCheckObjectType.MetaDataTypeDRG:
                                break;
                            case EnumCheckObjectType.TableType:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 根据数据初始化图层叠加时的图层排序
        /// </summary>
        /// <param name="wks"></param>
        private void AddFeatureClasses(IWorkspace wks)
        {
            List<IFeatureClass> lstFeature = null;
            IFeatureLayer pFeatureLayer = null;
            try
            {
                lstFeature = GetFeatureClasses(wks);

                SetMapSpatialReferenceByWSP(wks);

                ResortFeatureClass(ref lstFeature);

                foreach (IFeatureClass pFeatureClass in lstFeature)
                {
                    if (pFeatureClass.FeatureType == esriFeatureType.esriFTSimple)
                    {
                        pFeatureLayer = new FeatureLayer();
                    }
                    else if (pFeatureClass.FeatureType == esriFeatureType.esriFTAnnotation)
                    {
                        pFeatureLayer = new FDOGraphicsLayer();
                    }

                    pFeatureLayer.FeatureClass = pFeatureClass;
                    pFeatureLayer.Name = pFeatureClass.AliasName;
                    _mapControl.AddLayer(pFeatureLayer, 0);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureLayer);
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(lstFeature);
            }
        }

        /// <summary>
        /// Looks at the first standalone feature class and, failing that, the first feature
        /// dataset. When its spatial reference is not in the list of available references, the
        /// reference is saved as "&lt;name&gt;.prj" in the coordinate system folder and set on the
        /// preview, and the method returns. A reference already in the list is neither saved nor
        /// set. Errors are logged.
        /// </summary>
        private void SetMapSpatialReferenceByWSP(IWorkspace wks)
        {
            ISpatialReference spatialReference = null;
            IList lstSpatial = SpatialReferenceUtil.GetAvailableSpatialReferences();
            string coordSysPath = Valralia.ADF.MIS.Utility.Core.PathManagerUtil.GetPath_CoordinateSystem();
            IEnumDataset pEnumDt = null;
            IDataset pDt = null;

            try
            {
                pEnumDt = wks.get_Datasets(esriDatasetType.esriDTFeatureClass);

                pDt = pEnumDt.Next();
                if (pDt != null)
                {
                    spatialReference = (pDt as IGeoDataset).SpatialReference;
                    if (spatialReference != null && !lstSpatial.Contains(spatialReference))
                    {
                        SpatialReferenceUtil.SaveSpatialReference(spatialReference, System.IO.Path.Combine(coordSysPath, spatialReference.Name + ".prj"));
                        _ucMapPreViewControl.UCMapPreview.SetSpatialReference(spatialReference);
                        return;
                    }
                }

                pEnumDt = wks.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                pDt = pEnumDt.Next();
                if (pDt != null)
                {
                    spatialReference = (pDt as IGeoDataset).SpatialReference;
                    if (spatialReference != null && !lstSpatial.Contains(spatialReference))
                    {
                        SpatialReferenceUtil.SaveSpatialReference(spatialReference, System.IO.Path.Combine(coordSysPath, spatialReference.Name + ".prj"));
                        _ucMapPreViewControl.UCMapPreview.SetSpatialReference(spatialReference);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Rebuilds the caller's list in place as polygons, polylines, points and multipoints, then
        /// annotation, keeping the original order within each group. Annotation is tested first, so
        /// its shape type does not matter. Classes of any other shape type are dropped from the
        /// list.
        /// </summary>
        private void ResortFeatureClass(ref List<IFeatureClass> lstFC)
        {
            try
            {
                if (lstFC == null)
                {
                    return;
                }

                List<IFeatureClass> lstPtAndGt = new List<IFeatureClass>();
                List<IFeatureClass> lstPolyline = new List<IFeatureClass>();
                List<IFeatureClass> lstPolygon = new List<IFeatureClass>();
                List<IFeatureClass> lstAnno = new List<IFeatureClass>();

                foreach (IFeatureClass fc in lstFC)
                {
                    if (fc.FeatureType == esriFeatureType.esriFTAnnotation)
                    {
                        lstAnno.Add(fc);
                    }
                    else if (fc.ShapeType == esriGeometryType.esriGeometryPoint || fc.ShapeType == esriGeometryType.esriGeometryMultipoint)
                    {
                        lstPtAndGt.Add(fc);
                    }
                    else if (fc.ShapeType == esriGeometryType.esriGeometryPolyline)
                    {
                        lstPolyline.Add(fc);
                    }
                    else if (fc.ShapeType == esriGeometryType.esriGeometryPolygon)
                    {
                        lstPolygon.Add(fc);
                    }

                }

                lstFC.Clear();
                lstFC.AddRange(lstPolygon);
                lstFC.AddRange(lstPolyline);
                lstFC.AddRange(lstPtAndGt);
                lstFC.AddRange(lstAnno);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 排序数据
        /// </summary>
        /// <param name="lstDataObject"></param>
        private void ResortDataObject(ref List<GwDataObject> lstDataObject)
        {
            if (lstDataObject == null)
            {
                return;
            }

            List<GwDataObject> lstDlg = new List<GwDataObject>();
            List<GwDataObject> lstDom = new List<GwDataObject>();
            List<GwDataObject> lstOther = new List<GwDataObject>();

            foreach (GwDataObject dataObject in lstDataObject)
            {
                switch (dataObject.CheckObjectType)
                {
                    case EnumCheckObjectType.VectorType:
                        lstDlg.Add(dataObject);
                        break;
                    case EnumCheckObjectType.RasterDOMType:
                    case EnumCheckObjectType.RasterDEMType:
                        lstDom.Add(dataObject);
                        break;
                    case EnumCheckObjectType.MetaDataTypeDEM:
                    case EnumCheckObjectType.MetaDataTypeDOM:
                    case EnumCheckObjectType.MetaDataTypeDLG:
                    case EnumCheckObjectType.MetaDataTypeDRG:
                    case EnumCheckObjectType.OtherDataType:
                        lstOther.Add(dataObject);
                        break;
                    case EnumCheckObjectType.MateDataType:
                        break;
                    case EnumCheckObjectType.CatalogType:
                        break;
                    case EnumCheckObjectType.TableType:
                        break;
                }
            }

            // The list is cleared and refilled in place, so the caller's list object changes. The
            // order is the metadata files and other data, then DOM/DEM, then DLG. Metadata,
            // catalog and table objects are not re-added.
            lstDataObject.Clear();
            lstDataObject.AddRange(lstOther);
            lstDataObject.AddRange(lstDom);
            lstDataObject.AddRange(lstDlg);
        }

        /// <summary>
        /// The layer is named after the dataset's file name without extension, so "D:\img\a.tif"
        /// gives "a". It is inserted at index 0, above the existing layers. Errors are logged.
        /// </summary>
        private void AddRasterLayer(IRasterDataset rdt)
        {
            IRasterLayer rLayer = null;
            try
            {
                rLayer = new RasterLayer();

                rLayer.CreateFromDataset(rdt);
                rLayer.Name = System.IO.Path.GetFileNameWithoutExtension(rdt.CompleteName);

                _mapControl.AddLayer(rLayer, 0);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(rLayer);
            }
        }

        /// <summary>
        /// Clears all layers and loads every vector and raster data object of the task in sorted
        /// order. Each later layer is inserted on top, so rasters are added first and vectors end
        /// above them.
        /// </summary>
        private void AddTaskData2Map(CheckTask tsk)
        {
            IWorkspace wsp = null;

            IRasterDataset pRasterDataset = null;
            try
            {
                _mapControl.ClearLayers();
                if (tsk != null && tsk.DataObjectLst.Count > 0)
                {
                    List<GwDataObject> lstGwDataObject = new List<GwDataObject>(tsk.DataObjectLst);

                    // ResortDataObject works on a copy, so the task keeps all its data objects.
                    ResortDataObject(ref lstGwDataObject);

                    foreach (GwDataObject dataObject in lstGwDataObject)
                    {

                        switch (dataObject.CheckObjectType)
                        {
                            case EnumCheckObjectType.VectorType:
                                wsp = dataObject.DataSourceLink.DLGDataSource.Workspace;
                                AddFeatureClasses(wsp);
                                break;
                            case EnumCheckObjectType.RasterDOMType:
                                pRasterDataset = (dataObject.DataSourceLink.DOMDataSource as RasterDataSource).GetRasterDataset();
                                AddRasterLayer(pRasterDataset);
                                break;
                            case EnumCheckObjectType.RasterDEMType:
                                pRasterDataset = (dataObject.DataSourceLink.DEMDataSource as RasterDataSource).GetRasterDataset();
                                AddRasterLayer(pRasterDataset);
                                break;
                            case EnumCheckObjectType.MetaDataTypeDEM:
                                break;
                            case EnumCheckObjectType.MetaDataTypeDOM:
                                break;
                            case EnumCheckObjectType.MetaDataTypeDLG:
                                break;
                            case EnumCheckObjectType.OtherDataType:
                                break;
                            case EnumCheckObjectType.MateDataType:
                                break;
                            case EnumCheckObjectType.CatalogType:
                                break;
                            case EnumCheckObjectType.MetaDataTypeDRG:
                                break;
                            case EnumCheckObjectType.TableType:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Empties both lists, then shows a multi-select dialog limited to file-geodatabase feature
        /// and raster datasets and shapefiles. Each chosen feature class or raster dataset is
        /// opened by name. A raster that does not open by name is retried by file path. If it still
        /// fails, the loop stops and the remaining choices are skipped, while items already added
        /// stay. Cancelling leaves both lists empty.
        /// </summary>
        private void OpenFiles()
        {
            try
            {
                if (m_lstRasterDataset == null)
                {
                    m_lstRasterDataset = new ArrayList();
                }
                if (m_lstFeatureClass == null)
                {
                    m_lstFeatureClass = new ArrayList();
                }
                m_lstRasterDataset.Clear();
                m_lstFeatureClass.Clear();

                GwOpenDataDialog openDataDlg = new GwOpenDataDialog();
                openDataDlg.AddFilter(enumFilter.File_GDb_Feature_dataset);
                openDataDlg.AddFilter(enumFilter.File_GDb_Raster_dataset);
                openDataDlg.AddFilter(enumFilter.SHP_File);
                openDataDlg.AddFilter(enumFilter.SHP_Feature_Class);
                openDataDlg.Title = "选择数据";
                openDataDlg.AllowMultiSelect = true;
                openDataDlg.RestoreLocation = true;

                IGWObjectArray objArr = null;
                if (openDataDlg.ShowDialog() == DialogResult.OK)
                {
                    objArr = openDataDlg.Selection;
                }

                if (objArr == null || objArr.Count == 0)
                {
                    return;
                }

                IGWObject obj = null;
                IName objName = null;
                IDatasetName ddName = null;
                IFeatureClass pFeatureClass = null;
                IRasterDataset pRasterDataset = null;

                for (int i = 0; i < objArr.Count; i++)
                {
                    obj = objArr[i];

                    if (obj.DatasetType == esriDatasetType.esriDTFeatureClass)
                    {
                        ddName = (IDatasetName)obj.DatasetName;
                        objName = (IName)ddName;
                        pFeatureClass = (IFeatureClass)objName.Open();

                        m_lstFeatureClass.Add(pFeatureClass);
                    }
                    else if (obj.DatasetType == esriDatasetType.esriDTRasterDataset)
                    {
                        ddName = (IDatasetName)obj.DatasetName;
                        objName = (IName)ddName;
                        pRasterDataset = (IRasterDataset)objName.Open();

                        if (pRasterDataset == null)
                        {
                            pRasterDataset = OpenRasterDataset(obj.FullName);
                        }

                        if (pRasterDataset == null)
                        {
                            return;
                        }

                        m_lstRasterDataset.Add(pRasterDataset);
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 打开影像数据
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static IRasterDataset OpenRasterDataset(string filepath)
        {
            IWorkspaceFactory pRasterWorkspaceFactory = null;
            IRasterWorkspace rasterWorkspace = null;
            IRasterDataset rasterDataSet = null;

            try
            {
                string workspace = System.IO.Path.GetDirectoryName(filepath);
                string filename = System.IO.Path.GetFileName(filepath);

                pRasterWorkspaceFactory = new RasterWorkspaceFactoryClass();
                rasterWorkspace = pRasterWorkspaceFactory.OpenFromFile(workspace, 0) as IRasterWorkspace;
                rasterDataSet = rasterWorkspace.OpenRasterDataset(filename);

                return rasterDataSet;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// get all feature classes in workspace
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <returns></returns>
        private List<IFeatureClass> GetFeatureClasses(IWorkspace pWorkspace)
        {
            List<IFeatureClass> lstFC = new List<IFeatureClass>();
            IEnumDataset pEnumDT = null;
            IDataset pDT = null;

            try
            {
                pEnumDT = pWorkspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
                pDT = pEnumDT.Next();
                while (pDT != null)
                {
                    lstFC.Add(pDT as IFeatureClass);
                    pDT = pEnumDT.Next();
                }


                pEnumDT = pWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                pDT = pEnumDT.Next();
                IEnumDataset pEnumDTInDataset = null;
                IDataset pDTInDataset = null;

                while (pDT != null)
                {
                    pEnumDTInDataset = pDT.Subsets;
                    pDTInDataset = pEnumDTInDataset.Next();

                    while (pDTInDataset != null)
                    {
                        // Topologies, relationship classes and other subsets that are not feature
                        // classes are skipped so only layer-capable datasets go into the list.
                        if (!(pDTInDataset is IFeatureClass))
                        {
                            pDTInDataset = pEnumDTInDataset.Next();
                            continue;
                        }

                        lstFC.Add(pDTInDataset as IFeatureClass);
                        pDTInDataset = pEnumDTInDataset.Next();
                    }

                    pDT = pEnumDT.Next();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return lstFC;
        }

        

        /// <summary>
        /// The only dock this shows is the error list.
        /// </summary>
        private void ShowSomeDock()
        {
            _dockPnlErrorList.Visibility = DockVisibility.Visible;
        }

        private void HideSomeDock()
        {
        }

        /// <summary>
        /// A null button is ignored, so the host can pass a button that is not on the ribbon.
        /// InitOutPut and InitRulesView do the same.
        /// </summary>
        public void InitSysHelp(BarButtonItem btnHelp)
        {
            if (btnHelp != null)
            {
                btnHelp.ItemClick += new ItemClickEventHandler(btnHelp_ItemClick);
            }
        }

        public void InitOutPut(BarButtonItem btnOutPut)
        {
            if (btnOutPut != null)
            {
                btnOutPut.ItemClick += new ItemClickEventHandler(btnOutPut_ItemClick);
            }
        }

        /// <summary>
        /// Opens the export form for all container tasks, without the save-as option. When the form
        /// closes with Cancel, the catalog is rebuilt for the current task. The cast with as gives
        /// null when Tasks is not a List&lt;CheckTask&gt;.
        /// </summary>
        private void btnOutPut_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                List<CheckTask> list = _currentTaskContainer.Tasks as List<CheckTask>;

                FormTaskExport fmTaskExport = new FormTaskExport();
                fmTaskExport.IsShowSaveAs = false;
                fmTaskExport.InitObjects(list, false);
                fmTaskExport.StartPosition = FormStartPosition.CenterScreen;
                if (fmTaskExport.ShowDialog() == DialogResult.Cancel)
                {
                    _ucMapPreViewControl.ucTaskCatalog.InitTaskDirectory(this.CurrentTask);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex.ToString());
                ProgressBarUtil.StopProgressBar();
            }
        }

        /// <summary>
        /// Process.Start with a file path opens the help file with the program Windows associates
        /// with it.
        /// </summary>
        private void btnHelp_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                string filePath = System.Windows.Forms.Application.StartupPath + "\\" + CONST_HELP;
                if (!File.Exists(filePath))
                {
                    DevMessageUtil.ShowMessageDialog("文件不存在。");
                    return;
                }

                System.Diagnostics.Process.Start(filePath);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex.ToString());
            }
        }

        public void InitRulesView(BarButtonItem btnCheckRulesView)
        {
            if (btnCheckRulesView != null)
            {
                btnCheckRulesView.ItemClick += new ItemClickEventHandler(btnCheckRulesView_ItemClick);
            }
        }

        private void btnCheckRulesView_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                string filePath = System.Windows.Forms.Application.StartupPath + "\\" + CONST_RULEVIEW;
                if (!File.Exists(filePath))
                {
                    DevMessageUtil.ShowMessageDialog("文件不存在。");
                    return;
                }

                System.Diagnostics.Process.Start(filePath);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex.ToString());
            }
        }

        /// <summary>
        /// Reads the layer-to-GB-code table from the configuration file. For each visible layer
        /// that has a GB field and whose dataset name is a key, it selects the listed codes and
        /// draws an Angle-rotated arrow on each point and an arrow line on each polyline. Existing
        /// graphics are removed first. It returns false only when no layer is visible. Any
        /// exception is logged, stops the loop and still gives true.
        /// </summary>
        private bool SymbolFeatures(string path)
        {
            try
            {
                IActiveView pActiveView = _ucMapPreViewControl.UCMapPreview.MapControl.MainMap.ActiveView;
                IMap pMap = _ucMapPreViewControl.UCMapPreview.MapControl.MainMap.Map;

                List<IFeatureClass> lstFJ1 = CommonUtil.GetAllVisibleLayersInMap(pMap);

                if (lstFJ1 == null || lstFJ1.Count == 0)
                {
                    DevMessageUtil.ShowMessageDialog("地图中没有显示的图层！");
                    return false;
                }

                Dictionary<string, List<string>> dicSymbolInfo = GetSymbolPointInfo(path);

                IGraphicsContainer gc = pActiveView as IGraphicsContainer;
                gc.DeleteAllElements();
                string strLayerName = string.Empty;
                string strDMs = string.Empty;
                int indexField = -1;
                IQueryFilter pQueryfilter = new QueryFilterClass();

                foreach (IFeatureClass fc in lstFJ1)
                {
                    indexField = fc.Fields.FindField("GB");
                    if (indexField != -1)
                    {
                        strLayerName = ((IDataset)fc).Name;
                        if (dicSymbolInfo.ContainsKey(strLayerName))
                        {
                            strDMs = string.Empty;

                            foreach (string strDM in dicSymbolInfo[strLayerName])
                            {
                                if (fc.Fields.get_Field(indexField).Type == esriFieldType.esriFieldTypeString)
                                {
                                    // Codes are quoted for string fields, with quotes doubled, and
                                    // unquoted for integer fields. Codes 4301 and 4302 on a string
                                    // field give "[GB] = '4301' OR [GB] = '4302'" once the
                                    // trailing " OR " is cut. For a field of another type, or a
                                    // key with no codes, strDMs stays empty and Substring throws
                                    // into the catch.
                                    strDMs += string.Format("[GB] = '{0}' OR ", strDM.Replace("'", "''"));
                                }
                                else if (fc.Fields.get_Field(indexField).Type == esriFieldType.esriFieldTypeInteger)
                                {
                                    strDMs += string.Format("[GB] = {0} OR ", strDM);
                                }
                            }

                            strDMs = strDMs.Substring(0, strDMs.Length - 4);

                            pQueryfilter.WhereClause = strDMs;

                            IFeatureCursor featurecursor = fc.Search(pQueryfilter, true);
                            IFeature feature = featurecursor.NextFeature();

                            while (feature != null)
                            {
                                if (feature.Shape.GeometryType == esriGeometryType.esriGeometryPoint)
                                {
                                    double angle = GetAngle(feature, "Angle");

                                    IMarkerElement pMarkerElement = new MarkerElement();
                                    pMarkerElement.Symbol = GetPointSymbolByAngle(angle) as IMarkerSymbol;
                                    IElement pElement = pMarkerElement as IElement;
                                    pElement.Geometry = feature.Shape;
                                    pElement.Draw(pActiveView.ScreenDisplay, new CancelTracker());
                                    gc.AddElement(pElement, 0);
                                    gc.UpdateElement(pElement);
                                }
                                else if (feature.Shape.GeometryType == esriGeometryType.esriGeometryPolyline)
                                {
                                    ILineElement pLineElement = new LineElement();
                                    pLineElement.Symbol = GetPositionLineSym() as ILineSymbol;
                                    IElement pElement = pLineElement as IElement;
                                    pElement.Geometry = feature.Shape;
                                    pElement.Draw(pActiveView.ScreenDisplay, new CancelTracker());
                                    gc.AddElement(pElement, 0);
                                    gc.UpdateElement(pElement);
                                }

                                feature = featurecursor.NextFeature();
                            }

                            // The feature cursor is released after each layer, so no open cursor
                            // remains from one layer to the next.
                            if (Marshal.IsComObject(featurecursor)) Marshal.ReleaseComObject(featurecursor);
                        }
                    }
                }

                pMap.ClearSelection();
                IEnvelope envelopeOrig = pActiveView.ScreenDisplay.DisplayTransformation.FittedBounds;
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, envelopeOrig);
                pActiveView.Refresh();

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return true;
        }

        /// <summary>
        /// Reads a GB2312 text file in which a line containing "[" starts a section named by the
        /// text between the brackets. Every other non-blank line adds its first space-separated
        /// token to the current section. "[roads]" followed by "4301 ramp" and "4302" gives {roads:
        /// [4301, 4302]}. A repeated section name throws from Add, and the sections read so far are
        /// returned.
        /// </summary>
        private Dictionary<string, List<string>> GetSymbolPointInfo(string path)
        {
            Dictionary<string, List<string>> dicSymbolInfo = new Dictionary<string, List<string>>();

            StreamReader fileReader = null;

            try
            {
                string strLine = "";
                string strKey = string.Empty;

                string[] strs = null;
                using (fileReader = new StreamReader(path, Encoding.GetEncoding("GB2312")))
                {
                    while ((strLine = fileReader.ReadLine()) != null)
                    {
                        if (strLine.Trim() == "")
                        {
                            continue;
                        }

                        if (strLine.Contains("["))
                        {
                            strKey = strLine.Substring(strLine.IndexOf('[') + 1, strLine.IndexOf(']') - strLine.IndexOf('[') - 1);
                            dicSymbolInfo.Add(strKey, new List<string>());
                            continue;
                        }
                        else
                        {
                            strs = strLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            if (strs != null | strs.Length == 0)
                            {
                                dicSymbolInfo[strKey].Add(strs[0]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                if (fileReader != null)
                {
                    fileReader.Close();
                    fileReader.Dispose();
                }
            }

            return dicSymbolInfo;
        }

        /// <summary>
        /// Exports the Word statistics for the current runtime task into a folder the user picks;
        /// cancelling returns at once. TaskVersion is fixed at 1 and the table name is ERRORINFO.
        /// GetMainForm must return a form, because its cursor is set here and in finally. Errors
        /// are shown in a dialog.
        /// </summary>
        private void Export2Word()
        {
            try
            {
                CheckTask task = ApplicationUtility.CurrentRuntime.CurrentTask;
                if (task == null)
                {
                    DevMessageUtil.ShowMessageDialog(string.Format("不存在检查{0}！", "任务"));
                    return;
                }
                int taskVersion = 1;

                FolderBrowserDialog sfd = new FolderBrowserDialog();
                if (sfd.ShowDialog() == DialogResult.Cancel) { return; }

                ProgressBarUtil.StartProgressBar(string.Format("正在导出检查{0}错误信息，请稍候...", "任务"));
                CheckErrorStatistic checkErrorStatistic = new CheckErrorStatistic();
                checkErrorStatistic.TableName = "ERRORINFO";
                checkErrorStatistic.TaskVersion = taskVersion;

                GetMainForm().Cursor = Cursors.WaitCursor;

                checkErrorStatistic.ExportWordStatisticTable(sfd.SelectedPath, task);
                
                ProgressBarUtil.StopProgressBar();

                DevMessageUtil.ShowMessageDialog("错误信息导出已完成！");
            }
            catch (Exception ex)
            {
                DevMessageUtil.ShowMessageDialog(ex.Message);
                return;
            }
            finally
            {
                ProgressBarUtil.StopProgressBar();
                GetMainForm().Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Asks for a .doc path, starting in the task's WorkPath with the task name. The bundled
        /// ErrorTemplate.doc is copied over that path, replacing any existing file, and the
        /// statistics are written into the copy.
        /// </summary>
        private void Export2WordGS()
        {
            try
            {
                CheckTask task = ApplicationUtility.CurrentRuntime.CurrentTask;
                if (task == null)
                {
                    DevMessageUtil.ShowMessageDialog(string.Format("不存在检查{0}！", "任务"));
                    return;
                }
                int taskVersion = 1;

                SaveFileDialog sfd = new SaveFileDialog();
                sfd.InitialDirectory = task.WorkPath;
                sfd.Filter = "Word文档(*.doc)|*.doc";
                sfd.FileName = task.Name;
                if (sfd.ShowDialog() == DialogResult.Cancel) { return; }

                ProgressBarUtil.StartProgressBar(string.Format("正在导出检查{0}错误信息，请稍候...", "任务"));
                File.Copy(Application.StartupPath + "\\Template\\ErrorTemplate.doc", sfd.FileName, true);
                CheckErrorStatistic checkErrorStatistic = new CheckErrorStatistic();
                checkErrorStatistic.TableName = "ERRORINFO";
                checkErrorStatistic.TaskVersion = taskVersion;
                GetMainForm().Cursor = Cursors.WaitCursor;

                checkErrorStatistic.ExportWordStatisticTableGS(sfd.FileName);
                ProgressBarUtil.StopProgressBar();
            }
            catch (Exception ex)
            {
                DevMessageUtil.ShowMessageDialog(ex.Message);
                return;
            }
            finally
            {
                ProgressBarUtil.StopProgressBar();
                GetMainForm().Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// The plane-position type uses its own import dialog; every other type uses the coordinate
        /// import dialog. With no imported points, an error message is shown and false returned.
        /// Otherwise the points are drawn. If errors for this check already exist, the user chooses
        /// between rechecking and showing the stored errors; if not, the points go straight into
        /// the error list. For plane position, the chosen method, and for the bit-image method the
        /// image path, are passed to the plane-position control.
        /// </summary>
        private bool ImportCoordinate(enumControlType type)
        {
            bool isSuccess = false;

            try
            {
                if (type == enumControlType.PlanePositionPrecision)
                {
                    FormPlanePositionError frmCoordImport = new FormPlanePositionError(enumControlType.PlanePositionPrecision);

                    if (frmCoordImport.ShowDialog() == DialogResult.OK)
                    {
                        if (frmCoordImport.DicDots == null || frmCoordImport.DicDots.Count == 0)
                        {
                            DevMessageUtil.ShowErrorMessage("没有导入的坐标点！");
                            return false;
                        }

                        //显示坐标点
                        _ucMapPreViewControl.LoadCoordinateFile(frmCoordImport.DicDots);

                        //执行检查及加载坐标文件
                        if (IsChecked(type))
                        {
                            if (DevMessageUtil.ShowMsgYesNo("是否进行重新检查？") == DialogResult.Yes)
                            {
                                if (AddPointInfoToErrorList(frmCoordImport.DicDots, type))
                                {
                                    isSuccess = true;
                                }
                            }
                            else
                            {
                                if (this.ShowCheckErrorList(type))
                                {
                                    isSuccess = true;
                                }
                            }
                        }
                        else
                        {
                            if (AddPointInfoToErrorList(frmCoordImport.DicDots, type))
                            {
                                isSuccess = true;
                            }
                        }

                        if (_ucErrorList.ucPlanePositionError != null)
                        {
                            _ucErrorList.ucPlanePositionError.PositionCheckMethod = frmCoordImport.PositionCheckMethod;

                            if (frmCoordImport.PositionCheckMethod == enumPositionCheckMethod.ByBitImage)
                            {
                                _ucErrorList.ucPlanePositionError.BitImagePath = frmCoordImport.BitImagePath;
                            }
                        }
                    }
                }
                else
                {
                    FormCoordinateImport frmCoordImport = new FormCoordinateImport(type);
                    if (frmCoordImport.ShowDialog() == DialogResult.OK)
                    {
                        if (frmCoordImport.DicDots == null || frmCoordImport.DicDots.Count == 0)
                        {
                            DevMessageUtil.ShowErrorMessage("没有导入的坐标点！");
                            return false;
                        }

                        //显示坐标点
                        _ucMapPreViewControl.LoadCoordinateFile(frmCoordImport.DicDots);

                        //执行检查及加载坐标文件
                        if (IsChecked(type))
                        {
                            if (DevMessageUtil.ShowMsgYesNo("是否进行重新检查？") == DialogResult.Yes)
                            {
                                if (AddPointInfoToErrorList(frmCoordImport.DicDots, type))
                                {
                                    isSuccess = true;
                                }
                            }
                            else
                            {
                                if (this.ShowCheckErrorList(type))
                                {
                                    isSuccess = true;
                                }
                            }
                        }
                        else
                        {
                            if (AddPointInfoToErrorList(frmCoordImport.DicDots, type))
                            {
                                isSuccess = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return isSuccess;
        }

        /// <summary>
        /// Maps the control type to the name of its check rule in the current task's scheme and
        /// returns true when the error table holds at least one row with that item's code. Any
        /// other control type, or a rule missing from the scheme, gives false. Quotes in the code
        /// are doubled for the filter.
        /// </summary>
        private bool IsChecked(enumControlType type)
        {
            CheckScheme scheme = ApplicationUtility.CurrentRuntime.CurrentTask.Scheme;
            CheckItem checkItem = null;
            if (type == enumControlType.PlanePositionPrecision)
            {
                checkItem = scheme.GetCheckItemByRuleName("平面位置中误差");
            }
            else if (type == enumControlType.ElevationPointError)
            {
                checkItem = scheme.GetCheckItemByRuleName("高程注记点高程中误差检查");
            }
            else if (type == enumControlType.ContourElevationError)
            {
                checkItem = scheme.GetCheckItemByRuleName("等高线高程中误差检查");
            }
            else if (type == enumControlType.DEMElevationError)
            {
                checkItem = scheme.GetCheckItemByRuleName("高程中误差检查");
            }

            if (checkItem == null)
            {
                return false;
            }

            int count = CheckErrorDAL.Singleton.SelectCount(string.Format("{0}='{1}'", CheckErrorDAL.F_CHECKITEMCODE, Convert.ToString((object)checkItem.CheckItemCode).Replace("'", "''")));
            if (count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the error list accepted the points. The preview's result list is
        /// then reloaded in manual-check mode. Exceptions are logged and give false.
        /// </summary>
        private bool AddPointInfoToErrorList(Dictionary<IPoint, DataRow> dicPoint, enumControlType type)
        {
            bool isScuccess = false;

            try
            {
                if (_ucErrorList.AddPointInfoToErrorList(dicPoint, type))
                {
                    _ucMapPreViewControl.InitErrorResultList(_currentTask, enumCheckErrorType.ArticialCheck);

                    isScuccess = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return isScuccess;
        }

        /// <summary>
        /// Sets the error result dock's title from the task name, creates the result control once
        /// with its double-click events, loads the task's auto-check scheme into it and records the
        /// task as _currentTask. A null task does nothing.
        /// </summary>
        private void ShowErrorList(CheckTask task)
        {
            if (task == null)
            {
                return;
            }

            _dockPanelErrorResult.Text = "质检错误—" + task.Name;

            if (_ucErrorResult == null)
            {
                _ucErrorResult = new UCErrorResultEx();
                _ucErrorResult.Dock = DockStyle.Fill;
                _ucErrorResult.OnCheckItemDbClick += new CheckItemDbClickHandler(ucErrorResult_OnCheckItemDbClick);
                _ucErrorResult.OnCheckItemTypeDbClick += new CheckItemTypeDbClickHandler(ucErrorResult_OnCheckItemTypeDbClick);

                _dockPanelErrorResult.Controls.Add(_ucErrorResult);
            }

            _ucErrorResult.InitScheme(task, enumCheckErrorType.AutoCheck);
            _currentTask = task;
        }

        public void ErrorImageSave()
        {
            try
            {
                // As the error list's own 错误截图: the picture goes to the error focused in the list.
                currentImageError = _ucErrorList.FocusedError;
                if (currentImageError == null)
                {
                    DevMessageUtil.ShowMessageDialog("请先在错误列表中选择错误！");
                    return;
                }
                SaveErrorImage errImageSave = new SaveErrorImage();
                errImageSave.OnCreate(_ucMapPreViewControl.UCMapPreview.MapControl.MainMap.Object);
                errImageSave.OnGetErrorImageEnvent += new SaveErrorImage.OnGetErrorImagesHandler(errImageSave_OnGetErrorImageEnvent);
                // OnClick is called before the tool becomes the main map's current tool.
                errImageSave.OnClick();

                _ucMapPreViewControl.UCMapPreview.MapControl.MainMap.CurrentTool = errImageSave;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        private void ucErrorList_OnRefesh()
        {

        }

        /// <summary>
        /// For a catalog error, the data tab opens with the table bound to the error's file and
        /// layer, filtered by feature OID. For a vector error, the location is loaded and the error
        /// located: on the main map, or in the vector-raster checker's own map for that rule. The
        /// feature is then looked up by BSM, or by location when BSM is empty. Items 3802 and 6301
        /// show the feature with its related features in the identify window; other items show the
        /// single feature when found.
        /// </summary>
        private void ucErrorList_OnDoubleClickEx(ICheckError chkError, EnumCheckObjectType eunmCheckObjectType)
        {
            if (eunmCheckObjectType == EnumCheckObjectType.CatalogType)
            {
                _ucMapPreViewControl.SetSelectedTabPage("TabData");
                _ucMapPreViewControl._ucTablePreviewControl.BindData(System.IO.Path.Combine(chkError.CheckObjectFile, chkError.LayerName), string.IsNullOrEmpty(chkError.ErrorFeatureOID.ToString ())?"":chkError.ErrorFeatureOID.ToString());

                return;
            }

            if (eunmCheckObjectType == EnumCheckObjectType.VectorType)
            {
                MapControl map = null;

                try
                {
                    // A failure to load the stored location is logged and locating goes on with
                    // whatever ErrorLocateInfo the error already holds.
                    chkError.ErrorLocateInfo = ErrorLoactionInfo.GetLocationInfo(chkError.ID);
                }
                catch (Exception ex)
                {
                    LogHelper.Error.Append(ex);
                }

                if (chkError.Rule.Name != "VectorRasterChecker")
                {
                    map = _mapControl;
                    _ucMapPreViewControl._ucTablePreviewControl.BindData(System.IO.Path.Combine(chkError.CheckObjectFile, chkError.LayerName), string.IsNullOrEmpty (chkError.ErrorFeatureOID.ToString ())?"":chkError.ErrorFeatureOID.ToString());
                    LocationHelper.LocateAutoCheckError(chkError as CheckError, map, _currentTask);
                }
                else
                {
                    map = (_ucMapPreViewControl.objCheckControl as UCVectorRasterChecker)._curUCMapPreView.UCMapPreview.MapControl.MainMap.Object as MapControl;
                    (_ucMapPreViewControl.objCheckControl as UCVectorRasterChecker).LocateErrorRange(chkError as CheckError);
                    _ucMapPreViewControl.SetSelectedTabPage("VectorRasterChecker");
                }

                IFeature pFeature = null;

                if (!string.IsNullOrEmpty((chkError as CheckError).ErrorFeatureBSM))
                {
                    pFeature = LocationHelper.GetLocateFeatureByBSM(chkError as CheckError, _mapControl);
                }
                else
                {
                    pFeature = LocationHelper.GetLocateFeature(chkError as CheckError, _mapControl);
                }

                if (chkError.CheckItemCode == "3802")
                {
                    List<IFeature> lstFeatures = new List<IFeature>();
                    if (pFeature != null)
                    {
                        lstFeatures.Add(pFeature);
                    }
                    lstFeatures.AddRange(GetBHTBFeatures(chkError as CheckError));

                    if (_dtDic == null)
                    {
                        string strSql = "Select * from DICLAYERFIELD";
                        _dtDic = AppRoot.DB.DoQueryEx(strSql);
                    }

                    if (identify == null)
                    {
                        identify = new Identify();
                    }

                    identify.Owner = this._pnlMain.FindForm();
                    identify.DtDic = _dtDic;
                    identify.OnCreate(_ucMapPreViewControl.UCMapPreview.MapControl.MainMap.Object);
                    identify.ShowIdentitys(lstFeatures);
                }
                else if (chkError.CheckItemCode == "6301")
                {
                    //识别地类
                    List<IFeature> lstFeatures = new List<IFeature>();
                    if (pFeature != null)
                    {
                        lstFeatures.Add(pFeature);
                    }
                    List<IFeature> lstDLTB = GetDLTBFeatures(chkError as CheckError);
                    if (lstDLTB != null)
                        lstFeatures.AddRange(lstDLTB);

                    if (_dtDic == null)
                    {
                        string strSql = "Select * from DICLAYERFIELD";
                        _dtDic = AppRoot.DB.DoQueryEx(strSql);
                    }

                    if (identify == null)
                    {
                        identify = new Identify();
                    }

                    identify.Owner = this._pnlMain.FindForm();
                    identify.DtDic = _dtDic;
                    identify.OnCreate(_ucMapPreViewControl.UCMapPreview.MapControl.MainMap.Object);
                    identify.ShowIdentitys(lstFeatures);
                }
                else if (pFeature != null)
                {
                    if (_dtDic == null)
                    {
                        string strSql = "Select * from DICLAYERFIELD";
                        _dtDic = AppRoot.DB.DoQueryEx(strSql);
                    }

                    if (identify == null)
                    {
                        identify = new Identify();
                    }

                    identify.Owner = this._pnlMain.FindForm();
                    identify.DtDic = _dtDic;
                    identify.OnCreate(_ucMapPreViewControl.UCMapPreview.MapControl.MainMap.Object);
                    identify.ShowIdentity(pFeature);
                }
            }
        }

        #region 检查地类面积
        /// <summary>
        /// Finds the located feature, reads its BHPKBH value and returns every feature in the
        /// related layer whose JBNTTBBH starts with it: "P01" gives the filter "JBNTTBBH" like
        /// 'P01%'. Quotes in the value are doubled. Errors are logged, and whatever was collected
        /// so far is returned.
        /// </summary>
        private List<IFeature> GetBHTBFeatures(CheckError checkError)
        {
            List<IFeature> pFeatures = new List<IFeature>();
            try
            {
                IFeatureClass pFeatureClass = null;

                string sFile = checkError.CheckObjectFile;
                ILayer pLayer = LocationHelper.GetExistLayerByName(_mapControl.Map, checkError.RelatedLayerName, sFile);
                pFeatureClass = (pLayer as IFeatureLayer).FeatureClass;

                IFeature mainFea = LocationHelper.GetLocateFeature(checkError, _mapControl);
                IQueryFilter pQueryFilter = new QueryFilterClass();
                pQueryFilter.WhereClause = string.Format("\"{0}\" like '{1}%'", "JBNTTBBH", mainFea.get_Value(mainFea.Fields.FindField("BHPKBH")).ToString().Replace("'", "''"));
                IFeatureCursor featCursor = pFeatureClass.Search(pQueryFilter, false);
                IFeature pFeature = null;
                while ((pFeature = featCursor.NextFeature()) != null)
                {
                    pFeatures.Add(pFeature);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return pFeatures;
        }

        /// <summary>
        /// Splits RelatedFeatures on ';', joins the pieces with no separator, trims trailing commas
        /// and queries BSM with IN. "1,;2,;3," becomes "1,2,3," and then "BSM in (1,2,3)". Errors
        /// are logged, and the features found so far are returned.
        /// </summary>
        private List<IFeature> GetDLTBFeatures(CheckError checkError)
        {
            List<IFeature> pFeatures = new List<IFeature>();
            try
            {
                IFeatureClass pFeatureClass = null;

                string sFile = checkError.CheckObjectFile;
                ILayer pLayer = LocationHelper.GetExistLayerByName(_mapControl.Map, checkError.RelatedLayerName, sFile);
                pFeatureClass = (pLayer as IFeatureLayer).FeatureClass;

                IQueryFilter pQueryFilter = new QueryFilterClass();
                string[] strFtIds = checkError.RelatedFeatures.Split(';');
                string strFtIdsEmbody = string.Empty;

                foreach (string strFt in strFtIds)
                {
                    strFtIdsEmbody += strFt;
                }

                strFtIdsEmbody = strFtIdsEmbody.TrimEnd(',');

                pQueryFilter.WhereClause = string.Format("BSM in ({0})", strFtIdsEmbody);
                IFeatureCursor featCursor = pFeatureClass.Search(pQueryFilter, false);
                IFeature pFeature = null;
                while ((pFeature = featCursor.NextFeature()) != null)
                {
                    pFeatures.Add(pFeature);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return pFeatures;
        }

        #endregion

        /// <summary>
        /// After the error list adds or changes errors, the preview's result list is reloaded for
        /// that task and mode.
        /// </summary>
        private void ucErrorList_OnAddErrorFinished(CheckTask task, enumCheckErrorType operationType)
        {
            _ucMapPreViewControl.InitErrorResultList(task, operationType);
        }

        /// <summary>
        /// Removes every graphic from the main map and redraws it, so graphics from the previous
        /// error do not remain.
        /// </summary>
        private void ucErrorList_OnRefreshView()
        {
            try
            {
                IGraphicsContainer gc = _mapControl.ActiveView as IGraphicsContainer;
                if (gc != null)
                {
                    gc.DeleteAllElements();
                    _mapControl.ActiveView.Refresh();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Lets the error list open the coordinate import for a control type; the result reports
        /// whether the import and check succeeded.
        /// </summary>
        private bool ucErrorList_OnLoadCoordinateImportUI(enumControlType type)
        {
            if (!ImportCoordinate(type))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 系统环境设置
        /// </summary>
        /// <param name="btnSysEnvironmentSetting"></param>
        public void InitSysEnvironmentSetting(BarButtonItem btnSysEnvironmentSetting)
        {
            btnSysEnvironmentSetting.ItemClick += new ItemClickEventHandler(btnSysEnvironmentSetting_ItemClick);
        }

        /// <summary>
        /// Reuses the single settings form, initialises it with the current main map and shows it
        /// modeless, owned by the host form.
        /// </summary>
        private void btnSysEnvironmentSetting_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                FrmSysEnviromentSetting frmSet = FrmSysEnviromentSetting.GetSingle();
                IMap pMap = this._ucMapPreViewControl.UCMapPreview.MapControl.MainMap.Map;
                frmSet.Init(pMap);
                frmSet.Hide();
                frmSet.Show(_pnlMain.FindForm());
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        #region 人工检查
        /// <summary>
        /// Shows the errors recorded under the item type's code for the current mode and makes sure
        /// the error dock is visible.
        /// </summary>
        void ucErrorResult_OnCheckItemTypeDbClick(CheckItemType itemType)
        {
            this._ucErrorList.ShowErrors(itemType.CheckItemCode, this._operationType);
            _ucErrorList.InitCheckErrors(itemType);

            if (_dockPnlErrorList.Visibility != DockVisibility.Visible)
            {
                _dockPnlErrorList.Visibility = DockVisibility.Visible;
            }
        }

        /// <summary>
        /// For a manual item, the task's second data object becomes the current check object, and
        /// the item's first rule is bound back to the item and opened as a check control in the
        /// current view or run mode. With fewer than two data objects a message is shown instead.
        /// For any item, its errors then fill the list, the map tool is cleared, the error dock is
        /// shown, and the buttons follow the task's check flags.
        /// </summary>
        void ucErrorResult_OnCheckItemDbClick(CheckItem item)
        {
            // 点击开始检查的时候触发事件
            if (item.IsManual)
            {
                if (this.CurrentTask.DataObjectLst.Count >= 0)
                {
                    if (this.CurrentTask.DataObjectLst.Count > 1)
                    {
                        ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject = this.CurrentTask.DataObjectLst[1];
                        item.Rules[0].Item = item;
                        _ucMapPreViewControl.AddCheckControlByRule(item.Rules[0], this.isViewCheckResult);
                    }
                    else
                    {
                        DevMessageUtil.ShowMessageDialog("数据模型不存在");
                    }
                }
                else
                {
                    DevMessageUtil.ShowMessageDialog("检查对象为空");
                }
            }
            this._ucErrorList.ShowErrors(item.CheckItemCode, this._operationType);
            _ucErrorList.InitCheckErrors(item);
            _mapControl.CurrentTool = null;
            if (_dockPnlErrorList.Visibility != DockVisibility.Visible)
            {
                _dockPnlErrorList.Visibility = DockVisibility.Visible;
            }

            _dockPnlErrorList.Show();
            SetEnableButtonByTaskCheckState(ApplicationUtility.CurrentRuntime.CurrentTask);
        }

        /// <summary>
        /// Exceptions from the task switch are logged so that a failed switch does not end the
        /// double-click event.
        /// </summary>
        private void ucTaskList_OnTaskDbClick(CheckTask task, enumCheckErrorType operationType)
        {
            try
            {
                this.ChangeTask(task, operationType);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// A true isCheck with a different error database switches to this task. The database is
        /// pointed at the task's error.mdb, the previous task's DLG workspace is released, the
        /// runtime task is replaced and the views are reloaded. If the database already matches,
        /// only the list's visibility, task and _isInCheck change. Every exception is swallowed
        /// without logging.
        /// </summary>
        private void ucTaskList_NotityArtiCheck(bool isCheck, CheckTask task, enumCheckErrorType operationType)
        {
            try
            {
                _ucErrorList.SetArtiCheckVisible(isCheck);
                _ucErrorList.CurrentTask = task;

                _isInCheck = isCheck;

                // When isCheck is false, the check has ended: the task is marked as manually
                // checked, so its state (read from its check flags) becomes Interop, or Finished
                // once it has been auto-checked, and the task is saved.
                if (!isCheck)
                {
                    //开始自动检查是单进程模式，直接保存检查对象即可
                    FileCheckTaskOper checkTaskOper = new FileCheckTaskOper(string.Empty);
                    task.HasInteropChecked = true;
                    //更改任务状态
                    if (task.TaskState == EnumCheckTaskState.Created)
                    {
                        task.TaskState = EnumCheckTaskState.AutoCheck;
                    }
                    else if (task.TaskState == EnumCheckTaskState.Interop)
                    {
                        task.TaskState = EnumCheckTaskState.Finished;
                    }

                    checkTaskOper.SaveTask(task);
                    SetEnableButtonByTaskCheckState(task);

                    _mapControl.CurrentTool = null;
                    return;
                }

                string dbPath = task.GetTaskFolder() + "\\" + "error.mdb";
                if (ApplicationUtility.GlobalDBHelper.DBPath != dbPath)
                {
                    CommonUtil.InitDB(dbPath);

                    if (ApplicationUtility.CurrentRuntime.CurrentTask != null)
                    {
                        ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.ReleaseWorkspace();
                    }

                    ApplicationUtility.CurrentRuntime.CurrentTask = task;
                    this.ShowMapControl(task, operationType);
                }
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Deleting a manual finding removes all graphics from the main map and redraws it; the id
        /// is not used for this.
        /// </summary>
        private void _ucTabErrors_NotityArtiCheckDelete(int id)
        {
            try
            {
                IGraphicsContainer gc = _mapControl.ActiveView as IGraphicsContainer;
                if (gc != null)
                {
                    gc.DeleteAllElements();
                    _mapControl.ActiveView.Refresh();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Clears all graphics before LocateArtiCheckError draws the finding's location. Errors are
        /// shown in a dialog rather than logged.
        /// </summary>
        private void _ucTabErrors_NotityArtiCheckLocate(ElementLocationArgs args)
        {
            try
            {
                IGraphicsContainer gc = _mapControl.ActiveView as IGraphicsContainer;
                gc.DeleteAllElements();
                LocationHelper.LocateArtiCheckError(args, _mapControl.Map);
            }
            catch (Exception ex)
            {
                DevMessageUtil.ShowMessageDialog(ex.Message);
            }
        }

        private void tabErrors_OnDoubleClick(ICheckError chkError)
        {
            LocationHelper.LocateAutoCheckError(chkError as CheckError, _mapControl.Map, _currentTask);
        }

        /// <summary>
        /// When the batch run returns its results, the view switches to auto-check errors, the
        /// result control reloads _currentTask, and the buttons are enabled from the task's check
        /// flags.
        /// </summary>
        private void ucBatchExcuteRuntime_ReturnCheckResult(object sender, CheckTaskContainer curTaskContainer)
        {
            _isUcBatchClosed = false;
            SetArtiCheckUI(enumCheckErrorType.AutoCheck);
            _ucCheckResult.InitObjects(_currentTask);

            //更改按钮状态
            SetEnableButtonByTaskCheckState(_currentTask);
        }

        void ucBatchExcuteRuntime_CloseUCAutoCheck()
        {
            _isUcBatchClosed = false;
        }

        private void ucBatchExcuteRuntime_OnFunctionExcuteEvent(object msg)
        {

        }

        /// <summary>
        /// Copies the close flag reported by the batch-run control into _isUcBatchClosed.
        /// </summary>
        private void ucBatchExcuteRuntime_onNotifyClosed(UCAutoCheckEventArgs eventArgs)
        {
            _isUcBatchClosed = eventArgs.IsClosed;
        }

        /// <summary>
        /// Only during a manual check, releasing Ctrl swaps tools. If a drawing or measuring check
        /// tool is active, the error list remembers it. With any other tool, the remembered tool
        /// comes back and the list selects its current error. With no current tool, reading
        /// cmd.Name throws, and the exception is logged.
        /// </summary>
        void MainMap_OnKeyUp(object sender, IMapControlEvents2_OnKeyUpEvent e)
        {
            try
            {
                if (!_isInCheck)
                {
                    return;
                }

                if (e.keyCode == (int)Keys.ControlKey)
                {
                    ICommand cmd = _ucMapPreViewControl.UCMapPreview.MapControl.MainMap.CurrentTool as ICommand;
                    if (cmd.Name == "DrawPointTool" ||
                        cmd.Name == "DrawLineTool" ||
                        cmd.Name == "DrawAreaTool" ||
                        cmd.Name == "ElevationPointCheckTool" ||
                        cmd.Name == "PlanePositionCheckTool" ||
                        cmd.Name == "PlanePositionCheckToolEx" ||
                        cmd.Name == "SelectTwoPointTool")
                    {
                        this._ucErrorList.CurrentTool = _ucMapPreViewControl.UCMapPreview.MapControl.MainMap.CurrentTool;
                    }
                    else
                    {
                        _ucMapPreViewControl.UCMapPreview.MapControl.MainMap.CurrentTool = this._ucErrorList.CurrentTool;
                        this._ucErrorList.SelectCurrentError();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// The log and auto-check buttons follow HasAutoChecked and the manual-check button follows
        /// HasInteropChecked. All three buttons must have been stored, and task must not be null.
        /// </summary>
        public void SetEnableButtonByTaskCheckState(CheckTask task)
        {
            _btnLogView.Enabled = task.HasAutoChecked;
            _btnAutoCheck.Enabled = task.HasAutoChecked;
            _btnArctiCheck.Enabled = task.HasInteropChecked;
        }

        /// <summary>
        /// Shared by ucErrorList_OnSaveErrorEvent, ErrorImageSave and the image callback. The
        /// callback writes the image to whichever error was set last.
        /// </summary>
        ICheckError currentImageError = null;
    }
}
