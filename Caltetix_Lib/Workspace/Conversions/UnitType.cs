namespace Caltetix_Lib.Workspace.Conversions
{
    /// <summary>
    /// Level units of a hole: English (feet) or metric (meters).
    /// </summary>
    public class UnitType
    {
        public enum UnitTypes
        {
            ENGLISH = 0,
            METRIC = 1
        }

        /// <summary>The name shown for the units: "feet" or "meters".</summary>
        public static string GetName(UnitTypes units)
        {
            return units == UnitTypes.ENGLISH ? "feet" : "meters";
        }

        /// <summary>Units for a shown name; anything but "meters" is feet.</summary>
        public static UnitTypes GetEnum(string name)
        {
            return (name != null && name.Trim().ToLower() == "meters") ? UnitTypes.METRIC : UnitTypes.ENGLISH;
        }
    }
}
