// Stand-in for Mono.Android's Android.Views.View/ViewGroup extras: padding, layout params, sizes and
// positions laid out on the device's fixed screen, scrolling, translation, background, posting, gravity.
using System;
using Android.Content;
using Android.Util;
using Stubs;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterHorizontal = 1, CenterVertical = 16, Center = 17, Start = 8388611, End = 8388613, FillHorizontal = 7, FillVertical = 112, Fill = 119 }

    public partial class View
    {
        public interface IOnClickListener { void OnClick(View v); }
        /// <summary>
        /// Each call adds another handler, and null removes none; Android keeps a single click
        /// listener, replaced by each call and cleared by null.
        /// </summary>
        public void SetOnClickListener(IOnClickListener l) { if (l != null) Click += (s, e) => l.OnClick(this); }

        /// <summary>Whether a tap is the view's: set, or a click listener added (as SetOnClickListener does).</summary>
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        internal bool IsClickable => Clickable || Click != null || (Focusable && FocusableInTouchMode) || this is Android.Widget.Button || this is Android.Widget.ImageButton || this is Clans.Fab.FloatingActionMenu;
        internal bool IsLongClickable => LongClickable || LongClick != null;

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public bool NestedScrollingEnabled { get; set; }
        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }

        // Layout: every view is laid out on the device's screen (px) from its layout params.
        public int Width => Size(true);
        /// <summary>
        /// Sizes and positions are worked out from layout params on every read, where Android
        /// returns the values of the last measure and layout pass, and 0 before the first one.
        /// </summary>
        public int Height => Size(false);
        public int MeasuredWidth => Width;
        public int MeasuredHeight => Height;
        public int Left => Offset(true);
        public int Top => Offset(false);
        public int Right => Left + Width;
        public int Bottom => Top + Height;

        internal int Spec(bool h) => LayoutParameters == null ? ViewGroup.LayoutParams.MatchParent : h ? LayoutParameters.Width : LayoutParameters.Height;
        int Margin(bool h, bool lead) => LayoutParameters is ViewGroup.MarginLayoutParams m ? (h ? (lead ? m.LeftMargin : m.RightMargin) : (lead ? m.TopMargin : m.BottomMargin)) : 0;
        internal int Margins(bool h) => Margin(h, true) + Margin(h, false);
        internal int Padding(bool h) => h ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom;

        internal int Size(bool h)
        {
            if (Visibility == ViewStates.Gone) return 0;
            int spec = Spec(h);
            if (spec != ViewGroup.LayoutParams.MatchParent) return Parent is ViewGroup g ? g.ChildSize(this, h, WrapSize(h)) : WrapSize(h);
            if (Parent is View p) return Math.Max(0, p.Size(h) - p.Padding(h) - Margins(h));
            return h ? Device.ScreenWidth : Device.ScreenHeight;
        }

        /// <summary>The size the view asks for: a fixed size, or its content plus padding.</summary>
        internal int WrapSize(bool h)
        {
            if (Visibility == ViewStates.Gone) return 0;
            int spec = Spec(h);
            return spec >= 0 ? spec : ContentSize(h) + Padding(h);
        }

        /// <summary>Size of the content: a plain view (an icon) is 96 px square; text takes 20 px a character
        /// and 48 px a line, wrapped at the width the view gets.</summary>
        protected internal virtual int ContentSize(bool horizontal)
        {
            if (!(this is Android.Widget.TextView t)) return 96;
            var lines = (t.Text ?? "").Split('\n');
            if (horizontal) { int most = 0; foreach (var l in lines) most = Math.Max(most, l.Length); return Math.Min(Device.ScreenWidth, Math.Max(1, most) * 20); }
            int width = Math.Max(20, Size(true) - Padding(true)), n = 0;
            foreach (var l in lines) n += Math.Max(1, (l.Length * 20 + width - 1) / width);
            return n * 48;
        }

        int Offset(bool h)
        {
            if (!(Parent is ViewGroup p)) return 0;
            int at = (h ? p.PaddingLeft : p.PaddingTop) + Margin(h, true);
            if (p.Stacks(h))
                for (int i = 0; i < p.ChildCount && p.GetChildAt(i) != this; i++)
                    at += p.GetChildAt(i).Size(h) + p.GetChildAt(i).Margins(h);
            return at;
        }

        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }

        /// <summary>The part of the window not covered by the status and navigation bars or the soft keyboard.</summary>
        public void GetWindowVisibleDisplayFrame(Android.Graphics.Rect r)
        {
            r.Set(0, Device.StatusBarHeight, Device.ScreenWidth, Device.ScreenHeight - Device.NavigationBarHeight - (Device.KeyboardUp ? Device.KeyboardHeight : 0));
        }

        ViewTreeObserver _observer;
        /// <summary>The observer of this view's tree; observers of trees later attached are merged on dispatch.</summary>
        public ViewTreeObserver ViewTreeObserver { get { Device.KeyboardWindow = this; var r = RootView; return r._observer ??= new ViewTreeObserver(); } }
        internal void CollectObservers(System.Collections.Generic.List<ViewTreeObserver> into)
        {
            if (_observer != null && !into.Contains(_observer)) into.Add(_observer);
            if (this is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) g.GetChildAt(i).CollectObservers(into);
        }

        internal Android.Graphics.Color? BackgroundColor { get; private set; }
        internal int BackgroundResource { get; private set; }
        public void SetBackgroundColor(Android.Graphics.Color color) { BackgroundColor = color; BackgroundResource = 0; }
        public void SetBackgroundResource(int resid) { BackgroundResource = resid; BackgroundColor = null; }

        public bool Post(Action action) { Device.Looper.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Device.Looper.Post(action, (int)delayMillis); return true; }

        public virtual void ScrollTo(int x, int y)
        {
            if (x == ScrollX && y == ScrollY) return;
            int ox = ScrollX, oy = ScrollY;
            ScrollX = x; ScrollY = y;
            OnScrollChanged(x, y, ox, oy);
        }
        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }
        protected virtual void OnDraw(Android.Graphics.Canvas canvas) { }
        /// <summary>
        /// Always 1 here; Android's default gives 1 only when the view is scrolled down from its
        /// top, and 0 otherwise.
        /// </summary>
        protected virtual float TopFadingEdgeStrength => 1f;
    }

    public partial class ViewGroup
    {
        /// <summary>The size a child gets along an axis, given what it asks for.</summary>
        protected internal virtual int ChildSize(View child, bool horizontal, int asked) => asked;

        /// <summary>Whether children are laid out one after another along this axis.</summary>
        protected internal virtual bool Stacks(bool horizontal) => false;

        protected internal override int ContentSize(bool h)
        {
            int size = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                int s = c.WrapSize(h) + c.Margins(h);
                size = Stacks(h) ? size + s : Math.Max(size, s);
            }
            return size;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, FillParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }

        /// <summary>The layout params this group gives a child inflated into it.</summary>
        protected internal virtual LayoutParams GenerateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        public interface IOnGlobalLayoutListener { void OnGlobalLayout(); }
        readonly System.Collections.Generic.List<IOnGlobalLayoutListener> _listeners = new();
        public event EventHandler GlobalLayout;
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener l) { if (l != null) { _listeners.Add(l); Device.RequestLayout(); } }
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener l) => _listeners.Remove(l);
        public void DispatchOnGlobalLayout()
        {
            foreach (var l in _listeners.ToArray()) l.OnGlobalLayout();
            GlobalLayout?.Invoke(this, EventArgs.Empty);
        }
    }
}
