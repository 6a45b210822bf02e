// Stand-in for DevExpress (DevExpress.XtraBars): bar items raising ItemClick and their links, shown as ribbon buttons and menu items.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarButtonStyle { Default, DropDown, Check, CheckDropDown }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItemLink
    {
        internal BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; }
        public bool Visible { get; set; } = true;
    }

    public class BarItemLinkCollection : ItemCollection<BarItemLink>
    {
        public BarItemLink Add(BarItem item) { BarItemLink link = new BarItemLink(item); base.Add(link); return link; }
    }

    public class BarItems : ItemCollection<BarItem>
    {
    }

    /// <summary>A command of a bar or ribbon: raises ItemClick when clicked.</summary>
    public class BarItem : Component
    {
        private string _caption = "";
        private bool _enabled = true;
        private Image _glyph, _largeGlyph;
        private string _hint = "";
        internal event EventHandler Changed;
        protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        public string Name { get; set; } = "";
        public string Caption { get { return _caption; } set { _caption = value ?? ""; OnChanged(); } }
        public bool Enabled { get { return _enabled; } set { _enabled = value; OnChanged(); } }
        public Image Glyph { get { return _glyph; } set { _glyph = value; OnChanged(); } }
        public Image LargeGlyph { get { return _largeGlyph; } set { _largeGlyph = value; OnChanged(); } }
        public string Hint { get { return _hint; } set { _hint = value ?? ""; OnChanged(); } }
        public BarManager Manager { get; set; }

        public event ItemClickEventHandler ItemClick;
        public event ItemClickEventHandler ItemPress;

        /// <summary>Clicks the item as the user would: raises ItemPress and ItemClick (when enabled).</summary>
        public virtual void PerformClick() { PerformClick(null); }
        public virtual void PerformClick(BarItemLink link)
        {
            if (!_enabled) return;
            OnClickCore();
            ItemClickEventArgs e = new ItemClickEventArgs(this, link);
            ItemPress?.Invoke(this, e);
            ItemClick?.Invoke(this, e);
            Manager?.RaiseItemClick(this, e);
        }
        protected virtual void OnClickCore() { }
    }

    public class BarButtonItem : BarItem
    {
        private bool _down;
        private BarButtonStyle _style;
        public BarButtonItem() { }
        public BarButtonStyle ButtonStyle { get { return _style; } set { _style = value; OnChanged(); } }
        public bool Down
        {
            get { return _down; }
            set
            {
                if (_down == value) return;
                _down = value;
                if (value && GroupIndex != 0 && Manager != null)
                    foreach (BarButtonItem other in Manager.Items.OfType<BarButtonItem>())
                        if (other != this && other.GroupIndex == GroupIndex) other.Down = false;
                OnChanged();
                DownChanged?.Invoke(this, new ItemClickEventArgs(this, null));
            }
        }
        public int GroupIndex { get; set; }
        public bool AllowAllUp { get; set; } = true;
        public event ItemClickEventHandler DownChanged;
        protected override void OnClickCore()
        {
            if (_style == BarButtonStyle.Check || _style == BarButtonStyle.CheckDropDown)
            {
                if (!_down) Down = true;
                else if (GroupIndex == 0 || AllowAllUp) Down = false;
            }
        }
    }

    public class BarCheckItem : BarItem
    {
        private bool _checked;
        public bool Checked
        {
            get { return _checked; }
            set { if (_checked == value) return; _checked = value; OnChanged(); CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, null)); }
        }
        public event ItemClickEventHandler CheckedChanged;
        protected override void OnClickCore() { Checked = !Checked; }
    }

    public class BarSubItem : BarItem
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public event EventHandler Popup;
        internal void RaisePopup() { Popup?.Invoke(this, EventArgs.Empty); }
    }

    public class BarStaticItem : BarItem
    {
    }

    public class BarManager : Component, ISupportInitialize
    {
        public BarManager() { Items.Changed += (s, e) => { foreach (BarItem i in Items) if (i.Manager == null) i.Manager = this; }; }
        public BarItems Items { get; } = new BarItems();
        public event ItemClickEventHandler ItemClick;
        internal void RaiseItemClick(BarItem item, ItemClickEventArgs e) { ItemClick?.Invoke(this, e); }
        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, whereas DevExpress's BarManager holds
        /// back its layout updates between the two calls.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

    }

    /// <summary>Windows Forms views of bar items (tool strip items and buttons) kept in step with the item.</summary>
    internal static class BarItemUI
    {
        internal static ToolStripItem CreateStripItem(BarItemLink link)
        {
            BarItem item = link.Item;
            ToolStripItem ui;
            if (item is BarSubItem sub)
            {
                ToolStripDropDownButton dd = new ToolStripDropDownButton();
                dd.DropDownOpening += (s, e) =>
                {
                    sub.RaisePopup();
                    dd.DropDownItems.Clear();
                    foreach (BarItemLink l in sub.ItemLinks) dd.DropDownItems.Add(CreateStripItem(l));
                };
                dd.DropDownItems.Add(new ToolStripMenuItem(""));
                ui = dd;
            }
            else if (item is BarStaticItem) ui = new ToolStripLabel();
            else
            {
                ToolStripButton b = new ToolStripButton();
                b.Click += (s, e) => item.PerformClick(link);
                ui = b;
            }
            EventHandler update = (s, e) =>
            {
                ui.Text = item.Caption;
                ui.Image = item.Glyph;
                ui.ToolTipText = item.Hint;
                ui.Enabled = item.Enabled;
                ui.Visible = link.Visible;
                if (ui is ToolStripButton tb) tb.Checked = (item as BarButtonItem)?.Down == true || (item as BarCheckItem)?.Checked == true;
            };
            update(null, null);
            item.Changed += update;
            ui.Disposed += (s, e) => item.Changed -= update;
            return ui;
        }

        internal static Button CreateButton(BarItemLink link)
        {
            BarItem item = link.Item;
            Button b = new Button { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, TextImageRelation = TextImageRelation.ImageBeforeText, Margin = new Padding(1), Tag = item };
            ToolTip tip = new ToolTip();
            EventHandler update = (s, e) =>
            {
                b.Text = item.Caption;
                b.Image = item.LargeGlyph ?? item.Glyph;
                b.Enabled = item.Enabled;
                b.Visible = link.Visible;
                tip.SetToolTip(b, item.Hint);
                bool down = (item as BarButtonItem)?.Down == true && ((BarButtonItem)item).ButtonStyle != BarButtonStyle.Default || (item as BarCheckItem)?.Checked == true;
                b.FlatStyle = down ? FlatStyle.Flat : FlatStyle.Standard;
                b.BackColor = down ? SystemColors.ControlDark : SystemColors.Control;
                b.UseVisualStyleBackColor = !down;
            };
            update(null, null);
            item.Changed += update;
            b.Disposed += (s, e) => { item.Changed -= update; tip.Dispose(); };
            if (item is BarSubItem sub)
            {
                b.Click += (s, e) =>
                {
                    sub.RaisePopup();
                    ContextMenuStrip menu = new ContextMenuStrip();
                    foreach (BarItemLink l in sub.ItemLinks) menu.Items.Add(CreateStripItem(l));
                    menu.Show(b, new Point(0, b.Height));
                };
            }
            else b.Click += (s, e) => item.PerformClick(link);
            return b;
        }
    }
}
