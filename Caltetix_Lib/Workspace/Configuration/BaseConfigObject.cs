using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;

namespace Caltetix_Lib.Workspace.Configuration
{
    /// <summary>
    /// Common base of the configuration elements. An element is a folder (FullPath, ending in a
    /// separator) holding one XML file named by its kind (".wkspc", ".proj", ".hole", ".prblib",
    /// ".probe"); the file holds the element's values as name/value pairs, one element per name.
    /// </summary>
    public abstract class BaseConfigObject
    {
        private readonly string _fileName;
        private Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>An empty id gets a new one; isNew dates the element now.</summary>
        protected BaseConfigObject(ConfigurationType type, string fileName, string id, string folder = "", bool isNew = true)
        {
            ConfigType = type;
            _fileName = fileName;
            FullPath = ToFolder(folder);
            Set(string.IsNullOrEmpty(id) ? NewId(type.ToString().Substring(0, 1)) : id, nameof(Id));
            if (isNew) Set(DateTime.Now, nameof(DateCreated));
        }

        public string Id { get { return Get<string>(); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string Description { get { return Get<string>(); } set { Set(value); } }
        public DateTime DateCreated { get { return Get<DateTime>(); } }
        public string FullPath { get; private set; }
        public ConfigurationType ConfigType { get; }

        /// <summary>Unregisters a child (never touches its folder); false if it is not a child.</summary>
        public virtual bool delete(BaseConfigObject child)
        {
            return false;
        }

        /// <summary>Text of the element's tree node.</summary>
        public virtual string GetLabel()
        {
            return Name;
        }

        /// <summary>Writes the element's config file (a hole also gets its "data" folder).</summary>
        public void save()
        {
            if (FullPath == "") throw new CaltetixConfigurationException("\"" + Name + "\" has no folder.");
            try
            {
                Directory.CreateDirectory(FullPath + (ConfigType == ConfigurationType.HOLE ? "data" : ""));
                ToXml().Save(FullPath + _fileName);
            }
            catch (Exception ex)
            {
                throw new CaltetixConfigurationException("Cannot save " + _fileName + " of \"" + Name + "\" in \"" + FullPath + "\": " + ex.Message, ex);
            }
        }

        /// <summary>Moves the element to folder and writes its config file there.</summary>
        public void saveAsNewConfiguration(string folder)
        {
            FullPath = ToFolder(folder);
            save();
        }

        /// <summary>The element as XML: a root named by ConfigType with one child per value.</summary>
        internal XElement ToXml()
        {
            return ToXml(ConfigType.ToString(), _values);
        }

        /// <summary>Takes every value of source except the Id.</summary>
        internal void Assign(XElement source)
        {
            foreach (KeyValuePair<string, string> v in FromXml(source))
            {
                if (v.Key != nameof(Id)) _values[v.Key] = v.Value;
            }
        }

        internal static XElement ToXml(string tag, Dictionary<string, string> values)
        {
            return new XElement(tag, values.Select(v => new XElement(XmlConvert.EncodeLocalName(v.Key), v.Value)));
        }

        /// <summary>The name/value pairs of root (children that hold no elements themselves).</summary>
        internal static Dictionary<string, string> FromXml(XElement root)
        {
            return root.Elements().Where(e => !e.HasElements)
                .ToDictionary(e => XmlConvert.DecodeName(e.Name.LocalName), e => e.Value);
        }

        /// <summary>folder with one trailing separator; "" stays "".</summary>
        private static string ToFolder(string folder)
        {
            return string.IsNullOrEmpty(folder) ? "" : folder.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
        }

        /// <summary>A short unique id that can name a folder, e.g. "H3F09A1C2".</summary>
        protected static string NewId(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
        }

        protected T Get<T>([CallerMemberName] string key = null)
        {
            string s;
            _values.TryGetValue(key, out s);
            if (typeof(T) == typeof(string)) return (T)(object)(s ?? "");
            if (string.IsNullOrEmpty(s)) return default(T);
            return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), s)
                : (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
        }

        protected void Set(object value, [CallerMemberName] string key = null)
        {
            _values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Reads element's config file in folder into element; null if there is none or it is unreadable.</summary>
        protected static T Load<T>(T element, string folder) where T : BaseConfigObject
        {
            try
            {
                element.FullPath = ToFolder(folder);
                element._values = FromXml(XElement.Load(element.FullPath + element._fileName));
                return element;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The children found in the subfolders of FullPath.</summary>
        protected List<T> LoadChildren<T>(Func<string, T> load) where T : BaseConfigObject
        {
            return Directory.GetDirectories(FullPath).Select(load).Where(c => c != null).ToList();
        }

        /// <summary>Puts child in the folder FullPath + child Id, saves it and lists it (replacing one with its Id).</summary>
        protected void Adopt<T>(List<T> children, T child) where T : BaseConfigObject
        {
            child.FullPath = FullPath == "" ? "" : FullPath + child.Id + Path.DirectorySeparatorChar;
            child.save();
            children.RemoveAll(c => c.Id == child.Id);
            children.Add(child);
        }

        protected static T Find<T>(List<T> list, string id) where T : BaseConfigObject
        {
            return list.Find(c => c.Id == id);
        }

        /// <summary>Id of the element named name, "" if none.</summary>
        protected static string IdOf<T>(List<T> list, string name) where T : BaseConfigObject
        {
            T found = list.Find(c => c.Name == name);
            return found == null ? "" : found.Id;
        }
    }
}
