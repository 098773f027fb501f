// Stand-in for Mono.Android's Android.Appwidget: the AppWidgetManager (the home screen's widget host,
// Stubs.Device's) and AppWidgetProvider (the receiver of the widget broadcasts).
using Android.Content;
using Android.Widget;
using Stubs;

namespace Android.Appwidget
{
    public class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE",
            ExtraAppwidgetIds = "appWidgetIds", ExtraAppwidgetId = "appWidgetId";
        public const int InvalidAppwidgetId = 0;
        static readonly AppWidgetManager Instance = new AppWidgetManager();
        AppWidgetManager() { }

        public static AppWidgetManager GetInstance(Context context) => Instance;
        /// <summary>The ids of the provider's widgets placed on the home screen.</summary>
        public int[] GetAppWidgetIds(ComponentName provider) => Device.WidgetIds(provider);
        public void UpdateAppWidget(int appWidgetId, RemoteViews views) => Device.UpdateWidget(appWidgetId, views);
        public void UpdateAppWidget(int[] appWidgetIds, RemoteViews views) { foreach (var id in appWidgetIds) Device.UpdateWidget(id, views); }
        public void NotifyAppWidgetViewDataChanged(int appWidgetId, int viewId) => Device.NotifyWidgetData(appWidgetId, viewId);
        public void NotifyAppWidgetViewDataChanged(int[] appWidgetIds, int viewId) { foreach (var id in appWidgetIds) Device.NotifyWidgetData(id, viewId); }
    }

    /// <summary>Receives the widget broadcasts; an update broadcast with widget ids calls OnUpdate.</summary>
    public class AppWidgetProvider : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action != AppWidgetManager.ActionAppwidgetUpdate) return;
            var ids = intent.Extras?.GetIntArray(AppWidgetManager.ExtraAppwidgetIds);
            if (ids != null && ids.Length > 0) OnUpdate(context, AppWidgetManager.GetInstance(context), ids);
        }

        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
    }
}
