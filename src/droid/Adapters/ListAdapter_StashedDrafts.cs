/*
 * Backs a ListView of stashed drafts, showing each row as a relative day or month-and-day label, a
 * time and up to 140 characters of the draft as plain text. A tap or long press stores the row
 * position in the static _selectedIndex and opens a popup menu for that row, which can share,
 * load, sniff, copy or delete the draft. Loading and sniffing go through fetch, which calls the
 * database or view model for the draft at _selectedIndex and then refills the main text area from
 * the view model's current draft. The nested listener classes reach the adapter through the static
 * _instance and read the shared _selectedIndex and _popup, so an adapter must exist before any
 * menu or dialog callback runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;

using static Android.Widget.PopupMenu;
using ruff.droid.Classes;
using ruff.droid.Strings;
using ruff.shared.Models;
using ruff.shared.ViewModels;
using ruff.droid.ViewModels;
using ruff.shared.Classes;
using ruff.droid.Models;
using Xamarin.Essentials;
using System.Text;
using Android.Transitions;

using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using Fragment = AndroidX.Fragment.App.Fragment;

using Console = System.Console;

namespace ruff.droid.Adapters
{
    public class ListAdapter_StashedDrafts : BaseAdapter<ListAdapter_StashedDrafts.ListItem_StashedDraft>
    {
        Context _context;
        List<Draft> _drafts;
        /// <summary>
        /// One holder per draft, created in the constructor; Count and the indexer read this list,
        /// so the row count is the draft count at construction time.
        /// </summary>
        List<ListItem_StashedDraft> _views = new List<ListItem_StashedDraft>();
        /// <summary>
        /// Set by each constructor call, so Instance() and every nested listener use the most
        /// recently built adapter.
        /// </summary>
        public static ListAdapter_StashedDrafts _instance;
        LayoutInflater _layoutInflater;
        ListView _listView;
        /// <summary>
        /// Position of the row last tapped or long-pressed; every menu action and dialog callback
        /// reads _drafts at this index.
        /// </summary>
        public static int _selectedIndex;
        /// <summary>
        /// Non-null while a menu is showing; the click handlers open a new menu only when it is
        /// null, and PopupDismissListener sets it back to null.
        /// </summary>
        public static AndroidX.AppCompat.Widget.PopupMenu _popup;

        //constructor
        public ListAdapter_StashedDrafts(Context context, List<Draft> drafts, ListView listView)
        {
            _instance = this;
            _drafts = drafts;
            // Placeholder holders with no views; each one is bound the first time GetView runs for
            // its position.
            for (int i=0; i<_drafts.Count; i++) { _views.Add(new ListItem_StashedDraft()); }
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _listView = listView;
            // A tap and a long press lead to the same popup menu.
            _listView.ItemClick += _listView_ItemClick;
            _listView.ItemLongClick += _listView_ItemLongClick;
        }
        
        //get view
        public override View GetView (int position, View view, ViewGroup parent)
        {
            try {
                ListItem_StashedDraft holder;
                //create new views
                if (view == null) {
                    // A row is inflated only when the ListView offers no recycled view; its holder
                    // caches the child views and is stored in the Tag so a recycled row skips the
                    // FindViewById lookups.
                    view = _layoutInflater.Inflate(Resource.Layout.mainListItem_stashed, null);
                    holder = new ListItem_StashedDraft(view, _drafts[position]);
                    //set tag for holder
                    view.Tag = holder;
                }
                //or use old ones
                else {
                    //get holder from tag
                    holder = (ListItem_StashedDraft) view.Tag;
                }
                // Binds the placeholder holder for this position to the row view only once; after
                // that SetView returns early, even if a different recycled view is passed later.
                _views[position].SetView(view);
                //get draft
                Draft draft = _drafts[position];
                //set subtitle
                int days = DateTime.Now.Date.Subtract(draft.Date.Date).Days;
                string language = "en";
                // Lower-cased device language code, used below to build a CultureInfo; any failure
                // keeps "en".
                try { language = Java.Util.Locale.Default.Language.ToLower(); } catch (Exception e) { language = "en"; }
                string subtitle = "";
                // Produces Today for 0 days and Yesterday for 1. From 2 to 7 days it gives the
                // weekday name, so 3 days gives a weekday name in the device language. Over 7 days
                // it gives month and day, as in "March 05". A future date gives a negative count
                // and also falls to the weekday case.
                if (days <= 7) {
                    switch (days)
                    {
                        case 0:
                            subtitle = Activity_Main.Instance().GetString(Resource.String.str_Today);
                            break;
                        case 1:
                            subtitle = Activity_Main.Instance().GetString(Resource.String.str_Yesterday);
                            break;
                        default:
                            // If the culture cannot be built, the weekday is formatted with the
                            // current culture.
                            try { subtitle = draft.Date.ToString("dddd", new CultureInfo(language)); } catch (Exception e) { subtitle = draft.Date.ToString("dddd"); }
                            break;
                    }
                }
                else {
                    try { subtitle = draft.Date.ToString("MMMM dd", new CultureInfo(language)); } catch (Exception e) { subtitle = draft.Date.ToString("MMMM dd"); }
                }
                // Day and month names are lower case in some languages, so the first letter is
                // raised to match the Today and Yesterday strings.
                subtitle = Convertor_Text.upperCaseFirstLetter(subtitle);
                holder._date.Text = subtitle;
                //set time
                holder._time.Text = str_Time.time(draft.Date);
                //get text
                int limit = 140;
                // limit becomes the smaller of 140 and the content length. A 200-character draft
                // keeps its first 140 characters and gets "...", while a 90-character draft stays
                // whole.
                if (draft.Content.Length<limit) { limit = draft.Content.Length; }
                string text = draft.Content.Substring(0, limit);
                // The ellipsis is added only when the content was cut.
                if (draft.Content.Length > 140) { text += "..."; }
                // Text not starting with '<' is treated as plain text and turned into HTML, so
                // both kinds of content pass through Html.FromHtml on the next line.
                if (!text.StartsWith('<')) { text = Html.ToHtml(new SpannableString(text)); }
                //set title
                holder._title.Text = new SpannableStringBuilder(Html.FromHtml(text)).ToString();
                return view;
            }
            catch (Exception e) { return null; }
        }

        //derived
        public override ListItem_StashedDraft this[int position] { get { return _views[position]; } }

        //derived
        public override int Count { get { return _views.Count; } }

        //derived
        public override long GetItemId(int position) { return position; }

        /* LISTENERS */

        //list item clicked
        private void _listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try {
                // Ignores the tap while a menu is already open.
                if (_popup == null) {
                    ListItem_StashedDraft item = _views[e.Position];
                    _selectedIndex = e.Position;
                    //create popup
                    View parent_linearlayout = ((Android.Widget.LinearLayout)e.View).GetChildAt(0);
                    // The row root must be a LinearLayout whose first child is also a
                    // LinearLayout, and the menu anchors on that inner layout's second child. Any
                    // other layout throws, and the catch below resets _popup.
                    View anchorView = ((Android.Widget.LinearLayout)parent_linearlayout).GetChildAt(1);
                    _popup = new AndroidX.AppCompat.Widget.PopupMenu(_context, anchorView);
                    _popup.Inflate(Resource.Menu.mainListPopup_stashed);
                    _popup.SetOnMenuItemClickListener(new PopupMenuListener());
                    _popup.SetOnDismissListener(new PopupDismissListener());
                    //change popup menu typeface
                    Helper_Layout.ChangeStashedPopupTypeface(_popup);
                    _popup.Show();
                }
            }
            catch (Exception) { _popup = null; }
        }
        /// <summary>
        /// Does the same work as ItemClick, but its catch leaves _popup unchanged.
        /// </summary>
        private void _listView_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            try {
                if (_popup == null) {
                    ListItem_StashedDraft item = _views[e.Position];
                    _selectedIndex = e.Position;
                    //create popup
                    View parent_linearlayout = ((Android.Widget.LinearLayout)e.View).GetChildAt(0);
                    View anchorView = ((Android.Widget.LinearLayout)parent_linearlayout).GetChildAt(1);
                    _popup = new AndroidX.AppCompat.Widget.PopupMenu(_context, anchorView);
                    _popup.Inflate(Resource.Menu.mainListPopup_stashed);
                    _popup.SetOnMenuItemClickListener(new PopupMenuListener());
                    _popup.SetOnDismissListener(new PopupDismissListener());
                    //change popup menu typeface
                    Helper_Layout.ChangeStashedPopupTypeface(_popup);
                    _popup.Show();
                }
            }
            catch (Exception) { }
        }

        //fetch from database according to popup menu - or from db directly if trash = true
        public void fetch(bool trash = false, bool sniff = false)
        {
            //trash
            if (trash) { ViewModel_Droid.Instance().Db().trashThenFetch( _drafts[_selectedIndex].Id ); }
            //load into meta
            else if (!sniff) { ViewModel_Droid.Instance().Db().stashThenFetch( _drafts[_selectedIndex].Id ); }
            //sniff
            else { ViewModel.Instance().SetPreppingSniff(_instance._drafts[_selectedIndex].Id); }
            //displays fetched
            string current = "";
            // Whichever branch ran above, the text area is filled from the view model's current
            // draft rather than from _drafts.
            current = ViewModel.Instance().DraftHandler().Current().Content;
            // Plain-text content is turned into HTML and cleaned, so it takes the same
            // Html.FromHtml path as stored HTML.
            if (!current.StartsWith('<')) {
                current = Html.ToHtml(new SpannableString(current));
                current = Helper_String.CleanUpHtml(current);
            }
            SpannableStringBuilder ssb = new SpannableStringBuilder(Html.FromHtml(current));
            // Recorded just before the clear and append below, which raise text-change events on
            // the text area.
            Fragment_Textarea.TextWatcher._lastFetch = DateTime.Now;
            Activity_Main.Instance().Content().Textarea().Text = "";
            // Appending a SpannableStringBuilder keeps the parsed formatting spans in the editable
            // text, which plain assignment of a string would drop.
            Activity_Main.Instance().Content().Textarea().EditableText.Append(ssb);
            ruff.Droid.Classes.Helper_Animation.flashSlow(Activity_Main.Instance(), Activity_Main.Instance().Content().Textarea());
            //scroll to show current date fetched
            Activity_Main.Instance().Content().Textarea().Visibility = ViewStates.Gone;
            // Hiding and then showing the text area, followed by focus and a caret at 0, brings
            // the start of the fetched text into view.
            Activity_Main.Instance().Content().Textarea().Visibility = ViewStates.Visible;
            Activity_Main.Instance().Content().Textarea().RequestFocus();
            Activity_Main.Instance().Content().Textarea().SetSelection(0);
            //anchor overlay
            if (Settings_Droid.Instance().OverlayVisibility().Equals("open") || Settings_Droid.Instance().OverlayVisibility().Equals("openReading")) { Activity_Main.Instance().Content().AnchorOverlay(); }
            else { Activity_Main.Instance().Content().CollapseOverlay(); }
            //sniff: set readonly
            if (!sniff) { Activity_Main.Instance().Content().UnsetReadOnly(); }
            else {
                // A sniffed draft is shown read-only, and the prepping-sniff flag set at the start
                // of fetch is cleared only after the text is displayed.
                Activity_Main.Instance().Content().SetReadOnly();
                ViewModel.Instance().UnsetPreppingSniff();
            }
        }

        //statics
        public static ListAdapter_StashedDrafts Instance() { return _instance; }

        //popup menu - item clicked
        public class PopupMenuListener : Java.Lang.Object, AndroidX.AppCompat.Widget.PopupMenu.IOnMenuItemClickListener
        {
            //clicked
            public bool OnMenuItemClick(IMenuItem item)
            {
                try {
                    // Closing the menu triggers PopupDismissListener, which clears _popup so a row
                    // can open a new menu.
                    _popup.Dismiss();
                    switch (item.ItemId)
                    {
                        //share
                        case Resource.Id.Share:
                            try {
                                Intent intent = new Intent();
                                intent.SetAction(Intent.ActionSend);
                                intent.SetType("text/html");
                                intent.SetType("text/plain");
                                // The selected draft's stored content, sent both as HTML and,
                                // after parsing, as plain text.
                                string html = ListAdapter_StashedDrafts.Instance()._drafts[_selectedIndex].Content;
                                // Both extras come from the selected draft: the plain text is its
                                // HTML parsed.
                                intent.PutExtra(Intent.ExtraText, new SpannableStringBuilder(Html.FromHtml(html)).ToString());
                                intent.PutExtra(Intent.ExtraHtmlText, html);
                                // Opens the system chooser titled with the str_Share string.
                                Activity_Main.Instance().StartActivity(Intent.CreateChooser(intent, Activity_Main.Instance().GetString(Resource.String.str_Share)));
                            }
                            catch (Exception e) { }
                            break;
                        //load active
                        case Resource.Id.LoadActive:
                            try {
                                // If the text area holds text, a dialog asks what to do with it.
                                // Positive calls fetch(trash: false), Negative calls fetch(trash:
                                // true) and Neutral cancels, all handled by
                                // DialogListener_ActionActiveText. If the text area is empty,
                                // fetch(trash: true) runs at once.
                                if (Fragment_Textarea.Instance().CharCount()>0) {
                                    IDialogInterfaceOnClickListener listener = new DialogListener_ActionActiveText();
                                    AlertDialog dialog = new AlertDialog.Builder(Activity_Main.Instance()).SetMessage(Resource.String.str_Question_ActiveText).SetPositiveButton(Resource.String.str_Meta, listener).SetNegativeButton(Resource.String.str_Stashed, listener).SetNeutralButton(Resource.String.str_Cancel, listener).Show();
                                    TextView messageView = (TextView)dialog.FindViewById(Android.Resource.Id.Message);
                                    TextView positive = (TextView)dialog.FindViewById(Android.Resource.Id.Button1);
                                    TextView negative = (TextView)dialog.FindViewById(Android.Resource.Id.Button2);
                                    TextView neutral = (TextView)dialog.FindViewById(Android.Resource.Id.Button3);
                                    // The positive button gets the accent colour, and the Lato
                                    // Light typeface is applied only on Android 8.0 (O) and later.
                                    positive.SetTextColor(Convertor_Colour_Droid.convert( ruff.Droid.Classes.Helper_Colour_Droid.GetBackground("accent") ));
                                    if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                                    {
                                        Typeface latolight = ResourcesCompat.GetFont(Activity_Main.Instance(), Resource.Font.latolight);
                                        messageView.SetTypeface(latolight, TypefaceStyle.Normal);
                                        messageView.SetLineSpacing(1.0f, 1.2f);
                                        positive.SetTypeface(latolight, TypefaceStyle.Normal);
                                        negative.SetTypeface(latolight, TypefaceStyle.Normal);
                                        neutral.SetTypeface(latolight, TypefaceStyle.Normal);
                                    }
                                }
                                else {
                                    ListAdapter_StashedDrafts.Instance().fetch(trash: true, sniff: false);
                                }
                                // This case is the only one that returns true; every other case
                                // breaks out and returns false at the end.
                                return true;
                            }
                            catch (Exception e) { }
                            break;
                        //sniff
                        case Resource.Id.Sniff:
                            try {
                                // Sniffing shows the selected draft read-only, without the stash
                                // or trash database calls.
                                ListAdapter_StashedDrafts.Instance().fetch(trash: false, sniff: true);
                            }
                            catch (Exception e) { }
                            break;
                        //copy to final draft
                        case Resource.Id.Copy:
                            try {
                                // The confirmation toast is positioned, recoloured and shown
                                // before the clipboard is written.
                                Toast toast = Toast.MakeText(Activity_Main.Instance(), Activity_Main.Instance().GetString(Resource.String.str_StashedToClipboard), ToastLength.Short);
                                toast = Helper_Layout.Position(toast);
                                Convertor_Colour_Droid.UpdateToast(toast.View);
                                toast.Show();
                                SpannableStringBuilder ssb = new SpannableStringBuilder(Html.FromHtml(ListAdapter_StashedDrafts.Instance()._drafts[_selectedIndex].Content));
                                Android.Content.ClipboardManager clipboardManager = (Android.Content.ClipboardManager) Activity_Main.Instance().GetSystemService(Context.ClipboardService);
                                string clipText = ssb.ToString();
                                string clipHtml = ListAdapter_StashedDrafts.Instance()._drafts[_selectedIndex].Content;
                                // The clip, labelled "meta", carries both the plain-text and the
                                // HTML form of the selected draft.
                                clipboardManager.PrimaryClip = ClipData.NewHtmlText("meta", clipText, clipHtml);
                                // Refreshes the toolbar's paste, undo and redo button alphas now
                                // that the clipboard has content, if the toolbar exists.
                                if (ViewModel_Toolbar_Droid.Toolbar() != null) { ViewModel_Toolbar_Droid.Toolbar().UpdatePasteRedoUndoAlphas(); }
                            }
                            catch (Exception e) { }
                            break;
                        case Resource.Id.Delete:
                            try {
                                IDialogInterfaceOnClickListener listener = new DialogListener();
                                // The delete dialog has no message, only Remove and Cancel
                                // buttons, and DialogListener acts on the choice.
                                AlertDialog dialog = new AlertDialog.Builder(Activity_Main.Instance()).SetPositiveButton(Resource.String.str_Remove, listener).SetNeutralButton(Resource.String.str_Cancel, listener).Show();
                                TextView positive = (TextView)dialog.FindViewById(Android.Resource.Id.Button1);
                                TextView neutral = (TextView)dialog.FindViewById(Android.Resource.Id.Button3);
                                positive.SetTextColor(Convertor_Colour_Droid.convert( ruff.Droid.Classes.Helper_Colour_Droid.GetBackground("accent") ));
                                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                                {
                                    Typeface latoregular = ResourcesCompat.GetFont(Activity_Main.Instance(), Resource.Font.latoregular);
                                    positive.SetTypeface(latoregular, TypefaceStyle.Normal);
                                    neutral.SetTypeface(latoregular, TypefaceStyle.Normal);
                                }
                            }
                            catch (Exception e) { }
                            break;
                    }
                    _popup.Dismiss();
                    return false;
                }
                catch (Exception e) { return false; }
            }
            //share from here
            private async void OnShare(string s)
            {
                // Shares plain text through the Xamarin.Essentials share sheet, titled with the
                // str_Share string.
                await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest()
                {
                    Text = s,
                    Title = Activity_Main.Instance().GetString(Resource.String.str_Share)
                }); return;
            }
        }
        //popup menu - listener for dismiss
        public class PopupDismissListener : Java.Lang.Object, AndroidX.AppCompat.Widget.PopupMenu.IOnDismissListener
        {
            public void OnDismiss(AndroidX.AppCompat.Widget.PopupMenu menu)
            {
                // Clearing the shared field lets the next tap or long press open a menu.
                ListAdapter_StashedDrafts._popup = null;
            }
        }
        //dialog listener - deleting draft from db
        public class DialogListener : Java.Lang.Object, IDialogInterfaceOnClickListener
        {
            //dialog listener
            public void OnClick(IDialogInterface dialog, int which)
            {
                try {
                    //delete this draft
                    if (which == (int)DialogButtonType.Positive) {
                        // Only the Remove (positive) button acts. It deletes the draft at
                        // _selectedIndex from the database, calls SetAdapter(true) on the text
                        // area fragment, and then invalidates this adapter.
                        ViewModel_Droid.Instance().Db().delete(ListAdapter_StashedDrafts.Instance()._drafts[_selectedIndex]);
                        Fragment_Textarea.Instance().SetAdapter(true);
                        ListAdapter_StashedDrafts.Instance().NotifyDataSetInvalidated();
                    }
                }
                catch (Exception) { }
            }
        }

        //dialog listener - active text
        public class DialogListener_ActionActiveText : Java.Lang.Object,IDialogInterfaceOnClickListener
        {
            public void OnClick(IDialogInterface dialog, int which)
            {
                try {
                    switch (which) {
                        // Positive runs the stash path of fetch, Negative runs the trash path, and
                        // Neutral only cancels the dialog.
                        case (int)DialogButtonType.Positive:
                            ListAdapter_StashedDrafts.Instance().fetch(trash: false);
                            break;
                        case (int)DialogButtonType.Negative:
                            ListAdapter_StashedDrafts.Instance().fetch(trash: true);
                            break;
                        case (int)DialogButtonType.Neutral:
                            dialog.Cancel();
                            break;
                    }
                } catch (Exception e) { }
            }
        }

        /* LISTITEM ELEMENTS */

        //list item elements
        public class ListItem_StashedDraft : Java.Lang.Object
        {
            /// <summary>
            /// Set only by the two-argument constructor, so placeholder holders made in the adapter
            /// constructor leave it null.
            /// </summary>
            public Draft _draft;
            public TextView _date { get; set; }
            public int _index { get; set; } = 0;
            public TextView _link { get; set; }
            /// <summary>
            /// Guards SetView so each holder binds its child views only once.
            /// </summary>
            public bool _loaded { get; set; } = false;
            public LinearLayout _root { get; set; }
            public TextView _time { get; set; }
            public TextView _title { get; set; }
            public View _view { get; set; }
            //empty constructor
            public ListItem_StashedDraft() : base() { }
            //constructor
            public ListItem_StashedDraft(View view, Draft draft) {
                _loaded = false;
                _draft = draft;
                _view = view;
                // Looks up the same child views by ID that SetView looks up.
                _root = view.FindViewById<LinearLayout>(Resource.Id.mainListItem_stashed_linearLayout);
                _date = view.FindViewById<TextView>(Resource.Id.mainListItem_stashed_date);
                _link = view.FindViewById<TextView>(Resource.Id.mainListItem_stashed_link);
                _time = view.FindViewById<TextView>(Resource.Id.mainListItem_stashed_time);
                _title = view.FindViewById<TextView>(Resource.Id.mainListItem_stashed_text);
            }
            //set view
            public void SetView(View view)
            {
                // A holder that is already bound keeps its first view and ignores any later view.
                if (_loaded) { return; }
                _view = view;
                _loaded = true;
                _root = view.FindViewById<LinearLayout>(Resource.Id.mainListItem_stashed_linearLayout);
                _date = view.FindViewById<TextView>(Resource.Id.mainListItem_stashed_date);
                _link = view.FindViewById<TextView>(Resource.Id.mainListItem_stashed_link);
                _time = view.FindViewById<TextView>(Resource.Id.mainListItem_stashed_time);
                _title = view.FindViewById<TextView>(Resource.Id.mainListItem_stashed_text);
            }
        }
    }
}
