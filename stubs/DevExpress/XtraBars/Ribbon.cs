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
    }

    public class RibbonBarManager : BarManager
    {
        internal RibbonBarManager(RibbonControl ribbon) { Ribbon = ribbon; }
        public RibbonControl Ribbon { get; }
    }

    public class RibbonPageGroup : Component
    {
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = new Padding(0) };
        internal readonly GroupBox UI = new GroupBox { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(2), Margin = new Padding(2) };

        public RibbonPageGroup(string text)
        {
            // Placed below the caption, not docked: the AutoSize box then takes the buttons' width.
            _buttons.Location = UI.DisplayRectangle.Location;
            UI.Controls.Add(_buttons);
            Text = text;
            ItemLinks.Changed += (s, e) => RebuildButtons();
        }
        public string Text { get { return UI.Text; } set { UI.Text = value ?? ""; } }
        public RibbonPage Page { get; internal set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        private void RebuildButtons()
        {
            List<Control> old = _buttons.Controls.Cast<Control>().ToList();
            _buttons.Controls.Clear();
            foreach (Control c in old) c.Dispose();
            // Small buttons, three to a column, as a ribbon shows them when its page is short of room.
            FlowLayoutPanel column = null;
            foreach (BarItemLink link in ItemLinks)
            {
                if (_buttons.Controls.Count == 0 || column.Controls.Count == 3) _buttons.Controls.Add(column = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, FlowDirection = FlowDirection.TopDown, WrapContents = false, Margin = new Padding(0) });
                // Every link becomes a small plain button, placed three to a column whatever size
                // or style its item asks for, unlike a DevExpress ribbon, which sizes items by
                // their own settings.
                column.Controls.Add(BarItemUI.CreateButton(link));
            }
        }

    }

    public class RibbonPageGroupCollection : ItemCollection<RibbonPageGroup>
    {
        internal RibbonPage Page;
        protected override void InsertItem(int index, RibbonPageGroup item) { item.Page = Page; base.InsertItem(index, item); }
    }

    public class RibbonPage : Component
    {
        private readonly FlowLayoutPanel _groups = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };
        internal readonly TabPage UI = new TabPage();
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
        /// <summary>
        /// Visible is read only when Pages changes or EndInit runs, so hiding a page that is
        /// already shown leaves its tab in place, unlike DevExpress, which hides the page at once.
        /// </summary>
        public bool Visible { get; set; } = true;
        public RibbonControl Ribbon { get; internal set; }
        public RibbonPageGroupCollection Groups { get; } = new RibbonPageGroupCollection();
    }

    public class RibbonPageCollection : ItemCollection<RibbonPage>
    {
        internal RibbonControl Ribbon;
        protected override void InsertItem(int index, RibbonPage item) { item.Ribbon = Ribbon; base.InsertItem(index, item); }
        public RibbonPage GetPageByText(string text) { return this.FirstOrDefault(p => p.Text == text); }
    }

    /// <summary>Ribbon shown as tabs (pages) of captioned boxes (groups) of buttons (item links).</summary>
    public class RibbonControl : UserControl, ISupportInitialize
    {
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        private int _init;

        public RibbonControl()
        {
            Height = 130;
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
        public event EventHandler SelectedPageChanged;

        public void BeginInit() { _init++; }
        public void EndInit() { if (_init > 0) _init--; SyncPages(); }
    }
}
