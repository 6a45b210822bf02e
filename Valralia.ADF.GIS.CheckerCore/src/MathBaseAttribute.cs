using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 地图坐标系类
    /// </summary>
    [Serializable()]
    public class MathBaseAttribute
    {
        //是否为地理坐标系
        public bool IsGeographicCoordinateSystem = false;
        //带号
        public int ZoneNumber = 0;
        //坐标系类型
        public string CoordinateSystem = "X80";
        //投影方法
        public string Projection = "G";
        //分带方式
        public string Zone = "3D";
    } 
}
