/*
 * Handles the textarea's keyboard and alignment: one method focuses a field and asks the input
 * method manager to show the soft keyboard, and the other aligns the text from the text gravity
 * setting. Failures in either are swallowed.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ruff.droid.Models;

namespace ruff.droid.Classes
{
    public class Helper_Keyboard
    {
        /// <summary>Focuses the field and brings the keyboard up for it</summary>
        public static void ShowKeyboard(EditText editText)
        {
            try
            {
                // The field gets focus first, so the keyboard opens for it.
                editText.RequestFocus();
                InputMethodManager inputMethodManager = (InputMethodManager)editText.Context.GetSystemService(Context.InputMethodService);
                inputMethodManager.ShowSoftInput(editText, ShowFlags.Implicit);
            }
            catch (Exception) { }
        }

        /// <summary>Aligns the text as the text gravity setting says: "left", "center" or "right"</summary>
        public static void SetGravity(EditText editText)
        {
            try
            {
                // Any value other than "center" or "right", including an unknown one, aligns left;
                // every case keeps the text at the top.
                switch (Settings_Droid.Instance().TextGravity())
                {
                    case "center":
                        editText.Gravity = GravityFlags.Top | GravityFlags.CenterHorizontal;
                        break;
                    case "right":
                        editText.Gravity = GravityFlags.Top | GravityFlags.Right;
                        break;
                    default:
                        editText.Gravity = GravityFlags.Top | GravityFlags.Left;
                        break;
                }
            }
            catch (Exception) { }
        }
    }
}
