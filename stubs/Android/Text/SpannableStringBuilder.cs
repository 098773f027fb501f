// Stand-in for Mono.Android's Android.Text span engine: ISpanned/ISpannable/IEditable, SpanTypes,
// SpannableString, SpannableStringBuilder (Android's span growth, removal and overlap rules), Selection,
// ITextWatcher and INoCopySpan.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum SpanTypes
    {
        MarkMark = 17, InclusiveExclusive = 17, MarkPoint = 18, InclusiveInclusive = 18,
        PointMark = 33, ExclusiveExclusive = 33, PointPoint = 34, ExclusiveInclusive = 34,
        Paragraph = 51, PointMarkMask = 51, Composing = 256, Intermediate = 512,
        PriorityShift = 16, Priority = 0xFF0000, UserShift = 24, User = unchecked((int)0xFF000000),
    }

    /// <summary>Marks a span that is not copied when its text is copied.</summary>
    public interface INoCopySpan { }

    public interface ITextWatcher : INoCopySpan
    {
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
        void AfterTextChanged(IEditable s);
    }

    public interface ISpanned : ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Class type);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
        SpanTypes GetSpanFlags(Java.Lang.Object tag);
        int NextSpanTransition(int start, int limit, Class type);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    public interface IEditable : ISpannable
    {
        IEditable Replace(int st, int en, ICharSequence text);
        IEditable Replace(int st, int en, ICharSequence source, int start, int end);
        IEditable Insert(int where, ICharSequence text);
        IEditable Delete(int st, int en);
        IEditable Append(ICharSequence text);
        IEditable Append(char text);
        void Clear();
    }

    public static class IEditableExtensions
    {
        public static IEditable Replace(this IEditable e, int st, int en, string text) => e.Replace(st, en, new Java.Lang.String(text));
        public static IEditable Insert(this IEditable e, int where, string text) => e.Insert(where, new Java.Lang.String(text));
        public static IEditable Append(this IEditable e, string text) => e.Append(new Java.Lang.String(text));
    }

    /// <summary>Text with spans whose characters cannot change.</summary>
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string _text;
        readonly Stubs.SpanSet _spans = new Stubs.SpanSet();
        public SpannableString(ICharSequence source)
        {
            // A null source gives empty text in this stub, both here and in the string
            // constructor, whereas Android's SpannableString throws a NullPointerException.
            _text = source?.ToString() ?? "";
            if (source is ISpanned sp) _spans.CopyFrom(sp, 0, _text.Length, false);
        }
        public SpannableString(string source) { _text = source ?? ""; }
        public char CharAt(int index) => _text[index];
        public int Length() => _text.Length;
        public ICharSequence SubSequenceFormatted(int start, int end)
        {
            var r = new SpannableString(_text.Substring(start, end - start));
            r._spans.CopyFrom(this, start, end, false);
            return r;
        }
        public override string ToString() => _text;
        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // This stub makes no paragraph-boundary check for paragraph spans and sends no
            // SpanWatcher callbacks. Android throws a RuntimeException when a paragraph span does
            // not sit at a line boundary, and it notifies span watchers.
            Stubs.SpanSet.CheckRange("setSpan", start, end, _text.Length);
            _spans.Set(what, start, end, flags, false);
        }
        public void RemoveSpan(Java.Lang.Object what) => _spans.Remove(what);
        public Java.Lang.Object[] GetSpans(int start, int end, Class type) => _spans.Get(start, end, type);
        public int GetSpanStart(Java.Lang.Object tag) => _spans.Start(tag);
        public int GetSpanEnd(Java.Lang.Object tag) => _spans.End(tag);
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => _spans.Flags(tag);
        public int NextSpanTransition(int start, int limit, Class type) => _spans.NextTransition(start, limit, type);
    }

    /// <summary>The Editable: text and spans both change, spans moving with edits as Android's do.</summary>
    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        readonly System.Text.StringBuilder _text = new System.Text.StringBuilder();
        readonly Stubs.SpanSet _spans = new Stubs.SpanSet();

        public SpannableStringBuilder() { }
        public SpannableStringBuilder(string text) { _text.Append(text); }
        public SpannableStringBuilder(ICharSequence text) : this(text, 0, text?.Length() ?? 0) { }
        public SpannableStringBuilder(ICharSequence text, int start, int end)
        {
            // A null text gives an empty builder in this stub. Android's constructors read the
            // text's length and so throw a NullPointerException.
            if (text == null) return;
            _text.Append(text.ToString(), start, end - start);
            if (text is ISpanned sp) _spans.CopyFrom(sp, start, end, true);
        }

        public char CharAt(int index)
        {
            if (index < 0 || index >= _text.Length) throw new IndexOutOfBoundsException("charAt: " + index + " is out of bounds (length " + _text.Length + ")");
            return _text[index];
        }
        public int Length() => _text.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannableStringBuilder(this, start, end);
        public override string ToString() => _text.ToString();
        public IEnumerator<char> GetEnumerator() => ToString().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // As in SpannableString here, a paragraph span may start or end anywhere and no
            // SpanWatcher is told of the change. Android's SpannableStringBuilder rejects a
            // paragraph span off a line boundary with a RuntimeException and notifies span
            // watchers.
            Stubs.SpanSet.CheckRange("setSpan", start, end, _text.Length);
            _spans.Set(what, start, end, flags, true);
        }
        public void RemoveSpan(Java.Lang.Object what) => _spans.Remove(what);
        public Java.Lang.Object[] GetSpans(int start, int end, Class type) => _spans.Get(start, end, type);
        public int GetSpanStart(Java.Lang.Object tag) => _spans.Start(tag);
        public int GetSpanEnd(Java.Lang.Object tag) => _spans.End(tag);
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => _spans.Flags(tag);
        public int NextSpanTransition(int start, int limit, Class type) => _spans.NextTransition(start, limit, type);

        public SpannableStringBuilder Replace(int st, int en, ICharSequence text) => Replace(st, en, text, 0, text.Length());
        public SpannableStringBuilder Replace(int st, int en, string text) => Replace(st, en, new Java.Lang.String(text));
        public SpannableStringBuilder Insert(int where, ICharSequence text) => Replace(where, where, text);
        public SpannableStringBuilder Insert(int where, string text) => Replace(where, where, text);
        public SpannableStringBuilder Delete(int st, int en) => Replace(st, en, "");
        public SpannableStringBuilder Append(ICharSequence text) => Replace(_text.Length, _text.Length, text);
        public SpannableStringBuilder Append(string text) => Replace(_text.Length, _text.Length, text);
        public SpannableStringBuilder Append(char text) => Append(text.ToString());
        public void Clear() { Replace(0, _text.Length, ""); _spans.ResetOrder(); }

        /// <summary>Android's replace: watchers before, the change (spans moved, selection kept in place), watchers on and after.</summary>
        public SpannableStringBuilder Replace(int start, int end, ICharSequence tb, int tbstart, int tbend)
        {
            // The replacement goes in as given: this stub applies no InputFilter and sends no
            // SpanWatcher callbacks. Android's replace does both around the same TextWatcher
            // calls.
            Stubs.SpanSet.CheckRange("replace", start, end, _text.Length);
            int origLen = end - start, newLen = tbend - tbstart;
            if (origLen == 0 && newLen == 0 && !(tb is ISpanned s0 && s0.GetSpans(tbstart, tbstart, Stubs.SpanSet.AnyClass).Any(o => s0.GetSpanFlags(o) != SpanTypes.ExclusiveExclusive)))
                return this;
            var watchers = GetSpans(start, start + origLen, Class.FromType(typeof(ITextWatcher))).Cast<ITextWatcher>().ToArray();
            foreach (var w in watchers) w.BeforeTextChanged(this, start, origLen, newLen);

            bool adjust = origLen != 0 && newLen != 0;
            int selStart = adjust ? Selection.GetSelectionStart(this) : 0, selEnd = adjust ? Selection.GetSelectionEnd(this) : 0;

            string repl = tb.ToString().Substring(tbstart, newLen);
            _spans.Change(start, end, newLen, _text.Length);
            _text.Remove(start, origLen).Insert(start, repl);
            if (tb is ISpanned sp)
                foreach (var o in sp.GetSpans(tbstart, tbend, Stubs.SpanSet.AnyClass))
                {
                    int st = Math.Max(sp.GetSpanStart(o), tbstart), en = Math.Min(sp.GetSpanEnd(o), tbend);
                    if (_spans.Start(o) < 0) _spans.Set(o, st - tbstart + start, en - tbstart + start, sp.GetSpanFlags(o), true);
                }

            if (adjust)
            {
                if (selStart > start && selStart < end)
                {
                    int p = start + (int)((long)(selStart - start) * newLen / origLen);
                    _spans.Set(Selection.SelectionStart, p, p, SpanTypes.PointPoint, true);
                }
                if (selEnd > start && selEnd < end)
                {
                    int p = start + (int)((long)(selEnd - start) * newLen / origLen);
                    _spans.Set(Selection.SelectionEnd, p, p, SpanTypes.PointPoint, true);
                }
            }
            foreach (var w in watchers) w.OnTextChanged(this, start, origLen, newLen);
            foreach (var w in watchers) w.AfterTextChanged(this);
            return this;
        }

        IEditable IEditable.Replace(int st, int en, ICharSequence text) => Replace(st, en, text);
        IEditable IEditable.Replace(int st, int en, ICharSequence source, int start, int end) => Replace(st, en, source, start, end);
        IEditable IEditable.Insert(int where, ICharSequence text) => Insert(where, text);
        IEditable IEditable.Delete(int st, int en) => Delete(st, en);
        IEditable IEditable.Append(ICharSequence text) => Append(text);
        IEditable IEditable.Append(char text) => Append(text);
    }

    /// <summary>The selection of a text: two point spans, SelectionStart and SelectionEnd, kept in the text.</summary>
    public static class Selection
    {
        sealed class Marker : Java.Lang.Object, INoCopySpan { }
        public static readonly Java.Lang.Object SelectionStart = new Marker();
        public static readonly Java.Lang.Object SelectionEnd = new Marker();

        public static int GetSelectionStart(ICharSequence text) => text is ISpanned s ? s.GetSpanStart(SelectionStart) : -1;
        public static int GetSelectionEnd(ICharSequence text) => text is ISpanned s ? s.GetSpanStart(SelectionEnd) : -1;
        public static void SetSelection(ISpannable text, int index) => SetSelection(text, index, index);
        public static void SetSelection(ISpannable text, int start, int stop)
        {
            if (GetSelectionStart(text) == start && GetSelectionEnd(text) == stop) return;
            text.SetSpan(SelectionStart, start, start, SpanTypes.PointPoint | SpanTypes.Intermediate);
            text.SetSpan(SelectionEnd, stop, stop, SpanTypes.PointPoint);
        }
        public static void SelectAll(ISpannable text) => SetSelection(text, 0, text.Length());
        public static void RemoveSelection(ISpannable text) { text.RemoveSpan(SelectionStart); text.RemoveSpan(SelectionEnd); }
    }
}

namespace Stubs
{
    using Android.Text;

    /// <summary>The spans of one text, in logical positions, with SpannableStringBuilder's rules.</summary>
    internal sealed class SpanSet
    {
        const int Point = 2, Mark = 1, Paragraph = 3;
        internal static readonly Class AnyClass = Class.FromType(typeof(Java.Lang.Object));
        sealed class Rec { public Java.Lang.Object What; public int Start, End; public SpanTypes Flags; public int Order; }
        readonly List<Rec> _list = new List<Rec>();
        int _insertCount;

        internal static void CheckRange(string op, int start, int end, int len)
        {
            if (end < start) throw new IndexOutOfBoundsException(op + " (" + start + " ... " + end + ") has end before start");
            if (start > len || end > len) throw new IndexOutOfBoundsException(op + " (" + start + " ... " + end + ") ends beyond length " + len);
            if (start < 0 || end < 0) throw new IndexOutOfBoundsException(op + " (" + start + " ... " + end + ") starts before 0");
        }

        Rec Find(Java.Lang.Object what) => what == null ? null : _list.Find(r => ReferenceEquals(r.What, what));
        public int Start(Java.Lang.Object what) => Find(what)?.Start ?? -1;
        public int End(Java.Lang.Object what) => Find(what)?.End ?? -1;
        public SpanTypes Flags(Java.Lang.Object what) => Find(what)?.Flags ?? 0;
        public void Remove(Java.Lang.Object what) { var r = Find(what); if (r != null) _list.Remove(r); }
        public void ResetOrder() => _insertCount = 0;

        /// <summary>Adds or moves a span; a zero-length exclusive-exclusive span is silently ignored, as the builder does.</summary>
        public void Set(Java.Lang.Object what, int start, int end, SpanTypes flags, bool dropEmptyExclusive)
        {
            if (what == null) throw new NullPointerException();
            if (dropEmptyExclusive && start == end && ((int)flags & 0xF0) >> 4 == Point && ((int)flags & 0x0F) == Mark) return;
            var r = Find(what);
            if (r == null) _list.Add(r = new Rec { What = what, Order = _insertCount++ });
            r.Start = start; r.End = end; r.Flags = flags;
        }

        public void CopyFrom(ISpanned src, int start, int end, bool skipNoCopy)
        {
            foreach (var o in src.GetSpans(start, end, AnyClass))
            {
                if (skipNoCopy && o is INoCopySpan) continue;
                int st = Math.Clamp(src.GetSpanStart(o) - start, 0, end - start), en = Math.Clamp(src.GetSpanEnd(o) - start, 0, end - start);
                Set(o, st, en, src.GetSpanFlags(o), skipNoCopy);
            }
        }

        /// <summary>Android's overlap rule: touching only at an end does not count when both span and query are non-empty.</summary>
        public Java.Lang.Object[] Get(int qs, int qe, Class kind)
        {
            if (kind == null) return new Java.Lang.Object[0];
            return _list.Where(r => r.Start <= qe && r.End >= qs && (r.Start == r.End || qs == qe || (r.Start != qe && r.End != qs)) && kind.IsInstance(r.What))
                .OrderByDescending(r => (int)r.Flags & (int)SpanTypes.Priority).ThenBy(r => r.Order).Select(r => r.What).ToArray();
        }

        public int NextTransition(int start, int limit, Class kind)
        {
            foreach (var r in _list)
            {
                if (kind != null && !kind.IsInstance(r.What)) continue;
                if (r.Start > start && r.Start < limit) limit = r.Start;
                if (r.End > start && r.End < limit) limit = r.End;
            }
            return limit;
        }

        /// <summary>Moves the spans for text [start, end) of a text of length len replaced by newLen characters.</summary>
        public void Change(int start, int end, int newLen, int len)
        {
            int d = newLen - (end - start);
            bool removed = newLen == 0;
            // Stored before the gap at end: positions inside the range, and a mark (not a point) sitting at end.
            bool Inside(int p, int flag) => p >= start && (p < end || (p == end && !(flag == Point || (flag == Paragraph && p == len))));
            if (end > start)
                _list.RemoveAll(r =>
                {
                    int f = (int)r.Flags;
                    return (f & 0x21) == 0x21 && Inside(r.Start, (f & 0xF0) >> 4) && Inside(r.End, f & 0x0F)
                        && (removed || r.Start > start || r.End < end);
                });
            int Move(int p, int flag)
            {
                if (end == start) return p < start || (p == start && !(flag == Point || (flag == Paragraph && p == len))) ? p : p + d;
                if (!Inside(p, flag)) return p < start ? p : p + d;
                if (flag == Point) return removed || p > start ? start + newLen : p;
                return removed || p < end ? start : start + newLen;
            }
            foreach (var r in _list)
            {
                int f = (int)r.Flags;
                r.Start = Move(r.Start, (f & 0xF0) >> 4);
                r.End = Move(r.End, f & 0x0F);
            }
        }
    }
}
