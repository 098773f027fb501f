// Stand-in for Mono.Android's Android.Widget.Toast: a short message over the app; shown toasts are recorded
// in Stubs.Device.Toasts (text) and Stubs.Device.LastToast.
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Stubs;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        public Toast(Context context) { Context = context; }
        public Context Context { get; }
        public View View { get; set; }
        public ToastLength Duration { get; set; }
        public GravityFlags Gravity { get; private set; } = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
        public int XOffset { get; private set; }
        public int YOffset { get; private set; }

        /// <summary>A text toast: on API 29 its view is the framework's layout with the text in android:id/message.</summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            var layout = new LinearLayout(context);
            layout.AddView(new TextView(context) { Id = Android.Resource.Id.Message, Text = text ?? "" });
            return new Toast(context) { View = layout, Duration = duration };
        }
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.GetString(resId), duration);

        public void SetText(string text) => ((View?.FindViewById(Android.Resource.Id.Message) as TextView) ?? throw new System.InvalidOperationException("This Toast was not created with Toast.makeText()")).Text = text;
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { Gravity = gravity; XOffset = xOffset; YOffset = yOffset; }

        public void Show()
        {
            if (View == null) throw new System.InvalidOperationException("setView must have been called");
            Device.LastToast = this;
            Device.Toasts.Add(Device.ToastText(View));
        }
    }
}

namespace Stubs
{
    public static partial class Device
    {
        /// <summary>The texts of the toasts shown (a custom view's texts joined by " ").</summary>
        public static List<string> Toasts { get; } = new List<string>();
        public static Android.Widget.Toast LastToast { get; internal set; }
        static int _toastsTaken;

        /// <summary>The texts of the toasts shown since the last call.</summary>
        public static List<string> TakeToasts()
        {
            var l = Toasts.GetRange(_toastsTaken, Toasts.Count - _toastsTaken);
            _toastsTaken = Toasts.Count;
            return l;
        }

        internal static string ToastText(View v)
        {
            if (v is Android.Widget.TextView t) return v.Visibility == ViewStates.Visible ? t.Text : "";
            var parts = new List<string>();
            if (v is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) { var s = ToastText(g.GetChildAt(i)); if (s != "") parts.Add(s); }
            return string.Join(" ", parts);
        }

        /// <summary>Taps the last toast's view (a custom view's click listener runs).</summary>
        public static bool TapToast() => Looper.Run(() => LastToast?.View?.PerformClick() == true);
    }
}
