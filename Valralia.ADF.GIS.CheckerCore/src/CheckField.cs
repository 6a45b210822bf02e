/*
 * Describes one field to be checked: the expected schema (type, length, precision, nullability),
 * the owning check class or table by object and by name, and code or dictionary values used by
 * rules. It resolves the real geodatabase field lazily. GetSourceField goes through a feature
 * class and GetSourceTableField goes through a table, and both cache into the same sourceField, so
 * whichever succeeds first decides the result for later calls. When the owner has no workspace,
 * the feature class or table is opened by name from the current task's topology workspace.
 * ItemInfoCur pairs a stored value with its display text.
 */
using System;
using System.Collections;
using System.Data;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 检查字段信息定义
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(CheckFieldConverter))]
    [System.ComponentModel.Editor(typeof(CheckFieldUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class CheckField
    {

        #region 字段信息

        //实体名
        private string name;
        //别名
        private string aliasName;
        //是否允许空
        private bool isNullable;
        //字段长度
        private int length;
        //精度
        private int floatLength;
        //字段类型枚举
        private enumFieldType fieldType;
        //字段值类型枚举
        private enumFieldValueType fieldValueType;
        //检查实体类对象
        private CheckClass checkClass;
        private CheckTable checkTable;
        //检查数据表名
        private string checkTableName;

        //检查实体类名
        private string checkClassName;
        private bool isSelected;
        /// <summary>
        /// These geodatabase references are not serialized; after deserialization they are null and
        /// get rebuilt by the Get methods.
        /// </summary>
        [NonSerialized]
        private IFeatureClass sourceFeatureClass;
        [NonSerialized]
        private IField sourceField;
        [NonSerialized]
        private ITable sourceTable;

        /// <summary>
        /// 编码值集
        /// </summary>
        public System.Collections.ArrayList CodeValues;

        /// <summary>
        /// 编码字段内含几个区划单元，此项存储很多“值名称“关系对。
        /// </summary>
        public string RegionValueInfo;

        /// <summary>
        /// 数字码字段内含几个数字码段，比如：行政代码含有省市县三级信息，那么就有三个元素。此项存储很多“值名称“关系对。
        /// </summary>
        public ArrayList  DigiValueInfos;

        /// <summary>
        /// 以行视图形式加载数据字典
        /// </summary>
        private DataTable dt = new DataTable();

        #endregion

        /// <summary>
        /// Name starts null while the alias starts empty, and both value lists are created here, so
        /// rules can read CodeValues without a null check.
        /// </summary>
        public CheckField()
        {
            aliasName = "";
            this.FieldValueType = enumFieldValueType.FieldValueDefault;
            this.CodeValues = new System.Collections.ArrayList();
            DigiValueInfos = new ArrayList();
        }

        #region 字段信息属性设置

        /// <summary>
        /// 属性名称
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
        /// 静否允许为空
        /// </summary>
        public bool IsNullable
        {
            get { return isNullable; }
            set { isNullable = value; }
        }

        /// <summary>
        /// 属性长度
        /// </summary>
        public int Length
        {
            get { return length; }
            set { length = value; }
        }

        /// <summary>
        /// 精度
        /// </summary>
        public int FloatLength
        {
            get { return floatLength; }
            set { floatLength = value; }
        }

        /// <summary>
        /// 属性类型
        /// </summary>
        public enumFieldType FieldType
        {
            get { return fieldType; }
            set { fieldType = value; }
        }

        /// <summary>
        ///  属性值类型
        /// </summary>
        public enumFieldValueType FieldValueType
        {
            get { return fieldValueType; }
            set { fieldValueType = value; }
        }

        /// <summary>
        /// 检查实体类名
        /// </summary>
        public string CheckClassName
        {
            get { return this.checkClassName; }
            set { this.checkClassName = value; }
        }
        /// <summary>
        /// 检查实体类对象
        /// </summary>
        public CheckClass CheckClass
        {
            get { return this.checkClass; }
            set { this.checkClass = value; }
        }

        /// <summary>
        /// 检查表名
        /// </summary>
        public string CheckTableName
        {
            get { return checkTableName; }
            set { checkTableName = value; }
        }

        /// <summary>
        /// 检查表
        /// </summary>
        public CheckTable CheckTable
        {
            get { return checkTable; }
            set { checkTable = value; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }
        #endregion

        /// <summary>
        /// 重写字符显示
        /// </summary>
        public override string ToString()
        {
            // For example, class Roads and field NAME give "Roads.NAME"; an unset class name gives
            // ".NAME".
            return this.CheckClassName + "." + this.Name;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        public CheckField Clone()
        {
            // MemberwiseClone is shallow: the clone shares CodeValues, DigiValueInfos, the
            // DataTable, the owner objects and the cached geodatabase references with the
            // original.
            CheckField pNewObject = this.MemberwiseClone() as CheckField;
            return pNewObject;
        }

        /// <summary>
        /// 返回要素集
        /// </summary>
        public IFeatureClass GetSourceFeatureClass()
        {
            //添加判断，如果当前类从检查列表中选取，则从当前类中直接返回

            try
            {
                // An owner class with a workspace is preferred. Otherwise the class is opened by
                // checkClassName from the task's topology workspace. Each call reopens and
                // replaces the cached sourceFeatureClass, and any exception, such as having no
                // current task, yields null.
                if (checkClass != null && checkClass.Workspace != null)
                {
                    sourceFeatureClass = checkClass.GetSourceFeatureClass();
                }
                else
                {
                    IWorkspace pTopWS = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                    IFeatureWorkspace curFeatureWORK = pTopWS as IFeatureWorkspace;
                    sourceFeatureClass = DataTransferManger.OpenFeatureClass(curFeatureWORK
                        , this.checkClassName);
                }

                return sourceFeatureClass;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// When checkTable is null the fallback opens the table by the stored checkTableName.
        /// A successful fallback also overwrites checkTableName.
        /// </summary>
        public ITable GetSourceTable()
        {
            try
            {
                if (checkTable != null && checkTable.Workspace != null)
                {
                    sourceTable = checkTable.GetSourceTableClass();
                }
                else
                {
                    if (checkTable != null)
                    {
                        // The attached table's name is copied before OpenTable runs, so it changes
                        // even if the open then fails. It is copied only when a CheckTable object
                        // exists; otherwise the stored name is used as is.
                        checkTableName = checkTable.Name;
                    }
                    IWorkspace pTopWS = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                    IFeatureWorkspace curFeatureWORK = pTopWS as IFeatureWorkspace;
                    sourceTable = curFeatureWORK.OpenTable(checkTableName);
                }

                return sourceTable;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 返回要素集字段
        /// </summary>
        public IField GetSourceField()
        {
            // Once a field is found it is cached and returned on every later call. A miss leaves
            // it null, so the next call searches again.
            if (sourceField == null)
            {
                if (sourceFeatureClass == null)
                {
                    // The return value is ignored; the call is made for its side effect of setting
                    // sourceFeatureClass.
                    GetSourceFeatureClass();
                }
                if (sourceFeatureClass != null)
                {
                    sourceField = GetFieldByFieldName(this.Name, sourceFeatureClass);
                }
            }
            return sourceField;
        }

        /// <summary>
        /// 返回表中的字段
        /// </summary>
        public IField GetSourceTableField()
        {
            if (sourceField == null)
            {
                if (sourceTable == null)
                {
                    GetSourceTable();
                }
                if (sourceTable != null)
                {
                    sourceField = GetFieldByFieldName(this.Name, sourceTable);
                }
            }
            return sourceField;
        }

        /// <summary>
        /// 按照字段名查找字段，返回空值表示没找到
        /// </summary>
        private IField GetFieldByFieldName(string fieldName, IFeatureClass featureClass)
        {
            // FindField gives -1 when the name is absent, which leaves the result null.
            int findIndex = featureClass.FindField(fieldName);
            IFields fields = featureClass.Fields;
            IField result = null;
            if (findIndex >= 0)
            {
                result = fields.get_Field(findIndex);
            }
            return result;
        }

        /// <summary>
        /// Same lookup as the feature-class overload, for plain tables.
        /// </summary>
        private IField GetFieldByFieldName(string fieldName, ITable pTable)
        {
            int findIndex = pTable.FindField(fieldName);
            IFields fields = pTable.Fields;
            IField result = null;
            if (findIndex >= 0)
            {
                result = fields.get_Field(findIndex);
            }
            return result;
        }

        /// <summary>
        /// 获取属性类型
        /// </summary>
        internal string GetFieldTypeString()
        {
            // Returns a Chinese label for the type; any enum value not listed here yields an empty
            // string.
            string type = "";
            switch (this.fieldType)
            {
                case enumFieldType.FieldTypeUnknown:
                    type = "未设置";
                    break;
                case enumFieldType.FieldTypeShort:
                    type = "短整型";
                    break;
                case enumFieldType.FieldTypeFloat:
                    type = "浮点型";
                    break;
                case enumFieldType.FieldTypeString:
                    type = "字符串";
                    break;
                case enumFieldType.FieldTDateTime:
                    type = "日期型";
                    break;
                case enumFieldType.FieldTypeLong:
                    type = "长整型";
                    break;
                case enumFieldType.FieldTypeDouble:
                    type = "双精度浮点型";
                    break;
                case enumFieldType.FieldTypeOID:
                    type = "ObjectID";
                    break;
                case enumFieldType.FieldTypeGeometry:
                    type = "Geometry";
                    break;
                case enumFieldType.FieldTypeBlob:
                    type = "大字段（Blob）";
                    break;
            }
            return type;
        }
    }

    /// <summary>
    /// 条件检查字段的值得组合信息
    /// </summary>
    [Serializable()]
    public class ItemInfoCur
    {
        //字段值
        public Object Objectvalue;
        //对应值的中文解释
        public Object Rendervalue;

        /// <summary>
        /// Holds a raw field value and its explanatory text, used to build value-and-meaning pairs
        /// for conditional checks.
        /// </summary>
        public ItemInfoCur(Object objectvalue, Object rendervalue)
        {
            this.Objectvalue = objectvalue;
            this.Rendervalue = rendervalue;
        }
        public override string ToString()
        {
            // Concatenates the text before the value with no separator, for example "市" and "01"
            // give "市01"; both members must be non-null.
            return this.Rendervalue.ToString() + this.Objectvalue.ToString();
        }
    }
}
