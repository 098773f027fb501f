using System;
using Xamarin.Essentials;

namespace ruff.shared.Models
{
	/// <summary>
	/// Settings kept in Preferences. A setter given its load value (0, -1 or "") reads the stored
	/// value, or the default, instead of storing one.
	/// </summary>
	public abstract class Settings
	{
		protected static Settings _instance;

		public static int _THEME_SYSTEM;
		public static int _THEME_LIGHT;
		public static int _THEME_DARK;
		public static int _THEME_LESS_DARK;
		public static int _THEME_LESS_LIGHT;

		/// <summary>The colour scheme and the night colour scheme, e.g. "light" and "dark"</summary>
		public static string _CS = "light";
		public static string _CSN = "dark";

		protected bool _clearTextPostStash;
		protected bool _dynamicTheming;
		protected bool _fullscreen;
		protected int _numLaunches;
		protected string _overlayVisibility;
		protected string _paymentPending;
		protected bool _plusUser;
		protected string _startupCreateNew;
		protected bool _startupKeyboard;
		protected string _startupTypeFrom;
		protected int _textSize;
		protected string _textWeight;
		protected int _themeNight_from;
		protected int _themeNight_to;
		protected string _toolbarVisibility;
		protected string _typography;

		/// <summary>Constructor: becomes the instance and loads the stored values</summary>
		public Settings()
		{
			_instance = this;

			SetNumLaunches(0);
			SetOverlayVisibility("");
			SetPaymentPending(true, "");
			SetStartupCreateNew("");
			SetStartupTypeFrom("");
			SetToolbarVisibility("");
			_clearTextPostStash = Preferences.Get("clearTextPostStash", true);
			_dynamicTheming = Preferences.Get("dynamicTheming", false);
			_fullscreen = Preferences.Get("fullscreen", false);
			// Only SetPlusUser, after a real purchase, stores true.
			_plusUser = Preferences.Get("plusUser", false);
			_startupKeyboard = Preferences.Get("startupKeyboard", false);
		}

		/// <summary>Set the theme constants</summary>
		protected abstract void SetConstants();

		public bool isPlusUser() { return _plusUser; }
		public int CaretPosition() { return Preferences.Get("caretPosition", 0); }
		public bool ClearTextPostStash() { return _clearTextPostStash; }
		public string CurrentVersion() { return Preferences.Get("currentVersion", ""); }
		public bool DynamicTheming() { return _dynamicTheming; }
		public bool Fullscreen() { return _fullscreen; }
		/// <summary>Get the launch count: 1 until the first launch has been counted</summary>
		public int NumLaunches() { return _numLaunches; }
		public string OverlayVisibility() { return _overlayVisibility; }
		/// <summary>Get the token of a pending payment, or ""</summary>
		public string PaymentPending() { return _paymentPending; }
		public string StartupCreateNew() { return _startupCreateNew; }
		public bool StartupKeyboard() { return _startupKeyboard; }
		public string StartupTypeFrom() { return _startupTypeFrom; }
		public int TextSize() { return _textSize; }
		public string TextWeight() { return _textWeight; }
		public int ThemeNightFrom() { return _themeNight_from; }
		public int ThemeNightTo() { return _themeNight_to; }
		public string ToolbarVisibility() { return _toolbarVisibility; }
		public string Typography() { return _typography; }

		/// <summary>Get the scheme in use: the night scheme inside the night hours when dynamic theming is on</summary>
		public string ThemeActual()
		{
			if (_dynamicTheming && (DateTime.Now.Hour >= _themeNight_from || DateTime.Now.Hour < _themeNight_to))
			{
				return _CSN;
			}
			return _CS;
		}

		/// <summary>Set the caret position that startup "resume" puts the caret back to</summary>
		public void SetCaretPosition(int caretPosition)
		{
			Preferences.Set("caretPosition", caretPosition);
		}

		public void SetNumLaunches(int numLaunches = 0)
		{
			_numLaunches = numLaunches > 0 ? Store("numLaunches", numLaunches) : Preferences.Get("numLaunches", 1);
		}

		/// <summary>Set the overlay visibility: "open", "openReading", "openTyping" or "minimised"</summary>
		public void SetOverlayVisibility(string visibility = "")
		{
			_overlayVisibility = visibility != "" ? Store("overlayVisibility", visibility) : Preferences.Get("overlayVisibility", "openReading");
		}

		/// <summary>Set the token of a pending payment ("" when none), or with load read the stored one</summary>
		public void SetPaymentPending(bool load, string token)
		{
			_paymentPending = load ? Preferences.Get("paymentPending", "") : Store("paymentPending", token);
		}

		/// <summary>Set plus: called by the store after a real purchase only</summary>
		public void SetPlusUser()
		{
			_plusUser = Store("plusUser", true);
		}

		/// <summary>Set the room made at startup: "paragraph", "sentence" or "nothing"</summary>
		public void SetStartupCreateNew(string createNew = "")
		{
			_startupCreateNew = createNew != "" ? Store("startupCreateNew", createNew) : Preferences.Get("startupCreateNew", "nothing");
		}

		public void SetStartupKeyboardOpen(bool open)
		{
			_startupKeyboard = Store("startupKeyboard", open);
		}

		/// <summary>Set where typing starts: "top", "bottom" or "resume"</summary>
		public void SetStartupTypeFrom(string typeFrom = "")
		{
			_startupTypeFrom = typeFrom != "" ? Store("startupTypeFrom", typeFrom) : Preferences.Get("startupTypeFrom", "resume");
		}

		public void SetTextSize(int textSize = 0)
		{
			_textSize = textSize > 0 ? Store("textSize", textSize) : Preferences.Get("textSize", 16);
		}

		/// <summary>Set the text weight: "light", "regular" or "bold"</summary>
		public void SetTextWeight(string weight = "")
		{
			_textWeight = weight != "" ? Store("textWeight", weight) : Preferences.Get("textWeight", "regular");
		}

		public void SetThemeNightFrom(int themeNightFrom = -1)
		{
			_themeNight_from = themeNightFrom >= 0 ? Store("themeNightFrom", themeNightFrom) : Preferences.Get("themeNightFrom", 20);
		}

		public void SetThemeNightTo(int themeNightTo = -1)
		{
			_themeNight_to = themeNightTo >= 0 ? Store("themeNightTo", themeNightTo) : Preferences.Get("themeNightTo", 7);
		}

		/// <summary>Set the toolbar visibility: "visible" or "hidden"</summary>
		public void SetToolbarVisibility(string visibility = "")
		{
			_toolbarVisibility = visibility != "" ? Store("toolbarVisibility", visibility) : Preferences.Get("toolbarVisibility", "visible");
		}

		public void ToggleClearTextPostStash()
		{
			_clearTextPostStash = Store("clearTextPostStash", !_clearTextPostStash);
		}

		/// <summary>Toggle dynamic theming</summary>
		/// <returns>Whether dynamic theming is now on</returns>
		public bool ToggleDynamicTheming()
		{
			return _dynamicTheming = Store("dynamicTheming", !_dynamicTheming);
		}

		public void ToggleFullscreen()
		{
			_fullscreen = Store("fullscreen", !_fullscreen);
		}

		/// <summary>Get the text size after the current one in 12/14/16/18/20/30, wrapping; 12 is skipped on dense screens</summary>
		public int ToggleTextSize(bool smallestDensity)
		{
			int[] sizes = { 12, 14, 16, 18, 20, 30 };
			int next = sizes[(Array.IndexOf(sizes, _textSize) + 1) % sizes.Length];
			return (next == 12 && smallestDensity) ? 14 : next;
		}

		/// <summary>Toggle the text weight: light, regular, bold, light...</summary>
		public void ToggleTextWeight()
		{
			SetTextWeight(_textWeight == "light" ? "regular" : _textWeight == "regular" ? "bold" : "light");
		}

		/// <summary>Get Current Instance</summary>
		public static Settings Instance()
		{
			return _instance;
		}

		protected static bool Store(string key, bool value) { Preferences.Set(key, value); return value; }
		protected static int Store(string key, int value) { Preferences.Set(key, value); return value; }
		protected static string Store(string key, string value) { Preferences.Set(key, value); return value; }
	}
}
