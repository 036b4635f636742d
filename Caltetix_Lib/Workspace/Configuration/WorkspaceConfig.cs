using System.Collections.Generic;

namespace Caltetix_Lib.Workspace.Configuration
{
    /// <summary>
    /// A workspace: a folder holding ".wkspc" and one subfolder per project, named by project Id.
    /// </summary>
    public class WorkspaceConfig : BaseConfigObject
    {
        private List<ProjectConfig> _projects = new List<ProjectConfig>();

        /// <summary>An empty id gets a new one; isNew dates the workspace now.</summary>
        public WorkspaceConfig(string id, string name, string description, string folderPath, bool isNew)
            : base(ConfigurationType.WORKSPACE, ".wkspc", id, folderPath, isNew)
        {
            Name = name;
            Description = description;
        }

        public ProjectConfig[] getProjects()
        {
            return _projects.ToArray();
        }

        public ProjectConfig GetProject(string projectId)
        {
            return Find(_projects, projectId);
        }

        public string GetProjectId(string projectName)
        {
            return IdOf(_projects, projectName);
        }

        /// <summary>Name of the project with this id, "" if none.</summary>
        public string GetProjectName(string projectId)
        {
            ProjectConfig project = GetProject(projectId);
            return project == null ? "" : project.Name;
        }

        /// <summary>Creates the project's folder, saves it and adds it.</summary>
        public void addProject(ProjectConfig project)
        {
            Adopt(_projects, project);
        }

        public override bool delete(BaseConfigObject child)
        {
            return _projects.Remove(child as ProjectConfig);
        }

        /// <summary>The workspace and its projects read from folder; null if folder holds none.</summary>
        public static WorkspaceConfig createFromConfiguration(string folder)
        {
            WorkspaceConfig workspace = Load(new WorkspaceConfig("", "", "", "", false), folder);
            if (workspace != null) workspace._projects = workspace.LoadChildren(ProjectConfig.createFromConfiguration);
            return workspace;
        }
    }
}
