/*
 * Loads a layer and field schema once from the DBSTRUCTURE.XML template into the shared static
 * dictionary m_Layers, keyed by layer name, and answers lookups against it. The static constructor
 * runs InitXML, which calls InitLayers, which turns each layer node into a MyLayer via
 * GetLayerFromNode and each field node into a MyField via GetFieldFromNode. GetLayerTypeFromString
 * decides a layer's geometry kind from its GeometryType text. GetFieldAliasName,
 * GetLayerAliasName, IsStandardLayer and StandardLayers all read the same dictionary.
 * GetJckLayerAlisaName, GetLayerType and FieldTypeToChinese are fixed code-to-label tables that do
 * not touch it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Valralia.ADF.MIS.Utility.Core;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerUI.TaskView
{
    /// <summary>
    /// 监理的
    /// </summary>
    public class StructureCheckUtil
    {
        /// <summary>
        /// Shared by every lookup method and returned as-is by StandardLayers, so any caller
        /// holding it can change what the lookups see.
        /// </summary>
        public static IDictionary<string, MyLayer> m_Layers; //图层

        /// <summary>
        /// Runs once, before the first use of any static member, so the dictionary is filled before
        /// any lookup reads it.
        /// </summary>
        static StructureCheckUtil()
        {
            InitXML();
        }

        /// <summary>
        /// 所有的标准图层
        /// </summary>
        public static IDictionary<string, MyLayer> StandardLayers
        {
            get
            {
                return m_Layers;
            }
        }

        /// <summary>
        /// 初始化xml文件
        /// </summary>
        private static void InitXML()
        {
            // Any failure is logged and swallowed, so the dictionary may end up empty or hold only
            // the layers read before the failure.
            try
            {
                // Reuses the existing dictionary when there is one, so anyone holding a reference
                // from StandardLayers sees the reloaded contents.
                if (m_Layers == null)
                {
                    m_Layers = new Dictionary<string, MyLayer>();
                }
                else
                {
                    m_Layers.Clear();
                }
                string path = Path.Combine(PathManagerUtil.GetPath_Template(), "DBSTRUCTURE.XML");
                XmlDocument xmlDoc = new XmlDocument();
                // A missing or malformed file throws here, before InitLayers runs, and leaves the
                // dictionary empty.
                xmlDoc.Load(path);
                InitLayers(xmlDoc);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex.ToString());
            }
        }
        /// <summary>
        /// Only top-level children of the root element are examined: Dataset children contribute
        /// their own child nodes as layers, FeatureClass children are layers themselves, and any
        /// other element name is skipped.
        /// </summary>
        private static void InitLayers(XmlDocument xmlDoc)
        {
            try
            {
                // Each top-level node must carry Name and AliasName attributes; a missing one
                // throws, and the single outer catch then stops the whole loop, so later layers
                // are not loaded.
                if (xmlDoc == null)
                {
                    return;
                }
                //遍历列表
                if (xmlDoc.DocumentElement.HasChildNodes)
                {
                    int count = xmlDoc.DocumentElement.ChildNodes.Count;
                    int childCount = 0;
                    XmlNode node = null;
                    for (int i = 0; i < count; i++)
                    {
                        node = xmlDoc.DocumentElement.ChildNodes[i];
                        string layerName = node.Attributes["Name"].Value;
                        string aliasName = node.Attributes["AliasName"].Value;
                        string name = node.Name;
                        // Element names are matched case-sensitively, so "dataset" or
                        // "featureclass" would be ignored.
                        if (name == "Dataset")
                        {
                            //要素数据集下可能包含图层、拓扑等，目前只考虑图层
                            //图层的数量
                            if (node.HasChildNodes)
                            {
                                childCount = node.ChildNodes.Count;
                                for (int k = 0; k < childCount; k++)
                                {
                                    XmlNode childNode = node.ChildNodes[k];
                                    // A child that is not a usable layer, such as one without a
                                    // GeometryType attribute or with an unrecognised geometry,
                                    // comes back as null and is skipped.
                                    MyLayer layer = GetLayerFromNode(childNode);
                                    if (layer != null)
                                    {
                                        // Dictionary.Add throws on a layer name that is already
                                        // present, which ends loading at that point through the
                                        // outer catch.
                                        m_Layers.Add(layer.LayerName, layer);
                                    }
                                }

                            }
                        }
                        else if (name == "FeatureClass")
                        {
                            //FeatureClass实际应该对应的便是图层对象节点
                            MyLayer layer2 = GetLayerFromNode(node);
                            if (layer2 != null)
                            {
                                m_Layers.Add(layer2.LayerName, layer2);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex.ToString());
            }
        }
        /// <summary>
        /// 获取客户化监理小项碎块状图斑专用的图层的别名
        /// </summary>
        /// <param name="layername"></param>
        /// <returns></returns>
        public static string GetJckLayerAlisaName(string layername)
        {
            // Unknown codes, and a null code, fall to the default branch and come back unchanged;
            // for example "ABC" returns "ABC".
            string aliasname = "";
            switch (layername)
            {
                case "XZQ":
                    aliasname = "行政区";
                    break;
                case "XZQJX":
                    aliasname = "行政区界线";
                    break;
                case "ZD":
                    aliasname = "宗地";
                    break;
                case "JZX":
                    aliasname = "界址线";
                    break;
                case "JZD":
                    aliasname = "界址点";
                    break;
                case "DLTB":
                    aliasname = "地类图斑";
                    break;
                case "DLJX":
                    aliasname = "地类界线";
                    break;
                case "XZDW":
                    aliasname = "线状地物";
                    break;
                case "LXDW":
                    aliasname = "零星地物";
                    break;
                case "JBNTBHPK":
                    aliasname = "基本农田保护片块";
                    break;
                case "JBNTBHTB":
                    aliasname = "基本农田保护图斑";
                    break;
                case "PDT":
                    aliasname = "坡度图";
                    break;
                case "XZQGX":
                    aliasname = "行政区更新";
                    break;
                case "XZQGXGC":
                    aliasname = "行政区更新过程";
                    break;
                case "XZQJXGX":
                    aliasname = "行政区界线更新";
                    break;
                case "ZDGX":
                    aliasname = "宗地更新";
                    break;
                case "ZDGXGC":
                    aliasname = "宗地更新过程";
                    break;
                case "JZXGX":
                    aliasname = "界址线更新";
                    break;
                case "JZDGX":
                    aliasname = "界址点更新";
                    break;
                case "DLTBGX":
                    aliasname = "地类图斑更新";
                    break;
                case "DLTBGXGC":
                    aliasname = "地类图斑更新过程";
                    break;
                case "DLJXGX":
                    aliasname = "地类界线更新";
                    break;
                case "XZDWGX":
                    aliasname = "线状地物更新";
                    break;
                case "XZDWGXGC":
                    aliasname = "线状地物更新过程";
                    break;
                case "LXDWGX":
                    aliasname = "零星地物更新";
                    break;
                case "LXDWGXGC":
                    aliasname = "零星地物更新过程";
                    break;
                case "CLKZDGX":
                    aliasname = "测量控制点更新";
                    break;
                case "JZKZDGX":
                    aliasname = "数字正射影像图纠正控制点更新";
                    break;
                case "DGXGX":
                    aliasname = "等高线更新";
                    break;
                case "GCZJDGX":
                    aliasname = "高程注记点更新";
                    break;
                case "PDTGX":
                    aliasname = "坡度图更新";
                    break;
                case "JBNTBHQGX":
                    aliasname = "基本农田保护区更新";
                    break;
                case "JBNTBHQGXGC":
                    aliasname = "基本农田保护区更新过程";
                    break;
                case "JBNTBHPKGX":
                    aliasname = "基本农田保护片块更新";
                    break;
                case "JBNTBHPKGXGC":
                    aliasname = "基本农田保护片块更新过程";
                    break;
                case "JBNTBHTBGX":
                    aliasname = "基本农田保护图斑更新";
                    break;
                case "JBNTBHTBGXGC":
                    aliasname = "基本农田保护图斑更新过程";
                    break;
                case "SGSJGX":
                    aliasname = "栅格数据更新";
                    break;
                case "KFYQGX":
                    aliasname = "开发园区更新";
                    break;
                case "KFYQGXGC":
                    aliasname = "开发园区更新过程";
                    break;
                case "ZJGX":
                    aliasname = "注记更新";
                    break;
                default:
                    aliasname = layername;
                    break;

            }

            return aliasname;
        }
        /// <summary>
        /// 获取图层的类型
        /// </summary>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public static string GetLayerType(string layerName)
        {
            // Groups a base code with its update and update-process variants under one label; for
            // example "DLTBGXGC", "DLTBGX" and "DLTB" all return the same value, while any code
            // not listed, such as "PDT", returns an empty string.
            string layerType = string.Empty;

            switch (layerName)
            {
                case "XZQGX":
                case "XZQGXGC":
                case "XZQ":
                    layerType = "行政区";
                    break;
                case "XZQJXGX":
                case "XZQJX":
                    layerType = "行政区界线";
                    break;
                case "DLTBGX":
                case "DLTBGXGC":
                case "DLTB":
                    layerType = "地类图斑";
                    break;
                case "XZDWGX":
                case "XZDWGXGC":
                case "XZDW":
                    layerType = "线状地物";
                    break;
                case "LXDWGX":
                case "LXDWGXGC":
                case "LXDW":
                    layerType = "零星地物";
                    break;
                case "DLJXGX":
                case "DLJX":
                    layerType = "地类界线";
                    break;
                case "ZDGX":
                case "ZDGXGC":
                case "ZD":
                    layerType = "宗地";
                    break;
                case "JZXGX":
                case "JZX":
                    layerType = "界址线";
                    break;
                case "JZDGX":
                case "JZD":
                    layerType = "界址点";
                    break;
            }
            return layerType;
        }

        /// <summary>
        /// 获取图层
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private static MyLayer GetLayerFromNode(XmlNode node)
        {
            // The node must carry GeometryType, Name and AliasName attributes; a missing one
            // throws, is logged, and the layer is dropped by returning null.
            try
            {
                string str = node.Attributes["GeometryType"].Value;
                string layerName = node.Attributes["Name"].Value;
                string aliasName = node.Attributes["AliasName"].Value;
                EnumLayerType type = GetLayerTypeFromString(str);
                // Geometry text that matches none of the keywords checked in
                // GetLayerTypeFromString rejects the whole layer, fields included.
                if (type == EnumLayerType.enumLayerTypeAny)
                {
                    return null;
                }
                MyLayer layer = new MyLayer(layerName, aliasName, type);
                if (node.HasChildNodes)
                {
                    int count = node.ChildNodes.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // Every child node is treated as a field definition; children that fail to
                        // parse return null and are left out, so a layer can hold fewer fields
                        // than its node has children.
                        MyField field = GetFieldFromNode(node.ChildNodes[i]);
                        if (field != null)
                        {
                            layer.Fields.Add(field);
                        }
                    }
                }
                return layer;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Reads the field's child elements by name; when a name occurs twice the last one wins,
        /// and a missing element leaves its text empty.
        /// </summary>
        private static MyField GetFieldFromNode(XmlNode node_Field)
        {
            try
            {
                string nameText = "";
                string aliasNameText = "";
                string typeText = "";
                string lengthText = "";
                string precisionText = "";
                foreach (XmlNode node in node_Field.ChildNodes)
                {
                    if (node.Name == "Name")
                    {
                        nameText = node.InnerText;
                    }
                    if (node.Name == "AliasName")
                    {
                        aliasNameText = node.InnerText;
                    }
                    if (node.Name == "Type")
                    {
                        typeText = node.InnerText;
                    }
                    if (node.Name == "Length")
                    {
                        lengthText = node.InnerText;
                    }
                    if (node.Name == "Precision")
                    {
                        precisionText = node.InnerText;
                    }
                }
                MyField field = new MyField();
                try
                {
                    // FieldName is filled from the AliasName element and FieldAliasName from the
                    // Name element, so GetFieldAliasName matches against the AliasName text and
                    // returns the Name text.
                    field.FieldName = aliasNameText;
                    field.FieldAliasName = nameText;
                    // Type text is matched exactly; unrecognised text keeps the MyField defaults,
                    // a string type with length -1.
                    switch (typeText)
                    {
                        case "短整型":
                            field.FieldType = esriFieldType.esriFieldTypeSmallInteger;
                            break;

                        case "长整型":
                            field.FieldType = esriFieldType.esriFieldTypeInteger;
                            break;

                        case "单精度":
                            field.FieldType = esriFieldType.esriFieldTypeSingle;
                            // For single and double fields the Length text becomes the precision
                            // and the Precision text the scale; empty or non-numeric text makes
                            // Convert.ToInt32 throw, and the field is then dropped.
                            field.FieldPrecision = Convert.ToInt32(lengthText);
                            field.FieldScale = Convert.ToInt32(precisionText);
                            break;

                        case "双精度":
                            field.FieldType = esriFieldType.esriFieldTypeDouble;
                            field.FieldPrecision = Convert.ToInt32(lengthText);
                            field.FieldScale = Convert.ToInt32(precisionText);
                            break;

                        case "文本型":
                            {
                                field.FieldType = esriFieldType.esriFieldTypeString;
                                // Text fields need a numeric Length element; without one the
                                // conversion throws and the field is returned as null.
                                field.FieldLength = Convert.ToInt32(lengthText);
                                break;
                            }
                        case "日期型":
                            field.FieldType = esriFieldType.esriFieldTypeDate;
                            break;

                        case "Blob型":
                            field.FieldType = esriFieldType.esriFieldTypeBlob;
                            break;
                    }
                    // Integer, date and blob fields keep FieldLength, FieldPrecision and
                    // FieldScale at -1.
                    return field;
                }
                catch (Exception ex)
                {
                    LogHelper.Error.Append(ex.ToString());
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Maps a field type to a display label; single and double share one label, as do small
        /// integer and integer, and unlisted types return the default label.
        /// </summary>
        public static string FieldTypeToChinese(esriFieldType type)
        {
            string str = "未知";
            switch (type)
            {
                case esriFieldType.esriFieldTypeBlob:
                    return "Blob型";

                case esriFieldType.esriFieldTypeDate:
                    return "日期型";

                case esriFieldType.esriFieldTypeDouble:
                    return "浮点型";

                case esriFieldType.esriFieldTypeGeometry:
                    return "几何类型";

                case esriFieldType.esriFieldTypeGlobalID:
                    return "GlobalID类型";

                case esriFieldType.esriFieldTypeGUID:
                    return "GUID类型";

                case esriFieldType.esriFieldTypeInteger:
                    return "整型";

                case esriFieldType.esriFieldTypeOID:
                    return "OBJECTID类型";

                case esriFieldType.esriFieldTypeRaster:
                    return "栅格类型";

                case esriFieldType.esriFieldTypeSingle:
                    return "浮点型";

                case esriFieldType.esriFieldTypeSmallInteger:
                    return "整型";

                case esriFieldType.esriFieldTypeString:
                    return "字符型";

                case esriFieldType.esriFieldTypeXML:
                    return "XML型";
            }
            return str;
        }

        /// <summary>
        /// 将字符串转为枚举值
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static EnumLayerType GetLayerTypeFromString(string s)
        {
            // Tests run in a fixed order, so the first keyword found wins: "POLYLINE" contains
            // "LINE" and comes back as a line before the polygon test, and "MULTIPOINT" comes back
            // as a point. English keywords ignore case through ToUpper, while the Chinese keywords
            // are plain substring tests. A null input throws here.
            if (s.Contains("点") || s.ToUpper().Contains("POINT"))
            {
                return EnumLayerType.enumLayerTypePoint;
            }
            if (s.Contains("线") || s.ToUpper().Contains("LINE"))
            {
                return EnumLayerType.enumLayerTypeLine;
            }
            if (s.Contains("面") || s.ToUpper().Contains("POLY"))
            {
                return EnumLayerType.enumLayerTypePolygon;
            }
            // Annotation is tested last, so an annotation description that also contains one of
            // the earlier point, line or polygon keywords is classified as that geometry instead.
            if (s.Contains("注记") || s.ToUpper().Contains("ANNO"))
            {
                return EnumLayerType.enumLayerTypeAnnotation;
            }
            return EnumLayerType.enumLayerTypeAny;
        }
        /// <summary>
        /// Returns the stored alias when one is found, and otherwise returns the field name it was
        /// given, so a caller always gets a displayable string.
        /// </summary>
        public static string GetFieldAliasName(string layerName, string fieldName)
        {
            if (!m_Layers.ContainsKey(layerName))
            {
                return fieldName;
            }
            // Linear scan in file order; the first field whose FieldName matches exactly decides
            // the result.
            foreach (MyField field in m_Layers[layerName].Fields)
            {
                if (field.FieldName == fieldName)
                {
                    // An alias that is empty or only whitespace falls back to the field name; for
                    // example an alias of "  " returns fieldName.
                    return ((field.FieldAliasName.Trim().Length == 0) ? fieldName : field.FieldAliasName);
                }
            }
            return fieldName;
        }
        /// <summary>
        /// Exact, case-sensitive key lookup; an unknown name is returned unchanged, and a null name
        /// makes ContainsKey throw.
        /// </summary>
        public static string GetLayerAliasName(string layerName)
        {
            if (m_Layers.ContainsKey(layerName))
            {
                return m_Layers[layerName].LayerAliasName;
            }
            return layerName;
        }

        /// <summary>
        /// True only for names loaded from the template file; the comparison is case-sensitive, so
        /// "dltb" does not match "DLTB".
        /// </summary>
        public static bool IsStandardLayer(string layerName)
        {
            return m_Layers.ContainsKey(layerName);
        }



    }
    /// <summary>
    /// One layer from the template: its name, alias, geometry kind and ordered field list.
    /// </summary>
    public class MyLayer
    {
        public string LayerName = string.Empty;
        public string LayerAliasName = string.Empty;
        public EnumLayerType LayerType = EnumLayerType.enumLayerTypeAny;
        /// <summary>
        /// Created empty in the constructor and filled by GetLayerFromNode in the order the field
        /// nodes appear.
        /// </summary>
        public IList<MyField> Fields;
        public MyLayer(string name, string aliasname, EnumLayerType type)
        {
            Fields = new List<MyField>();
            LayerName = name;
            LayerAliasName = aliasname;
            LayerType = type;
        }
        /// <summary>
        /// With an empty name only the alias is shown; when the alias is non-empty and differs from
        /// the name the result is "name(alias)", for example "DLTB(X)"; otherwise it is just the
        /// name.
        /// </summary>
        public override string ToString()
        {
            if (this.LayerName == "")
            {
                return LayerAliasName;
            }
            else
            {
                if (LayerAliasName != "" && LayerName != LayerAliasName)
                {
                    return this.LayerName + "(" + LayerAliasName + ")";
                }
                return LayerName;
            }
        }
    }
    /// <summary>
    /// One field definition read from the template; the -1 size values mean the template gave no
    /// value for that property.
    /// </summary>
    public class MyField
    {
        public string FieldName = string.Empty;
        public string FieldAliasName = string.Empty;
        /// <summary>
        /// Stays a string type when the template's type text is not recognised.
        /// </summary>
        public esriFieldType FieldType = esriFieldType.esriFieldTypeString;
        public int FieldLength = -1;
        public int FieldPrecision = -1;
        public int FieldScale = -1;
        public MyField()
        {

        }
        /// <summary>
        /// Uses the same rule as MyLayer.ToString: an empty name shows only the alias, a distinct
        /// non-empty alias gives "name(alias)", and otherwise just the name is shown.
        /// </summary>
        public override string ToString()
        {
            if (this.FieldName == "")
            {
                return FieldAliasName;
            }
            else
            {
                if (FieldAliasName != "" && FieldName != FieldAliasName)
                {
                    return this.FieldName + "(" + FieldAliasName + ")";
                }
                return FieldName;
            }
        }
    }
}
