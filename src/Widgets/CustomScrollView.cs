/*
 * Scroll views with a replaceable ScrollEventHandler that defaults to an empty delegate, so it can
 * be invoked without a null check. CustomScrollView raises that handler on each scroll change and
 * tracks whether it sits at the top or the bottom of its content, along with when it last got
 * there. CustomScrollView2 declares the same handler and flags without updating them, and turns
 * off the top fading edge. CustomScrollEventArgs carries the arguments passed to OnScrollChanged.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;

namespace ruff.Widgets
{
    public class CustomScrollView : ScrollView
    {
        /// <summary>
        /// Starts true because a newly created view is scrolled to the top.
        /// </summary>
        public bool _isTop = true;
        public bool _isBottom;
        public DateTime _wentTopAt = DateTime.Now;
        public DateTime _wentBottomAt;

        private Clans.Fab.FloatingActionMenu _fab;

        public EventHandler<CustomScrollEventArgs> ScrollEventHandler { get; set; }

        public CustomScrollView(Context context)
                : base(context)
        {
            ScrollEventHandler = (sender, e) => { };
        }

        public CustomScrollView(Context context, Android.Util.IAttributeSet attrs)
                : base(context, attrs)
        {
            ScrollEventHandler = (sender, e) => { };
        }

        public CustomScrollView(Context context, Android.Util.IAttributeSet attrs, int defStyle)
                : base(context, attrs, defStyle)
        {
            ScrollEventHandler = (sender, e) => { };
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            // Raised before the flags change, so handlers still see the previous top and bottom
            // state.
            ScrollEventHandler(this, new CustomScrollEventArgs {l = l,t = t,oldl = oldl,oldt = oldt});

            // Reaching the top sets _isTop and clears _isBottom.
            if (t == 0)
            {
                _isTop = true;
                _isBottom = false;
                _wentTopAt = DateTime.Now;
            }
            else
            {
                // Needs at least one child. diff is how far the last child's bottom lies below the
                // visible bottom edge. For example, with child bottom 2000 and Height 800, ScrollY
                // 1195 gives 5 (not the bottom), 1200 gives 0 (the bottom), and 1215 gives -15,
                // which still counts as the bottom.
                View lastChild = GetChildAt(ChildCount - 1);
                int diff = (lastChild.Bottom - (Height + ScrollY));
                
                // Up to 20 pixels past the end still counts as the bottom, while any positive diff
                // means content remains below.
                if (diff >= -20 && diff <= 0)
                {
                    _isTop = false;
                    _isBottom = true;
                    _wentBottomAt = DateTime.Now;

                    if (!Activity_Main.Instance().Content().IsKeyboardUp())
                    {
                    }
                }
                else
                {
                    _isTop = false;
                    _isBottom = false;
                }
            }

            base.OnScrollChanged(l, t, oldl, oldt);
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
        }

        /// <summary>
        /// Fades the top edge at a fixed 10% strength.
        /// </summary>
        protected override float TopFadingEdgeStrength
        {
            get 
            {
                return 0.1f;
            }
        }
    
        public void setFAB(Clans.Fab.FloatingActionMenu fab)
        {
            _fab = fab;
        }
    }

    public class CustomScrollView2 : ScrollView
    {
        public bool _isTop;
        public bool _isBottom;

        public EventHandler<CustomScrollEventArgs> ScrollEventHandler { get; set; }

        public CustomScrollView2(Context context)
                : base(context)
        {
            ScrollEventHandler = (sender, e) => { };
        }

        public CustomScrollView2(Context context, Android.Util.IAttributeSet attrs)
                : base(context, attrs)
        {
            ScrollEventHandler = (sender, e) => { };
        }

        public CustomScrollView2(Context context, Android.Util.IAttributeSet attrs, int defStyle)
                : base(context, attrs, defStyle)
        {
            ScrollEventHandler = (sender, e) => { };
        }

        /// <summary>
        /// Zero strength, so no fading edge is drawn at the top.
        /// </summary>
        protected override float TopFadingEdgeStrength
        {
            get
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Holds the four OnScrollChanged arguments unchanged and in the same order.
    /// </summary>
    public class CustomScrollEventArgs : EventArgs
    {
        public int l { get; set; }
        public int t { get; set; }
        public int oldl { get; set; }
        public int oldt { get; set; }
    }
}
