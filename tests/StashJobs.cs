// The stash, settings, store, export and widget jobs, each run as a user does from the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Widget;
using ruff.droid.Models;
using ruff.shared.Models;
using Stubs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Base for the stash tests. It drives the app through the same gestures a user makes and
    /// checks the result on screen and in drafts.sqlite, which lives in the test's Folder.
    /// Subclasses reach the database only through Rows and Relaunch.
    /// </summary>
    public abstract class StashTest : AppTest
    {
        /// <summary>Replaces the whole draft by typing, then hides the keyboard.</summary>
        protected static void Write(string text) => Do("tap textarea", "select 0 " + OnMain(() => Textarea.Length()), "type " + text, "keyboard down");

        /// <summary>
        /// Two taps, in this order: the main FAB first, then its stash entry. StashFull shows that
        /// when the stash is full this call stores nothing and moves the pager to the stash page
        /// instead.
        /// </summary>
        protected static void Stash() => Do("tap activity_main_fab", "tap activity_main_fab_stash");

        /// <summary>
        /// Reads every Draft row straight from the file rather than through the app, so assertions
        /// see what was actually written. Each call opens a fresh connection, so it picks up every
        /// write made since the last call.
        /// </summary>
        protected List<Draft> Rows()
        {
            // The using declaration closes the connection when the method returns, which is why
            // ToList must materialise the rows before then.
            using var db = new SQLite.SQLiteConnection(Path.Combine(Folder, "drafts.sqlite"));
            return db.Table<Draft>().ToList();
        }

        /// <summary>Quits the app, adds stashed drafts (content, date) to drafts.sqlite and launches again.</summary>
        protected void Relaunch(params (string content, DateTime date)[] stashed)
        {
            // The app is stopped before the insert, so the seeded rows are already in the file
            // when the next launch reads it. Rows from earlier calls stay in place: KennelFull
            // relies on this, reaching ten stashed drafts as nine plus one.
            Device.Stop();
            using (var db = new SQLite.SQLiteConnection(Path.Combine(Folder, "drafts.sqlite")))
                foreach (var (content, date) in stashed) db.Insert(new Draft { Content = content, Date = date, Stashed = true });
            // The launch uses the same Folder, so both the seeded rows and the existing drafts are
            // loaded.
            Program.Launch(Folder);
        }
    }

    /// <summary>
    /// End-to-end stash, settings, store, export and widget flows. Each one is checked through
    /// screen lines, sent intents, the clipboard, toasts and the database rows.
    /// </summary>
    public class StashJobs : StashTest
    {
        [Fact]
        public void StashDraft()
        {
            // The draft is stored as HTML (a paragraph with dir="ltr"), while the list title shows
            // the plain text with two trailing newlines. The editor is emptied because clearing
            // after a stash is on by default; StashRules turns it off to show the difference.
            Write("Hello world");
            Stash();
            Assert.Equal("", Text());
            Assert.Contains("TextView \"Stashed. Tap to undo.\"", Screen);
            var stashed = Rows().Single(d => d.Stashed);
            Assert.Equal("<p dir=\"ltr\">Hello world</p>\n", stashed.Content);
            Assert.Equal("item_title TextView \"Hello world\\n\\n\"", Line("item_title"));
            Assert.Equal("item_date TextView \"Today\"", Line("item_date"));
            // The time label is the stored Date in h:mm tt form, so the expected value is read
            // from the row rather than from the clock.
            Assert.Equal($"item_time TextView \"{stashed.Date:h:mm tt}\"", Line("item_time"));

            // The toast, tapped within its 3 seconds, gives the draft back and takes it off the list.
            Do("tap textarea_toast");
            // The restored text has no trailing newlines, unlike the list title.
            Assert.Equal("Hello world", Text());
            Assert.Null(Line("item_date"));
            Assert.NotNull(Line("stashed_empty_text"));
            // Single() with no filter asserts that undoing leaves exactly one row, no longer
            // stashed, rather than a stashed row plus a new working row.
            Assert.False(Rows().Single().Stashed);

            // Once the toast has gone (and the FAB is back), a free user sees the count.
            Do("wait 2000");
            Stash();
            Do("wait 3000");
            Assert.Null(Line("textarea_toast"));
            // The count reads "1/10" because StashFull shows that ten stashed drafts is the cap
            // for a free user.
            Assert.Equal("stashed_count TextView \"1/10\"", Line("stashed_count"));
        }

        [Fact]
        public void StashedList()
        {
            Write("Hello world");
            Stash();
            // The wait outlasts the toast, so the next Write is not taken as a tap on it.
            Do("wait 3000");
            Write("Second");

            // With text in the editor a prompt asks first; cancel leaves everything as it was.
            Do("tap item_title");
            // The prompt has three answers. Neutral cancels; positive stashes the editor text and
            // opens the draft; negative (see StashRules) discards the editor text.
            Assert.Contains("TextView \"There is text in the editor. Stash it and open this draft, or discard it?\"", Screen);
            Assert.Contains("Button \"Stash\"", Screen);
            Assert.Contains("Button \"Discard\"", Screen);
            Do("dialog neutral");
            Assert.Equal("Second", Text());
            Do("tap item_title", "dialog positive");
            // After the positive answer the editor holds the old draft, and "Second" has taken its
            // place in the stashed list.
            Assert.Equal("Hello world\n\n", Text());
            Assert.Equal("item_title TextView \"Second\\n\\n\"", Line("item_title"));

            // Drains intents sent earlier, so the Single() below sees only the share.
            Device.TakeSentIntents();
            Do("longtap item_title", "menu stashed_share");
            // The share sends both the HTML and the plain text, wrapped in a chooser titled "Send
            // to".
            Assert.Equal("android.intent.action.CHOOSER [android.intent.action.SEND type=text/plain HTML_TEXT=\"<p dir=\"ltr\">Second</p>\\n\" TEXT=\"Second\\n\\n\"] TITLE=\"Send to\"", Device.TakeSentIntents().Single());

            Do("longtap item_title", "menu stashed_copy");
            var clip = Device.Clipboard.GetItemAt(0);
            // Copy puts both forms on the clipboard: plain text with trailing newlines, and the
            // stored HTML.
            Assert.Equal(("Second\n\n", "<p dir=\"ltr\">Second</p>\n"), (clip.Text, clip.HtmlText));

            // Respark shows the stashed draft read-only until the transient bar's action.
            Do("tap item_footer", "menu stashed_respark");
            // The reparked draft is shown disabled, and the working draft is not overwritten;
            // StashRules checks that nothing is saved while it is shown.
            Assert.Equal("textarea BEditText \"Second\\n\\n\" disabled", Line("textarea"));
            Assert.Equal("activity_main_transientBar_text TextView \"Read only\"", Line("activity_main_transientBar_text"));
            // The transient bar's action brings back the working draft and removes the bar.
            Do("tap activity_main_transientBar_action");
            Assert.Equal("textarea BEditText \"Hello world\\n\\n\"", Line("textarea"));
            Assert.Null(Line("activity_main_transientBar"));

            // Delete asks for confirmation first; the positive answer removes the row.
            Do("longtap item_title", "menu stashed_delete", "dialog positive");
            Assert.NotNull(Line("stashed_empty_text"));
            Assert.DoesNotContain(Rows(), d => d.Stashed);
        }

        [Fact]
        public void StashFull()
        {
            // Seeds ten stashed drafts one minute apart, the newest one minute ago, which fills
            // the free stash.
            Relaunch(Enumerable.Range(1, 10).Select(i => ($"<p dir=\"ltr\">Draft {i}</p>\n", DateTime.Now.AddMinutes(-i))).ToArray());
            Do("page 2");
            Assert.Equal("title_kennelFull TextView \"Stash full\"", Line("title_kennelFull"));
            Assert.NotNull(Line("text_kennelFull"));
            Assert.NotNull(Line("icon_error"));
            // When full, the stash page shows the warning block in place of the usual stash title.
            Assert.Null(Line("title_stash"));

            // The stash action takes no 11th draft and shows the warning instead.
            Do("page 1");
            Write("Eleven");
            Stash();
            // The refused stash switches the pager to page 2. The stashed count stays at ten, and
            // "Eleven" remains the working draft.
            Assert.Equal("activity_main_viewPager CustomViewPager page=2", Line("activity_main_viewPager"));
            Assert.Equal("title_kennelFull TextView \"Stash full\"", Line("title_kennelFull"));
            Assert.Equal(10, Rows().Count(d => d.Stashed));
            Assert.Equal("<p dir=\"ltr\">Eleven</p>\n", Rows().Single(d => !d.Stashed).Content);
            Do("tap btn_learnMore");
            // Learn more opens the upgrade activity, which Program.Screen lists first.
            Assert.Equal("[Activity_Upgrade]", Program.Screen()[0]);
        }

        [Fact]
        public void Upgrade()
        {
            Do("tap activity_main_fab", "tap activity_main_fab_upgrade");
            // With the billing stub, the product is listed, buying fails and there is nothing to
            // restore.
            Assert.Equal("activity_upgrade_product TextView \"og_ruff_plus – $0.99\"", Line("activity_upgrade_product"));
            Do("tap activity_upgrade_buy");
            Assert.Equal("activity_upgrade_status TextView \"The purchase did not go through.\"", Line("activity_upgrade_status"));
            Do("tap activity_upgrade_restore");
            Assert.Equal("activity_upgrade_status TextView \"No purchase to restore.\"", Line("activity_upgrade_status"));
            Do("back");
            Assert.False(Settings_Droid.Instance().isPlusUser());
            // After going back the user is still not plus, so the ad view is still shown.
            Assert.NotNull(Line("activity_main_ad"));
        }

        [Fact]
        public void ChangeSettings()
        {
            Do("page 0");
            // Page 0 holds the settings; these are the defaults.
            Assert.Equal("settings_theme TextView \"System\"", Line("settings_theme"));
            Assert.Equal("settings_cbx_dynamicTheming CheckBox \"Night theme\"", Line("settings_cbx_dynamicTheming"));

            Do("tap settings_btn_textSizeXL", "tap settings_btn_textWeightBold", "tap settings_cbx_dynamicTheming",
               "tap settings_themeNightFrom", "menu theme_night_from_p9", "tap settings_widget_background", "menu widget_background_opaque");
            // TextSize is in pixels, so the XL size is checked as 20 multiplied by the display
            // density.
            Assert.Equal(20 * Android.Content.Res.Resources.App.DisplayMetrics.Density, OnMain(() => Textarea.TextSize));
            Assert.Equal("roboto_bold", OnMain(() => Textarea.Typeface.ToString()));
            Assert.Equal("settings_themeNightFrom TextView \"9pm\"", Line("settings_themeNightFrom"));
            Assert.Equal("settings_widget_background TextView \"Opaque\"", Line("settings_widget_background"));
            Assert.True(Settings_Droid.Instance().DynamicTheming());

            // The backup tab replaces the settings panel.
            Do("tap adapter_navbar_backup");
            Assert.NotNull(Line("action_exportText"));
            Assert.Null(Line("settings_theme"));
            Do("tap adapter_navbar_settings");

            // Startup settings take effect on the next launch.
            Do("tap settings_startupKeyboard", "menu menu_startupKeyboard_open", "tap settings_startupTypeFrom", "menu menu_startupTypeFrom_bottom");
            // The startup choices take effect only at launch: after Relaunch the typing strip is
            // visible and the caret sits at the end of the text.
            Relaunch();
            Assert.NotNull(Line("char_strip_typing"));
            Assert.Equal(Text().Length, OnMain(() => Textarea.SelectionStart));

            // The toolbar's quick buttons (shown with the keyboard up).
            Do("tap adapter_toolbar_textSize", "tap adapter_toolbar_weight");
            // From XL and bold, the toolbar's size and weight buttons give 30 times the density
            // and the light face.
            Assert.Equal(30 * Android.Content.Res.Resources.App.DisplayMetrics.Density, OnMain(() => Textarea.TextSize));
            Assert.Equal("roboto_light", OnMain(() => Textarea.Typeface.ToString()));

            // A theme restarts the activity in that theme, on the same page.
            var before = ruff.Activity_Main.Instance();
            Do("keyboard down", "page 0", "tap settings_theme", "menu theme_dark");
            Assert.NotSame(before, ruff.Activity_Main.Instance());
            Assert.Equal("dark", Settings._CS);
            Assert.Equal("settings_theme TextView \"Dark\"", Line("settings_theme"));
            // With an explicit dark theme, the night-theme checkbox is disabled.
            Assert.Equal("settings_cbx_dynamicTheming CheckBox \"Night theme\" disabled", Line("settings_cbx_dynamicTheming"));

            Do("tap settings_textFont", "menu font_sans");
            Assert.Equal("settings_textFont TextView \"Sans serif\"", Line("settings_textFont"));
            Do("tap settings_textFont", "menu font_mono");
            Assert.Equal("settings_textFont TextView \"Mono\"", Line("settings_textFont"));
        }

        [Fact]
        public void Export()
        {
            // The exported file starts with today's date. The working draft comes first; the bone
            // separator then precedes each stashed draft, shown with its date and time, and the
            // text ends with EOF.
            Write("Hello world");
            Stash();
            Write("Second");
            Do("page 0", "tap adapter_navbar_backup", "tap action_exportText");
            Assert.Contains("Exported to ruff.backup.txt", Device.TakeToasts());
            // The export also requests write-storage permission, which the test checks was
            // granted.
            Assert.True(Device.IsGranted(Android.Manifest.Permission.WriteExternalStorage));

            string text = File.ReadAllText(Path.Combine(Folder, "ruff.backup.txt"));
            var stashed = Rows().Single(d => d.Stashed).Date;
            Assert.StartsWith(DateTime.Now.ToString("MMMM dd") + " ", text);
            Assert.EndsWith($"\n—\nSecond\n\n\n🦴\n\n\n{stashed:MMMM dd} {ruff.droid.Strings.str_Time.time(stashed)}\n—\nHello world\n\n\n\nEOF", text);
        }

        [Fact]
        public void Widget()
        {
            Write("Hello world");
            // With the default settings the widget uses the sourcecode layouts, a black title and
            // the translucent black outline. Its list view is disabled for a free user.
            var widget = string.Join("\n", Device.UpdateWidgets());
            Assert.Contains("(Widget) layout=@layout/widget_list_sourcecode", widget);
            Assert.Contains("#widget_title_text \"Drafts\" color=#FF000000", widget);
            Assert.Contains("#widget_content_container background=@drawable/widget_outline_translucent_black", widget);
            Assert.Contains("ListView #widget_listView disabled", widget);
            Assert.Contains("item 0: layout=@layout/widget_item_sourcecode", widget);
            Assert.Contains("#textViewContent \"Hello world\\n\\n\" color=#FF000000", widget);

            Write("Bye");
            // Each UpdateWidgets call renders the current draft, so the new text appears.
            Assert.Contains("#textViewContent \"Bye\\n\\n\"", string.Join("\n", Device.UpdateWidgets()));

            // Tapping the title opens the app.
            Device.Stop();
            Device.TapWidget(ruff.Droid.Resource.Id.widget_title_container);
            Device.Looper.Pump(500);
            Assert.IsType<ruff.Activity_Main>(Device.CurrentActivity);
        }
    }
}
