namespace Valralia.ADF.GIS.CheckerCore.Checker
{
    /// <summary>
    /// Read-only summary: no setters, so the counts and text are fixed by the implementation.
    /// </summary>
    public interface ICheckErrorSummarize
    {
        /// <summary>  
        /// 错误个数
        /// </summary>  
        int TotalErros
        {
            get;
        }
        /// <summary>  
        /// 异常情况个数
        /// </summary>  
        int Exceptions
        {
            get;
        }
        /// <summary>  
        /// 总结
        /// </summary>  
        string SummarizeInfo
        {
            get;
        }
    }
}
