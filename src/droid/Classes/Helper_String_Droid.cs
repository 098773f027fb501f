/*
 * Text helpers for the Android editor: inserting plain or HTML text at the caret of an EditText,
 * reading the device language, and counting words, with a separate count for Chinese.
 */
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using AndroidX.Core.Content.Resources;
using AndroidX.AppCompat.Widget;
using Java.Lang;
using System.Text;

namespace ruff.droid.Classes
{
    public class Helper_String_Droid
    {
        /// <summary>
        /// Inserts the string into the editable at the selection start, so the text keeps its
        /// spans, then puts the caret right after it.
        /// </summary>
        public static void InsertToCurrentPosition(Android.Widget.EditText textarea, string insertStr)
        {
            int pos = textarea.SelectionStart;
            textarea.EditableText.Insert(pos, insertStr);

            textarea.SetSelection(pos + insertStr.Length);
        }

        /// <summary>
        /// Parses insertHtml with Html.FromHtml and inserts the styled result at the selection
        /// start. It then sets the selection to whatever SelectionStart is after the insert.
        /// </summary>
        public static void InsertToCurrentPosition(Android.Widget.EditText textarea, string insertStr, string insertHtml)
        {
            int pos = textarea.SelectionStart;

            textarea.EditableText.Insert(textarea.SelectionStart, new SpannableStringBuilder(Android.Text.Html.FromHtml(insertHtml)));
            textarea.SetSelection(textarea.SelectionStart);

        }

        public static string GetLanguage()
        {
            // Defaults to "en" when the Java locale can't be read. The result is the lowercase
            // language part only, such as "ru".
            string currentLanguage = "en";


            try
            {
                currentLanguage = Java.Util.Locale.Default.Language.ToLower();
            }
            catch (Java.Lang.Exception)
            {
                currentLanguage = "en";
            }

            return currentLanguage;
        }

        public static bool IsLanguageCyrillic()
        {
            string currentLanguage = GetLanguage();

            // Returns true only for these five language codes.
            if (currentLanguage == "ru" || currentLanguage == "bg" || currentLanguage == "sr" || currentLanguage == "uk" || currentLanguage == "hr")
            {
                return true;
            }

            return false;
        }


        public static int GetNumWords(string content)
        {
            // For Chinese the count starts from characters, not pieces, and the spaces between
            // pieces are taken off. For example, "ab cd" gives 5 - 0 - 1 = 4.
            if (GetLanguage() == "zh")
            {
                string[] words = content.Replace("\n", " ").Split(" ");

                int num = content.Length;
                for (int i = 0; i < words.Length; i++)
                {
                    string word = words[i];
                    if (word == " " || word == "" || (word.Length == 1 && !Character.IsLetter(word[0])))
                    {
                        num--;
                    }
                }
                num -= words.Length - 1;
                // The count is clamped at 0 because spaces can push it below zero: two spaces give
                // 2 - 3 - 2 = -3, which becomes 0.
                if (num < 0)
                {
                    num = 0;
                }

                return num;

            }
            else
            {
                // Newlines count as spaces. Each piece of the split is a word unless it is empty
                // or a single non-letter character. For example, "a  b ." splits into a, "", b and
                // ".", which gives 4 - 2 = 2; empty content gives 0.
                string[] words = content.Replace("\n", " ").Split(" ");

                int num = words.Length;
                for (int i = 0; i < words.Length; i++)
                {
                    string word = words[i];
                    if (word == " " || word == "" || (word.Length == 1 && !Character.IsLetter(word[0])))
                    {
                        num--;
                    }
                }
                if (num < 0)
                {
                    num = 0;
                }

                return num;
            }

        }
    }
}
