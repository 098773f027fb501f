using System;
using Android.Text;
using Android.Widget;
using ruff.droid.Models;
using ruff.shared.Classes;
using ruff.shared.ViewModels;

namespace ruff.droid.ViewModels
{
    public class ViewModel_Draft_Droid : ViewModel_Draft
    {
        /// <summary>
        /// Puts the current draft into the textarea as the stashed-list fetch does, then gives it
        /// the startup room ViewModel_File.Load describes: trailing spaces trimmed, then for
        /// "paragraph" a blank line at the end typing starts from, else one space at the bottom.
        /// The caret goes to the end unless typing starts from the top.
        /// </summary>
        public override void Load()
        {
            try
            {
                string content = Current().Content;
                if (!content.StartsWith('<'))
                {
                    content = Helper_String.CleanUpHtml(Html.ToHtml(new SpannableString(content)));
                }
                SpannableStringBuilder text = new SpannableStringBuilder(Html.FromHtml(content));

                // Set before the text changes, so update() does not save while it is replaced.
                Fragment_Textarea.TextWatcher._lastFetch = DateTime.Now;

                EditText textarea = Fragment_Textarea.Instance().Textarea();
                textarea.Text = "";
                textarea.EditableText.Append(text);

                IEditable editable = textarea.EditableText;
                editable.Delete(Helper_String.RemoveTrailingSpaces(textarea.Text).Length, editable.Length());

                bool top = Settings_Droid.Instance().StartupTypeFrom() == "top";
                if (Settings_Droid.Instance().StartupCreateNew() == "paragraph")
                {
                    editable.Insert(top ? 0 : editable.Length(), "\n\n");
                }
                else if (!top && editable.Length() > 0)
                {
                    editable.Insert(editable.Length(), " ");
                }

                textarea.SetSelection(top ? 0 : editable.Length());
            }
            catch (Exception)
            {
            }
        }
    }
}
