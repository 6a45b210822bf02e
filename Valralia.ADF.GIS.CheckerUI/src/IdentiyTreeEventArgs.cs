/*
 * Event data that carries a display name together with an IdenityInfo, so a handler receives both
 * a label and the layer and identify-type pair behind a tree event. Both values are set by the
 * constructor and can be changed afterwards.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
    using ESRI.ArcGIS.Carto;
    using System;

    internal class IdentiyTreeEventArgs : EventArgs
    {
        private IdenityInfo _idenityInfo;
        private string _name;

        public IdentiyTreeEventArgs(string name, IdenityInfo obj)
        {
            this._name = name;
            this._idenityInfo = obj;
        }

        public IdenityInfo IdenityInfoObject
        {
            get
            {
                return this._idenityInfo;
            }
            set
            {
                this._idenityInfo = value;
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }
    }
}
