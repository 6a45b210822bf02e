// Stand-in for ArcObjects (ESRI.ArcGIS.Geodatabase): data access, topology, raster and TIN interfaces.
using System;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Declares the geodatabase contracts as bare interfaces, with no code behind any member:
    /// workspaces and their factories, datasets and dataset names, tables, feature classes, rows,
    /// cursors, fields, filters, statistics, topology, raster and TIN. Several of them declare
    /// fewer members than the ArcObjects interfaces of the same name, so code that calls a member
    /// missing here will not compile against these declarations.
    /// </summary>
    public interface IWorkspaceFactory
    {
        IWorkspace OpenFromFile(string fileName, int hWnd);
        IWorkspace Open(IPropertySet connectionProperties, int hWnd);
        IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd);
    }
    public interface IWorkspaceFactory2 : IWorkspaceFactory { }

    public interface IWorkspace
    {
        string PathName { get; }
        esriWorkspaceType Type { get; }
        IPropertySet ConnectionProperties { get; }
        IEnumDataset get_Datasets(esriDatasetType datasetType);
        IEnumDatasetName get_DatasetNames(esriDatasetType datasetType);
        void ExecuteSQL(string sqlStmt);
    }
    /// <summary>
    /// Declares no members here, unlike the ArcObjects IWorkspace2, which adds get_NameExists for
    /// checking whether a dataset name is taken.
    /// </summary>
    public interface IWorkspace2 : IWorkspace { }
    public interface IFeatureWorkspace
    {
        IFeatureClass OpenFeatureClass(string name);
        ITable OpenTable(string name);
        IFeatureDataset OpenFeatureDataset(string name);
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID CLSID, UID EXTCLSID, esriFeatureType featureType, string shapeFieldName, string configKeyword);
        ITable CreateTable(string name, IFields fields, UID CLSID, UID EXTCLSID, string configKeyword);
        IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference);
    }
    public interface IFeatureWorkspaceManage { void DeleteByName(IDatasetName name); }
    public interface IFeatureWorkspaceAnno
    {
        IFeatureClass CreateAnnotationClass(string name, IFields fields, UID CLSID, UID EXTCLSID, string shapeFieldName, string configKeyword, IFeatureDataset dstFeatureDataset, IFeatureClass srcFeatureClass, object annoProperties, object referenceScale, object symbolCollection, bool autoCreate, bool updateOnShapeChange = true, bool requireSymbolID = false, bool allowSymbolOverrides = true, IWorkspaceEdit ownerFeatureWorkspaceEdit = null);
    }
    public interface IWorkspaceEdit
    {
        void StartEditing(bool withUndoRedo);
        void StopEditing(bool saveEdits);
        void StartEditOperation();
        void StopEditOperation();
        void AbortEditOperation();
        bool IsBeingEdited();
    }
    public interface IMultiuserWorkspaceEdit
    {
        bool SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode editMode);
        void StartMultiuserEditing(esriMultiuserEditSessionMode editMode);
    }
    public interface IVersionedObject { bool IsRegisteredAsVersioned { get; } }
    public interface IDatabaseCompact { bool CanCompact(); void Compact(); }
    public interface ISpatialCacheManager { void FillCache(IEnvelope extent); void EmptyCache(); bool CacheIsFull { get; } }

    public interface IDataset
    {
        string Name { get; }
        string BrowseName { get; set; }
        string Category { get; }
        esriDatasetType Type { get; }
        IWorkspace Workspace { get; }
        IName FullName { get; }
        IEnumDataset Subsets { get; }
        bool CanDelete();
        void Delete();
    }
    public interface IGeoDataset { ISpatialReference SpatialReference { get; } IEnvelope Extent { get; } }
    public interface IGeoDatasetSchemaEdit { void AlterSpatialReference(ISpatialReference spatialReference); }
    public interface ISchemaLock { void ChangeSchemaLock(esriSchemaLock schemaLock); }
    public interface IEnumDataset { IDataset Next(); void Reset(); }
    public interface IEnumDatasetName { IDatasetName Next(); void Reset(); }
    /// <summary>
    /// Only Next is declared here; the ArcObjects IEnumFeatureClass also has Reset.
    /// </summary>
    public interface IEnumFeatureClass { IFeatureClass Next(); }
    public interface IFeatureClassContainer
    {
        int ClassCount { get; }
        IEnumFeatureClass Classes { get; }
        IFeatureClass get_Class(int index);
        IFeatureClass get_ClassByID(int classID);
        IFeatureClass get_ClassByName(string name);
    }
    public interface IFeatureDataset : IDataset { IFeatureClass CreateFeatureClass(string name, IFields fields, UID CLSID, UID EXTCLSID, esriFeatureType featureType, string shapeFieldName, string configKeyword); }

    public interface IDatasetName : IName
    {
        string Name { get; set; }
        esriDatasetType Type { get; }
        IWorkspaceName WorkspaceName { get; set; }
        IEnumDatasetName SubsetNames { get; }
    }
    public interface IWorkspaceName : IName
    {
        string PathName { get; set; }
        string WorkspaceFactoryProgID { get; set; }
        IPropertySet ConnectionProperties { get; set; }
    }
    public interface IFeatureClassName { IDatasetName FeatureDatasetName { get; set; } }
    public interface IFeatureDatasetName { IEnumDatasetName FeatureClassNames { get; } IEnumDatasetName TableNames { get; } IEnumDatasetName RelationshipClassNames { get; } }
    public interface ICoverageName { esriCoverageType CoverageType { get; } }
    public enum esriCoverageType { esriCoverageLabelPoint = 1, esriCoverageLine = 2, esriCoverageNode = 3, esriCoverageRegion = 4 }

    public interface IClass
    {
        string Name { get; }
        IFields Fields { get; }
        int FindField(string name);
        bool HasOID { get; }
        string OIDFieldName { get; }
        object Extension { get; }
    }
    public interface IObjectClass : IClass { int ObjectClassID { get; } string AliasName { get; } }
    public interface IClassSchemaEdit { void AlterAliasName(string name); }
    public interface ITable : IClass
    {
        IRow CreateRow();
        ICursor GetRows(object oids, bool recycling);
        IRowBuffer CreateRowBuffer();
        void DeleteSearchedRows(IQueryFilter queryFilter);
        int RowCount(IQueryFilter queryFilter);
        ICursor Search(IQueryFilter queryFilter, bool recycling);
        ICursor Insert(bool useBuffering);
    }
    public interface IFeatureClass : IObjectClass
    {
        esriGeometryType ShapeType { get; }
        esriFeatureType FeatureType { get; }
        string ShapeFieldName { get; }
        IField AreaField { get; }
        IField LengthField { get; }
        IFeatureDataset FeatureDataset { get; }
        IFeature CreateFeature();
        IFeature GetFeature(int id);
        IFeatureCursor GetFeatures(object fids, bool recycling);
        IFeatureBuffer CreateFeatureBuffer();
        int FeatureCount(IQueryFilter queryFilter);
        IFeatureCursor Search(IQueryFilter filter, bool recycling);
        IFeatureCursor Update(IQueryFilter filter, bool recycling);
        IFeatureCursor Insert(bool useBuffering);
        ISelectionSet Select(IQueryFilter queryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer);
    }
    public interface IRowBuffer
    {
        IFields Fields { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
        RowValues Value { get; }
    }
    public interface IRow : IRowBuffer
    {
        bool HasOID { get; }
        int OID { get; }
        ITable Table { get; }
        void Store();
        void Delete();
    }
    public interface IObject : IRow { IObjectClass Class { get; } }
    public interface IFeatureBuffer : IRowBuffer { IGeometry Shape { get; set; } }
    public interface IFeature : IObject
    {
        IGeometry Shape { get; set; }
        IGeometry ShapeCopy { get; }
        IEnvelope Extent { get; }
        esriFeatureType FeatureType { get; }
    }
    public interface IEnumFeature { IFeature Next(); void Reset(); }
    public interface IEnumFeatureSetup { bool AllFields { get; set; } }

    public interface ICursor
    {
        int FindField(string name);
        IRow NextRow();
        object InsertRow(IRowBuffer buffer);
        void Flush();
    }
    public interface IFeatureCursor
    {
        IFeature NextFeature();
        void DeleteFeature();
        object InsertFeature(IFeatureBuffer buffer);
        void Flush();
    }
    public interface ISelectionSet
    {
        int Count { get; }
        IEnumIDs IDs { get; }
        void Search(IQueryFilter queryFilter, bool recycling, out ICursor cursor);
    }
    public interface IEnumIDs { int Next(); void Reset(); }

    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int index);
        int FindField(string name);
    }
    public interface IFields2 : IFields { }
    public interface IFieldsEdit : IFields
    {
        void AddField(IField field);
        void DeleteField(IField field);
    }
    public interface IField
    {
        string Name { get; }
        string AliasName { get; }
        esriFieldType Type { get; }
        int Length { get; }
        int Precision { get; }
        int Scale { get; }
        bool IsNullable { get; }
        bool Editable { get; }
        IDomain Domain { get; }
        IGeometryDef GeometryDef { get; }
    }
    public interface IFieldEdit : IField
    {
        string Name_2 { set; }
        string AliasName_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
        int Precision_2 { set; }
        int Scale_2 { set; }
        bool IsNullable_2 { set; }
        bool Required_2 { set; }
        object DefaultValue_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
        new string Name { get; set; }
        new string AliasName { get; set; }
        new esriFieldType Type { get; set; }
        new int Length { get; set; }
        new IGeometryDef GeometryDef { get; set; }
    }
    public interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; }
    }
    public interface IGeometryDefEdit : IGeometryDef
    {
        esriGeometryType GeometryType_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
        bool HasZ_2 { set; }
        bool HasM_2 { set; }
        void set_GridSize(int index, double size);
        int GridCount_2 { set; }
        double AvgNumPoints_2 { set; }
        new esriGeometryType GeometryType { get; set; }
        new ISpatialReference SpatialReference { get; set; }
        new int GridCount { get; set; }
        new double AvgNumPoints { get; set; }
    }
    /// <summary>
    /// Declares no members here, while the ArcObjects IDomain exposes properties such as Name,
    /// Description and Type.
    /// </summary>
    public interface IDomain { }
    public interface ICodedValueDomain : IDomain { int CodeCount { get; } object get_Value(int index); }
    public interface ISubtypes { bool HasSubtype { get; } string SubtypeFieldName { get; set; } IEnumSubtype Subtypes { get; } string get_SubtypeName(int subtypeCode); }
    public interface IEnumSubtype { string Next(out int subtypeCode); void Reset(); }
    public interface IFieldChecker
    {
        IWorkspace InputWorkspace { get; set; }
        IWorkspace ValidateWorkspace { get; set; }
        void Validate(IFields fields, out IEnumFieldError error, out IFields fixedFields);
    }
    public interface IEnumFieldError { }

    /// <summary>
    /// Only WhereClause is declared here; the ArcObjects IQueryFilter also has SubFields, AddField
    /// and OutputSpatialReference, so a filter cannot limit the fields read or set an output
    /// spatial reference through this interface.
    /// </summary>
    public interface IQueryFilter
    {
        string WhereClause { get; set; }
    }
    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        string GeometryField { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
        string SpatialRelDescription { get; set; }
    }

    /// <summary>
    /// Only Sum is declared here; the ArcObjects IStatisticsResults also reports Count, Mean,
    /// Minimum, Maximum and StandardDeviation.
    /// </summary>
    public interface IStatisticsResults { double Sum { get; } }
    public interface IDataStatistics
    {
        ICursor Cursor { set; }
        string Field { get; set; }
        System.Collections.IEnumerator UniqueValues { get; }
        IStatisticsResults Statistics { get; }
    }

    public interface IObjectClassDescription
    {
        IFields RequiredFields { get; }
        UID InstanceCLSID { get; }
        UID ClassExtensionCLSID { get; }
    }
    public interface IFeatureClassDescription : IObjectClassDescription { string ShapeFieldName { get; } }

    public interface IRecordSet { ITable Table { get; } }
    public interface IRecordSetInit { ICursor Insert(); void CreateTable(IFields fields); }
    public interface IFeatureDataConverter
    {
        IEnumInvalidObject ConvertFeatureClass(IFeatureClassName inputDatasetName, IQueryFilter inputQueryFilter, IFeatureDatasetName outputFDatasetName, IFeatureClassName outputFClassName, IGeometryDef outputGeometryDef, IFields outputFields, string configKey, int flushInterval, int parentHWND);
    }
    public interface IEnumInvalidObject { }
    public interface IGeoDatabaseBridge
    {
        IFeatureCursor GetFeatures(IFeatureClass featureClass, ref int[] fids, bool recycling);
    }

    // topology
    public interface ITopologyContainer
    {
        ITopology CreateTopology(string name, double clusterTolerance, int maxGeneratedErrorCount, string configurationKeyword);
        int TopologyCount { get; }
        ITopology get_Topology(int index);
        ITopology get_TopologyByName(string name);
    }
    public interface ITopologyContainer2 : ITopologyContainer
    {
    }
    public interface ITopology
    {
        void AddClass(IClass classToAdd, double weight, int xyRank, int zRank, bool eventNotificationOnValidate);
        IEnvelope ValidateTopology(IEnvelope areaToValidate);
        IPolygon get_DirtyArea(IPolygon location);
    }
    public interface IRule { }
    public interface IEnumRule { IRule Next(); void Reset(); }
    public interface ITopologyRule : IRule
    {
        esriTopologyRuleType TopologyRuleType { get; set; }
        string Name { get; set; }
        int OriginClassID { get; set; }
        int OriginSubtype { get; set; }
        bool AllOriginSubtypes { get; set; }
        int DestinationClassID { get; set; }
        int DestinationSubtype { get; set; }
        bool AllDestinationSubtypes { get; set; }
    }
    public interface ITopologyRuleContainer
    {
        void AddRule(ITopologyRule rule);
        void DeleteRule(ITopologyRule rule);
        bool get_CanAddRule(ITopologyRule rule);
        IEnumRule Rules { get; }
    }
    public interface IErrorFeatureContainer
    {
        IEnumTopologyErrorFeature get_ErrorFeatures(ISpatialReference spatialReference, ITopologyRule rule, IEnvelope extent, bool errors, bool exceptions);
    }
    public interface IEnumTopologyErrorFeature { ITopologyErrorFeature Next(); }
    public interface ITopologyErrorFeature
    {
        int OriginClassID { get; }
        int OriginOID { get; }
        int DestinationOID { get; }
        esriTopologyRuleType TopologyRuleType { get; }
        esriGeometryType ShapeType { get; }
    }

    // raster and TIN (Geodatabase side)
    public interface IRasterDataset
    {
        string Format { get; }
        string CompressionType { get; }
        string CompleteName { get; }
        IRaster CreateDefaultRaster();
    }
    public interface IRaster { }
    public interface IRasterDef { ISpatialReference SpatialReference { get; set; } string Description { get; set; } bool IsRasterDataset { get; set; } }
    public interface IRasterStorageDef { esriRasterCompressionType CompressionType { get; set; } int TileHeight { get; set; } int TileWidth { get; set; } int PyramidLevel { get; set; } rstResamplingTypes PyramidResampleType { get; set; } }
    public interface IRasterWorkspaceEx
    {
        IRasterDataset OpenRasterDataset(string name);
        IRasterDataset CreateRasterDataset(string name, int numBands, rstPixelType pixelType, IRasterStorageDef storageDef, string configKeyword, IRasterDef rasterDef, IGeometryDef geometryDef);
    }
    public interface IRasterColormap { object Colors { get; } }
    public interface ISurface
    {
        double get_Z(double x, double y);
    }
    public interface ITin
    {
        IEnvelope Extent { get; }
        void Init(string path);
        void InitNew(IEnvelope extent);
    }
    public interface ITinAdvanced : ITin
    {
        ISurface Surface { get; }
        ITinTriangle FindTriangle(IPoint point);
    }
    public interface ITinEdit : ITin
    {
        void AddFromFeatureClass(IFeatureClass featureClass, IQueryFilter filter, IField heightField, IField tagValueField, esriTinSurfaceType type, ref object useShapeZ);
        void SaveAs(string path, ref object overwrite);
        void StopEditing(bool saveEdits);
        void StartEditing();
    }
    public interface ITinNode { double Z { get; } }
    public interface ITinTriangle { ITinNode get_Node(int index); }
}
