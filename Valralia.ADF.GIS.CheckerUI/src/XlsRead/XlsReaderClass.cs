using System;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace XlsRead
{
    /// <summary>Reads the cells of one sheet of an Excel workbook (.xls/.xlsx) as text.</summary>
    public class XlsReaderClass
    {
        /// <summary>
        /// Cells of the used range of sheet sheetNum (from 1) as a string[rows, columns] indexed from 0;
        /// each cell holds its displayed text, "" when blank.
        /// </summary>
        public Array ReadXls(ref string path, ref short sheetNum)
        {
            var app = new Application();
            try
            {
                Workbook book = app.Workbooks.Open(path);
                var sheet = (Worksheet)book.Worksheets[(int)sheetNum];
                Range used = sheet.UsedRange;
                int row = used.Row, col = used.Column, rows = used.Rows.Count, cols = used.Columns.Count;
                var cells = new string[rows, cols];
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < cols; j++)
                        cells[i, j] = Convert.ToString(((Range)sheet.Cells[row + i, col + j]).Text) ?? "";
                book.Close(false);
                return cells;
            }
            finally
            {
                app.Quit();
            }
        }
    }
}
