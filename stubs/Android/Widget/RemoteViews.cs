// Stand-in for Mono.Android's Android.Widget.RemoteViews and RemoteViewsService: a layout id plus the calls to
// make on its views, applied by the host (the home screen) to a tree it inflates; and the service giving a
// collection view its items.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public class RemoteViews : Java.Lang.Object
    {
        readonly List<(int viewId, Action<View> apply)> _actions = new List<(int, Action<View>)>();
        internal readonly Dictionary<int, Android.App.PendingIntent> ClickIntents = new Dictionary<int, Android.App.PendingIntent>();
        internal readonly Dictionary<int, Intent> Adapters = new Dictionary<int, Intent>();

        public RemoteViews(string packageName, int layoutId) { Package = packageName; LayoutId = layoutId; }
        public string Package { get; }
        public int LayoutId { get; }

        void Add(int viewId, Action<View> apply) => _actions.Add((viewId, apply));

        public void SetTextViewText(int viewId, string text) => Add(viewId, v => ((TextView)v).Text = text);
        public void SetTextViewText(int viewId, ICharSequence text) => Add(viewId, v => ((TextView)v).TextFormatted = text);
        public void SetTextColor(int viewId, Android.Graphics.Color color) => Add(viewId, v => ((TextView)v).SetTextColor(color));
        public void SetTextViewTextSize(int viewId, int units, float size) => Add(viewId, v => ((TextView)v).SetTextSize((Android.Util.ComplexUnitType)units, size));
        public void SetViewVisibility(int viewId, ViewStates visibility) => Add(viewId, v => v.Visibility = visibility);
        public void SetInt(int viewId, string methodName, int value) => Add(viewId, v => Call(v, methodName, value));
        public void SetBoolean(int viewId, string methodName, bool value) => Add(viewId, v => Call(v, methodName, value));
        public void SetOnClickPendingIntent(int viewId, Android.App.PendingIntent pendingIntent) => ClickIntents[viewId] = pendingIntent;
        public void SetRemoteAdapter(int viewId, Intent intent) => Adapters[viewId] = intent;
        /// <summary>
        /// Records a call that does nothing, while Android shows the given view in place of the
        /// collection when its adapter is empty.
        /// </summary>
        public void SetEmptyView(int viewId, int emptyViewId) => Add(viewId, v => { });

        /// <summary>Calls a view's Java setter by name ("setEnabled", "setBackgroundResource") on its C# method or property.</summary>
        static void Call(View v, string methodName, object value)
        {
            string name = char.ToUpperInvariant(methodName[0]) + methodName.Substring(1);
            var m = v.GetType().GetMethods().FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == value.GetType());
            if (m != null) { m.Invoke(v, new[] { value }); return; }
            var p = v.GetType().GetProperty(name.StartsWith("Set") ? name.Substring(3) : name);
            if (p == null || !p.CanWrite || p.PropertyType != value.GetType()) throw new InvalidOperationException("view " + v.GetType().Name + " can't use method with RemoteViews: " + methodName + "(" + value.GetType().Name + ")");
            p.SetValue(v, value);
        }

        /// <summary>Inflates the layout and makes the recorded calls on its views.</summary>
        public View Apply(Context context, ViewGroup parent)
        {
            var root = LayoutInflater.From(context).Inflate(LayoutId, parent, false);
            // Throws when an id is missing from the layout, while Android's RemoteViews skips an
            // action whose view it does not find.
            foreach (var (viewId, apply) in _actions)
                apply(root.FindViewById(viewId) ?? throw new InvalidOperationException("RemoteViews: no view " + viewId + " in the layout"));
            return root;
        }
    }

    public abstract class RemoteViewsService : Android.App.Service
    {
        public abstract IRemoteViewsFactory OnGetViewFactory(Intent intent);

        /// <summary>The adapter between a collection view in a widget and its data.</summary>
        public interface IRemoteViewsFactory
        {
            int Count { get; }
            bool HasStableIds { get; }
            RemoteViews LoadingView { get; }
            int ViewTypeCount { get; }
            long GetItemId(int position);
            RemoteViews GetViewAt(int position);
            void OnCreate();
            void OnDataSetChanged();
            void OnDestroy();
        }
    }
}
