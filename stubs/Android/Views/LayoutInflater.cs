// Stand-in for Mono.Android's Android.Views.LayoutInflater: builds the view tree from the app's layout XML
// (embedded in the app assembly): Android and AndroidX widgets, the app's own and the plugins' views by
// class name, ids, text, hint, visibility, alpha, enabled, checked, padding, sizes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Stubs;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        public LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Builds the layout; with attachToRoot it is added to root and root is returned.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(ResourceMap.Xml(resource).Root, root);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        View Create(XElement e, ViewGroup parent)
        {
            // An unknown tag throws InvalidOperationException here, where Android throws
            // InflateException; merge and include tags get no special handling and are looked up
            // as class names like any other tag.
            var type = ViewType(e.Name.LocalName) ?? throw new InvalidOperationException("Binary XML: Error inflating class " + e.Name.LocalName);
            var attrs = new XmlAttributeSet(e);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var view = ctor != null ? (View)ctor.Invoke(new object[] { Context, attrs }) : (View)Activator.CreateInstance(type, Context);
            Apply(view, e, parent);
            if (view is ViewGroup g) foreach (var c in e.Elements()) g.AddView(Create(c, g));
            return view;
        }

        static string A(XElement e, string name) => (string)e.Attribute(AndroidNs + name);

        /// <summary>Sets what the XML says on a view made from it.</summary>
        static void Apply(View v, XElement e, ViewGroup parent)
        {
            string s;
            if ((s = A(e, "id")) != null) v.Id = ResourceMap.Ref(s);
            if ((s = A(e, "visibility")) != null) v.Visibility = s == "gone" ? ViewStates.Gone : s == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if ((s = A(e, "alpha")) != null) v.Alpha = float.Parse(s, CultureInfo.InvariantCulture);
            if ((s = A(e, "enabled")) != null) v.Enabled = s != "false";
            int all = Dimension(A(e, "padding"), 0);
            int ph = Dimension(A(e, "paddingHorizontal"), all), pv = Dimension(A(e, "paddingVertical"), all);
            v.SetPadding(Dimension(A(e, "paddingLeft") ?? A(e, "paddingStart"), ph), Dimension(A(e, "paddingTop"), pv),
                         Dimension(A(e, "paddingRight") ?? A(e, "paddingEnd"), ph), Dimension(A(e, "paddingBottom"), pv));
            int w = Dimension(A(e, "layout_width"), ViewGroup.LayoutParams.WrapContent), h = Dimension(A(e, "layout_height"), ViewGroup.LayoutParams.WrapContent);
            var lp = parent != null ? parent.GenerateLayoutParams(w, h) : new ViewGroup.MarginLayoutParams(w, h);
            if (lp is ViewGroup.MarginLayoutParams m)
            {
                int mall = Dimension(A(e, "layout_margin"), 0);
                int mh = Dimension(A(e, "layout_marginHorizontal"), mall), mv = Dimension(A(e, "layout_marginVertical"), mall);
                m.SetMargins(Dimension(A(e, "layout_marginLeft") ?? A(e, "layout_marginStart"), mh), Dimension(A(e, "layout_marginTop"), mv),
                             Dimension(A(e, "layout_marginRight") ?? A(e, "layout_marginEnd"), mh), Dimension(A(e, "layout_marginBottom"), mv));
            }
            if (lp is Android.Widget.LinearLayout.LayoutParams ll && (s = A(e, "layout_weight")) != null) ll.Weight = float.Parse(s, CultureInfo.InvariantCulture);
            v.LayoutParameters = lp;
            if (v is Android.Widget.LinearLayout lin && A(e, "orientation") == "vertical") lin.Orientation = Android.Widget.Orientation.Vertical;
            if (v is Android.Widget.TextView t)
            {
                if ((s = A(e, "text")) != null) t.Text = ResourceText.Resolve(s);
                if ((s = A(e, "hint")) != null) t.Hint = ResourceText.Resolve(s);
            }
            if (v is Android.Widget.CompoundButton cb && (s = A(e, "checked")) != null) cb.Checked = s == "true";
        }

        /// <summary>A dimension in px: "16dp", "14sp", "3px", "@dimen/x", match_parent (-1), wrap_content (-2).</summary>
        public static int Dimension(string value, int fallback)
        {
            if (string.IsNullOrEmpty(value)) return fallback;
            if (value is "match_parent" or "fill_parent") return -1;
            if (value == "wrap_content") return -2;
            if (value.StartsWith("@dimen/")) return ResourceMap.Values("dimen").TryGetValue(value.Substring(7), out var d) ? Dimension(d, fallback) : fallback;
            int n = 0;
            while (n < value.Length && (char.IsDigit(value[n]) || value[n] is '.' or '-')) n++;
            if (!float.TryParse(value.Substring(0, n), NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) return fallback;
            string unit = value.Substring(n);
            // Here sp is scaled by the device density alone, without the font scale Android
            // applies, and pt, in and mm values are taken as plain pixels, where Android converts
            // them.
            return (int)Math.Round(unit is "dp" or "dip" or "sp" ? f * Device.Density : f);
        }

        static Dictionary<string, Type> _types;
        static readonly string[] Prefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        /// <summary>The class of a layout tag: a short Android widget name, or a Java class name matched
        /// case-insensitively against the C# types (dropping leading package parts the binding leaves out).</summary>
        static Type ViewType(string tag)
        {
            if (_types == null)
            {
                var d = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                foreach (var asm in new[] { typeof(View).Assembly, ResourceMap.App }.Where(a => a != null).Distinct())
                    foreach (var t in asm.GetTypes())
                        if (typeof(View).IsAssignableFrom(t) && !t.IsAbstract && t.FullName != null) d[t.FullName.Replace('+', '.')] = t;
                _types = d;
            }
            if (!tag.Contains('.'))
            {
                foreach (var p in Prefixes) if (_types.TryGetValue(p + tag, out var t)) return t;
                return null;
            }
            var parts = tag.Replace('$', '.').Split('.');
            for (int i = 0; i < parts.Length - 1; i++)
                if (_types.TryGetValue(string.Join(".", parts.Skip(i)), out var t)) return t;
            return null;
        }
    }
}

namespace Stubs
{
    /// <summary>The attributes of a layout XML element.</summary>
    public sealed class XmlAttributeSet : IAttributeSet
    {
        readonly XAttribute[] _attrs;
        public XmlAttributeSet(XElement e) { _attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray(); }
        public int AttributeCount => _attrs.Length;
        public string GetAttributeName(int index) => _attrs[index].Name.LocalName;
        public string GetAttributeValue(int index) => _attrs[index].Value;
        public string GetAttributeValue(string namespaceUri, string name) =>
            _attrs.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;
    }

    /// <summary>Text from XML: "@string/x" gives the string resource (unescaped as aapt does), other text stays.</summary>
    public static class ResourceText
    {
        public static string Resolve(string value)
        {
            if (value == null || !value.StartsWith("@string/")) return value;
            return ResourceMap.Values("string").TryGetValue(value.Substring(8), out var s) ? Unescape(s) : value;
        }

        public static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            var b = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char c = s[++i];
                b.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
            }
            return b.ToString();
        }
    }
}
