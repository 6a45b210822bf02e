/*
 * Defines a raster format whose necessary file extensions are .bil and .hdr.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    public class EsriBilFormat : EsriRasterDataFileFormatSniffer
    {
        public EsriBilFormat()
        {
            base.NecessaryFileExtensions = new string[] { ".bil", ".hdr" };
        }
    }
}
