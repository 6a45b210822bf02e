/*
 * Extends DataPackage with a GetWorkspace method that returns null instead of any workspace list.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class RasterDataPackage:DataPackage
    {
        //返回栅格数据工作空间
        public List<IWorkspace> GetWorkspace()
        {
            return null;
        }
    }
}
