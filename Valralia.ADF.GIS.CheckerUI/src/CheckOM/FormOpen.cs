/*
 * Lists the stored names of one kind of check object from CheckOMUtility.GetCheckOMs and selects
 * the first. The OK button and a double-click both call Accept, which reads the selected name with
 * CheckOMUtility.ReadCheckOM. Only when that read succeeds does Accept set CurrentCheckOM and
 * DialogResult OK, closing the form. The caller reads CurrentCheckOM and CheckOMName after OK.
 */
using System;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.DevExpressEx;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Picks a check object of one kind stored in TBCHECK_SCHEME (database mode of CheckOMUtility.Open)
    /// and reads it back: CurrentCheckOM is the deserialized object, CheckOMName its name.
    /// </summary>
    public class FormOpen : Form
    {
        private readonly enumCheckOMType checkOMType;
        private readonly ListBox lstNames = new ListBox();
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();

        public FormOpen(enumCheckOMType checkOMType)
        {
            // The kind is kept for the title, the messages and the read in Accept.
            this.checkOMType = checkOMType;
            Text = "打开" + KindName(checkOMType);
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(320, 300);
            lstNames.SetBounds(10, 10, 300, 245);
            lstNames.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnOK.SetBounds(154, 265, 75, 25);
            btnCancel.SetBounds(235, 265, 75, 25);
            btnOK.Anchor = btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Text = "确定";
            btnCancel.Text = "取消";
            // Only Cancel closes the form by itself; OK has no DialogResult, so the form stays
            // open until Accept sets one.
            btnCancel.DialogResult = DialogResult.Cancel;
            btnOK.Click += (s, e) => Accept();
            // A double-click reads the current selection, just as OK does.
            lstNames.DoubleClick += (s, e) => Accept();
            Controls.AddRange(new Control[] { lstNames, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            foreach (string name in CheckOMUtility.GetCheckOMs(checkOMType))
                lstNames.Items.Add(name);
            // Preselecting lets OK work at once; with an empty list, Accept shows the selection
            // message instead.
            if (lstNames.Items.Count > 0) lstNames.SelectedIndex = 0;
        }

        /// <summary>
        /// The first three kinds take their names from CheckOMUtility's members, and any other kind
        /// from Util.GetCheckOMName.
        /// </summary>
        private static string KindName(enumCheckOMType t)
        {
            switch (t)
            {
                case enumCheckOMType.QualityModel: return CheckOMUtility.QualityModel;
                case enumCheckOMType.CatalogModel: return CheckOMUtility.CatalogModel;
                case enumCheckOMType.MetaDataModel: return CheckOMUtility.MetaDataModel;
                default: return Util.GetCheckOMName(t);
            }
        }

        /// <summary>The object read on OK (null before).</summary>
        public object CurrentCheckOM { get; private set; }

        /// <summary>Name of the selected object.</summary>
        public string CheckOMName
        {
            // Returns an empty string rather than null when nothing is selected, so Accept can
            // test Length.
            get { return lstNames.SelectedItem == null ? string.Empty : lstNames.SelectedItem.ToString(); }
            set { lstNames.SelectedItem = value; }
        }

        /// <summary>Reads the selected object and closes with OK; tells the user when none is selected or it cannot be read.</summary>
        public void Accept()
        {
            if (CheckOMName.Length == 0)
            {
                DevMessageUtil.ShowMessageDialog("请选择要打开的" + KindName(checkOMType) + "！");
                return;
            }
            object om;
            // A false result and a null object both count as failure; CurrentCheckOM keeps its
            // earlier value and the form stays open.
            if (!CheckOMUtility.ReadCheckOM(CheckOMName, checkOMType, out om) || om == null)
            {
                DevMessageUtil.ShowMessageDialog("读取'" + CheckOMName + "'失败！");
                return;
            }
            CurrentCheckOM = om;
            DialogResult = DialogResult.OK;
        }
    }
}
