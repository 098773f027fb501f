using Android.App;
using Android.Content.Res;

namespace ruff.Droid.Classes
{
    /// <summary>
    /// Colour resource ids for the current scheme Settings._CS, named
    /// {scheme}_background{_variant} and {scheme}_text{_variant}, e.g. light_background_much_less.
    /// </summary>
    public class Helper_Colour_Droid
    {
        public static int GetBackground(string variant)
        {
            return GetColour("background", variant);
        }

        public static int GetText(string variant = "")
        {
            return GetColour("text", variant);
        }

        /// <summary>"dark" when the system is in night mode, else "light"</summary>
        public static string GetSystemTheme()
        {
            if ((Application.Context.Resources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes)
            {
                return "dark";
            }
            return "light";
        }

        /// <summary>The text colour for the system theme: "white" on dark, else "black"</summary>
        public static string GetSystemText()
        {
            return GetSystemTheme() == "dark" ? "white" : "black";
        }

        private static int GetColour(string kind, string variant)
        {
            string name = ruff.shared.Models.Settings._CS + "_" + kind + (variant == "" ? "" : "_" + variant);
            return (int)typeof(Resource.Color).GetField(name).GetValue(null);
        }
    }
}
