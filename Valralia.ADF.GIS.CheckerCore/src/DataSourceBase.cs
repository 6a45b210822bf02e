/*
 * Abstract base for serializable data sources that expose a geodatabase workspace.
 */
using System;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable()]
    public abstract class DataSourceBase
    {
      abstract public IWorkspace Workspace
      {
          get;
      }
    }
}
