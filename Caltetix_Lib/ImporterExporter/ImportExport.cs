using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Manager;

namespace Caltetix_Lib.ImporterExporter
{
    /// <summary>
    /// Exports a hole (.lvhe), project with its holes (.lvpe), probe (.gkpe) or probe library with
    /// its probes (.gple) as XML, and imports such files as new elements in new folders (new ids,
    /// except that a probe keeps its id where the library has no probe with it).
    /// A file's root is named by the element's ConfigurationType and holds the element's values;
    /// the children follow as nested elements of their own kind.
    /// </summary>
    public class ImportExport
    {
        private readonly WorkspaceManager _mgr;
        private readonly string _projectId;
        private readonly string _path;

        /// <summary>path is the file to import, or the folder to export into.</summary>
        public ImportExport(WorkspaceManager mgr, string projectId, string path)
        {
            _mgr = mgr;
            _projectId = projectId;
            _path = path;
        }

        /// <summary>The summary of the last import or export, or the reason it failed.</summary>
        public string ErrorMessage { get; private set; }

        /// <summary>Imports a hole into project projectId of the current workspace; null on failure.</summary>
        public HoleConfig ImportHole()
        {
            HoleConfig hole = null;
            return Run(() =>
            {
                ProjectConfig project = Project();
                hole = Copy(new HoleConfig(HoleConfig.generateNewId()), Read(ConfigurationType.HOLE));
                project.AddHole(hole);
                return "Hole \"" + hole.Name + "\" imported into project \"" + project.Name + "\".";
            }) ? hole : null;
        }

        /// <summary>Imports a probe into the current probe library; null on failure.</summary>
        public ProbeConfig ImportProbe()
        {
            ProbeConfig probe = null;
            return Run(() =>
            {
                ProbeLibConfig library = Need(_mgr.CurrentProbLib, "the current probe library");
                XElement xml = Read(ConfigurationType.PROBE);
                probe = Copy(new ProbeConfig(ProbeId(library, xml)), xml);
                if (library.GetProbeId(probe.Name) != "") throw new CaltetixConfigurationException(
                    "Probe library \"" + library.Name + "\" already has a probe named \"" + probe.Name + "\".");
                library.AddProbe(probe);
                return "Probe \"" + probe.Name + "\" imported into probe library \"" + library.Name + "\".";
            }) ? probe : null;
        }

        /// <summary>Imports a project and its holes into the current workspace; null on failure.</summary>
        public ProjectConfig ImportProject()
        {
            ProjectConfig project = null;
            return Run(() =>
            {
                XElement xml = Read(ConfigurationType.PROJECT);
                project = Copy(new ProjectConfig(ProjectConfig.generateNewId()), xml);
                _mgr.addProject(project);
                foreach (XElement hole in xml.Elements(ConfigurationType.HOLE.ToString()))
                {
                    project.AddHole(Copy(new HoleConfig(HoleConfig.generateNewId()), hole));
                }
                return "Project \"" + project.Name + "\" imported with " + project.Holes.Count + " hole(s).";
            }) ? project : null;
        }

        /// <summary>
        /// Imports a probe library and its probes into sharedProbeLibFolder + its name and registers
        /// it; with makeCurrent it becomes the current library.
        /// </summary>
        public bool ImportProbeLibrary(bool makeCurrent, string sharedProbeLibFolder)
        {
            return Run(() =>
            {
                XElement xml = Read(ConfigurationType.PROBE_LIBRARY);
                ProbeLibConfig library = Copy(new ProbeLibConfig("", "", "", "", true), xml);
                string folder = Path.Combine(sharedProbeLibFolder, library.Name);
                if (_mgr.GetProbeLibrary(library.Name) != null || Directory.Exists(folder)) throw new CaltetixConfigurationException(
                    "A probe library named \"" + library.Name + "\" already exists.");
                library.saveAsNewConfiguration(folder);
                foreach (XElement probe in xml.Elements(ConfigurationType.PROBE.ToString()))
                {
                    library.AddProbe(Copy(new ProbeConfig(ProbeId(library, probe)), probe));
                }
                // Making it current registers it too.
                if (makeCurrent) _mgr.CurrentProbLib = library;
                else _mgr.AddProbeLib(library);
                return "Probe library \"" + library.Name + "\" imported with " + library.Probes.Length + " probe(s).";
            });
        }

        /// <summary>Exports hole holeId of project projectId (current workspace) to the folder.</summary>
        public void ExportHoleConfig(string holeId)
        {
            Run(() =>
            {
                HoleConfig hole = Need(Project().FindHole(holeId), "hole " + holeId);
                return Write(hole, hole.ToXml(), ".lvhe");
            });
        }

        /// <summary>Exports the probe probeId, looked up in the known probe libraries (the current one is among them).</summary>
        public void ExportProbe(string probeId)
        {
            Run(() =>
            {
                ProbeConfig probe = Need(_mgr.ProbeLibrarys.Select(l => l.GetProbe(probeId)).FirstOrDefault(p => p != null),
                    "probe " + probeId);
                return Write(probe, probe.ToXml(), ".gkpe");
            });
        }

        /// <summary>
        /// Exports the current probe library with its probes. Its probes live in its own folder, so
        /// sharedProbeLibFolder is not needed to find them.
        /// </summary>
        public void ExportProbeLibrary(string sharedProbeLibFolder)
        {
            Run(() =>
            {
                ProbeLibConfig library = Need(_mgr.CurrentProbLib, "the current probe library");
                XElement xml = library.ToXml();
                xml.Add(library.Probes.Select(p => p.ToXml()));
                return Write(library, xml, ".gple");
            });
        }

        /// <summary>Exports project projectId of the current workspace with its holes.</summary>
        public void ExportProject()
        {
            Run(() =>
            {
                ProjectConfig project = Project();
                XElement xml = project.ToXml();
                xml.Add(project.Holes.Select(h => h.ToXml()));
                return Write(project, xml, ".lvpe");
            });
        }

        /// <summary>Runs work; its result, or the reason it failed, goes to ErrorMessage.</summary>
        private bool Run(Func<string> work)
        {
            try
            {
                ErrorMessage = work();
                return true;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return false;
            }
        }

        private static T Need<T>(T element, string what) where T : class
        {
            if (element == null) throw new CaltetixConfigurationException("Cannot find " + what + ".");
            return element;
        }

        private ProjectConfig Project()
        {
            return Need(_mgr.CurrentWorkspace == null ? null : _mgr.CurrentWorkspace.GetProject(_projectId), "project " + _projectId);
        }

        private static T Copy<T>(T element, XElement source) where T : BaseConfigObject
        {
            element.Assign(source);
            return element;
        }

        /// <summary>The exported probe's Id, so that holes naming it find it; a new one if library has it already.</summary>
        private static string ProbeId(ProbeLibConfig library, XElement probe)
        {
            string id = (string)probe.Element(nameof(BaseConfigObject.Id));
            return library.ContainsProbe(id) ? ProbeConfig.generateNewId() : id;
        }

        /// <summary>The import file's root; it must be XML of the kind asked for.</summary>
        private XElement Read(ConfigurationType kind)
        {
            XElement root = null;
            try
            {
                root = XElement.Load(_path);
            }
            catch (XmlException)
            {
            }
            if (root == null || root.Name.LocalName != kind.ToString()) throw new CaltetixConfigurationException(
                "\"" + _path + "\" is not a " + kind.ToString().ToLower().Replace('_', ' ') + " export file.");
            return root;
        }

        /// <summary>Writes xml to the folder as the element's name (or id) plus extension.</summary>
        private string Write(BaseConfigObject element, XElement xml, string extension)
        {
            string name = element.Name == "" ? element.Id : string.Join("_", element.Name.Split(Path.GetInvalidFileNameChars()));
            string file = Path.Combine(_path.TrimEnd('\\', '/'), name + extension);
            xml.Save(file);
            return "\"" + element.Name + "\" exported to \"" + file + "\".";
        }
    }
}
