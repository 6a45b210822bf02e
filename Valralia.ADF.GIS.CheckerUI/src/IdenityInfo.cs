/*
 * Pairs a map layer with the kind of identify operation it belongs to, so both travel as one
 * value, for example inside the tree event arguments defined alongside it.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
    using ESRI.ArcGIS.Carto;

    internal class IdenityInfo
    {
        private ILayer _esriLayer;
        private enumIdentifyType _identifyType;

        public IdenityInfo(enumIdentifyType identifyType, ILayer esriLayer)
        {
            this._identifyType = identifyType;
            this._esriLayer = esriLayer;
        }

        public ILayer EsriLayer
        {
            get
            {
                return this._esriLayer;
            }
            set
            {
                this._esriLayer = value;
            }
        }

        /// <summary>
        /// The constructor sets both fields, and either can be replaced later through these
        /// setters.
        /// </summary>
        internal enumIdentifyType IdentifyType
        {
            get
            {
                return this._identifyType;
            }
            set
            {
                this._identifyType = value;
            }
        }
    }
}
