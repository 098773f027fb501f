// Stand-in for Mono.Android's Android.Views.View and ViewGroup: a plain view tree with id, visibility,
// alpha, enabled, tag, padding, layout params, click/long-click events and children.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyle) : this(context) { }

        public Context Context { get; }
        public virtual int Id { get; set; } = NoId;
        public virtual ViewStates Visibility { get; set; } = ViewStates.Visible;
        public virtual float Alpha { get; set; } = 1f;
        public virtual bool Enabled { get; set; } = true;
        public Java.Lang.Object Tag { get; set; }
        public IViewParent Parent { get; internal set; }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;

        /// <summary>A tap: what the device delivers to the listeners.</summary>
        public virtual bool PerformClick()
        {
            // A disabled view returns false here without calling the listeners, while Android's
            // performClick runs the click listener whatever the enabled state.
            if (!Enabled) return false;
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public virtual bool PerformLongClick()
        {
            if (!Enabled) return false;
            var e = new LongClickEventArgs(true);
            LongClick?.Invoke(this, e);
            return LongClick != null && e.Handled;
        }

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public View FindViewById(int id) => FindViewTraversal(id);

        protected internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        /// <summary>Visible on screen: this view and every parent visible.</summary>
        public bool IsShown
        {
            // A view with no parent and every ancestor visible counts as shown here, while
            // Android's isShown also needs the view attached to a window.
            get
            {
                for (View v = this; v != null; v = v.Parent as View)
                    if (v.Visibility != ViewStates.Visible) return false;
                return true;
            }
        }
    }

    public interface IViewParent { }

    public class LongClickEventArgs : EventArgs
    {
        public LongClickEventArgs(bool handled) { Handled = handled; }
        public bool Handled { get; set; }
    }

    public partial class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public virtual void AddView(View child) => AddView(child, -1);
        /// <summary>
        /// A child that already has a parent is moved here, whereas Android's addView throws
        /// IllegalStateException for such a child.
        /// </summary>
        public virtual void AddView(View child, int index)
        {
            (child.Parent as ViewGroup)?.RemoveView(child);
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
            child.Parent = this;
        }
        public virtual void RemoveView(View child) { if (_children.Remove(child)) child.Parent = null; }
        public virtual void RemoveAllViews() { foreach (var c in _children) c.Parent = null; _children.Clear(); }
        public int IndexOfChild(View child) => _children.IndexOf(child);

        protected internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var c in _children)
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }
    }
}
