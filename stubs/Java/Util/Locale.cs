// Stand-in for Mono.Android's Java.Util.Locale: the device's default locale is the machine's culture.
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        readonly CultureInfo _culture;
        Locale(CultureInfo culture) { _culture = culture; }
        public static Locale Default => new Locale(CultureInfo.CurrentCulture);
        /// <summary>The ISO 639 language code, e.g. "de"; the invariant (C/POSIX) culture is "en", as for Java.</summary>
        public string Language => _culture.TwoLetterISOLanguageName == "iv" ? "en" : _culture.TwoLetterISOLanguageName;
    }
}
