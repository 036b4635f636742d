/*
 * A modal chooser that lists every hole of the given projects in one combo box. It maps each shown
 * name to the hole's Id through a Hashtable, which the caller reads from SelectedHole. The Select
 * and Cancel menu items set DialogResult and close the dialog. With a null or empty project array
 * the constructor stops before building any controls. No combo box is created, NumberOfHoles is 0,
 * and the window keeps the title set by InitializeComponent.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;

using GK_Lib.Dialogs;
using Caltetix_Lib.Workspace;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Manager;

using NLog;
using NLog.Config;
using NLog.Targets;

namespace GK_604_IRA.View.Dialog
{
    public class HoleSelectionDialog : DialogBase
    {
        #region Private Properties

        protected NLog.Logger log;
        private Label line1;
        private Label line2;
        private Label title;
        private string folderSeparator = System.IO.Path.PathSeparator.ToString();
        private ComboBox projectNameCB = null;
        private Label lblProjectNames;

        private string _message = "";
        private ProjectConfig[] _projects = null;
        /// <summary>
        /// Keys are the display strings in the combo box and values are hole Ids. The two are
        /// filled together, one entry per listed hole.
        /// </summary>
        private Hashtable _holes = new Hashtable();

        private System.ComponentModel.IContainer components = null;
        private MenuItem menuItemCancel;
        private MenuItem menuItemSelect;

        #endregion

        #region Constructors...

        /// <summary>
        /// InitializeComponent runs before the early return, so the Cancel and Select menu items
        /// exist even when nothing is listed.
        /// </summary>
        public HoleSelectionDialog(ProjectConfig[] projects, string message)
        {
            this.log = Program.Log;
            _message = message;

            InitializeComponent();

            _projects = projects;
            if (_projects == null || _projects.Length == 0)
                return;
            this.Text = "Select...";
            InitControls();
        }

        private void InitControls()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;

            Panel promptPanel = new Panel();
            promptPanel.Width = this.Width;
            promptPanel.BackColor = Color.AliceBlue;

            title = new Label();
            title.Width = promptPanel.Width;
            title.Height = ScaleY(18);
            title.Top = promptPanel.Top;
            title.Text =  "             ...Hole:";
            title.Font = new System.Drawing.Font("Tahoma", 10, FontStyle.Bold);
            promptPanel.Controls.Add(title);

            line1 = new Label();
            line1.Width = promptPanel.Width;
            line1.Height = ScaleY(28);
            line1.Top = title.Bottom + ScaleY(10);
            promptPanel.Controls.Add(line1);

            line2 = new Label();
            line2.Width = promptPanel.Width;
            line2.Height = line1.Height;
            line2.Top = line1.Bottom + ScaleY(10);
            promptPanel.Controls.Add(line2);

            // At a scale of 1 the height is 18 + 28 + 28 + 30 = 104. That is still enough after
            // line2 is moved to top 38 with height 42, which ends at 80.
            promptPanel.Height = title.Height + line1.Height + line2.Height + ScaleY(30);

            this.Controls.Add(promptPanel);
            promptPanel.Visible = true;

            if (_projects != null && _projects.Length > 0)
            {
                projectNameCB = new ComboBox();

                foreach (ProjectConfig project in _projects)
                {
                    foreach (HoleConfig hole in project.Holes)
                    {
                        // A name seen for the first time is shown plain. A later hole with the
                        // same name gets its project name added. Holes named H1 in projects A and
                        // B become "H1" and "H1(B)". If the suffixed key is also taken, for
                        // example a second H1 in B, Hashtable.Add throws ArgumentException.
                        string key = hole.Name;
                        // The Hashtable indexer returns null for a missing key, so this tests
                        // whether the name is already present.
                        if (null != _holes[key])
                        {
                            key = hole.Name + "(" + project.Name + ")";
                        }
                        projectNameCB.Items.Add(key);
                        _holes.Add(key, hole.Id);
                    }
                }
                this.Controls.Add(projectNameCB);
                // Projects without holes leave the list empty, with nothing to select; the caller
                // then sees NumberOfHoles 0.
                if (projectNameCB.Items.Count > 0) projectNameCB.SelectedIndex = 0;
            }

            lblProjectNames = new Label();
            this.Controls.Add(lblProjectNames);
            lblProjectNames.Visible = true;
            lblProjectNames.Top = promptPanel.Bottom + ScaleY(20);

            // line1 is hidden and line2 moves up and grows to 42 px, so the caller's message takes
            // the space of both lines.
            line1.Visible = false;
            line2.Text = _message;
            line2.Top = title.Bottom + ScaleY(20);
            line2.Height = ScaleY(42);

            lblProjectNames.Text = "Hole names:";
            lblProjectNames.Height = ScaleY(16);

            // Layout runs only when the combo box was created.
            if (null != projectNameCB)
            {
                projectNameCB.Visible = true;
                lblProjectNames.Width = this.Width;
                // This leaves 20 px on each side. With a form width of 240 at a scale of 1 the
                // combo box is 200 wide.
                projectNameCB.Width = this.Width - ScaleX(40);
                projectNameCB.Top = lblProjectNames.Bottom + ScaleY(5);
                projectNameCB.Left = ScaleX(20);

                projectNameCB.Width = this.Width - ScaleX(40);

                projectNameCB.Top = lblProjectNames.Bottom + ScaleY(5);
                projectNameCB.Left = ScaleX(20);
            }
        }

        #endregion

        #region Properties...

        /// <summary>
        /// The lookup uses the combo box's Text, so text the user typed that matches no listed key
        /// returns null.
        /// </summary>
        public string SelectedHole
        {
            get
            {
                return (string)_holes[projectNameCB.Text];
            }
        }

        /// <summary>
        /// This counts listed holes, not projects. Projects without holes add nothing.
        /// </summary>
        public int NumberOfHoles
        {
            get
            {
                return _holes.Count;
            }
        }

        #endregion

        #region UI Event Handlers...

        private void projectNameCB_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            // The caller of ShowDialog receives Cancel, or OK from Select below.
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void menuItemSelect_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.menuItemSelect = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            this.mainMenu1.MenuItems.Add(this.menuItemSelect);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
            // 
            // menuItemSelect
            // 
            this.menuItemSelect.Text = "Select";
            this.menuItemSelect.Click += new System.EventHandler(this.menuItemSelect_Click);
            // 
            // ProjectSelectionDialog
            // 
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
        #endregion
    }
}
