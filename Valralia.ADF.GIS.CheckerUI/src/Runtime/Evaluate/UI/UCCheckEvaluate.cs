/*
 * Shows the quality evaluation of one task: a grid of check types and items with their error
 * counts and marks, a bar chart of the type marks, and a score line. Evaluate is the single path
 * that fills these. It resets the display, then inside the task's TaskErrorDbScope it refreshes
 * the scheme, builds the table with QualityStatisticUtil, adds unrated items and missing marks,
 * and computes the deduction score. Evaluate runs from the task combo (except while it is being
 * refilled), from InitObjects and from the CurrentCheckTask setter. Any exception is logged and
 * leaves the display as far as it got.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerUI.Runtime.Evaluate.UI
{
    /// <summary>
    /// 审核评价：按任务统计检查项的错误数与得分（QualityStatisticUtil 与质量策略），
    /// 表格列出检查分类、检查项及得分，统计图显示各检查分类得分，并给出任务的扣分得分与结论
    /// （EvaluateReportOperation）。
    /// </summary>
    public class UCCheckEvaluate : XtraUserControl
    {
        private readonly ComboBox _cmbTask = new ComboBox();
        private readonly Label _lblScore = new Label();
        private readonly GridControl _grid = new GridControl();
        private readonly GridView _view = new GridView();
        private readonly ChartControl _chart = new ChartControl();
        /// <summary>
        /// Read only by InitObjects, which copies the tasks into the combo.
        /// </summary>
        private List<CheckTask> _checkTaskList;
        /// <summary>
        /// Holds the task last passed to Evaluate, which may be null or a task without a scheme.
        /// </summary>
        private CheckTask _currentCheckTask;
        /// <summary>
        /// True while InitObjects clears and refills the combo, so the selection changes this
        /// causes do not run Evaluate.
        /// </summary>
        private bool _filling;

        public UCCheckEvaluate()
        {
            Panel top = new Panel { Dock = DockStyle.Top, Height = 34 };
            Label lblTask = new Label { Text = "检查任务：", AutoSize = true, Location = new Point(8, 9) };
            _cmbTask.DropDownStyle = ComboBoxStyle.DropDownList;
            _cmbTask.Location = new Point(80, 5);
            _cmbTask.Width = 240;
            // A selection that is not a CheckTask becomes null, which clears the view.
            _cmbTask.SelectedIndexChanged += (s, e) => { if (!_filling) Evaluate(_cmbTask.SelectedItem as CheckTask); };
            _lblScore.AutoSize = true;
            _lblScore.Location = new Point(336, 9);
            top.Controls.AddRange(new Control[] { lblTask, _cmbTask, _lblScore });

            // The field names are QualityStatisticUtil's column names, so the grid binds directly
            // to the table GetQualityStaticView returns.
            AddColumn(QualityStatisticUtil.CONST_ELEMENTNAME, "检查分类/检查项");
            AddColumn(QualityStatisticUtil.CONST_VIPERROR, "很重要错误/结论");
            AddColumn(QualityStatisticUtil.CONST_IMPERROR, "重要错误");
            AddColumn(QualityStatisticUtil.CONST_NORMALERROR, "一般错误");
            AddColumn(QualityStatisticUtil.CONST_ITEMMARK, "检查项得分");
            AddColumn(QualityStatisticUtil.CONST_SUBELEMENTMARK, "子分类得分");
            AddColumn(QualityStatisticUtil.CONST_ELEMENTMARK, "分类得分");
            _view.OptionsBehavior.Editable = false;
            _grid.MainView = _view;
            _grid.Dock = DockStyle.Fill;

            _chart.Dock = DockStyle.Fill;
            // The grid gets the left 520 pixels and the chart the rest.
            SplitContainer split = new SplitContainer { Size = new Size(960, 560), Dock = DockStyle.Fill, SplitterDistance = 520 };
            split.Panel1.Controls.Add(_grid);
            split.Panel2.Controls.Add(_chart);

            Controls.Add(split);
            // Added after the split, the panel is docked first, so the filling split takes the
            // space below it.
            Controls.Add(top);
        }

        /// <summary>参与评价的任务（下拉列表中的任务）。</summary>
        public List<CheckTask> CheckTaskList
        {
            get { return _checkTaskList; }
            set { _checkTaskList = value; }
        }

        /// <summary>统计图标题。</summary>
        public string ChartTitle { get; set; }

        public CheckTaskContainer CurrentTaskContainer { get; set; }

        /// <summary>当前评价的任务；设置后列表选中该任务并重新评价。</summary>
        public CheckTask CurrentCheckTask
        {
            get { return _currentCheckTask; }
            set
            {
                // Null and the task already shown are ignored, so this setter cannot clear the
                // view.
                if (value == null || ReferenceEquals(value, _currentCheckTask))
                {
                    return;
                }
                // A task missing from the combo is appended so it can be selected.
                int index = _cmbTask.Items.IndexOf(value);
                if (index < 0)
                {
                    _cmbTask.Items.Add(value);
                    index = _cmbTask.Items.Count - 1;
                }
                // A change of SelectedIndex fires the combo handler, which evaluates and updates
                // _currentCheckTask. When the index was already selected no event fires, and the
                // check below evaluates instead, so the task is evaluated once either way.
                _cmbTask.SelectedIndex = index;
                if (!ReferenceEquals(value, _currentCheckTask))
                {
                    Evaluate(value);
                }
            }
        }

        /// <summary>The last evaluation table shown (QualityStatisticUtil.GetQualityStaticView).</summary>
        public DataTable QualityTable { get; private set; }

        /// <summary>按任务列表填充下拉框并评价第一个任务。</summary>
        public void InitObjects()
        {
            // _currentCheckTask is cleared so that a later assignment of the same task is not
            // skipped by the setter.
            _filling = true;
            _cmbTask.Items.Clear();
            _currentCheckTask = null;
            if (_checkTaskList != null)
            {
                foreach (CheckTask task in _checkTaskList)
                {
                    _cmbTask.Items.Add(task);
                }
            }
            _filling = false;
            if (_cmbTask.Items.Count > 0)
            {
                // After Clear the index is -1, so this always fires the handler and evaluates the
                // first task.
                _cmbTask.SelectedIndex = 0;
            }
            else
            {
                // With no tasks, Evaluate(null) empties the grid, chart and score line.
                Evaluate(null);
            }
        }

        private void AddColumn(string field, string caption)
        {
            _view.Columns.AddVisible(field, caption);
        }

        private void Evaluate(CheckTask task)
        {
            // _currentCheckTask is set before the checks, so a null task or one without a scheme
            // becomes current with an empty view.
            _currentCheckTask = task;
            _chart.Series.Clear();
            _chart.Titles.Clear();
            _chart.Titles.Add(new ChartTitle { Text = string.IsNullOrEmpty(ChartTitle) ? "质检结果统计图" : ChartTitle });
            QualityTable = null;
            _grid.DataSource = null;
            _lblScore.Text = string.Empty;
            if (task == null || task.Scheme == null)
            {
                return;
            }
            try
            {
                QualityStatisticUtil util = new QualityStatisticUtil();
                EvaluateReportOperation report = new EvaluateReportOperation();
                report.CheckSchemeItems = task.Scheme;
                DataTable table;
                List<DataRow> families;
                double score;
                // The statistics, the added rows and both scores are all read while the scope for
                // this task is held.
                using (new TaskErrorDbScope(task))
                {
                    // The scheme's items are refreshed before they are counted, so the statistics
                    // use the current items.
                    task.Scheme.RefreshCheckItems();
                    table = util.GetQualityStaticView(task);
                    families = AddUnratedItems(task.Scheme, table);
                    // With error levels the deductions follow them (-1, a level that allows no
                    // error, reads as 0 like the evaluation report); else the error-type weights.
                    bool hasLevels = task.Scheme.ErrorLevelsInfo != null && task.Scheme.ErrorLevelsInfo.ErrorLevelsList != null
                        && task.Scheme.ErrorLevelsInfo.ErrorLevelsList.Count > 0;
                    score = hasLevels ? Math.Max(0, report.ComputeScoreEx()) : report.ComputeScore();
                }
                QualityTable = table;
                _grid.DataSource = table;

                Series series = new Series("得分", ViewType.Bar);
                // min takes the first charted mark and then the lowest one. sum feeds the average
                // over charted points only.
                double min = 0, sum = 0;
                foreach (DataRow row in families)
                {
                    // Top rows (ID = PID) are charted by their element mark, nested types by their sub-element mark.
                    object value = row[Equals(row[QualityStatisticUtil.CONST_ID], row[QualityStatisticUtil.CONST_PID]) ? QualityStatisticUtil.CONST_ELEMENTMARK : QualityStatisticUtil.CONST_SUBELEMENTMARK];
                    // Rows without a mark get no point and count in neither the minimum nor the
                    // average.
                    if (value != DBNull.Value)
                    {
                        double mark = Convert.ToDouble(value);
                        min = series.Points.Count == 0 ? mark : Math.Min(min, mark);
                        sum += mark;
                        series.Points.Add(new SeriesPoint(row[QualityStatisticUtil.CONST_ELEMENTNAME], mark));
                    }
                }
                _chart.Series.Add(series);

                // With marks 90 and 70 the line shows a minimum of 70.0 and an average of 80.0.
                // With no points both show 0. The conclusion is ComputeLevel of the deduction
                // score, with 80 passed as its second argument.
                _lblScore.Text = string.Format("分类最低得分：{0:0.0}    分类平均得分：{1:0.0}    扣分得分：{2:0.0}    结论：{3}",
                    min, series.Points.Count == 0 ? 0 : sum / series.Points.Count, score, report.ComputeLevel(score, 80));
            }
            catch (Exception ex)
            {
                // After a failure the grid, chart and label keep whatever state they had reached.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Check items without a quality item get no row from QualityStatisticUtil: each is listed
        /// under its type with its confirmed error count, and a type left without a mark gets the
        /// error-type deduction score of its items (EvaluateReportOperation.ComputeScore). Types
        /// nested in a top type have their rows as QualityStatisticUtil numbers them (ID: the
        /// parent's ID and a digit; PID: the parent's ID). Returns the rows to chart: each top
        /// type, or the types nested in it.
        /// </summary>
        private static List<DataRow> AddUnratedItems(CheckScheme scheme, DataTable table)
        {
            // Top types are numbered 1, 2 and so on in scheme order. Their children are numbered
            // id*10 plus the child's position, counting every child whether or not it is a type.
            // For a top type 2 with children [item, type, type], the nested types get ids 22 and
            // 23.
            List<DataRow> families = new List<DataRow>();
            int id = 0;
            foreach (CheckItemType type in scheme.ItemTypes)
            {
                id++;
                DataRow typeRow = AddUnratedItems(type, id, id, table);
                int childId = id * 10, count = families.Count;
                foreach (object child in type.ChildItems)
                {
                    childId++;
                    DataRow row = child is CheckItemType ? AddUnratedItems((CheckItemType)child, childId, id, table) : null;
                    if (row != null) families.Add(row);
                }
                // A top type is charted by its own row only when none of its nested types produced
                // a row.
                if (typeRow != null && families.Count == count) families.Add(typeRow);
            }
            return families;
        }

        /// <summary>
        /// Lists the unrated items under the type's row (a top type its own items, a nested type
        /// all of its items) and scores the row (分类得分 for a top type, 子分类得分 for a nested one)
        /// when it has no mark.
        /// </summary>
        private static DataRow AddUnratedItems(CheckItemType type, int id, int pid, DataTable table)
        {
            // A top type is called with its own ID as PID, which is how it is told apart from a
            // nested type.
            bool top = id == pid;
            // A type's own rows follow its row up to the next top row or, for a nested type, the
            // next row of its parent.
            DataRow typeRow = null;
            // last ends at the last row belonging to the type, or at the type row itself when
            // nothing follows, and new rows are inserted after it.
            int last = -1;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                int rowId = Convert.ToInt32(table.Rows[i][QualityStatisticUtil.CONST_ID]), rowPid = Convert.ToInt32(table.Rows[i][QualityStatisticUtil.CONST_PID]);
                if (typeRow != null && (rowId == rowPid || (!top && rowPid == pid))) break;
                if (typeRow != null) last = i;
                else if (rowId == id && rowPid == pid) { typeRow = table.Rows[i]; last = i; }
            }
            if (typeRow == null)
            {
                return null;
            }
            // A scheme holding only this type yields the type's check items through
            // RefreshCheckItems, and also scores them below.
            CheckScheme part = new CheckScheme();
            part.ItemTypes = new System.Collections.ArrayList { type };
            part.RefreshCheckItems();
            foreach (CheckItem item in part.CheckItems)
            {
                // Items that already have a quality item have rows of their own. A top type lists
                // only its direct items, leaving nested items to the nested type's row.
                if (item.QualityItem != null || (top && !type.ChildItems.Contains(item)))
                {
                    continue;
                }
                DataRow row = table.NewRow();
                row[QualityStatisticUtil.CONST_ELEMENTNAME] = item.Name;
                row[QualityStatisticUtil.CONST_NORMALERROR] = item.Exceptions;
                // ID 0 never equals a row's PID, since type IDs start at 1, so inserted rows never
                // end a later scan as top rows. Their PID ties them to this type.
                row[QualityStatisticUtil.CONST_ID] = 0;
                row[QualityStatisticUtil.CONST_PID] = id;
                // The pre-increment keeps the inserted items in scheme order after the type's
                // existing rows.
                table.Rows.InsertAt(row, ++last);
            }
            string mark = top ? QualityStatisticUtil.CONST_ELEMENTMARK : QualityStatisticUtil.CONST_SUBELEMENTMARK;
            // Only a mark that QualityStatisticUtil left empty is filled, using the error-type
            // score of this type's items alone.
            if (typeRow[mark] == DBNull.Value)
            {
                EvaluateReportOperation operation = new EvaluateReportOperation();
                operation.CheckSchemeItems = part;
                typeRow[mark] = operation.ComputeScore();
            }
            return typeRow;
        }
    }
}
