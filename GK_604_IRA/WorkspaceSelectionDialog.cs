/*
 * Picks the workspace the program will work in, either an existing one by name or a new one tied
 * to a folder, and makes it current in the shared WorkspaceManager. The form runs two steps over
 * the same controls: a name step and, for a name not yet known, a folder step; _selectingName
 * tells menuSelect_Click which step it is handling. A folder that already holds a workspace
 * configuration can be imported, or the user can rename or choose another folder; otherwise a new
 * configuration is saved there. The first-call flag changes the prompts and leaves out the list of
 * existing names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GK_Lib.Dialogs;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Configuration;
using MobilePractices.OpenFileDialogEx;

namespace GK_604_IRA
{
    /// <summary>
    /// Dialog for selecting an existing workspace or creating a new one: a name step, then for a
    /// new name a folder step. On OK the workspace is current in the WorkspaceManager.
    /// </summary>
    public class WorkspaceSelectionDialog : DialogBase
    {
        private Label _line1;
        private Label _line2;
        private Label _title;
        private TextBox _idField;
        private Label _lbWorkspace;
        private ComboBox _workspaceNameCB;
        private Button _browseButton;
        private readonly string _appName;
        private readonly bool _firstCall;
        /// <summary>
        /// True while the text box holds a workspace name, false while it holds a folder path;
        /// menuSelect_Click branches on it.
        /// </summary>
        private bool _selectingName = true;
        /// <summary>
        /// Name taken in the name step. It is used for the default folder, a new configuration and
        /// SetCurrentWorkspace, and is replaced by the found name on Import.
        /// </summary>
        private string _workspaceName = "";
        /// <summary>
        /// Read once in the constructor; the name step compares against it with Array.IndexOf,
        /// which is case-sensitive.
        /// </summary>
        private readonly string[] _workspaceNames;
        private readonly WorkspaceManager _wm;

        public WorkspaceSelectionDialog(string appName, bool firstTime)
        {
            _appName = appName;
            _firstCall = firstTime;
            _wm = Program.Instance.WorkspaceMgr;
            if (null == _wm)
            {
                // Program could not load or create the configuration: try again as it does.
                string configFile = Program.ApplicationDataFolder + Constants.CONFIG_FILE;
                string convFile = Program.ApplicationDataFolder + Constants.CONVERSIONS_FILE;
                // Loading the existing configuration is tried first, and a new one is created only
                // when that gives null. The result is stored back so later code sees the same
                // manager.
                _wm = WorkspaceManager.initializeConfiguration(configFile, convFile)
                    ?? WorkspaceManager.createNewConfiguration(configFile, convFile);
                Program.Instance.WorkspaceMgr = _wm;
            }
            _workspaceNames = _wm.WorkspaceNames;
            // InitializeComponent must run before InitControls, which sizes everything from the
            // ClientSize it sets.
            InitializeComponent();
            InitControls();
        }

        private void InitControls()
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;

            Panel panel2 = new Panel();
            panel2.Width = this.ClientSize.Width;
            panel2.BackColor = Color.AliceBlue;

            _title = new Label();
            _title.Width = panel2.Width;
            _title.Height = this.ScaleY(18);
            _title.Text = Constants.MSG_WRKSPC_TITLE_NAME;
            _title.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            panel2.Controls.Add(_title);

            _line1 = new Label();
            _line1.Width = panel2.Width;
            _line1.Height = this.ScaleY(28);
            _line1.Top = _title.Bottom + this.ScaleY(10);
            panel2.Controls.Add(_line1);

            // Tall enough for the three-line folder prompt.
            _line2 = new Label();
            _line2.Width = panel2.Width;
            _line2.Height = this.ScaleY(42);
            panel2.Controls.Add(_line2);

            // Sum of the three label heights plus 30 of spacing. Unscaled, the title spans 0 to
            // 18, line1 28 to 56 and line2 66 to 108, so the panel is 118 high and leaves 10
            // below.
            panel2.Height = _title.Height + _line1.Height + _line2.Height + this.ScaleY(30);
            this.Controls.Add(panel2);

            _lbWorkspace = new Label();
            _lbWorkspace.Top = panel2.Bottom + this.ScaleY(20);
            _lbWorkspace.Height = this.ScaleY(14);
            _lbWorkspace.Width = this.ClientSize.Width - this.ScaleX(40);
            this.Controls.Add(_lbWorkspace);

            _idField = new TextBox();
            _idField.Top = _lbWorkspace.Bottom + this.ScaleY(5);
            _idField.Left = this.ScaleX(20);
            _idField.Width = this.ClientSize.Width - this.ScaleX(60);
            this.Controls.Add(_idField);

            if (_firstCall)
            {
                // On the first call there is no list; the user types a new name in the plain text
                // box.
                SetLines(Constants.MSG_WORKSPACES_INIT_LINE1, Constants.MSG_WORKSPACES_INIT_LINE2);
                _lbWorkspace.Text = "Workspace name:";
            }
            else
            {
                SetLines(null, Constants.MSG_WRKSPC_LINE2_NAME);
                _lbWorkspace.Text = "Workspace names:";

                // Added after the text box, so it lies behind it: the borderless text box covers
                // all of the combo but its arrow, which makes the list editable.
                _workspaceNameCB = new ComboBox();
                _workspaceNameCB.DropDownStyle = ComboBoxStyle.DropDownList;
                _workspaceNameCB.Items.AddRange(_workspaceNames);
                _workspaceNameCB.Width = this.ClientSize.Width - this.ScaleX(40);
                _workspaceNameCB.Top = _idField.Top;
                _workspaceNameCB.Left = this.ScaleX(20);
                this.Controls.Add(_workspaceNameCB);

                WorkspaceConfig current = _wm.CurrentWorkspace;
                string currentName = (null != current) ? current.Name : "";
                // With no current workspace the field starts empty.
                _workspaceNameCB.SelectedItem = currentName;
                _idField.Text = currentName;
                _idField.BorderStyle = BorderStyle.None;
                _idField.Top = _workspaceNameCB.Top + this.ScaleY(2);
                _idField.Left = _workspaceNameCB.Left + this.ScaleX(2);
                // 16 narrower than the combo, so its arrow stays clickable to the right of the
                // text box.
                _idField.Width = _workspaceNameCB.Width - this.ScaleX(16);
                _workspaceNameCB.SelectedIndexChanged += new EventHandler(workspaceNameCB_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Shows the prompt lines; without a first line the second moves up under the title.
        /// </summary>
        private void SetLines(string line1, string line2)
        {
            _line1.Visible = null != line1;
            _line1.Text = line1;
            _line2.Text = line2;
            // Without line1, line2 sits 20 below the title instead of 10 below line1: unscaled,
            // its top is 38 instead of 66.
            _line2.Top = (null != line1) ? _line1.Bottom + this.ScaleY(10) : _title.Bottom + this.ScaleY(20);
        }

        private void workspaceNameCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the picked name into the text box lying over the combo, which is where
            // menuSelect_Click reads it.
            _idField.Text = _workspaceNameCB.Text;
            _idField.Focus();
        }

        // Commit
        private void menuSelect_Click(object sender, EventArgs e)
        {
            if (_selectingName)
            {
                _workspaceName = _idField.Text.Trim();
                // An empty name does nothing and leaves the dialog in the name step.
                if (0 == _workspaceName.Length)
                {
                    return;
                }
                // A known name skips the folder step and falls through to SetCurrentWorkspace
                // below. An unknown one switches the form to the folder step and waits for the
                // next Select.
                if (Array.IndexOf(_workspaceNames, _workspaceName) < 0)
                {
                    SetUpFolderSelection();
                    return;
                }
            }
            else
            {
                string path = _idField.Text;
                // A non-null result means the folder already holds a workspace configuration.
                WorkspaceConfig wc = WorkspaceConfig.createFromConfiguration(path);
                if (null != wc)
                {
                    string[] options = { "Import", "Rename", "Try Again", "Cancel" };
                    string dispMessage = "The " + _appName + " has detected a workspace (" + wc.Name
                        + ") in the folder:\"" + path + "\"."
                        + "\nPress \"Import\" to add the existing workspace to the current config."
                        + "\nPress \"Rename\" to choose another name for the new workspace."
                        + "\nPress \"Try Again\" to select another folder.";
                    ShowOptionsDialog dlg = new ShowOptionsDialog(dispMessage, "Workspace exists!", options, 0, (int)MessageBoxIcon.None);
                    DialogResult r = dlg.ShowDialog();
                    dlg.Dispose();
                    // OK goes on to import, Yes returns to the name step for Rename, No stays in
                    // the folder step to try another folder, and any other result cancels the
                    // whole dialog.
                    switch (r)
                    {
                        case DialogResult.OK:
                            break;
                        case DialogResult.Yes:
                            SetUpNameSelection();
                            return;
                        case DialogResult.No:
                            return;
                        default:
                            menuCancel_Click(sender, e);
                            return;
                    }
                    // Registered under its own name (in place of a known one of that name).
                    _workspaceName = wc.Name;
                }
                else
                {
                    try
                    {
                        // A new config folder: save the configuration file there.
                        wc = new WorkspaceConfig("", _workspaceName, "", path, true);
                        // If saving fails, the error is logged and shown, and the dialog stays in
                        // the folder step with nothing added.
                        wc.saveAsNewConfiguration(path);
                    }
                    catch (CaltetixConfigurationException ex)
                    {
                        Program.Log.Error("Error creating workspace: " + ex.Message);
                        MessageBox.Show("Problem saving workspace: " + _workspaceName, "Workspace problem");
                        return;
                    }
                }
                // Both an imported and a newly saved workspace are added here before being made
                // current.
                _wm.AddWorkspace(wc);
            }
            // Reached for a known name from the name step, or after AddWorkspace in the folder
            // step.
            _wm.SetCurrentWorkspace(_workspaceName);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Switches the UI from name selection to folder selection.
        /// </summary>
        private void SetUpFolderSelection()
        {
            _selectingName = false;
            _title.Text = Constants.MSG_WRKSPC_TITLE_FOLDER;
            SetLines(_firstCall ? Constants.MSG_NO_WORKSPACES_LINE1 : null, Constants.MSG_NO_WORKSPACES_LINE2);
            _lbWorkspace.Text = "New Workspace Folder:";
            if (null != _workspaceNameCB)
            {
                _workspaceNameCB.Visible = false;
            }
            // The default folder is the shared workspaces folder with the name appended by plain
            // string concatenation.
            _idField.Text = Program.SharedWorkspacesFolder + _workspaceName;
            _idField.Top = _lbWorkspace.Bottom + this.ScaleY(5);
            _idField.Left = this.ScaleX(20);
            _idField.BorderStyle = BorderStyle.FixedSingle;

            // Created on the first switch only; after a Rename the same button is shown again.
            if (null == _browseButton)
            {
                _browseButton = new Button();
                _browseButton.Text = "...";
                _browseButton.Top = _idField.Top;
                _browseButton.Width = this.ScaleX(25);
                _browseButton.Click += new EventHandler(browseButton_Click);
                this.Controls.Add(_browseButton);
            }
            _browseButton.Visible = true;
            // Leaves 45 units plus the button width. Unscaled, on a 240-wide client the field runs
            // from 20 to 190 and the button from 200 to 225.
            _idField.Width = this.ClientSize.Width - (_browseButton.Width + this.ScaleX(45));
            _browseButton.Left = _idField.Right + this.ScaleX(10);
            _idField.Focus();
            // Puts the caret after the default path so the user can extend or edit the folder
            // name.
            _idField.SelectionStart = _idField.Text.Length;
        }

        /// <summary>
        /// Back from the folder step to ask for another name ("Rename").
        /// </summary>
        private void SetUpNameSelection()
        {
            _selectingName = true;
            _title.Text = Constants.MSG_WRKSPC_TITLE_NAME;
            SetLines(null, Constants.MSG_WRKSPC_LINE2_NEW_NAME);
            _lbWorkspace.Text = "Workspace name:";
            // The button exists here, since this step is only reached from the folder step. The
            // combo stays hidden, so the new name has to be typed.
            _browseButton.Visible = false;
            _idField.Width = this.ClientSize.Width - this.ScaleX(60);
            // Prefills the name that led to the conflict.
            _idField.Text = _workspaceName;
            _idField.Focus();
        }

        /// <summary>
        /// A folder has been selected - set the text to the folder
        /// </summary>
        private void browseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialogEx ofd = new OpenFileDialogEx();
            ofd.SelectionMode = OpenFileDialogEx.SelectionModes.Folders;
            ofd.Text = Constants.MSG_WRKSPC_TITLE_FOLDER;
            ofd.InitialDirectory = _idField.Text;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // The text changes only on OK; the dialog is disposed in either case.
                _idField.Text = ofd.CurrentPath;
            }
            ofd.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the bold Font created for _title in InitControls.
                _title.Font.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            MenuItem menuCancel = new MenuItem();
            MenuItem menuSelect = new MenuItem();
            this.SuspendLayout();
            this.mainMenu1.MenuItems.Add(menuCancel);
            this.mainMenu1.MenuItems.Add(menuSelect);
            menuCancel.Text = "Cancel";
            menuCancel.Click += new EventHandler(menuCancel_Click);
            menuSelect.Text = "Select";
            menuSelect.Click += new EventHandler(menuSelect_Click);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 268);
            this.ControlBox = false;
            this.MinimizeBox = false;
            this.Name = "WorkspaceSelectionDialog";
            this.Text = "Select...";
            this.ResumeLayout(false);
        }
    }
}
