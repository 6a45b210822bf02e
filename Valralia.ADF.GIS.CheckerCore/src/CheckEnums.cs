/*
 * Defines the enumerations shared by the checker: kinds of checked data; file, folder and DEM
 * formats; naming rules for data files, folders and packages; placeholder character classes;
 * script languages and parameter types; table relations; check error and feature levels; field
 * types; enumGCS; directions; and map sheet number positions. Every member is given an explicit
 * number, so reordering members leaves each numeric value unchanged. Description attributes hold
 * the Chinese display labels.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Valralia.ADF.GIS.CheckerCore
{
    #region enum

    /// <summary>
    /// DefaultValue is only metadata for designers and property grids; a field of this type that is
    /// never assigned holds 0, which is VectorType, not OtherDataType.
    /// </summary>
    [DefaultValue(typeof(EnumCheckObjectType), "OtherDataType")]
    public enum EnumCheckObjectType
    {
        [Description("数字线划图")]
        VectorType = 0,
        [Description("数字正射影像")]
        RasterDOMType = 1,
        [Description("数字高程模型")]
        RasterDEMType = 2,
        /// <summary>
        /// By their labels, members 3 to 6 are metadata of specific products, while MateDataType
        /// (9) is labelled as metadata in general.
        /// </summary>
        [Description("数字线划图元数据")]
        MetaDataTypeDLG = 3,
        [Description("数字正射影像元数据")]
        MetaDataTypeDOM = 4,
        [Description("数字高程模型元数据")]
        MetaDataTypeDEM = 5,
        [Description("数字栅格图元数据")]
        MetaDataTypeDRG = 6,
        [Description("目录文件数据")]
        CatalogType = 7,
        [Description("表格数据")]
        TableType = 8,
        [Description("元数据")]
        MateDataType = 9,
        [Description("其它数据")]
        OtherDataType = 10
    }

    public enum EnumCustomNameRulerType
    {
        String = 0,
        Script = 1,
        Placeholder = 2,
        PlugIn = 3
    }

    public enum EnumDataFileNameRuler
    {
        None = 0,
        SameWithMainFile = 1,
        SameWithCurrentFile = 2,
        ContainsCurrentFile = 3,
        PrefixCurrentFile = 4,
        SuffixCurrentFile = 5,
        SameWithCustom = 6,
        ContainsCustom = 7,
        CustomScript = 8,
        Custom = 9,
        StanderMapNo = 10,
        PrefixStanderMapNo = 11,
        SuffixStanderMapNo = 12,
        K005StanderMapNo = 13,
        K002StanderMapNo = 14,
        Placeholder = 15
    }

    public enum EnumDataFileSourceType
    {
        DataUnit = 0,
        DataPackage = 1
    }

    /// <summary>
    /// Here too the attribute names Other, while the language default of the type is MDB (0).
    /// </summary>
    [DefaultValue(typeof(EnumDataFileType), "Other")]
    public enum EnumDataFileType
    {
        [Description("MDB格式")]
        MDB = 0,
        [Description("GDB格式")]
        GDB = 1,
        [Description("SDE格式")]
        SDE = 2,
        [Description("SHP格式")]
        Shp = 3,
        [Description("GRID格式")]
        Grid = 4,
        [Description("IMG格式")]
        Img = 5,
        [Description("BIL格式")]
        Bil = 6,
        [Description("DEM格式")]
        Dem = 7,
        [Description("TIF格式")]
        Tif = 8,
        [Description("ASCII格式")]
        Ascii = 9,
        [Description("MAT格式")]
        Mat = 10,
        [Description("TXT格式")]
        Txt = 11,
        [Description("XLS格式")]
        Xls = 12,
        [Description("XML格式")]
        XML = 13,
        [Description("DXF格式")]
        Dxf = 14,
        [Description("DOC格式")]
        Doc = 15,
        [Description("DWG格式")]
        Dwg = 16,
        [Description("其他格式")]
        Other = 17
    }

    public enum EnumDataFolderNameRuler
    {
        FixedName = 0,
        Others = 1
    }

    /// <summary>
    /// The designer default Folder is also 0, so it agrees with the language default.
    /// </summary>
    [DefaultValue(typeof(EnumDataFolderType), "Folder")]
    public enum EnumDataFolderType
    {
        [Description("文件夹")]
        Folder = 0,
        [Description("SHP格式")]
        Shp = 1,
        [Description("FileGDB格式")]
        FileGDB = 2
    }

    public enum EnumDataNameRuler
    {
        MainDataFile = 0,
        DataPackageFolder = 1,
        DataPackageAndMainDataFile = 2,
        Custom = 3
    }

    public enum EnumObjectState
    {
        Normal = 0,
        Deleted = 1
    }

    public enum EnumObjectType
    {
        DataFile = 0,
        DataFolder = 1,
        DataPackage = 2,
        DataPackageType = 3,
        VirtualDataPackage = 4
    }

    [Serializable]
    public enum EnumOperatorTaskType
    {
        [Description("不进行改变任务操作")]
        None = 0,
        [Description("新增任务")]
        Add = 1,
        [Description("修改任务")]
        Delete = 2
    }

    public enum EnumPackageIdentityType
    {
        MainDataFile = 0,
        MainFolder = 1
    }

    /// <summary>
    /// No member is 0, so an unassigned field of this type holds a value that matches no name;
    /// CheckPlaceholder starts its field at enumUnKnown (-1) explicitly.
    /// </summary>
    [Serializable]
    public enum EnumPlaceholderType
    {
        enumUnKnown = -1,
        enumOnlyNumber = 1,
        enumOnlyLetter = 2,
        enumNumAndLetter = 3,
        enumOnlyChinese = 4,
        enumNotChinese = 5,
        enumAny = 6
    }

    public enum EnumScriptLanguage
    {
        JavaScript = 0,
        JScript = 1,
        VBscript = 2
    }

    public enum EnumScriptParameterType
    {
        String = 0,
        Number = 1,
        Boolean = 2
    }

    /// <summary>
    /// Through these two attributes, designers and property grids find CheckTableRelUITypeEditor
    /// and CheckTableRelConvertor for values of this type.
    /// </summary>
    [Serializable]
    [Editor(typeof(CheckTableRelUITypeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(CheckTableRelConvertor))]
    public enum EnumTableRelation
    {
        /// <summary>
        /// When turning a value into text, CheckTableRelConvertor treats any number other than 0
        /// and 1 as ManyToMany.
        /// </summary>
        OneToOne = 0,
        OneToMany = 1,
        ManyToMany = 2
    }

    /// <summary>
    /// The labels read automatic check, interactive check, and both combined.
    /// </summary>
    [Serializable]
    public enum enumCheckErrorType
    {
        [Description("自动检查")]
        AutoCheck = 0,
        [Description("交互检查")]
        ArticialCheck = 1,
        [Description("自动交互结合检查")]
        AutoAndArticialCheck = 2
    }

    /// <summary>
    /// Numbered differently from enumJoinDirection and enumKeyDirection, so converting between them
    /// by number changes the direction: West is 1, which is Top in enumJoinDirection and Down in
    /// enumKeyDirection.
    /// </summary>
    public enum enumDirection
    {
        [Description("东")]
        East = 0,
        [Description("西")]
        West = 1,
        [Description("南")]
        South = 2,
        [Description("北")]
        North = 3
    }

    public enum enumElementType
    {
        MarkerElement = 0,
        TextElement = 1,
        BmpPictureElement = 2,
        CircleElement = 3,
        LineElement = 4,
        PolygonElement = 5,
        /// <summary>
        /// Set to 100, apart from the single-element kinds 0 to 5, so a range test over 0 to 5
        /// excludes collections.
        /// </summary>
        ElementCollection = 100
    }

    /// <summary>
    /// Mixes raster, vector and table formats such as Mdb, Xls, Shapefile and Dbf; enumUnknown at 0
    /// is the language default.
    /// </summary>
    [Serializable]
    public enum enumEsriDemFormat
    {
        enumUnknown = 0,
        enumArcInfoGrid = 1,
        enumArcInfoAsciiGrid = 2,
        enumBil = 3,
        enumImg = 4,
        enumTif = 5,
        enumDem = 6,
        enumMdb = 7,
        enumSde = 8,
        enumMat = 9,
        enumXls = 10,
        euumXml = 11,
        euumSingleTif = 12,
        enumShapefile = 13,
        enumVct = 14,
        enumDbf = 15
    }

    [Serializable]
    public enum enumFeatureLayerType
    {
        FTUnknown = 0,
        FTPoint = 1,
        FTLine = 2,
        FTPolygon = 3,
        FTAnnotation = 4
    }

    /// <summary>
    /// Normal is both the designer default and the language default, value 0.
    /// </summary>
    [Serializable]
    [DefaultValue(typeof(enumFeatureLevel), "Normal")]
    public enum enumFeatureLevel
    {
        [Description("一般要素")]
        Normal = 0,
        [Description("重要要素")]
        Important = 1,
        [Description("极重要要素")]
        VIP = 2
    }

    [Serializable]
    public enum enumFieldCollectionCheckType
    {
        enumEnumValueCheck = 0,
        enumRangeCheck = 1,
        eunmSpecialValueCheck = 2,
        enumNotNullCheck = 3,
        enumNumbericTypeCheck = 4,
        enumFieldLengthCheck = 5
    }

    /// <summary>
    /// The labels give the Chinese type names, from unknown (0) through short, float, string, date,
    /// long, double, OID, geometry and blob.
    /// </summary>
    [Serializable]
    public enum enumFieldType
    {
        [Description("未知")]
        FieldTypeUnknown = 0,
        [Description("短整型")]
        FieldTypeShort = 1,
        [Description("浮点型")]
        FieldTypeFloat = 2,
        [Description("字符串")]
        FieldTypeString = 3,
        [Description("日期型")]
        FieldTDateTime = 4,
        [Description("长整型")]
        FieldTypeLong = 5,
        [Description("双精度型")]
        FieldTypeDouble = 6,
        [Description("OID")]
        FieldTypeOID = 7,
        [Description("Geometry")]
        FieldTypeGeometry = 8,
        [Description("Blob")]
        FieldTypeBlob = 9
    }

    [Serializable]
    public enum enumFieldValueType
    {
        FieldValueDefault = 0,
        FieldValueEnum = 1,
        FieldValueDigitialRegion = 2
    }

    public enum enumGCS
    {
        beijing54 = 0,
        xian80 = 1,
        china2000 = 2
    }

    [Serializable]
    public enum enumInputType
    {
        enumShapeFile = 0,
        enumMdbFile = 1,
        enumVCTFile = 2,
        enumConverageFile = 3
    }

    public enum enumJoinDirection
    {
        Left = 0,
        Top = 1,
        Right = 2,
        Bottom = 3,
        /// <summary>
        /// Unknow (4) follows the four sides, so the language default 0 is Left rather than
        /// unknown.
        /// </summary>
        Unknow = 4
    }

    public enum enumKeyDirection
    {
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3
    }

    public enum enumMapIDPositionType
    {
        /// <summary>
        /// None is 0, the sides take 1 to 4 and the corners take 5 to 8.
        /// </summary>
        None = 0,
        Top = 1,
        Left = 2,
        Right = 3,
        Bottom = 4,
        LeftTop = 5,
        LeftBottom = 6,
        RightTop = 7,
        RightBottom = 8
    }

    #endregion
}
