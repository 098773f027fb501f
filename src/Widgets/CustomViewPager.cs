using Android.Content;
using Android.Util;
using Android.Views;

namespace ruff.Widgets
{
    /// <summary>
    /// The main pager; swiping between pages can be turned off (read-only mode, open overlay).
    /// </summary>
    public class CustomViewPager : AndroidX.ViewPager.Widget.ViewPager
    {
        bool _pagingEnabled = true;

        public CustomViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetPagingEnabled(bool enabled)
        {
            _pagingEnabled = enabled;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return _pagingEnabled && base.OnTouchEvent(e);
        }

        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            return _pagingEnabled && base.OnInterceptTouchEvent(e);
        }
    }
}
