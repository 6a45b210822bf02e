namespace Valralia.ADF.GIS.CheckerCore
{
    public enum enumMatchType
    {
        /// <summary>
        /// 未匹配到
        /// </summary>
        enumUnMatch = 0,
        /// <summary>
        /// 部分匹配到 
        /// </summary>
        enumExtend,
        /// <summary>
        /// 完全匹配到
        /// </summary>
        enumOverlap,
        /// <summary>
        /// Members after enumUnMatch take values 1 to 4 implicitly; inserting a member shifts every
        /// later value.
        /// </summary>
        enumAttributeRefused,       // 属性不匹配(目前只有几何匹配时会用到)
        enumMultiGeometry,          // 多部件几何的部分匹配
    };
}
