/*
 * Serializable containers for enumeration code/description pairs, with each FilterEnumValue's two
 * strings written as XML attributes GbCode and GbDescription; FilterEnumValues only wraps the
 * list.
 */
using System;
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
     [Serializable]
   public  class FilterEnumValues
    {
        /// <summary>
        /// Null until assigned, usually by deserialization; readers must allow for that.
        /// </summary>
        private List<FilterEnumValue> _filterValues;

        public List<FilterEnumValue> FilterValues
        {
            get { return _filterValues; }
            set { _filterValues = value; }
        }
    }

    /// <summary>
    /// 拓扑检查枚举值
    /// </summary>
    [Serializable]
    public class FilterEnumValue
    {
        #region private field

        private string _gbCode;
        private string _gbDescription;

        #endregion

        #region public method

        /// <summary>
        /// 获取或设置拓扑检查枚举值Code
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("GbCode")]
        public string GbCode
        {
            get { return _gbCode; }
            set { _gbCode = value; }
        }
        /// <summary>
        /// 获取或设置拓扑检查枚举值Description
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("GbDescription")]
        public string GbDescription
        {
            get { return _gbDescription; }
            set { _gbDescription = value; }
        }

        #endregion
    }
}
