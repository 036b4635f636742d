/*
 * Runs RemoteModuleConnection, several MainForm1 handlers, TerminalWindow and SystemConfigDialog
 * against device processes started by start.sh on random pseudo-terminal paths. Each test holds
 * its Device in a using block, so the process is killed and its port and pid files are removed
 * even when an assertion fails. Device options seen here are -t for the probe type, -s for the
 * serial, -m for the model and -f for the firmware text. Dialogs are answered on the test thread
 * by a local Answering that hooks Application.Idle. MainForm1 is built without its constructor, so
 * a handler runs with only its port set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Models;
using GK_604_IRA;
using GK_604_IRA.View.Utils;
using GK_Lib.Connections;
using Xunit;
using static Tests.TestApp;

namespace Tests.RemoteModule
{
    /// <summary>
    /// The remote module jobs against the device stand-in. The test process needs
    /// LD_PRELOAD=stubs/remote-module/libptymodem.so (set for dotnet test, see the README).
    /// </summary>
    public class RemoteModuleTests
    {
        /// <summary>The stand-in started by start.sh on a temp path; killed on Dispose.</summary>
        private sealed class Device : IDisposable
        {
            /// <summary>
            /// The random name keeps two devices in one test apart; the pid file is written next to
            /// it as Port + ".pid".
            /// </summary>
            public readonly string Port = Path.Combine(Path.GetTempPath(), "rm-" + Path.GetRandomFileName());
            public readonly int Pid;

            public Device(string args = "", [CallerFilePath] string here = "")
            {
                Assert.Contains("libptymodem.so", Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "");
                string start = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "../../stubs/remote-module/start.sh"));
                // The extra args are passed to start.sh unchanged; the pid file exists once the
                // script exits.
                Process.Start(new ProcessStartInfo("sh", "\"" + start + "\" -p " + Port + " " + args) { UseShellExecute = false }).WaitForExit();
                Pid = int.Parse(File.ReadAllText(Port + ".pid"));
            }

            public void Dispose()
            {
                Process.GetProcessById(Pid).Kill();
                // The port file and the pid file are both removed after the process is killed.
                File.Delete(Port);
                File.Delete(Port + ".pid");
            }
        }

        /// <summary>
        /// Runs run on this thread and answers each modal form it shows with the next answer;
        /// returns each form's message (its first label, or a message box's text).
        /// </summary>
        private static List<string> Answering(Action run, params Action<Form>[] answers)
        {
            List<string> seen = new List<string>();
            List<Form> done = new List<Form>();
            EventHandler idle = (s, e) =>
            {
                // Idle fires while a modal dialog's loop waits, so the newest visible form not yet
                // answered is the one showing.
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && !done.Contains(x));
                // Once every answer is used, later forms stay open; with no answers nothing is
                // touched.
                if (null == f || done.Count == answers.Length) return;
                done.Add(f);
                // The text is taken before the answer runs, because the answer may close the form.
                seen.Add(IsMessageBox(f, out string msg) ? msg : f.Controls.OfType<Label>().First().Text);
                // The nth form shown gets the nth answer.
                answers[done.Count - 1](f);
            };
            Application.Idle += idle;
            try
            {
                run();
            }
            finally
            {
                // Unhooked in finally, so a throwing run does not leave the handler on later
                // tests.
                Application.Idle -= idle;
            }
            return seen;
        }

        /// <summary>Enters port into the ReConnectDialog's port box, then presses Retry.</summary>
        private static Action<Form> Retry(string port)
        {
            return f =>
            {
                f.Controls.OfType<TextBox>().First().Text = port;
                Press("Retry")(f);
            };
        }

        /// <summary>MainForm1 without its window: these handlers use only its port.</summary>
        private static MainForm1 MainForm(string port)
        {
            // Skipping the constructor builds no window or controls, and SuppressFinalize keeps
            // the finalizer off this half-built object.
            MainForm1 form = (MainForm1)FormatterServices.GetUninitializedObject(typeof(MainForm1));
            GC.SuppressFinalize(form);
            typeof(MainForm1).GetField("_myCom", Any).SetValue(form, port);
            return form;
        }

        [Fact]
        public void Connect_IdentifiesModuleAndProbe()
        {
            // As the asserts show, -t 2 gives ProbeType.Spiral and -s, -m and -f give the serial,
            // model and firmware text.
            using (Device device = new Device("-t 2 -s 777 -m M-9 -f \"FW VER 3.3\""))
            {
                RemoteModuleConnection rm = new RemoteModuleConnection("", null, device.Port, true);
                rm.StartProbeConnection();
                Assert.True(rm.RM_Status == ProbeStatus.CONNECTED && rm.IsConnected);
                Assert.Equal(new object[] { ProbeType.Spiral, "777", "M-9", "FW VER 3.3" },
                    new object[] { rm.CurrentProbe.Type, rm.SerialNumber, rm.ModelNumber, rm.FirmwareVersion });
                rm.SendCommand("V", true);
                // The reply arrives asynchronously, so the test waits 250 ms before reading
                // ProbeResponse.
                System.Threading.Thread.Sleep(250);
                Assert.Equal("RM VER 1.04", rm.ProbeResponse);
                rm.Close();
                Assert.False(rm.IsConnected);
            }
        }

        [Fact]
        public void Connect_WrongPortOrNoAnswer_StaysDisconnected()
        {
            using (Device device = new Device())
            {
                // The port with "x" appended does not exist, so the connection cannot open.
                RemoteModuleConnection rm = new RemoteModuleConnection("", null, device.Port + "x", true);
                rm.StartProbeConnection();
                Assert.False(rm.IsConnected);
                // A stopped device: the port opens but nothing answers the identify command.
                Process.Start("kill", "-STOP " + device.Pid).WaitForExit();
                // The port is passed again explicitly, this time to the real but stopped device.
                rm.StartProbeConnection(device.Port);
                Assert.True(rm.RM_Status == ProbeStatus.DISCONNECTED && !rm.IsConnected);
            }
        }

        [Fact]
        public void ConnectToRM_AsksForAnotherPortUntilCancel()
        {
            using (Device device = new Device())
            {
                RemoteModuleConnection rm = null;
                // The saved port with "x" fails, Retry with "y" fails and names that port in the
                // second dialog, and Retry with the real port connects.
                List<string> seen = Answering(() => rm = (RemoteModuleConnection)Call(MainForm(device.Port + "x"), "ConnectToRM"),
                    Retry(device.Port + "y"), Retry(device.Port));
                Assert.StartsWith("The remote module does not answer on port " + device.Port + "y.", seen[1]);
                Assert.True(rm.IsConnected);
                rm.Close();
                // Cancel after one failed retry makes ConnectToRM return null.
                Answering(() => rm = (RemoteModuleConnection)Call(MainForm(device.Port + "x"), "ConnectToRM"), Retry(device.Port + "y"), Press("Cancel"));
                Assert.Null(rm);
            }
        }

        [Fact]
        public void TerminalWindow_SendsTypedCommandAndShowsReply()
        {
            using (Device device = new Device())
            {
                TextBox output;
                using (TerminalWindow terminal = new TerminalWindow(device.Port))
                {
                    Assert.True(terminal.Connected);
                    output = terminal.Controls.OfType<TextBox>().First(t => t.ReadOnly);
                    terminal.Controls.OfType<TextBox>().First(t => !t.ReadOnly).Text = "V";
                    // The Enter handler is called directly with a null sender, as a key press in
                    // the input box would.
                    Call(terminal, "_input_KeyDown", null, new KeyEventArgs(Keys.Enter));
                    // The command is echoed after "> " and followed by the module's reply, each on
                    // its own line.
                    Assert.Equal("> V" + Environment.NewLine + "RM VER 1.04" + Environment.NewLine, output.Text);
                }
            }
        }

        [Fact]
        public void About_RemoteModuleStatus_ShowsProbeFromModule()
        {
            using (Device device = new Device("-s 4242 -m 6100D-X"))
            {
                List<string> seen = Answering(() => Call(MainForm(device.Port), "menuAppAbout_Click", null, EventArgs.Empty),
                    Press("Remote Module Status"), Press("Yes"), Press("OK"));
                Assert.Contains("Caltetix, all rights reserved.\nVersion: 1.0.0.0", seen[0]);
                // Battery and temperature vary, so only their digit patterns are matched; serial
                // and model come from -s and -m.
                Assert.Matches(@"^Remote module version:\n\tRM VER 1.04\nProbe firmware version: \n\tVER 2.10\n"
                    + @"Battery voltage: \n\t7\.\d\d\nProbe temperature: \n\t\d\d\.\d\d °C\n"
                    + @"Probe serial number: \n\t4242\nProbe model number: \n\t6100D-X$", seen[2]);
            }
        }

        [Fact]
        public void About_AnalogModule_ShowsShortStatus()
        {
            using (Device device = new Device("-t 0 -f \"RM ANALOG VER 1.01\""))
            {
                List<string> seen = Answering(() => Call(MainForm(device.Port), "menuAppAbout_Click", null, EventArgs.Empty),
                    Press("Remote Module Status"), Press("Yes"), Press("OK"));
                // With -t 0 the status shows only the module version and battery voltage.
                Assert.Matches(@"^Remote module version: \n\tVER 1.01\nBattery voltage: \n\t7\.\d\d$", seen[2]);
            }
        }

        [Fact]
        public void UploadProbeSettings_SendsGageCommandsToMatchingProbe()
        {
            using (Device device = new Device("-s 10234"))
            {
                // The serial argument matches the device's -s 10234, so the upload goes through.
                Assert.True((bool)Call(MainForm(device.Port), "UploadProbeSettings", "A2", "B0.5", "10234"));
                RemoteModuleConnection rm = new RemoteModuleConnection("", null, device.Port, true);
                rm.StartProbeConnection();
                // The stand-in scales its readings (A about 1234, B about -456) by the uploaded factors.
                Assert.True(rm.ReadGages() && rm.GageA > 2300 && rm.GageB > -250);
                rm.Close();
            }
        }

        [Fact]
        public void UploadProbeSettings_MismatchOrAnalogProbe_RefusesWithMessage()
        {
            using (Device digital = new Device("-s 10234"), analog = new Device("-t 0 -s 10234"))
            {
                bool uploaded = true;
                // The serial 999 does not match the device's 10234.
                List<string> seen = Answering(() => uploaded = (bool)Call(MainForm(digital.Port), "UploadProbeSettings", "A2", "B2", "999"), Press("OK"));
                // |= keeps uploaded false only if both calls return false.
                seen.AddRange(Answering(() => uploaded |= (bool)Call(MainForm(analog.Port), "UploadProbeSettings", "A2", "B2", "10234"), Press("OK")));
                Assert.False(uploaded);
                Assert.Equal(new[] { "Configuration does not match attached probe. Settings will not be uploaded!",
                    "Settings cannot be uploaded to an analog probe!" }, seen);
            }
        }

        [Fact]
        public void SystemConfig_SavesPreferencesUnlessSoundsAreEqual()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sc-" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            NewConfiguration(folder);
            using (SystemConfigDialog dlg = new SystemConfigDialog())
            {
                Func<string, ComboBox> box = name => (ComboBox)typeof(SystemConfigDialog).GetField(name, Any).GetValue(dlg);
                box("_stableIndication").Text = "Visual/Audible";
                // Equal stable and unstable sounds make Save show an error and keep the dialog
                // open.
                box("_stableSound").Text = box("_unstableSound").Text = "Boing";
                List<string> seen = Answering(() => Press("Save")(dlg), Press("OK"));
                Assert.Equal(new[] { "\"Unstable Sound\" must be different than \"Stable Sound\"!" }, seen);
                box("_unstableSound").Text = "Unstable";
                Press("Save")(dlg);
            }
            Caltetix_Lib.Workspace.AppPrefs.Preferences saved = WorkspaceManager.GetPreferences(folder, "Config.xml");
            // The stored sound values are file names, not the text shown in the boxes.
            Assert.Equal("Visual/Audible boing2.wav Unstable.wav", saved.GetPreference("StableIndicator", "")
                + " " + saved.GetPreference("StableSound", "") + " " + saved.GetPreference("UnstableSound", ""));
            Directory.Delete(folder, true);
        }
    }
}
