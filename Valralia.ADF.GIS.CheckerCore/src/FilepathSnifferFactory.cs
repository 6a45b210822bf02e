/*
 * Maps an enumEsriDemFormat value to a new file-format sniffer object, and callers then use it
 * through IFilepathSniffer. Each call creates a fresh instance, so sniffers are not shared between
 * callers. Any value without a case, including ones added to the enum later, falls through to the
 * default branch and yields null, so callers must check the result before use.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 鉴别类工厂
    /// </summary>
    public class FilepathSnifferFactory
    {
        /// <summary>
        /// 创建鉴别类
        /// </summary>
        /// <param name="format">输入输出的数据文件的格式</param>
        /// <returns>鉴别类</returns>
        public static IFilepathSniffer CreateSniffer(enumEsriDemFormat format)
        {
            IFilepathSniffer sniffer = null;
            switch (format)
            {
                case enumEsriDemFormat.enumArcInfoAsciiGrid:
                    {
                        sniffer = new EsriArcinfoAsciiGridFormat();
                        break;
                    }
                case enumEsriDemFormat.enumArcInfoGrid:
                    {
                        sniffer = new EsriArcinfoGridFormat();
                        break;
                    }
                case enumEsriDemFormat.enumBil:
                    {
                        sniffer = new EsriBilFormat();
                        break;
                    }
                case enumEsriDemFormat.enumDem:
                    {
                        sniffer = new EsriDemFormat();
                        break;
                    }
                case enumEsriDemFormat.enumImg:
                    {
                        sniffer = new EsriImgFormat();
                        break;
                    }
                case enumEsriDemFormat.enumTif:
                    {
                        sniffer = new EsriTifFormat();
                        break;
                    }
                // The enum member is spelled euumSingleTif. It selects SingleTifFormat, which
                // needs only a .tif file, while enumTif selects EsriTifFormat.
                case enumEsriDemFormat.euumSingleTif:
                    {
                        sniffer = new SingleTifFormat();
                        break;
                    }
                case enumEsriDemFormat.enumShapefile:
                    {
                        sniffer = new EsriShapeFormat();
                        break;
                    }
                case enumEsriDemFormat.enumDbf:
                    {
                        sniffer = new EsriDbfFormat();
                        break;
                    }
                case enumEsriDemFormat.enumMdb:
                    {
                        sniffer = new EsriMdbFormat();
                        break;
                    }
                case enumEsriDemFormat.enumVct:
                    {
                        sniffer = new EsriVCTFormat();
                        break;
                    }
                // An unknown format returns null rather than throwing.
                default:
                    break;
            }

            // Null here means the format has no sniffer.
            return sniffer;
        }
    }
}
