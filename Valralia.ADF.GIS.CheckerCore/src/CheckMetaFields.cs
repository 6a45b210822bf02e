/*
 * Holds a list of CheckMetaField items, the metadata model of the layer being checked, and the
 * kind of field-collection comparison to run. The two indexers do lookups that return null instead
 * of throwing. ToString joins the field names so the collection can be shown as text next to its
 * attached editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 检查字段的基础类
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverter))]
    [Editor(typeof(CheckMetaFieldsUITypeEditor), typeof(UITypeEditor))]
    public class CheckMetaFields
    {
        /// <summary>
        /// The constructor creates this list empty. If null is assigned through Fields, both
        /// indexers and ToString throw.
        /// </summary>
        private List<CheckMetaField> fields;            //字段集合
        private MetaDataModel checkDataModel;            //检查图层的元数据模型集
        private enumFieldCollectionCheckType _fieldCollectionCheckType; //字段集合的检查类型

        public CheckMetaFields()
        {
            fields = new List<CheckMetaField>();
        }

        #region 属性
        /// <summary>
        /// 字段集合
        /// </summary>
        public List<CheckMetaField> Fields
        {
            get { return fields; }
            set { fields = value; }
        }

        /// <summary>
        /// 要检查的图层的字段集合
        /// </summary>
        public MetaDataModel CheckDataModel
        {
            get { return checkDataModel; }
            set { checkDataModel = value; }
        }

        /// <summary>
        /// 字段集合的检查类型,FieldsName是指各个字段名称是否相同;
        /// FieldsSequence是指字段顺序是否相同;字段名称和顺序都相同;
        /// </summary>
        public enumFieldCollectionCheckType FieldCollectionCheckType
        {
            get { return _fieldCollectionCheckType; }
            set { _fieldCollectionCheckType = value; }
        }
        #endregion

        public CheckMetaField this[int index]
        {
            get
            {
                // Out-of-range indexes, negative ones included, return null rather than throwing.
                if (index >= 0 && index < fields.Count)
                {
                    return fields[index];
                }

                return null;
            }
        }

        /// <summary>
        /// 根据名称返回相应的值对象
        /// </summary>
        /// <param name="name">要返回对象的名称</param>
        /// <returns></returns>
        public CheckMetaField this[string name]
        {
            get
            {
                // A linear scan using case-sensitive == comparison. With duplicate names the first
                // match wins, and no match returns null.
                for (int i = 0; i < fields.Count; i++)
                {
                    if (fields[i].Name == name)
                    {
                        return fields[i];
                    }
                }

                return null;
            }
        }

        public override string ToString()
        {
            string value = "";
            // Names are joined with ";", so fields A and B give "A;B" and an empty list gives "".
            // If the first name is empty, value stays empty, so the next name is written without a
            // leading separator.
            foreach (CheckMetaField item in fields)
            {
                if (value == "")
                {
                    value = item.Name;
                }
                else
                {
                    value = value + ";" + item.Name;
                }
            }
            return value;
        }
    }
}
