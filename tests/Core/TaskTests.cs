/*
 * Checks the two ways a CheckTask is kept. One way writes it as a binary .cktsk file under its
 * work folder and reads it back. The other stores it as a row in a copy of the template Tasks.mdb.
 * The first test starts from a task that RunCheckTests has already checked. The second inserts,
 * updates, fetches, queries and deletes one row through ApplicationUtility.SystemDBHelper, after
 * InitSystemDB has run on the copy.
 */
using System.IO;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Xunit;

namespace Valralia.Tests.Core
{
    /// <summary>A checked task saved to its .cktsk and read back; its scheme found from the task folder.</summary>
    public class TaskTests
    {
        [Fact]
        public void CheckedTaskSavesToCktskAndLoadsBack()
        {
            CheckTask task = RunCheckTests.CheckedTask(out string root);
            // file starts null and is passed by ref. The save writes the path it used into it, and
            // the deserialization below reads that path.
            string file = null;
            Assert.True(new CheckTaskContainer().SaveTask2File(task, ref file));
            Assert.True(File.Exists(Path.Combine(root, "work", "质检任务_T1", "T1.cktsk")));

            CheckTask loaded = SerializationUtility.DeSerializationBin<CheckTask>(file);
            Assert.Equal("T1", loaded.Name);
            Assert.True(loaded.HasAutoChecked);
            Assert.Equal(1, loaded.Version);
            Assert.Equal(2, loaded.DataObjectLst.Count);
            Assert.Equal("1001", loaded.Scheme.CheckItems[0].CheckItemCode);

            // This fresh task gets only a name and the saved task's folder. Its Scheme is still
            // "方案", so the scheme is found from the folder, not carried in the object.
            CheckTask reopened = new CheckTask { Name = "T1" };
            reopened.taskFolder = task.GetTaskFolder();
            Assert.Equal("方案", reopened.Scheme.Name);
        }
    
        [Fact]
        public void TaskRowIsStoredUpdatedFoundAndDeletedInTasksMdb()
        {
            string tasks = Path.Combine(TestData.NewFolder(), "Tasks.mdb");
            File.Copy(Path.Combine(SystemPathUtility.TemplateFolder, "Tasks.mdb"), tasks);
            Assert.True(CommonUtil.InitSystemDB(tasks));
            var db = ApplicationUtility.SystemDBHelper;
            // The name holds a single quote and Chinese text, so the read-back checks that Insert
            // and Update store it unchanged.
            CheckTask task = new CheckTask { Name = "农田'一期", WorkPath = "D:\\work", Creator = "张三", CreationTime = new System.DateTime(2024, 5, 1, 8, 30, 0), Marked = true };
            Assert.True(task.Insert(db));
            task.Version = 3;
            task.HasAutoChecked = true;
            Assert.True(task.Update(db));

            CheckTask back = CheckTask.GetCheckTask(db, task.ID);
            Assert.Equal("农田'一期", back.Name);
            Assert.Equal("D:\\work", back.WorkPath);
            Assert.Equal(3, back.Version);
            Assert.True(back.Marked);
            Assert.Equal(new System.DateTime(2024, 5, 1, 8, 30, 0), back.CreationTime);
            // The filter uses the Access wildcard '*'. After the delete the same query returns
            // null rather than an empty collection.
            Assert.Single(CheckTask.GetCheckTasks(db, "F_NAME LIKE '农田*'"));
            Assert.True(back.Delete(db));
            Assert.Null(CheckTask.GetCheckTasks(db, "F_NAME LIKE '农田*'"));
        }
    }
}
