using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Threading;

using GK_Lib.Dialogs;

using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Configuration;

using NLog;


namespace GK_604_IRA
{
    public class Program
    {
        private Program()
        {
            Log.Debug("Instantiating Program class");
            _workspaceLoaded = false;
            
        }
        public void LoadConfigurations()
        {
            if (loadWorkspaceConfiguration())
            {
                if (WorkspaceMgr.ProbeLibrarys != null && WorkspaceMgr.ProbeLibrarys.Count > 0)
                    _workspaceLoaded = true;
                else
                {
                    // The splash is closed before any dialog so the splash does not cover
                    // the selection dialog; each branch that shows a dialog does this first.
                    Splash.CloseSplash();
                    _workspaceLoaded = ShowProbeLibSelection(true);
                }
            }
            else
            {
                try
                {
                    if (null == WorkspaceMgr)
                    {
                        Splash.CloseSplash();
                        _workspaceLoaded = ShowWorkspaceSelection(true);
                    }
                    else
                    {
                        string[] wsNames = WorkspaceMgr.WorkspaceNames;
                        if (wsNames != null && wsNames.Length > 0)
                        {
                            // With no current workspace but some known names, the first listed
                            // workspace is taken without asking the user.
                            WorkspaceMgr.SetCurrentWorkspace(wsNames[0]);
                            _workspaceLoaded = true;
                        }
                        else
                        {
                            Splash.CloseSplash();
                            _workspaceLoaded = ShowWorkspaceSelection(true);
                        }
                        // This check runs after a workspace was just chosen or set, so a missing
                        // probe library still prompts; its result overwrites the workspace result,
                        // so cancelling here leaves the load marked failed. A cancelled workspace
                        // choice ends the load before it.
                        if (_workspaceLoaded && (WorkspaceMgr.ProbeLibrarys == null || WorkspaceMgr.ProbeLibrarys.Count == 0))
                        {
                            Splash.CloseSplash();
                            _workspaceLoaded = ShowProbeLibSelection(true);
                        }
                    }
                }
                catch (Exception ex        )
                {
                    Log.Debug("Exception in 'Program' constructor: " + ex.Message);
                    Splash.CloseSplash();
                    MessageBox.Show("Problems Initializing Workspace: " + ex.Message, "Initialization error");
                    // Setting this flag makes Main skip both the "Problem loading workspace"
                    // message and the main window, so the application simply ends.
                    _programInitException = true;
                }
            }
        }

        // This returns true if a new workspace was selected, false if cancelled.
        public bool ShowWorkspaceSelection(bool firstTime)
        {
            WorkspaceSelectionDialog dlg = new WorkspaceSelectionDialog("SELSAVIO-604D", firstTime);
            DialogResult rslt = dlg.ShowDialog();
            dlg.Dispose();
            if (rslt == DialogResult.Cancel) return (false);

            return (true);
        }
        // This returns true if a new sensor lib was selected, false if cancelled.
        public bool ShowProbeLibSelection(bool firstTime)
        {
            // The dialog receives this Program instance, presumably to act on WorkspaceMgr.
            GK_604_IRA.Configuration.ProbeLibrarySelectionDialog dlg = new GK_604_IRA.Configuration.ProbeLibrarySelectionDialog(this, firstTime);
            DialogResult rslt = dlg.ShowDialog();
            dlg.Dispose();
            if (rslt == DialogResult.Cancel) return (false);

            return (true);
        }
        private bool loadWorkspaceConfiguration()
        {
            bool bRv = false;

            string strConfigFile;
            string strConvFile;

            strConfigFile = Program.ApplicationDataFolder + "Config.xml";
            strConvFile = Program.ApplicationDataFolder + "Conversions.xml";


            try
            {
                // Tries to load the existing configuration first; if that yields null, a new
                // configuration is created at the same paths. Returns true only when a current
                // workspace ends up set.
                WorkspaceMgr = WorkspaceManager.initializeConfiguration(strConfigFile, strConvFile);
                if (null == WorkspaceMgr)
                {
                    Log.Debug("Failed to initialize configuration. Try creating a new one.");
                    WorkspaceMgr = WorkspaceManager.createNewConfiguration(strConfigFile, strConvFile);
                }
                if (WorkspaceMgr != null)
                {
                    if (null != WorkspaceMgr.CurrentWorkspace)
                    {
                        Log.Debug("Loaded workspaces - good to go!");
                        return (true);
                    }
                }
            }
            catch (CaltetixConfigurationException gcEx)
            {
                Log.Error("Error starting application: " + gcEx.Message);
            }
            return (bRv);
        }
        public void ExitApplication()
        {
            try
            {
                // Saves the workspace, then the probe library, then preferences; an exception from
                // an earlier save skips the later ones. Only configuration exceptions are caught,
                // so a null current workspace or probe library throws out of this method.
                WorkspaceMgr.CurrentWorkspace.save();
                WorkspaceMgr.CurrentProbLib.save();
                WorkspaceMgr.SavePreferences();
                Log.Debug("Workspace saved on exit");
            }
            catch (CaltetixConfigurationException gce)
            {
                Log.Error("Error exiting application - failed to save workspace: ", gce);
            }
        }
        [MTAThread]
        static void Main()
        {
            _program = new Program();
            // The thread is never started, the splash shows on this thread; SplashThread only tells
            // the callers of Splash.CloseSplash that a splash was shown.
            _program._splashThread = new Thread(new ThreadStart(Splash.CreateSplash));
            Splash.CreateSplash();

            // Load all the configuration data
            _program.LoadConfigurations();

            if (null != _program && !_program.ProgramInitException)
            {
                if (!_program.WorkspaceLoaded)
                {
                    // Resets the cursor so the wait cursor is not left showing behind the message
                    // box.
                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                    MessageBox.Show("Problem loading workspace!", "SELSAVIO-604D IRA Launch");
                }
                else
                {
                    // Install the global UI exception handler.
                    AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);

                    _mainForm = new MainForm1();
                    // Blocks until the main form closes.
                    Application.Run(_mainForm);
                }
            }
        }
        // Handler for all unhandled exceptions.
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so a non-Exception value falls to the else
            // branch.
            Exception ex = e.ExceptionObject as Exception;
            if (null != ex)
            {
                Program.Log.Error("OnUnhandledException fired! " + ex.Message);
                string msg = ex.Message;
                msg = "";
            }
            else
            {
                Program.Log.Error("OnUnhandledException fired for unknown reasons!");
            }
        }


        public static string ApplicationDataFolder
        {
            get { return _commonAppDataFolder; }
        }


        public string FolderSeperator
        {
            get { return _folderSeperator; }
        }

        public static Program Instance { get { return _program; } }
        public static NLog.Logger Log { get { return _logger; } }
        public static MainForm1 MainForm { get { return _mainForm; } }

        public bool ProgramInitException { get { return _programInitException; } }
        /// <summary>
        /// Example: "\Application Data\Caltetix\SELSAVIO-604D\Workspaces\", again ending in a
        /// separator.
        /// </summary>
        public static string SharedWorkspacesFolder { get { return _commonAppDataFolder + "Workspaces" + _folderSeperator; } }
        public static string SharedProbeLibFolder { get { return _commonAppDataFolder + "Probe Libraries" + _folderSeperator; } }
        public System.Threading.Thread SplashThread { get { return _splashThread; } }
        public bool WorkspaceLoaded { get { return _workspaceLoaded; } }
        public Caltetix_Lib.Workspace.Manager.WorkspaceManager WorkspaceMgr
        {
            get { return (_workspaceManager); }
            set { _workspaceManager = value; }
        }
        public string AppName { get { return (_appName); } set { _appName = value; } }
        /// <summary>
        /// Uses the assembly Location, the file path of the executable (CodeBase is a file:// URI on
        /// the desktop); its directory is returned.
        /// </summary>
        public string AppExeFolder { get { return (Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)); } }

        /// <summary>
        /// Runs before Main, so the logger and folder paths are ready when the instance constructor
        /// logs.
        /// </summary>
        static Program()
        {
            _folderSeperator = Path.DirectorySeparatorChar.ToString();
            // With a backslash separator this gives "\Application Data\Caltetix\SELSAVIO-604D\",
            // an absolute path ending in a separator, so file names can be appended directly as in
            // "Config.xml".
            _commonAppDataFolder = _folderSeperator
                + "Application Data"
                + _folderSeperator
                + "Caltetix"
                + _folderSeperator
                + "SELSAVIO-604D"
                + _folderSeperator
                ;
            _logger = NLog.LogManager.GetLogger("*");
            _mainForm = null;
            _program = null;

        }

        #region For private use/data.

        private static string _folderSeperator;
        private static string _commonAppDataFolder;
        private static NLog.Logger _logger;
        private static MainForm1 _mainForm;

        private bool _workspaceLoaded = false;
        private bool _programInitException = false;
        /// <summary>
        /// The name is stored with surrounding quote characters included.
        /// </summary>
        private string _appName = "\"SELSAVIO-604D IRA\"";
        private Caltetix_Lib.Workspace.Manager.WorkspaceManager _workspaceManager = null;
        private Thread _splashThread = null;
        private static Program _program;

        #endregion
    }
}
