namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 多进程传递参数类
    /// </summary>
    public class MultiProcessParameter
    {

        /// <summary>
        /// 多进程管理进程的ID
        /// </summary>
        public int MasterControlProcessID { get; set; }

        /// <summary>
        /// Task paths to check. When this is null, the serialized string carries no path segments
        /// after the four fixed values.
        /// </summary>
        public System.Collections.Generic.IList<string> TaskPathList { get; set; }

        public bool IsCheckCatalog { get; set; }

        public int CurrentCount { get; set; }

        public int AllCount { get; set; }

        /// <summary>
        /// Values are stored as given; the path list is kept by reference.
        /// </summary>
        public MultiProcessParameter(int masterControlProcessID, System.Collections.Generic.IList<string> taskPathList, bool isCheckCatalog, int curCount, int allCount)
        {
            this.MasterControlProcessID = masterControlProcessID;
            this.TaskPathList = taskPathList;
            this.IsCheckCatalog = isCheckCatalog;
            this.CurrentCount = curCount;
            this.AllCount = allCount;
        }
    }
}
