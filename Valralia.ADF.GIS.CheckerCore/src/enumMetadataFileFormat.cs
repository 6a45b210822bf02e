/*
 * Metadata export formats. The codes do not follow declaration order: MDB is 2 and XML is 3.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 元数据导出类型
    /// </summary>
    [Serializable]
    public enum enumMetadataFileFormat
    {
        enumMetadataFileFormatTXT = 0,
        enumMetadataFileFormatExcel = 1,
        enumMetadataFileFormatXML =3,
        enumMetadataFileFormatMDB=2
    }
}
