using System.Collections.Generic;

namespace Caltetix_Lib.Workspace.Configuration
{
    /// <summary>
    /// A project: a folder holding ".proj" and one subfolder per hole, named by hole Id.
    /// </summary>
    public class ProjectConfig : BaseConfigObject
    {
        public ProjectConfig(string id) : base(ConfigurationType.PROJECT, ".proj", id)
        {
            Holes = new List<HoleConfig>();
        }

        public List<HoleConfig> Holes { get; private set; }

        /// <summary>Whether the project's tree node is expanded (not saved).</summary>
        public bool IsExpanded { get; set; }

        public static string generateNewId()
        {
            return NewId("P");
        }

        /// <summary>The hole with this id, null if none.</summary>
        public HoleConfig FindHole(string holeId)
        {
            return Find(Holes, holeId);
        }

        public string GetHoleId(string holeName)
        {
            return IdOf(Holes, holeName);
        }

        /// <summary>Creates the hole's folder (with "data"), saves it and adds it.</summary>
        public void AddHole(HoleConfig hole)
        {
            Adopt(Holes, hole);
        }

        public override bool delete(BaseConfigObject child)
        {
            return Holes.Remove(child as HoleConfig);
        }

        /// <summary>The project and its holes read from folder; null if folder holds none.</summary>
        public static ProjectConfig createFromConfiguration(string folder)
        {
            ProjectConfig project = Load(new ProjectConfig(""), folder);
            if (project != null) project.Holes = project.LoadChildren(HoleConfig.createFromConfiguration);
            return project;
        }
    }
}
