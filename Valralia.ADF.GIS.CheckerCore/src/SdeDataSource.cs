/*
 * Supplies an ArcGIS SDE workspace. It first opens DataFileName as a connection file through
 * SdeWorkspaceFactoryClass; if that throws, it connects with the server, instance, database, user,
 * password and version held in PropertySet.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesGDB;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Sde workspace datasource.
    /// </summary>
    [Serializable]
    public class SdeDataSource : DataSourceBase
    {
        private SdePropertySet sdeProp;
        public override IWorkspace Workspace
        {
            get
            {
                // Only a successful file open is cached in workspace. A workspace opened from the
                // property set is returned without being stored, so the next read tries the file
                // again.
                if (workspace == null)
                {
                    IWorkspaceFactory pSdeWSF = new SdeWorkspaceFactoryClass();
                    try
                    {
                        //指定数据库文件
                        this.workspace = pSdeWSF.OpenFromFile(DataFileName, 0);
                        return this.workspace;
                    }
                    catch (System.Exception ex)
                    {
                        // The fallback reads sdeProp, so PropertySet must be assigned before this
                        // path runs. An exception thrown by Open itself is not caught and reaches
                        // the caller.
                        LogHelper.Error.Append(ex);
                        IPropertySet propertySet = new PropertySetClass();
                        propertySet.SetProperty("SERVER", sdeProp.Server);
                        propertySet.SetProperty("INSTANCE", sdeProp.Instance);
                        propertySet.SetProperty("DATABASE", sdeProp.Database);
                        propertySet.SetProperty("USER", sdeProp.UserName);
                        propertySet.SetProperty("PASSWORD", sdeProp.Password);
                        propertySet.SetProperty("VERSION", sdeProp.Version);
                        return pSdeWSF.Open(propertySet, 0);
                    }
                }
                else
                {
                    return workspace;
                }
            }
        }

        public SdePropertySet PropertySet
        {
            get
            {
                return sdeProp;
            }
            set
            {
                sdeProp = value;
            }
        }
    }
}
