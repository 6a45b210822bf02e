/*
 * Runs start-up in the main form's order and checks what each step leaves behind, then opens the
 * template databases. The second test shows that a failed InitDB leaves the earlier global helper
 * in place.
 */
using System.IO;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Xunit;

namespace Valralia.Tests.Core
{
    /// <summary>Start-up as the main form runs it: system folders, metadata parser config, runtime, databases.</summary>
    public class StartupTests
    {
        [Fact]
        public void StartUpMakesFoldersParserConfigRuntimeAndOpensDatabases()
        {
            // A stale file is placed in the temp folder; it must be gone after start-up.
            Directory.CreateDirectory(SystemPathUtility.TempFolder);
            File.WriteAllText(SystemPathUtility.TempFolder + "/old.tmp", "x");

            SystemPathUtility.EnsureSysDirectorys();
            MetadataFileParserConfigInitCls.Init();
            ApplicationUtility.InitObject(enumApplicationMode.RuntimeMode);

            foreach (string dir in new[] { SystemPathUtility.SchemeFolder, SystemPathUtility.TaskFolder, SystemPathUtility.QualityModelFolder, SystemPathUtility.TemplateFolder })
                Assert.True(Directory.Exists(dir), dir);
            Assert.Empty(Directory.GetFiles(SystemPathUtility.TempFolder));
            // Text files use the default parser, while the written config names the excel metadata
            // parser.
            Assert.True(MetadataFileParserConfigUtil.IsTextDefaultParser());
            Assert.Contains("excelformatmetadatafilepaser", File.ReadAllText(SystemPathUtility.XmlConfigFilePath));
            Assert.NotNull(ApplicationUtility.CurrentRuntime);

            string root = TestData.NewFolder();
            string error = Path.Combine(root, "error.mdb");
            // InitDB is given a copy of the template error.mdb, which holds no errors.
            File.Copy(Path.Combine(SystemPathUtility.TemplateFolder, "error.mdb"), error);
            Assert.True(CommonUtil.InitDB(error));
            Assert.Equal(0, new CheckErrorDAL().SelectCount(""));
            Assert.True(CommonUtil.InitSystemDB(Path.Combine(SystemPathUtility.TemplateFolder, "Tasks.mdb")));
            Assert.True(ApplicationUtility.SystemDBHelper.TableExists("TBCHECK_SCHEME"));
        }

        [Fact]
        public void InitDBOnAMissingFileKeepsTheGlobalHelper()
        {
            string root = TestData.NewFolder();
            string error = Path.Combine(root, "error.mdb");
            File.Copy(Path.Combine(SystemPathUtility.TemplateFolder, "error.mdb"), error);
            Assert.True(CommonUtil.InitDB(error));
            var helper = ApplicationUtility.GlobalDBHelper;
            // Pointing InitDB at a file that does not exist returns false and keeps the helper
            // opened on the copy as the same instance.
            Assert.False(CommonUtil.InitDB(Path.Combine(root, "none.mdb")));
            Assert.Same(helper, ApplicationUtility.GlobalDBHelper);
        }
    }
}
