/*
 * Drives a home-screen app widget that shows the current draft's content as a one-item list. When
 * the update broadcast arrives, Widget makes sure the shared view model exists, builds a
 * RemoteViews for each widget instance and binds its list to WidgetService. WidgetService hands
 * the launcher a ListProvider, which reads the draft into listItemList and renders each row. The
 * title, background, list rows and text size all follow the same Settings_Droid values, so the
 * container and the rows stay visually consistent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Appwidget;
using Android.Runtime;
using ralvetor.Droid;
using ruff.Droid.Classes;
using ruff.droid.ViewModels;

namespace ralvetor.Droid
{
    /// <summary>
    /// Registers the provider for the standard widget update broadcast, and points the launcher at
    /// the widget description in the xml/widget resource.
    /// </summary>
    [BroadcastReceiver(Label = "@string/widget_label")]
    [IntentFilter(new[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget")]
    public class Widget : AppWidgetProvider
    {
        // Holds the view model from the most recent OnUpdate, either the existing shared instance
        // or one created here.
        public static ruff.droid.ViewModels.ViewModel_Droid _viewModel;
        
        // Being async void, the launcher does not wait for winit; the widget updates run after
        // that await completes, and any exception from it is caught and logged below.
        public override async void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            try
            {
                // A new view model is created and initialised only when no shared instance exists
                // yet, so an already running app's instance is reused.
                if (ruff.droid.ViewModels.ViewModel_Droid.Instance() == null)
                {
                    _viewModel = new ruff.droid.ViewModels.ViewModel_Droid();
                    await _viewModel.winit();
                }
                else
                {
                    _viewModel = ruff.droid.ViewModels.ViewModel_Droid.Instance();
                }
                // Update each of the widgets with the remote adapter
                for (int i = 0; i < appWidgetIds.Length; ++i)
                {
                    // Can return null if building the views throws, in which case that null is
                    // what gets passed to UpdateAppWidget.
                    var remoteViews = updateWidgetListView(context, appWidgetIds[i]);
                    // Notify the AppWidgetManager that the list view needs updating
                    appWidgetManager.UpdateAppWidget(appWidgetIds[i], remoteViews);
                    // Asks the launcher to call OnDataSetChanged on the list factory, which
                    // re-reads the draft into the list.
                    appWidgetManager.NotifyAppWidgetViewDataChanged(appWidgetIds, Resource.Id.widget_listView);
                }
                base.OnUpdate(context, appWidgetManager, appWidgetIds);
                Log.Error("ruff.widget", "Updated!");
            }
            catch (Exception ex)
            {
                Log.Error("ruff.widget", "Exception! " + ex.ToString());
            }
        }
        // Setup a remoteViews with RemoteViewsService Intent to populate the ListView (Appwidget collection view)
        RemoteViews updateWidgetListView(Context context, int appWidgetId)
        {
            try
            {
                int widgetLayoutId;
                try
                {
                    // Custom-font layouts are used only on Android O (API 26) or later. For
                    // example, typography "consolas" on API 28 gives widget_list_consolas,
                    // "roboto" on any version gives widget_list, and any other name on API 26+
                    // gives widget_list_sourcecode.
                    if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O && !ruff.droid.Models.Settings_Droid.Instance().Typography().Equals("roboto"))
                    {
                        if (ruff.droid.Models.Settings_Droid.Instance().Typography().Equals("consolas"))
                        {
                            widgetLayoutId = Resource.Layout.widget_list_consolas;
                        }
                        else
                        {
                            widgetLayoutId = Resource.Layout.widget_list_sourcecode;
                        }
                    }
                    else
                    {
                        widgetLayoutId = Resource.Layout.widget_list;
                    }
                }
                catch (Exception ex) 
                {
                    // If reading the typography setting throws, the plain layout is used so the
                    // widget still renders.
                    widgetLayoutId = Resource.Layout.widget_list;
                }
                //which layout to show on widget
                var remoteViews = new RemoteViews(context.PackageName, widgetLayoutId);

                //RemoteViews Service needed to provide adapter for the ListView
                Intent svcIntent = new Intent(context, typeof(WidgetService));

                // Limits the service intent to this app's own package.
                svcIntent.SetPackage(context.PackageName);
                // The service reads this extra to know which widget instance it is serving.
                svcIntent.PutExtra("appWidgetId", appWidgetId);

                //this intent is needed for remoteviews
                svcIntent.SetData(Android.Net.Uri.Parse(svcIntent.ToUri(IntentUriType.AndroidAppScheme)));
                // Binds the list to WidgetService, whose ListProvider supplies the Count and
                // GetViewAt rows.
                remoteViews.SetRemoteAdapter(Resource.Id.widget_listView, svcIntent);


                Intent appIntent = new Intent(context, typeof(ruff.Activity_Main));

                // Tapping the title area opens Activity_Main. The flag makes the pending intent
                // immutable, and request code 0 is shared by every widget instance.
                var pendingExpand = PendingIntent.GetActivity(context, 0, appIntent, PendingIntentFlags.Immutable);
                remoteViews.SetOnClickPendingIntent(Resource.Id.widget_title_container, pendingExpand);

                // Applies the user's colour, background, size and access settings to the container
                // views before they are returned.
                UpdateLayout(remoteViews);

                return remoteViews;
                
            }
            catch (Exception ex)
            {
                // A null result reaches OnUpdate, which passes it on without checking it.
                return null;
            }
        }

        // Both update broadcasts and custom actions arrive here.
        public override void OnReceive(Context context, Intent intent)
        {
            //AppWidgetProvider class implements BroadcastReceiver,
            // you need to call base.OnReceive to handle Intent for AppWidget like OnUpdate.
            base.OnReceive(context, intent);
            try
            {
                // "expand" is a custom action, for example one sent through GetPendingSelfIntent.
                // Standard widget broadcasts have already been routed by the base call.
                if (intent.Action == "expand")
                {
                    Intent mainActivityIntent = new Intent(context, typeof(ruff.Activity_Main));
                    // A receiver's context is not an activity, so Android requires NewTask to
                    // start an activity from it.
                    mainActivityIntent.SetFlags(ActivityFlags.NewTask);
                    context.StartActivity(mainActivityIntent);
                }
            }
            catch (Exception ex)
            {
            
            }
        }
        // Builds a broadcast that comes back to this same receiver with the given action, so
        // OnReceive can react to it. The action string is what tells such intents apart, since
        // they all use request code 0.
        private PendingIntent GetPendingSelfIntent(Context context, string action)
        {
            try
            {
                Intent intent = new Intent(context, typeof(Widget));
                intent.SetAction(action);
                return PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.Immutable);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        private void UpdateLayout(RemoteViews widgetView)
        {
            try
            {
                try
                {
                    // The list is enabled only when isPlusUser returns true, and disabled
                    // otherwise.
                    if (ruff.droid.Models.Settings_Droid.Instance().isPlusUser() == false)
                    {
                        widgetView.SetBoolean(Resource.Id.widget_listView, "setEnabled", false);
                    }
                    else
                    {
                        widgetView.SetBoolean(Resource.Id.widget_listView, "setEnabled", true);
                    }
                }
                catch (Exception ex)
                {
                    
                }

                // This holds the foreground (text) colour setting; "system" is
                // resolved to a concrete value first. Only "black" gives black text, and any other
                // value gives white.
                string foregroundColour = ruff.droid.Models.Settings_Droid.Instance().WidgetForeground();
                // Resolving "system" before comparing lets the later checks see only concrete
                // colour names.
                if (foregroundColour == "system")
                {
                    foregroundColour = Helper_Colour_Droid.GetSystemText();
                }
                try
                {
                    if (foregroundColour == "black")
                    {
                        widgetView.SetTextColor(Resource.Id.widget_title_text, Android.Graphics.Color.Black);
                    }
                    else 
                    {
                        widgetView.SetTextColor(Resource.Id.widget_title_text, Android.Graphics.Color.White);
                    }
                }
                catch (Exception ex)
                {
                    
                }

                try
                {
                    // Transparency takes precedence over the foreground colour. Otherwise the
                    // background is picked so it contrasts with the text: for example, black text
                    // that is not translucent gets widget_outline_bluegray900, and white text that
                    // is translucent gets widget_outline_translucent.
                    if (ruff.droid.Models.Settings_Droid.Instance().isWidgetTransparent())
                    {
                        widgetView.SetInt(Resource.Id.widget_content_container, "setBackgroundResource", Resource.Drawable.widget_outline);
                    }
                    else if (foregroundColour == "black")
                    {
                        if (ruff.droid.Models.Settings_Droid.Instance().isWidgetTranslucent())
                        {
                            widgetView.SetInt(Resource.Id.widget_content_container, "setBackgroundResource", Resource.Drawable.widget_outline_translucent_black);
                        }
                        else
                        {
                            widgetView.SetInt(Resource.Id.widget_content_container, "setBackgroundResource", Resource.Drawable.widget_outline_bluegray900);
                        }
                    }
                    else 
                    {
                        if (ruff.droid.Models.Settings_Droid.Instance().isWidgetTranslucent())
                        {
                            widgetView.SetInt(Resource.Id.widget_content_container, "setBackgroundResource", Resource.Drawable.widget_outline_translucent);
                        }
                        else
                        {
                            widgetView.SetInt(Resource.Id.widget_content_container, "setBackgroundResource", Resource.Drawable.widget_outline_grey50);
                        }
                    }
                }
                catch (Exception ex)
                {
                    
                }
                try
                {
                    // Unit 1 is the platform's density-independent pixel unit, so the setting's
                    // number is read as dp.
                    widgetView.SetTextViewTextSize(Resource.Id.widget_title_text, 1, (float)ruff.droid.Models.Settings_Droid.Instance().TextSize());
                }
                catch (Exception ex)
                {
                    
                }
                
            }
            catch (Exception ex)
            {
            
            }
        }
        
        // Only the system, which holds the bind-remoteviews permission, can bind this unexported
        // service.
        [Service(Permission = "android.permission.BIND_REMOTEVIEWS", Exported = false)]
        public class WidgetService : RemoteViewsService
        {
            /// <summary>
            /// Each factory uses the application context rather than the service itself, so it does
            /// not hold on to this service instance.
            /// </summary>
            public override IRemoteViewsFactory OnGetViewFactory(Intent intent)
            {
                try
                {
                    // Each call makes a new ListProvider, and its constructor starts loading the
                    // list right away.
                    return new ListProvider(this.ApplicationContext);
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }
        
        // Implements the launcher's collection-adapter contract. The launcher reads Count, calls
        // GetViewAt for each position, and calls OnDataSetChanged after a data-changed
        // notification.
        public class ListProvider : Java.Lang.Object, RemoteViewsService.IRemoteViewsFactory
        {
            /// <summary>
            /// Points to the provider constructed most recently.
            /// </summary>
            public static ListProvider _instance;
            Context context = null;
            /// <summary>
            /// Holds at most one item, because populateListItem clears it and then adds a single
            /// entry.
            /// </summary>
            List<ListItem> listItemList = new List<ListItem>();
            public static ruff.droid.ViewModels.ViewModel_Droid _viewModel;
            
            public ListProvider(Context contextNew)
            {
                try
                {
                    // The constructor does not wait for the task returned by populateListItem. The
                    // list may therefore still be empty when this returns, until the view model is
                    // ready.
                    _instance = this;
                    context = contextNew;
                    populateListItem();
                }
                catch (Exception ex)
                {
                    
                }
            }

            /// <summary>
            /// Returns a task, so OnDataSetChanged can wait for the draft before the launcher
            /// reads Count and GetViewAt.
            /// </summary>
            public async Task populateListItem()
            {
                try
                {
                    // This is the same get-or-create step as Widget.OnUpdate, so whichever runs
                    // first creates the shared instance.
                    if (ruff.droid.ViewModels.ViewModel_Droid.Instance() == null)
                    {
                        _viewModel = new ruff.droid.ViewModels.ViewModel_Droid();
                        await _viewModel.winit();
                    }
                    else
                    {
                        _viewModel = ruff.droid.ViewModels.ViewModel_Droid.Instance();
                    }
                    // Clearing first means a repeat load replaces the row instead of adding a
                    // second copy.
                    listItemList.Clear();
                    
                    // The loop body runs exactly once, so the list holds a single row with the
                    // draft content.
                    for (int i = 0; i < 1; ++i)
                    {
                        ListItem listItem = new ListItem();
                        // Reads the draft through the _viewModel set just above, so the list does
                        // not depend on Widget.OnUpdate having run first.
                        listItem._content = _viewModel.Draft().Content;

                        Android.Util.Log.Info("ruff.widget", "Content updated");
                        listItemList.Add(listItem);
                    }
                }
                catch (Exception ex)
                {
                    // When reading the draft fails, a refresh of all widgets is requested before
                    // the error is logged. The list stays cleared or holds whatever was added
                    // before the failure.
                    Helper_Widget.UpdateAll();
                    Android.Util.Log.Error("ruff.widget", "Exception! " + ex.ToString());
                }
            }

            /// <summary>
            /// Is 0 or 1. The launcher shows no rows while it is 0.
            /// </summary>
            public int Count
            {
                get
                {
                    return listItemList.Count;
                }
            }

            /// <summary>
            /// Uses the position as the row id. This matches HasStableIds being true, since the
            /// single row always sits at position 0.
            /// </summary>
            public long GetItemId(int position)
            {

                return position;
            }

            /// <summary>
            /// Picks the layout the same way updateWidgetListView does, using the row variants, so
            /// rows match the container's font.
            /// </summary>
            public RemoteViews GetViewAt(int position)
            {
                try
                {
                    int widgetLayoutId;
                    try
                    {
                        if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O && !ruff.droid.Models.Settings_Droid.Instance().Typography().Equals("roboto"))
                        {
                            if (ruff.droid.Models.Settings_Droid.Instance().Typography().Equals("consolas"))
                            {
                                widgetLayoutId = Resource.Layout.widget_item_consolas;
                            }
                            else
                            {
                                widgetLayoutId = Resource.Layout.widget_item_sourcecode;
                            }
                        }
                        else
                        {
                            widgetLayoutId = Resource.Layout.widget_item;
                        }
                    }
                    catch (Exception ex) 
                    {
                        widgetLayoutId = Resource.Layout.widget_item;
                    }

                    RemoteViews remoteView = new RemoteViews(context.PackageName, widgetLayoutId);
                    // Throws when position is out of range of listItemList. The outer catch then
                    // logs the error and returns null for that row.
                    ListItem listItem = listItemList[position];

                    // The draft content is treated as HTML, so its markup becomes styled text in
                    // the row.
                    remoteView.SetTextViewText(Resource.Id.textViewContent, Android.Text.Html.FromHtml(listItem._content));

                    try
                    {
                        string foregroundColour = ruff.droid.Models.Settings_Droid.Instance().WidgetForeground();
                        if (foregroundColour == "system")
                        {
                            foregroundColour = Helper_Colour_Droid.GetSystemText();
                        }
                        // Follows the same colour rule as the title in UpdateLayout: only "black",
                        // whether set directly or resolved from "system", gives black text.
                        if (foregroundColour == "black")
                        {
                            remoteView.SetTextColor(Resource.Id.textViewContent, Android.Graphics.Color.Black);
                        }
                        else 
                        {
                            remoteView.SetTextColor(Resource.Id.textViewContent, Android.Graphics.Color.White);
                        }
                    }
                    catch (Exception ex)
                    {
                        
                    }
                    try
                    {
                        // Uses the same dp size as the title, so rows and title match.
                        remoteView.SetTextViewTextSize(Resource.Id.textViewContent, 1, (float)ruff.droid.Models.Settings_Droid.Instance().TextSize());
                    }
                    catch (Exception ex)
                    {
                        
                    }
                    
                    return remoteView;
                }
                catch (Exception ex)
                {
                    Log.Error("ruff.widget", "Exception! " + ex.ToString());
                    return null;
                }
            }

            public RemoteViews LoadingView
            {
                get
                {
                    // Returning null lets the launcher show its default loading view.
                    return null;
                }
            }

            /// <summary>
            /// Tells the launcher how many distinct row view types it may need to create.
            /// </summary>
            public int ViewTypeCount
            {
                get
                {
                    return 3;
                }
            }

            public bool HasStableIds
            {
                get
                {
                    return true;
                }
            }

            public void OnCreate()
            {
                
            }

            /// <summary>
            /// The platform lets this callback do synchronous work. Blocking here until the draft
            /// is loaded means the Count and GetViewAt calls that follow see the refreshed list.
            /// </summary>
            public void OnDataSetChanged()
            {
                populateListItem().Wait();
            }

            public void OnDestroy()
            {
                
            }
        }
        // Plain holder for one row; GetViewAt renders _content as HTML text.
        public class ListItem
        {
            public string _lastUpdated;
            public string _content;
            
        }
    }
}
