using System;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.Utility
{
    /// <summary>
    /// A national map-sheet number (GB/T 13989): a 1:1,000,000 row letter A–V (4° bands from the equator) and
    /// 6° column 01–60 (column 31 starts at 0°), then for larger scales a scale letter B–K and the sheet's
    /// row (from the north) and column (from the west) inside the 1:1,000,000 sheet, e.g. "J50E001001".
    /// A 1:2000 number is a 1:5000 number, a hyphen and a cell 1–9 of its 3 × 3 grid, e.g. "J50H017019-5".
    /// </summary>
    [Serializable]
    public class MapID
    {
        private readonly string _mapNumber;
        private readonly enumDatum _datum;

        public MapID(string mapNumber) : this(mapNumber, enumDatum.eDatumXIANSYSTEM) { }

        public MapID(string mapNumber, enumDatum datum)
        {
            _mapNumber = (mapNumber ?? string.Empty).Trim().ToUpper();
            _datum = datum;
        }

        public string MapNumber { get { return _mapNumber; } }

        public enumDatum Datum { get { return _datum; } }

        /// <summary>The sheet's extent as a closed polygon in degrees, on the geographic system of the datum.</summary>
        public IGeometry Geometry
        {
            get
            {
                double w, s, e, n;
                if (!MapIDUtil.GetExtent(_mapNumber, out w, out s, out e, out n))
                    throw new ArgumentException("无效的图幅号: " + _mapNumber);
                IPolygon polygon = new PolygonClass();
                IPointCollection pc = (IPointCollection)polygon;
                object missing = Type.Missing;
                double[,] xy = { { w, s }, { w, n }, { e, n }, { e, s }, { w, s } };
                for (int i = 0; i < 5; i++)
                {
                    IPoint p = new PointClass();
                    p.PutCoords(xy[i, 0], xy[i, 1]);
                    pc.AddPoint(p, ref missing, ref missing);
                }
                polygon.SpatialReference = SpatialReferenceUtil.CreateGCSSpatialReference(_datum);
                return polygon;
            }
        }

        public override string ToString() { return _mapNumber; }
    }

    /// <summary>Map-sheet number arithmetic: sheet extents, scales, zones, and the number of the sheet holding a point.</summary>
    public static class MapIDUtil
    {
        // Scale letter, sheets per 1:1,000,000 sheet side (rows; columns are the same), scale denominator.
        private const string ScaleLetters = "BCDEFGHIJK";
        private static readonly int[] Counts = { 2, 4, 12, 24, 48, 96, 192, 576, 1152, 2304 };
        private static readonly int[] Scales = { 500000, 250000, 100000, 50000, 25000, 10000, 5000, 2000, 1000, 500 };

        /// <summary>The sheet's west, south, east and north bounds in degrees.</summary>
        internal static bool GetExtent(string mapNumber, out double west, out double south, out double east, out double north)
        {
            int scale;
            return Parse(mapNumber, out west, out south, out east, out north, out scale);
        }

        /// <summary>
        /// The projection zone of the sheet: <paramref name="zoneWidth"/> is the zone width (3 for 1:10,000 and
        /// larger scales, otherwise 6) and <paramref name="zoneNumber"/> the zone number holding the sheet's centre.
        /// Both are 0 for an invalid number.
        /// </summary>
        public static void GetZoneNO(string mapNumber, out int zoneWidth, out int zoneNumber)
        {
            zoneWidth = 0; zoneNumber = 0;
            double w, s, e, n; int scale;
            if (!Parse(mapNumber, out w, out s, out e, out n, out scale)) return;
            double lon = (w + e) / 2;
            if (scale <= 10000)
            {
                zoneWidth = 3;
                zoneNumber = (int)Math.Floor((lon + 1.5) / 3);
            }
            else
            {
                zoneWidth = 6;
                zoneNumber = (int)Math.Floor(lon / 6) + 1;
            }
        }

        private static bool Parse(string mapNumber, out double west, out double south, out double east, out double north, out int scale)
        {
            west = south = east = north = 0; scale = 0;
            if (string.IsNullOrEmpty(mapNumber)) return false;
            string no = mapNumber.Trim().ToUpper();
            int cell = 0;
            int dash = no.IndexOf('-');
            if (dash > 0)
            {
                // 1:2000 cell of a 1:5000 sheet
                if (!int.TryParse(no.Substring(dash + 1), out cell) || cell < 1 || cell > 9) return false;
                no = no.Substring(0, dash);
            }
            if (no.Length < 3) return false;
            int row = no[0] - 'A' + 1;
            int col;
            if (row < 1 || row > 22 || !int.TryParse(no.Substring(1, 2), out col) || col < 1 || col > 60) return false;
            double south1M = (row - 1) * 4, west1M = (col - 31) * 6;
            if (no.Length == 3 || no.Length == 4)
            {
                if (cell != 0) return false;
                west = west1M; east = west1M + 6; south = south1M; north = south1M + 4; scale = 1000000;
                return true;
            }
            int k = ScaleLetters.IndexOf(no[3]);
            string rest = no.Substring(4);
            if (k < 0 || rest.Length < 2 || rest.Length % 2 != 0) return false;
            int r, c, half = rest.Length / 2;
            if (!int.TryParse(rest.Substring(0, half), out r) || !int.TryParse(rest.Substring(half), out c)) return false;
            if (r < 1 || c < 1 || r > Counts[k] || c > Counts[k]) return false;
            double dLat = 4.0 / Counts[k], dLon = 6.0 / Counts[k];
            north = south1M + 4 - (r - 1) * dLat; south = north - dLat;
            west = west1M + (c - 1) * dLon; east = west + dLon;
            scale = Scales[k];
            if (cell != 0)
            {
                if (no[3] != 'H') return false;
                double cLat = dLat / 3, cLon = dLon / 3;
                int cr = (cell - 1) / 3, cc = (cell - 1) % 3;
                north = north - cr * cLat; south = north - cLat;
                west = west + cc * cLon; east = west + cLon;
                scale = 2000;
            }
            return true;
        }
    }
}
