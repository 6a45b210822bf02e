using System;
using System.Collections;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.OpenDataDialog
{
    /// <summary>What the open-data dialog offers. Database filters offer whole databases or shapefile folders; the others offer datasets.</summary>
    public enum enumFilter
    {
        eFilterFeatureClass,
        eFilterTable,
        eFilterPGDBDataset,
        File_GDb_Feature_dataset,
        File_GDb_Raster_dataset,
        SHP_File,
        SHP_Feature_Class,
        ALL_SHP,
        ALL_DWG,
        ALL_DGN,
        GWFilterAccessDatasets,
        GWFilterMDBDatasets,
        GWFilterSdeDatasets,
        GWFilterDLGDatasets,
    }

    /// <summary>Kind of a picked object.</summary>
    public enum enumObjectCategory
    {
        GWObjectCategoryUnknown,
        GWObjectCategoryShapeFiles,
        GWObjectCategoryAccessDatabase,
        GWObjectCategoryGdb,
        GWObjectCategorySdeDatabase,
        GWObjectCategoryDataset,
    }

    /// <summary>An object picked in the open-data dialog: a database, a shapefile folder or a dataset.</summary>
    public interface IGWObject
    {
        string Name { get; }
        /// <summary>Path of the database, folder or file; for a dataset inside a database, the database path and the dataset name.</summary>
        string FullName { get; }
        enumObjectCategory Category { get; }
        /// <summary>Dataset type; esriDTContainer for databases and folders.</summary>
        esriDatasetType DatasetType { get; }
        /// <summary>Name object that opens the dataset (IName.Open); null for databases and folders.</summary>
        IDatasetName DatasetName { get; }
    }

    /// <summary>The objects picked in the open-data dialog.</summary>
    public interface IGWObjectArray
    {
        int Count { get; }
        IGWObject this[int index] { get; }
    }

    internal class GWObject : IGWObject
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public enumObjectCategory Category { get; set; }
        public esriDatasetType DatasetType { get; set; }
        public IDatasetName DatasetName { get; set; }
        public override string ToString() { return Name; }
    }

    internal class GWObjectArray : IGWObjectArray
    {
        private readonly List<IGWObject> _items;
        public GWObjectArray(IEnumerable<IGWObject> items) { _items = new List<IGWObject>(items); }
        public int Count { get { return _items.Count; } }
        public IGWObject this[int index] { get { return _items[index]; } }
    }
}
