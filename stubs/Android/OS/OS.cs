// Stand-in for Mono.Android's Android.OS: Bundle (a key/value map) and Build.VERSION (the device runs Android 10, API 29).
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _map = new Dictionary<string, object>();
        public Bundle() { }
        public Bundle(Bundle b) { foreach (var kv in b._map) _map[kv.Key] = kv.Value; }

        internal void Put(string key, object value) => _map[key] = value;
        public object Get(string key) => _map.TryGetValue(key, out var v) ? v : null;
        public bool ContainsKey(string key) => _map.ContainsKey(key);
        public ICollection<string> KeySet() => _map.Keys;

        public void PutString(string key, string value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public void PutIntArray(string key, int[] value) => Put(key, value);
        public string GetString(string key) => Get(key) as string;
        public int GetInt(string key, int defaultValue = 0) => Get(key) is int v ? v : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => Get(key) is bool v ? v : defaultValue;
        public int[] GetIntArray(string key) => Get(key) as int[];
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always Q (29) here; on Android this reports the running device's version.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}
