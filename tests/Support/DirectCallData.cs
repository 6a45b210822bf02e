using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerUI;

namespace Valralia.Tests
{
    /// <summary>Helpers of the direct-call tests: answering modal dialogs as a user would, reading rows back.</summary>
    public static class DirectCallData
    {
        /// <summary>When a visible form of type T that match accepts opens (within 10 s), hands it to act once.</summary>
        public static void WhenDialog<T>(Action<T> act, Func<T, bool> match = null) where T : Form
        {
            Timer timer = new Timer { Interval = 200 };
            int ticks = 0;
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f)));
                if (form == null && ++ticks < 50) return;
                timer.Stop();
                timer.Dispose();
                if (form != null) act(form);
            };
            timer.Start();
        }

        /// <summary>When an open/save file dialog opens, types the file name and confirms it.</summary>
        public static void WhenFileDialog(string fileName)
        {
            WhenDialog<Form>(form =>
            {
                NameBox(form).Text = fileName;
                OkButton(form).PerformClick();
            }, form => NameBox(form) != null && OkButton(form) != null);
        }

        static ComboBox NameBox(Form form)
        {
            return All(form).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
        }

        static Button OkButton(Form form)
        {
            return All(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save");
        }

        static List<Control> All(Control c)
        {
            List<Control> all = new List<Control>();
            Collect(c, all);
            return all;
        }

        /// <summary>The first control of type T inside c.</summary>
        public static T Find<T>(Control c) where T : Control
        {
            return All(c).OfType<T>().First();
        }

        static void Collect(Control c, List<Control> all)
        {
            foreach (Control child in c.Controls) { all.Add(child); Collect(child, all); }
        }

        /// <summary>Values of the named fields of every row, in OID order.</summary>
        public static List<object[]> Rows(ITable table, params string[] fields)
        {
            List<object[]> rows = new List<object[]>();
            ICursor cursor = table.Search(null, false);
            for (IRow row = cursor.NextRow(); row != null; row = cursor.NextRow())
                rows.Add(fields.Select(f => row.get_Value(row.Fields.FindField(f))).ToArray());
            return rows;
        }

        /// <summary>Writes the cells, row by row, to the first sheet of a new .xls file.</summary>
        public static void WriteSheet(string xls, string[][] cells)
        {
            NPOI.HSSF.UserModel.HSSFWorkbook book = new NPOI.HSSF.UserModel.HSSFWorkbook();
            NPOI.SS.UserModel.ISheet sheet = book.CreateSheet("Sheet1");
            for (int i = 0; i < cells.Length; i++)
                for (int j = 0; j < cells[i].Length; j++)
                    (sheet.GetRow(i) ?? sheet.CreateRow(i)).CreateCell(j).SetCellValue(cells[i][j]);
            using (FileStream fs = File.Create(xls)) book.Write(fs);
        }

        /// <summary>A log record as an importer writes it.</summary>
        public class LogRecord : ILogRecord
        {
            public string LayerName { get; set; }
            public string LogInfo { get; set; }
            public string ResultLog { get; set; }
            public bool IsSuccessed { get; set; }
        }
    }
}
