// Stand-in for ArcObjects (ESRI.ArcGIS.Display): colors, symbols, style gallery, screen display, display transformation and feedbacks (plain: they keep what is set, draw nothing).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public enum esriSimpleLineStyle { esriSLSSolid = 0, esriSLSDash = 1, esriSLSDot = 2, esriSLSDashDot = 3, esriSLSDashDotDot = 4, esriSLSNull = 5, esriSLSInsideFrame = 6 }
    public enum esriSimpleFillStyle { esriSFSSolid = 0, esriSFSNull = 1, esriSFSHollow = 1, esriSFSHorizontal = 2, esriSFSVertical = 3, esriSFSForwardDiagonal = 4, esriSFSBackwardDiagonal = 5, esriSFSCross = 6, esriSFSDiagonalCross = 7 }
    public enum esriSimpleMarkerStyle { esriSMSCircle = 0, esriSMSSquare = 1, esriSMSCross = 2, esriSMSX = 3, esriSMSDiamond = 4 }
    public enum esriIPictureType { esriIPictureEMF = 0, esriIPictureBitmap = 1 }
    public enum esriScreenCache { esriAllScreenCaches = -2, esriNoScreenCache = -1 }
    public enum esriTextCase { esriTCNormal = 0, esriTCUppercase = 1, esriTCLowercase = 2, esriTCAllCaps = 3 }
    public enum esriTextHorizontalAlignment { esriTHALeft = 0, esriTHACenter = 1, esriTHARight = 2, esriTHAFull = 3 }
    public enum esriTextVerticalAlignment { esriTVATop = 0, esriTVACenter = 1, esriTVABaseline = 2, esriTVABottom = 3 }

    public interface IColor
    {
        int RGB { get; set; }
        bool UseWindowsDithering { get; set; }
        byte Transparency { get; set; }
    }
    public interface IRgbColor : IColor
    {
        int Red { get; set; }
        int Green { get; set; }
        int Blue { get; set; }
    }
    [ComImport, Guid("7EE9C496-D123-11D0-8383-080009B996CC"), CoClass(typeof(RgbColorClass))]
    public interface RgbColor : IRgbColor { }
    public class RgbColorClass : RgbColor, IClone
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        // RGB packs red in the low byte, as in Windows COLORREF.
        public int RGB
        {
            get => (Red & 255) | ((Green & 255) << 8) | ((Blue & 255) << 16);
            set { Red = value & 255; Green = (value >> 8) & 255; Blue = (value >> 16) & 255; }
        }
        public bool UseWindowsDithering { get; set; } = true;
        public byte Transparency { get; set; } = 255;
        public IClone Clone() => (IClone)MemberwiseClone();
        public bool IsEqual(IClone other) => other is IColor c && c.RGB == RGB;
    }

    public interface ISymbol { }

    // Base of the symbol coclasses: a symbol is a bag of properties that Clone copies.
    public abstract class SymbolObjectBase : ISymbol, IClone
    {
        public IClone Clone() => (IClone)MemberwiseClone();
        /// <summary>
        /// IsEqual is true here only when other is this very object, while IClone.IsEqual in
        /// ArcObjects compares the two objects' properties, so two symbols with the same settings
        /// are not equal in this stub.
        /// </summary>
        public bool IsEqual(IClone other) => ReferenceEquals(this, other);
    }

    // Marker symbols convert to ISymbol implicitly, as the callers assign them so.
    public interface IMarkerSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Size { get; set; }
        double Angle { get; set; }
        double XOffset { get; set; }
        double YOffset { get; set; }
    }
    public interface ISimpleMarkerSymbol : IMarkerSymbol
    {
        esriSimpleMarkerStyle Style { get; set; }
        bool Outline { get; set; }
        IColor OutlineColor { get; set; }
        double OutlineSize { get; set; }
    }
    public interface IPictureMarkerSymbol : IMarkerSymbol
    {
        void CreateMarkerSymbolFromFile(esriIPictureType type, string filename);
        IColor BitmapTransparencyColor { get; set; }
    }
    public abstract class MarkerSymbolBase : SymbolObjectBase
    {
        public IColor Color { get; set; } = new RgbColorClass();
        public double Size { get; set; } = 8;
        public double Angle { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
    }
    [ComImport, Guid("0AC2C146-2C07-4F15-9C0B-96B42E9A8E4B"), CoClass(typeof(SimpleMarkerSymbolClass))]
    public interface SimpleMarkerSymbol : ISimpleMarkerSymbol, ISymbol { }
    public class SimpleMarkerSymbolClass : MarkerSymbolBase, SimpleMarkerSymbol
    {
        public esriSimpleMarkerStyle Style { get; set; }
        public bool Outline { get; set; }
        public IColor OutlineColor { get; set; } = new RgbColorClass();
        public double OutlineSize { get; set; } = 1;
    }
    public class PictureMarkerSymbolClass : MarkerSymbolBase, IPictureMarkerSymbol
    {
        public string FileName { get; private set; }
        /// <summary>
        /// Only the file name is kept here: the picture file is not opened or read, and a missing
        /// or unreadable file is not reported, unlike ArcObjects, which loads the picture into the
        /// symbol.
        /// </summary>
        public void CreateMarkerSymbolFromFile(esriIPictureType type, string filename) { FileName = filename; }
        public IColor BitmapTransparencyColor { get; set; }
    }

    public interface ILineSymbol
    {
        IColor Color { get; set; }
        double Width { get; set; }
    }
    public interface ISimpleLineSymbol : ILineSymbol
    {
        esriSimpleLineStyle Style { get; set; }
    }
    [ComImport, Guid("5B2C3D8E-2F64-4C1A-9E37-6C4B7F2E0A11"), CoClass(typeof(SimpleLineSymbolClass))]
    public interface SimpleLineSymbol : ISimpleLineSymbol, ISymbol { }
    public class SimpleLineSymbolClass : SymbolObjectBase, SimpleLineSymbol
    {
        public IColor Color { get; set; } = new RgbColorClass();
        public double Width { get; set; } = 1;
        public esriSimpleLineStyle Style { get; set; }
    }

    public interface IFillSymbol
    {
        IColor Color { get; set; }
        ILineSymbol Outline { get; set; }
    }
    public interface ISimpleFillSymbol : IFillSymbol
    {
        esriSimpleFillStyle Style { get; set; }
    }
    public interface IMarkerFillSymbol : IFillSymbol
    {
        IMarkerSymbol MarkerSymbol { get; set; }
    }
    [ComImport, Guid("9D3A5C2B-6E41-4B0F-8C7D-3A1E5F2B9C44"), CoClass(typeof(SimpleFillSymbolClass))]
    public interface SimpleFillSymbol : ISimpleFillSymbol, ISymbol { }
    public class SimpleFillSymbolClass : SymbolObjectBase, SimpleFillSymbol
    {
        public IColor Color { get; set; } = new RgbColorClass();
        public ILineSymbol Outline { get; set; } = new SimpleLineSymbolClass();
        public esriSimpleFillStyle Style { get; set; }
    }

    public interface ITextSymbol
    {
        IColor Color { get; set; }
        // Holds the stdole font object the code hands over.
        object Font { get; set; }
        double Angle { get; set; }
        bool RightToLeft { get; set; }
        esriTextHorizontalAlignment HorizontalAlignment { get; set; }
        esriTextVerticalAlignment VerticalAlignment { get; set; }
    }
    public interface IFormattedTextSymbol : ITextSymbol
    {
        esriTextCase Case { get; set; }
        double CharacterSpacing { get; set; }
    }
    public class TextSymbolClass : SymbolObjectBase, IFormattedTextSymbol
    {
        public IColor Color { get; set; } = new RgbColorClass();
        public object Font { get; set; }
        public double Angle { get; set; }
        public bool RightToLeft { get; set; }
        public esriTextHorizontalAlignment HorizontalAlignment { get; set; } = esriTextHorizontalAlignment.esriTHACenter;
        public esriTextVerticalAlignment VerticalAlignment { get; set; } = esriTextVerticalAlignment.esriTVACenter;
        public esriTextCase Case { get; set; }
        public double CharacterSpacing { get; set; }
    }

    public interface ISymbolCollection
    {
        void set_Symbol(int id, ISymbol symbol);
    }
    public class SymbolCollectionClass : ISymbolCollection, IClone
    {
        private SortedDictionary<int, ISymbol> symbols = new SortedDictionary<int, ISymbol>();
        public void set_Symbol(int id, ISymbol symbol) { symbols[id] = symbol; }
        public IClone Clone() { var c = new SymbolCollectionClass(); c.symbols = new SortedDictionary<int, ISymbol>(symbols); return c; }
        public bool IsEqual(IClone other) => ReferenceEquals(this, other);
    }

    public interface IStyleGalleryItem
    {
        string Name { get; set; }
        object Item { get; set; }
    }
    public interface IEnumStyleGalleryItem
    {
        void Reset();
        IStyleGalleryItem Next();
    }
    public interface IStyleGallery
    {
        IEnumStyleGalleryItem get_Items(string className, string styleSet, string category);
    }
    public interface IStyleGalleryStorage
    {
        int FileCount { get; }
        string get_File(int index);
        void AddFile(string path);
        void RemoveFile(string path);
    }
    [ComImport, Guid("A5A6B0F4-2B0E-4C7E-9A0B-0D2C3E4F5A66"), CoClass(typeof(ServerStyleGalleryClass))]
    public interface ServerStyleGallery : IStyleGallery, IStyleGalleryStorage { }
    // Style files are a binary format nothing here reads: the gallery keeps its file list and
    // hands out no items.
    public class ServerStyleGalleryClass : ServerStyleGallery
    {
        private readonly List<string> files = new List<string>();
        public int FileCount => files.Count;
        public string get_File(int index) => files[index];
        public void AddFile(string path) { if (!files.Contains(path)) files.Add(path); }
        public void RemoveFile(string path) { files.Remove(path); }
        public IEnumStyleGalleryItem get_Items(string className, string styleSet, string category) => new EnumStyleGalleryItem();
        private class EnumStyleGalleryItem : IEnumStyleGalleryItem
        {
            public void Reset() { }
            public IStyleGalleryItem Next() => null;
        }
    }

    public interface IDisplayTransformation
    {
        IPoint ToMapPoint(int x, int y);
        void FromMapPoint(IPoint mapPoint, out int x, out int y);
        IEnvelope FittedBounds { get; }
    }

    // Linear transform between control pixels (origin top left) and the visible map extent,
    // fitted to the window with the same resolution on both axes.
    public class DisplayTransformationClass : IDisplayTransformation
    {
        private IEnvelope visible;
        /// <summary>
        /// DeviceWidth, DeviceHeight and Dpi are plain settable values here, defaulting to 400 by
        /// 300 pixels at 96 dots per inch, while ArcObjects takes the device size from the window's
        /// device frame; the fitted bounds, resolution and scale below follow whatever is set.
        /// </summary>
        public int DeviceWidth { get; set; } = 400;
        public int DeviceHeight { get; set; } = 300;
        public double Dpi { get; set; } = 96;
        public ISpatialReference SpatialReference { get; set; }
        public IEnvelope VisibleBounds
        {
            get => visible == null ? null : Copy(FittedBounds);
            set => visible = value == null ? null : Copy(value);
        }
        private static IEnvelope Copy(IEnvelope e)
        {
            var c = new EnvelopeClass();
            c.PutCoords(e.XMin, e.YMin, e.XMax, e.YMax);
            if (e.SpatialReference != null) c.SpatialReference = e.SpatialReference;
            return c;
        }
        public double Resolution
        {
            get
            {
                if (visible == null || visible.IsEmpty) return 1;
                int w = Math.Max(1, DeviceWidth), h = Math.Max(1, DeviceHeight);
                double r = Math.Max(visible.Width / w, visible.Height / h);
                return r > 0 ? r : 1;
            }
        }
        public IEnvelope FittedBounds
        {
            get
            {
                var e = new EnvelopeClass();
                if (visible == null || visible.IsEmpty) { e.PutCoords(0, 0, DeviceWidth, DeviceHeight); return e; }
                double r = Resolution;
                double cx = (visible.XMin + visible.XMax) / 2, cy = (visible.YMin + visible.YMax) / 2;
                double hw = r * Math.Max(1, DeviceWidth) / 2, hh = r * Math.Max(1, DeviceHeight) / 2;
                e.PutCoords(cx - hw, cy - hh, cx + hw, cy + hh);
                return e;
            }
        }
        public double ScaleRatio
        {
            get => Resolution * Dpi / 0.0254;
            set
            {
                if (visible == null || visible.IsEmpty || value <= 0) return;
                double r = value * 0.0254 / Dpi;
                double cx = (visible.XMin + visible.XMax) / 2, cy = (visible.YMin + visible.YMax) / 2;
                double hw = r * Math.Max(1, DeviceWidth) / 2, hh = r * Math.Max(1, DeviceHeight) / 2;
                visible.PutCoords(cx - hw, cy - hh, cx + hw, cy + hh);
            }
        }
        public IPoint ToMapPoint(int x, int y)
        {
            var f = FittedBounds;
            double r = visible == null ? 1 : Resolution;
            var p = new PointClass();
            p.PutCoords(f.XMin + x * r, f.YMax - y * r);
            if (SpatialReference != null) p.SpatialReference = SpatialReference;
            return p;
        }
        public void FromMapPoint(IPoint mapPoint, out int x, out int y)
        {
            var f = FittedBounds;
            double r = visible == null ? 1 : Resolution;
            x = (int)Math.Round((mapPoint.X - f.XMin) / r);
            y = (int)Math.Round((f.YMax - mapPoint.Y) / r);
        }
    }

    public interface IScreenDisplay
    {
        IDisplayTransformation DisplayTransformation { get; }
        int hDC { get; }
        void StartDrawing(int hDC, short cacheID);
        void FinishDrawing();
        void SetSymbol(ISymbol symbol);
        void DrawPoint(IGeometry geometry);
        void DrawMultipoint(IGeometry geometry);
        void DrawPolyline(IGeometry geometry);
        void DrawPolygon(IGeometry geometry);
    }
    // Nothing is rendered: drawing calls are accepted and dropped.
    public class ScreenDisplayClass : IScreenDisplay
    {
        public DisplayTransformationClass Transformation { get; } = new DisplayTransformationClass();
        public IDisplayTransformation DisplayTransformation => Transformation;
        /// <summary>
        /// Always 0 here, even between StartDrawing and FinishDrawing, where ArcObjects gives the
        /// handle of the device context being drawn to.
        /// </summary>
        public int hDC => 0;
        public void StartDrawing(int hDC, short cacheID) { }
        public void FinishDrawing() { }
        public void SetSymbol(ISymbol symbol) { }
        public void DrawPoint(IGeometry geometry) { }
        public void DrawMultipoint(IGeometry geometry) { }
        public void DrawPolyline(IGeometry geometry) { }
        public void DrawPolygon(IGeometry geometry) { }
    }

    public interface IDisplayFeedback
    {
        IScreenDisplay Display { get; set; }
        void MoveTo(IPoint point);
        void Refresh(int hDC);
    }
    public interface INewLineFeedback : IDisplayFeedback
    {
        void Start(IPoint point);
        void AddPoint(IPoint point);
        IPolyline Stop();
    }
    public interface INewPolygonFeedback : IDisplayFeedback
    {
        void Start(IPoint point);
        void AddPoint(IPoint point);
        IPolygon Stop();
    }
    public interface INewEnvelopeFeedback : IDisplayFeedback
    {
        void Start(IPoint point);
        IEnvelope Stop();
    }

    // Feedbacks collect the clicked points and build the geometry on Stop.
    public abstract class FeedbackBase : IDisplayFeedback
    {
        protected readonly List<IPoint> Points = new List<IPoint>();
        protected IPoint Current;
        public IScreenDisplay Display { get; set; }
        public void Start(IPoint point) { Points.Clear(); Points.Add(point); Current = point; }
        public void AddPoint(IPoint point) { Points.Add(point); Current = point; }
        public void MoveTo(IPoint point) { Current = point; }
        public void Refresh(int hDC) { }
        protected void Fill(IPointCollection pc)
        {
            object missing = Type.Missing;
            foreach (var p in Points)
            {
                var q = new PointClass();
                q.PutCoords(p.X, p.Y);
                pc.AddPoint(q, ref missing, ref missing);
            }
        }
    }
    public class NewLineFeedbackClass : FeedbackBase, INewLineFeedback
    {
        public IPolyline Stop()
        {
            if (Points.Count < 2) { Points.Clear(); return null; }
            var line = new PolylineClass();
            Fill((IPointCollection)line);
            Points.Clear();
            return line;
        }
    }
    public class NewPolygonFeedbackClass : FeedbackBase, INewPolygonFeedback
    {
        public IPolygon Stop()
        {
            if (Points.Count < 3) { Points.Clear(); return null; }
            var polygon = new PolygonClass();
            Fill((IPointCollection)polygon);
            polygon.Close();
            Points.Clear();
            return polygon;
        }
    }
    public class NewEnvelopeFeedbackClass : FeedbackBase, INewEnvelopeFeedback
    {
        public IEnvelope Stop()
        {
            if (Points.Count == 0 || Current == null) return null;
            var a = Points[0];
            var e = new EnvelopeClass();
            e.PutCoords(Math.Min(a.X, Current.X), Math.Min(a.Y, Current.Y), Math.Max(a.X, Current.X), Math.Max(a.Y, Current.Y));
            Points.Clear();
            return e;
        }
    }
}
