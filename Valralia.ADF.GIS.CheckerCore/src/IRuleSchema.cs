namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 检查任务使用的规则方案；任务释放时一并释放。
    /// </summary>
    public interface IRuleSchema
    {
        /// <summary>
        /// The only member, so a schema is handled here just as something to release.
        /// </summary>
        void Release();
    }
}
