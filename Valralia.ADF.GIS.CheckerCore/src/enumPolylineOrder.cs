/*
 * Five ordering codes: None is 0, and the four endpoint pairings run from 1 to 4.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 多线排序顺序
    /// </summary>
    public enum enumPolylineOrder
    {
        enumNone = 0,
        enumFrom2To = 1,
        enumTo2From = 2,
        enumFrom2From = 3,
        enumTo2To = 4
    }
}
