/*
 * Event argument types that carry check progress, log messages, the end of a task and messages
 * from geoprocessing tools to subscribers. Each type only holds values, set through its
 * constructor or its properties.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>进度事件参数：总数、当前值、消息、是否结束</summary>
    public class ProgressEventArgs : EventArgs
    {
        public int Count { get; set; }
        public int CurrentValue { get; set; }
        /// <summary>
        /// Message starts empty rather than null, so a handler can show or append it without a null
        /// check.
        /// </summary>
        public string Message { get; set; } = string.Empty;
        public bool Finish { get; set; }
    }

    /// <summary>日志事件参数</summary>
    public class LogEventEventArgs : EventArgs
    {
        public LogEventEventArgs() { Message = string.Empty; }
        /// <summary>
        /// IsException marks the message as an error report. The parameterless constructor leaves
        /// it false and sets Message to an empty string, not null.
        /// </summary>
        public LogEventEventArgs(string message, bool isException) { Message = message; IsException = isException; }
        public string Message { get; set; }
        public bool IsException { get; set; }
    }

    /// <summary>任务检查结束的日志事件参数</summary>
    public class TaskFininshedLogEventArgs : LogEventEventArgs
    {
        /// <summary>
        /// The finished CheckTask travels with the message, so a handler can tell which task ended.
        /// </summary>
        public TaskFininshedLogEventArgs(string message, CheckTask task, bool isException) : base(message, isException) { Task = task; }
        public CheckTask Task { get; set; }
    }

    /// <summary>空间分析工具消息</summary>
    public class GPMessageEventArgs : EventArgs
    {
        public GPMessageEventArgs(string message) { Message = message; }
        public string Message { get; private set; }
    }

    /// <summary>空间分析工具开始执行</summary>
    public class GPPreToolExecuteEventArgs : EventArgs
    {
        public GPPreToolExecuteEventArgs(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>空间分析工具执行结束</summary>
    public class GPPostToolExecuteEventArgs : EventArgs
    {
        public GPPostToolExecuteEventArgs(string name, int result) { Name = name; Result = result; }
        public string Name { get; private set; }
        public int Result { get; private set; }
    }
}
