using System;
using System.Net;
using System.Text.RegularExpressions;

namespace ruff.shared.Classes
{
    public class Helper_String
    {
        /// <summary>The text without the spaces and line breaks at its end.</summary>
        public static string RemoveTrailingSpaces(string text)
        {
            return text.TrimEnd();
        }

        /// <summary>The text on one line: line breaks become spaces, trailing spaces go.</summary>
        public static string RemoveLineBreaksTrailingSpaces(string text)
        {
            return RemoveTrailingSpaces(text.Replace("\r", "").Replace('\n', ' '));
        }

        public static int GetNumChars(string text)
        {
            return text.Length;
        }

        /// <summary>Reading time in whole minutes at 225 words a minute, rounded: 0 under 113 words.</summary>
        public static int GetReadingTime(int words)
        {
            return (int)Math.Round(words / 225.0);
        }

        /// <summary>
        /// Tidies Html.ToHtml output of plain text before it is parsed again: the newlines between
        /// tags go and each paragraph end becomes two line breaks, none at the very end, so the
        /// parsed text is the plain text again without a blank line added after it.
        /// </summary>
        public static string CleanUpHtml(string html)
        {
            html = Regex.Replace(html.Replace("\n", ""), "<p[^>]*>", "").Replace("</p>", "<br><br>");
            return Regex.Replace(html, "(<br>)+$", "");
        }

        /// <summary>
        /// Plain text from text that still holds &lt;p dir=...&gt; markup: line and paragraph
        /// breaks become line breaks, other tags go, entities are decoded.
        /// </summary>
        public static string RemoveHtml(string text)
        {
            text = Regex.Replace(text.Replace("\n", ""), "<br[^>]*>", "\n").Replace("</p>", "\n\n");
            return WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")).TrimEnd('\n');
        }
    }
}
