/*
 * Turns the readings of one or two FileData objects into delimiter-separated text rows for profile
 * tables, deflection tables and raw CSV export. Display options fixed at construction pick the
 * axis, walk direction, elevation column and skew correction. The profile builds a running sum of
 * scaled A or B differences from one file. The deflection builds a running sum of the change
 * between two files. Both are rotated by the hole azimuth when skew correction is on.
 * ParseDataForProfile also sets MaxOffset as a side effect, so that value means something only
 * after it has run.
 */
using System;
using System.Text;

namespace GK_604_IRA.View.Tables
{
    /// <summary>manage the processing of a CSV or IRA data file for display</summary>
    public class DataParser {
        bool _correctSkew = false;
        bool _inclElev = false;
        bool _topDown = false;
        bool _viewA_axis = true;
        bool   _compassData = false;
        bool   _tiltData = false;
        /// <summary>
        /// Comma unless the four-argument constructor supplies another character; FileData's own
        /// parsing always splits on commas regardless.
        /// </summary>
        char   _delim = ',';
        FileData _fileData1 = null;
        FileData _fileData2 = null;
        /// <summary>
        /// Set as a side effect of ParseDataForProfile and reads 0 until that has run.
        /// </summary>
        double _maxOffset = 0;

        /// <summary>construct a DataParserobject</summary>
        /// <param name="fd1">associated FileData object for points A and B</param>
        /// <param name="fd2">associated 2nd FileData object for points A and B</param>
        /// <param name="opts">specific data display options</param>
        public DataParser(FileData fd1, FileData fd2, bool[] opts)
        {
            _fileData1 = fd1;
            _fileData2 = fd2;

            // opts is read by position: 0 selects the A axis (otherwise B), 1 top-down order, the
            // TableDataView.INCL_ELEV slot the elevation column, and 3 skew correction, so index 3
            // must exist.
            _viewA_axis = opts[0];
            _topDown = opts[1];
            _inclElev = opts[TableDataView.INCL_ELEV];
            _correctSkew = opts[3];

            // The data kind comes only from the first file; ParseRawFileData uses it to pick the
            // row layout.
            _compassData = fd1.IsCompassData;
            _tiltData = fd1.IsTiltData;
        }

        /// <summary>construct a DataParserobject</summary>
        /// <param name="fd1">associated FileData object for points A and B</param>
        /// <param name="fd2">associated 2nd FileData object for points A and B</param>
        /// <param name="opts">specific data display options</param>
        /// <param name="delim">file value delimeter char</param>
        public DataParser(FileData fd1, FileData fd2, bool[] opts, char delim) : this(fd1, fd2, opts)
        {
            _delim = delim;
        }

        /// <summary>access to the data collection option value</summary>
        public bool InclElev
        {
            get { return _inclElev; }
        }
        /// <summary>access to the data collection option value</summary>
        public bool CorrectSkew
        {
            get { return _correctSkew; }
        }
        /// <summary>access to the value separator character</summary>
        public char Delimeter
        {
            get { return _delim; }
        }
        /// <summary>access to the FileData1 object</summary>
        public FileData FileData1
        {
            get { return _fileData1; }
        }
        /// <summary>access to the FileData2 object</summary>
        public FileData FileData2
        {
            get { return _fileData2; }
        }

        public bool IsCompassData
        {
            get { return _compassData; }
        }

        public bool IsTiltData
        {
            get { return _tiltData; }
        }

        /// <summary>access to the largest probe offset for profiling</summary>
        public double MaxOffset
        {
            get { return _maxOffset; }
            set { _maxOffset = value; }
        }


        /// <summary>access to the data collection option value</summary>
        public bool TopDown
        {
            get { return _topDown; }
        }
        /// <summary>access to the data collection option value</summary>
        public bool ViewA_axis
        {
            get { return _viewA_axis; }
        }

        /// <summary>convert file reading values to a file for display in profile tables</summary>
        /// <param name="mult">the multiplier (full scale value)</param>
        /// <param name="startingLevel">the starting level of the data file</param>
        /// <returns>the profile data as a string</returns>
        public string ParseDataForProfile(double mult, double startingLevel)
        {
            int readings = _fileData1.Readings;
            int startRow = 0;
            int incr = 0;
            int trm = 0;
            double sum = 0.0;
            double ap = 0.0;
            double sinTheta = 0.0;
            double bp = 0.0;
            double bSum = 0.0;
            double minRead = double.MaxValue;
            double maxRead = double.MinValue;
            double avgSum = 0.0;
            double aSum = 0.0;
            double val = 0.0;
            double res = 0.0;
            double adj = 1.0;
            double theta = 0.0;
 
            // Without a matching hole configuration there is no increment or azimuth to work with,
            // so no table is produced and null is returned.
            if (_fileData1.HoleCfg == null)
                return null;

            // Skew correction rotates each step of the running sum by the hole azimuth: degrees
            // become radians, and adj and sinTheta are its cosine and sine. Without correction adj
            // stays 1 and sinTheta 0, so each axis uses only its own difference. Example: azimuth
            // 90 gives adj near 0 and sinTheta 1, so the A view sums the negated B terms.
            if (_correctSkew)
            {
                theta = (_fileData1.HoleCfg.AzimuthAngle / 180.0) * Math.PI;
                sinTheta = Math.Sin(theta);
                adj = Math.Cos(theta);
            }

            // Top-down walks indices from last to first, bottom-up from first to last. Only the
            // order in which the running sum accumulates changes, because each row is still stored
            // at its own index in vals.
            if (_topDown)
            {
                startRow = readings - 1;
                incr = -1;
                trm = -1;
            }
            else
            {
                startRow = 0;
                incr = +1;
                trm = readings;
            }

            // Folds the hole's depth increment into the scale factor once and halves it; example:
            // mult 2 with Increment -2 gives 2 * 2 / 2 = 2.
            mult = mult * Math.Abs(_fileData1.HoleCfg.Increment) / 2.0;

            string[] vals = new string[readings];
            for (int i = startRow; i != trm; i += incr)
            {
                StringBuilder sb = new StringBuilder();
                if (_inclElev)
                {
                    sb.Append((startingLevel - Math.Abs(_fileData1.Levels[i])).ToString("#0.0")).Append(_delim);
                }

                // ap and bp are the plus-minus-minus differences that drive the sum; aSum and bSum
                // are the checksums that feed the min, max and average. Example: A+ 100 and A- -90
                // give ap 190 and aSum 10.
                ap = _fileData1.AplusVals[i] - _fileData1.AminusVals[i];
                bp = _fileData1.BplusVals[i] - _fileData1.BminusVals[i];
                aSum = _fileData1.AplusVals[i] + _fileData1.AminusVals[i];

                bSum = _fileData1.BplusVals[i] + _fileData1.BminusVals[i];

                val = ap * mult;
                res = bp * mult;

                // Row layout for the chosen axis: optional elevation, plus, minus, checksum,
                // difference, half the difference rounded up, running sum, level. Example: ap 190
                // prints 95 in the half column, and ap -5 prints -2 because Ceiling(-2.5) is -2.
                if (_viewA_axis)
                {
                    sb.Append(_fileData1.AplusVals[i].ToString("#0")).Append(_delim);
                    sb.Append(_fileData1.AminusVals[i].ToString("#0")).Append(_delim);

                    minRead = Math.Min(minRead, aSum);
                    maxRead = Math.Max(maxRead, aSum);
                    avgSum += aSum;

                    sb.Append(aSum.ToString("#0")).Append(_delim);
                    sb.Append(ap.ToString("#0")).Append(_delim);
                    sb.Append((Math.Ceiling(ap/2)).ToString("#0")).Append(_delim);
                    sum += (val * adj) - (res * sinTheta);
                }
                else
                {
                    sb.Append(_fileData1.BplusVals[i].ToString("#0")).Append(_delim);
                    sb.Append(_fileData1.BminusVals[i].ToString("#0")).Append(_delim);

                    minRead = Math.Min(minRead, bSum);
                    maxRead = Math.Max(maxRead, bSum);
                    avgSum += bSum;

                    sb.Append(bSum.ToString("#0")).Append(_delim);
                    sb.Append(bp.ToString("#0")).Append(_delim);
                    sb.Append((Math.Ceiling(bp/2)).ToString("#0")).Append(_delim);
                    sum += (val * sinTheta) + (res * adj);
                }
                // The printed sum is cumulative over every row visited so far, so its values
                // depend on the walk direction chosen above.
                sb.Append(sum.ToString("#.#0")).Append(_delim);
                sb.Append(_fileData1.Levels[i].ToString("#0.0")).Append("\n");
                vals[i] = sb.ToString();
            }

            // remove the min and max reading values and take the average
            avgSum -= maxRead;
            avgSum -= minRead;
            avgSum /= readings - 2;
            _maxOffset = avgSum / 2.0;

            // Reversing the index-ordered rows puts the last reading first in the output, whatever
            // the walk direction.
            Array.Reverse(vals);
            StringBuilder bldr = new StringBuilder();
            foreach (string s in vals)
                bldr.Append(s);

            return bldr.ToString();
        }

        /// <summary>convert file reading values to a file for display in deflection tables</summary>
        /// <param name="mult">the multiplier (full scale value)</param>
        /// <param name="startingLevel">the starting level of the data file</param>
        /// <returns>the deflection data string</returns>
        public string ParseDataForDeflection(double mult, double startingLevel)
        {
            int readings = _fileData1.Readings;
            int startRow = 0;
            int incr = 0;
            int trm = 0;
            int ap_1 = 0;
            int bp_1 = 0;

            int ap_2 = 0;
            int bp_2 = 0;
            int res1 = 0;
            int res2 = 0;
            double sum = 0.0;
            double val = 0.0;
            double res = 0.0;
            double sinTheta = 0.0;
            double adj = 1.0;
            double theta = 0.0;

            if (_fileData1.HoleCfg == null)
                return null;

            if (_correctSkew)
            {
                theta = (_fileData1.HoleCfg.AzimuthAngle / 180.0) * Math.PI;
                sinTheta = Math.Sin(theta);
                adj = Math.Cos(theta);
            }

            // Only indices present in both files are compared, so the shorter file sets the row
            // count.
            readings = Math.Min(readings, _fileData2.Readings);

            if (_topDown)
            {
                startRow = readings - 1;
                incr = -1;
                trm = -1;
            }
            else
            {
                startRow = 0;
                incr = +1;
                trm = readings;
            }

            mult = mult * Math.Abs(_fileData1.HoleCfg.Increment) / 2.0;

            string[] vals = new string[readings];
            for (int i = startRow; i != trm; i += incr)
            {
                StringBuilder sb = new StringBuilder();
                if (_inclElev)
                {
                    sb.Append((startingLevel - Math.Abs(_fileData1.Levels[i])).ToString("#0.0")).Append(_delim);
                }

                // Each file's differences are cast to int, which drops any fraction toward zero,
                // and then file 1's value is subtracted from file 2's. Example: ap_1 190 and ap_2
                // 197 give res1 7, which is scaled by mult into the running sum.
                ap_1 = (int)(_fileData1.AplusVals[i] - _fileData1.AminusVals[i]);
                bp_1 = (int)(_fileData1.BplusVals[i] - _fileData1.BminusVals[i]);
                ap_2 = (int)(_fileData2.AplusVals[i] - _fileData2.AminusVals[i]);
                bp_2 = (int)(_fileData2.BplusVals[i] - _fileData2.BminusVals[i]);

                res1 = ap_2 - ap_1;
                res2 = bp_2 - bp_1;

                val = res1 * mult;
                res = res2 * mult;
                
                // Row layout: optional elevation; file 1 plus, minus and difference; file 2 plus,
                // minus and difference; the change; running sum; level. The other axis's change
                // reaches the sum only through the skew terms.
                if (_viewA_axis)
                {
                    sb.Append(_fileData1.AplusVals[i].ToString("#0")).Append(_delim);
                    sb.Append(_fileData1.AminusVals[i].ToString("#0")).Append(_delim);
                    sb.Append(ap_1.ToString("#0")).Append(_delim);

                    sb.Append(_fileData2.AplusVals[i].ToString("#0")).Append(_delim);
                    sb.Append(_fileData2.AminusVals[i].ToString("#0")).Append(_delim);
                    sb.Append(ap_2.ToString("#0")).Append(_delim);

                    sb.Append(res1.ToString("#0")).Append(_delim);

                    sum += val * adj - res * sinTheta;
                }
                else
                {
                    sb.Append(_fileData1.BplusVals[i].ToString("#0")).Append(_delim);
                    sb.Append(_fileData1.BminusVals[i].ToString("#0")).Append(_delim);
                    sb.Append(bp_1.ToString("#0")).Append(_delim);

                    sb.Append(_fileData2.BplusVals[i].ToString("#0")).Append(_delim);
                    sb.Append(_fileData2.BminusVals[i].ToString("#0")).Append(_delim);
                    sb.Append(bp_2.ToString("#0")).Append(_delim);

                    sb.Append(res2.ToString("#0")).Append(_delim);

                    sum += val * sinTheta + res * adj;
                }
                sb.Append(sum.ToString("#.#0")).Append(_delim);
                sb.Append(_fileData1.Levels[i].ToString("#0.0")).Append("\n");
                vals[i] = sb.ToString();
            }

            // As in the profile, rows come out with the last index first.
            Array.Reverse(vals);
            StringBuilder bldr = new StringBuilder();
            foreach (string s in vals)
                bldr.Append(s);

            return bldr.ToString();
        }

        /// <summary>convert file reading values to a file for saving as csv</summary>
        /// <param name="startingLevel">the starting level of the data file</param>
        /// <returns>the data string</returns>
        public string ParseRawFileData(double startingLevel)
        {
            // Rows are written from the last reading down to the first, matching the order of the
            // two display tables, and each row's layout follows the data kind taken from the first
            // file.
            int start = _fileData1.Readings;
            int incr = -1;
            string br = "\n";
            StringBuilder bldr = new StringBuilder();

            // With elevation on, each row ends in the delimiter and the elevation plus newline are
            // appended below. Tilt rows get no elevation, so they always end in a newline.
            if (_inclElev)
                br = _delim.ToString();

            for (int i = start - 1; i != -1; i += incr)
            {
                if (_compassData)
                {
                    bldr.Append(_fileData1.Levels[i].ToString("#0.0")).Append(_delim);
                    bldr.Append(_fileData1.CompassVals[i].ToString("#0.0")).Append(br);
                }
                else if (_tiltData)
                {
                    // Tilt rows carry no level. The B columns are written only where the B lists
                    // reach this index, since three-field tilt lines add nothing to them.
                    bldr.Append(_fileData1.AplusVals[i]).Append(_delim);
                    bldr.Append(_fileData1.AminusVals[i]).Append(_delim);
                    if (_fileData1.BplusVals != null && _fileData1.BplusVals.Length > i)
                        bldr.Append(_fileData1.BplusVals[i]).Append(_delim);
                    if (_fileData1.BminusVals != null && _fileData1.BminusVals.Length > i)
                        bldr.Append(_fileData1.BminusVals[i]).Append(_delim);
                    // Timestamps are stored as ticks; they print as the current culture's short
                    // date plus a 24-hour time.
                    DateTime dt = new DateTime(_fileData1.DateTimeVals[i]);
                    bldr.Append(dt.ToShortDateString()).Append(" ").Append(dt.ToString("HH:mm:ss")).Append("\n");
                }
                else
                {
                    bldr.Append(_fileData1.Levels[i].ToString("#0.0")).Append(_delim);
                    bldr.Append(_fileData1.AplusVals[i].ToString()).Append(_delim);
                    bldr.Append(_fileData1.AminusVals[i]).Append(_delim);
                    bldr.Append(_fileData1.BplusVals[i].ToString()).Append(_delim);
                    bldr.Append(_fileData1.BminusVals[i]).Append(br);
                }

                // Elevation is the starting level minus the absolute depth; example: starting
                // level 100 and level -12.5 give 87.5.
                if(_inclElev && !_tiltData)
                    bldr.Append((startingLevel - Math.Abs(_fileData1.Levels[i])).ToString("#0.0")).Append("\n");
            }

            return bldr.ToString();
        }

    }
}
