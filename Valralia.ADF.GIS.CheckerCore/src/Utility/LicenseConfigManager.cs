/*
 * Writes and reads a small XML file whose license root holds ServerIP and ServerPort. Both methods
 * log any exception and return false rather than throwing it.
 */
using Valralia.ADF.MIS.Utility.Log;
using System;
using System.Linq;
using System.Xml;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public class LicenseConfigManager
    {
        /// <summary>
        /// 创建xml
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public static bool CreateXmlFile(string sFilePath, string ip, string port)
        {
            try
            {
                var doc = new XmlDocument();

                // Produces <license><ServerIP>…</ServerIP><ServerPort>…</ServerPort></license>;
                // the port is stored as the given string unchecked, and Save replaces an existing
                // file.
                doc.LoadXml("<license/>");
                XmlElement element = doc.CreateElement("ServerIP");
                element.InnerText = ip;
                doc.DocumentElement.AppendChild(element);
                element = doc.CreateElement("ServerPort");
                element.InnerText = port;
                doc.DocumentElement.AppendChild(element);

                doc.Save(sFilePath);

                return true;

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return false;
        }

        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        public static bool ReadLisenceConfigFile(string configFilePath, out string ip, out int port)
        {
            ip = "";
            port = 0;
            try
            {
                var doc = new XmlDocument();
                // With no resolver, external resources such as DTDs referenced by the file are not
                // fetched during Load.
                doc.XmlResolver = null;
                doc.Load(configFilePath);

                XmlNodeList nodelist = null;
                nodelist = doc.GetElementsByTagName("ServerIP");
                // Elements are matched by tag name anywhere in the document, and the first one
                // with non-empty text wins.
                foreach (XmlNode node in nodelist)
                {
                    if (string.IsNullOrEmpty(node.InnerText) == false)
                    {
                        ip = node.InnerText.Trim();
                        break;
                    }
                }

                nodelist = doc.GetElementsByTagName("ServerPort");
                foreach (XmlNode node in nodelist)
                {
                    if (string.IsNullOrEmpty(node.InnerText) == false)
                    {
                        // Surrounding spaces are trimmed, e.g. " 8080 " gives 8080; non-numeric
                        // text throws, so false is returned while ip keeps the value already read.
                        port = Convert.ToInt32(node.InnerText.Trim());
                        break;
                    }
                }

                // True even when neither element exists, leaving ip "" and port 0.
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return false;
        }
    }
}
