using System;
using System.ComponentModel;

namespace Valralia.ADF.GIS.Utility
{
    /// <summary>
    /// Map scales. The parts spell the same scale several ways; such members share one value, and the
    /// first member of each value carries its display text.
    /// </summary>
    [Serializable]
    public enum enumMapScale
    {
        [Description("未知")] enumNULL = 0,
        [Description("1:500")] H005 = 1,
        [Description("1:1000")] EMS_1000 = 2, K001 = 2,
        [Description("1:2000")] EMS_2000 = 3, K002 = 3, scale_2000 = 3, em1_2000000 = 3,
        [Description("大比例尺")] emsLarge = 4,
        [Description("1:100万")] enumMS_1000000 = 5, Scale_100WM = 5,
        [Description("1:50万")] enumMS_500000 = 6, Scale_50w = 6, scale_50w = 6,
        [Description("1:25万")] enumMS_250000 = 7, W025 = 7, Scale_25w = 7, scale_25w = 7, em1_250 = 7,
        [Description("1:10万")] enumMS_100000 = 8, Scale_10W = 8,
        [Description("1:5万")] enumMS_50000 = 9, K050 = 9, Scale5W = 9, Scale_5W = 9,
        [Description("1:2.5万")] enumMS_25000 = 10, Scale_2_5W = 10,
        [Description("1:1万")] enumMS_10000 = 11, K010 = 11, Scale1W = 11, Scale_1W = 11, Scale10000 = 11,
        [Description("1:5000")] enumMS_5000 = 12, H050 = 12, Scale_5000 = 12,
    }

    /// <summary>Geodetic datums (geographic coordinate systems).</summary>
    [Serializable]
    public enum enumDatum
    {
        [Description("北京1954坐标系")] enumBEIJING1954 = 0, BeiJing1954 = 0,
        [Description("西安1980坐标系")] enumXIAN1980 = 1, eDatumXIANSYSTEM = 1,
        [Description("2000国家大地坐标系")] enumCGCS2000 = 2,
        [Description("自定义坐标系")] enumCUSTOM = 3,
    }

    /// <summary>Projection types.</summary>
    [Serializable]
    public enum enumPrjType
    {
        [Description("高斯-克吕格投影")] eGaussProjection = 0,
    }

    /// <summary>
    /// Zone types of a Gauss projection: 1 = 3° zone with the zone number before the false easting,
    /// 2 = 3° zone without it, 3 = 6° zone with it, 4 = 6° zone without it.
    /// </summary>
    [Serializable]
    public enum enumZoneType
    {
        [Description("3度带(加带号)")] eZoneType1 = 1,
        [Description("3度带(不加带号)")] eZoneType2 = 2,
        [Description("6度带(加带号)")] eZoneType3 = 3,
        [Description("6度带(不加带号)")] eZoneType4 = 4,
    }
}
