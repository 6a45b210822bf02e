/*
 * Maps display labels to raster format values, filled once by the static constructor with six
 * entries. The getter hands out the shared dictionary itself, so changes made by any caller are
 * seen by all.
 */
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 支持的栅格数据类型
    /// </summary>
    public static class SurportRasterType
    {
        private static IDictionary<string, enumEsriDemFormat> _types;

        /// <summary>
        /// 初始化栅格数据类型
        /// </summary>
        static SurportRasterType()
        {
            // 初始化栅格数据格式
            _types = new Dictionary<string, enumEsriDemFormat>();
            // Each label is a key. Dictionary.Add throws on a duplicate key, which would make the
            // type initializer fail.
            _types.Add("Grid格式", enumEsriDemFormat.enumArcInfoGrid);
            _types.Add("Ascii格式", enumEsriDemFormat.enumArcInfoAsciiGrid);
            _types.Add("Img格式", enumEsriDemFormat.enumImg);
            _types.Add("Bil格式", enumEsriDemFormat.enumBil);
            _types.Add("Dem格式", enumEsriDemFormat.enumDem);
            _types.Add("Tif格式", enumEsriDemFormat.enumTif);
        }

        /// <summary>
        /// 栅格数据类型序列
        /// </summary>
        public static IDictionary<string, enumEsriDemFormat> MyProperty
        {
            get { return SurportRasterType._types; }
        }
    }
}
