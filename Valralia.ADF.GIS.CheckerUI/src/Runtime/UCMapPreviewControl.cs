/*
 * Builds the checker's main work area: a task catalog and a check-item result tree on the left,
 * and a tab control with the map, the attribute table and at most one manual-check tab.
 * UCMapPreviewControl owns every child control and creates them once in InitObjects, which every
 * public entry point except the panel setters calls first. Events raised by the catalog, the
 * result tree, the map and the drawing tools are re-raised from UCMapPreviewControl, so the host
 * form subscribes in one place. The map's extent and screen-draw events keep the overview map and
 * the layer list in step with the main map. Double-clicking a layer in the catalog opens its table
 * through UCTablePreviewControl, which picks a workspace factory from the path's extension.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using Valralia.ADF.GIS.AeTools;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Core.Public.interfaces;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI.Runtime
{
    /// <summary>
    /// The map of the work area. Callers reach it as UCMapPreview.MapControl.MainMap (or
    /// .GwMapControl, the same map control); this view is every step of that path.
    /// </summary>
    public class MapPreviewView : UserControl
    {
        /// <summary>
        /// The one map control behind every access path; it fills the view, so the view is exactly
        /// the map.
        /// </summary>
        public AxMapControl MainMap { get; } = new AxMapControl { Dock = DockStyle.Fill };
        public MapPreviewView() { Controls.Add(MainMap); }
        /// <summary>
        /// Returns the view itself, so callers can write UCMapPreview.MapControl.MainMap and reach
        /// the same control as UCMapPreview.MainMap.
        /// </summary>
        public MapPreviewView MapControl => this;
        public AxMapControl GwMapControl => MainMap;
        public IMap Map => MainMap.Map;

        /// <summary>
        /// Assigns the reference to the map control and redraws at once, so the new coordinate
        /// system shows without waiting for the next extent change.
        /// </summary>
        public void SetSpatialReference(ISpatialReference spatialReference)
        {
            MainMap.SpatialReference = spatialReference;
            MainMap.Refresh();
        }
    }

    /// <summary>
    /// The main work area: task catalog and check-item result tree on the left; in the middle the
    /// map (tab TabLayer) with its table of contents, map-scheme and overview panels, the
    /// attribute table (tab TabData) and a tab per opened manual-check control.
    /// </summary>
    public class UCMapPreviewControl : UserControl
    {
        /// <summary>
        /// Raised only when the user closes a panel with its × button; the public Set*Visible
        /// methods change panels without raising it.
        /// </summary>
        public delegate void DockPanelVisibleChangedEventHandler(object sender, DockPanelVisibleChangedEventArgs e);

        /// <summary>
        /// Carries the state of all three panels after the change, not just the panel that changed,
        /// so a handler can sync its menu checks in one step.
        /// </summary>
        public class DockPanelVisibleChangedEventArgs : EventArgs
        {
            public bool MapSchemaVisible { get; set; }
            public bool TocVisible { get; set; }
            public bool EagleVisible { get; set; }
        }

        public event DockPanelVisibleChangedEventHandler DockPanelVisibleChanged;
        /// <summary>
        /// Re-raised from any drawing tool that StartDrawing made current and that implements
        /// IGwDrawMessageEvents.
        /// </summary>
        public event OnDrawElementFinishEventHandler OnDrawElemntFinishEvent;
        /// <summary>
        /// Re-raised from the catalog, with the catalog's operation type replaced by this control's
        /// OperationType.
        /// </summary>
        public event TaskDbClickExEventHandler OnTaskDbClick;
        public event NotityArtiCheckExEventHandler OnNotityArtiCheck;
        public event OnAddTaskDataEventHandler OnAddTaskData;
        public event CheckItemDbClickHandler OnCheckItemDBClick;
        public event CheckItemTypeDbClickHandler OnCheckItemTypeDbClick;
        public event IMapControlEvents2_Ax_OnKeyUpEventHandler OnMapControlKeyUp;

        public UCTaskCatalog ucTaskCatalog;
        public UCTablePreviewControl _ucTablePreviewControl;
        /// <summary>The control of the manual check now open (what its rule's CheckControl returned).</summary>
        public object objCheckControl;

        private readonly MapPreviewView _mapView = new MapPreviewView();
        private readonly AxMapControl _eagleMap = new AxMapControl { Dock = DockStyle.Fill };
        private readonly TreeView _toc = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true };
        private readonly ListBox _mapSchemes = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly UCErrorResultEx _errorResult = new UCErrorResultEx { Dock = DockStyle.Fill };
        private TabControl _leftTabs, _mainTabs;
        private Panel _tocPanel, _schemePanel, _eaglePanel, _rightPanel;
        // What each panel is set to: a control's Visible reads false while its parent is hidden.
        private bool _schemeShown = true, _tocShown, _eagleShown;
        /// <summary>
        /// The single manual-check tab; opening a new check closes the old one first.
        /// </summary>
        private TabPage _manualPage;
        private IDBHelper _db;
        private ISimpleCallBack _callBack;
        private CheckTaskContainer _container;
        private CheckTask _currentTask;
        /// <summary>
        /// Starts at -1, which no layer count can equal, so the first screen draw after InitObjects
        /// always builds the layer list.
        /// </summary>
        private int _tocLayerCount = -1;

        public UCMapPreviewControl()
        {
            Size = new Size(900, 600);
        }

        public MapPreviewView UCMapPreview => _mapView;
        public enumCheckErrorType OperationType { get; set; }

        public void SetSplashBackMsg(ISimpleCallBack callBack) { _callBack = callBack; }
        public void InitDB(IDBHelper db) { _db = db; }

        /// <summary>Builds the layout and wires the map, catalog and result tree.</summary>
        public void InitObjects()
        {
            // Idempotent: _mainTabs is set only here, so later calls return at once and the
            // children are never built or wired twice.
            if (_mainTabs != null) return;
            SuspendLayout();
            ucTaskCatalog = new UCTaskCatalog { Dock = DockStyle.Fill };
            // The catalog's own operation type is dropped; the host always receives OperationType,
            // which InitTaskUI or ChangeTask set.
            ucTaskCatalog.OnTaskDbClick += (t, op) => OnTaskDbClick?.Invoke(t, OperationType);
            ucTaskCatalog.OnAddTaskData += (type, t) => OnAddTaskData?.Invoke(type, t);
            ucTaskCatalog.OnNotityArtiCheck += (isCheck, t, op) => OnNotityArtiCheck?.Invoke(isCheck, t, OperationType);
            // Shows the attribute tab before binding, so the table is on screen by the time it
            // loads; the path is the workspace path joined with the dataset name, which OpenTable
            // later splits apart again.
            ucTaskCatalog.OnLayerDbClick += (path, name) => { SetSelectedTabPage("TabData"); _ucTablePreviewControl.BindData(Path.Combine(path, name), ""); };

            _leftTabs = new TabControl { Dock = DockStyle.Fill };
            _leftTabs.TabPages.Add(NewPage("TabTask", "任务目录", ucTaskCatalog));
            _leftTabs.TabPages.Add(NewPage("TabResult", "检查项", _errorResult));
            // Named so InitDock can find it in Controls and hide it.
            var left = new Panel { Dock = DockStyle.Left, Width = 240, Name = "LeftPanel" };
            left.Controls.Add(_leftTabs);
            var splitter = new Splitter { Dock = DockStyle.Left };

            // Each close button calls the private setter with notify true, so only user closes
            // raise DockPanelVisibleChanged.
            _tocPanel = NewDockPanel("图层", _toc, () => SetTocVisible(false, true));
            _tocPanel.Dock = DockStyle.Left;
            _tocPanel.Width = 180;
            _schemePanel = NewDockPanel("地图方案", _mapSchemes, () => SetMapSchemaVisible(false, true));
            _schemePanel.Dock = DockStyle.Fill;
            _eaglePanel = NewDockPanel("鹰眼", _eagleMap, () => SetEagleVisible(false, true));
            _eaglePanel.Dock = DockStyle.Bottom;
            _eaglePanel.Height = 180;
            _rightPanel = new Panel { Dock = DockStyle.Right, Width = 200 };
            _rightPanel.Controls.Add(_schemePanel);
            _rightPanel.Controls.Add(_eaglePanel);

            var mapHost = new Panel { Dock = DockStyle.Fill };
            _mapView.Dock = DockStyle.Fill;
            mapHost.Controls.Add(_mapView);
            mapHost.Controls.Add(_tocPanel);
            mapHost.Controls.Add(_rightPanel);
            // WinForms docks the control added last first, so the toolbar takes the top edge, then
            // the right and left panels take their sides, and the map fills what is left.
            mapHost.Controls.Add(NewMapToolBar());

            _ucTablePreviewControl = new UCTablePreviewControl { Dock = DockStyle.Fill };
            // Links the table preview to the main map, so the table can work with the features
            // shown on the map.
            _ucTablePreviewControl.PreviewTable.SetMapControl(_mapView.MainMap);
            _mainTabs = new TabControl { Dock = DockStyle.Fill };
            _mainTabs.TabPages.Add(NewPage("TabLayer", "地图", mapHost));
            _mainTabs.TabPages.Add(NewPage("TabData", "属性表", _ucTablePreviewControl));

            Controls.Add(_mainTabs);
            Controls.Add(splitter);
            // Added last so it docks first at the left edge; the splitter docks next to it, and
            // the main tabs fill the rest.
            Controls.Add(left);
            ResumeLayout();

            // Set after ResumeLayout so the initial panels match _schemeShown, _tocShown and
            // _eagleShown; ReloadMapSchema is not run here, so the scheme list stays empty until a
            // task arrives.
            _tocPanel.Visible = false;
            _eaglePanel.Visible = false;
            _schemePanel.Visible = true;

            _errorResult.OnCheckItemDbClick += item => OnCheckItemDBClick?.Invoke(item);
            _errorResult.OnCheckItemTypeDbClick += type => OnCheckItemTypeDbClick?.Invoke(type);
            _toc.AfterCheck += (s, e) =>
            {
                // Checked values set by code arrive with action Unknown and are skipped, so only a
                // user's click changes a layer's visibility.
                if (e.Action == TreeViewAction.Unknown || !(e.Node.Tag is ILayer layer)) return;
                layer.Visible = e.Node.Checked;
                _mapView.MainMap.Refresh();
            };
            _mapSchemes.DoubleClick += (s, e) =>
            {
                // Loads the chosen kind of data for the remembered task; with no task yet, the
                // double-click does nothing.
                if (_mapSchemes.SelectedItem is MapSchemeItem item && _currentTask != null)
                    OnAddTaskData?.Invoke(item.Type, _currentTask);
            };
            AxMapControl map = _mapView.MainMap;
            map.OnKeyUp += (s, e) => OnMapControlKeyUp?.Invoke(s, e);
            // Fires on every pan and zoom; SyncEagle returns early unless the overview is shown
            // and its layers have changed.
            map.OnExtentUpdated += (s, e) => SyncEagle();
            // Rebuilds the layer list only when the layer count differs from the last build, so
            // layers added or removed by any code appear after the next draw.
            map.OnAfterScreenDraw += (s, e) => { if (map.LayerCount != _tocLayerCount) RefreshToc(); };
            _eagleMap.OnMouseDown += (s, e) =>
            {
                // Only the left button (1) recenters; the point is in the overview's map units,
                // and the main map is centered on it at its current scale.
                if (e.button != 1) return;
                IPoint p = new PointClass();
                p.PutCoords(e.mapX, e.mapY);
                map.CenterAt(p);
            };
        }

        /// <summary>
        /// Fills the page with the content and sets Name, which is the key SetSelectedTabPage and
        /// TabPages.ContainsKey look up.
        /// </summary>
        private static TabPage NewPage(string name, string text, Control content)
        {
            var page = new TabPage(text) { Name = name };
            content.Dock = DockStyle.Fill;
            page.Controls.Add(content);
            return page;
        }

        private static Panel NewDockPanel(string title, Control content, Action close)
        {
            var panel = new Panel { BorderStyle = BorderStyle.FixedSingle };
            var head = new Panel { Dock = DockStyle.Top, Height = 20, BackColor = SystemColors.ActiveCaption };
            var closeButton = new Button { Text = "×", Dock = DockStyle.Right, Width = 22, FlatStyle = FlatStyle.Flat };
            closeButton.Click += (s, e) => close();
            head.Controls.Add(new Label { Text = title, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, ForeColor = SystemColors.ActiveCaptionText });
            head.Controls.Add(closeButton);
            content.Dock = DockStyle.Fill;
            panel.Controls.Add(content);
            // The header is added last so it docks to the top first and the content fills the
            // space under it.
            panel.Controls.Add(head);
            return panel;
        }

        private ToolStrip NewMapToolBar()
        {
            var bar = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            bar.Items.Add("放大", null, (s, e) => SetTool(new ControlsMapZoomInToolClass()));
            bar.Items.Add("缩小", null, (s, e) => SetTool(new ControlsMapZoomOutToolClass()));
            bar.Items.Add("平移", null, (s, e) => SetTool(new ControlsMapPanToolClass()));
            // These three go through ExecuteCommand, so they run only when the command reports
            // itself enabled.
            bar.Items.Add("全图", null, (s, e) => ExecuteCommand("FullExtent"));
            bar.Items.Add("前一视图", null, (s, e) => ExecuteCommand("Back"));
            bar.Items.Add("后一视图", null, (s, e) => ExecuteCommand("Forward"));
            bar.Items.Add(new ToolStripSeparator());
            bar.Items.Add("画点", null, (s, e) => StartDrawing(new DrawPointTool()));
            bar.Items.Add("画线", null, (s, e) => StartDrawing(new DrawLineTool()));
            bar.Items.Add("画面", null, (s, e) => StartDrawing(new DrawPolygonTool()));
            return bar;
        }

        private void SetTool(ICommand command)
        {
            // OnCreate hooks the command to this map; a command that is not an ITool leaves the
            // map with no current tool.
            command.OnCreate(_mapView.MainMap.Object);
            _mapView.MainMap.CurrentTool = command as ITool;
        }

        /// <summary>
        /// Makes a drawing tool current; a finished sketch is passed on as OnDrawElemntFinishEvent
        /// (the main form stores it as a manual-check finding).
        /// </summary>
        public void StartDrawing(ICommand drawTool)
        {
            // Each call subscribes on the new tool object; a tool without IGwDrawMessageEvents is
            // still made current but reports no finished sketch.
            if (drawTool is IGwDrawMessageEvents events)
                events.OnDrawElemntFinishEvent += arg => OnDrawElemntFinishEvent?.Invoke(arg);
            SetTool(drawTool);
        }

        #region 面板显示

        /// <summary>Shows the task catalog and the result tree (false: the map alone, e.g. a sheet preview).</summary>
        public void InitDock(bool isShowDock)
        {
            // Builds the layout first, because the left panel exists only after InitObjects; only
            // that panel is hidden, the splitter stays.
            InitObjects();
            Control left = Controls["LeftPanel"];
            if (left != null) left.Visible = isShowDock;
        }

        public void SetMapSchemaVisible(bool visible) { SetMapSchemaVisible(visible, false); }
        public void SetTocVisible(bool visible) { SetTocVisible(visible, false); }
        public void SetEagleVisible(bool visible) { SetEagleVisible(visible, false); }

        /// <summary>
        /// These setters touch the panels directly, so InitObjects must have run before any of them
        /// is called.
        /// </summary>
        private void SetMapSchemaVisible(bool visible, bool notify)
        {
            _schemePanel.Visible = _schemeShown = visible;
            // Showing the panel reloads the list, so it reflects the current task each time it is
            // opened.
            if (visible) ReloadMapSchema();
            PanelsChanged(notify);
        }

        private void SetTocVisible(bool visible, bool notify)
        {
            _tocPanel.Visible = _tocShown = visible;
            if (visible) RefreshToc();
            PanelsChanged(notify);
        }

        private void SetEagleVisible(bool visible, bool notify)
        {
            _eaglePanel.Visible = _eagleShown = visible;
            if (visible) SyncEagle();
            PanelsChanged(notify);
        }

        private void PanelsChanged(bool notify)
        {
            // The right column holds only the scheme and overview panels, so it is hidden when
            // both are off; the layer panel sits in the map host and does not count here.
            _rightPanel.Visible = _schemeShown || _eagleShown;
            if (notify)
                DockPanelVisibleChanged?.Invoke(this, new DockPanelVisibleChangedEventArgs
                {
                    MapSchemaVisible = _schemeShown,
                    TocVisible = _tocShown,
                    EagleVisible = _eagleShown
                });
        }

        /// <summary>Lists the map's layers, top first, checked when visible.</summary>
        private void RefreshToc()
        {
            IMap map = _mapView.Map;
            // Recorded before the rebuild so the screen-draw handler sees no change until the
            // count moves again.
            _tocLayerCount = map.LayerCount;
            _toc.BeginUpdate();
            _toc.Nodes.Clear();
            // Index 0 is the map's top layer, so the first node is the top of the drawing order.
            for (int i = 0; i < map.LayerCount; i++)
            {
                ILayer layer = map.get_Layer(i);
                _toc.Nodes.Add(new TreeNode(layer.Name) { Tag = layer, Checked = layer.Visible });
            }
            _toc.EndUpdate();
        }

        /// <summary>The overview shows the main map's layers at their full extent.</summary>
        private void SyncEagle()
        {
            // Skips all work while the overview is hidden; SetEagleVisible(true) calls this again,
            // so the overview catches up when shown.
            if (_eaglePanel == null || !_eagleShown) return;
            IMap main = _mapView.Map;
            bool same = _eagleMap.LayerCount == main.LayerCount;
            // Compares layer objects position by position; the loop stops at the first mismatch,
            // and an unchanged list returns early so the overview is not reset on every pan.
            for (int i = 0; same && i < main.LayerCount; i++) same = _eagleMap.get_Layer(i) == main.get_Layer(i);
            if (same) return;
            _eagleMap.ClearLayers();
            // Walks from the bottom layer up, inserting each at index 0, so the order ends up the
            // same as the main map: for A, B, C (A on top) the overview goes [C], [B, C], [A, B,
            // C].
            for (int i = main.LayerCount - 1; i >= 0; i--) _eagleMap.AddLayer(main.get_Layer(i), 0);
            IEnvelope full = _eagleMap.FullExtent;
            // An empty or missing full extent leaves the overview's extent as it was.
            if (full != null && !full.IsEmpty) _eagleMap.Extent = full;
        }

        /// <summary>
        /// Follows the runtime's current task: the map schemes (one per kind of data the task
        /// holds; double-click loads it) and, for another task, the catalog.
        /// </summary>
        public void ReloadMapSchema()
        {
            _mapSchemes.Items.Clear();
            // The runtime's current task wins; the remembered task is used only when the runtime
            // has none, and it is then kept for the scheme double-click.
            CheckTask task = ApplicationUtility.CurrentRuntime?.CurrentTask ?? _currentTask;
            _currentTask = task;
            // The catalog is rebuilt only when it shows a different task, which keeps its
            // expansion and selection otherwise.
            if (task != null && ucTaskCatalog != null && ucTaskCatalog.CurrentTask != task) ucTaskCatalog.InitTaskDirectory(task);
            if (task == null || task.DataObjectLst == null) return;
            // The first entry always stands for all data, even when the task has no vector or
            // raster object.
            _mapSchemes.Items.Add(new MapSchemeItem("全部数据", EnumCheckObjectType.MateDataType));
            var seen = new List<EnumCheckObjectType>();
            foreach (GwDataObject obj in task.DataObjectLst)
            {
                EnumCheckObjectType type = obj.CheckObjectType;
                // Only vector, DOM and DEM objects get entries, one per type in first-seen order:
                // objects Vector, Vector, DEM give the entries all data, vector, DEM.
                if (seen.Contains(type) || (type != EnumCheckObjectType.VectorType && type != EnumCheckObjectType.RasterDOMType && type != EnumCheckObjectType.RasterDEMType)) continue;
                seen.Add(type);
                _mapSchemes.Items.Add(new MapSchemeItem(UCTaskCatalog.Describe(type), type));
            }
        }

        /// <summary>
        /// List entry whose ToString gives the text the ListBox shows, while Type is what the
        /// double-click passes on.
        /// </summary>
        private class MapSchemeItem
        {
            public MapSchemeItem(string name, EnumCheckObjectType type) { Name = name; Type = type; }
            public string Name;
            public EnumCheckObjectType Type;
            public override string ToString() { return Name; }
        }

        public void SetSelectedTabPage(string pageName)
        {
            // Looks the name up in both tab controls, so page names such as TabData and TabResult
            // both work; an unknown name changes nothing.
            foreach (TabControl tabs in new[] { _mainTabs, _leftTabs })
                if (tabs != null && tabs.TabPages.ContainsKey(pageName)) tabs.SelectedTab = tabs.TabPages[pageName];
        }

        #endregion

        #region 任务

        /// <summary>Shows the container's current task in the catalog.</summary>
        public void InitTaskUI(CheckTaskContainer container, enumCheckErrorType operationType)
        {
            // A null container or one without a current task still updates _container and
            // OperationType but leaves the catalog and schemes as they were.
            InitObjects();
            _container = container;
            OperationType = operationType;
            CheckTask task = container?.CurrentTask;
            if (task != null)
            {
                _currentTask = task;
                ucTaskCatalog.InitTaskDirectory(task);
                ReloadMapSchema();
            }
        }

        /// <summary>Loads the vector layers of the container's current task (the map-sheet preview).</summary>
        public void InitLayer(CheckTaskContainer container, MapNoInfo mapNoInfo)
        {
            InitObjects();
            _container = container;
            CheckTask task = container?.CurrentTask;
            if (task == null || task.DataObjectLst == null) return;
            _currentTask = task;
            AxMapControl map = _mapView.MainMap;
            // Clears the map before loading, so the preview holds only this task's vector layers.
            map.ClearLayers();
            foreach (GwDataObject obj in task.DataObjectLst)
            {
                if (obj.CheckObjectType != EnumCheckObjectType.VectorType || obj.DataSourceLink?.DLGDataSource == null) continue;
                try
                {
                    // Each feature class is inserted at index 0, so the last one read ends up on
                    // top; a failing data object is logged and the rest still load.
                    foreach (IFeatureClass fc in UCTaskCatalog.GetFeatureClasses(obj.DataSourceLink.DLGDataSource.Workspace))
                        map.AddLayer(new FeatureLayerClass { FeatureClass = fc, Name = fc.AliasName }, 0);
                }
                catch (Exception ex) { LogHelper.Error.Append(ex); }
            }
            IEnvelope full = map.FullExtent;
            if (full != null && !full.IsEmpty) map.Extent = full;
            // Rebuilding the list here also records the new layer count, so the next screen draw
            // does not rebuild it again.
            RefreshToc();
        }

        public void ChangeTask(CheckTask task, enumCheckErrorType operationType)
        {
            _currentTask = task;
            OperationType = operationType;
            // ReloadMapSchema takes the runtime's current task first, so the task passed here is
            // the one shown only when the runtime has none.
            ReloadMapSchema();
        }

        #endregion

        #region 检查结果树

        /// <summary>Shows the task's check items with their error counts in the result tree.</summary>
        public void InitErrorResultList(CheckTask task, enumCheckErrorType operationType)
        {
            InitObjects();
            // InitObjects runs first so the result tree exists even when this is the first call
            // made.
            _errorResult.InitScheme(task, operationType);
        }

        #endregion

        #region 人工检查控件

        /// <summary>Opens the rule's own check control in a tab named after the rule's class.</summary>
        public void AddCheckControlByRule(RuleBase rule, bool isViewCheckResult)
        {
            InitObjects();
            // Closes any open manual check first, so at most one manual-check tab exists.
            CloseManualCheck();
            object ctl = rule.CheckControl(rule.Item, isViewCheckResult);
            // When the rule returns no Control, nothing is shown and objCheckControl stays null
            // after the close above.
            if (!(ctl is Control control)) return;
            objCheckControl = ctl;
            if (ctl is ICheckControl checkControl)
                checkControl.OnCheckerControlCancel += (s, e) => CloseManualCheck();
            // The tab's Name is the rule's class name, so SetSelectedTabPage can select it by that
            // name; the caption is the check item's name when there is one.
            _manualPage = NewPage(rule.GetType().Name, rule.Item != null ? rule.Item.Name : rule.GetType().Name, control);
            _mainTabs.TabPages.Add(_manualPage);
            _mainTabs.SelectedTab = _manualPage;
        }

        public void CloseManualCheck()
        {
            if (_manualPage != null)
            {
                _mainTabs.TabPages.Remove(_manualPage);
                // Disposing the page also disposes the check control it hosts; calling this with
                // no page open only clears objCheckControl.
                _manualPage.Dispose();
                _manualPage = null;
            }
            objCheckControl = null;
        }

        #endregion

        #region 地图

        /// <summary>
        /// Draws the imported coordinate points (red crosses with their point names) and zooms to
        /// them. The row's first column is the point name.
        /// </summary>
        public void LoadCoordinateFile(Dictionary<IPoint, DataRow> dicDots)
        {
            // A null or empty dictionary returns before anything is drawn or the extent is
            // touched.
            if (dicDots == null || dicDots.Count == 0) return;
            AxMapControl map = _mapView.MainMap;
            IGraphicsContainer gc = map.ActiveView.GraphicsContainer;
            IEnvelope env = new EnvelopeClass();
            bool first = true;
            foreach (KeyValuePair<IPoint, DataRow> dot in dicDots)
            {
                DrawElementHelper.AddGeometryToMap(dot.Key, map.ActiveView, false, false, new SimpleMarkerSymbolClass { Color = new RgbColorClass { Red = 255 }, Size = 8, Style = esriSimpleMarkerStyle.esriSMSCross });
                ITextElement text = new TextElementClass();
                text.Text = Convert.ToString(dot.Value[0]);
                ((IElement)text).Geometry = dot.Key;
                gc.AddElement((IElement)text, 0);
                // The first point seeds a zero-size envelope; each later point widens it to the
                // min and max of both.
                if (first) env.PutCoords(dot.Key.X, dot.Key.Y, dot.Key.X, dot.Key.Y);
                else env.PutCoords(Math.Min(env.XMin, dot.Key.X), Math.Min(env.YMin, dot.Key.Y), Math.Max(env.XMax, dot.Key.X), Math.Max(env.YMax, dot.Key.Y));
                first = false;
            }
            // The margin is a tenth of the larger side but at least 10 map units: points spanning
            // 200 by 50 get 20, and a single point, with zero width and height, gets 10, so its
            // view is not degenerate.
            double pad = Math.Max(Math.Max(env.Width, env.Height) * 0.1, 10);
            env.PutCoords(env.XMin - pad, env.YMin - pad, env.XMax + pad, env.YMax + pad);
            map.Extent = env;
            map.ActiveView.Refresh();
        }

        /// <summary>Draws the map-sheet frame (a geometry or a list of them) with the frame symbol and zooms to it.</summary>
        public void CreateMapFrame(object mapFrame, string layerName, ISymbol symbol)
        {
            var geometries = new List<IGeometry>();
            // Accepts one geometry or any enumerable; non-geometry items are skipped, and with no
            // geometry the map is only refreshed.
            if (mapFrame is IGeometry g) geometries.Add(g);
            else if (mapFrame is IEnumerable list) foreach (object o in list) if (o is IGeometry og) geometries.Add(og);
            AxMapControl map = _mapView.MainMap;
            IEnvelope env = null;
            foreach (IGeometry geometry in geometries)
            {
                DrawElementHelper.AddGeometryToMap(geometry, map.ActiveView, false, false, symbol ?? DrawElementHelper.FrameGeometrySymbol);
                // The first geometry's bounds seed a new envelope and later ones are unioned in,
                // so the view covers every frame.
                if (env == null) { env = new EnvelopeClass(); env.PutCoords(geometry.Envelope.XMin, geometry.Envelope.YMin, geometry.Envelope.XMax, geometry.Envelope.YMax); }
                else env.Union(geometry.Envelope);
            }
            if (env != null && !env.IsEmpty) map.Extent = env;
            map.ActiveView.Refresh();
        }

        /// <summary>Runs a map command by name: enumGwAeTool names and the navigation commands.</summary>
        public void ExecuteCommand(string commandName)
        {
            AxMapControl map = _mapView.MainMap;
            ICommand cmd = null;
            switch (commandName)
            {
                // Compared against the enum member's name; a redraw also rebuilds the layer list
                // and the overview.
                case nameof(enumGwAeTool.cmdRedrawmap): map.ActiveView.Refresh(); RefreshToc(); SyncEagle(); return;
                case "FullExtent": cmd = new ControlsMapFullExtentCommandClass(); break;
                case "Back": cmd = new ControlsMapZoomToLastExtentBackCommandClass(); break;
                case "Forward": cmd = new ControlsMapZoomToLastExtentForwardCommandClass(); break;
                case "ZoomIn": SetTool(new ControlsMapZoomInToolClass()); return;
                case "ZoomOut": SetTool(new ControlsMapZoomOutToolClass()); return;
                case "Pan": SetTool(new ControlsMapPanToolClass()); return;
                // Unknown names are ignored without error.
                default: return;
            }
            cmd.OnCreate(map.Object);
            // A disabled command is skipped, for example Back when there is no earlier extent.
            if (cmd.Enabled) cmd.OnClick();
        }

        #endregion
    }

    /// <summary>
    /// 任务目录: the task, its data objects and their layers. Double-click the task to open it, a
    /// layer to see its table; the context menu loads data, shows metadata, starts or ends the
    /// manual check.
    /// </summary>
    public class UCTaskCatalog : UserControl
    {
        public delegate void LayerDbClickEventHandler(string dataPath, string layerName);

        public event TaskDbClickExEventHandler OnTaskDbClick;
        public event OnAddTaskDataEventHandler OnAddTaskData;
        public event NotityArtiCheckExEventHandler OnNotityArtiCheck;
        public event LayerDbClickEventHandler OnLayerDbClick;

        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly ContextMenuStrip _menu = new ContextMenuStrip();
        private CheckTask _task;

        public UCTaskCatalog()
        {
            Controls.Add(_tree);
            _tree.ContextMenuStrip = _menu;
            // All menu items do nothing until InitTaskDirectory has set a task.
            _menu.Items.Add("打开任务", null, (s, e) => { if (_task != null) OnTaskDbClick?.Invoke(_task, enumCheckErrorType.AutoCheck); });
            _menu.Items.Add("加载数据", null, (s, e) => LoadSelected());
            _menu.Items.Add("查看元数据", null, (s, e) => { if (_task != null) OnAddTaskData?.Invoke(EnumCheckObjectType.MetaDataTypeDLG, _task); });
            _menu.Items.Add("开始人工检查", null, (s, e) => { if (_task != null) OnNotityArtiCheck?.Invoke(true, _task, enumCheckErrorType.ArticialCheck); });
            _menu.Items.Add("结束人工检查", null, (s, e) => { if (_task != null) OnNotityArtiCheck?.Invoke(false, _task, enumCheckErrorType.ArticialCheck); });
            // Right-clicking selects the node under the mouse, so the context menu's load acts on
            // the clicked node, not the earlier selection.
            _tree.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) _tree.SelectedNode = e.Node; };
            _tree.NodeMouseDoubleClick += (s, e) =>
            {
                // Feature-class nodes carry IDataset tags and open their table; data-object and
                // folder nodes raise nothing.
                if (e.Node.Tag is CheckTask t) OnTaskDbClick?.Invoke(t, enumCheckErrorType.AutoCheck);
                else if (e.Node.Tag is IDataset ds && ds.Workspace != null) OnLayerDbClick?.Invoke(ds.Workspace.PathName, ds.Name);
            };
        }

        public CheckTask CurrentTask => _task;

        /// <summary>The node of the task's vector dataset; null when the task has none that opens.</summary>
        public TreeNode FGDBDataSetNode { get; private set; }

        public TreeView Tree => _tree;

        private void LoadSelected()
        {
            if (_task == null) return;
            TreeNode node = _tree.SelectedNode;
            while (node != null && !(node.Tag is GwDataObject) && !(node.Tag is CheckTask)) node = node.Parent;
            if (node?.Tag is GwDataObject obj) OnAddTaskData?.Invoke(obj.CheckObjectType, _task);
            else OnAddTaskData?.Invoke(EnumCheckObjectType.MateDataType, _task);
        }

        public void InitTaskDirectory(CheckTask task)
        {
            _task = task;
            // Cleared before rebuilding, so a task without an openable vector dataset leaves it
            // null.
            FGDBDataSetNode = null;
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            try
            {
                // Returning inside the try still runs the finally, so EndUpdate balances
                // BeginUpdate and the tree stays empty for a null task.
                if (task == null) return;
                var root = new TreeNode(task.Name) { Tag = task };
                _tree.Nodes.Add(root);
                if (task.DataObjectLst != null)
                {
                    foreach (GwDataObject obj in task.DataObjectLst)
                    {
                        // Labels read name(description), with the description taken from the
                        // enum's Description attribute by Describe.
                        var node = new TreeNode(string.Format("{0}({1})", obj.Name, Describe(obj.CheckObjectType))) { Tag = obj };
                        root.Nodes.Add(node);
                        if (obj.CheckObjectType != EnumCheckObjectType.VectorType || obj.DataSourceLink?.DLGDataSource == null) continue;
                        try
                        {
                            foreach (IFeatureClass fc in GetFeatureClasses(obj.DataSourceLink.DLGDataSource.Workspace))
                                node.Nodes.Add(new TreeNode(string.Format("{0}({1})", fc.AliasName, ((IDataset)fc).Name)) { Tag = fc });
                            // Set to the first vector object whose feature classes were listed
                            // without an exception.
                            if (FGDBDataSetNode == null) FGDBDataSetNode = node;
                        }
                        catch (Exception ex) { LogHelper.Error.Append(ex); }
                    }
                }
                string folder = task.GetTaskFolder();
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    var folderNode = new TreeNode(Path.GetFileName(folder)) { Tag = folder };
                    // Lists only the folder's top-level files and subfolders, not their contents.
                    foreach (string entry in Directory.GetFileSystemEntries(folder)) folderNode.Nodes.Add(new TreeNode(Path.GetFileName(entry)) { Tag = entry });
                    root.Nodes.Add(folderNode);
                }
                root.Expand();
            }
            finally
            {
                _tree.EndUpdate();
            }
        }

        public static string Describe(EnumCheckObjectType type)
        {
            // A value with no matching field, such as a number outside the enum, gives a null
            // field and falls back to ToString.
            var field = typeof(EnumCheckObjectType).GetField(type.ToString());
            var attrs = field == null ? null : field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attrs != null && attrs.Length > 0 ? ((DescriptionAttribute)attrs[0]).Description : type.ToString();
        }

        /// <summary>The workspace's feature classes, those inside feature datasets included.</summary>
        public static List<IFeatureClass> GetFeatureClasses(IWorkspace workspace)
        {
            var list = new List<IFeatureClass>();
            if (workspace == null) return list;
            // First pass collects stand-alone feature classes; the second walks each feature
            // dataset's subsets, one level deep.
            IEnumDataset datasets = workspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
            for (IDataset ds = datasets.Next(); ds != null; ds = datasets.Next())
                if (ds is IFeatureClass fc) list.Add(fc);
            datasets = workspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            for (IDataset ds = datasets.Next(); ds != null; ds = datasets.Next())
            {
                IEnumDataset subsets = ds.Subsets;
                for (IDataset sub = subsets.Next(); sub != null; sub = subsets.Next())
                    if (sub is IFeatureClass fc) list.Add(fc);
            }
            return list;
        }
    }

    /// <summary>
    /// 属性表: a layer's table shown through UCPreviewTable, with the row of a given OID selected.
    /// </summary>
    public class UCTablePreviewControl : UserControl
    {
        private readonly UCPreviewTable _table = new UCPreviewTable { Dock = DockStyle.Fill };

        public UCTablePreviewControl()
        {
            Controls.Add(_table);
            _table.Init();
        }

        public UCPreviewTable PreviewTable => _table;

        /// <summary>
        /// layerPath is the data file (personal or file geodatabase, or a shapefile folder) joined
        /// with the layer name; oid selects that row when given.
        /// </summary>
        public void BindData(string layerPath, string oid)
        {
            try
            {
                ITable table = OpenTable(layerPath);
                if (table == null) return;
                _table.SourceTable = table;
                _table.BoundData();
                // Without an oid, or for a table with no OID field, the table is shown with no row
                // focused.
                if (string.IsNullOrEmpty(oid) || !table.HasOID) return;
                DevExpress.XtraGrid.GridControl grid = FindGrid(_table);
                // The grid is found by a depth-first search of the UCPreviewTable's children; the
                // row is focused only when that grid is bound to a DataView with the OID column.
                if (grid == null || !(grid.DataSource is DataView view) || !view.Table.Columns.Contains(table.OIDFieldName)) return;
                for (int i = 0; i < view.Count; i++)
                    if (Convert.ToString(view[i][table.OIDFieldName]) == oid) { ((DevExpress.XtraGrid.Views.Base.ColumnView)grid.MainView).FocusedRowHandle = i; break; }
            }
            catch (Exception ex)
            {
                // Any failure, in opening or in selecting, is logged and leaves whatever the table
                // showed before.
                LogHelper.Error.Append(ex);
            }
        }

        private static DevExpress.XtraGrid.GridControl FindGrid(Control parent)
        {
            // Depth-first over the child controls; the first GridControl found is returned, null
            // when there is none.
            foreach (Control c in parent.Controls)
            {
                if (c is DevExpress.XtraGrid.GridControl g) return g;
                var inner = FindGrid(c);
                if (inner != null) return inner;
            }
            return null;
        }

        public static ITable OpenTable(string layerPath)
        {
            // The last path part is the table name and the rest the data file: data\a.gdb\Roads
            // opens Roads in data\a.gdb through the file geodatabase factory.
            string dataFile = Path.GetDirectoryName(layerPath);
            string name = Path.GetFileName(layerPath);
            if (string.IsNullOrEmpty(dataFile)) return null;
            IWorkspaceFactory factory;
            if (dataFile.EndsWith(".mdb", StringComparison.OrdinalIgnoreCase)) factory = new ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass();
            else if (dataFile.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase)) factory = new ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass();
            else factory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass();
            var ws = (IFeatureWorkspace)factory.OpenFromFile(dataFile, 0);
            return ws.OpenTable(name);
        }
    }
}
