/*
 * Lists the kinds of match error with explicit codes 0 to 6. The explicit values keep the numbers
 * stable even if members are reordered.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 匹配错误类型枚举
    /// </summary> 
    public enum enumMatchErrorType
    {
        enumDifferAttributes = 0,
        enumBeyondTolerance = 1,
        enumNoFeature = 2,
        /// <summary>
        ///面与面二者出现了一个点相交。
        /// </summary>
        enumPolygonIntersectOnePoint=3,
        enumNone = 4,
        enumOthers = 5,
        enumInToleranceDiffAtt =6,
    };
}
