namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>Where a raster dataset is stored (from its workspace type).</summary>
    public enum enumRasterDataType
    {
        RDTUnknown = 0,
        RDTFileSystem = 1,
        RDTLocalDatabase = 2,
        RDTRemoteDatabase = 3
    }
}
