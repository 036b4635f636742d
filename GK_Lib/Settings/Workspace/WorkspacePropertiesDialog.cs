using System;
using System.Windows.Forms;

using Caltetix_Lib.Workspace.Configuration;

namespace GK_Lib.Settings.Workspace
{
    /// <summary>
    /// Edits a workspace's name and description.
    /// </summary>
    public class WorkspacePropertiesDialog : PropertiesDialog
    {
        private WorkspaceConfig _workspace;

        public WorkspacePropertiesDialog(WorkspaceConfig ws, TreeNode currentNode)
            : base(currentNode)
        {
            _workspace = ws;
            this.Text = "Edit Workspace";
            InitControls();
        }

        private void InitControls()
        {
            InitSettingsPane("Workspace Settings", _workspace);
            menuSaveSettings.Click += new EventHandler(menuSaveSettings_Click);
        }

        /// <summary>
        /// A configuration error is shown and leaves the dialog open.
        /// </summary>
        private void menuSaveSettings_Click(object sender, EventArgs e)
        {
            _workspace.Name = _nameField.Text;
            _workspace.Description = _descriptionField.Text;
            try
            {
                _workspace.save();
            }
            catch (CaltetixConfigurationException ex)
            {
                MessageBox.Show("Configuration Error: " + ex.Message, "Configuration error");
                return;
            }
            menuSave_Click(sender, e);
        }
    }
}
