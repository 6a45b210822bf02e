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

    public class DockPanelOptions
    {
        public bool ShowCloseButton { get; set; } = true;
    }

    public class DockPanelCollection : List<DockPanel>
    {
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
        public DockPanelOptions Options { get; } = new DockPanelOptions();
        public DockPanelCollection Panels { get; } = new DockPanelCollection();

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
                    // Float leaves the panel undocked in place on the manager's form, unlike
                    // DevExpress, which moves a floating panel into its own floating window.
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
                // AutoHide shows the panel in full here, unlike DevExpress, which collapses an
                // auto-hidden panel to a tab at the form's edge that slides out on demand.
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

        public new void Show() { Visibility = DockVisibility.Visible; BringToFront(); }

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
            // A click is treated as the close button only when it falls in the caption's rightmost
            // 20 pixels while ShowCloseButton is set.
            if (Options.ShowCloseButton && e.Y < CaptionHeight && e.X > Width - 20) Close();
        }
    }

    public class DockManager : Component, ISupportInitialize
    {
        private ContainerControl _form;
        public DockManager() { }

        public ContainerControl Form { get { return _form; } set { _form = value; } }
        public DockPanelCollection Panels { get; } = new DockPanelCollection();
        public DockPanelCollection RootPanels { get; } = new DockPanelCollection();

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
        public void BeginInit() { }
        public void EndInit() { }

        public event DockPanelCancelEventHandler ClosingPanel;
        public event DockPanelEventHandler ClosedPanel;
        public event VisibilityChangedEventHandler VisibilityChanged;
        internal void RaiseClosing(DockPanelCancelEventArgs e) { ClosingPanel?.Invoke(this, e); }
        internal void RaiseClosed(DockPanelEventArgs e) { ClosedPanel?.Invoke(this, e); }
        internal void RaiseVisibilityChanged(VisibilityChangedEventArgs e) { VisibilityChanged?.Invoke(this, e); }
    }
}
