/*
 * Declares progress and log notification events for edge matching; their handlers receive only the
 * event arguments, with no sender.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    public interface IMatchEdgeNotifyEvents
    {
        /// <summary>
        /// 矫边进度通知事件
        /// </summary>
        event ProgressInfoNotifyEventHandler ProgessInfoNotify;

        /// <summary>
        /// 矫边日志通知事件
        /// </summary>
        event LogInfoNotifyEventHandler LogInfoNotify;
    }

    #region event
    
    public delegate void ProgressInfoNotifyEventHandler(ProgressEventArgs proArgs);
    public delegate void LogInfoNotifyEventHandler(LogEventEventArgs logArgs);

    #endregion
}
