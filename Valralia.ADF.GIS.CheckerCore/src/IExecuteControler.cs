namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 调用外部复杂插件对象控制接口
    /// </summary>
    public interface IExecuteControler
    {
        /// <summary>
        /// 启动执行
        /// </summary>
        void Start();
        /// <summary>
        /// 暂停执行
        /// </summary>
        void Pause();
        /// <summary>
        /// 继续执行
        /// </summary>
        void Continue();
        /// <summary>
        /// 停止执行
        /// </summary>
        void Stop();
        /// <summary>
        /// 接受到的进度日志消息
        /// </summary>
        /// <param name="processId">外部处理进程ID</param>
        /// <param name="message">外部处理进程日志消息</param>
        void SendMessage(int processId, string message);
    }
}
