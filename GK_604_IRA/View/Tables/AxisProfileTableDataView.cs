/*
 * Shows one file's axis profile in a grid dialog. Read-only boxes at the top hold project, hole,
 * probe, date and time and file name, and the grid below holds the rows from ParseDataForProfile.
 * The constructor runs the designer layout, then InitControls. InitControls sizes the grid under
 * the header boxes, fills those boxes, picks the unit multiplier and level unit, builds the column
 * headers and binds the parsed text through a CSV reader. The base class supplies the parser, grid
 * and shared fields.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using CSV_reader.Csv;
using GK_Lib.utils;
using GK_Lib;


namespace GK_604_IRA.View.Tables
{
	public class AxisProfileTableDataView : TableDataView
	{
		private System.Windows.Forms.TextBox txbHole;
		private System.Windows.Forms.Label label6;
    private System.Windows.Forms.TextBox txbProject;
		private System.Windows.Forms.Label label5;
    private System.Windows.Forms.TextBox txbDate;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox txbProbe;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox fileName;

    private System.ComponentModel.IContainer components = null;


    /// <summary>
    /// Level unit shown in the elevation and level headers: ft for "in" readings, m otherwise.
    /// </summary>
    private string _levelUnit = "";
    
    /// <summary>
    /// Unit string given by the caller; it chooses the multiplier and labels the deflection column.
    /// </summary>
    private string _unitLab = "";


    public AxisProfileTableDataView(
        FileData file,
        string units,
        bool[] options)
      : base(file, null, options)
		{
      _unitLab = units;
      
      // This call is required by the Windows Form Designer.
			InitializeComponent();
      InitControls();
		}


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if(disposing)
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }


    #region Windows Form Designer generated code
    /// <summary>
    /// This method is required for Windows Forms designer support.
    /// Do not change the method contents inside the source code editor.
    /// </summary>
		private void InitializeComponent()
		{
      this.txbHole = new System.Windows.Forms.TextBox();
      this.label6 = new System.Windows.Forms.Label();
      this.txbProject = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.txbDate = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.txbProbe = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.fileName = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // txbHole
      // 
      this.txbHole.AcceptsTab = true;
      this.txbHole.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
      this.txbHole.Location = new System.Drawing.Point(90, 23);
      this.txbHole.Name = "txbHole";
      this.txbHole.ReadOnly = true;
      this.txbHole.Size = new System.Drawing.Size(131, 19);
      this.txbHole.TabIndex = 57;
      // 
      // label6
      // 
      this.label6.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
      this.label6.Location = new System.Drawing.Point(12, 4);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(76, 17);
      this.label6.Text = "Project Name:";
      // 
      // txbProject
      // 
      this.txbProject.AcceptsTab = true;
      this.txbProject.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
      this.txbProject.Location = new System.Drawing.Point(90, 2);
      this.txbProject.Name = "txbProject";
      this.txbProject.ReadOnly = true;
      this.txbProject.Size = new System.Drawing.Size(131, 19);
      this.txbProject.TabIndex = 56;
      this.txbProject.Tag = "";
      this.txbProject.Text = "1234567890ABCDEFGHIJ";
      // 
      // label5
      // 
      this.label5.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
      this.label5.Location = new System.Drawing.Point(12, 25);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(72, 17);
      this.label5.Text = "Hole Name:";
      // 
      // txbDate
      // 
      this.txbDate.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
      this.txbDate.Location = new System.Drawing.Point(90, 65);
      this.txbDate.Name = "txbDate";
      this.txbDate.ReadOnly = true;
      this.txbDate.Size = new System.Drawing.Size(131, 19);
      this.txbDate.TabIndex = 55;
      // 
      // label3
      // 
      this.label3.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
      this.label3.Location = new System.Drawing.Point(12, 66);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(72, 18);
      this.label3.Text = "Date && Time:";
      // 
      // txbProbe
      // 
      this.txbProbe.AcceptsTab = true;
      this.txbProbe.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
      this.txbProbe.Location = new System.Drawing.Point(90, 44);
      this.txbProbe.Name = "txbProbe";
      this.txbProbe.ReadOnly = true;
      this.txbProbe.Size = new System.Drawing.Size(131, 19);
      this.txbProbe.TabIndex = 53;
      // 
      // label2
      // 
      this.label2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
      this.label2.Location = new System.Drawing.Point(12, 46);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(72, 17);
      this.label2.Text = "Probe Name:";
      // 
      // label1
      // 
      this.label1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
      this.label1.Location = new System.Drawing.Point(12, 87);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(59, 18);
      this.label1.Text = "File Name:";
      // 
      // fileName
      // 
      this.fileName.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
      this.fileName.Location = new System.Drawing.Point(90, 86);
      this.fileName.Name = "fileName";
      this.fileName.ReadOnly = true;
      this.fileName.Size = new System.Drawing.Size(131, 19);
      this.fileName.TabIndex = 52;
      // 
      // AxisProfileTableDataView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(240, 294);
      this.Controls.Add(this.txbHole);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.txbProject);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.txbDate);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.txbProbe);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.fileName);
      this.Name = "ViewAxisProfileTableData";
      this.ResumeLayout(false);

		}
    #endregion



    private void InitControls()
    {
      // Seven profile columns, plus one when elevation is included, matching the number of labels
      // the header split produces below.
      _columns = 7;
      string axisLab = _dataParser.ViewA_axis ? "A" : "B";

      if(_dataParser.InclElev)
        _columns++;

      _wids = new int[_columns];

      for(int i = 0; i < _columns; i++)
        _wids[i] = _columnWid;

      Text = String.Format("{0} Axis Profile Data", axisLab);

      // The grid fills the space under the file name box with a pad margin on each side; for
      // example, with Height 300, fileName.Bottom 105 and pad 4, it starts at y 109 and is 187
      // high.
      dataGridEx1.Height = Height - (fileName.Bottom + 2 * _pad);
      dataGridEx1.Width = Width - (2 * _pad);
      dataGridEx1.Location = new System.Drawing.Point(
        _pad, fileName.Bottom + _pad);

      dataGridEx1.HiRes = _hiRes;
      UpdateHeaderControl(_dataParser.FileData1);

      // Same unit rules as the report's SetUnits: "in" gives ft and 0.0006, "mm" gives m and 0.05,
      // anything else m and 0.005.
      if(_unitLab == "in")
      {
        _levelUnit = "ft";
        _mult = 0.0006;
        _interval = 2.0;
      }
      else
      {
        _levelUnit = "m";
        _mult = 0.005;

        if(_unitLab == "mm")
          _mult = 0.05;

        _interval = 0.5;
      }

      // Hole configuration values replace these defaults, including the interval, which here comes
      // from its Increment.
      if(null != _dataParser.FileData1.HoleCfg)
      {
        _startingLevel = _dataParser.FileData1.HoleCfg.TopElevation;
        _azimuthAngle = _dataParser.FileData1.HoleCfg.AzimuthAngle;
        _interval = _dataParser.FileData1.HoleCfg.Increment;
      }

      string cols = "";

      if(_dataParser.InclElev)
      {
        string clab = String.Format("Elev\n({0})", _levelUnit);
        cols = String.Format("{0},", clab);
      }

      string diglab = "\n(dig),";
      // The commas here only split the labels and do not depend on the data delimiter; each
      // newline puts a label over two header lines. With axis A, units mm and no elevation, the
      // seven labels are A+, A-, Sum, Diff and Diff/2 each over (dig), Defl over (mm) and Level
      // over (m).
      _header = 
      (
        String.Format("{0}{1}+{2}{1}-{2}Sum{2}Diff{2}Diff/2{2}Defl\n({3}),Level\n({4})",
        cols, axisLab, diglab, _unitLab, _levelUnit)
      ).Split(',');

      string result = _dataParser.ParseDataForProfile(_mult, _startingLevel);
      StringReader stringReader = new StringReader(result);

      // The parsed text has no header row and uses the parser's delimiter; column styles are
      // applied only after the grid is bound.
      using(CachedCsvReader csv = new CachedCsvReader(
        stringReader, false, _dataParser.Delimeter))
      {
        dataGridEx1.DataSource = csv;
        SetColumnStyles();
      } // end-using

      stringReader.Close();

    } // end-InitControls()


    private void UpdateHeaderControl(FileData fd)
    {
      // A null file is rejected before any box is touched.
      if(null == fd)
        throw new ArgumentException("FileData is null!");

      // Each loop index that equals one of the FileData field constants copies that field. The
      // date box shows date then time only if DATE's index is lower than TIME's, because TIME
      // appends while DATE replaces.
      for(int i = 0; i < 9; i++)
      {
        switch(i)
        {
          case FileData.INFO:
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
            txbDate.Text += "  " + fd.Time;
            break;

          case FileData.PROBE:
            txbProbe.Text = fd.Probe;
            break;

          case FileData.FILENAME:
            fileName.Text = fd.Name;
            break;
        } // end-switch
      } // end-for
    } // EOM
  } // end-of-Class
} // end-of-namespace
