/*
 * Declares *.dem as the file extension its base EsriRasterDataFileFormatSniffer requires to
 * recognise an ESRI DEM raster.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    using System.Runtime.CompilerServices;

    internal class EsriDemFormat : EsriRasterDataFileFormatSniffer
    {
        public EsriDemFormat()
        {
            string[] strArray1 = new string[] { "*.dem" };
            base.NecessaryFileExtensions = strArray1;
        }
    }
}
