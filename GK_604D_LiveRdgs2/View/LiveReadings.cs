/*
 * Shows live probe readings for one hole and lets the user record them, while a
 * LiveReadingsProcessor (_lvp) owns the probe connection, the readings, the history values and the
 * data files. The constructor first validates the probe, the probe library and the hole
 * assignment, then builds the layout and connects the probe. It then either resolves leftover temp
 * data and binds the text boxes and history labels to the processor's properties, or closes the
 * form. Recording stays blocked by _opening until a two-second timer fires after the temp-data
 * prompts, and that flag gates the record buttons and the global keyboard hook alike. Closing
 * pauses the hook and the stability updates and offers to save any recorded data; it then either
 * restores everything on Cancel or disconnects the probe and disposes the controls by hand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Caltetix_Lib.Hardware;
using Caltetix_Lib.Workspace;
using Caltetix_Lib.Workspace.Conversions;
using GK_Lib;
using GK_Lib.Dialogs;
using GK_Lib.Resources;
using GK_Lib.utils;
using GK_604D_LiveRdgs2.Model;

namespace GK_604D_LiveRdgs2.View
{
    //************************************************************************************************
    public class LiveReadings : DialogBase
    {
        #region Fields

        /// <summary>
        /// LEVEL, A_VAL and B_VAL index txtBoxes. After InitLiveDataPane, each text box's Tag holds
        /// the caption label built for the same row.
        /// </summary>
        private const int LEVEL     = 0;
        private const int A_VAL     = 1;
        private const int B_VAL     = 2;
        /// <summary>
        /// Takes the result of ConnectProbe. When it is true, the constructor skips the bindings
        /// and closes the form, and LiveReadings_Activated closes the form again if it still comes
        /// up.
        /// </summary>
        private bool _isClosing     = false;
        /// <summary>
        /// Starts true, so no reading can be recorded until EnabRecordBtnTimer_Tick clears it.
        /// LiveReadings_Closing sets it back to true, and a cancelled close clears it again.
        /// </summary>
        private bool _opening       = true;
        /// <summary>
        /// Set when the hook sees LWin. The key with code 193 records only while this is set, and
        /// Return, the arrow keys and the 193 key itself all clear it.
        /// </summary>
        private bool _sysKeyPressed = false;
        /// <summary>
        /// Toggles between 1 and 2 in butDataSet_Click and is passed to the processor and shown on
        /// the dataset button.
        /// </summary>
        private int _dataSet        = 1;
        /// <summary>
        /// Unscaled base spacing. The layout methods mostly use ScaleX/ScaleY of half of it as
        /// padX/padY, and a few positions use it raw.
        /// </summary>
        private int _pad            = 10;
        private Mutex _mutx                       = new Mutex();
        /// <summary>
        /// Kept as fields so menuItemViewCompassData_Click can swap the A text box between the axis
        /// A reading and the compass heading. Both are created only when the probe connects.
        /// </summary>
        private Binding AxisA_Binding             = null;
        private Binding CompassBinding            = null;
        /// <summary>
        /// The three large read-only value boxes. They are created in InitLiveDataPane and must
        /// exist before the constructor adds bindings to them.
        /// </summary>
        private TextBox[] txtBoxes                = new TextBox[3];
        private GroupingPanel _liveDataPane       = null;
        private GroupingPanel _historyPane        = null;
        /// <summary>
        /// Red status line between the live pane and the history pane, used for the auto-record and
        /// compass messages.
        /// </summary>
        private Label _errorMessage               = new Label();
        private Label _historyA1                  = new Label();
        private Label _historyA2                  = new Label();
        private Label _historyB1                  = new Label();
        private Label _historyB2                  = new Label();
        private Label _histA1plusA2               = new Label();
        private Label _histB1plusB2               = new Label();
        private Label _histA1_val                 = new Label();
        private Label _histA2_val                 = new Label();
        private Label _histB1_val                 = new Label();
        private Label _histB2_val                 = new Label();
        private Label _hstA1plusA2_val            = new Label();
        private Label _hstB1plusB2_val            = new Label();
        private PictureBox _stableIndicator       = new PictureBox();
        /// <summary>
        /// _textKillTimer (5 s) clears the status text once after the compass is enabled.
        /// _enabRecordBtnTimer (2 s) is started by CheckForTempData and turns recording on once.
        /// </summary>
        private System.Windows.Forms.Timer _textKillTimer      = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer _enabRecordBtnTimer = new System.Windows.Forms.Timer();
        private ContextMenu _contextMenu          = null;
        private MenuItem _mnuExitLiveReadings     = null;
        /// <summary>
        /// Started in the constructor and stopped in LiveReadings_Closing. It is started again if
        /// the close is cancelled at the save prompt.
        /// </summary>
        private HookKeys _hook;
        /// <summary>
        /// All probe I/O, recorded values, history and files go through this object; the form only
        /// binds to its properties and calls its methods.
        /// </summary>
        private LiveReadingsProcessor _lvp        = null;
        private ImageButton _upLevel              = null;
        private ImageButton _dwnLevel             = null;
        private ImageButton _recordData           = null;
        /// <summary>
        /// Two identical record buttons, one at the right edge and one at the left, sharing
        /// _recordData_Click.
        /// </summary>
        private ImageButton _recordDataAlt        = null;
        private ImageButton _butDataSet           = null;
        private ImageButton _autoRecordPlay       = null;
        /// <summary>
        /// Created only for tiltmeter probes in AdjustForCompass, so it stays null for every other
        /// probe.
        /// </summary>
        private ComboBox    _tiltUnits            = null;
        #endregion

        #region Constructor
        /// <summary>
        /// The order matters here. The processor is built first, and each of the three checks may
        /// close the form before any control exists. InitializeComponent must run before
        /// InitControls, and InitControls must run before the bindings because it creates the boxes
        /// and labels they attach to.
        /// </summary>
        public LiveReadings(string myProbePath, string myHolePath, string configFile, string assyVer)
        {
            // Start maximized:
            WindowState = FormWindowState.Maximized;

            _lvp = new LiveReadingsProcessor(myProbePath, myHolePath, configFile, assyVer);

            // A probe path containing "???" means no probe was picked, so no warning is shown for
            // it. Close() before the handle exists disposes the form, so construction stops there.
            if (_lvp.Probe == null)
            {
                Program.Log.Debug("Probe is null.");
                if (!myProbePath.Contains("???"))
                {
                    MessageBox.Show(
                        "Probe with path, " + myProbePath + ", does not exist. Please select another probe.",
                        "Problem connecting to probe", MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                    
                    Close();
                    return;
                }
            }
            
            // An empty ProbeLibPath counts as no library; the form closes and construction stops.
            if (_lvp.ProbeLibPath == "")
            {
                MessageBox.Show("No valid Probe Library found!", "Invalid library");
                Close();
                return;
            }
            
            // Skipped when Probe is null, so the form closes here only when a probe was found
            // whose Id differs from the hole's ProbeID.
            if (_lvp.Probe != null && _lvp.Probe.Id != _lvp.Hole.ProbeID)
            {
                MessageBox.Show("Selected probe does not match probe assigned to hole.", "Select appropriate probe...");
                Close();
                return;
            }
            
            InitializeComponent();
            Program.Log.Debug("Initialized components.");
            
            // A true result from ConnectProbe means the session cannot go on: the bindings below
            // are skipped and the form is closed.
            _isClosing = _lvp.ConnectProbe();

            // Runs whether or not the probe connected. Once it returns, the controls that
            // LiveReadings_Closing and DisposeAll touch all exist, and the Closing and Closed
            // handlers are wired.
            InitControls();
            Program.Log.Debug("Init controls.");

            // Started before the connection result is checked; HookEvent ignores every key while
            // _opening is still true.
            _hook = new HookKeys();
            _hook.HookEvent += new HookKeys.HookEventHandler(HookEvent);
            _hook.Start();

            Cursor.Current = Cursors.Default;

            if (!_isClosing)
            {
                // Must run before the bindings. It ends by starting the timer that lets recording
                // begin two seconds later.
                CheckForTempData();
                
                // The compass menu items are removed or enabled first. AdjustForCompass then
                // retitles the live pane and disables rows for spiral and tiltmeter probes.
                ShowHideCompassMenuItems(_lvp.HasCompass);
                AdjustForCompass();
                
                //---------------------------------------
                AxisA_Binding  = new Binding("Text", _lvp, "GageA_Read");
                CompassBinding = new Binding("Text", _lvp, "CompassHeading");

                // Each binding copies the named property of _lvp into the control's Text. The A
                // box uses the stored AxisA_Binding so the compass view can remove it later.
                txtBoxes[A_VAL].DataBindings.Add(AxisA_Binding);
                txtBoxes[B_VAL].DataBindings.Add("Text", _lvp, "GageB_Read");
                txtBoxes[LEVEL].DataBindings.Add("Text", _lvp, "Level");
                _histA1_val.DataBindings.Add("Text", _lvp, "Hist_A1");
                _histA2_val.DataBindings.Add("Text", _lvp, "Hist_A2");
                _histB1_val.DataBindings.Add("Text", _lvp,   "Hist_B1");
                _histB2_val.DataBindings.Add("Text", _lvp, "Hist_B2");
                _hstA1plusA2_val.DataBindings.Add("Text", _lvp, "Hist_A1_Plus_A2");
                _hstB1plusB2_val.DataBindings.Add("Text", _lvp, "Hist_B1_Plus_B2");
            }
            else
            {
                // Reached when ConnectProbe reported failure. Activated also closes the form if it
                // is still shown.
                Close();
            }

            // Attached on both paths, even after Close() above. Stability images arrive through
            // UpdateStabilityEvent, and Shown calls the processor's Started.
            _lvp.AxesStabilityUpdateEvent += new UpdateAxesStabilityEvent(UpdateStabilityEvent);
            Activated += new EventHandler(LiveReadings_Activated);
            Shown += new EventHandler(LiveReadings_Shown);
        }
        #endregion
	
        #region Methods

        #region Private
            #region Utility
        /// <summary>
        /// Spiral and tiltmeter probes get their own pane title and lose controls that do not
        /// apply; any other probe returns unchanged. Only a TWO_AXIS_VM tiltmeter keeps the B value
        /// and the B history enabled. For a spiral probe, enabBgroup stays false, so the B row is
        /// disabled as well.
        /// </summary>
        private void AdjustForCompass()
        {
            bool enabBgroup = false;

            if (_lvp.Probe.IsSpiral)
            {
                _liveDataPane.TitleText = "Live Spiral Data";
                _butDataSet.Enabled = false;
                menuItemViewPrevSurvey.Enabled = false;
            }
            else if (_lvp.Probe.IsTiltmeter)
            {
                _liveDataPane.TitleText = "Live Tiltmeter Data";
                txtBoxes[LEVEL].Enabled = false;
                _upLevel.Enabled = false;
                _dwnLevel.Enabled = false;
                // The units combo is created here, not in InitLiveDataPane. It is placed right of
                // the A box and stretches to the pane's right edge, less _pad.
                _tiltUnits = new ComboBox();
                _tiltUnits.Items.Add("Digits");
                _tiltUnits.Items.Add("Volts");
                _tiltUnits.Items.Add("Degrees");
                _liveDataPane.Controls.Add(_tiltUnits);
                _tiltUnits.Location = new System.Drawing.Point(txtBoxes[A_VAL].Right + _pad, txtBoxes[A_VAL].Top);
                _tiltUnits.Width = _liveDataPane.Width - (_tiltUnits.Left + _pad);
                // Text is set before TextChanged is attached, so loading the initial units does
                // not call ChangeTiltUnits back.
                _tiltUnits.Text = _lvp.TiltUnits;
                Program.Log.Debug(string.Format("Live Readings - initial tilt units: {0}", _lvp.TiltUnits));
                _tiltUnits.TextChanged += TiltUnits_TextChanged;
                menuItemViewPrevSurvey.Enabled = false;
                enabBgroup = _lvp.Probe.Type == Caltetix_Lib.Workspace.Models.ProbeType.TWO_AXIS_VM;
            }
            else
                return;

            // Reached only for spiral and tiltmeter probes; the early return above leaves these
            // enabled for every other probe.
            txtBoxes[B_VAL].Enabled = enabBgroup;
            _histB1_val.Enabled = enabBgroup;
            _histB2_val.Enabled = enabBgroup;
            _hstB1plusB2_val.Enabled = enabBgroup;
        }
        /// <summary>
        /// Looks in the hole's data folder for a leftover temp file, asks whether to view it and
        /// whether to continue with it, then loads it or deletes it and starts a fresh temp file.
        /// Recording is disabled on entry. Both paths start _enabRecordBtnTimer, so recording turns
        /// back on two seconds after the prompts are answered.
        /// </summary>
        private void CheckForTempData()
        {
            RecordControl(false);
            _opening = true;

            string tempFile = "";
            // FullPath is joined to data\ with no separator added. The folder is created if
            // missing, so GetFiles does not fail for a new hole.
            string path = string.Format(@"{0}data\", _lvp.Hole.FullPath);

            Program.Log.Debug(string.Format("Data Folder: {0}", path));
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            string[] allFoundFiles = Directory.GetFiles(path);

            // Any path containing "TempData" matches. When several match, the last one GetFiles
            // returns is used; when none match, tempFile stays "" and File.Exists returns false
            // for it.
            foreach (string file in allFoundFiles)
            {
                if (file.Contains("TempData"))
                    tempFile = file;
            }

            if (!File.Exists(tempFile))
            {
                Program.Log.Debug("No temp file!");
                _lvp.CreateTempFile();
                _enabRecordBtnTimer.Enabled = true;
                return;
            }
            else
            {
                string message = "The SELSAVIO-604D IRA has detected temporary data left over from a previous survey done with probe: {0}. {1}";
                string promptView = "Would you like to view this data?";
                
                // First extract the name of the probe from the file path i.e.: TempData_<probe name>.gkn
                // The name starts after "TempData_", so a name with '_' in it stays whole.
                int start = tempFile.LastIndexOf("TempData_") + "TempData_".Length;
                // For a file ...\data\TempData_P12.gkn, start points just past "TempData_" and len
                // runs up to ".gkn", giving "P12". Lower-casing lets ".GKN" match too.
                int len = tempFile.ToLower().IndexOf(".gkn") - start;
                string probeName = tempFile.Substring(start, len);
                DialogResult res = MessageBox.Show(
                    string.Format(message, probeName, promptView), "Temporary file data", 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                // Viewing is independent of the next question; the file is loaded or replaced
                // whatever was answered here.
                if (res == DialogResult.Yes)
                {
                    _lvp.ViewTempData(tempFile, probeName);
                }

                // Ask to continue with this data:
                res = MessageBox.Show("Would you like to load this data and continue with the survey?", 
                    "Load previous data", 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (res == DialogResult.Yes)
                {
                    _lvp.LoadTempData(tempFile);
                }
                else
                {
                    // The old temp data is deleted before CreateTempFile starts a new temp file
                    // for this session.
                    File.Delete(tempFile);
                    _lvp.CreateTempFile();
                }
                _enabRecordBtnTimer.Enabled = true;
            }
        }
        /// <summary>
        /// Detaches the handlers, then disposes the images, then disposes the controls by hand.
        /// LiveReadings_Closing calls it after DisconnectProbe, inside a try that logs and ignores
        /// ObjectDisposedException. Removing a handler with a new delegate instance works because
        /// delegates compare equal by target and method.
        /// </summary>
        private void DisposeAll()
        {
            _upLevel.Click -= new EventHandler(_upLevel_Click);
            _dwnLevel.Click -= new EventHandler(_dwnLevel_Click);
            _recordData.Click -= new EventHandler(_recordData_Click);
            _recordDataAlt.Click -= new EventHandler(_recordData_Click);
            _butDataSet.Click -= new EventHandler(butDataSet_Click);
            _hook.HookEvent -= new HookKeys.HookEventHandler(HookEvent);
            _mnuExitLiveReadings.Click -= new EventHandler(mnuExitLiveReadings_Click);
            _autoRecordPlay.Click -= new EventHandler(_autoRecordPlay_Click);
            
            _mnuExitLiveReadings.Dispose();
            _contextMenu.Dispose();

            // Each image is null-checked and disposed before its button, since a button may hold
            // no image.
            if (_upLevel.Image != null) _upLevel.Image.Dispose();
            if (_dwnLevel.Image != null) _dwnLevel.Image.Dispose();
            if (_recordData.Image != null) _recordData.Image.Dispose();
            if (_recordDataAlt.Image != null) _recordDataAlt.Image.Dispose();
            if (_butDataSet.Image != null) _butDataSet.Image.Dispose();
            if (_autoRecordPlay.Image != null) _autoRecordPlay.Image.Dispose();
            if (_stableIndicator.Image != null) _stableIndicator.Image.Dispose();

            _upLevel.Dispose();
            _dwnLevel.Dispose();
            _recordData.Dispose();
            _recordDataAlt.Dispose();
            _butDataSet.Dispose();
            _autoRecordPlay.Dispose();

            // The value boxes and history labels are disposed before the panes that contain them.
            txtBoxes[LEVEL].Dispose();
            txtBoxes[A_VAL].Dispose();
            txtBoxes[B_VAL].Dispose();
            _liveDataPane.Dispose();

            _errorMessage.Dispose();
            _historyA1.Dispose();
            _historyA2.Dispose();
            _historyB1.Dispose();
            _historyB2.Dispose();
            _histA1plusA2.Dispose();
            _histB1plusB2.Dispose();
            _histA1_val.Dispose();
            _histA2_val.Dispose();
            _histB1_val.Dispose();
            _histB2_val.Dispose();
            _hstA1plusA2_val.Dispose();
            _hstB1plusB2_val.Dispose();
            _historyPane.Dispose();

            _stableIndicator.Dispose();
        }
        /// <summary>
        /// Builds, from top to bottom, the timers, the context menu, the live pane, the status
        /// line, the history pane, the record buttons and the hole/probe/status block. Each step
        /// positions itself from the Bottom or Right of the one before, so the calls must stay in
        /// this order.
        /// </summary>
        private void InitControls()
        {
            // With _pad at 10, both paddings are ScaleX/ScaleY of 5.
            int padX = ScaleX(_pad / 2);
            int padY = ScaleY(_pad / 2);
            _textKillTimer.Interval = 5000;
            _textKillTimer.Tick += new EventHandler(_textKillTimer_Tick);

            _enabRecordBtnTimer.Interval = 2000;
            _enabRecordBtnTimer.Tick += new EventHandler(EnabRecordBtnTimer_Tick);

            _contextMenu = new ContextMenu();
            _mnuExitLiveReadings = new MenuItem();
            _mnuExitLiveReadings.Text = "Exit Live Readings";
            _mnuExitLiveReadings.Click += new EventHandler(mnuExitLiveReadings_Click);
            _contextMenu.MenuItems.Add(_mnuExitLiveReadings);
            this.ContextMenu = _contextMenu;

            // Now build the controls:
            Program.Log.Debug("Initializing Live Data Pane");
            InitLiveDataPane(padX, padY);

            Controls.Add(_errorMessage);
            _errorMessage.Font = new Font("Tahoma", 9.0f, FontStyle.Regular);
            _errorMessage.ForeColor = Color.Red;
            _errorMessage.Size = new Size(Width - 2 * padX, ScaleY(16)); // a 9-pt line as Mono draws it
            _errorMessage.Location = new Point(_pad, _liveDataPane.Bottom + ScaleY(2));
            _errorMessage.Text = "Auto record mode is enabled.";
            // The auto-record line and its play button show only when the processor starts with
            // auto-record ON and a probe exists that is not a tiltmeter. With Probe null, the
            // result is false.
            bool showErrMsg = _lvp.AutoRecState == LiveReadingsProcessor.AutoRecordStates.ON && _lvp.Probe != null ? !_lvp.Probe.IsTiltmeter : false;
            _errorMessage.Visible = showErrMsg;
            _autoRecordPlay.Visible = showErrMsg;

            Program.Log.Debug("Initializing History Pane");
            InitializeHistoryPane(padY, padX);

            // _hiRes picks the larger record image for both buttons.
            Image img = _hiRes ?
                Properties.Resources.IMG_BigRecord :
                Properties.Resources.IMG_Record;
            _recordData = new ImageButton(false, "Record Data", img, Color.White);
            _recordDataAlt = new ImageButton(false, "Record Data", img, Color.White);

            Controls.AddRange(new Control[] { _recordData, _recordDataAlt });
            // The main record button is right-aligned with a padX gap; the alternate one sits padX
            // in from the left.
            _recordData.Left = Width - (_recordData.Width + padX);
            _recordDataAlt.Left = padX;

            //--------------------------------------------------

            labHoleName.Text = _lvp.Hole.Name;
            labProbeName.Text = _lvp.Probe != null ? _lvp.Probe.Name : "";
            labPrbStatus.Text = "Connected";
            // The status label is made as wide as "Connected" plus 5 scaled pixels, and the hole
            // and probe name labels copy that width.
            using (Graphics g = this.CreateGraphics())
                labPrbStatus.Width = (int)g.MeasureString(labPrbStatus.Text, this.Font).Width + ScaleX(5);
            //-----------------------------------------------------
            labHoleName.Width = labPrbStatus.Width;
            labProbeName.Width = labPrbStatus.Width;

            // Color.FromArgb(int) on 0x0193CF gives alpha 0, so the outer FromArgb(255, ...) makes
            // the caption colour opaque.
            label11.ForeColor = Color.FromArgb(255, Color.FromArgb(0x0193CF));
            label12.ForeColor = Color.FromArgb(255, Color.FromArgb(0x0193CF));
            label13.ForeColor = Color.FromArgb(255, Color.FromArgb(0x0193CF));

            label11.Text = "Hole:";
            label12.Text = "Probe:";
            label13.Text = "Status:";

            label11.Size = new Size(ScaleX(42), ScaleY(14));
            label12.Size = new Size(ScaleX(42), ScaleY(14));
            label13.Size = new Size(ScaleX(42), ScaleY(14));

            // The caption column starts just right of the left record button, padY below the
            // history pane, with 2 scaled pixels between rows.
            label11.Location = new Point(_recordDataAlt.Right + padX / 2, _historyPane.Bottom +padY);
            label12.Location = new Point(_recordDataAlt.Right + padX / 2, label11.Bottom + ScaleY(2));
            label13.Location = new Point(_recordDataAlt.Right + padX / 2, label12.Bottom + ScaleY(2));

            labHoleName.Location = new Point(label11.Right + padX/3, label11.Top);
            labProbeName.Location = new Point(labHoleName.Left, label12.Top);
            labPrbStatus.Location = new Point(labHoleName.Left, label13.Top);

            // Both record buttons are bottom-aligned with the status label.
            _recordData.Top = labPrbStatus.Bottom - _recordData.Height;
            _recordDataAlt.Top = _recordData.Top;

            //--------------------------------------------------
            // Provide for events: 
            _upLevel.Click += new EventHandler(_upLevel_Click);
            _dwnLevel.Click += new EventHandler(_dwnLevel_Click);
            _recordData.Click += new EventHandler(_recordData_Click);
            _recordDataAlt.Click += new EventHandler(_recordData_Click);
            _butDataSet.Click += new EventHandler(butDataSet_Click);
            Closing += new CancelEventHandler(LiveReadings_Closing);
            Closed += new EventHandler(LiveReadings_Closed);

            // The compass items start disabled here. ShowHideCompassMenuItems then removes them,
            // or enables the survey and calibrate items.
            menuItemCompassSurvey.Text = "Enable Compass Survey";
            menuItemViewCompassData.Enabled = false;
            menuItemCalibrateCompass.Enabled = false;

            Cursor.Current = Cursors.Default;
 	    }
        /// <summary>
        /// Lays out a "History" pane under the status line as a grid of three rows (A, B, sums) by
        /// two columns. Each caption is right-aligned to a quarter or three quarters of the pane
        /// width, and its value label sits 2 scaled pixels to the right. For example, with a
        /// 480-wide pane and a 30-wide caption, A1 sits at x = 90 and its value at 120 + ScaleX(2).
        /// The parameters come in (yPad, xPad) order, the reverse of InitLiveDataPane.
        /// </summary>
        private void InitializeHistoryPane(int yPad, int xPad)
        {
            _historyPane = new GroupingPanel("History", true);
            _historyPane.Location = new Point(0, _errorMessage.Bottom + ScaleY(1));
            _historyPane.Width = Width;
            _historyPane.Margin = new int[] { yPad, 0, xPad, xPad };
            int h = ScaleY(14);
            _historyPane.ValueWidth = ScaleX(100);
            _historyPane.ForeColor = Color.DarkBlue;
            _historyPane.Dock = System.Windows.Forms.DockStyle.None;
            _historyPane.Controls.AddRange(new Control[]
            {
                _historyA1, _historyA2, _historyB1,  _historyB2, _histA1plusA2, _histB1plusB2,
                _histA1_val, _histA2_val, _histB1_val, _histB2_val, _hstA1plusA2_val, _hstB1plusB2_val
            });
            _historyA1.Text = "A1:";
            _historyA2.Text = "A2:";
            _historyB1.Text = "B1:";
            _historyB2.Text = "B2:";
            _histA1plusA2.Text = "A1+A2:";
            _histB1plusB2.Text = "B1+B2:";
            Controls.AddRange(new Control[] { _historyPane });

            // One Graphics measures the labels of this pane and is released after the last.
            Graphics g = this.CreateGraphics();
            // Each caption is as wide as its measured text plus 2 scaled pixels, so the
            // right-alignment below is exact.
            _historyA1.Size = new Size((int)g.MeasureString(_historyA1.Text, this.Font).Width + ScaleX(2), h);
            _historyA2.Size = new Size((int)g.MeasureString(_historyA2.Text, this.Font).Width + ScaleX(2), h);
            _historyB1.Size = new Size((int)g.MeasureString(_historyB1.Text, this.Font).Width + ScaleX(2), h);
            _historyB2.Size = new Size((int)g.MeasureString(_historyB2.Text, this.Font).Width + ScaleX(2), h);
            _histA1plusA2.Size = new Size((int)g.MeasureString(_histA1plusA2.Text, this.Font).Width + ScaleX(2), h);
            _histB1plusB2.Size = new Size((int)g.MeasureString(_histB1plusB2.Text, this.Font).Width + ScaleX(2), h);

            _historyA1.TextAlign = ContentAlignment.MiddleLeft;
            _historyA2.TextAlign = ContentAlignment.MiddleLeft;
            _historyB1.TextAlign = ContentAlignment.MiddleLeft;
            _historyB2.TextAlign = ContentAlignment.MiddleLeft;
            _histA1plusA2.TextAlign = ContentAlignment.MiddleLeft;
            _histB1plusB2.TextAlign = ContentAlignment.MiddleLeft;

            _histA1_val.TextAlign = ContentAlignment.MiddleLeft;
            _histA2_val.TextAlign = ContentAlignment.MiddleLeft;
            _histB1_val.TextAlign = ContentAlignment.MiddleLeft;
            _histB2_val.TextAlign = ContentAlignment.MiddleLeft;
            _hstA1plusA2_val.TextAlign = ContentAlignment.MiddleLeft;
            _hstB1plusB2_val.TextAlign = ContentAlignment.MiddleLeft;

            // The first row starts 5*yPad down, and each following row is placed yPad below the
            // caption above it.
            _historyA1.Location = new Point(_historyPane.Width / 4 - _historyA1.Width, yPad * 5);
            _historyA2.Location = new Point(3 * _historyPane.Width / 4 - _historyA2.Width, yPad * 5);
            _historyB1.Location = new Point(_historyPane.Width / 4 - _historyB1.Width, _historyA1.Bottom + yPad);
            _historyB2.Location = new Point(3 * _historyPane.Width / 4 - _historyB2.Width, _historyA2.Bottom + yPad);
            _histA1plusA2.Location = new Point(_historyPane.Width / 4 - _histA1plusA2.Width, _historyB1.Bottom + yPad);
            _histB1plusB2.Location = new Point(3 * _historyPane.Width / 4 - _histB1plusB2.Width, _historyB2.Bottom + yPad);

            _histA1_val.Location = new Point(_historyA1.Right + ScaleX(2), _historyA1.Top);
            _histA2_val.Location = new Point(_historyA2.Right + ScaleX(2), _historyA2.Top);
            _histB1_val.Location = new Point(_historyB1.Right + ScaleX(2), _historyB1.Top);
            _histB2_val.Location = new Point(_historyB2.Right + ScaleX(2), _historyB2.Top);
            _hstA1plusA2_val.Location = new Point(_histA1plusA2.Right + ScaleX(2), _histA1plusA2.Top);
            _hstB1plusB2_val.Location = new Point(_histB1plusB2.Right + ScaleX(2), _histB1plusB2.Top);

            // Every value label gets the measured width of "00000" in the form font.
            int valWidth = (int)g.MeasureString("00000", this.Font).Width + ScaleX(2);
            g.Dispose();
            // The value labels start as a single space until the bindings fill them.
            _histA1_val.Text = " ";
            _histA2_val.Text = " ";
            _histB1_val.Text = " ";
            _histB2_val.Text = " ";
            _hstA1plusA2_val.Text = " ";
            _hstB1plusB2_val.Text = " ";

            _histA1_val.Size = new Size(valWidth, h);
            _histA2_val.Size = new Size(valWidth, h);
            _histB1_val.Size = new Size(valWidth, h);
            _histB2_val.Size = new Size(valWidth, h);
            _hstA1plusA2_val.Size = new Size(valWidth, h);
            _hstB1plusB2_val.Size = new Size(valWidth, h);

            // The pane ends 2*yPad below the last value row.
            _historyPane.Height = _hstB1plusB2_val.Bottom + yPad * 2;
        }
        /// <summary>
        /// Builds the top pane: the Level, A and B captions, a units label, three large value
        /// boxes, the level arrows, the dataset and auto-record buttons, and the stability picture.
        /// The A and B captions are right-aligned on the Level caption's right edge, and the boxes
        /// start padX beyond that edge.
        /// </summary>
        private void InitLiveDataPane(int padX, int padY)
        {
            int h = ScaleY(14);

            _liveDataPane = new GroupingPanel("Live Inclinometer Data", true);
            _liveDataPane.Location = new Point(0, 0);
            _liveDataPane.Width = Width;
            _liveDataPane.Margin = new int[] { padY, 0, padX, padX };
            Controls.Add(_liveDataPane);

            // Adjust to compact screens...
            string txt = "Level:";
            // One Graphics measures the labels of this pane and is released after the last.
            Graphics g = this.CreateGraphics();
            int labWidth = (int)g.MeasureString(txt, this.Font).Width + ScaleX(2);

            Label lb1 = new Label { Text = txt, Width = labWidth, Height = h, TextAlign = ContentAlignment.MiddleLeft };
            // Integer math: with padY at 5, the Y offset is 5 * 11 / 2 = 27.
            lb1.Location = new Point(padX * 8, padY * 11 / 2);
            _liveDataPane.Controls.Add(lb1);

            // The A caption is sized from "Heading:", so it still fits when the compass view
            // renames it.
            labWidth = (int)g.MeasureString("Heading:", this.Font).Width + ScaleX(2);
            Label lb2 = new Label
            {
                Text = "A:",
                TextAlign = ContentAlignment.MiddleLeft,
                Width = labWidth,
                Height = h,
                Location = new Point(lb1.Right - labWidth, lb1.Bottom + padY * 4)
            };
            _liveDataPane.Controls.Add(lb2);

            // The B caption is half as wide as the Level caption and right-aligned to it.
            Label lb3 = new Label
            {
                Text = "B:",
                TextAlign = ContentAlignment.MiddleLeft,
                Width = lb1.Width / 2,
                Height = h,
                Location = new Point(lb1.Right - lb1.Width / 2, lb2.Bottom + padY * 4)
            };
            _liveDataPane.Controls.Add(lb3);

            // Shows the name of the hole's input units beside the Level box.
            txt = UnitType.GetName(_lvp.Hole.InputUnits);
            Label lb4 = new Label
            {
                Text = txt,
                TextAlign = ContentAlignment.TopLeft,
                Width = (int)g.MeasureString(txt, this.Font).Width + ScaleX(2),
                Height = h
            };
            g.Dispose();
            _liveDataPane.Controls.Add(lb4);

            //-------------------------------------------------------
            int y = padY * 5;
            h = ScaleY(25);
            _liveDataPane.ValueWidth = ScaleX(80);
            // Boxes start at y = 5*padY and step by h + 3*padY/2. With padY at 5 and h at 25, they
            // sit at 25, 57 and 89, unscaled.
            for (int i = 0; i < 3; ++i)
            {
                txtBoxes[i] = new TextBox
                {
                    Font = new Font("Tahoma", 14.0f, FontStyle.Bold),
                    Multiline = true,
                    ReadOnly = true,
                    TextAlign = HorizontalAlignment.Right,
                    BorderStyle = BorderStyle.None,
                    Size = new Size(_liveDataPane.ValueWidth, h),
                    Location = new Point(lb1.Right + padX, y)
                };
                _liveDataPane.Controls.Add(txtBoxes[i]);
                y += h + 3 * padY / 2;
            }
            txtBoxes[LEVEL].Text = "";
            txtBoxes[A_VAL].Text = "";
            txtBoxes[B_VAL].Text = "";

            //---------For reconfiguring axis B or level---------
            txtBoxes[LEVEL].Tag = lb1;
            txtBoxes[A_VAL].Tag = lb2;
            txtBoxes[B_VAL].Tag = lb3;
            lb4.Location = new Point(txtBoxes[LEVEL].Right + padX, lb1.Top);
            //---------------------------------------------------
            if (_hiRes)
            {
                _upLevel = new ImageButton(false, MyResources.GetImage("IMG_OpenArrowUp_32x32"));
                _dwnLevel = new ImageButton(false, MyResources.GetImage("IMG_OpenArrowDown_32x32"));
                _butDataSet = new ImageButton(false, "Dataset 1", MyResources.GetImage("IMG_Database_48x48"));
                _autoRecordPlay = new ImageButton(false, "Auto Record", MyResources.GetImage("IMG_Play_32x32"));
            }
            else
            {
                _upLevel = new ImageButton(false, MyResources.GetImage("IMG_Up"));
                _dwnLevel = new ImageButton(false, MyResources.GetImage("IMG_Down"));
                _butDataSet = new ImageButton(false, "Dataset 1", MyResources.GetImage("IMG_Dataset"));
                _autoRecordPlay = new ImageButton(false, "Auto Record", MyResources.GetImage("IMG_Play"));
            }
            _liveDataPane.Controls.Add(_upLevel);
            _liveDataPane.Controls.Add(_dwnLevel);
            // The up arrow sits right of the units label, placed so its bottom meets the label's
            // vertical middle; the down arrow sits directly below it.
            _upLevel.Location = new Point(lb4.Right + 2 * padX, lb4.Top - (_upLevel.Height - lb4.Height / 2));
            _dwnLevel.Location = new Point(_upLevel.Left, _upLevel.Bottom);
            //-----------------------------------------------------
            _stableIndicator.Size = new Size(ScaleX(32), ScaleY(32));
            GraphicUtils.SetImage(ref _stableIndicator, Properties.Resources.IMG_NewStable);
            _stableIndicator.SizeMode = PictureBoxSizeMode.StretchImage;
            _liveDataPane.Controls.Add(_butDataSet);
            _liveDataPane.Controls.Add(_stableIndicator);
            _liveDataPane.Controls.Add(_autoRecordPlay);

            _stableIndicator.Location = new Point(2 * padX, lb3.Top - ScaleY(12));
            // The stability picture shows only when the processor's StabilityCheck is on.
            _stableIndicator.Visible = _lvp.StabilityCheck;

            // The dataset button sits right of the B box. The auto-record button sits just above
            // it, one pixel clear, and shifted left by padX.
            _butDataSet.Location = new Point(txtBoxes[B_VAL].Right + 9 * padX / 2, txtBoxes[B_VAL].Top - 3 * padY / 2);
            _autoRecordPlay.Location = new Point(_butDataSet.Left - padX, _butDataSet.Top - (_autoRecordPlay.Height + 1));
            _autoRecordPlay.Click += new EventHandler(_autoRecordPlay_Click);
            // Hidden here; InitControls sets its visibility once the auto-record state is known.
            _autoRecordPlay.Visible = false;

            // The pane ends half a padY below the dataset button.
            _liveDataPane.Height = _butDataSet.Bottom + padY / 2;
            _liveDataPane.ForeColor = Color.DarkBlue;
            _liveDataPane.Dock = DockStyle.None;
        }
        /// <summary>
        /// If values were already recorded, the user must confirm before LoadSurveyData replaces
        /// them; answering No leaves the current values untouched.
        /// </summary>
        private void LoadData(String file)
        {
            if (_lvp.DataRecorded)
            {
                DialogResult res = MessageBox.Show(
                    "Loading this data will erase any values already taken! Would you like to continue?",
                    "Survey values have been recorded",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (res == DialogResult.No)
                    return;
            }
            _lvp.LoadSurveyData(file);
        }
        /// <summary>
        /// Enables or disables recording from the Menu item and both record buttons together.
        /// </summary>
        private void RecordControl(bool enab)
        {
            menuItem1.Enabled = enab;
            _recordData.Enabled = enab;
            _recordDataAlt.Enabled = enab;
        }
        /// <summary>
        /// The record buttons, the keyboard hook and LiveReadings_KeyDown all record through here.
        /// </summary>
        private void RecordData()
        {
            _lvp.RecordData();
        }
        /// <summary>
        /// Returns true once SaveData has been called, and false when the user declines to save,
        /// which leaves the data in the temp file. It returns null on Cancel, on any other dialog
        /// result, or when the file picker is dismissed; LiveReadings_Closing keeps the form open
        /// on null.
        /// </summary>
        private bool? SavingData()
        {
            Program.Log.Debug("In SavingData...");
            bool? saved = false;

            string path = "";
            string fileName = "";
            string msgTxt = "Would you like to save survey data?";
            string dfltFilename = "";
            DialogResult useSFX = DialogResult.Cancel;

            Cursor.Current = Cursors.Default;

            // Spiral and tiltmeter probes get their own prompt and base file name; for any other
            // probe, dfltFilename stays "".
            if (_lvp.Probe.IsSpiral)
            {
                msgTxt = "Save compass survey data?";
                dfltFilename = "Compass";
            }
            else if (_lvp.Probe.IsTiltmeter)
            {
                msgTxt = "Save tiltmeter data?";
                dfltFilename = "Tiltmeter";
            }

            DialogResult res = MessageBox.Show(msgTxt, "Unsaved data",
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            Program.Log.Debug("Results of query: " + (res == DialogResult.No ? "No" : "Yes"));
            switch(res)
            {
                case DialogResult.Yes:
                    Program.Log.Debug("In yes case");
                    // Tiltmeter probes skip the suffix question. Setting useSFX to No sends them
                    // to the save dialog below, whose folder and file name replace the path and
                    // fileName set here.
                    if (_lvp.Probe.IsTiltmeter)
                    {
                        path = string.Format(@"{0}data\", _lvp.Hole.FullPath);
                        fileName = String.Format(@"{0}_{1}.gkn", _lvp.Hole.Name, dfltFilename);
                        useSFX = DialogResult.No;
                    }
                    else
                    {
                        useSFX = MessageBox.Show("Save using auto-increment suffix?",
                            "Saved using...",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    }

                    if (useSFX == DialogResult.Yes)
                    {
                        // The pre-increment stores the new counter in the hole before the hole is
                        // saved. With AutoIncSfx at 6 and hole H1, a spiral probe saves
                        // H1_Compass007.gkn, and a probe with no base name saves H1_007.gkn.
                        int sfxNum = ++_lvp.Hole.AutoIncSfx;
                        path = string.Format(@"{0}data\", _lvp.Hole.FullPath);
                        fileName = String.Format(@"{0}_{1}{2}.gkn", _lvp.Hole.Name, dfltFilename, sfxNum.ToString("000"));;
                        _lvp.Hole.save();
                    }
                    else if (useSFX == DialogResult.No)
                    {
                        SaveFileDlgEx sfd = new SaveFileDlgEx();
                        sfd.Folder = string.Format(@"{0}data\", _lvp.Hole.FullPath); ;
                        sfd.FileName = dfltFilename;
                        sfd.SavedName = _lvp.SurveyFileName;

                        // Dismissing the picker returns null, which the closing handler treats as
                        // Cancel. The data stays in the temp file named in the message.
                        if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        {
                            MessageBox.Show(string.Format("No file selected!\n\nData will be temporarily saved in:\n\n\"{0}\"", _lvp.TempFile),
                                "Unspecified data file",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            sfd.Dispose();
                            return null;
                        }
                        path = sfd.Folder;
                        fileName = sfd.FileName;
                        sfd.Dispose();
                    }
                    _lvp.SaveData(path, fileName, false);
                    saved = true;
                    break;
                // Nothing is written here. The closing handler keeps the temp file because the
                // result is false.
                case DialogResult.No:
                    Program.Log.Debug("No case");
                    string msg = string.Format("Data will be temporarily saved in:\n\n\"{0}\"", _lvp.TempFile);
                    Program.Log.Debug(msg);
                    MessageBox.Show(msg, "Saving temporary file",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    saved = false;
                    break;
                case DialogResult.Cancel:
                    Program.Log.Debug("Cancel case");
                    saved = null;
                    break;
                default:
                    Program.Log.Debug("Default case");
                    saved = null;
                    break;
            }
            return saved;
        }
        private delegate void SetPicCallback(PictureBox picBox, Image img);
        /// <summary>
        /// Stability images may be raised off the UI thread. In that case the method re-enters
        /// itself on the UI thread through Invoke, which blocks the caller until the image is set.
        /// </summary>
        private void UpdatePictureBoxImage(PictureBox picBox, Image img)
        {
            if (picBox.InvokeRequired)
            {
                SetPicCallback p = UpdatePictureBoxImage;
                this.Invoke(p, new object[] { picBox, img });

            }
            else
            {
                GraphicUtils.SetImage(ref picBox, (Bitmap)img);
            }
        }            
	        #endregion //Utility
            #region Events
        /// <summary>
        /// ON and PAUSE switch to PLAY and show the pause icon; PLAY switches to PAUSE and shows
        /// the play icon. OFF falls through unchanged, so the icon always shows what the next click
        /// will do.
        /// </summary>
        private void _autoRecordPlay_Click(object sender, EventArgs e)
        {
            switch (_lvp.AutoRecState)
            {
                case LiveReadingsProcessor.AutoRecordStates.ON:
                case LiveReadingsProcessor.AutoRecordStates.PAUSE:
                    _errorMessage.Text = "Auto record mode is active.";
                    _autoRecordPlay.Image = _hiRes ?
                        MyResources.GetImage("IMG_Pause_32x32") :
                        MyResources.GetImage("IMG_Pause");
                    _lvp.AutoRecState = LiveReadingsProcessor.AutoRecordStates.PLAY;
                    break;
                case LiveReadingsProcessor.AutoRecordStates.PLAY:
                    _errorMessage.Text = "Auto record mode is paused.";
                    _autoRecordPlay.Image = _hiRes ?
                        MyResources.GetImage("IMG_Play_32x32") :
                        MyResources.GetImage("IMG_Play");
                    _lvp.AutoRecState = LiveReadingsProcessor.AutoRecordStates.PAUSE;
                    break;
            }
        }
        /// <summary>
        /// Flips the dataset between 1 and 2, passes it to the processor and relabels the button.
        /// If auto-record is anything but OFF, it is forced to PAUSE, so recording into the new
        /// dataset must be resumed with the play button.
        /// </summary>
        private void butDataSet_Click(object sender, EventArgs e)
        {
            _dataSet = _dataSet == 1 ? 2 : 1;
            _lvp.ChangeDataSet(_dataSet);
            _butDataSet.UpdateText("Dataset " + _dataSet.ToString());
            _butDataSet.Enabled = false;
            _butDataSet.Enabled = true;

            if (_lvp.AutoRecState != LiveReadingsProcessor.AutoRecordStates.OFF)
            {
                _lvp.AutoRecState = LiveReadingsProcessor.AutoRecordStates.PAUSE;
                _autoRecordPlay.Image = _hiRes ? 
                    MyResources.GetImage("IMG_Play_32x32") :
                    MyResources.GetImage("IMG_Play");
                _errorMessage.Text = "Auto record mode is paused.";
            }
        }
        private void _compassView_Click(object sender, EventArgs e)
        {

        }
        private void _dwnLevel_Click(object sender, EventArgs e)
        {
            _lvp.DownWell();
        }
        private void mnuExitLiveReadings_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Clicks are ignored until EnabRecordBtnTimer_Tick clears _opening, and again once closing
        /// has begun.
        /// </summary>
        private void _recordData_Click(object sender, EventArgs e)
        {
            if (_opening)
                return;
            RecordData();
        }
        /// <summary>
        /// Passes the combo's current text, one of Digits, Volts or Degrees, to the processor.
        /// </summary>
        private void TiltUnits_TextChanged(object sender, EventArgs e)
        {
            _lvp.ChangeTiltUnits(((ComboBox)sender).Text);
            
        }
        /// <summary>
        /// Passes the up arrow to the processor's UpWell, as the down arrow does with DownWell.
        /// </summary>
        private void _upLevel_Click(object sender, EventArgs e)
        {
            _lvp.UpWell();
        }
            #endregion //Events
        #endregion //Private
        #endregion //Methods
        #region Events
    #region LiveReadings Events
        /// <summary>
        /// While _isClosing holds, each activation closes the form. Otherwise each activation
        /// strips the border and the window buttons and re-maximizes the form.
        /// </summary>
        private void LiveReadings_Activated(object sender, EventArgs e)
        {
            Program.Log.Debug("LiveReadings activated...");
            if (_isClosing)
            {
                Close();
                return;
            }
            FormBorderStyle = FormBorderStyle.None;
            ControlBox = false;
            MinimizeBox = false;
            MaximizeBox = false;
            WindowState = FormWindowState.Maximized;
        }
        /// <summary>
        /// Runs after the form is first displayed.
        /// </summary>
        private void LiveReadings_Shown(object sender, EventArgs e)
        {
            _lvp.Started();
        }
        /// <summary>
        /// Detaches both close handlers, so a disposed form receives no further Closing or Closed
        /// calls.
        /// </summary>
        private void LiveReadings_Closed(object sender, EventArgs e)
        {
            Closing -= new CancelEventHandler(LiveReadings_Closing);
            Closed -= new EventHandler(LiveReadings_Closed);
            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Before any prompt appears, this blocks recording through _opening, stops the hook, and
        /// detaches Activated and the stability event. With no recorded data, the temp file is
        /// deleted. With recorded data, the temp file is deleted when saved and kept when not
        /// saved, and a null result cancels the close and restores everything.
        /// </summary>
        private void LiveReadings_Closing(object sender, CancelEventArgs e)
        {
            labPrbStatus.Text = "Disconnecting...";
            Program.Log.Debug("LiveReadings closing...");
            _opening = true;
            _mutx.WaitOne();
            _mutx.ReleaseMutex();
            _hook.Stop();
            Program.Log.Debug("Stop the hook...");
            Activated -= new EventHandler(LiveReadings_Activated);
            _lvp.AxesStabilityUpdateEvent -= new UpdateAxesStabilityEvent(UpdateStabilityEvent);

            if (_lvp.DataRecorded)
            {
                Program.Log.Debug("Data was recorded so check saving...");
                bool? saved = SavingData();
                if (!saved.HasValue)
                {
                    Program.Log.Debug("No saving desired!");
                    // Cancel in the save prompt keeps the form open, so everything paused above is
                    // restored: recording is allowed again, Activated, the keyboard hook and the
                    // stability event are hooked back, and the status shows connected again.
                    e.Cancel = true;
                    _opening = false;
                    Activated += new EventHandler(LiveReadings_Activated);
                    _hook.Start();
                    _lvp.AxesStabilityUpdateEvent += new UpdateAxesStabilityEvent(UpdateStabilityEvent);
                    labPrbStatus.Text = "Connected";
                    return;
                }
                else if (saved == true)
                {
                    Program.Log.Debug("Data was saved so delete temp file!");
                    _lvp.DeleteTempFile();
                }
                else if (saved == false)
                {
                    Program.Log.Debug("Data not saved so don't delete temp file!");
                }
            }
            else
            {
                Program.Log.Debug("Delete temp file!");
                _lvp.DeleteTempFile();
            }
            // The probe is disconnected and the controls disposed only when the close goes ahead.
            // An ObjectDisposedException from either call is logged and ignored.
            try
            {
                _lvp.DisconnectProbe();
                DisposeAll();
                Program.Log.Debug("DisposeAll done!");
            }
            catch(ObjectDisposedException)
            {
                Program.Log.Debug("An object was already disposed!");
            }
         }
        /// <summary>
        /// Forwards the processor's stability image to the indicator, crossing to the UI thread
        /// when needed.
        /// </summary>
        private void UpdateStabilityEvent(object sender, Image img)
        {
            UpdatePictureBoxImage(_stableIndicator, img);
        }
    #endregion LiveReadings Events
        #region Menu related events
            #region Menu events
        private void menuItemCalibrateCompass_Click(object sender, EventArgs e)
        {
            // Passes the Calibrate Compass menu choice straight to the processor.
            _lvp.CalibrateCompass();
        }
        /// <summary>
        /// The item's own text holds the state: "Enable" turns on ReadCompass, unlocks the compass
        /// view and shows a message that _textKillTimer clears after five seconds. Otherwise it
        /// turns ReadCompass and ViewCompassData off, restores the inclinometer title, the A
        /// caption and the B row, and disables the view item.
        /// </summary>
        private void menuItemCompassSurvey_Click(object sender, EventArgs e)
        {
            if (((MenuItem)sender).Text.Contains("Enable"))
            {
                ((MenuItem)sender).Text = "Disable Compass Survey";
                menuItemViewCompassData.Enabled = true;
                _lvp.ReadCompass = true;
                _errorMessage.Visible = true;
                _errorMessage.Text = "Compass enabled, survey will take longer";
                _textKillTimer.Enabled = true;
            }
            else
            {
                ((MenuItem)sender).Text = "Enable Compass Survey";
                menuItemViewCompassData.Enabled = false;
                menuItemViewCompassData.Text = "View Compass Data";
                _liveDataPane.TitleText = "Live Inclinometer Data";
                _lvp.ViewCompassData = false;
                ((Label)txtBoxes[A_VAL].Tag).Text = "A:";
                ((Label)txtBoxes[B_VAL].Tag).Visible = true;
                txtBoxes[B_VAL].Visible = true;
                _lvp.ReadCompass = false;
                _errorMessage.Text = "";
            }
        }
        private void menuItemExit_Click(object sender, EventArgs e)
        {
            Program.Log.Debug("Menu->Exit clicked");
            Close();
        }
        /// <summary>
        /// The item's text decides the direction. The compass view replaces the A binding with
        /// CompassBinding, renames the caption to Heading and hides the B row; the other branch
        /// swaps back. Each binding is removed before the other is added, so the A box never holds
        /// two Text bindings.
        /// </summary>
        private void menuItemViewCompassData_Click(object sender, EventArgs e)
        {
            if (((MenuItem)sender).Text.Contains("View Compass Data"))
            {
                _liveDataPane.TitleText = "Live Compass Data";
                menuItemViewCompassData.Text = "View Inclinometer Data";
                ((Label)txtBoxes[A_VAL].Tag).Text = "Heading:";
                _lvp.ViewCompassData = true;
                txtBoxes[A_VAL].DataBindings.Remove(AxisA_Binding);
                txtBoxes[A_VAL].DataBindings.Add(CompassBinding);
                ((Label)txtBoxes[B_VAL].Tag).Visible = false;
                txtBoxes[B_VAL].Visible = false;
            }
            else
            {
                _liveDataPane.TitleText = "Live Inclinometer Data";
                menuItemViewCompassData.Text = "View Compass Data";
                ((Label)txtBoxes[A_VAL].Tag).Text = "A:";
                _lvp.ViewCompassData = false;
                txtBoxes[A_VAL].DataBindings.Remove(CompassBinding);
                txtBoxes[A_VAL].DataBindings.Add(AxisA_Binding);
                ((Label)txtBoxes[B_VAL].Tag).Visible = true;
                txtBoxes[B_VAL].Visible = true;
            }
        }
        /// <summary>
        /// Lists the *.gkn files in DataPath, leaving out temp files, and lets the user pick one to
        /// view. If asked, it loads that file, with a second confirmation when the probe named in
        /// the file differs from the current probe. Any answer other than Yes stops at that step.
        /// </summary>
        private void menuItemViewPrevSurvey_Click(object sender, EventArgs e)
        {
            // First, get all the data files, but don't include any Temp data:
            List<string> dataFilesFound = new List<string>();
            string[] foundFileList = Directory.GetFiles(_lvp.DataPath, "*.gkn");
            foreach (string foundFile in foundFileList)
            {
                if (foundFile.Contains("TempData_"))
                {}
                else
                    dataFilesFound.Add(foundFile);
            }

            if (dataFilesFound.Count == 0)
            {
                MessageBox.Show("No data files found!",
                    "Data files", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            else
            {
                Program.Log.Debug(string.Format("DataPAth: {0}, File Count: {1}", _lvp.DataPath, dataFilesFound.Count));
                //---------Load dialog with data file names:----
                LoadSurveyDataFileDlg lf = new LoadSurveyDataFileDlg(dataFilesFound.ToArray(), _lvp.Hole.Name, false);
                DialogResult res = lf.ShowDialog();
                String selFile = lf.FileSelected;
                lf.Dispose();
                //-----------------Display------------------------
                if (res != DialogResult.Yes)
                    return;
                _lvp.ViewSurveyData(selFile);

                //--------Ask if you want to load this data?-----
                res = MessageBox.Show("Would you like to load this data?", "Load previous data",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                //-Make sure it is for selected probe and load---
                if (res != DialogResult.Yes)
                    return;
                // Compares the name that GetProbe reads for the file with the current probe's
                // Name, as an exact string match.
                string probeName = _lvp.GetProbe(selFile);
                if (probeName != _lvp.Probe.Name)
                {
                    string msg = string.Format("Probe specified in data file, \"{0}\", does not match current probe, \"{1}\". {2}",
                        probeName, _lvp.Probe.Name, "Would you still like to load this data?");
                    res = MessageBox.Show(msg, "Load previous data",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (res == DialogResult.Yes)
                    {
                        LoadData(selFile);
                    }
                }
                else
                {
                    LoadData(selFile);
                }
            }
        }
            #endregion //Menu events
            #region Helper Methods
        /// <summary>
        /// Without a compass, the three compass items are removed from the menu. With one, survey
        /// and calibrate are enabled, while View Compass Data stays disabled until a compass survey
        /// is enabled.
        /// </summary>
        private void ShowHideCompassMenuItems(bool compassEnabled)
        {
            if (compassEnabled == false)
            {
                menuItem1.MenuItems.Remove(menuItemCompassSurvey);
                menuItem1.MenuItems.Remove(menuItemCalibrateCompass);
                menuItem1.MenuItems.Remove(menuItemViewCompassData);
                Program.Log.Debug("Removing menu items...");
            }
            else
            {
                menuItemCompassSurvey.Enabled = true;
                menuItemCalibrateCompass.Enabled = true;
            }
        }
        #endregion //Helper Methods 
    #endregion //Menu related events
    #region Hook events
    private void HookEvent(HookEventArgs hookEventArgs, KeyBoardInfo keyBoardInfo)
    {
        // Keys reach the hook from every window of the program, the prompts too; while _opening
        // is set no reading is recorded, as for the record buttons.
        if (_opening)
            return;
        int intScanCode = keyBoardInfo.scanCode;
        int intVKCode = keyBoardInfo.vkCode;
        // Return records and clears the LWin flag, and the arrow keys only clear it. LWin sets the
        // flag. Code 193 records only while the flag is set and the scan code is 42, then clears
        // the flag either way.
        switch (intVKCode)
        {
            case (int)Keys.Return:
                _sysKeyPressed = false;
                RecordData();
                break;
            case (int)Keys.Left:
            case (int)Keys.Up:
            case (int)Keys.Right:
            case (int)Keys.Down:
                _sysKeyPressed = false;
                break;
            case (int)Keys.LWin:
                _sysKeyPressed = true;
                break;
            case 193:
                if (_sysKeyPressed && intScanCode == 42)
                    RecordData();
                _sysKeyPressed = false;
                break;
        }
    }
    #endregion //Hook events
    #region Key events
    /// <summary>
    /// Enter and LWin each record at once, and the arrow keys do nothing. Unlike the hook and the
    /// record buttons, this handler does not check _opening.
    /// </summary>
    private void LiveReadings_KeyDown(object sender, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
            case Keys.Enter:
                RecordData();
                break;

            case Keys.Left:
            case Keys.Up:
            case Keys.Right:
            case Keys.Down:
                break;

            case Keys.LWin:
                RecordData();
                break;
        }
    }
    #endregion //Key events
    #region Timer Events
    /// <summary>
    /// Fires once, two seconds after CheckForTempData finishes: it enables recording, clears
    /// _opening and then stops its own timer.
    /// </summary>
    private void EnabRecordBtnTimer_Tick(object sender, EventArgs e)
    {
        RecordControl(true);
        _opening = false;
        _enabRecordBtnTimer.Enabled = false;
    }
    /// <summary>
    /// Fires once: it blanks the status line and stops its own timer.
    /// </summary>
    private void _textKillTimer_Tick(object sender, EventArgs e)
    {
        _errorMessage.Text = "";
        _textKillTimer.Enabled = false;
    }
    #endregion //Timer Events
    #endregion //Events
    #region Windows Dialog Code

    /// <summary>
    /// Designer fields. The menu items live under menuItem1, and the labels form the
    /// hole/probe/status block that InitControls repositions.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private Label label11;
    private Label label12;
    private Label label13;
    private Label labHoleName;
    private Label labProbeName;
    private Label labPrbStatus;
    private MenuItem menuItem1;
    private MenuItem menuItemExit;
    private MenuItem menuItemViewCompassData;
    private MenuItem menuItemViewPrevSurvey;
    public MenuItem menuItemCompassSurvey;
    private MenuItem menuItemCalibrateCompass;
    private MenuItem menuItem2;
    
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Only the designer container is disposed here; the hand-built controls are released by
        // DisposeAll during closing.
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        menuItem1 = new System.Windows.Forms.MenuItem();
        menuItemCompassSurvey = new System.Windows.Forms.MenuItem();
        menuItemViewCompassData = new System.Windows.Forms.MenuItem();
        menuItemViewPrevSurvey = new System.Windows.Forms.MenuItem();
        menuItemCalibrateCompass = new System.Windows.Forms.MenuItem();
        menuItemExit = new System.Windows.Forms.MenuItem();
        label11 = new System.Windows.Forms.Label();
        label12 = new System.Windows.Forms.Label();
        label13 = new System.Windows.Forms.Label();
        labHoleName = new System.Windows.Forms.Label();
        labProbeName = new System.Windows.Forms.Label();
        labPrbStatus = new System.Windows.Forms.Label();
        menuItem2 = new System.Windows.Forms.MenuItem();
        SuspendLayout();
        //
        // mainMenu1
        //
        mainMenu1.MenuItems.Add(menuItem1);
        //
        // menuItem1
        //
        menuItem1.MenuItems.Add(menuItemCompassSurvey);
        menuItem1.MenuItems.Add(menuItemCalibrateCompass);
        menuItem1.MenuItems.Add(menuItemViewCompassData);
        menuItem1.MenuItems.Add(menuItemViewPrevSurvey);
        menuItem1.MenuItems.Add(menuItem2);
        menuItem1.MenuItems.Add(menuItemExit);
        menuItem1.Text = "Menu";
        //
        // menuItemCompassSurvey
        //
        menuItemCompassSurvey.Text = "Enable Compass Survey";
        menuItemCompassSurvey.Click += new System.EventHandler(menuItemCompassSurvey_Click);
        //
        // menuItemViewCompassData
        //
        menuItemViewCompassData.Text = "View Compass Data";
        menuItemViewCompassData.Click += new System.EventHandler(menuItemViewCompassData_Click);
        //
        // menuItemViewPrevSurvey
        //
        menuItemViewPrevSurvey.Text = "View Previous Survey Data";
        menuItemViewPrevSurvey.Click += new System.EventHandler(menuItemViewPrevSurvey_Click);
        //
        // menuItemCalibrateCompass
        //
        menuItemCalibrateCompass.Text = "Calibrate Compass";
        menuItemCalibrateCompass.Click += new System.EventHandler(menuItemCalibrateCompass_Click);
        //
        // menuItemExit
        //
        menuItemExit.Text = "Exit Live Readings";
        menuItemExit.Click += new System.EventHandler(menuItemExit_Click);
        //
        // label11
        //
        label11.Location = new System.Drawing.Point(40, 218);
        label11.Name = "label11";
        label11.Size = new System.Drawing.Size(71, 17);
        label11.Text = "Hole Name:";
        label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        //
        // label12
        //
        label12.Location = new System.Drawing.Point(32, 235);
        label12.Name = "label12";
        label12.Size = new System.Drawing.Size(79, 17);
        label12.Text = "Probe Name:";
        label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        //
        // label13
        //
        label13.Location = new System.Drawing.Point(32, 252);
        label13.Name = "label13";
        label13.Size = new System.Drawing.Size(79, 17);
        label13.Text = "Probe Status:";
        label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        //
        // labHoleName
        //
        labHoleName.Location = new System.Drawing.Point(117, 218);
        labHoleName.Name = "labHoleName";
        labHoleName.Size = new System.Drawing.Size(59, 16);
        labHoleName.Text = "label1";
        //
        // labProbeName
        //
        labProbeName.Location = new System.Drawing.Point(117, 235);
        labProbeName.Name = "labProbeName";
        labProbeName.Size = new System.Drawing.Size(54, 18);
        labProbeName.Text = "label2";
        //
        // labPrbStatus
        //
        labPrbStatus.Location = new System.Drawing.Point(117, 252);
        labPrbStatus.Name = "labPrbStatus";
        labPrbStatus.Size = new System.Drawing.Size(67, 17);
        labPrbStatus.Text = "label3";
        //
        // menuItem2
        //
        menuItem2.Text = "-";
        //
        // LiveReadings
        //
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScroll = true;
        ClientSize = new System.Drawing.Size(257, 268);
        Controls.Add(this.labPrbStatus);
        Controls.Add(this.labProbeName);
        Controls.Add(this.labHoleName);
        Controls.Add(this.label13);
        Controls.Add(this.label12);
        Controls.Add(this.label11);
        KeyPreview = true;
        MinimizeBox = false;
        Name = "LiveReadings";
        Text = "Live Readings";
        ResumeLayout(false);
    }

    #endregion
    //*****************************************************************************
    }
}
