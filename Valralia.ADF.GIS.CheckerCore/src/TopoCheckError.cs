/*
 * A serializable check error for topology checks that adds the source feature's object ID and the
 * topology's name to CheckError; GetTopology is marked obsolete and returns null.
 */
using ESRI.ArcGIS.Geodatabase;
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class TopoCheckError : CheckError
    {
        /// <summary>
        /// Stays 0 until a caller sets it.
        /// </summary>
        private int oriFeatureOID = 0;
        private string topologyName;

        /// <summary>
        /// 获取或设置错误要素OID
        /// </summary>
        public int OriFeatureOID
        {
            get
            {
                return oriFeatureOID;
            }
            set
            {
                oriFeatureOID = value;
            }
        }
        public string TopologyName
        {
            get
            {
                return this.topologyName;
            }
            set
            {
                this.topologyName = value;
            }
        }

        /// <summary>
        /// 获取拓扑
        /// </summary>

        [Obsolete]
        public ITopology GetTopology()
        {
            return null;
        }
    }
}
