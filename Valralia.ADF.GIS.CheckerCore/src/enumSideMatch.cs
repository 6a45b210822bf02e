namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 线匹配的匹配方式
    /// </summary>
    public enum enumSideMatch
    {
        /// <summary>
        /// 两边都有匹配
        /// </summary>
        enumBothSides,
        /// <summary>
        /// 不区分左右比较
        /// </summary>
        enumAll
    }
}
