/*
 * Puts two log user controls into two DevExpress dock panels and brings those panels into view on
 * request. InitLogUI has to run first, because it stores the panels and fills them, and the show
 * methods act only on panels it has stored.
 */
using DevExpress.XtraBars.Docking;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore.Base;

namespace Valralia.ADF.GIS.CheckerUI.Runtime.LogManager
{
    public class LogHelper
    {
        private UCLogInfoEx ucLogInfo;       
        private UCLogResult ucLogResult;
        private DockPanel pnlLogResult;
        private DockPanel pnlLogInfo;
        /// <summary>
        /// These are null until InitLogUI runs, and setting one only swaps the field without adding
        /// the control to a panel.
        /// </summary>
        internal UCLogInfoEx UCLogInfo
        {
            get { return ucLogInfo; }
            set { ucLogInfo = value; }
        }
        internal UCLogResult UCLogResult
        {
            get { return ucLogResult; }
            set { ucLogResult = value; }
        }

        public  void InitLogUI(DockPanel ResultOwner, DockPanel InfoOwner)
        {
            this.pnlLogResult = ResultOwner;
            this.pnlLogInfo = InfoOwner;

            this.ucLogInfo = new UCLogInfoEx();
            //Resize the UI;
            this.ucLogInfo.Dock = DockStyle.Fill;
            //Load  it into the log window;
            this.pnlLogInfo.Controls.Clear();
            this.pnlLogInfo.Controls.Add(this.ucLogInfo);

            this.ucLogResult = new UCLogResult();
            //Resize the UI;
            this.ucLogResult.Dock = DockStyle.Fill;
            //Load  it into the log window;
            this.pnlLogResult.Controls.Clear();
            this.pnlLogResult.Controls.Add(this.ucLogResult);
        }      

        public  void ShowLogINFO()
        {
            // Before InitLogUI the panel is null, so this does nothing.
            if (this.pnlLogInfo != null)
            {
                this.pnlLogInfo.Show();
            }
        }

        public void ShowLogResult()
        {
            if (null != this.pnlLogResult)
            {
                this.pnlLogResult.Show();
            }
        }
       
    }
}
