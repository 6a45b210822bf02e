using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

// The namespace is the one both callers see: frmRasterAdjust (CheckerRules) and the link-point
// commands of the UI part (CheckerUI), which name the class without a using line.
namespace Valralia.ADF.GIS
{
    /// <summary>
    /// Georeferences the raster of the vector-raster check from pairs of link points: each pair
    /// is a point on the raster as it is shown now and the map point it must move to. Adjust fits
    /// a transformation to the pairs (a similarity for two pairs, an affine by least squares for
    /// three or more) and moves the raster's extent; Save writes the result as the raster's world
    /// file, which the task's ClearRasterAdjustFile deletes again.
    /// </summary>
    public class RasterAdjustHelper
    {
        public delegate void OnAddPointsHandler(IPoint from, IPoint to);

        /// <summary>Raised for every pair added through AddPointPair.</summary>
        public static event OnAddPointsHandler OnAddPoints;

        /// <summary>The one helper shared by the adjust form and the link-point commands.</summary>
        public static RasterAdjustHelper m_RasterAdjustHelper;

        public IHookHelper m_HookHelper;
        public IRasterLayer m_OperatorLayer;
        public IPointCollection m_SourcePointColn = new MultipointClass();
        public IPointCollection m_TargetPointColn = new MultipointClass();

        // World-file parameters after Adjust: x = A*col + B*row + C, y = D*col + E*row + F.
        private double[] _world;

        /// <summary>Starts a new shared helper with no points and no layer.</summary>
        public static void Init()
        {
            m_RasterAdjustHelper = new RasterAdjustHelper();
        }

        public void AddPointPair(IPoint from, IPoint to)
        {
            object missing = Type.Missing;
            m_SourcePointColn.AddPoint(Copy(from), ref missing, ref missing);
            m_TargetPointColn.AddPoint(Copy(to), ref missing, ref missing);
            OnAddPoints?.Invoke(from, to);
        }

        /// <summary>Drops every link point and any adjustment not yet saved.</summary>
        public void Clear()
        {
            m_SourcePointColn = new MultipointClass();
            m_TargetPointColn = new MultipointClass();
            _world = null;
        }

        /// <summary>
        /// Fits the transformation to the link points and moves the operator raster with it. Needs
        /// a raster layer and at least two pairs.
        /// </summary>
        public void Adjust()
        {
            IRasterProps props = m_OperatorLayer?.Raster as IRasterProps;
            if (props == null) throw new InvalidOperationException("没有需要配准的栅格图层");
            int n = Math.Min(m_SourcePointColn.PointCount, m_TargetPointColn.PointCount);
            if (n < 2) throw new InvalidOperationException("配准点不足，无法配准");
            double[] t = n == 2 ? FitSimilarity() : FitAffine(n);

            // Current world file of the raster, from its extent and cell size.
            IEnvelope ext = props.Extent;
            IPnt cell = props.MeanCellSize();
            double[] w = _world ?? new[] { cell.X, 0, ext.XMin + cell.X / 2, 0, -cell.Y, ext.YMax - cell.Y / 2 };
            _world = new[]
            {
                t[0] * w[0] + t[1] * w[3], t[0] * w[1] + t[1] * w[4], t[0] * w[2] + t[1] * w[5] + t[2],
                t[3] * w[0] + t[4] * w[3], t[3] * w[1] + t[4] * w[4], t[3] * w[2] + t[4] * w[5] + t[5],
            };

            // The new extent is the box around the moved corners of the raster.
            double xmin = double.MaxValue, ymin = double.MaxValue, xmax = double.MinValue, ymax = double.MinValue;
            foreach (var c in new[] { new[] { -0.5, -0.5 }, new[] { props.Width - 0.5, -0.5 }, new[] { -0.5, props.Height - 0.5 }, new[] { props.Width - 0.5, props.Height - 0.5 } })
            {
                double x = _world[0] * c[0] + _world[1] * c[1] + _world[2];
                double y = _world[3] * c[0] + _world[4] * c[1] + _world[5];
                xmin = Math.Min(xmin, x); xmax = Math.Max(xmax, x); ymin = Math.Min(ymin, y); ymax = Math.Max(ymax, y);
            }
            IEnvelope moved = new EnvelopeClass();
            moved.PutCoords(xmin, ymin, xmax, ymax);
            moved.SpatialReference = ext.SpatialReference;
            props.Extent = moved;
            m_HookHelper?.ActiveView?.Refresh();
        }

        /// <summary>
        /// Writes the adjusted raster's world file beside it (.jgw for .jpg, .tfw for .tif: the
        /// first and last letters of the extension and a w).
        /// </summary>
        public void Save()
        {
            if (_world == null) return;
            string path = RasterPath();
            if (string.IsNullOrEmpty(path)) return;
            string ext = Path.GetExtension(path);
            string worldExt = ext.Length >= 3 ? "." + ext[1] + ext[ext.Length - 1] + "w" : ".wld";
            var c = CultureInfo.InvariantCulture;
            File.WriteAllLines(Path.ChangeExtension(path, worldExt), new[]
            {
                _world[0].ToString("R", c), _world[3].ToString("R", c), _world[1].ToString("R", c),
                _world[4].ToString("R", c), _world[2].ToString("R", c), _world[5].ToString("R", c),
            });
        }

        private string RasterPath()
        {
            if (m_OperatorLayer?.Raster is IDataset ds && ds.Workspace != null)
                return Path.Combine(ds.Workspace.PathName, ds.Name);
            return null;
        }

        private static IPoint Copy(IPoint p)
        {
            IPoint c = new PointClass();
            c.PutCoords(p.X, p.Y);
            return c;
        }

        // x' = a*x - b*y + c, y' = b*x + a*y + f through the two pairs.
        private double[] FitSimilarity()
        {
            IPoint s0 = m_SourcePointColn.get_Point(0), s1 = m_SourcePointColn.get_Point(1);
            IPoint t0 = m_TargetPointColn.get_Point(0), t1 = m_TargetPointColn.get_Point(1);
            double dx = s1.X - s0.X, dy = s1.Y - s0.Y, ex = t1.X - t0.X, ey = t1.Y - t0.Y;
            double d = dx * dx + dy * dy;
            if (d == 0) throw new InvalidOperationException("配准点重合，无法配准");
            double a = (dx * ex + dy * ey) / d, b = (dx * ey - dy * ex) / d;
            return new[] { a, -b, t0.X - a * s0.X + b * s0.Y, b, a, t0.Y - b * s0.X - a * s0.Y };
        }

        // Least squares for x' = a*x + b*y + c and y' = d*x + e*y + f.
        private double[] FitAffine(int n)
        {
            var m = new double[3, 3];
            var vx = new double[3];
            var vy = new double[3];
            for (int i = 0; i < n; i++)
            {
                IPoint s = m_SourcePointColn.get_Point(i), t = m_TargetPointColn.get_Point(i);
                double[] r = { s.X, s.Y, 1 };
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++) m[j, k] += r[j] * r[k];
                    vx[j] += r[j] * t.X;
                    vy[j] += r[j] * t.Y;
                }
            }
            double[] px = Solve3(m, vx), py = Solve3(m, vy);
            return new[] { px[0], px[1], px[2], py[0], py[1], py[2] };
        }

        private static double[] Solve3(double[,] m, double[] v)
        {
            double det = Det(m[0, 0], m[0, 1], m[0, 2], m[1, 0], m[1, 1], m[1, 2], m[2, 0], m[2, 1], m[2, 2]);
            if (Math.Abs(det) < 1e-12) throw new InvalidOperationException("配准点共线，无法配准");
            var r = new double[3];
            for (int c = 0; c < 3; c++)
            {
                var a = (double[,])m.Clone();
                for (int i = 0; i < 3; i++) a[i, c] = v[i];
                r[c] = Det(a[0, 0], a[0, 1], a[0, 2], a[1, 0], a[1, 1], a[1, 2], a[2, 0], a[2, 1], a[2, 2]) / det;
            }
            return r;
        }

        private static double Det(double a, double b, double c, double d, double e, double f, double g, double h, double i)
            => a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
    }
}
