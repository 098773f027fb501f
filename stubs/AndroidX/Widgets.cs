// Stand-in for the AndroidX widget classes the app names: AppCompatImageView, CardView, NestedScrollView
// and AppCompatResources.
using Android.Content;
using Android.Util;

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatImageView : Android.Widget.ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }
}

namespace AndroidX.AppCompat.Content.Res
{
    /// <summary>
    /// This stub has no members, unlike AndroidX's AppCompatResources, which offers GetDrawable and
    /// GetColorStateList.
    /// </summary>
    public static class AppCompatResources { }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : Android.Widget.FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CardView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : Android.Widget.FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public NestedScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }
}
