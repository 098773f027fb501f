// Stand-in for Mono.Android's Android.Widget containers and plain widgets: LinearLayout, RelativeLayout,
// FrameLayout, ScrollView, HorizontalScrollView, ImageView, ImageButton, ProgressBar, Space.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public GravityFlags Gravity { get; private set; } = GravityFlags.Start | GravityFlags.Top;
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        protected internal override bool Stacks(bool horizontal) => horizontal == (Orientation == Orientation.Horizontal);
        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        /// <summary>Weighted children share the room the others leave along the orientation.</summary>
        protected internal override int ChildSize(View child, bool h, int asked)
        {
            // Room left below zero counts as zero, so weighted children never shrink, while
            // Android's LinearLayout shares a negative excess by weight too. There is no weightSum
            // either: each share is always taken over the summed weights of the visible children.
            if (!Stacks(h) || !(child.LayoutParameters is LayoutParams lp) || lp.Weight <= 0 || Spec(h) == ViewGroup.LayoutParams.WrapContent) return asked;
            float total = 0; int left = Size(h) - Padding(h);
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility == ViewStates.Gone) continue;
                float w = c.LayoutParameters is LayoutParams l ? l.Weight : 0;
                total += w;
                left -= (w > 0 ? c.WrapSize(h) : c.Size(h)) + c.Margins(h);
            }
            return asked + (int)(Math.Max(0, left) * lp.Weight / total);
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }

            public float Weight { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }


    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    /// <summary>A frame scrolling its one child vertically, within the child's extent.</summary>
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        int MaxScroll => ChildCount == 0 ? 0 : Math.Max(0, GetChildAt(0).Height - (Height - PaddingTop - PaddingBottom));
        /// <summary>
        /// The horizontal offset is always set to 0, and with no child the offset goes to 0, while
        /// Android's ScrollView clamps x to the child's width and leaves the offset alone when it
        /// has no child.
        /// </summary>
        public override void ScrollTo(int x, int y) => base.ScrollTo(0, Math.Clamp(y, 0, MaxScroll));
    }

    /// <summary>A frame scrolling its one child horizontally, within the child's extent.</summary>
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        int MaxScroll => ChildCount == 0 ? 0 : Math.Max(0, GetChildAt(0).WrapSize(true) - (Width - PaddingLeft - PaddingRight));
        public override void ScrollTo(int x, int y) => base.ScrollTo(Math.Clamp(x, 0, MaxScroll), 0);
        /// <summary>
        /// Jumps at once, unlike Android's smoothScrollBy, which animates the scroll.
        /// </summary>
        public void SmoothScrollBy(int dx, int dy) => ScrollTo(ScrollX + dx, 0);
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public sealed class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Space(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected internal override int ContentSize(bool horizontal) => 0;
    }
}
