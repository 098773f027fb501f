/*
 * Shows stashed drafts as cards in a RecyclerView and loads, shares, copies or deletes the chosen
 * draft through a long-press popup menu. For users without the plus plan, an extra upgrade card is
 * added as the last item. Binding builds a short text preview and a relative date label for each
 * card. A tap or a long press first stores the draft index in the static _selectedIndex. The
 * nested popup and dialog listeners then read that index through the static Instance(), so the
 * index must be set before any of them runs. A separate scroll listener records the first fully
 * visible item whenever scrolling stops.
 */
using System;
using System.Collections.Generic;
using Android.App;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using ruff.droid.Classes;
using Android.Text;
using Xamarin.Essentials;
using Android.Content;
using Android.Text.Style;
using System.Linq;
using ruff.droid.ViewModels;
using ruff.shared.Models;
using ruff.droid.Models;
using static ruff.droid.Adapters.RecyclerAdapter_Stashed;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.App;
using ruff.Droid.Classes;
using ruff.shared.Classes;
using ruff.shared.ViewModels;
using AndroidX.Core.Content.Resources;
using Java.Util;
using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;
using AlertDialog = Android.App.AlertDialog;

namespace ruff.droid.Adapters {
    /// <summary>
    /// Adapter over a Draft list. The constructor stores itself in the static _instance, so the
    /// nested listener classes and other screens reach the most recently built adapter through
    /// Instance().
    /// </summary>
    public class RecyclerAdapter_Stashed : RecyclerView.Adapter {
        private Context _context;
        /// <summary>
        /// Every holder made by OnCreateViewHolder is kept here, so the click handlers can map a
        /// sender view back to the draft index that holder last bound.
        /// </summary>
        private List<AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder> _views = new List<AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder>();
        private List<Draft> _drafts;
        /// <summary>
        /// Index into _drafts of the card last tapped or pressed, or -1 when the sender matched no
        /// holder. fetch, the popup listener and the delete dialog all read it.
        /// </summary>
        public static int _selectedIndex = -1;
        public static RecyclerAdapter_Stashed _instance;
        private AndroidX.RecyclerView.Widget.RecyclerView _recyclerView;
        /// <summary>
        /// The popup that is open, or null. Item_Hold returns early while it is set, so only one
        /// popup shows at a time. PopupDismissListener resets it.
        /// </summary>
        public static PopupMenu _popup;

		public RecyclerAdapter_Stashed(List<Draft> drafts, RecyclerView recyclerView, Context context) {
            _instance = this;
            // The list is kept by reference, so the upgrade card added below also goes into the
            // caller's list.
            _drafts = drafts;
            // add a adverticement here
            if (!Settings.Instance().isPlusUser()) {
				// This entry holds only upgrade text. Later code treats the last position as this
				// card by testing position + 1 == Count while the user is not a plus user.
				_drafts.Add(
                    new Draft() { 
                        Content = Activity_Main.Instance().GetString(Resource.String.tooltip_upgrade_locked_content) + "\n\n" + Activity_Main.Instance().GetString(Resource.String.action_upgrade) + " 👉" 
                    }
                );
			}
            _recyclerView = recyclerView;
            _context = context;
        }

        public override int GetItemViewType(int position) {
            // Only one layout is used, so every position reports the same view type.
            return Resource.Layout.RecyclerView_Item_Draft;
        }

        // Create a new View.
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) {
            try {
                // attachToRoot is false because the RecyclerView attaches the item view itself.
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.RecyclerView_Item_Draft, parent, false);
                RecyclerView_Item vh = new RecyclerView_Item(itemView);
                _views.Add(vh);

				return vh;
            }
            catch(Exception e) { 
                return null; 
            }
        }

        // Replace a View.
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) {
            try {
                // A recycled holder is bound again for its new position. Its handlers are taken off
                // before they are added, so each is attached once.
                RecyclerView_Item recyclerView_Item = holder as RecyclerView_Item;
                // The position is stored on each bind, so a recycled holder points at its current
                // draft when a handler looks it up.
                recyclerView_Item._index = position;

                recyclerView_Item._view.Click -= Item_Click;
                recyclerView_Item._view.Click += Item_Click;
                recyclerView_Item._view.LongClick -= Item_Hold;
                recyclerView_Item._view.LongClick += Item_Hold;
                // The footer handler is added back only in the dated branch below, so the upgrade
                // card's footer has no tap handler.
                recyclerView_Item._footer.Click -= Item_Hold;

                // Preview: content of 500 characters gives the first 180, then more characters up
                // to the next space, then "...". Content of 100 characters is shown whole. If no
                // space follows the 180th character, the rest is added with no "...".
                int previewLength = 180;
                if (_drafts[recyclerView_Item._index].Content.Length < previewLength)
					previewLength = _drafts[recyclerView_Item._index].Content.Length;

                String content = _drafts[recyclerView_Item._index].Content.Substring(0, previewLength);
                if (previewLength >= 180)
                    for (int i = previewLength; i < _drafts[recyclerView_Item._index].Content.Length; i++)
					{
                        if (_drafts[recyclerView_Item._index].Content[i] == ' ') {
                            content += "...";
                            break;
                        }
                        else
                            content += _drafts[recyclerView_Item._index].Content[i];
					}

                // Content that does not start with '<' is treated as plain text and wrapped as
                // HTML. FromHtml then parses it back, so the title shows text without tags.
                if (!content.StartsWith('<'))
                    content = Android.Text.Html.ToHtml(new SpannableString(content));
                recyclerView_Item._title.Text = new SpannableStringBuilder(Android.Text.Html.FromHtml(content)).ToString();

				// Show or hide adverticement
				if (!Settings_Droid.Instance().isPlusUser() && (position + 1) == _drafts.Count)
					recyclerView_Item._footer.Visibility = ViewStates.Invisible;
				else {
					recyclerView_Item._footer.Visibility = ViewStates.Visible;
					DateTime today = DateTime.Now.Date;
					// Days are counted between calendar dates, so a draft from late yesterday gives
					// 1, not 0. A future date gives a negative value, which also falls into the
					// weekday branch.
					int days_since = today.Subtract(_drafts[recyclerView_Item._index].Date.Date).Days;

                    String lang = "en";
                    // The language comes from the Java default locale, with "en" used if reading
                    // it throws.
                    try {
						lang = Java.Util.Locale.Default.Language.ToLower();
                    } catch(Exception) { lang = "en"; }
					String date_label = "";
					// With a draft dated the 8th and today the 10th, days_since is 2, which gives
					// the weekday name. 0 gives "today", 1 gives "yesterday", and anything above 7
					// gives month and day.
					if (days_since <= 7) {
						switch (days_since) {
							case 0: date_label = Activity_Main.Instance().GetString(Resource.String.date_today); break;
							case 1: date_label = Activity_Main.Instance().GetString(Resource.String.date_yesterday); break;
							default:
                                try {
									// If building a CultureInfo from the language code throws, the
									// name is formatted with the current culture instead.
									date_label = _drafts[recyclerView_Item._index].Date.ToString("dddd", new System.Globalization.CultureInfo(lang));
                                } catch (Exception) { date_label = _drafts[recyclerView_Item._index].Date.ToString("dddd"); }
								break;
						}
					}
					else
                        try {
							date_label = _drafts[recyclerView_Item._index].Date.ToString("MMMM dd", new System.Globalization.CultureInfo(lang));
                        } catch(Exception) { date_label = _drafts[recyclerView_Item._index].Date.ToString("MMMM dd"); }
                    date_label = Convertor_Text.upperCaseFirstLetter(date_label);

					recyclerView_Item._date.Text = date_label;
					// Twelve-hour time with the culture's AM/PM designator.
					recyclerView_Item._time.Text = _drafts[recyclerView_Item._index].Date.ToString("h:mm tt");
					// Added only for dated cards; removed at the start of each bind.
					recyclerView_Item._footer.Click += Item_Hold;
				}
            }
            catch (Exception e) {}
        }

        /// <summary>
        /// Loads the selected draft into the main textarea. trash takes priority over sniff: trash
        /// calls trashThenFetch, neither flag calls stashThenFetch, and sniff alone marks the draft
        /// as prepping sniff.
        /// </summary>
        public void fetch(bool trash = false, bool sniff = false) {
            if (trash) ViewModel_Droid.Instance().Db().trashThenFetch(_drafts[_selectedIndex].Id);
            else if (!sniff) ViewModel_Droid.Instance().Db().stashThenFetch(_drafts[_selectedIndex].Id);
            else ViewModel.Instance().SetPreppingSniff(RecyclerAdapter_Stashed.Instance()._drafts[_selectedIndex].Id);

            String content_for_parsing = ""; 
			// The text comes from the draft handler's current draft, not from _drafts, so it shows
			// whatever draft the call above left current.
			content_for_parsing = ViewModel.Instance().DraftHandler().Current().Content;
            // Plain text is wrapped as HTML and passed through CleanUpHtml before it is parsed
            // into spans.
            if (!content_for_parsing.StartsWith('<')) {
                content_for_parsing = Android.Text.Html.ToHtml(new SpannableString(content_for_parsing));
                content_for_parsing = Helper_String.CleanUpHtml(content_for_parsing);
            }

			// Fetch the selected draft
			SpannableStringBuilder new_content = new SpannableStringBuilder(Android.Text.Html.FromHtml(content_for_parsing));
            // The time is stamped before the textarea text is replaced below.
            Fragment_Textarea.TextWatcher._lastFetch = DateTime.Now;

			// The text is cleared and the spanned content is appended, so the parsed styling stays
			// in the editable text.
			Activity_Main.Instance().Content().Textarea().Text = "";
			Activity_Main.Instance().Content().Textarea().EditableText.Append(new_content);

			// Reenter change
			if (Activity_Main.Instance().Content().Textarea().Text.Contains("<p dir="))
				Activity_Main.Instance().Content().Textarea().Text = Helper_String.RemoveHtml(Activity_Main.Instance().Content().Textarea().Text);

			// The count is taken from the final text, after any tag stripping.
			Fragment_Textarea.Instance().SetNumCharsOnFetch(Activity_Main.Instance().Content().Textarea().Text.Length);
            Helper_Animation.flashSlow(Activity_Main.Instance(), Activity_Main.Instance().Content().Textarea());
            Activity_Main.Instance().Content().Textarea().Visibility = ViewStates.Gone;
            Activity_Main.Instance().Content().Textarea().Visibility = ViewStates.Visible;
            Activity_Main.Instance().Content().Textarea().RequestFocus();
            Activity_Main.Instance().Content().Textarea().SetSelection(0);

            // Only the "open" and "openReading" overlay settings anchor the overlay; every other
            // value collapses it.
            if (Settings_Droid.Instance().OverlayVisibility().Equals("open") || Settings_Droid.Instance().OverlayVisibility().Equals("openReading"))
                Activity_Main.Instance().Content().AnchorOverlay();
            else
                Activity_Main.Instance().Content().CollapseOverlay();
			// A sniff fetch leaves the textarea read-only and clears the prepping flag set at the
			// start. Other fetches make it editable.
			if (!sniff)
				Activity_Main.Instance().Content().UnsetReadOnly();
			else {
                Activity_Main.Instance().Content().SetReadOnly();
				shared.ViewModels.ViewModel.Instance().UnsetPreppingSniff();
			}
			// Rebuilds the stashed list after the database change.
			Fragment_Textarea.Instance().SetAdapter(true);
		}

        /// <summary>
        /// Asks what to do when the textarea already has text: Replace is the positive button,
        /// Append the negative and Cancel the neutral. All three are handled by
        /// DialogListener_ActionActiveText.
        /// </summary>
        public void prompt() {
            IDialogInterfaceOnClickListener dialogListener = new DialogListener_ActionActiveText();
            AlertDialog dialog = new AlertDialog.Builder(Activity_Main.Instance(), Resource.Style.ContextAlertDialog)
                .SetMessage(Resource.String.dialog_fetch_message)
                .SetPositiveButton(Resource.String.dialog_replace, dialogListener)
                .SetNegativeButton(Resource.String.dialog_append, dialogListener)
                .SetNeutralButton(Resource.String.dialog_cancel, dialogListener)
                .Show();

            // Label theming
            TextView messageText = (TextView)dialog.FindViewById(Android.Resource.Id.Message);
            // Button1, Button2 and Button3 are the platform ids for the positive, negative and
            // neutral buttons.
            TextView positiveText = (TextView)dialog.FindViewById(Android.Resource.Id.Button1);
            TextView negativeText = (TextView)dialog.FindViewById(Android.Resource.Id.Button2);
            TextView neutralText = (TextView)dialog.FindViewById(Android.Resource.Id.Button3);
            messageText.SetTextColor(Convertor_Colour_Droid.convert(Helper_Colour_Droid.GetText()));
            positiveText.SetTextColor(Convertor_Colour_Droid.convert(Helper_Colour_Droid.GetText()));
            negativeText.SetTextColor(Convertor_Colour_Droid.convert(Helper_Colour_Droid.GetText("subtle")));
            neutralText.SetTextColor(Convertor_Colour_Droid.convert(Helper_Colour_Droid.GetText("subtle")));
            // The custom font is loaded only on API 26 and above. Older devices keep the colour
            // changes but not the font.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O) {
				Android.Graphics.Typeface tf = ResourcesCompat.GetFont(Activity_Main.Instance(), Resource.Font.googlesans_regular);
                messageText.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
                messageText.SetLineSpacing(1.0f, 1.2f);
                positiveText.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
                negativeText.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
                neutralText.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
            }

        }

        /// <summary>
        /// Tapping a card loads its draft. The sender is compared with each holder's root view, and
        /// the last match sets the index.
        /// </summary>
        private void Item_Click(object sender, EventArgs e) {
            try
            {
				// Get the draft index bound to the tapped holder. If nothing matches, the index
				// stays -1 and the tap does nothing.
				_selectedIndex = -1;
				foreach (RecyclerView_Item item in _views) {
					if (item._view == (View)sender)
						_selectedIndex = item._index;
				}
                if (_selectedIndex < 0) return;

				// For free users the last draft is the upgrade card, so tapping it opens the
				// upgrade screen instead of loading a draft.
				if (!Settings_Droid.Instance().isPlusUser() && _selectedIndex + 1 == _drafts.Count)
					Fragment_Textarea.Instance().GoToUpgradeScreen();
				else {
                    // If there is text in the textarea prompt a dialog
                    if (Fragment_Textarea.Instance().CharCount() <= 0)
						fetch(trash: true);
					else
						prompt();
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Runs for a long press on a card and for a tap on its footer, so the sender may match
        /// either the root view or the footer.
        /// </summary>
        private void Item_Hold(object sender, EventArgs e)
        {
            try
            {
				if (_popup != null) return;

				// Get the pressed holder and its draft index
				RecyclerView_Item pressed = null;
				_selectedIndex = -1;
				foreach (RecyclerView_Item item in _views) {
					if (item._view == (View)sender || item._footer == (View)sender) {
						pressed = item;
						_selectedIndex = item._index;
					}
				}
                if (_selectedIndex < 0) return;

				if (!Settings_Droid.Instance().isPlusUser() && _selectedIndex + 1 == _drafts.Count)
					Fragment_Textarea.Instance().GoToUpgradeScreen();
				else {
					// create the popup menu
					Android.Views.View anchor_view = Fragment_Textarea.Instance()._recyclerView.GetChildAt(_selectedIndex);
					// The themed wrapper applies the PopupMenu style, and the menu is anchored to
					// the pressed card's footer.
					Context context = new Android.Views.ContextThemeWrapper(_context, Resource.Style.PopupMenu);
					_popup = new PopupMenu(context, pressed._footer);
					_popup.Inflate(Resource.Menu.popup_stashed);
					_popup.SetOnMenuItemClickListener(new PopupMenuListener());
					_popup.SetOnDismissListener(new PopupDismissListener());
					Helper_Layout.ChangeStashedPopupTypeface(_popup);
					_popup.Show();
				}
            }
            catch (Exception err) { }
        }

		/// <summary>
		/// Handles the popup actions. Each action works on the draft at the static _selectedIndex.
		/// </summary>
		public class PopupMenuListener : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener
		{
			public bool OnMenuItemClick(IMenuItem item)
			{
                try {
					// Dismissing triggers PopupDismissListener, which clears _popup before the
					// action runs.
					_popup.Dismiss();

					switch (item.ItemId) {
                        case Resource.Id.stashed_share:
                            try {
								// Sends an ACTION_SEND intent with the raw HTML as the HTML extra
								// and the parsed plain text as the text extra, through a chooser.
								var intent = new Intent();
								intent.SetAction(Intent.ActionSend);
								intent.SetType("text/html");
								intent.SetType("text/plain");
								String html = RecyclerAdapter_Stashed.Instance()._drafts[RecyclerAdapter_Stashed._selectedIndex].Content;
								intent.PutExtra(Intent.ExtraHtmlText, html);
								intent.PutExtra(Intent.ExtraText, new SpannableStringBuilder(Android.Text.Html.FromHtml(html)).ToString());

								Activity_Main.Instance().StartActivity(Intent.CreateChooser(intent, Activity_Main.Instance().GetString(Resource.String.intent_send_to)));
                            } catch(Exception) {}
                            break;
						case Resource.Id.stashed_recall:
                            try {
                                // If there is text in the textarea prompt a dialog
                                if (Fragment_Textarea.Instance().CharCount() <= 0)
									RecyclerAdapter_Stashed.Instance().fetch(trash:true);
								else
									RecyclerAdapter_Stashed.Instance().prompt();
								return true;
                            } catch (Exception) {}
							break;
						case Resource.Id.stashed_respark:
                            try {
								// Loads the draft through the sniff path, which leaves the
								// textarea read-only.
								RecyclerAdapter_Stashed.Instance().fetch(sniff:true);
                            }
							catch (Exception) { }
							break;
                        case Resource.Id.stashed_copy:
                            try {
								// Ensure HTML is properly stylized within the clipboard
								Toast toast = Toast.MakeText(Activity_Main.Instance(), Activity_Main.Instance().GetString(Resource.String.toast_copied), ToastLength.Short);
								toast = Helper_Layout.Position(toast);
								Convertor_Colour_Droid.UpdateToast(toast.View);
								toast.Show();
                                // The clip holds both the parsed plain text and the raw HTML
                                // content, so a paste target can use either.
                                SpannableStringBuilder clean = new SpannableStringBuilder(Android.Text.Html.FromHtml(RecyclerAdapter_Stashed.Instance()._drafts[RecyclerAdapter_Stashed._selectedIndex].Content)); // We need the HTML in the clip, rather than the plain text
								Android.Content.ClipboardManager clipboard = (Android.Content.ClipboardManager)Activity_Main.Instance().GetSystemService(Context.ClipboardService);
								String text = clean.ToString();
								String html = RecyclerAdapter_Stashed.Instance()._drafts[RecyclerAdapter_Stashed._selectedIndex].Content;
								clipboard.PrimaryClip = ClipData.NewHtmlText("meta", text, html);
								// The toolbar is refreshed only if it exists, so its paste state
								// reflects the new clip.
								if (ViewModel_Toolbar_Droid.Toolbar() != null) ViewModel_Toolbar_Droid.Toolbar().UpdatePasteRedoUndoAlphas();
                            } catch (Exception) { }
							break;
                        case Resource.Id.stashed_delete:
							try {
								// Shows a confirm-or-cancel dialog; the deletion happens in
								// DialogListener.
								IDialogInterfaceOnClickListener dialogListener = new DialogListener();
								AlertDialog dialog = new AlertDialog.Builder(Activity_Main.Instance(), Resource.Style.ContextAlertDialog)
									.SetPositiveButton(Resource.String.dialog_confirm_delete, dialogListener)
									.SetNeutralButton(Resource.String.dialog_cancel, dialogListener)
									.Show();

                                // Label theming
                                TextView positiveText = (TextView)dialog.FindViewById(Android.Resource.Id.Button1);
                                TextView neutralText = (TextView)dialog.FindViewById(Android.Resource.Id.Button3);
								positiveText.SetTextColor(Convertor_Colour_Droid.convert(Helper_Colour_Droid.GetText()));
								neutralText.SetTextColor(Convertor_Colour_Droid.convert(Helper_Colour_Droid.GetText("subtle")));
                                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O) {
                                    Android.Graphics.Typeface tf = ResourcesCompat.GetFont(Activity_Main.Instance(), Resource.Font.googlesans_regular);
									positiveText.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
									neutralText.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
								}
                            } catch(Exception) { }
							break;
                        default:
							break;
                    }
					_popup.Dismiss();
                } catch (Exception e) {
                    return false;
                }
				// Every action except recall returns false, and so does any exception.
				return false;
			}

			/// <summary>
			/// Shares plain text through Xamarin.Essentials, using the same chooser title as the
			/// share intent.
			/// </summary>
			private async void OnShare(String s)
			{
				await Share.RequestAsync(new ShareTextRequest
				{
					Text = s,
					Title = Activity_Main.Instance().GetString(Resource.String.intent_send_to)
				});
			}
		}

		public class PopupDismissListener : Java.Lang.Object, PopupMenu.IOnDismissListener
		{
			void PopupMenu.IOnDismissListener.OnDismiss(PopupMenu menu)
			{
                // Clearing the static reference lets the next long press open a new popup.
                _popup = null;
            }
		}

		/// <summary>
		/// On confirm, deletes the draft at _selectedIndex from the database, then rebuilds and
		/// refreshes the list. Cancel does nothing besides closing the dialog.
		/// </summary>
		public class DialogListener : Java.Lang.Object, IDialogInterfaceOnClickListener {
			public void OnClick(IDialogInterface dialog, int which) {
                try {
                    if (which == (int)DialogButtonType.Positive)
                    {
                        // Remove the item from the list
                        ViewModel_Droid.Instance().Db().delete(RecyclerAdapter_Stashed.Instance()._drafts[RecyclerAdapter_Stashed._selectedIndex]);

						Fragment_Textarea.Instance().SetAdapter(true);
                        RecyclerAdapter_Stashed.Instance().NotifyDataSetChanged();
                    }
                } catch(Exception e) { }
			}
		}

		public class DialogListener_ActionActiveText : Java.Lang.Object, IDialogInterfaceOnClickListener {
			public void OnClick(IDialogInterface dialog, int which) {
                try {
                    // Replace calls fetch() on the stash path; Append calls fetch with trash set;
                    // Cancel only closes the dialog.
                    if (which == (int)DialogButtonType.Positive)
                        RecyclerAdapter_Stashed.Instance().fetch();
                    else if (which == (int)DialogButtonType.Negative)
                        RecyclerAdapter_Stashed.Instance().fetch(trash: true);
                    else if (which == (int)DialogButtonType.Neutral) {
                        dialog.Cancel();
                    }
                } catch(Exception e) { }
			}
		}

		/// <summary>
		/// Holds one card's views. _index is the adapter position of its latest bind.
		/// </summary>
		public class RecyclerView_Item : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder {
			public View _view { get; set; }
			public TextView _title { get; set; }
			public TextView _time { get; set; }
			public TextView _date { get; set; }
			/// <summary>
			/// The footer holds the date and time and also takes taps that open the popup.
			/// </summary>
			public RelativeLayout _footer { get; set; }
			public int _index { get; set; }

			/// <summary>
			/// Child views are looked up once per holder, not on every bind.
			/// </summary>
			public RecyclerView_Item(View view) : base(view) {
                _view = view;
                _date = view.FindViewById<TextView>(Resource.Id.item_date);
                _footer = view.FindViewById<RelativeLayout>(Resource.Id.item_footer);
                _time = view.FindViewById<TextView>(Resource.Id.item_time);
                _title = view.FindViewById<TextView>(Resource.Id.item_title);
            }
		}

		public override int ItemCount {
			// Includes the upgrade card when it was added.
			get { return _drafts.Count; }
		}

		/// <summary>
		/// Returns the most recently constructed adapter, or null if none has been built yet.
		/// </summary>
		public static RecyclerAdapter_Stashed Instance() {
			return _instance;
		}
	}

    /// <summary>
    /// Tracks the item position for a different adapter type, Adapter_RecyclerView, as the list
    /// scrolls.
    /// </summary>
    public class RecyclerViewOnScrollListener : RecyclerView.OnScrollListener
    {
		private bool _scrollStateChanged;
		private int _scrolledBy;
		private int _currentItemPosition;
        private Adapter_RecyclerView _adapter;

		public RecyclerViewOnScrollListener() { }
		public RecyclerViewOnScrollListener(Adapter_RecyclerView adapter) { _adapter = adapter; }
        public RecyclerViewOnScrollListener(Adapter_RecyclerView adapter, int startingPosition) {
            _adapter = adapter;
            _currentItemPosition = startingPosition;
        }

		public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
		{
            try {
				_scrollStateChanged = true;
				base.OnScrollStateChanged(recyclerView, newState);

				if (newState == RecyclerView.ScrollStateIdle) {
					// This returns -1 when no item is fully visible, and the adapter is told only
					// when the value is 0 or more. A layout manager that is not a
					// LinearLayoutManager throws here, and the catch swallows it.
					_currentItemPosition = ((LinearLayoutManager)recyclerView.GetLayoutManager()).FindFirstCompletelyVisibleItemPosition();

					if (_currentItemPosition >= 0)
						if (_adapter != null)
							_adapter.Scrolled();
				}
            } catch (Exception e) {}
		}

		public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
		{
            try {
				base.OnScrolled(recyclerView, dx, dy);
				// Adds up the vertical scroll distance across all scroll events.
				_scrolledBy += dy;
            } catch(Exception e) {}
		}

		/// <summary>
		/// This is the position from the last idle state, the constructor's starting position or
		/// the last SetItemPosition call.
		/// </summary>
		public int GetItemPosition() => _currentItemPosition;
		public void SetItemPosition(int position) => _currentItemPosition = position;
	}
}
