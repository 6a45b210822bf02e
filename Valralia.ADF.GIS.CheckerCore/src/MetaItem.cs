/*
 * Holds one metadata field as a pair of strings, a field name and its value, which can be given to
 * the constructor or set later through the properties.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 元数据属性类。
    /// </summary>
    public class MetaItem
    {       
        private string fieldname;
        private string fieldvalue;

        /// <summary>
        /// Leaves both the name and the value null until the properties are assigned.
        /// </summary>
        public MetaItem()
        {
        }

        public MetaItem(string fldName, string fldValue)
        {
            this.fieldname = fldName;
            this.fieldvalue = fldValue;
        }

        /// <summary>
        /// 元数据字段名称
        /// </summary>
        public string FieldName
        {
            get { return fieldname; }
            set { fieldname = value; }
        }

        /// <summary>
        /// 元数据字段值
        /// </summary>
        public string FieldValue
        {
            get { return fieldvalue; }
            set { fieldvalue = value; }
        }
    }
}
