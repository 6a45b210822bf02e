// Stand-in for ArcObjects (ESRI.ArcGIS.Geometry): the geometry and spatial reference enumerations the code uses.
namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        esriGeometryNull = 0, esriGeometryPoint = 1, esriGeometryMultipoint = 2, esriGeometryPolyline = 3,
        esriGeometryPolygon = 4, esriGeometryEnvelope = 5, esriGeometryPath = 6, esriGeometryAny = 7,
        esriGeometryMultiPatch = 9, esriGeometryRing = 11, esriGeometryLine = 13, esriGeometryCircularArc = 14,
        esriGeometryBezier3Curve = 15, esriGeometryEllipticArc = 16, esriGeometryBag = 17,
        esriGeometryTriangleStrip = 18, esriGeometryTriangleFan = 19, esriGeometryRay = 20,
        esriGeometrySphere = 21, esriGeometryTriangles = 22
    }

    public enum esriGeometryDimension
    {
        esriGeometryNoDimension = -1, esriGeometry0Dimension = 1, esriGeometry1Dimension = 2,
        esriGeometry2Dimension = 4, esriGeometry25Dimension = 5, esriGeometry3Dimension = 6
    }

    public enum esriSegmentExtension
    {
        esriNoExtension = 0, esriExtendTangentAtFrom = 1, esriExtendEmbeddedAtFrom = 2, esriExtendAtFrom = 3,
        esriExtendTangentAtTo = 4, esriExtendEmbeddedAtTo = 8, esriExtendAtTo = 12,
        esriExtendTangents = 5, esriExtendEmbedded = 10
    }

    public enum esriGeometryHitPartType
    {
        esriGeometryPartNone = 0, esriGeometryPartVertex = 1, esriGeometryPartBoundary = 4,
        esriGeometryPartMidpoint = 8, esriGeometryPartCentroid = 16, esriGeometryPartEndpoint = 32,
        esriGeometryPartSurface = 64
    }

    public enum esriBufferConstructionSideEnum { esriBufferFull = 0, esriBufferLeft = 1, esriBufferRight = 2 }

    public enum esriBufferConstructionEndEnum { esriBufferRound = 0, esriBufferFlat = 1 }

    public enum esriTransformDirection { esriTransformForward = 0, esriTransformReverse = 1 }

    public enum esriSRUnitType { esriSRUnit_Meter = 9001, esriSRUnit_Degree = 9102 }

    public enum esriSRPrimeMType { esriSRPrimeM_Greenwich = 8901 }

    /// <summary>
    /// Holds only two of the many geographic coordinate system codes that the library enumeration
    /// defines.
    /// </summary>
    public enum esriSRGeoCSType
    {
        esriSRGeoCS_Beijing1954 = 4214, esriSRGeoCS_Xian1980 = 4610
    }

    /// <summary>
    /// Likewise holds only two of the library's projection codes.
    /// </summary>
    public enum esriSRProjectionType
    {
        esriSRProjection_TransverseMercator = 43006, esriSRProjection_GaussKruger = 43005
    }
}
