/*
 * Holds one rule exception: the check item name, the layer name, a relation string and a code. All
 * four are plain string properties with no checks. Each starts null until it is set, and each
 * accepts any value, including an empty string.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 规则例外信息定义类
    /// </summary>
    public class RuleExceptionInfo
    {
        private string _checkItemName;
        /// <summary>
        /// 检查项名称
        /// </summary>
        public string CheckItemName
        {
            get { return _checkItemName; }
            set { _checkItemName = value; }
        }
        private string _layerName;
        /// <summary>
        /// 图层名
        /// </summary>
        public string LayerName
        {
            get { return _layerName; }
            set { _layerName = value; }
        }
        private string _relation;
        /// <summary>
        /// 关联信息（如图层要素对应的实体）
        /// </summary>
        public string Relation
        {
            get { return _relation; }
            set { _relation = value; }
        }
        private string _code;
        /// <summary>
        /// 编码
        /// </summary>
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }
    }
}
