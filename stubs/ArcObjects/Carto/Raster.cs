// Stand-in for ArcObjects (ESRI.ArcGIS.DataSourcesRaster): raster workspaces on folders of raster files; datasets report size, cell size, extent and pixel type read from the file header, world file or ASCII grid header (no pixel processing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public interface IRasterWorkspace
    {
        IRasterDataset OpenRasterDataset(string name);
    }
    public interface IRasterProps
    {
        int Width { get; set; }
        int Height { get; set; }
        IEnvelope Extent { get; set; }
        IPnt MeanCellSize();
        rstPixelType PixelType { get; set; }
        ISpatialReference SpatialReference { get; set; }
    }
    public interface IRasterStatistics
    {
        double Maximum { get; }
        double Minimum { get; }
        double Mean { get; }
        double StandardDeviation { get; }
        int SkipFactorX { get; set; }
        int SkipFactorY { get; set; }
        object IgnoredValues { get; set; }
    }
    public interface IRasterBand
    {
        string Bandname { get; }
        IRasterColormap Colormap { get; }
        void HasColormap(out bool hasColormap);
        void HasStatistics(out bool hasStatistics);
        IRasterStatistics Statistics { get; }
    }
    public interface IRasterBandCollection
    {
        int Count { get; }
        IRasterBand Item(int index);
        IRasterBand get_BandByName(string name);
        IEnumRasterBand Bands { get; }
    }
    public interface IEnumRasterBand
    {
        IRasterBand Next();
    }
    public interface IRasterPyramid
    {
        bool Present { get; }
    }
    public interface IRasterPyramid2 : IRasterPyramid
    {
        int PyramidLevel { get; }
        rstResamplingTypes PyramidResamplingMethod { get; }
    }
    public interface IRasterGeometryProc { }
    public class RasterGeometryProcClass : IRasterGeometryProc { }

    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("4C91D963-3390-11D2-8D25-0000F8780535"), System.Runtime.InteropServices.CoClass(typeof(RasterWorkspaceFactoryClass))]
    public interface RasterWorkspaceFactory : IWorkspaceFactory2 { }

    public class RasterWorkspaceFactoryClass : RasterWorkspaceFactory
    {
        public IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            if (string.IsNullOrEmpty(fileName) || !Directory.Exists(fileName)) throw new System.Runtime.InteropServices.COMException("Raster workspace not found: " + fileName);
            return new FileRasterWorkspace(this, Path.GetFullPath(fileName));
        }
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd)
        {
            object db = null;
            try { db = connectionProperties.GetProperty("DATABASE"); } catch (Exception) { }
            return OpenFromFile(db as string, hWnd);
        }
        /// <summary>
        /// Only makes the folder and gives null, unlike ArcObjects, which returns a workspace name
        /// for the new workspace; connectionProperties and hWnd are ignored.
        /// </summary>
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            Directory.CreateDirectory(Path.Combine(parentDirectory, name));
            return null;
        }

        internal static readonly string[] Extensions = { ".tif", ".tiff", ".img", ".jpg", ".jpeg", ".bmp", ".png", ".gif", ".asc", ".jp2", ".sid", ".ecw", ".dem" };

        // Opens one raster file as a dataset of its own folder's workspace.
        public static IRasterDataset OpenRasterFile(string path)
        {
            var ws = new FileRasterWorkspace(new RasterWorkspaceFactoryClass(), Path.GetDirectoryName(Path.GetFullPath(path)));
            return ws.OpenRasterDataset(Path.GetFileName(path));
        }
    }

    public class FileRasterWorkspace : IWorkspace, IRasterWorkspace
    {
        private readonly RasterWorkspaceFactoryClass factory;
        public FileRasterWorkspace(RasterWorkspaceFactoryClass factory, string path) { this.factory = factory; PathName = path; }
        public string PathName { get; }
        public esriWorkspaceType Type => esriWorkspaceType.esriFileSystemWorkspace;
        public IPropertySet ConnectionProperties
        {
            get { var p = new PropertySetClass(); p.SetProperty("DATABASE", PathName); return p; }
        }
        public IEnumDataset get_Datasets(esriDatasetType datasetType)
        {
            var list = new List<IDataset>();
            if (datasetType == esriDatasetType.esriDTRasterDataset || datasetType == esriDatasetType.esriDTAny)
                foreach (var f in Directory.GetFiles(PathName).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                    if (RasterWorkspaceFactoryClass.Extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                        list.Add(new FileRasterDataset(this, f));
            return new EnumDataset(list);
        }
        /// <summary>
        /// Always null in this stub, unlike ArcObjects, which returns an enumerator of dataset
        /// names.
        /// </summary>
        public IEnumDatasetName get_DatasetNames(esriDatasetType datasetType) => null;
        public void ExecuteSQL(string sqlStmt) { }
        public IRasterDataset OpenRasterDataset(string name)
        {
            string path = Path.Combine(PathName, name);
            if (!File.Exists(path))
            {
                var match = Directory.Exists(PathName) ? Directory.GetFiles(PathName, name + ".*").FirstOrDefault(f => RasterWorkspaceFactoryClass.Extensions.Contains(Path.GetExtension(f).ToLowerInvariant())) : null;
                if (match == null) throw new System.Runtime.InteropServices.COMException("Raster dataset not found: " + path);
                path = match;
            }
            return new FileRasterDataset(this, path);
        }
        private class EnumDataset : IEnumDataset
        {
            private readonly List<IDataset> items;
            private int pos;
            public EnumDataset(List<IDataset> items) { this.items = items; }
            public IDataset Next() => pos < items.Count ? items[pos++] : null;
            public void Reset() { pos = 0; }
        }
    }

    internal class CellSize : IPnt
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    // A raster file: its dataset, its default raster and its properties in one object.
    public class FileRasterDataset : IRasterDataset, IDataset, IGeoDataset, IRaster, IRasterProps, IRasterBandCollection, IRasterPyramid2
    {
        private readonly FileRasterWorkspace workspace;
        private IEnvelope extent;
        private readonly List<FileRasterBand> bands = new List<FileRasterBand>();
        public string FilePath { get; }
        public int Width { get; set; }
        public int Height { get; set; }
        public rstPixelType PixelType { get; set; } = rstPixelType.PT_UCHAR;
        /// <summary>
        /// Never read from the file (no .prj beside it, no GeoTIFF keys), so it stays null unless a
        /// caller sets it, whereas ArcObjects reports the raster's stored spatial reference.
        /// </summary>
        public ISpatialReference SpatialReference { get; set; }
        public string Format { get; private set; }
        public string CompressionType => "";
        public string CompleteName => FilePath;
        private double cellX = 1, cellY = 1;

        public FileRasterDataset(FileRasterWorkspace workspace, string path)
        {
            this.workspace = workspace;
            FilePath = path;
            int bandCount = 1;
            double originX = 0, originY = double.NaN;
            bool located = false;
            string ext = Path.GetExtension(path).ToLowerInvariant();
            // Any failure while reading the header is swallowed, so an unreadable or corrupt file
            // still opens, typically with zero width and height, where ArcObjects fails to open
            // it.
            try
            {
                if (ext == ".asc" || ext == ".txt") located = ReadAsciiGridHeader(ref originX, ref originY, ref bandCount);
                else if (ext == ".tif" || ext == ".tiff") located = ReadTiffHeader(ref originX, ref originY, ref bandCount);
                else ReadPictureHeader(ref bandCount);
            }
            catch (Exception) { }
            if (!located) located = ReadWorldFile(ref originX, ref originY);
            if (!located) { originX = 0; originY = Height; cellX = cellY = 1; }
            extent = new EnvelopeClass();
            extent.PutCoords(originX, originY - Height * cellY, originX + Width * cellX, originY);
            for (int i = 0; i < Math.Max(1, bandCount); i++) bands.Add(new FileRasterBand(this, "Band_" + (i + 1)));
            if (Format == null) Format = ext.TrimStart('.').ToUpperInvariant();
        }

        private bool ReadAsciiGridHeader(ref double originX, ref double originY, ref int bandCount)
        {
            Format = "AAIGrid";
            PixelType = rstPixelType.PT_FLOAT;
            var h = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            bool center = false;
            using (var r = new StreamReader(FilePath))
                for (int i = 0; i < 7; i++)
                {
                    var parts = (r.ReadLine() ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length != 2 || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double v)) break;
                    h[parts[0]] = v;
                    if (parts[0].StartsWith("xllcenter", StringComparison.OrdinalIgnoreCase)) center = true;
                }
            if (!h.ContainsKey("ncols") || !h.ContainsKey("nrows") || !h.ContainsKey("cellsize")) return false;
            Width = (int)h["ncols"]; Height = (int)h["nrows"]; cellX = cellY = h["cellsize"];
            double xll = h.TryGetValue(center ? "xllcenter" : "xllcorner", out var x) ? x : 0;
            double yll = h.TryGetValue(center ? "yllcenter" : "yllcorner", out var y) ? y : 0;
            if (center) { xll -= cellX / 2; yll -= cellY / 2; }
            originX = xll; originY = yll + Height * cellY;
            return true;
        }

        // Reads the first image directory of a TIFF: size, samples, sample type and the GeoTIFF
        // pixel scale and tie point when present.
        private bool ReadTiffHeader(ref double originX, ref double originY, ref int bandCount)
        {
            // Only the pixel scale and tie point tags locate the image here; a GeoTIFF placed by a
            // transformation matrix is left to the world file or to pixel coordinates.
            Format = "TIFF";
            using (var s = File.OpenRead(FilePath))
            using (var r = new BinaryReader(s))
            {
                var order = r.ReadBytes(2);
                bool le = order[0] == (byte)'I';
                Func<int, byte[]> read = n => { var b = r.ReadBytes(n); if (b.Length < n) throw new EndOfStreamException(); if (le != BitConverter.IsLittleEndian) Array.Reverse(b); return b; };
                if (BitConverter.ToUInt16(read(2), 0) != 42) return false;
                s.Position = BitConverter.ToUInt32(read(4), 0);
                int count = BitConverter.ToUInt16(read(2), 0);
                int bits = 8, format = 1;
                double[] scale = null, tie = null;
                for (int i = 0; i < count; i++)
                {
                    long entry = s.Position;
                    int tag = BitConverter.ToUInt16(read(2), 0), type = BitConverter.ToUInt16(read(2), 0);
                    uint n = BitConverter.ToUInt32(read(4), 0);
                    uint value = type == 3 ? BitConverter.ToUInt16(read(2), 0) : BitConverter.ToUInt32(read(4), 0);
                    switch (tag)
                    {
                        case 256: Width = (int)value; break;
                        case 257: Height = (int)value; break;
                        case 258:
                            if (n == 1) bits = (int)value;
                            else { s.Position = entry + 8; uint off = BitConverter.ToUInt32(read(4), 0); if (n > 2) { s.Position = off; bits = BitConverter.ToUInt16(read(2), 0); } else { s.Position = entry + 8; bits = BitConverter.ToUInt16(read(2), 0); } }
                            break;
                        case 277: bandCount = (int)value; break;
                        case 339: format = (int)value; break;
                        case 33550: case 33922:
                            if (type == 12)
                            {
                                s.Position = entry + 8;
                                uint off = BitConverter.ToUInt32(read(4), 0);
                                s.Position = off;
                                var arr = new double[n];
                                for (int k = 0; k < n; k++) arr[k] = BitConverter.ToDouble(read(8), 0);
                                if (tag == 33550) scale = arr; else tie = arr;
                            }
                            break;
                    }
                    s.Position = entry + 12;
                }
                PixelType = PixelTypeOf(bits, format);
                if (scale != null && tie != null && scale.Length >= 2 && tie.Length >= 6)
                {
                    cellX = scale[0]; cellY = scale[1];
                    originX = tie[3] - tie[0] * cellX;
                    originY = tie[4] + tie[1] * cellY;
                    return true;
                }
            }
            return false;
        }
        private static rstPixelType PixelTypeOf(int bits, int format)
        {
            if (format == 3) return bits == 64 ? rstPixelType.PT_DOUBLE : rstPixelType.PT_FLOAT;
            bool signed = format == 2;
            switch (bits)
            {
                case 1: return rstPixelType.PT_U1;
                case 2: return rstPixelType.PT_U2;
                case 4: return rstPixelType.PT_U4;
                case 16: return signed ? rstPixelType.PT_SHORT : rstPixelType.PT_USHORT;
                case 32: return signed ? rstPixelType.PT_LONG : rstPixelType.PT_ULONG;
                default: return signed ? rstPixelType.PT_CHAR : rstPixelType.PT_UCHAR;
            }
        }
        private void ReadPictureHeader(ref int bandCount)
        {
            using (var s = File.OpenRead(FilePath))
            using (var img = System.Drawing.Image.FromStream(s, false, false))
            {
                Width = img.Width; Height = img.Height;
                Format = img.RawFormat.ToString().ToUpperInvariant();
                int bpp = System.Drawing.Image.GetPixelFormatSize(img.PixelFormat);
                bandCount = bpp >= 24 ? (System.Drawing.Image.IsAlphaPixelFormat(img.PixelFormat) ? 4 : 3) : 1;
                PixelType = rstPixelType.PT_UCHAR;
            }
        }
        // World file: x size, rotation, rotation, -y size, x and y of the upper left cell center.
        private bool ReadWorldFile(ref double originX, ref double originY)
        {
            string ext = Path.GetExtension(FilePath);
            var candidates = new List<string> { ".wld" };
            if (ext.Length >= 3) candidates.Insert(0, "." + ext[1] + ext[ext.Length - 1] + "w");
            candidates.Insert(0, ext + "w");
            foreach (var c in candidates)
            {
                string wf = Path.ChangeExtension(FilePath, c);
                if (!File.Exists(wf)) continue;
                var v = File.ReadAllLines(wf).Where(l => l.Trim().Length > 0).Take(6)
                    .Select(l => double.Parse(l.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
                if (v.Length < 6) continue;
                // Only the cell sizes are used, with their signs dropped; the rotation terms v[1]
                // and v[2] are ignored, so a rotated world file gives an unrotated extent, unlike
                // ArcGIS, which applies the rotation.
                cellX = Math.Abs(v[0]); cellY = Math.Abs(v[3]);
                originX = v[4] - cellX / 2; originY = v[5] + cellY / 2;
                return true;
            }
            return false;
        }

        // IDataset
        public string Name => Path.GetFileName(FilePath);
        public string BrowseName { get; set; }
        public string Category => "Raster Dataset";
        public esriDatasetType Type => esriDatasetType.esriDTRasterDataset;
        public IWorkspace Workspace => workspace;
        /// <summary>
        /// Null here; ArcObjects gives a name object for the dataset.
        /// </summary>
        public IName FullName => null;
        public IEnumDataset Subsets => null;
        public bool CanDelete() => true;
        /// <summary>
        /// Deletes only the raster file itself; its world file, pyramids and other side files stay,
        /// whereas ArcObjects removes every file of the dataset.
        /// </summary>
        public void Delete() { File.Delete(FilePath); }

        // IGeoDataset / IRasterProps
        public IEnvelope Extent
        {
            get { var e = new EnvelopeClass(); e.PutCoords(extent.XMin, extent.YMin, extent.XMax, extent.YMax); if (SpatialReference != null) e.SpatialReference = SpatialReference; return e; }
            set { if (value != null) extent = value; }
        }
        public IPnt MeanCellSize() => new CellSize { X = cellX, Y = cellY };

        // IRasterDataset / IRaster
        public IRaster CreateDefaultRaster() => this;

        // IRasterBandCollection
        public int Count => bands.Count;
        public IRasterBand Item(int index) => bands[index];
        public IRasterBand get_BandByName(string name) => bands.FirstOrDefault(b => string.Equals(b.Bandname, name, StringComparison.OrdinalIgnoreCase));
        public IEnumRasterBand Bands => new EnumBands(bands.Cast<IRasterBand>().ToList());

        // IRasterPyramid2: pyramids are the .rrd or .ovr files beside the raster.
        public bool Present => File.Exists(Path.ChangeExtension(FilePath, ".rrd")) || File.Exists(FilePath + ".ovr");
        /// <summary>
        /// One when any pyramid file exists and zero otherwise, where ArcObjects reports the actual
        /// number of levels.
        /// </summary>
        public int PyramidLevel => Present ? 1 : 0;
        public rstResamplingTypes PyramidResamplingMethod => rstResamplingTypes.RSP_NearestNeighbor;

        private class EnumBands : IEnumRasterBand
        {
            private readonly List<IRasterBand> items;
            private int pos;
            public EnumBands(List<IRasterBand> items) { this.items = items; }
            public IRasterBand Next() => pos < items.Count ? items[pos++] : null;
        }
    }

    // A band also answers as its raster dataset, as callers cast bands to IRasterDataset.
    public class FileRasterBand : IRasterBand, IRasterDataset, IGeoDataset, IRasterProps
    {
        private readonly FileRasterDataset dataset;
        public FileRasterBand(FileRasterDataset dataset, string name) { this.dataset = dataset; Bandname = name; }
        public string Bandname { get; }
        /// <summary>
        /// No band has a colormap here, even in a paletted image, which ArcObjects reports with its
        /// colormap.
        /// </summary>
        public IRasterColormap Colormap => null;
        public void HasColormap(out bool hasColormap) { hasColormap = false; }
        /// <summary>
        /// Statistics are never read, so every band reports none and Statistics gives null even
        /// when the raster stores them, unlike ArcObjects.
        /// </summary>
        public void HasStatistics(out bool hasStatistics) { hasStatistics = false; }
        public IRasterStatistics Statistics => null;
        public string Format => dataset.Format;
        public string CompressionType => dataset.CompressionType;
        public string CompleteName => dataset.CompleteName;
        /// <summary>
        /// Returns the dataset object itself rather than a new raster, as the dataset's own
        /// CreateDefaultRaster does, so a change made through the raster changes the dataset;
        /// ArcObjects creates a separate raster object.
        /// </summary>
        public IRaster CreateDefaultRaster() => dataset;
        public int Width { get => dataset.Width; set { } }
        public int Height { get => dataset.Height; set { } }
        public IEnvelope Extent { get => dataset.Extent; set { } }
        public IPnt MeanCellSize() => dataset.MeanCellSize();
        public rstPixelType PixelType { get => dataset.PixelType; set { } }
        public ISpatialReference SpatialReference { get => dataset.SpatialReference; set { } }
    }
}
