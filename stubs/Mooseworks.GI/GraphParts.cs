// Stand-in for Mooseworks.GI (a graph control for Windows CE): the settings objects, axes, event
// arguments and enums that its Graph takes. Graph.cs draws them through ZedGraph.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mooseworks.GI
{
    /// <summary>How a plot joins its points: XvsY draws the line with a symbol at each point, Line only the line.</summary>
    public enum PlotType { XvsY, Line }

    public enum Symbol { Circle }

    /// <summary>Tick labels are numbers with the axis' LabelPrecision decimals.</summary>
    public enum LabelFormat { Number }

    /// <summary>
    /// Normal: values grow upwards. Fixed: values grow downwards (depth), ticks split MinValue..MaxValue
    /// evenly. Indexed: values grow downwards, ticks fall on the reading levels (multiples of their spacing).
    /// </summary>
    public enum AxisType { Normal, Indexed, Fixed }

    public enum AxisPlacement { Left, Right }

    /// <summary>Edge of the plot the X axis is drawn on.</summary>
    public enum XAxisPlacement { Top, Bottom }

    public enum LegendPlacement { Inside }

    public enum LegendSymbol { Line }

    /// <summary>
    /// Frame of the graph: style and line colour/width of the frame, and the colour around the plot.
    /// </summary>
    public class Border
    {
        public Border(BorderStyle style, Color lineColor, Color backColor, int width)
        {
            Style = style;
            LineColor = lineColor;
            BackColor = backColor;
            Width = width;
        }

        internal BorderStyle Style { get; }
        internal Color LineColor { get; }
        internal Color BackColor { get; }
        internal int Width { get; }
    }

    /// <summary>The plot labels, shown inside the plot (top left) when visible.</summary>
    public class Legend
    {
        public Legend(bool visible, Font font, Color textColor, Color backColor, LegendPlacement placement, LegendSymbol symbol)
        {
            Visible = visible;
            Font = font;
            TextColor = textColor;
            BackColor = backColor;
        }

        internal bool Visible { get; }
        internal Font Font { get; }
        internal Color TextColor { get; }
        internal Color BackColor { get; }
    }

    /// <summary>Grid lines at the ticks of both axes: shown, dashed or solid, colour.</summary>
    public class Grid
    {
        public Grid(bool visible, bool dashed, Color color)
        {
            Visible = visible;
            Dashed = dashed;
            Color = color;
        }

        internal bool Visible { get; }
        internal bool Dashed { get; }
        internal Color Color { get; }
    }

    /// <summary>Text over the plot.</summary>
    public class Title
    {
        public Title(bool visible, string text, Font font, Color color)
        {
            Visible = visible;
            Text = text;
            Font = font;
            Color = color;
        }

        internal bool Visible { get; }
        internal string Text { get; }
        internal Font Font { get; }
        internal Color Color { get; }
    }

    /// <summary>
    /// A vertical line across the plot at an X value, which the user drags or clicks to move.
    /// </summary>
    public class Marker
    {
        public Marker(Color color, bool visible)
        {
            Color = color;
            Visible = visible;
        }

        /// <summary>Raised with a <see cref="CursorEventArgs"/> whenever the marker moves.</summary>
        public event EventHandler MarkerChanged;

        public bool Visible { get; set; }
        internal Color Color { get; }
        internal double Position { get; set; }

        internal void RaiseChanged(CursorEventArgs e)
        {
            if (MarkerChanged != null) MarkerChanged(this, e);
        }
    }

    /// <summary>Where a marker is: Values[0] its X value, Values[1] the plot's Y value at that X.</summary>
    public class CursorEventArgs : EventArgs
    {
        public CursorEventArgs(double[] values)
        {
            Values = values;
        }

        public double[] Values { get; }
    }

    /// <summary>
    /// One curve of Graph.XYValues: plot i draws row i + 1 (Y) against row 0 (X).
    /// </summary>
    public class Plot
    {
        /// <param name="yAxis">0 plots against the left Y axis, 1 against the right one.</param>
        /// <param name="tag">Not used (the callers pass null).</param>
        public Plot(Color color, bool visible, PlotType plotType, string label, int yAxis, Symbol symbol, object tag)
        {
            Color = color;
            Visible = visible;
            PlotType = plotType;
            Label = label;
            YAxis = yAxis;
        }

        public bool Visible { get; set; }
        public PlotType PlotType { get; set; }
        internal Color Color { get; }
        internal string Label { get; }
        internal int YAxis { get; }
    }

    /// <summary>
    /// Scale of an axis: range, number of labelled ticks (both ends included), decimals, title.
    /// </summary>
    public abstract class Axis
    {
        internal Axis(double min, double max, int majorTickCount, int minorTickCount, Color titleColor, Color lineColor,
            Color tickColor, Color labelColor, Font labelFont, Font titleFont, int labelPrecision, string label)
        {
            MinValue = min;
            MaxValue = max;
            MajorTickCount = majorTickCount;
            MinorTickCount = minorTickCount;
            LineColor = lineColor;
            TickColor = tickColor;
            LabelColor = labelColor;
            TitleColor = titleColor;
            LabelFont = labelFont;
            TitleFont = titleFont;
            LabelPrecision = labelPrecision;
            Label = label;
        }

        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public int MajorTickCount { get; set; }
        public int LabelPrecision { get; set; }
        public string Label { get; set; }
        internal int MinorTickCount { get; }
        internal Color LineColor { get; }
        internal Color TickColor { get; }
        internal Color LabelColor { get; }
        internal Color TitleColor { get; }
        internal Font LabelFont { get; }
        internal Font TitleFont { get; }
    }

    public class XAxis : Axis
    {
        public XAxis()
            : base(0, 10, 5, 0, Color.Black, Color.Black, Color.Black, Color.Black,
                   new Font("Arial", 8), new Font("Arial", 8), 1, "")
        {
        }
    }

    /// <summary>
    /// The Y axis. Only LabelFormat.Number exists, so the time range and time format are not used;
    /// the graph property it is set to (YLeftAxis, YRightAxis) decides its side, not placement.
    /// </summary>
    public class YAxis : Axis
    {
        public YAxis(double min, double max, DateTime minTime, DateTime maxTime, int majorTickCount, int minorTickCount,
            Color titleColor, Color lineColor, Color tickColor, Color labelColor, Font labelFont, Font titleFont,
            int labelPrecision, string label, string timeFormat, LabelFormat labelFormat, AxisType axisType,
            bool visible, AxisPlacement placement)
            : base(min, max, majorTickCount, minorTickCount, titleColor, lineColor, tickColor, labelColor,
                   labelFont, titleFont, labelPrecision, label)
        {
            AxisType = axisType;
            Visible = visible;
        }

        public AxisType AxisType { get; set; }
        public bool Visible { get; set; }
    }
}
