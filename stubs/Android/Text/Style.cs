// Stand-in for Mono.Android's Android.Text.Style: the character spans the app sets and Html reads and writes.
using Android.Graphics;

namespace Android.Text
{
    public class TextPaint : Paint { }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }

    public abstract class MetricAffectingSpan : CharacterStyle
    {
        public abstract void UpdateMeasureState(TextPaint textPaint);
    }

    public class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
        public override void UpdateDrawState(TextPaint tp) => UpdateMeasureState(tp);
        public override void UpdateMeasureState(TextPaint tp) => tp.SetTypeface(Typeface.Create(tp.Typeface, (tp.Typeface?.Style ?? 0) | Style));
    }

    public class UnderlineSpan : CharacterStyle
    {
        public override void UpdateDrawState(TextPaint tp) => tp.Flags |= PaintFlags.UnderlineText;
    }

    public class StrikethroughSpan : CharacterStyle
    {
        public override void UpdateDrawState(TextPaint tp) => tp.Flags |= PaintFlags.StrikeThruText;
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color.ToArgb(); }
        public ForegroundColorSpan(int color) { ForegroundColor = color; }
        public int ForegroundColor { get; }
        public override void UpdateDrawState(TextPaint tp) => tp.Color = new Color(ForegroundColor);
    }

    public class BackgroundColorSpan : CharacterStyle
    {
        public BackgroundColorSpan(Color color) { BackgroundColor = color.ToArgb(); }
        public BackgroundColorSpan(int color) { BackgroundColor = color; }
        public int BackgroundColor { get; }
        /// <summary>
        /// This stub leaves the paint unchanged, whereas Android's BackgroundColorSpan sets the
        /// paint's background colour to its colour.
        /// </summary>
        public override void UpdateDrawState(TextPaint tp) { }
    }
}
