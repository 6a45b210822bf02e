/*
 * Checks the error reports a checked run produces: Word statistic documents, a numbered acceptance
 * table filled into a template, an Excel elevation table with its gross-error count, and an error
 * table written into an existing workbook. Each test first gets a checked or opened task and a
 * working folder, and writes a template where the exporter needs one. It then runs the export and
 * reopens the written file with NPOI to read cells back. DocText flattens a Word document so a
 * phrase can be found whether it sits in a paragraph or in a table cell.
 */
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XWPF.UserModel;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Xunit;

namespace Valralia.Tests.Core
{
    /// <summary>Error statistics of a checked task exported to Word (from the templates) and to Excel.</summary>
    public class ReportTests
    {
        /// <summary>
        /// Returns every paragraph's text, one per line, followed by every row of every table with
        /// its cells joined by "|". A search on this string finds text in either place.
        /// </summary>
        static string DocText(string file)
        {
            using (FileStream fs = File.OpenRead(file))
            {
                XWPFDocument doc = new XWPFDocument(fs);
                return string.Join("\n", doc.Paragraphs.Select(p => p.Text)) + "\n" +
                    string.Join("\n", doc.Tables.SelectMany(t => t.Rows).Select(r => string.Join("|", r.GetTableCells().Select(c => c.GetText()))));
            }
        }

        [Fact]
        public void WordStatisticTablesListTheRuleErrorsOfTheTask()
        {
            CheckTask task = RunCheckTests.CheckedTask(out string root);
            string folder = Path.Combine(root, "reports");
            Directory.CreateDirectory(folder);
            new CheckErrorStatistic().ExportWordStatisticTable(folder, task);

            string dlg = DocText(Path.Combine(folder, "DLG_T1.doc"));
            Assert.Contains("T1", dlg);
            Assert.Contains("检查规则【非空检查】存在2个错误项。", dlg);
            // The rule's two errors appear in the DLG document only; the DOM document of the same
            // task must not mention the rule at all.
            Assert.DoesNotContain("非空检查", DocText(Path.Combine(folder, "DOM_T1.doc")));
        }

        [Fact]
        public void AcceptanceReportNumbersTheErrorsFromOne()
        {
            // The returned task is not used. This overload receives only the template path, so it
            // relies on what the checked run leaves in place.
            RunCheckTests.CheckedTask(out string root);
            // The acceptance template: five header rows, then the blank row the errors are inserted before.
            string doc = Path.Combine(root, "acceptance.doc");
            XWPFDocument template = new XWPFDocument();
            template.CreateTable(6, 5);
            using (FileStream fs = File.Create(doc)) template.Write(fs);

            new CheckErrorStatistic().ExportWordStatisticTable(doc);

            using (FileStream fs = File.OpenRead(doc))
            {
                XWPFTable table = new XWPFDocument(fs).Tables[0];
                // Numbering starts at 1 in the row where the blank row stood (index 5), and the
                // second error follows at index 6.
                Assert.Equal("1", table.GetRow(5).GetCell(0).GetText());
                Assert.Equal("2", table.GetRow(6).GetCell(0).GetText());
            }
        }

        [Fact]
        public void ElevationTableCountsANegativeDifferenceBeyondTheLimitAsGross()
        {
            string root = TestData.NewFolder();
            TestData.OpenTask(root, Path.Combine(root, "data", "data.mdb"), null);
            string xls = Path.Combine(root, "elevation.xls");
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("高程");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("序号");
            sheet.CreateRow(1).CreateCell(0).SetCellValue("点号");
            sheet.CreateRow(2).CreateCell(0).SetCellValue("");
            sheet.CreateRow(3).CreateCell(0).SetCellValue("粗差数量（个）：");
            using (FileStream fs = File.Create(xls)) book.Write(fs);

            // Limit 2 × 0.5 = 1.0: the point 3.0 below its reference is a gross error.
            var errors = new System.Collections.Generic.List<ICheckError>();
            // The differences 0.2 and 0.3 lie within the 1.0 limit, while -3.0 exceeds it in size,
            // so exactly one of the three counts as gross.
            foreach (double d in new[] { 0.2, -3.0, 0.3 })
                errors.Add(new CheckError { ElevationPointErrorInfo = new ElevationPointError { DotMark = "P", DValue = d } });
            new CheckErrorPrecisionStatistic().ExportElevationTable2Excel(xls, errors,
                new QualityItem { ErrorIn0 = 0.5, PrecisionType = enumQulityPrecision.PrecisionHigh });

            using (FileStream fs = File.OpenRead(xls))
            {
                ISheet back = new HSSFWorkbook(fs).GetSheetAt(0);
                // Reads column 0 of every row as text, giving null where a row or cell is absent,
                // so the check holds wherever the label row ends up.
                string[] cells = Enumerable.Range(0, back.LastRowNum + 1).Select(r => back.GetRow(r)?.GetCell(0)?.ToString()).ToArray();
                Assert.Contains("粗差数量（个）：1", cells);
            }
        }

        [Fact]
        public void ErrorTableForExcelIsWrittenIntoOneNewLastSheet()
        {
            RunCheckTests.CheckedTask(out string root);
            System.Data.DataTable table = new CheckErrorDAL().SelectErrorToExcel("");
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("否", table.Rows[0]["例外"]);

            string xls = Path.Combine(root, "errors.xls");
            HSSFWorkbook book = new HSSFWorkbook();
            book.CreateSheet("说明");
            book.CreateSheet("目录");
            using (FileStream fs = File.Create(xls)) book.Write(fs);
            ExcelOper.singon.SetExcelWithTable(xls, table, 1, 1);

            using (FileStream fs = File.OpenRead(xls))
            {
                IWorkbook back = new HSSFWorkbook(fs);
                // The two original sheets keep their places and names, and the error table becomes
                // the third sheet, ERRORINFO.
                Assert.Equal(3, back.NumberOfSheets);
                Assert.Equal("说明", back.GetSheetName(0));
                Assert.Equal("ERRORINFO", back.GetSheetName(2));
                ISheet sheet = back.GetSheetAt(2);
                // The table's rows are written from the sheet's first row: row 0 holds 1001 in
                // column 0, and row 1 holds the layer DLTB in column 3.
                Assert.Equal("1001", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("DLTB", sheet.GetRow(1).GetCell(3).StringCellValue);
            }
        }
    }
}
