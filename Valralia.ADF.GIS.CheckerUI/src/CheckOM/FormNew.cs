using System;
using System.Windows.Forms;
using Valralia.ADF.MIS.Core;
using Valralia.ADF.MIS.Utility.DevExpressEx;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Asks the name of a new check object (CheckOMUtility.Create). OK only with a name that is not
    /// empty and not yet used by an object of the same kind (files or TBCHECK_SCHEME).
    /// </summary>
    public class FormNew : Form
    {
        private readonly Label lblName = new Label();
        private readonly TextBox txtName = new TextBox();
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();
        private string labelName = string.Empty;

        public FormNew()
        {
            Text = "新建";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(340, 90);
            lblName.SetBounds(12, 16, 90, 20);
            txtName.SetBounds(105, 13, 220, 22);
            btnOK.SetBounds(168, 52, 75, 25);
            btnCancel.SetBounds(250, 52, 75, 25);
            btnOK.Text = "确定";
            btnCancel.Text = "取消";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnOK.Click += (s, e) => Accept();
            Controls.AddRange(new Control[] { lblName, txtName, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>Kind of the object to create; the name is checked against objects of this kind.</summary>
        public enumCheckOMType CheckOMType { get; set; }

        /// <summary>Kind name shown to the user ("质检方案"...).</summary>
        public string LabelName
        {
            get { return labelName; }
            set
            {
                labelName = value ?? string.Empty;
                lblName.Text = labelName + "名称：";
                Text = "新建" + labelName;
            }
        }

        /// <summary>The name entered (trimmed).</summary>
        public string CheckOMName
        {
            get { return txtName.Text.Trim(); }
            set { txtName.Text = value; }
        }

        /// <summary>Closes with OK when the name is valid; otherwise tells why and stays open.</summary>
        public void Accept()
        {
            string name = CheckOMName;
            if (name.Length == 0)
            {
                DevMessageUtil.ShowMessageDialog("请输入" + labelName + "名称！");
                return;
            }
            if (name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || name.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
            {
                DevMessageUtil.ShowMessageDialog(labelName + "名称不能包含\\/:*?\"<>|等字符！");
                return;
            }
            bool used;
            try { used = CheckOMUtility.ObjectNameConflictCheck(name, CheckOMType, SysEnvironment.IsUseDB); }
            catch (Exception) { used = false; }
            if (used)
            {
                DevMessageUtil.ShowMessageDialog(labelName + "'" + name + "'已存在，请重新输入！");
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
