/*
 * Turns colour resource ids into Color values through ContextCompat with the application context.
 * UpdateToast uses this to paint a toast's background and message text in the current scheme's
 * "much_less" background and default text colours, and ignores any failure.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using ruff.Droid.Classes;

namespace ruff.droid.Classes
{
    public class Convertor_Colour_Droid
    {
        /// <summary>The colour of a colour resource id</summary>
        public static Color convert(int colour)
        {
            return new Color(ContextCompat.GetColor(Application.Context, colour));
        }

        /// <summary>Colours a toast's view in the current scheme</summary>
        public static void UpdateToast(View view)
        {
            try
            {
                // If the view has no message TextView, the background has already been set when
                // the exception is swallowed.
                view.SetBackgroundColor(convert(Helper_Colour_Droid.GetBackground("much_less")));
                view.FindViewById<TextView>(Android.Resource.Id.Message).SetTextColor(convert(Helper_Colour_Droid.GetText()));
            }
            catch (Exception) { }
        }
    }
}
