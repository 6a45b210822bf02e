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
    /// <summary>C7: error statistics of a checked task exported to Word (from the templates) and to Excel.</summary>
    public class ReportTests
    {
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
            Assert.DoesNotContain("非空检查", DocText(Path.Combine(folder, "DOM_T1.doc")));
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
                Assert.Equal(3, back.NumberOfSheets);
                Assert.Equal("说明", back.GetSheetName(0));
                ISheet sheet = back.GetSheetAt(2);
                Assert.Equal("1001", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("DLTB", sheet.GetRow(1).GetCell(3).StringCellValue);
            }
        }
    }
}
