using System;
using System.Windows.Forms;

using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Models;

namespace GK_Lib.Settings.Probe
{
    /// <summary>
    /// Adds a probe to a probe library when given no probe, or edits an existing one. Changes to
    /// the settings the probe itself holds leave an upload pending.
    /// </summary>
    public class ProbePropertiesDialog : PropertiesDialog
    {
        private ProbeConfig _probe;
        private bool _newProbe = false;
        private bool _uploadPending = false;

        private TextBox _serialNumField = new TextBox();
        private TextBox _modelNumField = new TextBox();
        private ComboBox _typeField = new ComboBox();
        private TextBox _gageCmdAField = new TextBox();
        private TextBox _gageCmdBField = new TextBox();

        /// <summary>
        /// Add mode: with no probe passed, InitControls creates a new one. This body runs after
        /// the chained constructor, so it gives the add title.
        /// </summary>
        public ProbePropertiesDialog(TreeNode probeLibNode)
            : this(probeLibNode, null)
        {
            this.Text = "Add Probe";
        }

        public ProbePropertiesDialog(TreeNode parentNode, ProbeConfig probe)
            : base(parentNode)
        {
            _probe = probe;
            this.Text = "Edit Probe";
            InitControls();
        }

        /// <summary>The edited probe, or in add mode the new one (also when it was not saved).</summary>
        public ProbeConfig Probe
        {
            get { return _probe; }
        }

        /// <summary>True after a save that changed the serial number, model number, type or a gage command.</summary>
        public bool UploadPending
        {
            get { return _uploadPending; }
        }

        private void InitControls()
        {
            // A new probe gets a fresh id now, but it is only added to the library if it is saved.
            if (_probe == null)
            {
                _probe = new ProbeConfig(ProbeConfig.generateNewId());
                _newProbe = true;
            }
            _serialNumField.Text = _probe.SerialNumber;
            _modelNumField.Text = _probe.ModelNum;
            _typeField.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (object type in Enum.GetValues(typeof(ProbeType)))
                _typeField.Items.Add(type);
            _typeField.SelectedItem = _probe.Type;
            _gageCmdAField.Text = _probe.GageCommandA;
            _gageCmdBField.Text = _probe.GageCommandB;

            InitSettingsPane("Probe Settings", _probe);
        }

        protected override void AddSettingsRows()
        {
            AddTextRow("Serial no.:", _serialNumField);
            AddTextRow("Model no.:", _modelNumField);
            _settingsPane.AddPropertyDisplayRow("Type:", _typeField);
            AddTextRow("Gage cmd A:", _gageCmdAField);
            AddTextRow("Gage cmd B:", _gageCmdBField);
        }

        /// <summary>
        /// Writes the probe's own fields, then adds a new probe to its library or saves an edited
        /// one; once stored, a change to those fields leaves an upload pending.
        /// </summary>
        protected override void StoreSettings()
        {
            ProbeType type = (ProbeType)_typeField.SelectedItem;
            bool probeChanged = _probe.SerialNumber != _serialNumField.Text || _probe.ModelNum != _modelNumField.Text
                || _probe.Type != type || _probe.GageCommandA != _gageCmdAField.Text || _probe.GageCommandB != _gageCmdBField.Text;
            _probe.SerialNumber = _serialNumField.Text;
            _probe.ModelNum = _modelNumField.Text;
            _probe.Type = type;
            _probe.GageCommandA = _gageCmdAField.Text;
            _probe.GageCommandB = _gageCmdBField.Text;
            if (_newProbe)
                (_parentNode.Tag as ProbeLibConfig ?? WorkspaceManager.getInstance().CurrentProbLib).AddProbe(_probe);
            else
                _probe.save();
            _uploadPending = probeChanged;
        }
    }
}
