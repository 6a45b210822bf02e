/*
 * Holds three values for an adjacent map sheet: its number, its storage path and an
 * enumMapIDPositionType position. The constructor sets all three, and the properties let callers
 * replace any of them later with no checks. The file also defines EsriTifFormat, a subclass of
 * EsriRasterDataFileFormatSniffer whose only work is to set the extensions it requires.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using Valralia.ADF.MIS.Utility.PubFunc;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.PubInfoObj;
using Valralia.ADF.MIS.Core;
using Valralia.ADF.GIS.DataDictionary;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.DataSourcesRaster;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 相接图幅编号信息。
    /// </summary>
    public class AdjacentMapNoInfo
    {
        /// <summary>
        /// 相接图幅编号。
        /// </summary>
        private string _adjacentMapNo;
        /// <summary>
        /// 相接图幅编号。
        /// </summary>
        public string AdjacentMapNo
        {
            get { return _adjacentMapNo; }
            set { _adjacentMapNo = value; }
        }

        /// <summary>
        /// 相接图幅存储路径。
        /// </summary>
        private string _adjacentMapNoPath;
        /// <summary>
        /// 相接图幅存储路径。
        /// </summary>
        public string AdjacentMapNoPath
        {
            get { return _adjacentMapNoPath; }
            set { _adjacentMapNoPath = value; }
        }

        /// <summary>
        /// 图幅号位置参数。
        /// </summary>
        private enumMapIDPositionType _posType;
        /// <summary>
        /// 图幅号位置参数。
        /// </summary>
        public enumMapIDPositionType PosType
        {
            get { return _posType; }
            set { _posType = value; }
        }

        /// <summary>
        /// AdjacentMapNoInfo构造函数。
        /// </summary>
        /// <param name="adjacentMapNo">图幅名称。</param>
        /// <param name="adjacentMapNoPath">图幅路径。</param>
        /// <param name="posType">图幅号位置参数。</param>
        public AdjacentMapNoInfo(string adjacentMapNo, string adjacentMapNoPath, enumMapIDPositionType posType)
        {
            // Assigns through the property setters, which do no validation, so null or empty
            // arguments are stored exactly as given.
            this.AdjacentMapNo = adjacentMapNo;
            this.AdjacentMapNoPath = adjacentMapNoPath;
            this.PosType = posType;
        }

      
    }

    /// <summary>
    /// Declares no behaviour of its own; whatever sniffing happens comes from the base class and
    /// works on the extension list set below.
    /// </summary>
    public class EsriTifFormat : EsriRasterDataFileFormatSniffer
    {
        public EsriTifFormat()
        {
            // Names the image file and its .tfw world file as the pair this format needs, in that
            // order.
            this.NecessaryFileExtensions = new string[] { ".tif", ".tfw" };
        }

    }

}
