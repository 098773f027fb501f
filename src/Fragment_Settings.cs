/*
 * Shows and edits the app's user settings in an Android fragment, and switches between the
 * settings, about, backup, contact, FAQ and store sections inside one scroll view. OnCreateView
 * inflates the layout, binds the widgets to fields, attaches click and check handlers, and then
 * fills the controls from the values held by Settings_Droid. A change made through a button or
 * popup menu writes the new value to Settings_Droid first. It then calls the matching Set* method,
 * which reads the stored value back and redraws the label or button highlight. The nested popup
 * listeners reach the fragment only through the static Instance(), so they act on the most
 * recently constructed fragment. The _loaded flag stays false while stored values are being
 * applied, so checkbox events raised during loading do not toggle stored settings.
 */
using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Hardware.Fingerprints;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;

using ruff.droid.Classes;
using ruff.droid.Models;
using ruff.Droid.Classes;
using ruff.shared;
using ruff.shared.Models;

using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;

namespace ruff {
	/// <summary>
	/// Settings screen fragment. Besides the settings form, it holds the about, backup, contact,
	/// FAQ and store sections, and only one of them is visible at a time.
	/// </summary>
	public class Fragment_Settings : AndroidX.Fragment.App.Fragment {

		#region Properties.

		/// <summary>
		/// Set by the constructor and returned by Instance(). The nested listener classes and other
		/// screens use it to call back into the fragment.
		/// </summary>
		private static Fragment_Settings	_instance;

		/// <summary>
		/// The section currently shown. SetWidgetBindings starts it at the settings container, and
		/// each Goto method hides it before replacing it, so it must be bound before any Goto call.
		/// </summary>
		private LinearLayout				_sectionOn;

		/// <summary>
		/// Root view inflated in OnCreateView. Every FindViewById in SetWidgetBindings searches
		/// under it.
		/// </summary>
		private View						_view;

		private LinearLayout				_about;
		private TextView					_artwork;
		private TextView					_credits;
		private TextView					_developer;
		private TextView					_exec;
		private TextView					_iconography;
		private TextView					_madeWith;
		private TextView					_typography;
		private TextView					_translation;
		private TextView					_twitter;
		private TextView					_version_number;
		private TextView					_version_releaseNotes;

		private LinearLayout				_backup;
		private Button						_btn_export;

		private LinearLayout				_contact;
		private TextView					_bio;

		private LinearLayout				_faq;
		private TextView					_faq_body;

		private LinearLayout				_settings;
		private LinearLayout				_btn_contact;

		private Button						_btn_fontMono;
		private Button						_btn_fontSans;
		private Button						_btn_fontSerif;

		/// <summary>
		/// Six text-size buttons. Their handlers store 12, 14, 16, 18, 20 and 30 in this order, and
		/// SetTextSize highlights the one whose size matches the stored value.
		/// </summary>
		private Button						_btn_textSizeXS;
		private Button						_btn_textSizeS;
		private Button						_btn_textSizeM;
		private Button						_btn_textSizeL;
		private Button						_btn_textSizeXL;
		private Button						_btn_textSizeXXL;

		private Button						_btn_textWeightLight;
		private Button						_btn_textWeightRegular;
		private Button						_btn_textWeightBold;

		private CheckBox					_cbx_clearTextPostStash;
		private CheckBox					_cbx_dynamicTheming;
		private CheckBox					_cbx_fullscreen;

		/// <summary>
		/// False until SetDefaultValues finishes. The checkbox handlers test it, so setting Checked
		/// in code while stored values are loaded does not toggle the stored setting again.
		/// </summary>
		private bool						_loaded;

		/// <summary>
		/// Dimmed to half opacity by SetTheme when the chosen theme is not the system theme.
		/// </summary>
		private LinearLayout				_container_themeNight;
		private TextView					_tv_overlayVisibility;
		private ScrollView					_scrollview;
		/// <summary>
		/// Bound only on Android 8.0 (API 26) and above. On older versions it stays null, which is
		/// why its click handler is attached behind a null check and SetFont fails quietly.
		/// </summary>
		private TextView					_tv_font;
		private TextView					_tv_startupCreateNew;
		private TextView					_tv_startupKeyboard;
		private TextView					_tv_startupTypeFrom;
		private TextView					_tv_theme;
		private TextView					_tv_themeNight_pre;
		private TextView					_tv_themeNight;
		private TextView					_tv_themeNight_from;
		private TextView					_tv_themeNight_to;
		private TextView					_tv_toolbarVisibility;
		private TextView					_tv_widget_background;
		private TextView					_tv_widget_backgroundWith2;
		private TextView					_tv_widget_backgroundWith;
		private TextView					_tv_widget_foreground;
		private TextView					_tv_widget_text;

		private LinearLayout				_store;
		private TextView					_learnAboutRuffPlus;

		private TextView					_rendaLor;
		private TextView					_ruffWindows;

		#endregion

		/// <summary>
		/// Records this object in the static field, so a newly constructed fragment replaces the
		/// one Instance() returned before.
		/// </summary>
		public Fragment_Settings () {
		//################################/
		
			_instance 				   = this;

		}

		public override void OnCreate (Bundle savedInstanceState) {
		//################################/

			base.OnCreate(savedInstanceState);

		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
		//################################/

			try {
				// The order of the next steps matters. Widgets must be bound before handlers are
				// attached to them, and handlers must be attached before defaults are applied, so
				// that the dynamic-theming CheckedChange handler can set the night controls'
				// enabled state while loading.
				_view = inflater.Inflate(Resource.Layout.fragment_settings, container, false);
				SetWidgetBindings();
				SetEventHandlers();
				SetDefaultValues();
				return _view;
			}

			catch (Exception e) {
				// Any exception that escapes the three steps ends up here, including a null widget
				// dereferenced in SetEventHandlers. The fragment then returns no view.
				Log.Error("Fragment_Settings.OnCreateView.Exception", e.ToString());
				return null;
			}

		}

		#region Default values.

		/// <summary>
		/// Copies the stored settings into the controls. Each Set* method swallows its own
		/// exceptions, so a failing control does not stop the rest and _loaded is still reached.
		/// </summary>
		private void SetDefaultValues () {
		//################################/

			try {
				SetClearTextPostStash ();
				// SetTheme runs before SetDynamicTheming. For a non-system theme it unticks and
				// disables the checkbox, and SetDynamicTheming then leaves it unticked. If
				// SetDynamicTheming changes Checked, the CheckedChange handler updates the night
				// controls; because _loaded is false, the stored value is left alone.
				SetTheme ();
				SetDynamicTheming ();
				SetThemeNight ();
				SetThemeNightFrom ();
				SetThemeNightTo ();
				SetFont ();
				SetTextSize ();
				SetTextWeight ();
				SetStartup ();
				// Passing true skips the textarea bottom-padding step, so loading this screen only
				// sets the label and never touches Fragment_Textarea.
				SetOverlayVisibility (true);
				SetWidgetBackground ();
				SetWidgetForeground ();
				SetToolbarVisibility ();
				// Set last, so only changes made after the screen is filled reach the stored
				// settings through the checkbox handlers.
				_loaded = true;
			} 

			catch (Exception e) {
				Log.Error("Fragment_Settings.SetDefaultValues.Exception", e.ToString());
			}

		}

		#endregion

		#region Event handlers.

		/// <summary>
		/// Attaches the handlers. Only _tv_font is null-checked. Any other widget the layout lacks
		/// throws here, and the exception propagates to OnCreateView.
		/// </summary>
		private void SetEventHandlers () {
		//################################/

			#region PopUp.

			if (_tv_font != null) {
				// Each popup is anchored to the label it changes and aligned to its start edge.
				// Its listener stores the choice and refreshes the label. A failure while opening
				// a popup is swallowed, and the tap then does nothing.
				_tv_font.Click += delegate {
					try {
						PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_font);
							popupMenu.Gravity = (int) GravityFlags.Start;
							popupMenu.Inflate (Resource.Menu.settings_type);
							popupMenu.SetOnMenuItemClickListener(new PopupMenuListener_Font());
						// The font menu uses its own typeface helper, while the other menus use
						// ChangePopupTypeface.
						Helper_Layout.ChangeFontPopupTypeface(popupMenu);
						popupMenu.Show();
					}
					catch (Exception) {}
				};
			}
			// Toggles the stored flag instead of writing Checked. The stored value stays in step
			// with the box only while each event is a real flip made after loading.
			_cbx_clearTextPostStash.CheckedChange += delegate {
				if (_loaded) {
					Settings_Droid.Instance().ToggleClearTextPostStash();
				}
			};
			_tv_toolbarVisibility.Click += delegate {
				try {
					PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_toolbarVisibility);
						popupMenu.Gravity = (int) GravityFlags.Start;
						popupMenu.Inflate (Resource.Menu.settings_toolbarVisibility);
						// The toolbar, overlay and startup menus all share PopupMenuListener,
						// which tells their items apart by menu item id.
						popupMenu.SetOnMenuItemClickListener(new PopupMenuListener());
					Helper_Layout.ChangePopupTypeface(popupMenu);
					popupMenu.Show();
				}
				catch (Exception) {}
			};
			_tv_overlayVisibility.Click += delegate {
				try {
					PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_overlayVisibility);
						popupMenu.Gravity = (int) GravityFlags.Start;
						popupMenu.Inflate (Resource.Menu.settings_overlayVisibility);
						popupMenu.SetOnMenuItemClickListener(new PopupMenuListener());
					Helper_Layout.ChangePopupTypeface(popupMenu);
					popupMenu.Show();
				}
				catch (Exception) {}
			};
			_tv_startupTypeFrom.Click += delegate {
				try {
					PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_startupTypeFrom);
						popupMenu.Gravity = (int) GravityFlags.Start;
						popupMenu.Inflate (Resource.Menu.settings_startupTypeFrom);
						popupMenu.SetOnMenuItemClickListener(new PopupMenuListener());
					Helper_Layout.ChangePopupTypeface(popupMenu);
					popupMenu.Show();
				}
				catch (Exception) {}
			};
			_tv_startupCreateNew.Click += delegate {
				try {
					PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_startupCreateNew);
						popupMenu.Gravity = (int) GravityFlags.Start;
						popupMenu.Inflate (Resource.Menu.settings_startupCreateNew);
						popupMenu.SetOnMenuItemClickListener(new PopupMenuListener());
					Helper_Layout.ChangePopupTypeface(popupMenu);
					popupMenu.Show();
				}
				catch (Exception) {}
			};
			_tv_startupKeyboard.Click += delegate {
				try {
					PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_startupKeyboard);
						popupMenu.Gravity = (int) GravityFlags.Start;
						popupMenu.Inflate (Resource.Menu.settings_startupKeyboard);
						popupMenu.SetOnMenuItemClickListener(new PopupMenuListener());
					Helper_Layout.ChangePopupTypeface(popupMenu);
					popupMenu.Show();
				}
				catch (Exception) {}
			};

			#endregion

			#region Textarea text size.

				// Each size button stores its point size and then redraws the highlight from the
				// stored value, not from the button that was pressed.
				_btn_textSizeXS.Click += delegate {
					Settings_Droid.Instance().SetTextSize(12);
					SetTextSize();
				};
				_btn_textSizeS.Click += delegate {
					Settings_Droid.Instance().SetTextSize(14);
					SetTextSize();
				};
				_btn_textSizeM.Click += delegate {
					Settings_Droid.Instance().SetTextSize(16);
					SetTextSize();
				};
				_btn_textSizeL.Click += delegate {
					Settings_Droid.Instance().SetTextSize(18);
					SetTextSize();
				};
				_btn_textSizeXL.Click += delegate {
					Settings_Droid.Instance().SetTextSize(20);
					SetTextSize();
				};
				_btn_textSizeXXL.Click += delegate {
					Settings_Droid.Instance().SetTextSize(30);
					SetTextSize();
				};

			#endregion

			#region Textarea text weight.

				// Weights are stored as the strings light, regular and bold, which are the same
				// strings SetTextWeight switches on.
				_btn_textWeightLight.Click += delegate {
					Settings_Droid.Instance().SetTextWeight("light");
					SetTextWeight();
				};
				_btn_textWeightRegular.Click += delegate {
					Settings_Droid.Instance().SetTextWeight("regular");
					SetTextWeight();
				};
				_btn_textWeightBold.Click += delegate {
					Settings_Droid.Instance().SetTextWeight("bold");
					SetTextWeight();
				};

			#endregion

			#region Dynamic theming.

				// Runs both for taps and when Checked is set in code by SetTheme or
				// SetDynamicTheming. The stored value is toggled only after loading, but the three
				// night controls are enabled or disabled on each run to match the tick.
				_cbx_dynamicTheming.CheckedChange += delegate {
					try {
						if (_loaded) {
							Settings_Droid.Instance().ToggleDynamicTheming();
						}
						if (_cbx_dynamicTheming.Checked) {
							_tv_themeNight.Enabled = true;
							_tv_themeNight_from.Enabled = true;
							_tv_themeNight_to.Enabled = true;
						} else {
							_tv_themeNight.Enabled = false;
							_tv_themeNight_from.Enabled = false;
							_tv_themeNight_to.Enabled = false;
						}
					}
					catch (Exception) {}
				};

			#endregion

			#region Theme.

				// A theme choice goes through PopupMenuListener_Theme, which also restarts the
				// main activity.
				_tv_theme.Click += delegate {
					try {
						PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_theme);
							popupMenu.Gravity = (int) GravityFlags.Start;
							popupMenu.Inflate (Resource.Menu.settings_theme);
							popupMenu.SetOnMenuItemClickListener(new PopupMenuListener_Theme());
						Helper_Layout.ChangePopupTypeface(popupMenu);
						popupMenu.Show();
					}
					catch(Exception) {}
				};
				// The night theme, start hour and end hour menus each have their own listener.
				// Their labels are disabled while dynamic theming is unticked, so these popups
				// open only when the box is ticked.
				_tv_themeNight.Click += delegate {
					try {
						PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_themeNight);
							popupMenu.Gravity = (int) GravityFlags.Start;
							popupMenu.Inflate (Resource.Menu.settings_theme_night);
							popupMenu.SetOnMenuItemClickListener(new PopupMenuListener_ThemeNight());
						Helper_Layout.ChangePopupTypeface(popupMenu);
						popupMenu.Show();
					}
					catch(Exception) {}
				};
				_tv_themeNight_from.Click += delegate {
					try {
						PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_themeNight_from);
							popupMenu.Gravity = (int) GravityFlags.Start;
							popupMenu.Inflate (Resource.Menu.settings_theme_night_from);
							popupMenu.SetOnMenuItemClickListener(new PopupMenuListener_ThemeNight_From());
						Helper_Layout.ChangePopupTypeface(popupMenu);
						popupMenu.Show();
					}
					catch(Exception) {}
				};
				_tv_themeNight_to.Click += delegate {
					try {
						PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_themeNight_to);
							popupMenu.Gravity = (int) GravityFlags.Start;
							popupMenu.Inflate (Resource.Menu.settings_theme_night_to);
							popupMenu.SetOnMenuItemClickListener(new PopupMenuListener_ThemeNight_To());
						Helper_Layout.ChangePopupTypeface(popupMenu);
						popupMenu.Show();
					}
					catch(Exception) {}
				};

			#endregion

			#region Widget background.

				// Background choices are stored as opaque, transparent or translucent by
				// PopupMenuListener_Widget_Background.
				_tv_widget_background.Click += delegate {
					try {
						PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_widget_background);
							popupMenu.Gravity = (int) GravityFlags.Start;
							popupMenu.Inflate (Resource.Menu.settings_widget_background);
							popupMenu.SetOnMenuItemClickListener(new PopupMenuListener_Widget_Background());
						Helper_Layout.ChangePopupTypeface(popupMenu);
						popupMenu.Show();
					}
					catch(Exception) {}
				};

			#endregion

			#region Widget foreground.

				_tv_widget_foreground.Click += delegate {
					try {
						PopupMenu popupMenu = new PopupMenu(Activity_Main.Instance(), _tv_widget_foreground);
							popupMenu.Gravity = (int) GravityFlags.Start;
							popupMenu.Inflate (Resource.Menu.settings_widget_foreground);
							popupMenu.SetOnMenuItemClickListener(new PopupMenuListener_Widget_Foreground());
						Helper_Layout.ChangePopupTypeface(popupMenu);
						popupMenu.Show();
					}
					catch(Exception) {}
				};

			#endregion

			#region Store.

			// Moves to the upgrade screen by calling the textarea fragment through its static
			// instance.
			_learnAboutRuffPlus.Click += delegate {
				Fragment_Textarea.Instance().GoToUpgradeScreen();
			};

			#endregion

			// Export runs only when storage write permission is already granted. If Android says a
			// rationale should be shown, a dialog offers to open the app's details page in system
			// settings. Otherwise the permission request is made with the main activity's
			// permission list and request code 0.
			_btn_export.Click += async delegate {
				try {
					if (ContextCompat.CheckSelfPermission(Activity_Main.Instance(), Android.Manifest.Permission.WriteExternalStorage) == (int) Permission.Granted) {
						Activity_Main.Instance().Export();
					} else if (ActivityCompat.ShouldShowRequestPermissionRationale(Activity_Main.Instance(),
							Android.Manifest.Permission.WriteExternalStorage)) {
							var alert = new AlertDialog.Builder(Activity_Main.Instance())
							.SetTitle(Activity_Main.Instance().GetString(Resource.String.android_permission_write_external_storage_explain_settings_title))
							.SetMessage(Activity_Main.Instance().GetString(Resource.String.android_permission_write_external_storage_explain_settings_body))
							.SetPositiveButton(Activity_Main.Instance().GetString(Resource.String.android_permission_write_external_storage_explain_settings_button), (senderAlert, args) => {
								// The package: URI built from this app's package name opens the
								// system settings page for this app rather than a general list.
								Activity_Main.Instance().StartActivity(new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + Android.App.Application.Context.PackageName)));
								})
							.SetCancelable(true)
							.Show();
							// The positive button is recoloured only after Show(), because the
							// dialog's buttons are created when it is shown.
							alert.GetButton((int)DialogButtonType.Positive).SetTextColor(Convertor_Colour_Droid.convert(Helper_Colour_Droid.GetText("subtle")));
					} else {
						ActivityCompat.RequestPermissions(Activity_Main.Instance(), Activity_Main.Instance()._permissions, 0);
					}
				}
				catch (Exception) {}
			};
		}

		#endregion

		#region Initialise view.

		#region Font.

		/// <summary>
		/// consolas shows the mono label and roboto the sans-serif label. Any other value,
		/// including parse_grotesk_mono stored by the font menu's default branch, also shows the
		/// mono label. Below API 26 _tv_font is null, and the catch swallows the resulting error.
		/// </summary>
		private void SetFont () {
		//################################/

			try {
				switch (Settings_Droid.Instance().Typography()) {
					case "consolas":
						_tv_font.Text = GetString(Resource.String.fragment_settings_font_mono);
						break;
					case "roboto":
						_tv_font.Text = GetString(Resource.String.fragment_settings_font_sansSerif);
						break;
					default:
						_tv_font.Text = GetString(Resource.String.fragment_settings_font_mono);
						break;
				}
			}

			catch (Exception) {}

		}

		#endregion

		#region Posting.

		private void SetClearTextPostStash() {
		//################################/

			try {
				// Mirrors the stored flag. When this changes Checked during loading, the
				// CheckedChange handler fires but does nothing, because _loaded is still false.
				_cbx_clearTextPostStash.Checked = Settings_Droid.Instance().ClearTextPostStash();
			}

			catch (Exception) {}

		}

		#endregion

		#region Theme.

		private void SetDynamicTheming () {
		//################################/

			try {
				// Dynamic theming is only shown as ticked when the theme is the system one. For
				// every other theme the box is cleared, whatever is stored.
				if (Settings_Droid.Instance().Theme() != Settings._THEME_SYSTEM) {
					_cbx_dynamicTheming.Checked = false;
					return;
				}
				_cbx_dynamicTheming.Checked = Settings_Droid.Instance().DynamicTheming();
			}

			catch (Exception) {}

		}

		#endregion

		#region Fullscreen.

		/// <summary>
		/// Mirrors the stored fullscreen flag in its checkbox. Any failure is swallowed.
		/// </summary>
		private void SetFullscreen () {
		//################################/

			try {
				_cbx_fullscreen.Checked = Settings_Droid.Instance().Fullscreen();
			}

			catch (Exception) {}

		}

		#endregion

		#region OverlayVisibility.

		/// <summary>
		/// Stored values open, minimised and openTyping have their own labels, and any other value
		/// shows the openReading label. When init is false, the textarea's bottom padding is
		/// adjusted as well.
		/// </summary>
		public void SetOverlayVisibility (bool init = false) {
		//################################/

			try {
				if (Settings_Droid.Instance().OverlayVisibility() == "open") {
					_tv_overlayVisibility.Text = GetString(Resource.String.fragment_settings_overlayVisibility_open);
				} else if (Settings_Droid.Instance().OverlayVisibility() == "minimised") {
					_tv_overlayVisibility.Text = GetString(Resource.String.fragment_settings_overlayVisibility_minimised);
				} else if (Settings_Droid.Instance().OverlayVisibility() == "openTyping") {
					_tv_overlayVisibility.Text = GetString(Resource.String.fragment_settings_overlayVisibility_openTyping);
				} else {
					_tv_overlayVisibility.Text = GetString(Resource.String.fragment_settings_overlayVisibility_openReading);
				}

				if (!init) {
					// Fragment_Textarea must already have a textarea here. If it does not, the
					// exception is swallowed after the label has already been updated.
					Android.Widget.EditText textarea = Fragment_Textarea.Instance().Textarea();
					if (Settings_Droid.Instance().OverlayVisibility().Equals ("minimised")) {
						// Bottom padding is in pixels: 265 while minimised and 315 for every other
						// state. Left, top and right padding are kept.
						textarea.SetPadding(textarea.PaddingLeft, textarea.PaddingTop, textarea.PaddingRight, 265);
					} else {
						textarea.SetPadding(textarea.PaddingLeft, textarea.PaddingTop, textarea.PaddingRight, 315);
					}
				}
			}

			catch (Exception) {}

		}

		#endregion

		#region Startup.

		/// <summary>
		/// Refreshes the three startup labels. Unmatched values fall to the last branch of each
		/// chain. For example, nothing (stored by the never menu item) shows never, and resume
		/// shows resume.
		/// </summary>
		public void SetStartup () {
		//################################/

			try {
				if (Settings_Droid.Instance().StartupTypeFrom() == "top") {
					_tv_startupTypeFrom.Text = GetString(Resource.String.generic_top);
				} else if (Settings_Droid.Instance().StartupTypeFrom() == "bottom") {
					_tv_startupTypeFrom.Text = GetString(Resource.String.generic_bottom);
				} else {
					_tv_startupTypeFrom.Text = GetString(Resource.String.generic_resume);
				}

				if (Settings_Droid.Instance().StartupCreateNew() == "sentence") {
					_tv_startupCreateNew.Text = GetString(Resource.String.generic_sentence);
				} else if (Settings_Droid.Instance().StartupCreateNew() == "paragraph") {
					_tv_startupCreateNew.Text = GetString(Resource.String.generic_paragraph);
				} else {
					_tv_startupCreateNew.Text = GetString(Resource.String.generic_never);
				}

				// The keyboard setting is a boolean, shown as on or off.
				if (Settings_Droid.Instance().StartupKeyboard()) {
					_tv_startupKeyboard.Text = GetString(Resource.String.generic_on);
				} else {
					_tv_startupKeyboard.Text = GetString(Resource.String.generic_off);
				}
			}

			catch (Exception) {}

		}
		#endregion

		#region Textarea text size.

		/// <summary>
		/// Highlights one size button and clears the other five. 16 has no case of its own and
		/// reaches the default branch, as does any size not listed, so a stored 22 also highlights
		/// M.
		/// </summary>
		public void SetTextSize () {
		//################################/

			try {
				switch (Settings_Droid.Instance().TextSize()) {
					case 12:
						Select (_btn_textSizeXS);
						Unselect (_btn_textSizeS);
						Unselect (_btn_textSizeM);
						Unselect (_btn_textSizeL);
						Unselect (_btn_textSizeXL);
						Unselect (_btn_textSizeXXL);
						break;
					case 14:
						Unselect (_btn_textSizeXS);
						Select (_btn_textSizeS);
						Unselect (_btn_textSizeM);
						Unselect (_btn_textSizeL);
						Unselect (_btn_textSizeXL);
						Unselect (_btn_textSizeXXL);
						break;
					case 18:
						Unselect (_btn_textSizeXS);
						Unselect (_btn_textSizeS);
						Unselect (_btn_textSizeM);
						Select (_btn_textSizeL);
						Unselect (_btn_textSizeXL);
						Unselect (_btn_textSizeXXL);
						break;
					case 20:
						Unselect (_btn_textSizeXS);
						Unselect (_btn_textSizeS);
						Unselect (_btn_textSizeM);
						Unselect (_btn_textSizeL);
						Select (_btn_textSizeXL);
						Unselect (_btn_textSizeXXL);
						break;
					case 30:
						Unselect (_btn_textSizeXS);
						Unselect (_btn_textSizeS);
						Unselect (_btn_textSizeM);
						Unselect (_btn_textSizeL);
						Unselect (_btn_textSizeXL);
						Select (_btn_textSizeXXL);
						break;
					default:
						Unselect (_btn_textSizeXS);
						Unselect (_btn_textSizeS);
						Select (_btn_textSizeM);
						Unselect (_btn_textSizeL);
						Unselect (_btn_textSizeXL);
						Unselect (_btn_textSizeXXL);
						break;
				}
			}

			catch (Exception) {}

		}

		#endregion

		#region Textarea text weight.

		/// <summary>
		/// Highlights one weight button. regular and any unrecognised weight both reach the default
		/// branch and highlight Regular.
		/// </summary>
		public void SetTextWeight () {
		//################################/

			try {
				switch (Settings_Droid.Instance().TextWeight()) {
					case "light":
						Select (_btn_textWeightLight);
						Unselect (_btn_textWeightRegular);
						Unselect (_btn_textWeightBold);
						break;
					case "bold":
						Unselect (_btn_textWeightLight);
						Unselect (_btn_textWeightRegular);
						Select (_btn_textWeightBold);
						break;
					default:
						Unselect (_btn_textWeightLight);
						Select (_btn_textWeightRegular);
						Unselect (_btn_textWeightBold);
						break;
				}
			}

			catch (Exception) {}

		}

		#endregion

		#region Theme.

		/// <summary>
		/// Called while loading and after a theme is chosen. In the second case the main activity
		/// restarts straight afterwards.
		/// </summary>
		public void SetTheme () {
		//################################/

			try {
				// _THEME_SYSTEM (99) is the system theme, 2 dark and 3 less dark. Any other value,
				// _THEME_LIGHT (1) among them, is shown as light.
				switch (Settings_Droid.Instance().Theme()) {
					case int system when system == Settings._THEME_SYSTEM:
						_tv_theme.Text = GetString(Resource.String.fragment_settings_theme_system);
						break;
					case int dark when dark == Settings._THEME_DARK:
						_tv_theme.Text = GetString(Resource.String.settings_theme_dark);
						break;
					case int lessDark when lessDark == Settings._THEME_LESS_DARK:
						_tv_theme.Text = GetString(Resource.String.settings_theme_lessDark);
						break;
					default:
						_tv_theme.Text = GetString(Resource.String.settings_theme_light);
						break;
				}

				// Any theme other than the system one dims the night-theme block and forces dynamic
				// theming off. Once _loaded is true, setting Checked to false here fires the
				// CheckedChange handler, and that handler toggles the stored setting.
				if (Settings_Droid.Instance().Theme() != Settings._THEME_SYSTEM) {
					_container_themeNight.Alpha = 0.5f;
					_cbx_dynamicTheming.Checked = false;
					_cbx_dynamicTheming.Enabled = false;
				} else {
					_cbx_dynamicTheming.Enabled = true;
					// For the system theme the night controls follow the current tick, in the same
					// way as the dynamic-theming CheckedChange handler.
					if (_cbx_dynamicTheming.Checked) {
						_tv_themeNight.Enabled = true;
						_tv_themeNight_from.Enabled = true;
						_tv_themeNight_to.Enabled = true;
					} else {
						_tv_themeNight.Enabled = false;
						_tv_themeNight_from.Enabled = false;
						_tv_themeNight_to.Enabled = false;
					}
				}
			}

			catch (Exception) {}
		}

		#endregion

		#region Night theme.

		/// <summary>
		/// Only the dark value shows the dark label. Any other stored night theme shows less dark.
		/// </summary>
		public void SetThemeNight () {
		//################################/

			try {
				if (Settings_Droid.Instance().ThemeNight() == Settings._THEME_DARK) {
					_tv_themeNight.Text = GetString(Resource.String.settings_theme_dark);
					return;
				}
				_tv_themeNight.Text = GetString(Resource.String.settings_theme_lessDark);
			}

			catch (Exception) {}

		}

		#endregion

		#region Night theme from.

		public void SetThemeNightFrom () {
		//################################/

			try {
				// Stored start hours run from 16 to 24, with 24 shown as 12am, so a stored 20
				// shows 8pm. A value outside this list leaves the label with whatever text it
				// already had.
				switch (Settings_Droid.Instance().ThemeNightFrom()) {
					case 16:
						_tv_themeNight_from.Text = GetString(Resource.String.generic_4pm);
						break;
					case 17:
						_tv_themeNight_from.Text = GetString(Resource.String.generic_5pm);
						break;
					case 18:
						_tv_themeNight_from.Text = GetString(Resource.String.generic_6pm);
						break;
					case 19:
						_tv_themeNight_from.Text = GetString(Resource.String.generic_7pm);
						break;
					case 20:
						_tv_themeNight_from.Text = GetString(Resource.String.generic_8pm);
						break;
					case 21:
						_tv_themeNight_from.Text = GetString(Resource.String.generic_9pm);
						break;
					case 22:
						_tv_themeNight_from.Text = GetString(Resource.String.generic_10pm);
						break;
					case 23:
						_tv_themeNight_from.Text = GetString(Resource.String.generic_11pm);
						break;
					case 24:
						_tv_themeNight_from.Text = GetString(Resource.String.generic_12am);
						break;
				}
			}

			catch (Exception) {}

		}

		#endregion

		#region Night theme to.

		public void SetThemeNightTo () {
		//################################/

			try {
				// Stored end hours 4 to 8 map to the 4am to 8am labels. Any other value leaves the
				// label unchanged.
				switch (Settings_Droid.Instance().ThemeNightTo()) {
					case 4:
						_tv_themeNight_to.Text = GetString(Resource.String.generic_4am);
						break;
					case 5:
						_tv_themeNight_to.Text = GetString(Resource.String.generic_5am);
						break;
					case 6:
						_tv_themeNight_to.Text = GetString(Resource.String.generic_6am);
						break;
					case 7:
						_tv_themeNight_to.Text = GetString(Resource.String.generic_7am);
						break;
					case 8:
						_tv_themeNight_to.Text = GetString(Resource.String.generic_8am);
						break;
				}
			}

			catch (Exception) {}

		}

		#endregion

		#region Toolbar visibility.

		public void SetToolbarVisibility () {
		//################################/

			try {
				// Only the value hidden shows the hidden label. Anything else, including an unset
				// value, shows visible.
				if (Settings_Droid.Instance().ToolbarVisibility() == "hidden") {
					_tv_toolbarVisibility.Text = GetString(Resource.String.mixed_visibility_hidden);
				} else {
					_tv_toolbarVisibility.Text = GetString(Resource.String.mixed_visibility_visible);
				}
			}

			catch (Exception) {}
		}

		#endregion

		#region Widget background.

		public void SetWidgetBackground () {
		//################################/

			try {
				// There is no default branch, so an unrecognised background value leaves the
				// label's previous text in place.
				switch (Settings_Droid.Instance().WidgetBackground()) {
					case "opaque":
						_tv_widget_background.Text = GetString(Resource.String.mixed_opaque);
						break;
					case "transparent":
						_tv_widget_background.Text = GetString(Resource.String.mixed_transparent);
						break;
					case "translucent":
						_tv_widget_background.Text = GetString(Resource.String.mixed_translucent);
						break;
				}
			}

			catch (Exception) {}

		}

		#endregion

		#region Widget foreground.

		public void SetWidgetForeground () {
		//################################/

			try {
				// black and white have their own labels. Every other value, including system
				// stored by the menu's default branch, shows the system label.
				switch (Settings_Droid.Instance().WidgetForeground()) {
					case "black":
						_tv_widget_foreground.Text = GetString(Resource.String.generic_black);
						break;
					case "white":
						_tv_widget_foreground.Text = GetString(Resource.String.generic_white);
						break;
					default:
						_tv_widget_foreground.Text = GetString(Resource.String.generic_system);
						break;
				}

				// When the settings_appIcons string is empty in the current resources, the label's
				// right padding is removed. Its left, top and bottom padding stay as they are.
				if (GetString(Resource.String.settings_appIcons).Length == 0) {
					_tv_widget_foreground.SetPadding(
						_tv_widget_foreground.PaddingLeft,
						_tv_widget_foreground.PaddingTop, 0,
						_tv_widget_foreground.PaddingBottom
					);
				}
			}

			catch (Exception) {}

		}

		#endregion

		#region Marry up widgets.

		/// <summary>
		/// Looks up the widgets and sets link handling, underlines and device- or language-specific
		/// tweaks. One outer try covers the whole method, so the first uncaught failure is logged
		/// and the fields after it stay unassigned.
		/// </summary>
		private void SetWidgetBindings () {
		//################################/

			try {
				#region _scrollview parent container.

					_scrollview 				= _view.FindViewById <ScrollView>(Resource.Id.scrollview);

				#endregion

				#region Global container.

					_about						= _view.FindViewById<LinearLayout>(Resource.Id.container_about);
					_backup						= _view.FindViewById<LinearLayout>(Resource.Id.container_backup);
					_contact					= _view.FindViewById<LinearLayout>(Resource.Id.container_contact);
					_faq						= _view.FindViewById<LinearLayout>(Resource.Id.container_faq);
					_settings 					= _view.FindViewById<LinearLayout>(Resource.Id.container_settings);
					_store 						= _view.FindViewById<LinearLayout>(Resource.Id.container_store);
					// The settings container is the section shown first, so the first Goto call
					// hides it.
					_sectionOn					= _settings;

				#endregion

				#region About screen.

					_artwork 					= _view.FindViewById <TextView>(Resource.Id.settings_creditsArtwork);
					// LinkMovementMethod makes links inside these texts respond to taps.
					_artwork.MovementMethod		= LinkMovementMethod.Instance;

					_developer 					= _view.FindViewById <TextView>(Resource.Id.settings_creditsDeveloper);
					_developer.MovementMethod	= LinkMovementMethod.Instance;

					_exec 						= _view.FindViewById <TextView>(Resource.Id.settings_creditsExec);
					_exec.MovementMethod		= LinkMovementMethod.Instance;

					_madeWith 					= _view.FindViewById <TextView>(Resource.Id.about_madeWith);
					_madeWith.MovementMethod	= LinkMovementMethod.Instance;

					_typography 				= _view.FindViewById <TextView>(Resource.Id.settings_creditsTypography);
					_typography.MovementMethod	= LinkMovementMethod.Instance;

					_translation 				= _view.FindViewById <TextView>(Resource.Id.settings_creditsTranslation);
					_translation.MovementMethod	= LinkMovementMethod.Instance;

				#endregion

				#region App version number and release notes.

					_version_number 			= _view.FindViewById <TextView>(Resource.Id.settings_versionNumber);
					_version_releaseNotes 		= _view.FindViewById <TextView>(Resource.Id.settings_releaseNotes);
					_version_releaseNotes.MovementMethod	= LinkMovementMethod.Instance;

				#endregion

				#region Contact screen.

					_bio 						= _view.FindViewById <TextView>(Resource.Id.menu_bio);
					_bio.MovementMethod			= LinkMovementMethod.Instance;

				#endregion

				#region FAQ screen.

					_faq_body					= _view.FindViewById<TextView>(Resource.Id.menu_faqTextLarge);
					_faq_body.MovementMethod	= LinkMovementMethod.Instance;
				#endregion

				#region Font.

				try {
					// The font picker depends on API 26 (Oreo). Older devices hide the whole font
					// container, and so does any failure while binding it.
					if (Build.VERSION.SdkInt >= BuildVersionCodes.O) {
						_tv_font 							= _view.FindViewById <TextView>(Resource.Id.settings_textFont);
						_tv_font.PaintFlags					= PaintFlags.UnderlineText;
					}
					else {
						_view.FindViewById <LinearLayout>(Resource.Id.container_fonts).Visibility = ViewStates.Gone;
					}
				}
				catch (Exception) {
					_view.FindViewById <LinearLayout>(Resource.Id.container_fonts).Visibility = ViewStates.Gone;
				}

				#endregion

					_btn_textSizeXS				= _view.FindViewById <Button>(Resource.Id.settings_btn_textSizeXS);
					_btn_textSizeS				= _view.FindViewById <Button>(Resource.Id.settings_btn_textSizeS);
					_btn_textSizeM				= _view.FindViewById <Button>(Resource.Id.settings_btn_textSizeM);
					_btn_textSizeL				= _view.FindViewById <Button>(Resource.Id.settings_btn_textSizeL);
					_btn_textSizeXL				= _view.FindViewById <Button>(Resource.Id.settings_btn_textSizeXL);
					_btn_textSizeXXL			= _view.FindViewById <Button>(Resource.Id.settings_btn_textSizeXXL);

						_btn_textWeightLight		= _view.FindViewById <Button>(Resource.Id.settings_btn_textWeightLight);
						_btn_textWeightRegular		= _view.FindViewById <Button>(Resource.Id.settings_btn_textWeightRegular);
						_btn_textWeightBold			= _view.FindViewById <Button>(Resource.Id.settings_btn_textWeightBold);
						// Resources.GetFont is called only on API 26 and above. Below that, the
						// three weight buttons keep the layout's typeface.
						try {
							if (Build.VERSION.SdkInt >= BuildVersionCodes.O) {
								_btn_textWeightLight.SetTypeface(Activity_Main.Instance().Resources.GetFont(Resource.Font.sourceSansPro_light), TypefaceStyle.Normal);
								_btn_textWeightRegular.SetTypeface(Activity_Main.Instance().Resources.GetFont(Resource.Font.sourceSansPro_regular), TypefaceStyle.Normal);
								_btn_textWeightBold.SetTypeface(Activity_Main.Instance().Resources.GetFont(Resource.Font.sourceSansPro_bold), TypefaceStyle.Normal);
							}
						}
						catch (Exception) {}

					_cbx_clearTextPostStash = _view.FindViewById <CheckBox>(Resource.Id.settings_cbx_clearTextPostStash);

					_cbx_fullscreen 			= _view.FindViewById <CheckBox>(Resource.Id.settings_cbx_fullscreen);

					// The overlay visibility label is bound to the toolbarInitialState id.
					_tv_overlayVisibility						= _view.FindViewById <TextView>(Resource.Id.settings_toolbarInitialState);
					_tv_overlayVisibility.PaintFlags			= PaintFlags.UnderlineText;

					_tv_startupCreateNew						= _view.FindViewById <TextView>(Resource.Id.settings_startupCreateNew);
					_tv_startupCreateNew.PaintFlags				= PaintFlags.UnderlineText;

					_tv_startupKeyboard 						= _view.FindViewById <TextView>(Resource.Id.settings_startupKeyboard);
					_tv_startupKeyboard.PaintFlags				= PaintFlags.UnderlineText;

					_tv_startupTypeFrom							= _view.FindViewById <TextView>(Resource.Id.settings_startupTypeFrom);
					_tv_startupTypeFrom.PaintFlags				= PaintFlags.UnderlineText;

					_tv_toolbarVisibility 						= _view.FindViewById <TextView>(Resource.Id.settings_toolbarVisibility);
					_tv_toolbarVisibility.PaintFlags			= PaintFlags.UnderlineText;

				#region Theme.

					_container_themeNight						= _view.FindViewById <LinearLayout>(Resource.Id.container_themeNight);

					_cbx_dynamicTheming 						= _view.FindViewById <CheckBox>(Resource.Id.settings_cbx_dynamicTheming);

					_tv_theme 									= _view.FindViewById <TextView>(Resource.Id.settings_theme);
					_tv_theme.PaintFlags						= PaintFlags.UnderlineText;

					_tv_themeNight_pre 							= _view.FindViewById <TextView>(Resource.Id.settings_textThemeNight_pre);
					try {
						// On screens with a display density of 3.0 or more, the text before the
						// night theme label is hidden when it is longer than two characters.
						if (Helper_Layout.DisplayDensity() >= 3.0f && _tv_themeNight_pre.Text.Length > 2) {
							_tv_themeNight_pre.Visibility 		= ViewStates.Gone;
						}
					}
					catch (Exception) {}

					_tv_themeNight 								= _view.FindViewById <TextView>(Resource.Id.settings_themeNight);
					_tv_themeNight.PaintFlags					= PaintFlags.UnderlineText;

					_tv_themeNight_from							= _view.FindViewById <TextView>(Resource.Id.settings_themeNightFrom);
					_tv_themeNight_from.PaintFlags				= PaintFlags.UnderlineText;

					_tv_themeNight_to							= _view.FindViewById <TextView>(Resource.Id.settings_themeNightTo);
					_tv_themeNight_to.PaintFlags				= PaintFlags.UnderlineText;

				#endregion

				#region Widget.

					_tv_widget_background						= _view.FindViewById <TextView>(Resource.Id.settings_widget_background);
					_tv_widget_background.PaintFlags			= PaintFlags.UnderlineText;

					_tv_widget_backgroundWith					= _view.FindViewById <TextView>(Resource.Id.settings_textWidget_backgroundWith);

					_tv_widget_backgroundWith2					= _view.FindViewById <TextView>(Resource.Id.settings_textWidget_backgroundWith2);

					_tv_widget_foreground						= _view.FindViewById <TextView>(Resource.Id.settings_widget_foreground);
					_tv_widget_foreground.PaintFlags			= PaintFlags.UnderlineText;

					_tv_widget_text								= _view.FindViewById <TextView>(Resource.Id.settings_textWidget_text);

					// Two extra widget texts start hidden in the layout and are shown only when
					// the language is pt.
					if (Helper_String_Droid.GetLanguage() == "pt") {
						_tv_widget_backgroundWith2.Visibility	= ViewStates.Visible;
						_tv_widget_text.Visibility				= ViewStates.Visible;
					}

				#endregion

				try {
					// At a display density of 3.0 or more, the XS size button is hidden and the
					// widget background heading switches to its alternate text.
					if (Helper_Layout.DisplayDensity() >= 3.0f) {
						_btn_textSizeXS.Visibility				= ViewStates.Gone;
						_tv_widget_backgroundWith.Text			= GetString(Resource.String.fragment_settings_heading_widget_50pC_alt);
					}
				}
				catch (Exception) {}

				#region Store.

					_learnAboutRuffPlus 						= _view.FindViewById <TextView>(Resource.Id.store_learnAboutRuffPlus);

				#endregion

				#region Related apps.

					_rendaLor 							= _view.FindViewById <TextView>(Resource.Id.settings_rendaLor);
					_rendaLor.MovementMethod			= LinkMovementMethod.Instance;

					_ruffWindows 								= _view.FindViewById <TextView>(Resource.Id.settings_ruffWindows);
					_ruffWindows.MovementMethod					= LinkMovementMethod.Instance;

				#endregion

				#region Backup screen.

					_btn_export 						= _view.FindViewById <Button>(Resource.Id.action_exportText);

				#endregion

			}

			catch (Exception e) {
				// Logged with the full exception text. Widgets assigned before the failure keep
				// their bindings.
				Log.Error("Fragment_Settings.SetWidgetBindings.Exception", e.ToString());
			}

		}
		#endregion

		#endregion

		#region Inline.

			#region Define button style.

			/// <summary>
			/// Marks a button as not chosen with the minimal background and the more_subtle text
			/// colour.
			/// </summary>
			private void Unselect (Button button) {
			//################################/

				try {
					button.SetBackgroundResource(Resource.Drawable.button_rectangle_minimal);
					button.SetTextColor(new Color (ContextCompat.GetColor (Android.App.Application.Context, Helper_Colour_Droid.GetText ("more_subtle"))));
				}

				catch (Exception) {}

			}

			/// <summary>
			/// Marks a button as chosen with the accent background and white text. SetTextSize and
			/// SetTextWeight pair it with Unselect for the other buttons.
			/// </summary>
			private void Select (Button button) {
			//################################/

				try {
					button.SetBackgroundResource(Resource.Drawable.button_rectangle_accent);
					button.SetTextColor(Color.White);
				}

				catch (Exception) {}

			}

			#endregion

		#endregion

		#region Events.

			#region Show screens.

			/// <summary>
			/// Only scrolls back to the top. The visible section is left as it is.
			/// </summary>
			public void ShowSettings () {
			//################################/

				_scrollview.ScrollTo (0, 0);

			}

			/// <summary>
			/// Each Goto method hides the current section, makes the target current, scrolls to the
			/// top and fades the target in. Calling one for the section already shown hides it and
			/// fades it back in.
			/// </summary>
			public void GotoAbout () {
			//################################/

				_sectionOn.Visibility = ViewStates.Gone;
				_sectionOn = _about;
				_scrollview.ScrollTo (0, 0);
				Helper_Animation.fadeInSlow_alt (Activity_Main.Instance(), _sectionOn);

			}

			/// <summary>
			/// Shows the backup section, which holds the export button.
			/// </summary>
			public void GotoBackup () {
			//################################/

				_sectionOn.Visibility = ViewStates.Gone;
				_sectionOn = _backup;
				_scrollview.ScrollTo (0, 0);
				Helper_Animation.fadeInSlow_alt (Activity_Main.Instance(), _sectionOn);

			}

			public void GotoContact () {
			//################################/

				_sectionOn.Visibility = ViewStates.Gone;
				_sectionOn = _contact;
				_scrollview.ScrollTo (0, 0);
				Helper_Animation.fadeInSlow_alt (Activity_Main.Instance(), _sectionOn);

			}

			public void GotoFAQ () {
			//################################/

				_sectionOn.Visibility = ViewStates.Gone;
				_sectionOn = _faq;
				_scrollview.ScrollTo (0, 0);
				Helper_Animation.fadeInSlow_alt (Activity_Main.Instance(), _sectionOn);

			}

			/// <summary>
			/// Returns to the settings form from any other section.
			/// </summary>
			public void GotoSettings () {
			//################################/

				_sectionOn.Visibility = ViewStates.Gone;
				_sectionOn = _settings;
				_scrollview.ScrollTo (0, 0);
				Helper_Animation.fadeInSlow_alt (Activity_Main.Instance(), _sectionOn);

			}

			public void GotoStore () {
			//################################/

				_sectionOn.Visibility = ViewStates.Gone;
				_sectionOn = _store;
				_scrollview.ScrollTo (0, 0);
				Helper_Animation.fadeInSlow_alt (Activity_Main.Instance(), _sectionOn);

			}



			#endregion

		#endregion

		#region Instantiate.

			/// <summary>
			/// Returns the most recently constructed fragment, or null if none has been constructed
			/// yet.
			/// </summary>
			public static Fragment_Settings Instance () {
			//################################/

				return _instance;
			
			}

		#endregion

		#region Internal classes.

		/// <summary>
		/// Handles the toolbar, overlay and startup menus. Each case stores the chosen value
		/// through Settings_Droid and then refreshes the matching label on the current fragment.
		/// </summary>
		public class PopupMenuListener : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener {
		//################################/

			public bool OnMenuItemClick (IMenuItem item) {
				switch (item.ItemId) {

					case Resource.Id.menu_open:
						Settings_Droid.Instance().SetOverlayVisibility("open");
						// Called without init, so the textarea's bottom padding is updated along
						// with the label.
						Fragment_Settings.Instance().SetOverlayVisibility();
						break;
					case Resource.Id.menu_minimised:
						Settings_Droid.Instance().SetOverlayVisibility("minimised");
						Fragment_Settings.Instance().SetOverlayVisibility();
						break;
					case Resource.Id.menu_openTyping:
						Settings_Droid.Instance().SetOverlayVisibility("openTyping");
						Fragment_Settings.Instance().SetOverlayVisibility();
						break;
					case Resource.Id.menu_openReading:
						Settings_Droid.Instance().SetOverlayVisibility("openReading");
						Fragment_Settings.Instance().SetOverlayVisibility();
						break;

					case Resource.Id.menu_topHidden:
						Settings_Droid.Instance().SetToolbarVisibility("hidden");
						Fragment_Settings.Instance().SetToolbarVisibility();
						// A hidden toolbar hides the main activity's bottom bar only for plus
						// users, while menu_topVisible shows the bar for everyone.
						if (Settings_Droid.Instance().isPlusUser()) {
							Activity_Main.Instance().BottomBar().Visibility = ViewStates.Gone;
						}
						break;

					case Resource.Id.menu_startupTypeFrom_top:
						Settings_Droid.Instance().SetStartupTypeFrom("top");
						Fragment_Settings.Instance().SetStartup();
						break;
					case Resource.Id.menu_startupTypeFrom_resume:
						Settings_Droid.Instance().SetStartupTypeFrom("resume");
						Fragment_Settings.Instance().SetStartup();
						break;
					case Resource.Id.menu_startupTypeFrom_bottom:
						Settings_Droid.Instance().SetStartupTypeFrom("bottom");
						Fragment_Settings.Instance().SetStartup();
						break;

					case Resource.Id.menu_startupKeyboard_close:
						Settings_Droid.Instance().SetStartupKeyboardOpen(false);
						Fragment_Settings.Instance().SetStartup();
						break;
					case Resource.Id.menu_startupKeyboard_open:
						Settings_Droid.Instance().SetStartupKeyboardOpen(true);
						Fragment_Settings.Instance().SetStartup();
						break;

					case Resource.Id.menu_startupCreateNew_paragraph:
						Settings_Droid.Instance().SetStartupCreateNew("paragraph");
						Fragment_Settings.Instance().SetStartup();
						break;
					case Resource.Id.menu_startupCreateNew_sentence:
						Settings_Droid.Instance().SetStartupCreateNew("sentence");
						Fragment_Settings.Instance().SetStartup();
						break;
					case Resource.Id.menu_startupCreateNew_never:
						// never is stored as nothing, and SetStartup shows it as never through its
						// final else.
						Settings_Droid.Instance().SetStartupCreateNew("nothing");
						Fragment_Settings.Instance().SetStartup();
						break;

					case Resource.Id.menu_topVisible:
						Settings_Droid.Instance().SetToolbarVisibility("visible");
						Fragment_Settings.Instance().SetToolbarVisibility();
						Activity_Main.Instance().BottomBar().Visibility = ViewStates.Visible;
						break;
				}

				// Returns false for every item. Ids not listed fall through the switch and change
				// nothing.
				return false;

			}

		}

		/// <summary>
		/// Handles the font menu. Any item other than mono and sans stores parse_grotesk_mono,
		/// which SetFont then shows with the mono label.
		/// </summary>
		public class PopupMenuListener_Font : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener {
		//################################/

			public bool OnMenuItemClick(IMenuItem item) {
				switch (item.ItemId) {

					case Resource.Id.font_mono:
						Settings_Droid.Instance().SetTypography("consolas");
						Fragment_Settings.Instance().SetFont();
						break;
					case Resource.Id.font_sans:
						Settings_Droid.Instance().SetTypography("roboto");
						Fragment_Settings.Instance().SetFont();
						break;
					default:
						Settings_Droid.Instance().SetTypography("parse_grotesk_mono");
						Fragment_Settings.Instance().SetFont();
						break;
				}

			return false;
			}
		}

		/// <summary>
		/// Each branch sets Activity_Main._themeChanged, stores the theme, refreshes the label and
		/// restarts the main activity. Any item other than dark, less dark and light selects the
		/// system theme.
		/// </summary>
		public class PopupMenuListener_Theme : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener {
		//################################/

			public bool OnMenuItemClick(IMenuItem item) {
				switch (item.ItemId) {
					case Resource.Id.theme_dark:
						Activity_Main._themeChanged = true;
						Settings_Droid.Instance().SetTheme(Settings._THEME_DARK);
						Fragment_Settings.Instance().SetTheme();
						// The restart applies the new theme. The label refresh just before it is
						// what the fragment shows until that happens.
						Activity_Main.Instance().Restart();
						break;
					case Resource.Id.theme_lessDark:
						Activity_Main._themeChanged = true;
						Settings_Droid.Instance().SetTheme(Settings._THEME_LESS_DARK);
						Fragment_Settings.Instance().SetTheme();
						Activity_Main.Instance().Restart();
						break;
					case Resource.Id.theme_light:
						Activity_Main._themeChanged = true;
						Settings_Droid.Instance().SetTheme(Settings._THEME_LIGHT);
						Fragment_Settings.Instance().SetTheme();
						Activity_Main.Instance().Restart();
						break;
					default:
						Activity_Main._themeChanged = true;
						Settings_Droid.Instance().SetThemeSystem();
						Fragment_Settings.Instance().SetTheme();
						Activity_Main.Instance().Restart();
						break;
				}
				return false;
			}
		}

		/// <summary>
		/// Reuses the theme_dark and theme_lessDark item ids from the theme menu. Any other id
		/// changes nothing.
		/// </summary>
		public class PopupMenuListener_ThemeNight : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener {
		//################################/

			public bool OnMenuItemClick(IMenuItem item) {
				switch (item.ItemId) {
					case Resource.Id.theme_dark:
						Settings_Droid.Instance().SetThemeNight(Settings._THEME_DARK);
						Fragment_Settings.Instance().SetThemeNight();
						break;
					case Resource.Id.theme_lessDark:
						Settings_Droid.Instance().SetThemeNight(Settings._THEME_LESS_DARK);
						Fragment_Settings.Instance().SetThemeNight();
						break;
				}
				return false;
			}
		}

		/// <summary>
		/// Items p4 to p12 store hours 16 to 24. For example, p9 stores 21, which SetThemeNightFrom
		/// shows as 9pm.
		/// </summary>
		public class PopupMenuListener_ThemeNight_From : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener {
		//################################/

			public bool OnMenuItemClick(IMenuItem item) {
				switch (item.ItemId) {
					case Resource.Id.theme_night_from_p4:
						Settings_Droid.Instance().SetThemeNightFrom(16);
						Fragment_Settings.Instance().SetThemeNightFrom();
						break;
					case Resource.Id.theme_night_from_p5:
						Settings_Droid.Instance().SetThemeNightFrom(17);
						Fragment_Settings.Instance().SetThemeNightFrom();
						break;
					case Resource.Id.theme_night_from_p6:
						Settings_Droid.Instance().SetThemeNightFrom(18);
						Fragment_Settings.Instance().SetThemeNightFrom();
						break;
					case Resource.Id.theme_night_from_p7:
						Settings_Droid.Instance().SetThemeNightFrom(19);
						Fragment_Settings.Instance().SetThemeNightFrom();
						break;
					case Resource.Id.theme_night_from_p8:
						Settings_Droid.Instance().SetThemeNightFrom(20);
						Fragment_Settings.Instance().SetThemeNightFrom();
						break;
					case Resource.Id.theme_night_from_p9:
						Settings_Droid.Instance().SetThemeNightFrom(21);
						Fragment_Settings.Instance().SetThemeNightFrom();
						break;
					case Resource.Id.theme_night_from_p10:
						Settings_Droid.Instance().SetThemeNightFrom(22);
						Fragment_Settings.Instance().SetThemeNightFrom();
						break;
					case Resource.Id.theme_night_from_p11:
						Settings_Droid.Instance().SetThemeNightFrom(23);
						Fragment_Settings.Instance().SetThemeNightFrom();
						break;
					case Resource.Id.theme_night_from_p12:
						Settings_Droid.Instance().SetThemeNightFrom(24);
						Fragment_Settings.Instance().SetThemeNightFrom();
						break;
				}
				return false;
			}
		}

		/// <summary>
		/// Items a4 to a8 store hours 4 to 8. For example, a6 stores 6 and is shown as 6am. Other
		/// ids change nothing.
		/// </summary>
		public class PopupMenuListener_ThemeNight_To : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener {
		//################################/

			public bool OnMenuItemClick(IMenuItem item) {
				switch (item.ItemId) {
					case Resource.Id.theme_night_to_a4:
						Settings_Droid.Instance().SetThemeNightTo(4);
						Fragment_Settings.Instance().SetThemeNightTo();
						break;
					case Resource.Id.theme_night_to_a5:
						Settings_Droid.Instance().SetThemeNightTo(5);
						Fragment_Settings.Instance().SetThemeNightTo();
						break;
					case Resource.Id.theme_night_to_a6:
						Settings_Droid.Instance().SetThemeNightTo(6);
						Fragment_Settings.Instance().SetThemeNightTo();
						break;
					case Resource.Id.theme_night_to_a7:
						Settings_Droid.Instance().SetThemeNightTo(7);
						Fragment_Settings.Instance().SetThemeNightTo();
						break;
					case Resource.Id.theme_night_to_a8:
						Settings_Droid.Instance().SetThemeNightTo(8);
						Fragment_Settings.Instance().SetThemeNightTo();
						break;
				}
				return false;
			}
		}

		/// <summary>
		/// Stores opaque, transparent or translucent. Any other id leaves both the stored value and
		/// the label unchanged.
		/// </summary>
		public class PopupMenuListener_Widget_Background : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener {
		//################################/

			public bool OnMenuItemClick(IMenuItem item) {
				switch (item.ItemId) {
					case Resource.Id.widget_background_opaque:
						Settings_Droid.Instance().SetWidgetBackground("opaque");
						Fragment_Settings.Instance().SetWidgetBackground();
						break;
					case Resource.Id.widget_background_transparent:
						Settings_Droid.Instance().SetWidgetBackground("transparent");
						Fragment_Settings.Instance().SetWidgetBackground();
						break;
					case Resource.Id.widget_background_translucent:
						Settings_Droid.Instance().SetWidgetBackground("translucent");
						Fragment_Settings.Instance().SetWidgetBackground();
						break;
				}
				return false;
			}
		}

		/// <summary>
		/// The theme_dark item id stores black, widget_foreground_white stores white, and any other
		/// item stores system.
		/// </summary>
		public class PopupMenuListener_Widget_Foreground : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener {
		//################################/

			public bool OnMenuItemClick(IMenuItem item) {
				switch (item.ItemId) {
					case Resource.Id.theme_dark:
						Settings_Droid.Instance().SetWidgetForeground("black");
						Fragment_Settings.Instance().SetWidgetForeground();
						break;
					case Resource.Id.widget_foreground_white:
						Settings_Droid.Instance().SetWidgetForeground("white");
						Fragment_Settings.Instance().SetWidgetForeground();
						break;
					default:
						Settings_Droid.Instance().SetWidgetForeground("system");
						Fragment_Settings.Instance().SetWidgetForeground();
						break;
				}
				return false;
			}
		}


	#endregion
	}
}
