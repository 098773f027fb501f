// Stand-in for AndroidX.Fragment and AndroidX.ViewPager: Fragment with its lifecycle calls, FragmentManager,
// FragmentPagerAdapter, and the ViewPager making each page's view from the adapter and switching pages.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Stubs;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        public Context Context { get; private set; }
        public View View { get; private set; }
        public bool IsAdded => Context != null;
        public bool IsResumed { get; private set; }

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }

        public string GetString(int resId) => ResourceText.Resolve("@string/" + ResourceMap.Name(resId).name);

        /// <summary>The fragment manager's steps when the fragment is added to a container: attach, create, view, start, resume.</summary>
        internal View AddTo(ViewGroup container)
        {
            Context = container.Context;
            OnAttach(Context);
            OnCreate(null);
            View = OnCreateView(LayoutInflater.From(Context), container, null);
            if (View != null) OnViewCreated(View, null);
            OnStart();
            OnResume();
            IsResumed = true;
            return View;
        }
    }

    /// <summary>
    /// This stub keeps no fragments and runs no transactions, unlike AndroidX's FragmentManager;
    /// pages of a FragmentPagerAdapter are attached by ViewPager itself through Fragment.AddTo.
    /// </summary>
    public class FragmentManager : Java.Lang.Object
    {
        public FragmentManager() { }
    }

    public abstract class FragmentTransaction : Java.Lang.Object { }

    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        protected FragmentPagerAdapter(FragmentManager fm) { FragmentManager = fm; }
        public FragmentManager FragmentManager { get; }
        public abstract Fragment GetItem(int position);
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
    }

    /// <summary>Pages side by side, one on screen: the current item.</summary>
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        PagerAdapter _adapter;
        /// <summary>Setting the adapter makes every page (a fragment's view for a fragment adapter) and shows item 0.</summary>
        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                RemoveAllViews();
                _adapter = value;
                _current = 0;
                // Every page is made and resumed here at once, whereas ViewPager keeps only the
                // pages within its offscreen limit, one on each side by default.
                for (int i = 0; i < (value?.Count ?? 0); i++)
                {
                    View page = null;
                    if (value is AndroidX.Fragment.App.FragmentPagerAdapter f) page = f.GetItem(i).AddTo(this);
                    AddView(page ?? new Android.Widget.FrameLayout(Context));
                }
            }
        }

        int _current;
        public int CurrentItem { get => _current; set => SetCurrentItem(value, true); }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0) return;
            item = Math.Clamp(item, 0, _adapter.Count - 1);
            if (item == _current) return;
            _current = item;
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        /// <summary>
        /// Every touch is taken and intercepted, and none turns the page, unlike ViewPager, which
        /// intercepts only a drag.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e) => true;
        public override bool OnInterceptTouchEvent(MotionEvent e) => true;
    }
}
