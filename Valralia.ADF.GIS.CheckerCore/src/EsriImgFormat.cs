/*
 * Configures the inherited ESRI raster data file sniffer to require files matching "*.img".
 */
using Valralia.ADF.MIS.RasterAccess;

namespace Valralia.ADF.GIS.CheckerCore
{
    class EsriImgFormat:EsriRasterDataFileFormatSniffer
    {
        public EsriImgFormat()
        {
            this.NecessaryFileExtensions = new string[1] { "*.img" };
        }
    }
}
