using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Caltetix_Lib.Workspace.AppPrefs;
using Caltetix_Lib.Workspace.Configuration;

namespace Caltetix_Lib.Workspace.Manager
{
    /// <summary>
    /// The one manager of the known workspaces and probe libraries, the current ones and the
    /// preferences. All of it is kept in Config.xml:
    /// &lt;Config&gt; &lt;Workspaces&gt;&lt;Workspace Name Folder/&gt;...&lt;/Workspaces&gt;
    /// &lt;ProbeLibraries&gt;&lt;ProbeLibrary Name Folder/&gt;...&lt;/ProbeLibraries&gt; &lt;CurrentWorkspace&gt;
    /// &lt;CurrentProbeLibrary&gt; &lt;Preferences&gt; &lt;/Config&gt;.
    /// The current ones are kept by folder, which a rename does not change. Registry changes are
    /// written at once; the preferences only by SavePreferences.
    /// </summary>
    public class WorkspaceManager
    {
        private static WorkspaceManager _instance;
        private readonly string _configFile;
        private readonly List<WorkspaceConfig> _workspaces = new List<WorkspaceConfig>();
        private WorkspaceConfig _currentWorkspace;
        private ProbeLibConfig _currentProbLib;

        private WorkspaceManager(string configFile, XElement config)
        {
            _configFile = configFile;
            Preferences = new Preferences(config == null ? null : config.Element("Preferences"));
        }

        public static WorkspaceManager Instance { get { return _instance; } }

        public static WorkspaceManager getInstance()
        {
            return _instance;
        }

        /// <summary>Loads Config.xml; null when it is missing or unreadable. Unloadable elements are left out.</summary>
        public static WorkspaceManager initializeConfiguration(string configXml, string conversionsXml)
        {
            XElement config = Read(configXml);
            if (config == null) return null;
            WorkspaceManager mgr = new WorkspaceManager(configXml, config);
            foreach (XElement e in config.Elements("Workspaces").Elements())
            {
                Put(mgr._workspaces, WorkspaceConfig.createFromConfiguration((string)e.Attribute("Folder")));
            }
            foreach (XElement e in config.Elements("ProbeLibraries").Elements())
            {
                Put(mgr.ProbeLibrarys, ProbeLibConfig.createFromConfiguration((string)e.Attribute("Folder")));
            }
            string ws = (string)config.Element("CurrentWorkspace"), lib = (string)config.Element("CurrentProbeLibrary");
            mgr._currentWorkspace = mgr._workspaces.Find(w => w.FullPath == ws);
            mgr._currentProbLib = mgr.ProbeLibrarys.Find(l => l.FullPath == lib);
            return _instance = mgr;
        }

        /// <summary>Writes an empty Config.xml and a Conversions.xml (feet to meters).</summary>
        public static WorkspaceManager createNewConfiguration(string configXml, string conversionsXml)
        {
            WorkspaceManager mgr = new WorkspaceManager(configXml, null);
            Write(new XElement("Conversions", new XElement("Conversion", new XAttribute("From", "feet"),
                new XAttribute("To", "meters"), new XAttribute("Factor", "0.3048"))), conversionsXml);
            mgr.Save(true);
            return _instance = mgr;
        }

        /// <summary>The preferences as stored in folder + fileName now (empty if unreadable).</summary>
        public static Preferences GetPreferences(string folder, string fileName)
        {
            XElement config = Read(Path.Combine(folder, fileName));
            return new Preferences(config == null ? null : config.Element("Preferences"));
        }

        /// <summary>Writes prefs into folder + fileName in place of the preferences stored there.</summary>
        public static void SavePreferences(string folder, string fileName, Preferences prefs)
        {
            string file = Path.Combine(folder, fileName);
            XElement config = Read(file) ?? new XElement("Config");
            config.SetElementValue("Preferences", null);
            config.Add(prefs.ToXml());
            Write(config, file);
        }

        /// <summary>The known probe libraries, in the order they were added.</summary>
        public List<ProbeLibConfig> ProbeLibrarys { get; } = new List<ProbeLibConfig>();
        public Preferences Preferences { get; }

        public string[] WorkspaceNames { get { return _workspaces.Select(w => w.Name).ToArray(); } }

        /// <summary>The projects of the current workspace.</summary>
        public ProjectConfig[] CurrentProjects
        {
            get { return _currentWorkspace == null ? new ProjectConfig[0] : _currentWorkspace.getProjects(); }
        }

        /// <summary>null when none; setting it also registers it (in place of one with its name).</summary>
        public WorkspaceConfig CurrentWorkspace
        {
            get { return _currentWorkspace; }
            set
            {
                Put(_workspaces, value);
                _currentWorkspace = value;
                Save(false);
            }
        }

        /// <summary>null when none; setting it also registers it (in place of one with its name).</summary>
        public ProbeLibConfig CurrentProbLib
        {
            get { return _currentProbLib; }
            set
            {
                Put(ProbeLibrarys, value);
                _currentProbLib = value;
                Save(false);
            }
        }

        public void SetCurrentWorkspace(string name)
        {
            CurrentWorkspace = getWorkspace(name);
        }

        /// <summary>The known workspace of this name, null if none.</summary>
        public WorkspaceConfig getWorkspace(string name)
        {
            return _workspaces.Find(w => w.Name == name);
        }

        /// <summary>The known probe library of this name, null if none.</summary>
        public ProbeLibConfig GetProbeLibrary(string name)
        {
            return ProbeLibrarys.Find(l => l.Name == name);
        }

        /// <summary>Adds a project to the current workspace.</summary>
        public void addProject(ProjectConfig project)
        {
            if (_currentWorkspace == null) throw new CaltetixConfigurationException("There is no current workspace.");
            _currentWorkspace.addProject(project);
        }

        /// <summary>Registers a workspace; it becomes current when none is.</summary>
        public void AddWorkspace(WorkspaceConfig workspace)
        {
            Put(_workspaces, workspace);
            if (_currentWorkspace == null) _currentWorkspace = workspace;
            Save(false);
        }

        /// <summary>Registers a probe library; it becomes current when none is.</summary>
        public void AddProbeLib(ProbeLibConfig library)
        {
            Put(ProbeLibrarys, library);
            if (_currentProbLib == null) _currentProbLib = library;
            Save(false);
        }

        /// <summary>Unregisters a workspace (its folder stays).</summary>
        public void RemoveWorkspace(WorkspaceConfig workspace)
        {
            RemoveWorkspace(workspace.Name);
        }

        public void RemoveWorkspace(string name)
        {
            _workspaces.RemoveAll(w => w.Name == name);
            if (_currentWorkspace != null && _currentWorkspace.Name == name) _currentWorkspace = null;
            Save(false);
        }

        /// <summary>Unregisters a probe library (its folder stays).</summary>
        public void RemoveProbeLibrary(ProbeLibConfig library)
        {
            ProbeLibrarys.RemoveAll(l => l.Name == library.Name);
            if (_currentProbLib != null && _currentProbLib.Name == library.Name) _currentProbLib = null;
            Save(false);
        }

        public void SavePreferences()
        {
            Save(true);
        }

        /// <summary>
        /// Writes Config.xml. Without withPrefs the preferences in the file are kept, since only
        /// SavePreferences writes them.
        /// </summary>
        private void Save(bool withPrefs)
        {
            XElement config = withPrefs ? null : Read(_configFile);
            XElement prefs = config == null ? null : config.Element("Preferences");
            Write(new XElement("Config",
                new XElement("Workspaces", _workspaces.Select(w => Entry("Workspace", w))),
                new XElement("ProbeLibraries", ProbeLibrarys.Select(l => Entry("ProbeLibrary", l))),
                new XElement("CurrentWorkspace", _currentWorkspace == null ? "" : _currentWorkspace.FullPath),
                new XElement("CurrentProbeLibrary", _currentProbLib == null ? "" : _currentProbLib.FullPath),
                prefs ?? Preferences.ToXml()), _configFile);
        }

        private static XElement Entry(string tag, BaseConfigObject element)
        {
            return new XElement(tag, new XAttribute("Name", element.Name), new XAttribute("Folder", element.FullPath));
        }

        /// <summary>Adds element to list, or puts it in place of the same object or one with its name.</summary>
        private static void Put<T>(List<T> list, T element) where T : BaseConfigObject
        {
            if (element == null) return;
            int i = list.FindIndex(e => e == element || e.Name == element.Name);
            if (i < 0) list.Add(element);
            else list[i] = element;
        }

        private static XElement Read(string file)
        {
            try
            {
                return XElement.Load(file);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void Write(XElement xml, string file)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                xml.Save(file);
            }
            catch (Exception ex)
            {
                throw new CaltetixConfigurationException("Cannot write \"" + file + "\": " + ex.Message, ex);
            }
        }
    }
}
