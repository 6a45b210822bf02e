// Stand-in for ArcObjects (ESRI.ArcGIS.Output, and tagRECT of ESRI.ArcGIS.Display): picture exporters that write a real BMP/JPEG/PNG file with System.Drawing; the active view's Output draws the map's features and graphics into it as plain outlines.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public struct tagRECT
    {
        public int left, top, right, bottom;
    }
}

namespace ESRI.ArcGIS.Output
{
    public interface IExport
    {
        string ExportFileName { get; set; }
        double Resolution { get; set; }
        IEnvelope PixelBounds { get; set; }
        int StartExporting();
        void FinishExporting();
        void Cleanup();
    }

    // An exporter holds a bitmap between StartExporting and FinishExporting; the handle it hands
    // out is what IActiveView.Output draws into.
    public abstract class ExportBase : IExport
    {
        private static readonly Dictionary<int, Bitmap> Canvases = new Dictionary<int, Bitmap>();
        private static int nextHandle = 0x10000;
        private int handle;
        protected abstract ImageFormat Format { get; }
        public string ExportFileName { get; set; }
        /// <summary>
        /// Resolution is stored but never applied to the bitmap or the saved file, unlike
        /// ArcObjects, where it sets the output's dots per inch.
        /// </summary>
        public double Resolution { get; set; } = 96;
        public IEnvelope PixelBounds { get; set; }
        /// <summary>
        /// The number returned is a key into the static Canvases table, not a Windows device
        /// context as ArcObjects returns, so it is no valid GDI handle and only MapPicture.Draw can
        /// draw through it.
        /// </summary>
        public int StartExporting()
        {
            int w = 400, h = 300;
            if (PixelBounds != null && !PixelBounds.IsEmpty) { w = (int)Math.Max(1, Math.Round(PixelBounds.Width)); h = (int)Math.Max(1, Math.Round(PixelBounds.Height)); }
            var bmp = new Bitmap(w, h);
            using (var g = Graphics.FromImage(bmp)) g.Clear(Color.White);
            lock (Canvases) { handle = nextHandle++; Canvases[handle] = bmp; }
            return handle;
        }
        public void FinishExporting()
        {
            var bmp = Canvas(handle);
            if (bmp != null && !string.IsNullOrEmpty(ExportFileName)) bmp.Save(ExportFileName, Format);
        }
        public void Cleanup()
        {
            lock (Canvases) { if (Canvases.TryGetValue(handle, out var b)) { b.Dispose(); Canvases.Remove(handle); } }
        }
        internal static Bitmap Canvas(int hDC) { lock (Canvases) return Canvases.TryGetValue(hDC, out var b) ? b : null; }
    }
    public class ExportBMPClass : ExportBase { protected override ImageFormat Format => ImageFormat.Bmp; }
    public class ExportJPEGClass : ExportBase { protected override ImageFormat Format => ImageFormat.Jpeg; }
    public class ExportPNGClass : ExportBase { protected override ImageFormat Format => ImageFormat.Png; }

    // Plain drawing of a map: feature outlines in grey, graphic elements in red.
    public static class MapPicture
    {
        public static void Draw(MapClass map, int hDC, tagRECT pixels, IEnvelope visible)
        {
            var bmp = ExportBase.Canvas(hDC);
            if (bmp == null || map == null) return;
            using (var g = Graphics.FromImage(bmp)) Draw(map, g, pixels, visible);
        }
        public static void Draw(MapClass map, Graphics g, tagRECT pixels, IEnvelope visible)
        {
            var t = new DisplayTransformationClass { DeviceWidth = Math.Max(1, pixels.right - pixels.left), DeviceHeight = Math.Max(1, pixels.bottom - pixels.top) };
            t.VisibleBounds = visible ?? map.Extent;
            g.TranslateTransform(pixels.left, pixels.top);
            using (var pen = new Pen(Color.DimGray, 1))
                foreach (var l in map.AllLayers().Reverse())
                {
                    var fl = l as IFeatureLayer;
                    if (fl == null || !l.Visible || fl.FeatureClass == null) continue;
                    try
                    {
                        var filter = new SpatialFilterClass { Geometry = t.VisibleBounds, GeometryField = fl.FeatureClass.ShapeFieldName, SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects };
                        var cur = fl.FeatureClass.Search(filter, false);
                        for (var f = cur.NextFeature(); f != null; f = cur.NextFeature()) DrawGeometry(g, pen, t, f.Shape);
                    }
                    catch (Exception) { }
                }
            using (var pen = new Pen(Color.Red, 2))
            {
                var gc = (IGraphicsContainer)map;
                gc.Reset();
                for (var e = gc.Next(); e != null; e = gc.Next()) DrawGeometry(g, pen, t, e.Geometry);
            }
            g.ResetTransform();
        }
        private static PointF At(DisplayTransformationClass t, IPoint p) { t.FromMapPoint(p, out int x, out int y); return new PointF(x, y); }
        private static void DrawGeometry(Graphics g, Pen pen, DisplayTransformationClass t, IGeometry geometry)
        {
            if (geometry == null || geometry.IsEmpty) return;
            if (geometry is IPoint p) { var q = At(t, p); g.DrawRectangle(pen, q.X - 2, q.Y - 2, 4, 4); return; }
            if (geometry is IEnvelope env)
            {
                var a = At(t, env.UpperLeft); var b = At(t, env.LowerRight);
                g.DrawRectangle(pen, Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y));
                return;
            }
            var parts = new List<IPointCollection>();
            if (geometry is IGeometryCollection gc && (geometry is IPolyline || geometry is IPolygon))
                for (int i = 0; i < gc.GeometryCount; i++) { if (gc.get_Geometry(i) is IPointCollection pc) parts.Add(pc); }
            else if (geometry is IPointCollection pcs) parts.Add(pcs);
            foreach (var part in parts)
            {
                var pts = Enumerable.Range(0, part.PointCount).Select(i => At(t, part.get_Point(i))).ToArray();
                if (geometry is IMultipoint) { foreach (var q in pts) g.DrawRectangle(pen, q.X - 2, q.Y - 2, 4, 4); }
                else if (pts.Length >= 2) g.DrawLines(pen, pts);
            }
        }
    }
}
