/*
 * Base grid dialog for data tables. The constructor scales padding and column width, sets up the
 * grid, and builds a DataParser for one or two files with a delimiter chosen from the current
 * culture. Derived views fill _header and _wids and then call SetColumnStyles after binding the
 * grid.
 */
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using CSV_reader.Csv;
using GK_Lib.utils;
using GK_Lib;

namespace GK_604_IRA.View.Tables
{
  public class TableDataView : GK_Lib.Dialogs.DialogBase
  {
    public const int INCL_ELEV = 2;
		protected DataGridEx dataGridEx1;

		protected int _pad = 4;
		protected int _columns = 5;
    protected int _columnWid = 50;
    protected int[] _wids = null;
    protected double _azimuthAngle = 0.0;
    protected double _startingLevel = 0.0;
    protected double _mult = 0.0;
    protected double _interval = 0.0;
    protected string[] _header = null;
    protected string _fileName = "";
    protected string _units = "Feet";
    protected DataParser _dataParser = null;

    private System.ComponentModel.IContainer components = null;


    public TableDataView() { }


    public TableDataView(FileData file1, FileData file2, bool[] options)
		{
      _fileName = file1.FileName;
      // Padding and column width are scaled here, before any derived layout uses them.
      _pad = ScaleX(_pad);
      _columnWid = ScaleX(_columnWid);
			
      OSinfo la_OSinfo = new OSinfo();
      // The menu is kept only for the two listed OS types and removed for any other.
      if(la_OSinfo.MyOStype != OSinfo.OStype.PDOStype && la_OSinfo.MyOStype != OSinfo.OStype.WCEType) 
        Menu = null;

			InitializeComponent();

      // Cultures with a decimal point use a comma as the delimiter; any other decimal separator,
      // such as a comma, switches it to a semicolon so numbers and fields stay apart.
      char delim = (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
        ? ',' : ';';

      _dataParser = new DataParser(file1, file2, options, delim);

      Text = "Data File Viewer";
		}


    protected void SetColumnStyles()
    {
      // The header and width arrays are passed as they stand, so derived views should give them
      // the same length.
      dataGridEx1.SetColumnStyles(_header, _wids);
    }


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


    #region Windows Form Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.dataGridEx1 = new GK_Lib.utils.DataGridEx();
      this.SuspendLayout();
      // 
      // dataGridEx1
      // 
      this.dataGridEx1.Location = new System.Drawing.Point(3, 120);
      this.dataGridEx1.Name = "dataGridEx1";
      this.dataGridEx1.Size = new System.Drawing.Size(234, 171);
      this.dataGridEx1.TabIndex = 2;
      // 
      // TableDataView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoScroll = true;
      this.ClientSize = new System.Drawing.Size(240, 294);
      this.Controls.Add(this.dataGridEx1);
      this.Name = "ViewTabData";
      this.Text = "ViewTabData";
      this.ResumeLayout(false);

    }
    #endregion
	} // end-public-class
} // end-namespace
