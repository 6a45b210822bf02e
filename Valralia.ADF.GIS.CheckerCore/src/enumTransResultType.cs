namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 转换结果
    /// </summary>
    public enum enumTransResultType
    {
        /// <summary>
        /// 未开始进行
        /// </summary>
        enumTransNotBegin = 0,
        /// <summary>
        /// 部分转换成功
        /// </summary>
        enumTransPartialSuccess = 1,
        /// <summary>
        /// 全部转换成功，但有错误
        /// </summary>
        enumTransCompleteWithError = 2,
        /// <summary>
        /// 全部转换成功
        /// </summary>
        enumTransCompleteSuccess = 3
    }
}
