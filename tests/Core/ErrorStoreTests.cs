/*
 * Exercises the task's error.mdb through CheckErrorDAL and the other stored types: automatic
 * errors from a checked task, errors saved straight from a rule, manual findings, bookmarks and
 * dictionaries. Each test opens a new task folder, so every count starts from that task's own
 * rows. Written values are read back by a query or lookup and compared. For drawn geometries the
 * test checks the area, which shows that the shape itself survives and not just the stored extent.
 */
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Xunit;

namespace Valralia.Tests.Core
{
    /// <summary>Errors, manual findings, bookmarks and dictionaries stored in the task's error.mdb and queried back.</summary>
    public class ErrorStoreTests
    {
        [Fact]
        public void StoredErrorsAreCountedMarkedAsExceptionsAndCleared()
        {
            RunCheckTests.CheckedTask(out _);
            CheckErrorDAL dal = new CheckErrorDAL();
            // The checked task's NotNull item stores one error for the null DLMC and one for the
            // empty one.
            Assert.Equal(2, dal.GetErrorCount("1001"));
            ICheckError first = dal.Select("CHECKITEMCODE = '1001'").First();
            Assert.True(dal.UpDateIsException(first.ID, true));
            // The last argument filters on the exception flag, so the two errors now split one and
            // one.
            Assert.Equal(1, dal.GetErrorCount("1001", enumCheckErrorType.AutoCheck, false));
            Assert.Equal(1, dal.GetErrorCount("1001", enumCheckErrorType.AutoCheck, true));
            // Only the automatic errors of the checked task were stored, so clearing them brings
            // the total to 0.
            CheckErrorDAL.ClearAutoErr();
            Assert.Equal(0, dal.SelectCount(""));
        }

        [Fact]
        public void RerunBacksUpTheLastErrorsWithTheirExceptionsAndStoresTheNewOnes()
        {
            CheckTask task = RunCheckTests.CheckedTask(out _);
            CheckErrorDAL dal = new CheckErrorDAL();
            // OID 3 is the parcel with the empty DLMC.
            ICheckError confirmed = dal.Select("ERRORFEATUREOID = 3").Single();
            Assert.True(dal.UpDateIsException(confirmed.ID, true));

            CheckTaskContainer container = new CheckTaskContainer();
            container.Tasks.Add(task);
            container.Start();

            // The version counts runs: one from CheckedTask and one from this Start.
            Assert.Equal(2, task.Version);
            // The previous run's two rows move to the backup table named for version 1 and keep
            // the exception flag set above. The main table again holds the two errors found by the
            // new run.
            Assert.Equal(2, dal.SelectCountInSpecialTable("", ErrorInfoBake.GetTableName("1")));
            Assert.Equal(2, dal.SelectCount(""));
            Assert.Equal(1, dal.SelectCountInSpecialTable("ISEXCEPTION <> 0", ErrorInfoBake.GetTableName("1")));
        }

        [Fact]
        public void RuleErrorsKeepTheirLocationElementWhenSaved()
        {
            CheckTask task = RunCheckTests.MdbTaskWithNulls(out _);
            CheckItem item = task.Scheme.CheckItems[0];
            Valralia.ADF.GIS.CheckerCore.Rules.RuleBase rule = item.Rules[0];
            IElement element = new PolygonElementClass();
            element.Geometry = TestData.Geometry("POLYGON((0 0,6 0,6 2,0 2,0 0))", esriGeometryType.esriGeometryPolygon);
            CheckError located = new CheckError { Rule = rule, LayerName = "DLTB", ErrorFeatureOID = 9, ErrorDescription = "有位置" };
            located.ErrorLocateInfo = new ErrorLoactionInfo { XMin = 0, YMin = 0, XMax = 6, YMax = 2, ElementType = enumElementType.PolygonElement, Element = element };
            rule.Results = new System.Collections.Generic.List<CheckError> { located, new CheckError { Rule = rule, LayerName = "DLTB", ErrorFeatureOID = 10, ErrorDescription = "无位置" } };
            // The second error has no location info, so the single save call covers both the
            // located and the unlocated case.
            Assert.True(rule.SaveErrors2DB(item, -1));

            ICheckError back = new CheckErrorDAL().Select("ERRORFEATUREOID = 9").Single();
            Assert.Equal(6, back.ErrorLocateInfo.XMax);
            // The 6 by 2 polygon has area 12, which shows the element geometry is read back and
            // not only the extent.
            Assert.Equal(12.0, ((IArea)back.ErrorLocateInfo.Element.Geometry).Area, 6);
            // An error saved without location comes back with a null ErrorLocateInfo.
            Assert.Null(new CheckErrorDAL().Select("ERRORFEATUREOID = 10").Single().ErrorLocateInfo);
        }

        [Fact]
        public void ManualFindingWithItsDrawnPolygonIsStoredAndReadBack()
        {
            // The data path need not exist, because only the task's own store is used here.
            TestData.OpenTask(TestData.NewFolder(), "/nowhere/data.mdb", TestData.Scheme("方案"));
            IPolygon shape = (IPolygon)TestData.Geometry("POLYGON((1 1,5 1,5 4,1 4,1 1))", esriGeometryType.esriGeometryPolygon);
            IElement element = new PolygonElementClass();
            element.Geometry = shape;
            CheckError error = new CheckError { CheckItemCode = "R01", LayerName = "DLTB", ErrorDescription = "图斑界线与影像不符" };
            ArtiCheckInfo info = new ArtiCheckInfo { CheckError = error };
            info.LocateInfo = new LoactionInfo { LayerName = "DLTB", XMin = 1, YMin = 1, XMax = 5, YMax = 4, ElementType = enumElementType.PolygonElement, Element = element };
            Assert.True(info.Insert());

            ArtiCheckInfo back = ArtiCheckInfo.GetArtiCheckInfo(info.Id);
            Assert.Equal("图斑界线与影像不符", back.CheckError.ErrorDescription);
            // Classify was never set on the error; reading it back through ArtiCheckInfo gives the
            // manual type.
            Assert.Equal(enumCheckErrorType.ArticialCheck, back.CheckError.Classify);
            Assert.Equal(5, back.LocateInfo.XMax);
            // The rectangle from (1,1) to (5,4) is 4 by 3, which gives area 12.
            Assert.Equal(12.0, ((IArea)back.LocateInfo.Element.Geometry).Area, 6);
        }

        [Fact]
        public void BookmarksAndDictionariesAreStoredAndFoundByName()
        {
            TestData.OpenTask(TestData.NewFolder(), "/nowhere/data.mdb", TestData.Scheme("方案"));
            IEnvelope env = new EnvelopeClass();
            // PutCoords takes xmin, ymin, xmax and ymax in that order, so XMax reads back as 30.
            env.PutCoords(10, 20, 30, 40);
            Assert.True(new BookMark { Name = "北部图斑", Desc = "复核", EnveLope = env }.Insert());
            // IsNameConfilc reports whether a stored bookmark already uses the given name.
            Assert.True(BookMark.IsNameConfilc("北部图斑"));
            Assert.False(BookMark.IsNameConfilc("南部图斑"));
            BookMark mark = BookMark.Select("").Single();
            Assert.Equal(30, mark.EnveLope.XMax);

            Assert.True(new CheckDicManager { DicKey = "DLBM", DicName = "地类编码" }.Add());
            // The detail rows are written with plain SQL and are tied to the dictionary only
            // through F_DICKEY.
            ApplicationUtility.GlobalDBHelper.DoSQL("INSERT INTO DicDetail (F_ID, F_COCE, F_NAME, F_DICKEY) VALUES (1, '011', '水田', 'DLBM')");
            ApplicationUtility.GlobalDBHelper.DoSQL("INSERT INTO DicDetail (F_ID, F_COCE, F_NAME, F_DICKEY) VALUES (2, '012', '水浇地', 'DLBM')");
            CheckDicManager dic = CheckDicManager.GetManagerByCode("DLBM");
            Assert.Equal("地类编码", dic.DicName);
            // The codes are sorted before comparing, so the test does not depend on the order in
            // which they load.
            Assert.Equal(new[] { "011", "012" }, dic.DicKeys.Select(k => k.DicCode).OrderBy(c => c).ToArray());
        }
    }
}
