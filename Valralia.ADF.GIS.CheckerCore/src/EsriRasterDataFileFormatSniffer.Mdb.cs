/*
 * Sets the inherited sniffer to look only for *.mdb files.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    public class EsriMdbFormat:EsriRasterDataFileFormatSniffer
    {
        public EsriMdbFormat()
        {
            this.NecessaryFileExtensions = new string[]{
                "*.mdb"
            };       
        }
    }   
}
