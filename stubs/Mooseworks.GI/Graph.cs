// Stand-in for Mooseworks.GI.Graph (the graph control for Windows CE). It draws a ZedGraph
// GraphPane into the control: XY plots, axes, title, a draggable marker, and saves to a bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Z = ZedGraph;

namespace Mooseworks.GI
{
    /// <summary>
    /// XY graph. XYValues row 0 holds the X values, row i + 1 the Y values of plot i.
    /// </summary>
    public class Graph : Control
    {
        private readonly Z.GraphPane _pane = new Z.GraphPane();
        /// <summary>The X axis drawn last (bottom or top); null before the first paint.</summary>
        private Z.Axis _x;

        public Graph()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            _pane.IsFontsScaled = false;
            _pane.IsPenWidthScaled = false;
            _pane.Border.IsVisible = false;
            _pane.Legend.Position = Z.LegendPos.InsideTopLeft;
            _pane.XAxis.ScaleFormatEvent += FormatXLabel;
            _pane.X2Axis.ScaleFormatEvent += FormatXLabel;
        }

        /// <summary>Raised after the background, grid and axes are drawn and before the plots.</summary>
        public event PaintEventHandler BeforePlotPaint;

        public Border Border { get; set; }
        public Legend Legend { get; set; }
        public Grid MajorGrid { get; set; }
        public Grid MinorGrid { get; set; }
        public Color PlotBackgroundColor { get; set; } = Color.White;
        public Plot[] Plots { get; set; } = new Plot[0];
        public Title Title { get; set; }
        public XAxis XAxis { get; set; }
        public YAxis YLeftAxis { get; set; }
        public YAxis YRightAxis { get; set; }
        public bool XAxisAutoScale { get; set; }
        public bool YLeftAxisAutoScale { get; set; }
        public bool YRightAxisAutoScale { get; set; }
        public XAxisPlacement XAxisPlacement { get; set; }
        public double[,] XYValues { get; set; }

        /// <summary>Texts shown at the X axis' major ticks instead of the numbers (null: numbers).</summary>
        public string[] XLabels { get; set; }

        public Marker[] Markers { get; set; } = new Marker[0];

        /// <summary>The plot area in control coordinates, as last drawn.</summary>
        public Rectangle PlotRectangle
        {
            get { return Rectangle.Round(_pane.Chart.Rect); }
        }

        /// <summary>
        /// Moves a marker to X value x. Its MarkerChanged is raised from the message queue, so a
        /// handler that the caller attaches right after this call hears of the move too.
        /// </summary>
        public void SetMarkerPosition(int markerIndex, double x)
        {
            Marker m = Markers[markerIndex];
            m.Position = x;
            Invalidate();
            CursorEventArgs e = new CursorEventArgs(new double[] { x, YAt(x) });
            BeginInvoke((MethodInvoker)delegate { m.RaiseChanged(e); });
        }

        /// <summary>
        /// Writes the graph as shown to a .bmp file. libgdiplus cannot draw into 16-bit bitmaps, so
        /// every depth is saved as 24 bits; a stream is used so the path is mapped like other files.
        /// </summary>
        public void SaveToImageFile(string file, int bitsPerPixel)
        {
            using (Bitmap bmp = new Bitmap(Width, Height, PixelFormat.Format24bppRgb))
            using (FileStream fs = new FileStream(file, FileMode.Create))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    Render(g);
                }
                bmp.Save(fs, ImageFormat.Bmp);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Render(e.Graphics);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            DragMarker(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left) DragMarker(e);
        }

        /// <summary>Moves the visible marker nearest to the pointer to it, when it is over the plot.</summary>
        private void DragMarker(MouseEventArgs e)
        {
            if (_x == null || !_pane.Chart.Rect.Contains(e.X, e.Y)) return;
            int best = -1;
            float dist = float.MaxValue;
            for (int i = 0; i < Markers.Length; i++)
            {
                float d = Math.Abs(_x.Scale.Transform(Markers[i].Position) - e.X);
                if (Markers[i].Visible && d < dist)
                {
                    best = i;
                    dist = d;
                }
            }
            if (best >= 0) SetMarkerPosition(best, _x.Scale.ReverseTransform(e.X));
        }

        /// <summary>
        /// Y of the first plot at x: interpolated on the first segment that spans x, else the Y of
        /// the point nearest in X (NaN without data).
        /// </summary>
        private double YAt(double x)
        {
            double[,] v = XYValues;
            double y = double.NaN;
            double nearest = double.MaxValue;
            int n = v == null || v.GetLength(0) < 2 ? 0 : v.GetLength(1);
            for (int i = 0; i < n; i++)
            {
                if (i > 0 && v[0, i - 1] != v[0, i] && (v[0, i - 1] - x) * (v[0, i] - x) <= 0)
                {
                    return v[1, i - 1] + (v[1, i] - v[1, i - 1]) * (x - v[0, i - 1]) / (v[0, i] - v[0, i - 1]);
                }
                if (Math.Abs(v[0, i] - x) < nearest)
                {
                    nearest = Math.Abs(v[0, i] - x);
                    y = v[1, i];
                }
            }
            return y;
        }

        private string FormatXLabel(Z.GraphPane pane, Z.Axis axis, double val, int index)
        {
            return XLabels != null && index < XLabels.Length ? XLabels[index] : null;
        }

        /// <summary>
        /// Draws frame, title, axes and plot background, raises BeforePlotPaint, then draws the plots
        /// and the markers clipped to the plot area.
        /// </summary>
        private void Render(Graphics g)
        {
            _pane.Rect = new RectangleF(0, 0, Width, Height);
            _pane.Fill = new Z.Fill(Border.BackColor);
            _pane.Chart.Fill = new Z.Fill(PlotBackgroundColor);
            _pane.Title.IsVisible = Title.Visible;
            _pane.Title.Text = Title.Text;
            SetFont(_pane.Title.FontSpec, Title.Font, Title.Color, g.DpiY);
            _pane.Legend.IsVisible = Legend.Visible;
            SetFont(_pane.Legend.FontSpec, Legend.Font, Legend.TextColor, g.DpiY);
            _pane.Legend.Fill = new Z.Fill(Legend.BackColor);

            bool top = XAxisPlacement == XAxisPlacement.Top;
            _x = top ? (Z.Axis)_pane.X2Axis : _pane.XAxis;
            (top ? (Z.Axis)_pane.XAxis : _pane.X2Axis).IsVisible = false;
            Apply(_x, XAxis, XAxisAutoScale, true, AxisType.Normal, g.DpiY);
            Apply(_pane.YAxis, YLeftAxis, YLeftAxisAutoScale, YLeftAxis.Visible, YLeftAxis.AxisType, g.DpiY);
            Apply(_pane.Y2Axis, YRightAxis, YRightAxisAutoScale, YRightAxis.Visible, YRightAxis.AxisType, g.DpiY);

            _pane.CurveList.Clear();
            double[,] v = XYValues;
            for (int p = 0; p < Plots.Length; p++)
            {
                Plot plot = Plots[p];
                if (!plot.Visible || v == null || p + 1 >= v.GetLength(0)) continue;
                Z.PointPairList points = new Z.PointPairList();
                for (int i = 0; i < v.GetLength(1); i++)
                {
                    points.Add(v[0, i], v[p + 1, i]);
                }
                Z.LineItem curve = _pane.AddCurve(plot.Label, points, plot.Color,
                    plot.PlotType == PlotType.XvsY ? Z.SymbolType.Circle : Z.SymbolType.None);
                curve.Symbol.Fill = new Z.Fill(plot.Color);
                curve.Symbol.Size = 4;
                curve.IsX2Axis = top;
                curve.IsY2Axis = plot.YAxis == 1;
            }
            // Plots are hidden from the pane's own drawing (after scaling) and drawn below.
            _pane.AxisChange(g);
            foreach (Z.CurveItem curve in _pane.CurveList)
            {
                curve.IsVisible = false;
            }
            _pane.Draw(g);

            if (BeforePlotPaint != null) BeforePlotPaint(this, new PaintEventArgs(g, ClientRectangle));
            g.SetClip(_pane.Chart.Rect);
            float scale = _pane.CalcScaleFactor();
            for (int i = 0; i < _pane.CurveList.Count; i++)
            {
                _pane.CurveList[i].IsVisible = true;
                _pane.CurveList[i].Draw(g, _pane, i, scale);
            }
            foreach (Marker m in Markers)
            {
                if (!m.Visible) continue;
                float px = _x.Scale.Transform(m.Position);
                using (Pen pen = new Pen(m.Color))
                {
                    g.DrawLine(pen, px, _pane.Chart.Rect.Top, px, _pane.Chart.Rect.Bottom);
                }
            }
            g.ResetClip();

            if (Border.Style == BorderStyle.None) return;
            if (Border.Style == BorderStyle.Fixed3D)
            {
                ControlPaint.DrawBorder3D(g, ClientRectangle, Border3DStyle.Sunken);
                return;
            }
            using (Pen pen = new Pen(Border.LineColor, Border.Width))
            {
                g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }

        /// <summary>
        /// Sets a ZedGraph axis from an axis of this graph: range, ticks (BaseTic at MinValue),
        /// decimals, fonts, colours, grids and direction.
        /// </summary>
        private void Apply(Z.Axis za, Axis a, bool autoScale, bool visible, AxisType type, float dpi)
        {
            za.IsVisible = visible;
            za.Title.Text = a.Label;
            SetFont(za.Title.FontSpec, a.TitleFont, a.TitleColor, dpi);
            za.Color = a.LineColor;
            za.MajorTic.Color = a.TickColor;
            za.MinorTic.Color = a.TickColor;
            za.MajorTic.IsOpposite = false;
            za.MinorTic.IsOpposite = false;
            Z.Scale s = za.Scale;
            SetFont(s.FontSpec, a.LabelFont, a.LabelColor, dpi);
            s.Format = "F" + a.LabelPrecision;
            s.MagAuto = false;
            s.Mag = 0;
            s.IsReverse = type != AxisType.Normal;
            // ZedGraph cannot draw an empty range: such an axis is scaled from the data.
            autoScale |= a.MaxValue <= a.MinValue;
            s.MinAuto = s.MaxAuto = s.MajorStepAuto = s.MinorStepAuto = autoScale;
            double step = (a.MaxValue - a.MinValue) / (a.MajorTickCount - 1);
            double[,] v = XYValues;
            if (type == AxisType.Indexed && v != null && v.GetLength(0) > 1 && v.GetLength(1) > 1)
            {
                double spacing = Math.Abs(v[1, 1] - v[1, 0]);
                if (spacing > 0) step = Math.Ceiling(step / spacing) * spacing;
            }
            if (!autoScale)
            {
                s.Min = a.MinValue;
                s.Max = a.MaxValue;
                s.BaseTic = a.MinValue;
                if (step > 0 && !double.IsInfinity(step))
                {
                    s.MajorStep = step;
                    s.MinorStep = step / (a.MinorTickCount + 1);
                }
                else
                {
                    s.MajorStepAuto = s.MinorStepAuto = true;
                }
            }
            SetGrid(za.MajorGrid, MajorGrid);
            SetGrid(za.MinorGrid, MinorGrid);
        }

        private static void SetGrid(Z.MinorGrid zg, Grid grid)
        {
            zg.IsVisible = grid.Visible;
            zg.Color = grid.Color;
            zg.DashOff = grid.Dashed ? 5 : 0;
        }

        /// <summary>
        /// Sets font and colour, keeping the angle ZedGraph gives each axis. Unscaled ZedGraph fonts
        /// are sized in pixels.
        /// </summary>
        private static void SetFont(Z.FontSpec spec, Font font, Color color, float dpi)
        {
            spec.Family = font.Name;
            spec.Size = font.SizeInPoints * dpi / 72f;
            spec.IsBold = font.Bold;
            spec.IsItalic = font.Italic;
            spec.IsUnderline = font.Underline;
            spec.FontColor = color;
            spec.Border.IsVisible = false;
            spec.Fill.IsVisible = false;
        }
    }
}
