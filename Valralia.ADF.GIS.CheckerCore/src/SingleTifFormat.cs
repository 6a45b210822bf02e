/*
 * Recognises a lone TIFF raster by requiring only the .tif extension, with no companion world
 * file.
 */
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 单独的Tif格式鉴别类，常规的Tif格式包括world文件的Tif格式；这里是指单独的Tif文件
    /// </summary>
    public class SingleTifFormat : EsriRasterDataFileFormatSniffer
    {
        #region 公开方法
        /// <summary>
        /// 构造单独的Tif格式鉴别类
        /// </summary>
        public SingleTifFormat()
        {
            NecessaryFileExtensions = new string[] { ".tif" };
        }

        #endregion
    }
}
