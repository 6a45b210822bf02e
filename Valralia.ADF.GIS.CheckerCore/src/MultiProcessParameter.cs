/*
 * Holds what a master process passes for checking several tasks: its process ID, the list of task
 * paths, whether the catalog tree is being checked, and current and total counters. The PID and
 * the path list are fixed by the constructor, while the flag and the counters can be changed
 * later.
 */
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 多进程共享参数
    /// </summary>
    public class MultiProcessParameter
    {
        int _masterControlProcessID = 0;
        bool _isCheckCatalog = false;
        /// <summary>
        /// Stores the caller's list reference as given, so later changes to that list show through
        /// TaskPathList.
        /// </summary>
        IList<string> _taskPathList;
        int _currentCount = 0;
        int _allCount = 0;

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
        public IList<string> TaskPathList
        {
            get { return _taskPathList; }
        }

        /// <summary>
        /// 是否质量检查目录树
        /// </summary>
        public bool IsCheckCatalog
        {
            get { return _isCheckCatalog; }
            set { _isCheckCatalog = value; }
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
        /// 总数
        /// </summary>
        public int AllCount
        {
            get { return _allCount; }
            set { _allCount = value; }
        }

        /// <summary>
        /// 多进程共享参数类
        /// </summary>
        /// <param name="masterProcessId"></param>
        /// <param name="clerkStartupParameterList"></param>
        /// <param name="isCheckCatalog"></param>
        /// <param name="currentCount"></param>
        /// <param name="allCount"></param>
        public MultiProcessParameter(int masterProcessId, IList<string> clerkStartupParameterList, bool isCheckCatalog, int currentCount,
            int allCount)
        {
            _masterControlProcessID = masterProcessId;
            _taskPathList = clerkStartupParameterList;
            _isCheckCatalog = isCheckCatalog;
            _currentCount = currentCount;
            _allCount = allCount;
        }

        /// <summary>
        /// Leaves IsCheckCatalog false and both counters at 0.
        /// </summary>
        public MultiProcessParameter(int masterProcessId, IList<string> clerkStartupParameterList)
        {
            _masterControlProcessID = masterProcessId;
            _taskPathList = clerkStartupParameterList;
        }

        /// <summary>
        /// Leaves the PID at 0 and TaskPathList null, and neither can be set afterwards.
        /// </summary>
        public MultiProcessParameter()
        {
        }

    }
}
