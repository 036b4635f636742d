/*
 * Base for text reports written to a file. SaveData stores the file name, sets unit-dependent
 * values, and asks the derived class for the data body through ParseData. It then writes, in this
 * order, the derived metadata, the body line by line, and the derived suffix. The constructor
 * builds the DataParser that the derived hooks read. It takes the starting level, azimuth and
 * interval from the first file's hole configuration when one exists.
 */
using System.IO;
using System.Text;
using CSV_reader.Csv;
using GK_604_IRA.View.Tables;
using GK_Lib.utils;


namespace GK_604_IRA.View.Reports
{
  public class DataReport : ReportTools
  {
    #region protected-instance-variables

    /// <summary>
    /// Starting level, azimuth and interval are set in the constructor from the hole configuration
    /// and stay 0.0 when there is none; _mult is set only by SetUnits.
    /// </summary>
    protected double _azimuthAngle = 0.0;
    protected double _interval = 0.0;
    protected double _mult = 0.0;
    protected double _startingLevel = 0.0;
    protected char _delim = ',';
    protected string _destFile = "";
    protected string _hdrLine1 = "";
    protected string _hdrLine2 = "";
    protected string _levelUnit = "m";
    protected string _separatorLine =
    "----------------------------------------------------------------";
    protected FileData _fileData1 = null;
    protected FileData _fileData2 = null;
    protected DataParser _dataParser = null;

    #endregion protected-instance-variables


    #region constructor

    public DataReport(FileData fd1, FileData fd2, bool[] options, char delim)
    {
      _fileData1 = fd1;
      _fileData2 = fd2;
      _delim = delim;

      // The parser receives the same delimiter that the report keeps in _delim for its own lines.
      _dataParser = new DataParser(_fileData1, _fileData2, options, delim);

      if(null != _dataParser.FileData1.HoleCfg)
      {
        _startingLevel = _dataParser.FileData1.HoleCfg.TopElevation;
        _azimuthAngle = _dataParser.FileData1.HoleCfg.AzimuthAngle;
        // The interval comes from the file rather than the hole configuration, and SaveData later
        // replaces it through SetUnits.
        _interval = _dataParser.FileData1.Interval;
      }
    }

    #endregion constructor


    #region protected-instance-methods

    protected virtual void CreateReportMetaData(string units, StreamWriter sw) { }

		protected virtual string ParseData() { return ""; }


    #endregion protected-instance-methods

    
    #region public-instance-methods


    /// <summary>
    /// Writes the report to the given file; the derived classes
    /// supply its content through the above protected virtual methods.
    /// </summary>
    public void SaveData(string units, string fileName)
    {
			_destFile = fileName;
      SetUnits(units);
      // ParseData runs after SetUnits so that derived parsing sees the unit multiplier; the whole
      // body is built in memory before the file is opened.
      StringReader stringReader = new StringReader(ParseData());
      // FileMode.Create overwrites an existing file of the same name.
      FileStream fs = new FileStream(fileName, FileMode.Create);
      StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);

      // The writer, and with it the file, is closed in the finally block, also when writing throws.
      try
      {
        CreateReportMetaData(units, sw);
        // Copying line by line through the reader rewrites each line ending as the writer's
        // newline.
        string line = stringReader.ReadLine();
        while(null != line)
        {
          sw.WriteLine(line);
          line = stringReader.ReadLine();
        } // end-while

        WriteSuffix(sw);

        sw.Flush();
      }
      finally
      {
        sw.Close();
      }
      stringReader.Close();
    } // EOM
    

    /// <summary>
    /// Used for storing optimization variables that depends on
    /// which units are being used.
    /// </summary>
    protected void SetUnits(string units)
    {
      // Any value other than "in" takes the metric branch, including null and unknown strings; for
      // example "cm" gives level unit m, multiplier 0.005 and interval 0.5, while "mm" differs
      // only in a multiplier of 0.05.
      if(units == "in")
      {
        _levelUnit = "ft";
        _mult = 0.0006;
        _interval = 2.0;
      }
      else
      {
        _levelUnit = "m";
        _mult = 0.005;

        if(units == "mm")
          _mult = 0.05;

        _interval = 0.5;
      }
    } // EOM

		protected virtual void WriteSuffix(StreamWriter strmWrtr) { }
    

    #endregion public-instance-methods
  } // end-class
} // end-namespace
