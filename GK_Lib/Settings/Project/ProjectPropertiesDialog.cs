using System.Windows.Forms;

using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Manager;

namespace GK_Lib.Settings.Project
{
    /// <summary>
    /// Adds a project to the current workspace when given no project, or edits an existing one.
    /// </summary>
    public class ProjectPropertiesDialog : PropertiesDialog
    {
        private ProjectConfig _project;
        private bool _newProject = false;

        /// <summary>
        /// Add mode: with no project passed, InitControls creates a new one. This body runs after
        /// the chained constructor, so it gives the add title.
        /// </summary>
        public ProjectPropertiesDialog(TreeNode workspaceNode)
            : this(null, workspaceNode)
        {
            this.Text = "Add Project";
        }

        public ProjectPropertiesDialog(ProjectConfig project, TreeNode currentNode)
            : base(currentNode)
        {
            _project = project;
            this.Text = "Edit Project";
            InitControls();
        }

        /// <summary>The edited project, or in add mode the new one.</summary>
        public ProjectConfig Project
        {
            get { return _project; }
        }

        private void InitControls()
        {
            // A new project gets a fresh id now, but it is only added to the workspace if it is saved.
            if (_project == null)
            {
                _project = new ProjectConfig(ProjectConfig.generateNewId());
                _newProject = true;
            }
            InitSettingsPane("Project Settings", _project);
        }

        /// <summary>Adds a new project to the current workspace, or saves an edited one.</summary>
        protected override void StoreSettings()
        {
            if (_newProject)
                WorkspaceManager.getInstance().addProject(_project);
            else
                _project.save();
        }
    }
}
