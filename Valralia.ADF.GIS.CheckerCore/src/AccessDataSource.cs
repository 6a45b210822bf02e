/*
 * Supplies a geodatabase workspace for the Access file named by DataFileName, reusing the
 * inherited cached workspace while it still responds and reopening the file otherwise. Reopening
 * creates an Access workspace factory through Activator, opens the file, stores the result in the
 * field and releases the factory.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using System.Xml.Serialization;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable()]
    public class AccessDataSource : DataSourceBase
    {
        public AccessDataSource()
        {
        }

        /// <summary>
        /// 获取工作空间
        /// </summary>
        [XmlIgnore()]
        public override IWorkspace Workspace
        {
            get
            {
                try
                {
                    // Reading PathName is a probe: a null field or an unusable COM object throws
                    // here, which sends control to the catch that reopens the file.
                    string pathName = workspace.PathName;
                }
                catch
                {
                    Type t;
                    t = typeof(ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass);
                    IWorkspaceFactory wsFactory = (IWorkspaceFactory)Activator.CreateInstance(t);
                    workspace = wsFactory.OpenFromFile(this.DataFileName, 0);
                    // Only the factory is released; the opened workspace stays cached in the
                    // field.
                    ComReleaser.ReleaseCOMObject(wsFactory);
                }
                if (workspace != null)
                {
                    return workspace;
                }
                else
                {
                    // Reached only when the reopen left the field null; this attempt logs any
                    // failure and returns null, so callers must handle null.
                    try
                    {
                        Type t;
                        t = typeof(ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass);
                        IWorkspaceFactory wsFactory = (IWorkspaceFactory)Activator.CreateInstance(t);
                        workspace = wsFactory.OpenFromFile(this.DataFileName, 0);
                        ComReleaser.ReleaseCOMObject(wsFactory);
                    }
                    catch (Exception e)
                    {

                        LogHelper.Error.Append(e);
                        return null;

                    }
                    return workspace;
                }
            }
        }
    }
}
