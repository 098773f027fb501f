// Stand-in for Mono.Android's Android.App.Service and PendingIntent (an intent the app hands to another app,
// e.g. the home screen, to send later as an activity start or a broadcast).
using System;
using Android.Content;
using Stubs;

namespace Android.App
{
    public abstract class Service : ContextWrapper
    {
        protected Service() : base(null) { }
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 1073741824, NoCreate = 536870912, CancelCurrent = 268435456, UpdateCurrent = 134217728, Immutable = 67108864, Mutable = 33554432 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly bool _activity;
        PendingIntent(Intent intent, bool activity, PendingIntentFlags flags) { Intent = intent; _activity = activity; Flags = flags; }
        internal Intent Intent { get; }
        internal PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(new Intent(intent), true, flags);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(new Intent(intent), false, flags);

        /// <summary>Performs the operation: starts the activity (launching the app if none of its activities runs) or
        /// delivers the broadcast.</summary>
        public void Send() => Device.Looper.Run(() =>
        {
            if (!_activity) Device.SendBroadcast(Intent);
            else if (Device.CurrentActivity == null) Device.Launch(Intent.Component.Type);
            else Device.StartActivity(null, new Intent(Intent).AddFlags(ActivityFlags.NewTask));
        });
    }
}
