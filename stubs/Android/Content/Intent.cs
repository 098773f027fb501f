// Stand-in for Mono.Android's Android.Content.Intent, ComponentName, ActivityFlags, BroadcastReceiver and
// the receiver attributes, Android.Net.Uri, Android.Provider.Settings and Android.Manifest.Permission names.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000, NoHistory = 0x40000000, ClearTask = 0x8000, ReorderToFront = 0x20000 }

    public enum IntentUriType { None = 0, Scheme = 1, AndroidAppScheme = 2 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW",
            ActionSend = "android.intent.action.SEND", ActionChooser = "android.intent.action.CHOOSER", ExtraText = "android.intent.extra.TEXT",
            ExtraHtmlText = "android.intent.extra.HTML_TEXT", ExtraSubject = "android.intent.extra.SUBJECT",
            ExtraTitle = "android.intent.extra.TITLE", ExtraIntent = "android.intent.extra.INTENT";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }
        public Intent(Intent o)
        {
            Action = o.Action; Type = o.Type; Data = o.Data; Flags = o.Flags; Component = o.Component; Package = o.Package;
            if (o.Extras != null) Extras = new Bundle(o.Extras);
        }

        public string Action { get; set; }
        public string Type { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public ActivityFlags Flags { get; set; }
        public ComponentName Component { get; set; }
        public string Package { get; set; }
        public Bundle Extras { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }

        Intent Put(string name, object value) { (Extras ??= new Bundle()).Put(name, value); return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, int[] value) => Put(name, value);
        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);

        public string GetStringExtra(string name) => Extras?.GetString(name);

        /// <summary>A chooser asking the user which app receives the target intent.</summary>
        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        /// <summary>The intent as a URI ("intent:#Intent;...;end", or "android-app://PACKAGE/#Intent;...;end").</summary>
        public string ToUri(IntentUriType flags)
        {
            var b = new System.Text.StringBuilder("#Intent;");
            if (Action != null) b.Append("action=").Append(Action).Append(';');
            if (Type != null) b.Append("type=").Append(Type).Append(';');
            if (Flags != 0) b.Append("launchFlags=0x").Append(((int)Flags).ToString("x")).Append(';');
            if (Package != null && flags != IntentUriType.AndroidAppScheme) b.Append("package=").Append(Package).Append(';');
            if (Component != null) b.Append("component=").Append(Component.FlattenToShortString()).Append(';');
            if (Extras != null)
                foreach (var k in Extras.KeySet())
                {
                    var v = Extras.Get(k);
                    string p = v is string ? "S" : v is int ? "i" : v is bool ? "B" : v is long ? "l" : null;
                    if (p != null) b.Append(p).Append('.').Append(Uri.EscapeDataString(k)).Append('=').Append(Uri.EscapeDataString(v is bool x ? (x ? "true" : "false") : v.ToString())).Append(';');
                }
            b.Append("end");
            string data = DataString ?? "";
            if (flags == IntentUriType.AndroidAppScheme && Package != null) return "android-app://" + Package + "/" + b;
            // With the Scheme type and a data URI, the data string goes in front unchanged,
            // without the "intent:" prefix and "scheme=" entry that Android writes in its place.
            return (data.Length > 0 ? data : flags == IntentUriType.None ? "" : "intent:") + b;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            // Android's text also shows "pkg=" when a package is set; this one leaves the package
            // out.
            if (Component != null) parts.Add("cmp=" + Component.FlattenToShortString());
            if (Extras != null) parts.Add("(has extras)");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        /// <summary>
        /// A null context gives the device's package name here, where Android throws; the class
        /// name is the .NET full name with '+' turned into '$'.
        /// </summary>
        public ComponentName(Context pkg, Type cls) : this(pkg?.PackageName ?? Stubs.Device.PackageName, cls.FullName.Replace('+', '$')) { Type = cls; }
        public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg, cls.Type) { }
        public string PackageName { get; }
        public string ClassName { get; }
        /// <summary>The app's class the component names (null when it names another app's).</summary>
        public Type Type { get; }
        /// <summary>
        /// Always the full class name here, where Android shortens a class in the component's own
        /// package to ".Name".
        /// </summary>
        public string FlattenToShortString() => PackageName + "/" + ClassName;
        public override string ToString() => "ComponentInfo{" + FlattenToShortString() + "}";
    }

    /// <summary>Code that receives broadcast intents.</summary>
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
    }
}

namespace Android.Net
{
    /// <summary>An immutable URI reference.</summary>
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public abstract string Scheme { get; }

        sealed class StringUri : Uri
        {
            readonly string _s;
            public StringUri(string s) { _s = s ?? throw new ArgumentNullException(nameof(s)); }
            public override string Scheme { get { int i = _s.IndexOf(':'); return i > 0 && _s.IndexOf('/') is int j && (j < 0 || i < j) ? _s.Substring(0, i) : null; } }
            public override string ToString() => _s;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE",
                WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
