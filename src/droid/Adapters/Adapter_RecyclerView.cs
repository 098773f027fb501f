/*
 * Base class for the app's RecyclerView adapters. It holds the context, the list and a scroll
 * listener that subclasses set up, and moves the list to a given item through that listener.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Content.Res;
using System;


namespace ruff.droid.Adapters
{
    public abstract class Adapter_RecyclerView : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        // protected void

        protected Context _context;
        protected RecyclerViewOnScrollListener _listener;
        protected AndroidX.RecyclerView.Widget.RecyclerView _recyclerView;

        public abstract void Post();

        public void Scrolled()
        {
        }

        public RecyclerViewOnScrollListener Listener { get { return _listener; } }

        /// <summary>
        /// Reads the current item from the scroll listener, so a subclass must have set _listener
        /// first.
        /// </summary>
        public int GetItemPosition()
        {
            return _listener.GetItemPosition();
        }

        /// <summary>
        /// Records the target on the listener before scrolling, so GetItemPosition reports it at
        /// once. Any exception here, such as from an unset list, is swallowed and the call simply
        /// ends.
        /// </summary>
        public void SetItemPosition(int position, bool smoothScroll = false)
        {
            try
            {
                _listener.SetItemPosition(position);

                if (smoothScroll)
                {
                    _recyclerView.SmoothScrollToPosition(position);
                }
                else
                {
                    _recyclerView.ScrollToPosition(position);
                }
            }
            catch (Exception) { }
        }
    }
}
