// Stand-in for Mono.Android's Android.Util.Log: lines written to the device's log (Stubs.Device.Logcat).
namespace Android.Util
{
    public static class Log
    {
        static int Write(char level, string tag, string msg) { lock (Stubs.Device.Logcat) Stubs.Device.Logcat.Add(level + "/" + tag + ": " + msg); return msg?.Length ?? 0; }
        public static int Info(string tag, string msg) => Write('I', tag, msg);
        public static int Error(string tag, string msg) => Write('E', tag, msg);
    }
}

namespace Stubs
{
    public static partial class Device
    {
        /// <summary>The device's log ("E/tag: message").</summary>
        public static System.Collections.Generic.List<string> Logcat { get; } = new System.Collections.Generic.List<string>();
    }
}
