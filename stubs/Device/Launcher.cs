// Stand-in for the device's launcher and activity manager: starts activities (back stack, lifecycle), sends
// intents no activity of the app handles out of the app, delivers broadcasts, holds the clipboard, the system
// services, the runtime permissions and the system's night mode.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;

namespace Stubs
{
    public static partial class Device
    {
        static readonly List<Activity> _stack = new List<Activity>();

        /// <summary>The activity on screen: the top of the back stack.</summary>
        public static Activity CurrentActivity => _stack.Count > 0 ? _stack[_stack.Count - 1] : null;
        public static IReadOnlyList<Activity> Activities => _stack;

        /// <summary>Intents the app sent that none of its activities handle (share, chooser, settings...).</summary>
        public static List<Intent> SentIntents { get; } = new List<Intent>();

        static int _intentsTaken;
        /// <summary>The intents sent since the last call, described with their extras (a chooser with its target).</summary>
        public static List<string> TakeSentIntents()
        {
            var l = SentIntents.Skip(_intentsTaken).Select(Describe).ToList();
            _intentsTaken = SentIntents.Count;
            return l;
        }

        static string Describe(Intent i)
        {
            var parts = new List<string> { i.Action ?? "(no action)" };
            if (i.Data != null) parts.Add("data=" + i.Data);
            if (i.Type != null) parts.Add("type=" + i.Type);
            if (i.Extras != null)
                foreach (var k in i.Extras.KeySet())
                    parts.Add(i.Extras.Get(k) is Intent t ? "[" + Describe(t) + "]" : k.Replace("android.intent.extra.", "") + "=\"" + (i.Extras.Get(k)?.ToString() ?? "").Replace("\n", "\\n") + "\"");
            return string.Join(" ", parts);
        }

        /// <summary>The device's clipboard (ClipboardManager and Xamarin.Essentials.Clipboard).</summary>
        public static ClipData Clipboard { get; set; }

        /// <summary>The clipboard's text; setting it puts a plain-text clip, as another app's copy does.</summary>
        public static string ClipboardText
        {
            get => Clipboard?.ItemCount > 0 ? Clipboard.GetItemAt(0).CoerceToText(null) : null;
            set => Clipboard = ClipData.NewPlainText("", value);
        }

        /// <summary>Whether the system is in dark (night) mode.</summary>
        public static bool NightMode { get; set; }

        /// <summary>The app's package name: the manifest's, else the app assembly's name.</summary>
        public static string PackageName => _packageName ??= ReadPackageName();
        static string _packageName;
        static string ReadPackageName()
        {
            var app = ResourceMap.App;
            var res = app?.GetManifestResourceNames().FirstOrDefault(r => r.EndsWith("AndroidManifest.xml", StringComparison.OrdinalIgnoreCase));
            if (res != null)
                using (var s = app.GetManifestResourceStream(res))
                    if ((string)System.Xml.Linq.XDocument.Load(s).Root.Attribute("package") is string p) return p;
            return app?.GetName().Name ?? "app";
        }

        /// <summary>Starts the app as the launcher does: creates the activity, then OnCreate, OnStart, OnResume on the main looper.</summary>
        public static Activity Launch(Type activityType)
        {
            var intent = new Intent(Intent.ActionMain) { Component = new ComponentName(Application.Context, activityType) };
            return Looper.Run(() => Create(activityType, intent, null, _stack.Count));
        }

        static Activity Create(Type type, Intent intent, Bundle state, int index, Action<Activity> restoreState = null)
        {
            var a = (Activity)Activator.CreateInstance(type);
            a.Intent = intent;
            if (type.GetCustomAttribute<ActivityAttribute>() is ActivityAttribute attr)
            {
                a.Window.SetSoftInputMode(attr.WindowSoftInputMode);
                if (attr.Theme != null) a.SetTheme(ResourceMap.Ref(attr.Theme));
            }
            _stack.Insert(index, a);
            a.PerformCreate(state);
            a.PerformStart();
            restoreState?.Invoke(a);
            a.PerformResume();
            return a;
        }

        /// <summary>Context.StartActivity: an intent for one of the app's activities opens it on top (the one below
        /// pauses and stops); any other intent leaves the app and is recorded in SentIntents.</summary>
        internal static void StartActivity(Activity from, Intent intent)
        {
            var type = intent.Component?.Type;
            if (type == null || !typeof(Activity).IsAssignableFrom(type)) { SentIntents.Add(intent); return; }
            Looper.Post(() =>
            {
                var below = CurrentActivity;
                below?.PerformPause();
                Create(type, intent, null, _stack.Count);
                below?.PerformStop();
            });
        }

        internal static void Finish(Activity a)
        {
            int i = _stack.IndexOf(a);
            if (i < 0) return;
            bool top = a == CurrentActivity;
            if (top) a.PerformPause();
            _stack.RemoveAt(i);
            if (top && CurrentActivity is Activity next) { next.PerformRestart(); next.PerformResume(); }
            a.PerformDestroy();
        }

        internal static void Recreate(Activity a)
        {
            int i = _stack.IndexOf(a);
            if (i < 0 || a.IsDestroyed) return;
            // The saved view state: a pager with an id keeps its page, put back after OnStart (onRestoreInstanceState).
            var pages = Pagers(a.Window.DecorView).Where(p => p.Id != Android.Views.View.NoId).ToDictionary(p => p.Id, p => p.CurrentItem);
            a.PerformDestroy();
            _stack.RemoveAt(i);
            Create(a.GetType(), a.Intent, new Bundle(), i, n => { foreach (var p in Pagers(n.Window.DecorView)) if (pages.TryGetValue(p.Id, out int c)) p.SetCurrentItem(c, false); });
        }

        static IEnumerable<AndroidX.ViewPager.Widget.ViewPager> Pagers(Android.Views.View v)
        {
            if (v is AndroidX.ViewPager.Widget.ViewPager p) yield return p;
            if (v is Android.Views.ViewGroup g) for (int i = 0; i < g.ChildCount; i++) foreach (var c in Pagers(g.GetChildAt(i))) yield return c;
        }

        /// <summary>The back key: closes the open dialog if it is cancelable, else goes to the activity on screen.</summary>
        public static void Back() => Looper.Run(() =>
        {
            if (Dialogs.Count > 0) { var d = Dialogs[Dialogs.Count - 1]; if (d.Cancelable) d.Cancel(); return; }
            CurrentActivity?.OnBackPressed();
        });

        /// <summary>Quits the app: every activity pauses, stops and is destroyed, top first.</summary>
        public static void Stop() => Looper.Run(() =>
        {
            while (Dialogs.Count > 0) Dialogs[Dialogs.Count - 1].Dismiss();
            while (CurrentActivity is Activity a)
            {
                _stack.Remove(a);
                a.PerformDestroy();
            }
        });

        /// <summary>Context.SendBroadcast: an intent naming one of the app's receivers is delivered to a new instance of it.</summary>
        internal static void SendBroadcast(Intent intent)
        {
            var type = intent.Component?.Type;
            if (type != null && typeof(BroadcastReceiver).IsAssignableFrom(type))
                Looper.Post(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, intent));
        }


        internal static Java.Lang.Object SystemService(string name)
        {
            if (name == Context.ClipboardService) return new ClipboardManager();
            if (name == Context.InputMethodService) return new Android.Views.InputMethods.InputMethodManager();
            return null;
        }

        static readonly Dictionary<string, HashSet<string>> _granted = new Dictionary<string, HashSet<string>>();
        static HashSet<string> Granted => _granted.TryGetValue(DataFolder ?? "", out var g) ? g : _granted[DataFolder ?? ""] = new HashSet<string>();

        /// <summary>Whether the app (this install: this data folder) holds the permission.</summary>
        public static bool IsGranted(string permission) => Granted.Contains(permission);

        /// <summary>The system's permission dialog, answered as a user who taps allow: every permission is granted and
        /// the activity's OnRequestPermissionsResult runs once the current work is done.</summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            foreach (var p in permissions) Granted.Add(p);
            var results = permissions.Select(p => Android.Content.PM.Permission.Granted).ToArray();
            Looper.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}
