/*
 * Supplies the shapefile workspace for a data source and opens it on demand from DataFileName
 * through a ShapefileWorkspaceFactory. The getter checks the cached workspace first and reopens it
 * when the check fails.
 */
using System;
using ESRI.ArcGIS.ADF.Identity;
using ESRI.ArcGIS.DataSourcesFile;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 文件型数据数据源(shp等)
    /// </summary>
    [Serializable]
    public class ShapeFileDataSource : DataSourceBase
    {
        #region Override Properties
        /// <summary>
        /// 工作空间
        /// </summary>
        public override ESRI.ArcGIS.Geodatabase.IWorkspace Workspace
        {
            get
            {
                try
                {
                    // Reading PathName is only a probe: it throws when the cached workspace is
                    // null or unusable, which sends control to the catch that opens it again.
                    string workspacePath = this.workspace.PathName;
                }
                catch
                {
                    ESRI.ArcGIS.Geodatabase.IWorkspaceFactory factory =
                        new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass();
                    string workspacePath = System.IO.Path.GetDirectoryName(DataFileName);
                    this.workspace = factory.OpenFromFile(DataFileName, 0);
                    // The factory is released right after opening; only the workspace it returned
                    // is kept.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(factory);
                }
                // Second attempt for a workspace that is still null after the probe; a failure
                // here is logged and the getter returns null.
                if (this.workspace == null)
                {
                    try
                    {
                        ESRI.ArcGIS.Geodatabase.IWorkspaceFactory factory =
                                            new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass();
                        string workspacePath = System.IO.Path.GetDirectoryName(DataFileName);
                        this.workspace = factory.OpenFromFile(DataFileName, 0);
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(factory);
                    }
                    catch (Exception ex)
                    {
                      Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                        return null;

                    }
                }
                return this.workspace;
            }
        }
        #endregion
    }
 
}
