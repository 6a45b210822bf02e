// Stand-in for DevExpress (DevExpress.XtraEditors): forms, buttons, panels, labels and editors as thin subclasses of the Windows Forms controls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public class XtraUserControl : UserControl
    {
    }

    public static class XtraMessageBox
    {
        /// <summary>
        /// Shows the standard Windows message box, not DevExpress's skinned XtraMessageBox dialog.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(text, caption, buttons, icon); }
    }

    public class SimpleButton : Button, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _border;
        public new BorderStyles BorderStyle
        {
            get { return _border; }
            // Every border style other than NoBorder becomes a plain single line.
            set { _border = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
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
            // In DevExpress a MaxLength of 0 means no limit, but here it caps input at 32767
            // characters.
            MaxLength = _properties.MaxLength > 0 ? _properties.MaxLength : 32767;
            PasswordChar = _properties.PasswordChar;
        }
        public event EventHandler EditValueChanged;
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, e);
            _properties.RaiseEditValueChanged(this);
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { Multiline = true; ScrollBars = ScrollBars.Vertical; AcceptsReturn = true; Size = new Size(200, 96); }
        protected override RepositoryItemTextEdit CreateProperties() { return new RepositoryItemMemoEdit(); }
        public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)base.Properties; } }
    }
}
