// Stand-in for Mono.Android's Android.Content.ISharedPreferences/ISharedPreferencesEditor: preferences kept as
// Android keeps them, in DATA_FOLDER/shared_prefs/NAME.xml (<map> of <string>, <int>, <boolean>, <long>, <float>).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>One preferences file, loaded once per process and written back on every commit.</summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> Open_ = new Dictionary<string, SharedPreferences>();
        readonly string _path;
        readonly Dictionary<string, object> _map = new Dictionary<string, object>();

        public static SharedPreferences Open(string name)
        {
            string path = Path.Combine(Stubs.Device.DataFolder, "shared_prefs", name + ".xml");
            lock (Open_) { return Open_.TryGetValue(path, out var p) ? p : Open_[path] = new SharedPreferences(path); }
        }

        SharedPreferences(string path)
        {
            _path = path;
            if (!File.Exists(path)) return;
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                string key = (string)e.Attribute("name"), v = (string)e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "string": _map[key] = e.Value; break;
                    case "int": _map[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
                    case "boolean": _map[key] = v == "true"; break;
                    case "long": _map[key] = long.Parse(v, CultureInfo.InvariantCulture); break;
                    case "float": _map[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
                }
            }
        }

        public IDictionary<string, object> All { get { lock (_map) return new Dictionary<string, object>(_map); } }
        public bool Contains(string key) { lock (_map) return _map.ContainsKey(key); }
        T Get<T>(string key, T defValue) { lock (_map) return _map.TryGetValue(key, out var v) ? (T)v : defValue; }
        public string GetString(string key, string defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Write()
        {
            XElement root;
            lock (_map)
                root = new XElement("map", _map.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => kv.Value switch
                {
                    string s => new XElement("string", new XAttribute("name", kv.Key), s),
                    bool b => new XElement("boolean", new XAttribute("name", kv.Key), new XAttribute("value", b ? "true" : "false")),
                    IFormattable f => new XElement(f is int ? "int" : f is long ? "long" : "float", new XAttribute("name", kv.Key), new XAttribute("value", f.ToString(null, CultureInfo.InvariantCulture))),
                    _ => null
                }));
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(_path);
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly List<(string key, object value, bool remove)> _edits = new List<(string, object, bool)>();
            bool _clear;
            public Editor(SharedPreferences prefs) { _prefs = prefs; }
            ISharedPreferencesEditor Put(string key, object value) { _edits.Add((key, value, value == null)); return this; }
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) { _edits.Add((key, null, true)); return this; }
            public ISharedPreferencesEditor Clear() { _clear = true; return this; }
            public bool Commit()
            {
                lock (_prefs._map)
                {
                    if (_clear) _prefs._map.Clear();
                    foreach (var (key, value, remove) in _edits)
                        if (remove) _prefs._map.Remove(key); else _prefs._map[key] = value;
                }
                _edits.Clear(); _clear = false;
                _prefs.Write();
                // Always true here: a failed write throws out of Write instead of giving false as
                // Android's commit does.
                return true;
            }
            /// <summary>
            /// Synchronous here, unlike Android's apply, which writes the file in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
