// Stand-in for Mono.Android's Android.Graphics: Color, Typeface (named, with style), Rect, Canvas, Paint, Drawable.
using System;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        readonly int _argb;
        public Color(int argb) { _argb = argb; }
        public Color(int r, int g, int b) : this(255 << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255)) { }
        public Color(int r, int g, int b, int a) : this((a & 255) << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255)) { }
        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;
        public int ToArgb() => _argb;
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(-1);
        public static Color DarkRed => new Color(unchecked((int)0xFF8B0000));
        public bool Equals(Color o) => o._argb == _argb;
        public override bool Equals(object o) => o is Color c && Equals(c);
        public override int GetHashCode() => _argb;
        public static bool operator ==(Color a, Color b) => a._argb == b._argb;
        public static bool operator !=(Color a, Color b) => a._argb != b._argb;
        public override string ToString() => "#" + _argb.ToString("X8");
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    /// <summary>A font: its family name (a system family or the font resource's name) and style.</summary>
    public class Typeface : Java.Lang.Object
    {
        readonly string _family;
        Typeface(string family, TypefaceStyle style) { _family = family ?? "sans-serif"; Style = style; }
        public TypefaceStyle Style { get; }
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?._family, style);
        public static readonly Typeface Default = new Typeface("sans-serif", TypefaceStyle.Normal);
        /// <summary>The family name, with the style when not normal (e.g. "latolight", "sans-serif bold").</summary>
        public override string ToString() => Style == 0 ? _family : _family + " " + Style.ToString().ToLowerInvariant();
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    /// <summary>
    /// An empty class in this stub; Android's Canvas has drawing methods.
    /// </summary>
    public class Canvas : Java.Lang.Object { }

    [Flags]
    public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32 }

    public class Paint : Java.Lang.Object
    {
        public Typeface Typeface { get; set; }
        public Typeface SetTypeface(Typeface typeface) { Typeface = typeface; return typeface; }
        public Color Color { get; set; }
        public PaintFlags Flags { get; set; }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object { }
}
