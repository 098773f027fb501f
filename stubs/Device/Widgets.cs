// Stand-in for the home screen's widget host: places the app's widgets, delivers their update broadcast, binds
// the RemoteViewsService of a collection view, and shows each widget as text lines.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Stubs
{
    public static partial class Device
    {
        sealed class HostedWidget
        {
            public int Id;
            public Type Provider;
            public RemoteViews Views;
            public readonly Dictionary<int, (Intent intent, RemoteViewsService.IRemoteViewsFactory factory)> Lists = new();
        }

        static readonly Dictionary<int, HostedWidget> _widgets = new Dictionary<int, HostedWidget>();
        static int _lastWidgetId;

        internal static int[] WidgetIds(ComponentName provider) =>
            _widgets.Values.Where(w => w.Provider.FullName.Replace('+', '$') == provider.ClassName).Select(w => w.Id).ToArray();

        internal static void UpdateWidget(int id, RemoteViews views)
        {
            if (!_widgets.TryGetValue(id, out var w)) return;
            w.Views = views;
            if (views == null) return;
            foreach (var (viewId, intent) in views.Adapters)
            {
                if (w.Lists.TryGetValue(viewId, out var bound) && bound.intent.ToUri(IntentUriType.None) == intent.ToUri(IntentUriType.None)) continue;
                // Binding the service: it is created, gives the factory for the intent, and the factory is created.
                var service = (RemoteViewsService)Activator.CreateInstance(intent.Component.Type, true);
                service.OnCreate();
                var factory = service.OnGetViewFactory(intent);
                factory?.OnCreate();
                w.Lists[viewId] = (intent, factory);
            }
        }

        /// <summary>The host asks the collection's factory to reload (on the main looper, after the current work).</summary>
        internal static void NotifyWidgetData(int id, int viewId)
        {
            if (_widgets.TryGetValue(id, out var w) && w.Lists.TryGetValue(viewId, out var list) && list.factory != null)
                Looper.Post(() => list.factory.OnDataSetChanged());
        }

        /// <summary>The home screen's update: each of the app's AppWidgetProviders (one widget placed for each) gets the
        /// APPWIDGET_UPDATE broadcast; once the app's work is done (call it off the main looper so that work can run) the
        /// widgets are returned as text lines.</summary>
        public static List<string> UpdateWidgets()
        {
            Looper.Run(() =>
            {
                foreach (var type in ResourceMap.App.GetTypes().Where(t => typeof(AppWidgetProvider).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    if (!_widgets.Values.Any(w => w.Provider == type)) { var w = new HostedWidget { Id = ++_lastWidgetId, Provider = type }; _widgets[w.Id] = w; }
                    var intent = new Intent(Application.Context, type).SetAction(AppWidgetManager.ActionAppwidgetUpdate);
                    intent.PutExtra(AppWidgetManager.ExtraAppwidgetIds, _widgets.Values.Where(w => w.Provider == type).Select(w => w.Id).ToArray());
                    ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, intent);
                }
            });
            if (!Looper.IsCurrent) Looper.Pump(200);
            return Widgets();
        }

        /// <summary>The placed widgets as the home screen shows them: their layout, their visible views (kind, id, text, colour,
        /// background, disabled) and the items of their collection views.</summary>
        public static List<string> Widgets() => Looper.Run(() =>
        {
            var lines = new List<string>();
            foreach (var w in _widgets.Values)
            {
                lines.Add("widget " + w.Id + " (" + w.Provider.Name + ")" + (w.Views != null ? " layout=@layout/" + ResourceMap.Name(w.Views.LayoutId).name : ""));
                if (w.Views != null) { DescribeWidget(w.Views.Apply(Application.Context, null), 1, lines, w); continue; }
                // Before its first update the home screen shows the provider's initial layout (from its provider XML).
                var meta = w.Provider.GetCustomAttributes(typeof(MetaDataAttribute), false).Cast<MetaDataAttribute>().FirstOrDefault(m => m.Name == "android.appwidget.provider");
                var initial = meta == null ? null : (string)ResourceMap.Xml(ResourceMap.Ref(meta.Resource)).Root.Attribute(LayoutInflater.AndroidNs + "initialLayout");
                if (initial != null) DescribeWidget(LayoutInflater.From(Application.Context).Inflate(ResourceMap.Ref(initial), null, false), 1, lines, w);
            }
            return lines;
        });

        static void DescribeWidget(View v, int depth, List<string> lines, HostedWidget w)
        {
            if (v.Visibility != ViewStates.Visible) return;
            string pad = new string(' ', 2 * depth), line = pad + v.GetType().Name;
            var (_, name) = ResourceMap.Name(v.Id);
            if (name != null) line += " #" + name;
            if (v is TextView t) line += " \"" + t.Text.Replace("\n", "\\n") + "\" color=" + new Android.Graphics.Color(t.CurrentTextColor);
            if (v.BackgroundResource != 0) { var (k, n) = ResourceMap.Name(v.BackgroundResource); line += " background=@" + k + "/" + n; }
            if (!v.Enabled) line += " disabled";
            if (w.Views?.ClickIntents.ContainsKey(v.Id) == true) line += " (tap: opens " + w.Views.ClickIntents[v.Id].Intent.Component?.Type?.Name + ")";
            lines.Add(line);
            if (v is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) DescribeWidget(g.GetChildAt(i), depth + 1, lines, w);
            if (w.Lists.TryGetValue(v.Id, out var list) && list.factory != null)
                for (int i = 0; i < list.factory.Count; i++)
                {
                    var item = list.factory.GetViewAt(i);
                    lines.Add(pad + "  item " + i + ":" + (item != null ? " layout=@layout/" + ResourceMap.Name(item.LayoutId).name : ""));
                    if (item != null) DescribeWidget(item.Apply(Application.Context, null), depth + 2, lines, w);
                }
        }

        /// <summary>Taps a view of a placed widget: the pending intent set on it (or on the nearest container of it) is sent.</summary>
        public static bool TapWidget(int viewId) => Looper.Run(() =>
        {
            foreach (var w in _widgets.Values.Where(x => x.Views != null))
                for (View v = w.Views.Apply(Application.Context, null).FindViewById(viewId); v != null; v = v.Parent as View)
                    if (w.Views.ClickIntents.TryGetValue(v.Id, out var pi)) { pi.Send(); return true; }
            return false;
        });
    }
}
