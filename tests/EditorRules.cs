// The rules the editor jobs rest on: formatting, lists, checkboxes, the caret strip, the stats and the
// undo history.
using System;
using System.Linq;
using Android.Text;
using Android.Views;
using Android.Widget;
using Stubs;
using Xunit;
using static Tests.EditorJobs;
using TextWatcher = ruff.Fragment_Textarea.TextWatcher;

namespace Tests
{
    public class EditorRules : AppTest
    {
        static ruff.Fragment_Textarea Content => ruff.Activity_Main.Instance().Content();

        public EditorRules() => Do("tap textarea");

        /// <summary>Puts the text in the field with the caret at c, then lets the watchers' time windows pass.</summary>
        static void Put(string text, int c)
        {
            OnMain(() => { Textarea.Text = text; Textarea.SetSelection(c); });
            Device.Looper.Pump(120);
        }

        static string After(string text, int c, Action a)
        {
            Put(text, c);
            OnMain(a);
            Device.Looper.Pump(600);
            return Text();
        }

        static string Enter(string text, int c) => After(text, c, () => Device.Key(Keycode.Enter));

        [Fact]
        public void Formatting_OnSelection_TogglesTheSpan()
        {
            Put("Hello world", 0);
            foreach (var (style, html) in new[] { ("bold", "<b>Hello</b>"), ("italic", "<i>Hello</i>"), ("underline", "<u>Hello</u>"), ("strikethrough", "<span style=\"text-decoration:line-through;\">Hello</span>") })
            {
                OnMain(() => Textarea.SetSelection(0, 5));
                Do("tap adapter_toolbar_" + style);
                Assert.Equal($"<p dir=\"ltr\">{html} world</p>\n", Program.Html());
                Assert.Equal(5, Caret());
                OnMain(() => Textarea.SetSelection(0, 5));
                Do("tap adapter_toolbar_" + style);
                Assert.Equal("<p dir=\"ltr\">Hello world</p>\n", Program.Html());
            }

            // A selection that only overlaps a span removes the whole span.
            Do("select 0 5", "tap adapter_toolbar_bold", "select 3 8", "tap adapter_toolbar_bold");
            Assert.Equal("<p dir=\"ltr\">Hello world</p>\n", Program.Html());
        }

        [Fact]
        public void Formatting_AtCaret_StartsAndSplits()
        {
            // On at the very start: the span takes in what is typed.
            Put("", 0);
            Do("tap adapter_toolbar_bold", "type Hello world");
            Assert.Equal("<p dir=\"ltr\"><b>Hello world</b></p>\n", Program.Html());

            // Off inside the span: it is cut at the caret and resumes at the next non-space.
            Do("select 5 5", "tap adapter_toolbar_bold");
            Assert.Equal("<p dir=\"ltr\"><b>Hello</b> <b>world</b></p>\n", Program.Html());

            // Strikethrough on at the very start takes in what is typed as well.
            Put("", 0);
            Do("tap adapter_toolbar_strikethrough", "type Yo");
            Assert.Equal("<p dir=\"ltr\"><span style=\"text-decoration:line-through;\">Yo</span></p>\n", Program.Html());
        }

        [Fact]
        public void Lists_ContinueAndRenumberOnEnter()
        {
            Assert.Equal("• a\n• ", Enter("• a", 3));
            Assert.Equal("- a\n- ", Enter("- a", 3));
            Assert.Equal("☑ a\n☐ ", Enter("☑ a", 3));
            Assert.Equal("1) a\n2) b\n3) ", Enter("1) a\n2) b", 9));
            Assert.Equal(13, Caret());
            // An insert renumbers the items below.
            Assert.Equal("1. a\n2. \n3. b", Enter("1. a\n2. b", 4));
            string nine = string.Join("\n", Enumerable.Range(1, 9).Select(n => n + ". " + (char)('a' + n - 1)));
            Assert.Equal(nine.Replace("9. i", "9. \n10. i"), Enter(nine, 39));
            // Not continued: heading numbers, numbers out of sequence or not from 1, plain text.
            Assert.Equal("- x\n1: a\n", Enter("- x\n1: a", 8));
            Assert.Equal("1. a\n3. b\n", Enter("1. a\n3. b", 9));
            Assert.Equal("- x\n5. a\n", Enter("- x\n5. a", 8));
            Assert.Equal("plain\n", Enter("plain", 5));
        }

        [Fact]
        public void Lists_TimeWindows()
        {
            // Within 100 ms of a list begun from the toolbar, and within 50 ms of the last continuation, Enter adds no marker.
            Assert.Equal("• a\n", Enter("• a", 3, () => TextWatcher._lastListAddedViaToolbar = DateTime.Now));
            Assert.Equal("• a\n", Enter("• a", 3, () => TextWatcher._lastAutoMagic = DateTime.Now));

            // "[]" becomes a box, the caret after it.
            Put("", 0);
            Do("type a[]");
            Assert.Equal("a☐ ", Text());
            Assert.Equal(3, Caret());
        }

        static string Enter(string text, int c, Action before) => After(text, c, () => { before(); Device.Key(Keycode.Enter); });

        [Fact]
        public void BeginList_Prefixes()
        {
            string Begin(string text, int c, string type) => After(text, c, () => Content.BeginList(type));

            Assert.Equal("1. ", Begin("", 0, "numbered"));
            Assert.Equal("ab\n\n☐ ", Begin("ab", 2, "todo"));
            Assert.Equal("a\n\n• b", Begin("ab", 1, "bullet"));
            Assert.Equal("ab\n\n• \ncd", Begin("ab\ncd", 2, "bullet"));
            Assert.Equal("ab\n\n• \ncd", Begin("ab\n\ncd", 3, "other"));
            Assert.Equal("ab\n\n• \ncd", Begin("ab\n\n\ncd", 4, "bullet"));
        }

        [Fact]
        public void ToggleCheckbox_Rules()
        {
            // The caret on the space after a box toggles it and steps over the space.
            Assert.Equal("☑ a", After("☐ a", 1, () => Content.ToggleCheckbox()));
            Assert.Equal(2, Caret());
            Assert.Equal("☐ a", After("☑ a", 0, () => Content.ToggleCheckbox()));
            Assert.Equal(2, Caret());
            Assert.Equal("x ☐", After("x ☐", 0, () => Content.ToggleCheckbox()));
            Assert.Equal("[] x", After("[] x", 0, () => Content.ToggleCheckbox()));
        }

        [Fact]
        public void CaretStrip_AtTheEnds()
        {
            int Move(int c, string id)
            {
                Put("abcdefgh", c);
                Do("tap " + id);
                return Caret();
            }

            Assert.Equal(0, Move(5, "char_strip_prevnav_1"));
            Assert.Equal(2, Move(2, "char_strip_prevnav_2"));   // the search starts three back
            Assert.Equal(8, Move(3, "char_strip_nextnav_1"));
            Assert.Equal(8, Move(3, "char_strip_nextnav_3"));
            Assert.Equal(8, Move(8, "char_strip_count_typing_container"));
            Assert.Equal(0, Move(0, "word_strip_wordcount_container_typing"));
        }

        [Fact]
        public void UpdateStats_CountsAndReadingTime()
        {
            string Stats(string text)
            {
                Put(text, 0);
                return OnMain(() =>
                {
                    var root = Textarea.RootView;
                    string V(int id) => root.FindViewById<TextView>(id).Text;
                    return V(ruff.Droid.Resource.Id.char_strip_count_typing) + "/" + V(ruff.Droid.Resource.Id.word_strip_wordcount_typing) + "/" + V(ruff.Droid.Resource.Id.textarea_readingTime);
                });
            }

            Assert.Equal("0/0/-", Stats(""));
            // Trailing spaces are not counted; words are pieces between spaces, not empty nor one non-letter.
            Assert.Equal("12/4/< 1 minute", Stats("a - b\n\nc  d.  \n"));
            Assert.Equal("8/3/< 1 minute", Stats("é 1 xy z"));
            Assert.EndsWith("/112/< 1 minute", Stats(Words(112)));
            Assert.EndsWith("/113/1 minute", Stats(Words(113)));
            Assert.EndsWith("/338/2 minutes", Stats(Words(338)));

            // In Chinese each character counts, less the spaces between pieces.
            var culture = OnMain(() => System.Globalization.CultureInfo.CurrentCulture);
            OnMain(() => System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("zh-CN"));
            try
            {
                Assert.Equal("0/0/-", Stats(""));
                Assert.Equal("5/4/< 1 minute", Stats("你好 世界"));
            }
            finally { OnMain(() => System.Globalization.CultureInfo.CurrentCulture = culture); }
        }

        static string Words(int n) => string.Join(" ", Enumerable.Repeat("word", n));

        [Fact]
        public void UndoHistory_TrimPositionsAndRestore()
        {
            var h = Content.History();
            Put("", 0);
            OnMain(() =>
            {
                h.clearHistory();
                foreach (var s in new[] { "a", "b", "c" }) Textarea.EditableText.Insert(Textarea.Length(), s);
                h.setMaxHistorySize(2);
            });
            Assert.Equal(2, h.mEditHistory.mmPosition);

            OnMain(() => { h.undo(); h.undo(); });
            Assert.Equal("a", Text());
            Assert.Equal(1, Caret());
            Assert.False(h.getCanUndo());
            OnMain(() => h.redo());
            Assert.Equal("ab", Text());
            Assert.Equal(2, Caret());

            // A new edit drops what could be redone.
            OnMain(() => Textarea.EditableText.Insert(2, "x"));
            Assert.False(h.getCanRedo());

            // The stored history comes back for the same text only.
            var prefs = OnMain(() => ruff.Activity_Main.Instance().GetSharedPreferences("undo", Android.Content.FileCreationMode.Private));
            OnMain(() => { var e = prefs.Edit(); h.storePersistentState(e, "h"); e.Commit(); h.clearHistory(); });
            Assert.True(OnMain(() => h.restorePersistentState(prefs, "h")));
            Assert.Equal(2, h.mEditHistory.mmPosition);
            OnMain(() => Textarea.EditableText.Insert(Textarea.Length(), "y"));
            Assert.False(OnMain(() => h.restorePersistentState(prefs, "h")));
            Assert.False(h.getCanUndo());
        }
    }
}
