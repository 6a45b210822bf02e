/*
 * Fills a spreadsheet template at fileName with check results for elevation points or plane
 * positions, then saves it. Each export opens the workbook and reads its cells into a DataTable.
 * It then scans every cell for label text with IsFixedName. Header labels get the current task's
 * scale or name appended. The 序号 label triggers one written row per non-exception point, inserting
 * sheet rows as it goes. Footer labels then receive counts, the date and an accuracy figure at
 * rows shifted by those insertions. The overloads taking a QualityItem compute the figures through
 * GetErrorValue and GetError instead of writing Excel formulas.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    using Valralia.ADF.GIS.CheckerCore.Utility;
    using Valralia.ADF.GIS.Utility;
    using Valralia.ADF.MIS.Utility.Log;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;

    /// <summary>
    /// Holds no fields: every export keeps its counters and lists in locals, so nothing carries
    /// over from one call to the next.
    /// </summary>
    public class CheckErrorPrecisionStatistic
    {
        /// <summary>
        /// Elevation export that leaves the mean square error to a live Excel formula. A null list
        /// skips everything, including opening the workbook. Exceptions from the export steps are
        /// caught; Excel is released through ClearExcelResource instead of ClearExcelResourceSave,
        /// and the exception is logged.
        /// </summary>
        public void ExportElevationTable2Excel(string fileName, IList<ICheckError> lstCheckError)
        {
            if (lstCheckError != null)
            {
                ExcelUtil util = null;
                try
                {
                    util = new ExcelUtil {
                        StrSavePath = fileName
                    };
                    // A false return from OpenExcel is turned into an exception so the catch block
                    // below handles release and logging.
                    if (!util.OpenExcel(fileName))
                    {
                        throw new Exception("创建Excel表失败，请确认本机是否安装了Excel!");
                    }
                    // The DataTable is a snapshot taken before any write, so rows inserted later
                    // never appear in it. Labels are found by their original table row and then
                    // shifted by hand. Writing to (i + 1, j + 1) puts the label text plus its
                    // value back into the cell the label came from.
                    DataTable excel = util.GetExcelTableByExcel(fileName);
                    // The task name serves both as the sheet number for the scale lookup and as
                    // the text for the 图幅号 cell.
                    CheckTask currentTask = ApplicationUtility.CurrentRuntime.CurrentTask;
                    // Filled only by ValidMapNO and read only when that call returns true.
                    enumMapScale noScale = 0;
                    Font font = new Font("宋体", 21f, FontStyle.Regular);
                    util.SetFont(1, 1, 1, excel.Columns.Count, font);
                    // pointCount drives the footer row shift. rowOffset places the next data row
                    // relative to the 序号 row.
                    int pointCount = 0;
                    int rowOffset = 0;
                    // Order of the else-if chain matters: matching is by substring, so the first
                    // label a cell contains wins. Footer labels must come after the 序号 row in scan
                    // order, because they read the final pointCount.
                    for (int i = 0; i < excel.Rows.Count; i++)
                    {
                        for (int j = 0; j < excel.Columns.Count; j++)
                        {
                            // A name accepted by ValidMapNo2K is labelled 1:2000 without
                            // consulting the enum. Otherwise ValidMapNO supplies the scale. If
                            // both reject the name, the cell keeps its template text.
                            if (this.IsFixedName(excel.Rows[i][j].ToString(), "比例尺"))
                            {
                                if (MapNoUtil.ValidMapNo2K(currentTask.Name))
                                {
                                    util.SetCellText(i + 1, j + 1, excel.Rows[i][j].ToString() + "1:2000");
                                }
                                else if (MapNoUtil.ValidMapNO(currentTask.Name, out noScale))
                                {
                                    util.SetCellText(i + 1, j + 1, excel.Rows[i][j].ToString() + EnumMapHelper.GetStringFromEnum(noScale));
                                }
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "图幅号"))
                            {
                                util.SetCellText(i + 1, j + 1, excel.Rows[i][j].ToString() + currentTask.Name);
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "序号"))
                            {
                                // Points flagged IsException are skipped: they are neither written
                                // nor counted. If the template holds 序号 more than once, every
                                // match writes all points again and pointCount keeps growing.
                                for (int k = 0; k < lstCheckError.Count; k++)
                                {
                                    ICheckError error = lstCheckError[k];
                                    if (!error.IsException)
                                    {
                                        // The template supplies the first data row, and each later
                                        // point inserts a row first. This pushes everything below
                                        // down by pointCount − 1 rows.
                                        if (pointCount > 0)
                                        {
                                            // The new row lands right after the previous point's
                                            // row. Example: with 序号 at table row 5, the first
                                            // point is written at sheet row 8; the second calls
                                            // InsertRow(9, 8) and is written at row 9.
                                            util.InsertRow((i + rowOffset) + 3, (i + rowOffset) + 2);
                                        }
                                        // Data starts two sheet rows below the 序号 row and fills
                                        // columns j+1, j+3, j+4 and j+6. pointCount and rowOffset always
                                        // advance together.
                                        util.SetCellText((i + rowOffset) + 3, j + 1, this.GetValue(error.ElevationPointErrorInfo.DotMark));
                                        util.SetCellText((i + rowOffset) + 3, j + 3, this.GetValue(error.ElevationPointErrorInfo.ReferenceElevationValue));
                                        util.SetCellText((i + rowOffset) + 3, j + 4, this.GetValue(error.ElevationPointErrorInfo.MapElevationValue));
                                        util.SetCellText((i + rowOffset) + 3, j + 6, this.GetValue(error.ElevationPointErrorInfo.DValue));
                                        pointCount++;
                                        rowOffset++;
                                    }
                                }
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "检测点数量"))
                            {
                                // The label's original sheet row i + 1 has moved down by the pointCount −
                                // 1 inserted rows, giving i + pointCount. Example: a label at table row
                                // 10 with 4 points lands on sheet row 14.
                                util.SetCellText(i + pointCount, j + 1, excel.Rows[i][j].ToString() + pointCount);
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "日期") && this.IsFixedName(excel.Rows[i][j - 4].ToString(), "检查者"))
                            {
                                // A 日期 cell is stamped only when the cell four columns to its left
                                // holds 检查者. The current local date is appended in year, month,
                                // day order.
                                util.SetCellText(i + pointCount, j + 1, excel.Rows[i][j].ToString() + DateTime.Now.ToString("yyyy年MM月dd日"));
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "统计中误差值：±"))
                            {
                                // This is an R1C1 relative formula: the root of the sum of squares
                                // over the count. It spans the pointCount rows from pointCount + 2 to 3 rows
                                // above the target cell, and the columns from one left to one
                                // right of it. Example: pointCount = 5 gives R[-7] to R[-3].
                                util.SetCellText(i + pointCount, j + 3, string.Format("=SQRT((SUMSQ(R[-{0}]C[-1]:R[-{1}]C[1]))/COUNT(R[-{0}]C[-1]:R[-{1}]C[1]))", pointCount + 2, 3));
                            }
                        }
                    }
                    // Saving runs once, after the whole scan; the catch path below releases Excel
                    // without reaching this call.
                    util.ClearExcelResourceSave();
                }
                catch (Exception exception)
                {
                    util.ClearExcelResource();
                    // The exception is logged and not rethrown, so the method returns normally
                    // either way.
                    LogHelper.Error.Append(exception);
                }
            }
        }

        /// <summary>
        /// Elevation export that also collects each written DValue. Once the points are written, it
        /// fills the footer with computed figures rather than formulas: the point count, the mean
        /// square error, the gross error count, the gross error rate and the permitted error
        /// ErrorIn0 from item.
        /// </summary>
        public void ExportElevationTable2Excel(string fileName, IList<ICheckError> lstCheckError, QualityItem item)
        {
            if (lstCheckError != null)
            {
                ExcelUtil util = null;
                try
                {
                    util = new ExcelUtil {
                        StrSavePath = fileName
                    };
                    if (!util.OpenExcel(fileName))
                    {
                        throw new Exception("创建Excel表失败，请确认本机是否安装了Excel!");
                    }
                    DataTable excel = util.GetExcelTableByExcel(fileName);
                    CheckTask currentTask = ApplicationUtility.CurrentRuntime.CurrentTask;
                    enumMapScale noScale = 0;
                    Font font = new Font("宋体", 21f, FontStyle.Regular);
                    util.SetFont(1, 1, 1, excel.Columns.Count, font);
                    int pointCount = 0;
                    int rowOffset = 0;
                    // Holds the same values written to the DValue column, in sheet order, and is
                    // the only input to GetErrorValue.
                    ArrayList errorList = new ArrayList();
                    // These keep their zero start values until a 序号 label has been processed, so
                    // any footer label scanned before it prints zeros.
                    double meanSquareError = 0.0;
                    int grossErrorCount = 0;
                    double coarseRate = 0.0;
                    for (int i = 0; i < excel.Rows.Count; i++)
                    {
                        for (int j = 0; j < excel.Columns.Count; j++)
                        {
                            if (this.IsFixedName(excel.Rows[i][j].ToString(), "比例尺"))
                            {
                                if (MapNoUtil.ValidMapNo2K(currentTask.Name))
                                {
                                    util.SetCellText(i + 1, j + 1, excel.Rows[i][j].ToString() + "1:2000");
                                }
                                else if (MapNoUtil.ValidMapNO(currentTask.Name, out noScale))
                                {
                                    util.SetCellText(i + 1, j + 1, excel.Rows[i][j].ToString() + EnumMapHelper.GetStringFromEnum(noScale));
                                }
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "图幅号"))
                            {
                                util.SetCellText(i + 1, j + 1, excel.Rows[i][j].ToString() + currentTask.Name);
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "序号"))
                            {
                                for (int k = 0; k < lstCheckError.Count; k++)
                                {
                                    ICheckError error = lstCheckError[k];
                                    if (!error.IsException)
                                    {
                                        if (pointCount > 0)
                                        {
                                            // Same row arithmetic as the formula export;
                                            // pointCount and rowOffset rise together and stay
                                            // equal here.
                                            util.InsertRow((i + rowOffset) + 3, (i + rowOffset) + 2);
                                        }
                                        util.SetCellText((i + rowOffset) + 3, j + 1, this.GetValue(error.ElevationPointErrorInfo.DotMark));
                                        util.SetCellText((i + rowOffset) + 3, j + 3, this.GetValue(error.ElevationPointErrorInfo.ReferenceElevationValue));
                                        util.SetCellText((i + rowOffset) + 3, j + 4, this.GetValue(error.ElevationPointErrorInfo.MapElevationValue));
                                        util.SetCellText((i + rowOffset) + 3, j + 6, this.GetValue(error.ElevationPointErrorInfo.DValue));
                                        errorList.Add(error.ElevationPointErrorInfo.DValue);
                                        pointCount++;
                                        rowOffset++;
                                    }
                                }
                                // Runs after all points of this 序号 match, so the figures cover
                                // every non-exception point written so far. Its boolean result is
                                // ignored; after a failure the ref values hold whatever it had set
                                // before the exception.
                                this.GetErrorValue(errorList, item, ref meanSquareError, ref grossErrorCount, ref coarseRate);
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "检测点数量（个）："))
                            {
                                // Only the number is written, two columns right of the label cell,
                                // at the label's row shifted by pointCount − 1.
                                util.SetCellText(i + pointCount, j + 3, pointCount.ToString());
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "日期") && this.IsFixedName(excel.Rows[i][j - 4].ToString(), "检查者"))
                            {
                                util.SetCellText(i + pointCount, j + 1, excel.Rows[i][j].ToString() + DateTime.Now.ToString("yyyy年MM月dd日"));
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "统计中误差值：±"))
                            {
                                // Written as a fixed value rounded to three decimals, not as a
                                // formula over the point rows, so later edits to those rows do not
                                // change it.
                                util.SetCellText(i + pointCount, j + 3, meanSquareError.ToString("f3"));
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "粗差数量（个）："))
                            {
                                // These labels are matched with their full-width colon and
                                // brackets, so the template text must contain the same characters
                                // after GetStdStr normalisation.
                                util.SetCellText(i + pointCount, j + 1, excel.Rows[i][j].ToString() + grossErrorCount.ToString());
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "粗差率（％）："))
                            {
                                util.SetCellText(i + pointCount, j + 1, excel.Rows[i][j].ToString() + coarseRate.ToString("f3"));
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "中误差允许值："))
                            {
                                // Reads ErrorIn0 directly from item. A null item makes this line
                                // throw; the catch then releases Excel without saving and logs the
                                // exception.
                                util.SetCellText(i + pointCount, j + 1, excel.Rows[i][j].ToString() + item.ErrorIn0.ToString("f3"));
                            }
                        }
                    }
                    util.ClearExcelResourceSave();
                }
                catch (Exception exception)
                {
                    util.ClearExcelResource();
                    LogHelper.Error.Append(exception);
                }
            }
        }

        /// <summary>
        /// Plane-position export. Each non-exception point fills eight columns: mark, reference X
        /// and Y, map X and Y, the X and Y errors and the distance error. Columns j+3, j+7, j+8,
        /// j+11 and j+12 keep their template content. The footer gets a formula over the
        /// distance-error column.
        /// </summary>
        public void ExportPlanePositonTable2Excel(string fileName, IList<ICheckError> lstCheckError)
        {
            if (lstCheckError != null)
            {
                ExcelUtil util = null;
                try
                {
                    util = new ExcelUtil {
                        StrSavePath = fileName
                    };
                    if (!util.OpenExcel(fileName))
                    {
                        throw new Exception("创建Excel表失败，请确认本机是否安装了Excel!");
                    }
                    DataTable excel = util.GetExcelTableByExcel(fileName);
                    CheckTask currentTask = ApplicationUtility.CurrentRuntime.CurrentTask;
                    enumMapScale noScale = 0;
                    Font font = new Font("宋体", 21f, FontStyle.Regular);
                    util.SetFont(1, 1, 1, excel.Columns.Count, font);
                    // No separate row offset is kept here; each data row is derived directly from
                    // pointCount.
                    int pointCount = 0;
                    for (int i = 0; i < excel.Rows.Count; i++)
                    {
                        for (int j = 0; j < excel.Columns.Count; j++)
                        {
                            if (this.IsFixedName(excel.Rows[i][j].ToString(), "比例尺"))
                            {
                                if (MapNoUtil.ValidMapNo2K(currentTask.Name))
                                {
                                    // Header cells in this layout are written at (i + 2, j + 2),
                                    // one row and one column further than in the elevation
                                    // exports. The footer offsets below build on the same base.
                                    util.SetCellText(i + 2, j + 2, excel.Rows[i][j].ToString() + "1:2000");
                                }
                                else if (MapNoUtil.ValidMapNO(currentTask.Name, out noScale))
                                {
                                    util.SetCellText(i + 2, j + 2, excel.Rows[i][j].ToString() + EnumMapHelper.GetStringFromEnum(noScale));
                                }
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "图幅号"))
                            {
                                util.SetCellText(i + 2, j + 2, excel.Rows[i][j].ToString() + currentTask.Name);
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "序号"))
                            {
                                for (int k = 0; k < lstCheckError.Count; k++)
                                {
                                    ICheckError error = lstCheckError[k];
                                    if (!error.IsException)
                                    {
                                        if (pointCount > 0)
                                        {
                                            // Rows start four sheet rows below the table index of
                                            // 序号, and every later point inserts a row at its own
                                            // target before writing. Example: with 序号 at i = 6,
                                            // the first point is written at row 10, and the second
                                            // inserts at row 11 and writes there.
                                            util.InsertRow((pointCount + i) + 4);
                                        }
                                        util.SetCellText((pointCount + i) + 4, j + 2, this.GetValue(error.PositionPrecisionInfo.DotMark));
                                        util.SetCellText((pointCount + i) + 4, j + 4, this.GetValue(error.PositionPrecisionInfo.ReferenceX));
                                        util.SetCellText((pointCount + i) + 4, j + 5, this.GetValue(error.PositionPrecisionInfo.ReferenceY));
                                        util.SetCellText((pointCount + i) + 4, j + 6, this.GetValue(error.PositionPrecisionInfo.MapX));
                                        util.SetCellText((pointCount + i) + 4, j + 9, this.GetValue(error.PositionPrecisionInfo.MapY));
                                        util.SetCellText((pointCount + i) + 4, j + 10, this.GetValue(error.PositionPrecisionInfo.ErrorX));
                                        util.SetCellText((pointCount + i) + 4, j + 13, this.GetValue(error.PositionPrecisionInfo.ErrorY));
                                        util.SetCellText((pointCount + i) + 4, j + 14, this.GetValue(error.PositionPrecisionInfo.DistanceError));
                                        pointCount++;
                                    }
                                }
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "检测点数量"))
                            {
                                // The original sheet row i + 2, moved down by pointCount − 1 inserted
                                // rows, gives i + pointCount + 1.
                                util.SetCellText((i + pointCount) + 1, j + 2, excel.Rows[i][j].ToString() + pointCount);
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "日期") && this.IsFixedName(excel.Rows[i][j - 5].ToString(), "检查者"))
                            {
                                // Here 检查者 must sit five columns left of 日期, one more than in the
                                // elevation template.
                                util.SetCellText((i + pointCount) + 1, j + 2, excel.Rows[i][j].ToString() + DateTime.Now.ToString("yyyy年MM月dd日"));
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "统计中误差值：±"))
                            {
                                // The formula takes column C[2] over the pointCount rows from pointCount + 2 to
                                // 3 rows above. It divides by pointCount rather than COUNT, so with pointCount 0
                                // the cell evaluates to #DIV/0!.
                                util.SetCellText((i + pointCount) + 1, j + 5, string.Format("=SQRT((SUMSQ(R[-{0}]C[2]:R[-{1}]C[2]))/{2})", pointCount + 2, 3, pointCount));
                            }
                        }
                    }
                    util.ClearExcelResourceSave();
                }
                catch (Exception exception)
                {
                    util.ClearExcelResource();
                    LogHelper.Error.Append(exception);
                }
            }
        }

        /// <summary>
        /// Same layout as the other plane-position export. Each DistanceError is also collected,
        /// and the footer gets computed figures from GetErrorValue and item. Here the distance
        /// error alone, not ErrorX or ErrorY, decides which points are gross.
        /// </summary>
        public void ExportPlanePositonTable2Excel(string fileName, IList<ICheckError> lstCheckError, QualityItem item)
        {
            if (lstCheckError != null)
            {
                ExcelUtil util = null;
                try
                {
                    util = new ExcelUtil {
                        StrSavePath = fileName
                    };
                    if (!util.OpenExcel(fileName))
                    {
                        throw new Exception("创建Excel表失败，请确认本机是否安装了Excel!");
                    }
                    DataTable excel = util.GetExcelTableByExcel(fileName);
                    CheckTask currentTask = ApplicationUtility.CurrentRuntime.CurrentTask;
                    enumMapScale noScale = 0;
                    Font font = new Font("宋体", 21f, FontStyle.Regular);
                    util.SetFont(1, 1, 1, excel.Columns.Count, font);
                    int pointCount = 0;
                    ArrayList errorList = new ArrayList();
                    double meanSquareError = 0.0;
                    int grossErrorCount = 0;
                    double coarseRate = 0.0;
                    for (int i = 0; i < excel.Rows.Count; i++)
                    {
                        for (int j = 0; j < excel.Columns.Count; j++)
                        {
                            if (this.IsFixedName(excel.Rows[i][j].ToString(), "比例尺"))
                            {
                                if (MapNoUtil.ValidMapNo2K(currentTask.Name))
                                {
                                    util.SetCellText(i + 2, j + 2, excel.Rows[i][j].ToString() + "1:2000");
                                }
                                else if (MapNoUtil.ValidMapNO(currentTask.Name, out noScale))
                                {
                                    util.SetCellText(i + 2, j + 2, excel.Rows[i][j].ToString() + EnumMapHelper.GetStringFromEnum(noScale));
                                }
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "图幅号"))
                            {
                                util.SetCellText(i + 2, j + 2, excel.Rows[i][j].ToString() + currentTask.Name);
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "序号"))
                            {
                                for (int k = 0; k < lstCheckError.Count; k++)
                                {
                                    ICheckError error = lstCheckError[k];
                                    if (!error.IsException)
                                    {
                                        if (pointCount > 0)
                                        {
                                            util.InsertRow((pointCount + i) + 4);
                                        }
                                        util.SetCellText((pointCount + i) + 4, j + 2, this.GetValue(error.PositionPrecisionInfo.DotMark));
                                        util.SetCellText((pointCount + i) + 4, j + 4, this.GetValue(error.PositionPrecisionInfo.ReferenceX));
                                        util.SetCellText((pointCount + i) + 4, j + 5, this.GetValue(error.PositionPrecisionInfo.ReferenceY));
                                        util.SetCellText((pointCount + i) + 4, j + 6, this.GetValue(error.PositionPrecisionInfo.MapX));
                                        util.SetCellText((pointCount + i) + 4, j + 9, this.GetValue(error.PositionPrecisionInfo.MapY));
                                        util.SetCellText((pointCount + i) + 4, j + 10, this.GetValue(error.PositionPrecisionInfo.ErrorX));
                                        util.SetCellText((pointCount + i) + 4, j + 13, this.GetValue(error.PositionPrecisionInfo.ErrorY));
                                        util.SetCellText((pointCount + i) + 4, j + 14, this.GetValue(error.PositionPrecisionInfo.DistanceError));
                                        // Only the distance error feeds the statistics; the X and
                                        // Y errors are written but not evaluated.
                                        errorList.Add(error.PositionPrecisionInfo.DistanceError);
                                        pointCount++;
                                    }
                                }
                                this.GetErrorValue(errorList, item, ref meanSquareError, ref grossErrorCount, ref coarseRate);
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "检测点数量"))
                            {
                                // The count is appended to the label text, whereas the elevation
                                // overload with item writes it into a separate cell.
                                util.SetCellText((i + pointCount) + 1, j + 2, excel.Rows[i][j].ToString() + pointCount);
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "日期") && this.IsFixedName(excel.Rows[i][j - 5].ToString(), "检查者"))
                            {
                                util.SetCellText((i + pointCount) + 1, j + 2, excel.Rows[i][j].ToString() + DateTime.Now.ToString("yyyy年MM月dd日"));
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "统计中误差值：±"))
                            {
                                // The value lands three columns right of the label cell, the same
                                // column the formula version of this export uses.
                                util.SetCellText((i + pointCount) + 1, j + 5, meanSquareError.ToString("f3"));
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "粗差数量（个）："))
                            {
                                util.SetCellText((i + pointCount) + 1, j + 2, excel.Rows[i][j].ToString() + grossErrorCount.ToString());
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "粗差率（％）："))
                            {
                                util.SetCellText((i + pointCount) + 1, j + 2, excel.Rows[i][j].ToString() + coarseRate.ToString("f3"));
                            }
                            else if (this.IsFixedName(excel.Rows[i][j].ToString(), "中误差允许值："))
                            {
                                // As in the elevation overload, a null item throws here and the
                                // export ends in the catch without saving.
                                util.SetCellText((i + pointCount) + 1, j + 2, excel.Rows[i][j].ToString() + item.ErrorIn0.ToString("f3"));
                            }
                        }
                    }
                    util.ClearExcelResourceSave();
                }
                catch (Exception exception)
                {
                    util.ClearExcelResource();
                    LogHelper.Error.Append(exception);
                }
            }
        }

        /// <summary>
        /// Returns, through the ref parameters, the mean square error, the number of values whose
        /// absolute value exceeds GetError(item) and the gross error rate in percent. Returns false after logging any
        /// exception.
        /// </summary>
        private bool GetErrorValue(ArrayList errorList, QualityItem item, ref double meanSquareError, ref int grossErrorCount, ref double coarseRate)
        {
            try
            {
                // Both counters are reset first so nothing from the caller's earlier values
                // survives. meanSquareError is only assigned further down.
                grossErrorCount = 0;
                coarseRate = 0.0;
                double grossErrorLimit = this.GetError(item);
                double errorSum = 0.0;
                int nonGrossCount = 0;
                try
                {
                    // The test is on the absolute value, so values beyond the threshold count as
                    // gross. The rest are squared into errorSum and counted in nonGrossCount. Any exception
                    // here, such as an element that does not unbox to double, is swallowed and
                    // leaves partial totals.
                    foreach (double errorValue in errorList)
                    {
                        if (Math.Abs(errorValue) > grossErrorLimit)
                        {
                            grossErrorCount++;
                        }
                        else
                        {
                            errorSum += Math.Pow(errorValue, 2.0);
                            nonGrossCount++;
                        }
                    }
                }
                catch
                {
                }
                // This default is the root of the non-gross squares divided by the count of all
                // values, gross ones included. It stands only when there are at least 20 values
                // and item is null or of a precision type not handled below.
                meanSquareError = Math.Sqrt(errorSum / ((double) errorList.Count));
                // With fewer than 20 values, the result becomes the mean absolute error over every
                // value, gross ones included. Example: 0.3, −0.5 and 1.6 give (0.3 + 0.5 + 1.6) /
                // 3 = 0.8.
                if (errorList.Count < 20)
                {
                    errorSum = 0.0;
                    foreach (double errorValue in errorList)
                    {
                        errorSum += Math.Abs(errorValue);
                    }
                    meanSquareError = errorSum / ((double) errorList.Count);
                }
                else if (item != null)
                {
                    // From 20 values on, gross values are dropped. PrecisionHigh divides the kept
                    // squares by the kept count, and PrecisionSame divides them by twice that
                    // count. Example: squares summing to 1.8 over 18 kept values give √0.1 ≈ 0.316
                    // or √0.05 ≈ 0.224.
                    if (item.PrecisionType == enumQulityPrecision.PrecisionHigh)
                    {
                        meanSquareError = Math.Sqrt(errorSum / ((double) nonGrossCount));
                    }
                    else if (item.PrecisionType == enumQulityPrecision.PrecisionSame)
                    {
                        meanSquareError = Math.Sqrt(errorSum / ((double) (2 * nonGrossCount)));
                    }
                }
                // The rate is computed in decimal over all values and rounded half away from zero
                // to three places. Example: 1 gross value in 30 gives 3.333, and 3 in 40 gives
                // 7.5. An empty list throws here, so the method logs and returns false with
                // meanSquareError already NaN.
                decimal d = (grossErrorCount * 100M) / errorList.Count;
                coarseRate = (double) Math.Round(d, 3, MidpointRounding.AwayFromZero);
            }
            catch (Exception exception)
            {
                LogHelper.Error.Append(exception);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gross error threshold: twice ErrorIn0 for common precision, and 2√2 times ErrorIn0 for
        /// same precision. Example: ErrorIn0 = 0.5 gives 1.0 or 1.414. A null item or another type
        /// gives 0, so every non-zero value counts as gross.
        /// </summary>
        private double GetError(QualityItem item)
        {
            double limit = 0.0;
            if (item != null)
            {
                if (item.PrecisionType == enumQulityPrecision.PrecisionHigh)
                {
                    return (2.0 * item.ErrorIn0);
                }
                if (item.PrecisionType == enumQulityPrecision.PrecisionSame)
                {
                    limit = 2.0 * Math.Sqrt(2.0) * item.ErrorIn0;
                }
            }
            return limit;
        }

        /// <summary>
        /// Gives the text written to a cell. A null obj throws inside the try, is logged and yields
        /// an empty string, so the cell is written empty.
        /// </summary>
        private string GetValue(object obj)
        {
            string str;
            try
            {
                return obj.ToString();
            }
            catch (Exception exception)
            {
                LogHelper.Error.Append(exception);
                str = string.Empty;
            }
            return str;
        }

        /// <summary>
        /// A containment test, not equality. The cell text is normalised by CommonUtil.GetStdStr
        /// and matches when it contains colName, trimmed, with both sides upper-cased. A cell with
        /// extra text around a label still matches. Any exception, such as from a null cell string,
        /// is logged and counts as no match.
        /// </summary>
        private bool IsFixedName(string xlsColumnName, string colName)
        {
            try
            {
                string str = CommonUtil.GetStdStr(xlsColumnName);
                if (str.ToUpper().Contains(colName.Trim().ToUpper()))
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                LogHelper.Error.Append(exception);
            }
            return false;
        }
    }
}
