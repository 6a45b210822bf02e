namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Column names shared by every reader and writer of the error table. Changing a value,
    /// including the spelling of "IsConfimed", breaks matching against tables that already exist.
    /// </summary>
    public sealed class QualityTableStruct
    {
        /// <summary>
        /// 检查错误表主键字段名
        /// </summary>
        public const string CONST_F_ID = "F_ID";
        /// <summary>
        /// 规则描述
        /// </summary>
        public const string CONST_Rule = "Rule";
        /// <summary>
        /// 检测项类别（即检测器类型）
        /// </summary>
        public const string CONST_CheckItemCategory = "ItemCategory";

        /// <summary>
        ///  是否确认改正
        /// </summary>
        public const string CONST_IsConfimed = "IsConfimed";

        /// <summary>
        /// 任务数据位置，也就是数据库连接的服务器名
        /// </summary>
        public const string CONST_TaskDataFile = "TaskDataFile";

        /// <summary>
        /// 错误级别
        /// </summary>
        public const string CONST_ErrorLevel = "ErrorLevel";

        /// <summary>
        /// 错误描述
        /// </summary>
        public const string CONST_ErrorDescription = "ErrorDes";

        /// <summary>
        /// 发生错误要素所在层名
        /// </summary>
        public const string CONST_LayerName = "LayerName";

        /// <summary>
        /// 关联要素所在层名
        /// </summary>
        public const string CONST_RelatedLayerName = "RelatedLayer";

        /// <summary>
        /// 字段名(检查字段用)
        /// </summary>
        public const string CONST_FieldName = "FieldName";

        /// <summary>
        /// 发生错误的要素OID
        /// </summary>
        public const string CONST_ErrorFeatureOID = "ErrorOID";

        /// <summary>
        /// 关联的要素的OID
        /// </summary>
        public const string CONST_RelatedFeatures = "RelFeatures";

        /// <summary>
        /// 附带备用信息
        /// </summary>
        public const string CONST_Tag = "Tag";

        /// <summary>
        /// 存储扩展属性的字段名
        /// </summary>
        public const string CONST_ExtendedAttribute = "Extended";

        public const string CONST_CheckError = "CheckError";
    }
}
