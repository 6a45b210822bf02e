/*
 * Holds the set of field names, each paired with an expected field type, that a layer check looks
 * up, along with the check class name and feature class it applies to. Add fills a hashtable for
 * lookup by name and a list that keeps the order in which names were added. FieldCount, FieldNames
 * and GetFieldType read those two collections back.
 */
using System.Collections.Generic;
using Valralia.ADF.GIS.Geodatabase;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Reg;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Config;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 图层检查类
    /// </summary>
    public class CheckLayerField
    {
        /// <summary>
        /// 属性集合(准确命名字段的哈希表，不包括要求的几何类型
        /// Key:字段名
        /// Value:字段类型
        /// </summary>
        private System.Collections.Hashtable _htValues;
        /// <summary>
        /// 命名字段列表，不包括要求的几何类型
        /// </summary>
        private System.Collections.Generic.List<string> _fieldNames;
        /// <summary>
        /// 检查类名
        /// </summary>
        private string _checkClassName;
        /// <summary>
        /// 要素类
        /// </summary>
        private IFeatureClass _FeatureClass;

        /// <summary>
        /// 构造一个CheckLayerField对象
        /// </summary>
        public CheckLayerField()
        {
            // Both collections are filled together in Add, so the hashtable serves lookups by name
            // while the list keeps the names in the order they were added.
            _htValues = new System.Collections.Hashtable();
            _fieldNames = new List<string>();
        }
        /// <summary>
        /// 检查类名
        /// </summary>
        public string CheckClassName
        {
            get
            {
                return _checkClassName;
            }
            set
            {
                _checkClassName = value;
            }
        }
        /// <summary>
        /// 要素类
        /// </summary>
        public IFeatureClass FeatureClass
        {
            get
            {
                return _FeatureClass;
            }
            set
            {
                _FeatureClass = value;
            }
        }
        /// <summary>
        /// 数量
        /// </summary>
        public int FieldCount
        {
            get
            {
                // Counted from the hashtable. This equals the number of names Add has put in the
                // list.
                return _htValues.Count;
            }
        }
        /// <summary>
        /// 增加字段
        /// </summary>
        /// <param name="fieldName">字段名</param>
        /// <param name="fieldType">字段类型</param>
        public void Add(string fieldName, enumFieldType fieldType)
        {
            // A repeated name is ignored and the first type is kept. For example, Add("A", t1) and
            // then Add("A", t2) leaves "A" mapped to t1 and listed once. String keys compare
            // case-sensitively, so "a" would count as a separate name.
            if (!_htValues.ContainsKey(fieldName))
            {
                _htValues.Add(fieldName, fieldType);
                _fieldNames.Add(fieldName);
            }
        }
        /// <summary>
        /// 确切命名的字段列表
        /// </summary>
        public List<string> FieldNames
        {
            get
            {
                // Returns the list itself rather than a copy.
                return _fieldNames;
            }
        }

        /// <summary>
        /// 得到指定字段名的字段类型
        /// </summary>
        /// <param name="fieldName">字段名</param>
        /// <returns>字段类型,如果未找到则返回未知类型</returns>
        public enumFieldType GetFieldType(string fieldName)
        {
            // Stays FieldTypeUnknown for a name that was never added. A null name makes
            // ContainsKey throw.
            enumFieldType type = enumFieldType.FieldTypeUnknown;
            if (_htValues.ContainsKey(fieldName))
            {
                type = (enumFieldType)_htValues[fieldName];
            }
            return type;
        }
    }
}
