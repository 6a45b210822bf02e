using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 要素定位参数类.
    /// </summary>
    public class LocateEventArgs : EventArgs
    {
        /// <summary>
        /// 要素图层.
        /// </summary>
        public IFeatureLayer FeatureLayer;

        /// <summary>
        /// 要素ObjectID.
        /// </summary>
        public int FeatureOID = -1;

        /// <summary>
        /// 定位范围.
        /// </summary>
        public IEnvelope pEnvelope;

    }
}
