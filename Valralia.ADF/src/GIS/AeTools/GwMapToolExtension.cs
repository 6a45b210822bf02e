using System;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Output;
using Valralia.ADF.MIS.Utility;

namespace Valralia.ADF.GIS.AeTools
{
    /// <summary>Map tools that are not map commands: exporting the map view.</summary>
    public class GwMapToolExtension
    {
        /// <summary>Asks for a picture file (JPEG, BMP or PNG) and writes the map's current view into it, at the control's size.</summary>
        public void ExportMapView2Picture(AxMapControl mapControl)
        {
            if (mapControl == null) return;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Title = "导出地图视图";
                dlg.Filter = "JPEG 图片 (*.jpg)|*.jpg|BMP 图片 (*.bmp)|*.bmp|PNG 图片 (*.png)|*.png";
                dlg.FileName = "地图视图.jpg";
                dlg.OverwritePrompt = true;
                // Without a user (see Interaction) the dialog's default answer is taken: its file name in the current folder.
                string fileName = Path.GetFullPath(dlg.FileName);
                if (Interaction.IsInteractive)
                {
                    if (dlg.ShowDialog(mapControl.FindForm()) != DialogResult.OK) return;
                    fileName = dlg.FileName;
                }
                try
                {
                    ExportMapView2Picture(mapControl, fileName);
                    Interaction.Show("地图视图已导出到: " + fileName, "导出地图", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    Interaction.Show("导出失败: " + ex.Message, "导出地图", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>Writes the map's current view into the picture file; the extension picks the format (.bmp, .png, otherwise JPEG).</summary>
        private void ExportMapView2Picture(AxMapControl mapControl, string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            IExport export = ext == ".bmp" ? new ExportBMPClass() : ext == ".png" ? (IExport)new ExportPNGClass() : new ExportJPEGClass();
            const int dpi = 96;
            tagRECT rect = new tagRECT { left = 0, top = 0, right = Math.Max(1, mapControl.ClientSize.Width), bottom = Math.Max(1, mapControl.ClientSize.Height) };
            IEnvelope pixels = new EnvelopeClass();
            pixels.PutCoords(rect.left, rect.top, rect.right, rect.bottom);
            export.ExportFileName = fileName;
            export.Resolution = dpi;
            export.PixelBounds = pixels;
            try
            {
                int hdc = export.StartExporting();
                mapControl.ActiveView.Output(hdc, dpi, ref rect, null, null);
                export.FinishExporting();
            }
            finally
            {
                export.Cleanup();
            }
        }
    }
}
