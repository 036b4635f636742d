/*
 * Writes the heading block of a single-file raw data report and supplies its body text. The
 * DataReport base supplies the delimiter, separator line, file data, parser, level unit and
 * starting level. CreateReportMetaData writes the title and the project and reading details. It
 * then builds two column header lines whose layout depends on whether the parser reports compass,
 * tilt or other data. ParseData returns the body from the parser's raw parse, starting at the
 * starting level.
 */
using System.IO;
using GK_Lib;
using GK_604_IRA.View.Tables;

namespace GK_604_IRA.View.Reports
{
	public class RawDataReport: DataReport
	{
		/// <summary>
		/// Passes null as the second file, so only _fileData1 is read in this class.
		/// </summary>
		public RawDataReport(FileData fd1, bool[] options, char delim) : base(fd1, null, options, delim)
		{

		}
		
		protected override void CreateReportMetaData(string units, StreamWriter sw)
		{
			string displayedUnits = "";
			string title = "Hole Survey Raw Data Report";

			sw.WriteLine(title);
			sw.WriteLine(_separatorLine);
			sw.WriteLine(string.Format("{0} Project Name:{0}{1}", _delim, _fileData1.Project));
			sw.WriteLine(string.Format("{0}    Hole Name:{0}{1}", _delim, _fileData1.Hole));			
			// The top elevation line appears only when the parser includes elevation, formatted to
			// one decimal place.
			if(_dataParser.InclElev)
				sw.WriteLine(string.Format("{0}Top Elevation:{0}{1}", _delim, _startingLevel.ToString("#0.0")));			
			sw.WriteLine("");			
			sw.WriteLine(string.Format("{0}    File Name:{0}{1}", _delim, _fileData1.Name));
			sw.WriteLine(string.Format("{0} Reading Date:{0}{1}", _delim, _fileData1.Date));
			sw.WriteLine(string.Format("{0} Reading Time:{0}{1}", _delim, _fileData1.Time));
			sw.WriteLine(string.Format("{0}   Probe Name:{0}{1}", _delim, _fileData1.Probe));

			sw.WriteLine(_separatorLine);
			
			if(_dataParser.IsCompassData)
			{
				_hdrLine1 = string.Format("Level{0}Compass", _delim);
				_hdrLine2 = string.Format(" ({0})  {1} (deg.) ", _levelUnit, _delim);
			}
			else if(_dataParser.IsTiltData)
			{
				displayedUnits = ReportTools.UnitsToAbbrev(_dataParser.FileData1.Units);
				// The B+ and B- columns appear only when the file has a non-empty B+ array; a null
				// or empty array gives an A-axis-only header.
				if(_fileData1.BplusVals != null && _fileData1.BplusVals.Length>0)
				{
					_hdrLine1 = string.Format("A+{0}A-{0}B+{0}B-{0}Date/Time", _delim);
					_hdrLine2 = string.Format("({0}){1}({0}){1}({0}){1}({0}){1}", displayedUnits, _delim);
				}
				else
				{
					_hdrLine1 = string.Format("A+{0}A-{0}Date/Time", _delim);
					_hdrLine2 = string.Format("({0}){1}({0}){1}", displayedUnits, _delim);
				}
			}
			else
			{
				_hdrLine1 = string.Format("Level{0}A+{0}A-{0}B+{0}B-", _delim);
				_hdrLine2 = string.Format(" ({0})  {1}(dig){1}(dig){1}(dig){1}(dig)", _levelUnit, _delim);
			}
			// The elevation column is added to compass and digit headers, but never to tilt
			// headers.
			if(_dataParser.InclElev && !_dataParser.IsTiltData)
			{
				_hdrLine1 = string.Format("{0}{1}Elev.", _hdrLine1, _delim);
				_hdrLine2 = string.Format("{0}{1}({2})", _hdrLine2, _delim, _levelUnit);
			}
			
			sw.WriteLine(_hdrLine1);
			sw.WriteLine(_hdrLine2);			

			sw.WriteLine(_separatorLine);
		}
		
		protected override string ParseData()
		{
			return _dataParser.ParseRawFileData(_startingLevel);
		}
	}
}
