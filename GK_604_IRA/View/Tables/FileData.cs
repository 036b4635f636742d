/*
 * Loads one instrument data file completely in its constructor. The file has a ten-line header of
 * label:value lines, then rows of readings whose layout depends on the file name: compass,
 * tiltmeter, or the standard level with A and B plus and minus columns. Header values go into a
 * position-indexed array read back by the string properties, and readings go into parallel float
 * lists exposed as arrays. The hole name from the header is matched against the workspace's
 * current projects to attach a HoleConfig. The header's reading count either caps the rows parsed
 * or gives way to the number actually found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using GK_Lib;
using Caltetix_Lib.Workspace.Configuration;

namespace GK_604_IRA.View.Tables
{
    /// <summary>data file parsing for profile and deflection processing</summary>
    public class FileData {
        /// <summary>file position descriptor, index info</summary>
        public const int INFO = 1;
        /// <summary>file position descriptor, index project</summary>
        public const int PROJECT = 2;
        /// <summary>file position descriptor, index hole</summary>
        public const int HOLE = 3;
        /// <summary>file position descriptor, index date</summary>
        public const int DATE = 4;
        /// <summary>file position descriptor, index time</summary>
        public const int TIME = 5;
        /// <summary>file position descriptor, index probe</summary>
        public const int PROBE = 6;
        /// <summary>file position descriptor, index filename</summary>
        public const int FILENAME = 7;
        /// <summary>file position descriptor, index readings</summary>
        public const int READINGS = 8;
        /// <summary>file position descriptor, index header</summary>
        public const int HEADER = 9;

        /// <summary>data element position indication</summary>
        public const int LEVEL = 0;
        /// <summary>data element position indication</summary>
        public const int A_PLUS = 1;
        /// <summary>data element position indication</summary>
        public const int A_MINUS = 2;
        /// <summary>data element position indication</summary>
        public const int B_PLUS = 3;
        /// <summary>data element position indication</summary>
        public const int B_MINUS = 4;

        /// <summary>
        /// Header values indexed by the position constants INFO through HEADER; slot 0 stays
        /// unused, and the INFO slot holds the units text.
        /// </summary>
        string[] _props = new string[10];
        string _fileName = "";
        /// <summary>
        /// Set only from the INFO header line: 2.0 for feet, 0.5 for meters.
        /// </summary>
        float _interval = 0;
        /// <summary>
        /// Starts as the count from the READINGS header line and is lowered to the number of rows
        /// actually parsed when fewer are found.
        /// </summary>
        int _readings = 0;
        bool _isCompassData = false;
        bool _isTiltData = false;
        /// <summary>
        /// Numbers and dates are parsed with en-US rules, so '.' is the decimal separator whatever
        /// the machine's culture.
        /// </summary>
        CultureInfo _englishCulture = new CultureInfo("en-US");
        /// <summary>
        /// The lists stay null until the parser for the file's kind creates them, and which ones
        /// exist depends on that kind; for example, tilt parsing creates no level or compass list.
        /// </summary>
        List<float> _aPlus = null;
        List<float> _aMinus = null;
        List<float> _bPlus = null;
        List<float> _bMinus = null;
        List<float> _compass = null;
        List<float> _level = null;
        List<long> _dateTime = null;
        HoleConfig _holeCfg = null;
       

        /// <summary>construct a FileData object</summary>
        /// <param name="filePath">the file path/name for the data file</param>
        public FileData(string filePath)
        {
            _fileName = filePath;
            // All reading happens here in the constructor, so a missing file or a corrupt header
            // surfaces as an exception from construction.
            InitData();
        }

        /// <summary>destroy a FileData object</summary>
        ~FileData()
        {
            if (_aPlus != null)
                _aPlus.Clear();
            if (_aMinus != null)
                _aMinus.Clear();
            if (_bPlus != null)
                _bPlus.Clear();
            if (_bMinus != null)
                _bMinus.Clear();
            if (_compass != null)
                _compass.Clear();
            if (_level != null)
                _level.Clear();
        }

        void GetHoleConfig()
        {
            // Takes the first hole, across all current projects, whose name equals the Hole header
            // value. With no match _holeCfg stays null, and the profile and deflection tables
            // return null.
            foreach (ProjectConfig p in Program.Instance.WorkspaceMgr.CurrentProjects)
            {
                foreach (HoleConfig h in p.Holes)
                {
                    if (Hole == h.Name)
                    {
                        _holeCfg = h;
                        return;
                    }
                }
            }
        }

        /// <summary>(internal)parse the header data of the file</summary>
        void InitData()
        {
            int hdrIdx = 0;
            int failCnt = 0;
            int MAX_HDR_LINES = 9;

            FileStream fStrm = new FileStream(_fileName, FileMode.Open);
            StreamReader strRdr = new StreamReader(fStrm, System.Text.Encoding.UTF8);

            // The reader and the stream are closed in the finally block, also when parsing throws.
            try
            {
                while (hdrIdx <= MAX_HDR_LINES)
                {
                    if (!ParseFileHdrLine(hdrIdx, strRdr.ReadLine()))
                    {
                        failCnt++;
                        if (failCnt > 2)
                        {
                            if (hdrIdx >= _readings + MAX_HDR_LINES)
                                break;
                            throw new FormatException("File data corrupt");
                        }
                    }
                    else hdrIdx++;
                }

                // The data layout is picked from the file name, ignoring case: _COMPASS is checked
                // first, then _TILTMETER, and anything else gets the five-column standard layout.
                if (_fileName.ToUpper().Contains("_COMPASS"))
                    ParseCompassFileData(strRdr);
                else if (_fileName.ToUpper().Contains("_TILTMETER"))
                    ParseTiltmeterData(strRdr);
                else
                    ParseFileData(strRdr);

                // Runs after the header has supplied the hole name it matches against.
                GetHoleConfig();
            }
            finally
            {
                strRdr.Close();
                if (fStrm != null)
                    fStrm.Dispose();
            }
        }

        /// <summary>(internal)parse the data values of the file</summary>
        /// <param name="strRdr">the stream reader</param>
        void ParseCompassFileData(StreamReader strRdr)
        {
            int rdgCnt = 0;
            string line = "";
            string lvlVal = "";
            string comVal = "";
            string[] str = null;

            _isCompassData = true;
            _isTiltData = false;

            _level = new List<float>(_readings);
            _compass = new List<float>(_readings);
            do
            {
                line = strRdr.ReadLine();
                // Blank and NaN rows are dropped without counting toward the reading total; the end
                // of the file (no line) stops the loop.
                if (String.IsNullOrEmpty(line) || line.Contains("NaN"))
                {                 
                    if (strRdr.EndOfStream)
                        break;

                    continue;
                }

                // Only the first two comma fields are used; a row missing either value is skipped
                // without counting.
                str = line.Split(',');
                lvlVal = str[0].Trim();
                comVal = (str.Length > 1) ? str[1].Trim() : "";

                if (!String.IsNullOrEmpty(lvlVal) && !String.IsNullOrEmpty(comVal))
                {
                    _level.Add(float.Parse(lvlVal, _englishCulture));
                    _compass.Add(float.Parse(comVal, _englishCulture));
                    rdgCnt++;
                }

            } while (!strRdr.EndOfStream && rdgCnt < _readings);

            // Reading stops at end of file or once the header's count is reached, so extra rows
            // are ignored; a shorter file lowers Readings to what was parsed.
            if (rdgCnt < _readings)
                _readings = rdgCnt;
        }

        /// <summary>(internal)parse the data values of the file</summary>
        /// <param name="strRdr">the stream reader</param>
        void ParseFileData(StreamReader strRdr)
        {
            int rdgCnt = 0;
            string line = "";
            string lvlVal = "";
            string apVal = "";
            string amVal = "";
            string bpVal = "";
            string bmVal = "";
            string[] str = null;

            _level = new List<float>(_readings);
            _aPlus = new List<float>(_readings);
            _aMinus = new List<float>(_readings);
            _bPlus = new List<float>(_readings);
            _bMinus = new List<float>(_readings);

            do
            {
                line = strRdr.ReadLine();
                if (String.IsNullOrEmpty(line))
                {
                    if (strRdr.EndOfStream)
                        break;
                    continue;
                }

                str = line.Split(',');
                // A row with fewer than five fields, or with a blank or NaN level, ends the data
                // section and later rows are not read.
                if (str.Length < 5)
                    break;

                lvlVal = str[0].Trim();
                apVal = str[1].Trim();
                amVal = str[2].Trim();
                bpVal = str[3].Trim();
                bmVal = str[4].Trim();

                if (lvlVal == "" || lvlVal == "NaN")   // bad reading
                    break;

                // A row whose four values are all blank is skipped. A single blank value is stored
                // as NaN instead, so all five lists keep the same length and share one index per
                // reading.
                if (apVal == "" && amVal == "" && bpVal == "" && bmVal == "")
                    continue;

                _level.Add(float.Parse(lvlVal, _englishCulture));
                _aPlus.Add(apVal == "" ? float.NaN : float.Parse(apVal, _englishCulture));
                _aMinus.Add(amVal == "" ? float.NaN : float.Parse(amVal, _englishCulture));
                _bPlus.Add(bpVal == "" ? float.NaN : float.Parse(bpVal, _englishCulture));
                _bMinus.Add(bmVal == "" ? float.NaN : float.Parse(bmVal, _englishCulture));

                rdgCnt++;

            } while (!strRdr.EndOfStream && rdgCnt < _readings);

            if (rdgCnt < _readings)
                _readings = rdgCnt;
        }


        /// <summary>(internal)parse a header line of the file</summary>
        /// <param name="idx">which header line</param>
        /// <param name="line">the header line text</param>
        /// <returns>true if the line could be parsed</returns>
        bool ParseFileHdrLine(int idx, string line)
        {
            string str = "";

            // Returning false makes InitData retry the same header index with the next line.
            if (line == null || line.Length == 0)
                return false;

            switch (idx)
            {
                case 0:
                    break;

                case FileData.INFO:
                    // The seventh character selects the units, so this line must be at least seven
                    // characters long; 'E' means feet with a 2.0 interval, anything else meters
                    // with 0.5.
                    if ("E" == line.Substring(6, 1))
                    {
                        _props[FileData.INFO] = "feet";
                        _interval = 2.0F;             // in feet
                    }
                    else 
                    {
                        _props[FileData.INFO] = "meters";
                        _interval = 0.5F;             // in meters
                    }
                    break;

                case FileData.TIME:
                    // Keeps everything after the first colon, so 'Time: 12:30:05' stays '12:30:05'
                    // where the default case would keep only '12'. A line without a colon is kept
                    // whole, since IndexOf gives -1 and the substring starts at 0.
                    _props[FileData.TIME] = line.Substring(line.IndexOf(':') + 1).Trim();
                    break;

                case FileData.READINGS:
                    // Only the text between the first and second colon is parsed; a line with no
                    // colon leaves the reading count at 0.
                    string[] sData = line.Split(':');
                    if (sData == null || sData.Length == 1)
                    {
                        _readings = 0;
                        break;
                    }

                    str = sData[1].Trim();
                    try
                    {
                        _readings = int.Parse(str);
                    }
                    catch (ArgumentNullException)
                    {
                        _readings = 0;
                    }
                    catch (FormatException)
                    {
                        _readings = 0;
                        // A non-numeric value labelled UNITS replaces the units in the INFO slot
                        // with its lowercased text, and the reading count stays 0.
                        if (sData[0].Trim() == "UNITS")
                            _props[FileData.INFO] = sData[1].Trim().ToLower();
                    }
                    break;

                case FileData.HEADER:
                    _props[FileData.HEADER] = line;
                    break;


                default:
                    // PROJECT, HOLE, DATE, PROBE and FILENAME keep the trimmed text between the
                    // first and second colon; a line with no colon throws IndexOutOfRangeException
                    // instead of returning false.
                    _props[idx] = line.Split(':')[1].Trim();
                    break;
            }

            return true;
        }



        void ParseTiltmeterData(StreamReader strRdr)
        {
            string line = "";
            int dataLines = 0;
            
            _isCompassData = false;
            _isTiltData = true;

            _aPlus = new List<float>();
            _aMinus = new List<float>();
            _bPlus = new List<float>();
            _bMinus = new List<float>();
            _dateTime = new List<long>();

            // Unlike the other layouts, every line up to end of file is read whatever the header
            // count; rejected lines are logged at Debug level and skipped.
            do
            {
                line = strRdr.ReadLine();
                if (StoreTiltData(line))
                    dataLines++;
                else
                    Program.Log.Debug("Problem with data line: " + line);

            } while (!strRdr.EndOfStream);

            // Readings becomes the accepted line count when that is smaller or the header gave 0.
            if (dataLines < _readings || _readings == 0)
                _readings = dataLines;
        }

        bool StoreTiltData(string line)
        {
            string[] str = null;
            bool iCount = false;

            if (String.IsNullOrEmpty(line) || line.Contains("NaN"))
                return false;

            str = line.Split(',');

            // Three fields are A+, A- and a timestamp; five fields add B+ and B- before the
            // timestamp. Any other field count is rejected, and a file mixing both forms leaves
            // the B lists shorter than the A lists.
            if (str.Length == 3)
            {
                _aPlus.Add(float.Parse(str[0].Trim(), _englishCulture));
                _aMinus.Add(float.Parse(str[1].Trim(), _englishCulture));
                // Parsed with en-US date rules, allowing extra inner whitespace, and stored as
                // ticks, which DataParser turns back into a DateTime.
                _dateTime.Add(DateTime.Parse(str[2].Trim(), _englishCulture.DateTimeFormat, DateTimeStyles.AllowInnerWhite).Ticks);
                iCount = true;
            }

            else if (str.Length == 5)
            {
                _aPlus.Add(float.Parse(str[0].Trim(), _englishCulture));
                _aMinus.Add(float.Parse(str[1].Trim(), _englishCulture));
                _bPlus.Add(float.Parse(str[2].Trim(), _englishCulture));
                _bMinus.Add(float.Parse(str[3].Trim(), _englishCulture));
                _dateTime.Add(DateTime.Parse(str[4].Trim(), _englishCulture.DateTimeFormat, DateTimeStyles.AllowInnerWhite).Ticks);
                iCount = true;
            }
            return iCount;
        }

        /// <summary>access to the A(+) values</summary>
        public float[] AplusVals
        {
            // Each get builds a new array from the list, so changes a caller makes to it never
            // reach the stored readings.
            get { return _aPlus.ToArray(); }
        }
        /// <summary>access to the A(-) values</summary>
        public float[] AminusVals
        {
            get { return _aMinus.ToArray(); }
        }
        /// <summary>access to the B(+) values</summary>
        public float[] BplusVals
        {
            get { return _bPlus.ToArray(); }
        }
        /// <summary>access to the B(-) values</summary>
        public float[] BminusVals
        {
            get { return _bMinus.ToArray(); }
        }
        public bool IsCompassData
        {
            get { return _isCompassData; }
        }

        public bool IsTiltData
        {
            get { return _isTiltData; }
        }

        /// <summary>access to the compass values</summary>
        public float[] CompassVals
        {
            get { return _compass.ToArray(); }
        }

        /// <summary>access to the file creation date</summary>
        public string Date
        {
            get { return _props[FileData.DATE]; }
        }
        /// <summary>access to the file creation dates</summary>
        public long[] DateTimeVals
        {
            get { return _dateTime.ToArray(); }
        }
        /// <summary>access to the filename</summary>
        public string FileName
        {
            get { return _fileName; }
        }
        /// <summary>access to the data file creation info</summary>
        public string[] Header
        {
            // Splits the raw HEADER line on commas at every call.
            get { return _props[FileData.HEADER].Split(','); }
        }
        /// <summary>access to the hole name</summary>
        public string Hole
        {
            get { return _props[FileData.HOLE]; }
        }

        /// <summary>access to the HoleConfig used during data collection</summary>
        public HoleConfig HoleCfg
        {
            get { return _holeCfg; }
        }

        /// <summary>access to the data collection interval</summary>
        public float Interval
        {
            get { return _interval; }
        }
        /// <summary>access to the level values</summary>
        public float[] Levels
        {
            get { return _level.ToArray(); }
        }
        /// <summary>access to the file name</summary>
        public string Name
        {
            get { return _props[FileData.FILENAME]; }
        }

        public string Probe
        {
            get { return _props[FileData.PROBE]; }
        }

        /// <summary>access to the project name</summary>
        public string Project
        {
            get { return _props[FileData.PROJECT]; }
        }
        /// <summary>access to the number of data readings</summary>
        public int Readings
        {
            get { return _readings; }
        }

        /// <summary>access to the data collection time</summary>
        public string Time
        {
            get { return _props[FileData.TIME]; }
        }

        /// <summary>access to the data collection units</summary>
        public string Units
        {
            get { return _props[FileData.INFO]; }
        }
    }
}
