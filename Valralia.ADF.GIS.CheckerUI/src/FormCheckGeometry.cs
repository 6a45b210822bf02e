/*
 * Builds a read-only grid of geometry errors gathered from all the given tasks. InitUI creates a
 * four-column DataTable, and ReadTask appends one row for each record in a task's result table.
 * The finished table becomes both the grid's data source and ResultTable. LayerName cuts the CLASS
 * path down to a layer name, and ProblemText turns the English problem text into a Chinese label.
 * A task whose folder is empty or lacks the database adds nothing. A task that fails partway logs
 * the error and keeps the rows it had already added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 图形正确性检查结果：列出各任务 CheckGeometry.mdb 中 ResultTable（检查几何工具的输出：
    /// CLASS、FEATURE_ID、PROBLEM）记录的错误图形。
    /// </summary>
    public class FormCheckGeometry : XtraForm
    {
        /// <summary>
        /// The database looked for directly in each task's folder; when the file is not there, that
        /// task adds no rows.
        /// </summary>
        public const string CONST_DBNAME = "CheckGeometry.mdb";
        public const string CONST_TABLENAME = "ResultTable";

        private readonly GridControl _grid = new GridControl();
        private readonly GridView _view = new GridView();
        private readonly Label _lblCount = new Label();

        public FormCheckGeometry()
        {
            Text = "图形正确性检查结果";
            ClientSize = new Size(720, 460);
            StartPosition = FormStartPosition.CenterScreen;
            // The field names here match the DataTable column names built in InitUI, so the grid
            // fills each column by name once the table is bound.
            _view.Columns.AddVisible("任务", "任务");
            _view.Columns.AddVisible("图层", "图层");
            _view.Columns.AddVisible("要素ID", "要素ID");
            _view.Columns.AddVisible("错误类型", "错误类型");
            _view.OptionsBehavior.Editable = false;
            _grid.MainView = _view;
            _grid.Dock = DockStyle.Fill;
            _lblCount.Dock = DockStyle.Bottom;
            _lblCount.Height = 22;
            // The filling grid is added before the bottom-docked label, so the label claims its
            // strip first and the grid takes only the space that is left.
            Controls.Add(_grid);
            Controls.Add(_lblCount);
        }

        /// <summary>The rows shown: 任务, 图层, 要素ID, 错误类型.</summary>
        public DataTable ResultTable { get; private set; }

        /// <summary>
        /// Each call builds a new table and replaces the previous one. A null task list gives an
        /// empty table, which shows the "no errors" message.
        /// </summary>
        public void InitUI(IList<CheckTask> tasks)
        {
            DataTable table = new DataTable();
            table.Columns.Add("任务", typeof(string));
            table.Columns.Add("图层", typeof(string));
            // An int column; a FEATURE_ID that is null or DBNull is stored as -1.
            table.Columns.Add("要素ID", typeof(int));
            table.Columns.Add("错误类型", typeof(string));
            if (tasks != null)
            {
                foreach (CheckTask task in tasks)
                {
                    ReadTask(task, table);
                }
            }
            ResultTable = table;
            _grid.DataSource = table;
            // With 3 rows this reads "共 3 个错误图形。"; with none it shows the no-error text.
            _lblCount.Text = table.Rows.Count == 0 ? "没有发现错误图形。" : string.Format("共 {0} 个错误图形。", table.Rows.Count);
        }

        private static void ReadTask(CheckTask task, DataTable table)
        {
            string folder = task.GetTaskFolder();
            // A task with no folder, or with no result database in it, is skipped silently.
            if (string.IsNullOrEmpty(folder) || !File.Exists(Path.Combine(folder, CONST_DBNAME)))
            {
                return;
            }
            try
            {
                IWorkspaceFactory factory = new AccessWorkspaceFactoryClass();
                // Opens the personal geodatabase through the Access workspace factory; the 0 is
                // the window-handle argument.
                IFeatureWorkspace workspace = (IFeatureWorkspace)factory.OpenFromFile(Path.Combine(folder, CONST_DBNAME), 0);
                ITable result = workspace.OpenTable(CONST_TABLENAME);
                // The three field indexes are looked up once, before the loop reads any rows.
                int iClass = result.FindField("CLASS");
                int iOid = result.FindField("FEATURE_ID");
                int iProblem = result.FindField("PROBLEM");
                // A null filter returns every row of the result table, in the order the cursor
                // gives them.
                ICursor cursor = result.Search(null, false);
                IRow row = cursor.NextRow();
                while (row != null)
                {
                    string cls = Convert.ToString(row.get_Value(iClass));
                    object oid = row.get_Value(iOid);
                    // Each row holds the task name, the trimmed layer name, the feature id and the
                    // translated problem text, in the column order built in InitUI.
                    table.Rows.Add(task.Name, LayerName(cls), oid == null || oid == DBNull.Value ? -1 : Convert.ToInt32(oid),
                        ProblemText(Convert.ToString(row.get_Value(iProblem))));
                    row = cursor.NextRow();
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and ends only this task's read; InitUI goes on with the
                // next task.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
        }

        /// <summary>CLASS holds the input path; the layer is its last part without ".shp".</summary>
        private static string LayerName(string cls)
        {
            // Example: "D:/data/Road.shp" becomes "D:\data\Road.shp", then "Road.shp", then
            // "Road". A name without a folder or a .shp ending comes back as it is.
            string name = cls.Replace('/', '\\');
            int i = name.LastIndexOf('\\');
            name = i >= 0 ? name.Substring(i + 1) : name;
            return name.EndsWith(".shp", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
        }

        private static string ProblemText(string problem)
        {
            // Matching ignores case and surrounding spaces, so " Self Intersections " maps to
            // "自相交". Text that matches no case is shown as it came.
            switch ((problem ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "null geometry": return "空几何";
                case "empty parts": return "空部件";
                case "self intersections": return "自相交";
                case "incorrect ring ordering": return "环方向错误";
                case "short segments": return "短线段";
                case "unclosed ring": return "环未闭合";
                case "duplicate vertex": return "重复节点";
                case "mismatched attributes": return "属性不匹配";
                case "discontinuous parts": return "部件不连续";
                case "empty z values": return "Z值为空";
                case "bad envelope": return "范围错误";
                default: return problem;
            }
        }
    }
}
