/*
 * Builds text, Excel and Access metadata files on the fly, passes each to
 * MetaDataModelUtility.ImportMetadataTemplate and checks the field names it returns. It also
 * checks map-sheet number validation, corner computation and old-to-new number conversion in
 * MapNoUtil, and one whitespace check in ValueValidationUtility. The parser configuration is a
 * shared XML file: one test changes an entry and restores it in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.DB.Access;
using Xunit;

namespace Valralia.Tests.Core
{
    /// <summary>Metadata files (text, Excel, mdb) read into a metadata check model; map-sheet numbers.</summary>
    public class MetadataTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so directories and parser configuration are
        /// set up again before every test.
        /// </summary>
        public MetadataTests()
        {
            SystemPathUtility.EnsureSysDirectorys();
            MetadataFileParserConfigInitCls.Init();
        }

        [Fact]
        public void TextMetadataFileGivesOneFieldPerNumberedLine()
        {
            string file = Path.Combine(TestData.NewFolder(), "meta.txt");
            // Only lines that start with a number yield a field, so the blank line and "no number
            // line" add nothing. "dataYear" comes back upper-cased as DATAYEAR, and its trailing
            // value words are dropped. "3 XZQDM" with no value still yields a field.
            File.WriteAllText(file, "1 数据名称 基本农田\n\n2 dataYear 2020 年\nno number line\n3 XZQDM\n", Encoding.GetEncoding("GB2312"));
            List<CheckMetaField> fields = MetaDataModelUtility.ImportMetadataTemplate(file);
            Assert.Equal(new[] { "数据名称", "DATAYEAR", "XZQDM" }, fields.Select(f => f.Name).ToArray());
        }

        [Fact]
        public void ExcelMetadataFileGivesTheFirstColumnOfTheFirstSheet()
        {
            string file = Path.Combine(TestData.NewFolder(), "meta.xls");
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("元数据");
            // Only the first column becomes field names. The second-column values must not appear
            // in the result.
            string[][] rows = { new[] { "数据名称", "基本农田" }, new[] { "比例尺", "1:10000" }, new[] { "坐标系", "CGCS2000" } };
            for (int i = 0; i < rows.Length; i++)
            {
                IRow row = sheet.CreateRow(i);
                row.CreateCell(0).SetCellValue(rows[i][0]);
                row.CreateCell(1).SetCellValue(rows[i][1]);
            }
            using (FileStream fs = File.Create(file)) book.Write(fs);
            List<CheckMetaField> fields = MetaDataModelUtility.ImportMetadataTemplate(file);
            Assert.Equal(new[] { "数据名称", "比例尺", "坐标系" }, fields.Select(f => f.Name).ToArray());
        }

        [Fact]
        public void ExcelMetadataFileKeepsTheItemsAfterABlankRow()
        {
            string file = Path.Combine(TestData.NewFolder(), "meta.xls");
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("元数据");
            // The null entry skips row index 1, so the sheet has a gap, and the assertion requires
            // reading to continue past it.
            string[][] rows = { new[] { "数据名称", "基本农田" }, null, new[] { "比例尺", "1:10000" }, new[] { "坐标系", "CGCS2000" } };
            for (int i = 0; i < rows.Length; i++)
            {
                if (rows[i] == null) continue;
                IRow row = sheet.CreateRow(i);
                row.CreateCell(0).SetCellValue(rows[i][0]);
                row.CreateCell(1).SetCellValue(rows[i][1]);
            }
            using (FileStream fs = File.Create(file)) book.Write(fs);
            List<CheckMetaField> fields = MetaDataModelUtility.ImportMetadataTemplate(file);
            Assert.Equal(new[] { "数据名称", "比例尺", "坐标系" }, fields.Select(f => f.Name).ToArray());
        }

        [Fact]
        public void MdbMetadataFileGivesTheColumnsOfTableMETADATA()
        {
            string file = Path.Combine(TestData.NewFolder(), "meta.mdb");
            // The file is created first, and the Access connection then adds the METADATA table to
            // it.
            TestData.NewWorkspace(file);
            AccessDBHelper db = new AccessDBHelper { DBPath = file };
            Assert.True(db.connect());
            db.DoSQL("CREATE TABLE METADATA (sjmc TEXT(50), BLC TEXT(20))");
            db.DoSQL("INSERT INTO METADATA (sjmc, BLC) VALUES ('基本农田', '1:10000')");
            db.DisConnect();
            List<CheckMetaField> fields = MetaDataModelUtility.ImportMetadataTemplate(file);
            // Column names come back upper-cased and in table order, so sjmc gives SJMC. The
            // inserted row's values are not returned.
            Assert.Equal(new[] { "SJMC", "BLC" }, fields.Select(f => f.Name).ToArray());
        }

        [Fact]
        public void MdbMetadataFileIsReadByTheConfiguredMdbParser()
        {
            string file = Path.Combine(TestData.NewFolder(), "meta.mdb");
            TestData.NewWorkspace(file);
            AccessDBHelper db = new AccessDBHelper { DBPath = file };
            Assert.True(db.connect());
            db.DoSQL("CREATE TABLE METADATA (sjmc TEXT(50))");
            db.DisConnect();
            // The mdbformatmetadatafilepaser entry is pointed at MDBMetadataParserClass with
            // default set to false, so this import must resolve the parser from these attributes.
            XmlConfig config = XmlConfig.Instance(SystemPathUtility.XmlConfigFilePath);
            config.WriteAttribute("MetadataFileParser", "mdbformatmetadatafilepaser", "assemblyname", "Valralia.ADF.GIS.CheckerCore");
            config.WriteAttribute("MetadataFileParser", "mdbformatmetadatafilepaser", "namespace", "Valralia.ADF.GIS.CheckerCore");
            config.WriteAttribute("MetadataFileParser", "mdbformatmetadatafilepaser", "classname", "MDBMetadataParserClass");
            config.WriteAttribute("MetadataFileParser", "mdbformatmetadatafilepaser", "default", "false");
            // The config file is shared, so the finally block sets default back to true for later
            // tests even when the assertion fails.
            try
            {
                Assert.Equal(new[] { "SJMC" }, MetaDataModelUtility.ImportMetadataTemplate(file).Select(f => f.Name).ToArray());
            }
            finally { config.WriteAttribute("MetadataFileParser", "mdbformatmetadatafilepaser", "default", "true"); }
        }

        [Fact]
        public void MapSheetNumberGivesItsScaleAndCorners()
        {
            // Corners are compared to five decimal places. Here the sheet spans 0.0625 in x (114.0
            // to 114.0625) and about 0.041667 in y (39.958333 to 40.0).
            Assert.True(MapNoUtil.ValidMapNO("J50G001001", out enumMapScale s));
            Assert.Equal(enumMapScale.enumMS_10000, s);
            Assert.True(MapNoUtil.GetLBFormMapNO("J50G001001", out double x1, out double y1, out double x2, out double y2, out enumMapScale s2));
            Assert.Equal(enumMapScale.enumMS_10000, s2);
            Assert.Equal(114.0, x1, 5);
            Assert.Equal(39.958333, y1, 5);
            Assert.Equal(114.0625, x2, 5);
            Assert.Equal(40.0, y2, 5);
        }

        [Theory]
        [InlineData("J-50-17-D-4", "J50F008020")]     // 1:25,000: 1:50,000 letter and quarter digit
        [InlineData("J-50-14-(02)-A", "J50H017019")]  // 1:5,000: bracketed 1:10,000 sheet and quadrant letter
        public void OldStyleMapSheetNumbersConvertToTheNewStyle(string oldNo, string newNo)
        {
            // Each old-style number must convert to exactly the ten-character new-style string in
            // the same row.
            Assert.Equal(newNo, MapNoUtil.MapIDTrans(oldNo, true));
        }

        [Theory]
        [InlineData("J50G001")]
        [InlineData("J50G0A1001")]
        [InlineData("J50G097001")]
        [InlineData("J50B001001")]
        public void InvalidMapSheetNumbersAreRefused(string mapNo)
        {
            // Each number must be refused. The scale returned through the out parameter is not
            // checked.
            Assert.False(MapNoUtil.ValidMapNO(mapNo, out enumMapScale s));
        }

        [Fact]
        public void StringOfSpacesIsWhitespace()
        {
            // A string of only spaces counts as whitespace. A string with any other character does
            // not, even when spaces surround it.
            Assert.True(ValueValidationUtility.IsWhitespaceString("   "));
            Assert.False(ValueValidationUtility.IsWhitespaceString(" a "));
        }
    }
}
