using System.Collections.Generic;

namespace Caltetix_Lib.Workspace.Configuration
{
    /// <summary>
    /// A probe library: a folder holding ".prblib" and one subfolder per probe, named by probe Id.
    /// </summary>
    public class ProbeLibConfig : BaseConfigObject
    {
        private List<ProbeConfig> _probes = new List<ProbeConfig>();

        /// <summary>An empty id gets a new one; isNew dates the library now.</summary>
        public ProbeLibConfig(string id, string name, string description, string folderPath, bool isNew)
            : base(ConfigurationType.PROBE_LIBRARY, ".prblib", id, folderPath, isNew)
        {
            UpdateParams(name, description);
        }

        public ProbeConfig[] Probes { get { return _probes.ToArray(); } }

        /// <summary>The probe with this id, null if none.</summary>
        public ProbeConfig GetProbe(string probeId)
        {
            return Find(_probes, probeId);
        }

        public string GetProbeId(string probeName)
        {
            return IdOf(_probes, probeName);
        }

        public bool ContainsProbe(string probeId)
        {
            return GetProbe(probeId) != null;
        }

        /// <summary>Creates the probe's folder, saves it and adds it.</summary>
        public void AddProbe(ProbeConfig probe)
        {
            Adopt(_probes, probe);
        }

        /// <summary>Changes name and description in memory (save writes them).</summary>
        public void UpdateParams(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public override bool delete(BaseConfigObject child)
        {
            return _probes.Remove(child as ProbeConfig);
        }

        /// <summary>The library and its probes read from folder; null if folder holds none.</summary>
        public static ProbeLibConfig createFromConfiguration(string folder)
        {
            ProbeLibConfig library = Load(new ProbeLibConfig("", "", "", "", false), folder);
            if (library != null) library._probes = library.LoadChildren(ProbeConfig.createFromConfiguration);
            return library;
        }
    }
}
