/*
 * Defines a rule that checks a metadata XML file against a tree of expected nodes held in
 * MateDataModel. CheckParaValid must run before Execute: it loads the first file matching
 * *metadata.xml from a subfolder of the current task's work path into xmlDoc and records the
 * document's root element name. Execute then walks the model tree from its root. Every checked
 * node with no matching element is reported as missing. Present leaves are tested for empty text,
 * for numeric coordinate bounds and for fixed coordinate reference system names. Each problem
 * becomes a CheckError in the rule's results.
 */
using System;
using System.Xml;
using System.IO;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore.DataModel.XmlMetaDataModel;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary> 元数据检查规则
    /// </summary>
    [Serializable]
    public class XMLMateDataCheck : RuleBase
    {
        #region
        /// <summary>
        /// Supplies the expected structure; its RootNode is where Execute starts, and validation
        /// fails while it is null.
        /// </summary>
        private XmlMateDataModel mateDataModel = null;                      //xml数据分析模型
        /// <summary>
        /// Only CheckParaValid fills this, so a rule that was deserialized or never validated has
        /// no document, and Execute then reports nothing.
        /// </summary>
        [NonSerialized]
        private XmlDocument xmlDoc = null;                                  //xmlDoc数据对象
        /// <summary>
        /// Used in place of the topmost model node's own name when building paths for error
        /// messages.
        /// </summary>
        [NonSerialized]
        private string rootNodeName = string.Empty;                         //xml根节点名称
        /// <summary>
        /// The checked group node most recently reached by the walk; error paths are written
        /// relative to it, so it must be set before either CheckHeadNode overload runs.
        /// </summary>
        [NonSerialized]
        private XmlMateDataNode haadMetaNode = null;

        #endregion

        #region 构造
        public XMLMateDataCheck()
        {
            name = "XMLMateDataCheck";
            aliasName = "元数据检查";
            category = "数据完整性检查";
            helpString = "检查元数据结构、属性值是否符合TDT 2006-2003《国土资源信息核心元数据标准》";
        }
        #endregion

        #region 属性
        [Description("元数据模型")]
        [Category("参数")]
        [DisplayName("元数据模型")]
        public XmlMateDataModel MateDataModel
        {
            get { return mateDataModel; }
            set { mateDataModel = value; }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 重写基类参数验证接口
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;

            if (MateDataModel == null)
            {
                AddLogMessage("元数据模型设置");
                return false;
            }
            // If this folder does not exist, validation still passes without loading a document.
            string tempPath = Path.Combine(ApplicationUtility.CurrentRuntime.CurrentTask.WorkPath, "5.元数据");
            if (Directory.Exists(tempPath))
            {
                string pattern = "*metadata.xml";
                string[] files = Directory.GetFiles(tempPath, pattern);
                if (files.Length <= 0)
                {
                    AddLogMessage("元数据文件"+ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm+ApplicationUtility.CurrentRuntime.CurrentTask.DataYear+"metadata.xml不存在");
                    return false;
                }
                // When several files match, only the first one returned by GetFiles is checked.
                string mateFileName = files[0];

                this.xmlDoc = new System.Xml.XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities that the file
                // references.
                this.xmlDoc.XmlResolver = null;
                // Any failure to read or parse the file logs one message and fails validation.
                try
                {
                    this.xmlDoc.Load(mateFileName);
                    XmlNode node = this.xmlDoc.DocumentElement;
                    if (node != null)
                    {
                        this.rootNodeName = node.Name;
                    }
                }
                catch (Exception)
                {
                    AddLogMessage("汇交元数据结构错误导致元数据读取失败");
                    return false;
                }
                return true;
            }
            
            return true;
        }


        /// <summary>
        /// 执行检查接口
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                // Exceptions that escape the check are logged and turn into a false result.
                return CheckXmlMateData();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        #region 执行检查方法
        private bool CheckXmlMateData()
        {
            try
            {
                // With no loaded document this returns true and adds no errors.
                if (xmlDoc != null)
                {
                    CheckXmlMateData(this.mateDataModel.RootNode);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Descends through unchecked group nodes until it reaches checked ones, each of which is
        /// treated as a head node and checked against the XML.
        /// </summary>
        private void CheckXmlMateData(XmlMateDataNodeBase mateDataNode)
        {
            string descrption = string.Empty;

            if (mateDataNode == null)
                return;

            // Leaf nodes reached at this level are ignored.
            if (mateDataNode is XmlMateDataNode)
            {
                if (mateDataNode.AllowChecked)
                {
                    this.haadMetaNode = mateDataNode as XmlMateDataNode;
                    // Searches the whole document by tag name and uses the first match at any
                    // depth; exceptions while checking its contents are swallowed.
                    System.Xml.XmlNodeList nodeList = xmlDoc.GetElementsByTagName(mateDataNode.Name);
                    if (nodeList.Count > 0)
                    {
                        try
                        {
                            CheckHeadNode(mateDataNode, nodeList[0]);
                        }
                        catch
                        { }
                    }
                    else
                    {
                        descrption = string.Format("元数据内容错误，"+ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm+ApplicationUtility.CurrentRuntime.CurrentTask.DataYear+"metadata.xml中[{0}]不存在", mateDataNode.Name);
                        this.AddError(descrption);

                        // The head element is missing, so all of its checked descendants are
                        // reported missing as well.
                        CheckHeadNode(mateDataNode);
                    }
                }
                else
                {
                    foreach (XmlMateDataNodeBase node in ((XmlMateDataNode)mateDataNode).Nodes)
                    {
                        CheckXmlMateData(node);
                    }
                }
            }

        }

        /// <summary>
        /// 获取当前元数据检查节点在xml中的路径
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private string GetXMLMateNodePath(XmlMateDataNodeBase node)
        {
            // Builds the path by walking up the parents and prepending each name, using
            // rootNodeName for the node without a parent; for a chain R > A > B with rootNodeName
            // "Doc" the result is "/Doc/A/B". Exceptions are rethrown unchanged.
            try
            {
                string path = string.Empty;
                XmlMateDataNodeBase nodeTemp = node;

                do
                {

                    if (nodeTemp.PrentNode == null)
                    {
                        path = "/" + this.rootNodeName + path;
                    }
                    else
                    {
                        path = "/" + nodeTemp.Name + path;
                    }
                    nodeTemp = nodeTemp.PrentNode;
                }
                while (nodeTemp != null);
                return path;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Compares the checked children of a group model node with the child elements of xmlNode,
        /// recursing into groups that are present and reporting whole subtrees that are absent.
        /// </summary>
        public void CheckHeadNode(XmlMateDataNodeBase mateDataNode, XmlNode xmlNode)
        {
            string descrption;
            foreach (XmlMateDataNodeBase node in ((XmlMateDataNode)mateDataNode).Nodes)
            {
                if (node.AllowChecked)
                {
                    // Shortens the path to start at the head node: with head path "/Doc/A" and
                    // node path "/Doc/A/B", the path becomes the head's ToString() text followed
                    // by "/B".
                    string tempNodePath = haadMetaNode.ToString() + GetXMLMateNodePath(node).Replace(GetXMLMateNodePath(haadMetaNode), string.Empty);

                    XmlNode tempNode = null;
                    // Only direct children are searched, and the first match wins; the element
                    // name must exactly equal the upper-cased model name, so a model name "abc"
                    // matches element "ABC" but not "abc".
                    foreach (System.Xml.XmlNode xmlNodeTemp in xmlNode.ChildNodes)
                    {
                        if (node.Name.ToUpper() == xmlNodeTemp.Name)
                        {
                            tempNode = xmlNodeTemp;
                            break;
                        }
                    }
                    if (tempNode == null)
                    {
                        descrption = string.Format("元数据结构错误，" + ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm + ApplicationUtility.CurrentRuntime.CurrentTask.DataYear + "metadata.xml中[{0}]不存在", tempNodePath);
                        AddError(descrption);
                        // The whole subtree under a missing element is reported without looking at
                        // the XML.
                        CheckHeadNode(node);
                    }
                    else
                    {
                        if (node is XmlMateDataLeafNode)
                        {
                            if (node.AllowChecked)
                            {
                                // Text made only of whitespace counts as empty.
                                if (tempNode.InnerText.Trim() == string.Empty)
                                {
                                    descrption = string.Format("元数据内容错误，" + ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm + ApplicationUtility.CurrentRuntime.CurrentTask.DataYear + "metadata.xml中[{0}]值为空", tempNodePath);
                                    AddError(descrption);
                                }
                                else
                                {
                                    // The four bounding coordinate elements must parse as double
                                    // under the current culture; "116.5" passes and "116°" is
                                    // reported.
                                    if (tempNode.Name == "西边经度" || tempNode.Name == "东边经度" || tempNode.Name == "南边纬度" || tempNode.Name == "北边纬度")
                                    {
                                        string nodeValue = tempNode.InnerText.ToString();
                                        double d = 0;
                                        if (!double.TryParse(nodeValue, out d))
                                        {
                                            descrption = string.Format("元数据内容错误，" + ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm + ApplicationUtility.CurrentRuntime.CurrentTask.DataYear + "metadata.xml中[{0}]取值错误,不是数值型", tempNodePath);
                                            AddError(descrption);
                                        }
                                    }
                                    // The two coordinate reference system name elements must equal
                                    // the leaf's configured Value exactly and case-sensitively;
                                    // only the XML text is trimmed.
                                    if (tempNode.Name == "大地坐标参照系统名称" || tempNode.Name == "垂向坐标参照系统名称")
                                    {
                                        string nodeValue = ((XmlMateDataLeafNode)node).Value.ToString();
                                        if (tempNode.InnerText.Trim() != nodeValue)
                                        {
                                            descrption = string.Format("元数据内容错误，" + ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm + ApplicationUtility.CurrentRuntime.CurrentTask.DataYear + "metadata.xml中[{0}]取值错误,应该为\"{1}\"", tempNodePath, nodeValue);
                                            AddError(descrption);
                                        }
                                    }
                                }
                            }
                        }
                        else if (node is XmlMateDataNode)
                        {
                            CheckHeadNode(node, tempNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports every checked child of a group node as missing, recursing into checked groups;
        /// unchecked children and their subtrees are skipped, and a leaf passed in produces
        /// nothing.
        /// </summary>
        public void CheckHeadNode(XmlMateDataNodeBase mateDataNode)
        {
            string descrption = string.Empty;

            if (mateDataNode is XmlMateDataNode)
            {
                foreach (XmlMateDataNodeBase node in ((XmlMateDataNode)mateDataNode).Nodes)
                {
                    if (node.AllowChecked)
                    {
                        string tempNodePath = haadMetaNode.ToString() + GetXMLMateNodePath(node).Replace(GetXMLMateNodePath(haadMetaNode), string.Empty);
                        descrption = string.Format("元数据结构错误，" + ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm + ApplicationUtility.CurrentRuntime.CurrentTask.DataYear + "metadata.xml中[{0}]不存在", tempNodePath);
                        AddError(descrption);

                        // A checked leaf gets only its own message.
                        if (node is XmlMateDataNode)
                        {
                            CheckHeadNode(node);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Wraps a message in an automatic-check CheckError that is linked to this rule and its
        /// check item, then appends it to the results.
        /// </summary>
        private void  AddError(string descrption)
        {
 	         CheckError checkError = new CheckError();
             checkError.Rule = this;
             checkError.CheckItemName = this.Item.Name;
             checkError.CheckItemCode = base.Item.CheckItemCode;
             checkError.Classify = enumCheckErrorType.AutoCheck;
             checkError.ErrorDescription = descrption;

             this.results.Add(checkError);            
        }
        #endregion
    }
}
