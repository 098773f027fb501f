// Stand-in for the device's screen and soft keyboard: the fixed screen size views are laid out on, the
// keyboard state (which shrinks the visible window frame), the open popup, and the screen as text lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Views;

namespace Stubs
{
    public static partial class Device
    {
        public const int ScreenWidth = 1080, ScreenHeight = 2000, StatusBarHeight = 63, NavigationBarHeight = 126, KeyboardHeight = 800;
        public const float Density = 2.625f;

        /// <summary>Whether the soft keyboard is showing.</summary>
        public static bool KeyboardUp { get; private set; }

        /// <summary>A view of the window the keyboard was last brought up for, or whose tree observer was asked for.</summary>
        internal static View KeyboardWindow;

        /// <summary>Shows or hides the soft keyboard: the visible frame changes and the window is laid out again.</summary>
        public static void SetKeyboard(bool up)
        {
            if (KeyboardUp == up) return;
            KeyboardUp = up;
            RequestLayout();
        }

        static bool _layoutPending;
        /// <summary>Asks for a layout pass of the window on screen: on the next frame (16 ms) the global layout listeners run.</summary>
        public static void RequestLayout()
        {
            if (_layoutPending) return;
            _layoutPending = true;
            Looper.Post(() => { _layoutPending = false; DispatchGlobalLayout(CurrentActivity?.Window.DecorView ?? KeyboardWindow); }, 16);
        }

        /// <summary>A layout pass of the tree: runs the global layout listeners of every observer in it.</summary>
        public static void DispatchGlobalLayout(View root)
        {
            if (root == null) return;
            var observers = new List<ViewTreeObserver>();
            root.RootView.CollectObservers(observers);
            foreach (var o in observers) o.DispatchOnGlobalLayout();
        }

        /// <summary>The popup menu showing, if any.</summary>
        public static PopupMenuBase Popup { get; internal set; }

        /// <summary>Taps the item of the open popup menu: its listener runs, then the popup closes.</summary>
        public static bool ChooseMenuItem(int itemId)
        {
            var p = Popup ?? throw new InvalidOperationException("no popup menu is open");
            return p.Choose(itemId);
        }

        /// <summary>The visible views of a tree as text lines: indentation, id name, kind, text and state where not default.</summary>
        public static List<string> Describe(View root)
        {
            var lines = new List<string>();
            Describe(root, 0, lines);
            return lines;
        }

        static void Describe(View v, int depth, List<string> lines)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var name = v.Id > 0 ? ResourceMap.Name(v.Id).name : null;
            var line = new System.Text.StringBuilder(new string(' ', depth * 2));
            line.Append(name ?? "-").Append(' ').Append(v.GetType().Name);
            if (v is Android.Widget.TextView t && t.Text?.Length > 0) line.Append(" \"").Append(t.Text.Replace("\n", "\\n")).Append('"');
            if (v.Alpha != 1f) line.Append(" alpha=").Append(v.Alpha.ToString("0.##", CultureInfo.InvariantCulture));
            if (!v.Enabled) line.Append(" disabled");
            if (v is Android.Widget.CompoundButton c && c.Checked) line.Append(" checked");
            if (v is Com.Sothree.Slidinguppanel.SlidingUpPanelLayout s) line.Append(" panel=").Append(s.GetPanelState());
            if (v is AndroidX.ViewPager.Widget.ViewPager pg) line.Append(" page=").Append(pg.CurrentItem);
            bool shown = name != null || v is Android.Widget.TextView || !(v is ViewGroup);
            if (shown) lines.Add(line.ToString());
            foreach (var child in OnScreen(v)) Describe(child, shown ? depth + 1 : depth, lines);
        }

        /// <summary>The children of a view that are on screen: a pager's current page, a list's items in view.</summary>
        static IEnumerable<View> OnScreen(View v)
        {
            if (v is AndroidX.ViewPager.Widget.ViewPager pager) { yield return pager.GetChildAt(pager.CurrentItem); yield break; }
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    if (!(g is AndroidX.RecyclerView.Widget.RecyclerView r) || r.IsOnScreen(g.GetChildAt(i))) yield return g.GetChildAt(i);
        }

        /// <summary>A user's swipe of the pager to the item: it moves unless the pager refuses the touch.</summary>
        public static bool Swipe(AndroidX.ViewPager.Widget.ViewPager pager, int item)
        {
            var e = Android.Views.MotionEvent.Obtain(0, 0, MotionEventActions.Move, 0, 0, 0);
            if (!pager.OnInterceptTouchEvent(e) || !pager.OnTouchEvent(e)) return false;
            pager.SetCurrentItem(item, true);
            return true;
        }

        /// <summary>A user's drag of the sliding panel to the state (when it takes touches): Dragging, then the state.</summary>
        public static bool DragPanel(Com.Sothree.Slidinguppanel.SlidingUpPanelLayout panel, Com.Sothree.Slidinguppanel.SlidingUpPanelLayout.PanelState state)
        {
            if (!panel.Enabled || !panel.TouchEnabled || state == panel.GetPanelState()) return false;
            panel.Slide(state);
            return true;
        }

        /// <summary>A tap on the view: it goes to the view or its nearest clickable parent; a field that takes focus
        /// in touch mode gets focus and the keyboard; then, when enabled, the click.</summary>
        public static bool Tap(View view)
        {
            var v = view;
            while (v != null && !v.IsClickable) v = v.Parent as View;
            if (v == null || !v.Enabled) return false;
            if (v.Focusable && v.FocusableInTouchMode && v.RequestFocus()) { KeyboardWindow = v; SetKeyboard(true); }
            return v.PerformClick();
        }

        /// <summary>A long press on the view: it goes to the view or its nearest long-clickable parent.</summary>
        public static bool LongTap(View view)
        {
            var v = view;
            while (v != null && !v.IsLongClickable) v = v.Parent as View;
            return v != null && v.Enabled && v.PerformLongClick();
        }

        /// <summary>The nth visible view (0-based, in tree order) with the given id name, or null.</summary>
        public static View Find(View root, string idName, int n = 0)
        {
            int id = ResourceMap.Id("id", idName);
            if (id == 0) return null;
            View found = null;
            void Walk(View v)
            {
                if (found != null || v == null || v.Visibility != ViewStates.Visible) return;
                if (v.Id == id && n-- == 0) { found = v; return; }
                foreach (var c in OnScreen(v)) Walk(c);
            }
            Walk(root);
            return found;
        }
    }
}
