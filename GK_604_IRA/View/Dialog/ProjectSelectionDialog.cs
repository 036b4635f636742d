using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
 
using Caltetix_Lib.Workspace.Configuration;

namespace GK_604_IRA.View.Dialog
{
	/// <summary>
	/// Select or create a new Project name dialog
	/// </summary>
	public class ProjectSelectionDialog : GK_Lib.Dialogs.DialogBase
	{
		// Logger instance
		protected NLog.Logger log = Program.Log;

		// members
		private bool			_allowNewProject = true;
		private Label			line1;
		private Label			line2;
		private Label			title;
		private string			folderSeperator = System.IO.Path.PathSeparator.ToString();
		private ComboBox		projectNameCB = null;
		private System.Windows.Forms.TextBox idField;
		private System.Windows.Forms.Label lblProjectNames;
		private string			_message = "";		// dialog select title
		private ProjectConfig[]	_projects = null;

		/// <summary>
		/// Default constructor for project selection - new project names allowed
		/// </summary>
		/// <param name="projects"></param>
		public ProjectSelectionDialog(ProjectConfig[] projects):this (projects,true,"Select the project (or enter a new name) where the new datalogger will be imported to:")
		{
		}

		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="projects"></param>
		/// <param name="allowNewProj"></param>
		/// <param name="message"></param>
		public ProjectSelectionDialog(ProjectConfig[] projects, bool allowNewProj, string message)
		{
			// The message and the flag are stored before InitControls, which reads both.
			_message = message;
			_allowNewProject = allowNewProj;

			InitializeComponent();
			// The project list must be set before InitControls, because the combo box is built
			// from it.
			_projects = projects;
			this.Text = "Select...";
			// Init the dialog controls
			InitControls();
		}


		/// <summary>
		/// Setup dialog controls and positions
		/// </summary>
		private void InitControls()
		{
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			
			Panel headerRow = new Panel();
			headerRow.Width = this.Width;
			headerRow.BackColor = Color.AliceBlue;

			// #1, Title
			title = new Label();
			title.Width = headerRow.Width;
			title.Height = ScaleY(18);
			title.Top = headerRow.Top;
			title.Text = "             ...Project:";
			title.Font = new Font("Tahoma", 10, FontStyle.Bold);
			headerRow.Controls.Add(title);

			line1 = new Label();
			line1.Width = headerRow.Width;
			line1.Height = this.ScaleY(28);
			line1.Top = title.Bottom + ScaleY(10);
			headerRow.Controls.Add(line1);

			// #3, Separator label
			line2 = new Label();
			line2.Width = headerRow.Width;
			line2.Height = line1.Height;
			line2.Top = line1.Bottom + ScaleY(10);
			headerRow.Controls.Add(line2);

			// At a 1:1 scale this gives 18 + 28 + 28 + 30 = 104 for the header.
			headerRow.Height = title.Height + line1.Height +
				line2.Height + ScaleY(30);

			this.Controls.Add(headerRow);
			headerRow.Visible = true;

			// Midsection
			if (_projects != null && _projects.Length > 0)
			{
				// The combo box exists only when there is at least one project. Otherwise it stays
				// null and the layout block below is skipped.
				projectNameCB = new ComboBox();
				foreach (var item in _projects)
				{
					projectNameCB.Items.Add(item.Name);
				}
				this.Controls.Add(projectNameCB);
				// The first project is selected before the change handler is attached; the
				// new-name branch below copies it into idField itself.
				projectNameCB.SelectedIndex = 0;
			}
			// Projects list label
			lblProjectNames = new Label();
			this.Controls.Add(lblProjectNames);

			//the ID text box managed in the combox
			idField = new TextBox();

			// Project Table/List
			lblProjectNames.Visible = true;
			lblProjectNames.Top = headerRow.Bottom + ScaleY(20);
			// line1 is hidden and line2 moves up under the title to carry the message, made 42
			// tall for wrapping.
			line1.Visible = false;
			line2.Text = _message;
			line2.Top = title.Bottom + ScaleY(20);
			line2.Height = ScaleY(42);
			lblProjectNames.Text = "Project names:";
			lblProjectNames.Height = ScaleY(16);
			idField.Visible = false;
			
			if (projectNameCB != null)
			{
				projectNameCB.Visible = true;
				lblProjectNames.Width = this.Width;
				projectNameCB.Width = this.Width - ScaleX(40);
				projectNameCB.Top = lblProjectNames.Bottom + ScaleY(5);
				projectNameCB.Left = ScaleX(20);

				// If modifyable - add text box as drop down item to get ID
				projectNameCB.Width = this.Width - ScaleX(40);
				projectNameCB.Top = lblProjectNames.Bottom + ScaleY(5);
				projectNameCB.Left = ScaleX(20);
				idField.BorderStyle = BorderStyle.None;

				// Set a new ID
				if (_allowNewProject)
				{
					// The edit field overlays the combo text area and stops short of the drop-down
					// button: combo width minus 14 minus 2, scaled.
					int comboBoxBtn = ScaleX(14);
					idField.Top = projectNameCB.Top + ScaleY(2);
					idField.Left = projectNameCB.Left + ScaleY(2);
					idField.Width = projectNameCB.Width - (comboBoxBtn + ScaleX(2));
					idField.Height = projectNameCB.Height;
					idField.Text = projectNameCB.Text;
					idField.Visible = true;
					this.Controls.Add(idField);
					idField.BringToFront();
					idField.Focus();
					// Watch for combo changes
					projectNameCB.SelectedIndexChanged += new EventHandler(projectNameCB_SelectedIndexChanged);
				}
			}
		}

		/// <summary>
		/// Return the selected Project
		/// </summary>
		public string SelectedProject
		{
			get
			{
				// The Id of the first project whose name matches the text; otherwise, when new
				// names are allowed, the typed text as a name, else "".
				string name = this._allowNewProject ? idField.Text : this.projectNameCB.Text;
				foreach (var proj in this._projects)
				{
					if (proj.Name == name)
						return proj.Id;
				}
				return this._allowNewProject ? name : "";
			}
		}

		/// <summary>
		/// Display the selected project name in the id field
		/// </summary>
		private void projectNameCB_SelectedIndexChanged(object sender, EventArgs e)
		{
			// This copies the picked name into idField so that SelectedProject returns it when new
			// names are allowed.
			idField.Text = projectNameCB.Text;
			idField.Focus();
		}
		/// <summary>
		/// Cancel the dialog
		/// </summary>
		private void menuItemCancel_Click(object sender, EventArgs e)
		{
			// DialogResult is set before Close so that the caller's ShowDialog returns Cancel.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		/// <summary>
		/// Select the project name - send result back
		/// </summary>
		private void menuItemSelect_Click(object sender, EventArgs e)
		{
			// DialogResult is set before Close so that the caller's ShowDialog returns OK and then
			// reads SelectedProject.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem menuItemCancel;
		private System.Windows.Forms.MenuItem menuItemSelect;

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


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.menuItemCancel = new System.Windows.Forms.MenuItem();
			this.menuItemSelect = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();

			// MenuItems
			this.mainMenu1.MenuItems.Add(this.menuItemCancel);
			this.mainMenu1.MenuItems.Add(this.menuItemSelect);

			// menuItemCancel
			this.menuItemCancel.Text = "Cancel";
			this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);

			// menuItemSelect
			this.menuItemSelect.Text = "Select";
			this.menuItemSelect.Click += new System.EventHandler(this.menuItemSelect_Click);

			// ProjectSelectionDialog
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "ProjectSelectionDialog";
			this.Text = "ProjectSelectionDialog";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
