using System.Collections.Generic;
using System.Xml.Linq;
using Caltetix_Lib.Workspace.Configuration;

namespace Caltetix_Lib.Workspace.AppPrefs
{
    /// <summary>
    /// Application preferences: keyed strings kept in Config.xml. The last port, probe and hole
    /// are preferences under their own names.
    /// </summary>
    public class Preferences
    {
        private readonly Dictionary<string, string> _values;

        internal Preferences(XElement xml)
        {
            _values = xml == null ? new Dictionary<string, string>() : BaseConfigObject.FromXml(xml);
        }

        /// <summary>Serial port of the remote module, "" when unset.</summary>
        public string LastComPort { get { return GetPreference(nameof(LastComPort), ""); } set { SetPreference(nameof(LastComPort), value); } }
        public string LastProbeId { get { return GetPreference(nameof(LastProbeId), ""); } set { SetPreference(nameof(LastProbeId), value); } }
        public string LastHoleId { get { return GetPreference(nameof(LastHoleId), ""); } set { SetPreference(nameof(LastHoleId), value); } }

        /// <summary>The value stored under key, or defaultValue when there is none.</summary>
        public string GetPreference(string key, string defaultValue)
        {
            string value;
            return _values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void SetPreference(string key, string value)
        {
            _values[key] = value ?? "";
        }

        internal XElement ToXml()
        {
            return BaseConfigObject.ToXml("Preferences", _values);
        }
    }
}
