/*
 * Writes a single-file profile report for the A or B axis: a heading, project and reading details,
 * two column header lines, the profile rows from the DataParser and a closing offset line.
 * SaveData in the base class calls ParseData, then CreateReportMetaData, then WriteSuffix. The
 * axis label chosen in the metadata step is reused by the suffix, so that order matters.
 */
using System;
using System.IO;
using CSV_reader.Csv;
using GK_604_IRA.View.Tables;
using GK_Lib.utils;


namespace GK_604_IRA.View.Reports
{
  public class ProfileTableDataReport : DataReport
  {
    #region private-instance-variables

    private string _axisLabel = "";
    
    #endregion private-instance-variables

    #region constructor

    /// <summary>
    /// The second file is always null for this report.
    /// </summary>
    public ProfileTableDataReport(FileData fd1, bool[] options, char delim)
      : base(fd1, null, options, delim) { }

    #endregion constructor


    #region protected-instance-methods

    protected override void CreateReportMetaData(string units, StreamWriter sw)
    {
        _axisLabel = _dataParser.ViewA_axis ? "A" : "B";

      string digits = "(dig)";
      // units must be a key of _fullUnits, otherwise the dictionary lookup throws.
      string heading = String.Format("Report: {0}-Axis Digits and Profile in {1} ({2})",
        _axisLabel, ReportTools._fullUnits[units], _dataParser.TopDown ? "Top Down" : "Bottom Up");

      if(_dataParser.InclElev)
      {
        _hdrLine1 = String.Format("Elev{0}", _delim);
        _hdrLine2 = String.Format("({0}){1}", _levelUnit, _delim);
      }

      // The elevation prefix, when set, already ends with the delimiter, so the columns line up;
      // with a comma, axis A and elevation included, this gives
      // "Elev,A+,A-,Sum,Diff,Diff/2,Defl,Level".
      _hdrLine1 = String.Format("{0}{1}+{2}{1}-{2}Sum{2}Diff{2}Diff/2{2}Defl{2}Level",
        _hdrLine1, _axisLabel, _delim);
      // Under the same settings and units "mm", the units line reads
      // "(m),(dig),(dig),(dig),(dig),(dig),(mm),m": five digit columns, then deflection in the
      // report units and level in the level unit.
      _hdrLine2 = String.Format("{0}{1}{2}{1}{2}{1}{2}{1}{2}{1}{2}({3}){2}{4}",
        _hdrLine2, digits, _delim, units, _levelUnit);

      sw.WriteLine(heading);
      sw.WriteLine(_separatorLine);

      sw.WriteLine(
        String.Format("{0} Project Name:{0}{0}{1}", _delim, _fileData1.Project));
      sw.WriteLine(
        String.Format("{0}    Hole Name:{0}{0}{1}", _delim, _fileData1.Hole));
      sw.WriteLine(
        String.Format("{0}Top Elevation:{0}{0}{1}", _delim, _startingLevel.ToString("#0.0")));
      sw.WriteLine(
        String.Format("{0}Azimuth Angle:{0}{0}{1}", _delim, _azimuthAngle.ToString("#0.0")));

      sw.WriteLine("");

      sw.WriteLine(
        String.Format("{0}    File Name:{0}{0}{1}", 
        _delim, _fileData1.Name));
      sw.WriteLine(
        String.Format("{0} Reading Date:{0}{0}{1}", _delim, _fileData1.Date));
      sw.WriteLine(
        String.Format("{0} Reading Time:{0}{0}{1}", _delim, _fileData1.Time));
      sw.WriteLine(
        String.Format("{0}   Probe Name:{0}{0}{1}", _delim, _fileData1.Probe));

      sw.WriteLine(_separatorLine);
      sw.WriteLine(_hdrLine1);
      sw.WriteLine(_hdrLine2);
      sw.WriteLine(_separatorLine);
    } // EOM

    protected override string ParseData()
    {
      // The multiplier set by SetUnits and the top elevation read in the constructor go to the
      // parser, which returns the delimited body text that SaveData copies out.
      return _dataParser.ParseDataForProfile(_mult, _startingLevel);
    }

    protected override void WriteSuffix(StreamWriter strmWrtr)
    {
      // MaxOffset is read here, after SaveData has already called ParseData, and _axisLabel was
      // set by CreateReportMetaData.
      string offset = String.Format("Average Channel {0} Offset: {1}",
        _axisLabel, _dataParser.MaxOffset.ToString("#0.0"));

      strmWrtr.WriteLine("");
      strmWrtr.WriteLine(offset);
    }
    
    #endregion protected-instance-methods
  } // end-class
} // end-namespace
