/*
 * Drives a text editor screen: an EditText inside a scroll view, a sliding panel overlay that
 * holds a stash list, quick actions and a toast, and strips that show character and word counts
 * next to caret-jump buttons. OnCreateView inflates the layout, then SetWidgetBindings finds the
 * views and loads the draft before SetEventHandlers attaches listeners, and the handlers depend on
 * that order. The nested TextWatcher reacts to edits: it continues bullet, checkbox and numbered
 * lists, keeps the toolbar's style toggles in step with the spans at the caret, and saves the
 * draft. ApplyFormatting adds or removes style spans. The GlobalLayoutListener infers keyboard
 * visibility from the window frame and feeds SetKeyboardUpStatus, the strip state and the overlay
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;
using Com.Sothree.Slidinguppanel;
using ruff.droid.Adapters;
using ruff.droid.Classes;
using ruff.Droid.Classes;
using ruff.droid.Models;
using ruff.shared.Classes;
using ruff.shared.ViewModels;
using ruff.Widgets;
using Helper_String = ruff.shared.Classes.Helper_String;
using ViewModel_Droid = ruff.droid.ViewModels.ViewModel_Droid;
using ViewModel_Toolbar_Droid = ruff.droid.ViewModels.ViewModel_Toolbar_Droid;

namespace ruff
{
    /// <summary>
    /// Each constructed instance overwrites the static _instance that Instance() returns. The
    /// nested listener classes and other screens reach this fragment through that reference or
    /// through Activity_Main.Instance().Content(), including private fields such as _root and
    /// _cursorPosition. The public _formattingInProgress flag is raised at the start of
    /// ApplyFormatting and lowered on every exit from it, including the exception path.
    /// </summary>
    public class Fragment_Textarea : AndroidX.Fragment.App.Fragment
    {
        // State
        public bool _formattingInProgress;

        // Instance
        static Fragment_Textarea _instance;

        // State
        bool _isKeyboardUp;
        /// <summary>
        /// -1 means no caret position is stored. SetCursorPosition copies SelectionStart here, and
        /// ApplyFormatting calls it after caret-only formatting. ResetCursorPosition restores -1
        /// whenever GlobalLayoutListener decides the keyboard is down. While the value is -1, that
        /// listener records a fresh position on its next height change.
        /// </summary>
        int _cursorPosition = -1;
        /// <summary>
        /// Last settled panel state. SlidingPanel_PanelStateChanged writes it only for states other
        /// than Dragging, unlike the history list below.
        /// </summary>
        SlidingUpPanelLayout.PanelState _overlayState;
        /// <summary>
        /// Public timestamp of the most recent panel state event. It is taken with DateTime.Now
        /// before any filtering, so drag events update it too.
        /// </summary>
        public DateTime _overlayStateChangedAt;
		/// <summary>
		/// Every panel state reported to SlidingPanel_PanelStateChanged is appended here, Dragging
		/// included, and nothing in this class removes entries. The handler looks three entries
		/// back to decide whether the toolbar should fade back in.
		/// </summary>
		List<SlidingUpPanelLayout.PanelState> _overlayStateHistory = new List<SlidingUpPanelLayout.PanelState>();
        /// <summary>
        /// Stays -1 until SetNumCharsOnFetch stores a count; NumCharsOnFetch hands it back
        /// unchanged.
        /// </summary>
        int _numCharsOnFetch = -1;
        /// <summary>
        /// Set true by the TextChanged handler on any edit. Nothing in this class sets it back, so
        /// IsTextChanged reports whether any edit has happened since the fragment was created.
        /// </summary>
        bool _textChanged;

		// Widgets
        AppCompatImageView _backtotop;
		/// <summary>
		/// Set by SetReadOnly and cleared by UnsetReadOnly. While it is true, the panel handler
		/// does not re-enable the textarea or paging when the overlay leaves Expanded, and
		/// SetKeyboardUpStatus re-enables the panel even during sniffing.
		/// </summary>
		bool _isReadOnly;
        /// <summary>
        /// Holds the layout listener object registered in SetEventHandlers, so the fragment keeps a
        /// reference to it.
        /// </summary>
        GlobalLayoutListener _listener;
		RelativeLayout _root;
        CustomScrollView _scrollview;
        SlidingUpPanelLayout _slidingPanel;
        EditText _textarea;
		View _view;
		TextView _charCount;
        TextView _charCountTyping;
        /// <summary>
        /// Numeric copy of the last character count computed by UpdateStats. CharCount serves it
        /// without reparsing the label text.
        /// </summary>
        int _charCountInt;
        LinearLayout     _charCount_container;
        LinearLayout     _charCountTyping_container;
        LinearLayout     _charPrevNav_container;
        LinearLayout     _charNextNav_container;
        LinearLayout     _charStripReading;
        LinearLayout     _charStripTyping;
        TextView         _charsLabel;
        TextView         _emptyStash;
        TextView         _navigatorPrev1;
        TextView        _navigatorPrev2;
        TextView        _navigatorPrev3;
        AppCompatImageView _navigatorPrev4;
        TextView        _navigatorNext1;
        TextView        _navigatorNext2;
        TextView        _navigatorNext3;
        AppCompatImageView _navigatorNext4;
        LinearLayout _overlay;
        LinearLayout _overlay_card;
        CardView _overlay_card_container;
        View _overlay_dragHandle;
        LinearLayout _quickActions;
        public LinearLayout _quickSettings;
        TextView _readingTime;
        LinearLayout _readingTime_container;
        LinearLayout _settings_link;
        AppCompatImageView _stashed;
        LinearLayout _stashed_header;
        TextView _stashed_label;
        TextView _stashed_count;
        LinearLayout _toast;
        /// <summary>
        /// True for the three seconds ShowToast keeps the toast on screen. The panel state handler
        /// checks it so that it does not swap the quick actions and the stashed header underneath a
        /// visible toast.
        /// </summary>
        bool _toastOpen;
        TextView _wordCount;
        TextView _wordCountTyping;
        LinearLayout     _wordCount_container;
        LinearLayout     _wordCountTyping_container;
        TextView _wordsLabel;
        public ListView _listView;
        public View     _listView_footer;
        public RecyclerView             _recyclerView;
        public RecyclerView.Adapter     _recyclerAdapter;
        public RecyclerView.LayoutManager    _recyclerLayoutManager;
        /// <summary>
        /// Undo/redo helper bound to the textarea in SetEventHandlers. The toast's tap handler
        /// calls undo on it, and History() exposes it to other code.
        /// </summary>
        TextViewUndoRedo _history;

        /// <summary>
        /// Read by ApplyFormatting's no-selection branch. When a flag is true, the style is started
        /// at the caret so typed text inherits it; when it is false, the span around the caret is
        /// closed off. Nothing in this class assigns these flags; they are public so outside code
        /// can set them.
        /// </summary>
        public bool     _isBoldSpanActive;
        public bool     _isItalicSpanActive;
        public bool     _isStrikethroughSpanActive;
        public bool     _isUnderlineSpanActive;


        // ========================================
        // NEW
        // ========================================

        public Fragment_Textarea()
        {
            // The latest instance wins: if the fragment is recreated, Instance() and the nested
            // listeners switch to the new object.
            _instance = this;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Inflates the layout without attaching it, because the fragment framework adds the
        /// returned view, then binds widgets and attaches handlers. Any exception makes the method
        /// return null, which leaves the fragment without a view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                _view = inflater.Inflate(Resource.Layout.Fragment_Textarea, container, false);

                // Must run before SetEventHandlers, which dereferences the fields assigned here.
                // SetWidgetBindings is async void, but it does all its binding before its first
                // await, so the fields are set by the time it returns.
                SetWidgetBindings();
                SetEventHandlers();

                // Setup has an empty body, so this call currently has no effect.
                Setup();

                return _view;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps the rest of the screen in step with the sliding panel, reading the state back from
        /// the panel rather than from the event arguments. Dragging states are logged but otherwise
        /// ignored. Expanded locks paging and replaces the quick actions with the stashed header;
        /// any other settled state reverses that. All exceptions are swallowed, so a failure leaves
        /// the UI as it was.
        /// </summary>
        void SlidingPanel_PanelStateChanged(object sender, SlidingUpPanelLayout.PanelStateChangedEventArgs e)
        {
            try
            {
                _overlayStateChangedAt = DateTime.Now;
                var state = _slidingPanel.GetPanelState();
                // Appended before the Dragging filter below, so drag events count when the
                // non-Expanded branch looks three entries back.
                _overlayStateHistory.Add(state);

                if (_slidingPanel.GetPanelState() != SlidingUpPanelLayout.PanelState.Dragging)
                {
                    if (_slidingPanel.GetPanelState() == SlidingUpPanelLayout.PanelState.Expanded)
                    {
                        // Paging of the main view pager is turned off while the panel is expanded.
                        // The else branch turns it back on unless the fragment is read-only.
                        Activity_Main.Instance().ViewPager().SetPagingEnabled(false);

                        Activity_Main.Instance().HideFAB();

                        // With the keyboard up, the panel is not left expanded: it is set back to
                        // Anchored straight away, and none of the header or toolbar changes below
                        // are made.
                        if (_isKeyboardUp)
                        {
                            _slidingPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Anchored);
                        }
                        else
                        {
                            // The swap from quick actions to the stashed header happens only when
                            // the header is not already shown and no toast is visible or pending.
                            // ShowToast manages those views itself during its three-second window.
                            if (_stashed_header.Visibility != ViewStates.Visible && _toast.Visibility != ViewStates.Visible && !_toastOpen)
                            {
                                Helper_Animation.fadeOut(Activity_Main.Instance(), _quickActions, animate: false, keepSpace: true);
                                Helper_Animation.fadeIn(Activity_Main.Instance(), _stashed_header);
                            }

                            // Editing is disabled while the panel is expanded; the else branch
                            // re-enables it unless the fragment is read-only.
                            _textarea.Enabled = false;

                            // For users where isPlusUser() is true and the ad view is Gone, the
                            // toolbar is dimmed slightly while the panel is expanded.
                            if (Settings_Droid.Instance().isPlusUser() && Activity_Main.Instance().Ad().Visibility == ViewStates.Gone)
                            {
                                Helper_Animation.fadeOutSlight(Activity_Main.Instance(), Activity_Main.Instance().Toolbar());
                            }
                        }
                    }
                    else
                    {
                        // Read-only mode keeps the textarea disabled and paging off, matching
                        // SetReadOnly.
                        if (!_isReadOnly)
                        {
                            _textarea.Enabled = true;
                            Activity_Main.Instance().ViewPager().SetPagingEnabled(true);
                        }

                        // The reverse swap runs only when the header is the visible one and no
                        // toast is active. The FAB is shown again as part of it.
                        if (_stashed_header.Visibility == ViewStates.Visible && _toast.Visibility != ViewStates.Visible && !_toastOpen)
                        {
                            Helper_Animation.fadeOut_alt(Activity_Main.Instance(), _stashed_header, animate: true, keepSpace: false);
                            Helper_Animation.fadeIn(Activity_Main.Instance(), _quickActions);

                            Activity_Main.Instance().ShowFAB();
                        }

                        try
                        {
                            // For the same Plus users with no ad, the toolbar is restored only if
                            // the state two events before this one was Expanded. Example: history
                            // Expanded, Dragging, Anchored has Count 3 and Expanded at index 0, so
                            // the toolbar fades back in. With fewer than three entries the index
                            // is negative, the list indexer throws, and the inner catch skips the
                            // fade.
                            if (Settings_Droid.Instance().isPlusUser() && Activity_Main.Instance().Ad().Visibility == ViewStates.Gone && _overlayStateHistory[_overlayStateHistory.Count - 3] == SlidingUpPanelLayout.PanelState.Expanded)
                            {
                                Helper_Animation.fadeInSlight(Activity_Main.Instance(), Activity_Main.Instance().Toolbar());
                            }
                        }
                        catch (Exception f1)
                        {

                        }
                    }

                    // Only settled states reach this line, so _overlayState never holds Dragging.
                    _overlayState = state;
                }
            }
            catch (Exception f)
            {
            }
        }

        /// <summary>
        /// Returns early when the panel is already anchored, so no redundant state change is
        /// requested.
        /// </summary>
        public void AnchorOverlay()
        {
            if (IsOverlayAnchored())
            {
                return;
            }

            _slidingPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Anchored);
        }

        /// <summary>
        /// Toggles one of four styles: "bold", "italic", "strikethrough" or "underline"; any other
        /// string changes no spans. With a selection, it adds or removes a span over the selected
        /// text and returns true. With only a caret, it adjusts spans at the caret, records the
        /// caret position and returns false. An exception returns true after clearing the
        /// in-progress flag.
        /// </summary>
        public bool ApplyFormatting(string style)
        {
            try
            {
                _formattingInProgress = true;

                // A selection exists when SelectionStart is non-negative and differs from
                // SelectionEnd. Equal values mean a bare caret and fall through to the caret
                // branch.
                if (_textarea.SelectionStart >= 0 && _textarea.SelectionStart != _textarea.SelectionEnd)
                {
                    // Has selection

                    int selstart = _textarea.SelectionStart;
                    int selend   = _textarea.SelectionEnd;

                    // SubSequence gives the plain characters only, so the new builder below starts
                    // without any of the existing spans.
                    string selectedText = _textarea.EditableText.SubSequence(selstart, selend);

                    SpannableStringBuilder sb = new SpannableStringBuilder(selectedText);
                    Java.Lang.Object[] spans;
                    // StyleSpan is the default query because bold and italic share that span class
                    // and are told apart by Style below. Strikethrough and underline replace the
                    // query with their own span classes.
                    spans = _textarea.EditableText.GetSpans(selstart, selend,      Java.Lang.Class.FromType(typeof(StyleSpan)));
                    if (style == "strikethrough") {
                        spans = _textarea.EditableText.GetSpans(selstart, selend,  Java.Lang.Class.FromType(typeof(StrikethroughSpan)));
                    }
                    else if (style == "underline") {
                        spans = _textarea.EditableText.GetSpans(selstart, selend,  Java.Lang.Class.FromType(typeof(UnderlineSpan)));
                    }

                    // Toggle rule: if any span of the requested kind overlaps the selection, every
                    // such span is removed whole, including parts that extend beyond the
                    // selection, and no new span is added. For example, with a bold span over 0–20
                    // and the selection 5–10, all 20 characters lose bold.
                    bool spanHandled = false;

                    if (spans.Length > 0)
                    {
                        for (int i = 0; i < spans.Length; i++)
                        {
                            if (style == "bold")
                            {
                                StyleSpan styleSpan = (StyleSpan)spans[i];
                                if (styleSpan.Style == TypefaceStyle.Bold)
                                {
                                    _textarea.EditableText.RemoveSpan(styleSpan);
                                    spanHandled = true;
                                }
                            }
                            else if (style == "italic")
                            {
                                StyleSpan styleSpan = (StyleSpan)spans[i];
                                if (styleSpan.Style == TypefaceStyle.Italic)
                                {
                                    _textarea.EditableText.RemoveSpan(styleSpan);
                                    spanHandled = true;
                                }
                            }
                            else if (style == "strikethrough")
                            {
                                if (spans[i] is StrikethroughSpan)
                                {
                                    _textarea.EditableText.RemoveSpan(spans[i]);
                                    spanHandled = true;
                                }
                            }
                            else if (style == "underline")
                            {
                                if (spans[i] is UnderlineSpan)
                                {
                                    _textarea.EditableText.RemoveSpan(spans[i]);
                                    spanHandled = true;
                                }
                            }
                        }
                    }

                    // No matching span was found, so the selection is wrapped in a new span with
                    // ExclusiveExclusive flags. Text typed later at either edge of the selection
                    // does not pick up the style.
                    if (!spanHandled)
                    {
                        if (style == "bold")
                        {
                            sb.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, selectedText.Length, SpanTypes.ExclusiveExclusive);
                        }
                        else if (style == "italic")
                        {
                            sb.SetSpan(new StyleSpan(TypefaceStyle.Italic), 0, selectedText.Length, SpanTypes.ExclusiveExclusive);
                        }
                        else if (style == "strikethrough")
                        {
                            sb.SetSpan(new StrikethroughSpan(), 0, selectedText.Length, SpanTypes.ExclusiveExclusive);
                        }
                        else if (style == "underline")
                        {
                            sb.SetSpan(new UnderlineSpan(), 0, selectedText.Length, SpanTypes.ExclusiveExclusive);
                        }

                        // Stamps the watcher's static field with the time of this formatting
                        // change.
                        TextWatcher._lastStyleChange = DateTime.Now;

                        // Replacing the selection with a styled copy of the same characters keeps
                        // the text length unchanged, so other offsets in the document stay valid.
                        _textarea.EditableText.Replace(selstart, selend, sb);
                    }

                    // Moves the caret to the old selection end, which collapses the selection.
                    _textarea.SetSelection(selend);

                    _formattingInProgress = false;

                    return true;
                }

                // No selection

                if (style == "bold")
                {
                    // The span object is created up front but attached only when the bold flag is
                    // active.
                    var caretSpan = new StyleSpan(TypefaceStyle.Bold);

                    // Starts bold at the caret. Example: with the caret at 5, the span covers 4–5
                    // with ExclusiveInclusive, so the character before the caret is bolded and
                    // text typed at 5 extends the span's end. At caret 0 there is no previous
                    // character, so a zero-length 0–0 span with InclusiveInclusive is used; it
                    // grows when the first character is typed.
                    if (_isBoldSpanActive)
                    {
                        int start         = _textarea.SelectionStart - 1;
                        SpanTypes flags   = SpanTypes.ExclusiveInclusive;

                        if (start < 0)
                        {
                            start = 0;
                            flags = SpanTypes.InclusiveInclusive;
                        }

                        _textarea.EditableText.SetSpan(caretSpan, start, _textarea.SelectionStart, flags);
                    }
                    else
                    {
                        // Bold is off. Any bold span overlapping the range from caret − 1 to the
                        // caret is removed and rebuilt as closed pieces, so further typing at the
                        // caret is plain.
                        int styleStart = -1;
                        int styleEnd   = -1;

                        List<Tuple<int, int>> newSpans = new List<Tuple<int, int>>();

                        // The query covers only the character just before the caret, from
                        // SelectionStart − 1 to SelectionStart.
                        Java.Lang.Object[] spans = _textarea.EditableText.GetSpans(_textarea.SelectionStart - 1, _textarea.SelectionStart, Java.Lang.Class.FromType(typeof(StyleSpan)));
                        if (spans.Length > 0)
                        {
                            for (int i = 0; i < spans.Length; i++)
                            {
                                StyleSpan styleSpan = (StyleSpan)spans[i];

                                if (styleSpan.Style == TypefaceStyle.Bold)
                                {
                                    styleStart = _textarea.EditableText.GetSpanStart(spans[i]);
                                    styleEnd   = _textarea.EditableText.GetSpanEnd(spans[i]);

                                    // Remove old span
                                    _textarea.EditableText.RemoveSpan(spans[i]);

                                    // When the caret is strictly inside the span, the span is
                                    // split. Example: bold over 2–12 with the caret at 7 and a
                                    // non-space at 7 gives pieces 2–7 and 7–12. If positions 7–9
                                    // are spaces and 10 is a letter, the second piece is 10–12
                                    // instead. A caret at the span's end takes the else branch,
                                    // and the same range is re-added.
                                    if (_textarea.SelectionStart > styleStart && _textarea.SelectionStart < styleEnd)
                                    {
                                        newSpans.Add(new Tuple<int, int>(styleStart, _textarea.SelectionStart));

                                        // The second piece begins at the first non-space character
                                        // at or after the caret. If only spaces follow, no second piece
                                        // is created.
                                        for (int ii = _textarea.SelectionStart; ii < _textarea.Length(); ii++)
                                        {
                                            if (_textarea.Text[ii] != ' ')
                                            {
                                                newSpans.Add(new Tuple<int, int>(ii, styleEnd));
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Re-adding the unchanged range with ExclusiveExclusive
                                        // flags (below) stops a span that ended at the caret from
                                        // growing as typing continues.
                                        newSpans.Add(new Tuple<int, int>(styleStart, styleEnd));
                                    }
                                }
                            }

                            // Create new spans

                            if (newSpans.Count > 0)
                            {
                                foreach (var piece in newSpans)
                                {
                                    // ExclusiveExclusive pieces do not expand when text is
                                    // inserted at their edges, so characters typed at the split
                                    // point stay plain.
                                    _textarea.EditableText.SetSpan(new StyleSpan(TypefaceStyle.Bold), piece.Item1, piece.Item2, SpanTypes.ExclusiveExclusive);
                                }
                            }
                        }
                    }
                }
                else if (style == "italic")
                {
                    // Italic follows the bold logic exactly, using TypefaceStyle.Italic for both
                    // the checks and the new spans.
                    var caretSpan = new StyleSpan(TypefaceStyle.Italic);

                    if (_isItalicSpanActive)
                    {
                        int start         = _textarea.SelectionStart - 1;
                        SpanTypes flags   = SpanTypes.ExclusiveInclusive;

                        if (start < 0)
                        {
                            start = 0;
                            flags = SpanTypes.InclusiveInclusive;
                        }

                        _textarea.EditableText.SetSpan(caretSpan, start, _textarea.SelectionStart, flags);
                    }
                    else
                    {
                        int styleStart = -1;
                        int styleEnd   = -1;

                        List<Tuple<int, int>> newSpans = new List<Tuple<int, int>>();

                        Java.Lang.Object[] spans = _textarea.EditableText.GetSpans(_textarea.SelectionStart - 1, _textarea.SelectionStart, Java.Lang.Class.FromType(typeof(StyleSpan)));
                        if (spans.Length > 0)
                        {
                            for (int i = 0; i < spans.Length; i++)
                            {
                                StyleSpan styleSpan = (StyleSpan)spans[i];

                                if (styleSpan.Style == TypefaceStyle.Italic)
                                {
                                    styleStart = _textarea.EditableText.GetSpanStart(spans[i]);
                                    styleEnd   = _textarea.EditableText.GetSpanEnd(spans[i]);

                                    // Remove old span
                                    _textarea.EditableText.RemoveSpan(spans[i]);

                                    if (_textarea.SelectionStart > styleStart && _textarea.SelectionStart < styleEnd)
                                    {
                                        newSpans.Add(new Tuple<int, int>(styleStart, _textarea.SelectionStart));

                                        for (int ii = _textarea.SelectionStart; ii < _textarea.Length(); ii++)
                                        {
                                            if (_textarea.Text[ii] != ' ')
                                            {
                                                newSpans.Add(new Tuple<int, int>(ii, styleEnd));
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        newSpans.Add(new Tuple<int, int>(styleStart, styleEnd));
                                    }
                                }
                            }

                            // Create new spans
                            if (newSpans.Count > 0)
                            {
                                foreach (var piece in newSpans)
                                {
                                    _textarea.EditableText.SetSpan(new StyleSpan(TypefaceStyle.Italic), piece.Item1, piece.Item2, SpanTypes.ExclusiveExclusive);
                                }
                            }
                        }
                    }
                }
                else if (style == "strikethrough")
                {
                    var caretSpan = new StrikethroughSpan();

                    // Unlike bold and italic, strikethrough always uses InclusiveInclusive, even
                    // when the caret is past position 0. With the caret at 5, the span covers 4–5
                    // and grows at both ends.
                    if (_isStrikethroughSpanActive)
                    {
                        int start         = _textarea.SelectionStart - 1;
                        SpanTypes flags   = SpanTypes.InclusiveInclusive;

                        // At caret 0 the start is clamped to 0, which gives a zero-length 0–0
                        // span.
                        if (start < 0)
                        {
                            start = 0;
                        }

                        _textarea.EditableText.SetSpan(caretSpan, start, _textarea.SelectionStart, flags);
                    }
                    else
                    {
                        int styleStart = -1;
                        int styleEnd   = -1;

                        List<Tuple<int, int>> newSpans = new List<Tuple<int, int>>();

                        // The loop below needs no style check because the query returns only
                        // StrikethroughSpan objects. Every one touching the previous character is
                        // removed and rebuilt.
                        Java.Lang.Object[] spans = _textarea.EditableText.GetSpans(_textarea.SelectionStart - 1, _textarea.SelectionStart, Java.Lang.Class.FromType(typeof(StrikethroughSpan)));
                        if (spans.Length > 0)
                        {
                            for (int i = 0; i < spans.Length; i++)
                            {
                                    styleStart = _textarea.EditableText.GetSpanStart(spans[i]);
                                    styleEnd   = _textarea.EditableText.GetSpanEnd(spans[i]);

                                    // Remove old span
                                    _textarea.EditableText.RemoveSpan(spans[i]);

                                    if (_textarea.SelectionStart > styleStart && _textarea.SelectionStart < styleEnd)
                                    {
                                        newSpans.Add(new Tuple<int, int>(styleStart, _textarea.SelectionStart));

                                        for (int ii = _textarea.SelectionStart; ii < _textarea.Length(); ii++)
                                        {
                                            if (_textarea.Text[ii] != ' ')
                                            {
                                                newSpans.Add(new Tuple<int, int>(ii, styleEnd));
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        newSpans.Add(new Tuple<int, int>(styleStart, styleEnd));
                                    }
                            }

                            // Create new spans
                            if (newSpans.Count > 0)
                            {
                                foreach (var piece in newSpans)
                                {
                                    _textarea.EditableText.SetSpan(new StrikethroughSpan(), piece.Item1, piece.Item2, SpanTypes.ExclusiveExclusive);
                                }
                            }
                        }
                    }
                }
                else if (style == "underline")
                {
                    var caretSpan = new UnderlineSpan();

                    // Underline starts as a zero-length span exactly at the caret, with no
                    // previous character included. InclusiveInclusive lets it grow as text is
                    // typed there.
                    if (_isUnderlineSpanActive)
                    {
                        int start       = _textarea.SelectionStart;
                        var flags       = SpanTypes.InclusiveInclusive;

                        _textarea.EditableText.SetSpan(caretSpan, start, _textarea.SelectionStart, flags);
                    }
                    else
                    {
                        int styleStart = -1;
                        int styleEnd   = -1;

                        List<Tuple<int, int>> newSpans = new List<Tuple<int, int>>();

                        // Two probes: spans1 covers the character before the caret, and spansAhead
                        // covers the range from caret + 1 to caret + 2. Example: with the caret at
                        // 10, behind is 9–10 and ahead is 11–12.
                        Java.Lang.Object[] spans1 = _textarea.EditableText.GetSpans(_textarea.SelectionStart - 1, _textarea.SelectionStart,     Java.Lang.Class.FromType(typeof(UnderlineSpan)));
                        Java.Lang.Object[] spansAhead = _textarea.EditableText.GetSpans(_textarea.SelectionStart + 1, _textarea.SelectionStart + 2, Java.Lang.Class.FromType(typeof(UnderlineSpan)));
                        if (spans1.Length > 0 || spansAhead.Length > 0)
                        {
                            bool noPrepending = false;

                            // When nothing lies behind the caret, the ahead spans are used
                            // instead, and noPrepending limits the work to InclusiveInclusive
                            // spans, the flag the caret branch above creates. Other underline
                            // spans ahead are left as they are.
                            if (spans1.Length == 0)
                            {
                                spans1 = spansAhead;
                                noPrepending = true;
                            }

                            for (int i = 0; i < spans1.Length; i++)
                            {
                                if (noPrepending)
                                {
                                    var spanFlags = _textarea.EditableText.GetSpanFlags(spans1[i]);
                                    if (spanFlags != SpanTypes.InclusiveInclusive) {
                                        continue;
                                    }
                                }

                                styleStart = _textarea.EditableText.GetSpanStart(spans1[i]);
                                styleEnd   = _textarea.EditableText.GetSpanEnd(spans1[i]);

                                // Remove old span
                                _textarea.EditableText.RemoveSpan(spans1[i]);

                                // The split and re-add rules are the same as for bold. Pieces are
                                // rebuilt as ExclusiveExclusive, so the caret no longer extends
                                // the underline.
                                if (_textarea.SelectionStart > styleStart && _textarea.SelectionStart < styleEnd)
                                {
                                    newSpans.Add(new Tuple<int, int>(styleStart, _textarea.SelectionStart));

                                    for (int ii = _textarea.SelectionStart; ii < _textarea.Length(); ii++)
                                    {
                                        if (_textarea.Text[ii] != ' ')
                                        {
                                            newSpans.Add(new Tuple<int, int>(ii, styleEnd));
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    newSpans.Add(new Tuple<int, int>(styleStart, styleEnd));
                                }
                            }

                            // Create new spans
                            if (newSpans.Count > 0)
                            {
                                foreach (var piece in newSpans)
                                {
                                    _textarea.EditableText.SetSpan(new UnderlineSpan(), piece.Item1, piece.Item2, SpanTypes.ExclusiveExclusive);
                                }
                            }
                        }
                    }
                }

                // Records the caret on the caret path only; the selection path returns before
                // reaching this line.
                SetCursorPosition();

                _formattingInProgress = false;

                return false;
            }
            catch (Exception e)
            {
                // On any exception the flag is lowered and true is returned, the same value the
                // selection path returns.
                _formattingInProgress = false;
                return true;
            }
        }

        public void BeginList(string type = "bullet")
        {
            string pre = "";

            if (_textarea.SelectionStart > 0)
            {
                try
                {
                    // Cases for pre: the character after the caret is not a newline, giving
                    // "\n\n"; it is a newline and the one before the caret is not, giving "\n\n";
                    // both are newlines and the one two back is not, giving "\n"; three newlines
                    // in a row, giving "". Example: "ab\n\nc" with the caret at 3 sees '\n' at 3,
                    // '\n' at 2 and 'b' at 1, so one newline is prepended.
                    char c = _textarea.Text[_textarea.SelectionStart];
                    if (c == '\n')
                    {
                        c = _textarea.Text[_textarea.SelectionStart - 1];

                        if (c != '\n')
                        {
                            pre = "\n\n";
                        }
                        else
                        {
                            // When the caret is at 1 and this line is reached, index −1 is read;
                            // the string indexer throws and the catch sets two newlines.
                            c = _textarea.Text[_textarea.SelectionStart - 2];

                            if (c != '\n')
                            {
                                pre = "\n";
                            }
                        }
                    }
                    else
                    {
                        pre = "\n\n";
                    }
                }
                catch (Exception e)
                {
                    pre = "\n\n";
                }
            }

            switch (type)
            {
                case "numbered":
                    // The timestamp is set just before the insert. The TextWatcher skips its own
                    // automatic marker insertion for 100 ms after it.
                    TextWatcher._lastListAddedViaToolbar = DateTime.Now;
                    _textarea.EditableText.Insert(_textarea.SelectionStart, pre + "1. ");
                    break;

                case "todo":
                    TextWatcher._lastListAddedViaToolbar = DateTime.Now;
                    _textarea.EditableText.Insert(_textarea.SelectionStart, pre + "☐ ");
                    break;

                default:
                    TextWatcher._lastListAddedViaToolbar = DateTime.Now;
                    _textarea.EditableText.Insert(_textarea.SelectionStart, pre + "• ");
                    break;
            }
        }

        /// <summary>
        /// Does nothing when the panel is already collapsed, avoiding a redundant state change.
        /// </summary>
        public void CollapseOverlay()
        {
            if (IsOverlayCollapsed())
            {
                return;
            }

            _slidingPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Collapsed);
        }

        /// <summary>
        /// After a 100 ms pause, anchors the overlay when the overlay visibility setting is "open"
        /// or "openReading", and collapses it otherwise. Because it is async void, it returns to
        /// the caller at the await and the rest runs later, so callers cannot wait for it.
        /// </summary>
        public async void CollapseOverlayDelayed()
        {
            await Task.Delay(100);

            if (Settings_Droid.Instance().OverlayVisibility() == "open" ||
                Settings_Droid.Instance().OverlayVisibility() == "openReading")
            {
                AnchorOverlay();
            }
            else
            {
                CollapseOverlay();
            }
        }

        /// <summary>
        /// Does nothing when the panel is already expanded.
        /// </summary>
        public void ExpandOverlay()
        {
            if (IsOverlayExpanded())
            {
                return;
            }

            _slidingPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Expanded);
        }

        /// <summary>
        /// Starts Activity_Upgrade with the main activity as the context.
        /// </summary>
        public void GoToUpgradeScreen()
        {
            var intent = new Intent(Activity_Main.Instance(), typeof(ruff.droid.Activity_Upgrade));
            Activity_Main.Instance().StartActivity(intent);
        }

        /// <summary>
        /// Public entry point for re-reading the text size setting, since SetTextSize itself is
        /// private.
        /// </summary>
        public void ReloadTextSize()
        {
            SetTextSize();
        }

        /// <summary>
        /// Public entry point for re-reading the typeface setting through the private SetTypeface.
        /// </summary>
        public void ReloadTypeface()
        {
            SetTypeface();
        }

        /// <summary>
        /// Shows the toast inside the overlay for 3 seconds. If the panel is collapsed, it is
        /// anchored for the duration and collapsed again afterwards; otherwise it stays where it
        /// is. The quick actions and FAB are hidden first. The quick actions return when the toast
        /// fades, and the FAB returns only if the keyboard is down at the end. _toastOpen stays
        /// true for the whole wait, which stops the panel handler from swapping views meanwhile.
        /// </summary>
        public async void ShowToast()
        {
            if (_quickActions.Visibility == ViewStates.Visible)
            {
                Helper_Animation.fadeOut(Activity_Main.Instance(), _quickActions, animate: false, keepSpace: true);
            }

            if (Activity_Main.Instance().FAB().Visibility == ViewStates.Visible)
            {
                Helper_Animation.fadeOut_alt(Activity_Main.Instance(), Activity_Main.Instance().FAB(), animate: true, keepSpace: false);
            }

            if (IsOverlayCollapsed())
            {
                _toastOpen = true;

                AnchorOverlay();

                Helper_Animation.fadeIn(Activity_Main.Instance(), _toast);

                // The wait is asynchronous, so the UI stays responsive and the toast's tap
                // handler, set in SetEventHandlers, can run while the toast is shown.
                await Task.Delay(3000);

                CollapseOverlay();

                Helper_Animation.fadeOut_alt(Activity_Main.Instance(), _toast, animate: true, keepSpace: false);
                Helper_Animation.fadeIn(Activity_Main.Instance(), _quickActions);

                _toastOpen = false;
            }
            else
            {
                _toastOpen = true;

                Helper_Animation.fadeIn(Activity_Main.Instance(), _toast);

                await Task.Delay(3000);

                Helper_Animation.fadeOut_alt(Activity_Main.Instance(), _toast, animate: true, keepSpace: false);
                Helper_Animation.fadeIn(Activity_Main.Instance(), _quickActions);

                _toastOpen = false;
            }

            if (!_isKeyboardUp)
            {
                Helper_Animation.fadeIn_alt(Activity_Main.Instance(), Activity_Main.Instance().FAB());
            }
        }

        /// <summary>
        /// Toggles the checkbox next to the caret when the text contains either checkbox character;
        /// (char)9744 and (char)9745 swap with each other here. After a 25 ms pause it reads the
        /// caret and looks at the character just after it. Any exception, such as reading past the
        /// end when the caret sits at the end of the text, is swallowed and nothing changes.
        /// </summary>
        public async void ToggleCheckbox()
        {
            try
            {
                // Quick exit for drafts without any checkbox, which skips the delay and the caret
                // checks.
                if (!Instance().Textarea().Text.Contains((char)9744) && !Instance().Textarea().Text.Contains((char)9745))
                {
                    return;
                }

                await Task.Delay(25);
                var start = Instance().Textarea().SelectionStart;
                
                // The character after the caret decides the case. A space means the box, if any,
                // is just before the caret; a box character means the caret sits right before the
                // box. Any other character leaves the text as it is.
                switch (Instance().Textarea().Text[Instance().Textarea().SelectionStart])
                {
                    case ' ':
                        
                        bool toggled = false;

                        // Example: "☐ milk" with the caret at 1 sees ' ' at 1 and the box at 0.
                        // The box is replaced with "☑", and since position 1 is a space the caret
                        // moves to 2, in front of "milk".
                        if (Instance().Textarea().Text[start - 1] == (char)9744)
                        {
                            // The caret is hidden while the character is swapped and shown again
                            // 500 ms later.
                            Instance().Textarea().SetCursorVisible(false);
                            Instance().Textarea().EditableText.Replace(start - 1, start, "☑");
                            toggled = true;
                        }
                        else if (Instance().Textarea().Text[start - 1] == (char)9745)
                        {
                            Instance().Textarea().SetCursorVisible(false);
                            Instance().Textarea().EditableText.Replace(start - 1, start, "☐");
                            toggled = true;
                        }

                        // If neither box character precedes the caret, the space case changes
                        // nothing.
                        if (toggled)
                        {
                            if (Instance().Textarea().Text[start] == ' ')
                            {
                                Instance().Textarea().SetSelection(start + 1);
                            }
                            else
                            {
                                Instance().Textarea().SetSelection(start);
                            }

                            await Task.Delay(500);
                            Instance().Textarea().SetCursorVisible(true);
                        }
                        break;

                    case (char)9744:
                        
                        Instance().Textarea().SetCursorVisible(false);
                        // Delete then Insert at the same index replaces the box in two steps. The
                        // text length is the same afterwards, so start + 1 still indexes the
                        // character after the box.
                        Instance().Textarea().EditableText.Delete(start, start + 1);
                        Instance().Textarea().EditableText.Insert(start, "☑");

                        // Example: "☐ milk" with the caret at 0 becomes "☑ milk", and because
                        // position 1 is a space the caret lands at 2.
                        if (Instance().Textarea().Text[start + 1] == ' ')
                        {
                            Instance().Textarea().SetSelection(start + 2);
                        }
                        else
                        {
                            Instance().Textarea().SetSelection(start + 1);
                        }

                        await Task.Delay(500);
                        Instance().Textarea().SetCursorVisible(true);
                        break;

                    case (char)9745:
                        
                        Instance().Textarea().SetCursorVisible(false);
                        Instance().Textarea().EditableText.Delete(start, start + 1);
                        Instance().Textarea().EditableText.Insert(start, "☐");

                        if (Instance().Textarea().Text[start + 1] == ' ')
                        {
                            Instance().Textarea().SetSelection(start + 2);
                        }
                        else
                        {
                            Instance().Textarea().SetSelection(start + 1);
                        }

                        await Task.Delay(500);
                        Instance().Textarea().SetCursorVisible(true);
                        break;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Refreshes the character, word and reading time labels from the current text, which first
        /// passes through Helper_String.RemoveTrailingSpaces. The reading and typing strips get the
        /// same numbers. Any exception leaves the labels as they were.
        /// </summary>
        public void UpdateStats()
        {
            try
            {
                // The text is read through Activity_Main.Instance().Content() rather than through
                // this instance's _textarea field.
                string draftContent = Activity_Main.Instance().Content().Textarea().Text;
                draftContent        = Helper_String.RemoveTrailingSpaces(draftContent);

                int chars         = Helper_String.GetNumChars(draftContent);
                _charCountInt     = chars;
                _charCount.Text   = chars.ToString();
                _charCountTyping.Text  = chars.ToString();

                int words         = Helper_String_Droid.GetNumWords(draftContent);
                _wordCount.Text   = words.ToString();
                _wordCountTyping.Text  = words.ToString();

                // Zero words shows "-" instead of a time.
                if (words == 0)
                {
                    _readingTime.Text = "-";
                }
                else
                {
                    int readTime      = Helper_String.GetReadingTime(words);

                    // A computed time of 0 shows "< 1" plus the minutes string only when there are
                    // fewer than 113 words; at 113 words or more, a 0 is raised to 1. Example: 40
                    // words with readTime 0 gives "< 1 " + minutes; 120 words with readTime 0
                    // gives "1 " + minutes.
                    if (readTime == 0 && words < 113)
                    {
                        _readingTime.Text = "< 1 " + GetString(Resource.String.minutes);
                    }
                    else
                    {
                        if (readTime == 0)
                        {
                            readTime = 1;
                        }

                        _readingTime.Text = readTime.ToString() + " ";

                        // A time of 1 uses the minutes resource and any other value uses
                        // minutes_2. For example, 3 shows "3 " followed by minutes_2.
                        if (readTime == 1)
                        {
                            _readingTime.Text += GetString(Resource.String.minutes);
                        }
                        else
                        {
                            _readingTime.Text += GetString(Resource.String.minutes_2);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return;
            }
        }




        // ========================================
        // GETTERS AND SETTERS
        // ========================================

        public static Fragment_Textarea Instance()
        {
            return _instance;
        }

        public AppCompatImageView BackToTop()
        {
            return _backtotop;
        }

        public int CharCount()
        {
            return _charCountInt;
        }

        public int CursorPosition()
        {
            return _cursorPosition;
        }

        public bool IsKeyboardUp()
        {
            return _isKeyboardUp;
        }

        /// <summary>
        /// These three checks read the panel's live state, which can differ from _overlayState
        /// while a drag is in progress.
        /// </summary>
        public bool IsOverlayAnchored()
        {
            if (_slidingPanel.GetPanelState() == SlidingUpPanelLayout.PanelState.Anchored)
            {
                return true;
            }

            return false;
        }

        public bool IsOverlayCollapsed()
        {
            if (_slidingPanel.GetPanelState()  == SlidingUpPanelLayout.PanelState.Collapsed)
            {
                return true;
            }

            return false;
        }

        public bool IsOverlayExpanded()
        {
            if (_slidingPanel.GetPanelState() == SlidingUpPanelLayout.PanelState.Expanded)
            {
                return true;
            }

            return false;
        }

        public bool IsReadOnly()
        {
            return _isReadOnly;
        }

        public bool IsTextChanged()
        {
            return _textChanged;
        }

        public bool IsToastOpen()
        {
            return _toastOpen;
        }

        public TextViewUndoRedo History()
        {
            return _history;
        }

        public int NumCharsOnFetch()
        {
            return _numCharsOnFetch;
        }

        public LinearLayout Overlay()
        {
            return _overlay;
        }

        public View OverlayHandle()
        {
            return _overlay_dragHandle;
        }

        public LinearLayout OverlayCard()
        {
            return _overlay_card;
        }

        public CustomScrollView ScrollView()
        {
            return _scrollview;
        }

        public SlidingUpPanelLayout SlidingPanel()
        {
            return _slidingPanel;
        }

        public ListView Stashed()
        {
            return _listView;
        }

        public EditText Textarea()
        {
            return _textarea;
        }




        // ========================================
        // PRIVATE METHODS
        // ========================================

        void Setup()
        {
        }

        /// <summary>
        /// Builds the stash list adapter from the database's stashed rows, but only on first use or
        /// when reset is true; otherwise it does nothing. It switches between the list and the
        /// empty-stash text. For users who are not Plus, it also shows a stash count and, after 500
        /// ms, tells Fragment_Stash whether isKennelFull() holds. It is async void, so the caller
        /// does not wait for that last step, and exceptions are swallowed.
        /// </summary>
        public async void SetAdapter(bool reset = false)
        {
            try
            {
                // Because the existing adapter is reused when reset is false, new stash rows
                // appear only after a call with reset true, which the toast's undo handler makes
                // after unstashing.
                if (reset || _recyclerAdapter == null)
                {
                    _recyclerAdapter = new RecyclerAdapter_Stashed(ViewModel_Droid.Instance().Db().selectStashed(), _recyclerView, Activity_Main.Instance());
                    _recyclerView.SetAdapter(_recyclerAdapter);

                    // Zero stashed rows hides the list and shows the empty text. For non-Plus
                    // users the count label is hidden as well.
                    if (ViewModel_Droid.Instance().Db().NumStashed() == 0)
                    {
                        _recyclerView.Visibility = ViewStates.Gone;
                        _emptyStash.Visibility = ViewStates.Visible;

                        if (!Settings_Droid.Instance().isPlusUser())
                        {
                            _stashed_count.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        _recyclerView.Visibility = ViewStates.Visible;
                        _emptyStash.Visibility   = ViewStates.Gone;

                        if (!Settings_Droid.Instance().isPlusUser())
                        {
                            _stashed_count.Visibility = ViewStates.Visible;
                            // Shown as count/limit: for example, 3 stashed rows give "3/" followed
                            // by Settings_Droid._NUM_FREE_TEXT.
                            _stashed_count.Text = ViewModel_Droid.Instance().Db().NumStashed().ToString() + "/" + Settings_Droid._NUM_FREE_TEXT.ToString();
                        }
                    }

                    if (!Settings_Droid.Instance().isPlusUser())
                    {
                        // The kennel check runs 500 ms after the adapter swap, on the fragment
                        // that Fragment_Stash.Instance() returns.
                        await Task.Delay(500);

                        if (Settings_Droid.Instance().isKennelFull())
                        {
                            Fragment_Stash.Instance().ShowKennelFull();
                        }
                        else
                        {
                            Fragment_Stash.Instance().UnshowKennelFull();
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Shows the typing strip while the keyboard is up and the reading strip otherwise, fading
        /// one out and the other in. The keyboard state and both strips are read from
        /// Activity_Main.Instance().Content().
        /// </summary>
        void SetCharStripState()
        {
            if (Activity_Main.Instance().Content().IsKeyboardUp())
            {
                Helper_Animation.fadeOut_alt(Activity_Main.Instance(), Activity_Main.Instance().Content()._charStripReading, animate: true, keepSpace: false);
                Helper_Animation.fadeIn(Activity_Main.Instance(), Activity_Main.Instance().Content()._charStripTyping);
            }
            else
            {
                Helper_Animation.fadeOut_alt(Activity_Main.Instance(), Activity_Main.Instance().Content()._charStripTyping, animate: true, keepSpace: false);
                Helper_Animation.fadeIn(Activity_Main.Instance(), Activity_Main.Instance().Content()._charStripReading);
            }
        }

        /// <summary>
        /// Stores the current SelectionStart in _cursorPosition. ApplyFormatting calls it after
        /// caret formatting, and GlobalLayoutListener calls it on layout changes.
        /// </summary>
        public void SetCursorPosition()
        {
            _cursorPosition = _textarea.SelectionStart;
        }

        public void SetNumCharsOnFetch(int numChars)
        {
            _numCharsOnFetch = numChars;
        }

        public void ResetCursorPosition()
        {
            _cursorPosition = -1;
        }

        /// <summary>
        /// Attaches every listener, and must run after SetWidgetBindings because each handler uses
        /// fields bound there. Two text listeners are added: the TextWatcher object handles list
        /// continuation, toolbar syncing and saving, and the TextChanged event updates the stats.
        /// The navigation handlers below move the caret by character, word, sentence or paragraph.
        /// When their scan fails or throws, they fall back to the start or end of the text.
        /// </summary>
        void SetEventHandlers()
        {
            // Keyboard up/down
            _textarea.ViewTreeObserver.AddOnGlobalLayoutListener(_listener = new GlobalLayoutListener());

            // Text changed
            _textarea.AddTextChangedListener(new TextWatcher(_textarea));

            // Every edit marks the draft as changed and recounts the stats. When the text is down
            // to one character or none, Helper_Keyboard.SetGravity is called on the textarea.
            _textarea.TextChanged += (a, b) =>
            {
				try
				{
                    _textChanged = true;

					Activity_Main.Instance().Content().UpdateStats();

                    if (_textarea.Text.Length <= 1)
                    {
                        Helper_Keyboard.SetGravity(Activity_Main.Instance().Content().Textarea());
                    }
				}
				catch (Exception e)
				{
				}
			};

            // A tap toggles the checkbox at the caret and lights the toolbar's style buttons.
            _textarea.Click += (a, b) =>
            {
                // ToggleCheckbox is async void and returns at its first await, so the toolbar
                // update below runs before any checkbox swap completes.
                ToggleCheckbox();
                ViewModel_Toolbar_Droid.Toolbar()?.UpdateAlpha();
            };

            _history = new TextViewUndoRedo(_textarea);

            // Overlay state changed
            _slidingPanel.PanelStateChanged += SlidingPanel_PanelStateChanged;

            // Overlay slide
            _slidingPanel.AddPanelSlideListener(new PanelSlideListener());

            // Char count nav
            _charCount_container.Click += (a, b) =>
            {
                // Moves the caret one place right. The check stops it at the end of the text,
                // where SelectionStart + 1 would exceed Length().
                try
                {
                    int nextPosition = Textarea().SelectionStart + 1;

                    if (nextPosition <= Textarea().Length())
                    {
                        Textarea().SetSelection(nextPosition);
                    }
                }
                catch (Exception e)
                {
                }
            };

            // The typing strip's character counter makes the same one-character step right as the
            // reading strip's counter.
            _charCountTyping_container.Click += (a, b) =>
            {
                try
                {
                    int nextPosition = Textarea().SelectionStart + 1;

                    if (nextPosition <= Textarea().Length())
                    {
                        Textarea().SetSelection(nextPosition);
                    }
                }
                catch (Exception e)
                {
                }
            };

            // Jumps back to the start of the previous word. It scans backwards from three places
            // before the caret for a space, '.', '!', '?' or newline that is followed by a
            // character that is neither a space nor the same character, and puts the caret just
            // after it. Example: in "one two three" with the caret at 8, the scan starts at 5,
            // finds the space at 3 followed by 't', and moves the caret to 4.
            _navigatorPrev1.Click += (a, b) =>
            {
                try
                {
                    char thisChar  = ' ';
                    char nextChar  = ' ';
                    // Starting at SelectionStart − 3 skips the separator right before a caret at a
                    // word start, so repeated taps keep moving back. With the caret at 0, 1 or 2
                    // the start index is negative, the loop body never runs and the caret stays
                    // put.
                    for (int i = Textarea().SelectionStart - 3; i >= 0; i--)
                    {
                        thisChar = Textarea().Text[i];
                        switch (thisChar)
                        {
                            case ' ':
                            case '.':
                            case '!':
                            case '?':
                            case '\n':
                                nextChar = Textarea().Text[i + 1];

                                // Runs of the same separator, such as ".." or "\n\n", are passed
                                // over because the next character must differ. A separator
                                // followed by a space is passed over as well.
                                if (nextChar != ' ' && thisChar != nextChar)
                                {
                                    Textarea().SetSelection(i + 1);
                                    return;
                                }
                                break;
                        }

                        // Reached only when no separator matched before index 0, so the caret goes
                        // to the start of the text.
                        if (i == 0)
                        {
                            Textarea().SetSelection(0);
                        }
                    }
                }
                catch
                {
                    Textarea().SetSelection(0);
                }
            };

            // Jumps back to the start of the previous sentence. The scan starts three places
            // before the caret and stops at a '.', '!', '?' or newline whose next character
            // differs from it. The caret goes after that character, or one place further when a
            // space follows. Example: "Hi. Yo. Go" with the caret at 8 starts at 5, finds the '.'
            // at 2 followed by a space, and puts the caret at 4.
            _navigatorPrev2.Click += (a, b) =>
            {
                try
                {
                    char thisChar = ' ';
                    char nextChar = ' ';
                    for (int i = Textarea().SelectionStart - 3; i >= 0; i--)
                    {
                        thisChar = Textarea().Text[i];
                        if (thisChar == '.' || thisChar == '!' || thisChar == '?' || thisChar == '\n')
                        {
                            nextChar = Textarea().Text[i + 1];

                            if (thisChar != nextChar)
                            {
                                if (nextChar == ' ')
                                {
                                    Textarea().SetSelection(i + 2);
                                }
                                else
                                {
                                    Textarea().SetSelection(i + 1);
                                }

                                return;
                            }
                        }

                        if (i == 0)
                        {
                            Textarea().SetSelection(0);
                        }
                    }
                }
                catch (Exception e)
                {
                    Textarea().SetSelection(0);
                }
            };

            // Jumps back to the start of the previous paragraph, scanning backwards from three
            // places before the caret for a pair of newlines followed by something other than a
            // newline. Example: "A\n\nB\n\nC" with the caret at 6 starts at 3, finds newlines at 1
            // and 2 with 'B' at 3, and puts the caret at 3.
            _navigatorPrev3.Click += (a, b) =>
            {
                try
                {
                    char thisChar = ' ';
                    char nextChar = ' ';
                    char thirdChar = ' ';
                    for (int i = Textarea().SelectionStart - 3; i >= 0; i--)
                    {
                        thisChar = Textarea().Text[i];
                        if (thisChar == '\n')
                        {
                            nextChar = Textarea().Text[i + 1];
                            thirdChar = Textarea().Text[i + 2];
                            if (nextChar == '\n' && thirdChar != '\n')
                            {
                                Textarea().SetSelection(i + 2);
                                return;
                            }
                        }

                        if (i == 0)
                        {
                            Textarea().SetSelection(0);
                        }
                    }
                }
                catch (Exception e)
                {
                    Textarea().SetSelection(0);
                }
            };

            // The fourth back button performs the same paragraph search as the third.
            _navigatorPrev4.Click += (a, b) =>
            {
                try
                {
                    char thisChar = ' ';
                    char nextChar = ' ';
                    char thirdChar = ' ';
                    for (int i = Textarea().SelectionStart - 3; i >= 0; i--)
                    {
                        thisChar = Textarea().Text[i];
                        if (thisChar == '\n')
                        {
                            nextChar = Textarea().Text[i + 1];
                            thirdChar = Textarea().Text[i + 2];
                            if (nextChar == '\n' && thirdChar != '\n')
                            {
                                Textarea().SetSelection(i + 2);
                                return;
                            }
                        }

                        if (i == 0)
                        {
                            Textarea().SetSelection(0);
                        }
                    }
                }
                catch (Exception e)
                {
                    Textarea().SetSelection(0);
                }
            };

            // Moves the caret one place left and stays put at position 0. On an exception, the
            // caret goes to 0.
            _wordCount_container.Click += (a, b) =>
            {
                try
                {
                    int prevPosition = Textarea().SelectionStart - 1;

                    if (prevPosition >= 0)
                    {
                        Textarea().SetSelection(prevPosition);
                    }
                }
                catch (Exception e)
                {
                    Textarea().SetSelection(0);
                }
            };

            // The typing strip's word counter also steps one place left, but on an exception it
            // sends the caret to the end of the text rather than the start.
            _wordCountTyping_container.Click += (a, b) =>
            {
                try
                {
                    int prevPosition = Textarea().SelectionStart - 1;

                    if (prevPosition >= 0)
                    {
                        Textarea().SetSelection(prevPosition);
                    }
                }
                catch (Exception e)
                {
                    Textarea().SetSelection(Textarea().Length());
                }
            };

            // Jumps forward to the start of the next word, scanning from the caret with the same
            // separator rule as the first back button. Example: "one two" with the caret at 0
            // finds the space at 3 followed by 't' and moves the caret to 4. When no separator
            // qualifies, reading index Length(), or reading one past a trailing separator, throws,
            // and the catch moves the caret to the end.
            _navigatorNext1.Click += (a, b) =>
            {
                try
                {
                    char thisChar = ' ';
                    char nextChar = ' ';
                    // The bound i <= Length() reaches one index past the last character, so the
                    // scan always ends with either a match or the exception handled below.
                    for (int i = Textarea().SelectionStart; i <= Textarea().Length(); i++)
                    {
                        thisChar = Textarea().Text[i];
                        switch (thisChar)
                        {
                            case ' ':
                            case '.':
                            case '!':
                            case '?':
                            case '\n':
                                nextChar = Textarea().Text[i + 1];

                                if (nextChar != ' ' && thisChar != nextChar)
                                {
                                    Textarea().SetSelection(i + 1);
                                    return;
                                }
                                break;
                        }

                        if (i == Textarea().Length())
                        {
                            Textarea().SetSelection(Textarea().Length());
                        }
                    }
                }
                catch
                {
                    Textarea().SetSelection(Textarea().Length());
                }
            };

            // Jumps forward to the start of the next sentence, using the same '.', '!', '?' and
            // newline rule as the second back button. Example: "Hi. Yo" with the caret at 0 finds
            // the '.' at 2 followed by a space and moves the caret to 4.
            _navigatorNext2.Click += (a, b) =>
            {
                try
                {
                    char thisChar = ' ';
                    char nextChar = ' ';
                    for (int i = Textarea().SelectionStart; i <= Textarea().Length(); i++)
                    {
                        thisChar = Textarea().Text[i];
                        if (thisChar == '.' || thisChar == '!' || thisChar == '?' || thisChar == '\n')
                        {
                            nextChar = Textarea().Text[i + 1];

                            if (thisChar != nextChar)
                            {
                                if (nextChar == ' ')
                                {
                                    Textarea().SetSelection(i + 2);
                                }
                                else
                                {
                                    Textarea().SetSelection(i + 1);
                                }

                                return;
                            }
                        }

                        if (i == Textarea().Length())
                        {
                            Textarea().SetSelection(Textarea().Length());
                        }
                    }
                }
                catch
                {
                    Textarea().SetSelection(Textarea().Length());
                }
            };

            // Jumps forward to the first character that is not a newline and follows two newlines.
            // Starting at SelectionStart + 2 keeps i − 2 at or after the caret. Example: "A\n\nB"
            // with the caret at 0 starts at 2, which is a newline, then finds 'B' at 3 after
            // newlines at 1 and 2, and moves there.
            _navigatorNext3.Click += (a, b) =>
            {
                try
                {
                    char thisChar = ' ';
                    char prevChar = ' ';
                    char prevPrevChar = ' ';
                    for (int i = Textarea().SelectionStart + 2; i <= Textarea().Length(); i++)
                    {
                        thisChar = Textarea().Text[i];
                        if (thisChar != '\n')
                        {
                            prevChar = Textarea().Text[i - 1];
                            prevPrevChar = Textarea().Text[i - 2];
                            if (prevChar == '\n' && prevPrevChar == '\n')
                            {
                                Textarea().SetSelection(i);
                                return;
                            }
                        }

                        if (i == Textarea().Length())
                        {
                            Textarea().SetSelection(Textarea().Length());
                        }
                    }
                }
                catch
                {
                    Textarea().SetSelection(Textarea().Length());
                }
            };

            // The fourth forward button performs the same paragraph search as the third.
            _navigatorNext4.Click += (a, b) =>
            {
                try
                {
                    char thisChar = ' ';
                    char prevChar = ' ';
                    char prevPrevChar = ' ';
                    for (int i = Textarea().SelectionStart + 2; i <= Textarea().Length(); i++)
                    {
                        thisChar = Textarea().Text[i];
                        if (thisChar != '\n')
                        {
                            prevChar = Textarea().Text[i - 1];
                            prevPrevChar = Textarea().Text[i - 2];
                            if (prevChar == '\n' && prevPrevChar == '\n')
                            {
                                Textarea().SetSelection(i);
                                return;
                            }
                        }

                        if (i == Textarea().Length())
                        {
                            Textarea().SetSelection(Textarea().Length());
                        }
                    }
                }
                catch
                {
                    Textarea().SetSelection(Textarea().Length());
                }
            };

            // Tapping the toast undoes one step if the history allows it and refreshes the
            // toolbar's paste, redo and undo alphas. If the main activity's last action was
            // "stash", Db().unstash() is called and the adapter is rebuilt with reset true.
            // ResetLastAction is called in every case that does not throw.
            _toast.Click += (a, b) =>
            {
                try
                {
                    if (_history.getCanUndo())
                    {
                        _history.undo();

                        if (ViewModel_Toolbar_Droid.Toolbar() != null)
                        {
                            ViewModel_Toolbar_Droid.Toolbar().UpdatePasteRedoUndoAlphas();
                        }
                    }

                    if (Activity_Main.Instance().LastAction() == "stash")
                    {
                        ViewModel_Droid.Instance().Db().unstash();
                        SetAdapter(true);
                    }

                    Activity_Main.Instance().ResetLastAction();
                }
                catch (Exception e)
                {
                }
            };

            // Switches the view pager to page 0 with animation, then asks the settings fragment to
            // show its settings.
            _settings_link.Click += (a, b) =>
            {
                Activity_Main.Instance().ViewPager().SetCurrentItem(0, true);
                Fragment_Settings.Instance().ShowSettings();
            };
        }

        /// <summary>
        /// Applies keyboard-up or keyboard-down effects to the overlay, once per change. Repeated
        /// calls with the same value return immediately, which lets GlobalLayoutListener call it on
        /// every height change. The field is updated before the 100 ms await, so IsKeyboardUp()
        /// already reports the new state while the panel is still enabled.
        /// </summary>
        public async void SetKeyboardUpStatus(bool isUp)
        {
            if (_isKeyboardUp == isUp)
            {
                return;
            }

            _isKeyboardUp = isUp;

            if (_isKeyboardUp)
            {
                // Keyboard up makes the overlay fully transparent unless the overlay setting is
                // "open" or "openTyping", which keep it visible while typing. The drag handle is
                // hidden in either case.
                if (!Settings_Droid.Instance().OverlayVisibility().Equals("open") && !Settings_Droid.Instance().OverlayVisibility().Equals("openTyping"))
                {
                    _overlay.Alpha = 0;
                }

                _overlay_dragHandle.Visibility = ViewStates.Invisible;

                // The panel is disabled 100 ms after the keyboard comes up; because the method is
                // async void, it has already returned to its caller by then.
                await Task.Delay(100);

                if (_slidingPanel.Enabled)
                {
                    _slidingPanel.Enabled = false;
                }
            }
            else
            {
                // Keyboard down always restores full opacity.
                if (_overlay.Alpha != 1)
                {
                    _overlay.Alpha = 1;
                }

                // The panel is re-enabled when not sniffing, or when read-only regardless of
                // sniffing. The drag handle returns only when not sniffing.
                if (!ViewModel.Instance().IsSniffing() || _isReadOnly)
                {
                    if (!_slidingPanel.Enabled)
                    {
                        _slidingPanel.Enabled = true;
                    }
                }

                if (_overlay_dragHandle.Visibility != ViewStates.Visible && !ViewModel.Instance().IsSniffing())
                {
                    _overlay_dragHandle.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Writes straight to the main activity's _lastAction field, which the toast handler reads
        /// through LastAction().
        /// </summary>
        public void SetLastAction(string action)
        {
            Activity_Main.Instance()._lastAction = action;
        }

        /// <summary>
        /// Settles the panel after a keyboard change and leaves an expanded panel alone. With the
        /// keyboard down it anchors for "open" or "openReading"; with the keyboard up it anchors
        /// for "open" or "openTyping". Every other setting value collapses it.
        /// </summary>
        void SetOverlayAnchorStatus()
        {
            if (!IsOverlayExpanded())
            {
                if (!_isKeyboardUp)
                {
                    if (Settings_Droid.Instance().OverlayVisibility() == "open" ||
                        Settings_Droid.Instance().OverlayVisibility() == "openReading")
                    {
                        AnchorOverlay();
                    }
                    else
                    {
                        CollapseOverlay();
                    }
                }
                else
                {
                    if (Settings_Droid.Instance().OverlayVisibility() == "open" ||
                        Settings_Droid.Instance().OverlayVisibility() == "openTyping")
                    {
                        AnchorOverlay();
                    }
                    else
                    {
                        CollapseOverlay();
                    }
                }
            }
        }

        /// <summary>
        /// Locks editing: disables the textarea and paging, hides the FAB children at index 0 and
        /// 4, and shows the main activity's transient bar. The _isReadOnly flag also changes how
        /// the panel handler and SetKeyboardUpStatus behave.
        /// </summary>
        public void SetReadOnly()
        {
            _isReadOnly = true;

            _textarea.Enabled = false;
            Activity_Main.Instance().ViewPager().SetPagingEnabled(false);

            Activity_Main.Instance().FAB().GetChildAt(0).Visibility = ViewStates.Gone;
            Activity_Main.Instance().FAB().GetChildAt(4).Visibility = ViewStates.Gone;

            Activity_Main.Instance().ShowTransientBar();
        }

        /// <summary>
        /// Reverses SetReadOnly, then shows the toolbar for Plus users or the ad for everyone else.
        /// </summary>
        public void UnsetReadOnly()
        {
            _isReadOnly = false;

            _textarea.Enabled = true;
            Activity_Main.Instance().ViewPager().SetPagingEnabled(true);

            Activity_Main.Instance().FAB().GetChildAt(0).Visibility = ViewStates.Visible;
            Activity_Main.Instance().FAB().GetChildAt(4).Visibility = ViewStates.Visible;

            if (Settings_Droid.Instance().isPlusUser())
            {
                Activity_Main.Instance().ShowToolbar();
            }
            else
            {
                Activity_Main.Instance().ShowAd();
            }
        }

        /// <summary>
        /// Applies the setting as a size in dp. If reading or applying the setting throws, the old
        /// size stays.
        /// </summary>
        void SetTextSize()
        {
            try
            {
                _textarea.SetTextSize(ComplexUnitType.Dip, (float)Settings_Droid.Instance().TextSize());
            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// Applies the typeface from settings. A failure keeps the previous typeface.
        /// </summary>
        void SetTypeface()
        {
            try
            {
                _textarea.Typeface = Settings_Droid.Instance().Typeface();
            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// Binds every widget field, adapts the strips to language and screen density, loads the
        /// draft, and focuses the textarea. It then applies startup settings for the keyboard,
        /// caret position, overlay state, typeface and size. All of this happens before the single
        /// await, so the fields are set by the time it returns to OnCreateView; only the bottom bar
        /// colour is applied 100 ms later. An exception in the outer try stops the remaining steps
        /// without any report.
        /// </summary>
        async void SetWidgetBindings()
        {
            try
            {
                // Declarations

                _slidingPanel                   = _view.FindViewById<SlidingUpPanelLayout>(Resource.Id.sliding_panel);
                // Sets the panel's anchored position to 0.12 of its range.
                _slidingPanel.AnchorPoint       = 0.12f;

                _overlay                        = _view.FindViewById<LinearLayout>(Resource.Id.overlay);
                _overlay_card                   = _view.FindViewById<LinearLayout>(Resource.Id.overlay_card);
                _overlay_card_container         = _view.FindViewById<CardView>(Resource.Id.overlay_card_container);
                _root                           = _view.FindViewById<RelativeLayout>(Resource.Id.root);
                _scrollview                     = _view.FindViewById<CustomScrollView>(Resource.Id.textarea_scrollview);
                _overlay_dragHandle             = _view.FindViewById<View>(Resource.Id.overlay_drag_handle);
                _quickActions                   = _view.FindViewById<LinearLayout>(Resource.Id.textarea_quickActions);
                _quickSettings                  = _view.FindViewById<LinearLayout>(Resource.Id.textarea_quickSettings);
                _stashed_header                 = _view.FindViewById<LinearLayout>(Resource.Id.stashed_header);
                _toast                          = _view.FindViewById<LinearLayout>(Resource.Id.textarea_toast);
                _settings_link                  = _view.FindViewById<LinearLayout>(Resource.Id.textarea_settings_link);

                _charStripReading               = _view.FindViewById<LinearLayout>(Resource.Id.char_strip_reading);
                _charStripTyping                = _view.FindViewById<LinearLayout>(Resource.Id.char_strip_typing);
                _charCount                      = _view.FindViewById<TextView>    (Resource.Id.char_strip_count_reading);
                _charCountTyping                = _view.FindViewById<TextView>    (Resource.Id.char_strip_count_typing);
                _charsLabel                     = _view.FindViewById<TextView>    (Resource.Id.char_strip_label_reading);
                _charCount_container            = _view.FindViewById<LinearLayout>(Resource.Id.char_strip_count_reading_container);
                _charCountTyping_container      = _view.FindViewById<LinearLayout>(Resource.Id.char_strip_count_typing_container);
                _charPrevNav_container          = _view.FindViewById<LinearLayout>(Resource.Id.char_strip_prevnav);
                _charNextNav_container          = _view.FindViewById<LinearLayout>(Resource.Id.char_strip_nextnav);
                _navigatorPrev1                 = _view.FindViewById<TextView>    (Resource.Id.char_strip_prevnav_1);
                _navigatorPrev2                 = _view.FindViewById<TextView>    (Resource.Id.char_strip_prevnav_2);
                _navigatorPrev3                 = _view.FindViewById<TextView>    (Resource.Id.char_strip_prevnav_3);
                _navigatorPrev4                 = _view.FindViewById<AppCompatImageView>(Resource.Id.char_strip_prevnav_4);
                _navigatorNext1                 = _view.FindViewById<TextView>    (Resource.Id.char_strip_nextnav_1);
                _navigatorNext2                 = _view.FindViewById<TextView>    (Resource.Id.char_strip_nextnav_2);
                _navigatorNext3                 = _view.FindViewById<TextView>    (Resource.Id.char_strip_nextnav_3);
                _navigatorNext4                 = _view.FindViewById<AppCompatImageView>(Resource.Id.char_strip_nextnav_4);

                _emptyStash                     = _view.FindViewById<TextView>    (Resource.Id.stashed_empty_text);

                _readingTime_container          = _view.FindViewById<LinearLayout>(Resource.Id.textarea_readingTime_container);
                _readingTime                    = _view.FindViewById<TextView>    (Resource.Id.textarea_readingTime);

                _stashed_header                 = _view.FindViewById<LinearLayout>(Resource.Id.stashed_header);
                _wordsLabel                     = _view.FindViewById<TextView>    (Resource.Id.char_strip_label_typing);
                _wordCount                      = _view.FindViewById<TextView>    (Resource.Id.word_strip_wordcount_reading);
                _wordCountTyping                = _view.FindViewById<TextView>    (Resource.Id.word_strip_wordcount_typing);
                _wordCount_container            = _view.FindViewById<LinearLayout>(Resource.Id.word_strip_wordcount_container_reading);
                _wordCountTyping_container      = _view.FindViewById<LinearLayout>(Resource.Id.word_strip_wordcount_container_typing);

                // When GetLanguage returns "zh", the word counters are removed from both strips.
                // The typing character counter gets layout weight 100 and centred contents, so it
                // takes the freed width.
                if (ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "zh")
                {
                    // Words not needed for Chinese so remove from UI
                    _wordCount_container.Visibility  = ViewStates.Gone;
                    _wordCountTyping_container.Visibility = ViewStates.Gone;

                    _charCountTyping_container.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 100f);
                    _charCountTyping_container.SetGravity(GravityFlags.Center);
                }

                // Sizing tiers, checked in this order. DisplayBardiDensity below 140 splits
                // further by DisplayDensity: at 3.375 or more, arrow margins are removed, labels
                // are 7 dp, typing counts 9 dp and nav text 10 dp; at 3.125 or more, margins are
                // cut to a quarter, labels are 8 dp and nav text 10 dp; below that, margins are
                // quartered, labels are 8 dp and nav text 9 dp. Below 150, margins are quartered,
                // labels are 8 dp and nav text 9 dp. Below 160, only the margins are quartered.
                // Failures are swallowed so that binding continues.
                try
                {
                    if (Helper_Layout.DisplayBardiDensity() < 140)
                    {
                        if (Helper_Layout.DisplayDensity() >= 3.375)
                        {
                            // Remove side margins of the arrows
                            var layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            layout.SetMargins(0, 0, 0, 0);
                            _charPrevNav_container.LayoutParameters = layout;

                            var layout2 = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            layout2.SetMargins(0, 0, 0, 0);
                            _charNextNav_container.LayoutParameters = layout2;

                            _charsLabel.SetTextSize(ComplexUnitType.Dip, 7);
                            _wordsLabel.SetTextSize(ComplexUnitType.Dip, 7);
      
                            _charCountTyping.SetTextSize(ComplexUnitType.Dip, 9);
                            _wordCountTyping.SetTextSize(ComplexUnitType.Dip, 9);

                            _navigatorPrev1.SetTextSize(ComplexUnitType.Dip, 10);
                            _navigatorPrev2.SetTextSize(ComplexUnitType.Dip, 10);
                            _navigatorPrev3.SetTextSize(ComplexUnitType.Dip, 10);
                            _navigatorNext1.SetTextSize(ComplexUnitType.Dip, 10);
                            _navigatorNext2.SetTextSize(ComplexUnitType.Dip, 10);
                            _navigatorNext3.SetTextSize(ComplexUnitType.Dip, 10);
                        }
                        else if (Helper_Layout.DisplayDensity() >= 3.125)
                        {
                            // Reduce side margins of the arrows
                            var layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            // The new params keep only a quarter of the existing left margin,
                            // using integer division: for example, 16 pixels becomes 4 and 10
                            // becomes 2.
                            layout.SetMargins(((LinearLayout.LayoutParams)_charPrevNav_container.LayoutParameters).LeftMargin / 4, 0, 0, 0);
                            _charPrevNav_container.LayoutParameters = layout;

                            var layout2 = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            layout2.SetMargins(0, 0, ((LinearLayout.LayoutParams)_charNextNav_container.LayoutParameters).RightMargin / 4, 0);
                            _charNextNav_container.LayoutParameters = layout2;

                            _charsLabel.SetTextSize(ComplexUnitType.Dip, 8);
                            _wordsLabel.SetTextSize(ComplexUnitType.Dip, 8);

                            _navigatorPrev1.SetTextSize(ComplexUnitType.Dip, 10);
                            _navigatorPrev2.SetTextSize(ComplexUnitType.Dip, 10);
                            _navigatorPrev3.SetTextSize(ComplexUnitType.Dip, 10);
                            _navigatorNext1.SetTextSize(ComplexUnitType.Dip, 10);
                            _navigatorNext2.SetTextSize(ComplexUnitType.Dip, 10);
                            _navigatorNext3.SetTextSize(ComplexUnitType.Dip, 10);
                        }
                        else
                        {
                            var layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            layout.SetMargins(((LinearLayout.LayoutParams)_charPrevNav_container.LayoutParameters).LeftMargin / 4, 0, 0, 0);
                            _charPrevNav_container.LayoutParameters = layout;

                            var layout2 = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            layout2.SetMargins(0, 0, ((LinearLayout.LayoutParams)_charNextNav_container.LayoutParameters).RightMargin / 4, 0);
                            _charNextNav_container.LayoutParameters = layout2;

                            _charsLabel.SetTextSize(ComplexUnitType.Dip, 8);
                            _wordsLabel.SetTextSize(ComplexUnitType.Dip, 8);

                            _navigatorPrev1.SetTextSize(ComplexUnitType.Dip, 9);
                            _navigatorPrev2.SetTextSize(ComplexUnitType.Dip, 9);
                            _navigatorPrev3.SetTextSize(ComplexUnitType.Dip, 9);
                            _navigatorNext1.SetTextSize(ComplexUnitType.Dip, 9);
                            _navigatorNext2.SetTextSize(ComplexUnitType.Dip, 9);
                            _navigatorNext3.SetTextSize(ComplexUnitType.Dip, 9);
                        }
                    }
                    else if (Helper_Layout.DisplayBardiDensity() < 150)
                    {
                        var layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        layout.SetMargins(((LinearLayout.LayoutParams)_charPrevNav_container.LayoutParameters).LeftMargin / 4, 0, 0, 0);
                        _charPrevNav_container.LayoutParameters = layout;

                        var layout2 = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        layout2.SetMargins(0, 0, ((LinearLayout.LayoutParams)_charNextNav_container.LayoutParameters).RightMargin / 4, 0);
                        _charNextNav_container.LayoutParameters = layout2;

                        _charsLabel.SetTextSize(ComplexUnitType.Dip, 8);
                        _wordsLabel.SetTextSize(ComplexUnitType.Dip, 8);

                        _navigatorPrev1.SetTextSize(ComplexUnitType.Dip, 9);
                        _navigatorPrev2.SetTextSize(ComplexUnitType.Dip, 9);
                        _navigatorPrev3.SetTextSize(ComplexUnitType.Dip, 9);
                        _navigatorNext1.SetTextSize(ComplexUnitType.Dip, 9);
                        _navigatorNext2.SetTextSize(ComplexUnitType.Dip, 9);
                        _navigatorNext3.SetTextSize(ComplexUnitType.Dip, 9);
                    }
                    else
                    {
                        if (Helper_Layout.DisplayBardiDensity() < 160)
                        {
                            var layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            layout.SetMargins(((LinearLayout.LayoutParams)_charPrevNav_container.LayoutParameters).LeftMargin / 4, 0, 0, 0);
                            _charPrevNav_container.LayoutParameters = layout;

                            var layout2 = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            layout2.SetMargins(0, 0, ((LinearLayout.LayoutParams)_charNextNav_container.LayoutParameters).RightMargin / 4, 0);
                            _charNextNav_container.LayoutParameters = layout2;
                        }

                        // At 150 and above, the labels shrink to 8 dp only when either label's
                        // text is longer than five characters.
                        if (_charsLabel.Text.Length > 5 || _wordsLabel.Text.Length > 5)
                        {
                            // e.g. Russian CHARS/WORDS
                            _charsLabel.SetTextSize(ComplexUnitType.Dip, 8);
                            _wordsLabel.SetTextSize(ComplexUnitType.Dip, 8);
                        }
                    }
                }
                catch (Exception e)
                {
                }
                
                _stashed                        = _view.FindViewById<AppCompatImageView>(Resource.Id.textarea_stashed);
                _stashed_label                  = _view.FindViewById<TextView>(Resource.Id.textarea_stashed_label);
                _stashed_count                  = _view.FindViewById<TextView>(Resource.Id.stashed_count);
                // The stash list scrolls horizontally and caches up to 100 off-screen item views.
                // HasFixedSize tells the RecyclerView that content changes do not alter its own
                // size.
                _recyclerView                   = _view.FindViewById<RecyclerView>(Resource.Id.recyclerview);
                _recyclerView.NestedScrollingEnabled = true;
                _recyclerView.HasFixedSize = true;
                _recyclerView.SetItemViewCacheSize(100);
                _recyclerLayoutManager = new LinearLayoutManager(Activity_Main.Instance(), LinearLayoutManager.Horizontal, false);
                _recyclerView.SetLayoutManager(_recyclerLayoutManager);
                
                // The textarea is bound only here, after the strips, so no code above this line
                // can use _textarea.
                _textarea                       = _view.FindViewById<EditText>(Resource.Id.textarea);

                // UpdateStats runs after this draft load, and the caret and overlay settings below
                // are applied after it as well.
                ViewModel_Droid.Instance().DraftHandler().Load();

                // Hide progress bar and show UI
                Activity_Main.Instance().ProgressBar().Visibility = ViewStates.Gone;
                // Hides the progress bar, fades the FAB in and flashes the textarea.
                Helper_Animation.fadeInSlow_alt(Activity_Main.Instance(), Activity_Main.Instance().FAB());
                Helper_Animation.flashSlow(Activity_Main.Instance(), _textarea);

                Activity_Main.Instance().Content().UpdateStats();

                // Set focus to textarea
                try
                {
                    _textarea.RequestFocus();
                    _textarea.SetCursorVisible(true);

                    // Bottom padding in pixels: 265, or 315 when the overlay visibility setting is
                    // anything other than "minimised".
                    int bottomPadding = 265;

                    if (!Settings_Droid.Instance().OverlayVisibility().Equals("minimised"))
                    {
                        bottomPadding += 50;
                    }

                    _textarea.SetPadding(_textarea.PaddingLeft, _textarea.PaddingTop, _textarea.PaddingRight, bottomPadding);
                }
                catch (Exception e)
                {
                }

                // Set keyboard up if required
                if (!Activity_Main._recreated)
                {
                    // The keyboard opens at startup only when the StartupKeyboard setting is on
                    // and the activity was not recreated.
                    if (Settings_Droid.Instance().StartupKeyboard())
                    {
                        Helper_Keyboard.ShowKeyboard(_textarea);
                    }
                }

                // Set startup cursor position
                try
                {
                    // "resume" restores the saved caret, "top" goes to 0, and any other value
                    // leaves the selection where loading put it. A saved caret beyond the loaded
                    // text makes SetSelection throw, and the catch falls back to 0.
                    if (Settings_Droid.Instance().StartupTypeFrom() == "resume")
                    {
                        _textarea.SetSelection(Settings_Droid.Instance().CaretPosition());
                    }
                    else if (Settings_Droid.Instance().StartupTypeFrom() == "top")
                    {
                        _textarea.SetSelection(0);
                    }
                }
                catch (Exception e)
                {
                    _textarea.SetSelection(0);
                }

                // Set overlay anchor status
                try
                {
                    // Initial overlay state: anchored for "open", for "openReading" with the
                    // keyboard down, or for "openTyping" with the keyboard up; collapsed
                    // otherwise.
                    if (Settings_Droid.Instance().OverlayVisibility().Equals("open") ||
                       (Settings_Droid.Instance().OverlayVisibility().Equals("openReading") && IsKeyboardUp() == false) ||
                       (Settings_Droid.Instance().OverlayVisibility().Equals("openTyping") && IsKeyboardUp() == true))
                    {
                        AnchorOverlay();
                    }
                    else
                    {
                        CollapseOverlay();
                    }
                }
                catch (Exception e)
                {
                }

                // Set type options from settings
                SetTypeface();
                SetTextSize();

                // The method returns to OnCreateView here, and the colour below is applied after
                // 100 ms.
                await Task.Delay(100);

                try
                {
                    Activity_Main.Instance().BottomBar().SetBackgroundColor(Convertor_Colour_Droid.convert(Helper_Colour_Droid.GetBackground("much_less")));
                }
                catch (Exception e)
                {
                }
            }
            catch (Exception e)
            {
            }
        }




        /// <summary>
        /// Empty slide listener registered on the panel. State changes are handled through the
        /// PanelStateChanged event instead.
        /// </summary>
        private class PanelSlideListener : Java.Lang.Object, SlidingUpPanelLayout.IPanelSlideListener
        {
            public void OnPanelSlide(View panel, float slideOffset)
            {
                
            }

            public void OnPanelStateChanged(View panel, SlidingUpPanelLayout.PanelState previousState, SlidingUpPanelLayout.PanelState newState)
            {
                
            }
        }

        /// <summary>
        /// Watches every edit to the textarea. OnTextChanged works out any change to make, keeping
        /// the new text in _sBuilder and the caret in _selectionStart, and AfterTextChanged applies
        /// it with SetText. The _editing flag keeps that SetText from being handled again by
        /// AfterTextChanged. INoCopySpan is Android's marker that stops a watcher attached as a
        /// span from being copied along with the text.
        /// </summary>
        public class TextWatcher : Java.Lang.Object, ITextWatcher, INoCopySpan
        {
            /// <summary>
            /// Time of the last list-continuation attempt; list handling is skipped within 50 ms of
            /// it. These timestamps are static, so every watcher instance shares them.
            /// </summary>
            public static DateTime _lastAutoMagic;
            /// <summary>
            /// Written by BeginList. For 100 ms afterwards, automatic marker insertion is skipped.
            /// </summary>
            public static DateTime _lastListAddedViaToolbar;
            public static DateTime _lastFetch;
            /// <summary>
            /// Written by ApplyFormatting when a selection gets a new span.
            /// </summary>
            public static DateTime _lastStyleChange;

            /// <summary>
            /// Characters that start bullet or checkbox lines. If any line begins with one of them,
            /// list handling is switched on.
            /// </summary>
            char[] _listMarkers = { '*', '-', '•', (char)9744, (char)9745 };  // •☐☑

            /// <summary>
            /// True only while AfterTextChanged runs. A nested call during its SetText skips all
            /// work.
            /// </summary>
            bool        _editing;
            bool        _magicShowActive;           // Used to prevent multiple threads triggering magic
            DateTime    _lastDbUpdate;
            /// <summary>
            /// Both start at −1, so the first edit always syncs the toolbar with the spans. After
            /// each edit they hold the caret position and text length.
            /// </summary>
            int         _lastSelectionStart = -1;
            int         _lastLength = -1;
            /// <summary>
            /// The character at the change start before the edit, captured only when start &gt; 0.
            /// For a deletion, it is the first removed character.
            /// </summary>
            char        _previousChar;
            int         _previousLength;
            /// <summary>
            /// Replacement text waiting for AfterTextChanged; null when there is nothing to apply.
            /// </summary>
            SpannableStringBuilder _sBuilder;
            /// <summary>
            /// Caret position to restore after the pending text is set.
            /// </summary>
            int         _selectionStart;
            EditText    _textView;

            public TextWatcher(EditText editText)
            {
                _textView = editText;
            }

            /// <summary>
            /// Applies the pending builder if OnTextChanged produced one, disposes it and restores
            /// the caret. It then removes underline spans at the caret when the toolbar's underline
            /// is off, and finally saves the draft at most once per 10 ms. Example: edits at 0 ms,
            /// 6 ms and 15 ms save at 0 and 15 only.
            /// </summary>
            public void AfterTextChanged(IEditable s)
            {
                try
                {
                    if (s.Length() >= 0 && !_editing)
                    {
                        // Set before SetText because SetText fires the text listeners again; the
                        // nested AfterTextChanged then sees the flag and returns.
                        _editing = true;

                        if (_sBuilder != null)
                        {
                            // Setting the text may throw on some devices, so a failure is ignored
                            try
                            {
                                this._textView.SetText(_sBuilder, TextView.BufferType.Normal);
                            }
                            catch (Exception e)
                            {
                                // Ignore text change if it fails
                            }

                            // Disposing the builder releases its Java peer, and clearing the field
                            // stops the next edit from applying the same text again.
                            _sBuilder.Dispose();
                            _sBuilder = null;

                            try
                            {
                                // The caret chosen in OnTextChanged is applied after SetText. An
                                // out-of-range value is ignored by the catch.
                                this._textView.SetSelection(_selectionStart);
                            }
                            catch (Exception e)
                            {
                            }
                        }

                        // Remove underline but no other toolbar stuff
                        RemoveUnderline();

                        // Update db at most every 10ms
                        // Draft saves are throttled to one per 10 ms window.
                        if (DateTime.Now.Subtract(_lastDbUpdate).TotalMilliseconds > 10)
                        {
                            ViewModel_Droid.Instance().DraftHandler().Update();
                            _lastDbUpdate = DateTime.Now;
                        }

                        _editing = false;
                    }
                }
                catch (Exception e)
                {
                    return;
                }
            }

            /// <summary>
            /// Captures the pre-edit length and, when start &gt; 0, the character at start, for
            /// OnTextChanged to use.
            /// </summary>
            public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
            {
                _previousLength = s.Length();

                try
                {
                    if (start > 0)
                    {
                        _previousChar = s.CharAt(start);
                    }
                }
                catch (Exception e)
                {
                }
            }

            /// <summary>
            /// Runs on every edit and returns at once for changes whose replaced range reaches the
            /// end of the new text, such as deleting the last character. Otherwise it syncs the
            /// toolbar's style toggles with the spans at the edit point when the caret has jumped,
            /// and turns a typed "[]" into an unchecked box. When the text contains list lines, it
            /// continues or renumbers lists by preparing a builder for AfterTextChanged. A large
            /// paste into an empty draft sends the caret to the top. All exceptions are swallowed.
            /// </summary>
            public async void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
            {
                try
                {
                    // Example: typing 'c' at the end of "ab" gives start 2, before 0 and length 3,
                    // so processing continues. Deleting that 'c' gives start 2, before 1 and
                    // length 2, which returns here.
                    if (s.Length() <= start + before)
                    {
                        return;
                    }
                    else
                    {
                        // Continue
                        Adapter_Toolbar.Instance().Reset();

                        // Sync toolbar settings with the spans when the cursor has moved
                        if (_lastSelectionStart < 0 || _textView.SelectionStart - _lastSelectionStart > 1 || _textView.SelectionStart - _lastSelectionStart < -1 || s.Length() < _lastLength)
                        {
                            // The sync runs on the first edit, when the caret has moved by more
                            // than one place since the last edit, or when the text got shorter.
                            // Plain typing moves the caret by 1 and skips it; tapping elsewhere
                            // and then typing triggers it. For each style, a toolbar toggle that
                            // is on while the character at start has no matching span is toggled,
                            // and so is one that is off while such a span is present.
                            if (ViewModel_Toolbar_Droid.Toolbar() != null)
                            {
                                // Is bold?
                                if (ViewModel_Toolbar_Droid.Toolbar().IsBold())
                                {
                                    // Only the one character from start to start + 1 is examined.
                                    Java.Lang.Object[] spans = _textView.EditableText.GetSpans(start, start + 1, Java.Lang.Class.FromType(typeof(StyleSpan)));
                                    if (spans.Length == 0)
                                    {
                                        Adapter_Toolbar.Instance().Toolbar().ToggleBold();
                                    }
                                    else
                                    {
                                        bool boldSpanFound = false;

                                        for (int i = 0; i < spans.Length; i++)
                                        {
                                            if (((StyleSpan)spans[i]).Style == TypefaceStyle.Bold)
                                            {
                                                boldSpanFound = true;
                                                break;
                                            }
                                        }

                                        if (!boldSpanFound)
                                        {
                                            Adapter_Toolbar.Instance().Toolbar().ToggleBold();
                                        }
                                    }
                                }
                                else
                                {
                                    // Remove span if applied to new characters
                                    Java.Lang.Object[] spans = _textView.EditableText.GetSpans(start, start + 1, Java.Lang.Class.FromType(typeof(StyleSpan)));
                                    // Toolbar bold is off but the character carries a bold span,
                                    // so the toggle is called to follow the text.
                                    if (spans.Length > 0)
                                    {
                                        for (int i = 0; i < spans.Length; i++)
                                        {
                                            if (((StyleSpan)spans[i]).Style == TypefaceStyle.Bold)
                                            {
                                                Adapter_Toolbar.Instance().Toolbar().ToggleBold();
                                                break;
                                            }
                                        }
                                    }
                                }

                                // Is italic?
                                if (ViewModel_Toolbar_Droid.Toolbar().IsItalic())
                                {
                                    // Italic, strikethrough and underline below repeat the bold
                                    // check with their own span kinds.
                                    Java.Lang.Object[] spans = _textView.EditableText.GetSpans(start, start + 1, Java.Lang.Class.FromType(typeof(StyleSpan)));
                                    if (spans.Length == 0)
                                    {
                                        Adapter_Toolbar.Instance().Toolbar().ToggleItalic();
                                    }
                                    else
                                    {
                                        bool italicSpanFound = false;

                                        for (int i = 0; i < spans.Length; i++)
                                        {
                                            if (((StyleSpan)spans[i]).Style == TypefaceStyle.Italic)
                                            {
                                                italicSpanFound = true;
                                                break;
                                            }
                                        }

                                        if (!italicSpanFound)
                                        {
                                            Adapter_Toolbar.Instance().Toolbar().ToggleItalic();
                                        }
                                    }
                                }
                                else
                                {
                                    // Remove span if applied to new characters
                                    Java.Lang.Object[] spans = _textView.EditableText.GetSpans(start, start + 1, Java.Lang.Class.FromType(typeof(StyleSpan)));
                                    if (spans.Length > 0)
                                    {
                                        for (int i = 0; i < spans.Length; i++)
                                        {
                                            if (((StyleSpan)spans[i]).Style == TypefaceStyle.Italic)
                                            {
                                                Adapter_Toolbar.Instance().Toolbar().ToggleItalic();
                                                break;
                                            }
                                        }
                                    }
                                }

                                // Is strikethrough?
                                if (ViewModel_Toolbar_Droid.Toolbar().IsStrikethrough())
                                {
                                    Java.Lang.Object[] spans = _textView.EditableText.GetSpans(start, start + 1, Java.Lang.Class.FromType(typeof(StrikethroughSpan)));
                                    if (spans.Length == 0)
                                    {
                                        Adapter_Toolbar.Instance().Toolbar().ToggleStrikethrough();
                                    }
                                    else
                                    {
                                        bool strikethroughSpanFound = false;

                                        for (int i = 0; i < spans.Length; i++)
                                        {
                                            if (spans[i] is StrikethroughSpan)
                                            {
                                                strikethroughSpanFound = true;
                                                break;
                                            }
                                        }

                                        if (!strikethroughSpanFound)
                                        {
                                            Adapter_Toolbar.Instance().Toolbar().ToggleStrikethrough();
                                        }
                                    }
                                }
                                else
                                {
                                    // Remove span if applied to new characters
                                    Java.Lang.Object[] spans = _textView.EditableText.GetSpans(start, start + 1, Java.Lang.Class.FromType(typeof(StrikethroughSpan)));
                                    if (spans.Length > 0)
                                    {
                                        for (int i = 0; i < spans.Length; i++)
                                        {
                                            if (spans[i] is StrikethroughSpan)
                                            {
                                                Adapter_Toolbar.Instance().Toolbar().ToggleStrikethrough();
                                                break;
                                            }
                                        }
                                    }
                                }

                                // Is underline?
                                if (ViewModel_Toolbar_Droid.Toolbar().IsUnderline())
                                {
                                    Java.Lang.Object[] spans = _textView.EditableText.GetSpans(start, start + 1, Java.Lang.Class.FromType(typeof(UnderlineSpan)));
                                    if (start != 0)  // Avoids underlining the very first character as the editor starts up
                                    {
                                        if (spans.Length == 0)
                                        {
                                            Adapter_Toolbar.Instance().Toolbar().ToggleUnderline();
                                        }
                                        else
                                        {
                                            bool underlineSpanFound = false;

                                            for (int i = 0; i < spans.Length; i++)
                                            {
                                                if (spans[i] is UnderlineSpan)
                                                {
                                                    underlineSpanFound = true;
                                                    break;
                                                }
                                            }

                                            if (!underlineSpanFound)
                                            {
                                                Adapter_Toolbar.Instance().Toolbar().ToggleUnderline();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Remove span if applied to new characters
                                    Java.Lang.Object[] spans = _textView.EditableText.GetSpans(start, start + 1, Java.Lang.Class.FromType(typeof(UnderlineSpan)));
                                    if (spans.Length > 0)
                                    {
                                        for (int i = 0; i < spans.Length; i++)
                                        {
                                            if (spans[i] is UnderlineSpan)
                                            {
                                                int spanStart = _textView.EditableText.GetSpanStart(spans[i]);
                                                if (spanStart == start)  // Do not move span when typing directly before an underlined section since new characters will attach themselves
                                                {
                                                    break;
                                                }

                                                Adapter_Toolbar.Instance().Toolbar().ToggleUnderline();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Recorded after the sync, so the next edit compares against this caret
                        // and length.
                        _lastSelectionStart = _textView.SelectionStart;
                        _lastLength         = s.Length();

                        if (s.Length() <= start + before)  // Happens when deleting stuff
                        {
                            return;
                        }

                        // The first character inserted by this edit. For plain typing, before is 0
                        // and this is the typed character.
                        char typedChar = s.CharAt(start + before);

                        // [] to ☐
                        try
                        {
                            // A '[' followed by a typed ']' becomes an unchecked box and a space.
                            // Example: with '[' at 4 and ']' typed at 5, positions 4 and 5 are
                            // replaced by the two new characters and the caret goes to 6, after
                            // the space. The text is set directly here, not through _sBuilder, and
                            // the method returns.
                            if (typedChar == ']' && _textView.Text[start + before - 1] == '[')
                            {
                                SpannableStringBuilder builder = new SpannableStringBuilder(_textView.EditableText);
                                builder.Replace(start + before - 1, start + before + 1, "☐ ");
                                this._textView.SetText(builder, TextView.BufferType.Normal);
                                builder.Dispose();
                                _textView.SetSelection(start + before + 1);

                                return;
                            }
                        }
                        catch (Exception e)
                        {
                        }

                        // The scan covers the whole text. A marker character at the text start or
                        // after any newline, or a line beginning "1.", "1-" or "1)", turns list
                        // handling on.
                        bool listMarkersFound = false;

                        // Check current paragraph for any special chars
                        try
                        {
                            foreach (char c in _listMarkers)
                            {
                                if (_textView.Text.Contains("\n" + c) || (_textView.Text.Length >= 1 && _textView.Text[0] == c))
                                {
                                    listMarkersFound = true;
                                    break;
                                }
                            }

                            if (!listMarkersFound)
                            {
                                if (_textView.Text.Contains("\n1.") || _textView.Text.Contains("\n1-") || _textView.Text.Contains("\n1)") || (_textView.Text.Length >= 2 && _textView.Text[0] == '1' && (_textView.Text[1] == '.' || _textView.Text[1] == '-' || _textView.Text[1] == ')')))
                                {
                                    listMarkersFound = true;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                        }

                        if (listMarkersFound)
                        {
                            // Magic

                            if (DateTime.Now.Subtract(_lastAutoMagic).TotalMilliseconds <= 50 || _magicShowActive)
                            {
                                // Returns when the last attempt was within 50 ms or the active
                                // flag is set, so a burst of edits runs list handling at most once
                                // per 50 ms.
                                return;
                            }

                            // The timestamp is taken before any of the checks below, so attempts
                            // that end without inserting anything still start a new 50 ms window.
                            _lastAutoMagic = DateTime.Now;

                            // Non-negative growth takes the continuation path, and a shrinking
                            // text takes the renumbering branch further down. Equal length counts
                            // as growth.
                            if (s.Length() - _previousLength >= 0)  // >= 0 with 1st enrty char issue
                            {
                                // Find start of line

                                int end = _textView.SelectionStart - 1;

                                int newlineBeforeIndex = end - 1;
                                // end is the index just before the caret, the last character
                                // typed. Continuation happens only when that character is '\n', as
                                // inserted by Enter. newlineBeforeIndex is where the backward
                                // search starts.
                                if (_textView.Text[end] == '\n')
                                {
                                    // prevL_start becomes the start of the line just finished, and
                                    // thisL_start the start of the line above it; −99 means no
                                    // line above was found. Example: "1. a\n2. b\n" with the caret
                                    // at 10 scans back from 8, finds the newline at 4 so
                                    // prevL_start is 5, then reaches 0, so thisL_start is 0.
                                    int prevL_start = 0;
                                    int thisL_start = -99;
                                    bool oneLineBack = false;

                                    // Find list starting point by searching backwards to a number limit
                                    for (int i = newlineBeforeIndex; i >= start - 500; i--)
                                    {
                                        try
                                        {
                                            // Index 0 ends the scan. A newline there means the
                                            // line starts at 1, otherwise at 0, and the value goes
                                            // to whichever of the two line starts is still unset.
                                            if (i == 0)
                                            {
                                                if (_textView.Text[0] == '\n')
                                                {
                                                    if (oneLineBack)
                                                    {
                                                        thisL_start = 1;
                                                    }
                                                    else
                                                    {
                                                        prevL_start = 1;
                                                        oneLineBack = true;
                                                    }
                                                }
                                                else if (oneLineBack)
                                                {
                                                    thisL_start = 0;  // Start of text
                                                }
                                                else
                                                {
                                                    prevL_start = 0;  // Start of text
                                                    oneLineBack = true;
                                                }

                                                break;
                                            }

                                            if (_textView.Text[i] == '\n')
                                            {
                                                // A newline at the last index of the text stops the
                                                // search without setting a line start.
                                                if (i < _textView.Text.Length - 1)
                                                {
                                                    if (oneLineBack)
                                                    {
                                                        thisL_start = i + 1;  // Char after the previous \n
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        prevL_start = i + 1;
                                                        oneLineBack = true;
                                                    }
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            break;
                                        }
                                    }

                                    // A finished line starting with a digit is treated as
                                    // numbered. Bullet and checkbox lines are handled in the else
                                    // branch.
                                    if (Char.IsDigit(_textView.Text[prevL_start]))
                                    {
                                        // Numbered

                                        // Get the previous number
                                        int offset = 0;
                                        string digits = "";
                                        char separator = ' ';
                                        bool pastDigits = false;
                                        int firstDigitChar = -99;
                                        // Reads at most 11 characters from the line start: the
                                        // leading digits, then the first non-digit as the
                                        // separator. A newline there leaves the separator as a
                                        // space, and ':' abandons the continuation. Example: "12.
                                        // foo" gives digits "12" and separator '.', and the space
                                        // after it ends the loop.
                                        for (int i = prevL_start; i <= prevL_start + 10; i++)
                                        {
                                            try
                                            {
                                                if (Char.IsDigit(_textView.Text[i]) && !pastDigits)
                                                {
                                                    if (firstDigitChar < 0)
                                                    {
                                                        firstDigitChar = i;
                                                    }

                                                    digits += _textView.Text[i].ToString();
                                                }
                                                else
                                                {
                                                    if (offset == 0)
                                                    {
                                                        return;
                                                    }

                                                    if (!pastDigits)
                                                    {
                                                        if (_textView.Text[i] != '\n')
                                                        {
                                                            separator = _textView.Text[i];
                                                        }

                                                        if (separator != ':')
                                                        {
                                                            pastDigits = true;
                                                        }
                                                        else
                                                        {
                                                            return;  // : for MD heading numbering
                                                        }
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                break;
                                            }

                                            offset++;
                                        }

                                        // digits holds only the leading digits of the previous line,
                                        // found within 11 characters of its start. For example,
                                        // "12. foo" gives 12, and the next item becomes 13.
                                        int number = Convert.ToInt32(digits);

                                        try
                                        {
                                            // Get the number 2 afterwards
                                            if (thisL_start >= 0)
                                            {
                                                // Sequence check. If the line above starts with a
                                                // digit, its number must be exactly one less. If
                                                // there is no line above, or it does not start with
                                                // a digit, the finished line must be number 1.
                                                // Example: "1. a" above "2. b" passes, while a lone
                                                // "5. x" ends the method without a new marker.
                                                if (Char.IsDigit(_textView.Text[thisL_start]))
                                                {
                                                    // this-previous should equal 1
                                                    int offsetAbove = 0;
                                                    string digitsAbove = "";
                                                    bool pastDigitsAbove = false;
                                                    for (int i = thisL_start; i <= thisL_start + 10; i++)
                                                    {
                                                        try
                                                        {
                                                            if (Char.IsDigit(_textView.Text[i]) && !pastDigitsAbove)
                                                            {
                                                                digitsAbove += _textView.Text[i].ToString();
                                                            }
                                                            else if (!pastDigitsAbove)
                                                            {
                                                                pastDigitsAbove = true;
                                                            }
                                                            else
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            break;
                                                        }

                                                        offsetAbove++;
                                                    }

                                                    // Only the leading digits of the line above are
                                                    // parsed; its separator is not checked.
                                                    int numberAbove = Convert.ToInt32(digitsAbove);

                                                    if (number - numberAbove != 1)
                                                    {
                                                        return;  // Last exit condition: lists are not sequencial, expected 1
                                                    }
                                                }
                                                else if (number != 1)
                                                {
                                                    return;  // Last exit condition: lists are not sequencial, expected 1
                                                }
                                            }
                                            else if (number != 1)
                                            {
                                                return;  // Last exit condition: lists are not sequencial, expected 1
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                        }

                                        // Get next number and replace with + 1
                                        int nextNumber = Convert.ToInt32(digits) + 1;

                                        // Marker for the new line: the next number, the same
                                        // separator, and a trailing space unless the separator
                                        // already is a space. Example: "2. b" gives "3. ", and "2
                                        // b" gives "3 ".
                                        string nextMarker = nextNumber.ToString() + separator;
                                        if (separator != ' ')
                                        {
                                            nextMarker += " ";
                                        }

                                        // Construct now and swap out below
                                        var builder = new SpannableStringBuilder(_textView.EditableText);
                                        // Caret target after the inserted marker. For example,
                                        // with the newline at end = 10 and nextMarker "3. " (3
                                        // chars), the caret goes to 10 + 3 + 1 = 14, just after
                                        // the marker.
                                        int caretAfterMarker = end + nextMarker.Length + 1;

                                        // The marker is inserted only if the toolbar has not added
                                        // a list in the last 100 ms.
                                        if (DateTime.Now.Subtract(_lastListAddedViaToolbar).TotalMilliseconds > 100)
                                        {
                                            builder.Insert(end + 1, nextMarker);
                                            _sBuilder = builder;
                                            _selectionStart = caretAfterMarker;
                                        }

                                        // Renumber the rest
                                        for (int i = caretAfterMarker; i <= caretAfterMarker + 500; i++)
                                        {
                                            // Following numbered lines are renumbered, working on
                                            // _sBuilder, for up to 500 characters past the new
                                            // marker. The walk stops at the first line that does
                                            // not start with a digit. If no marker was inserted
                                            // above and _sBuilder is null, the first CharAt throws
                                            // and the catch ends the walk.
                                            try
                                            {
                                                nextMarker = "";
                                                if (_sBuilder.CharAt(i - 1) == '\n' && _sBuilder.CharAt(i) != '\n')
                                                {
                                                    if (!Char.IsDigit(_sBuilder.CharAt(i)))
                                                    {
                                                        return;
                                                    }

                                                    nextNumber++;
                                                    nextMarker = nextNumber.ToString() + separator;

                                                    if (separator != ' ')
                                                    {
                                                        nextMarker += " ";
                                                    }

                                                    // Construct now and apply. The line's marker
                                                    // still holds the number before the increment,
                                                    // so "9. " is replaced by "10. " and its text stays.
                                                    builder = new SpannableStringBuilder(builder);
                                                    // The replaced length equals the old marker's
                                                    // length, assuming the old line holds nextNumber − 1
                                                    // with the same separator. Example: after "3. " is
                                                    // inserted before an old "3. c", nextNumber becomes
                                                    // 4, the length is 3 − 1 + 1 = 3, and "3. " becomes
                                                    // "4. ".
                                                    builder.Replace(i, i + nextMarker.Length - nextNumber.ToString().Length + (nextNumber - 1).ToString().Length, nextMarker);

                                                    _sBuilder = builder;
                                                    // Each rebuilt copy replaces the pending builder,
                                                    // while the caret target stays just after the
                                                    // inserted marker.
                                                    _selectionStart = caretAfterMarker;
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Bullet lines repeat their own first character followed
                                        // by a space, so "- eggs" continues with "- ".
                                        if (_textView.Text[prevL_start] == '*' || _textView.Text[prevL_start] == '-' || _textView.Text[prevL_start] == (char)8226)
                                        {
                                            // Bullet points

                                            if (DateTime.Now.Subtract(_lastListAddedViaToolbar).TotalMilliseconds > 100)
                                            {
                                                string key = _textView.Text[prevL_start].ToString() + " ";

                                                var builder = new SpannableStringBuilder(_textView.EditableText);
                                                builder.Insert(end + 1, key);
                                                _sBuilder = builder;
                                                _selectionStart = end + key.Length + 1;

                                                // Bullets return here, which skips the
                                                // _magicShowActive reset and the toolbar refresh at
                                                // the end.
                                                return;
                                            }
                                        }
                                        else if (_textView.Text[prevL_start] == (char)9744 || _textView.Text[prevL_start] == (char)9745)
                                        {
                                            // Checkboxes

                                            if (DateTime.Now.Subtract(_lastListAddedViaToolbar).TotalMilliseconds > 100)
                                            {
                                                // A checkbox line always continues with an unchecked
                                                // box, whichever state the finished line's box is
                                                // in.
                                                string key = "☐ ";

                                                var builder = new SpannableStringBuilder(_textView.EditableText);
                                                builder.Insert(end + 1, key);
                                                _sBuilder = builder;
                                                _selectionStart = end + key.Length + 1;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (_previousChar == '\n' && _textView.Text.Contains('\n'))
                            {
                                // Renumber the rest because an item has been deleted
                                int prevL_start = 0;

                                // A newline was deleted. This finds the start of the line that now
                                // holds the change start, scanning back at most 500 characters.
                                for (int i = start - 1; i >= start - 500; i--)
                                {
                                    try
                                    {
                                        if (i == 0)
                                        {
                                            if (_textView.Text[0] == '\n')
                                            {
                                                prevL_start = 1;
                                            }
                                            else
                                            {
                                                prevL_start = 0;
                                            }
                                        }
                                        else if (_textView.Text[i] == '\n')
                                        {
                                            if (i < _textView.Text.Length - 1)
                                            {
                                                prevL_start = i + 1;  // Char after the previous \n
                                                break;
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        break;
                                    }
                                }

                                // number stays 0 when that line does not start with a digit, so
                                // the lines after it are numbered from 1.
                                int number = 0;
                                string numberText = "";

                                if (Char.IsDigit(_textView.Text[prevL_start]))
                                {
                                    // Get the previous number
                                    int step = 0;
                                    // Reads up to 11 leading digits of that line's number.
                                    for (int i = prevL_start; i <= prevL_start + 10; i++)
                                    {
                                        try
                                        {
                                            if (Char.IsDigit(_textView.Text[i]))
                                            {
                                                numberText += _textView.Text[i].ToString();
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            break;
                                        }

                                        step++;
                                    }

                                    number = Convert.ToInt32(numberText);
                                }

                                var builder = new SpannableStringBuilder(_textView.EditableText);
                                // Walks forward from start + 1 for up to 499 characters, giving
                                // each line start the next number. The walk ends at the first line
                                // that does not start with a digit. Example: after "\n2. b" is
                                // deleted from "1. a\n2. b\n3. c\n4. d", the lines after "1. a"
                                // become "2. c" and "3. d".
                                for (int i = start + 1; i < start + 500; i++)
                                {
                                    try
                                    {
                                        if (builder.CharAt(i - 1) == '\n' && builder.CharAt(i) != '\n')
                                        {
                                            number++;
                                            numberText = number.ToString();

                                            int digitCount = 0;

                                            if (!Char.IsDigit(builder.CharAt(i)))
                                            {
                                                return;  // next serialisation expected
                                            }

                                            // digitCount counts the existing digits, up to 11, so
                                            // Replace removes the old number completely.
                                            for (int ii = i; ii <= i + 10; ii++)
                                            {
                                                try
                                                {
                                                    if (Char.IsDigit(builder.CharAt(ii)))
                                                    {
                                                        digitCount++;
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    break;
                                                }
                                            }

                                            // Construct now and apply
                                            builder = new SpannableStringBuilder(builder);
                                            // digitCount counts the old number's digits, so
                                            // numbers of different widths are swapped whole: "10"
                                            // replaced by "9" removes both old digits.
                                            builder.Replace(i, i + digitCount, numberText);

                                            _sBuilder = builder;
                                            // The caret goes back to the change start once the
                                            // renumbered text is applied.
                                            _selectionStart = start;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        break;
                                    }
                                }
                            }

                            // Cleared after the numbered, checkbox and deletion paths; the bullet
                            // path returns before reaching this line.
                            _magicShowActive = false;
                        }

                        // The toolbar's paste, redo and undo alphas are refreshed after every edit
                        // that gets this far.
                        ViewModel_Toolbar_Droid.Toolbar()?.UpdatePasteRedoUndoAlphas();

                        // Large paste into an empty draft: redraw and go to the top
                        if (_previousLength == 0 && count >= 100)
                        {
                            // Example: pasting 150 characters into an empty draft flashes the
                            // textarea, hides and shows it, refocuses it and puts the caret at 0.
                            Helper_Animation.flashSlow(Activity_Main.Instance(), Activity_Main.Instance().Content().Textarea());
                            Activity_Main.Instance().Content().Textarea().Visibility = ViewStates.Gone;
                            Activity_Main.Instance().Content().Textarea().Visibility = ViewStates.Visible;
                            Activity_Main.Instance().Content().Textarea().RequestFocus();
                            Activity_Main.Instance().Content().Textarea().SetSelection(0);
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }

            /// <summary>
            /// When the toolbar exists and its underline toggle is off, every underline span found
            /// at the caret is removed. Each span is removed whole, not only the part at the caret.
            /// </summary>
            void RemoveUnderline()
            {
                try
                {
                    // Is underline?
                    if (ViewModel_Toolbar_Droid.Toolbar() != null && ViewModel_Toolbar_Droid.Toolbar().IsUnderline() == false)
                    {
                        // A zero-width query at the caret returns spans that start at, end at or
                        // contain that position.
                        Java.Lang.Object[] spans = _textView.EditableText.GetSpans(_textView.SelectionStart, _textView.SelectionStart, Java.Lang.Class.FromType(typeof(UnderlineSpan)));
                        if (spans.Length > 0)
                        {
                            for (int i = 0; i < spans.Length; i++)
                            {
                                int spanStart1 = _textView.EditableText.GetSpanStart(spans[0]);
                                int spanEnd1 = _textView.EditableText.GetSpanEnd(spans[0]);
                                SpanTypes spanFlags1 = _textView.EditableText.GetSpanFlags(spans[0]);
                                _textView.EditableText.RemoveSpan(spans[i]);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Detects the soft keyboard on each global layout pass by comparing the window's visible
        /// frame with the root view height, and acts only when that hidden height changes. Above
        /// 15% of the root height the keyboard counts as up: the toolbar, FAB, bottom bar and
        /// sniffing overlay are set for typing, and SetKeyboardUpStatus(true) is called. Otherwise
        /// the cursor record is reset, the ad or toolbar is shown, and SetKeyboardUpStatus(false)
        /// is called. Afterwards the strip, overlay position and gravity are refreshed.
        /// </summary>
        public class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            /// <summary>
            /// Last measured hidden height. It starts at 0, so a first pass that measures 0 returns
            /// at once.
            /// </summary>
            int _keypadHeight;
            /// <summary>
            /// Text length at the previous height change, used to tell caret moves apart from
            /// typing.
            /// </summary>
            int _numChars;

            public void OnGlobalLayout()
            {
                try
                {
                    Rect visibleFrame = new Rect();

                    Activity_Main.Instance().Content()._root.GetWindowVisibleDisplayFrame(visibleFrame);

                    int screenHeight = Activity_Main.Instance().Content()._root.RootView.Height;

                    // visibleFrame.Bottom is the position above soft keypad or device button.
                    int keypadHeight = screenHeight - visibleFrame.Bottom;

                    bool changeMade = false;

                    if (keypadHeight != _keypadHeight)
                    {
                        changeMade = true;
                        _keypadHeight = keypadHeight;
                    }

                    if (!changeMade)
                    {
                        return;
                    }

                    // A new caret record is taken when none is stored, or when the text length
                    // matches the previous pass, meaning no characters were typed in between.
                    if (Fragment_Textarea._instance._cursorPosition < 0 || Fragment_Textarea._instance.Textarea().Text.Length == _numChars)  // Don't adjust if cursor just moved
                    {
                        Activity_Main.Instance().Content().SetCursorPosition();
                    }

                    _numChars = Activity_Main.Instance().Content().Textarea().Text.Length;

                    int scrollHeight = Activity_Main.Instance().Content().ScrollView().MeasuredHeight;
                    int textareaHeight = Activity_Main.Instance().Content().Textarea().Height;

                    // When the scroll view is no taller than the textarea, the scroll view is
                    // marked as at the bottom, with the current time.
                    if (scrollHeight - textareaHeight <= 0)  // Empty or not scrolled
                    {
                        Activity_Main.Instance().Content().ScrollView()._isBottom = true;
                        Activity_Main.Instance().Content().ScrollView()._wentBottomAt = DateTime.Now;
                    }

                    // Example: with a root height of 2000 the threshold is 300, so a hidden height
                    // of 800 counts as keyboard up and one of 120 does not.
                    if (keypadHeight > screenHeight * 0.15)
                    {
                        // Drafting when keyboard up

                        // Edge case: set isKeyboardUp to true
                        if (!Activity_Main.Instance().Content().IsKeyboardUp())
                        {
							changeMade = true;
						}

                        // For non-Plus users, the bottom bar is hidden while typing when the
                        // toolbar setting is "hidden" or while an update's change list has not
                        // been tapped. With "openTyping" and a hidden toolbar, the overlay is also
                        // shifted down by the bar's measured height.
                        if (!Settings_Droid.Instance().isPlusUser())
                        {
                            if (Settings_Droid.Instance().OverlayVisibility().Equals("openTyping") && Settings_Droid.Instance().ToolbarVisibility() == "hidden")
                            {
                                Activity_Main.Instance().BottomBar().Visibility = ViewStates.Gone;
                                Activity_Main.Instance().Content().Overlay().TranslationY = Activity_Main.Instance().BottomBar().MeasuredHeight;
                            }
                            else if (Activity_Main._updated && !Activity_Main._updateChangelistTapped)
                            {
                                // Don't show toolbar until overlay is dismissed after update
                                Activity_Main.Instance().BottomBar().Visibility = ViewStates.Gone;
                            }
                            else if (Settings_Droid.Instance().ToolbarVisibility() == "hidden")
                            {
                                Activity_Main.Instance().BottomBar().Visibility = ViewStates.Gone;
                            }
                        }
                        else
                        {
                            // For Plus users, the bottom bar is hidden only while an update's
                            // change list is untapped and the toolbar setting is "hidden".
                            if (Activity_Main._updated && !Activity_Main._updateChangelistTapped)
                            {
                                if (Settings_Droid.Instance().OverlayVisibility().Equals("openTyping") && Settings_Droid.Instance().ToolbarVisibility() == "hidden")
                                {
                                    Activity_Main.Instance().BottomBar().Visibility = ViewStates.Gone;
                                    Activity_Main.Instance().Content().Overlay().TranslationY = Activity_Main.Instance().BottomBar().MeasuredHeight;
                                }
                                else if (Settings_Droid.Instance().ToolbarVisibility() == "hidden")
                                {
                                    Activity_Main.Instance().BottomBar().Visibility = ViewStates.Gone;
                                }
                            }
                        }

                        // Show overlay for sniffing
                        if (ViewModel.Instance().IsSniffing())
                        {
                            // During sniffing with "open" or "openTyping", an invisible overlay is
                            // shown again and the panel is enabled.
                            if (Settings_Droid.Instance().OverlayVisibility() == "open" || Settings_Droid.Instance().OverlayVisibility() == "openTyping")
                            {
                                if (Fragment_Textarea.Instance().Overlay().Visibility == ViewStates.Invisible)
                                {
                                    Fragment_Textarea.Instance().SlidingPanel().Enabled = true;  // Ensure slide handle is showing
                                    Fragment_Textarea.Instance().Overlay().Visibility = ViewStates.Visible;
                                }
                            }
                        }

                        // ShowToolbar and HideFAB run on every keyboard-up pass.
                        Activity_Main.Instance().ShowToolbar();
                        Activity_Main.Instance().HideFAB();
                        Activity_Main.Instance().Content().SetKeyboardUpStatus(true);
                    }
                    else
                    {
                        // Drafting when keyboard hidden

                        Activity_Main.Instance().Content().ResetCursorPosition();

                        // With the keyboard down, non-Plus users away from page 0 see the ad, and
                        // a "hidden" toolbar setting brings the bottom bar back for it. Otherwise,
                        // if the activity is not paused or recreated and an update's change list
                        // is untapped, the same happens. In every other case the toolbar is shown.
                        if (!Settings_Droid.Instance().isPlusUser() && Activity_Main.Instance().ViewPager().CurrentItem != 0)
                        {
                            // Ad
							if (Settings_Droid.Instance().ToolbarVisibility() == "hidden")
							{
								Activity_Main.Instance().BottomBar().Visibility = ViewStates.Visible;
							}

							Activity_Main.Instance().ShowAd();
                        }
                        else if (!Activity_Main._paused && !Activity_Main._recreated && Activity_Main._updated && !Activity_Main._updateChangelistTapped)
                        {
							if (Settings_Droid.Instance().ToolbarVisibility() == "hidden")
							{
								Activity_Main.Instance().BottomBar().Visibility = ViewStates.Visible;
							}

							Activity_Main.Instance().ShowAd();
                        }
                        else
                        {
                            Activity_Main.Instance().ShowToolbar();
                        }

                        // Edge case: check if moved cursor has closed it
                        if (Activity_Main.Instance().Content().IsKeyboardUp())
                        {
                            // The FAB is shown only when the stored state still says keyboard up,
                            // that is, on the transition from up to down.
                            changeMade = true;
                            Activity_Main.Instance().ShowFAB();
                        }

                        // Hide overlay for sniffing
                        if (ViewModel.Instance().IsSniffing())
                        {
                            // During sniffing with "minimised" or "openTyping", the overlay is
                            // made invisible unless the fragment is read-only or collapsed. Any
                            // other setting makes it visible.
                            if (Settings_Droid.Instance().OverlayVisibility() == "minimised" || Settings_Droid.Instance().OverlayVisibility() == "openTyping")
                            {
                                if (!Fragment_Textarea.Instance().IsReadOnly() && !Fragment_Textarea.Instance().IsOverlayCollapsed())  // Do not make invisible when readonly or collapsed because we want to see the drag icon
                                {
                                    Fragment_Textarea.Instance().Overlay().Visibility = ViewStates.Invisible;
                                }
                            }
                            else
                            {
                                if (Fragment_Textarea.Instance().Overlay().Visibility != ViewStates.Visible)
                                {
                                    Fragment_Textarea.Instance().Overlay().Visibility = ViewStates.Visible;
                                }
                            }
                        }

                        // Edge case: set isKeyboardUp to false
                        Activity_Main.Instance().Content().SetKeyboardUpStatus(false);
                    }

                    // changeMade is always true by this point, because passes without a height
                    // change returned earlier. The strip, overlay anchor and gravity are therefore
                    // refreshed after every height change.
                    if (changeMade)
                    {
                        Activity_Main.Instance().Content().SetCharStripState();
                        Activity_Main.Instance().Content().SetOverlayAnchorStatus();
                        Helper_Keyboard.SetGravity(Activity_Main.Instance().Content().Textarea());
                    }
                }
                catch (Exception e)
                {
                }
            }
        }


        // ========================================
        // LAYOUT MANAGER
        // ========================================

        public class PreCachingLayoutManager : LinearLayoutManager
        {
            /// <summary>
            /// Used when extraLayoutSpace is zero or negative.
            /// </summary>
            private int defaultExtraLayoutSpace = 600;
            /// <summary>
            /// Extra pixels laid out beyond the visible area: 5000 by default, changeable through
            /// setExtraLayoutSpace.
            /// </summary>
            private int extraLayoutSpace = 5000;

            public PreCachingLayoutManager(Context context) : base(context)
            {
            }

            public PreCachingLayoutManager(Context context, int orientation, bool reverseLayout) : base(context)
            {
            }

            public void setExtraLayoutSpace(int extraLayout)
            {
                extraLayoutSpace = extraLayout;
            }

            /// <summary>
            /// Returns extraLayoutSpace when it is positive and the 600 default otherwise; for
            /// example, setting 0 gives 600.
            /// </summary>
            protected override int GetExtraLayoutSpace(RecyclerView.State state)
            {
                if (extraLayoutSpace > 0)
                {
                    return extraLayoutSpace;
                }

                return defaultExtraLayoutSpace;
            }
        }
    }
}
