/*
 * Wraps one hidden Excel Interop instance and at most one open workbook, held in the two private
 * fields that every method shares. The constructor starts Excel and OpenExcel loads a workbook.
 * Reading, writing, formatting and row or column insertion then act on that workbook or on Excel's
 * active sheet. One of the three Clear methods must run last to close the workbook and quit the
 * Excel process. The GetRange overloads turn 1-based row and column numbers, or column letters,
 * into Range objects that the formatting and insertion methods build on. Several methods log
 * failures through LogHelper and return false, null or nothing instead of throwing, while the two
 * saving cleanups log and rethrow.
 */
using System;

using System.Data;
using System.Reflection;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.ExtendFunction;
using Microsoft.Office.Interop.Excel;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using DataTable = System.Data.DataTable;
using System.Drawing;
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 调用excel常用操作工具类
    /// </summary>
    public class ExcelUtil
    {
        /// <summary>
        /// excel的对象
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application _xlsApp = null;
        /// <summary>
        /// workbook的对象
        /// </summary>
        private Workbook _xlsWorkBook = null;

        /// <summary>
        /// Destination file for SaveCopyAs in ClearExcelResourceSave2, so it must be set before
        /// that method runs.
        /// </summary>
        private string strSavePath = "";
        public string StrSavePath
        {
            get { return strSavePath; }
            set { strSavePath = value; }
        }
        public ExcelUtil()
        {
            // Excel starts here rather than in OpenExcel, so each instance owns a running Excel
            // process until a Clear method calls Quit.
            _xlsApp = new Microsoft.Office.Interop.Excel.Application();
            _xlsApp.Visible = false;
            _xlsApp.DisplayAlerts = false;//不显示提示框
        }
        /// <summary>
        /// 打开excel文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool OpenExcel(string path)
        {
            try
            {
                // Every Clear method leaves _xlsApp null, so this lets the same object open
                // another workbook after cleanup.
                if (_xlsApp == null)
                {
                    _xlsApp = new Microsoft.Office.Interop.Excel.Application();
                    _xlsApp.DisplayAlerts = false;
                    _xlsApp.Visible = false;
                }
               
                // Positional Open arguments: the third (ReadOnly) is false so the file can be
                // saved back, and the seventh (IgnoreReadOnlyRecommended) is true so a read-only
                // recommendation does not block the load. The new workbook replaces whatever
                // _xlsWorkBook held.
                _xlsWorkBook = _xlsApp.Workbooks.Open(path, Missing.Value, false, Missing.Value
                    , Missing.Value, Missing.Value, true, Missing.Value, Missing.Value, Missing.Value
                    , Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                return true;
            }
            catch (Exception e)
            {
                // Any failure, such as a missing file, is logged and reported as false, and
                // _xlsWorkBook keeps its previous value.
                LogHelper.Error.Append(e);
                return false;
            }
        }
       
        /// <summary>
        /// Reads the first worksheet of the workbook loaded by OpenExcel, which must have succeeded
        /// first.
        /// </summary>
        public DataTable GetExcelTableByExcel(string excelpath)
        {
            try
            {
                DataTable workdata = new DataTable();
                // UsedRange starts at the first used cell, not A1. If the data spans B2:D5, the
                // table gets 3 columns and 4 rows, and Cells[1,1] below is B2.
                Range excelRange = ((Worksheet)_xlsWorkBook.Worksheets[1]).UsedRange;//获取sheet1中已有数据的range
                int totalColumn = excelRange.Columns.Count;//获取列数
                for (int col = 1; col <= totalColumn; col++)//添加datatable列
                {
                    // Columns are unnamed, so DataTable names them Column1, Column2 and so on, and
                    // a header row in the sheet becomes an ordinary data row.
                    workdata.Columns.Add();
                }
                int totalRow = excelRange.Rows.Count;//获取行数
                for (int row = 1; row <= totalRow; row++)//添加datatable行
                {
                    DataRow workrow = workdata.NewRow();
                    for (int col = 1; col <= totalColumn; col++)
                    {
                        Range tmprange = (Range)excelRange.Cells[row, col];
                        // Text is the cell's displayed, formatted string (a date appears as shown
                        // on screen), so every column holds strings.
                        workrow[col - 1] = (tmprange.Text).ToString();
                    }
                    workdata.Rows.Add(workrow);
                }
                return workdata;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                // Null rather than an empty table signals failure, for example when no workbook is
                // open.
                return null;
            }
        }
        /// <summary>
        /// 清空资源
        /// </summary>
        public void ClearExcelResource()
        {
            // The order matters here: the workbook is closed before Quit, then both fields are
            // nulled so a later OpenExcel starts a fresh Excel.
            try
            {
                if (_xlsApp != null)
                { 
                    if (_xlsWorkBook != null)
                    {
                        // No SaveChanges value is passed here, unlike ClearExcelResourceSave,
                        // which passes true.
                        _xlsWorkBook.Close(Missing.Value, Missing.Value, Missing.Value);
                        _xlsWorkBook = null;
                    }
                    _xlsApp.Quit();
                    _xlsApp = null;
                    // Collecting lets the runtime release COM wrappers that are no longer
                    // referenced.
                    GC.Collect();
                }
            }
            catch (Exception e)
            {
                // The error is only logged, and the caller is not told that cleanup failed.
                LogHelper.Error.Append(e);
            }
        }
        /// <summary>
        /// 保存excel 并清空解锁资源
        /// </summary>
        public void ClearExcelResourceSave()
        {
            try
            {
                if (_xlsApp != null)
                { 
                    if (_xlsWorkBook != null)
                    {
                        // SaveChanges set to true writes the workbook back to the path it was
                        // opened from.
                        _xlsWorkBook.Close(true, Missing.Value, Missing.Value);
                        _xlsWorkBook = null;
                    }

                    _xlsApp.DisplayAlerts = false;  // Do not prompt to save  

                    _xlsApp.Quit();

                    _xlsApp = null;
                    GC.Collect();
                }
            }
            catch (Exception e)
            {

                LogHelper.Error.Append(e);
                // The exception is rethrown so callers learn the save failed, and the finally
                // block still quits Excel.
                throw;
            }
            finally
            {
                // Excel is still quit if closing the workbook throws.
                _xlsWorkBook = null;
                // A successful try leaves _xlsApp null, so this branch runs only when an exception
                // stopped the try early.
                if (_xlsApp != null)
                {
                    _xlsApp.DisplayAlerts = false;  // Do not prompt to save  
                    _xlsApp.Quit();
                    _xlsApp = null;
                    GC.Collect();
                }
            }
        }



        /// <summary>
        /// Saves a copy to StrSavePath, leaving the opened file on disk as it was, then quits
        /// Excel.
        /// </summary>
        public void ClearExcelResourceSave2()
        {
            try
            {
                if (_xlsApp != null)
                {
                    if (_xlsWorkBook != null)
                    {
                        // If SaveCopyAs throws, for instance because StrSavePath is unset,
                        // _xlsWorkBook stays set and the finally block closes it.
                        _xlsWorkBook.SaveCopyAs(strSavePath);
                         _xlsWorkBook = null;
                    }

                    _xlsApp.DisplayAlerts = false;  // Do not prompt to save  

                    _xlsApp.Quit();

                    _xlsApp = null;
                    GC.Collect();
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                // The exception is rethrown after logging, and the finally block still releases
                // Excel.
                throw;
            }
            finally
            {
                if (_xlsWorkBook != null)
                {
                    _xlsWorkBook.Close(Missing.Value, Missing.Value, Missing.Value);
                    _xlsWorkBook = null;
                }
                if (_xlsApp != null)
                {
                    _xlsApp.DisplayAlerts = false;  // Do not prompt to save  
                    _xlsApp.Quit();
                    _xlsApp = null;
                }
                // This runs on every path, even when _xlsApp was already null.
                GC.Collect();
            }
        }
       
        /// <summary>
        /// 传入参数不能为单元格合并的区域
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="Value"></param>
        public void SetValueSimple(int col, int row, int sheet, object Value)
        {
            try
            {
                Worksheet worksheet = null;

                // sheet is a 1-based index into the workbook's Sheets. The arguments take col
                // before row but Cells takes row first, so SetValueSimple(3, 2, 1, v) writes C2 on
                // the first sheet.
                worksheet = ((Worksheet)_xlsWorkBook.Sheets[sheet]);

                ((Range)worksheet.Cells[row, col]).Value2 = Value;

            }
            catch (Exception e)
            {
                // A bad index or a missing workbook is logged and the write is skipped.
                LogHelper.Error.Append(e);
            }

        }
        
        /// <summary>
        /// 写文字到指定单元格
        /// </summary>
        /// <param name="p_rowIndex"></param>
        /// <param name="p_colIndex"></param>
        /// <param name="p_text"></param>
        public void SetCellText(int p_rowIndex, int p_colIndex, string p_text)
        {
            // The cell is looked up on Excel's active sheet.
            Range range = GetRange(p_rowIndex, p_colIndex);
            // FormulaR1C1 stores plain text as a constant, but text starting with '=' is parsed as
            // an R1C1 formula; for example '=R1C1' refers to A1.
            range.Cells.FormulaR1C1 = p_text;
            range = null;
        }

        /// <summary>
        /// 获取单个单元格对象
        /// </summary>
        /// <param name="p_rowIndex">行索引（1开始）</param>
        /// <param name="p_colIndex">列索引(1开始)</param>
        /// <returns></returns>
        public Range GetRange(int p_rowIndex, int p_colIndex)
        {
            // Passing the same cell as both start and end gives a one-cell range.
            return GetRange(p_rowIndex, p_colIndex, p_rowIndex, p_colIndex);
        }

        /// <summary>
        /// 获取单个单元格对象
        /// </summary>
        /// <param name="p_rowIndex">行索引（1开始）</param>
        /// <param name="p_colChars">列索引(如A,B,Z,AA,AB,AC)</param>
        /// <returns></returns>
        public Range GetRange(int p_rowIndex, string p_colChars)
        {
            return GetRange(p_rowIndex, p_colChars, p_rowIndex, p_colChars);
        }

        /// <summary>
        /// 获取单元格对象
        /// </summary>
        /// <param name="p_startRowIndex">起始行索引（1开始）</param>
        /// <param name="p_startColIndex">起始列索引（1开始）</param>
        /// <param name="p_endRowIndex">终止行索引（1开始）</param>
        /// <param name="p_endColIndex">终止列索引（1开始）</param>
        /// <returns></returns>
        public Range GetRange(int p_startRowIndex, int p_startColIndex, int p_endRowIndex, int p_endColIndex)
        {
            // Application.Cells refers to the active worksheet, so the range lies on whichever
            // sheet is active, and both corners are included.
            return _xlsApp.get_Range(_xlsApp.Cells[p_startRowIndex, p_startColIndex],
                _xlsApp.Cells[p_endRowIndex, p_endColIndex]);
        }

        /// <summary>
        /// 获取单元格对象
        /// </summary>
        /// <param name="p_startRowIndex">起始行索引（1开始）</param>
        /// <param name="p_startColChars">起始列索引(如A,B,Z,AA,AB,AC)</param>
        /// <param name="p_endRowIndex">终止行索引（1开始）</param>
        /// <param name="p_endColChars">终止列索引(如A,B,Z,AA,AB,AC)</param>
        /// <returns></returns>
        public Range GetRange(int p_startRowIndex, string p_startColChars, int p_endRowIndex, string p_endColChars)
        {
            // Builds A1-style addresses, so row 3 with columns "B" and "AB" gives the range
            // B3:AB3.
            return _xlsApp.get_Range(p_startColChars + p_startRowIndex.ToString(), p_endColChars + p_endRowIndex.ToString());
        }

        /// <summary>
        /// 设置单元格字体
        /// </summary>
        /// <param name="p_startRowIndex">起始行索引（1开始）</param>
        /// <param name="p_startColIndex">起始列索引（1开始）</param>
        /// <param name="p_endRowIndex">终止行索引（1开始）</param>
        /// <param name="p_endColIndex">终止列索引（1开始）</param>
        /// <param name="p_fontStyle">字体格式</param>
        public void SetFont(int p_startRowIndex, int p_startColIndex, int p_endRowIndex, int p_endColIndex, Font p_Font)
        {
            SetFont(GetRange(p_startRowIndex, p_startColIndex, p_endRowIndex, p_endColIndex), p_Font, Color.Black);
        }

        /// <summary>
        /// 设置单元格字体
        /// </summary>
        /// <param name="p_range">单元格</param>
        /// <param name="p_fontStyle">字体格式</param>
        /// <param name="p_color">字体颜色</param>
        public void SetFont(Range p_Range, Font p_Font, Color p_color)
        {
            // Select needs the range's sheet to be active. Each font property is then copied
            // separately from the System.Drawing font.
            p_Range.Select();
            p_Range.Font.Name = p_Font.Name;
            p_Range.Font.Size = p_Font.Size;
            p_Range.Font.Bold = p_Font.Bold;
            p_Range.Font.Italic = p_Font.Italic;
            p_Range.Font.Strikethrough = p_Font.Strikeout;
            p_Range.Font.Underline = p_Font.Underline;
        }

        /// <summary>
        /// 插入行
        /// </summary>
        /// <param name="p_rowIndex">插入位置(行)</param>
        public void InsertRow(int p_rowIndex)
        {
            // Column A only anchors the row. EntireRow makes the insert span the whole sheet
            // width, moving row p_rowIndex and every row below it down by one.
            Range range = GetRange(p_rowIndex, "A");
            range.Select();
            range.EntireRow.Insert(Missing.Value, Missing.Value);
        }

        /// <summary>
        /// 插入行
        /// </summary>
        /// <param name="p_rowIndex">插入位置(行)</param>
        /// <param name="p_templateRowIndex">模板行</param>
        public void InsertRow(int p_rowIndex, int p_templateRowIndex)
        {
            // The "n:n" address selects the whole template row, for example "2:2" for row 2.
            Range range = _xlsApp.Rows[p_templateRowIndex.ToString() + ":" + p_templateRowIndex.ToString(), Missing.Value] as Range;
            range.Select();
            // Copy must come before the insert because, while Excel is in copy mode,
            // EntireRow.Insert inserts the copied row. So InsertRow(5, 2) puts a copy of row 2 at
            // row 5, and the old row 5 moves to row 6.
            range.Copy(Missing.Value);
            InsertRow(p_rowIndex);
        }

        /// <summary>
        /// 插入列
        /// </summary>
        /// <param name="p_colIndex">插入位置(列)</param>
        public void InsertColumn(int p_colIndex)
        {
            // Row 1 only anchors the column. The existing column p_colIndex and every column to
            // its right shift one place right.
            Range range = GetRange(1, p_colIndex);
            range.Select();
            range.EntireColumn.Insert(Missing.Value, Missing.Value);
        }

        /// <summary>
        /// 插入列
        /// </summary>
        /// <param name="p_colIndex">插入位置(列)</param>
        public void InsertColumn(string p_colChars)
        {
            // Works like the numeric overload, with the column given as letters such as "C".
            Range range = GetRange(1, p_colChars);
            range.Select();
            range.EntireColumn.Insert(Missing.Value, Missing.Value);
        }
    }
}
