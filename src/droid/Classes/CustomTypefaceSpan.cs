using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace ruff.Droid.Classes
{
    /// <summary>A span that draws and measures its text in the given typeface.</summary>
    public class CustomTypefaceSpan : MetricAffectingSpan
    {
        private Typeface _typeface;

        public CustomTypefaceSpan(Typeface typeface)
        {
            _typeface = typeface;
        }

        public override void UpdateDrawState(TextPaint paint)
        {
            paint.SetTypeface(_typeface);
        }

        public override void UpdateMeasureState(TextPaint paint)
        {
            paint.SetTypeface(_typeface);
        }
    }
}
