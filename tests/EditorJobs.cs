// The editor jobs, each run as a user does from the host.
using System.IO;
using System.Linq;
using Android.Widget;
using Stubs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test runs in the new data folder AppTest launched, and most start with Clear so offsets
    /// count from an empty draft.
    /// </summary>
    public class EditorJobs : AppTest
    {
        /// <summary>
        /// The selection start, read on the main thread like every view access here.
        /// </summary>
        internal static int Caret() => OnMain(() => Textarea.SelectionStart);

        /// <summary>Empties the draft as a user does: select all from the text's menu, then delete.</summary>
        internal static void Clear() => Do("tap textarea", "longtap textarea", "menu android:selectAll", "key del");

        /// <summary>
        /// Counts Draft rows straight from drafts.sqlite in this test's folder, bypassing the app.
        /// </summary>
        int Rows()
        {
            using var db = new SQLite.SQLiteConnection(Path.Combine(Folder, "drafts.sqlite"));
            return db.ExecuteScalar<int>("select count(*) from Draft");
        }

        [Fact]
        public void Launch()
        {
            string onboarding = OnMain(() => ruff.Activity_Main.Instance().GetString(ruff.Droid.Resource.String.onboarding));
            // The seeded draft is the onboarding text shown with one trailing space.
            Assert.Equal(onboarding + " ", Text());
            // Page 1 is the editor; page 0 holds the navigation bar.
            Assert.Equal("activity_main_viewPager CustomViewPager page=1", Line("activity_main_viewPager"));
            // The count is the string's length, so that trailing space is not counted.
            Assert.Equal($"char_strip_count_reading TextView \"{onboarding.Length}\"", Line("char_strip_count_reading"));
            Assert.Equal("word_strip_wordcount_reading TextView \"62\"", Line("word_strip_wordcount_reading"));
            Assert.Equal("textarea_readingTime TextView \"< 1 minute\"", Line("textarea_readingTime"));
            Assert.NotNull(Line("activity_main_fab"));
            Assert.NotNull(Line("activity_main_ad"));
            Assert.Null(Line("activity_main_toolbar"));
            Assert.Null(Line("activity_main_progressBar"));

            // A later launch loads the saved draft instead of seeding another.
            Device.Stop();
            Program.Launch(Folder);
            Assert.Equal(onboarding + " ", Text());
            Assert.Equal(1, Rows());
        }

        [Fact]
        public void Write()
        {
            Clear();
            Do("type Hello world", "keyboard down");
            Assert.Equal("<p dir=\"ltr\">Hello world</p>\n", Program.Html());
            // Eleven: five letters, the space, five letters, so inner spaces count.
            Assert.Equal("char_strip_count_reading TextView \"11\"", Line("char_strip_count_reading"));
            Assert.Equal("word_strip_wordcount_reading TextView \"2\"", Line("word_strip_wordcount_reading"));
            Assert.Equal("textarea_readingTime TextView \"< 1 minute\"", Line("textarea_readingTime"));

            Device.Stop();
            using (var db = new SQLite.SQLiteConnection(Path.Combine(Folder, "drafts.sqlite")))
                Assert.Equal("<p dir=\"ltr\">Hello world</p>\n", db.ExecuteScalar<string>("select Content from Draft where Stashed = 0"));
            Program.Launch(Folder);
            // Reloaded, the text gains the same trailing space as the seed.
            Assert.Equal("Hello world ", Text());
        }

        [Fact]
        public void Format()
        {
            Clear();
            Do("type Hello world", "select 0 5", "tap adapter_toolbar_bold");
            Assert.Equal("<p dir=\"ltr\"><b>Hello</b> world</p>\n", Program.Html());

            // Selecting plain text dims the button, selecting bold text lights it.
            Do("select 6 11", "tap textarea");
            Assert.Equal("adapter_toolbar_bold TextView \"B\" alpha=0.5", Line("adapter_toolbar_bold"));
            // A selection that moves only one end is read again.
            Do("select 0 11", "tap textarea");
            // 0–11 is bold only over 0–5, yet the button lights, so a partly bold range counts as
            // bold.
            Assert.Equal("adapter_toolbar_bold TextView \"B\"", Line("adapter_toolbar_bold"));

            // Taking the style off changes no text, and is still kept when the app goes.
            Do("tap adapter_toolbar_bold");
            Assert.Equal("<p dir=\"ltr\">Hello world</p>\n", Program.Html());
            Device.Stop();
            Program.Launch(Folder);
            // Reloading adds the trailing space, so caret 11 below sits between the d and that
            // space.
            Assert.Equal("<p dir=\"ltr\">Hello world </p>\n", Program.Html());

            // At the caret: bold on covers the character before it and what is typed next; off ends it.
            Do("tap textarea", "select 11 11", "tap adapter_toolbar_bold", "type X", "tap adapter_toolbar_bold", "type Y");
            // Bold at 11 takes in the d at 10, X typed while it is on is bold, and Y after turning
            // it off is plain.
            Assert.Equal("<p dir=\"ltr\">Hello worl<b>dX</b>Y </p>\n", Program.Html());
        }

        [Fact]
        public void Lists()
        {
            Clear();
            // The host's type command turns each backslash-n into a new line, and each new line
            // continues the numbering.
            Do("tap adapter_toolbar_listNumbered", "type one\\ntwo\\n");
            Assert.Equal("1. one\n2. two\n3. ", Text());
            // 17 is the end: "1. one" 6, newline 1, "2. two" 6, newline 1, "3. " 3.
            Assert.Equal(17, Caret());

            // Range 6–13 is the newline and "2. two"; deleting it leaves "3. three" as the second
            // item, renumbered 2.
            Do("type three", "select 6 13", "key del");
            Assert.Equal("1. one\n2. three", Text());

            Do("select 0 0", "type []");
            Assert.Equal("☐ 1. one\n2. three", Text());
            // With the caret at 0, each tap on the text toggles the box.
            Do("select 0 0", "tap textarea");
            Assert.Equal("☑ 1. one\n2. three", Text());
            Do("select 0 0", "tap textarea");
            Assert.Equal("☐ 1. one\n2. three", Text());
        }

        [Fact]
        public void UndoRedo()
        {
            Clear();
            // One undo takes back only the last typed character, the i.
            Do("type Hi", "tap adapter_toolbar_undo");
            Assert.Equal("H", Text());
            Assert.Equal("adapter_toolbar_redo AppCompatImageView", Line("adapter_toolbar_redo"));

            Do("tap adapter_toolbar_redo");
            Assert.Equal("Hi", Text());
            // With nothing left to redo, redo dims and undo stays lit.
            Assert.Equal("adapter_toolbar_redo AppCompatImageView alpha=0.5", Line("adapter_toolbar_redo"));
            Assert.Equal("adapter_toolbar_undo AppCompatImageView", Line("adapter_toolbar_undo"));
        }

        [Fact]
        public void Clipboard()
        {
            Clear();
            Do("type Hi");
            Assert.Equal("adapter_toolbar_paste AppCompatImageView alpha=0.5", Line("adapter_toolbar_paste"));

            // Copy from the text's own menu fills the clipboard and lights the paste button.
            Do("select 0 2", "longtap textarea", "menu android:copy");
            Assert.Equal("Hi", Device.ClipboardText);
            Assert.Equal("adapter_toolbar_paste AppCompatImageView", Line("adapter_toolbar_paste"));

            // Pasting "pasted" at 1 gives H + pasted + i, with the caret after it at 1 + 6 = 7.
            Do("clip pasted", "select 1 1", "tap adapter_toolbar_paste");
            Assert.Equal("Hpastedi", Text());
            Assert.Equal(7, Caret());

            // Cutting H leaves "pastedi", whose end, 7, is where the menu paste puts it back.
            Do("select 0 1", "longtap textarea", "menu android:cut", "select 7 7", "longtap textarea", "menu android:paste");
            Assert.Equal("pastediH", Text());

            // The toolbar paste keeps the text's formatting.
            Do("select 0 1", "tap adapter_toolbar_bold", "clip Y", "select 3 3", "tap adapter_toolbar_paste");
            // Y pasted at 3 comes in plain, the bold p stays, and the caret ends at 3 + 1 = 4.
            Assert.Equal("<p dir=\"ltr\"><b>p</b>asYtediH</p>\n", Program.Html());
            Assert.Equal(4, Caret());
        }

        [Fact]
        public void Find()
        {
            Clear();
            Do("type one two one", "tap adapter_toolbar_search", "focus adapter_toolbar_search", "type one", "key enter");
            Assert.Equal("adapter_toolbar_search_count TextView \"1 / 2\"", Line("adapter_toolbar_search_count"));
            Assert.NotNull(Line("adapter_toolbar_search_next"));
            // Each match adds one background-color span to the HTML; splitting on its opening
            // counts two.
            Assert.Equal(2, Program.Html().Split("<span style=\"background-color:").Length - 1);

            Do("tap adapter_toolbar_search_next");
            Assert.Equal("adapter_toolbar_search_count TextView \"2 / 2\"", Line("adapter_toolbar_search_count"));
            // The second "one" starts at 8, after "one two ".
            Assert.Equal(8, Caret());

            Do("focus adapter_toolbar_search", "type s");
            // "ones" does not occur: the count empties, next hides and the highlight spans leave
            // the HTML.
            Assert.Equal("adapter_toolbar_search_count TextView", Line("adapter_toolbar_search_count"));
            Assert.Null(Line("adapter_toolbar_search_next"));
            Assert.Equal("<p dir=\"ltr\">one two one</p>\n", Program.Html());
        }

        [Fact]
        public void CaretStrip()
        {
            Clear();
            // Offsets: "Three" ends at 14, "four!" at 20, the newlines are 20 and 21, "Five"
            // starts at 22 and "Seven" at 32.
            Do("type One two. Three four!\\n\\nFive six? Seven");
            // Each control moves the caret as its handler says: back from "Seve|n" (35), forward from "Three|" (14).
            var moves = new (int from, string id, int to)[]
            {
                (35, "char_strip_prevnav_1", 32), (35, "char_strip_prevnav_2", 32), (35, "char_strip_prevnav_3", 22), (35, "char_strip_prevnav_4", 22),
                (14, "char_strip_nextnav_1", 15), (14, "char_strip_nextnav_2", 20), (14, "char_strip_nextnav_3", 22), (14, "char_strip_nextnav_4", 22),
                (14, "char_strip_count_typing_container", 15), (14, "word_strip_wordcount_container_typing", 13),
            };
            foreach (var (from, id, to) in moves)
            {
                // Each tap starts from the table's caret, not from where the previous control left
                // it.
                OnMain(() => Textarea.SetSelection(from));
                Do("tap " + id);
                // The id as message names the control that moved the caret wrongly.
                Assert.True(to == Caret(), id);
            }

            // Lowering the keyboard swaps the typing strip for the reading strip, as Keyboard
            // checks, before the reading controls are tapped.
            Do("keyboard down", "select 14 14", "tap char_strip_count_reading_container");
            Assert.Equal(15, Caret());
            Do("tap word_strip_wordcount_container_reading");
            // From 15, where the character control left it, the word control moves the caret back
            // to 14.
            Assert.Equal(14, Caret());
        }

        [Fact]
        public void Keyboard()
        {
            Do("keyboard up");
            Assert.NotNull(Line("char_strip_typing"));
            Assert.Null(Line("char_strip_reading"));
            Assert.Null(Line("activity_main_fab"));
            Assert.NotNull(Line("activity_main_toolbar"));
            Assert.Null(Line("activity_main_ad"));
            // Keyboard up also disables the sliding panel and collapses it; keyboard down anchors
            // it again.
            Assert.Equal("sliding_panel SlidingUpPanelLayout disabled panel=COLLAPSED", Line("sliding_panel"));

            Do("keyboard down");
            Assert.NotNull(Line("char_strip_reading"));
            Assert.Null(Line("char_strip_typing"));
            Assert.NotNull(Line("activity_main_fab"));
            Assert.NotNull(Line("activity_main_ad"));
            Assert.Null(Line("activity_main_toolbar"));
            Assert.Equal("sliding_panel SlidingUpPanelLayout panel=ANCHORED", Line("sliding_panel"));

            // A plus user gets the toolbar, never the ad, with the keyboard down.
            Device.Stop();
            // Recorded while the app is stopped, so the relaunch finds the plus product among the
            // store's purchases.
            Billing.AddPurchase(ruff.ViewModels.ViewModel_Droid_Store._IAP_PLUS);
            Program.Launch(Folder);
            Assert.Null(Line("activity_main_ad"));
            Do("keyboard up", "keyboard down");
            Assert.NotNull(Line("activity_main_toolbar"));
            Assert.Null(Line("activity_main_ad"));
        }

        [Fact]
        public void Overlay()
        {
            Do("panel expanded");
            Assert.NotNull(Line("stashed_header"));
            Assert.Null(Line("textarea_quickActions"));
            Assert.Null(Line("textarea_settings_link"));
            Assert.EndsWith("disabled", Line("textarea"));

            Do("panel collapsed");
            Assert.Null(Line("stashed_header"));
            Assert.NotNull(Line("textarea_quickActions"));
            Assert.DoesNotContain("disabled", Line("textarea"));

            Do("tap textarea_settings_link");
            // The settings link turns the pager to page 0, where the navigation bar shows.
            Assert.Equal("activity_main_viewPager CustomViewPager page=0", Line("activity_main_viewPager"));
            Assert.NotNull(Line("adapter_navbar"));
            Do("page 1");
            Assert.Equal("activity_main_viewPager CustomViewPager page=1", Line("activity_main_viewPager"));
        }
    }
}
