/*
 * Declares the operations every check-task store must provide: list all tasks, save, delete, test
 * whether a task exists (by name, or within a task container), and attach a check scheme to a task
 * (returns whether that succeeded).
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI.Private.TaskMgr
{
    /// <summary>
    /// 检查任务管理器：读取、保存、删除检查任务。FileCheckTaskOper keeps them as .cktsk files.
    /// </summary>
    internal abstract class CheckTaskOper
    {
        public abstract List<CheckTask> GetAllTasks();
        public abstract bool SaveTask(CheckTask task);
        public abstract bool DeleteTask(CheckTask task);
        public abstract bool Exist(String taskName);
        public abstract bool Exist(CheckTask task, String taskContainerName);
        public abstract bool SetTaskChekcSchema(CheckTask task);
    }
}
