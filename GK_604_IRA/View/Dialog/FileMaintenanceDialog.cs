using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using GK_Lib;
using Caltetix_Lib.Workspace.Configuration;

namespace GK_604_IRA.View.Dialog
{
	/// <summary>
	/// Summary description for FileMaintenanceDialog.
	/// </summary>
	public class FileMaintenanceDialog : GK_Lib.Dialogs.DialogBase
	{
		private System.Windows.Forms.MenuItem menuItem1;
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.menuItem1 = new System.Windows.Forms.MenuItem();

			this.SuspendLayout();

			// Assign to the Close menu button in the mainMenu1 from DialogBase 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.menuItem1.Text = "Exit";
			this.menuItem1.Click += new EventHandler(this.menuItem1_Click);

			// Main control
			this.AutoScaleDimensions = new Size(96, 96);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "FileMaintenanceDialog";
			this.ResumeLayout( false );
		}
		// Required designer variable.
		private System.ComponentModel.IContainer components = null;
		#endregion

		// Dialog data members
		private int			_xPad			= 5;
		private int			_yPad			= 5;
		/// <summary>
		/// Left empty, the data file search throws ArgumentException, which is swallowed, so the
		/// Data Files button stays disabled.
		/// </summary>
		private string		_dataFolder		= "";


		/// <summary>
		/// Temp working folder used to un-inqueue deleted files.
		/// </summary>
		private string	destFolder		= string.Format("{0}{1}", Program.SharedWorkspacesFolder,
			@"temp$$$$\");

        private GroupingPanel   group1			= new GroupingPanel("Delete/Restore files for:", true);
		private Button			btnProjects		= new Button();
		private Button			btnHoles		= new Button();
		private Button			btnProbes		= new Button();
		private Button			btnProbeLibs	= new Button();
		private Button			btnDataFiles	= new Button();
		private Button			btnWorkspaces	= new Button();

		// Files found in our temp storage directory
		List<string>			_holeFolders = new List<string>();
		List<string>			_probeFolders = new List<string>();
		List<string>			_projectFolders = new List<string>();
		List<string>			_probeLibFolders = new List<string>();
		List<string>			_workspaceFolders = new List<string>();
		string[]				_dataFiles = null;


		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="dataFilePath"></param>
		public FileMaintenanceDialog(string dataFilePath)
		{
			// The folder must be stored before CheckFiles runs at the end of the constructor,
			// because CheckFiles reads it to list the data files.
			_dataFolder = dataFilePath;
			InitializeComponent();

			// scale the pad size to just use pixels for making UI adjustments
			_xPad		= base.ScaleX(_xPad);
			// The pads are converted to device pixels before InitControls, because every button
			// size and position there is derived from them.
			_yPad		= base.ScaleY(_yPad);

			// Init the dialog controls
			InitControls();

			// Search for any files
			CheckFiles();
		}

		/// <summary>
		/// Search our temp folder for any saved files that can be restored
		/// </summary>
		private void CheckFiles()
		{
			// Create directory if it doesn't exist - should exist for app to work
			if (!Directory.Exists(destFolder))
				Directory.CreateDirectory(destFolder);

			// Each subfolder of the temp folder is one trashed item, and the marker file inside it
			// gives its type.
			string[] foldersFound = Directory.GetDirectories(destFolder);
			try
			{
				// Only "*.gkn" files directly in the data folder are listed. If the path is empty
				// or missing, _dataFiles keeps its previous value: null at start, and null after
				// UpdateFolderLists.
				_dataFiles = Directory.GetFiles(_dataFolder, "*.gkn");
			}
			catch (ArgumentException) // empty path passed to function
			{
			}
			catch (DirectoryNotFoundException) // directory not found
			{
			}
			if (foldersFound.Length > 0)
			{
				foreach (string folder in foldersFound)
				{
					// The trailing backslash puts the marker inside the folder, so "temp$$$$\abc"
					// is tested as "temp$$$$\abc\.hole".
					string projFolder = string.Format("{0}\\", folder);
					// The checks run in the order hole, proj, probe, prblib, wkspc. A folder
					// holding several markers is listed only under the first one that matches, and
					// a folder with none is ignored.
					if (File.Exists(string.Format("{0}.hole", projFolder)))
					{
						_holeFolders.Add(folder);
					}
					else if (File.Exists(string.Format("{0}.proj", projFolder)))
					{
						_projectFolders.Add(folder);
					}
					else if (File.Exists(string.Format("{0}.probe", projFolder)))
					{
						_probeFolders.Add(folder);
					}
					else if (File.Exists(string.Format("{0}.prblib", projFolder)))
					{
						_probeLibFolders.Add(folder);
					}
					else if (File.Exists(string.Format("{0}.wkspc", projFolder)))
					{
						_workspaceFolders.Add(folder);
					}
				}
			}
		}


		/// <summary>
		/// Setup dialog controls and positions
		/// </summary>

		private void InitControls()
		{
			this.Text = "File Delete/Restore";

			// #1 setup file delete/restore buttons inside panel
			this.Controls.Add(this.group1);
			this.group1.Location = new Point(0, 0);
			this.group1.Width = this.Width;
			this.group1.Margin = new int[] { _yPad, 0, _xPad, _xPad };

			// Panel controls
			this.group1.Controls.Add(this.btnHoles);
			this.group1.Controls.Add(this.btnProjects);
			this.group1.Controls.Add(this.btnProbes);
			this.group1.Controls.Add(this.btnProbeLibs);
			this.group1.Controls.Add(this.btnDataFiles);
			this.group1.Controls.Add(this.btnWorkspaces);

			// Button titles
			this.btnProjects.Text		= "Projects";
			this.btnHoles.Text			= "Holes";
			this.btnProbeLibs.Text		= "Probe Libraries";
			this.btnProbes.Text			= "Probes";
			this.btnWorkspaces.Text		= "Workspaces";
			this.btnDataFiles.Text		= "Data Files";

			// button dimentions
			int bWidth = (this.group1.Width - 6 * _xPad) / 2;
			int bHeight = _yPad * 5;
			this.btnHoles.Size			= new Size(bWidth, bHeight);
            this.btnProbes.Size			= new Size(bWidth, bHeight);
			this.btnProjects.Size		= new Size(bWidth, bHeight);
			this.btnProbeLibs.Size		= new Size(bWidth, bHeight);
			this.btnWorkspaces.Size		= new Size(bWidth, bHeight);
			this.btnDataFiles.Size		= new Size(bWidth, bHeight);

			// Button placements
			this.btnHoles.Location		= new Point(2 * _xPad, 5 * _yPad);
            this.btnProbes.Location		= new Point(2 * _xPad, this.btnHoles.Bottom + 2 * _yPad);
			this.btnProjects.Location	= new Point(this.btnHoles.Right + 2 * _xPad, this.btnHoles.Top);
			this.btnProbeLibs.Location	= new Point(this.btnProjects.Left, this.btnProbes.Top);
			this.btnDataFiles.Location	= new Point(2 * _xPad, this.btnProbes.Bottom + 2 * _yPad);
			this.btnWorkspaces.Location = new Point(this.btnProjects.Left, this.btnDataFiles.Top);

			// The group ends two pads below the last row so that it encloses all six buttons.
			this.group1.Height = this.btnWorkspaces.Bottom + (2 * _yPad);

			// Add event handlers
			this.btnHoles.Click += new EventHandler(btnHoles_Click);
			this.btnProbes.Click += new EventHandler(btnProbes_Click);
			this.btnProjects.Click += new EventHandler(btnProjects_Click);
			this.btnProbeLibs.Click += new EventHandler(btnProbeLibs_Click);
			this.btnDataFiles.Click += new EventHandler(btnDataFiles_Click);
			this.btnWorkspaces.Click += new EventHandler(btnWorkspaces_Click);
			this.Load += new EventHandler(FileMaintenanceDialog_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FileMaintenanceDialog_Closing);
		}

		/// <summary>
		/// Clean up controls before closeing Dialog box to clear up memory issues
		/// on window CE devices
		/// </summary>
		private void FileMaintenanceDialog_Closing(object sender, 
			System.ComponentModel.CancelEventArgs e)
		{
			// Remove event handlers
			this.Load -= new EventHandler(FileMaintenanceDialog_Load);
			btnHoles.Click -= new EventHandler(btnHoles_Click);
			btnProbes.Click -= new EventHandler(btnProbes_Click);
			btnProjects.Click -= new EventHandler(btnProjects_Click);
			btnProbeLibs.Click -= new EventHandler(btnProbeLibs_Click);
			btnDataFiles.Click -= new EventHandler(btnDataFiles_Click);
			btnWorkspaces.Click -= new EventHandler(btnWorkspaces_Click);
			
			try
			{
				// Disposing the panel also disposes the buttons it contains, so the button Dispose
				// calls below may meet already disposed controls. The catches absorb that.
				this.group1.Dispose();

				// Delay to allow the other threads to get done
				Thread.Sleep(5);

				// Clean up controls
				btnHoles.Dispose();
				btnProbes.Dispose();
				btnProjects.Dispose();
				btnProbeLibs.Dispose();
				btnWorkspaces.Dispose();
				btnDataFiles.Dispose();
			}
			catch (System.ObjectDisposedException)
			{
			}
			catch (System.NullReferenceException)
			{
			}
			
			// Clear lists
			_holeFolders.Clear();
			_projectFolders.Clear();
			_probeFolders.Clear();
			_probeLibFolders.Clear();
			_workspaceFolders.Clear();
		}

		/// <summary>
		/// Re-init folder lists and button status
		/// </summary>
		private void UpdateFolderLists()
		{
			// This is reset first so that a failed data file search leaves it null rather than
			// holding the stale list.
			_dataFiles = null;
			// Clear lists
			_holeFolders.Clear();
			_projectFolders.Clear();
			_probeFolders.Clear();
			_probeLibFolders.Clear();
			_workspaceFolders.Clear();

			// Re-init lists
			CheckFiles();
			// The scan has to come first, because the enabled state of each button is computed
			// from the refreshed lists.
			UpdateButtons();
		}
		/// <summary>
		/// Will display list of restoreable objects in a delete/restore dialog
		/// when selected.
		/// </summary>
		/// <returns>False if one of the object types has at least one folder in temp directory</returns>
		private bool UpdateButtons()
		{
			// Enable buttons based on files to restore/purge
			btnHoles.Enabled = _holeFolders.Count > 0;
			btnProjects.Enabled = _projectFolders.Count > 0;
			btnProbes.Enabled = _probeFolders.Count > 0;
			btnProbeLibs.Enabled = _probeLibFolders.Count > 0;
			btnDataFiles.Enabled = (_dataFiles != null && _dataFiles.Length > 0);
			btnWorkspaces.Enabled = _workspaceFolders.Count > 0;

			// True only when every button is disabled, meaning there is nothing to restore or
			// purge; the Load handler then closes the dialog.
			return (!btnHoles.Enabled && 
					!btnProjects.Enabled &&
					!btnProbes.Enabled &&
					!btnProbeLibs.Enabled &&
					!btnDataFiles.Enabled &&
					!btnWorkspaces.Enabled
					);
		}

		/// <summary>
		/// Launch TrashcanDlg to restore/purge workspaces
		/// </summary>
		private void btnWorkspaces_Click(object sender, EventArgs e)
		{
			// Each handler follows the same steps: show the child dialog modally, dispose it, then
			// rescan, because restoring or purging changes what the temp folder holds.
			DeleteRestoreBase deleteRest = new DeleteRestoreBase( 
											_workspaceFolders.ToArray(),
											new string[] { "Workspace Name", "Selected" },
											"Delete/Restore Workspaces");

			// Init the right hand info panel
			deleteRest.InfoPaneInit("Workspace information", new string[] {"Name:" });

			// Setup the display grid
			deleteRest.InitGrid(ConfigElements.Workspace);
			deleteRest.ShowDialog();
			deleteRest.Dispose();

			// Re-init the folder lists
			UpdateFolderLists();
		}

		/// <summary>
		/// Launch TrashcanDlg to delete data files
		/// </summary>
		private void btnDataFiles_Click(object sender, EventArgs e)
		{
			// Data files use the other constructor with an empty int array and get their title
			// from Text, because they are only deleted, not restored.
			DeleteRestoreBase deleteRest = new DeleteRestoreBase(
											_dataFiles,
											new string[] { "File Name", "Select" },
											new int[0]);

			// Init the right hand info panel
			deleteRest.InfoPaneInit("Data File information", new string[] { "Hole:","Project:",
				"Date/Time:" });

			// Setup the display grid
			deleteRest.InitGrid(ConfigElements.Data);
			deleteRest.Text = "Delete Data Files";
			deleteRest.ShowDialog();
			deleteRest.Dispose();

			// Re-init the folder lists
			UpdateFolderLists();
		}

		/// <summary>
		/// Launch TrashcanDlg to restore/purge probe libraries
		/// </summary>
		private void btnProbeLibs_Click(object sender, EventArgs e)
		{
			DeleteRestoreBase deleteRest = new DeleteRestoreBase(
											_probeLibFolders.ToArray(),
											new string[] { "Probe Library Name", "Selected" },
											"Delete/Restore Probe Libraries");

			// Init the right hand info panel
			deleteRest.InfoPaneInit("Probe Library information", new string[] { "Library Name:" });

			// Setup the display grid
			deleteRest.InitGrid(ConfigElements.ProbeLib);
			deleteRest.ShowDialog();
			deleteRest.Dispose();

			// Re-init the folder lists
			UpdateFolderLists();
		}


		/// <summary>
		/// Launch TrashcanDlg to restore/purge projects
		/// </summary>
		private void btnProjects_Click(object sender, EventArgs e)
		{
			DeleteRestoreBase deleteRest = new DeleteRestoreBase( 
											_projectFolders.ToArray(), 
											new string[] {"Project Name", "Selected" },
											"Delete/Restore Projects");

			// Init the right hand info panel
			deleteRest.InfoPaneInit("Project information", new string[] {"Project Name:","Workspace:" });

			// Setup the display grid
			deleteRest.InitGrid(ConfigElements.Project);
			deleteRest.ShowDialog();
			deleteRest.Dispose();

			// Re-init the folder lists
			UpdateFolderLists();
		}

		/// <summary>
		/// Launch TrashcanDlg to restore/purge probes
		/// </summary>
		private void btnProbes_Click(object sender, EventArgs e)
		{
			DeleteRestoreBase deleteRest = new DeleteRestoreBase( 
											_probeFolders.ToArray(), 
											new string[] { "Probe Name", "Selected" },
											"Delete/Restore Probes");

			// Init the right hand info panel
			deleteRest.InfoPaneInit("Probe information", new string[] {"Probe Name:","Probe Library:" });

			// Setup the display grid
			deleteRest.InitGrid(ConfigElements.Probe);
			deleteRest.ShowDialog();
			deleteRest.Dispose();

			// Re-init the folder lists
			UpdateFolderLists();
		}

		/// <summary>
		/// Launch TrashcanDlg to restore/purge holes
		/// </summary>
		private void btnHoles_Click(object sender, EventArgs e)
		{
			DeleteRestoreBase deleteRest = new DeleteRestoreBase( 
											_holeFolders.ToArray(), 
											new string[] {"Hole Name", "Selected" },
											"Delete/Restore Holes");

			// Init the right hand info panel
			deleteRest.InfoPaneInit("Hole information", new string[] {"Hole Name:","Project:","Workspace:" });

			// Setup the display grid
			deleteRest.InitGrid(ConfigElements.Hole);
			deleteRest.ShowDialog();
			deleteRest.Dispose();

			// Re-init the folder lists
			UpdateFolderLists();
		}

		/// <summary>
		/// Check form to see if there are folders in the temp directory to restore
		/// </summary>
		private void FileMaintenanceDialog_Load(object sender, EventArgs e)
		{
			// Test if anything was found in the temp directory to restore
			if (UpdateButtons() == true)
			{
				// Nothing to process - no files to restore or purge
				MessageBox.Show("No files found to delete or restore.",
								"Trash empty",
								MessageBoxButtons.OK,
								MessageBoxIcon.Exclamation,
								MessageBoxDefaultButton.Button1);

				// Force closing
				this.Close();
			}
		}

		/// <summary>
		/// Exit dialog picked from menu
		/// </summary>
		private void menuItem1_Click(object sender, EventArgs e)
		{
			this.Close();
		}

	}
}
