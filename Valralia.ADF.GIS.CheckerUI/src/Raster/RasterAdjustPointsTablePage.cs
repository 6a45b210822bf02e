using System.Globalization;
using System.Windows.Forms;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Link-point table of the georeferencing: one row per pair of RasterAdjustHelper (raster point,
    /// map point), kept up to date as pairs are added; Reset empties it.
    /// </summary>
    public class RasterAdjustPointsTablePage : UserControl
    {
        private readonly ListView lvPoints = new ListView();

        public RasterAdjustPointsTablePage()
        {
            lvPoints.Dock = DockStyle.Fill;
            lvPoints.View = View.Details;
            lvPoints.FullRowSelect = true;
            lvPoints.GridLines = true;
            foreach (string h in new[] { "序号", "源X", "源Y", "目标X", "目标Y" })
                lvPoints.Columns.Add(h, h == "序号" ? 45 : 100);
            Controls.Add(lvPoints);
            RasterAdjustHelper.OnAddPoints += AddPair;
            Disposed += (s, e) => RasterAdjustHelper.OnAddPoints -= AddPair;
            Reload();
        }

        /// <summary>The table's rows (one per link-point pair).</summary>
        public ListView.ListViewItemCollection Rows => lvPoints.Items;

        /// <summary>Empties the table.</summary>
        public void Reset()
        {
            lvPoints.Items.Clear();
        }

        /// <summary>Fills the table from the pairs the shared helper holds.</summary>
        public void Reload()
        {
            Reset();
            RasterAdjustHelper helper = RasterAdjustHelper.m_RasterAdjustHelper;
            if (helper == null) return;
            int n = System.Math.Min(helper.m_SourcePointColn.PointCount, helper.m_TargetPointColn.PointCount);
            for (int i = 0; i < n; i++)
                AddPair(helper.m_SourcePointColn.get_Point(i), helper.m_TargetPointColn.get_Point(i));
        }

        private void AddPair(IPoint from, IPoint to)
        {
            var item = new ListViewItem((lvPoints.Items.Count + 1).ToString());
            item.SubItems.Add(F(from.X));
            item.SubItems.Add(F(from.Y));
            item.SubItems.Add(F(to.X));
            item.SubItems.Add(F(to.Y));
            lvPoints.Items.Add(item);
        }

        private static string F(double v) => v.ToString("0.###", CultureInfo.InvariantCulture);
    }
}
