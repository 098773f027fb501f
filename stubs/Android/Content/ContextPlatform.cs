// Stand-in for Mono.Android's Android.Content.Context members and ContextWrapper: resources, strings,
// system services, starting activities, preferences, permissions and the theme.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;
using Stubs;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, Append = 32768 }

    public abstract partial class Context
    {
        public const string ClipboardService = "clipboard", InputMethodService = "input_method";

        public virtual Resources Resources => Resources.App;
        internal int ThemeResId { get; set; }
        public virtual void SetTheme(int resid) { ThemeResId = resid; }

        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>The device's services by name: the clipboard and the input method manager.</summary>
        public virtual Java.Lang.Object GetSystemService(string name) => Device.SystemService(name);

        /// <summary>An intent naming one of the app's activities starts it; any other is sent out of the app.</summary>
        public virtual void StartActivity(Intent intent) => Device.StartActivity(this as Android.App.Activity, intent);

        public virtual void SendBroadcast(Intent intent) => Device.SendBroadcast(intent);

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => Device.PackageName;

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual Permission CheckSelfPermission(string permission) => Device.IsGranted(permission) ? Permission.Granted : Permission.Denied;
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        public Context BaseContext { get; }
    }
}

namespace Android.Views
{
    public class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        public ContextThemeWrapper() : base(null) { }
        public ContextThemeWrapper(Android.Content.Context baseContext, int themeResId) : base(baseContext) { ThemeResId = themeResId; }
    }
}
