using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Call SetSnifferDirectory first; GetFilepathList returns the paths found for that directory.
    /// </summary>
    public interface IFilepathSniffer
    {
        /// <summary>
        /// 设置侦察文件路径
        /// </summary>
        /// <param name="snifferPath">待侦察文件路径</param>
        void SetSnifferDirectory(string snifferPath);

        /// <summary>
        /// 获取侦察到的文件路径列表（侦察结果）
        /// </summary>
        /// <returns>侦察到的文件路径列表</returns>
        IList<string> GetFilepathList();
    }
}
