/*
 * Main window of the application. It lays out a logo, a project-explorer tree of the workspace
 * with its projects, holes and probe library, and labels for the current probe, current hole and
 * connection status, with menus that drive everything else. The constructor reads the last COM
 * port, then InitControls builds the labels, calls CreateProjectExplorer and restores the last
 * probe and hole from preferences; Load then closes the splash. Menu handlers import and export
 * through ImportExport, edit tree elements through property dialogs, and reach the remote module
 * over the serial port via ConnectToRM. Starting live readings launches a separate executable and
 * sets _inLiveReadings, which the Activated handler consumes to reload the workspace from disk.
 * Closing writes the current port, hole and probe back into preferences.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Text;
using System.Diagnostics;
using System.IO;


using GK_Lib.Dialogs;
using GK_Lib.Resources;
using CaltetixConfigurationException = Caltetix_Lib.Workspace.Configuration.CaltetixConfigurationException;
using GK_Lib.utils;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.AppPrefs;
using Caltetix_Lib.ImporterExporter;
using GK_Lib.Connections;
using Caltetix_Lib.Workspace.Models;
using GK_Lib.Settings.Workspace;
using GK_Lib.Settings.Project;
using GK_Lib.Settings.Probe;
using GK_604_IRA.View.Utils;
using GK_604_IRA.Settings.Hole;
using GK_604_IRA.Settings.ProbeLibrary;
using GK_604_IRA.View;
using GK_604_IRA.View.Dialog;
using GK_Lib.Serial;

namespace GK_604_IRA
{
    /// <summary>
    /// Class for SELSAVIO-604D IRA
    /// </summary>
    public class MainForm1 : GK_Lib.Dialogs.DialogBase
    {

        //-------------------------
        //...Constructor and Fields
        //-------------------------

        public MainForm1()
        {
            // _pad is scaled once here, before InitializeComponent and InitControls, because every
            // later layout step adds it as an already-scaled pixel gap.
            this._pad = this.ScaleY(this._pad);

            // Must run before InitControls, which sets images on pictureBox1 and pictureBox2 and
            // enables menu items that only exist once this has created them.
            InitializeComponent();

            // An empty saved port leaves _myCom at its field initializer, so a first start still
            // has a port to try.
            string prefCom = WorkspaceManager.getInstance().Preferences.LastComPort;
            this._myCom = (prefCom == "") ? _myCom : prefCom;

            // 
            //  Initialize all the controls for this form.
            // 
            this.InitControls();

            //Activated Event
            this.Activated += new EventHandler(MainForm1_Activated);
        }

        /// <summary>
        /// Vertical gap between stacked controls; CreateProjectExplorer and InitControls add or
        /// subtract it when placing the tree and the rows below it.
        /// </summary>
        int _pad = 5;
        /// <summary>
        /// Created by CreateProjectExplorer. Most menu handlers read its current selection (hole,
        /// probe, project or node) before falling back to the form's own current hole or probe.
        /// </summary>
        GK_604_IRA.View.ProjectExplorer _projectExplorer = null;
        /// <summary>
        /// Closed in Form1_Closing when it is not null.
        /// </summary>
        SerialPortConnection _myConnection = null;
        /// <summary>
        /// Returned by IsConnected.
        /// </summary>
        bool _isConnected = false;
        /// <summary>
        /// Set when the live-readings executable is started and cleared in MainForm1_Activated once
        /// the workspace has been reloaded, so one reload follows each launch.
        /// </summary>
        bool _inLiveReadings = false;
        /// <summary>
        /// True until the first activation, which then resets the wait cursor that InitControls
        /// turned on.
        /// </summary>
        bool _startUp = true;
        /// <summary>
        /// IsAnalogRM compares this with ProbeType.NONE.
        /// </summary>
        ProbeType _currentPrbType = (ProbeType)100;



        /// <summary>
        /// Title label above the tree; its Bottom is where the tree starts.
        /// </summary>
        System.Windows.Forms.Label _explorerTitle = null;
        /// <summary>
        /// Value label for the probe name; the CurrentProbe setter keeps its Text in step.
        /// </summary>
        System.Windows.Forms.Label _currentPrbName = new Label();
        /// <summary>
        /// Value label for the hole name; the CurrentHole setter keeps its Text in step.
        /// </summary>
        System.Windows.Forms.Label _currentHoleName = new Label();
        /// <summary>
        /// Connection status text: "Connecting." at start-up, "Disconnected" on every activation
        /// and "Connecting..." when live readings are launched.
        /// </summary>
        System.Windows.Forms.Label _currentStatus = new Label();
        /// <summary>
        /// Serial port used by ConnectToRM and the terminal window. It is replaced when the user
        /// enters another port in the reconnect dialog or after live readings, and saved to
        /// preferences on closing.
        /// </summary>
        String _myCom = "COM5:";
        /// <summary>
        /// Appended directly after the version number in the About text.
        /// </summary>
        String _betaStr = "";

        private volatile System.Threading.Mutex _mutx = new System.Threading.Mutex();

        /// <summary>
        /// Backing field for CurrentHole; Form1_Closing saves its Id as the last hole.
        /// </summary>
        private HoleConfig _currentHole = null;
        public HoleConfig CurrentHole
        {
            get { return this._currentHole; }
            // Assigning null clears the hole label; any other value shows the hole's Name.
            set
            {
                this._currentHole = value;
                this._currentHoleName.Text = (null != this._currentHole) ? this._currentHole.Name : "";
            }
        }

        /// <summary>
        /// Backing field for CurrentProbe; Form1_Closing saves its Id, and menuAppLiveRead_Click
        /// passes its FullPath to the live-readings program.
        /// </summary>
        private ProbeConfig _currentProbe = null;
        public ProbeConfig CurrentProbe
        {
            get { return this._currentProbe; }
            // As with CurrentHole, null empties the probe label.
            set
            {
                this._currentProbe = value;
                this._currentPrbName.Text = (null != this._currentProbe) ? this._currentProbe.Name : "";
            }
        }

        /// <summary>
        /// True only when the stored probe type equals ProbeType.NONE, the value the upload and
        /// status code treats as an analog probe.
        /// </summary>
        public bool IsAnalogRM
        {
            get { return (this._currentPrbType == ProbeType.NONE); }
        }

        public bool IsConnected
        {
            get { return this._isConnected; }
        }

        /// <summary>
        /// Reads and writes the Enabled state of the Live Readings menu item directly.
        /// </summary>
        public bool LiveReadingsEnableDisable
        {
            get { return this.menuAppLiveRead.Enabled; }
            set { this.menuAppLiveRead.Enabled = value; }
        }

        /// <summary>
        /// Read-only access to the tree; it stays null if CreateProjectExplorer was never called.
        /// </summary>
        public GK_604_IRA.View.ProjectExplorer ProjectExplorer
        {
            get { return this._projectExplorer; }
        }

        /// <summary>
        /// Builds the explorer title and tree below the logo. A missing workspace or probe library
        /// first forces the user to pick one; the splash is closed before so the dialog is
        /// not hidden behind it. The workspace picked here is handed back through config.
        /// </summary>
        private void CreateProjectExplorer(ref WorkspaceConfig config)
        {
            //Add Logo Bitmap
            GraphicUtils.SetImage(ref this.pictureBox2, (Bitmap)MyResources.GetImage("IMG_Caltetix_Logo"));
            // Stretching fits the logo image into the designer-sized box.
            this.pictureBox2.SizeMode = PictureBoxSizeMode.StretchImage;

            //Add Explorer Title to Form
            System.Windows.Forms.Label lblExpTitle = new Label();
            lblExpTitle.Text = "Project Explorer:";
            lblExpTitle.TextAlign = ContentAlignment.TopLeft;
            lblExpTitle.Visible = true;
            lblExpTitle.Left = this.ScaleX(5);
            // The title sits one pad below the logo and takes the logo's width.
            lblExpTitle.Top = this.pictureBox2.Bottom + this._pad;
            lblExpTitle.ForeColor = System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(103375));
            lblExpTitle.Height = this.ScaleY(15);
            lblExpTitle.Width = this.pictureBox2.Width;
            this._explorerTitle = lblExpTitle;
            this.Controls.Add(this._explorerTitle);

            //Load project explorer
            Caltetix_Lib.Workspace.Configuration.ProbeLibConfig prbLib = Program.Instance.WorkspaceMgr.CurrentProbLib;
            // A null config means no workspace is current yet, so the user is asked to choose one.
            if (null == config)
            {
                if (null != Program.Instance.SplashThread) Splash.CloseSplash();
                // A false result shows the warning and asks the form to close.
                if (!Program.Instance.ShowWorkspaceSelection(false))
                {
                    MessageBox.Show("Problems loading Workspace!", "Invalid Workspace",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation,
                            MessageBoxDefaultButton.Button1);
                    this.Close();
                }

                // Whatever workspace the selection made current is written back through the ref
                // parameter for InitControls to use.
                config = Program.Instance.WorkspaceMgr.CurrentWorkspace;
            }
            // The probe library is checked independently of the workspace branch above.
            if (null == prbLib)
            {
                if (null != Program.Instance.SplashThread) Splash.CloseSplash();
                if (!Program.Instance.ShowProbeLibSelection(false))
                {
                    MessageBox.Show("Problems loading Probe Library!", "Invalid Probe Library",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button1);
                    // Form1 quits if the probe library selection is cancelled without setting 
                    // the curent probelib_folder path

                    this.Close();
                }
                // Re-read after the dialog so the tree is built with the newly chosen library.
                prbLib = Program.Instance.WorkspaceMgr.CurrentProbLib;
            }

            // The tree gets the workspace, the probe library and the base form's _hiRes flag.
            this._projectExplorer = new GK_604_IRA.View.ProjectExplorer(config, prbLib, this._hiRes);
            this._projectExplorer.Top = this._explorerTitle.Bottom;
            this._projectExplorer.Left = this.ScaleX(5);
            this._projectExplorer.ForeColor = System.Drawing.Color.DarkBlue;
            this._projectExplorer.Visible = true;

            this.Controls.Add(this._projectExplorer);
            // Width leaves ScaleX(10) in total, matching the ScaleX(5) left offset on each side.
            this._projectExplorer.Width = this.Width - this.ScaleX(10);
            // Height is what remains after the logo, the title, two label rows (probe/hole and
            // status, both sized like _currentPrbName) and three pads. For example, a height of
            // 268 with a 37 logo, 15 title, 15 labels and pad 5 gives 268 - (37 + 15 + 30 + 15) =
            // 171. This depends on InitControls setting _currentPrbName.Height before calling
            // here.
            this._projectExplorer.Height = this.Height - (this.pictureBox2.Height + this._explorerTitle.Height + this._currentPrbName.Height * 2 + (3 * this._pad));


        }

        /// <summary>
        /// Opens the properties dialog for the explorer's current display kind and relabels the
        /// tree node when the name changed. The name is recorded before the dialog and compared
        /// after it, so only a real rename touches the node text. The old name is returned, or ""
        /// for an unmatched kind, which does nothing. Each case casts currentNode.Tag to its own
        /// config type, so the tag must match the displaying string.
        /// </summary>
        private string EditConfigElement(string displaying, TreeNode currentNode, TreeNode parentNode)
        {
            string modifiedItem = "";

            switch (displaying)
            {
                // Workspace, project and probe library nodes carry a type prefix in their text;
                // hole and probe nodes show the bare name.
                case "Workspace":
                    modifiedItem = ((WorkspaceConfig)currentNode.Tag).Name;
                    using (WorkspacePropertiesDialog wsPropDlg = new WorkspacePropertiesDialog((WorkspaceConfig)currentNode.Tag, currentNode))
                    {
                        wsPropDlg.ShowDialog();
                        if (((WorkspaceConfig)currentNode.Tag).Name != modifiedItem)
                        {
                            currentNode.Text = "Workspace: " + ((WorkspaceConfig)currentNode.Tag).Name;
                        }
                    }
                    break;

                case "Project":
                    modifiedItem = ((ProjectConfig)currentNode.Tag).Name;
                    using (ProjectPropertiesDialog projPropDlg = new ProjectPropertiesDialog((ProjectConfig)currentNode.Tag, currentNode))
                    {
                        projPropDlg.ShowDialog();
                        if (((ProjectConfig)currentNode.Tag).Name != modifiedItem)
                        {
                            currentNode.Text = "Project: " + ((ProjectConfig)currentNode.Tag).Name;
                        }
                    }
                    break;

                case "Hole":
                    modifiedItem = ((HoleConfig)currentNode.Tag).Name;
                    // The hole dialog gets the parent node rather than the hole's own node.
                    using (HolePropertiesDialog holePropDlg = new HolePropertiesDialog((HoleConfig)currentNode.Tag, parentNode))
                    {
                        holePropDlg.ShowDialog();
                        if (((HoleConfig)currentNode.Tag).Name != modifiedItem)
                        {
                            currentNode.Text = ((HoleConfig)currentNode.Tag).Name;
                        }
                        // After a hole is edited, the form's current probe becomes the probe that
                        // the hole's ProbeID names in the current probe library, even when only
                        // the name changed.
                        this.CurrentProbe = WorkspaceManager.getInstance().CurrentProbLib.GetProbe(((HoleConfig)currentNode.Tag).ProbeID);
                    }
                    break;

                case "Probe":
                    ProbeConfig probe = (ProbeConfig)currentNode.Tag;
                    modifiedItem = probe.Name;
                    // The pending-upload flag is copied out before the dialog is disposed, and the
                    // upload questions run after it has closed.
                    bool uploadPending = false;
                    using (ProbePropertiesDialog probePropDlg = new ProbePropertiesDialog(parentNode, probe))
                    {
                        probePropDlg.ShowDialog();
                        if (probe.Name != modifiedItem)
                        {
                            currentNode.Text = probe.Name;
                        }
                        uploadPending = probePropDlg.UploadPending;
                    }
                    if (uploadPending)
                    {
                        // The upload starts only after the user confirms the probe is attached;
                        // answering No just reports that nothing was sent.
                        DialogResult dr = MessageBox.Show("Is probe, \"" + probe.Name + "\", connected to the Remote Module and is the blue indicator on the Remote Module blinking?",
                                "Uploading to probe...",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button1);
                        if (dr == DialogResult.No)
                        {
                            MessageBox.Show("Settings will not be uploaded to probe.", "Upload aborted", 
                                    MessageBoxButtons.OK, 
                                    MessageBoxIcon.Exclamation, 
                                    MessageBoxDefaultButton.Button1);
                        }
                        else
                        {
                            // UploadProbeSettings shows its own message for an analog probe or a
                            // serial mismatch, so only success is reported here.
                            if (UploadProbeSettings(probe.GageCommandA, probe.GageCommandB, probe.SerialNumber))
                            {
                                MessageBox.Show("Settings uploaded for probe, " + probe.Name, "Upload complete",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1);
                            }
                        }
                    }
                    break;

                case "Probe Library":
                    modifiedItem = ((ProbeLibConfig)currentNode.Tag).Name;
                    using (ProbeLibPropertiesDialog prbLibPropDlg = new ProbeLibPropertiesDialog((ProbeLibConfig)currentNode.Tag, currentNode))
                    {
                        prbLibPropDlg.ShowDialog();
                        if (((ProbeLibConfig)currentNode.Tag).Name != modifiedItem)
                        {
                            currentNode.Text = "Probe Library: " + ((ProbeLibConfig)currentNode.Tag).Name;
                        }
                    }
                    break;

                default:
                    break;
            }
            // A full collection is forced after each dialog has been disposed.
            System.GC.Collect();
            return modifiedItem;
        }


        /// <summary>
        /// Builds everything below the designer controls: caption and value labels for probe, hole
        /// and status, the project explorer between them, and the saved probe and hole from
        /// preferences. The steps are ordered: label heights must exist before
        /// CreateProjectExplorer sizes the tree, and the rows are placed only afterwards because
        /// they sit below the tree's Bottom.
        /// </summary>
        private void InitControls()
        {
            // Starts with the disconnected image; MainForm1_Activated hides the box on every
            // activation.
            GraphicUtils.SetImage(ref this.pictureBox1, (Bitmap)MyResources.GetImage("IMG_PRB_DISCONNECT"));
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;

            // The wait cursor stays on until the first activation resets it through _startUp.
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            Label lblPrb = new System.Windows.Forms.Label();
            lblPrb.Text = "Probe: ";
            this.Controls.Add(lblPrb);
            lblPrb.Height = this.ScaleY(15);
            // Label width is measured from its text so the value label can start right after it.
            // One Graphics measures the three labels and is released after the last.
            Graphics g = this.CreateGraphics();
            lblPrb.Width = (int)(g.MeasureString(lblPrb.Text, this.Font).Width);

            System.Windows.Forms.Label lblHole = new System.Windows.Forms.Label();
            lblHole.Text = "Hole: ";
            this.Controls.Add(lblHole);
            lblHole.Height = this.ScaleY(15);
            lblHole.Width = (int)(g.MeasureString(lblHole.Text, this.Font).Width);

            this._currentPrbName.Height = this.ScaleY(15);
            // Each value label gets half the form width minus its caption and a margin; for
            // example, width 240, caption 40 and margin 5 give 120 - 45 = 75.
            this._currentPrbName.Width = this.Width / 2 - (lblPrb.Width + this.ScaleX(5));

            this._currentHoleName.Height = this.ScaleY(15);
            this._currentHoleName.Width = (this.Width / 2) - (lblHole.Width + this.ScaleX(5));

            //Initializes project explorer...
            WorkspaceConfig config = Program.Instance.WorkspaceMgr.CurrentWorkspace;
            // The explorer is built only when the program reports a loaded workspace; the ref lets
            // CreateProjectExplorer replace a null config with the user's choice.
            if (Program.Instance.WorkspaceLoaded) this.CreateProjectExplorer(ref config);


            // The probe row starts half a pad below the tree, and the hole caption shares its Top
            // at the horizontal midpoint.
            lblPrb.Location = new System.Drawing.Point(this.ScaleX(5), (this._projectExplorer.Bottom + (this._pad / 2)));
            lblPrb.ForeColor = System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(103375));

            lblHole.Location = new System.Drawing.Point(this.Width / 2, lblPrb.Top);
            lblHole.ForeColor = System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(103375));

            this.Controls.Add(this._currentPrbName);
            this.Controls.Add(this._currentHoleName);

            // The last probe id is looked up across every probe library. The first library
            // containing it wins, and if none does the probe stays null and its label empty.
            string savId = Program.Instance.WorkspaceMgr.Preferences.LastProbeId;

            using (var probelibraries = Program.Instance.WorkspaceMgr.ProbeLibrarys.GetEnumerator())
            {
                while (probelibraries.MoveNext())
                {
                    var prbLib = probelibraries.Current;
                    if (prbLib.ContainsProbe(savId))
                    {
                        this.CurrentProbe = prbLib.GetProbe(savId);
                        this._currentPrbName.Text = this.CurrentProbe.Name;
                        break;
                    }
                }
            }

            // The saved hole id is searched project by project; the first project with a matching
            // hole supplies CurrentHole and the loop stops.
            ProjectConfig[] projects = config.getProjects();
            savId = Program.Instance.WorkspaceMgr.Preferences.LastHoleId;
            string holeProjectId = "";
            HoleConfig lastHole = null;
            foreach (ProjectConfig project in projects)
            {
                lastHole = project.FindHole(savId);
                if (lastHole != null)
                {
                    this.CurrentHole = lastHole;
                    this._currentHoleName.Text = lastHole.Name;
                    holeProjectId = project.Id;
                    break;
                }
            }
            // Value labels are placed right after their captions only now, once the captions have
            // their final positions.
            this._currentPrbName.Location = new System.Drawing.Point(lblPrb.Right, lblPrb.Top);
            this._currentHoleName.Location = new System.Drawing.Point(lblHole.Right, lblHole.Top);

            //Initializes connection label and configures connection form...
            System.Windows.Forms.Label lblStatus = new System.Windows.Forms.Label();
            lblStatus.Text = "Status: ";
            this.Controls.Add(lblStatus);
            // The status row sits directly under the probe row.
            lblStatus.Location = new System.Drawing.Point(this.ScaleX(5), lblPrb.Bottom);
            lblStatus.Height = this.ScaleY(15);
            lblStatus.Width = (int)(g.MeasureString(lblStatus.Text, this.Font).Width);
            g.Dispose();
            lblStatus.ForeColor = System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(103375));


            this._currentStatus.Text = "Connecting.";
            this._currentStatus.Location = new System.Drawing.Point(lblStatus.Right, lblStatus.Top);
            this._currentStatus.Height = this.ScaleY(15);
            // The status value takes the rest of the form width after its caption and a margin.
            this._currentStatus.Width = this.Width - (lblStatus.Right + this.ScaleX(5));
            this.Controls.Add(this._currentStatus);



            //Form Event Calls for On Closing & Load  
            this.Closing += new CancelEventHandler(Form1_Closing);
            this.Load += new EventHandler(Form1_Load);

            // Both menu items are enabled at the end, whatever happened above.
            this.menuAppLiveRead.Enabled = true;
            this.menuAppTermWind.Enabled = true;
        }

        /// <summary>
        /// Lets the user pick a folder, starting in \My Documents, and returns it with one trailing
        /// backslash; for example, "\Data" becomes "\Data\". Cancel shows a message and returns "",
        /// which every caller tests for. isProject only changes the message title.
        /// </summary>
        private string SelectExportPath(bool isProject)
        {
            string strPath = "\\My Documents";
            string header = (isProject) ? "Project Export" : "DataLogger Export";

            //Prompt user for export path...
            MobilePractices.OpenFileDialogEx.OpenFileDialogEx ofd = new MobilePractices.OpenFileDialogEx.OpenFileDialogEx();
            ofd.Text = "Select Export Path";
            ofd.SelectionMode = MobilePractices.OpenFileDialogEx.OpenFileDialogEx.SelectionModes.Folder;
            ofd.InitialDirectory = strPath;

            // The picker is disposed on both the cancel path and the success path.
            if (DialogResult.OK != ofd.ShowDialog())
            {
                MessageBox.Show("No path selected!", header);
                ofd.Dispose();
                return "";
            }
            strPath = (ofd.CurrentPath.EndsWith("\\")) ? ofd.CurrentPath : ofd.CurrentPath + "\\";
            ofd.Dispose();
            return strPath;
        }

        /// <summary>
        /// Returns the id of a hole chosen from all projects in the explorer's workspace, or ""
        /// when the user cancels or no hole exists; with no holes the dialog is never shown.
        /// </summary>
        private string SelectNewHole(string msg)
        {
            string holeId = "";

            ProjectConfig[] projects = _projectExplorer.CurrentWorkspaceConfig.getProjects();

            HoleSelectionDialog dlg = new HoleSelectionDialog(projects, msg);
            if (dlg.NumberOfHoles > 0)
            {
                if (DialogResult.OK == dlg.ShowDialog()) holeId = dlg.SelectedHole;
            }
            else
            {
                MessageBox.Show("No Holes found!!", "Hole selection");
            }
            dlg.Dispose();

            return holeId;
        }

        /// <summary>
        /// Same pattern for the probes of the current probe library; "" means nothing was chosen.
        /// </summary>
        private string SelectNewProbe(string msg)
        {
            string prbId = "";

            ProbeLibConfig currProbLib = Program.Instance.WorkspaceMgr.CurrentProbLib;

            ProbeSelectionDialog dlg = new ProbeSelectionDialog(currProbLib, msg);
            if (dlg.NumberOfProbes > 0)
            {
                if (DialogResult.OK == dlg.ShowDialog()) prbId = dlg.SelectedProbe;
            }
            else
            {
                MessageBox.Show("No Probes found!!", "Probe selection");
            }
            dlg.Dispose();

            return prbId;
        }

        
        /// <summary>
        /// Returns a project id, or "" on cancel. With allowNew the result may instead be a typed
        /// name that matches no id, which menuFileImportHole_Click turns into a new project. A null
        /// or empty project list shows a message and returns "".
        /// </summary>
        private string SelectNewProject(bool allowNew, string msg)
        {
            string prjId = "";

            ProjectConfig[] projects = _projectExplorer.CurrentWorkspaceConfig.getProjects();

            if (null == projects || projects.Length == 0)
            {
                MessageBox.Show("No Projects found!!", "Project selection");
            }
            else
            {
                ProjectSelectionDialog dlg = new ProjectSelectionDialog(projects, allowNew, msg);
                if (DialogResult.OK == dlg.ShowDialog()) prjId = dlg.SelectedProject;
                dlg.Dispose();
            }
            return prjId;
        }

        /// <summary>
        /// Opens a remote module connection on _myCom without a hole and keeps prompting for a port
        /// until RM_Status is CONNECTED and IsConnected is true. Returns null when the user
        /// declines another attempt; otherwise the caller owns the connection and must Close it.
        /// </summary>
        private RemoteModuleConnection ConnectToRM()
        {
            RemoteModuleConnection rm = new RemoteModuleConnection("", (HoleConfig)null, this._myCom, true);
            rm.StartProbeConnection();

            //Keep asking for a com port until the remote module answers or the user gives up...
            while (rm.RM_Status != ProbeStatus.CONNECTED || !rm.IsConnected)
            {
                ReConnectDialog dlg = new ReConnectDialog(this._myCom);
                if (dlg.ShowDialog() != DialogResult.Yes)
                {
                    // The connection started above is closed, so its port is released.
                    rm.Close();
                    return null;
                }
                // The new port is kept in the field before retrying, so later connections and the
                // saved preference use it even if this attempt fails.
                this._myCom = dlg.ComPort;
                rm.StartProbeConnection(this._myCom);
            }
            return rm;
        }

        /// <summary>
        /// Connects, then refuses analog probes (type NONE) and any probe whose serial number
        /// differs from serNum. Otherwise it sends command A, waits 50 ms and sends command B.
        /// Every path that obtained a connection closes it. A true result only means both commands
        /// were sent; no reply is read here.
        /// </summary>
        private bool UploadProbeSettings(string prbA_cmd, string prbB_cmd, string serNum)
        {
            RemoteModuleConnection rm = this.ConnectToRM();

            if (null == rm) return false;

            if (rm.CurrentProbe.Type == ProbeType.NONE)
            {
                MessageBox.Show("Settings cannot be uploaded to an analog probe!", "Upload aborted",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button1);
                rm.Close();
                return false;
            }

            if (rm.CurrentProbe.SerialNumber != serNum)
            {
                MessageBox.Show("Configuration does not match attached probe. Settings will not be uploaded!", "Probe mismatch",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button1);
                rm.Close();
                return false;
            }

            rm.SendCommand(prbA_cmd, true);
            ConfigUtils.Sleep(50);
            rm.SendCommand(prbB_cmd, true);
            rm.Close();
            return true;

        }

        /// <summary>
        /// Edits whatever node the explorer has selected. The parent is passed too because the hole
        /// and probe dialogs take it; it is null for a root node.
        /// </summary>
        public void EditExplorerElement()
        {
            string item;

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            TreeNode treeNode = this._projectExplorer.CurrentNodeSelection;
            TreeNode parentNode = treeNode.Parent;

            item = this.EditConfigElement(this._projectExplorer.CurrentlyDisplaying, treeNode, parentNode);
            // The form is made visible again after the dialog closes.
            this.Visible = true;

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }


        /// <summary>
        /// The event handler for the MainForm1 Activated event that occurs 
        /// when the calling process returns to this form. Resets the status 
        /// display and, when returning from live readings, reloads the 
        /// workspace (and a saved probe library) and restores the project 
        /// explorer to the current hole.
        /// </summary>
        /// <param name="sender">Invoker</param>
        /// <param name="e">Activation arguments</param>
        private void MainForm1_Activated(object sender, EventArgs e)
        {
            // The status text and connection picture are reset on every activation, not just after
            // live readings.
            this._currentStatus.Text = "Disconnected";
            this.pictureBox1.Visible = false;

            if (this._startUp)
            {
                Cursor.Current = Cursors.Default;
                this._startUp = false;
            }

            // Nothing further happens unless live readings were launched since the last reload.
            if (!this._inLiveReadings) return;

            string path = WorkspaceManager.getInstance().CurrentProbLib.FullPath;
            // While "connecting.txt" exists in the probe library folder, the handler returns with
            // _inLiveReadings still true, so a later activation tries again. The path is joined by
            // plain concatenation, so FullPath must end with a separator.
            if (File.Exists(path + "connecting.txt"))
                return;

            this._inLiveReadings = false;

            // The workspace is rebuilt from its folder instead of reusing the object already in
            // memory.
            WorkspaceConfig workspace = WorkspaceConfig.createFromConfiguration(Program.Instance.WorkspaceMgr.CurrentWorkspace.FullPath);

            // A "prblib.sav" file in the library folder means the probe library is reloaded too.
            // The tree is restored with it and the file is deleted so that this reload happens
            // once.
            if (File.Exists(path + "prblib.sav"))
            {
                ProbeLibConfig probeLib = ProbeLibConfig.createFromConfiguration(path);
                WorkspaceManager.getInstance().CurrentProbLib = probeLib;
                this._projectExplorer.CurrentWorkspaceConfig = workspace;
                this._projectExplorer.RestoreTree(workspace, probeLib);
                File.Delete(path + "prblib.sav");
            }

            if (null != this.CurrentHole)
            {
                // The project id is the name of the folder just above the hole folder, found with
                // the platform separator. Example: "\WS\P01\H07\" loses its trailing separator, is
                // cut at the last separator to "\WS\P01", and the part after its last separator,
                // "P01", is the id.
                string projId = this.CurrentHole.FullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ?
                                this.CurrentHole.FullPath.Substring(0, this.CurrentHole.FullPath.Length - 1) :
                                this.CurrentHole.FullPath;   //Dump trailing slash...

                int lastSlash = projId.LastIndexOf(Path.DirectorySeparatorChar);
                projId = projId.Substring(0, lastSlash);

                lastSlash = projId.LastIndexOf(Path.DirectorySeparatorChar);
                projId = projId.Substring(lastSlash + 1);
                Program.Log.Debug("Project ID: " + projId);

                // Project and hole are looked up again in the reloaded workspace, and the tree
                // opens at that hole.
                ProjectConfig project = workspace.GetProject(projId);
                HoleConfig hole = project.FindHole(this.CurrentHole.Id);

                this._projectExplorer.CurrentWorkspaceConfig = workspace;
                this._projectExplorer.RestoreTree(workspace, hole);
                // The manager's current workspace is replaced too, so later calls through
                // WorkspaceManager see the reloaded one.
                WorkspaceManager.getInstance().CurrentWorkspace = workspace;

                // The COM port is reread from Config.xml because the live-readings program
                // receives that file as an argument and may have changed the port; the preferences
                // that this program saves keep it too.
                Preferences p = WorkspaceManager.GetPreferences(Program.ApplicationDataFolder, "Config.xml");
                this._myCom = WorkspaceManager.getInstance().Preferences.LastComPort = p.LastComPort;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Closes any serial connection and waits 100 ms. It then stores the port, last hole id and
        /// last probe id (empty when none is set), which the constructor and InitControls read on
        /// the next start. ExitApplication runs after the preferences are filled, and the two
        /// picture images are disposed last.
        /// </summary>
        private void Form1_Closing(object sender, CancelEventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            if (null != this._myConnection) this._myConnection.Close();
            System.Threading.Thread.Sleep(100);

            WorkspaceManager.getInstance().Preferences.LastComPort = this._myCom;
            WorkspaceManager.getInstance().Preferences.LastHoleId = (null != this._currentHole) ? this._currentHole.Id : "";
            WorkspaceManager.getInstance().Preferences.LastProbeId = (null != this._currentProbe) ? this._currentProbe.Id : "";

            Program.Instance.ExitApplication();

            Cursor.Current = Cursors.Default;
            if (null != this.pictureBox1.Image) this.pictureBox1.Image.Dispose();
            if (null != this.pictureBox2.Image) this.pictureBox2.Image.Dispose();
        }

        private void Form1_Load(object sender, System.EventArgs e)
        {
            // The splash is closed once the form has loaded.
            if (null != Program.Instance.SplashThread) Splash.CloseSplash();
        }

        private void menuAppAbout_Click(object sender, EventArgs e)
        {
            int i;
            string probeVer = "";
            AboutGK604 dlg = new AboutGK604();

            StringBuilder buf = new StringBuilder(250);
            buf.Append(" ** ").Append(dlg.AssemblyProduct).Append(" **\n\n")
                .Append(dlg.AssemblyDescription)
                .Append("\n" + dlg.AssemblyCompany)
                .Append(", ")
                .Append(dlg.AssemblyCopyright)
                .Append(", all rights").Append(" reserved.\nVersion: ")
                .Append(dlg.AssemblyVersion)
                .Append(this._betaStr);

            string[] butLabels = {
                                "   OK   " ,
                                "Remote Module Status"
                                };
            ShowOptionsDialog optionsDlg = new ShowOptionsDialog(buf.ToString(),
                    "About " + dlg.AssemblyTitle,
                    butLabels, 0, (int)MessageBoxIcon.Information);
            DialogResult result = optionsDlg.ShowDialog();
            optionsDlg.Dispose();

            switch (result)
            {
                case DialogResult.OK:
                    break;

                case DialogResult.Yes:
                    DialogResult dr = MessageBox.Show("Is a probe connected to the Remote Module and is the blue indicator on the Remote Module blinking?", "Remote Module Status...",
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button1);
                    if (dr == DialogResult.No)
                    {
                        MessageBox.Show("Remote Module will not be updated.", "Status update aborted",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation,
                                MessageBoxDefaultButton.Button1);
                    }

                    else
                    {
                        System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

                        RemoteModuleConnection rm = this.ConnectToRM();
                        if (null == rm) return;

                        buf.Remove(0, buf.Length);
                        // Firmware text from "VER" onward, searched without regard to case; for
                        // example, "fw ver 1.2" becomes "ver 1.2", and text without it gives
                        // "N/A".
                        i = rm.FirmwareVersion.ToUpper().IndexOf("VER");
                        probeVer = (0 > i) ? "N/A" : rm.FirmwareVersion.Substring(i);

                        // Each query command is followed by a fixed sleep before ProbeResponse is
                        // read; the reply to "2" is shown as battery voltage.
                        rm.SendCommand("2", true);
                        System.Threading.Thread.Sleep(250);
                        string battery = rm.ProbeResponse;
                        // An analog probe (type NONE) gets only version and battery; other probes
                        // are also asked for "V" and "T", and serial and model numbers are added.
                        if (rm.CurrentProbe.Type == ProbeType.NONE)
                        {
                            buf.Append("Remote module version: \n\t").Append(probeVer)
                                .Append("\nBattery voltage: \n\t").Append(battery);
                        }
                        else
                        {
                            rm.SendCommand("V", true);
                            System.Threading.Thread.Sleep(250);
                            string prbVer = rm.ProbeResponse.Trim();
                            buf.Append("Remote module version:\n\t").Append(prbVer)
                                .Append("\nProbe firmware version: \n\t").Append(probeVer)
                                .Append("\nBattery voltage: \n\t").Append(battery);
                            rm.SendCommand("T", true);
                            System.Threading.Thread.Sleep(500);
                            probeVer = rm.ProbeResponse.Trim();
                            // Keeps at most two digits after the decimal point. Example: "23.4567"
                            // has '.' at 2, so the cut is at 5, giving "23.45". With no '.'
                            // IndexOf gives -1 and the whole reply is kept.
                            i = probeVer.IndexOf('.');
                            // Math.Min keeps the cut inside the string: "23.4" has '.' at 2, and
                            // Min(5, 4) = 4, so the whole reply stays.
                            i = (0 > i) ? i : Math.Min(i + 3, probeVer.Length);
                            probeVer = (0 > i) ? probeVer : probeVer.Substring(0, i);
                            buf.Append("\nProbe temperature: \n\t").Append(probeVer).Append(" °C")
                                .Append("\nProbe serial number: \n\t").Append(rm.SerialNumber)
                                .Append("\nProbe model number: \n\t").Append(rm.ModelNumber);
                        }
                        MessageBox.Show(buf.ToString(),
                                "Remote Module Status",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1);
                        // The connection is closed after the report is dismissed.
                        rm.Close();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Needs a current hole. It starts the live-readings executable from the program folder
        /// with four arguments: probe path, hole path and Config.xml path in quotes, then this
        /// assembly's version unquoted. It does not wait for the process; _inLiveReadings makes the
        /// next activation reload the workspace.
        /// </summary>
        private void menuAppLiveRead_Click(object sender, EventArgs e)
        {
            if (null == this._currentHole)
            {
                MessageBox.Show("Please select a hole before entering Live Readings.", "No hole selected",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1);
            }
            else
            {
                Cursor.Current = Cursors.WaitCursor;

                this._currentStatus.Text = "Connecting...";

                // With no current probe, the probe library path followed by a fixed "???" suffix
                // is passed instead of a probe path.
                string strCmdArg = (null == this._currentProbe) ?
                    WorkspaceManager.getInstance().CurrentProbLib.FullPath + "???" : this._currentProbe.FullPath;

                string cfg = Program.ApplicationDataFolder + "Config.xml";

                AboutGK604 dlg = new AboutGK604();
                string strVer = dlg.AssemblyVersion;

                string strAppFolder = Program.Instance.AppExeFolder;
                // The resulting string has the shape "<probe path>" "<hole path>" "<app data
                // folder>Config.xml" <version>.
                string args = String.Format("\"{0}\" \"{1}\" \"{2}\" {3}", strCmdArg, this._currentHole.FullPath, cfg, strVer);
                System.Diagnostics.Process.Start(Path.Combine(strAppFolder, "SELSAVIO-604D_LiveRdgs2.exe"), args);
                this._inLiveReadings = true;
            }
        }

        private void menuAppEditParams_Click(object sender, EventArgs e)
        {
            this.EditExplorerElement();
        }

        /// <summary>
        /// The terminal window opens on _myCom and is shown only if it reports Connected; it is
        /// disposed either way.
        /// </summary>
        private void menuAppTermWind_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            using (TerminalWindow trmWind = new TerminalWindow(this._myCom))
            {
                if (trmWind.Connected) trmWind.ShowDialog();
            }

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        private void menuAppSystemConfig_Click(object sender, EventArgs e)
        {
            using (SystemConfigDialog dlg = new SystemConfigDialog())
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Imports a hole from a chosen .lvhe file into a project. If the explorer's selected node
        /// is not tagged with a ProjectConfig, the user picks a project or types a new name, and a
        /// name matching no project id creates a new project with a generated id. The importer
        /// reports through ErrorMessage on both success and failure.
        /// </summary>
        private void menuFileImportHole_Click(object sender, EventArgs e)
        {
            string importFile = "";
            string prjId = "";
            string uploadPath = "\\My Documents";

            ProjectConfig prj = null;

            //Prompt user for import path...
            MobilePractices.OpenFileDialogEx.OpenFileDialogEx ofd = new MobilePractices.OpenFileDialogEx.OpenFileDialogEx();
            ofd.Text = "Select .LVHE File";
            ofd.Filter = "*.lvhe";
            ofd.InitialDirectory = uploadPath;

            if (DialogResult.OK != ofd.ShowDialog())
            {
                MessageBox.Show("No file selected for import!", "Hole Export File");
                ofd.Dispose();
                return;
            }
            importFile = ofd.FileName;
            ofd.Dispose();


            // GetType is compared exactly, so only a node tagged with a ProjectConfig itself
            // counts as a selected project.
            if (this._projectExplorer.SelectedNode.Tag.GetType() != typeof(ProjectConfig))
            {
                prjId = SelectNewProject(true, "Select the project (or enter a new name) where the new datalogger will be imported to:");
                if ("" == prjId) return;

                bool isNew = true;
                foreach (ProjectConfig p in this._projectExplorer.CurrentWorkspaceConfig.getProjects())
                {
                    if (p.Id == prjId)
                    {
                        prj = p;
                        isNew = false;
                        break;
                    }
                }

                if (isNew)
                {
                    // prjId switches from the typed name to the generated id, since the importer
                    // is addressed by id.
                    prj = new ProjectConfig(ProjectConfig.generateNewId());
                    prj.Name = prjId;
                    prjId = prj.Id;
                    prj.Description = "Project to contain imported hole";

                    try
                    {
                        // The new project is added to the workspace before the import so the hole
                        // has a project to go into.
                        WorkspaceManager.getInstance().addProject(prj);
                    }
                    catch (CaltetixConfigurationException ex)
                    {
                        // A failure adding the project is shown and ends the import.
                        MessageBox.Show("Configuration Error: " + ex.Message, "Hole import problem");
                        return;
                    }
                }
            }
            else
            {
                prj = (ProjectConfig)this._projectExplorer.SelectedNode.Tag;
                prjId = prj.Id;
            }

            //Let GK_Table import from XML and display results..
            var import = new ImportExport(WorkspaceManager.getInstance(), prjId, importFile);

            // A null result means the import failed, and ErrorMessage explains why.
            HoleConfig hole = import.ImportHole();


            if (null == hole)
            {
                MessageBox.Show(import.ErrorMessage,
                    "Hole import problem",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
            else
            {
                MessageBox.Show(import.ErrorMessage, "Hole import");

                // The tree is rebuilt from its first root and opened at the imported hole.
                this._projectExplorer.RestoreTree(WorkspaceManager.getInstance().CurrentWorkspace, hole);
            }
        }

        /// <summary>
        /// Imports a probe from a .gkpe file. No project id is needed, so "" is passed; on success
        /// the tree is rebuilt and opened at the new probe.
        /// </summary>
        private void menuFileImportProbe_Click(object sender, EventArgs e)
        {
            string importFile = "";
            string uploadPath = "\\My Documents";

            //Prompt user for import path...
            MobilePractices.OpenFileDialogEx.OpenFileDialogEx ofd = new MobilePractices.OpenFileDialogEx.OpenFileDialogEx();
            ofd.Text = "Select .GKPE File";
            ofd.Filter = "*.gkpe";
            ofd.InitialDirectory = uploadPath;

            if (DialogResult.OK != ofd.ShowDialog())
            {
                MessageBox.Show("No file selected!", "Probe Import File");
                ofd.Dispose();
                return;
            }
            importFile = ofd.FileName;
            ofd.Dispose();
            //Let GK_Table import from XML and display results..
            ImportExport impExp = new ImportExport(WorkspaceManager.getInstance(), "", importFile);
            ProbeConfig prb = impExp.ImportProbe();


            if (null == prb)
            {
                MessageBox.Show(impExp.ErrorMessage,
                    "Probe import problem",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
            else
            {
                MessageBox.Show(impExp.ErrorMessage, "Probe import");
                WorkspaceConfig workspace = WorkspaceManager.getInstance().CurrentWorkspace;
                this._projectExplorer.RestoreTree(workspace, prb);          //Start the treeview over from first root refreshing to ensure consistency...
            }
        }

        /// <summary>
        /// Imports a probe library from a .gple file, passing the shared probe library folder and
        /// whether the user agreed to make the new library current.
        /// </summary>
        private void menuFileImportProbeLib_Click(object sender, EventArgs e)
        {
            bool promptUserSwitch = false;
            string uploadPath = "\\My Documents";
            string importFile = "";
            WorkspaceManager wrkSpcMgr = WorkspaceManager.getInstance();

            //Prompt user for import path...
            MobilePractices.OpenFileDialogEx.OpenFileDialogEx ofd = new MobilePractices.OpenFileDialogEx.OpenFileDialogEx();
            ofd.Text = "Select .GPLE File";
            ofd.Filter = "*.gple";
            ofd.InitialDirectory = uploadPath;

            if (DialogResult.OK != ofd.ShowDialog())
            {
                MessageBox.Show("No file selected!", "Probe Library Import File");
                ofd.Dispose();
                return;
            }
            importFile = ofd.FileName;
            ofd.Dispose();

            //If there are any probe libraries, let's check with the user that they want to switch over from the current one?
            //With none current, the import goes on without asking.
            if (null != wrkSpcMgr.CurrentProbLib)
            {
                DialogResult result = MessageBox.Show("Do you want to make the new probe library the current one?", "Switch probe library",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes) promptUserSwitch = true;
            }
            //Let GK_Table import from XML and display results..
            ImportExport impExp = new ImportExport(wrkSpcMgr, "", importFile);
            // A false result means failure. On success the tree is rebuilt with whichever library
            // is current afterwards.
            if (!impExp.ImportProbeLibrary(promptUserSwitch,
                    Program.SharedProbeLibFolder))
            {
                MessageBox.Show(impExp.ErrorMessage, "Probe library import problem",
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button1);
            }
            else
            {
                WorkspaceConfig workspace = wrkSpcMgr.CurrentWorkspace;
                this._projectExplorer.RestoreTree(workspace, wrkSpcMgr.CurrentProbLib);          //Start the treeview over from first root refreshing to ensure consistency...
            }
        }

        /// <summary>
        /// Imports a whole project from a .lvpe file; the project id passed is always "".
        /// </summary>
        private void menuFileImportProject_Click(object sender, EventArgs e)
        {
            string prjId = "";
            string importFile = "";
            string uploadPath = "\\My Documents";

            //Prompt user for import path...
            MobilePractices.OpenFileDialogEx.OpenFileDialogEx ofd = new MobilePractices.OpenFileDialogEx.OpenFileDialogEx();
            ofd.Text = "Select .LVPE File";
            ofd.Filter = "*.lvpe";
            ofd.InitialDirectory = uploadPath;

            if (DialogResult.OK != ofd.ShowDialog())
            {
                MessageBox.Show("No file selected!", "Project Import File");
                ofd.Dispose();
                return;
            }
            importFile = ofd.FileName;
            ofd.Dispose();
            //Let GK_Table import from XML and display results..
            ImportExport impExp = new ImportExport(WorkspaceManager.getInstance(), prjId, importFile);
            ProjectConfig prj = impExp.ImportProject();


            if (null == prj)
            {
                MessageBox.Show(impExp.ErrorMessage,
                    "Project import problem",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
            else
            {
                MessageBox.Show(impExp.ErrorMessage, "Project import");                
                WorkspaceConfig workspace = WorkspaceManager.getInstance().CurrentWorkspace;
                this._projectExplorer.RestoreTree(workspace, prj);          //Start the treeview over from first root refreshing to ensure consistency...
            }
        }

        /// <summary>
        /// Offers a hole's .GKN and .GKS data files to the export dialog. The hole comes from the
        /// explorer's selection first, then CurrentHole, and only then from a selection dialog; a
        /// hole chosen there becomes CurrentHole.
        /// </summary>
        private void menuFileExportData_Click(object sender, EventArgs e)
        {
            string exportPath = "";
            string holeId = "";  
            string holeName = "";

            if (null == this._projectExplorer.CurrentHoleConfig)
            {
                if (null == this._currentHole)
                {
                    holeId = this.SelectNewHole("Select the hole to be exported:");
                    if ("" == holeId)
                    {
                        MessageBox.Show("No Hole was selected.", "Data Export Cancelled");
                        return;
                    }

                    foreach (ProjectConfig p in Program.Instance.WorkspaceMgr.CurrentProjects)
                    {
                        HoleConfig h = p.FindHole(holeId);
                        if (null != h)
                        {
                            this.CurrentHole = h;
                            // Data files live in a "data" subfolder of the hole folder; for
                            // example, "\WS\P01\H07\" gives "\WS\P01\H07\data\".
                            exportPath = h.FullPath + "data\\";
                            break;  
                        }
                    }
                    holeName = this._currentHole.Name;
                }
                else
                {
                    holeId = this._currentHole.Id;
                    exportPath = this._currentHole.FullPath + "data\\";
                    holeName = this._currentHole.Name;
                }
            }
            else
            {
                holeId = this._projectExplorer.CurrentHoleConfig.Id;
                exportPath = this._projectExplorer.CurrentHoleConfig.FullPath + "data\\";
                holeName = this._projectExplorer.CurrentHoleConfig.Name;
            }
            
            // A missing folder and an empty folder are both reported as nothing to export.
            if (!Directory.Exists(exportPath) || (Directory.GetFiles(exportPath).Length == 0))
            {   //No data to export here.
                MessageBox.Show("No data files to export for hole: " + holeName, "Data Export Cancelled",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
                return;
            }
            List<string> src = new List<string>();
            
            // The test is Contains on the upper-cased full path, so it ignores case and also
            // passes names such as "x.GKN.BAK".
            foreach (var file in System.IO.Directory.GetFiles(exportPath))
            {
                // only .GKN and .GKS data files are offered for export
                if (file.ToUpper().Contains(".GKN") || file.ToUpper().Contains(".GKS")) src.Add(file);
            }
            DataExportDialog dlg = new DataExportDialog(src.ToArray(), holeName, true);
            // The last export folder is read from preferences under "exportPath" and written back
            // from whatever the dialog holds when it closes, so the next export starts there.
            dlg.ExportPath = WorkspaceManager.getInstance().Preferences.GetPreference("exportPath", "\\My Documents");
            dlg.ShowDialog();
            WorkspaceManager.getInstance().Preferences.SetPreference("exportPath", dlg.ExportPath);
            dlg.Dispose();

        }

        /// <summary>
        /// Exports one hole's settings into a chosen folder. The hole comes from the explorer
        /// selection, else CurrentHole, else a selection dialog. For a hole chosen in the dialog
        /// the containing project is searched; for the others the project id is parsed from the
        /// hole's folder path.
        /// </summary>
        private void menuFileExportHole_Click(object sender, EventArgs e)
        {
            string exportPath = "";     
            string holeId = "";
            string projId = "";

            if (null == this._projectExplorer.CurrentHoleConfig)
            {
                if (null == this._currentHole)
                {
                    holeId = this.SelectNewHole("Select the hole to be exported:");
                    if ("" == holeId)
                    {
                        MessageBox.Show("No Hole for export was selected.", "Hole Export Cancelled");
                        return;
                    }
                    //Let's find the project for this hole...
                    foreach (ProjectConfig p in Program.Instance.WorkspaceMgr.CurrentProjects)
                    {
                        HoleConfig h = p.FindHole(holeId);
                        if (null != h)
                        {
                            projId = p.Id;
                            break;
                        }
                    }
                    // A hole id that no current project contains cancels the export.
                    if ("" == projId)
                    {
                        MessageBox.Show("Couldn't find project containing Hole: " + holeId, "Hole Export Cancelled");
                        return;
                    }
                }
                else
                {
                    holeId = this._currentHole.Id;
                    // Project id is taken from the hole's folder path: drop the trailing
                    // character, split on '\' or '/', take the second-to-last segment. Example:
                    // "\WS\P01\H07\" becomes "\WS\P01\H07", splits to [..,"P01","H07"], giving
                    // "P01". This relies on the hole folder sitting directly inside its project
                    // folder and on FullPath ending in one separator.
                    int n = this._currentHole.FullPath.Length - 1;
                    projId = this._currentHole.FullPath.Substring(0, n);
                    string[] arrString = projId.Split(new char[] { '\\', '/' });
                    projId = arrString[arrString.Length - 2];
                }
            }
            else
            {
                // Same path parsing as the CurrentHole branch above, applied to the explorer's
                // selected hole.
                holeId = this._projectExplorer.CurrentHoleConfig.Id;
                int n = this._projectExplorer.CurrentHoleConfig.FullPath.Length - 1;
                projId = this._projectExplorer.CurrentHoleConfig.FullPath.Substring(0, n);
                string[] arrString = projId.Split(new char[] { '\\', '/' });
                projId = arrString[arrString.Length - 2];

            }

            // SelectExportPath has already shown its message on cancel, so this returns without
            // another one.
            if ("" == (exportPath = this.SelectExportPath(false)))
                return;

            // SelectExportPath already ends the path with a backslash; this check keeps that rule
            // for any other value.
            if (!exportPath.EndsWith("\\")) exportPath += "\\";

            // ErrorMessage is shown whether the export succeeded or not, as the result report.
            ImportExport impExp = new ImportExport(Program.Instance.WorkspaceMgr, projId, exportPath);
            impExp.ExportHoleConfig(holeId);
            MessageBox.Show(impExp.ErrorMessage, "Hole Export");

        }

        /// <summary>
        /// Exports one probe's settings; the probe comes from the explorer selection, else
        /// CurrentProbe, else a selection dialog. Passing false to SelectExportPath only sets the
        /// picker's message title.
        /// </summary>
        private void menuFileExportProbe_Click(object sender, EventArgs e)
        {
            string exportPath = "";
            string probeId = "";

            if (null == this._projectExplorer.CurrentProbeConfig)
            {
                if (null == this._currentProbe)
                {
                    probeId = this.SelectNewProbe("Select the probe to be exported:");
                    if ("" == probeId)
                    {
                        MessageBox.Show("No Probe for export was selected.", "Probe Export Cancelled");
                        return;
                    }
                }
                else
                {
                    probeId = this._currentProbe.Id;
                }
            }
            else
            {
                probeId = this._projectExplorer.CurrentProbeConfig.Id;
            }

            if ("" == (exportPath = this.SelectExportPath(false)))
                return;

            if (!exportPath.EndsWith("\\")) exportPath += "\\";

            ImportExport impExp = new ImportExport(Program.Instance.WorkspaceMgr, "", exportPath);
            impExp.ExportProbe(probeId);
            MessageBox.Show(impExp.ErrorMessage, "Probe Export");
        }

        /// <summary>
        /// Exports the current probe library to a chosen folder, passing the shared probe library
        /// folder to the exporter; nothing happens without a current library. On cancel two
        /// messages appear: SelectExportPath's own and "No path".
        /// </summary>
        private void menuFileExportProbeLib_Click(object sender, EventArgs e)
        {
            string exportPath = "";


            if (null == Program.Instance.WorkspaceMgr.CurrentProbLib)
            {
                MessageBox.Show("No probe library for export was found.", "Probe Library Export Cancelled");
                return;
            }


            if ("" == (exportPath = this.SelectExportPath(true)))
            {
                MessageBox.Show("No path for export was selected!", "No path");
                return;
            }

            ImportExport impExp = new ImportExport(Program.Instance.WorkspaceMgr, "", exportPath);
            impExp.ExportProbeLibrary(Program.SharedProbeLibFolder);
            MessageBox.Show(impExp.ErrorMessage, "Probe Library Export");
        }

        /// <summary>
        /// Exports a project. It uses the explorer's selected project first; otherwise the project
        /// of CurrentHole, parsed from its folder path as in the hole export; and only with no
        /// current hole a selection dialog without the new-name option.
        /// </summary>
        private void menuFileExportProject_Click(object sender, EventArgs e)
        {
            string exportPath = "";
            string projId = "";

            //If there are any instances of holes being selected....
            if (null == this._projectExplorer.CurrentProjectConfig)
            {
                if (null == this._currentHole)
                {
                    projId = this.SelectNewProject(false, "Select the project to be exported:");
                    if ("" == projId)
                    {
                        MessageBox.Show("No project for export was selected.", "Project Export Cancelled");
                        return;
                    }
                }
                else
                {
                    projId = this._currentHole.FullPath.Substring(0, this._currentHole.FullPath.Length - 1);
                    string[] arrString = projId.Split(new char[] { '\\', '/' });
                    projId = arrString[arrString.Length -2];
                }
            }
            else //Just default to what's selected in explorer...
            {
                projId = this._projectExplorer.CurrentProjectConfig.Id;
            }

            if ("" == (exportPath = this.SelectExportPath(true)))
            {
                MessageBox.Show("No path for export was selected!", "No path");
                return;
            }

            ImportExport impExp = new ImportExport(Program.Instance.WorkspaceMgr, projId, exportPath);
            impExp.ExportProject();
            MessageBox.Show(impExp.ErrorMessage, "Project Export");

        }

        /// <summary>
        /// Close raises Closing, so preferences are saved and the program exits through
        /// Form1_Closing.
        /// </summary>
        private void menuFileExit_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }



        /// <summary>
        /// Opens the data viewer on the current hole's data folder, here without a trailing
        /// separator, or on \My Documents when no hole is current.
        /// </summary>
        private void menuFileViewData_Click(object sender, System.EventArgs e)
        {
            string exportPath = "\\My Documents";
            if (null != this.CurrentHole) exportPath = this.CurrentHole.FullPath + "data";

            using (ViewOptionsSelector viewDlg = new ViewOptionsSelector(exportPath))
            {
                viewDlg.ShowDialog();
            }
            System.GC.Collect();
        }

        /// <summary>
        /// The maintenance dialog gets the current hole's data folder, or "" when no hole is
        /// current.
        /// </summary>
        private void menuFileMaintenance_Click(object sender, EventArgs e)
        {
            string path = "";
            if (null != this.CurrentHole) path = this.CurrentHole.FullPath + "data";

            using (FileMaintenanceDialog dlg = new FileMaintenanceDialog(path))
                dlg.ShowDialog();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing from code and the container exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer-owned fields; the items named menuItem plus a number are "-" separators.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuItem menuFile;
        private System.Windows.Forms.MenuItem menuFileExit;
        private System.Windows.Forms.MenuItem menuApp;
        private System.Windows.Forms.MenuItem menuAppAbout;
        private System.Windows.Forms.MenuItem menuAppLiveRead;
        private System.Windows.Forms.MenuItem menuAppEditParams;
        private System.Windows.Forms.MenuItem menuFileImport;
        private System.Windows.Forms.MenuItem menuFileExport;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuFileImportProbe;
        private System.Windows.Forms.MenuItem menuFileImportProject;
        private System.Windows.Forms.MenuItem menuFileImportHole;
        private System.Windows.Forms.MenuItem menuFileExportData;
        private System.Windows.Forms.MenuItem menuFileExportProject;
        private System.Windows.Forms.MenuItem menuFileExportHole;
        private System.Windows.Forms.MenuItem menuFileExportProbe;
        private System.Windows.Forms.MenuItem menuItem21;
        private System.Windows.Forms.MenuItem menuFileViewData;
        private System.Windows.Forms.MenuItem menuItem20;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.MenuItem menuAppTermWind;
        private System.Windows.Forms.MenuItem menuFileExportProbeLib;
        private System.Windows.Forms.MenuItem menuFileImportProbeLib;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuFileMaintenance;
        private System.Windows.Forms.MenuItem menuAppSystemConfig;

        /// <summary>
        /// Builds the File menu (export, import, view data, delete/restore, exit) and the
        /// Application menu (live readings, edit settings, terminal, about, system configuration),
        /// and wires each Click handler. It also places the logo and status picture boxes and sets
        /// a 240 by 268 client area with DPI scaling and no control box, with mainMenu1 as the
        /// form's menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuFileExport = new System.Windows.Forms.MenuItem();
            this.menuFileExportData = new System.Windows.Forms.MenuItem();
            this.menuFileExportHole = new System.Windows.Forms.MenuItem();
            this.menuFileExportProject = new System.Windows.Forms.MenuItem();
            this.menuFileExportProbe = new System.Windows.Forms.MenuItem();
            this.menuFileExportProbeLib = new System.Windows.Forms.MenuItem();
            this.menuFileImport = new System.Windows.Forms.MenuItem();
            this.menuFileImportHole = new System.Windows.Forms.MenuItem();
            this.menuFileImportProject = new System.Windows.Forms.MenuItem();
            this.menuFileImportProbe = new System.Windows.Forms.MenuItem();
            this.menuFileImportProbeLib = new System.Windows.Forms.MenuItem();
            this.menuItem21 = new System.Windows.Forms.MenuItem();
            this.menuFileViewData = new System.Windows.Forms.MenuItem();
            this.menuItem20 = new System.Windows.Forms.MenuItem();
            this.menuFileMaintenance = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuFileExit = new System.Windows.Forms.MenuItem();
            this.menuApp = new System.Windows.Forms.MenuItem();
            this.menuAppLiveRead = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuAppEditParams = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuAppTermWind = new System.Windows.Forms.MenuItem();
            this.menuAppAbout = new System.Windows.Forms.MenuItem();
            this.menuAppSystemConfig = new System.Windows.Forms.MenuItem();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuFile);
            this.mainMenu1.MenuItems.Add(this.menuApp);
            // 
            // menuFile
            // 
            this.menuFile.MenuItems.Add(this.menuFileExport);
            this.menuFile.MenuItems.Add(this.menuFileImport);
            this.menuFile.MenuItems.Add(this.menuItem21);
            this.menuFile.MenuItems.Add(this.menuFileViewData);
            this.menuFile.MenuItems.Add(this.menuItem20);
            this.menuFile.MenuItems.Add(this.menuFileMaintenance);
            this.menuFile.MenuItems.Add(this.menuItem1);
            this.menuFile.MenuItems.Add(this.menuFileExit);
            this.menuFile.Text = "File";
            // 
            // menuFileExport
            // 
            this.menuFileExport.MenuItems.Add(this.menuFileExportData);
            this.menuFileExport.MenuItems.Add(this.menuFileExportHole);
            this.menuFileExport.MenuItems.Add(this.menuFileExportProject);
            this.menuFileExport.MenuItems.Add(this.menuFileExportProbe);
            this.menuFileExport.MenuItems.Add(this.menuFileExportProbeLib);
            this.menuFileExport.Text = "Export";
            // 
            // menuFileExportData
            // 
            this.menuFileExportData.Text = "Data";
            this.menuFileExportData.Click += new System.EventHandler(this.menuFileExportData_Click);
            // 
            // menuFileExportHole
            // 
            this.menuFileExportHole.Text = "Hole Settings";
            this.menuFileExportHole.Click += new System.EventHandler(this.menuFileExportHole_Click);
            // 
            // menuFileExportProject
            // 
            this.menuFileExportProject.Text = "Project Settings";
            this.menuFileExportProject.Click += new System.EventHandler(this.menuFileExportProject_Click);
            // 
            // menuFileExportProbe
            // 
            this.menuFileExportProbe.Text = "Probe Settings";
            this.menuFileExportProbe.Click += new System.EventHandler(this.menuFileExportProbe_Click);
            // 
            // menuFileExportProbeLib
            // 
            this.menuFileExportProbeLib.Text = "Probe Library";
            this.menuFileExportProbeLib.Click += new System.EventHandler(this.menuFileExportProbeLib_Click);
            // 
            // menuFileImport
            // 
            this.menuFileImport.MenuItems.Add(this.menuFileImportHole);
            this.menuFileImport.MenuItems.Add(this.menuFileImportProject);
            this.menuFileImport.MenuItems.Add(this.menuFileImportProbe);
            this.menuFileImport.MenuItems.Add(this.menuFileImportProbeLib);
            this.menuFileImport.Text = "Import";
            // 
            // menuFileImportHole
            // 
            this.menuFileImportHole.Text = "Hole Settings";
            this.menuFileImportHole.Click += new System.EventHandler(this.menuFileImportHole_Click);
            // 
            // menuFileImportProject
            // 
            this.menuFileImportProject.Text = "Project Settings";
            this.menuFileImportProject.Click += new System.EventHandler(this.menuFileImportProject_Click);
            // 
            // menuFileImportProbe
            // 
            this.menuFileImportProbe.Text = "Probe Settings";
            this.menuFileImportProbe.Click += new System.EventHandler(this.menuFileImportProbe_Click);
            // 
            // menuFileImportProbeLib
            // 
            this.menuFileImportProbeLib.Text = "Probe Library";
            this.menuFileImportProbeLib.Click += new System.EventHandler(this.menuFileImportProbeLib_Click);
            // 
            // menuItem21
            // 
            this.menuItem21.Text = "-";
            // 
            // menuFileViewData
            // 
            this.menuFileViewData.Text = "View Data";
            this.menuFileViewData.Click += new System.EventHandler(this.menuFileViewData_Click);
            // 
            // menuItem20
            // 
            this.menuItem20.Text = "-";
            // 
            // menuFileMaintenance
            // 
            this.menuFileMaintenance.Text = "Delete/Restore";
            this.menuFileMaintenance.Click += new System.EventHandler(this.menuFileMaintenance_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "-";
            // 
            // menuFileExit
            // 
            this.menuFileExit.Text = "Exit";
            this.menuFileExit.Click += new System.EventHandler(this.menuFileExit_Click);
            // 
            // menuApp
            // 
            this.menuApp.MenuItems.Add(this.menuAppLiveRead);
            this.menuApp.MenuItems.Add(this.menuItem6);
            this.menuApp.MenuItems.Add(this.menuAppEditParams);
            this.menuApp.MenuItems.Add(this.menuItem7);
            this.menuApp.MenuItems.Add(this.menuAppTermWind);
            this.menuApp.MenuItems.Add(this.menuAppAbout);
            this.menuApp.MenuItems.Add(this.menuAppSystemConfig);
            this.menuApp.Text = "Application";
            // 
            // menuAppLiveRead
            // 
            this.menuAppLiveRead.Text = "Live Readings";
            this.menuAppLiveRead.Click += new System.EventHandler(this.menuAppLiveRead_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "-";
            // 
            // menuAppEditParams
            // 
            this.menuAppEditParams.Text = "Edit Settings";
            this.menuAppEditParams.Click += new System.EventHandler(this.menuAppEditParams_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Text = "-";
            // 
            // menuAppTermWind
            // 
            this.menuAppTermWind.Text = "Terminal Window";
            this.menuAppTermWind.Click += new System.EventHandler(this.menuAppTermWind_Click);
            // 
            // menuAppAbout
            // 
            this.menuAppAbout.Text = "About SELSAVIO-604D IRA";
            this.menuAppAbout.Click += new System.EventHandler(this.menuAppAbout_Click);
            // 
            // menuAppSystemConfig
            // 
            this.menuAppSystemConfig.Text = "System Configuration";
            this.menuAppSystemConfig.Click += new System.EventHandler(this.menuAppSystemConfig_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Location = new System.Drawing.Point(7, 0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(146, 37);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(180, 5);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(42, 32);
            // 
            // MainForm1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "MainForm1";
            this.Text = "SELSAVIO-604D IRA";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
