namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 通知保存事件类型
    /// </summary>
    public enum enumOpType
    {
        /// <summary>
        /// Add is 0, so an unassigned operation reads as an addition.
        /// </summary>
        Add,//增
        Delete,//删
        Edit,//更新
    }
    /// <summary>
    /// 通知保存事件的代理
    /// </summary>
    /// <param name="opType">操作类型</param>
    public delegate void NotifySaveEventHandler(enumOpType opType);
}
