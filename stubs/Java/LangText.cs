// Stand-in for the parts of Mono.Android's Java.Lang the text code uses: Integer, Character and the
// exceptions the text classes throw.
namespace Java.Lang
{
    public class IndexOutOfBoundsException : Exception
    {
        public IndexOutOfBoundsException(string message) : base(message) { }
    }

    public class NullPointerException : Exception { }

    public sealed class Integer : Object
    {
        readonly int _value;
        public Integer(int value) { _value = value; }
        /// <summary>Parses a decimal int as Java does (a sign, then digits only).</summary>
        public static Integer ValueOf(string s) =>
            new Integer(int.Parse(s, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture));
        public int IntValue() => _value;
        public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static class Character
    {
        public static bool IsLetter(char c) => char.IsLetter(c);
        public static bool IsDigit(char c) => char.IsDigit(c);
    }
}
