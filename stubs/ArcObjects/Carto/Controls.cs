// Stand-in for ArcObjects (ESRI.ArcGIS.SystemUI, ESRI.ArcGIS.ADF.BaseClasses, ESRI.ArcGIS.Controls): commands and tools, their base classes, the hook helper and the map control (a Windows Forms control keeping a map; paints a plain background).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.SystemUI
{
    public interface ICommand
    {
        bool Enabled { get; }
        string Name { get; }
        void OnClick();
        void OnCreate(object hook);
    }
    public interface ITool
    {
        bool Deactivate();
        void OnDblClick();
        void OnKeyDown(int keyCode, int shift);
        void OnKeyUp(int keyCode, int shift);
        void OnMouseDown(int button, int shift, int x, int y);
        void OnMouseMove(int button, int shift, int x, int y);
        void OnMouseUp(int button, int shift, int x, int y);
    }
}

namespace ESRI.ArcGIS.ADF.BaseClasses
{
    public abstract class BaseCommand : ICommand
    {
        /// <summary>
        /// Nothing in this stub reads these fields; the ArcObjects BaseCommand returns them from
        /// its Bitmap, Caption, Category, Message and Tooltip properties, which this stub and its
        /// ICommand lack.
        /// </summary>
        protected Bitmap m_bitmap;
        protected string m_caption = "";
        protected string m_category = "";
        protected bool m_enabled = true;
        protected string m_message = "";
        protected string m_name = "";
        protected string m_toolTip = "";

        public virtual bool Enabled => m_enabled;
        public virtual string Name => m_name;
        public virtual void OnClick() { }
        public abstract void OnCreate(object hook);
    }

    public abstract class BaseTool : BaseCommand, ITool
    {
        /// <summary>
        /// Nothing here reads m_cursor; in ArcObjects, BaseTool returns it from the tool's Cursor
        /// property, which this ITool lacks.
        /// </summary>
        protected System.Windows.Forms.Cursor m_cursor;
        protected bool m_deactivate = true;

        public virtual bool Deactivate() => m_deactivate;
        public virtual void OnDblClick() { }
        public virtual void OnKeyDown(int keyCode, int shift) { }
        public virtual void OnKeyUp(int keyCode, int shift) { }
        public virtual void OnMouseDown(int button, int shift, int x, int y) { }
        public virtual void OnMouseMove(int button, int shift, int x, int y) { }
        public virtual void OnMouseUp(int button, int shift, int x, int y) { }
    }
}

namespace ESRI.ArcGIS.Controls
{
    public interface IMapControl2
    {
        IMap Map { get; set; }
        IActiveView ActiveView { get; }
        int LayerCount { get; }
        ILayer get_Layer(int index);
        void AddLayer(ILayer layer, int toIndex = 0);
        void ClearLayers();
        ITool CurrentTool { get; set; }
        object Object { get; }
        void CenterAt(IPoint centerPoint);
        void LoadMxFile(string mxPath, object mapNameOrIndex = null, object password = null);
        void Refresh(esriViewDrawPhase phase = (esriViewDrawPhase)255, object layerOrElement = null, object envelope = null);
    }
    public interface IMapControlDefault : IMapControl2 { }

    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("C552EA94-6FBB-11D5-A9C1-00104BB6FC1C"), System.Runtime.InteropServices.CoClass(typeof(MapControlClass))]
    public interface MapControl : IMapControlDefault { }

    public class IMapControlEvents2_OnMouseDownEvent
    {
        public int button, shift, x, y; public double mapX, mapY;
        public IMapControlEvents2_OnMouseDownEvent(int button, int shift, int x, int y, double mapX, double mapY) { this.button = button; this.shift = shift; this.x = x; this.y = y; this.mapX = mapX; this.mapY = mapY; }
    }
    public class IMapControlEvents2_OnMouseUpEvent
    {
        public int button, shift, x, y; public double mapX, mapY;
        public IMapControlEvents2_OnMouseUpEvent(int button, int shift, int x, int y, double mapX, double mapY) { this.button = button; this.shift = shift; this.x = x; this.y = y; this.mapX = mapX; this.mapY = mapY; }
    }
    public class IMapControlEvents2_OnMouseMoveEvent
    {
        public int button, shift, x, y; public double mapX, mapY;
        public IMapControlEvents2_OnMouseMoveEvent(int button, int shift, int x, int y, double mapX, double mapY) { this.button = button; this.shift = shift; this.x = x; this.y = y; this.mapX = mapX; this.mapY = mapY; }
    }
    public class IMapControlEvents2_OnDoubleClickEvent
    {
        public int button, shift, x, y; public double mapX, mapY;
        public IMapControlEvents2_OnDoubleClickEvent(int button, int shift, int x, int y, double mapX, double mapY) { this.button = button; this.shift = shift; this.x = x; this.y = y; this.mapX = mapX; this.mapY = mapY; }
    }
    public class IMapControlEvents2_OnKeyUpEvent
    {
        public int keyCode, shift;
        public IMapControlEvents2_OnKeyUpEvent(int keyCode, int shift) { this.keyCode = keyCode; this.shift = shift; }
    }
    public class IMapControlEvents2_OnKeyDownEvent
    {
        public int keyCode, shift;
        public IMapControlEvents2_OnKeyDownEvent(int keyCode, int shift) { this.keyCode = keyCode; this.shift = shift; }
    }
    public class IMapControlEvents2_OnExtentUpdatedEvent
    {
        public object displayTransformation; public bool sizeChanged; public object newEnvelope;
        public IMapControlEvents2_OnExtentUpdatedEvent(object displayTransformation, bool sizeChanged, object newEnvelope) { this.displayTransformation = displayTransformation; this.sizeChanged = sizeChanged; this.newEnvelope = newEnvelope; }
    }
    public class IMapControlEvents2_OnAfterScreenDrawEvent
    {
        public int hdc;
        public IMapControlEvents2_OnAfterScreenDrawEvent(int hdc) { this.hdc = hdc; }
    }
    public class IMapControlEvents2_OnMapReplacedEvent
    {
        public object newMap;
        public IMapControlEvents2_OnMapReplacedEvent(object newMap) { this.newMap = newMap; }
    }
    public delegate void IMapControlEvents2_Ax_OnMouseDownEventHandler(object sender, IMapControlEvents2_OnMouseDownEvent e);
    public delegate void IMapControlEvents2_Ax_OnMouseUpEventHandler(object sender, IMapControlEvents2_OnMouseUpEvent e);
    public delegate void IMapControlEvents2_Ax_OnMouseMoveEventHandler(object sender, IMapControlEvents2_OnMouseMoveEvent e);
    public delegate void IMapControlEvents2_Ax_OnDoubleClickEventHandler(object sender, IMapControlEvents2_OnDoubleClickEvent e);
    public delegate void IMapControlEvents2_Ax_OnKeyUpEventHandler(object sender, IMapControlEvents2_OnKeyUpEvent e);
    public delegate void IMapControlEvents2_Ax_OnKeyDownEventHandler(object sender, IMapControlEvents2_OnKeyDownEvent e);
    public delegate void IMapControlEvents2_Ax_OnExtentUpdatedEventHandler(object sender, IMapControlEvents2_OnExtentUpdatedEvent e);
    public delegate void IMapControlEvents2_Ax_OnAfterScreenDrawEventHandler(object sender, IMapControlEvents2_OnAfterScreenDrawEvent e);
    public delegate void IMapControlEvents2_Ax_OnMapReplacedEventHandler(object sender, IMapControlEvents2_OnMapReplacedEvent e);

    // The map control: keeps a map, follows its own size in the display transformation, turns
    // mouse and key input into map events and hands them to the current tool. It paints only
    // its background.
    public class AxMapControl : UserControl, MapControl
    {
        private MapClass map = new MapClass();
        private ITool currentTool;
        private readonly List<IEnvelope> history = new List<IEnvelope>();
        private int historyPos = -1;
        private bool moving;

        public new event IMapControlEvents2_Ax_OnMouseDownEventHandler OnMouseDown;
        public new event IMapControlEvents2_Ax_OnMouseUpEventHandler OnMouseUp;
        public new event IMapControlEvents2_Ax_OnMouseMoveEventHandler OnMouseMove;
        public new event IMapControlEvents2_Ax_OnDoubleClickEventHandler OnDoubleClick;
        public new event IMapControlEvents2_Ax_OnKeyUpEventHandler OnKeyUp;
        public new event IMapControlEvents2_Ax_OnKeyDownEventHandler OnKeyDown;
        public event IMapControlEvents2_Ax_OnExtentUpdatedEventHandler OnExtentUpdated;
        public event IMapControlEvents2_Ax_OnAfterScreenDrawEventHandler OnAfterScreenDraw;
        public event IMapControlEvents2_Ax_OnMapReplacedEventHandler OnMapReplaced;

        public AxMapControl()
        {
            BackColor = Color.White;
            Size = new Size(400, 300);
            SyncSize();
            MouseDown += HandleMouseDown;
            MouseUp += HandleMouseUp;
            MouseMove += HandleMouseMove;
            MouseDoubleClick += HandleDoubleClick;
            KeyDown += HandleKeyDown;
            KeyUp += HandleKeyUp;
            Resize += (s, e) => { SyncSize(); if (map.LayerCount > 0) RaiseExtentUpdated(true); };
            // The hdc passed is always 0 here, whereas ArcObjects passes the handle of the device
            // context that was just drawn to.
            Paint += (s, e) => OnAfterScreenDraw?.Invoke(this, new IMapControlEvents2_OnAfterScreenDrawEvent(0));
        }

        public IMap Map
        {
            get => map;
            set
            {
                // Only a MapClass is taken; any other IMap is ignored without error and no
                // OnMapReplaced is raised, whereas the ArcObjects control accepts any map.
                if (value is MapClass m && !ReferenceEquals(m, map))
                {
                    map = m;
                    SyncSize();
                    OnMapReplaced?.Invoke(this, new IMapControlEvents2_OnMapReplacedEvent(m));
                }
            }
        }
        public IActiveView ActiveView => map;
        public object Object => this;
        public ISpatialReference SpatialReference { get => map.SpatialReference; set => map.SpatialReference = value; }
        public IEnvelope Extent
        {
            get => map.Extent;
            set
            {
                if (value == null) return;
                map.Extent = value;
                Remember();
                RaiseExtentUpdated(false);
            }
        }
        public IEnvelope FullExtent { get => map.FullExtent; set => map.FullExtent = value; }
        public int LayerCount => map.LayerCount;
        public ILayer get_Layer(int index) => map.get_Layer(index);
        public void AddLayer(ILayer layer, int toIndex = 0)
        {
            bool first = map.LayerCount == 0;
            map.AddLayerAt(layer, toIndex);
            if (first) { Remember(); RaiseExtentUpdated(false); }
            Invalidate();
        }
        public void ClearLayers() { map.ClearLayers(); Invalidate(); }
        public ITool CurrentTool
        {
            get => currentTool;
            set
            {
                if (ReferenceEquals(currentTool, value)) return;
                currentTool?.Deactivate();
                currentTool = value;
            }
        }
        public void CenterAt(IPoint centerPoint)
        {
            var e = map.Extent;
            if (centerPoint == null || centerPoint.IsEmpty || e == null || e.IsEmpty) return;
            var c = new EnvelopeClass();
            double hw = e.Width / 2, hh = e.Height / 2;
            c.PutCoords(centerPoint.X - hw, centerPoint.Y - hh, centerPoint.X + hw, centerPoint.Y + hh);
            Extent = c;
        }
        // Map documents are a binary format nothing here reads.
        public void LoadMxFile(string mxPath, object mapNameOrIndex = null, object password = null) { }
        /// <summary>
        /// phase, layerOrElement and envelope are ignored and the whole control is invalidated; in
        /// ArcObjects they limit the redraw to that phase, item or area.
        /// </summary>
        public void Refresh(esriViewDrawPhase phase = (esriViewDrawPhase)255, object layerOrElement = null, object envelope = null) { Invalidate(); }

        // Steps through the extents shown so far (used by the back and forward commands).
        internal bool CanGoBack => historyPos > 0;
        internal bool CanGoForward => historyPos >= 0 && historyPos < history.Count - 1;
        internal void GoBack() { if (CanGoBack) { historyPos--; map.Extent = history[historyPos]; RaiseExtentUpdated(false); } }
        internal void GoForward() { if (CanGoForward) { historyPos++; map.Extent = history[historyPos]; RaiseExtentUpdated(false); } }
        private void Remember()
        {
            var e = map.Extent;
            if (e == null || e.IsEmpty) return;
            if (historyPos < history.Count - 1) history.RemoveRange(historyPos + 1, history.Count - historyPos - 1);
            var c = new EnvelopeClass();
            c.PutCoords(e.XMin, e.YMin, e.XMax, e.YMax);
            history.Add(c);
            historyPos = history.Count - 1;
        }
        private void RaiseExtentUpdated(bool sizeChanged)
        {
            Invalidate();
            OnExtentUpdated?.Invoke(this, new IMapControlEvents2_OnExtentUpdatedEvent(map.ScreenDisplay.DisplayTransformation, sizeChanged, map.Extent));
        }
        private void SyncSize()
        {
            var t = map.Display.Transformation;
            t.DeviceWidth = Math.Max(1, ClientSize.Width);
            t.DeviceHeight = Math.Max(1, ClientSize.Height);
        }

        private static int ButtonOf(MouseButtons b) =>
            (b & MouseButtons.Left) != 0 ? 1 : (b & MouseButtons.Right) != 0 ? 2 : (b & MouseButtons.Middle) != 0 ? 4 : 0;
        private static int ShiftOf(Keys k) =>
            ((k & Keys.Shift) != 0 ? 1 : 0) | ((k & Keys.Control) != 0 ? 2 : 0) | ((k & Keys.Alt) != 0 ? 4 : 0);
        private IPoint MapPointAt(int x, int y) => map.Display.Transformation.ToMapPoint(x, y);

        private void HandleMouseDown(object sender, MouseEventArgs e)
        {
            Focus();
            int b = ButtonOf(e.Button), s = ShiftOf(ModifierKeys);
            var p = MapPointAt(e.X, e.Y);
            moving = true;
            OnMouseDown?.Invoke(this, new IMapControlEvents2_OnMouseDownEvent(b, s, e.X, e.Y, p.X, p.Y));
            currentTool?.OnMouseDown(b, s, e.X, e.Y);
        }
        private void HandleMouseUp(object sender, MouseEventArgs e)
        {
            int b = ButtonOf(e.Button), s = ShiftOf(ModifierKeys);
            var p = MapPointAt(e.X, e.Y);
            moving = false;
            OnMouseUp?.Invoke(this, new IMapControlEvents2_OnMouseUpEvent(b, s, e.X, e.Y, p.X, p.Y));
            currentTool?.OnMouseUp(b, s, e.X, e.Y);
        }
        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            int b = moving ? ButtonOf(e.Button) : 0, s = ShiftOf(ModifierKeys);
            var p = MapPointAt(e.X, e.Y);
            OnMouseMove?.Invoke(this, new IMapControlEvents2_OnMouseMoveEvent(b, s, e.X, e.Y, p.X, p.Y));
            currentTool?.OnMouseMove(b, s, e.X, e.Y);
        }
        private void HandleDoubleClick(object sender, MouseEventArgs e)
        {
            int b = ButtonOf(e.Button), s = ShiftOf(ModifierKeys);
            var p = MapPointAt(e.X, e.Y);
            OnDoubleClick?.Invoke(this, new IMapControlEvents2_OnDoubleClickEvent(b, s, e.X, e.Y, p.X, p.Y));
            currentTool?.OnDblClick();
        }
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            int s = ShiftOf(e.Modifiers);
            OnKeyDown?.Invoke(this, new IMapControlEvents2_OnKeyDownEvent((int)e.KeyCode, s));
            currentTool?.OnKeyDown((int)e.KeyCode, s);
        }
        private void HandleKeyUp(object sender, KeyEventArgs e)
        {
            int s = ShiftOf(e.Modifiers);
            OnKeyUp?.Invoke(this, new IMapControlEvents2_OnKeyUpEvent((int)e.KeyCode, s));
            currentTool?.OnKeyUp((int)e.KeyCode, s);
        }
    }

    // The map control coclass as created from code.
    public class MapControlClass : AxMapControl { }

    public interface IHookHelper
    {
        object Hook { get; set; }
        IActiveView ActiveView { get; }
        IMap FocusMap { get; }
    }
    public class HookHelperClass : IHookHelper
    {
        public object Hook { get; set; }
        public IActiveView ActiveView => (Hook as IMapControl2)?.ActiveView ?? (Hook as IActiveView) ?? (Hook as IHookHelper)?.ActiveView;
        public IMap FocusMap => (Hook as IMapControl2)?.Map ?? (Hook as IActiveView)?.FocusMap ?? (Hook as IMap) ?? (Hook as IHookHelper)?.FocusMap;
    }

    // The built-in map navigation commands and tools.
    public abstract class ControlsCommandBase : ICommand
    {
        protected AxMapControl Control;
        public virtual bool Enabled => Control != null;
        public abstract string Name { get; }
        public virtual void OnClick() { }
        /// <summary>
        /// Only an AxMapControl hook is taken; any other hook, such as a toolbar control, leaves
        /// Control null and the command disabled, whereas the ArcObjects navigation commands also
        /// work through a toolbar control hook.
        /// </summary>
        public void OnCreate(object hook) { Control = hook as AxMapControl; }
        protected void Zoom(IPoint at, double factor)
        {
            var e = Control?.Extent;
            if (e == null || e.IsEmpty || at == null) return;
            var n = new EnvelopeClass();
            double hw = e.Width * factor / 2, hh = e.Height * factor / 2;
            n.PutCoords(at.X - hw, at.Y - hh, at.X + hw, at.Y + hh);
            Control.Extent = n;
        }
    }
    public abstract class ControlsToolBase : ControlsCommandBase, ITool
    {
        public bool Deactivate() => true;
        public void OnDblClick() { }
        public void OnKeyDown(int keyCode, int shift) { }
        public void OnKeyUp(int keyCode, int shift) { }
        public virtual void OnMouseDown(int button, int shift, int x, int y) { }
        public virtual void OnMouseMove(int button, int shift, int x, int y) { }
        public virtual void OnMouseUp(int button, int shift, int x, int y) { }
        protected IPoint At(int x, int y) => Control?.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
    }
    public class ControlsMapZoomInToolClass : ControlsToolBase
    {
        public override string Name => "ControlToolsMapNavigation_ZoomIn";
        /// <summary>
        /// Only a left click is used, and it halves the width and height around the click point (a
        /// 100 by 50 extent becomes 50 by 25); a dragged box is not used, unlike the ArcObjects
        /// tool, which zooms to a box dragged out with it.
        /// </summary>
        public override void OnMouseUp(int button, int shift, int x, int y) { if (button == 1) Zoom(At(x, y), 0.5); }
    }
    public class ControlsMapZoomOutToolClass : ControlsToolBase
    {
        public override string Name => "ControlToolsMapNavigation_ZoomOut";
        public override void OnMouseUp(int button, int shift, int x, int y) { if (button == 1) Zoom(At(x, y), 2); }
    }
    public class ControlsMapPanToolClass : ControlsToolBase
    {
        private IPoint start;
        public override string Name => "ControlToolsMapNavigation_Pan";
        public override void OnMouseDown(int button, int shift, int x, int y) { start = button == 1 ? At(x, y) : null; }
        /// <summary>
        /// The extent moves once, on release, by the distance from the press point to the release
        /// point; the ArcObjects pan tool moves the display continuously while the mouse is
        /// dragged.
        /// </summary>
        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            var end = At(x, y);
            var e = Control?.Extent;
            if (start == null || end == null || e == null || e.IsEmpty) { start = null; return; }
            var n = new EnvelopeClass();
            double dx = start.X - end.X, dy = start.Y - end.Y;
            n.PutCoords(e.XMin + dx, e.YMin + dy, e.XMax + dx, e.YMax + dy);
            start = null;
            Control.Extent = n;
        }
    }
    public class ControlsMapFullExtentCommandClass : ControlsCommandBase
    {
        public override string Name => "ControlToolsMapNavigation_FullExtent";
        public override void OnClick() { var f = Control?.FullExtent; if (f != null && !f.IsEmpty) Control.Extent = f; }
    }
    public class ControlsMapZoomToLastExtentBackCommandClass : ControlsCommandBase
    {
        public override string Name => "ControlToolsMapNavigation_ZoomToLastExtentBack";
        public override bool Enabled => Control != null && Control.CanGoBack;
        public override void OnClick() { Control?.GoBack(); }
    }
    public class ControlsMapZoomToLastExtentForwardCommandClass : ControlsCommandBase
    {
        public override string Name => "ControlToolsMapNavigation_ZoomToLastExtentForward";
        public override bool Enabled => Control != null && Control.CanGoForward;
        public override void OnClick() { Control?.GoForward(); }
    }
}
