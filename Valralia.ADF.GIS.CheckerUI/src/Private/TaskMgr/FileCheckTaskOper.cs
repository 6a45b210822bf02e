/*
 * Stores check tasks as binary-serialized .cktsk files under one root folder, which defaults to a
 * CheckTasks folder beside the executable and is created if missing. Saving, deleting and the
 * container-aware existence check all place a task's file in a subfolder cut from the task's
 * WorkPath, starting at the container name. Loading walks the whole tree. The path helper for
 * tasks creates folders as it runs, so even a delete or an existence query can leave an empty
 * folder behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
namespace Valralia.ADF.GIS.CheckerUI.Private.TaskMgr
{
    /// <summary>
    /// 基于文件的检查任务管理器
    /// </summary>
    internal class FileCheckTaskOper : CheckTaskOper
    {
        private String _taskDirectory = String.Empty;
        public FileCheckTaskOper(String taskDirectory)
        {
            if (String.IsNullOrEmpty(taskDirectory))
            {
                _taskDirectory = Application.StartupPath + "\\CheckTasks";
            }
            else
            {
                _taskDirectory = taskDirectory;
            }

            if (!Directory.Exists(_taskDirectory))
            {
                Directory.CreateDirectory(_taskDirectory);
            }
        }

        public override List<Valralia.ADF.GIS.CheckerCore.CheckTask> GetAllTasks()
        {
            List<CheckerCore.CheckTask> taskList = new List<CheckerCore.CheckTask>();
            // AllDirectories is needed because SaveTask writes into container subfolders, not into
            // the root itself.
            string[] taskFileArr = Directory.GetFiles(_taskDirectory, "*.cktsk",SearchOption.AllDirectories);
            CheckerCore.CheckTask task = null;
            foreach (string taskFile in taskFileArr)
            {
                task = Valralia.ADF.GIS.CheckerCore.SerializationUtility.DeSerializationBin<CheckerCore.CheckTask >(taskFile);
                // Files that deserialize to null are skipped, so the list can hold fewer tasks
                // than there are .cktsk files.
                if (task != null)
                {
                    taskList.Add(task);
                }
            }
            return taskList;
        }

        public override bool DeleteTask(CheckerCore.CheckTask task)
        {
            string taskFile = GetTaskFileName(task,task.TaskContainerName);
            try
            {
                // File.Delete does not throw when the file is absent, so deleting a task that was
                // never saved still returns true. Other I/O failures, such as a locked file or
                // denied access, return false.
                File.Delete(taskFile);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override bool SaveTask(CheckerCore.CheckTask task)
        {
            string outputFile = GetTaskFileName(task,task.TaskContainerName);
            if (!Directory.Exists(Path.GetDirectoryName(outputFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(outputFile));
            }
            // The result is true whenever the serializer call returns without throwing. Nothing
            // here checks the written file.
            CheckerCore.SerializationUtility.SerializationBin(task, outputFile);
            return true;
        }

        public override bool Exist(String taskName)
        {
            string taskFile = GetTaskFileName(taskName);
            // For taskName "A", this first checks root\A.cktsk, then looks for an A.cktsk in any
            // subfolder. A task saved under any container therefore counts as existing.
            if (File.Exists(taskFile) || Directory.GetFiles(_taskDirectory, Path.GetFileName(taskFile), SearchOption.AllDirectories).Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public override bool Exist(CheckerCore.CheckTask task,String taskContainerName)
        {
            string taskFile = GetTaskFileName(task,taskContainerName);
            if (File.Exists(taskFile))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool SetTaskChekcSchema(CheckerCore.CheckTask task)
        {
            // This only reports whether the task already carries a scheme; nothing is assigned.
            if (task.Scheme == null)
            {
                return false;
            }
            return true;
        }


        private String GetTaskFileName(String taskName)
        {
            // The trailing backslash is trimmed so that a root given as "C:\T\" yields
            // "C:\T\A.cktsk", not a doubled separator.
            return _taskDirectory.TrimEnd(new char[] { '\\' }) + "\\" + taskName + ".cktsk";
        }

        /// <summary>
        /// 获取任务对应文件名
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="taskContainerName"></param>
        /// <returns></returns>
        private String GetTaskFileName(String taskName,String taskContainerName)
        {
            // This builds root\container\name.cktsk without reading a WorkPath and without
            // creating folders.
            return _taskDirectory.TrimEnd(new char[] { '\\' }) + "\\" + taskContainerName + "\\" + taskName + ".cktsk";
        }

        /// <summary>
        /// 获取任务对应文件名
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private String GetTaskFileName(CheckerCore.CheckTask task,String taskContainerName)
        {
            string folderName = _taskDirectory.TrimEnd(new char[] { '\\' });
            // Given WorkPath "D:\Data\Proj1\Sub" and container "Proj1", the tail "Proj1\Sub" is
            // used, so the file becomes root\Proj1\Sub\Name.cktsk. The first match wins. If the
            // container name does not occur in WorkPath, IndexOf returns -1 and Substring throws.
            string tempFolderPath = task.WorkPath.Substring(task.WorkPath.IndexOf(taskContainerName));
            string totalPath = Path.Combine(folderName,tempFolderPath);
            if(!Directory.Exists(totalPath))
            {
                Directory.CreateDirectory(totalPath);
            }
            return totalPath + "\\" + task.Name + ".cktsk";
        }
    }
}
