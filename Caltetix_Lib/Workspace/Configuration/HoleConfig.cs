using Caltetix_Lib.Workspace.Conversions;

namespace Caltetix_Lib.Workspace.Configuration
{
    /// <summary>
    /// A hole: a folder holding ".hole" and the "data" folder of its survey files.
    /// </summary>
    public class HoleConfig : BaseConfigObject
    {
        /// <summary>A new hole is in feet, so its interval is the feet one.</summary>
        public HoleConfig(string id) : base(ConfigurationType.HOLE, ".hole", id)
        {
            Increment = 2.0;
        }

        /// <summary>Id of the hole's probe; "???" for an unknown probe.</summary>
        public string ProbeID { get { return Get<string>(); } set { Set(value); } }
        public UnitType.UnitTypes InputUnits { get { return Get<UnitType.UnitTypes>(); } set { Set(value); } }
        /// <summary>Reading interval.</summary>
        public double Increment { get { return Get<double>(); } set { Set(value); } }
        /// <summary>Starting level.</summary>
        public double InitialDepth { get { return Get<double>(); } set { Set(value); } }
        public double TopElevation { get { return Get<double>(); } set { Set(value); } }
        /// <summary>Casing skew angle in degrees.</summary>
        public double AzimuthAngle { get { return Get<double>(); } set { Set(value); } }
        /// <summary>Last number used to name a survey file.</summary>
        public int AutoIncSfx { get { return Get<int>(); } set { Set(value); } }

        public static string generateNewId()
        {
            return NewId("H");
        }

        /// <summary>The hole read from folder; null if folder holds none.</summary>
        public static HoleConfig createFromConfiguration(string folder)
        {
            return Load(new HoleConfig(""), folder);
        }
    }
}
