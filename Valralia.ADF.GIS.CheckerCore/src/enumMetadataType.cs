/*
 * Metadata categories coded 0 to 4, with Other as the last value.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 元数据类型
    /// </summary>
    [Serializable]
    public enum enumMetadataType
    {
        enumMetadataTypeDLG = 0,
        enumMetadataTypeDOM = 1,
        enumMetadataTypeDEM = 2,
        enumMetadataTypeDRG=3,
        enumMetadataTypeOther=4
    }
}
