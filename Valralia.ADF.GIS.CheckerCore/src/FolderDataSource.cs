/*
 * A data source whose Workspace getter returns the stored workspace field as is and opens nothing.
 * It is null until something assigns that field.
 */
using System;
using System.Xml.Serialization;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class FolderDataSource : DataSourceBase
    {
        /// <summary>
        /// 获取工作空间
        /// </summary>
        public override IWorkspace Workspace
        {
            get
            {
                return workspace;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public FolderDataSource()
        {
            
        }
    }
}
