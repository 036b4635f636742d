using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using Caltetix_Lib.Workspace.AppPrefs;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Conversions;
using Caltetix_Lib.Workspace.Manager;
using GK_Lib.Connections;
using GK_Lib.Dialogs;
using GK_604D_LiveRdgs2.Properties;
using GK_604D_LiveRdgs2.View;

namespace GK_604D_LiveRdgs2.Model
{
    /// <summary>Hands on the picture that shows whether the live readings are stable.</summary>
    public delegate void UpdateAxesStabilityEvent(object sender, Image img);

    /// <summary>
    /// The survey behind the live-readings window: reads A, B and the compass heading from the remote
    /// module on a worker thread, records them at the current level into dataset 1 (A+, B+) or 2
    /// (A-, B-), keeps every recording in the hole's temp file and saves the survey as a .gkn file
    /// in the format that the IRA's FileData reads.
    /// </summary>
    public class LiveReadingsProcessor
    {
        public enum AutoRecordStates { OFF, ON, PLAY, PAUSE }

        private const int PollMs = 200;
        /// <summary>How far (digits) A and B may move over the stability filter's readings and still be stable.</summary>
        private const double StableBand = 2;
        /// <summary>Tiltmeter units: one digit is one millivolt, and 5 V is the sine of the tilt.</summary>
        private const double VoltsPerDigit = 0.001, FullScaleVolts = 5;
        private const string Compass = "_Compass", Tiltmeter = "_Tiltmeter";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private readonly string _configFile;
        private readonly string _version;
        private readonly string _projectName;
        private string _port;
        private readonly Preferences _prefs;
        private readonly int _filter;
        private readonly RemoteModuleConnection _rm;
        private readonly ProbeLibConfig _lib;
        /// <summary>Held while the module is in use, so the polling pauses during a compass calibration.</summary>
        private readonly object _sync = new object();
        private readonly Queue<double[]> _window = new Queue<double[]>();
        private List<Row> _rows = new List<Row>();
        private Row _hist;
        private SynchronizationContext _ui;
        private Thread _poller;
        private volatile bool _stop;
        private bool _stable;
        private int _dataSet = 1;
        private double _level, _a, _b, _heading;

        /// <param name="myProbePath">The probe's folder, or the probe library folder + "???" when no probe was chosen.</param>
        /// <param name="myHolePath">The hole's folder.</param>
        /// <param name="configFile">Config.xml, for the port and the preferences.</param>
        /// <param name="assyVer">The IRA's version, written into the file headers.</param>
        public LiveReadingsProcessor(string myProbePath, string myHolePath, string configFile, string assyVer)
        {
            _configFile = configFile;
            _version = assyVer;
            _prefs = WorkspaceManager.GetPreferences("", configFile);
            _filter = int.Parse(_prefs.GetPreference("StableFilter", "7"));
            AutoRecState = _prefs.GetPreference("AutoRecord", "Disable") == "Enable" ? AutoRecordStates.ON : AutoRecordStates.OFF;
            Hole = HoleConfig.createFromConfiguration(myHolePath) ?? new HoleConfig("");
            if (!myProbePath.Contains("???")) Probe = ProbeConfig.createFromConfiguration(myProbePath);
            _lib = ProbeLibConfig.createFromConfiguration(Parent(myProbePath));
            ProbeLibPath = _lib == null ? "" : _lib.FullPath;
            ProjectConfig project = ProjectConfig.createFromConfiguration(Parent(Hole.FullPath));
            _projectName = project == null ? "" : project.Name;
            _port = _prefs.LastComPort == "" ? "COM5:" : _prefs.LastComPort;
            _rm = new RemoteModuleConnection(myProbePath, Hole, _port, true);
            _level = Hole.InitialDepth;
            _hist = new Row(_level);
        }

        /// <summary>The "&lt;property&gt;Changed" events through which the window's bindings follow the values.</summary>
        public event EventHandler GageA_ReadChanged, GageB_ReadChanged, CompassHeadingChanged, LevelChanged;
        public event EventHandler Hist_A1Changed, Hist_A2Changed, Hist_B1Changed, Hist_B2Changed, Hist_A1_Plus_A2Changed, Hist_B1_Plus_B2Changed;
        public event UpdateAxesStabilityEvent AxesStabilityUpdateEvent;

        /// <summary>The probe; null when the path names none (until ConnectProbe takes the hole's).</summary>
        public ProbeConfig Probe { get; private set; }
        public HoleConfig Hole { get; private set; }
        /// <summary>The probe library folder (ending with a separator); "" when there is none.</summary>
        public string ProbeLibPath { get; private set; }
        /// <summary>The temp file in use; null before CreateTempFile or LoadTempData.</summary>
        public string TempFile { get; private set; }
        public bool HasCompass { get; private set; }
        public AutoRecordStates AutoRecState { get; set; }
        /// <summary>Recordings also take the compass heading (always for a spiral probe).</summary>
        public bool ReadCompass { get; set; }
        public bool ViewCompassData { get; set; }
        public bool StabilityCheck { get { return _prefs.GetPreference("StableIndicator", "None") != "None"; } }
        public bool DataRecorded { get { return _rows.Count > 0; } }
        public string DataPath { get { return Hole.FullPath + "data" + Path.DirectorySeparatorChar; } }
        public string TiltUnits { get { return Probe.TiltUnits; } }

        public string GageA_Read { get { return Show(_a); } }
        public string GageB_Read { get { return Show(_b); } }
        public string CompassHeading { get { return _heading.ToString("0.0", Inv); } }
        public string Level { get { return _level.ToString("0.0##", Inv); } }
        public string Hist_A1 { get { return Show(_hist.V[1]); } }
        public string Hist_A2 { get { return Show(_hist.V[2]); } }
        public string Hist_B1 { get { return Show(_hist.V[3]); } }
        public string Hist_B2 { get { return Show(_hist.V[4]); } }
        public string Hist_A1_Plus_A2 { get { return Show(_hist.V[1] + _hist.V[2]); } }
        public string Hist_B1_Plus_B2 { get { return Show(_hist.V[3] + _hist.V[4]); } }

        /// <summary>
        /// Connects to the module on the saved port, or on the one given in ReConnectDialog, which is
        /// then saved, and starts the live readings. True when it failed (the caller closes).
        /// "connecting.txt" lies in the probe library folder from here until the connection fails or
        /// Started is called: the IRA, brought to the front by a dialog closing meanwhile, waits.
        /// </summary>
        public bool ConnectProbe()
        {
            if (Probe == null) Probe = _lib.GetProbe(Hole.ProbeID);
            if (Probe == null)
            {
                MessageBox.Show("No probe is assigned to hole " + Hole.Name + ".", "Problem connecting to probe");
                return true;
            }
            File.WriteAllText(ProbeLibPath + "connecting.txt", "");
            bool connected = false;
            try
            {
                _rm.StartProbeConnection();
                // Keep asking for a port, as the IRA does, until the module answers or the user gives up.
                while (_rm.RM_Status != ProbeStatus.CONNECTED || !_rm.ReadGages())
                {
                    ReConnectDialog dlg = new ReConnectDialog(_port);
                    if (dlg.ShowDialog() != DialogResult.Yes)
                    {
                        _rm.Close();
                        return true;
                    }
                    _port = dlg.ComPort;
                    _rm.StartProbeConnection(_port);
                }
                // The IRA rereads the port from this file when it is back in front.
                _prefs.LastComPort = _port;
                WorkspaceManager.SavePreferences("", _configFile, _prefs);
                connected = true;
            }
            finally
            {
                if (!connected) Started();
            }
            _a = _rm.GageA;
            _b = _rm.GageB;
            _heading = _rm.CompassHeading;
            HasCompass = !double.IsNaN(_heading);
            _ui = SynchronizationContext.Current;
            _poller = new Thread(Poll);
            _poller.IsBackground = true;
            _poller.Start();
            return false;
        }

        /// <summary>The window is up: the IRA rereads what this session changed once it is back in front.</summary>
        public void Started()
        {
            File.Delete(ProbeLibPath + "connecting.txt");
        }

        public void DisconnectProbe()
        {
            _stop = true;
            if (_poller != null) _poller.Join();
            _rm.Close();
        }

        /// <summary>Starts the temp file of this probe with the data recorded so far.</summary>
        public void CreateTempFile()
        {
            TempFile = DataPath + "TempData_" + Probe.Name + ".gkn";
            Write(TempFile, null);
        }

        public void DeleteTempFile()
        {
            if (TempFile != null) File.Delete(TempFile);
        }

        public void ViewTempData(string tempFile, string probeName)
        {
            ShowFile(tempFile, "Temporary data of probe " + probeName);
        }

        /// <summary>Continues the survey with a leftover temp file, which becomes this probe's temp file.</summary>
        public void LoadTempData(string tempFile)
        {
            _rows = Read(tempFile);
            File.Delete(tempFile);
            CreateTempFile();
            ShowRow(Find(_level));
        }

        public void ViewSurveyData(string file)
        {
            ShowFile(file, Path.GetFileName(file));
        }

        /// <summary>Replaces the recorded data with a survey file's.</summary>
        public void LoadSurveyData(string file)
        {
            _rows = Read(file);
            SaveTemp();
            ShowRow(Find(_level));
        }

        /// <summary>The probe name in a survey file's header.</summary>
        public string GetProbe(string file)
        {
            return File.ReadLines(file).Where(l => l != "").ElementAt(6).Split(':')[1].Trim();
        }

        /// <summary>
        /// Records the live reading into the current dataset: at the current level, which then moves
        /// one interval up, or for a tiltmeter as a timed reading (dataset 1 starts a new one).
        /// </summary>
        public void RecordData()
        {
            bool tilt = Probe.IsTiltmeter;
            Row row = !tilt ? Find(_level) : (_dataSet == 1 || _rows.Count == 0) ? null : _rows[_rows.Count - 1];
            if (row == null)
            {
                row = new Row(_level);
                _rows.Add(row);
            }
            row.V[_dataSet] = _a;
            row.V[_dataSet + 2] = _b;
            if (ReadCompass || Probe.IsSpiral) row.V[5] = _heading;
            row.Time = DateTime.Now;
            SaveTemp();
            if (!tilt) Move(-Hole.Increment);
            ShowRow(row);
        }

        /// <summary>
        /// The name that a survey given fileName is written under: it gets ".gkn" and, for spiral and
        /// tiltmeter probes, the "_Compass" / "_Tiltmeter" mark by which FileData tells the formats apart.
        /// </summary>
        public string SurveyFileName(string fileName)
        {
            if (!fileName.EndsWith(".gkn", StringComparison.OrdinalIgnoreCase)) fileName += ".gkn";
            if (fileName.IndexOf(Mark, StringComparison.OrdinalIgnoreCase) < 0)
            {
                // "Tiltmeter.gkn" becomes "<hole>_Tiltmeter.gkn", "x.gkn" becomes "x_Tiltmeter.gkn".
                fileName = fileName.StartsWith(Mark.Substring(1), StringComparison.OrdinalIgnoreCase) ?
                    Hole.Name + "_" + fileName : fileName.Insert(fileName.Length - 4, Mark);
            }
            return fileName;
        }

        /// <summary>Writes the survey to path + SurveyFileName(fileName).</summary>
        public void SaveData(string path, string fileName, bool flag)
        {
            Write(path + SurveyFileName(fileName), Mark);
        }

        private string Mark { get { return Probe.IsSpiral ? Compass : Probe.IsTiltmeter ? Tiltmeter : ""; } }

        public void ChangeDataSet(int dataSet)
        {
            _dataSet = dataSet;
        }

        public void UpWell()
        {
            Move(-Hole.Increment);
            ShowRow(Find(_level));
        }

        public void DownWell()
        {
            Move(Hole.Increment);
            ShowRow(Find(_level));
        }

        /// <summary>Keeps the units in the probe's settings; "prblib.sav" tells the IRA to reload its library.</summary>
        public void ChangeTiltUnits(string units)
        {
            Probe.TiltUnits = units;
            Probe.save();
            File.WriteAllText(ProbeLibPath + "prblib.sav", "");
            Raise(GageA_ReadChanged, GageB_ReadChanged);
            ShowRow(_hist);
        }

        public void CalibrateCompass()
        {
            lock (_sync)
            {
                using (CompassCalibration dlg = new CompassCalibration(_rm))
                {
                    dlg.ShowDialog();
                }
            }
        }

        /// <summary>The worker: reads the module, tracks stability and auto-records; the window hears of it on its own thread.</summary>
        private void Poll()
        {
            while (!_stop)
            {
                Thread.Sleep(PollMs);
                bool read;
                lock (_sync)
                {
                    read = _rm.ReadGages();
                }
                if (!read) continue;
                _a = _rm.GageA;
                _b = _rm.GageB;
                _heading = _rm.CompassHeading;
                _window.Enqueue(new double[] { _a, _b });
                if (_window.Count > _filter) _window.Dequeue();
                bool stable = _window.Count == _filter
                    && _window.Max(v => v[0]) - _window.Min(v => v[0]) <= StableBand
                    && _window.Max(v => v[1]) - _window.Min(v => v[1]) <= StableBand;
                // After an automatic recording the readings must settle again before the next one.
                bool record = stable && AutoRecState == AutoRecordStates.PLAY;
                if (record) _window.Clear();
                OnUi(() =>
                {
                    Raise(GageA_ReadChanged, GageB_ReadChanged, CompassHeadingChanged);
                    SetStable(stable);
                    if (record) RecordData();
                });
            }
        }

        private void SetStable(bool stable)
        {
            if (stable == _stable) return;
            _stable = stable;
            if (!StabilityCheck) return;
            if (AxesStabilityUpdateEvent != null) AxesStabilityUpdateEvent(this, stable ? Resources.IMG_Stable : Resources.IMG_NotStable);
            if (_prefs.GetPreference("StableIndicator", "None") == "Visual/Audible")
            {
                string sound = stable ? _prefs.GetPreference("StableSound", "Stable.wav") : _prefs.GetPreference("UnstableSound", "Unstable.wav");
                new SoundPlayer(Path.Combine(Path.GetDirectoryName(_configFile), "Sounds", sound)).Play();
            }
        }

        /// <summary>Keeps the data in the temp file once there is one.</summary>
        private void SaveTemp()
        {
            if (TempFile != null) Write(TempFile, null);
        }

        private void OnUi(Action action)
        {
            if (_ui == null) action();
            else _ui.Post(s => { if (!_stop) action(); }, null);
        }

        private void Raise(params EventHandler[] events)
        {
            foreach (EventHandler changed in events)
            {
                if (changed != null) changed(this, EventArgs.Empty);
            }
        }

        /// <summary>Moves the level (never above the top, 0).</summary>
        private void Move(double delta)
        {
            _level = Math.Max(0, Math.Round(_level + delta, 3));
            Raise(LevelChanged);
        }

        /// <summary>Shows a row (or the empty current level) in the history.</summary>
        private void ShowRow(Row row)
        {
            _hist = row ?? new Row(_level);
            Raise(Hist_A1Changed, Hist_A2Changed, Hist_B1Changed, Hist_B2Changed, Hist_A1_Plus_A2Changed, Hist_B1_Plus_B2Changed);
        }

        private Row Find(double level)
        {
            return Probe.IsTiltmeter ? null : _rows.Find(r => r.V[0] == level);
        }

        /// <summary>A reading in digits, shown in the tiltmeter's units; NaN as "".</summary>
        private string Show(double digits)
        {
            return double.IsNaN(digits) ? "" : Units(digits);
        }

        private string Units(double digits)
        {
            switch (Probe != null && Probe.IsTiltmeter ? Probe.TiltUnits : "Digits")
            {
                case "Volts":
                    return (digits * VoltsPerDigit).ToString("0.0000", Inv);
                case "Degrees":
                    return (Math.Asin(digits * VoltsPerDigit / FullScaleVolts) * 180 / Math.PI).ToString("0.0000", Inv);
                default:
                    return digits.ToString("0", Inv);
            }
        }

        /// <summary>
        /// Writes the 10 header lines and the rows. mark null writes the temp file (every value, raw);
        /// "" an inclinometer survey (level, A+, A-, B+, B-), Compass (level, heading) and Tiltmeter
        /// (A+, A-[, B+, B-], time) the others. Surveys that stop short of level 0 are finished with
        /// the "SurveyComplete" preference: rows of NaN, blank rows, or nothing.
        /// </summary>
        private void Write(string file, string mark)
        {
            bool twoAxis = Probe.Type == Caltetix_Lib.Workspace.Models.ProbeType.TWO_AXIS_VM;
            string header = mark == null ? "LEVEL,A+,A-,B+,B-,COMPASS,DATE/TIME"
                : mark == Compass ? "LEVEL,COMPASS"
                : mark == Tiltmeter ? (twoAxis ? "A+,A-,B+,B-,Date/Time" : "A+,A-,Date/Time")
                : "LEVEL,A+,A-,B+,B-";
            List<string> data = new List<string>();
            IEnumerable<Row> rows = Probe.IsTiltmeter ? _rows.AsEnumerable() : _rows.OrderByDescending(r => r.V[0]);
            foreach (Row r in rows)
            {
                string time = r.Time.ToString("MM/dd/yyyy HH:mm:ss", Inv);
                string level = r.V[0].ToString("0.0##", Inv);
                data.Add(mark == null ? string.Join(",", r.V.Select(v => v.ToString("0.###", Inv))) + "," + time
                    : mark == Compass ? level + "," + r.V[5].ToString("0.0", Inv)
                    : mark == Tiltmeter ? string.Join(",", r.V.Skip(1).Take(twoAxis ? 4 : 2).Select(Units)) + "," + time
                    : level + "," + string.Join(",", r.V.Skip(1).Take(4).Select(Units)));
            }
            string fill = _prefs.GetPreference("SurveyComplete", "Nothing");
            if (mark != null && mark != Tiltmeter && fill != "Nothing" && _rows.Count > 0 && Hole.Increment > 0)
            {
                string cells = string.Concat(Enumerable.Repeat(fill == "Blanks" ? "," : ",NaN", header.Count(c => c == ',')));
                for (double l = Math.Round(_rows.Min(r => r.V[0]) - Hole.Increment, 3); l >= 0; l = Math.Round(l - Hole.Increment, 3))
                {
                    data.Add(l.ToString("0.0##", Inv) + cells);
                }
            }
            string kind = Probe.IsSpiral ? "Compass Survey" : Probe.IsTiltmeter ? "Tiltmeter Readings" : "Inclinometer Survey";
            string[] head =
            {
                "SELSAVIO-604D " + kind + ", IRA version " + _version,
                "INFO :" + (Hole.InputUnits == UnitType.UnitTypes.ENGLISH ? "ENGLISH" : "METRIC"),
                "PROJECT :" + _projectName,
                "HOLE NO. :" + Hole.Name,
                "DATE :" + DateTime.Now.ToString("MM/dd/yyyy", Inv),
                "TIME :" + DateTime.Now.ToString("HH:mm:ss", Inv),
                "PROBE NO. :" + Probe.Name,
                "FILE NAME :" + file.Substring(file.LastIndexOfAny(new char[] { '/', '\\' }) + 1),
                mark == Tiltmeter ? "UNITS :" + Probe.TiltUnits : "#READINGS :" + data.Count,
                header
            };
            File.WriteAllLines(file, head.Concat(data));
        }

        /// <summary>The rows of a temp or inclinometer survey file (missing values NaN).</summary>
        private static List<Row> Read(string file)
        {
            List<Row> rows = new List<Row>();
            foreach (string line in File.ReadLines(file).Where(l => l != "").Skip(10))
            {
                string[] f = line.Split(',');
                Row r = new Row(0);
                for (int i = 0; i < 6; i++)
                {
                    r.V[i] = i < f.Length && double.TryParse(f[i], NumberStyles.Float, Inv, out double d) ? d : double.NaN;
                }
                if (f.Length > 6) r.Time = DateTime.Parse(f[6], Inv);
                if (r.V.Skip(1).Any(v => !double.IsNaN(v))) rows.Add(r);
            }
            return rows;
        }

        /// <summary>The folder above path's last part ("" for "").</summary>
        private static string Parent(string path)
        {
            path = path.TrimEnd('/', '\\');
            return path.Substring(0, Math.Max(0, path.LastIndexOfAny(new char[] { '/', '\\' })));
        }

        /// <summary>A read-only view of a data file, closed from its menu.</summary>
        private static void ShowFile(string file, string title)
        {
            using (Form form = new Form())
            {
                form.Text = title;
                form.WindowState = FormWindowState.Maximized;
                form.Menu = new MainMenu(new MenuItem[] { new MenuItem("Close", (s, e) => form.Close()) });
                TextBox text = new TextBox();
                text.Multiline = true;
                text.ReadOnly = true;
                text.ScrollBars = ScrollBars.Both;
                text.WordWrap = false;
                text.Dock = DockStyle.Fill;
                text.Lines = File.ReadAllLines(file);
                form.Controls.Add(text);
                form.ShowDialog();
            }
        }

        /// <summary>One recording: level, A1 (A+), A2 (A-), B1 (B+), B2 (B-), heading, and its time.</summary>
        private class Row
        {
            public readonly double[] V;
            public DateTime Time = DateTime.Now;

            public Row(double level)
            {
                V = new double[] { level, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN };
            }
        }
    }
}
