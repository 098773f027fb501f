// Stand-in for Mono.Android's Android.Text.Html: ToHtml and the legacy FromHtml, written the way Android's
// Html class converts (<p dir="ltr"> paragraphs, <br>, b/i/u/strike and colour spans, character entities).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Text.Style;
using Java.Lang;

namespace Android.Text
{
    public static class Html
    {
        static readonly Class CharStyle = Class.FromType(typeof(CharacterStyle));

        /// <summary>Android's toHtml with consecutive lines in one paragraph: a single newline is a &lt;br&gt;, two or more close the paragraph.</summary>
        public static string ToHtml(ISpanned text)
        {
            var o = new StringBuilder();
            int len = text.Length();
            if (len == 0) return "";
            // Direction comes from a few fixed Hebrew and Arabic code ranges, and the first letter
            // outside them ends the search as left-to-right. This is a rougher test than the
            // first-strong-character heuristic Android's toHtml uses.
            string dir = IsRtl(text.ToString()) ? " dir=\"rtl\"" : " dir=\"ltr\"";
            o.Append("<p").Append(dir).Append('>');
            string s = text.ToString();
            for (int i = 0, next; i < len; i = next)
            {
                next = s.IndexOf('\n', i);
                if (next < 0) next = len;
                int nl = 0;
                while (next < len && s[next] == '\n') { nl++; next++; }
                WithinParagraph(o, text, i, next - nl);
                if (nl == 1) o.Append("<br>\n");
                else
                {
                    for (int j = 2; j < nl; j++) o.Append("<br>");
                    if (next != len) o.Append("</p>\n").Append("<p").Append(dir).Append('>');
                }
            }
            return o.Append("</p>\n").ToString();
        }

        static bool IsRtl(string s)
        {
            foreach (char c in s)
            {
                if (c >= 0x0590 && c <= 0x08FF || c >= 0xFB1D && c <= 0xFDFF || c >= 0xFE70 && c <= 0xFEFF) return true;
                if (char.IsLetter(c)) return false;
            }
            return false;
        }

        static void WithinParagraph(StringBuilder o, ISpanned text, int start, int end)
        {
            for (int i = start, next; i < end; i = next)
            {
                next = text.NextSpanTransition(i, end, CharStyle);
                var style = text.GetSpans(i, next, CharStyle);
                // Only the style, underline, strikethrough and colour spans below become tags in
                // this stub. Android's toHtml also writes URL, typeface, size, superscript,
                // subscript and image spans, and writes quote spans as blockquote elements.
                foreach (var sp in style)
                {
                    if (sp is StyleSpan ss)
                    {
                        if ((ss.Style & TypefaceStyle.Bold) != 0) o.Append("<b>");
                        if ((ss.Style & TypefaceStyle.Italic) != 0) o.Append("<i>");
                    }
                    if (sp is UnderlineSpan) o.Append("<u>");
                    if (sp is StrikethroughSpan) o.Append("<span style=\"text-decoration:line-through;\">");
                    if (sp is ForegroundColorSpan fc) o.Append($"<span style=\"color:#{fc.ForegroundColor & 0xFFFFFF:X6};\">");
                    if (sp is BackgroundColorSpan bc) o.Append($"<span style=\"background-color:#{bc.BackgroundColor & 0xFFFFFF:X6};\">");
                }
                WithinStyle(o, text.ToString(), i, next);
                for (int j = style.Length - 1; j >= 0; j--)
                {
                    var sp = style[j];
                    if (sp is BackgroundColorSpan || sp is ForegroundColorSpan || sp is StrikethroughSpan) o.Append("</span>");
                    if (sp is UnderlineSpan) o.Append("</u>");
                    if (sp is StyleSpan ss)
                    {
                        if ((ss.Style & TypefaceStyle.Bold) != 0) o.Append("</b>");
                        if ((ss.Style & TypefaceStyle.Italic) != 0) o.Append("</i>");
                    }
                }
            }
        }

        static void WithinStyle(StringBuilder o, string t, int start, int end)
        {
            for (int i = start; i < end; i++)
            {
                char c = t[i];
                if (c == '<') o.Append("&lt;");
                else if (c == '>') o.Append("&gt;");
                else if (c == '&') o.Append("&amp;");
                else if (c >= 0xD800 && c <= 0xDFFF)
                {
                    if (c < 0xDC00 && i + 1 < end && t[i + 1] >= 0xDC00 && t[i + 1] <= 0xDFFF)
                    {
                        o.Append("&#").Append(char.ConvertToUtf32(c, t[i + 1])).Append(';');
                        i++;
                    }
                }
                else if (c > 0x7E || c < ' ') o.Append("&#").Append((int)c).Append(';');
                else if (c == ' ')
                {
                    while (i + 1 < end && t[i + 1] == ' ') { o.Append("&nbsp;"); i++; }
                    o.Append(' ');
                }
                else o.Append(c);
            }
        }

        // Marks for tags still open while parsing, as Android's HtmlToSpannedConverter keeps them.
        sealed class Mark : Java.Lang.Object
        {
            public string Kind; public int Value;
            public Mark(string kind, int value = 0) { Kind = kind; Value = value; }
        }

        static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)([A-Za-z][A-Za-z0-9]*)([^>]*)>|<!?[^>]*>|[^<]+|<", RegexOptions.Singleline);
        static readonly string[] Blocks = { "p", "div", "ul", "li", "blockquote" };

        /// <summary>Android's legacy fromHtml: block elements end in two newlines, whitespace collapses, tags become spans.</summary>
        public static ISpanned FromHtml(string source)
        {
            var sb = new SpannableStringBuilder();
            var open = new List<string>();
            foreach (Match m in Token.Matches(source ?? ""))
            {
                if (m.Value.StartsWith("<!") || m.Value == "<") { if (m.Value == "<") Characters(sb, "<"); continue; }
                if (!m.Groups[2].Success) { Characters(sb, WebUtility.HtmlDecode(m.Value)); continue; }
                string tag = m.Groups[2].Value.ToLowerInvariant(), attrs = m.Groups[3].Value;
                if (m.Groups[1].Value == "/")
                {
                    int at = open.LastIndexOf(tag);
                    if (at < 0) { if (tag == "br") HandleEnd(sb, "br"); continue; }
                    for (int k = open.Count - 1; k >= at; k--) { HandleEnd(sb, open[k]); open.RemoveAt(k); }
                    continue;
                }
                if (tag == "p" && open.Contains("p"))
                    for (int k = open.Count - 1, at = open.LastIndexOf("p"); k >= at; k--) { HandleEnd(sb, open[k]); open.RemoveAt(k); }
                HandleStart(sb, tag, attrs);
                if (tag == "br" || tag == "img" || tag == "hr" || attrs.TrimEnd().EndsWith("/")) HandleEnd(sb, tag);
                else open.Add(tag);
            }
            for (int k = open.Count - 1; k >= 0; k--) HandleEnd(sb, open[k]);
            return sb;
        }

        static void Characters(SpannableStringBuilder b, string s)
        {
            var o = new StringBuilder();
            foreach (char c in s)
            {
                if (c == ' ' || c == '\n')
                {
                    char pred = o.Length > 0 ? o[o.Length - 1] : b.Length() > 0 ? b.CharAt(b.Length() - 1) : '\n';
                    if (pred != ' ' && pred != '\n') o.Append(' ');
                }
                else o.Append(c);
            }
            b.Append(o.ToString());
        }

        static void HandleStart(SpannableStringBuilder b, string tag, string attrs)
        {
            if (Blocks.Contains(tag)) { AppendNewlines(b, 2); Start(b, new Mark("newline", 2)); }
            if (tag == "p" || tag == "span" || tag == "li") StartCss(b, attrs);
            // Only these tags and the block tags give spans here. Android's legacy converter also
            // maps a, font, h1 to h6, tt, big, small, sup, sub and blockquote to spans, and turns
            // img into an image span over an object replacement character.
            switch (tag)
            {
                case "b": case "strong": Start(b, new Mark("bold")); break;
                case "i": case "em": case "cite": case "dfn": Start(b, new Mark("italic")); break;
                case "u": Start(b, new Mark("underline")); break;
                case "s": case "strike": case "del": Start(b, new Mark("strike")); break;
            }
        }

        static void HandleEnd(SpannableStringBuilder b, string tag)
        {
            if (tag == "br") { b.Append("\n"); return; }
            if (tag == "p" || tag == "span" || tag == "li")
            {
                End(b, "strike", () => new StrikethroughSpan());
                End(b, "background", m => new BackgroundColorSpan(m.Value));
                End(b, "foreground", m => new ForegroundColorSpan(m.Value));
            }
            if (Blocks.Contains(tag))
            {
                var n = Last(b, "newline");
                if (n != null) { AppendNewlines(b, n.Value); b.RemoveSpan(n); }
            }
            switch (tag)
            {
                case "b": case "strong": End(b, "bold", () => new StyleSpan(TypefaceStyle.Bold)); break;
                case "i": case "em": case "cite": case "dfn": End(b, "italic", () => new StyleSpan(TypefaceStyle.Italic)); break;
                case "u": End(b, "underline", () => new UnderlineSpan()); break;
                case "s": case "strike": case "del": End(b, "strike", () => new StrikethroughSpan()); break;
            }
        }

        static void StartCss(SpannableStringBuilder b, string attrs)
        {
            var st = Regex.Match(attrs, "style\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
            if (!st.Success) return;
            string style = st.Groups[2].Success ? st.Groups[2].Value : st.Groups[3].Value;
            var m = Regex.Match(style, @"(?:\s+|\A)color\s*:\s*(\S*)\b");
            if (m.Success && HtmlColor(m.Groups[1].Value) is int fg) Start(b, new Mark("foreground", fg | unchecked((int)0xFF000000)));
            m = Regex.Match(style, @"(?:\s+|\A)background(?:-color)?\s*:\s*(\S*)\b");
            if (m.Success && HtmlColor(m.Groups[1].Value) is int bg) Start(b, new Mark("background", bg | unchecked((int)0xFF000000)));
            m = Regex.Match(style, @"(?:\s+|\A)text-decoration\s*:\s*(\S*)\b");
            if (m.Success && m.Groups[1].Value.Equals("line-through", StringComparison.OrdinalIgnoreCase)) Start(b, new Mark("strike"));
        }

        /// <summary>
        /// Only a "#" followed by hex digits is read here, so a named colour such as red gives no
        /// span. Android's converter also accepts HTML colour names.
        /// </summary>
        static int? HtmlColor(string s) => s.StartsWith("#") && int.TryParse(s.Substring(1), NumberStyles.HexNumber, null, out int v) ? v : null;

        static void AppendNewlines(SpannableStringBuilder b, int min)
        {
            int len = b.Length();
            if (len == 0) return;
            int existing = 0;
            for (int i = len - 1; i >= 0 && b.CharAt(i) == '\n'; i--) existing++;
            for (int j = existing; j < min; j++) b.Append("\n");
        }

        static void Start(SpannableStringBuilder b, Mark mark) => b.SetSpan(mark, b.Length(), b.Length(), SpanTypes.InclusiveExclusive);

        static Mark Last(SpannableStringBuilder b, string kind) =>
            b.GetSpans(0, b.Length(), Class.FromType(typeof(Mark))).Cast<Mark>().LastOrDefault(m => m.Kind == kind);

        static void End(SpannableStringBuilder b, string kind, Func<Java.Lang.Object> span) => End(b, kind, _ => span());

        static void End(SpannableStringBuilder b, string kind, Func<Mark, Java.Lang.Object> span)
        {
            var mark = Last(b, kind);
            if (mark == null) return;
            int where = b.GetSpanStart(mark);
            b.RemoveSpan(mark);
            if (where != b.Length()) b.SetSpan(span(mark), where, b.Length(), SpanTypes.ExclusiveExclusive);
        }
    }
}
