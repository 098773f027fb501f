/*
 * Android settings model built on the shared Settings base. Each setter has two paths: given a
 * real value, it writes it to Xamarin.Essentials Preferences and to the field; given an empty or
 * default argument, it reloads the stored value instead, so the constructor's argument-less calls
 * restore everything from storage. Theme setters turn numeric theme ids into the shared
 * colour-scheme strings _CS and _CSN. Font setters rebuild a Typeface and ask the main activity's
 * content to reload it. Several setters restart the main activity when a change alters the theme
 * in force during the night window.
 */
using System;
using System.IO;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.Content.Resources;
using Xamarin.Essentials;
using ruff.droid.Classes;
using ruff.Droid.Classes;
using ruff.droid.ViewModels;

namespace ruff.droid.Models
{
	public class Settings_Droid : ruff.shared.Models.Settings
	{
		/// <summary>
		/// Font resource ids chosen by SetConstants. For Cyrillic languages all three point at
		/// consolas resources instead of roboto, and the parse_grotesk_mono branch of SetTypeface
		/// follows that choice.
		/// </summary>
		public static int _FONT_LIGHT;
		public static int _FONT_REGULAR;
		public static int _FONT_BOLD;
		/// <summary>
		/// Number of stashed texts allowed before isKennelFull reports true for a user without
		/// plus.
		/// </summary>
		public const int _NUM_FREE_TEXT = 10;

		protected int _font;
		private string _selfmail;
		protected string _textGravity;
		private int _theme;
		protected int _themeNight;
		protected Typeface _typeface;
		private string _widgetBackground;
		private string _widgetForeground;

		/// <summary>Constructor</summary>
		public Settings_Droid()
		{
			// SetConstants runs first because SetTheme and SetThemeNight compare the stored ids
			// against the _THEME_* values it assigns.
			SetConstants();
			SetTheme(0);
			SetThemeNight(0);
			SetThemeNightFrom(-1);
			SetThemeNightTo(-1);
			SetTextSize(0);
			// Weight is loaded before typography. The empty argument skips the typeface rebuild
			// here, and SetTypography then builds the typeface once, with both weight and
			// typography in place.
			SetTextWeight("");
			SetTypography("");
			SetTextGravity("");
			// "not_set" is the reload sentinel rather than an empty string, so an empty address
			// can still be stored as a real value.
			SetSelfmail("not_set");
			SetWidgetBackground("");
			SetWidgetForeground("");
		}

		/// <summary>Get Whether the length restrictions of the stash is still in place</summary>
		/// <returns>Whether the length restrictions of the stash is still in place</returns>
		public bool isKennelFull()
		{
			// Example: a non-plus user with 10 stashed texts gets true, and with 9 gets false. A
			// plus user gets false at any count.
			if (!(isPlusUser()) && (ViewModel_Droid.Instance().Db().NumStashed()) >= _NUM_FREE_TEXT)
				return true;
			return false;
		}

		/// <summary>Get Whether the current theme is set to dark</summary>
		/// <returns>Whether the current theme is set to dark</returns>
		public bool isThemeDark()
		{
			if (_theme == _THEME_DARK)
				return true;
			return false;
		}

		/// <summary>Get Whether the current theme is set to light</summary>
		/// <returns>Whether the current theme is set to light</returns>
		public bool isThemeLight()
		{
			if (_theme == _THEME_LIGHT)
				return true;
			return false;
		}

		/// <summary>Get Whether the current widget background is set to opaque</summary>
		/// <returns>Whether the current widget background is set to opaque</returns>
		public bool isWidgetOpaque()
		{
			// Any background value other than the two named strings, including an unrecognised
			// one, counts as opaque.
			if ((!(isWidgetTransparent())) && (!(isWidgetTranslucent())))
				return true;
			return false;
		}

		/// <summary>Get Whether the current widget background is set to translucent</summary>
		/// <returns>Whether the current widget background is set to translucent</returns>
		public bool isWidgetTranslucent()
		{
			if (_widgetBackground == "translucent")
				return true;
			return false;
		}

		/// <summary>Get Whether the current widget background is set to transparent</summary>
		/// <returns>Whether the current widget background is set to transparent</returns>
		public bool isWidgetTransparent()
		{
			if (_widgetBackground == "transparent")
				return true;
			return false;
		}

		/// <summary>Get Website font</summary>
		/// <returns>Website font</returns>
		public int Font()
		{
			return _font;
		}

		/// <summary>Get Custom email address</summary>
		/// <returns>Custom email address</returns>
		public string Selfmail()
		{
			return _selfmail;
		}

		/// <summary>Get Text gravity</summary>
		/// <returns>Text gravity</returns>
		public string TextGravity()
		{
			return _textGravity;
		}

		/// <summary>Get the theme</summary>
		/// <returns>The theme</returns>
		public int Theme()
		{
			return _theme;
		}

		/// <summary>Get the actual theme</summary>
		/// <returns>The actual theme</returns>
		public int ThemeActual()
		{
			// The night window may wrap past midnight. With from 21 and to 7, hour 23 passes the
			// first test, hour 5 passes the second, and hour 12 passes neither, so the day theme
			// is returned.
			if (_dynamicTheming)
			{
				if (System.DateTime.Now.Hour >= _themeNight_from ||
					(System.DateTime.Now.Hour < _themeNight_to))
				{
					return ThemeNight();
				}
				return Theme();
			}
			return Theme();
		}

		/// <summary>Get the night theme</summary>
		/// <returns>The night theme</returns>
		public int ThemeNight()
		{
			return _themeNight;
		}

		/// <summary>Get the typeface</summary>
		/// <returns>The typeface</returns>
		public Typeface Typeface()
		{
			return _typeface;
		}

		/// <summary>Get the widget background</summary>
		/// <returns>The widget background</returns>
		public string WidgetBackground()
		{
			return _widgetBackground;
		}

		/// <summary>Get the widget foreground</summary>
		/// <returns>The widget foreground</returns>
		public string WidgetForeground()
		{
			return _widgetForeground;
		}

		/// <summary>Set Constants</summary>
		protected override void SetConstants()
		{
			try
			{
				// Cyrillic languages get consolas for every weight; all other languages get roboto
				// light, regular and bold.
				if (Helper_String_Droid.IsLanguageCyrillic())
				{
					try
					{
						_FONT_LIGHT = Resource.Font.consolas;
						_FONT_REGULAR = Resource.Font.consolas;
						_FONT_BOLD = Resource.Font.consolas_bold;
					}
					catch (Exception)
					{
						_FONT_LIGHT = Resource.Font.roboto_light;
						_FONT_REGULAR = Resource.Font.roboto;
						_FONT_BOLD = Resource.Font.roboto_bold;
					}
				}
				else
				{
					_FONT_LIGHT = Resource.Font.roboto_light;
					_FONT_REGULAR = Resource.Font.roboto;
					_FONT_BOLD = Resource.Font.roboto_bold;
				}

				// Theme ids stored in Preferences under "theme" and "themeNight". SetTheme,
				// SetThemeNight and ToggleTheme compare against these values.
				_THEME_SYSTEM = 99;
				_THEME_LIGHT = 1;
				_THEME_DARK = 2;
				_THEME_LESS_DARK = 3;
				_THEME_LESS_LIGHT = 4;
			}
			catch (Exception) { }
		}

		/// <summary>Set website font</summary>
		/// <param name="font">The font</param>
		public void SetFont(int font = 0)
		{
			try
			{
				// A positive id is persisted. Zero or a negative value reloads the stored font,
				// defaulting to the regular font id.
				if (font > 0)
				{
					Xamarin.Essentials.Preferences.Set("font", font);
					_font = font;
				}
				else
				{
					_font = Xamarin.Essentials.Preferences.Get("font", _FONT_REGULAR);
				}
				// The activity or its content may not exist yet, for example during construction,
				// so the reload is only requested when both are present.
				if (Activity_Main.Instance() != null &&
					Activity_Main.Instance().Content() != null)
				{
					Activity_Main.Instance().Content().ReloadTypeface();
				}
			}
			catch (Exception) { }
		}

		/// <summary>Set selfmail</summary>
		/// <param name="selfmail">The selfmail</param>
		public void SetSelfmail(string selfmail = "not_set")
		{
			try
			{
				// Any value other than the sentinel, an empty string included, is persisted as
				// given.
				if (selfmail != "not_set")
				{
					Xamarin.Essentials.Preferences.Set("selfmail", selfmail);
					_selfmail = selfmail;
				}
				else
				{
					_selfmail = Xamarin.Essentials.Preferences.Get("selfmail", "");
				}
			}
			catch (Exception) { }
		}

		/// <summary>Set text size</summary>
		/// <param name="textSize">The size of the text</param>
		public void SetTextSize(int textSize = 0)
		{
			try
			{
				// The base call stores or reloads the size. Visible content is then told to
				// re-apply it.
				base.SetTextSize(textSize);

				if (Activity_Main.Instance() != null &&
					Activity_Main.Instance().Content() != null)
				{
					Activity_Main.Instance().Content().ReloadTextSize();
				}
			}
			catch (Exception) { }
		}

		/// <summary>Set text weight</summary>
		/// <param name="weight">The weight of the text</param>
		public void SetTextWeight(string weight = "")
		{
			try
			{
				base.SetTextWeight(weight);
				// An empty weight only passes through the base call and leaves the current
				// typeface untouched.
				if (weight != "")
				{
					SetTypeface();
				}
			}
			catch (Exception) { }
		}

		/// <summary>Set text gravity</summary>
		/// <param name="gravity">The gravity of the text</param>
		public void SetTextGravity(string gravity = "")
		{
			try
			{
				// An empty gravity reloads the stored value, defaulting to "left".
				if (gravity != "")
				{
					Xamarin.Essentials.Preferences.Set("textGravity", gravity);
					_textGravity = gravity;
				}
				else
				{
					_textGravity = Xamarin.Essentials.Preferences.Get("textGravity", "left");
				}
			}
			catch (Exception) { }
		}

		/// <summary>Set Theme to follow the system</summary>
		public void SetThemeSystem()
		{
			// This method has no try block, so failures from Preferences or the system theme
			// lookup reach the caller.
			Xamarin.Essentials.Preferences.Set("theme", _THEME_SYSTEM);
			_theme = _THEME_SYSTEM;
			shared.Models.Settings._CS = Helper_Colour_Droid.GetSystemTheme();
		}

		/// <summary>Set Theme</summary>
		/// <param name="theme">The theme</param>
		public void SetTheme(int theme = 0)
		{
			try
			{
				// A positive id is persisted. Otherwise the stored theme is read, defaulting to
				// following the system.
				if (theme > 0)
				{
					Xamarin.Essentials.Preferences.Set("theme", theme);
					_theme = theme;
				}
				else
				{
					_theme = Xamarin.Essentials.Preferences.Get("theme", _THEME_SYSTEM);
				}

				// The system id resolves through the device theme lookup. Dark, less dark and less
				// light map to their own scheme names. Every other id, light (1) included, falls
				// through to "light".
				if (_theme == _THEME_SYSTEM)
				{
					shared.Models.Settings._CS = Helper_Colour_Droid.GetSystemTheme();
				}
				else if (_THEME_DARK == _theme)
				{
					shared.Models.Settings._CS = "dark";
				}
				else if (_THEME_LESS_DARK == _theme)
				{
					shared.Models.Settings._CS = "less_dark";
				}
				else if (_THEME_LESS_LIGHT == _theme)
				{
					shared.Models.Settings._CS = "less_light";
				}
				else
				{
					shared.Models.Settings._CS = "light";
				}
			}
			catch (Exception)
			{
				// On failure the theme reverts to following the system, keeping _theme and _CS in
				// agreement.
				_theme = _THEME_SYSTEM;
				shared.Models.Settings._CS = Helper_Colour_Droid.GetSystemTheme();
			}
		}

		/// <summary>Set Theme Night</summary>
		/// <param name="theme">The night theme</param>
		public void SetThemeNight(int theme = 0)
		{
			try
			{
				if (theme > 0)
				{
					Xamarin.Essentials.Preferences.Set("themeNight", theme);
					_themeNight = theme;
					// The activity is restarted only when the current hour is inside the night
					// window and the day theme differs from the night theme. Otherwise the visible
					// theme would not change.
					if (System.DateTime.Now.Hour >= _themeNight_from ||
						(System.DateTime.Now.Hour < _themeNight_to))
					{
						if (_theme != _themeNight)
						{
							if (Activity_Main.Instance() != null)
							{
								Activity_Main.Instance().Restart();
							}
						}
					}
				}
				else
				{
					// With no stored value the night theme defaults to dark.
					_themeNight = Xamarin.Essentials.Preferences.Get("themeNight", _THEME_DARK);
				}

				// Only less dark has its own night scheme. Any other night id maps to "dark".
				if (_THEME_LESS_DARK == _themeNight)
				{
					shared.Models.Settings._CSN = "less_dark";
				}
				else
				{
					shared.Models.Settings._CSN = "dark";
				}
			}
			catch (Exception) { }
		}

		/// <summary>Set Theme Night From</summary>
		/// <param name="themeNightFrom">The hour</param>
		public void SetThemeNightFrom(int themeNightFrom = -1)
		{
			try
			{
				base.SetThemeNightFrom(themeNightFrom);
				// A negative argument only reloads the hour, so there is no restart check. A real
				// hour may move the current time into or out of the night window.
				if (themeNightFrom >= 0)
				{
					if (System.DateTime.Now.Hour >= _themeNight_from ||
						(System.DateTime.Now.Hour < _themeNight_to))
					{
						if (_theme != _themeNight)
						{
							if (Activity_Main.Instance() != null)
							{
								Activity_Main.Instance().Restart();
							}
						}
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>Set Theme Night To</summary>
		/// <param name="themeNightTo">The hour</param>
		public void SetThemeNightTo(int themeNightTo = -1)
		{
			try
			{
				base.SetThemeNightTo(themeNightTo);
				// Same restart rule as SetThemeNightFrom, applied to the end hour of the night
				// window.
				if (themeNightTo >= 0)
				{
					if (System.DateTime.Now.Hour >= _themeNight_from ||
						(System.DateTime.Now.Hour < _themeNight_to))
					{
						if (_theme != _themeNight)
						{
							if (Activity_Main.Instance() != null)
							{
								Activity_Main.Instance().Restart();
							}
						}
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>Set Typography</summary>
		public void SetTypography(string typography = "")
		{
			try
			{
				if (typography != "")
				{
					Xamarin.Essentials.Preferences.Set("typography", typography);
					_typography = typography;
				}
				else
				{
					// Defaults depend on platform. On Android 8.0 (API 26) and newer, the default
					// is consolas for Cyrillic languages and parse_grotesk_mono otherwise. Older
					// devices default to roboto.
					if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
					{
						if (Helper_String_Droid.IsLanguageCyrillic())
						{
							_typography = Preferences.Get("typography", "consolas");
							try
							{
								// A stored choice other than roboto is reset to consolas when the
								// recorded current version is non-empty, differs from this build's
								// version name, and that name equals one specific value. Any
								// failure here, such as no main activity yet, is ignored and the
								// loaded value is kept.
								if (_typography != "roboto" &&
									Instance().CurrentVersion() != "" &&
									Instance().CurrentVersion() != Activity_Main.Instance().GetString(Resource.String.version_name) &&
									Activity_Main.Instance().GetString(Resource.String.version_name) == "2020.01.10")
								{
									Preferences.Set("typography", "consolas");
									_typography = "consolas";
								}
							}
							catch (Exception) { }
						}
						else
						{
							_typography = Xamarin.Essentials.Preferences.Get("typography", "parse_grotesk_mono");
						}
					}
					else
					{
						_typography = Xamarin.Essentials.Preferences.Get("typography", "roboto");
					}
				}
				// The typeface is rebuilt on both the set path and the reload path, so weight and
				// typography stay matched.
				SetTypeface();
			}
			catch (Exception) {
				// On failure, typography falls back to the stored value, or roboto if none is
				// stored. The typeface is not rebuilt in this branch.
				_typography = Xamarin.Essentials.Preferences.Get("typography", "roboto");
			}
		}

		/// <summary>Set Typeface</summary>
		public void SetTypeface()
		{
			try
			{
				// parse_grotesk_mono uses the _FONT_* ids, which are consolas for Cyrillic
				// languages. consolas uses its own resources, where light is the same as regular.
				// Any other typography uses the system sans-serif families.
				if (_typography == "parse_grotesk_mono")
				{
					switch (_textWeight)
					{
						case "light":
							// ResourcesCompat.GetFont needs a Context, so these branches depend on
							// the main activity existing. If it does not, the catch block supplies
							// plain sans-serif.
							_typeface = ResourcesCompat.GetFont(Activity_Main.Instance(), _FONT_LIGHT);
							break;
						case "bold":
							_typeface = ResourcesCompat.GetFont(Activity_Main.Instance(), _FONT_BOLD);
							break;
						default:
							_typeface = ResourcesCompat.GetFont(Activity_Main.Instance(), _FONT_REGULAR);
							break;
					}
				}
				else if (_typography == "consolas")
				{
					switch (_textWeight)
					{
						case "light":
							_typeface = ResourcesCompat.GetFont(Activity_Main.Instance(), Resource.Font.consolas);
							break;
						case "bold":
							_typeface = ResourcesCompat.GetFont(Activity_Main.Instance(), Resource.Font.consolas_bold);
							break;
						default:
							_typeface = ResourcesCompat.GetFont(Activity_Main.Instance(), Resource.Font.consolas);
							break;
					}
				}
				else
				{
					switch (_textWeight)
					{
						case "light":
							_typeface = Android.Graphics.Typeface.Create("sans-serif-light", TypefaceStyle.Normal);
							break;
						case "bold":
							_typeface = Android.Graphics.Typeface.Create("sans-serif-bold", TypefaceStyle.Bold);
							break;
						default:
							_typeface = Android.Graphics.Typeface.Create("sans-serif", TypefaceStyle.Normal);
							break;
					}
				}

				// Content that is already shown re-applies the new typeface at once.
				if (Activity_Main.Instance() != null && Activity_Main.Instance().Content() != null)
				{
					Activity_Main.Instance().Content().ReloadTypeface();
				}
			}
			catch (Exception) {
				_typeface = Android.Graphics.Typeface.Create("sans-serif", TypefaceStyle.Normal);
			}
		}

		/// <summary>Set widget background</summary>
		/// <param name="background">The background</param>
		public void SetWidgetBackground(string background = "")
		{
			try
			{
				if (background != "")
				{
					Xamarin.Essentials.Preferences.Set("widgetBackground", background);
					_widgetBackground = background;
				}
				else
				{
					// The default is "translucent", so isWidgetTranslucent holds until another
					// background is chosen.
					_widgetBackground = Xamarin.Essentials.Preferences.Get("widgetBackground", "translucent");
				}
			}
			catch (Exception) { }
		}

		/// <summary>Set widget foreground</summary>
		/// <param name="foreground">The foreground</param>
		public void SetWidgetForeground(string foreground = "")
		{
			try
			{
				if (foreground != "")
				{
					Xamarin.Essentials.Preferences.Set("widgetForeground", foreground);
					_widgetForeground = foreground;
				}
				else
				{
					// With no stored value the widget foreground defaults to "system".
					_widgetForeground = Xamarin.Essentials.Preferences.Get("widgetForeground", "system");
				}
			}
			catch (Exception) { }
		}

		/// <summary>Toggle Dynamic Theming</summary>
		public void ToggleDynamicTheming()
		{
			// The restart check runs only when the base toggle returns true. It then uses the same
			// night-window and theme-difference test as the night-hour setters.
			if (base.ToggleDynamicTheming())
			{
				if (System.DateTime.Now.Hour >= _themeNight_from ||
					(System.DateTime.Now.Hour < _themeNight_to))
				{
					if (_theme != _themeNight)
					{
						if (Activity_Main.Instance() != null)
						{
							Activity_Main.Instance().Restart();
						}
					}
				}
			}
		}

		/// <summary>Toggle Fullscreen</summary>
		public void ToggleFullscreen() 
		{
			base.ToggleFullscreen();

			if (Activity_Main.Instance() != null)
			{
				// _fullscreen already holds the toggled state here. Fullscreen keeps the soft
				// keyboard hidden; windowed mode pans the window for the keyboard.
				if (_fullscreen)
				{
					Activity_Main.Instance().Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);
					Activity_Main.Instance().Window.SetSoftInputMode(Android.Views.SoftInput.StateHidden);
				}
				else
				{
					Activity_Main.Instance().Window.ClearFlags(Android.Views.WindowManagerFlags.Fullscreen);
					Activity_Main.Instance().Window.SetSoftInputMode(Android.Views.SoftInput.AdjustPan);
				}
			}
		}

		/// <summary>Toggle Text Size</summary>
		public void ToggleTextSize() 
		{
			bool smallestDensity = false;

			// On screens with density 3.0 or more, true is passed to the base overload, which
			// returns the next size. SetTextSize then stores it and reloads the content.
			if (Helper_Layout.DisplayDensity() >= 3.0f)
			{
				smallestDensity = true;
			}
			SetTextSize(ToggleTextSize(smallestDensity));
			
			// An open settings screen is refreshed so it shows the new size.
			if (Fragment_Settings.Instance() != null)
			{
				Fragment_Settings.Instance().SetTextSize();
			}
		}

		/// <summary>Toggle Theme</summary>
		public void ToggleTheme() 
		{
			// The flag is set before the theme changes and the activity restarts.
			Activity_Main._themeChanged = true;

			// The themes cycle dark, then light, then less dark, then back to dark. System and
			// less light join the cycle at dark.
			if (isThemeDark()) 
			{
				SetTheme(_THEME_LIGHT);
			} 
			else if (isThemeLight())
			{
				SetTheme(_THEME_LESS_DARK);
			} 
			else
			{
				SetTheme(_THEME_DARK);
			}

			if (Fragment_Settings.Instance() != null)
			{
				Fragment_Settings.Instance().SetTheme();
			}
			
			if (Activity_Main.Instance() != null)
			{
				// The activity always restarts here, because the theme is applied when it is
				// created.
				Activity_Main.Instance().Restart();
			}
		}

		/// <summary>Toggle Text Weight</summary>
		public void ToggleTextWeight() 
		{
			base.ToggleTextWeight();
			// The base toggle changes _textWeight. Passing that value through SetTextWeight
			// rebuilds the typeface whenever the weight is non-empty.
			SetTextWeight(_textWeight);

			if (Fragment_Settings.Instance() != null)
			{
				Fragment_Settings.Instance().SetTextWeight();
			}
		}

		/// <summary>Get Current Instance</summary>
		/// <returns>Current Instance</returns>
		public static Settings_Droid Instance()
		{
			// Returns null while no shared instance exists. An instance of another Settings type
			// makes the cast throw InvalidCastException.
			return ((Settings_Droid)shared.Models.Settings._instance);
		}
	}
}
