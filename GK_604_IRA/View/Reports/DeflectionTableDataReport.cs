/*
 * Writes a text report comparing an initial and a current reading file, giving per-level digit
 * changes and deflection for one axis. The base DataReport holds the parser, delimiter, units and
 * header fields. This class fills in the metadata header through CreateReportMetaData and the data
 * rows through ParseData. The header comes in two layouts: comma or semicolon output puts values
 * in separate spreadsheet cells, and any other delimiter gives a space-padded text layout.
 */
using System.Windows.Forms;
using System.IO;
using GK_604_IRA.View.Tables;

namespace GK_604_IRA.View.Reports
{
    internal class DeflectionTableDataReport : DataReport
    {
        public DeflectionTableDataReport(FileData fd1, FileData fd2, bool[] options, char delim) :
            base(fd1, fd2, options, delim)
        {
        }

        /// <summary>
        /// Writes the title, project and file details, and the two column-header lines, then stores
        /// the header lines back into _hdrLine1 and _hdrLine2.
        /// </summary>
        protected override void CreateReportMetaData(string units, StreamWriter sw)
        {
            // The axis letter chosen here is used both in the title and as the column prefix in
            // the second header line, for example "A+" and "A-".
            var viewAxis = _dataParser.ViewA_axis ? "A" : "B";
            string title = string.Format("Report: {0}-Axis Change in Digits and Deflection in {1} {2}",
                viewAxis,
                ReportTools._fullUnits[units],
                _dataParser.TopDown ? "(Top Down)" : "(Bottom Up)"
                );
            string tempLine;
            int hdrLen;

            // This starts as one delimiter; the spreadsheet branch widens it to three so the
            // digits headers line up over their columns.
            string separator = _delim.ToString();
            // The elevation column resets both header lines to its own cell, so the later Format
            // calls build on that cell, and the separator grows by eight dashes.
            if (_dataParser.InclElev)
            {
                _separatorLine += "--------";
                _hdrLine1 = string.Format("Elev." + _delim);
                _hdrLine2 = string.Format("({0})" + _delim, _levelUnit);
            }

            // Comma and semicolon output leaves empty cells, written as doubled delimiters, so
            // labels and values land in separate columns.
            if (_delim == ',' || _delim == ';')
            {
                sw.WriteLine(title);
                sw.WriteLine(_separatorLine);
                sw.WriteLine(string.Format("{0} Project Name:{0}{0}{1}", _delim, _dataParser.FileData1.Project));
                sw.WriteLine(string.Format("{0}    Hole Name:{0}{0}{1}", _delim, _dataParser.FileData1.Hole));
                sw.WriteLine(string.Format("{0}Top Elevation:{0}{0}{1}", _delim, _startingLevel.ToString("#0.0")));
                sw.WriteLine(string.Format("{0}Azimuth Angle:{0}{0}{1}", _delim, _azimuthAngle.ToString("#0.0")));
                sw.WriteLine(_separatorLine);
                separator += _delim.ToString() + _delim.ToString();
                sw.WriteLine(string.Format("{0}{0}{0}--Initial Data--{0}{0}--Current Data--", _delim));
                sw.WriteLine(string.Format("{0}File Name:{0}{0}{1}{0}{0}{2}", _delim,
                    _dataParser.FileData1.Name, _dataParser.FileData2.Name));
                sw.WriteLine(string.Format("{0}Reading Date:{0}{0}{1}{0}{0}{2}", _delim,
                    _dataParser.FileData1.Date, _dataParser.FileData2.Date));
                sw.WriteLine(string.Format("{0}Reading Time:{0}{0}{1}{0}{0}{2}", _delim,
                    _dataParser.FileData1.Time, _dataParser.FileData2.Time));
                sw.WriteLine(string.Format("{0}Probe Name:{0}{0}{1}{0}{0}{2}", _delim,
                    _dataParser.FileData1.Probe, _dataParser.FileData2.Probe));
            }
            else
            {
                sw.WriteLine(title);
                sw.WriteLine(_separatorLine);
                sw.WriteLine(string.Format("{0} Project Name:{0}{1}", _delim, _dataParser.FileData1.Project));
                sw.WriteLine(string.Format("{0}    Hole Name:{0}{1}", _delim, _dataParser.FileData1.Hole));
                sw.WriteLine(string.Format("{0}Top Elevation:{0}{1}", _delim, _startingLevel.ToString("#0.0")));
                sw.WriteLine(string.Format("{0}Azimuth Angle:{0}{1}", _delim, _azimuthAngle.ToString("#0.0")));
                sw.WriteLine(_separatorLine);
                // The initial values are padded to the width of this label so the current values
                // start after it.
                tempLine = "--Initial Data--";
                hdrLen = tempLine.Length;
                sw.WriteLine(string.Format("{0}                {1}{0}--Current Data--", _delim, tempLine));
                sw.WriteLine(string.Format("{0}    File Name:{0}{1}{0}{2}", _delim,
                    PadStr(_dataParser.FileData1.Name, hdrLen) 
                    , _dataParser.FileData2.Name));
                sw.WriteLine(string.Format("{0} Reading Date:{0}{1}{0}{2}", _delim,
                    PadStr(_dataParser.FileData1.Date, hdrLen)
                    , _dataParser.FileData2.Date));
                sw.WriteLine(string.Format("{0} Reading Time:{0}{1}{0}{2}", _delim,
                    PadStr(_dataParser.FileData1.Time, hdrLen) ,
                    _dataParser.FileData2.Time));
                sw.WriteLine(string.Format("{0}   Probe Name:{0}{1}{0}{2}", _delim,
                    PadStr(_dataParser.FileData1.Probe, hdrLen), 
                    _dataParser.FileData2.Probe));
            }
            sw.WriteLine(_separatorLine);
            _hdrLine1 = string.Format("{0}--Initial (digits)--{1}--Current (digits)--{1}Corr.{2}Defl.{2}Level"
                , _hdrLine1, separator,  _delim);
            // With axis A and a comma delimiter, the second header reads "  A+,  A-,Diff.,  A+,
            // A-,Diff.,Diff.,(units),(level unit)". These cells sit under Initial, Current, Corr.,
            // Defl. and Level.
            tempLine = string.Format("Diff.");
            _hdrLine2 =
                string.Format("{0}  {1}+{2}  {1}-{2}{3}{2}  {1}+{2}  {1}-{2}{3}{2}{3}{2}({4}){2}({5})", _hdrLine2,
                viewAxis, _delim, tempLine, units, _levelUnit);
            sw.WriteLine(_hdrLine1);
            sw.WriteLine(_hdrLine2);
            sw.WriteLine(_separatorLine);
        }

        /// <summary>
        /// Pads with spaces from the current length up to and including len, so a short string
        /// comes out one character longer than len. For example, "abc" with len 16 gets 14 spaces
        /// and ends at length 17. A string already at least len long is returned unchanged.
        /// </summary>
        private string PadStr(string source,int len)
        {
            if (source.Length < len)
            {
                for (int i = source.Length; i <= len; i++)
                    source += " ";
            }
            return source;
        }

        /// <summary>
        /// The data rows come from the parser, which is given the multiplier and the top elevation,
        /// so the level values begin at _startingLevel.
        /// </summary>
        protected override string ParseData()
        {
            return _dataParser.ParseDataForDeflection(_mult, _startingLevel);
        }
    }
}
