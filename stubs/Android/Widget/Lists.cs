// Stand-in for Mono.Android's Android.Widget lists: IAdapter/IListAdapter, BaseAdapter(<T>), AdapterView
// with its item click events, and ListView showing one child per adapter item.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => Changed?.Invoke();
        /// <summary>
        /// Does the same as NotifyDataSetChanged, rebuilding the list's children, while Android
        /// tells observers the data is no longer valid, a separate signal from a change.
        /// </summary>
        public void NotifyDataSetInvalidated() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }

        public bool PerformItemLongClick(View view, int position, long id)
        {
            var e = new ItemLongClickEventArgs(true, this, view, position, id);
            ItemLongClick?.Invoke(this, e);
            return ItemLongClick != null && e.Handled;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    /// <summary>A vertical list with one child per adapter item; tapping a child is an item click.</summary>
    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        IListAdapter _adapter;
        public IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter is BaseAdapter old) old.Changed -= Populate;
                _adapter = value;
                if (_adapter is BaseAdapter b) b.Changed += Populate;
                Populate();
            }
        }

        protected internal override bool Stacks(bool horizontal) => !horizontal;

        /// <summary>
        /// Builds a child for every item and offers the child at the same index as the convertView,
        /// unlike Android's ListView, which makes views only for visible rows and recycles them by
        /// view type.
        /// </summary>
        void Populate()
        {
            var old = new List<View>();
            for (int i = 0; i < ChildCount; i++) old.Add(GetChildAt(i));
            RemoveAllViews();
            for (int i = 0; i < (_adapter?.Count ?? 0); i++)
            {
                var v = _adapter.GetView(i, i < old.Count ? old[i] : null, this);
                if (v == null) continue;
                if (!old.Contains(v))
                {
                    v.Click += (s, e) => PerformItemClick(v, IndexOfChild(v), _adapter.GetItemId(IndexOfChild(v)));
                    v.LongClick += (s, e) => e.Handled = PerformItemLongClick(v, IndexOfChild(v), _adapter.GetItemId(IndexOfChild(v)));
                }
                AddView(v);
            }
        }
    }
}
