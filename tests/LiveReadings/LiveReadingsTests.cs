/*
 * Drives LiveReadingsProcessor and the LiveReadings window against a device process that start.sh
 * runs on a pseudo-terminal port in the test's temp folder, then reads the survey files back
 * through FileData and DataParser. Each test object builds its own configuration in that folder:
 * one workspace, project "Demo Project", hole H1 and probe library "Lib", with the manager handed
 * to a new Program. Open must run first, because it adds the probe and saves the preferences that
 * StartDevice, New, Connect and Window read. Connect and Window store the processor in _lrp and
 * StartDevice stores the device pid, so Dispose can disconnect the processor, kill the device and
 * delete the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Caltetix_Lib.Hardware;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Models;
using GK_604_IRA;
using GK_604_IRA.View.Tables;
using GK_604D_LiveRdgs2.Model;
using Xunit;
using static Tests.TestApp;

namespace Tests.LiveReadings
{
    /// <summary>
    /// The live-readings program's jobs through LiveReadingsProcessor and the device stand-in (the test
    /// process needs LD_PRELOAD=stubs/remote-module/libptymodem.so), and the survey files it writes as
    /// the IRA's FileData reads them. Hole H1 of "Demo Project": feet, starting level 10, interval 2.
    /// The stand-in reads A about 1234 and B about -456 digits.
    /// </summary>
    public class LiveReadingsTests : IDisposable
    {
        /// <summary>
        /// Lets the raw table's decimal text parse the same way under any current culture.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly string _temp = TempFolder("lr-");
        private readonly WorkspaceManager _mgr;
        /// <summary>
        /// Created with an empty path and filled in by the constructor before the project takes it.
        /// </summary>
        private readonly HoleConfig _hole = new HoleConfig("");
        private readonly ProbeLibConfig _lib;
        /// <summary>
        /// Full path of the probe most recently added by Open; a second Open in the same test
        /// replaces it.
        /// </summary>
        private string _probe;
        /// <summary>
        /// Pid of the device process; 0 means none was started, so Dispose skips the kill.
        /// </summary>
        private int _device;
        /// <summary>
        /// Only Connect and Window set this, so processors made with New alone are never
        /// disconnected by Dispose.
        /// </summary>
        private LiveReadingsProcessor _lrp;

        public LiveReadingsTests()
        {
            // Starting level 10 and interval 2 give the levels the tests trace: 10, 8, 6 and so on
            // down to 0.
            _mgr = NewConfiguration(_temp);
            ProjectConfig project = AddProject(AddWorkspace(_mgr, "WS", _temp + "WS"), "Demo Project");
            _hole.Name = "H1";
            _hole.Increment = 2;
            _hole.InitialDepth = 10;
            project.AddHole(_hole);
            _lib = AddProbeLib(_mgr, "Lib", _temp + "Lib");
            // Code that reaches the manager through Program sees this test's configuration.
            NewProgram().WorkspaceMgr = _mgr;
            UseAppData(_temp);
        }

        public void Dispose()
        {
            // The processor is disconnected first, while the device still runs, and only then is
            // the device killed by pid.
            if (_lrp != null) _lrp.DisconnectProbe();
            if (_device != 0) Process.GetProcessById(_device).Kill();
            // The recursive delete removes the workspace, library, Config.xml, temp surveys and
            // the port and pid files together.
            Directory.Delete(_temp, true);
        }

        /// <summary>Adds probe "P1" of type to the library as the hole's probe and saves the preferences ("key=value").</summary>
        private void Open(ProbeType type, params string[] prefs)
        {
            ProbeConfig probe = new ProbeConfig("");
            probe.Name = "P1";
            probe.Type = type;
            _lib.AddProbe(probe);
            _probe = probe.FullPath;
            _hole.ProbeID = probe.Id;
            _hole.save();
            // Points the saved port at the path StartDevice uses; a "LastComPort=" entry in prefs
            // overrides this, because prefs are applied afterwards.
            _mgr.Preferences.LastComPort = _temp + "rm";
            // Each entry is split at '=', so a value containing a second '=' is cut there, and an
            // entry without '=' throws.
            foreach (string p in prefs) _mgr.Preferences.SetPreference(p.Split('=')[0], p.Split('=')[1]);
            _mgr.SavePreferences();
        }

        private LiveReadingsProcessor New(string probePath)
        {
            // Config.xml in the temp folder is the file that Open's SavePreferences wrote.
            return new LiveReadingsProcessor(probePath, _hole.FullPath, _temp + "Config.xml", "9.9");
        }

        /// <summary>Starts the stand-in with the probe's type on the port _temp + "rm".</summary>
        private void StartDevice([CallerFilePath] string here = "")
        {
            // Fails at once with a clear assertion when the test process was started without the
            // preload library.
            Assert.Contains("libptymodem.so", Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "");
            // CallerFilePath supplies this source file's path at compile time, so start.sh is
            // located relative to the source tree, not the build output.
            string start = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "../../stubs/remote-module/start.sh"));
            // The type is read back from the saved probe configuration, so Open must have run and
            // saved the probe first.
            int type = (int)ProbeConfig.createFromConfiguration(_probe).Type;
            // Waits for the script to exit; by then the script has written the device's pid next
            // to the port as "rm.pid".
            Process.Start(new ProcessStartInfo("sh", "\"" + start + "\" -p " + _temp + "rm -t " + type) { UseShellExecute = false }).WaitForExit();
            _device = int.Parse(File.ReadAllText(_temp + "rm.pid"));
        }

        /// <summary>Starts the stand-in and connects.</summary>
        private LiveReadingsProcessor Connect(string probePath)
        {
            StartDevice();
            _lrp = New(probePath);
            // No window runs here: the processor then raises its events on its reading thread.
            SynchronizationContext.SetSynchronizationContext(null);
            // ConnectProbe returns false when it connects; the start test shows it returning true
            // once the connection is given up.
            Assert.False(_lrp.ConnectProbe());
            return _lrp;
        }

        /// <summary>Starts the stand-in and opens the live-readings window (not shown yet).</summary>
        private GK_604D_LiveRdgs2.View.LiveReadings Window()
        {
            StartDevice();
            // Constructing the window already connects. That is why Window starts the device
            // before the form is built.
            GK_604D_LiveRdgs2.View.LiveReadings form = new GK_604D_LiveRdgs2.View.LiveReadings(_probe, _hole.FullPath, _temp + "Config.xml", "9.9");
            // Reads the window's private processor field so Dispose and the tests can use it.
            _lrp = Get<LiveReadingsProcessor>(form, "_lvp");
            return form;
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls up to 100 times at 50 ms, about five seconds, then checks once more so the
            // assertion reports the final state.
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
            Assert.True(done());
        }

        [Fact]
        public void Start_WithoutAChosenProbeConnectsTheHolesProbeOnTheSavedPort()
        {
            Open(ProbeType.Inclinometer);
            // The path lies inside the library but names no probe that was added, so the processor
            // must fall back to the hole's probe.
            LiveReadingsProcessor lrp = Connect(_lib.FullPath + "???");
            Assert.Equal(_hole.ProbeID, lrp.Probe.Id);
            Assert.Equal(_lib.FullPath, lrp.ProbeLibPath);
            // The module reads about 1234, so a window of ±40 digits (1194 to 1274) allows for
            // noise.
            Assert.InRange(int.Parse(lrp.GageA_Read), 1194, 1274);
        }

        [Fact]
        public void Start_TheIraWaitsWhileConnectingUntilTheWindowIsShownOrTheConnectionFails()
        {
            // The port preference points at a path where no device runs, so this first connection
            // cannot succeed.
            Open(ProbeType.Inclinometer, "LastComPort=" + _temp + "none");
            string marker = _lib.FullPath + "connecting.txt";
            bool failed = false;
            // Cancel at the reconnect dialog ends the attempt, and ConnectProbe then returns true.
            Answering(() => failed = New(_probe).ConnectProbe(), Press("Cancel"));
            Assert.True(failed);
            Assert.False(File.Exists(marker));
            // Adds a second probe and saves the working port again, so the window below connects.
            Open(ProbeType.Inclinometer);
            GK_604D_LiveRdgs2.View.LiveReadings form = Window();
            // The marker exists while the window has been built but not yet shown.
            Assert.True(File.Exists(marker));
            form.Show();
            Assert.False(File.Exists(marker));
            // Every test that opens a window stops its key hook before disposing it.
            Get<HookKeys>(form, "_hook").Stop();
            form.Dispose();
        }

        [Fact]
        public void Start_OnAPortThatDoesNotAnswerAsksForAnotherAndStoresTheOneThatAnswers()
        {
            Open(ProbeType.Inclinometer, "LastComPort=" + _temp + "none");
            Answering(() => Connect(_probe), f =>
            {
                // The port box is filled before Retry so the second attempt uses the working path.
                f.Controls.OfType<TextBox>().First().Text = _temp + "rm";
                Press("Retry")(f);
            });
            // The working port is read back from Config.xml, which shows the processor saved it.
            Assert.Equal(_temp + "rm", WorkspaceManager.GetPreferences(_temp, "Config.xml").LastComPort);
        }

        [Fact]
        public void Start_AMissingOrOtherProbeEndsTheProgramAfterItsMessage()
        {
            Open(ProbeType.Inclinometer);
            // other keeps the first probe; after the second Open the hole points at the new one,
            // so other no longer matches the hole.
            string other = _probe;
            Open(ProbeType.Inclinometer);
            Form missing = null, mismatch = null;
            // Clicks the first button of the message form.
            Action<Form> ok = f => f.Controls.OfType<Button>().First().PerformClick();
            // The probe path names a folder that was never added to the library.
            Answering(() => missing = new GK_604D_LiveRdgs2.View.LiveReadings(_lib.FullPath + "S0/", _hole.FullPath, _temp + "Config.xml", ""), ok);
            Answering(() => mismatch = new GK_604D_LiveRdgs2.View.LiveReadings(other, _hole.FullPath, _temp + "Config.xml", ""), ok);
            // Both windows end up disposed once their messages are acknowledged.
            Assert.True(missing.IsDisposed && mismatch.IsDisposed);
        }

        [Fact]
        public void Exit_CancelAtTheSavePromptKeepsTheWindowConnectedWithKeysAndStability()
        {
            Open(ProbeType.Inclinometer);
            GK_604D_LiveRdgs2.View.LiveReadings form = Window();
            form.Show();
            // The recording leaves unsaved data, so closing the window raises the save prompt.
            _lrp.RecordData();
            Answering(() => form.Close(), Press("Cancel"));
            HookKeys hook = Get<HookKeys>(form, "_hook");
            Assert.False(form.IsDisposed);
            Assert.Equal("Connected", Get<Label>(form, "labPrbStatus").Text);
            // Reads Application's private message_filters list to check that the window's hook is
            // still registered after Cancel.
            Assert.Contains(hook, ((System.Collections.IList)typeof(Application).GetField("message_filters", Any).GetValue(null)).OfType<HookKeys>());
            // The window is still among the handlers of the processor's stability event.
            Assert.Contains(form, Get<Delegate>(_lrp, "AxesStabilityUpdateEvent").GetInvocationList().Select(d => d.Target));
            hook.Stop();
            form.Dispose();
        }

        [Fact]
        public void LiveReadings_FollowTheModuleAndStabilityIsShownAsThePreferenceSays()
        {
            Open(ProbeType.Inclinometer, "StableIndicator=Visual Only", "StableFilter=2");
            LiveReadingsProcessor lrp = Connect(_probe);
            int changes = 0;
            System.Drawing.Image shown = null;
            lrp.GageA_ReadChanged += (s, e) => changes++;
            lrp.AxesStabilityUpdateEvent += (s, img) => shown = img;
            // Passes after more than two A-reading changes and at least one stability image.
            WaitFor(() => changes > 2 && shown != null);
            Assert.True(lrp.StabilityCheck);
        }

        [Fact]
        public void Recording_FillsBothDatasetsAtTheLevelWithTheirSumsAndStepsUp()
        {
            Open(ProbeType.Inclinometer);
            LiveReadingsProcessor lrp = Connect(_probe);
            // Recording at level 10 moves the level to 8.0, 10 minus the interval 2.
            lrp.RecordData();
            Assert.Equal("8.0", lrp.Level);
            string a1 = lrp.Hist_A1;
            lrp.DownWell();
            lrp.ChangeDataSet(2);
            lrp.RecordData();
            // The sums shown for the level must equal the two datasets' readings added, and A1
            // must stay as first recorded.
            Assert.Equal(int.Parse(a1) + int.Parse(lrp.Hist_A2), int.Parse(lrp.Hist_A1_Plus_A2));
            Assert.Equal(int.Parse(lrp.Hist_B1) + int.Parse(lrp.Hist_B2), int.Parse(lrp.Hist_B1_Plus_B2));
            Assert.Equal(a1, lrp.Hist_A1);
        }

        [Fact]
        public void AutoRecord_PlayRecordsStableReadingsLevelByLevelUntilPaused()
        {
            Open(ProbeType.Inclinometer, "AutoRecord=Enable", "StableFilter=2");
            LiveReadingsProcessor lrp = Connect(_probe);
            // With AutoRecord=Enable the processor starts in ON; PLAY is what starts recording.
            Assert.Equal(LiveReadingsProcessor.AutoRecordStates.ON, lrp.AutoRecState);
            lrp.AutoRecState = LiveReadingsProcessor.AutoRecordStates.PLAY;
            // Level 6.0 means two stable readings were recorded, at 10 and at 8.
            WaitFor(() => lrp.Level == "6.0");
            lrp.AutoRecState = LiveReadingsProcessor.AutoRecordStates.PAUSE;
            // The first sleep lets a recording already under way finish. The level must then stay
            // unchanged for the next 700 ms.
            Thread.Sleep(300);
            string level = lrp.Level;
            Thread.Sleep(700);
            Assert.Equal(level, lrp.Level);
        }

        [Fact]
        public void HookKeys_ReportsKeyDownMessagesWithTheirScanCode()
        {
            HookKeys hook = new HookKeys();
            int reported = 0;
            hook.HookEvent += (e, key) => reported = key.vkCode * 1000 + key.scanCode;
            // 0x101 and 0x100 are the Windows key-up and key-down messages; lParam carries scan
            // code 28 in bits 16–23, and the down message sets repeat count 1.
            Message up = Message.Create(IntPtr.Zero, 0x101, (IntPtr)Keys.Return, (IntPtr)(28 << 16));
            Message down = Message.Create(IntPtr.Zero, 0x100, (IntPtr)Keys.Return, (IntPtr)(28 << 16 | 1));
            hook.PreFilterMessage(ref up);
            Assert.Equal(0, reported);
            // The hook returns false, so the key-down message is not swallowed.
            Assert.False(hook.PreFilterMessage(ref down));
            // Keys.Return is 13, so the handler's 13 × 1000 + 28 gives 13028; the key-up left it
            // at 0.
            Assert.Equal(13028, reported);
        }

        [Fact]
        public void TempData_KeepsEveryRecordingAndIsLoadedAtTheNextStart()
        {
            Open(ProbeType.Inclinometer);
            LiveReadingsProcessor lrp = Connect(_probe);
            // The temp file must exist before the recording, or the recording is not kept in it.
            lrp.CreateTempFile();
            lrp.RecordData();
            Assert.Equal(_hole.FullPath + "data" + Path.DirectorySeparatorChar + "TempData_P1.gkn", lrp.TempFile);
            Assert.Equal(1, new FileData(lrp.TempFile).Readings);
            LiveReadingsProcessor next = New(_probe);
            // Loading into a new processor restores the recorded data. The file still holds one
            // reading, not a copy of it.
            next.LoadTempData(lrp.TempFile);
            Assert.True(next.DataRecorded);
            Assert.Equal(lrp.Hist_A1, next.Hist_A1);
            Assert.Equal(1, new FileData(next.TempFile).Readings);
        }

        [Fact]
        public void TempData_TheEnterThatAnswersItsPromptRecordsNothing()
        {
            Open(ProbeType.Inclinometer);
            // Leaves a temp file behind so the window's start finds it and prompts.
            New(_probe).CreateTempFile();
            Message enter = Message.Create(IntPtr.Zero, 0x100, (IntPtr)Keys.Return, (IntPtr)(28 << 16 | 1));
            GK_604D_LiveRdgs2.View.LiveReadings form = null;
            Answering(() => form = Window(), f =>
            {
                // The key reaches the program's hook while the prompt is up.
                ((System.Collections.IList)typeof(Application).GetField("message_filters", Any).GetValue(null)).OfType<HookKeys>().Last().PreFilterMessage(ref enter);
                Press("No")(f);
            }, Press("No"));
            // Neither the Enter key nor the answers to the two prompts recorded a reading.
            Assert.False(_lrp.DataRecorded);
            Get<HookKeys>(form, "_hook").Stop();
            form.Dispose();
        }

        [Fact]
        public void Saving_WritesASurveyThatFileDataReadsFinishedAsThePreferenceSays()
        {
            // The preference makes levels without readings be saved as NaN.
            Open(ProbeType.Inclinometer, "SurveyComplete=NaN(s)");
            LiveReadingsProcessor lrp = Connect(_probe);
            lrp.RecordData();
            lrp.RecordData();
            // The name has no extension; the file is read back as H1_001.gkn.
            lrp.SaveData(lrp.DataPath, "H1_001", false);
            FileData fd = new FileData(lrp.DataPath + "H1_001.gkn");
            Assert.Equal(new object[] { "feet", "Demo Project", "H1", "P1", "H1_001.gkn", 6 },
                new object[] { fd.Units, fd.Project, fd.Hole, fd.Probe, fd.Name, fd.Readings });
            // The six levels run from the starting level 10 down to 0 in steps of 2.
            Assert.Equal(new float[] { 10, 8, 6, 4, 2, 0 }, fd.Levels);
            // Only the first two levels were recorded, so the third already holds NaN.
            Assert.Equal(new[] { false, false, true }, fd.AplusVals.Take(3).Select(float.IsNaN));
            Assert.NotNull(fd.HoleCfg);
        }

        [Fact]
        public void SaveData_GivesTheNameTheExtensionAndTheMarkThatTellsFileDataTheFormat()
        {
            Open(ProbeType.Tilt);
            LiveReadingsProcessor lrp = New(_probe);
            // No connection is needed to save. "Tiltmeter" gets the hole name as prefix, and
            // "x.gkn" gets the mark before its extension.
            lrp.SaveData(_temp, "Tiltmeter", false);
            lrp.SaveData(_temp, "x.gkn", false);
            Assert.True(new FileData(_temp + "H1_Tiltmeter.gkn").IsTiltData);
            Assert.True(new FileData(_temp + "x_Tiltmeter.gkn").IsTiltData);
        }

        [Fact]
        public void SaveAs_AsksAboutTheFileThatTheChosenNameIsWrittenUnderBeforeReplacingIt()
        {
            Open(ProbeType.Tilt);
            GK_604D_LiveRdgs2.View.LiveReadings form = Window();
            _lrp.RecordData();
            // Makes a file already sit under the name the offered "Tiltmeter" turns into.
            File.WriteAllText(_lrp.DataPath + "H1_Tiltmeter.gkn", "earlier survey");
            // "Tiltmeter" as offered is written as "H1_Tiltmeter.gkn": No keeps it, and Cancel leaves the data in the temp file.
            List<string> seen = Answering(() => Call(form, "SavingData"), Press("Yes"), Press("Save"), Press("No"), Press("Cancel"), Press("OK"));
            Assert.Contains("H1_Tiltmeter.gkn already exists.\nDo you want to replace it?", seen);
            // Answering No keeps the earlier file's content.
            Assert.Equal("earlier survey", File.ReadAllText(_lrp.DataPath + "H1_Tiltmeter.gkn"));
            Get<HookKeys>(form, "_hook").Stop();
            form.Dispose();
        }

        [Fact]
        public void PreviousSurvey_TellsItsProbeAndLoadsIntoTheSurvey()
        {
            Open(ProbeType.Inclinometer);
            LiveReadingsProcessor lrp = Connect(_probe);
            lrp.RecordData();
            // A name that already ends in .gkn is kept as given.
            lrp.SaveData(lrp.DataPath, "H1_001.gkn", false);
            LiveReadingsProcessor next = New(_probe);
            // GetProbe reads the probe name from the saved file without loading it.
            Assert.Equal("P1", next.GetProbe(lrp.DataPath + "H1_001.gkn"));
            next.LoadSurveyData(lrp.DataPath + "H1_001.gkn");
            Assert.True(next.DataRecorded);
            Assert.Equal(lrp.Hist_A1, next.Hist_A1);
        }

        [Fact]
        public void Compass_HeadingIsRecordedIntoACompassSurveyAndCalibrationReachesTheModule()
        {
            Open(ProbeType.Spiral);
            LiveReadingsProcessor lrp = Connect(_probe);
            Assert.True(lrp.HasCompass);
            lrp.RecordData();
            // "Compass" is saved as H1_Compass.gkn.
            lrp.SaveData(lrp.DataPath, "Compass", false);
            FileData fd = new FileData(lrp.DataPath + "H1_Compass.gkn");
            Assert.True(fd.IsCompassData);
            // The heading is accepted within 10 degrees either side of 123.4.
            Assert.InRange(fd.CompassVals[0], 113.4f, 133.4f);
            // The module connection is a private field of the processor.
            object rm = typeof(LiveReadingsProcessor).GetField("_rm", Any).GetValue(lrp);
            string reply = null;
            // The polling waits while the dialog is open, so the module's answer to the stop stays the last line.
            Answering(() => lrp.CalibrateCompass(), Press("Start"), f =>
            {
                Press("Done")(f);
                // Gives the module 200 ms to answer the stop before its last reply is read.
                Thread.Sleep(200);
                reply = ((GK_Lib.Connections.RemoteModuleConnection)rm).ProbeResponse;
            });
            Assert.Equal("CAL DONE", reply);
        }

        [Fact]
        public void Tiltmeter_UnitsAreKeptInTheProbeAndItsFileIsReadByTheRawTable()
        {
            Open(ProbeType.TWO_AXIS_VM);
            LiveReadingsProcessor lrp = Connect(_probe);
            // The unit is saved in the probe's configuration, and a prblib.sav file is left in the
            // library.
            lrp.ChangeTiltUnits("Degrees");
            Assert.Equal("Degrees", ProbeConfig.createFromConfiguration(_probe).TiltUnits);
            Assert.True(File.Exists(_lib.FullPath + "prblib.sav"));
            lrp.RecordData();
            lrp.ChangeDataSet(2);
            // One recording in each dataset counts as a single reading in the saved file.
            lrp.RecordData();
            lrp.SaveData(lrp.DataPath, "Tiltmeter", false);
            FileData fd = new FileData(lrp.DataPath + "H1_Tiltmeter.gkn");
            Assert.Equal(new object[] { true, "degrees", 1 }, new object[] { fd.IsTiltData, fd.Units, fd.Readings });
            // asin(1.234 V / 5 V) is 14.3 degrees.
            string[] raw = new DataParser(fd, null, new bool[4]).ParseRawFileData(0).Split(',');
            Assert.Equal(5, raw.Length);
            Assert.InRange(double.Parse(raw[1], Inv), 13.5, 15);
        }

        [Fact]
        public void BackInTheIra_TheExplorerPortAndChangedProbeLibraryAreReloadedOnceStarted()
        {
            Open(ProbeType.Inclinometer);
            // Program must count the workspace as loaded, or Activated does not reach the reload.
            typeof(Program).GetField("_workspaceLoaded", Any).SetValue(Program.Instance, true);
            MainForm1 form = new MainForm1();
            typeof(Program).GetField("_mainForm", Any).SetValue(null, form);
            form.CurrentHole = _hole;
            FieldInfo inLiveReadings = typeof(MainForm1).GetField("_inLiveReadings", Any);
            // Marks the IRA as waiting for the live-readings program.
            inLiveReadings.SetValue(form, true);
            WorkspaceConfig before = _mgr.CurrentWorkspace;
            File.WriteAllText(_lib.FullPath + "connecting.txt", "");
            // While connecting.txt exists, Activated reloads nothing and the workspace object
            // stays the same.
            typeof(MainForm1).GetMethod("MainForm1_Activated", Any).Invoke(form, new object[] { form, EventArgs.Empty });
            Assert.Same(before, _mgr.CurrentWorkspace);
            File.Delete(_lib.FullPath + "connecting.txt");
            // An empty prblib.sav and a new port in Config.xml are what the live-readings program
            // leaves when it changes the library and the port.
            File.WriteAllText(_lib.FullPath + "prblib.sav", "");
            XElement config = XElement.Load(_temp + "Config.xml");
            config.Element("Preferences").SetElementValue("LastComPort", "/dev/ttyS7");
            config.Save(_temp + "Config.xml");
            typeof(MainForm1).GetMethod("MainForm1_Activated", Any).Invoke(form, new object[] { form, EventArgs.Empty });
            Assert.NotSame(before, _mgr.CurrentWorkspace);
            // After the reload, prblib.sav is deleted and the waiting flag is cleared.
            Assert.False(File.Exists(_lib.FullPath + "prblib.sav") || (bool)inLiveReadings.GetValue(form));
            Assert.Equal("/dev/ttyS7", typeof(MainForm1).GetField("_myCom", Any).GetValue(form));
            // System Configuration > Save writes these preferences.
            Assert.Equal("/dev/ttyS7", _mgr.Preferences.LastComPort);
            form.Dispose();
        }
    }
}
