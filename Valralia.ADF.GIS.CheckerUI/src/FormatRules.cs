/*
 * Holds rule settings meant for XML serialization. A FormatRules carries ID, GUID, name,
 * visibility and enable flags as attributes, plus a list of RuleNode children, and each RuleNode
 * carries the same attributes. In both types Enable reads as false whenever Visible is false,
 * whatever value was stored.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 格式规则节点
    /// </summary>
    [Serializable()]
    public class RuleNode
    {
        private int id;

        [XmlAttribute("ID")]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private string guid;

        [XmlAttribute("GUID")]
        public string GUID
        {
            get { return guid; }
            set { guid = value; }
        }

        private string name;

        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private bool visible;

        [XmlAttribute("Visible")]
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        private bool enable;

        /// <summary>
        /// 只有在显示的条件下才生效
        /// </summary>
        [XmlAttribute("Enable")]
        public bool Enable
        {
            get
            {
                // A hidden node always reports disabled. XmlSerializer writes the getter's value,
                // so a hidden node is saved with Enable false.
                if (!visible)
                {
                    return false;
                }
                
                // The stored flag is kept while the node is hidden, so setting Visible back to
                // true in memory restores the earlier Enable value.
                return enable;
            }
            // The check is made on read, not on write, so Visible and Enable can be set in either
            // order.
            set { enable = value; }
        }

    }

    /// <summary>
    /// 格式规则
    /// </summary>
    [Serializable()]
    public class FormatRules
    {
        private int id;

        [XmlAttribute("ID")]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private string guid;

        [XmlAttribute("GUID")]
        public string GUID
        {
            get { return guid; }
            set { guid = value; }
        }

        private string name;

        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private bool visible;

        [XmlAttribute("Visible")]
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        private bool enable;

        /// <summary>
        /// 只有在显示的条件下才生效
        /// </summary>
        [XmlAttribute("Enable")]
        public bool Enable
        {
            get 
            {
                if (!visible)
                {
                    // The rule is the same as in RuleNode: a hidden rule set reports disabled, and
                    // it is serialized that way.
                    return false;
                }
                    
                return enable; 
            }
            set { enable = value; }
        }

        /// <summary>
        /// This is not initialized, so Nodes stays null until assigned. XmlElement makes each node
        /// a direct RuleNode child element, with no wrapping list element.
        /// </summary>
        private List<RuleNode> nodes;

        /// <summary>
        /// 规则节点列表
        /// </summary>
        [XmlElement("RuleNode")]
        public List<RuleNode> Nodes
        {
            get { return nodes; }
            set { nodes = value; }
        }

    }
}
