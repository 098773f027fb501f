// Stand-in for Mono.Android's Android.Widget.TextView and EditText: text kept as Android keeps it (an
// Editable for EditText), watchers and the TextChanged events, selection, typeface, size, colour, gravity.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, MaskClass = 15, TextVariationPassword = 0x80,
        TextFlagCapWords = 0x2000, TextFlagCapSentences = 0x4000, TextFlagMultiLine = 0x20000, TextFlagNoSuggestions = 0x80000,
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(ICharSequence text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }
}

namespace Android.Widget
{
    public partial class TextView : View
    {
        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        ICharSequence _text = new Java.Lang.String("");
        readonly List<ITextWatcher> _listeners = new List<ITextWatcher>();
        ChangeWatcher _changeWatcher;
        IMovementMethod _movement;

        public TextView(Context context) : base(context) { Init(null); }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { Init(attrs); }
        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Init(attrs); }

        /// <summary>As Android's constructor: an editable view is focusable and multi-line text unless its XML
        /// inputType says otherwise; gravity from the XML.</summary>
        void Init(IAttributeSet attrs)
        {
            const string ns = "http://schemas.android.com/apk/res/android";
            _movement = DefaultMovementMethod;
            if (DefaultEditable) { Focusable = FocusableInTouchMode = LongClickable = true; _inputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine; }
            string s;
            // Only names that match a member of the InputTypes enum above are understood. Others,
            // such as phone, add nothing, while Android maps every inputType name in the XML.
            if ((s = attrs?.GetAttributeValue(ns, "inputType")) != null)
                InputType = s.Split('|').Select(n => n.Trim()).Aggregate(InputTypes.Null, (t, n) => t | (n.StartsWith("text") ? InputTypes.ClassText : 0)
                    | new[] { "Class" + n, n.Replace("text", "TextFlag"), n.Replace("text", "TextVariation") }.Select(c => Enum.TryParse<InputTypes>(c, true, out var v) ? v : 0).FirstOrDefault(v => v != 0));
            if ((s = attrs?.GetAttributeValue(ns, "gravity")) != null)
                Gravity = s.Split('|').Aggregate(GravityFlags.NoGravity, (g, n) => g | (Enum.TryParse<GravityFlags>(n.Replace("_", ""), true, out var v) ? v : 0));
            SetText("", BufferType.Normal);
        }

        protected virtual bool DefaultEditable => false;
        protected virtual IMovementMethod DefaultMovementMethod => null;

        // ---- text ----
        public ICharSequence TextFormatted { get => _text; set => SetText(value, BufferType.Normal); }
        public string Text { get => _text.ToString(); set => SetText(value, BufferType.Normal); }
        public IEditable EditableText => _text as IEditable;
        public int Length() => _text.Length();
        public void SetText(string text, BufferType type) => SetText(new Java.Lang.String(text), type);

        /// <summary>Android's setText: watchers told before, the text made Editable (EditText) or Spannable, watchers told on and after.</summary>
        public void SetText(ICharSequence text, BufferType type)
        {
            text ??= new Java.Lang.String("");
            int oldlen = _text.Length();
            SendBeforeTextChanged(_text, 0, oldlen, text.Length());
            bool notify = _listeners.Count != 0;
            if (type == BufferType.Editable || DefaultEditable || notify) text = new SpannableStringBuilder(text);
            else if (type == BufferType.Spannable || _movement != null) text = new SpannableString(text);
            else text = text is ISpanned ? new SpannableString(text) : new Java.Lang.String(text.ToString());
            _text = text;
            if (text is ISpannable sp)
            {
                foreach (var w in sp.GetSpans(0, sp.Length(), Class.FromType(typeof(ChangeWatcher)))) sp.RemoveSpan(w);
                _changeWatcher ??= new ChangeWatcher(this);
                sp.SetSpan(_changeWatcher, 0, text.Length(), SpanTypes.InclusiveInclusive | (SpanTypes)(100 << 16));
                _movement?.Initialize(this, sp);
            }
            SendOnTextChanged(text, 0, oldlen, text.Length());
            if (notify) SendAfterTextChanged((IEditable)text);
        }

        // ---- watchers ----
        public void AddTextChangedListener(ITextWatcher watcher) => _listeners.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) { int i = _listeners.IndexOf(watcher); if (i >= 0) _listeners.RemoveAt(i); }
        void SendBeforeTextChanged(ICharSequence s, int start, int before, int after) { foreach (var w in _listeners.ToArray()) w.BeforeTextChanged(s, start, before, after); }
        void SendOnTextChanged(ICharSequence s, int start, int before, int after) { foreach (var w in _listeners.ToArray()) w.OnTextChanged(s, start, before, after); }
        void SendAfterTextChanged(IEditable s) { foreach (var w in _listeners.ToArray()) w.AfterTextChanged(s); }

        /// <summary>The span the TextView keeps on its text to hear of its changes.</summary>
        sealed class ChangeWatcher : Java.Lang.Object, ITextWatcher
        {
            readonly TextView _v;
            public ChangeWatcher(TextView v) { _v = v; }
            public void BeforeTextChanged(ICharSequence s, int start, int count, int after) => _v.SendBeforeTextChanged(s, start, count, after);
            public void OnTextChanged(ICharSequence s, int start, int before, int count) => _v.SendOnTextChanged(s, start, before, count);
            public void AfterTextChanged(IEditable s) => _v.SendAfterTextChanged(s);
        }

        /// <summary>The watcher behind the TextChanged, BeforeTextChanged and AfterTextChanged events, added with the first handler.</summary>
        sealed class EventWatcher : Java.Lang.Object, ITextWatcher
        {
            public EventHandler<TextChangedEventArgs> Before, On;
            public EventHandler<AfterTextChangedEventArgs> After;
            public object Sender;
            public bool Empty => Before == null && On == null && After == null;
            public void BeforeTextChanged(ICharSequence s, int start, int count, int after) => Before?.Invoke(Sender, new TextChangedEventArgs(s, start, count, after));
            public void OnTextChanged(ICharSequence s, int start, int before, int count) => On?.Invoke(Sender, new TextChangedEventArgs(s, start, before, count));
            public void AfterTextChanged(IEditable s) => After?.Invoke(Sender, new AfterTextChangedEventArgs(s));
        }
        EventWatcher _events;
        EventWatcher Events() { if (_events == null) AddTextChangedListener(_events = new EventWatcher { Sender = this }); return _events; }
        void EventsRemoved() { if (_events != null && _events.Empty) { RemoveTextChangedListener(_events); _events = null; } }
        public event EventHandler<TextChangedEventArgs> TextChanged { add => Events().On += value; remove { if (_events != null) _events.On -= value; EventsRemoved(); } }
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged { add => Events().Before += value; remove { if (_events != null) _events.Before -= value; EventsRemoved(); } }
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged { add => Events().After += value; remove { if (_events != null) _events.After -= value; EventsRemoved(); } }

        // ---- selection ----
        public int SelectionStart => Selection.GetSelectionStart(_text);
        public int SelectionEnd => Selection.GetSelectionEnd(_text);
        public bool HasSelection { get { int s = SelectionStart, e = SelectionEnd; return s >= 0 && e > 0 && s != e; } }

        public IMovementMethod MovementMethod
        {
            get => _movement;
            // Android also makes the view focusable, clickable and long-clickable when a movement
            // method is set, and undoes this when it is cleared on a view without a key listener;
            // here those flags stay as they were.
            set { if (_movement == value) return; _movement = value; if (value != null && !(_text is ISpannable)) SetText(_text, BufferType.Normal); }
        }

        // ---- looks ----
        public Typeface Typeface { get; set; } = Typeface.Default;
        public void SetTypeface(Typeface tf) => Typeface = tf;
        /// <summary>
        /// Android also turns on fake bold and text skew in the paint where the new typeface lacks
        /// the style asked, and clears them for style 0; here only the typeface changes.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = style > 0 ? Typeface.Create(tf, style) : tf;
        /// <summary>Text size in px.</summary>
        public float TextSize { get; private set; } = 14 * Android.Content.Res.Resources.App.DisplayMetrics.ScaledDensity;
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var m = Android.Content.Res.Resources.App.DisplayMetrics;
            TextSize = unit == ComplexUnitType.Dip ? size * m.Density : unit == ComplexUnitType.Sp ? size * m.ScaledDensity : size;
        }
        public int CurrentTextColor { get; private set; } = unchecked((int)0xFF000000);
        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public string Hint { get; set; }
        public PaintFlags PaintFlags { get; set; } = PaintFlags.AntiAlias;
        public bool IsCursorVisible { get; private set; } = true;
        public float LineSpacingExtra { get; private set; }
        public float LineSpacingMultiplier { get; private set; } = 1f;
        public void SetLineSpacing(float add, float mult) { LineSpacingExtra = add; LineSpacingMultiplier = mult; }
        public void SetCursorVisible(bool visible) => IsCursorVisible = visible;

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                // A disabled field that has the keyboard loses it.
                if (!value && DefaultEditable && IsFocused && Stubs.Device.KeyboardUp) Stubs.Device.SetKeyboard(false);
            }
        }

        // ---- input ----
        InputTypes _inputType;
        bool _singleLine;
        public InputTypes InputType
        {
            get => _inputType;
            // Android's setInputType also swaps the key listener and, for password variations, the
            // transformation that masks the text; here only the type and the single-line flag
            // change.
            set { _inputType = value; _singleLine = (value & (InputTypes.MaskClass | InputTypes.TextFlagMultiLine)) != (InputTypes.ClassText | InputTypes.TextFlagMultiLine); }
        }

        /// <summary>The key listener of an editable text: Enter puts a newline over the selection (a single-line
        /// field only consumes it), Del deletes the selection or the character before the caret.</summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (!(_text is IEditable ed) || !DefaultEditable || !Enabled) return base.OnKeyDown(keyCode, e);
            if (keyCode == Keycode.Enter && _singleLine) return true;
            if (keyCode == Keycode.Del)
            {
                int a = Selection.GetSelectionStart(ed), b = Selection.GetSelectionEnd(ed);
                if (b < a) (a, b) = (b, a);
                if (a != b) { ed.Delete(a, b); return true; }
                if (b <= 0) return false;
                ed.Delete(b >= 2 && char.IsSurrogatePair(ed.CharAt(b - 2), ed.CharAt(b - 1)) ? b - 2 : b - 1, b);
                return true;
            }
            if (keyCode != Keycode.Enter) return base.OnKeyDown(keyCode, e);
            Stubs.Device.Commit(ed, "\n");
            return true;
        }
        public override bool OnKeyUp(Keycode keyCode, KeyEvent e) => keyCode == Keycode.Enter && _singleLine && DefaultEditable && Enabled || base.OnKeyUp(keyCode, e);

        /// <summary>The text's context menu: cut, copy, paste (the clipboard's first item over the selection), select all.</summary>
        public virtual bool OnTextContextMenuItem(int id)
        {
            int s = Math.Max(0, SelectionStart), e = Math.Max(0, SelectionEnd), min = Math.Min(s, e), max = Math.Max(s, e);
            switch (id)
            {
                case Android.Resource.Id.SelectAll: if (_text is ISpannable sp) Selection.SelectAll(sp); return true;
                case Android.Resource.Id.Cut: case Android.Resource.Id.Copy:
                    Stubs.Device.Clipboard = Android.Content.ClipData.NewPlainText(null, _text.ToString().Substring(min, max - min));
                    if (id == Android.Resource.Id.Cut && _text is IEditable ce) ce.Delete(min, max);
                    return true;
                case Android.Resource.Id.Paste:
                    var clip = Stubs.Device.Clipboard;
                    if (clip != null && _text is IEditable pe)
                        for (int i = 0; i < clip.ItemCount; i++)
                        {
                            string paste = clip.GetItemAt(i).CoerceToText(Context);
                            if (i == 0) { Selection.SetSelection(pe, max); pe.Replace(min, max, paste); }
                            else { pe.Insert(SelectionEnd, "\n"); pe.Insert(SelectionEnd, paste); }
                        }
                    return true;
            }
            return false;
        }

        public override string ToString() => GetType().Name + " \"" + _text + "\"";
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected override bool DefaultEditable => true;
        protected override IMovementMethod DefaultMovementMethod => ArrowKeyMovementMethod.Instance;

        public void SetSelection(int index) => Selection.SetSelection(EditableText, index);
        public void SetSelection(int start, int stop) => Selection.SetSelection(EditableText, start, stop);
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod
    {
        void Initialize(Android.Widget.TextView widget, ISpannable text);
    }

    /// <summary>The EditText's movement method: a text put in starts with the caret at 0.</summary>
    public class ArrowKeyMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static ArrowKeyMovementMethod Instance { get; } = new ArrowKeyMovementMethod();
        public void Initialize(Android.Widget.TextView widget, ISpannable text) => Selection.SetSelection(text, 0);
    }

    /// <summary>Links in the text can be followed; the text keeps no selection.</summary>
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
        public void Initialize(Android.Widget.TextView widget, ISpannable text) => Selection.RemoveSelection(text);
    }
}
