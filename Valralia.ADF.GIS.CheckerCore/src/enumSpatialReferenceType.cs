/*
 * Coordinate system kind. Its first member, unkown, gets value zero and is therefore the default.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 坐标系统类型，用于语句定义的时候密度类型是投影坐标还是地理坐标。
    /// </summary>
    public enum enumSpatialReferenceType
    {
        unkown,
        projectCordinateSystem,
        GeographyCordinateSystem
    }
}
