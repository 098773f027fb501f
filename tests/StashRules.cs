// The rules the stash, settings, store, export and widget jobs rest on.
using System;
using System.Globalization;
using System.Linq;
using Plugin.InAppBilling;
using ruff;
using ruff.droid.Classes;
using ruff.droid.Models;
using ruff.droid.ViewModels;
using ruff.ViewModels;
using Stubs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Unit-level checks behind the stash flows. Many call the database helper, settings and store
    /// directly on the main thread instead of going through gestures.
    /// </summary>
    public class StashRules : StashTest
    {
        /// <summary>
        /// The database helper that the app itself uses, reached through ViewModel_Droid, so the
        /// calls below act on live app state.
        /// </summary>
        static ruff.Classes.LocalDatabaseHelper_Droid Db => ViewModel_Droid.Instance().Db();
        static string Widget() => string.Join("\n", Device.UpdateWidgets());

        [Fact]
        public void Stash_WithClearOff_KeepsACopy()
        {
            // Tapping the checkbox turns clear-after-stash off. The stash then copies the draft:
            // two rows with the same HTML, one stashed, and the editor keeps its text.
            Do("page 0", "tap settings_cbx_clearTextPostStash", "page 1");
            Write("Hello world");
            Stash();
            Assert.Equal("Hello world", Text());
            Assert.Equal("item_title TextView \"Hello world\\n\\n\"", Line("item_title"));
            var rows = Rows();
            Assert.Equal(2, rows.Count);
            Assert.All(rows, d => Assert.Equal("<p dir=\"ltr\">Hello world</p>\n", d.Content));
            Assert.Single(rows, d => d.Stashed);
        }

        [Fact]
        public void Fetch_ByDiscardOrIntoAnEmptyEditor_DiscardsTheCurrentDraft()
        {
            Write("Hello world");
            Stash();
            Do("wait 3000");
            Write("Second");
            // The negative answer (Discard) drops "Second". The fetched draft becomes the only
            // row, no longer stashed, and the stashed list is empty.
            Do("tap item_title", "dialog negative");
            Assert.Equal("Hello world\n\n", Text());
            Assert.NotNull(Line("stashed_empty_text"));
            Assert.Equal("<p dir=\"ltr\">Hello world</p>\n", Rows().Single(d => !d.Stashed).Content);
            Assert.Single(Rows());

            // An empty editor takes the draft straight in, and its own empty draft goes.
            Stash();
            Do("wait 3000", "tap item_title");
            Assert.Null(Device.Dialog);
            Assert.Equal("Hello world\n\n", Text());
            Assert.False(Rows().Single().Stashed);
        }

        [Fact]
        public void Update_IsHeldBackAfterAFetchAndWhileReadOnly()
        {
            Write("Hello world");
            OnMain(() =>
            {
                // Marks a fetch as just happened, so the update below is held back and the row
                // keeps "Hello world". After 1100 ms the same update saves "Changed", so the hold
                // ends within that time.
                Fragment_Textarea.TextWatcher._lastFetch = DateTime.Now;
                Textarea.Text = "Changed";
                Db.update();
            });
            Assert.Equal("<p dir=\"ltr\">Hello world</p>\n", Rows().Single().Content);
            Do("wait 1100");
            OnMain(() => Db.update());
            Assert.Equal("<p dir=\"ltr\">Changed</p>\n", Rows().Single().Content);

            // A reparked draft shown read-only is never saved, neither over itself nor the working draft.
            Relaunch(("Old draft", DateTime.Now.AddMinutes(-5)));
            // While the reparked draft is shown read-only, an update changes neither row. Ordering
            // by Id gives the working draft first, then the seeded one.
            Do("longtap item_title", "menu stashed_respark", "wait 1100");
            OnMain(() => Db.update());
            Assert.Equal(new[] { "<p dir=\"ltr\">Changed</p>\n", "Old draft" }, Rows().OrderBy(d => d.Id).Select(d => d.Content));
        }

        [Fact]
        public void SelectStashed_CutsPreviewsAndLabelsDays()
        {
            // Four ages, one per label: now gives "Today"; one minute before midnight gives
            // "Yesterday"; three days back at 09:00 gives the first three letters of the weekday
            // name; thirty days back gives month and day.
            DateTime now = DateTime.Now, lateYesterday = now.Date.AddMinutes(-1), threeDays = now.Date.AddDays(-3).AddHours(9), month = now.AddDays(-30);
            Relaunch(("0123456789", now), (new string('a', 300), lateYesterday), ("x", threeDays), ("y", month));
            var drafts = OnMain(() => Db.selectStashed());
            // Previews are cut at 239 characters: the 300 a's become 239. Shorter texts stay
            // whole.
            Assert.Equal(new[] { "0123456789", new string('a', 239), "x", "y" }, drafts.Select(d => d._preview));
            Assert.Equal(new[] { "Today", "Yesterday", threeDays.ToString("dddd").Substring(0, 3), month.ToString("MMMM dd") }, drafts.Select(d => d._date));
            // This time is in lower case ("11:59 pm"), while the stashed list shows "12:00 PM"
            // form.
            Assert.Equal("11:59 pm", drafts[1]._time);
            Assert.Equal(4, Db.NumStashed());
        }

        [Fact]
        public void StashedList_CutsPreviewsAt180AndLabelsDays()
        {
            // One draft is stamped noon of the previous day. The other, three days back at 09:05,
            // is labelled with the full English weekday name.
            DateTime yesterday = DateTime.Now.Date.AddHours(-12), threeDays = DateTime.Now.Date.AddDays(-3).AddHours(9).AddMinutes(5);
            // spaced is 185 x's, one space, then 114 y's, 300 characters in all. Its title keeps
            // the 185 x's, up to the first space, and adds "...". The 200 z's contain no space and
            // are shown whole.
            string spaced = new string('x', 185) + " " + new string('y', 114), unbroken = new string('z', 200);
            Relaunch((spaced, yesterday), (unbroken, threeDays));
            var titles = OnMain(() => Program.Screen()).Select(l => l.Trim()).Where(l => l.StartsWith("item_")).ToList();
            // Each draft gives four item_ lines (title, footer, date, time), so Take(8) covers
            // both drafts.
            Assert.Equal(new[]
            {
                $"item_title TextView \"{new string('x', 185)}...\\n\\n\"", "item_footer RelativeLayout", "item_date TextView \"Yesterday\"", "item_time TextView \"12:00 PM\"",
                $"item_title TextView \"{unbroken}\\n\\n\"", "item_footer RelativeLayout", $"item_date TextView \"{threeDays.ToString("dddd", new CultureInfo("en"))}\"", "item_time TextView \"9:05 AM\"",
            }, titles.Take(8));
        }

        [Fact]
        public void ExportPlainText_StampsOnlyTheNewestWithTheClock()
        {
            DateTime older = DateTime.Now.AddDays(-3).Date.AddHours(9).AddMinutes(5), working = DateTime.Now.AddDays(-2);
            // Stops the app and moves every existing row (the working draft) two days back by
            // writing its Ticks with raw SQL, before a stashed "Old" draft is seeded.
            Device.Stop();
            using (var db = new SQLite.SQLiteConnection(System.IO.Path.Combine(Folder, "drafts.sqlite")))
                db.Execute("update Draft set Date = ?", working.Ticks);
            Relaunch(("<p dir=\"ltr\">Old</p>\n", older));
            string text = OnMain(() => Db.exportPlainText());
            // The working draft comes first with its stored date but the current clock time. The
            // stashed draft keeps its stored 9:05 am.
            Assert.StartsWith($"{working:MMMM dd} {ruff.droid.Strings.str_Time.time(DateTime.Now)}\n—\nWelcome.", text);
            Assert.EndsWith($"\n🦴\n\n\n{older:MMMM dd} 9:05 am\n—\nOld\n\n\n\nEOF", text);
        }

        [Fact]
        public void ToggleTheme_CyclesDarkLightLessDark()
        {
            // Four toggles, each followed by a 300 ms wait, give the sequence dark (2), light (1),
            // less_dark (3), dark (2). The theme number and the colour-scheme name change
            // together.
            var themes = Enumerable.Range(0, 4).Select(_ =>
            {
                OnMain(() => Settings_Droid.Instance().ToggleTheme());
                Do("wait 300");
                return (Settings_Droid.Instance().Theme(), ruff.shared.Models.Settings._CS);
            }).ToArray();
            Assert.Equal(new[] { (2, "dark"), (1, "light"), (3, "less_dark"), (2, "dark") }, themes);
        }

        [Fact]
        public void ThemeActual_UsesTheNightThemeInAWindowAcrossMidnight()
        {
            // The night windows are built around the current hour, so the expected results hold
            // whatever the time of day.
            int hour = DateTime.Now.Hour;
            int Actual(int from, int to)
            {
                OnMain(() => { Settings_Droid.Instance().SetThemeNightFrom(from); Settings_Droid.Instance().SetThemeNightTo(to); });
                Do("wait 300");
                return Settings_Droid.Instance().ThemeActual();
            }
            // Day theme is set to 1 and night theme to 3. Before dynamic theming is turned on, the
            // actual theme stays 1 even inside the window.
            OnMain(() => { Settings_Droid.Instance().SetTheme(1); Settings_Droid.Instance().SetThemeNight(3); });
            Do("wait 300");
            Assert.Equal(1, Actual(hour, 0));
            OnMain(() => Settings_Droid.Instance().ToggleDynamicTheming());
            Do("wait 300");
            Assert.Equal(3, Actual(hour, 0));
            // The upper bound is exclusive. From 24 to hour+1 the window contains the current hour
            // and gives 3; ending at hour leaves it out and gives 1.
            Assert.Equal(3, Actual(24, hour + 1));
            Assert.Equal(1, Actual(24, hour));
        }

        [Fact]
        public void KennelFull_AtTenStashedForFreeUsersOnly()
        {
            // Nine stashed drafts are not full. A relaunch that adds a tenth makes the stash full,
            // because earlier rows remain.
            Relaunch(Enumerable.Range(1, 9).Select(i => ("d" + i, DateTime.Now.AddMinutes(-i))).ToArray());
            Assert.False(Settings_Droid.Instance().isKennelFull());
            Relaunch(("d10", DateTime.Now.AddMinutes(-10)));
            Assert.True(Settings_Droid.Instance().isKennelFull());

            // With the plus purchase recorded, the next launch makes the user plus. The limit no
            // longer applies, and the stash page shows its normal title.
            Billing.AddPurchase(ViewModel_Droid_Store._IAP_PLUS);
            Relaunch();
            Assert.True(Settings_Droid.Instance().isPlusUser());
            Assert.False(Settings_Droid.Instance().isKennelFull());
            Do("page 2");
            Assert.NotNull(Line("title_stash"));
            Assert.Null(Line("title_kennelFull"));
        }

        [Fact]
        public void Store_StaysUnpaidUntilAPendingPurchaseCompletes()
        {
            var store = ViewModel_Droid_Store.Instance;
            // Buying through the billing stub fails: the result is false and the item stays
            // inactive.
            var bought = OnMain(() => store.MakePurchase(ViewModel_Droid_Store._IAP_PLUS));
            Do("wait 300");
            Assert.False(bought.Result);
            Assert.False(store.isItemActive(ViewModel_Droid_Store._IAP_PLUS));

            // A pending payment grants nothing; once it completes, the launch check grants plus and acknowledges it.
            var purchase = Billing.AddPurchase(ViewModel_Droid_Store._IAP_PLUS, PurchaseState.PaymentPending, "token");
            // Records the pending token. While the stub reports PaymentPending, a launch grants
            // nothing; once it reports Purchased, the next launch activates the item, clears the
            // pending token to "" and acknowledges the purchase.
            OnMain(() => Settings_Droid.Instance().SetPaymentPending(false, "token"));
            Relaunch();
            Assert.False(Settings_Droid.Instance().isPlusUser());
            purchase.State = PurchaseState.Purchased;
            Relaunch();
            Assert.True(ViewModel_Droid_Store.Instance.isItemActive(ViewModel_Droid_Store._IAP_PLUS));
            Assert.Equal("", Settings_Droid.Instance().PaymentPending());
            Assert.True(purchase.IsAcknowledged);
        }

        [Fact]
        public void Widget_LayoutAndColoursFollowTheSettings()
        {
            var s = Settings_Droid.Instance();
            // Roboto with a white foreground uses the plain widget_list and widget_item layouts, a
            // white title and the default translucent outline.
            OnMain(() => { s.SetTypography("roboto"); s.SetWidgetForeground("white"); });
            string w = Widget();
            Assert.Contains("layout=@layout/widget_list\n", w);
            Assert.Contains("item 0: layout=@layout/widget_item\n", w);
            Assert.Contains("#widget_title_text \"Drafts\" color=#FFFFFFFF", w);
            Assert.Contains("background=@drawable/widget_outline_translucent\n", w);

            // Consolas selects its own layout. Opaque with the white foreground gives the grey50
            // outline, and transparent gives the bare outline.
            OnMain(() => { s.SetTypography("consolas"); s.SetWidgetBackground("opaque"); });
            w = Widget();
            Assert.Contains("layout=@layout/widget_list_consolas", w);
            Assert.Contains("background=@drawable/widget_outline_grey50", w);
            OnMain(() => s.SetWidgetBackground("transparent"));
            Assert.Contains("background=@drawable/widget_outline\n", Widget());

            // Any other background counts as opaque.
            OnMain(() => { s.SetWidgetBackground("other"); s.SetWidgetForeground("black"); });
            // An unknown background value reports as opaque; with the black foreground it gives
            // the bluegray900 outline.
            Assert.Equal((true, false, false), (s.isWidgetOpaque(), s.isWidgetTranslucent(), s.isWidgetTransparent()));
            Assert.Contains("background=@drawable/widget_outline_bluegray900", Widget());

            Billing.AddPurchase(ViewModel_Droid_Store._IAP_PLUS);
            Relaunch();
            // For a plus user the list view is no longer disabled.
            Assert.Contains("ListView #widget_listView\n", Widget());
        }

        [Fact]
        public void OnSwipeListener_DirectionRanges()
        {
            var l = new OnSwipeListener();
            // For getDirection, the first point moves to the second: y falling from 10 to 0 is up,
            // y rising is down, x falling is left, x rising is right.
            Assert.Equal(new[] { OnSwipeListener.Direction.up, OnSwipeListener.Direction.down, OnSwipeListener.Direction.left, OnSwipeListener.Direction.right },
                new[] { l.getDirection(0, 10, 0, 0), l.getDirection(0, 0, 0, 10), l.getDirection(10, 0, 0, 0), l.getDirection(0, 0, 10, 0) });
            // Each boundary belongs to the range it opens: 45 up to 135 is up, 135 up to 225 is
            // left, 225 up to 315 is down, and anything else, such as 44.9 or 315, is right.
            Assert.Equal(new[] { OnSwipeListener.Direction.right, OnSwipeListener.Direction.up, OnSwipeListener.Direction.left, OnSwipeListener.Direction.down, OnSwipeListener.Direction.right },
                new[] { 44.9, 45, 135, 225, 315 }.Select(OnSwipeListener.fromAngle));
        }
    }
}
