using System.Collections.Generic;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>Raised when a feature OID is picked in the flash-locate list.</summary>
    public delegate void OnSelFeatureOIDEventHandler(object sender, LocateEventArgs args);

    /// <summary>
    /// Flash-locate list: the OIDs of the features of an error (or its error locations); picking a
    /// row raises SelFeatureOIDEvent (layer and OID) or SelErrorEnvelopeEvent (the location's envelope).
    /// </summary>
    public class FlashIdSel : Form
    {
        private readonly ListBox lstItems = new ListBox();
        private IFeatureLayer featureLayer;
        private List<IEnvelope> envelopes;

        public event OnSelFeatureOIDEventHandler SelFeatureOIDEvent;
        public event OnSelErrorEnvelopeEventHandler SelErrorEnvelopeEvent;

        public FlashIdSel()
        {
            Text = "闪烁定位";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(200, 260);
            lstItems.Dock = DockStyle.Fill;
            lstItems.SelectedIndexChanged += (s, e) => SelectItem(lstItems.SelectedIndex);
            Controls.Add(lstItems);
        }

        /// <summary>Lists the OIDs of features of one layer.</summary>
        public void Init(List<int> featureOIDs, IFeatureLayer layer)
        {
            featureLayer = layer;
            envelopes = null;
            lstItems.Items.Clear();
            if (featureOIDs != null)
                foreach (int oid in featureOIDs) lstItems.Items.Add(oid);
        }

        /// <summary>Lists error locations, numbered from 1.</summary>
        public void Init(List<IEnvelope> errorEnvelopes)
        {
            featureLayer = null;
            envelopes = errorEnvelopes ?? new List<IEnvelope>();
            lstItems.Items.Clear();
            for (int i = 0; i < envelopes.Count; i++) lstItems.Items.Add("位置" + (i + 1));
        }

        /// <summary>Raises the event of the row at index (as a click on it does).</summary>
        public void SelectItem(int index)
        {
            if (index < 0 || index >= lstItems.Items.Count) return;
            var args = new LocateEventArgs();
            if (envelopes != null)
            {
                args.pEnvelope = envelopes[index];
                SelErrorEnvelopeEvent?.Invoke(this, args);
            }
            else
            {
                args.FeatureLayer = featureLayer;
                args.FeatureOID = (int)lstItems.Items[index];
                SelFeatureOIDEvent?.Invoke(this, args);
            }
        }
    }
}
