using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Valralia.ADF.GIS.CheckerUI.Runtime.Evaluate.UI
{
    /// <summary>
    /// 审核评价窗体：承载 UCCheckEvaluate（由调用方加入并填满窗体）。
    /// </summary>
    public class FormEvaluate : XtraForm
    {
        public FormEvaluate()
        {
            Text = "审核评价";
            ClientSize = new Size(960, 600);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The evaluation control is reused by the next dialog: take it out before this one is
            // disposed.
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                if (Controls[i] is UCCheckEvaluate)
                {
                    Controls.RemoveAt(i);
                }
            }
            base.OnFormClosing(e);
        }
    }
}
