/*
 * Finds the ids of every placed ralvetor.Droid.Widget and sends one APPWIDGET_UPDATE broadcast to
 * that receiver carrying all of them, ignoring any failure.
 */
using System;
using Android.App;
using Android.Appwidget;
using Android.Content;

namespace ruff.Droid.Classes
{
    public class Helper_Widget
    {
        /// <summary>Sends the update broadcast to every placed widget</summary>
        public static void UpdateAll()
        {
            try
            {
                Context context = Application.Context;
                int[] ids = AppWidgetManager.GetInstance(context).GetAppWidgetIds(new ComponentName(context, Java.Lang.Class.FromType(typeof(ralvetor.Droid.Widget))));

                Intent intent = new Intent(context, typeof(ralvetor.Droid.Widget));
                intent.SetAction(AppWidgetManager.ActionAppwidgetUpdate);
                // The broadcast is sent even when no widget is placed and the id array is empty.
                intent.PutExtra(AppWidgetManager.ExtraAppwidgetIds, ids);
                context.SendBroadcast(intent);
            }
            catch (Exception) { }
        }
    }
}
