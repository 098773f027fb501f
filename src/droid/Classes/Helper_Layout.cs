/*
 * Static UI helpers for the Android side. They apply the theme chosen in shared settings, set
 * fonts and styles on popup menu titles, place toasts by the state of the text area's sliding
 * panel, and read display metrics from the main activity. The popup helpers rebuild each menu item
 * title as a SpannableString with a font span and write it back; they do nothing below API 26. The
 * metric helpers return 0 when the main activity or its resources can't be read.
 */
using System;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content.Resources;

namespace ruff.droid.Classes
{
    class Helper_Layout
    {
        // static void

        public static void SetTheme(Android.App.Activity activity)
        {
            try
            {
                // Maps the actual theme name to a style. Any other name, and any exception from
                // settings, falls back to less_light. For example, "dark" gives
                // Resource.Style.dark, while "light" or null takes the default branch.
                switch(ruff.shared.Models.Settings.Instance().ThemeActual())
                {
                    case "less_dark":
                        activity.SetTheme(Resource.Style.less_dark);
                        break;
                    case "dark":
                        activity.SetTheme(Resource.Style.dark);
                        break;
                    case "less_light":
                        activity.SetTheme(Resource.Style.less_light);
                        break;
                    default:
                        activity.SetTheme(Resource.Style.less_light);
                        break;
                }
            }
            catch(Exception ex)
            {
                // The fallback theme is applied before logging, so the activity still gets a style
                // when the lookup failed.
                activity.SetTheme(Resource.Style.less_light);
                Android.Util.Log.Error("ruff.Helper_Layout", "Exception! " + ex.ToString());
            }
        }

        public static void ChangePopupTypeface(AndroidX.AppCompat.Widget.PopupMenu popup)
        {
            try
            {
                // Below API 26 the method returns without touching the menu.
                if(Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O)
                {
                    return;
                }

                // An exception on any item stops the loop, leaving the earlier items already
                // restyled.
                for(int i = 0; i < popup.Menu.Size(); i++)
                {
                    Android.Graphics.Typeface typeface = null;
                    // The font is loaded from the main activity on every pass; each title then
                    // gets it across its full length.
                    typeface = ResourcesCompat.GetFont(Activity_Main.Instance(), Resource.Drawable.font_parse_grotesk_mono);

                    Android.Text.SpannableString spannableString = new Android.Text.SpannableString(popup.Menu.GetItem(i).TitleFormatted);
                    spannableString.SetSpan(new ruff.Droid.Classes.CustomTypefaceSpan(typeface), 0, spannableString.Length(), Android.Text.SpanTypes.ExclusiveExclusive);
                    popup.Menu.GetItem(i).SetTitle(spannableString);
                }
            }
            catch(Exception) { }
        }

        public static void ChangeFontPopupTypeface(AndroidX.AppCompat.Widget.PopupMenu popup)
        {
            try
            {
                if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O)
                {
                    return;
                }

                for (int i = 0; i < popup.Menu.Size(); i++)
                {
                    Android.Text.SpannableString spannableString = new Android.Text.SpannableString(popup.Menu.GetItem(i).TitleFormatted);
                    Android.Graphics.Typeface typeface = null;
                    // Each entry is shown in the font it names. The whole title is compared in
                    // lowercase, so "Consolas" and "Parse Grotesk Mono" match, and any other title
                    // uses the system sans-serif.
                    if (spannableString.ToString().ToLower() == "consolas")
                    {
                        typeface = ResourcesCompat.GetFont(Activity_Main.Instance(), Resource.Drawable.font_consolas);
                    }
                    else if (spannableString.ToString().ToLower() == "parse grotesk mono")
                    {
                        typeface = ResourcesCompat.GetFont(Activity_Main.Instance(), Resource.Drawable.font_parse_grotesk_mono);
                    }
                    else
                    {
                        typeface = Android.Graphics.Typeface.Create("sans-serif", Android.Graphics.TypefaceStyle.Normal);
                    }
                    spannableString.SetSpan(new ruff.Droid.Classes.CustomTypefaceSpan(typeface), 0, spannableString.Length(), Android.Text.SpanTypes.ExclusiveExclusive);
                    popup.Menu.GetItem(i).SetTitle(spannableString);
                }
            }
            catch (Exception) { }
        }

        public static void ChangeStashedPopupTypeface(AndroidX.AppCompat.Widget.PopupMenu popup)
        {
            try
            {
                if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O)
                {
                    return;
                }

                for (int i = 0; i < popup.Menu.Size(); i++)
                {
                    // Every title gets the mono font, and items at fixed indexes 0, 3 and 7 get
                    // extra styles, so the menu's item order must match these indexes.
                    Android.Graphics.Typeface typeface = ResourcesCompat.GetFont(Activity_Main.Instance(), Resource.Drawable.font_parse_grotesk_mono);

                    Android.Text.SpannableString spannableString = new Android.Text.SpannableString(popup.Menu.GetItem(i).TitleFormatted);
                    spannableString.SetSpan(new ruff.Droid.Classes.CustomTypefaceSpan(typeface), 0, spannableString.Length(), Android.Text.SpanTypes.ExclusiveExclusive);
                    if (i == 0)
                    {
                        spannableString.SetSpan(new Android.Text.Style.StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, spannableString.Length(), Android.Text.SpanTypes.InclusiveInclusive);
                    }
                    // Index 3 takes the theme's more_subtle text colour, converted to an Android
                    // colour.
                    if (i == 3)
                    {
                        spannableString.SetSpan(new Android.Text.Style.ForegroundColorSpan(Convertor_Colour_Droid.convert(ruff.Droid.Classes.Helper_Colour_Droid.GetText("more_subtle"))), 0, spannableString.Length(), Android.Text.SpanTypes.ExclusiveExclusive);
                    }
                    // Index 7 is struck through and drawn in dark red. With fewer than eight
                    // items, this branch is never reached.
                    if (i == 7)
                    {
                        spannableString.SetSpan(new Android.Text.Style.StrikethroughSpan(), 0, spannableString.Length(), Android.Text.SpanTypes.InclusiveInclusive);
                        spannableString.SetSpan(new Android.Text.Style.ForegroundColorSpan(Android.Graphics.Color.DarkRed), 0, spannableString.Length(), Android.Text.SpanTypes.ExclusiveExclusive);
                    }
                    popup.Menu.GetItem(i).SetTitle(spannableString);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sets bottom gravity with a vertical offset of 150 when the text area's sliding panel is
        /// collapsed and 300 otherwise. It returns the same toast, so a call can be chained into
        /// Show.
        /// </summary>
        public static Toast Position(Toast toast)
        {
            if (Fragment_Textarea.Instance().SlidingPanel().GetPanelState() == Com.Sothree.Slidinguppanel.SlidingUpPanelLayout.PanelState.Collapsed)
            {
                toast.SetGravity(Android.Views.GravityFlags.Bottom, 0, 150);
            }
            else
            {
                toast.SetGravity(Android.Views.GravityFlags.Bottom, 0, 300);
            }

            return toast;
        }

        /// <summary>
        /// Returns the density scale of the main activity's display, or 0 if it can't be read.
        /// </summary>
        public static float DisplayDensity()
        {
            try
            {
                return Activity_Main.Instance().Resources.DisplayMetrics.Density;
            }
            catch (Exception) { }
            return 0f;
        }

        /// <summary>
        /// Returns the physical pixels per inch along X, or 0 on failure.
        /// </summary>
        public static float DisplayXdpi()
        {
            try
            {
                return Activity_Main.Instance().Resources.DisplayMetrics.Xdpi;
            }
            catch (Exception) { }
            return 0f;
        }

        /// <summary>
        /// Divides Xdpi by Density and logs both; for example, Xdpi 320 and Density 2.0 give 160.
        /// This is float division, so a density of 0 gives infinity or NaN rather than an
        /// exception.
        /// </summary>
        public static float DisplayBardiDensity()
        {
            try
            {
                Android.Util.DisplayMetrics metrics = Activity_Main.Instance().Resources.DisplayMetrics;

                Android.Util.Log.Info("DisplayBardiDensity", "Xdpi " + metrics.Xdpi.ToString() + " + Density " + metrics.Density + " = " + (metrics.Xdpi / metrics.Density));

                return metrics.Xdpi / metrics.Density;
            }
            catch (Exception) { }
            return 0f;

        }
    }
}
