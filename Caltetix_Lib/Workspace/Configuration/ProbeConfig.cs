using Caltetix_Lib.Workspace.Models;

namespace Caltetix_Lib.Workspace.Configuration
{
    /// <summary>
    /// A probe: a folder holding ".probe" inside its probe library.
    /// </summary>
    public class ProbeConfig : BaseConfigObject
    {
        public ProbeConfig(string id) : base(ConfigurationType.PROBE, ".probe", id)
        {
            TiltUnits = "Digits";
        }

        public string SerialNumber { get { return Get<string>(); } set { Set(value); } }
        /// <summary>The text after the first '-' tells the units: "M" metric, "E" English.</summary>
        public string ModelNum { get { return Get<string>(); } set { Set(value); } }
        /// <summary>Commands sent to the probe on upload.</summary>
        public string GageCommandA { get { return Get<string>(); } set { Set(value); } }
        public string GageCommandB { get { return Get<string>(); } set { Set(value); } }
        /// <summary>"Digits", "Volts" or "Degrees".</summary>
        public string TiltUnits { get { return Get<string>(); } set { Set(value); } }
        public ProbeType Type { get { return Get<ProbeType>(); } set { Set(value); } }
        public bool IsSpiral { get { return Type == ProbeType.Spiral; } }
        public bool IsTiltmeter { get { return Type == ProbeType.Tilt || Type == ProbeType.TWO_AXIS_VM; } }

        public static string generateNewId()
        {
            return NewId("S");
        }

        /// <summary>The probe read from folder; null if folder holds none.</summary>
        public static ProbeConfig createFromConfiguration(string folder)
        {
            return Load(new ProbeConfig(""), folder);
        }
    }
}
