/*
 * Models XML metadata as a tree in which each node carries a name, a check flag and a parent link,
 * and a container node holds children that AddNode links back to it.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.DataModel.XmlMetaDataModel;

namespace Valralia.ADF.GIS.CheckerCore.DataModel.XmlMetaDataModel
{
    /// <summary>
    /// XML 元数据模型的节点：名称、是否检查、上级节点。
    /// </summary>
    [Serializable]
    public abstract class XmlMateDataNodeBase
    {
        private string name = string.Empty;
        private bool allowChecked = true;
        /// <summary>
        /// Stays null until the node is added through AddNode or set directly.
        /// </summary>
        private XmlMateDataNodeBase prentNode;

        public string Name { get { return name; } set { name = value; } }

        public bool AllowChecked { get { return allowChecked; } set { allowChecked = value; } }

        public XmlMateDataNodeBase PrentNode { get { return prentNode; } set { prentNode = value; } }

        public override string ToString()
        {
            return name;
        }
    }
}

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// XML 元数据模型中含下级节点的节点。
    /// </summary>
    [Serializable]
    public class XmlMateDataNode : XmlMateDataNodeBase
    {
        private List<XmlMateDataNodeBase> nodes = new List<XmlMateDataNodeBase>();

        /// <summary>
        /// The list is handed out directly, so nodes added with Nodes.Add keep their old PrentNode;
        /// AddNode is what sets it.
        /// </summary>
        public List<XmlMateDataNodeBase> Nodes { get { return nodes; } }

        /// <summary>加入下级节点并设置其上级</summary>
        public void AddNode(XmlMateDataNodeBase node)
        {
            node.PrentNode = this;
            nodes.Add(node);
        }
    }
}
