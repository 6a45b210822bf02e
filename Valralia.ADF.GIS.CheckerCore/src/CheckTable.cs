/*
 * Describes one table or layer to be checked: its name and alias, geometry type, check fields,
 * subtypes, filter clause and the two key-value lists that rank features. The class is marked
 * serializable and its list property carries an XML attribute; the workspace and opened table are
 * marked NonSerialized and are set at runtime. A feature's level comes from reading its key field
 * and matching the value against the VIP list first, then the important list, with Normal as the
 * default. The lookup methods catch exceptions and return null or Normal.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class CheckTable
    {
        private string name;
        private string aliasName;
        private enumFeatureLayerType featureLayerType;
        private List<CheckField> checkFields;
        private CheckDataset checkDataset;
        private CheckSubtypes subTypes;

        /// <summary>
        /// Stored and exposed through WhereClause only; this class never applies it when opening or
        /// reading the table.
        /// </summary>
        private string whereClause;

        private List<string> vipKeyValues;		//重要要素键值
        private List<string> importantKeyValues;	//一般要素键值
        private string keyFiledName;				//键值字段名

        /// <summary>
        /// Cached by GetSourceTableClass on a successful open; it is not exposed by any property
        /// here.
        /// </summary>
        [NonSerialized]
        private ESRI.ArcGIS.Geodatabase.ITable sourceTable;

        public bool NoMust;

        /// <summary>
        /// Name, whereClause, keyFiledName, checkDataset and the data structure stay null until
        /// set. The alias starts empty so ToString falls back to the name, and both key lists start
        /// empty so getFeatureLevel can call Contains on them.
        /// </summary>
        public CheckTable()
        {
            aliasName = "";
            subTypes = new CheckSubtypes();
            checkFields = new List<CheckField>();
            vipKeyValues = new List<string>();
            importantKeyValues = new List<string>();
        }

        [NonSerialized]
        private ESRI.ArcGIS.Geodatabase.IWorkspace workspace;

        //属性结构，供数据检查及两期叠加之用
        private CheckDataStruct _dataStruct;
        public CheckDataStruct DataStruct
        {
            get { return _dataStruct; }
            set { _dataStruct = value; }
        }


        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string AliasName
        {
            get { return aliasName; }
            set { aliasName = value; }
        }

        public enumFeatureLayerType FeatureLayerType
        {
            get { return featureLayerType; }
            set { featureLayerType = value; }
        }

        [XmlArrayItem("CheckFields", typeof(CheckField))]
        public List<CheckField> CheckFields
        {
            get { return checkFields; }
            set { checkFields = value; }
        }

        public CheckSubtypes SubTypes
        {
            get { return subTypes; }
            set { subTypes = value; }
        }

        public string WhereClause
        {
            get { return whereClause; }
            set { whereClause = value; }
        }

        public List<string> VIPKeyValues
        {
            get { return vipKeyValues; }
            set { vipKeyValues = value; }
        }

        public List<string> ImportantKeyValues
        {
            get { return importantKeyValues; }
            set { importantKeyValues = value; }
        }

        public string KeyFiledName
        {
            get { return keyFiledName; }
            set { keyFiledName = value; }
        }

        public CheckDataset CheckDataset
        {
            get { return checkDataset; }
            set { checkDataset = value; }
        }

        public ESRI.ArcGIS.Geodatabase.IWorkspace Workspace
        {
            get { return workspace; }
            // InitFields runs on every assignment, including an assignment of null.
            set
            {
                workspace = value;
                InitFields();
            }
        }

        public CheckField this[int index]
        {
            // An index outside the list gives null rather than an exception; with three fields,
            // index 3 or -1 both return null.
            get
            {
                if (index >= 0 && index < checkFields.Count)
                {
                    return checkFields[index];
                }
                return null;
            }
        }

        public CheckField this[string name]
        {
            // A linear search using case-sensitive string equality; if two fields share a name,
            // the first one in the list wins, and no match gives null.
            get
            {
                foreach (CheckField field in this.checkFields)
                {
                    if (field.Name == name)
                    {
                        return field;
                    }
                }
                return null;
            }
        }


        public override string ToString()
        {
            // Only an exactly empty alias falls back to the name; any other alias, including
            // whitespace, is returned as it is.
            if (aliasName == "")
            {
                return name;
            }
            else
            {
                return aliasName;
            }

        }

        public ESRI.ArcGIS.Geodatabase.ITable GetSourceTableClass()
        {
            try
            {
                // When a current task exists, its data-source workspace replaces whatever
                // Workspace was set before. Without a task, the field's existing value is used.
                CheckTask task = Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask;

                if (task != null)
                {
                    workspace = task.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;
                }
                // If the workspace is null or is not a feature workspace, the cast gives null and
                // the next call throws inside the try, so the method returns null.
                ESRI.ArcGIS.Geodatabase.IFeatureWorkspace featureWorkspace = workspace as ESRI.ArcGIS.Geodatabase.IFeatureWorkspace;

                sourceTable = featureWorkspace.OpenTable(Name);
                return sourceTable;
            }
            catch (System.Exception)
            {
                return null;
                //无法打开
            }

        }
        /// <summary>
        /// 获取检查明细库数据要素类
        /// </summary>
        /// <returns></returns>
        public ESRI.ArcGIS.Geodatabase.ITable GetSourceFeatureClass(ESRI.ArcGIS.Geodatabase.IWorkspace pWorkspace)
        {
            // The cast sits outside the try, but a null result only fails on OpenTable inside it,
            // so the error is logged and null is returned.
            ESRI.ArcGIS.Geodatabase.IFeatureWorkspace featWS = pWorkspace as ESRI.ArcGIS.Geodatabase.IFeatureWorkspace;
            try
            {
                ESRI.ArcGIS.Geodatabase.ITable pTable = featWS.OpenTable(Name);

                return pTable;
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return null;
                //无法打开
            }

        }

        /// <summary>
        /// 获取指定地物的要素等级
        /// </summary>
        /// <param name="OID">地物OID</param>
        /// <param name="pWorkspace">工作空间</param>
        /// <returns></returns>
        public enumFeatureLevel GetFeatureLevel(int OID, ESRI.ArcGIS.Geodatabase.IWorkspace pWorkspace)
        {
            ESRI.ArcGIS.Geodatabase.IFeatureWorkspace featWS = pWorkspace as ESRI.ArcGIS.Geodatabase.IFeatureWorkspace;
            try
            {
                // The feature class is reopened on every call, so ranking many features this way
                // repeats the open each time.
                ESRI.ArcGIS.Geodatabase.IFeatureClass pFeatureClass = featWS.OpenFeatureClass(this.Name);
                if (pFeatureClass == null)
                {
                    return enumFeatureLevel.Normal;
                }
                else
                {
                    ESRI.ArcGIS.Geodatabase.IFeature pFeature = pFeatureClass.GetFeature(OID);
                    // Passes the fetched feature to the feature overload, which reads the key
                    // field and does the list lookup.
                    return this.GetFeatureLevel(pFeature);
                }
            }
            catch (System.Exception e)
            {
                // Any failure, such as a workspace that cannot open the class or an OID that
                // cannot be fetched, is logged and falls through to Normal.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }
            return enumFeatureLevel.Normal;
        }

        /// <summary>
        /// 获取指定地物的要素等级
        /// </summary>
        /// <param name="pFeature">地物</param>
        /// <returns></returns>
        public enumFeatureLevel GetFeatureLevel(ESRI.ArcGIS.Geodatabase.IFeature pFeature)
        {
            try
            {
                if (pFeature == null)
                {
                    return enumFeatureLevel.Normal;
                }
                string keyValue = string.Empty;
                // keyFiledName selects the field whose value is matched against the key lists.
                int keyFieldindex = pFeature.Fields.FindField(this.keyFiledName);
                // Any index that is not above zero ends here with Normal, without reading a value.
                if (keyFieldindex <= 0)
                {
                    return enumFeatureLevel.Normal;
                }
                // The raw field value is converted with ToString, so the lists must hold values in
                // that same text form, for example "1001" for a numeric key of 1001.
                keyValue = pFeature.get_Value(keyFieldindex).ToString();
                return this.getFeatureLevel(keyValue);
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }
            return enumFeatureLevel.Normal;
        }

        /// <summary>
        /// 获取键值对应的要素等级
        /// </summary>
        /// <param name="keyFieldValue">键值</param>
        /// <returns></returns>
        public enumFeatureLevel getFeatureLevel(string keyFieldValue)
        {
            // VIP is checked first, so a value in both lists ranks VIP. Matching is exact and
            // case-sensitive, and a value in neither list is Normal.
            if (vipKeyValues.Contains(keyFieldValue))
            {
                return enumFeatureLevel.VIP;
            }
            else if (importantKeyValues.Contains(keyFieldValue))
            {
                return enumFeatureLevel.Important;
            }
            else
            {
                return enumFeatureLevel.Normal;
            }
        }

        //获取数据库设计文档的“空间特征”属性描述
        //通过本属性，来确定图层的状态未知、点图层、线图层、还是面图层、注记图层
        internal string GetLayerTypeString()
        {
            var strDescription = "";
            // An enum value not listed among these five cases leaves the description as an empty
            // string.
            switch (featureLayerType)
            {
                case enumFeatureLayerType.FTUnknown:
                    strDescription = "未知图层类型";
                    break;
                case enumFeatureLayerType.FTPoint:
                    strDescription = "点图层";
                    break;
                case enumFeatureLayerType.FTLine:
                    strDescription = "线图层";
                    break;
                case enumFeatureLayerType.FTPolygon:
                    strDescription = "面图层";
                    break;
                case enumFeatureLayerType.FTAnnotation:
                    strDescription = "注记图层";
                    break;
            }
            return strDescription;


        }

        internal void InitFields()
        {
            foreach (CheckField pCheckField in this.checkFields)
            {
            }
        }
    }
}
