// Stand-in for Mono.Android's Android.Content.Res (Resources, Configuration, UiMode), Android.Util.DisplayMetrics
// and Android.Content.PM.Permission: the app's values (strings, colours) from its values XML and the device's screen.
using System;
using System.Globalization;
using Android.Util;
using Stubs;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>The app's resources (one table for every context).</summary>
        public static Resources App { get; } = new Resources();

        public string GetString(int id)
        {
            var (kind, name) = ResourceMap.Name(id);
            if (kind != "string" || !ResourceMap.Values("string").TryGetValue(name, out var s)) throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            return Unescape(s);
        }

        /// <summary>A string as aapt compiles it: whitespace runs outside quotes become one space (ends trimmed),
        /// quotes dropped, \n \t \uXXXX and other backslash escapes resolved.</summary>
        static string Unescape(string s)
        {
            var b = new System.Text.StringBuilder();
            bool quoted = false, space = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') { quoted = !quoted; continue; }
                if (!quoted && char.IsWhiteSpace(c)) { space = true; continue; }
                if (space) { if (b.Length > 0) b.Append(' '); space = false; }
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    if (c == 'u' && i + 4 < s.Length) { c = (char)Convert.ToInt32(s.Substring(i + 1, 4), 16); i += 4; }
                    else c = c == 'n' ? '\n' : c == 't' ? '\t' : c;
                }
                b.Append(c);
            }
            return b.ToString();
        }

        /// <summary>The ARGB value of a colour resource (#RGB, #ARGB, #RRGGBB, #AARRGGBB or @color/ reference).</summary>
        public static int ColorValue(int id)
        {
            var (kind, name) = ResourceMap.Name(id);
            var values = ResourceMap.Values("color");
            if (kind != "color" || !values.TryGetValue(name, out var v)) throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            for (int i = 0; i < 10 && v.Trim().StartsWith("@color/"); i++) v = values[v.Trim().Substring(7)];
            string h = v.Trim().TrimStart('#');
            if (h.Length <= 4) { var b = new System.Text.StringBuilder(); foreach (char c in h) b.Append(c).Append(c); h = b.ToString(); }
            if (h.Length == 6) h = "FF" + h;
            return unchecked((int)uint.Parse(h, NumberStyles.HexNumber));
        }

        /// <summary>A font (or a font-family XML kept in drawable): the typeface named after it (e.g. "roboto_bold").</summary>
        public Android.Graphics.Typeface GetFont(int id)
        {
            var (kind, name) = ResourceMap.Name(id);
            if (kind != "font" && kind != "drawable") throw new NotFoundException("Font resource ID #0x" + id.ToString("x"));
            return Android.Graphics.Typeface.Create(name, Android.Graphics.TypefaceStyle.Normal);
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public Configuration Configuration => new Configuration { UiMode = UiMode.TypeNormal | (Device.NightMode ? UiMode.NightYes : UiMode.NightNo) };

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public UiMode UiMode { get; set; }
    }

    [Flags]
    public enum UiMode { TypeUndefined = 0, TypeNormal = 1, TypeMask = 15, NightUndefined = 0, NightNo = 16, NightYes = 32, NightMask = 48 }
}

namespace Android.Util
{
    /// <summary>The device's 1080x2000 screen at 420 dpi.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.625f;
        public float ScaledDensity { get; set; } = 2.625f;
        public int DensityDpi { get; set; } = 420;
        public float Xdpi { get; set; } = 420f;
        public float Ydpi { get; set; } = 420f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2000;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
}
