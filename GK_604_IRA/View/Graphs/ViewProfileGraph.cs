/*
 * Draws the deflection profile of one data file as a line plot, with a deflection axis symmetric
 * about zero and level on the left vertical axis. The constructor copies the view options into
 * base-class fields, then InitControls picks unit-dependent values and lets the hole configuration
 * override some of them. It then converts the file with ParseDataForProfile and sets up the axes
 * and plot on _graph1.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Mooseworks.GI;

using GK_Lib.Dialogs;
using GK_Lib.Settings;
using GK_604_IRA.View.Tables;

namespace GK_604_IRA.View.Graphs
{
	/// <summary>
	/// Displays the deflection profile graph of a data file.
	/// </summary>
	public class ViewProfileGraph : ViewGraphicalData
	{
		#region members
		private FileData _fileData = null;
		private string _levelUnit = "";
		private string _unitLab = "";
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion
		/// <summary>
		/// options is read at indices 0, 1, 3 and TableDataView.INCL_ELEV, so it must cover all of
		/// them; the options are stored before InitControls runs.
		/// </summary>
		public ViewProfileGraph(FileData fd, string units, bool[] options) : base(fd.Name)
		{
			this._fileData = fd;
			this._viewA_axis = options[0];
			this._topDown = options[1];
			this._inclElev = options[Tables.TableDataView.INCL_ELEV];
			this._correctSkew = options[3];
			this._unitLab = units;

			InitializeComponent();
			InitControls();
		}

		#region initialization
		private void InitControls()
		{
			// Only "in" selects feet and an interval of 2; every other unit gets meters and 0.5,
			// with "mm" changing only _mult.
			if(this._unitLab == "in")
			{
				this._levelUnit = "feet";
				this._mult = 0.0006;
				this._interval = 2;
			}
			else
			{
				this._levelUnit = "meters";
				this._mult = 0.005;
				if(this._unitLab == "mm")
					this._mult = 0.05;
				this._interval = 0.5;
			}
			// A hole configuration replaces the default interval with its increment and supplies
			// top elevation and azimuth, all set before ParseDataForProfile is called.
			if(null != this._fileData.HoleCfg)
			{
				this._startingElev = this._fileData.HoleCfg.TopElevation;
				this._azimuthAngle = this._fileData.HoleCfg.AzimuthAngle;
				this._interval = this._fileData.HoleCfg.Increment;
			}
			string plotTitle = "B-axis Profile Graph";
			if(this._viewA_axis) plotTitle = "A-axis Profile Graph";

			double[,] graphData = this.ParseDataForProfile(this._fileData);

			this._graph1.SuspendLayout();

			this._graph1.YLeftAxis.AxisType = Mooseworks.GI.AxisType.Fixed;
			// Top-down views keep the default axis placement; otherwise the X axis goes to the
			// bottom.
			if(!_topDown)
				this._graph1.XAxisPlacement = Mooseworks.GI.XAxisPlacement.Bottom;

			this._graph1.Title = new Title(true, plotTitle, new Font("Tahoma", 10, FontStyle.Bold), Color.Blue);
			this._graph1.YLeftAxis.Label = "Level\n" + this._levelUnit;
			this._graph1.YLeftAxis.MaxValue = this._maxLevel;
			this._graph1.YLeftAxis.MinValue = this._minLevel;
			this._graph1.YRightAxis.Label = "Elev\n" + this._levelUnit;
			this._graph1.YRightAxis.MaxValue = this._maxElev;
			this._graph1.YRightAxis.MinValue = this._minElev;
			// The elevation axis is shown only when the elevation option is on.
			this._graph1.YRightAxis.Visible = _inclElev;

			// The axis is centered on zero and rounded up to a whole unit: a range of -2.3 to 1.1
			// gives 3, so the axis runs from -3 to 3.
			this._maxX = System.Math.Ceiling(System.Math.Max(System.Math.Abs(this._maxX),
				System.Math.Abs(this._minX)));

			_graph1.XAxis.MaxValue = _maxX;
			_graph1.XAxis.MinValue = -_maxX;
			_graph1.XAxis.Label = "Deflection (" + this._unitLab + ")";
			_graph1.XAxis.MajorTickCount = 5;
			_graph1.XAxis.LabelPrecision = 0;
			// Because _maxX is whole, this applies only for 0, 1 or 2, giving 1, 3 or 5 ticks with
			// one decimal place; larger ranges keep 5 ticks and no decimals.
			if(_maxX * 2 < 5)
			{
				_graph1.XAxis.MajorTickCount = (int)(_maxX * 2)+1;
				_graph1.XAxis.LabelPrecision = 1;
			}

			_graph1.XYValues = graphData;
			this._graph1.Plots[0].Visible = true;
			this._graph1.Plots[0].PlotType = Mooseworks.GI.PlotType.Line;

			this._graph1.Height = this.Height;
			this._graph1.Width = this.Width;
			this._graph1.Location = new Point(0, 0);

			this._graph1.ResumeLayout();
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Designer Generated Controls
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = AutoScaleMode.Dpi;
		}
		#endregion

		#endregion
	}
}
