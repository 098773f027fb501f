namespace ruff.shared.Classes
{
    public class Convertor_Text
    {
        /// <summary>The text with its first letter in upper case, e.g. "lunedì" gives "Lunedì".</summary>
        public static string upperCaseFirstLetter(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
