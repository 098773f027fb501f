using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using System;

namespace ruff.droid.Adapters
{
	/// <summary>
	/// View holder for the toolbar row; the constructor only looks up views, so no button reacts to
	/// clicks until init has run.
	/// </summary>
	public class RecyclerView_Toolbar : RecyclerView_Item
	{
        /// <summary>
        /// Public so other code can reach the scroll container; ShowNavbar resets the scroll of the
        /// toolbar row that Adapter_Toolbar hands back through this field.
        /// </summary>
        public HorizontalScrollView _root;

        private LinearLayout _toolbar;
        /// <summary>
        /// Horizontal scroll offset saved by ShowNavbar and restored by ShowToolbar once the
        /// initial scroll has happened.
        /// </summary>
        private int _toolbar_scrolledTo = 0;
        /// <summary>
        /// Becomes true after the first language-based scroll succeeds; until then ShowToolbar
        /// repeats that scroll instead of restoring _toolbar_scrolledTo.
        /// </summary>
        private bool _toolbar_initialScroll = false;
        private AppCompatImageView _settings_settings;
        private AppCompatImageView _settings_invert;
        private AppCompatImageView _settings_textSize;
        private AppCompatImageView _settings_weight;
        private AppCompatImageView _toolbar_paste;
        private AppCompatImageView _toolbar_redo;
        private AppCompatImageView _toolbar_undo;
        private TextView _toolbar_bold;
        private TextView _toolbar_italic;
        private TextView _toolbar_listBullet;
        private TextView _toolbar_listNumbered;
        private TextView _toolbar_listTodo;
        private TextView _toolbar_search;
        private TextView _toolbar_strikethrough;
        private TextView _toolbar_underline;

        private LinearLayout _navbar;
		/// <summary>
		/// _navbar_section_on is the highlighted navbar entry; changeNavbarSection moves the
		/// highlight from it to the clicked entry.
		/// </summary>
		private TextView _navbar_about, _navbar_backup, _navbar_contact, _navbar_faq, _navbar_section_on, _navbar_settings, _navbar_store;

        /// <summary>
        /// Last selection range UpdateAlpha() computed the style buttons for; -1 in both means no
        /// range is cached.
        /// </summary>
        private int _end = -1;
        private int _start = -1;

        public RecyclerView_Toolbar(View view, int index) : base(view, index)
		{
			// Every lookup sits in one try block, so if one throws, the fields assigned after it
			// stay null for the rest of the holder's life.
			try
			{
                _root = view.FindViewById<HorizontalScrollView>(ruff.Droid.Resource.Id.adapter_toolbar_root);
                _toolbar = view.FindViewById<LinearLayout>(ruff.Droid.Resource.Id.adapter_toolbar);

                _navbar = view.FindViewById<LinearLayout>(ruff.Droid.Resource.Id.adapter_navbar);

                _toolbar_paste = view.FindViewById<AppCompatImageView>(ruff.Droid.Resource.Id.adapter_toolbar_paste);
                
                // Paste is only brightened here, never dimmed; UpdatePasteRedoUndoAlphas sets it
                // both ways later.
                if(Xamarin.Essentials.Clipboard.HasText)
                {
                    _toolbar_paste.Alpha = 1.0f;
                }
                
                _toolbar_redo = view.FindViewById<AppCompatImageView>(ruff.Droid.Resource.Id.adapter_toolbar_redo);
                _toolbar_undo = view.FindViewById<AppCompatImageView>(ruff.Droid.Resource.Id.adapter_toolbar_undo);

                _settings_settings = view.FindViewById<AppCompatImageView>(ruff.Droid.Resource.Id.adapter_toolbar_settings);
                _settings_invert = view.FindViewById<AppCompatImageView>(ruff.Droid.Resource.Id.adapter_toolbar_preview);
                _settings_textSize = view.FindViewById<AppCompatImageView>(ruff.Droid.Resource.Id.adapter_toolbar_textSize);
                _settings_weight = view.FindViewById<AppCompatImageView>(ruff.Droid.Resource.Id.adapter_toolbar_weight);
                
                _toolbar_bold = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_toolbar_bold);
                _toolbar_italic = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_toolbar_italic);
                _toolbar_listBullet = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_toolbar_listBullet);
                _toolbar_listNumbered = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_toolbar_listNumbered);
                _toolbar_listTodo = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_toolbar_listTodo);
                _toolbar_strikethrough = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_toolbar_strikethrough);
                _toolbar_underline = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_toolbar_underline);
                _toolbar_search = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_toolbar_search);
                
                _navbar_about = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_navbar_about);
                _navbar_backup = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_navbar_backup);
                _navbar_contact = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_navbar_contact);
                _navbar_faq = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_navbar_faq);
                _navbar_settings = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_navbar_settings);
                _navbar_store = view.FindViewById<TextView>(ruff.Droid.Resource.Id.adapter_navbar_store);

                // Plus users never see the store entry in the navbar.
                if(ruff.droid.Models.Settings_Droid.Instance().isPlusUser())
                {
                    _navbar_store.Visibility = ViewStates.Gone;
                }

                // The settings entry counts as highlighted from the start, so the first click on
                // another entry dims settings.
                _navbar_section_on = _navbar_settings;
            }
            catch(Exception ex)
			{
				
			}
		}

		

		/// <summary>
		/// Must run once after construction: each call adds another handler to every button, so a
		/// second call would make each click act twice. Showing the navbar when the pager is on
		/// page 0 matches the strip to the current page.
		/// </summary>
		public void init()
		{
			setEventHandlers();

			if(Activity_Main.Instance().ViewPager().CurrentItem == 0)
			{
				ShowNavbar();
			}
		}

		/// <summary>
		/// Dims only the four style buttons that are lit; unlike Unset*, it leaves the textarea
		/// fragment's span flags unchanged, so buttons and flags can differ until the next toggle
		/// or Set/Unset call.
		/// </summary>
		public void ResetAlpha()
		{
			if(_toolbar_bold.Alpha == 1.0f)
			{
				_toolbar_bold.Alpha = 0.5f;
			}

			if(_toolbar_italic.Alpha == 1.0f)
			{
				_toolbar_italic.Alpha = 0.5f;
			}

			if(_toolbar_strikethrough.Alpha == 1.0f)
			{
				_toolbar_strikethrough.Alpha = 0.5f;
			}

			if(_toolbar_underline.Alpha == 1.0f)
			{
				_toolbar_underline.Alpha = 0.5f;
			}
		}

		/// <summary>
		/// Does nothing if the formatting strip is already visible.
		/// </summary>
		public void ShowToolbar()
		{	
			try
			{
				if(_toolbar.Visibility == ViewStates.Gone)
				{
					// Scrolling of the main toolbar list is switched on here and off again in
					// ShowNavbar, so it is enabled only while the formatting strip shows.
					_navbar.Visibility = ViewStates.Gone;

					(Activity_Main.Instance().Toolbar().GetLayoutManager() as Activity_Main.MyLinearLayoutManager).SetScrollEnabled(true);

                    // Not initial scroll
                    if(_toolbar_initialScroll)
                    {
                        // Restores the offset ShowNavbar saved; the scroll is posted to run on the
                        // UI thread 10 ms later rather than inline.
                        _root.PostDelayed(()=>
                        {
                            _root.ScrollTo(_toolbar_scrolledTo, 0);

                        }, 10);
                    }
                    // Initial scroll
                    else
                    {
                        // First showing: scroll the strip by the italic button's Left minus a
                        // per-language offset (for "ru", the bold button's Left plus an offset).
                        // Example: italic at Left 400 with language "es" scrolls by 300 pixels.
                        _root.PostDelayed(()=>
                        {
                            // Left is 0 while the italic button is not laid out; then nothing
                            // scrolls and _toolbar_initialScroll stays false, so the next
                            // ShowToolbar tries again.
                            if(_toolbar_italic.Left > 0)
                            {   
                                if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "it")
                                {
                                    _root.SmoothScrollBy(_toolbar_italic.Left - 150, 0);
                                }
                                else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "nl")
                                {
                                    _root.SmoothScrollBy(_toolbar_italic.Left - 10, 0);
                                }
                                else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "es")
                                {
                                    _root.SmoothScrollBy(_toolbar_italic.Left - 100, 0);
                                }
                                else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "ru")
                                {
                                    _root.SmoothScrollBy(_toolbar_bold.Left + 130, 0);
                                }
                                else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "pt")
                                {
                                    _root.SmoothScrollBy(_toolbar_italic.Left - 120, 0);
                                }
                                else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "cs")
                                {
                                    _root.SmoothScrollBy(_toolbar_italic.Left - 60, 0);
                                }
                                else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "hi")
                                {
                                    _root.SmoothScrollBy(_toolbar_italic.Left - 35, 0);
                                }
                                else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "zh")
                                {
                                    _root.SmoothScrollBy(_toolbar_italic.Left - 25, 0);
                                }
                                else
                                {                             
                                    _root.SmoothScrollBy(_toolbar_italic.Left - 30, 0);
                                }
                                _toolbar_initialScroll = true;
                            }

                        }, 10);
                    }

					// Called right after the posts are queued, so the fade starts before the
					// delayed scroll runs.
					ruff.Droid.Classes.Helper_Animation.fadeInSlow_alt(Activity_Main.Instance(), _toolbar);
				}
			}
			catch(Exception ex)
			{

			}
		}

		/// <summary>
		/// Does nothing if the navbar is already visible. ScrollX is saved before the strip is
		/// hidden and before the ScrollTo(0, 0) below, so ShowToolbar can return to it.
		/// </summary>
		public void ShowNavbar()
		{
			try
			{
				if(_navbar.Visibility == ViewStates.Gone)
				{
                    // Store the position
                    _toolbar_scrolledTo = _root.ScrollX;
					
                    _toolbar.Visibility = ViewStates.Gone;

					// Resets the toolbar adapter and returns its toolbar row's scroll to the
					// start; scrolling of the main toolbar list is then disabled while the navbar
					// shows.
					Adapter_Toolbar.Instance().Reset();

					Adapter_Toolbar.Instance().Toolbar()._root.ScrollTo(0, 0);

					(Activity_Main.Instance().Toolbar().GetLayoutManager() as Activity_Main.MyLinearLayoutManager).SetScrollEnabled(false);

					ruff.Droid.Classes.Helper_Animation.fadeInSlow_alt(Activity_Main.Instance(), _navbar);
				}
			}
			catch(Exception ex)
			{

			}
		}

		/// <summary>
		/// Lights the style buttons for spans overlapping sindex..eindex. ResetAlpha runs first, so
		/// a style absent from the range ends dimmed. Only StyleSpans whose style is exactly Bold
		/// or Italic light a button; any strikethrough or underline span lights its button. Only
		/// alpha changes here, not the fragment's span flags.
		/// </summary>
		public void UpdateAlpha(int sindex, int eindex)
		{
			try
			{
				ResetAlpha();

				string text = Fragment_Textarea.Instance().Textarea().EditableText.SubSequence(sindex, eindex);

				Java.Lang.Object[] arrayOfStyleSpanObjects = Fragment_Textarea.Instance().Textarea().EditableText.GetSpans(sindex, eindex, Java.Lang.Class.FromType(typeof(Android.Text.Style.StyleSpan)));
				Java.Lang.Object[] arrayOfStrikethroughSpanObjects = Fragment_Textarea.Instance().Textarea().EditableText.GetSpans(sindex, eindex, Java.Lang.Class.FromType(typeof(Android.Text.Style.StrikethroughSpan)));
				Java.Lang.Object[] arrayOfUnderlineSpanObjects = Fragment_Textarea.Instance().Textarea().EditableText.GetSpans(sindex, eindex, Java.Lang.Class.FromType(typeof(Android.Text.Style.UnderlineSpan)));

				if(arrayOfStyleSpanObjects.Length != 0)
				{
					for(int i = 0; i < arrayOfStyleSpanObjects.Length; i++)
					{
						Android.Text.Style.StyleSpan styleSpan = (Android.Text.Style.StyleSpan)arrayOfStyleSpanObjects[i];

						if(styleSpan.Style == Android.Graphics.TypefaceStyle.Bold)
						{
							_toolbar_bold.Alpha = 1.0f;
						}
						else if(styleSpan.Style == Android.Graphics.TypefaceStyle.Italic)
						{
							_toolbar_italic.Alpha = 1.0f;
						}
					}
				}

				if(arrayOfStrikethroughSpanObjects.Length != 0)
				{
					_toolbar_strikethrough.Alpha = 1.0f;
				}

				if(arrayOfUnderlineSpanObjects.Length != 0)
				{
					_toolbar_underline.Alpha = 1.0f;
				}
			}
			catch(Exception ex)
			{

			}
		}

		/// <summary>
		/// Reads the textarea's selection 50 ms after the call and updates the style buttons only
		/// when it changed. Being async void, callers cannot await it; exceptions end in the catch
		/// below.
		/// </summary>
		public async void UpdateAlpha()
		{
			try
			{
				await System.Threading.Tasks.Task.Delay(50);

				if(Fragment_Textarea.Instance().Textarea().HasSelection)
				{     
					int selectionStart = Fragment_Textarea.Instance().Textarea().SelectionStart;
					int selectionEnd = Fragment_Textarea.Instance().Textarea().SelectionEnd;

					// The buttons are recomputed when either end differs from the cached range.
					if(selectionStart != _start || selectionEnd != _end)
					{
						// Example: selecting 3..8 recomputes the buttons and caches 3 and 8; a
						// repeat call with 3..8 does nothing.
						UpdateAlpha(selectionStart, selectionEnd);

						_start = selectionStart;
						_end = selectionEnd;
					}
				}
				else
				{
					// With no selection, the cache is cleared and the buttons dimmed only if a
					// range was cached and the caret is not at its end. Example: after 3..8, a
					// caret at 8 keeps the buttons lit; moving it to 10 resets them.
					if(_end >= 0)
					{
						if(_end != Fragment_Textarea.Instance().Textarea().SelectionEnd)
						{		
							_start = -1;
							_end = -1;

							ResetAlpha();
						}
					}
				}
			}
			catch(Exception ex)
			{

			}
		}

		/// <summary>
		/// Sets undo and redo to 1.0 when the textarea history allows them and paste when the
		/// clipboard has text, otherwise 0.5; the paste, undo and redo handlers call it after
		/// acting so the buttons follow the new state.
		/// </summary>
		public void UpdatePasteRedoUndoAlphas()
		{
			if(Fragment_Textarea.Instance().History().getCanUndo())
			{
				_toolbar_undo.Alpha = 1.0f;
			}
			else
			{
				_toolbar_undo.Alpha = 0.5f;
			}

			if(Fragment_Textarea.Instance().History().getCanRedo())
			{
				_toolbar_redo.Alpha = 1.0f;
			}
			else
			{
				_toolbar_redo.Alpha = 0.5f;
			}

			if(Xamarin.Essentials.Clipboard.HasText)
			{
				_toolbar_paste.Alpha = 1.0f;
			}
			else
			{
				_toolbar_paste.Alpha = 0.5f;
			}
		}

		/// <summary>
		/// Reads bold state from the button's alpha, so it is true only while the alpha is exactly
		/// 1.0, as set by SetBold or UpdateAlpha.
		/// </summary>
		public bool IsBold()
		{
			if(_toolbar_bold.Alpha == 1.0f)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same alpha test as IsBold, for italic.
		/// </summary>
		public bool IsItalic()
		{
			if(_toolbar_italic.Alpha == 1.0f)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same alpha test as IsBold, for strikethrough.
		/// </summary>
		public bool IsStrikethrough()
		{
			if(_toolbar_strikethrough.Alpha == 1.0f)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same alpha test as IsBold, for underline.
		/// </summary>
		public bool IsUnderline()
		{
			if(_toolbar_underline.Alpha == 1.0f)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Called from init. Schedules the same first language-based scroll as ShowToolbar, marking
		/// it done once the italic button has been laid out, then attaches a click handler to every
		/// button of both strips.
		/// </summary>
		private void setEventHandlers()
		{
			try
			{
                _root.PostDelayed(() =>
                {
                    if(_toolbar_italic.Left > 0)
                    {
                         if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "it")
                        {
                            _root.SmoothScrollBy(_toolbar_italic.Left - 150, 0);
                        }
                        else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "nl")
                        {
                            _root.SmoothScrollBy(_toolbar_italic.Left - 10, 0);
                        }
                         else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "es")
                        {
                            _root.SmoothScrollBy(_toolbar_italic.Left - 100, 0);
                        }
                         else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "ru")
                        {
                            _root.SmoothScrollBy(_toolbar_bold.Left + 130, 0);
                        }
                        else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "pt")
                        {
                            _root.SmoothScrollBy(_toolbar_italic.Left - 120, 0);
                        }
                        else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "cs")
                        {
                            _root.SmoothScrollBy(_toolbar_italic.Left - 60, 0);
                        }
                        else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "hi")
                        {
                            _root.SmoothScrollBy(_toolbar_italic.Left - 35, 0);
                        }
                        else if(ruff.droid.Classes.Helper_String_Droid.GetLanguage() == "zh")
                        {
                            _root.SmoothScrollBy(_toolbar_italic.Left - 25, 0);
                        }
                        else
                        {                             
                            _root.SmoothScrollBy(_toolbar_italic.Left - 30, 0);
                        }
                        _toolbar_initialScroll = true;
                    }

                }, 10);

				// Moves the pager to page 0 with smooth scrolling and opens the settings view
				// there.
				_settings_settings.Click += (a,b) =>
				{
					Activity_Main.Instance().ViewPager().SetCurrentItem(0, true);
					Fragment_Settings.Instance().ShowSettings();
				};

				_settings_weight.Click += (a,b) =>
				{
					// The three quick-settings buttons each toggle one display setting on the
					// shared settings model.
					ruff.droid.Models.Settings_Droid.Instance().ToggleTextWeight();
				};

				_settings_invert.Click += (a,b) =>
				{
					ruff.droid.Models.Settings_Droid.Instance().ToggleTheme();
				};

				_settings_textSize.Click += (a,b) =>
				{
					ruff.droid.Models.Settings_Droid.Instance().ToggleTextSize();
				};

				// Pasted text goes in at the caret, then the caret is placed after it, using the
				// start recorded before insertion. Example: caret at 5 and clipboard "abc" give a
				// caret at 8.
				_toolbar_paste.Click += async(a,b) =>
				{
					try
					{
						if(Xamarin.Essentials.Clipboard.HasText)
						{
							var text = await Xamarin.Essentials.Clipboard.GetTextAsync();

							int selectionPosition = Fragment_Textarea.Instance().Textarea().SelectionStart;
							ruff.droid.Classes.Helper_String_Droid.InsertToCurrentPosition(Fragment_Textarea.Instance().Textarea(), text);

							Fragment_Textarea.Instance().Textarea().SetSelection(selectionPosition + text.Length);

							UpdatePasteRedoUndoAlphas();
						}
					}
					catch(Exception ex)
					{

					}
				};

				// Redo and undo act only when the history allows it, then refresh all three action
				// buttons.
				_toolbar_redo.Click += (a,b) =>
				{
					try
					{
						if(Fragment_Textarea.Instance().History().getCanRedo())
						{
							Fragment_Textarea.Instance().History().redo();

							UpdatePasteRedoUndoAlphas();
						}
					}
					catch(Exception ex)
					{

					}
				};

				_toolbar_undo.Click += (a,b) =>
				{
					try
					{
						if(Fragment_Textarea.Instance().History().getCanUndo())
						{
							Fragment_Textarea.Instance().History().undo();

							UpdatePasteRedoUndoAlphas();
						}
					}
					catch(Exception ex)
					{

					}
				};

				// Style buttons go through Toggle*, which flips the button and the fragment flag
				// before asking the textarea to apply the style.
				_toolbar_bold.Click += (a,b) =>
				{   
                    ToggleBold();
				};

				_toolbar_italic.Click += (a,b) =>
				{
			        ToggleItalic();
				};

				_toolbar_listBullet.Click += (a,b) =>
				{
					Fragment_Textarea.Instance().BeginList("bullet");
				};

				_toolbar_listNumbered.Click += (a,b) =>
				{
					Fragment_Textarea.Instance().BeginList("numbered");
				};

				_toolbar_listTodo.Click += (a,b) =>
				{
					Fragment_Textarea.Instance().BeginList("todo");
				};

				_toolbar_strikethrough.Click += (a,b) =>
				{
				    ToggleStrikethrough();
                };

                _toolbar_underline.Click += (a,b) =>
                {
                    ToggleUnderline();
                };

                // Switches the toolbar adapter to the row at position 1, then focuses the search
                // field and shows the keyboard. Instance() is null until a search row has been
                // constructed, hence the check.
                _toolbar_search.Click += (a,b) =>
				{
                    try
                    {
                        Adapter_Toolbar.Instance().SetItemPosition(1, true);

                        if(RecyclerView_Toolbar_Search.Instance() != null)
                        {
                            RecyclerView_Toolbar_Search.Instance()._search.RequestFocus();
                            ruff.droid.Classes.Helper_Keyboard.ShowKeyboard(RecyclerView_Toolbar_Search.Instance()._search);
                        }
                    }
                    catch(Exception ex)
                    {

                    }
				};

				_navbar_about.Click += (a,b) =>
				{
					// Each navbar entry moves the highlight to itself and then opens the matching
					// settings page.
					changeNavbarSection(_navbar_about);
					Fragment_Settings.Instance().GotoAbout();
				};

				_navbar_backup.Click += (a,b) =>
				{
					changeNavbarSection(_navbar_backup);
					Fragment_Settings.Instance().GotoBackup();
				};

				_navbar_contact.Click += (a,b) =>
				{
					changeNavbarSection(_navbar_contact);
					Fragment_Settings.Instance().GotoContact();
				};

				_navbar_faq.Click += (a,b) =>
				{
					changeNavbarSection(_navbar_faq);
					Fragment_Settings.Instance().GotoFAQ();
				};

				_navbar_settings.Click += (a,b) =>
				{
					changeNavbarSection(_navbar_settings);
					Fragment_Settings.Instance().GotoSettings();
				};

				_navbar_store.Click += (a,b) =>
				{
					changeNavbarSection(_navbar_store);
					Fragment_Settings.Instance().GotoStore();
				};
			}
			catch(Exception ex)
			{
				
			}
		}

		/// <summary>
		/// Moves the highlight: the previous entry drops to 0.5 and the given one rises to 1.0.
		/// Clicking the already highlighted entry changes nothing.
		/// </summary>
		private void changeNavbarSection(TextView section)
		{
			if(section != _navbar_section_on)
			{
				_navbar_section_on.Alpha = 0.5f;
				_navbar_section_on = section;
				_navbar_section_on.Alpha = 1.0f;
			}
		}

        /// <summary>
        /// Flips bold based on the current alpha, then calls ApplyFormatting, so the fragment's
        /// _isBoldSpanActive flag is already updated when ApplyFormatting runs.
        /// </summary>
        public void ToggleBold()
        {
            if(_toolbar_bold.Alpha == 1.0f)
            {
                UnsetBold();
            }
            else
            {
                SetBold();
            }

            Fragment_Textarea.Instance().ApplyFormatting("bold");
        }
    
        /// <summary>
        /// Same pattern as ToggleBold; the next two methods repeat it for strikethrough and
        /// underline.
        /// </summary>
        public void ToggleItalic()
        {
             if(_toolbar_italic.Alpha == 1.0f)
            {
                UnsetItalic();
            }
            else
            {
                SetItalic();
            }

            Fragment_Textarea.Instance().ApplyFormatting("italic");
        }

        public void ToggleStrikethrough()
        {
             if(_toolbar_strikethrough.Alpha == 1.0f)
            {
                UnsetStrikethrough();
            }
            else
            {
                SetStrikethrough();
            }

            Fragment_Textarea.Instance().ApplyFormatting("strikethrough");
        }

        public void ToggleUnderline()
        {
            if(_toolbar_underline.Alpha == 1.0f)
            {
                UnsetUnderline();
            }
            else
            {
                SetUnderline();
            }

            Fragment_Textarea.Instance().ApplyFormatting("underline");
        }

        /// <summary>
        /// Set* and Unset* keep a button's alpha and the textarea fragment's matching span flag in
        /// step; use them rather than changing alpha alone whenever the flag should follow.
        /// </summary>
        public void SetBold()
        {
            _toolbar_bold.Alpha = 1.0f;
            Fragment_Textarea.Instance()._isBoldSpanActive = true;   
        }

        public void SetItalic()
        {
            _toolbar_italic.Alpha = 1.0f;
            Fragment_Textarea.Instance()._isItalicSpanActive = true;
        }

        public void SetStrikethrough()
        {
            _toolbar_strikethrough.Alpha = 1.0f;
            Fragment_Textarea.Instance()._isStrikethroughSpanActive = true;
        }

        public void SetUnderline()
        {
            _toolbar_underline.Alpha = 1.0f;
            Fragment_Textarea.Instance()._isUnderlineSpanActive = true;
        }

        public void UnsetBold()
        {
            _toolbar_bold.Alpha = 0.5f;
            Fragment_Textarea.Instance()._isBoldSpanActive = false;
        }

        public void UnsetItalic()
        {
            _toolbar_italic.Alpha = 0.5f;
            Fragment_Textarea.Instance()._isItalicSpanActive = false;
        }

        public void UnsetStrikethrough()
        {
            _toolbar_strikethrough.Alpha = 0.5f;
            Fragment_Textarea.Instance()._isStrikethroughSpanActive = false;
        }

        public void UnsetUnderline()
        {
            _toolbar_underline.Alpha = 0.5f;
            Fragment_Textarea.Instance()._isUnderlineSpanActive = false;
        }
	}
}
