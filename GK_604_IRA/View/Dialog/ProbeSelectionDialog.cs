/*
 * Builds a fixed-border dialog that lists the probes of a probe library in a drop-down and reports
 * which one the user picked. The constructor stores the library and message and runs the designer
 * setup for the Cancel and Select menu items. InitControls then lays out a header with the
 * message, a label and the combo, and records each probe name against its Id. Select closes the
 * form with DialogResult.OK and Cancel with DialogResult.Cancel. Afterwards the caller reads
 * SelectedProbe, which maps the combo's text back to the probe Id, and NumberOfProbes.
 */
using System;
using System.Collections;
using GK_Lib.Dialogs;
using NLog;
using Caltetix_Lib.Workspace.Configuration;

namespace GK_604_IRA.View.Dialog
{
	public class ProbeSelectionDialog : DialogBase
	{
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuItem menuItemCancel;
        private System.Windows.Forms.MenuItem menuItemSelect;

        protected Logger log = Program.Log;

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.menuItemSelect = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();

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
            // ProbeSelectionDialog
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

        string folderSeparator = System.IO.Path.PathSeparator.ToString();
        System.Windows.Forms.ComboBox projectNameCB = null;

        System.Windows.Forms.Label line1;
        System.Windows.Forms.Label line2;
        System.Windows.Forms.Label title;
        System.Windows.Forms.Label lblProjectNames;

        string _message = "";
        ProbeLibConfig _probeLibrary = null;
        /// <summary>
        /// Maps each probe's display name to its Id; InitControls fills it alongside the combo
        /// items so SelectedProbe can turn the chosen text back into an Id.
        /// </summary>
        System.Collections.Hashtable _probes = new Hashtable();

        /// <summary>construct a ProbeSelectionDialog object</summary>
        /// <param name="probeLib">the library of available probes</param>
        /// <param name="message">the message shown to the user</param>
        public ProbeSelectionDialog(ProbeLibConfig probeLib, string message)
        {
            // Both values are stored before InitControls runs, because it reads them to fill the
            // combo and the message label.
            _probeLibrary = probeLib;
            _message = message;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Replaces the designer title set in InitializeComponent.
            this.Text = "Select...";
            InitControls();
        }

        private void InitControls()
        {
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

            // 
            // headerPanel
            // 
            System.Windows.Forms.Panel headerPanel = new System.Windows.Forms.Panel();
            headerPanel.Width = this.Width;
            headerPanel.BackColor = System.Drawing.Color.AliceBlue;

            // 
            // title
            // 
            this.title = new System.Windows.Forms.Label();
            this.title.Width = headerPanel.Width;
            this.title.Height = ScaleY(18);
            this.title.Top = headerPanel.Top;
            this.title.Text = "             ...Probe:";
            this.title.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            headerPanel.Controls.Add(this.title);

            // 
            // line1
            // 
            this.line1 = new System.Windows.Forms.Label();
            this.line1.Width = headerPanel.Width;
            this.line1.Height = ScaleY(28);
            this.line1.Top = title.Bottom + ScaleY(10);
            headerPanel.Controls.Add(this.line1);
            // 
            // line2
            // 
            this.line2 = new System.Windows.Forms.Label();
            this.line2.Width = headerPanel.Width;
            this.line2.Height = line1.Height;
            this.line2.Top = line1.Bottom + ScaleY(10);
            headerPanel.Controls.Add(this.line2);

            // Panel height is the three label heights plus 30 scaled pixels of spacing. It is
            // computed before line1 is hidden and line2 is resized below, so it keeps the size of
            // the original three-label stack.
            headerPanel.Height = title.Height + line1.Height + line2.Height + ScaleY(30);
            this.Controls.Add(headerPanel);
            headerPanel.Visible = true;

            // With no library or an empty probe list, no combo is created; NumberOfProbes then
            // reports 0 and the layout block below skips the combo.
            if (_probeLibrary != null && _probeLibrary.Probes.Length > 0)
            {
                projectNameCB = new System.Windows.Forms.ComboBox();
                foreach (ProbeConfig p in _probeLibrary.Probes)
                {
                    projectNameCB.Items.Add(p.Name);
                    // Hashtable.Add throws ArgumentException if two probes share a Name.
                    _probes.Add(p.Name, p.Id);
                }
                this.Controls.Add(projectNameCB);
                // Preselecting the first entry lets SelectedProbe return an Id even if the user
                // never touches the list.
                projectNameCB.SelectedIndex = 0;
            }

            this.lblProjectNames = new System.Windows.Forms.Label();
            this.Controls.Add(lblProjectNames);
            lblProjectNames.Visible = true;
            lblProjectNames.Height = ScaleY(16);
            lblProjectNames.Top = headerPanel.Bottom + ScaleY(20);

            // The header ends up showing only the title and the message: line1 is hidden, and
            // line2 moves up to 20 scaled pixels below the title and grows to 42.
            line1.Visible = false;
            line2.Text = _message;
            line2.Top = this.title.Bottom + ScaleY(20);
            line2.Height = ScaleY(42);

            lblProjectNames.Text = "Probe names:";
            if (projectNameCB != null)
            {
                projectNameCB.Visible = true;
                lblProjectNames.Width = this.Width;
                projectNameCB.Width = this.Width - ScaleX(40);
                projectNameCB.Top = lblProjectNames.Bottom + ScaleY(5);
                projectNameCB.Left = ScaleX(20);
                projectNameCB.Width = this.Width - ScaleX(40);
                projectNameCB.Top = lblProjectNames.Bottom + ScaleY(5);
                projectNameCB.Left = ScaleX(20);
            }
        }

        /// <summary>access to the selected probe</summary>
        public string SelectedProbe
        {
             // Looks up the Id stored for the combo's current text; text that matches no name
             // gives null from the Hashtable.
             get { return (string)_probes[projectNameCB.Text]; }
        }

        /// <summary>access to the number of available probes</summary>
        public int NumberOfProbes
        {
            get { return _probes.Count; }
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            // Each menu handler sets DialogResult before Close so a caller of ShowDialog can tell
            // which item closed the form.
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void menuItemSelect_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }
    }
}
