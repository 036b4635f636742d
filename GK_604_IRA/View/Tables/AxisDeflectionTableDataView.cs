/*
 * Shows a deflection table that compares two reading files for one axis. The constructor takes the
 * first two FileData entries and scales the padding. It then runs the designer layout, after which
 * InitControls builds the live view. InitControls stacks three GroupingPanels (hole, initial file,
 * current file) on a scrolling panel. It then chooses the level unit, multiplier and interval,
 * builds the column headers, and binds a CSV reader over the parser's deflection text to the grid.
 * The designer-built panel1 is hidden, but UpdateHeaderControl still fills its fields. Closing
 * disposes the grouping panels and the data panel.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GK_Lib;
using CSV_reader.Csv;

namespace GK_604_IRA.View.Tables
{
	public class AxisDeflectionTableDataView: TableDataView
	{
		// GroupingPanel objects created from header data are painted onto this panel
		private GroupingPanel _hdrPane;
		// GroupingPanel objects created from file data are painted onto these panels
		private GroupingPanel _file1Pane, _file2Pane;
		private System.Windows.Forms.TextBox txbHole;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox txbProject;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txbDate;
		private System.Windows.Forms.TextBox txbTime;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txbProbe;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox fileName;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox fileName2;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// These are unscaled column widths. The ten-entry set is used when elevation is included,
		/// since that adds one column. InitControls scales the chosen array in place.
		/// </summary>
		private int[] _myWids1 = new int[]{50,50,50,50,50,50,55,50,45};
		private int[] _myWids2 = new int[]{50,50,50,50,50,50,50,55,50,45};
		private string _levelUnit = "";
		private string _unitLab = "";
		private int _xPad = 5;	// space between form's left and right borders
		private int _yPad = 5;	// vertical space between controls
		// Controls updated when file is selected, are defined here for 
		// convenience and more correct intellisense.
		private TextBox _projField = new TextBox();				
		private TextBox _holeField = new TextBox();				
		private TextBox _readsField = new TextBox();			
		private TextBox _probeName1 = new TextBox();
		private TextBox _probeName2 = new TextBox();
		private TextBox _file1 = new TextBox();
		private TextBox _file2 = new TextBox();
		private TextBox _dateTime1 = new TextBox();
		private TextBox _dateTime2 = new TextBox();
		private Panel _dataPanel = null;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// fd must hold at least two entries. Padding is scaled before InitControls uses it for
		/// layout.
		/// </summary>
		public AxisDeflectionTableDataView(FileData[] fd, string units, bool[] options) 
			:base(fd[0], fd[1], options)
		{
			_unitLab = units;
			_xPad = ScaleX(_xPad);
			_yPad = ScaleY(_yPad);

			InitializeComponent();
			InitControls();
		}

		private void InitControls()
		{
			string abbrev = "B";
			if(_dataParser.InclElev)
				_wids = this._myWids2;
			else
				_wids = this._myWids1;
			for(int i=0; i<_wids.Length; i++)
				_wids[i] = ScaleX(_wids[i]);
					
			// The A axis is used only when the parser says so; otherwise the title and column
			// names use B.
			if(_dataParser.ViewA_axis) abbrev = "A";
			Text = abbrev + " Axis Deflection Data";
			panel1.Visible = false;
			
			// Create a scrolling panel that will contain all the header and file data
			_dataPanel = new Panel();
			this.Controls.Add(_dataPanel);
			
			// The first control on the '_dataPanel' is a GroupingPanel for the Header data
			_hdrPane = new GroupingPanel("Hole Data", true);
			_hdrPane.Xpad = this._xPad;
			_hdrPane.Ypad = this._yPad;
			_hdrPane.InterPad = ScaleY(3);
			_hdrPane.InitialPad = ScaleY(20);
			_hdrPane.CtrlHite = ScaleY(12);
			_hdrPane.ValueWidth = -1;
			
			_dataPanel.Location = new Point(0, _yPad);
			_dataPanel.Width = this.Width - _yPad/2;
			_dataPanel.Controls.Add(_hdrPane);
			_hdrPane.Width = _dataPanel.Width - (_xPad+ScaleX(15));
			_hdrPane.Visible = true;

			// Readings shows the smaller count of the two files, so counts of 40 and 38 show 38.
			int minNumReadings = Math.Min(_dataParser.FileData1.Readings, _dataParser.FileData2.Readings);

			_hdrPane.AddPropertyDisplayRow("Project name:", _projField);	
			_hdrPane.AddPropertyDisplayRow("Hole name:", _holeField);
			_hdrPane.AddPropertyDisplayRow("Readings:", _readsField);	

			_projField.Text = _dataParser.FileData1.Project;
			_holeField.Text = _dataParser.FileData1.Hole;
			_readsField.Text = minNumReadings.ToString();

			// The pane height follows its last added row. PrevCtrl must be cleared on a new pane,
			// as it is for each new pane below, so rows start from the top.
			_hdrPane.Height = _hdrPane.PrevCtrl.Bottom + _yPad;
			
			_dataPanel.Height = _hdrPane.Height+_yPad/2;
			_dataPanel.Visible = true;
			_hdrPane.Location = new Point(_xPad, _yPad/2);
			_readsField.Width = ScaleX(30);

			_file1Pane = new GroupingPanel("Initial Data", true);
			_file1Pane.Xpad = this._xPad;
			_file1Pane.Ypad = this._yPad;
			_file1Pane.InitialPad = ScaleY(20);
			_file1Pane.InterPad = ScaleY(3);
			_file1Pane.CtrlHite = ScaleY(12);	
			_file1Pane.ValueWidth = ScaleX(115);	
			_file1Pane.PrevCtrl = null;

			_file1Pane.Width = _dataPanel.Width - (_xPad+ScaleX(15));
			_dataPanel.Controls.Add(_file1Pane);
			_file1Pane.Location = new Point(_xPad, _hdrPane.Bottom+_yPad);
			_file1Pane.Visible = true;

			// Add file data to the GroupingPanel.
			_file1Pane.AddPropertyDisplayRow("File name:", _file1);	
			_file1Pane.AddPropertyDisplayRow("Probe name:", _probeName1);
			
			_file1Pane.ValueWidth = -1;
			_file1Pane.AddPropertyDisplayRow("Date && Time:", _dateTime1);	

			_file1.Text = _dataParser.FileData1.Name;
			_file1.Width = _file1Pane.ValueWidth;
			// The file name and probe boxes are moved to the date row's left edge and raised above
			// other controls so the three values line up.
			_file1.Left = _dateTime1.Left;
			_file1.BringToFront();

			_probeName1.Text = _dataParser.FileData1.Probe;
			_probeName1.Width = _file1Pane.ValueWidth;
			_probeName1.Left = _dateTime1.Left;
			_probeName1.BringToFront();
			_dateTime1.Text = _dataParser.FileData1.Date + " " + _dataParser.FileData1.Time;	
			
			_file1Pane.Height = _file1Pane.PrevCtrl.Bottom + _yPad;
				
			_file2Pane = new GroupingPanel("Current Data", true);
			_file2Pane.Xpad = this._xPad;
			_file2Pane.Ypad = this._yPad;
			_file2Pane.InitialPad = ScaleY(20);
			_file2Pane.InterPad = ScaleY(3);
			_file2Pane.CtrlHite = ScaleY(12);	            
			_file2Pane.ValueWidth = ScaleX(110);	
			_file2Pane.PrevCtrl = null;

			_file2Pane.Width = _dataPanel.Width - (_xPad+ScaleX(15));
			_dataPanel.Controls.Add(_file2Pane);
			_file2Pane.Location = new Point(_xPad, _file1Pane.Bottom+_yPad);
			_file2Pane.Visible = true;

			// Add file data to the GroupingPanel.
			_file2Pane.AddPropertyDisplayRow("File name:", _file2);	
			_file2Pane.AddPropertyDisplayRow("Probe name:", _probeName2);
			
			_file2Pane.ValueWidth = -1;
			_file2Pane.AddPropertyDisplayRow("Date && Time:", _dateTime2);	

			_file2.Width = _file2Pane.ValueWidth;
			_file2.Text = _dataParser.FileData2.Name;
			_file2.Left = _dateTime2.Left;
			_file2.BringToFront();

			_probeName2.Width = _file2Pane.ValueWidth;
			_probeName2.Text = _dataParser.FileData2.Probe;
			_probeName2.Left = _dateTime2.Left;
			_probeName2.BringToFront();
			_dateTime2.Text = _dataParser.FileData2.Date + " " + _dataParser.FileData2.Time;	
			
			_file2Pane.Height = _file2Pane.PrevCtrl.Bottom + _yPad;		
			// set the color and scroll flag
			_dataPanel.AutoScroll = true;
			_dataPanel.BackColor = System.Drawing.Color.AliceBlue;
			
			// This fills the hidden panel1 fields from the current file and sets _units from it.
			UpdateHeaderControl(_dataParser.FileData2);
			
			fileName2.Text = _dataParser.FileData2.Name;

			// The grid sits below the data panel and fills the form down to its bottom padding.
			dataGridEx1.Width = this.Width - 2*_pad;
			dataGridEx1.Location = new Point(_pad, _dataPanel.Bottom+_yPad);			
			dataGridEx1.Height = Height - (dataGridEx1.Top+_yPad);
			dataGridEx1.HiRes = _hiRes;			

			// A units label of "in" selects feet, a multiplier of .0006 and an interval of 2.0.
			// Any other label selects metres and an interval of 0.5, with a multiplier of .005, or
			// .05 for "mm".
			if(_unitLab == "in")
			{
				_levelUnit = "ft";
				_mult = .0006;
				_interval = 2.0;
			}
			else
			{
				_levelUnit = "m";
				_mult = .005;
				if(_unitLab == "mm") _mult = .05;
				_interval = 0.5;
			}
			// When the first file has a hole configuration, its top elevation and azimuth override
			// the defaults, and so does the file's interval.
			if(null != _dataParser.FileData1.HoleCfg)
			{
				_startingLevel = _dataParser.FileData1.HoleCfg.TopElevation;
				_azimuthAngle = _dataParser.FileData1.HoleCfg.AzimuthAngle;
				_interval = _dataParser.FileData1.Interval;
			}
			string head = "";
			// Setup of the data grid for the file.
			if(_dataParser.InclElev)
			{
				head = string.Format("Elev\n({0}),", _levelUnit);
			}
			string coord = " (dig),";
			string curr = "Current\n";
			string ini = "Initial\n";
			string diff = "Diff";
			// For axis A, units "in" and no elevation, this gives "Initial\nA+ (dig),Initial\nA-
			// (dig),Initial\nDiff (dig),Current\nA+ (dig),Current\nA- (dig),Current\nDiff
			// (dig),Corrected\nDiff (dig),Defl\n(in),Level\n(ft)".
			string sumated = "{0}{1}{2}+{3}{1}{2}-{3}{1}{5}{3}{4}{2}+{3}{4}{2}-{3}{4}{5}{3}Corrected\n{5}{3}Defl\n({6}),Level\n({7})";
			head = string.Format(sumated, head, ini, abbrev, coord, curr, diff, _unitLab, _levelUnit);
			// Splitting on commas gives 9 names, or 10 with the elevation prefix. This matches the
			// two width arrays.
			_header = head.Split(',');
			string Data = _dataParser.ParseDataForDeflection(_mult, _startingLevel);			
			StringReader stringReader = new StringReader(Data);
			// SetColumnStyles runs inside the using block, while the reader is still the grid's
			// data source.
			using(CachedCsvReader csvReaderInitial = new CachedCsvReader(stringReader, false, _dataParser.Delimeter))
			{
				dataGridEx1.DataSource = csvReaderInitial;
				this.SetColumnStyles();
			}
			stringReader.Close();

			this.Closing += new CancelEventHandler(AxisDeflectionTableDataView_Closing);
		}
		
		// Dispose of user controls on panels that are not direct children of the form.
		private void AxisDeflectionTableDataView_Closing(object sender, CancelEventArgs e)
		{
			// These panels are disposed on Closing, and the handler then unsubscribes itself.
			_hdrPane.Dispose();
			_file1Pane.Dispose();
			_file2Pane.Dispose();
			_dataPanel.Dispose();
			this.Closing -= new CancelEventHandler(AxisDeflectionTableDataView_Closing);
		}
		
		/// <summary>
		/// Updates header TextBox controls with the given FileData object.
		/// </summary>
		private void UpdateHeaderControl(FileData fd)
		{
			if(null == fd) 
				throw new System.ArgumentException("FileData is null!");
			// Each index is matched against FileData's constants, and unmatched ones are skipped.
			// TIME appends to the date box, so that box is right only if DATE's constant is below
			// TIME's.
			for(int i=0; i<10; ++i)
			{
				switch(i)
				{
					case FileData.INFO:	// Vertical depth step
						_units = fd.Units;
						break;
					case FileData.PROJECT:	// Project set name
						txbProject.Text = fd.Project;
						break;
					case FileData.HOLE:	// Hole ID or name
						txbHole.Text = fd.Hole;
						break;
					case FileData.DATE:	// Date of file reading
						txbDate.Text = fd.Date;
						break;
					case FileData.TIME:	// Time of file reading
						txbDate.Text += "  " + fd.Time;
						break;
					case FileData.PROBE:	// Name of probe used to create file
						txbProbe.Text = fd.Probe;
						break;
					case FileData.FILENAME:	// File saved from the instrument
						fileName.Text = fd.Name;
						break;
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components is disposed only during an explicit dispose and only if it was created.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out panel1 and its fixed-position header controls at 96 DPI, with a unit combo
		/// offering in, cm and mm.
		/// </summary>
		private void InitializeComponent()
		{
			this.txbHole = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.txbProject = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txbDate = new System.Windows.Forms.TextBox();
			this.txbTime = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txbProbe = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.fileName = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.fileName2 = new System.Windows.Forms.TextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// txbHole
			// 
			this.txbHole.AcceptsTab = true;
			this.txbHole.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.txbHole.Location = new System.Drawing.Point(55, 50);
			this.txbHole.Name = "txbHole";
			this.txbHole.ReadOnly = true;
			this.txbHole.Size = new System.Drawing.Size(105, 19);
			this.txbHole.TabIndex = 57;
			// 
			// label6
			// 
			this.label6.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label6.Location = new System.Drawing.Point(7, 31);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(42, 17);
			this.label6.Text = "Project:";
			// 
			// txbProject
			// 
			this.txbProject.AcceptsTab = true;
			this.txbProject.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.txbProject.Location = new System.Drawing.Point(55, 29);
			this.txbProject.Name = "txbProject";
			this.txbProject.ReadOnly = true;
			this.txbProject.Size = new System.Drawing.Size(105, 19);
			this.txbProject.TabIndex = 56;
			this.txbProject.Tag = "";
			this.txbProject.Text = "1234567890ABCDEFGHIJ";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label5.Location = new System.Drawing.Point(7, 52);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(54, 17);
			this.label5.Text = "Hole:";
			// 
			// txbDate
			// 
			this.txbDate.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.txbDate.Location = new System.Drawing.Point(45, 3);
			this.txbDate.Name = "txbDate";
			this.txbDate.ReadOnly = true;
			this.txbDate.Size = new System.Drawing.Size(61, 19);
			this.txbDate.TabIndex = 55;
			// 
			// txbTime
			// 
			this.txbTime.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.txbTime.Location = new System.Drawing.Point(171, 3);
			this.txbTime.Name = "txbTime";
			this.txbTime.ReadOnly = true;
			this.txbTime.Size = new System.Drawing.Size(64, 19);
			this.txbTime.TabIndex = 54;
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label4.Location = new System.Drawing.Point(133, 4);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(39, 18);
			this.label4.Text = "Time:";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label3.Location = new System.Drawing.Point(7, 3);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(32, 18);
			this.label3.Text = "Date:";
			// 
			// txbProbe
			// 
			this.txbProbe.AcceptsTab = true;
			this.txbProbe.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.txbProbe.Location = new System.Drawing.Point(55, 71);
			this.txbProbe.Name = "txbProbe";
			this.txbProbe.ReadOnly = true;
			this.txbProbe.Size = new System.Drawing.Size(105, 19);
			this.txbProbe.TabIndex = 53;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(7, 73);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(54, 17);
			this.label2.Text = "Probe:";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(7, 98);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 18);
			this.label1.Text = "Initial File Name:";
			// 
			// fileName
			// 
			this.fileName.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.fileName.Location = new System.Drawing.Point(108, 96);
			this.fileName.Name = "fileName";
			this.fileName.ReadOnly = true;
			this.fileName.Size = new System.Drawing.Size(127, 19);
			this.fileName.TabIndex = 52;
			// 
			// label7
			// 
			this.label7.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label7.Location = new System.Drawing.Point(192, 32);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(38, 16);
			this.label7.Text = "Units:";
			// 
			// comboBox1
			// 
			this.comboBox1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.comboBox1.Items.Add("in");
			this.comboBox1.Items.Add("cm");
			this.comboBox1.Items.Add("mm");
			this.comboBox1.Location = new System.Drawing.Point(192, 47);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(43, 20);
			this.comboBox1.TabIndex = 65;
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label8.Location = new System.Drawing.Point(7, 119);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(98, 18);
			this.label8.Text = "Current File Name:";
			// 
			// fileName2
			// 
			this.fileName2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.fileName2.Location = new System.Drawing.Point(108, 118);
			this.fileName2.Name = "fileName2";
			this.fileName2.ReadOnly = true;
			this.fileName2.Size = new System.Drawing.Size(127, 19);
			this.fileName2.TabIndex = 74;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.txbDate);
			this.panel1.Controls.Add(this.label8);
			this.panel1.Controls.Add(this.fileName);
			this.panel1.Controls.Add(this.fileName2);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.comboBox1);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.label7);
			this.panel1.Controls.Add(this.txbProbe);
			this.panel1.Controls.Add(this.txbHole);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.label6);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.txbProject);
			this.panel1.Controls.Add(this.txbTime);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Location = new System.Drawing.Point(0, 148);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(240, 143);
			// 
			// AxisDeflectionTableDataView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.panel1);
			this.Name = "ViewAxisDeflectionTableData";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
