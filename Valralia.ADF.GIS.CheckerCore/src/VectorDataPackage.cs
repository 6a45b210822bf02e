/*
 * Serializable data package for vector data that carries a CheckDataStruct through DataStruct.
 * GetWorkspace returns null in every case, so no workspace list comes from it.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    using ESRI.ArcGIS.Geodatabase;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    [System.Serializable]
    public class VectorDataPackage : DataPackage
    {
        private CheckDataStruct _dataStruct;

        public List<IWorkspace> GetWorkspace()
        {
            return null;
        }

        public CheckDataStruct DataStruct
        {
            get
            {
                return this._dataStruct;
            }
            set
            {
                this._dataStruct = value;
            }
        }
    }
}
