/*
 * Serialises a scheme with BinaryFormatter into a TBCHECK_SCHEME blob in a copy of the template
 * Tasks.mdb, then lists, loads and initialises it. The loaded scheme is bound to the first data
 * object of a task opened with no scheme. Its items are then selected by object type and by check
 * type, and the automatic ones are disabled.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.DB.Public.Interface;
using Xunit;

namespace Valralia.Tests.Core
{
    /// <summary>A scheme stored as a TBCHECK_SCHEME blob, loaded, initialised and its items listed by type.</summary>
    public class SchemeTests
    {
        static CheckItem Item(string code, EnumCheckObjectType type, bool manual = false)
        {
            // Builds items that differ only in object type and the manual flag.
            CheckItem item = TestData.Item(code, "检查项" + code);
            item.CheckObjectType = type;
            item.IsManual = manual;
            return item;
        }

        [Fact]
        public void SchemeBlobIsListedLoadedAndItsItemsChosenByType()
        {
            CheckScheme scheme = TestData.Scheme("农田方案",
                Item("V1", EnumCheckObjectType.VectorType), Item("T1", EnumCheckObjectType.TableType),
                Item("M1", EnumCheckObjectType.VectorType, true), Item("D1", EnumCheckObjectType.RasterDOMType));
            byte[] bytes;
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, scheme);
                bytes = ms.ToArray();
            }
            string tasks = Path.Combine(TestData.NewFolder(), "Tasks.mdb");
            // The template is copied so the inserted rows stay out of it.
            File.Copy(Path.Combine(SystemPathUtility.TemplateFolder, "Tasks.mdb"), tasks);
            Assert.True(CommonUtil.InitSystemDB(tasks));
            IDBHelper db = ApplicationUtility.SystemDBHelper;
            db.DoSQL("INSERT INTO TBCHECK_SCHEME (F_ID, F_NAME, F_TYPE, F_CREATETIME) VALUES (7, '农田方案', 'CheckScheme', '2024-05-01')");
            // Row 8 has another F_TYPE and no content; it must stay out of the list and load as
            // null.
            db.DoSQL("INSERT INTO TBCHECK_SCHEME (F_ID, F_NAME, F_TYPE) VALUES (8, '数据模型', 'CheckDataStruct')");
            Assert.True(db.SaveBytes2Blob("F_ID=7", "TBCHECK_SCHEME", "F_CONTENT", ref bytes));

            DataTable list = CheckScheme.SelectBasicInfo(db);
            Assert.Equal(new[] { "农田方案" }, list.Rows.Cast<DataRow>().Select(r => r["F_NAME"].ToString()).ToArray());
            CheckScheme loaded = CheckScheme.Select(db, 7);
            Assert.NotNull(loaded);
            Assert.Null(CheckScheme.Select(db, 8));
            TestData.OpenTask(TestData.NewFolder(), "/nowhere/data.mdb", null);
            // InitObject is called only after CatalogDataObject is set from the newly opened task.
            loaded.CatalogDataObject = ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst[0];
            Assert.True(loaded.InitObject());

            // The vector selection includes the table item T1 but leaves out the manual vector
            // item M1.
            Assert.Equal(new[] { "V1", "T1" }, loaded.GetCheckItemsByType(EnumCheckObjectType.VectorType).Select(i => i.CheckItemCode).ToArray());
            Assert.Equal(new[] { "D1" }, loaded.GetCheckItemsByType(EnumCheckObjectType.RasterDOMType).Select(i => i.CheckItemCode).ToArray());
            Assert.Equal(new[] { "M1" }, loaded.GetCheckItemByCheckType(enumCheckErrorType.ArticialCheck).Select(i => i.CheckItemCode).ToArray());
            // Disabling the automatic items leaves only the manual M1 enabled.
            loaded.SetAllItemAllowExecute(false, enumCheckErrorType.AutoCheck);
            Assert.Equal(new[] { "M1" }, loaded.CheckItems.Where(i => i.AllowExecute).Select(i => i.CheckItemCode).ToArray());
        }
    }
}
