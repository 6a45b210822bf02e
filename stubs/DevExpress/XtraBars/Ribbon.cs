// Stand-in for DevExpress (DevExpress.XtraBars.Ribbon): a RibbonForm and a RibbonControl showing its pages as tabs, its groups as captioned boxes and its items as plain buttons whose click raises the item's ItemClick.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonForm : XtraForm
    {
        private RibbonControl _ribbon;
        public RibbonControl Ribbon { get { return _ribbon ?? Controls.OfType<RibbonControl>().FirstOrDefault(); } set { _ribbon = value; } }
        public RibbonStatusBar StatusBar { get; set; }
        public bool AllowFormGlass { get; set; }
    }

    public class RibbonStatusBar : StatusStrip
    {
        public RibbonControl Ribbon { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonBarManager : BarManager
    {
        internal RibbonBarManager(RibbonControl ribbon) { Ribbon = ribbon; }
        public RibbonControl Ribbon { get; }
    }

    public class RibbonPageGroup : Component
    {
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Dock = DockStyle.Fill, Margin = new Padding(0) };
        private bool _visible = true;
        internal readonly GroupBox UI = new GroupBox { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(2), Margin = new Padding(2) };

        public RibbonPageGroup() : this("") { }
        public RibbonPageGroup(string text)
        {
            UI.Controls.Add(_buttons);
            Text = text;
            ItemLinks.Changed += (s, e) => RebuildButtons();
        }
        public string Text { get { return UI.Text; } set { UI.Text = value ?? ""; } }
        public string Name { get; set; } = "";
        public bool Visible { get { return _visible; } set { _visible = value; UI.Visible = value; } }
        public bool ShowCaptionButton { get; set; } = true;
        public object Tag { get; set; }
        public RibbonPage Page { get; internal set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public event EventHandler CaptionButtonClick;
        internal void RaiseCaptionButtonClick() { CaptionButtonClick?.Invoke(this, EventArgs.Empty); }

        private void RebuildButtons()
        {
            List<Control> old = _buttons.Controls.Cast<Control>().ToList();
            _buttons.Controls.Clear();
            foreach (Control c in old) c.Dispose();
            foreach (BarItemLink link in ItemLinks) _buttons.Controls.Add(BarItemUI.CreateButton(link));
        }

    }

    public class RibbonPageGroupCollection : ItemCollection<RibbonPageGroup>
    {
        internal RibbonPage Page;
        protected override void InsertItem(int index, RibbonPageGroup item) { item.Page = Page; base.InsertItem(index, item); }
        public RibbonPageGroup GetGroupByText(string text) { return this.FirstOrDefault(g => g.Text == text); }
        public RibbonPageGroup this[string text] { get { return GetGroupByText(text); } }
    }

    public class RibbonPage : Component
    {
        private readonly FlowLayoutPanel _groups = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };
        internal readonly TabPage UI = new TabPage();
        public RibbonPage() : this("") { }
        public RibbonPage(string text)
        {
            UI.Controls.Add(_groups);
            Text = text;
            Groups.Page = this;
            Groups.Changed += (s, e) =>
            {
                _groups.Controls.Clear();
                foreach (RibbonPageGroup g in Groups) _groups.Controls.Add(g.UI);
            };
        }
        public string Text { get { return UI.Text; } set { UI.Text = value ?? ""; } }
        public string Name { get; set; } = "";
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
        public Image Image { get; set; }
        public RibbonControl Ribbon { get; internal set; }
        public RibbonPageGroupCollection Groups { get; } = new RibbonPageGroupCollection();
        public RibbonPageGroup GetGroupByName(string name) { return Groups.FirstOrDefault(g => g.Name == name); }
    }

    public class RibbonPageCollection : ItemCollection<RibbonPage>
    {
        internal RibbonControl Ribbon;
        protected override void InsertItem(int index, RibbonPage item) { item.Ribbon = Ribbon; base.InsertItem(index, item); }
        public RibbonPage GetPageByText(string text) { return this.FirstOrDefault(p => p.Text == text); }
        public RibbonPage GetPageByName(string name) { return this.FirstOrDefault(p => p.Name == name); }
        public RibbonPage this[string text] { get { return GetPageByText(text); } }
    }

    public class RibbonPageCategory : Component
    {
        public string Text { get; set; } = "";
        public RibbonPageCollection Pages { get; } = new RibbonPageCollection();
    }

    public class RibbonPageChangedEventArgs : EventArgs { }

    public enum RibbonControlStyle { Default, Office2007, Office2010, Office2013, MacOffice }

    /// <summary>Ribbon shown as tabs (pages) of captioned boxes (groups) of buttons (item links).</summary>
    public class RibbonControl : UserControl, ISupportInitialize
    {
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        private int _init;

        public RibbonControl()
        {
            Height = 120;
            Controls.Add(_tabs);
            Manager = new RibbonBarManager(this);
            Pages.Ribbon = this;
            Pages.Changed += (s, e) => SyncPages();
            _tabs.SelectedIndexChanged += (s, e) => SelectedPageChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SyncPages()
        {
            if (_init > 0) return;
            _tabs.TabPages.Clear();
            foreach (RibbonPage p in Pages.Where(p => p.Visible)) _tabs.TabPages.Add(p.UI);
        }

        public RibbonPageCollection Pages { get; } = new RibbonPageCollection();
        public BarItems Items { get { return Manager.Items; } }
        public RibbonBarManager Manager { get; }
        public List<RibbonPageCategory> PageCategories { get; } = new List<RibbonPageCategory>();
        public object Images { get { return Manager.Images; } set { Manager.Images = value; } }
        public object LargeImages { get { return Manager.LargeImages; } set { Manager.LargeImages = value; } }
        public BarItemLinkCollection Toolbar { get; } = new BarItemLinkCollection();
        public RibbonStatusBar StatusBar { get; set; }
        public object ApplicationButtonDropDownControl { get; set; }
        public string ApplicationButtonText { get; set; } = "";
        public Image ApplicationIcon { get; set; }
        public bool ShowPageHeadersMode { get; set; }
        public bool ShowToolbarCustomizeItem { get; set; } = true;
        public bool ShowExpandCollapseButton { get; set; } = true;
        public bool Minimized { get; set; }
        public RibbonControlStyle RibbonStyle { get; set; }
        public int MaxItemId { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public RibbonPage SelectedPage
        {
            get { return Pages.FirstOrDefault(p => p.UI == _tabs.SelectedTab); }
            set { if (value != null && _tabs.TabPages.Contains(value.UI)) _tabs.SelectedTab = value.UI; }
        }
        public event EventHandler SelectedPageChanged;
        public event ItemClickEventHandler ItemClick { add { Manager.ItemClick += value; } remove { Manager.ItemClick -= value; } }

        public void BeginInit() { _init++; }
        public void EndInit() { if (_init > 0) _init--; SyncPages(); }
    }
}
