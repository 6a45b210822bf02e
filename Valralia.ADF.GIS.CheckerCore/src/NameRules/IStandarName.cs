using System;

namespace Valralia.ADF.GIS.CheckerCore.NameRules
{
    /// <summary>
    /// No explicit values: Scale500 is 0 and Unknow is 8, so an unassigned field reads as Scale500,
    /// not Unknow.
    /// </summary>
    public enum enumMapScale
    {
        Scale500,// 500比例尺
        Scale2000, //2000比例尺
        Scale5000,//5000比例尺
        Scale1M,//1:1万
        Scale25M,//1:2.5万
        Scale1W,//1:10万
        Scale50W,//1:50万
        Scale100W,//1:100万
        Unknow
    }
    /// <summary>
    /// MapType11 is 0 and MapType99 is 9; the numeric suffixes in the names are not the values.
    /// </summary>
    public enum enumMapType
    {
	    MapType11, //1：5百
        MapType12,//1：一千
        MapType13,  //1：五千
        MapType14,  //一万
        MapType15,  //2.5万
        MapType16,  //5万
        MapType24, //1:25万
        MapType25, //1：50万
        MapType26,  //1：100万
        MapType99 //未知
    }
    //地图结构类型扩展
    public enum enumMapPartType
    {
        //全零代码，以西经180°～180°为第一列，北纬84°～80°为第一行，按经差8°纬差4°分幅,然后再进行全球八叉树编码
        enumSuperMapCode,
        //按照地理范围分幅，以逻辑码作为分幅名
        enumLogicalCode,
        //最基本的按照经纬度分幅名方式
        enumGeographyMapCode
    }

    public interface IStandarName
    {
        Boolean MatchScale(enumMapScale scale);

        enumMapPartType MapCodeType
        {
            set;
            get;
        }
        enumMapType MapType
        {
            set;
            get;
        }
    }
}
