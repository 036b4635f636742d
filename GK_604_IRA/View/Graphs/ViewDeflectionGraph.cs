/*
 * Plots cumulative deflection along a hole from the difference between two readings files, with
 * the first file taken as the base. The constructor copies the view options into the inherited
 * flags. InitControls then picks a deflection factor and level interval for the units, and lets
 * the first file's hole configuration override the interval. It then calls ParseDataForDeflection,
 * which fills the shared min and max fields that the axis ranges are read from afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Mooseworks.GI;
using GK_Lib;
using GK_Lib.utils;

using GK_604_IRA.View.Tables;

namespace GK_604_IRA.View.Graphs
{
	public class ViewDeflectionGraph : ViewGraphicalData
	{
        private System.ComponentModel.IContainer components = null;

        private string _levelUnit = "";
		private string _unitLab = "";

        private FileData _fileData1 = null;
        private FileData _fileData2 = null;

		/// <summary>
		/// fd needs at least two entries. options needs indexes 0, 1 and 3, plus the index given by
		/// TableDataView.INCL_ELEV: 0 picks the A-axis view, 1 top-down order and 3 skew
		/// correction.
		/// </summary>
		public ViewDeflectionGraph(FileData[] fd, string units, bool[] options) : base(fd[0].Name)
		{
			_fileData1 = fd[0];
			_fileData2 = fd[1];

			_viewA_axis = options[0];
			_topDown    = options[1];
			_inclElev   = options[Tables.TableDataView.INCL_ELEV];
			_correctSkew= options[3];
			_unitLab = units;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			InitControls();
		}

		private void InitControls()
		{
			// The parser later scales these factors by half the interval. Inches: 0.0006 × 2/2 =
			// 0.0006. Meters: 0.005 × 0.5/2 = 0.00125. mm: 0.05 × 0.5/2 = 0.0125. A HoleCfg
			// increment changes the interval used.
			if (_unitLab == "in")
			{
				_levelUnit = "feet";
				_mult = 0.0006;
				_interval = 2;
			}
			else
			{
				_levelUnit = "meters";
				_mult = 0.005;
				if (_unitLab == "mm") _mult = 0.05;
				_interval = 0.5;
			}

            // When present, the hole configuration supplies top elevation, azimuth and increment,
            // and the increment replaces the unit default before the parser scales _mult by it.
            if (null != _fileData1.HoleCfg)
            {
                _startingElev = _fileData1.HoleCfg.TopElevation;
                _azimuthAngle = _fileData1.HoleCfg.AzimuthAngle;
                _interval      = _fileData1.HoleCfg.Increment;
            }

			string graphTitle = "B-axis Deflection Graph";
			if (_viewA_axis) graphTitle = "A-axis Deflection Graph";

			// Must run before the axes are set, because it fills the X, level and elevation min
			// and max fields read below.
			double[,] xyValues = ParseDataForDeflection(_fileData1, _fileData2);

			_graph1.SuspendLayout();

			_graph1.YLeftAxis.AxisType = AxisType.Indexed;

			// Bottom-up views put the X axis along the bottom of the plot.
			if (!_topDown) _graph1.XAxisPlacement = XAxisPlacement.Bottom;

			_graph1.Title = new Title(true, graphTitle, new Font("Tahoma", 10, FontStyle.Bold), Color.Blue);

			_graph1.YLeftAxis.Label = "Level\n" + _levelUnit;
			_graph1.YLeftAxis.MaxValue = _maxLevel;
			_graph1.YLeftAxis.MinValue = _minLevel;
            _graph1.YRightAxis.Label = "Elev\n" + _levelUnit;
			_graph1.YRightAxis.MaxValue = _maxElev;
			_graph1.YRightAxis.MinValue = _minElev;
			_graph1.YRightAxis.Visible = _inclElev;

			// Makes the X axis symmetric about zero, rounded up to a whole unit: deflections from
			// -0.4 to 1.3 give an axis from -2 to 2.
			_maxX = Math.Ceiling(Math.Max(Math.Abs(_maxX), Math.Abs(_minX)));
            _graph1.XAxis.MaxValue = _maxX;
			_graph1.XAxis.MinValue = -_maxX;
			_graph1.XAxis.Label = "Deflection (" + _unitLab + ")";
			_graph1.XAxis.MajorTickCount = 5;
			_graph1.XAxis.LabelPrecision = 0;
			// Ranges under 5 units wide get a tick count of twice _maxX plus one and one decimal:
			// _maxX 2 gives 5, _maxX 1 gives 3.
			if (_maxX * 2 < 5)
			{
				_graph1.XAxis.MajorTickCount = (int)(_maxX * 2) + 1;
				_graph1.XAxis.LabelPrecision = 1;
			}

			_graph1.XYValues = xyValues;
			_graph1.Plots[0].Visible = true;
			_graph1.Plots[0].PlotType = PlotType.XvsY;

			this._graph1.Height = this.Height;
			this._graph1.Width = this.Width;
            this._graph1.Location = new Point(0, 0);

			_graph1.ResumeLayout();
		}

        #region Designer-created code (avoid editing)

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }
        #endregion

	}
}
