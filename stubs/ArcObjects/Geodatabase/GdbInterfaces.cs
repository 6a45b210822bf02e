// Stand-in for ArcObjects (ESRI.ArcGIS.Geodatabase): data access, topology, raster and TIN interfaces.
using System;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IWorkspaceFactory
    {
        IWorkspace OpenFromFile(string fileName, int hWnd);
        IWorkspace Open(IPropertySet connectionProperties, int hWnd);
        IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd);
        bool IsWorkspace(string fileName);
        bool ContainsWorkspace(string parentDirectory, IFileNames fileNames);
        IWorkspaceName GetWorkspaceName(string parentDirectory, IFileNames fileNames);
        UID GetClassID();
        string get_WorkspaceDescription(bool plural);
        esriWorkspaceType WorkspaceType { get; }
        IPropertySet ReadConnectionPropertiesFromFile(string fileName);
        bool Copy(IWorkspaceName workspaceName, string destinationFolder, out IWorkspaceName workspaceNameCopy);
        bool Move(IWorkspaceName workspaceName, string destinationFolder);
    }
    public interface IWorkspaceFactory2 : IWorkspaceFactory { }
    public interface IFileNames { }

    public interface IWorkspace
    {
        string PathName { get; }
        esriWorkspaceType Type { get; }
        IWorkspaceFactory WorkspaceFactory { get; }
        IPropertySet ConnectionProperties { get; }
        IEnumDataset get_Datasets(esriDatasetType datasetType);
        IEnumDatasetName get_DatasetNames(esriDatasetType datasetType);
        void ExecuteSQL(string sqlStmt);
        bool IsDirectory();
        bool Exists();
    }
    public interface IWorkspace2 : IWorkspace { bool get_NameExists(esriDatasetType type, string name); }
    public interface IFeatureWorkspace
    {
        IFeatureClass OpenFeatureClass(string name);
        ITable OpenTable(string name);
        IFeatureDataset OpenFeatureDataset(string name);
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID CLSID, UID EXTCLSID, esriFeatureType featureType, string shapeFieldName, string configKeyword);
        ITable CreateTable(string name, IFields fields, UID CLSID, UID EXTCLSID, string configKeyword);
        IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference);
        IRelationshipClass OpenRelationshipClass(string name);
    }
    public interface IFeatureWorkspaceManage { bool IsRegisteredAsObjectClass(string name); void RegisterAsObjectClass(string name, string configKeyword); void DeleteByName(IDatasetName name); }
    public interface IFeatureWorkspaceAnno
    {
        IFeatureClass CreateAnnotationClass(string name, IFields fields, UID CLSID, UID EXTCLSID, string shapeFieldName, string configKeyword, IFeatureDataset dstFeatureDataset, IFeatureClass srcFeatureClass, object annoProperties, object referenceScale, object symbolCollection, bool autoCreate, bool updateOnShapeChange = true, bool requireSymbolID = false, bool allowSymbolOverrides = true, IWorkspaceEdit ownerFeatureWorkspaceEdit = null);
    }
    public interface IRelationshipClass { }
    public interface IWorkspaceEdit
    {
        void StartEditing(bool withUndoRedo);
        void StopEditing(bool saveEdits);
        void StartEditOperation();
        void StopEditOperation();
        void AbortEditOperation();
        bool IsBeingEdited();
        void UndoEditOperation();
        void RedoEditOperation();
        void EnableUndoRedo();
        void DisableUndoRedo();
        void HasEdits(ref bool hasEdits);
    }
    public interface IMultiuserWorkspaceEdit
    {
        bool SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode editMode);
        void StartMultiuserEditing(esriMultiuserEditSessionMode editMode);
    }
    public interface IVersionedObject { bool IsRegisteredAsVersioned { get; } void RegisterAsVersioned(bool makeVersioned); IVersion Version { get; } bool HasUncompressedEdits { get; } }
    public interface IVersion { string VersionName { get; } }
    public interface IDatabaseCompact { bool CanCompact(); void Compact(); bool IsBeingCompacted(); }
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
        IPropertySet PropertySet { get; }
        bool CanCopy();
        bool CanDelete();
        bool CanRename();
        void Delete();
        void Rename(string name);
        IDataset Copy(string copyName, IWorkspace copyWorkspace);
    }
    public interface IGeoDataset { ISpatialReference SpatialReference { get; } IEnvelope Extent { get; } }
    public interface IGeoDatasetSchemaEdit { bool CanAlterSpatialReference { get; } void AlterSpatialReference(ISpatialReference spatialReference); }
    public interface ISchemaLock { void ChangeSchemaLock(esriSchemaLock schemaLock); void GetCurrentSchemaLocks(out IEnumSchemaLockInfo schemaLockInfo); }
    public interface IEnumSchemaLockInfo { }
    public interface IEnumDataset { IDataset Next(); void Reset(); }
    public interface IEnumDatasetName { IDatasetName Next(); void Reset(); }
    public interface IEnumFeatureClass { IFeatureClass Next(); void Reset(); }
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
        string Category { get; set; }
        IWorkspaceName WorkspaceName { get; set; }
        IEnumDatasetName SubsetNames { get; }
    }
    public interface IWorkspaceName : IName
    {
        string PathName { get; set; }
        string WorkspaceFactoryProgID { get; set; }
        string BrowseName { get; set; }
        IWorkspaceFactory WorkspaceFactory { get; }
        IPropertySet ConnectionProperties { get; set; }
        esriWorkspaceType Type { get; }
        string Category { get; }
    }
    public interface IFeatureClassName { IDatasetName FeatureDatasetName { get; set; } esriFeatureType FeatureType { get; set; } string ShapeFieldName { get; set; } esriGeometryType ShapeType { get; set; } }
    public interface IFeatureDatasetName { IEnumDatasetName FeatureClassNames { get; } IEnumDatasetName TableNames { get; } IEnumDatasetName RelationshipClassNames { get; } }
    public interface ITableName { }
    public interface IObjectClassName { }
    public interface ICoverageName { esriCoverageType CoverageType { get; } }
    public enum esriCoverageType { esriCoverageLabelPoint = 1, esriCoverageLine = 2, esriCoverageNode = 3, esriCoverageRegion = 4 }

    public interface IClass
    {
        string Name { get; }
        IFields Fields { get; }
        int FindField(string name);
        bool HasOID { get; }
        string OIDFieldName { get; }
        UID CLSID { get; }
        UID EXTCLSID { get; }
        object Extension { get; }
        IPropertySet ExtensionProperties { get; }
        IEnumIndex Indexes { get; }
        void AddField(IField field);
        void DeleteField(IField field);
        void AddIndex(IIndex index);
        void DeleteIndex(IIndex index);
    }
    public interface IEnumIndex { }
    public interface IIndex { }
    public interface IObjectClass : IClass { int ObjectClassID { get; } string AliasName { get; } IEnumRelationshipClass get_RelationshipClasses(esriRelRole role); }
    public interface IEnumRelationshipClass { }
    public enum esriRelRole { esriRelRoleAny = 1, esriRelRoleOrigin = 2, esriRelRoleDestination = 3 }
    public interface IClassSchemaEdit { void AlterAliasName(string name); void AlterFieldAliasName(string fieldName, string aliasName); void AlterFieldModelName(string fieldName, string modelName); void RegisterAsObjectClass(string suggestedOIDFieldName, string configKeyword); }
    public interface ITable : IClass
    {
        IRow CreateRow();
        IRow GetRow(int oid);
        ICursor GetRows(object oids, bool recycling);
        IRowBuffer CreateRowBuffer();
        void UpdateSearchedRows(IQueryFilter queryFilter, IRowBuffer buffer);
        void DeleteSearchedRows(IQueryFilter queryFilter);
        int RowCount(IQueryFilter queryFilter);
        ICursor Search(IQueryFilter queryFilter, bool recycling);
        ICursor Update(IQueryFilter queryFilter, bool recycling);
        ICursor Insert(bool useBuffering);
        ISelectionSet Select(IQueryFilter queryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer);
    }
    public interface IFeatureClass : IObjectClass
    {
        esriGeometryType ShapeType { get; }
        esriFeatureType FeatureType { get; }
        string ShapeFieldName { get; }
        IField AreaField { get; }
        IField LengthField { get; }
        IFeatureDataset FeatureDataset { get; }
        int FeatureClassID { get; }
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
    public interface IFeatureChanges { bool ShapeChanged { get; } IGeometry OriginalShape { get; } }
    public interface IRowChanges { bool get_ValueChanged(int index); object get_OriginalValue(int index); }
    public interface IEnumFeature { IFeature Next(); void Reset(); }

    public interface ICursor
    {
        IFields Fields { get; }
        int FindField(string name);
        IRow NextRow();
        void UpdateRow(IRow row);
        void DeleteRow();
        object InsertRow(IRowBuffer buffer);
        void Flush();
    }
    public interface IFeatureCursor
    {
        IFields Fields { get; }
        int FindField(string name);
        IFeature NextFeature();
        void UpdateFeature(IFeature feature);
        void DeleteFeature();
        object InsertFeature(IFeatureBuffer buffer);
        void Flush();
    }
    public interface ISelectionSet
    {
        int Count { get; }
        IEnumIDs IDs { get; }
        ITable Target { get; }
        void Add(int oid);
        void AddList(int count, ref int oidList);
        void Search(IQueryFilter queryFilter, bool recycling, out ICursor cursor);
        ISelectionSet Select(IQueryFilter queryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer);
    }
    public interface IEnumIDs { int Next(); void Reset(); }

    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int index);
        int FindField(string name);
        int FindFieldByAliasName(string name);
    }
    public interface IFields2 : IFields { }
    public interface IFieldsEdit : IFields
    {
        int FieldCount_2 { set; }
        new int FieldCount { get; set; }
        void AddField(IField field);
        void DeleteAllFields();
        void DeleteField(IField field);
        void set_Field(int index, IField field);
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
        bool Required { get; }
        object DefaultValue { get; }
        IDomain Domain { get; }
        bool DomainFixed { get; }
        IGeometryDef GeometryDef { get; }
        string VarType { get; }
        bool CheckValue(object value);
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
        bool Editable_2 { set; }
        bool Required_2 { set; }
        object DefaultValue_2 { set; }
        IDomain Domain_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
        new string Name { get; set; }
        new string AliasName { get; set; }
        new esriFieldType Type { get; set; }
        new int Length { get; set; }
        new int Precision { get; set; }
        new int Scale { get; set; }
        new bool IsNullable { get; set; }
        new bool Editable { get; set; }
        new bool Required { get; set; }
        new object DefaultValue { get; set; }
        new IGeometryDef GeometryDef { get; set; }
    }
    public interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; }
        bool HasZ { get; }
        bool HasM { get; }
        int GridCount { get; }
        double get_GridSize(int index);
        double AvgNumPoints { get; }
    }
    public interface IGeometryDefEdit : IGeometryDef
    {
        esriGeometryType GeometryType_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
        bool HasZ_2 { set; }
        bool HasM_2 { set; }
        int GridCount_2 { set; }
        void set_GridSize(int index, double size);
        double AvgNumPoints_2 { set; }
        new esriGeometryType GeometryType { get; set; }
        new ISpatialReference SpatialReference { get; set; }
        new bool HasZ { get; set; }
        new bool HasM { get; set; }
        new int GridCount { get; set; }
        new double AvgNumPoints { get; set; }
    }
    public interface IDomain { string Name { get; set; } esriDomainType Type { get; } esriFieldType FieldType { get; set; } string Description { get; set; } }
    public enum esriDomainType { esriDTRange = 1, esriDTCodedValue = 2 }
    public interface ICodedValueDomain : IDomain { int CodeCount { get; } string get_Name(int index); object get_Value(int index); void AddCode(object value, string name); }
    public interface ISubtypes { bool HasSubtype { get; } string SubtypeFieldName { get; set; } int DefaultSubtypeCode { get; set; } IEnumSubtype Subtypes { get; } string get_SubtypeName(int subtypeCode); IDomain get_Domain(int subtypeCode, string fieldName); }
    public interface IEnumSubtype { string Next(out int subtypeCode); void Reset(); }
    public interface IFieldChecker
    {
        IWorkspace InputWorkspace { get; set; }
        IWorkspace ValidateWorkspace { get; set; }
        void Validate(IFields fields, out IEnumFieldError error, out IFields fixedFields);
        void ValidateField(int index, IFields fields, out IEnumFieldError error, out IFields fixedFields);
        void ValidateTableName(string tableName, out string fixedName);
    }
    public interface IEnumFieldError { IFieldError Next(); void Reset(); }
    public interface IFieldError { int FieldIndex { get; } esriFieldNameErrorType FieldError { get; } }

    public interface IQueryFilter
    {
        string WhereClause { get; set; }
        string SubFields { get; set; }
        IQueryFilterDefinition PostfixClauseHolder { get; }
        ISpatialReference get_OutputSpatialReference(string fieldName);
        void set_OutputSpatialReference(string fieldName, ISpatialReference sr);
        void AddField(string subField);
    }
    public interface IQueryFilterDefinition { string PostfixClause { get; set; } }
    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        string GeometryField { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
        string SpatialRelDescription { get; set; }
        esriSearchOrder SearchOrder { get; set; }
        bool FilterOwnsGeometry { get; set; }
    }

    public interface IStatisticsResults { int Count { get; } double Maximum { get; } double Mean { get; } double Minimum { get; } double StandardDeviation { get; } double Sum { get; } }
    public interface IDataStatistics
    {
        ICursor Cursor { set; }
        string Field { get; set; }
        System.Collections.IEnumerator UniqueValues { get; }
        int UniqueValueCount { get; }
        IStatisticsResults Statistics { get; }
        bool SimpleStats { get; set; }
        ITable SampleRateTable { get; set; }
    }

    public interface IObjectClassDescription
    {
        IFields RequiredFields { get; }
        UID InstanceCLSID { get; }
        UID ClassExtensionCLSID { get; }
        string AliasName { get; }
        string ModelName { get; }
        string Name { get; }
    }
    public interface IFeatureClassDescription : IObjectClassDescription { string ShapeFieldName { get; } esriFeatureType FeatureType { get; } }

    public interface IRecordSet { ICursor get_Cursor(bool recycling); IFields Fields { get; } ITable Table { get; } }
    public interface IRecordSetInit { void SetSourceTable(ITable table, IQueryFilter queryFilter); ICursor Insert(); void CreateTable(IFields fields); }
    public interface IFeatureDataConverter
    {
        IEnumInvalidObject ConvertFeatureClass(IFeatureClassName inputDatasetName, IQueryFilter inputQueryFilter, IFeatureDatasetName outputFDatasetName, IFeatureClassName outputFClassName, IGeometryDef outputGeometryDef, IFields outputFields, string configKey, int flushInterval, int parentHWND);
        IEnumInvalidObject ConvertTable(IDatasetName inputDatasetName, IQueryFilter inputQueryFilter, IDatasetName outputDatasetName, IFields outputFields, string configKey, int flushInterval, int parentHWND);
    }
    public interface IEnumInvalidObject { IInvalidObjectInfo Next(); void Reset(); }
    public interface IInvalidObjectInfo { int InvalidObjectID { get; } string ErrorDescription { get; } }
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
        ITopology get_TopologyByID(int id);
        double DefaultClusterTolerance { get; }
        double MinimumClusterTolerance { get; }
        double MaximumClusterTolerance { get; }
    }
    public interface ITopologyContainer2 : ITopologyContainer
    {
        ITopology CreateTopology2(string name, double clusterTolerance, int maxGeneratedErrorCount, string configurationKeyword, double zClusterTolerance);
        double DefaultZClusterTolerance { get; }
    }
    public interface ITopology
    {
        IFeatureDataset FeatureDataset { get; }
        double ClusterTolerance { get; }
        int MaximumGeneratedErrorCount { get; }
        esriTopologyStatus State { get; }
        int TopologyID { get; }
        IFeatureClass ErrorFeatureClass { get; }
        ITopologyGraph Cache { get; }
        void AddClass(IClass classToAdd, double weight, int xyRank, int zRank, bool eventNotificationOnValidate);
        void RemoveClass(IClass classToRemove);
        IEnvelope ValidateTopology(IEnvelope areaToValidate);
        IPolygon get_DirtyArea(IPolygon location);
    }
    public interface ITopologyGraph { void Build(IEnvelope extent, bool preserve); }
    public interface IRule { esriRuleType Type { get; } int ID { get; } string HelpString { get; set; } }
    public enum esriRuleType { esriRTAttribute = 1, esriRTRelationship = 2, esriRTTopology = 3 }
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
        bool TriggerErrorEvents { get; set; }
        Guid GUID { get; }
        int ErrorShapeTypes { get; }
    }
    public interface ITopologyRuleContainer
    {
        void AddRule(ITopologyRule rule);
        void DeleteRule(ITopologyRule rule);
        bool get_CanAddRule(ITopologyRule rule);
        bool get_CanDeleteRule(ITopologyRule rule);
        IEnumRule Rules { get; }
        IEnumRule get_RulesByClass(int classID);
        ITopologyRule get_RuleByGUID(Guid guid);
        void PromoteToRuleException(ITopologyErrorFeature errorFeature);
        void DemoteFromRuleException(ITopologyErrorFeature errorFeature);
    }
    public interface IErrorFeatureContainer
    {
        IEnumTopologyErrorFeature get_ErrorFeatures(ISpatialReference spatialReference, ITopologyRule rule, IEnvelope extent, bool errors, bool exceptions);
        IEnumTopologyErrorFeature get_ErrorFeaturesByRuleType(ISpatialReference spatialReference, esriTopologyRuleType ruleType, IEnvelope extent, bool errors, bool exceptions);
        IEnumTopologyErrorFeature get_ErrorFeaturesByGeometryType(ISpatialReference spatialReference, esriGeometryType geometryType, bool exceptions);
        ITopologyErrorFeature get_ErrorFeature(ISpatialReference spatialReference, esriTopologyRuleType ruleType, esriGeometryType geometryType, int originClassID, int originOID, int destinationClassID, int destinationOID);
    }
    public interface IEnumTopologyErrorFeature { ITopologyErrorFeature Next(); void Reset(); }
    public interface ITopologyErrorFeature
    {
        int OriginClassID { get; }
        int OriginOID { get; }
        int DestinationClassID { get; }
        int DestinationOID { get; }
        esriTopologyRuleType TopologyRuleType { get; }
        int TopologyRuleID { get; }
        bool IsException { get; }
        bool IsDeleted { get; }
        esriGeometryType ShapeType { get; }
        int ErrorID { get; }
    }

    // raster and TIN (Geodatabase side)
    public interface IRasterDataset
    {
        string Format { get; }
        string CompressionType { get; }
        string SensorType { get; }
        string CompleteName { get; }
        IRaster CreateDefaultRaster();
        void PrecalculateStats(object index);
        IRasterDataset Copy(string name, IWorkspace workspace);
    }
    public interface IRasterDataset2 : IRasterDataset { IRaster CreateFullRaster(); }
    public interface IRaster { rstResamplingTypes ResampleMethod { get; set; } }
    public interface IRasterDef { ISpatialReference SpatialReference { get; set; } string Description { get; set; } bool IsManaged { get; set; } bool IsRasterDataset { get; set; } }
    public interface IRasterStorageDef { esriRasterCompressionType CompressionType { get; set; } int CompressionQuality { get; set; } int TileHeight { get; set; } int TileWidth { get; set; } int PyramidLevel { get; set; } rstResamplingTypes PyramidResampleType { get; set; } }
    public interface IRasterWorkspaceEx
    {
        IRasterDataset OpenRasterDataset(string name);
        IRasterDataset CreateRasterDataset(string name, int numBands, rstPixelType pixelType, IRasterStorageDef storageDef, string configKeyword, IRasterDef rasterDef, IGeometryDef geometryDef);
        IRasterDataset SaveAsRasterDataset(string name, IRaster raster, IRasterStorageDef storageDef, string configKeyword, IRasterDef rasterDef, IGeometryDef geometryDef);
        IRasterCatalog OpenRasterCatalog(string name);
    }
    public interface IRasterCatalog { }
    public interface IRasterColormap { object Colors { get; } }
    public interface ISurface
    {
        IEnvelope Domain { get; }
        double GetElevation(IPoint point);
        double get_Z(double x, double y);
        bool IsVoidZ(double z);
    }
    public interface ITin
    {
        IEnvelope Extent { get; }
        void Init(string path);
        void InitNew(IEnvelope extent);
        bool IsEmpty { get; }
        int DataNodeCount { get; }
    }
    public interface ITinAdvanced : ITin
    {
        int NodeCount { get; }
        int TriangleCount { get; }
        int EdgeCount { get; }
        ITinNode GetNode(int index);
        ITinTriangle GetTriangle(int index);
        ISurface Surface { get; }
        ITinTriangle FindTriangle(IPoint point);
    }
    public interface ITinEdit : ITin
    {
        void AddFromFeatureClass(IFeatureClass featureClass, IQueryFilter filter, IField heightField, IField tagValueField, esriTinSurfaceType type, ref object useShapeZ);
        void AddPointZ(IPoint point, int tagValue);
        void SaveAs(string path, ref object overwrite);
        void Save();
        void StopEditing(bool saveEdits);
        void StartEditing();
    }
    public interface ITinNode { double X { get; } double Y { get; } double Z { get; } int Index { get; } void QueryAsPoint(IPoint point); bool IsInsideDataArea { get; } }
    public interface ITinTriangle { int Index { get; } ITinNode get_Node(int index); bool IsInsideDataArea { get; } double Area { get; } }
}
