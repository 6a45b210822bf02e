/*
 * Serializable description of expected raster data: the spatial reference as WKT text, the map
 * scale, the accepted ESRI formats and the raster type. Each property wraps a field with no
 * checks, and the format list stays null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
   public class RasterDataModel
    {
        public RasterDataModel()
        {
        }
        /// <summary>
        /// 数据空间参考
        /// </summary>
        private string _sptReferenceWkt;

        public string SptReferenceWkt
        {
            get { return _sptReferenceWkt; }
            set { _sptReferenceWkt = value; }
        }
        /// <summary>
        /// 数据比例尺
        /// </summary>
        private Valralia.ADF.GIS.Utility.enumMapScale scale;

        public Valralia.ADF.GIS.Utility.enumMapScale Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        /// <summary>
        /// 数据格式
        /// </summary>
        private List<enumEsriDemFormat> _formatType;

        /// <summary>
        /// The setter stores the list reference itself, so later changes to the caller's list show
        /// up here.
        /// </summary>
        public List<enumEsriDemFormat> FormaType
        {
            get { return _formatType; }
            set { _formatType = value; }
        }
        
        /// <summary>
        /// 栅格数据类型
        /// </summary>
        private enumRasterType _rasterDataType;

        public enumRasterType RasterDataType
        {
            get { return _rasterDataType; }
            set { _rasterDataType = value; }
        }
    }
}
