using System;
using System.Data;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerUI.Runtime.LogManager
{
    /// <summary>Log information panel (log dock): the running messages, newest last, each with its time.</summary>
    public class UCLogInfoEx : UserControl
    {
        private readonly RichTextBox txtLog = new RichTextBox();

        public UCLogInfoEx()
        {
            txtLog.Dock = DockStyle.Fill;
            txtLog.ReadOnly = true;
            txtLog.WordWrap = false;
            Controls.Add(txtLog);
        }

        /// <summary>Adds one message line and scrolls to it.</summary>
        public void AppendLog(string message)
        {
            txtLog.AppendText(DateTime.Now.ToString("HH:mm:ss") + "  " + message + Environment.NewLine);
            txtLog.SelectionStart = txtLog.TextLength;
            txtLog.ScrollToCaret();
        }
    }

    /// <summary>Log result panel (result dock): the log records of a logs manager as a table.</summary>
    public class UCLogResult : UserControl
    {
        private readonly DataGridView grid = new DataGridView();

        public UCLogResult()
        {
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            Controls.Add(grid);
        }

        /// <summary>Shows the records of the manager (ExportToDataTable), column headers from their captions.</summary>
        public void ShowLogs(ILogsManager logs)
        {
            DataTable table = null;
            if (logs != null) logs.ExportToDataTable(out table);
            grid.DataSource = table;
            if (table == null) return;
            foreach (DataGridViewColumn c in grid.Columns)
                if (table.Columns.Contains(c.DataPropertyName)) c.HeaderText = table.Columns[c.DataPropertyName].Caption;
        }
    }
}
