/*
 * CheckClass describes one layer to be checked: its name, alias, geometry type, fields, subtypes,
 * filter, and a key field with two lists of key values that rank its features. Its methods open
 * the layer's feature class by Name, from a workspace taken from the current task or passed in by
 * the caller. They grade a feature as VIP, Important or Normal by the text of its key-field value.
 * Errors are logged and turned into null or Normal rather than thrown. Setting Workspace links
 * every CheckField already in CheckFields back to this instance, so fill CheckFields first.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 检查类对象
    /// </summary>
    [Serializable, TypeConverter(typeof(CheckClassConverter)), Editor(typeof(CheckClassUITypeEditor), typeof(UITypeEditor))]
    public class CheckClass
    {
        #region Fields

        /// <summary>
        /// 检查类名称
        /// </summary>
        private string name;

        /// <summary>
        /// 检查类别名
        /// </summary>
        private string aliasName;

        /// <summary>
        /// 要素层类型
        /// </summary>
        private enumFeatureLayerType featureLayerType;

        /// <summary>
        /// 检查类字段集合
        /// </summary>
        private List<CheckField> checkFields;

        /// <summary>
        /// 检查
        /// </summary>
        private CheckDataset checkDataset;

        /// <summary>
        /// 要素类子类类型
        /// </summary>
        private CheckSubtypes subTypes;

        /// <summary>
        /// 源数据检查条件
        /// </summary>
        private string whereClause;

        /// <summary>
        /// 重要级别关键属性值要素列表
        /// </summary>
        private List<string> vipKeyValues;

        /// <summary>
        /// 特别关注关键属性值要素列表
        /// </summary>
        private List<string> importantKeyValues;

        /// <summary>
        /// 关键字段名
        /// </summary>
        private string keyFiledName;

        /// <summary>
        /// 源要素类
        /// </summary>
        [NonSerialized]
        private IFeatureClass sourceFeatureClass;

        /// <summary>
        /// 空间参考
        /// </summary>
        private VectorSpatialReference spatialRef;

        /// <summary>
        /// 缓存一下该类型的图层是否是是优先时序数据优先的类型,因为这个都是根据图层名称判断的
        /// </summary>
        public bool NoMust;

        #endregion

        #region Properties

        /// <summary>
        /// 图层空间参考
        /// </summary>
        public VectorSpatialReference SpatialRef
        {
            get { return spatialRef; }
            set { spatialRef = value; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 别名
        /// </summary>
        public string AliasName
        {
            get { return aliasName; }
            set { aliasName = value; }
        }

        /// <summary>
        /// 要素类型
        /// </summary>
        public enumFeatureLayerType FeatureLayerType
        {
            get { return featureLayerType; }
            set { featureLayerType = value; }
        }
        
        /// <summary>
        /// 数据结构
        /// </summary>
        public CheckDataStruct DataStruct
        {
            get { return _dataStruct; }
            set { _dataStruct = value; }
        }


        /// <summary>
        /// 检查类字段集合
        /// </summary>
        [XmlArrayItem("CheckFields", typeof(CheckField))]
        public List<CheckField> CheckFields
        {
            get { return checkFields; }
            set { checkFields = value; }
        }

        /// <summary>
        /// 要素类子类集合
        /// </summary>
        public CheckSubtypes SubTypes
        {
            get { return subTypes; }
            set { subTypes = value; }
        }

        /// <summary>
        /// 原数据检查条件
        /// </summary>
        public string WhereClause
        {
            get { return whereClause; }
            set { whereClause = value; }
        }

        /// <summary>
        /// 非常重要关键属性值要素列表
        /// </summary>
        public List<string> VIPKeyValues
        {
            get { return vipKeyValues; }
            set { vipKeyValues = value; }
        }

        /// <summary>
        /// 重要关键属性值要素列表
        /// </summary>
        public List<string> ImportantKeyValues
        {
            get { return importantKeyValues; }
            set { importantKeyValues = value; }
        }

        /// <summary>
        /// 关键字段名
        /// </summary>
        public string KeyFiledName
        {
            get { return keyFiledName; }
            set { keyFiledName = value; }
        }

        /// <summary>
        /// 数据集文件夹
        /// </summary>
        public CheckDataset CheckDataset
        {
            get { return checkDataset; }
            set { checkDataset = value; }
        }

        /// <summary>
        /// 工作空间
        /// </summary>
        public IWorkspace Workspace
        {
            get { return workspace; }
            set
            {
                // The setter also calls InitFields, so each CheckField gets a back-reference to
                // this class. Fields added to CheckFields after this point stay unlinked until
                // Workspace is set again or InitFields runs.
                workspace = value;
                InitFields();
            }
        }

        /// <summary>
        /// 属性
        /// </summary>
        [NonSerialized]
        private IWorkspace workspace;

        /// <summary>
        /// Backing field for DataStruct. The constructor does not set it, so it stays null until it
        /// is assigned.
        /// </summary>
        CheckDataStruct _dataStruct;


        /// <summary>
        /// 索引器
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public CheckField this[int index]
        {
            get
            {
                // An index out of range returns null instead of throwing. For example, with 3
                // fields, indexes 0–2 return a field and 3 or -1 return null. checkFields itself
                // must not be null, which the setter allows.
                if (index >= 0 && index < checkFields.Count)
                {
                    return checkFields[index];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 索引器
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public CheckField this[string name]
        {
            get
            {
                // Linear scan with case-sensitive ordinal string equality. With duplicate names
                // the first match wins, and with no match the result is null.
                foreach (CheckField field in checkFields)
                {
                    if (field.Name == name)
                    {
                        return field;
                    }
                }
                return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 构造函数
        /// </summary>
        public CheckClass()
        {
            // The alias starts as "" so ToString falls back to Name. The lists start empty so
            // getFeatureLevel can call Contains without null checks.
            aliasName = "";
            subTypes = new CheckSubtypes();
            checkFields = new List<CheckField>();
            vipKeyValues = new List<string>();
            importantKeyValues = new List<string>();
        }

        /// <summary>
        /// 字符串转换
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only an exactly empty alias falls back to name; any other alias, including
            // whitespace, is returned as is.
            if (aliasName == "")
            {
                return name;
            }
            else
            {
                return aliasName;
            }
        }
        /// <summary>
        /// 检查时
        /// 获得检查要素类
        /// </summary>
        /// <returns></returns>
        public IFeatureClass GetSourceFeatureClass()
        {
            try
            {
                // When a task is running, its data source workspace overwrites the stored
                // workspace field, and it stays there for later calls; InitFields is not run on
                // this path. With no task, the previously set Workspace is used. If that is null,
                // the null dereference below lands in the catch and null is returned.
                CheckTask task = ApplicationUtility.CurrentRuntime.CurrentTask;
                if (task != null)
                {
                    workspace = task.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;
                }
                IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
                // The opened class is cached in sourceFeatureClass as well as returned.
                sourceFeatureClass = featureWorkspace.OpenFeatureClass(Name);
                return sourceFeatureClass;
            }
            catch (Exception error)
            {
                LogHelper.Error.Append(error);
                return null;
            }
        }

        /// <summary>
        /// 检索数据库时
        /// 获得源要素类
        /// </summary>
        /// <returns></returns>
        public IFeatureClass GetSrcFeatureClassFromOriginalData()
        {
            try
            {
                CheckTask task = ApplicationUtility.CurrentRuntime.CurrentTask;
                // Stays empty when there is no task or the input type is none of the three handled
                // below. In that case the stored workspace is kept and OpenFeatureClass gets an
                // empty name. Any exception from that is logged and null is returned.
                string featureClassName = string.Empty;
                if (task != null)
                {
                    //如果是其他数据源
                    if (task.InputType == enumInputType.enumShapeFile)
                    {
                        // Shapefile inputs store each layer under a name prefixed by the task's
                        // Xzqdm and DataYear. For example, "12" + "34" + Name "LINE" opens
                        // "1234LINE".
                        featureClassName = task.Xzqdm + task.DataYear + this.Name;
                        workspace = task.OriginalWorkspace;
                    }

                    else if (task.InputType == enumInputType.enumMdbFile)
                    {
                        featureClassName = this.Name;
                        workspace = task.OriginalWorkspace;
                    }
                    else if (task.InputType == enumInputType.enumVCTFile)
                    {
                        featureClassName = this.Name;
                        // VCT inputs are read from the task's TopoWorkspace rather than
                        // OriginalWorkspace, with the plain layer name.
                        workspace = task.TopoWorkspace;
                    }
                }
                IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
                sourceFeatureClass = featureWorkspace.OpenFeatureClass(featureClassName);
                return sourceFeatureClass;
            }
            catch (Exception error)
            {
                LogHelper.Error.Append(error);
                return null;
            }
        }

        /// <summary>
        /// 从拓扑工作空间获取源要素类
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <returns></returns>
        public IFeatureClass GetSrcFeatClassFromTopoWks(IWorkspace pWorkspace)
        {
            // Unlike the task-based overloads, this touches neither workspace nor
            // sourceFeatureClass. The `as` cast cannot throw, and a null or non-feature workspace
            // fails inside the try and is logged as an error.
            IFeatureWorkspace featureWorkspace = pWorkspace as IFeatureWorkspace;
            try
            {
                string fcName = this.Name;
                return featureWorkspace.OpenFeatureClass(fcName);
            }
            catch (Exception error)
            {
                LogHelper.Error.Append(error);
                return null;
            }
        }

        /// <summary>
        /// 使用指定的数据集
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <returns></returns>
        public IFeatureClass GetSourceFeatureClass(IWorkspace pWorkspace)
        {
            // Same behaviour as GetSrcFeatClassFromTopoWks: opens Name from the given workspace
            // without caching it, and returns null on any error.
            IFeatureWorkspace featureWorkspace = pWorkspace as IFeatureWorkspace;
            try
            {
                return featureWorkspace.OpenFeatureClass(this.Name);
            }
            catch (Exception error)
            {
                LogHelper.Error.Append(error);
                return null;
            }
        }

        /// <summary>
        /// 获得指定要素的重要级别
        /// </summary>
        /// <param name="OID"></param>
        /// <param name="pWorkspace">工作空间</param>
        /// <returns></returns>
        public enumFeatureLevel GetFeatureLevel(int OID, IWorkspace pWorkspace)
        {
            IFeatureWorkspace featureWorkspace = pWorkspace as IFeatureWorkspace;
            try
            {
                // The feature class is reopened on every call, so grading many OIDs this way
                // repeats the open each time.
                IFeatureClass pFeatureClass = featureWorkspace.OpenFeatureClass(this.Name);
                if(pFeatureClass==null)
                {
                    return enumFeatureLevel.Normal;
                }
                // Any exception here, such as one from fetching an OID the class does not hold, is
                // caught below and yields Normal.
                IFeature currentFeature = pFeatureClass.GetFeature(OID);

                // Delegates to the IFeature overload, which reads the key field and ranks its
                // value.
                return this.GetFeatureLevel(currentFeature);
            }
            catch (Exception error)
            {
                LogHelper.Error.Append(error);
            }
            return enumFeatureLevel.Normal;
        }

        /// <summary>
        /// 获得指定要素的重要级别
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns></returns>
        public enumFeatureLevel GetFeatureLevel(IFeature pFeature)
        {
            try
            {
                // Each missing input gives Normal in turn: no feature, no key field name
                // configured, or a key field absent from the feature.
                if (pFeature == null)
                {
                    return enumFeatureLevel.Normal;
                }

                //获取当前要素的关键字段值
                if (string.IsNullOrEmpty(keyFiledName))
                {
                    return enumFeatureLevel.Normal;
                }

                // FindField returns -1 when the field does not exist, which the next check treats
                // as Normal.
                int index = pFeature.Fields.FindField(this.KeyFiledName);
                if (index < 0)
                {
                    return enumFeatureLevel.Normal;
                }
                string pKeyFieldValue = string.Empty;
                // The value is compared as text, so numeric keys must be listed in
                // VIPKeyValues/ImportantKeyValues in the same string form ToString produces.
                pKeyFieldValue = pFeature.get_Value(index).ToString();

                //根据所有的要素以及重要等级判断当前要素的等级
                return getFeatureLevel(pKeyFieldValue);
            }
            catch (Exception error)
            {
                LogHelper.Error.Append(error);
            }
            return enumFeatureLevel.Normal;
        }

        /// <summary>
        /// 返回要素层类型(检查用)
        /// </summary>
        /// <returns></returns>
        internal string GetLayerTypeString()
        {
            // Returns a Chinese display label for the geometry type (unknown, point, line,
            // polygon, annotation). An enum value not listed falls to default and yields "".
            string rs = "";
            switch (featureLayerType)
            {
                case enumFeatureLayerType.FTUnknown:
                    rs = "未知图层类型";
                    break;
                case enumFeatureLayerType.FTPoint:
                    rs = "点图层";
                    break;
                case enumFeatureLayerType.FTLine:
                    rs = "线图层";
                    break;
                case enumFeatureLayerType.FTPolygon:
                    rs = "面图层";
                    break;
                case enumFeatureLayerType.FTAnnotation:
                    rs = "注记图层";
                    break;
                default:
                    break;
            }
            return rs;
        }

        /// <summary>
        /// 初始化检查字段的类指针
        /// </summary>
        internal void InitFields()
        {
            // Sets each field's owner to this instance. It throws if checkFields has been set to
            // null.
            foreach (CheckField field in this.checkFields)
            {
                field.CheckClass = this;
            }
        }
        #endregion

        /// <summary>
        /// 根据关键字段值
        /// 查询要素优先级
        /// </summary>
        /// <param name="keyFieldValue"></param>
        /// <returns></returns>
        public enumFeatureLevel getFeatureLevel(string keyFieldValue)
        {

            //非常重要关键属性值
            if (this.vipKeyValues.Contains(keyFieldValue))
            {
                return enumFeatureLevel.VIP;
            }

            //重要级别
            if (this.importantKeyValues.Contains(keyFieldValue))
            {
                return enumFeatureLevel.Important;
            }
            return enumFeatureLevel.Normal;
        }
    }
}
