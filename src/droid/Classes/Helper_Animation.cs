using System;
using Android.Content;
using Android.Views;

namespace ruff.Droid.Classes
{
    /// <summary>
    /// Fades with no animation machinery: each leaves the view in the state the fade ends in.
    /// </summary>
    public class Helper_Animation
    {
        public static void fadeIn(Context context, View view) { Show(view); }
        public static void fadeIn_alt(Context context, View view) { Show(view); }
        public static void fadeInSlow_alt(Context context, View view) { Show(view); }

        /// <summary>Hidden: Invisible when keepSpace, so the layout keeps its room, else Gone</summary>
        public static void fadeOut(Context context, View view, bool animate, bool keepSpace) { Hide(view, keepSpace); }
        public static void fadeOut_alt(Context context, View view, bool animate, bool keepSpace) { Hide(view, keepSpace); }

        /// <summary>Dims the view, leaving its visibility as it is</summary>
        public static void fadeOutSlight(Context context, View view) { SetAlpha(view, 0.5f); }
        /// <summary>Undims the view, leaving its visibility as it is</summary>
        public static void fadeInSlight(Context context, View view) { SetAlpha(view, 1f); }
        /// <summary>A flash ends fully opaque</summary>
        public static void flashSlow(Context context, View view) { SetAlpha(view, 1f); }

        private static void Show(View view)
        {
            try
            {
                view.Visibility = ViewStates.Visible;
                view.Alpha = 1f;
            }
            catch (Exception) { }
        }

        private static void Hide(View view, bool keepSpace)
        {
            try
            {
                view.Visibility = keepSpace ? ViewStates.Invisible : ViewStates.Gone;
            }
            catch (Exception) { }
        }

        private static void SetAlpha(View view, float alpha)
        {
            try
            {
                view.Alpha = alpha;
            }
            catch (Exception) { }
        }
    }
}
