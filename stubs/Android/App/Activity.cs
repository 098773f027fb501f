// Stand-in for Mono.Android's Android.App.Activity and Application, Android.Views.Window (flags, soft input mode,
// the decor view holding the content) and the manifest attributes (Activity, Service, IntentFilter, MetaData).
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Stubs;

namespace Android.App
{
    /// <summary>One screen of the app; the device (Stubs.Device) drives its lifecycle.</summary>
    public class Activity : ContextThemeWrapper
    {
        public Activity() { Window = new Window(this); }

        public Intent Intent { get; set; }
        public Window Window { get; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        /// <summary>The back key: by default the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        // The lifecycle as the device drives it; each step runs only from the state before it.
        bool _started, _resumed;
        internal void PerformCreate(Bundle state) => OnCreate(state);
        internal void PerformStart() { if (_started) return; _started = true; OnStart(); }
        internal void PerformRestart() { if (!_started) OnRestart(); }
        internal void PerformResume() { if (_resumed) return; PerformStart(); _resumed = true; OnResume(); }
        internal void PerformPause() { if (!_resumed) return; _resumed = false; OnPause(); }
        internal void PerformStop() { PerformPause(); if (!_started) return; _started = false; OnStop(); }
        internal void PerformDestroy() { if (IsDestroyed) return; PerformStop(); IsDestroyed = true; OnDestroy(); }

        public void SetContentView(int layoutResID)
        {
            Window.ContentParent.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.ContentParent, true);
        }

        public void SetContentView(View view)
        {
            Window.ContentParent.RemoveAllViews();
            Window.ContentParent.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        /// <summary>Closes the activity: the device pops it off the back stack once the current work is done.</summary>
        public void Finish() { IsFinishing = true; Device.Looper.Post(() => Device.Finish(this)); }

        /// <summary>The device destroys this instance and creates a new one of the same type in its place.</summary>
        public void Recreate() => Device.Looper.Post(() => Device.Recreate(this));

        public void RequestPermissions(string[] permissions, int requestCode) => Device.RequestPermissions(this, permissions, requestCode);
    }

    /// <summary>The app's process-wide context.</summary>
    public class Application : ContextWrapper
    {
        public Application() : base(null) { }
        static Application _context;
        /// <summary>
        /// Context is one Application made on first read with a null base context, whereas in
        /// Xamarin.Android it gives the running app's application context, which the runtime sets
        /// up.
        /// </summary>
        public static Context Context => _context ??= new Application();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public bool Exported { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataMimeType { get; set; }
        public string DataScheme { get; set; }
        public string Label { get; set; }
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Resource { get; set; }
        public string Value { get; set; }
    }
}

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5, MaskState = 15,
        AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48, MaskAdjust = 240, IsForwardNavigation = 256
    }

    [Flags]
    public enum WindowManagerFlags
    {
        /// <summary>
        /// Only some of Android's window flags are listed here, with Android's values; the other
        /// WindowManager.LayoutParams flags have no member in this stub.
        /// </summary>
        AllowLockWhileScreenOn = 1, DimBehind = 2, NotFocusable = 8, NotTouchable = 16, KeepScreenOn = 128, LayoutInScreen = 256,
        LayoutNoLimits = 512, Fullscreen = 1024, ForceNotFullscreen = 2048, Secure = 8192, TranslucentStatus = 67108864,
        TranslucentNavigation = 134217728, DrawsSystemBarBackgrounds = int.MinValue
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerFlags Flags { get; set; }
        public SoftInput SoftInputMode { get; set; }
    }

    /// <summary>An activity's window: its flags and soft input mode, and the decor view whose content view
    /// (android.R.id.content) holds the activity's layout.</summary>
    public class Window : Java.Lang.Object
    {
        public const int IdAndroidContent = 16908290;
        internal Window(Android.Content.Context context)
        {
            Context = context;
            DecorView = new ViewGroup(context);
            ContentParent = new ViewGroup(context) { Id = IdAndroidContent };
            ((ViewGroup)DecorView).AddView(ContentParent);
        }
        public Android.Content.Context Context { get; }
        public View DecorView { get; }
        internal ViewGroup ContentParent { get; }
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();
        public T FindViewById<T>(int id) where T : View => DecorView.FindViewById<T>(id);
        /// <summary>
        /// These only record the flags and soft input mode in Attributes, and nothing in this stub
        /// acts on them, whereas Android applies them to the window on screen (hiding the status
        /// bar for Fullscreen, for example).
        /// </summary>
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
    }
}
