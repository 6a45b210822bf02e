/*
 * Holds a metadata model as a named root XmlMateDataNode. The class is marked serializable and
 * carries a custom type converter and UI type editor, which design-time property editors use to
 * display and edit it.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Design;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 元数据模型
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(CheckFieldConverter))]
    [Editor(typeof(XmlMateDataModelTypeEditor),typeof(UITypeEditor))]
    public  class XmlMateDataModel
    {
        /// <summary>
        /// 根节点
        /// </summary>
        private XmlMateDataNode xmlMateDataNode;
        /// <summary>
        /// 根节点
        /// </summary>
        public XmlMateDataNode RootNode
        {
            // No default node is created, so RootNode stays null until it is assigned.
            get {return this.xmlMateDataNode;}
            set { this.xmlMateDataNode = value;}
        }

        /// <summary>
        /// 模型名称
        /// </summary>
        private string name = "元数据模型";
        /// <summary>
        /// 模型名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 重载ToString方法返回模型名称
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Name starts as the Chinese label for metadata model, so ToString shows that label
            // until Name is changed, and returns null if Name is set to null.
            return name;
        }
    }
}
