/*
 * Tests Program's start-up against an application data folder that each test gets empty and
 * deletes afterwards. On an empty folder, loadWorkspaceConfiguration creates Config.xml and
 * Conversions.xml and returns false; choices made afterwards are written by ExitApplication, and a
 * second Program's LoadConfigurations restores them. Further tests cover the cancelled first-run
 * workspace choice, a missing configuration, and preference defaults and their reread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Caltetix_Lib.Workspace.AppPrefs;
using Caltetix_Lib.Workspace.Manager;
using GK_604_IRA;
using Xunit;
using static Tests.TestApp;

namespace Tests.Start
{
    /// <summary>
    /// The start job: Program creates the configuration on an empty application data folder, the
    /// first-run choices are saved on exit, and the next start loads them without asking.
    /// </summary>
    public class StartTests : IDisposable
    {
        private readonly string _appData;

        public StartTests()
        {
            _appData = TempFolder("start-");
            Directory.CreateDirectory(_appData);
            // Program and the workspace manager then look for their files in this folder.
            UseAppData(_appData);
        }

        public void Dispose()
        {
            Directory.Delete(_appData, true);
        }

        private static bool LoadWorkspaceConfiguration(Program program)
        {
            // The method is private, so it is invoked through reflection.
            return (bool)typeof(Program).GetMethod("loadWorkspaceConfiguration", Any).Invoke(program, null);
        }

        [Fact]
        public void FirstRunChoicesAreSavedOnExitAndLoadedAtTheNextStart()
        {
            Program first = NewProgram();
            // Returns false when the configuration had to be created instead of loaded.
            Assert.False(LoadWorkspaceConfiguration(first));
            Assert.True(File.Exists(_appData + "Config.xml"));
            Assert.True(File.Exists(_appData + "Conversions.xml"));

            // What the first-run workspace and probe library dialogs leave behind.
            WorkspaceManager mgr = first.WorkspaceMgr;
            AddWorkspace(mgr, "Site A");
            mgr.SetCurrentWorkspace("Site A");
            mgr.CurrentProbLib = AddProbeLib(mgr, "Lib 1");
            mgr.Preferences.LastHoleId = "H1234";
            // The choices only reach the files through ExitApplication.
            first.ExitApplication();

            Program second = NewProgram();
            second.LoadConfigurations();
            Assert.True(second.WorkspaceLoaded);
            Assert.NotSame(mgr, second.WorkspaceMgr);
            // The second start creates a new manager, which is now the shared instance.
            Assert.Same(second.WorkspaceMgr, WorkspaceManager.getInstance());
            Assert.Equal("Site A", second.WorkspaceMgr.CurrentWorkspace.Name);
            Assert.Equal("Lib 1", second.WorkspaceMgr.CurrentProbLib.Name);
            Assert.Equal("H1234", second.WorkspaceMgr.Preferences.LastHoleId);
        }

        [Fact]
        public void FirstRunWithTheWorkspaceChoiceCancelledEndsTheLoadWithoutAskingForALibrary()
        {
            Program program = NewProgram();
            // Cancel answers the workspace dialog; the library answers stay unused, which
            // Assert.Single confirms.
            List<string> seen = Answering(program.LoadConfigurations, Press("Cancel"), Fill("Lib 1"), Press("Select"));
            Assert.Single(seen);
            Assert.False(program.WorkspaceLoaded);
        }

        [Fact]
        public void AMissingConfigurationLoadsAsNothing()
        {
            // With neither file present, the result is null rather than an empty configuration.
            Assert.Null(WorkspaceManager.initializeConfiguration(_appData + "Config.xml", _appData + "Conversions.xml"));
        }

        [Fact]
        public void PreferencesKeepDefaultsUntilSetAndAreReadBackFromConfigXml()
        {
            WorkspaceManager mgr = NewConfiguration(_appData);
            Assert.Equal("", mgr.Preferences.LastComPort);
            // An unset preference returns the default the caller passes.
            Assert.Equal("Newest first", mgr.Preferences.GetPreference("exportPath", "Newest first"));

            mgr.Preferences.LastComPort = "/tmp/remote-module";
            mgr.Preferences.SetPreference("StableFilter", "9");
            mgr.SavePreferences();

            Preferences reread = WorkspaceManager.GetPreferences(_appData, "Config.xml");
            Assert.Equal("/tmp/remote-module", reread.LastComPort);
            // The saved "9" wins over the default "7".
            Assert.Equal("9", reread.GetPreference("StableFilter", "7"));
        }
    }
}
