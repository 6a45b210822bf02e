/*
 * Serializable leaf node of the XML metadata tree that holds one value and, for enumerated items,
 * the list of code values of its domain; both are set and read back as given.
 */
using System;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore.DataModel.XmlMetaDataModel
{
    /// <summary>
    /// 叶子节点封装
    /// </summary>
    [Serializable]
    public class XmlMateDataLeafNode : XmlMateDataNodeBase
    {
        #region 变量
        private System.Collections.ArrayList codeValues;
        private object value;
        #endregion

        /// <summary>
        /// 值
        /// </summary>
        public object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }
        /// <summary>
        /// 如果为枚举型，则为值域的值，否则为null
        /// </summary>
        public System.Collections.ArrayList CodeValues
        {
            set
            {
                // The list reference is stored as passed, so later changes the caller makes to it
                // show through this node.
                this.codeValues = value;
            }
            get
            {
                return this.codeValues;
            }
        }
    }
}
