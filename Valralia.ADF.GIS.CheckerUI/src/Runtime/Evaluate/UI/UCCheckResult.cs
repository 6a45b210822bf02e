/*
 * Lists every check item of the task's scheme with its error and exception counts, and sums them
 * in a summary line above the grid. Manual items are counted as ArticialCheck errors and the rest
 * as AutoCheck. A count that throws shows 0 for that item only, while any other failure is logged
 * and ends the list early. The table is kept in Result and bound to the grid even when it is
 * partial or empty.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI.Runtime.Evaluate.UI
{
    /// <summary>
    /// 自动检查结果: per check item of the task's scheme, how many errors and exceptions the
    /// task's error database holds, with the totals.
    /// </summary>
    public class UCCheckResult : UserControl
    {
        private readonly GridControl _grid = new GridControl { Dock = DockStyle.Fill };
        private readonly GridView _view = new GridView();
        /// <summary>
        /// Added after the grid, the summary is docked first and the grid fills the space below it.
        /// </summary>
        private readonly Label _summary = new Label { Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleLeft };

        public UCCheckResult()
        {
            _grid.MainView = _view;
            _view.OptionsBehavior.Editable = false;
            Controls.Add(_grid);
            Controls.Add(_summary);
        }

        public CheckTask CurrentTask { get; private set; }
        public DataTable Result { get; private set; }

        public void InitObjects(CheckTask task)
        {
            CurrentTask = task;
            var table = new DataTable("CheckResult");
            table.Columns.Add("检查项编号", typeof(string));
            table.Columns.Add("检查项", typeof(string));
            table.Columns.Add("类别", typeof(string));
            table.Columns.Add("检查方式", typeof(string));
            table.Columns.Add("错误数", typeof(int));
            table.Columns.Add("例外数", typeof(int));
            int errors = 0, exceptions = 0;
            try
            {
                if (task?.Scheme?.CheckItems != null)
                {
                    foreach (CheckItem item in task.Scheme.CheckItems)
                    {
                        enumCheckErrorType type = item.IsManual ? enumCheckErrorType.ArticialCheck : enumCheckErrorType.AutoCheck;
                        // Count turns a failed query into 0 for this cell, so one bad item does
                        // not stop the listing.
                        int total = Count(() => CheckError.GetTotalErrors(item.CheckItemCode, type));
                        // The count made with the extra true argument is the one shown under 例外数.
                        int exception = Count(() => CheckError.GetTotalErrors(item.CheckItemCode, type, true));
                        table.Rows.Add(item.CheckItemCode, item.Name, item.Category, item.IsManual ? "人工检查" : "自动检查", total, exception);
                        errors += total;
                        exceptions += exception;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            // The rows gathered so far are shown even if the loop stopped on an exception.
            Result = table;
            _grid.DataSource = table;
            // The item count is the number of rows. A null task leaves the summary empty.
            _summary.Text = task == null ? string.Empty : string.Format("任务：{0}  检查项{1}个  错误{2}个  例外{3}个", task.Name, table.Rows.Count, errors, exceptions);
        }

        private static int Count(Func<int> count)
        {
            try { return count(); }
            catch { return 0; }
        }
    }
}
