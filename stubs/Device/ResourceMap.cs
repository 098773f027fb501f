// Stand-in for the Android resource table: maps resource names to the app's ids (its generated
// Resource class, found by reflection) and reads the resource XML embedded in the app assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Stubs
{
    public static class ResourceMap
    {
        static Dictionary<int, (string kind, string name)> _names;
        static Dictionary<(string, string), int> _ids;
        static Assembly _app;

        /// <summary>The app assembly: the one holding the generated Resource class.</summary>
        public static Assembly App { get { Load(); return _app; } }

        static void Load()
        {
            if (_app != null) return;
            _names = new Dictionary<int, (string, string)>();
            _ids = new Dictionary<(string, string), int>();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var res = asm.GetType("ruff.Droid.Resource");
                if (res == null) continue;
                _app = asm;
                foreach (var kind in res.GetNestedTypes())
                    foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                        if (f.FieldType == typeof(int))
                        {
                            int id = (int)f.GetValue(null);
                            string k = kind.Name.ToLowerInvariant();
                            _names[id] = (k, f.Name);
                            _ids[(k, f.Name.ToLowerInvariant())] = id;
                        }
            }
        }

        /// <summary>Id of a resource, e.g. Id("id", "textarea"); 0 when there is none.</summary>
        public static int Id(string kind, string name)
        {
            Load();
            if (_ids.TryGetValue((kind.ToLowerInvariant(), name.ToLowerInvariant()), out var id)) return id;
            // a framework id (android.R.id) as named in XML, e.g. "android:cut", "android:selectAll"
            var f = kind.ToLowerInvariant() == "id" && name.StartsWith("android:") ? typeof(Android.Resource.Id).GetField(name.Substring(8), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase) : null;
            return f != null ? (int)f.GetValue(null) : 0;
        }

        /// <summary>Id of a reference as written in XML: "@+id/x", "@string/y", "@android:id/z" (0 for framework ones).</summary>
        public static int Ref(string reference)
        {
            if (reference == null || !reference.StartsWith("@") || reference.StartsWith("@android:")) return 0;
            var parts = reference.TrimStart('@', '+').Split('/');
            return parts.Length == 2 ? Id(parts[0], parts[1]) : 0;
        }

        public static (string kind, string name) Name(int id)
        {
            Load();
            if (_names.TryGetValue(id, out var n)) return n;
            var f = typeof(Android.Resource.Id).GetFields().FirstOrDefault(x => x.IsLiteral && (int)x.GetValue(null) == id);
            return f != null ? ("id", "android:" + char.ToLowerInvariant(f.Name[0]) + f.Name.Substring(1)) : (null, null);
        }

        /// <summary>The XML of a resource file, e.g. Xml("layout", id).</summary>
        public static XDocument Xml(int id)
        {
            var (kind, name) = Name(id);
            if (kind == null) throw new InvalidOperationException("no resource " + id);
            return Xml(kind, name);
        }

        public static XDocument Xml(string folder, string name)
        {
            Load();
            var file = _app.GetManifestResourceNames().FirstOrDefault(r =>
                string.Equals(r, "Resources/" + folder + "/" + name + ".xml", StringComparison.OrdinalIgnoreCase));
            if (file == null) throw new FileNotFoundException("Resources/" + folder + "/" + name + ".xml");
            using var s = _app.GetManifestResourceStream(file);
            return XDocument.Load(s);
        }

        /// <summary>Every values/*.xml element of a kind ("string", "color", ...), by name.</summary>
        public static Dictionary<string, string> Values(string element)
        {
            Load();
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var r in _app.GetManifestResourceNames().Where(r => r.StartsWith("Resources/values/", StringComparison.OrdinalIgnoreCase)))
            {
                using var s = _app.GetManifestResourceStream(r);
                foreach (var e in XDocument.Load(s).Root.Elements(element))
                    d[(string)e.Attribute("name")] = e.Value;
            }
            return d;
        }
    }
}
