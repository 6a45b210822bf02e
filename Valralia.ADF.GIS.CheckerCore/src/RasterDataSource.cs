/*
 * Keeps a raster data source's workspace and dataset as COM objects that are rebuilt when needed
 * from DataFileName's folder and file name. The COM fields are marked NonSerialized, so after
 * deserialization they are empty and the getters reopen them. Each getter first probes the cached
 * object with a harmless property read. A throw from that read, as for null or an unusable object,
 * triggers the reopen; a dataset that still cannot be opened falls back to opening DtName.
 */
using System;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesRaster;

using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility.RasterOperateAssister;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 栅格数据源
    /// </summary>
    [Serializable]
    public class RasterDataSource : DataSourceBase
    {
        /// <summary>
        /// COM references cannot be serialized with the class, so this value is lost on
        /// deserialization; GetRasterDataset uses it only as a last fallback.
        /// </summary>
        [NonSerialized]
        IDatasetName dtName;
        /// <summary>
        /// 数据集名称
        /// </summary>
        public IDatasetName DtName
        {
            set { dtName = value; }
            get { return dtName; }
        }

        /// <summary>
        /// 工作空间
        /// </summary>
        public override IWorkspace Workspace
        {
            get
            {
                try
                {
                    // Reading PathName throws when the cached workspace is null or no longer
                    // usable, which sends control to the reopen in the catch.
                    string strPath = workspace.PathName;
                }
                catch
                {
                    // This reopen is not inside a try, so a failure here reaches the caller
                    // instead of returning null.
                    IWorkspaceFactory workspaceFactory = new RasterWorkspaceFactoryClass();
                    string dir = System.IO.Path.GetDirectoryName(DataFileName);
                    workspace =
                        workspaceFactory.OpenFromFile(dir, 0);
                    // The factory is released at once; the workspace it opened stays referenced by
                    // the cached field.
                    ComReleaser.ReleaseCOMObject(workspaceFactory);
                }
                // Reached with null only when the reopen above returned null; this retry logs any
                // exception and returns null.
                if (workspace == null)
                {
                    try
                    {
                        IWorkspaceFactory workspaceFactory = new RasterWorkspaceFactoryClass();
                        string dir = System.IO.Path.GetDirectoryName(DataFileName);
                        workspace =
                            workspaceFactory.OpenFromFile(dir, 0);
                        ComReleaser.ReleaseCOMObject(workspaceFactory);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error.Append(ex);
                        return null;
                    }
                }
                return workspace;
            }
        }

        [NonSerialized]
        IRasterDataset _rasterDataset;

        /// <summary>
        /// 获取IRasterDataset
        /// </summary>
        /// <returns></returns>
        public IRasterDataset GetRasterDataset()
        {
            try
            {
                try
                {
                    // Reading CompleteName is the probe: a null or unusable dataset throws and is
                    // reopened from the file.
                    string extName = _rasterDataset.CompleteName;
                }
                catch
                {
                    _rasterDataset = OpenRasterDataset(System.IO.Path.GetDirectoryName(DataFileName),
                                                       System.IO.Path.GetFileName(DataFileName));
                }
                if (_rasterDataset == null)
                {
                    _rasterDataset =
                        OpenRasterDataset(System.IO.Path.GetDirectoryName(DataFileName),
                                          System.IO.Path.GetFileName(DataFileName));
                    if (_rasterDataset == null)
                    {
                        IDatasetName pcName = new RasterDatasetNameClass();
                        pcName = this.DtName;
                        // Last resort: the stored dataset name is opened directly. The result is
                        // returned without being cached, so each call repeats this path. A null
                        // DtName makes name null, Open throws, and the outer catch handles it.
                        IName name = pcName as IName;
                        return (IRasterDataset)name.Open();
                    }
                }
                return _rasterDataset;
            }
            catch (Exception ex)
            {
                // Every failing path of this getter ends here with a logged error and null.
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        private IRasterDataset OpenRasterDataset(String path, String name)
        {
            IWorkspaceFactory workspaceFactory = null;          
            IRasterWorkspace workspace = null;         

            try
            {
                workspaceFactory = new RasterWorkspaceFactoryClass();
                workspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(path, 0);
                // Any exception, including a missing file, becomes null so that GetRasterDataset
                // can move on to its next fallback.
                return workspace.OpenRasterDataset(name);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
