/*
 * Supplies the workspace for a CAD data source and opens it on demand from the folder that holds
 * DataFileName. The Workspace getter first probes the cached workspace. If the probe throws, it
 * reopens the workspace through a CAD workspace factory. If the field is still null after that, it
 * tries once more, logs any failure and returns null.
 */
using System;
using System.Xml.Serialization;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class CADDataSource : DataSourceBase
    {
        /// <summary>
        /// 获取工作空间
        /// </summary>
        public override IWorkspace Workspace
        {
            get
            {
                try
                {
                    // Reading PathName probes the cached workspace. A null or unusable one throws
                    // and is reopened from the folder of DataFileName below.
                    string paht = workspace.PathName;
                }
                catch
                {
                    // The factory is only needed for the open call, so its COM reference is
                    // released right after. Exceptions from this reopen are not caught here and
                    // leave the getter.
                    IWorkspaceFactory pWorkspaceFactory = new CadWorkspaceFactoryClass();
                   
                    // The workspace is opened on the directory, not on the file. For example, a
                    // DataFileName of C:\cad\plan.dwg opens C:\cad.
                    string directoryName = System.IO.Path.GetDirectoryName(DataFileName);
                    workspace = pWorkspaceFactory.OpenFromFile(directoryName, 0);

                    ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
                }                           
                // A null field always makes the probe throw. So this branch is reached only when
                // the OpenFromFile call above returned null without throwing.
                if (workspace == null)
                {
                    try
                    {
                        IWorkspaceFactory pWorkspaceFactory = new CadWorkspaceFactoryClass();
                        string directoryName = System.IO.Path.GetDirectoryName(DataFileName);
                        workspace = pWorkspaceFactory.OpenFromFile(directoryName, 0);

                        ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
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

        /// <summary>
        /// 构造函数
        /// </summary>
        public CADDataSource()
        {
            
        }
    }
}
