// Stand-in for DevExpress (DevExpress.XtraEditors): forms, buttons, panels, labels and editors as thin subclasses of the Windows Forms controls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class XtraUserControl : UserControl
    {
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public static class XtraMessageBox
    {
        public static bool AllowCustomLookAndFeel { get; set; }
        public static DialogResult Show(string text) { return MessageBox.Show(text); }
        public static DialogResult Show(string text, string caption) { return MessageBox.Show(text, caption); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) { return MessageBox.Show(text, caption, buttons); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(text, caption, buttons, icon); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) { return MessageBox.Show(text, caption, buttons, icon, defaultButton); }
        public static DialogResult Show(IWin32Window owner, string text) { return MessageBox.Show(owner, text); }
        public static DialogResult Show(IWin32Window owner, string text, string caption) { return MessageBox.Show(owner, text, caption); }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) { return MessageBox.Show(owner, text, caption, buttons); }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(owner, text, caption, buttons, icon); }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) { return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton); }
    }

    public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    public class SimpleButton : Button, ISupportInitialize
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public BorderStyles ButtonStyle { get; set; }
        public ImageLocation ImageLocation { get; set; }
        public bool AllowFocus { get { return GetStyle(ControlStyles.Selectable); } set { SetStyle(ControlStyles.Selectable, value); } }
        public string ToolTip { get; set; } = "";
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _border;
        public new BorderStyles BorderStyle
        {
            get { return _border; }
            set { _border = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public bool ShowCaption { get; set; } = true;
        public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LabelControl : Label
    {
        private LabelAutoSizeMode _mode;
        public LabelControl() { AutoSize = true; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public LabelAutoSizeMode AutoSizeMode { get { return _mode; } set { _mode = value; AutoSize = value != LabelAutoSizeMode.None && value != LabelAutoSizeMode.Vertical; } }
    }

    public class TextEdit : TextBox, ISupportInitialize
    {
        private readonly RepositoryItemTextEdit _properties;
        public TextEdit()
        {
            _properties = CreateProperties();
            _properties.PropertiesChanged += (s, e) => ApplyProperties();
            ApplyProperties();
        }
        protected virtual RepositoryItemTextEdit CreateProperties() { return new RepositoryItemTextEdit(); }
        public RepositoryItemTextEdit Properties { get { return _properties; } }
        protected virtual void ApplyProperties()
        {
            ReadOnly = _properties.ReadOnly;
            MaxLength = _properties.MaxLength > 0 ? _properties.MaxLength : 32767;
            PasswordChar = _properties.PasswordChar;
        }
        public virtual object EditValue
        {
            get { return Text; }
            set { Text = value == null || value == DBNull.Value ? "" : Convert.ToString(value); }
        }
        public event EventHandler EditValueChanged;
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, e);
            _properties.RaiseEditValueChanged(this);
        }
        public AppearanceObject Appearance { get { return _properties.Appearance; } }
        public bool IsModified { get { return Modified; } set { Modified = value; } }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { Multiline = true; ScrollBars = ScrollBars.Vertical; AcceptsReturn = true; Size = new Size(200, 96); }
        protected override RepositoryItemTextEdit CreateProperties() { return new RepositoryItemMemoEdit(); }
        public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)base.Properties; } }
    }

    public class ButtonEdit : TextEdit
    {
        private readonly Button _button = new Button { Dock = DockStyle.Right, Width = 22, Text = "...", Cursor = Cursors.Default };
        public ButtonEdit()
        {
            Controls.Add(_button);
            _button.Click += (s, e) => PerformClick(Properties.Buttons.Count > 0 ? Properties.Buttons[0] : new EditorButton());
        }
        protected override RepositoryItemTextEdit CreateProperties() { return new RepositoryItemButtonEdit(); }
        public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)base.Properties; } }
        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            if (Properties.TextEditStyle != TextEditStyles.Standard) ReadOnly = true;
            _button.Visible = Properties.Buttons.Count > 0;
            _button.Enabled = !Properties.ReadOnly;
        }
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        public void PerformClick(EditorButton button)
        {
            ButtonPressed?.Invoke(this, new ButtonPressedEventArgs(button));
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
            Properties.RaiseButtonClick(this, button);
        }
    }

    public class ComboBoxEdit : ComboBox, ISupportInitialize
    {
        private readonly RepositoryItemComboBox _properties;
        public ComboBoxEdit()
        {
            _properties = CreateProperties();
            _properties.PropertiesChanged += (s, e) => ApplyProperties();
            ApplyProperties();
        }
        protected virtual RepositoryItemComboBox CreateProperties() { return new RepositoryItemComboBox(); }
        public RepositoryItemComboBox Properties { get { return _properties; } }
        protected virtual System.Collections.IEnumerable SourceItems { get { return _properties.Items; } }
        protected virtual void ApplyProperties()
        {
            object selected = SelectedItem;
            string text = Text;
            BeginUpdate();
            Items.Clear();
            foreach (object item in SourceItems) Items.Add(item);
            EndUpdate();
            DropDownStyle = _properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            Enabled = !_properties.ReadOnly;
            if (selected != null && Items.Contains(selected)) SelectedItem = selected;
            else if (DropDownStyle == ComboBoxStyle.DropDown) Text = text;
        }
        public virtual object EditValue
        {
            get { return SelectedItem ?? (string.IsNullOrEmpty(Text) ? null : Text); }
            set
            {
                if (value == null || value == DBNull.Value) { SelectedIndex = -1; if (DropDownStyle == ComboBoxStyle.DropDown) Text = ""; return; }
                int i = Items.IndexOf(value);
                if (i < 0) for (int k = 0; k < Items.Count; k++) if (Equals(Convert.ToString(Items[k]), Convert.ToString(value))) { i = k; break; }
                if (i >= 0) SelectedIndex = i;
                else if (DropDownStyle == ComboBoxStyle.DropDown) Text = Convert.ToString(value);
            }
        }
        public event EventHandler EditValueChanged;
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            _properties.RaiseSelectedIndexChanged(this);
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, e);
            _properties.RaiseEditValueChanged(this);
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class ImageComboBoxEdit : ComboBoxEdit
    {
        protected override RepositoryItemComboBox CreateProperties() { return new RepositoryItemImageComboBox(); }
        public new RepositoryItemImageComboBox Properties { get { return (RepositoryItemImageComboBox)base.Properties; } }
        protected override System.Collections.IEnumerable SourceItems { get { return Properties.Items; } }
        public override object EditValue
        {
            get { return (SelectedItem as ImageComboBoxItem)?.Value; }
            set
            {
                for (int i = 0; i < Items.Count; i++)
                    if (Items[i] is ImageComboBoxItem item && Equals(item.Value, value)) { SelectedIndex = i; return; }
                SelectedIndex = -1;
            }
        }
    }

    public class MRUEdit : ComboBoxEdit
    {
        protected override RepositoryItemComboBox CreateProperties() { return new RepositoryItemMRUEdit(); }
        public new RepositoryItemMRUEdit Properties { get { return (RepositoryItemMRUEdit)base.Properties; } }
    }

    public class CheckEdit : CheckBox, ISupportInitialize
    {
        private readonly RepositoryItemCheckEdit _properties = new RepositoryItemCheckEdit();
        public CheckEdit()
        {
            _properties.PropertiesChanged += (s, e) => { Text = _properties.Caption; AutoCheck = !_properties.ReadOnly; };
            _properties.Caption = "Check";
        }
        public RepositoryItemCheckEdit Properties { get { return _properties; } }
        public object EditValue
        {
            get { return CheckState == CheckState.Indeterminate ? _properties.ValueGrayed : Checked ? _properties.ValueChecked : _properties.ValueUnchecked; }
            set
            {
                if (Equals(value, _properties.ValueChecked) || (value is bool b && b)) CheckState = CheckState.Checked;
                else if (value == null || value == DBNull.Value) CheckState = _properties.AllowGrayed ? CheckState.Indeterminate : CheckState.Unchecked;
                else CheckState = CheckState.Unchecked;
            }
        }
        public event EventHandler EditValueChanged;
        protected override void OnCheckStateChanged(EventArgs e)
        {
            base.OnCheckStateChanged(e);
            EditValueChanged?.Invoke(this, e);
            _properties.RaiseEditValueChanged(this);
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SpinEdit : NumericUpDown
    {
        private readonly RepositoryItemSpinEdit _properties = new RepositoryItemSpinEdit();
        public SpinEdit()
        {
            _properties.PropertiesChanged += (s, e) => ApplyProperties();
            ApplyProperties();
        }
        public RepositoryItemSpinEdit Properties { get { return _properties; } }
        private void ApplyProperties()
        {
            bool unlimited = _properties.MinValue == 0 && _properties.MaxValue == 0;
            Minimum = unlimited ? decimal.MinValue : _properties.MinValue;
            Maximum = unlimited ? decimal.MaxValue : _properties.MaxValue;
            Increment = _properties.Increment;
            DecimalPlaces = _properties.IsFloatValue ? Math.Max(DecimalPlaces, 2) : 0;
            ReadOnly = _properties.ReadOnly;
        }
        public object EditValue { get { return Value; } set { Value = value == null || value == DBNull.Value ? 0 : Math.Min(Maximum, Math.Max(Minimum, Convert.ToDecimal(value))); } }
        public event EventHandler EditValueChanged;
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            EditValueChanged?.Invoke(this, e);
            _properties.RaiseEditValueChanged(this);
        }
    }

    public class DateEdit : DateTimePicker
    {
        public RepositoryItemDateEdit Properties { get; } = new RepositoryItemDateEdit();
        public DateTime DateTime { get { return Value; } set { Value = value; } }
        public object EditValue
        {
            get { return Value; }
            set { if (value != null && value != DBNull.Value) Value = Convert.ToDateTime(value); }
        }
        public event EventHandler EditValueChanged;
        protected override void OnValueChanged(EventArgs eventargs)
        {
            base.OnValueChanged(eventargs);
            EditValueChanged?.Invoke(this, eventargs);
            Properties.RaiseEditValueChanged(this);
        }
    }

    public class RadioGroup : Panel
    {
        private readonly RepositoryItemRadioGroup _properties = new RepositoryItemRadioGroup();
        private readonly FlowLayoutPanel _flow = new FlowLayoutPanel { Dock = DockStyle.Fill };
        private int _selected = -1;
        public RadioGroup()
        {
            Controls.Add(_flow);
            _properties.PropertiesChanged += (s, e) => Rebuild();
        }
        public RepositoryItemRadioGroup Properties { get { return _properties; } }
        private void Rebuild()
        {
            _flow.Controls.Clear();
            for (int i = 0; i < _properties.Items.Count; i++)
            {
                int index = i;
                RadioButton rb = new RadioButton { Text = _properties.Items[i].Description, AutoSize = true, Checked = i == _selected, Enabled = _properties.Items[i].Enabled && !_properties.ReadOnly };
                rb.CheckedChanged += (s, e) => { if (rb.Checked) SelectedIndex = index; };
                _flow.Controls.Add(rb);
            }
        }
        public int SelectedIndex
        {
            get { return _selected; }
            set
            {
                if (value == _selected) return;
                _selected = value;
                for (int i = 0; i < _flow.Controls.Count; i++) ((RadioButton)_flow.Controls[i]).Checked = i == value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                EditValueChanged?.Invoke(this, EventArgs.Empty);
                _properties.RaiseEditValueChanged(this);
            }
        }
        public object EditValue
        {
            get { return _selected >= 0 && _selected < _properties.Items.Count ? _properties.Items[_selected].Value : null; }
            set
            {
                int found = -1;
                for (int i = 0; i < _properties.Items.Count; i++) if (Equals(_properties.Items[i].Value, value)) { found = i; break; }
                SelectedIndex = found;
            }
        }
        public event EventHandler SelectedIndexChanged;
        public event EventHandler EditValueChanged;
    }

    public class CheckedListBoxControl : CheckedListBox
    {
        public CheckedListBoxControl() { CheckOnClick = true; }
        public void CheckAll() { for (int i = 0; i < Items.Count; i++) SetItemChecked(i, true); }
        public void UnCheckAll() { for (int i = 0; i < Items.Count; i++) SetItemChecked(i, false); }
    }

    public class ListBoxControl : ListBox { }

    public enum SplitFixedPanel { None, Panel1, Panel2 }
    public enum SplitPanelVisibility { Both, Panel1, Panel2 }

    public class SplitContainerControl : SplitContainer
    {
        private SplitPanelVisibility _visibility;
        public bool Horizontal { get { return Orientation == Orientation.Vertical; } set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; } }
        public int SplitterPosition { get { return SplitterDistance; } set { if (value > 0) SplitterDistance = value; } }
        public new SplitFixedPanel FixedPanel
        {
            get { return (SplitFixedPanel)(int)base.FixedPanel; }
            set { base.FixedPanel = (FixedPanel)(int)value; }
        }
        public SplitPanelVisibility PanelVisibility
        {
            get { return _visibility; }
            set { _visibility = value; Panel1Collapsed = value == SplitPanelVisibility.Panel2; Panel2Collapsed = value == SplitPanelVisibility.Panel1; }
        }
        public bool ShowCaption { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }
}
