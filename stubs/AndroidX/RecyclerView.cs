// Stand-in for AndroidX.RecyclerView: RecyclerView with one holder per item (made by the adapter's
// OnCreateViewHolder and OnBindViewHolder, shown as children), scroll listeners called on scrolls, and
// LinearLayoutManager tracking the first visible item.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int ScrollStateIdle = 0, ScrollStateDragging = 1, ScrollStateSettling = 2, NoPosition = -1;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        Adapter _adapter;
        LayoutManager _layout;
        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();

        public bool HasFixedSize { get; set; }
        /// <summary>
        /// The size is ignored in this stub; RecyclerView keeps that many off-screen item views for
        /// reuse.
        /// </summary>
        public void SetItemViewCacheSize(int size) { }

        public Adapter GetAdapter() => _adapter;
        /// <summary>A new adapter: the old holders go at once; the next layout pass makes and binds a holder for every item.</summary>
        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null) _adapter.Recycler = null;
            _adapter = adapter;
            _holders.Clear();
            RemoveAllViews();
            if (_layout != null) _layout.First = 0;
            if (adapter != null) { adapter.Recycler = this; ScheduleLayout(); }
        }

        bool _layoutPending;
        /// <summary>Asks for a layout pass of the list, which runs on the main looper after the current work.</summary>
        internal void ScheduleLayout()
        {
            if (_layoutPending) return;
            _layoutPending = true;
            Stubs.Device.Looper.Post(() => { _layoutPending = false; Populate(); });
        }

        public LayoutManager GetLayoutManager() => _layout;
        public void SetLayoutManager(LayoutManager layout) { _layout = layout; if (layout != null) layout.Recycler = this; }

        protected internal override bool Stacks(bool horizontal) => _layout is LinearLayoutManager l && horizontal == (l.Orientation == LinearLayoutManager.Horizontal);

        /// <summary>A layout pass: holders at the same positions are rebound, missing ones made, extra ones dropped.</summary>
        void Populate()
        {
            int count = _adapter?.ItemCount ?? 0;
            for (int i = 0; i < count; i++)
            {
                int type = _adapter.GetItemViewType(i);
                var h = i < _holders.Count && _holders[i] != null && _holders[i].ItemViewType == type ? _holders[i] : null;
                if (h == null)
                {
                    h = _adapter.OnCreateViewHolder(this, type);
                    if (h != null) h.ItemViewType = type;
                    if (i < _holders.Count) { if (_holders[i] != null) RemoveView(_holders[i].ItemView); _holders[i] = h; } else _holders.Add(h);
                    if (h != null) AddView(h.ItemView, Math.Min(i, ChildCount));
                }
                if (h == null) continue;
                h.AdapterPosition = i;
                _adapter.OnBindViewHolder(h, i);
            }
            while (_holders.Count > count)
            {
                var h = _holders[_holders.Count - 1];
                _holders.RemoveAt(_holders.Count - 1);
                if (h != null) { RemoveView(h.ItemView); h.AdapterPosition = NoPosition; }
            }
            if (_layout != null) _layout.First = Math.Clamp(_layout.First, 0, Math.Max(0, count - 1));
        }

        /// <summary>Whether a child is within the visible part of the list (from the first visible item on).</summary>
        internal bool IsOnScreen(View child)
        {
            int i = IndexOfChild(child), first = _layout?.First ?? 0;
            if (i < first) return false;
            bool h = Stacks(true);
            int room = h ? Width - PaddingLeft - PaddingRight : Height - PaddingTop - PaddingBottom, used = 0;
            for (int k = first; k < i; k++) used += GetChildAt(k).Size(h) + GetChildAt(k).Margins(h);
            return used < room;
        }

        public void AddOnScrollListener(OnScrollListener listener) { if (listener != null) _scrollListeners.Add(listener); }
        public void RemoveOnScrollListener(OnScrollListener listener) => _scrollListeners.Remove(listener);

        int ItemOffset(int position)
        {
            bool h = Stacks(true);
            int at = 0;
            for (int k = 0; k < position && k < ChildCount; k++) at += GetChildAt(k).Size(h) + GetChildAt(k).Margins(h);
            return at;
        }

        (int dx, int dy) MoveTo(int position)
        {
            int count = _adapter?.ItemCount ?? 0;
            if (_layout == null || count == 0) return (0, 0);
            int from = ItemOffset(_layout.First);
            _layout.First = Math.Clamp(position, 0, count - 1);
            int by = ItemOffset(_layout.First) - from;
            return Stacks(true) ? (by, 0) : (0, by);
        }

        void Scrolled(int dx, int dy) { foreach (var l in _scrollListeners.ToArray()) l.OnScrolled(this, dx, dy); }
        void StateChanged(int state) { foreach (var l in _scrollListeners.ToArray()) l.OnScrollStateChanged(this, state); }

        /// <summary>Jumps to the item: after the layout the listeners get OnScrolled (no scroll state change).</summary>
        public virtual void ScrollToPosition(int position)
        {
            var (dx, dy) = MoveTo(position);
            Stubs.Device.Looper.Post(() => Scrolled(dx, dy));
        }

        /// <summary>Scrolls to the item when the layout manager can scroll: settling, scrolled, then idle.</summary>
        public virtual void SmoothScrollToPosition(int position)
        {
            if (_layout == null || !(_layout.CanScrollHorizontally() || _layout.CanScrollVertically())) return;
            StateChanged(ScrollStateSettling);
            var (dx, dy) = MoveTo(position);
            Stubs.Device.Looper.Post(() => { Scrolled(dx, dy); StateChanged(ScrollStateIdle); });
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Recycler;
            public abstract int ItemCount { get; }
            public virtual int GetItemViewType(int position) => 0;
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            /// <summary>Every item changed: the list lays out again, rebinding its holders.</summary>
            public void NotifyDataSetChanged() => Recycler?.ScheduleLayout();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView)); }
            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = NoPosition;
            /// <summary>
            /// This is always equal to AdapterPosition here; in RecyclerView the two can differ
            /// while adapter changes wait for the next layout.
            /// </summary>
            public int LayoutPosition => AdapterPosition;
            public int ItemViewType { get; internal set; }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView Recycler;
            internal int First;
            public virtual bool CanScrollHorizontally() => false;
            public virtual bool CanScrollVertically() => false;
        }

        public class State : Java.Lang.Object { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        /// <summary>
        /// reverseLayout is ignored in this stub; LinearLayoutManager uses it to lay items out from
        /// the end.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }
        public int Orientation { get; set; }
        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        public override bool CanScrollVertically() => Orientation == Vertical;
        protected virtual int GetExtraLayoutSpace(RecyclerView.State state) => 0;

        /// <summary>The first item wholly on screen, or -1 when no item is.</summary>
        public int FindFirstCompletelyVisibleItemPosition()
        {
            var r = Recycler;
            if (r == null || r.GetAdapter() == null || r.GetAdapter().ItemCount == 0) return RecyclerView.NoPosition;
            bool h = Orientation == Horizontal;
            int room = h ? r.Width - r.PaddingLeft - r.PaddingRight : r.Height - r.PaddingTop - r.PaddingBottom;
            // From the first visible item on, only an item's size against the list's inner size is
            // checked, not where the item sits; LinearLayoutManager checks each child's bounds.
            for (int i = First; i < r.ChildCount; i++)
                if (r.GetChildAt(i).Size(h) <= room) return i;
            return RecyclerView.NoPosition;
        }
    }
}
