/*
 * Serializable bundle of shared state for running check items across processes. It holds the
 * master process ID fixed at construction, the task and its path, the spatial reference used on
 * import, the item list, and progress counters. All members are plain fields without locking, so
 * the counters show only whatever updates callers apply to this instance.
 */
using System;
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 多线程执行检查项-共享参数
    /// </summary>
    [Serializable]
    public class CheckItemMultiProcessParameter
    {
        int _masterControlProcessID = 0;
        string _taskPath;
        CheckTask _task;
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        string _spatialRef = string.Empty;
        List<CheckItem> _lstCheckItem;
        int _allCount = 0;
        /// <summary>
        /// CurrentCount, SuccessCount and ErrorCount are set independently; nothing here keeps
        /// success plus error equal to the current count.
        /// </summary>
        int _currentCount = 0;
        int _successCount = 0;
        int _errorCount = 0;

        /// <summary>
        /// 主控进程PID
        /// </summary>
        public int MasterControlProcessID
        {
            get { return _masterControlProcessID; }
        }

        /// <summary>
        /// 任务路径
        /// </summary>
        public string TaskPath
        {
            get { return _taskPath; }
        }

        public CheckTask Task
        {
            get { return _task; }
            set { _task = value; }
        }

        /// <summary>
        /// 导入时的空间参考
        /// </summary>
        public string SpatialRef
        {
            get { return _spatialRef; }
            set { _spatialRef = value; }
        }

        /// <summary>
        /// 检查项集合
        /// </summary>
        public List<CheckItem> LstCheckItem
        {
            get { return _lstCheckItem; }
            set { _lstCheckItem = value; }
        }

        /// <summary>
        /// 全部
        /// </summary>
        public int AllCount
        {
            get { return _allCount; }
            set { _allCount = value; }
        }

        /// <summary>
        /// 当前计数
        /// </summary>
        public int CurrentCount
        {
            get { return _currentCount; }
            set { _currentCount = value; }
        }

        /// <summary>
        /// 成功的执行数量
        /// </summary>
        public int SuccessCount
        {
            get { return _successCount; }
            set { _successCount = value; }
        }

        /// <summary>
        /// 未执行或执行错误的数量
        /// </summary>
        public int ErrorCount
        {
            get { return _errorCount; }
            set { _errorCount = value; }
        }

        /// <summary>
        /// 多进程共享参数类
        /// </summary>
        /// <param name="masterProcessId"></param>
        public CheckItemMultiProcessParameter(int masterProcessId)
        {
            _masterControlProcessID = masterProcessId;
        }

        /// <summary>
        /// Leaves MasterControlProcessID at 0, and that property has no setter to change it later.
        /// </summary>
        public CheckItemMultiProcessParameter()
        {
        }

    }
}
