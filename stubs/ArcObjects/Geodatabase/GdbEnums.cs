// Stand-in for ArcObjects (ESRI.ArcGIS.Geodatabase): enumerations, with ArcObjects' numeric values.
namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriFieldType { esriFieldTypeSmallInteger = 0, esriFieldTypeInteger = 1, esriFieldTypeSingle = 2, esriFieldTypeDouble = 3, esriFieldTypeString = 4, esriFieldTypeDate = 5, esriFieldTypeOID = 6, esriFieldTypeGeometry = 7, esriFieldTypeBlob = 8, esriFieldTypeRaster = 9, esriFieldTypeGUID = 10, esriFieldTypeGlobalID = 11, esriFieldTypeXML = 12 }
    public enum esriFeatureType { esriFTSimple = 1, esriFTSimpleJunction = 7, esriFTSimpleEdge = 8, esriFTComplexJunction = 9, esriFTComplexEdge = 10, esriFTAnnotation = 11, esriFTCoverageAnnotation = 12, esriFTDimension = 13, esriFTRasterCatalogItem = 14 }
    /// <summary>
    /// Stops at esriDTRasterCatalog, whereas ArcObjects' enumeration goes on with further dataset
    /// types such as network datasets, terrains and mosaic datasets.
    /// </summary>
    public enum esriDatasetType { esriDTAny = 1, esriDTContainer = 2, esriDTGeo = 3, esriDTFeatureDataset = 4, esriDTFeatureClass = 5, esriDTPlanarGraph = 6, esriDTGeometricNetwork = 7, esriDTTopology = 8, esriDTText = 9, esriDTTable = 10, esriDTRelationshipClass = 11, esriDTRasterDataset = 12, esriDTRasterBand = 13, esriDTTin = 14, esriDTCadDrawing = 15, esriDTRasterCatalog = 16 }
    public enum esriSpatialRelEnum { esriSpatialRelUndefined = 0, esriSpatialRelIntersects = 1, esriSpatialRelEnvelopeIntersects = 2, esriSpatialRelIndexIntersects = 3, esriSpatialRelTouches = 4, esriSpatialRelOverlaps = 5, esriSpatialRelCrosses = 6, esriSpatialRelWithin = 7, esriSpatialRelContains = 8, esriSpatialRelRelation = 9 }
    public enum esriWorkspaceType { esriFileSystemWorkspace = 0, esriLocalDatabaseWorkspace = 1, esriRemoteDatabaseWorkspace = 2 }
    public enum esriMultiuserEditSessionMode { esriMESMVersioned = 0, esriMESMNonVersioned = 1 }
    public enum esriSchemaLock { esriSharedSchemaLock = 1, esriExclusiveSchemaLock = 2 }
    public enum esriSelectionOption { esriSelectionOptionNormal = 1, esriSelectionOptionOnlyOne = 2, esriSelectionOptionEmpty = 3 }
    public enum esriSelectionType { esriSelectionTypeIDSet = 1, esriSelectionTypeSnapshot = 2, esriSelectionTypeHybrid = 3 }
    public enum esriTinSurfaceType { esriTinMassPoint = 1, esriTinHardLine = 2, esriTinSoftLine = 3, esriTinHardClip = 4, esriTinSoftClip = 5, esriTinHardErase = 6, esriTinSoftErase = 7, esriTinHardReplace = 8, esriTinSoftReplace = 9, esriTinHardValueFill = 10, esriTinSoftValueFill = 11, esriTinZLessPoint = 12 }
    public enum rstPixelType { PT_U1 = 0, PT_U2 = 1, PT_U4 = 2, PT_UCHAR = 3, PT_CHAR = 4, PT_USHORT = 5, PT_SHORT = 6, PT_ULONG = 7, PT_LONG = 8, PT_FLOAT = 9, PT_DOUBLE = 10, PT_COMPLEX = 11, PT_DCOMPLEX = 12, PT_CSHORT = 13, PT_CLONG = 14, PT_UNKNOWN = -1 }
    public enum rstResamplingTypes { RSP_NearestNeighbor = 0, RSP_BilinearInterpolation = 1, RSP_CubicConvolution = 2, RSP_Majority = 3 }
    public enum esriRasterCompressionType { esriRasterCompressionUnknown = 0, esriRasterCompressionLZ77 = 1, esriRasterCompressionJPEG = 2, esriRasterCompressionJPEG2000 = 3, esriRasterCompressionUncompressed = 5 }
    public enum esriTopologyRuleType
    {
        esriTRTAny = -1, esriTRTFeatureLargerThanClusterTolerance = 0, esriTRTAreaNoGaps = 1, esriTRTAreaNoOverlap = 3,
        esriTRTAreaCoveredByAreaClass = 4, esriTRTAreaAreaCoverEachOther = 5, esriTRTAreaCoveredByArea = 7, esriTRTAreaNoOverlapArea = 8,
        esriTRTLineCoveredByAreaBoundary = 10, esriTRTPointCoveredByAreaBoundary = 13, esriTRTPointProperlyInsideArea = 15,
        esriTRTAreaContainOnePoint = 16, esriTRTLineNoOverlap = 19, esriTRTLineNoIntersection = 20, esriTRTLineNoDangles = 21,
        esriTRTLineNoPseudos = 22, esriTRTLineCoveredByLineClass = 26, esriTRTLineNoOverlapLine = 28, esriTRTPointCoveredByLine = 29,
        esriTRTPointCoveredByLineEndpoint = 30, esriTRTAreaBoundaryCoveredByLine = 37, esriTRTAreaBoundaryCoveredByAreaBoundary = 38,
        esriTRTLineNoSelfOverlap = 39, esriTRTLineNoSelfIntersect = 40, esriTRTLineNoIntersectOrInteriorTouch = 41,
        esriTRTLineEndpointCoveredByPoint = 42, esriTRTAreaContainPoint = 43, esriTRTLineNoMultipart = 44,
        esriTRTPointCoveredByAreaClass = 50, esriTRTFeatureMustBeSinglePart = 51
    }
}
