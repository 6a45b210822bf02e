// Stand-in for ArcObjects (ESRI.ArcGIS.DataSourcesRaster, ESRI.ArcGIS.Display): the name of a raster dataset in a raster workspace, and the cancel tracker that drawing takes.
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public class RasterDatasetNameClass : IDatasetName
    {
        public string Name { get; set; }
        public esriDatasetType Type { get { return esriDatasetType.esriDTRasterDataset; } }
        public IWorkspaceName WorkspaceName { get; set; }
        public IEnumDatasetName SubsetNames { get { return new DatasetNameEnum(new List<IDatasetName>()); } }
        public object Open()
        {
            return ((IRasterWorkspace)((IName)WorkspaceName).Open()).OpenRasterDataset(Name);
        }
    }
}

namespace ESRI.ArcGIS.Display
{
    /// <summary>Stand-in for the drawing cancel tracker that IElement.Draw takes: drawing here is plain, so nothing is ever cancelled.</summary>
    public class CancelTracker
    {
    }
}
