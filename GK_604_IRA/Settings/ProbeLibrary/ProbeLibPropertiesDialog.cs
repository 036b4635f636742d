using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GK_Lib;
using GK_Lib.Settings;
using Caltetix_Lib.Workspace;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Configuration;

namespace GK_604_IRA.Settings.ProbeLibrary
{
    /// <summary>
    /// Adds a new probe library when given no config, or edits an existing one.
    /// </summary>
    public class ProbeLibPropertiesDialog : PropertiesDialog
    {
        #region Properties

        private ProbeLibConfig _probeLib = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructors

        /// <summary>
        /// The chained constructor runs first and sets "Edit Probe Library". This body then
        /// overwrites the title, so the order gives the add title.
        /// </summary>
        public ProbeLibPropertiesDialog(TreeNode parentNode)
            : this(null, parentNode)
        {
            this.Text = "Add Probe Library";
        }

        public ProbeLibPropertiesDialog(ProbeLibConfig probeLib, TreeNode parentNode)
            : base(parentNode)
        {
            // A null config means add mode, and SaveProbeLib branches on it.
            _probeLib = probeLib;
            this.Text = "Edit Probe Library";
            InitializeComponent();
            ControlBox = false;

            InitControls();
        }

        #endregion

        #region Initialization

        private void InitControls()
        {
            // The pads are scaled in place, so this must run only once per dialog.
            _xPad = ScaleX(_xPad);
            _yPad = ScaleY(_yPad);

            _settingsPane = new GroupingPanel("Probe Library Settings", true);
            _settingsPane.Location = new Point(0, 0);
            _settingsPane.Width = this.Width;
            _settingsPane.Margin = new int[] { _yPad, _xPad, _xPad, _xPad };
            _settingsPane.Xpad = 2 * _xPad;
            _settingsPane.Ypad = _yPad;
            _settingsPane.InterPad = ScaleY(5);
            _settingsPane.CtrlHite = ScaleY(14);
            _settingsPane.ValueWidth = ScaleX(125);
            _settingsPane.InitialPad = ScaleY(25);
            _settingsPane.CtrlFont = new System.Drawing.Font("Tahoma", 9, FontStyle.Regular);

            // In add mode all fields start blank.
            _idField.Text = _probeLib == null ? "" : _probeLib.Id;
            _nameField.Text = _probeLib == null ? "" : _probeLib.Name;
            _dateCreatedField.Text = _probeLib == null ? "" : ConvertDate(_probeLib.DateCreated);

            _descriptionField.Multiline = true;
            _descriptionField.WordWrap = true;
            _descriptionField.Text = _probeLib == null ? "" : _probeLib.Description;

            _settingsPane.AddPropertyDisplayRow("ID: ", _idField);
            _settingsPane.AddPropertyDisplayRow("Name: ", _nameField);
            _settingsPane.AddPropertyDisplayRow("Description:", _descriptionField);
            // The running height drops the default description height and adds back the enlarged
            // one. For example, a name height of 20 gives a description of 50, and the total grows
            // by the difference.
            _cumHite -= _descriptionField.Height;
            _descriptionField.Height = (int)(_nameField.Height * 2.5);
            _cumHite += _descriptionField.Height;
            _settingsPane.AddPropertyDisplayRow("Created: ", _dateCreatedField);
            _settingsPane.AddPropertyDisplayRow("", errorMessageLabel);

            Controls.Add(_settingsPane);
            _idField.ReadOnly = true;
            _dateCreatedField.ReadOnly = true;
            // The pane ends one _yPad below the last row, which is the error label.
            _settingsPane.Height = _settingsPane.PrevCtrl.Bottom + _yPad;
            _settingsPane.Visible = true;

            menuCancel.Click += new EventHandler(menuCancel_Click);
            menuSaveSettings.Click += new EventHandler(menuSaveSettings_Click);

            _nameField.GotFocus += new EventHandler(GotFocusEvent);
            _nameField.LostFocus += new EventHandler(LostFocusEvent);
            _descriptionField.GotFocus += new EventHandler(GotFocusEvent);
            _descriptionField.LostFocus += new EventHandler(LostFocusEvent);
            _nameField.TextChanged += new EventHandler(NameField_TextChanged);

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The dialog closes once the library is saved; a failed save is shown by SaveProbeLib and
        /// leaves the dialog open.
        /// </summary>
        private void menuSaveSettings_Click(object sender, EventArgs e)
        {
            if (SaveProbeLib()) this.Close();
        }

        /// <summary>
        /// this method is used to populate the probe Config object with the GUI; false when the
        /// library could not be added or saved, after the error is shown
        /// </summary>
        protected bool SaveProbeLib()
        {
            // if this wrkspace was null, add it and set _probeLib to what has been
            // entered on the GUI
            if (_probeLib == null)
            {
                // A new config is built from the field text. If adding it to the workspace fails,
                // _probeLib is reset, so the next Save adds it again.
                _probeLib = new ProbeLibConfig(_idField.Text, _nameField.Text, _descriptionField.Text, "", true);
                try
                {
                    WorkspaceManager.getInstance().AddProbeLib(_probeLib);
                }
                catch (Exception ex)
                {
                    _probeLib = null;
                    MessageBox.Show("Configuration Error: " + ex.Message, "Configuration error");
                    return false;
                }
            }
                // otherwise update the probe lib based on the input and update the workspace
            else
            {
                // Name and description change in memory before save. Only
                // CaltetixConfigurationException is caught, so any other exception leaves the
                // click handler before Close.
                _probeLib.UpdateParams(_nameField.Text, _descriptionField.Text);
                try
                {
                    _probeLib.save();
                }
                catch (CaltetixConfigurationException ex)
                {
                    MessageBox.Show("Configuration Error: " + ex.Message, "Configuration error");
                    return false;
                }
            }
            return true;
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
            this.SuspendLayout();
            // 
            // WorkspacePropertiesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Name = "WorkspacePropertiesDialog";
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
