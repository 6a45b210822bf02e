/*
 * Stores a field name, an alias and a value before and after conversion as four strings, which
 * XmlSerializer maps to XML attributes of the same names.
 */
using System;
using System.Xml.Serialization;
namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// XmlSerializer needs the implicit public parameterless constructor, so keep one if you add
    /// other constructors.
    /// </summary>
    [Serializable]
    public class GwFieldTranslate
    {
        /// <summary>
        /// Fields start null. A null property writes no attribute, and a missing attribute leaves
        /// its property null when read.
        /// </summary>
        private string _name;
        private string _aliasName;
        private string _curValue;
        private string _factValue;
        /// <summary>
        /// 字段名
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// 字段别名
        /// </summary>
        [XmlAttribute("AliasName")]
        public string AliasName
        {
            get { return _aliasName; }
            set { _aliasName = value; }
        }
        /// <summary>
        /// 转换前值
        /// </summary>
        [XmlAttribute("CurValue")]
        public string CurValue
        {
            get { return _curValue; }
            set { _curValue = value; }
        }
        /// <summary>
        /// 转换后值
        /// </summary>
        [XmlAttribute("FactValue")]
        public string FactValue
        {
            get { return _factValue; }
            set { _factValue = value; }
        }
    }
}
