// Stand-in for DevExpress (DevExpress.XtraBars.Docking): dock panels as captioned Panels docked on the manager's form, with visibility and closing events.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Docking
{
    public enum DockVisibility { Visible, Hidden, AutoHide }
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }

    public class DockPanelEventArgs : EventArgs
    {
        public DockPanelEventArgs(DockPanel panel) { Panel = panel; }
        public DockPanel Panel { get; }
    }
    public delegate void DockPanelEventHandler(object sender, DockPanelEventArgs e);

    public class DockPanelCancelEventArgs : DockPanelEventArgs
    {
        public DockPanelCancelEventArgs(DockPanel panel) : base(panel) { }
        public bool Cancel { get; set; }
    }
    public delegate void DockPanelCancelEventHandler(object sender, DockPanelCancelEventArgs e);

    public class VisibilityChangedEventArgs : DockPanelEventArgs
    {
        public VisibilityChangedEventArgs(DockPanel panel, DockVisibility visibility, DockVisibility oldVisibility) : base(panel) { Visibility = visibility; OldVisibility = oldVisibility; }
        public DockVisibility Visibility { get; }
        public DockVisibility OldVisibility { get; }
    }
    public delegate void VisibilityChangedEventHandler(object sender, VisibilityChangedEventArgs e);

    public class ActivePanelChangedEventArgs : DockPanelEventArgs
    {
        public ActivePanelChangedEventArgs(DockPanel panel, DockPanel oldPanel) : base(panel) { OldPanel = oldPanel; }
        public DockPanel OldPanel { get; }
    }
    public delegate void ActivePanelChangedEventHandler(object sender, ActivePanelChangedEventArgs e);

    /// <summary>The client area of a dock panel (designer code puts the content here).</summary>
    public class ControlContainer : Panel
    {
        public ControlContainer() { Dock = DockStyle.Fill; }
    }

    public class DockPanelOptions
    {
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowAutoHideButton { get; set; } = true;
        public bool ShowMaximizeButton { get; set; }
        public bool AllowFloating { get; set; } = true;
        public bool AllowDockFill { get; set; } = true;
        public bool FloatOnDblClick { get; set; } = true;
    }

    public class DockPanelCollection : List<DockPanel>
    {
        public DockPanel this[string name] { get { return this.FirstOrDefault(p => p.Name == name) ?? this.FirstOrDefault(p => p.Text == name); } }
    }

    public class DockPanel : Panel, ISupportInitialize
    {
        private const int CaptionHeight = 20;
        private DockVisibility _visibility = DockVisibility.Visible;
        private DockingStyle _dock = DockingStyle.Float;
        private DockPanel _activeChild;

        public DockPanel()
        {
            Padding = new Padding(0, CaptionHeight, 0, 0);
            Size = new Size(200, 200);
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public DockManager DockManager { get; internal set; }
        public DockPanel ParentPanel { get; internal set; }
        public Guid ID { get; set; } = Guid.NewGuid();
        public DockPanelOptions Options { get; } = new DockPanelOptions();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public Size FloatSize { get; set; } = new Size(200, 200);
        public Point FloatLocation { get; set; }
        public Size OriginalSize { get; set; }
        public DockingStyle SavedDock { get; set; }
        public bool Tabbed { get; set; }
        public string TabText { get; set; } = "";
        public string Hint { get; set; } = "";
        public Image Image { get; set; }
        public int Index { get { return ParentPanel != null ? ParentPanel.Panels.IndexOf(this) : DockManager?.RootPanels.IndexOf(this) ?? -1; } }
        public DockPanelCollection Panels { get; } = new DockPanelCollection();
        public int Count { get { return Panels.Count; } }

        public ControlContainer ControlContainer
        {
            get
            {
                ControlContainer c = Controls.OfType<ControlContainer>().FirstOrDefault();
                if (c == null) { c = new ControlContainer(); Controls.Add(c); }
                return c;
            }
        }

        public new DockingStyle Dock
        {
            get { return _dock; }
            set
            {
                _dock = value;
                switch (value)
                {
                    case DockingStyle.Top: base.Dock = DockStyle.Top; break;
                    case DockingStyle.Bottom: base.Dock = DockStyle.Bottom; break;
                    case DockingStyle.Left: base.Dock = DockStyle.Left; break;
                    case DockingStyle.Right: base.Dock = DockStyle.Right; break;
                    case DockingStyle.Fill: base.Dock = DockStyle.Fill; break;
                    default: base.Dock = DockStyle.None; break;
                }
            }
        }

        public DockVisibility Visibility
        {
            get { return _visibility; }
            set
            {
                DockVisibility old = _visibility;
                _visibility = value;
                base.Visible = value != DockVisibility.Hidden;
                if (old != value)
                {
                    VisibilityChangedEventArgs e = new VisibilityChangedEventArgs(this, value, old);
                    VisibilityChanged?.Invoke(this, e);
                    DockManager?.RaiseVisibilityChanged(e);
                }
            }
        }

        public DockPanel ActiveChild
        {
            get { return _activeChild; }
            set
            {
                _activeChild = value;
                if (value == null) return;
                foreach (DockPanel p in Panels) p.Visible = p == value && p.Visibility != DockVisibility.Hidden;
                value.BringToFront();
            }
        }

        /// <summary>Adds a child panel (tabbed with its siblings).</summary>
        public DockPanel AddPanel()
        {
            DockPanel p = new DockPanel { DockManager = DockManager, ParentPanel = this, Text = "panel" + (Panels.Count + 1) };
            p.Dock = DockingStyle.Fill;
            p.Padding = new Padding(0);
            Panels.Add(p);
            Controls.Add(p);
            DockManager?.Panels.Add(p);
            ActiveChild = p;
            return p;
        }

        public new void Show() { Visibility = DockVisibility.Visible; BringToFront(); }
        public new void Hide() { Visibility = DockVisibility.Hidden; }
        public void HideImmediately() { Hide(); }
        public void HideSliding() { Hide(); }
        public void ShowSliding() { Show(); }

        /// <summary>Closes the panel as its close button does: ClosingPanel (cancelable), hide, ClosedPanel.</summary>
        public void Close()
        {
            DockPanelCancelEventArgs e = new DockPanelCancelEventArgs(this);
            ClosingPanel?.Invoke(this, e);
            DockManager?.RaiseClosing(e);
            if (e.Cancel) return;
            Visibility = DockVisibility.Hidden;
            DockPanelEventArgs closed = new DockPanelEventArgs(this);
            ClosedPanel?.Invoke(this, closed);
            DockManager?.RaiseClosed(closed);
        }

        public void DockTo(DockingStyle style) { Dock = style; }
        public void DockTo(DockPanel panel) { panel?.Controls.Add(this); Dock = DockingStyle.Fill; }
        public void MakeFloat() { Dock = DockingStyle.Float; }
        public void Restore() { }
        public void BeginInit() { }
        public void EndInit() { }

        public event DockPanelCancelEventHandler ClosingPanel;
        public event DockPanelEventHandler ClosedPanel;
        public event VisibilityChangedEventHandler VisibilityChanged;

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(new Rectangle(0, 0, Width, CaptionHeight)); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Padding.Top < CaptionHeight) return;
            Rectangle cap = new Rectangle(0, 0, Width, CaptionHeight);
            using (Brush b = new SolidBrush(SystemColors.ActiveCaption)) e.Graphics.FillRectangle(b, cap);
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(4, 0, Width - 24, CaptionHeight), SystemColors.ActiveCaptionText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            if (Options.ShowCloseButton) TextRenderer.DrawText(e.Graphics, "×", Font, new Rectangle(Width - 20, 0, 20, CaptionHeight), SystemColors.ActiveCaptionText, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (Options.ShowCloseButton && e.Y < CaptionHeight && e.X > Width - 20) Close();
        }
    }

    public class DockManager : Component, ISupportInitialize
    {
        private ContainerControl _form;
        private DockPanel _active;
        public DockManager() { }
        public DockManager(IContainer container) { container?.Add(this); }

        public ContainerControl Form { get { return _form; } set { _form = value; } }
        public DockPanelCollection Panels { get; } = new DockPanelCollection();
        public DockPanelCollection RootPanels { get; } = new DockPanelCollection();
        public object Images { get; set; }
        public string[] TopZIndexControls { get; set; } = new string[0];
        public DockPanel ActivePanel
        {
            get { return _active; }
            set
            {
                DockPanel old = _active;
                _active = value;
                if (old != value) ActivePanelChanged?.Invoke(this, new ActivePanelChangedEventArgs(value, old));
            }
        }
        public int Count { get { return Panels.Count; } }
        public DockPanel this[string name] { get { return Panels[name]; } }

        /// <summary>Creates a panel docked on the form (added before the controls already docked there).</summary>
        public DockPanel AddPanel(DockingStyle dock)
        {
            DockPanel p = new DockPanel { DockManager = this, Text = "panel" + (Panels.Count + 1) };
            p.Dock = dock;
            Panels.Add(p);
            RootPanels.Add(p);
            _form?.Controls.Add(p);
            return p;
        }
        public DockPanel AddPanel(DockingStyle dock, DockPanel panel)
        {
            if (panel == null) return AddPanel(dock);
            panel.DockManager = this;
            panel.Dock = dock;
            if (!Panels.Contains(panel)) Panels.Add(panel);
            if (!RootPanels.Contains(panel)) RootPanels.Add(panel);
            if (_form != null && panel.Parent == null) _form.Controls.Add(panel);
            return panel;
        }
        public void RemovePanel(DockPanel panel)
        {
            Panels.Remove(panel);
            RootPanels.Remove(panel);
            panel.Parent?.Controls.Remove(panel);
        }
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void BeginInit() { }
        public void EndInit() { }

        public event DockPanelCancelEventHandler ClosingPanel;
        public event DockPanelEventHandler ClosedPanel;
        public event VisibilityChangedEventHandler VisibilityChanged;
        public event ActivePanelChangedEventHandler ActivePanelChanged;
        internal void RaiseClosing(DockPanelCancelEventArgs e) { ClosingPanel?.Invoke(this, e); }
        internal void RaiseClosed(DockPanelEventArgs e) { ClosedPanel?.Invoke(this, e); }
        internal void RaiseVisibilityChanged(VisibilityChangedEventArgs e) { VisibilityChanged?.Invoke(this, e); }
    }
}
