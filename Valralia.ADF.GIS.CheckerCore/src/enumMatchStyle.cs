namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 抽稀的匹配方式.
    /// </summary>
    public enum enumMatchStyle
    {
        /// <summary>
        /// 自动匹配
        /// </summary>
        enumAuto,
        /// <summary>
        /// 手动匹配
        /// </summary>
        enumManual,
        /// <summary>
        /// 自动抽稀后,再进行手工处理
        /// </summary>
        enumAutoAndManual,
        /// <summary>
        /// 已经匹配关系
        /// </summary>
        enumBeforeHand
    };
}
