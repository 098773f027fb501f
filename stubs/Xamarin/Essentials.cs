// Stand-in for Xamarin.Essentials: Preferences (the app's default shared preferences, as Essentials keeps them),
// Clipboard (the device's clipboard, the same one ClipboardManager shows) and Share (an outgoing send intent).
using System;
using System.Threading.Tasks;
using Android.Content;
using Stubs;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only string, int and bool values here; Xamarin.Essentials' Preferences also stores double,
    /// float, long and DateTime and has Clear and shared-name overloads.
    /// </summary>
    public static class Preferences
    {
        static ISharedPreferences Prefs => Android.App.Application.Context.GetSharedPreferences(Device.PackageName + "_preferences", FileCreationMode.Private);

        public static bool ContainsKey(string key) => Prefs.Contains(key);
        public static void Remove(string key) => Prefs.Edit().Remove(key).Apply();
        public static string Get(string key, string defaultValue) => Prefs.GetString(key, defaultValue);
        public static int Get(string key, int defaultValue) => Prefs.GetInt(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Prefs.GetBoolean(key, defaultValue);
        public static void Set(string key, string value) { var e = Prefs.Edit(); (value == null ? e.Remove(key) : e.PutString(key, value)).Apply(); }
        public static void Set(string key, int value) => Prefs.Edit().PutInt(key, value).Apply();
        public static void Set(string key, bool value) => Prefs.Edit().PutBoolean(key, value).Apply();
    }

    public static class Clipboard
    {
        public static bool HasText => !string.IsNullOrEmpty(Device.Clipboard?.GetItemAt(0)?.Text);
        public static Task SetTextAsync(string text)
        {
            Device.Clipboard = ClipData.NewPlainText("Text", text ?? "");
            return Task.CompletedTask;
        }
        public static Task<string> GetTextAsync() => Task.FromResult(Device.Clipboard?.GetItemAt(0)?.Text);
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Uri { get; set; }
    }

    /// <summary>
    /// Only the text request is handled; Essentials' Share also takes plain strings and file
    /// requests.
    /// </summary>
    public static class Share
    {
        /// <summary>Sends the text to another app through the system's chooser, as Essentials does on Android.</summary>
        public static Task RequestAsync(ShareTextRequest request)
        {
            var intent = new Intent(Intent.ActionSend).SetType("text/plain");
            var text = string.IsNullOrEmpty(request.Uri) ? request.Text : string.IsNullOrEmpty(request.Text) ? request.Uri : request.Text + " " + request.Uri;
            if (text != null) intent.PutExtra(Intent.ExtraText, text);
            if (request.Subject != null) intent.PutExtra(Intent.ExtraSubject, request.Subject);
            var chooser = Intent.CreateChooser(intent, request.Title ?? "");
            chooser.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            return Device.Looper.Run(() => { Android.App.Application.Context.StartActivity(chooser); return Task.CompletedTask; });
        }
    }
}
