/*
 * Lets the user make a probe library current, either by picking or typing a known name or by
 * giving a folder that holds or will hold a library. It works in two phases driven by the Select
 * menu item. InitControls builds the instruction panel, the name combo box and the text box, and
 * the firstTime flag picks between a plain name prompt and a text box laid over the combo box. The
 * first Select press either switches to a known library or calls SetUpFolderSelection, which
 * clears _selectingName and swaps the UI to a folder path with a browse button. The next press
 * loads or creates the configuration in that folder, adds it to the WorkspaceManager when needed,
 * makes it current and closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Collections.Generic;

using GK_Lib.Dialogs;
using GK_Lib.Settings;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Configuration;

namespace GK_604_IRA.Configuration
{
	/// <summary>
	/// Dialog for selecting an existing probe library or creating a new one.
	/// </summary>
	public class ProbeLibrarySelectionDialog : DialogBase
	{
		#region controls
		private System.Windows.Forms.Label line1;
		private System.Windows.Forms.Label line2;
		private System.Windows.Forms.Label title;
		private System.Windows.Forms.TextBox idField;
		private System.Windows.Forms.Label lbWorkspace;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		#endregion
		#region members
		protected NLog.Logger log = Program.Log;
		/// <summary>
		/// Replaced by the constructor argument; both constructors assign it before InitControls
		/// reads WorkspaceMgr from it.
		/// </summary>
		private Program applicationController = Program.Instance;
		/// <summary>
		/// True only when constructed with firstTime set; cleared after the first successful
		/// Select, when _selectingName is already false, so later presses take the folder branch.
		/// </summary>
		private bool firstCall = false;
		/// <summary>
		/// Snapshot of the manager's library list taken in InitControls; its order fixes the order
		/// of _probeLibNameList.
		/// </summary>
		private ProbeLibConfig[] _probeLibList = null;
		private System.Windows.Forms.ComboBox workspaceNameCB = null;
		private Button _browseButton = null;
		/// <summary>
		/// True while the dialog asks for a name, false once SetUpFolderSelection has switched to
		/// asking for a folder; decides how menuItem2_Click treats idField.Text.
		/// </summary>
		private bool _selectingName = true;
		/// <summary>
		/// Name chosen in the name phase, reused as the default folder suffix and as the name of a
		/// new or renamed library.
		/// </summary>
		private string _probeLibName = "";
		/// <summary>
		/// Names in the same order as the manager's library list, so an index found here is used to
		/// index ProbeLibrarys; stays null when no libraries exist.
		/// </summary>
		private List<string> _probeLibNameList = null;
		private System.ComponentModel.IContainer components = null;
		#endregion
		// Constructor
		public ProbeLibrarySelectionDialog(Program applicationController, bool firstTime)
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			this.Text = "Select...";
			this.firstCall = firstTime;
			this.applicationController = applicationController;
			InitControls();
		}

		/// <summary>
		/// Leaves firstCall false, so the dialog opens in the combo box layout.
		/// </summary>
		public ProbeLibrarySelectionDialog(Program applicationController)
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			this.Text = "Select...";
			this.applicationController = applicationController;
			InitControls();
		}

		#region initialization
		/// <summary>
		/// Lays the controls out top to bottom from the panel down using ScaleX/ScaleY offsets, and
		/// attaches the menu, combo and closing handlers; the bold title Font made here is disposed
		/// by the Closing handler.
		/// </summary>
		private void InitControls()
		{
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

			System.Windows.Forms.Panel panel2 = new System.Windows.Forms.Panel();
			panel2.Width = this.Width;
			panel2.BackColor = System.Drawing.Color.AliceBlue;

			this.title = new System.Windows.Forms.Label();
			this.title.Width = panel2.Width;
			this.title.Height = this.ScaleY(18); // a line of the bold title font
			this.title.Top = panel2.Top;
			this.title.Text = "...Probe Library Name";
			this.title.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			panel2.Controls.Add(this.title);

			this.line1 = new System.Windows.Forms.Label();
			this.line1.Width = panel2.Width;
			this.line1.Height = this.ScaleY(28);
			this.line1.Top = this.title.Bottom + this.ScaleY(10);
			panel2.Controls.Add(this.line1);

			this.line2 = new System.Windows.Forms.Label();
			this.line2.Width = panel2.Width;
			this.line2.Height = this.line1.Height;
			this.line2.Top = this.line1.Bottom + this.ScaleY(10);
			panel2.Controls.Add(this.line2);

			// Panel height is the three label heights plus ScaleY(30): two ScaleY(10) gaps between
			// the labels and a ScaleY(10) margin below.
			panel2.Height = this.title.Height + this.line1.Height + this.line2.Height + this.ScaleY(30);

			this.Controls.Add(panel2);

			string currentName = "";
			// Name of the current library, or empty if there is none; used to preselect the combo
			// box and prefill the text box.
			ProbeLibConfig currentPLConfig = applicationController.WorkspaceMgr.CurrentProbLib;
			if(null != currentPLConfig)
			{
				currentName = currentPLConfig.Name;
			}

			panel2.Visible = true;

			menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			menuItem2.Click += new System.EventHandler(this.menuItem2_Click);

			this._probeLibList = applicationController.WorkspaceMgr.ProbeLibrarys.ToArray();
			
			// perform any work necessary to get select options
			this.workspaceNameCB = new ComboBox();
			// The combo box is filled and added only when at least one library exists; with an
			// empty list _probeLibNameList stays null and the combo stays empty.
			if(null != _probeLibList && _probeLibList.Length > 0)
			{
				_probeLibNameList = new List<string>();
				foreach(ProbeLibConfig plc in _probeLibList)
				{
					_probeLibNameList.Add(plc.Name);
					this.workspaceNameCB.Items.Add(plc.Name);
				}
				this.Controls.Add(this.workspaceNameCB);
				// With no current library the first entry is selected.
				if("" != currentName)
				{
					workspaceNameCB.SelectedItem = currentName;
				}
				else
				{
					workspaceNameCB.SelectedIndex = 0;
				}
			}

			this.lbWorkspace = new System.Windows.Forms.Label();
			this.Controls.Add(this.lbWorkspace);
			this.lbWorkspace.Height = this.ScaleY(14);
			
			//file name edit field
			this.idField = new TextBox();
			this.Controls.Add(this.idField);
			
			this.lbWorkspace.Visible = true;
			this.lbWorkspace.Top = panel2.Bottom + this.ScaleY(20);

			//branch for first time
			if(firstCall)
			{
				// The first-time layout positions only the label and the text box and attaches no
				// SelectedIndexChanged handler, so the combo box never feeds the text box here.
				this.line1.Text    = "Enter a unique, descriptive, name for the initial "
					+ "probe library.";
				this.line2.Text    = "After pressing \"Select\", you'll be asked to specify a "
					+ "location for your new library.";
				this.lbWorkspace.Text = "Probe Library name:";
				this.lbWorkspace.Width = this.Width - this.ScaleY(40);
				this.idField.Width = this.Width - this.ScaleY(60);
				this.idField.Top = this.lbWorkspace.Bottom + this.ScaleY(5);
				this.idField.Left = this.ScaleX(20);
			}
			else
			{
				this.workspaceNameCB.SelectedItem = currentName;
				// Prefilled with the current name so pressing Select at once re-selects it.
				this.idField.Text = currentName;
				this.line1.Visible = false;
				this.line2.Text = "Select the probe library to switch to from the list of "
					+ "names below (or enter a new name):";
				this.line2.Top = this.title.Bottom + this.ScaleY(20);
				this.line2.Height = this.ScaleY(42);
				this.lbWorkspace.Text = "Probe Library names:";

				this.Controls.Add(this.workspaceNameCB);
				// Behind the borderless text box, which edits the name over it.
				this.workspaceNameCB.SendToBack();
				this.workspaceNameCB.Visible = true;
				this.lbWorkspace.Width = this.Width;
				this.workspaceNameCB.Width  = this.Width - this.ScaleX(40);
				this.workspaceNameCB.Top = this.lbWorkspace.Bottom + this.ScaleY(5);
				this.workspaceNameCB.Left = this.ScaleX(20);

				this.workspaceNameCB.Width  = this.Width - this.ScaleX(40);
				this.workspaceNameCB.Top = this.lbWorkspace.Bottom + this.ScaleY(5);
				this.workspaceNameCB.Left = this.ScaleX(20);
				// The borderless text box sits two scaled units inside the combo box and stops
				// ScaleX(16) short of its right edge, so it covers the combo's text area while the
				// drop-down arrow stays uncovered and clickable.
				this.idField.BorderStyle = BorderStyle.None;
				int fromTextBoxWidth = this.ScaleX(16);
				this.idField.Top = this.workspaceNameCB.Top + this.ScaleY(2);
				this.idField.Left = this.workspaceNameCB.Left + this.ScaleY(2);
				this.idField.Width = this.workspaceNameCB.Width - fromTextBoxWidth;
				this.idField.Height = this.workspaceNameCB.Height;
				this.idField.Focus();
				// Picking a list entry copies its text into the text box, which is what Select
				// reads.
				this.workspaceNameCB.SelectedIndexChanged += new EventHandler(workspaceNameCB_SelectedIndexChanged);
			}

			//set up local events
			this.Closing += new CancelEventHandler(ProbeLibrarySelectionDialog_Closing);
		}
		
		/// <summary>
		/// Disposes the bold Font built for the title in InitControls.
		/// </summary>
		private void ProbeLibrarySelectionDialog_Closing(object sender, CancelEventArgs e)
		{
			//eliminate memory leaks
			this.title.Font.Dispose();
		}

		private void workspaceNameCB_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.idField.Text = this.workspaceNameCB.Text;
			this.idField.Focus();
		}
		#endregion

		// Commit
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			// Handles Select. In first-time mode a non-empty name goes straight to folder
			// selection; an empty name falls through to the name branch, matches no entry and also
			// leads to folder selection. In the name phase a known name switches the current
			// library and closes, while an unknown name moves to folder selection and the dialog
			// stays open.
			Cursor.Current = Cursors.WaitCursor;
			if(firstCall && (this.idField.Text.Length > 0))
			{
				this._probeLibName = idField.Text;
				SetUpFolderSelection();
				firstCall = false;
			}
			else
			{
				if(_selectingName)
				{
					// Matching is exact and case-sensitive. Example: with names "North","South",
					// typing "South" gives index 1, and ProbeLibrarys[1] becomes current.
					_probeLibName = idField.Text;
					if ((null != _probeLibNameList) && _probeLibNameList.Contains(_probeLibName))
					{
						int index = _probeLibNameList.IndexOf(_probeLibName);
						// Indexing the manager's list relies on it keeping the order captured by
						// InitControls.
						ProbeLibConfig plc = WorkspaceManager.getInstance().ProbeLibrarys[index];
						if(null != plc)
						{
							WorkspaceManager.getInstance().CurrentProbLib = plc;
						
							this.DialogResult = DialogResult.OK;
							Cursor.Current = Cursors.Default;
							this.Close();
							return;
						}
						else
						{
							MessageBox.Show("Problem with probe library: " + _probeLibName
								+ " - please choose another!", "Probe library problem");
							Cursor.Current = Cursors.Default;
							return;
						}
					}
					else
					{
						SetUpFolderSelection();
					}
				}
				else
				{
					// Folder phase: the text box now holds a path. A null result from
					// createFromConfiguration is handled in the else branch by saving a new
					// configuration in that folder.
					string path = this.idField.Text;
					ProbeLibConfig plc = ProbeLibConfig.createFromConfiguration(path);

					if(null != plc)
					{
						// A library found in the folder whose name is already listed is not added
						// again; it is only made current below.
						if((null == this._probeLibNameList)
							|| (!_probeLibNameList.Contains(plc.Name)))
						{
							//check to make sure we aren't overwriting a config file
							if(!_probeLibName.Equals(plc.Name))
							{
								// When the found library's name differs from the name typed in the
								// first phase the user chooses how to proceed; a matching name is
								// imported without asking.
								Cursor.Current = Cursors.Default;
								//ask user if they want to import the workspace, rename it and then import
								//	or get another folder
								string[] options = {"Import", "Rename", "Try Again", "Cancel"};
								string dispMessage = "The SELSAVIO-604D IRA has detected a probe library (" + plc.Name
									+ ") in the folder:\"" + path + "\"."
									+ "\nPress \"Import\" to add the existing probe library to the current config."
									+ "\nPress \"Rename\" to rename the existing probe library then import it."
									+ "\nPress \"Try Again\" to select another folder.";
							
								ShowOptionsDialog dlg = new ShowOptionsDialog(dispMessage,
									"Probe library exists!", options, 0, (int)MessageBoxIcon.None);
							
								DialogResult r = dlg.ShowDialog();
								dlg.Dispose();
								// OK keeps the found name and goes on to add it; Yes renames it to
								// the typed name and saves it first; No returns with the dialog
								// still open so another folder can be entered; Cancel and any
								// other result close the dialog with Cancel.
								switch(r)
								{
									case DialogResult.OK:
										break;
									case DialogResult.Yes:
										try
										{
											Cursor.Current = Cursors.WaitCursor;
											plc.Name = this._probeLibName;
											plc.save();
										}
										catch(CaltetixConfigurationException)
										{
											Cursor.Current = Cursors.Default;
											MessageBox.Show("Problem saving probe library: " + _probeLibName
												, "Probe library problem");
											// A failed save leaves the dialog open in the folder
											// phase.
											return;
										}
										break;
									case DialogResult.No:
										return;
									case DialogResult.Cancel:
										Cursor.Current = Cursors.Default;
										this.DialogResult = DialogResult.Cancel;
										this.Close();
										return;
									default:
										Cursor.Current = Cursors.Default;
										this.DialogResult = DialogResult.Cancel;
										this.Close();
										return;
								}
							}

							try
							{
								// A library with an empty name takes the typed name, or "temp"
								// when that is empty too.
								if(plc.Name.Equals(""))
								{
									if(_probeLibName.Equals(""))
										plc.Name = "temp";
									else
										plc.Name = _probeLibName;
								}
								// Any failure while adding is logged and ends the dialog with
								// Cancel without changing the current library.
								WorkspaceManager.getInstance().AddProbeLib(plc);
							}
							catch(Exception ex)
							{
								Program.Log.Error("Error adding workspace: " + ex.Message);
								Cursor.Current = Cursors.Default;
								this.DialogResult = DialogResult.Cancel;
								this.Close();
								return;
							}
						}
						if(null == this._probeLibNameList)
						{
							WorkspaceManager.getInstance().AddProbeLib(plc);
						}

					}
					else
					{
						// New library with the typed name at the given path;
						// saveAsNewConfiguration writes its configuration file into that folder
						// before it is registered.
						plc = new ProbeLibConfig("", _probeLibName, "", path, true);
						//this is a new config directory - save the configuration file
						plc.saveAsNewConfiguration(path);
						WorkspaceManager.getInstance().AddProbeLib(plc);
					}
					
					// Reached on every folder-phase path that does not return early, including a
					// found library whose name was already listed.
					WorkspaceManager.getInstance().CurrentProbLib = plc;
					Cursor.Current = Cursors.Default;
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
			}
			
		}

		/// <summary>
		/// Does all of the back end work necessary to switch the UI to allow
		/// 	for folder selection instead of name selection
		/// </summary>
		private void SetUpFolderSelection()
		{
			string folderSep = applicationController.FolderSeperator;
			// Clearing this flag is what makes the next Select press run the folder branch.
			_selectingName = false;
			this.title.Text = "...Probe Library folder";
			this.lbWorkspace.Text = "New Probe Library Folder:";
			if(null != workspaceNameCB)
				this.workspaceNameCB.Visible = false;
			this.idField.Visible = true;
			// Plain concatenation: the first-phase name is appended directly to
			// SharedProbeLibFolder, with no separator added here.
			this.idField.Text = Program.SharedProbeLibFolder  + this._probeLibName;
			this.lbWorkspace.Width  = this.Width;
			this.idField.Top = this.lbWorkspace.Bottom + this.ScaleY(5);
			this.idField.Left = this.ScaleX(20);

			this._browseButton = new Button();
			this._browseButton.Text = "...";
			this._browseButton.Top = this.idField.Top;
			this._browseButton.Width = this.ScaleX(25);
			this._browseButton.Height = this.ScaleY(23); // room for its caption under Mono

			// The width leaves room for the button plus ScaleX(45) of margins: ScaleX(20) on the
			// left, ScaleX(10) before the button and ScaleX(15) after it.
			this.idField.Width = this.Width - (this._browseButton.Width + this.ScaleX(45));
			this._browseButton.Left = this.idField.Right + this.ScaleX(10);

			this.Controls.Add(this._browseButton);
			//set up an event
			_browseButton.Click += new EventHandler(_browseButton_Click);

			this.line1.Visible = false;
			this.line2.Text = "Enter a probe library folder or use the Browse button [...] "
				+ "to navigate to or create a new folder.";
			this.line2.Height = this.ScaleY(42);
			this.line2.Top = this.title.Bottom + this.ScaleY(20);
			this.idField.BorderStyle = BorderStyle.FixedSingle;
			// Asked again, or Mono keeps the height it had without a border.
			this.idField.Height = this._browseButton.Height;
			//select the folder name text
			this.idField.Focus();
			// Caret goes to the end of the path with nothing selected, so typing extends the
			// folder name.
			this.idField.SelectionLength = 0;
			this.idField.SelectionStart = this.idField.Text.Length;
			//back to the normal cursor
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// A folder has been selected - set the text to the file name
		/// </summary>
		private void _browseButton_Click(object sender, EventArgs e)
		{
			// Opens a folder picker at the typed path; only OK replaces the text, and the picker
			// is disposed either way.
			MobilePractices.OpenFileDialogEx.OpenFileDialogEx ofd = new MobilePractices.OpenFileDialogEx.OpenFileDialogEx();
			ofd.SelectionMode = MobilePractices.OpenFileDialogEx.OpenFileDialogEx.SelectionModes.Folders;
			ofd.Text = "Select Folder";
			ofd.InitialDirectory = this.idField.Text;
			DialogResult result = ofd.ShowDialog();

			if(result == DialogResult.OK)
			{
				this.idField.Text = ofd.CurrentPath;
			}
			ofd.Dispose();
		}

		#region form closure handlers
		//Cancel
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			// Cancel closes without touching the current library.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer Generated Controls
		/// <summary>
		/// menuItem1 is Cancel and menuItem2 is Select; both are added to mainMenu1, and
		/// InitControls attaches their click handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Cancel";
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Select";
			// 
			// ProbeLibrarySelectionDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "WorkspaceSelectionDialog";
			this.Text = "WorkspaceSelectionDialog";
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

	}
}
