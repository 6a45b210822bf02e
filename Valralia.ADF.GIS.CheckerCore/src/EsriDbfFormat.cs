/*
 * Describes the DBF format as a dataset that needs a .dbf file, with detection inherited from the
 * raster file-format sniffer base.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// DBF dataset
    /// </summary>
    public class EsriDbfFormat : EsriRasterDataFileFormatSniffer
    {
        public EsriDbfFormat()
        {
            NecessaryFileExtensions = new string[] { ".dbf"};
        }
    }
}
