/*
 * Shows one survey file as a read-only table. The constructor builds the fixed header controls and
 * then runs InitControls, which works out the column count and widths from the data kind and fills
 * the header boxes through UpdateHeaderControl. It then builds the column header text, turns it
 * into a DataTable of string columns, and splits the parser's raw text into rows for the grid. The
 * inherited fields _columns, _wids, _header and _units are shared across these steps, so the order
 * of the steps inside InitControls matters.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Data;
using GK_Lib;
using GK_604_IRA.Settings;
using GK_604_IRA.View.Reports;

namespace GK_604_IRA.View.Tables
{
    /// <summary>
    /// Read-only view of one survey file: header fields on top, and the raw readings below in a
    /// grid whose columns depend on the data kind (tilt, compass or digital).
    /// </summary>
    public class RawDataFileView : TableDataView
    {
        private System.Windows.Forms.TextBox txbUnits;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txbReadings;
        private System.Windows.Forms.Label label7;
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
        /// <summary>
        /// Holds "ft" or "m", and is used in both the Level and the Elev column headers.
        /// </summary>
        private string _levelUnit = "";
        /// <summary>
        /// Filled once by InitControls and then handed to the grid together with the header and
        /// widths.
        /// </summary>
        private DataTable _dataTab = null;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The base gets no second file, so only the one file's readings are shown.
        /// </summary>
        public RawDataFileView(FileData file, bool[] options) : base(file, null, options)
        {
            // This must run first, because InitControls reads txbReadings.Bottom and writes text
            // into the header boxes.
            InitializeComponent();
            InitControls();
        }

        #region Private Methods
        /// <summary>
        /// Each header entry becomes one column, named by its text, in the same order as the
        /// header.
        /// </summary>
        private DataTable CreateNewDataTable(String[] header)
        {
            DataTable dt = new DataTable("NewOrder");
            try
            {
                DataColumn dc;
                foreach (String s in header)
                {
                    // Every column is typed as text, so cells keep the parser's strings exactly as
                    // they were split.
                    dc = new DataColumn(s, System.Type.GetType("System.String"));
                    dt.Columns.Add(dc);
                }
                return dt;
            }
            catch (Exception e)
            {
                // A failure, such as two header entries with the same name, shows the message and
                // returns the table with only the columns added before it.
                MessageBox.Show(e.Message);
                return dt;
            }
        }
        
        private void InitControls()
        {
            String rawData = "";
            int count = 0;
            int totalWidth = 0;
            int colWidth = 0;
           
            // Tilt data has three columns, A+, A- and Date/Time, and two more when B+ readings
            // exist. Compass data is forced to two columns, Level and Heading.
            if (_dataParser.IsTiltData)
            {
                _columns = 3;
                if (_dataParser.FileData1.BplusVals != null && _dataParser.FileData1.BplusVals.Length > 0)
                {
                    _columns += 2;
                }
            }
            if (_dataParser.IsCompassData)
                _columns = 2;
            // The Elev column is added only for non-tilt data, matching the header built further
            // down.
            if (_dataParser.InclElev && !_dataParser.IsTiltData)
                _columns++;
            // The width is the grid width less 25 passed through ScaleX. The non-tilt branch and
            // the three-column tilt case use this value.
            totalWidth = dataGridEx1.Width - ScaleX(25);
            // Example: a grid 265 wide with 25 scaled off leaves 240, so colWidth is 34.
            colWidth = totalWidth/7;
            _wids = new int[_columns];
            if(_dataParser.IsTiltData)
            {
                if (_columns == 3)
                {
                    // Three tilt columns: A+ and A- each get 2/9 of the width, and Date/Time gets
                    // four sevenths.
                    _wids[0] = totalWidth * 2 / 9;
                    // With totalWidth 240 and colWidth 34, the widths are 53, 53 and 136.
                    _wids[1] = _wids[0];
                    _wids[2] = colWidth * 4;
                }
                else
                {
                    // Five tilt columns are sized from the full grid width. The four reading
                    // columns each get a seventh plus 10, and Date/Time gets the rest. Example: a
                    // width of 210 gives 40, 40, 40, 40 and 78.
                    totalWidth = this.dataGridEx1.Width;
                    colWidth = totalWidth / 7;
                    for (; count < 4; count++)
                        _wids[count] = colWidth + 10;
                    _wids[count] = 3*colWidth - 12;
                }
            }
            else
            { 
                // Non-tilt columns share the width evenly, and integer division drops the
                // remainder. For example, 240 over 3 columns gives 80 each.
                _columnWid = totalWidth / _columns;
                for (; count < _columns; count++)
                    _wids[count] = _columnWid;
            }

            // The grid is placed under the Readings box, which is the lowest header control.
            this.dataGridEx1.Height = this.Height - (this.txbReadings.Bottom + 2*_pad);
            this.dataGridEx1.Width = this.Width - (2*_pad);
            this.dataGridEx1.Location = new System.Drawing.Point(_pad, this.txbReadings.Bottom + _pad);
            this.dataGridEx1.HiRes = _hiRes;
            
            // Only the part after the last backslash is shown. UpdateHeaderControl then overwrites
            // it with fd.Name.
            this.fileName.Text = _fileName.Substring(_fileName.LastIndexOf('\\') + 1);
            // This must run before the unit check below, because it sets _units from the file.
            UpdateHeaderControl(_dataParser.FileData1);

            // Without a hole configuration, _startingLevel keeps its earlier value, and that value
            // is still passed to ParseRawFileData.
            if (!(null == _dataParser.FileData1.HoleCfg))
            {
                _startingLevel = _dataParser.FileData1.HoleCfg.TopElevation;
            }

            // Any unit other than "feet" is labelled in metres.
            if (_units == "feet") _levelUnit = "ft";
            else _levelUnit = "m";

            // UpdateHeaderControl has already set _header from fd.Header, but the split of this
            // string replaces it, so the grid columns always come from this text.
            String headerStr = "Level\n(" + _levelUnit + "), ";
            if (_dataParser.IsCompassData)
            {
                headerStr += "Compass\nHeading (deg)";
            }
            else if (_dataParser.IsTiltData)
            {
                // A single abbreviation of the file's units labels every tilt reading column.
                String unitAbbrev = ReportTools.UnitsToAbbrev(_dataParser.FileData1.Units);
                // Tilt headers replace the Level column entirely, so there is no Level text in
                // tilt tables.
                if (_columns == 3)
                    headerStr = string.Format("A+\n({0}), A-\n({1}), Date/Time", unitAbbrev, unitAbbrev);
                else
                {
                    String sf = "A+\n({0}), A-\n({1}), B+\n({0}), B-\n({1}), Date/Time";
                    headerStr = string.Format(sf, unitAbbrev, unitAbbrev, unitAbbrev, unitAbbrev);
                }
            }
            else
            {
                headerStr += "A+\n(dig), A-\n(dig), B+\n(dig), B-\n(dig)";
            }
            if (_dataParser.InclElev && !_dataParser.IsTiltData)
                headerStr += ", Elev\n(" + _levelUnit + ")";

            // The grid columns are taken from a split on ',', so no header text may contain a
            // comma.
            this._header = headerStr.Split(',');
            _dataTab = CreateNewDataTable(_header);
                        
            // The parser returns every reading as one text block. Each line is one row, and its
            // fields are separated by the parser's Delimeter, not by the comma used for the
            // header.
            rawData = _dataParser.ParseRawFileData(_startingLevel);
            StringReader reader = new StringReader(rawData);
            char delim = _dataParser.Delimeter;
            rawData = reader.ReadLine();
            // Reading stops at the first empty line, so rows after a blank line are never shown.
            while (!String.IsNullOrEmpty(rawData))
            {
                DataRow row = _dataTab.NewRow();
                String[] rowVals = rawData.Split(delim);
                // Rows whose field count differs from the header are dropped without any message.
                if(rowVals.Length == _header.Length)
                {
                    for (count = 0; count < rowVals.Length; count++)
                    {
                        // Values are placed by position, so the parser's field order must follow
                        // the header order.
                        row[count] = rowVals[count];
                    }
                    _dataTab.Rows.Add(row);
                }
                rawData = reader.ReadLine();
            }
            // The grid receives the header names, the width array sized by _columns, and the
            // filled table together.
            dataGridEx1.SetColumnStyles(_header, _wids, _dataTab);
            reader.Close();
        }
        #endregion

        /// <summary>
        /// updates the header controls with the data of the given file
        /// </summary>
        /// <param name="fd"></param>
        private void UpdateHeaderControl(FileData fd)
        {
            // Fails fast when there is no file data, because every field below reads from fd.
            if (null == fd) throw new ArgumentException("FileData is null!");

            // Index 0 has no case, and the loop stops at 8, so the case 9 branch never runs.
            for (int i = 0; i < 9; i++)
            {
                // The loop index is matched against the FileData field constants, so each matching
                // field is set once, in order of constant value.
                switch (i)
                {
                    case FileData.INFO:
                        txbUnits.Text = fd.Units;
                        // _units is kept so that InitControls can choose between the "ft" and "m"
                        // labels after this call.
                        _units = fd.Units;
                        break;
                    case FileData.PROJECT:
                        txbProject.Text = fd.Project;
                        break;
                    case FileData.HOLE:
                        txbHole.Text = fd.Hole;
                        break;
                    case FileData.DATE:
                        txbDate.Text = fd.Date;
                        break;
                    case FileData.TIME:
                        txbTime.Text = fd.Time;
                        break;
                    case FileData.PROBE:
                        txbProbe.Text = fd.Probe;
                        break;
                    case FileData.FILENAME:
                        fileName.Text = fd.Name;
                        break;
                    case FileData.READINGS:
                        // The reading count is shown as text.
                        txbReadings.Text = fd.Readings.ToString();
                        break;
                    case FileData.HEADER:
                        // This value is replaced in InitControls by the split header text.
                        this._header = fd.Header;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The designer container is disposed only on an explicit dispose, and the base cleanup
        /// always runs afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Header controls are placed at fixed coordinates for 96 DPI and are rescaled under Dpi
        /// auto-scaling. txbReadings, at y 113 with a height of 19, has its bottom at 132, and
        /// InitControls places the grid from that edge.
        /// </summary>
        private void InitializeComponent()
        {
            this.txbUnits = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txbReadings = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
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
            this.SuspendLayout();
            // 
            // txbUnits
            // 
            this.txbUnits.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txbUnits.Location = new System.Drawing.Point(171, 113);
            this.txbUnits.Name = "txbUnits";
            this.txbUnits.ReadOnly = true;
            this.txbUnits.Size = new System.Drawing.Size(47, 19);
            this.txbUnits.TabIndex = 43;
            this.txbUnits.Text = "Meters";
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label8.Location = new System.Drawing.Point(138, 114);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(34, 18);
            this.label8.Text = "Units:";
            // 
            // txbReadings
            // 
            this.txbReadings.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txbReadings.Location = new System.Drawing.Point(87, 113);
            this.txbReadings.Name = "txbReadings";
            this.txbReadings.ReadOnly = true;
            this.txbReadings.Size = new System.Drawing.Size(30, 19);
            this.txbReadings.TabIndex = 42;
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label7.Location = new System.Drawing.Point(18, 114);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 18);
            this.label7.Text = "Readings:";
            // 
            // txbHole
            // 
            this.txbHole.AcceptsTab = true;
            this.txbHole.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txbHole.Location = new System.Drawing.Point(87, 50);
            this.txbHole.Name = "txbHole";
            this.txbHole.ReadOnly = true;
            this.txbHole.Size = new System.Drawing.Size(131, 19);
            this.txbHole.TabIndex = 41;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label6.Location = new System.Drawing.Point(17, 31);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(54, 17);
            this.label6.Text = "Project:";
            // 
            // txbProject
            // 
            this.txbProject.AcceptsTab = true;
            this.txbProject.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txbProject.Location = new System.Drawing.Point(87, 29);
            this.txbProject.Name = "txbProject";
            this.txbProject.ReadOnly = true;
            this.txbProject.Size = new System.Drawing.Size(131, 19);
            this.txbProject.TabIndex = 40;
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label5.Location = new System.Drawing.Point(18, 52);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(54, 17);
            this.label5.Text = "Hole:";
            // 
            // txbDate
            // 
            this.txbDate.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txbDate.Location = new System.Drawing.Point(56, 3);
            this.txbDate.Name = "txbDate";
            this.txbDate.ReadOnly = true;
            this.txbDate.Size = new System.Drawing.Size(61, 19);
            this.txbDate.TabIndex = 39;
            // 
            // txbTime
            // 
            this.txbTime.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txbTime.Location = new System.Drawing.Point(171, 3);
            this.txbTime.Name = "txbTime";
            this.txbTime.ReadOnly = true;
            this.txbTime.Size = new System.Drawing.Size(58, 19);
            this.txbTime.TabIndex = 38;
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
            this.label3.Location = new System.Drawing.Point(18, 4);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(32, 18);
            this.label3.Text = "Date:";
            // 
            // txbProbe
            // 
            this.txbProbe.AcceptsTab = true;
            this.txbProbe.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.txbProbe.Location = new System.Drawing.Point(87, 71);
            this.txbProbe.Name = "txbProbe";
            this.txbProbe.ReadOnly = true;
            this.txbProbe.Size = new System.Drawing.Size(131, 19);
            this.txbProbe.TabIndex = 37;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(18, 73);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 17);
            this.label2.Text = "Probe:";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(17, 93);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 18);
            this.label1.Text = "File Name:";
            // 
            // fileName
            // 
            this.fileName.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.fileName.Location = new System.Drawing.Point(87, 92);
            this.fileName.Name = "fileName";
            this.fileName.ReadOnly = true;
            this.fileName.Size = new System.Drawing.Size(131, 19);
            this.fileName.TabIndex = 36;
            // 
            // RawDataFileView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.txbUnits);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.txbReadings);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txbHole);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txbProject);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txbDate);
            this.Controls.Add(this.txbTime);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txbProbe);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.fileName);
            this.Name = "RawDataFileView";
            this.ResumeLayout(false);
        }
    }
}
