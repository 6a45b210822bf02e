// Stand-in for DevExpress (DevExpress.XtraCharts): a chart control keeping series of points and titles, drawn plainly (bars, lines or pie).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    public enum ViewType
    {
        Bar, StackedBar, FullStackedBar, SideBySideStackedBar, SideBySideFullStackedBar, Pie, Doughnut, Funnel, Point, Bubble, Line, StepLine,
        Spline, ScatterLine, Area, StepArea, SplineArea, StackedArea, FullStackedArea, Bar3D, StackedBar3D, FullStackedBar3D, ManhattanBar,
        Pie3D, Doughnut3D, Line3D, Area3D, Spline3D
    }
    public enum ChartTitleDockStyle { Top, Bottom, Left, Right }

    public class SeriesPoint
    {
        public SeriesPoint(object argument, params double[] values) { Argument = Convert.ToString(argument); Values = values ?? new double[0]; }
        public string Argument { get; set; }
        public double[] Values { get; set; }
        public Color Color { get; set; }
    }

    public class SeriesPointCollection : ItemCollection<SeriesPoint>
    {
    }

    public class SeriesLabelBase
    {
        public bool Visible { get; set; } = true;
    }

    public class SeriesViewBase
    {
        public Color Color { get; set; }
        internal virtual bool IsPie { get { return false; } }
        internal virtual bool IsLine { get { return false; } }
    }
    public class BarSeriesView : SeriesViewBase { }
    public class SideBySideBarSeriesView : BarSeriesView { }
    public class StackedBarSeriesView : BarSeriesView { }
    public class LineSeriesView : SeriesViewBase
    {
        internal override bool IsLine { get { return true; } }
    }
    public class PointSeriesView : SeriesViewBase { internal override bool IsLine { get { return true; } } }
    public class AreaSeriesView : LineSeriesView { }
    public class PieSeriesView : SeriesViewBase
    {
        internal override bool IsPie { get { return true; } }
    }
    public class Pie3DSeriesView : PieSeriesView { }
    public class DoughnutSeriesView : PieSeriesView { }

    public class Series
    {
        private ViewType _viewType;
        public Series(string name, ViewType viewType) { Name = name; ChangeView(viewType); Points.Changed += (s, e) => Chart?.Invalidate(); }
        public string Name { get; set; }
        public SeriesPointCollection Points { get; } = new SeriesPointCollection();
        public SeriesViewBase View { get; set; }
        public SeriesLabelBase Label { get; } = new SeriesLabelBase();
        public DefaultBoolean LabelsVisibility { get; set; } = DefaultBoolean.Default;
        public bool Visible { get; set; } = true;
        internal ChartControl Chart { get; set; }
        public void ChangeView(ViewType viewType)
        {
            _viewType = viewType;
            switch (viewType)
            {
                case ViewType.Pie: case ViewType.Pie3D: View = viewType == ViewType.Pie ? new PieSeriesView() : new Pie3DSeriesView(); break;
                // Doughnut views are drawn as full pies with no hole in the middle.
                case ViewType.Doughnut: case ViewType.Doughnut3D: View = new DoughnutSeriesView(); break;
                case ViewType.Line: case ViewType.StepLine: case ViewType.Spline: case ViewType.ScatterLine: case ViewType.Line3D: case ViewType.Spline3D: View = new LineSeriesView(); break;
                // Area views get a line view, so they are drawn as unfilled lines, unlike
                // DevExpress, which fills the region under each series.
                case ViewType.Area: case ViewType.StepArea: case ViewType.SplineArea: case ViewType.StackedArea: case ViewType.FullStackedArea: case ViewType.Area3D: View = new AreaSeriesView(); break;
                case ViewType.Point: case ViewType.Bubble: View = new PointSeriesView(); break;
                // Stacked views are drawn side by side, not stacked, since DrawXY handles every
                // non-line view as a plain bar.
                case ViewType.StackedBar: case ViewType.FullStackedBar: case ViewType.StackedBar3D: case ViewType.FullStackedBar3D: View = new StackedBarSeriesView(); break;
                // Funnel, ManhattanBar and the 3D bar types fall through to here and are drawn as
                // flat side-by-side bars.
                default: View = new SideBySideBarSeriesView(); break;
            }
            Chart?.Invalidate();
        }
        public override string ToString() { return Name; }
    }

    public class SeriesCollection : ItemCollection<Series>
    {
        internal ChartControl Chart;
        protected override void InsertItem(int index, Series item) { item.Chart = Chart; base.InsertItem(index, item); }
    }

    public class ChartTitle
    {
        public ChartTitle() { }
        public string Text { get; set; } = "";
        public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold);
        public Color TextColor { get; set; } = Color.Black;
        public StringAlignment Alignment { get; set; } = StringAlignment.Center;
        public ChartTitleDockStyle Dock { get; set; }
        public bool Visible { get; set; } = true;
    }
    public class ChartTitleCollection : ItemCollection<ChartTitle>
    {
    }

    public class Legend
    {
        public bool Visible { get; set; } = true;
    }

    public class ChartControl : Control, ISupportInitialize
    {
        private static readonly Color[] Palette = { Color.SteelBlue, Color.IndianRed, Color.SeaGreen, Color.Goldenrod, Color.MediumPurple, Color.DarkOrange, Color.CadetBlue, Color.Olive, Color.Sienna, Color.SlateGray };

        public ChartControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.White;
            Series = new SeriesCollection { Chart = this };
            Series.Changed += (s, e) => Invalidate();
            Titles.Changed += (s, e) => Invalidate();
        }

        public SeriesCollection Series { get; }
        public ChartTitleCollection Titles { get; } = new ChartTitleCollection();
        public Legend Legend { get; } = new Legend();
        public void BeginInit() { }
        public void EndInit() { Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics, ClientRectangle);
        }

        private void Draw(Graphics g, Rectangle area)
        {
            g.Clear(BackColor);
            int top = area.Top + 4;
            // Only titles docked at the top are drawn; Bottom, Left and Right titles are kept but
            // never shown, unlike DevExpress, which places a title on any side.
            foreach (ChartTitle t in Titles.Where(t => t.Visible && t.Dock == ChartTitleDockStyle.Top))
            {
                Size sz = TextRenderer.MeasureText(t.Text, t.Font);
                using (StringFormat sf = new StringFormat { Alignment = t.Alignment })
                using (Brush b = new SolidBrush(t.TextColor))
                    g.DrawString(t.Text, t.Font, b, new RectangleF(area.Left, top, area.Width, sz.Height), sf);
                top += sz.Height + 4;
            }
            List<Series> series = Series.Where(s => s.Visible).ToList();
            if (series.Count == 0) return;
            int legendWidth = Legend.Visible ? 120 : 0;
            Rectangle plot = new Rectangle(area.Left + 40, top + 4, Math.Max(10, area.Width - 60 - legendWidth), Math.Max(10, area.Bottom - top - 40));
            List<string> legend;
            if (series[0].View.IsPie) legend = DrawPie(g, series[0], plot);
            else legend = DrawXY(g, series, plot);
            if (Legend.Visible)
                for (int i = 0; i < legend.Count; i++)
                {
                    using (Brush b = new SolidBrush(Palette[i % Palette.Length])) g.FillRectangle(b, plot.Right + 10, plot.Top + i * 18, 12, 12);
                    g.DrawString(legend[i], Font, Brushes.Black, plot.Right + 26, plot.Top + i * 18 - 1);
                }
        }

        private Color ColorOf(int i, Color custom) { return custom.IsEmpty ? Palette[i % Palette.Length] : custom; }

        private List<string> DrawPie(Graphics g, Series s, Rectangle plot)
        {
            int d = Math.Min(plot.Width, plot.Height);
            Rectangle pie = new Rectangle(plot.Left + (plot.Width - d) / 2, plot.Top + (plot.Height - d) / 2, d, d);
            double total = s.Points.Sum(p => Math.Abs(p.Values.FirstOrDefault()));
            float start = -90;
            for (int i = 0; i < s.Points.Count; i++)
            {
                double v = Math.Abs(s.Points[i].Values.FirstOrDefault());
                float sweep = total > 0 ? (float)(v / total * 360) : 0;
                using (Brush b = new SolidBrush(ColorOf(i, s.Points[i].Color))) g.FillPie(b, pie, start, sweep);
                start += sweep;
            }
            return s.Points.Select(p => p.Argument).ToList();
        }

        private List<string> DrawXY(Graphics g, List<Series> series, Rectangle plot)
        {
            List<string> args = series.SelectMany(s => s.Points.Select(p => p.Argument)).Distinct().ToList();
            // Only the first value of each point is plotted, so a bubble's second (size) value is
            // ignored, unlike DevExpress.
            double max = series.SelectMany(s => s.Points.Select(p => p.Values.FirstOrDefault())).DefaultIfEmpty(0).Max();
            double min = Math.Min(0, series.SelectMany(s => s.Points.Select(p => p.Values.FirstOrDefault())).DefaultIfEmpty(0).Min());
            if (max <= min) max = min + 1;
            max += (max - min) * 0.1;
            g.DrawLine(Pens.Black, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            g.DrawLine(Pens.Black, plot.Left, plot.Top, plot.Left, plot.Bottom);
            g.DrawString(max.ToString("0.##"), Font, Brushes.Black, Math.Max(0, plot.Left - 38), plot.Top - 6);
            g.DrawString(min.ToString("0.##"), Font, Brushes.Black, Math.Max(0, plot.Left - 38), plot.Bottom - 6);
            if (args.Count == 0) return series.Select(s => s.Name).ToList();
            float slot = plot.Width / (float)args.Count;
            Func<double, float> y = v => plot.Bottom - (float)((v - min) / (max - min) * plot.Height);
            for (int a = 0; a < args.Count; a++)
                g.DrawString(args[a], Font, Brushes.Black, new RectangleF(plot.Left + a * slot, plot.Bottom + 2, slot, 30), new StringFormat { Alignment = StringAlignment.Center });
            List<Series> bars = series.Where(s => !s.View.IsLine).ToList();
            for (int si = 0; si < series.Count; si++)
            {
                Series s = series[si];
                Color color = ColorOf(si, s.View.Color);
                if (s.View.IsLine)
                {
                    PointF[] pts = s.Points.Select(p => new PointF(plot.Left + (args.IndexOf(p.Argument) + 0.5f) * slot, y(p.Values.FirstOrDefault()))).ToArray();
                    using (Pen pen = new Pen(color, 2)) if (pts.Length > 1) g.DrawLines(pen, pts);
                    using (Brush b = new SolidBrush(color)) foreach (PointF p in pts) g.FillEllipse(b, p.X - 3, p.Y - 3, 6, 6);
                    continue;
                }
                int bi = bars.IndexOf(s);
                float width = slot * 0.8f / bars.Count;
                foreach (SeriesPoint p in s.Points)
                {
                    float x = plot.Left + args.IndexOf(p.Argument) * slot + slot * 0.1f + bi * width;
                    float y0 = y(0), y1 = y(p.Values.FirstOrDefault());
                    using (Brush b = new SolidBrush(ColorOf(si, p.Color.IsEmpty ? s.View.Color : p.Color)))
                        g.FillRectangle(b, x, Math.Min(y0, y1), Math.Max(1, width - 1), Math.Abs(y1 - y0));
                    if (s.Label.Visible && s.LabelsVisibility != DefaultBoolean.False)
                        g.DrawString(p.Values.FirstOrDefault().ToString("0.##"), Font, Brushes.Black, x, Math.Min(y0, y1) - 14);
                }
            }
            return series.Select(s => s.Name).ToList();
        }
    }
}
