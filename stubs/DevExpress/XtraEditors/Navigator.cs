// Stand-in for DevExpress (DevExpress.XtraEditors ControlNavigator): record navigator buttons over a grid.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum NavigatorButtonType { Custom, First, PrevPage, Prev, Next, NextPage, Last, Append, Remove, Edit, EndEdit, CancelEdit }
    public enum NavigatorButtonsTextLocation { None, Begin, Center, End }

    /// <summary>What a navigator moves through (the grid control).</summary>
    public interface INavigatableControl
    {
        int Position { get; }
        int RecordCount { get; }
        void DoAction(NavigatorButtonType type);
    }

    public class NavigatorButton
    {
        private bool _visible = true, _enabled = true;
        private string _hint = "";
        internal readonly Button UI;
        internal NavigatorButton(NavigatorButtonType type, string glyph)
        {
            ButtonType = type;
            // Buttons are flat text buttons with short glyphs, unlike DevExpress's image buttons.
            UI = new Button { Text = glyph, Width = 26, Height = 20, Margin = new Padding(0), Tag = this, FlatStyle = FlatStyle.Flat };
        }
        public NavigatorButtonType ButtonType { get; }
        public string Hint { get { return _hint; } set { _hint = value ?? ""; } }
        public bool Visible { get { return _visible; } set { _visible = value; UI.Visible = value; } }
        /// <summary>
        /// Buttons change state only when Enabled is set, unlike DevExpress, which disables First
        /// and Prev on the first record and Next and Last on the last.
        /// </summary>
        public bool Enabled { get { return _enabled; } set { _enabled = value; UI.Enabled = value; } }
    }

    public class NavigatorButtons
    {
        internal NavigatorButtons()
        {
            First = new NavigatorButton(NavigatorButtonType.First, "|<");
            PrevPage = new NavigatorButton(NavigatorButtonType.PrevPage, "<<");
            Prev = new NavigatorButton(NavigatorButtonType.Prev, "<");
            Next = new NavigatorButton(NavigatorButtonType.Next, ">");
            NextPage = new NavigatorButton(NavigatorButtonType.NextPage, ">>");
            Last = new NavigatorButton(NavigatorButtonType.Last, ">|");
            Append = new NavigatorButton(NavigatorButtonType.Append, "+");
            Remove = new NavigatorButton(NavigatorButtonType.Remove, "-");
            Edit = new NavigatorButton(NavigatorButtonType.Edit, "E");
            EndEdit = new NavigatorButton(NavigatorButtonType.EndEdit, "OK");
            CancelEdit = new NavigatorButton(NavigatorButtonType.CancelEdit, "X");
        }
        public NavigatorButton First { get; }
        public NavigatorButton PrevPage { get; }
        public NavigatorButton Prev { get; }
        public NavigatorButton Next { get; }
        public NavigatorButton NextPage { get; }
        public NavigatorButton Last { get; }
        public NavigatorButton Append { get; }
        public NavigatorButton Remove { get; }
        public NavigatorButton Edit { get; }
        public NavigatorButton EndEdit { get; }
        public NavigatorButton CancelEdit { get; }
        internal NavigatorButton[] All { get { return new[] { First, PrevPage, Prev, Next, NextPage, Last, Append, Remove, Edit, EndEdit, CancelEdit }; } }
    }

    public class NavigatorButtonClickEventArgs : EventArgs
    {
        public NavigatorButtonClickEventArgs(NavigatorButton button) { Button = button; }
        public NavigatorButton Button { get; }
        public bool Handled { get; set; }
    }
    public delegate void NavigatorButtonClickEventHandler(object sender, NavigatorButtonClickEventArgs e);

    public class ControlNavigator : UserControl
    {
        private readonly FlowLayoutPanel _flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Margin = new Padding(0) };
        private readonly Label _text = new Label { AutoSize = true, Margin = new Padding(4, 3, 4, 0) };
        private readonly ToolTip _tip = new ToolTip();
        private string _format = "Record {0} of {1}";
        private NavigatorButtonsTextLocation _textLocation = NavigatorButtonsTextLocation.None;

        public ControlNavigator()
        {
            Buttons = new NavigatorButtons();
            Controls.Add(_flow);
            foreach (NavigatorButton b in Buttons.All)
            {
                NavigatorButton button = b;
                b.UI.Click += (s, e) => PerformClick(button);
                b.UI.MouseEnter += (s, e) => { if (ShowToolTips) _tip.SetToolTip(button.UI, button.Hint); };
            }
            LayoutButtons();
        }

        private void LayoutButtons()
        {
            _flow.Controls.Clear();
            if (_textLocation == NavigatorButtonsTextLocation.Begin) _flow.Controls.Add(_text);
            foreach (NavigatorButton b in Buttons.All) _flow.Controls.Add(b.UI);
            // Center puts the text after the buttons, as End does, unlike DevExpress, which places
            // it between the Prev and Next buttons.
            if (_textLocation == NavigatorButtonsTextLocation.End || _textLocation == NavigatorButtonsTextLocation.Center) _flow.Controls.Add(_text);
        }

        public NavigatorButtons Buttons { get; }
        public INavigatableControl NavigatableControl { get; set; }
        public bool ShowToolTips { get; set; }
        public NavigatorButtonsTextLocation TextLocation { get { return _textLocation; } set { _textLocation = value; LayoutButtons(); UpdateText(); } }
        public string TextStringFormat { get { return _format; } set { _format = value ?? ""; UpdateText(); } }
        public event NavigatorButtonClickEventHandler ButtonClick;

        public void PerformClick(NavigatorButton button)
        {
            NavigatorButtonClickEventArgs e = new NavigatorButtonClickEventArgs(button);
            ButtonClick?.Invoke(this, e);
            if (!e.Handled && NavigatableControl != null) NavigatableControl.DoAction(button.ButtonType);
            UpdateText();
        }

        public void UpdateText()
        {
            // The text refreshes only when this runs (after a click or a format or location
            // change), unlike DevExpress, which follows the grid's position as it moves.
            int pos = NavigatableControl == null ? 0 : NavigatableControl.Position + 1;
            int count = NavigatableControl == null ? 0 : NavigatableControl.RecordCount;
            try { _text.Text = string.Format(_format, pos, count); } catch (FormatException) { _text.Text = _format; }
        }
    }
}
