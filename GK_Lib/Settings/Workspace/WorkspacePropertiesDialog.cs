/*
 * Edits an existing workspace, with no add mode: Save writes its Name and Description, then stores
 * it through the base StoreSettings.
 */
using System.Windows.Forms;

using Caltetix_Lib.Workspace.Configuration;

namespace GK_Lib.Settings.Workspace
{
    /// <summary>
    /// Edits a workspace's name and description.
    /// </summary>
    public class WorkspacePropertiesDialog : PropertiesDialog
    {
        public WorkspacePropertiesDialog(WorkspaceConfig ws, TreeNode currentNode)
            : base(currentNode)
        {
            this.Text = "Edit Workspace";
            InitSettingsPane("Workspace Settings", ws);
        }
    }
}
