/*
 * Base dialog for the graph views. It builds a Mooseworks graph with a marker toggle button and
 * two value labels, and offers parsers that turn readings files into the two-row arrays the graph
 * plots or into comma-separated text. The parsers and subclasses share the protected option flags,
 * the factor _mult, _interval and the running min and max fields, which only widen. A subclass
 * therefore sets flags and factors first, then parses, then reads the limits for its axes.
 * ShowAndSave shows the dialog modally, saves the graph from a timer tick and then closes it;
 * Closing unhooks handlers and disposes the graph, button and timer.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

using Mooseworks.GI;
using GK_Lib;
using GK_Lib.utils;

namespace GK_604_IRA.View.Graphs
{
    public class ViewGraphicalData : GK_Lib.Dialogs.DialogBase
    {
        /// <summary>
        /// The first timer tick saves the image and clears this flag; the next tick closes the
        /// dialog.
        /// </summary>
        bool _saving = true;
        private Timer myTimer = null;
        private string _saveFile = "";

        private System.Windows.Forms.Label lblXValues = new System.Windows.Forms.Label();
        private System.Windows.Forms.Label lblYValues = new System.Windows.Forms.Label();
        private ImageButton _imageButton1 = null;

        protected Mooseworks.GI.Graph _graph1 = null;

        protected bool _correctSkew = false;
        protected bool _initFail = false;
        protected bool _invertedY = false;
        protected bool _viewA_axis = true;
        protected bool _topDown = true;
        protected bool _inclElev = false;

        protected int _padX = 4;
        protected int _padY = 4;
        protected int[] _wids = null;
        protected double _azimuthAngle = 0;
        protected double _startingElev = 0;
        protected double _mult = 0;        // Deflection multiplication factor - elements * (interval/2) * mult = Inches deflection
        protected double _interval = 0;

        /// <summary>
        /// Start at the opposite extremes so the first UpdateMinMax call replaces them with real
        /// values.
        /// </summary>
        protected double _maxX = double.MinValue;
        protected double _minX = double.MaxValue;
        protected double _maxLevel = double.MinValue;
        protected double _minLevel = double.MaxValue;
        protected double _maxElev = double.MinValue;
        protected double _minElev = double.MaxValue;

        protected string[] _header    = null;
        protected string   _fileName  = "";
        protected string   _units     = "Feet";

        public ViewGraphicalData()
        {
        }

        public ViewGraphicalData(string fileName)
        {
            _fileName = fileName;

            OSinfo osInfo = new OSinfo();
            // The menu is kept only on the CE4 and CE5 OS types.
            if (osInfo.MyOStype != OSinfo.OStype.CE4 && osInfo.MyOStype != OSinfo.OStype.CE5) this.Menu = null;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.Text = "Graphical Data View";
            _padX = ScaleX(_padX);
            _padY = ScaleX(_padY);
            InitGraph();
        }

        /// <summary>
        /// Inits the graph.
        /// </summary>
        private void InitGraph()
        {
            _graph1 = new Mooseworks.GI.Graph();
            this.Controls.Add(_graph1);

            _graph1.Border = new Border(BorderStyle.Fixed3D, Color.Black, Color.LightGray, 1);
            _graph1.Legend = new Legend(false, new Font("Arial", 8), Color.Black, Color.Transparent, LegendPlacement.Inside, LegendSymbol.Line);
            _graph1.Location = new System.Drawing.Point(4, 4);
            _graph1.MajorGrid = new Grid(false, false, Color.Gray);
            _graph1.MinorGrid = new Grid(false, false, Color.Gray);
            _graph1.Name = "graph1";
            _graph1.PlotBackgroundColor = System.Drawing.Color.Linen;
            _graph1.Markers = new Marker[]{ new Marker(Color.Black, false)};
            _graph1.Plots = new Plot[]{ 
                                new Plot(Color.Red, true, PlotType.XvsY, "Label 1", 0, Symbol.Circle, null),
                                new Plot(Color.Black, true, PlotType.XvsY, "Label 2", 0, Symbol.Circle, null)
                             };
            _graph1.Size = new System.Drawing.Size(236, 216);
            _graph1.TabIndex = 0;
            _graph1.XAxis = new Mooseworks.GI.XAxis();
            _graph1.XAxisAutoScale = false;
            _graph1.XLabels = null;
            _graph1.YLeftAxis = new Mooseworks.GI.YAxis(-5d, 5d,
                                new DateTime(2005, 7, 8, 15, 14, 27, 168), new DateTime(2005, 7, 8, 15, 24, 27, 168),
                                4, 4, Color.Red, Color.Black, Color.Black, Color.Black,
                                new Font("Arial", 8), new Font("Arial", 8), 1, "", "h:mm:ss",
                                LabelFormat.Number, AxisType.Normal, true, AxisPlacement.Left);
            _graph1.YLeftAxisAutoScale = false;
            _graph1.YRightAxis = new Mooseworks.GI.YAxis(0d, 10d,
                                new DateTime(2005, 7, 8, 15, 14, 27, 168), new DateTime(2005, 7, 8, 15, 24, 27, 168),
                                4, 4, Color.Red, Color.Black, Color.Black, Color.Black,
                                new Font("Arial", 8), new Font("Arial", 8), 1, "", "h:mm:ss",
                                LabelFormat.Number, AxisType.Normal, true, AxisPlacement.Right);
            _graph1.YRightAxisAutoScale = false;

            // The button starts with the marker-on image and Tag "MarkerOn", the state the click
            // handler reads to decide whether to show or hide the marker.
            _imageButton1 = new ImageButton(true, _hiRes? Properties.Resources.IMG_BigMarkerOn: Properties.Resources.IMG_MarkerOn);
            _graph1.Controls.Add(_imageButton1);
            _imageButton1.Click += new EventHandler(_imageButton1_Click);
            _imageButton1.Location = new Point(_padX / 2, _padY / 2);
            _imageButton1.Size = new Size(ScaleX(24), ScaleY(24));
            _imageButton1.Tag = "MarkerOn";

            this.Controls.Add(lblYValues);
            this.Controls.Add(lblXValues);
            lblXValues.Height = ScaleX(18);
            lblYValues.Height = ScaleX(18);
            // The two value labels share the bottom strip of the form, each about half its width.
            // They stay hidden until the marker is turned on, when the graph gives up their
            // height.
            lblXValues.Location = new System.Drawing.Point(this._padX, this.Height - lblXValues.Height);
            lblXValues.Width = this.Width / 2 - this._padX;
            lblYValues.Location = new System.Drawing.Point(lblXValues.Right, lblXValues.Top);
            lblYValues.Width = this.Width / 2 - this._padX;
            lblYValues.Visible = lblXValues.Visible = false;

            // Draws the center line each time the plot area is painted.
            _graph1.BeforePlotPaint += new PaintEventHandler(_graph1_BeforePlotPaint);
            this.Closing += new System.ComponentModel.CancelEventHandler(ViewGraphicalData_Closing);
        }

        /// <summary>
        /// Updates the min max.
        /// </summary>
        /// <param name="deflX">The defl X.</param>
        /// <param name="level">The level.</param>
        private void UpdateMinMax(double deflX, double level)
        {
            // Elevation uses the absolute level, so negative levels still count down from the top:
            // starting elevation 100 and level -20 give 80.
            double elev = _startingElev - Math.Abs(level);
            _minX = Math.Min(_minX, deflX);
            _maxX = Math.Max(_maxX, deflX);
            _minLevel = Math.Min(_minLevel, level);
            _maxLevel = Math.Max(_maxLevel, level);
            _minElev = Math.Min(_minElev, elev);
            _maxElev = Math.Max(_maxElev, elev);
        }

        /// <summary>
        /// Handles the Click event of the _imageButton1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void _imageButton1_Click(object sender, EventArgs e)
        {
            // "MarkerOff" means the marker is currently shown. Hiding it gives the graph back the
            // height of the value labels and hides them; the marker handler is attached only while
            // it shows.
            if (_imageButton1.Tag.Equals("MarkerOff"))
            {
                _graph1.Markers[0].Visible = false;
                _graph1.Markers[0].MarkerChanged -= new EventHandler(ViewDeflectionGraph_MarkerChanged);
                lblYValues.Visible = false;
                lblXValues.Visible = false;
                this._graph1.Height = this._graph1.Height + lblXValues.Height;

                _graph1.Refresh();
                _imageButton1.Image = _hiRes ? Properties.Resources.IMG_BigMarkerOn : Properties.Resources.IMG_MarkerOn;
                _imageButton1.Tag = "MarkerOn";
            }
            else
            {
                _graph1.Markers[0].Visible = true;
                // no points less than 0 may effect scaling
                _graph1.SetMarkerPosition(0, (_graph1.XAxis.MinValue * .75));
                lblYValues.Visible = true;
                lblXValues.Visible = true;
                this._graph1.Height = this._graph1.Height - lblXValues.Height;

                _graph1.Refresh();
                _graph1.Markers[0].MarkerChanged += new EventHandler(ViewDeflectionGraph_MarkerChanged);
                _imageButton1.Image = _hiRes ? Properties.Resources.IMG_BigMarkerOff : Properties.Resources.IMG_MarkerOff;
                _imageButton1.Tag = "MarkerOff";
            }
        }

        private void myTimer_Tick(object sender, EventArgs e)
        {
            // ShowDialog runs its own message loop, so this first tick comes once the dialog is
            // up. The graph is saved once here, and the following tick, 25 ms later, closes the
            // dialog.
            if (_saving)
            {
                _graph1.SaveToImageFile(_saveFile, 16);
                _saving = false;
            }
            else
            {
                myTimer.Enabled = false;
                this.Close();
            }
        }

        private void ViewDeflectionGraph_MarkerChanged(object sender, EventArgs e)
        {
            // The cast requires CursorEventArgs and throws on any other args; Values[0] is X and
            // Values[1] is Y, shown with two decimals.
            CursorEventArgs cue = (CursorEventArgs)e;
            string fStr = "{0:f2}";
            lblXValues.Text = "X Value = " + string.Format(fStr, cue.Values[0]);
            lblYValues.Text = "Y Value = " + string.Format(fStr, cue.Values[1]);
        }

        private void _graph1_BeforePlotPaint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // The line sits at the horizontal center of the plot area, which is zero deflection
            // when the X axis runs from -max to max, as in the deflection graph.
            float midPointX = _graph1.PlotRectangle.X + _graph1.PlotRectangle.Width / 2;
            Pen p = new Pen(Color.DarkBlue);
            e.Graphics.DrawLine(p, midPointX, _graph1.PlotRectangle.Top, midPointX, _graph1.PlotRectangle.Bottom);
            p.Dispose();
        }


        private void ViewGraphicalData_Closing(object sender, CancelEventArgs e)
        {
            // Runs once, since the handler removes itself at the end. The graph, button image,
            // button and timer are disposed here rather than in Dispose.
            _graph1.BeforePlotPaint -= new PaintEventHandler(_graph1_BeforePlotPaint);
            _graph1.Dispose();
            _imageButton1.Click -= new EventHandler(_imageButton1_Click);
            if (_imageButton1.Image != null) _imageButton1.Image.Dispose();
            _imageButton1.Dispose();
            if (myTimer != null)
            {
                myTimer.Tick -= new EventHandler(myTimer_Tick);
                myTimer.Dispose();
            }

            Closing -= new CancelEventHandler(ViewGraphicalData_Closing);
        }

        protected double[,] ParseDataForDeflection(Tables.FileData fd1, Tables.FileData fd2)
        {
            int stop = 0;
            int count = fd1.Readings;

            int j = 0;
            int start = 0;
            int step = 0;
            int d1, d2, d3, d4;
            int aChange, bChange;

            double deflX = 0;
            double a_axis;
            double b_axis;

            double sinV = 0d;
            double cosV = 1d;

            // True when levels decrease from the first reading to the second; needs at least two
            // levels.
            _invertedY = ( fd1.Levels[0] > fd1.Levels[1] );

            // Without skew correction, sin 0 and cos 1 leave the A and B values unrotated.
            if (_correctSkew)
            {
                // convert to radians
                double radians = fd1.HoleCfg.AzimuthAngle/180d*Math.PI;
                sinV = Math.Sin(radians);
                cosV = Math.Cos(radians);
            }

            // Only readings present in both files are compared.
            count = Math.Min(count, fd2.Readings);

            // Top-down walks from the last reading back to index 0; otherwise from 0 upward.
            // Deflection accumulates from whichever end is walked first.
            if (_topDown)
            {
                start = count - 1;
                step = -1;
                stop = -1;
            }
            else
            {
                start = 0;
                step = 1;
                stop = count;
            }

            // Turns the unit factor into deflection per unit of reading change: 0.0006 with
            // interval 2 stays 0.0006, and 0.005 with interval 0.5 becomes 0.00125. The field
            // itself holds the scaled value from here on.
            _mult *= Math.Abs(_interval) / 2;

            double[,] deflData = new double[2, count];

            // Columns fill from the last one down. Top-down, reading i lands in column i;
            // bottom-up, reading 0 lands in the last column, so the order is reversed.
            j = count - 1;
            for (int i = start; i != stop; i += step)
            {
                // Each axis value is the plus minus the minus reading, truncated to int, and the
                // changes are second file minus first. Example: A+ 500 and A- -480 give 980; a
                // second file with 560 and -470 gives 1030, so aChange is 50, and with _mult
                // 0.0006 a_axis is 0.03.
                d1 = (int)(fd1.AplusVals[i] - fd1.AminusVals[i]);
                d2 = (int)(fd1.BplusVals[i] - fd1.BminusVals[i]);
                d3 = (int)(fd2.AplusVals[i] - fd2.AminusVals[i]);
                d4 = (int)(fd2.BplusVals[i] - fd2.BminusVals[i]);

                aChange = d3 - d1;
                bChange = d4 - d2;

                a_axis = aChange * _mult;
                b_axis = bChange * _mult;

                // Rotates the change by the hole azimuth: the A view takes a·cos − b·sin and the B
                // view a·sin + b·cos. At 90° the A view becomes −b and the B view a.
                if (_viewA_axis)
                {
                    deflX += (a_axis * cosV - b_axis * sinV);
                }
                else
                {
                    deflX += (a_axis * sinV + b_axis * cosV);
                }

                // Row 0 holds the running deflection and row 1 the level from the first file.
                deflData[0, j] = deflX;
                deflData[1, j--] = fd1.Levels[i];

                UpdateMinMax(deflX, fd1.Levels[i]);
            }
            return deflData;
        }
        
        /// <summary>
        /// Same walk, column order and rotation as ParseDataForDeflection, but on one file's
        /// plus-minus differences kept as doubles, and without setting _invertedY.
        /// </summary>
        protected double[,] ParseDataForProfile(Tables.FileData fd)
        {
            int count = fd.Readings;

            int j = 0;
            int start = 0;
            int step = 0;
            int stop = 0;
            double d1, d2;

            double deflX = 0;
            double a_axis;
            double b_axis;

            double sinV = 0d;
            double cosV = 1d;

            if (_correctSkew)
            {
                // convert to radians
                double radians = fd.HoleCfg.AzimuthAngle/180d*Math.PI;
                sinV = Math.Sin(radians);
                cosV = Math.Cos(radians);
            }

            if (_topDown)
            {
                start = count - 1;
                step = -1;
                stop = -1;
            }
            else
            {
                start = 0;
                step = 1;
                stop = count;
            }

            // Scales _mult in place, as ParseDataForDeflection does.
            _mult *= Math.Abs(_interval) / 2;

            double[,] deflData = new double[2, count];

            j = count - 1;
            for (int i = start; i != stop; i += step)
            {
                d1 = fd.AplusVals[i] - fd.AminusVals[i];
                d2 = fd.BplusVals[i] - fd.BminusVals[i];

                a_axis = d1 * _mult;
                b_axis = d2 * _mult;

                if (_viewA_axis)
                {
                    deflX += (a_axis * cosV - b_axis * sinV);
                }
                else
                {
                    deflX += (a_axis * sinV + b_axis * cosV);
                }

                deflData[0, j] = deflX;
                deflData[1, j--] = fd.Levels[i];

                UpdateMinMax(deflX, fd.Levels[i]);
            }
            return deflData;
        }
        
        /// <summary>
        /// Builds one text line per reading in walk order: level, A+, A-, B+, B-. With _inclElev
        /// the line also ends in _startingElev minus the level, without an absolute value: level 10
        /// with starting elevation 100 gives 90.
        /// </summary>
        protected string ParseRawFileData(Tables.FileData fd)
        {
            int count = fd.Readings;
            int i;
            int start;
            int step;
            int stop;
            string delim1 = "\n";
            StringBuilder exportText = new StringBuilder();

            if (_inclElev) delim1 = ",";

            if (_topDown)
            {
                start = count - 1;
                step = -1;
                stop = -1;
            }
            else
            {
                start = 0;
                step = 1;
                stop = count;
            }

            for (i = start; i != stop; i+=step)
            {
                exportText.Append(fd.Levels[i].ToString()).Append(",");
                exportText.Append(fd.AplusVals[i].ToString()).Append(",");
                exportText.Append(fd.AminusVals[i]).Append(",");
                exportText.Append(fd.BplusVals[i].ToString()).Append(",");
                exportText.Append(fd.BminusVals[i]).Append(delim1);

                if (_inclElev)
                {
                    exportText.Append((_startingElev - fd.Levels[i]).ToString());
                    exportText.Append("\n");
                }
            }
            
            return exportText.ToString();
        }

        /// <summary>
        /// Blocks until the timer closes the dialog; the save happens inside the modal message
        /// loop.
        /// </summary>
        public void ShowAndSave(string file)
        {
            _saveFile = file;

            myTimer = new Timer();
            myTimer.Interval = 25;
            myTimer.Tick += new EventHandler(myTimer_Tick);
            myTimer.Enabled = true;

            this.ShowDialog();
        }

        #region REGION Designer-created code (avoid editing)

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            // 
            // ViewGraphicalData
            // 
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.MinimizeBox = false;
            this.Name = "ViewGraphicalData";
            this.Text = "ViewGraphicalData";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
