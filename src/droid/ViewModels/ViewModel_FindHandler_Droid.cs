/*
 * Highlights matches in the textarea and moves the caret from match to match. find() first removes
 * the old highlights, then calls the base find with the textarea text, the query and the caret,
 * which fills `_matches`, `_length` and `_current`. It then adds one background span per match and
 * records it in `_spans`, so removeHighlightedCharsInText can later remove exactly those spans.
 * scrollToNext and scrollToPrev step `_current` through the base class and then place the caret on
 * the match it points to.
 */
using System;
using System.Collections.Generic;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using ruff.droid.Classes;
using ruff.Droid.Classes;
using ruff.shared.ViewModels;

namespace ruff.droid.ViewModels
{
    /// <summary>Find in the textarea: matches highlighted, the caret moved from match to match.</summary>
    public class ViewModel_FindHandler_Droid : ViewModel_FindHandler
    {
        /// <summary>
        /// The spans this handler added; only these are removed later, so other spans in the text
        /// are left alone.
        /// </summary>
        private List<BackgroundColorSpan> _spans = new List<BackgroundColorSpan>();

        /// <summary>Highlights every match of query and puts the caret on the match at or after it</summary>
        public void find(string query)
        {
            try
            {
                // Old highlights are cleared before the new search, so matches from an earlier
                // query do not stay lit.
                removeHighlightedCharsInText();

                EditText textarea = Fragment_Textarea.Instance().Textarea();
                find(textarea.Text, query, textarea.SelectionStart);

                foreach (int match in _matches)
                {
                    BackgroundColorSpan span = new BackgroundColorSpan(Convertor_Colour_Droid.convert(Helper_Colour_Droid.GetBackground("accent")));
                    // A match at 4 with `_length` 3 highlights characters 4 to 6.
                    // ExclusiveExclusive keeps text typed at either edge of the match
                    // unhighlighted.
                    textarea.EditableText.SetSpan(span, match, match + _length, SpanTypes.ExclusiveExclusive);
                    _spans.Add(span);
                }
                moveCaret();
            }
            catch (Exception)
            {
            }
        }

        public void scrollToNext()
        {
            step(1);
            moveCaret();
        }

        public void scrollToPrev()
        {
            step(-1);
            moveCaret();
        }

        public void removeHighlightedCharsInText()
        {
            try
            {
                foreach (BackgroundColorSpan span in _spans)
                {
                    Fragment_Textarea.Instance().Textarea().EditableText.RemoveSpan(span);
                }
            }
            catch (Exception)
            {
            }
            // The list is cleared even if removing the spans failed, so stale spans are never
            // removed twice.
            _spans.Clear();
        }

        private void moveCaret()
        {
            try
            {
                // A negative `_current` means there is no match, and the caret stays where it is.
                if (_current >= 0)
                {
                    Fragment_Textarea.Instance().Textarea().SetSelection(_matches[_current]);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
