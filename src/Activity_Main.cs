/*
 * Builds the main screen and keeps it consistent. OnCreate runs in a fixed order: settings and
 * theme first, then the layout, view models and store, the widgets, the two-item toolbar row and a
 * three-page pager that opens on the textarea. It then wires the page listener and the FAB
 * buttons, and finally chooses between the ad and the toolbar. The static `_instance` lets other
 * classes reach the activity through Instance(), and `_lastAction` is shared through LastAction()
 * and ResetLastAction(). OnPause saves the caret and the draft. Export runs asynchronously and is
 * also started once a storage permission is granted.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Clans.Fab;
using ruff.droid.Adapters;
using ruff.droid.Classes;
using ruff.droid.Models;
using ruff.droid.ViewModels;
using ruff.Droid.Classes;
using ruff.ViewModels;
using ruff.Widgets;

namespace ruff
{
    /// <summary>
    /// The launcher activity: creates the settings, view models and store, then hosts the toolbar
    /// row, the pager with the settings (0), textarea (1) and stash (2) pages, and the FAB.
    /// </summary>
    [Activity(Label = "Drafts", MainLauncher = true, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class Activity_Main : AppCompatActivity
    {
        // State
        public static bool _paused;
        /// <summary>
        /// True when OnCreate received a saved-state bundle, i.e. the activity was rebuilt rather
        /// than started fresh.
        /// </summary>
        public static bool _recreated;
        public static bool _themeChanged;
        public static bool _updated;
        public static bool _updateChangelistTapped;

        public string _lastAction = "";
        public string[] _permissions = { Android.Manifest.Permission.WriteExternalStorage };

        // Instance
        static Activity_Main _instance;

        // Widgets
        View _ad;
        LinearLayout _bottomBar;
        Fragment_Textarea _content;
        FloatingActionMenu _fab;
        ProgressBar _progressBar;
        RecyclerView _toolbar;
        LinearLayout _transientBar;
        CustomViewPager _viewPager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set before anything else, so code run later in OnCreate that calls Instance() gets
            // this activity.
            _instance = this;
            _recreated = savedInstanceState != null;

            // Settings first: the theme and every page read them.
            new Settings_Droid();
            // The theme is set before base.OnCreate and SetContentView, since Android applies it
            // when the layout is inflated.
            Helper_Layout.SetTheme(this);

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            new ViewModel_Droid().init(GetString(Resource.String.onboarding));
            new ViewModel_Droid_Store().init();

            _ad = FindViewById<View>(Resource.Id.activity_main_ad);
            _bottomBar = FindViewById<LinearLayout>(Resource.Id.activity_main_bottomBar);
            _fab = FindViewById<FloatingActionMenu>(Resource.Id.activity_main_fab);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.activity_main_progressBar);
            _transientBar = FindViewById<LinearLayout>(Resource.Id.activity_main_transientBar);

            // Toolbar row: the toolbar (0) and the find row (1)
            _toolbar = FindViewById<RecyclerView>(Resource.Id.activity_main_toolbar);
            // The custom manager lets the toolbar row's horizontal scrolling be switched off.
            _toolbar.SetLayoutManager(new MyLinearLayoutManager(this));
            _toolbar.SetAdapter(new Adapter_Toolbar(_toolbar, this, new List<string> { "toolbar", "search" }));

            // Pages
            _content = new Fragment_Textarea();
            _viewPager = FindViewById<CustomViewPager>(Resource.Id.activity_main_viewPager);
            // Page order matters: 0 is settings, 1 the textarea and 2 the stash; SetCurrentItem(0)
            // and SetCurrentItem(2) below rely on it.
            _viewPager.Adapter = new PagerAdapter(SupportFragmentManager, new AndroidX.Fragment.App.Fragment[] { new Fragment_Settings(), _content, new Fragment_Stash() });
            // Opens on the textarea, without animation.
            _viewPager.SetCurrentItem(1, false);
            // A page restored with the saved state is selected before the toolbar row is laid
            // out; RecyclerView_Toolbar.init() then shows the navbar itself.
            _viewPager.PageSelected += (s, e) =>
            {
                // Free users see the toolbar row (the navbar) instead of the ad on page 0 only.
                if (e.Position == 0)
                {
                    ShowToolbar();
                    // The null-conditional call skips the navbar while the toolbar row has no
                    // toolbar item yet.
                    Adapter_Toolbar.Instance().Toolbar()?.ShowNavbar();
                }
                else
                {
                    Adapter_Toolbar.Instance().Toolbar()?.ShowToolbar();
                    // While the keyboard is up, the toolbar stays in place of the ad.
                    if (!_content.IsKeyboardUp()) ShowAd();
                }
            };

            _content.SetAdapter();

            SetEventHandlers();

            // The first choice between ad and toolbar; after that, ShowAd and the page listener
            // keep it up to date.
            if (Settings_Droid.Instance().isPlusUser())
            {
                ShowToolbar();
            }
            else
            {
                ShowAd();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            _paused = false;
        }

        protected override void OnPause()
        {
            // The caret is kept for StartupTypeFrom "resume", and the draft as it is on screen.
            try
            {
                // Any failure while saving is swallowed, so `_paused` is still set and
                // base.OnPause still runs.
                Settings_Droid.Instance().SetCaretPosition(_content.Textarea().SelectionStart);
                ViewModel_Droid.Instance().DraftHandler().Update();
            }
            catch (Exception) { }

            _paused = true;
            base.OnPause();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only the first result is checked, since one permission is requested; a denial does
            // nothing.
            if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                Export();
            }
        }

        void SetEventHandlers()
        {
            // 0: stash the draft and start a new one
            _fab.GetChildAt(0).Click += (a, b) =>
            {
                // Every FAB button closes the menu first, animated.
                _fab.Close(true);

                // A full stash takes no more drafts: the stash page shows the warning
                if (Settings_Droid.Instance().isKennelFull())
                {
                    // With a full stash nothing is stashed; the pager moves to the stash page
                    // instead.
                    _viewPager.SetCurrentItem(2, true);
                    return;
                }

                ViewModel_Droid.Instance().Db().stash();
                _content.SetLastAction("stash");
                _content.ShowToast();
                // Stashes the draft, then records "stash" as the last action and shows the toast
                // before the adapter is rebuilt.
                _content.SetAdapter(true);
            };

            // 1: the stashed drafts
            _fab.GetChildAt(1).Click += (a, b) =>
            {
                _fab.Close(true);
                _content.ExpandOverlay();
            };

            // 2: settings
            _fab.GetChildAt(2).Click += (a, b) =>
            {
                _fab.Close(true);
                _viewPager.SetCurrentItem(0, true);
            };

            // 3: upgrade
            _fab.GetChildAt(3).Click += (a, b) =>
            {
                _fab.Close(true);
                _content.GoToUpgradeScreen();
            };

            // 4: keyboard
            _fab.GetChildAt(4).Click += (a, b) =>
            {
                _fab.Close(true);
                Helper_Keyboard.ShowKeyboard(_content.Textarea());
            };

            // Leaving read-only mode saves the viewed draft and returns to the working one
            FindViewById(Resource.Id.activity_main_transientBar_action).Click += (a, b) =>
            {
                // The viewed draft is stashed before read-only mode is undone, then the bar is
                // hidden.
                ViewModel_Droid.Instance().Db().stash();
                _content.UnsetReadOnly();
                _transientBar.Visibility = ViewStates.Gone;
            };
        }

        public void Export()
        {
            Export_();
        }

        async void Export_()
        {
            // The toast text depends on whether the export reported success.
            bool done = await new ViewModel_File().Export();
            Toast.MakeText(this, done ? Resource.String.toast_exported : Resource.String.toast_exportFailed, ToastLength.Short).Show();
        }

        public void HideFAB()
        {
            // With keepSpace false, Helper_Animation sets the FAB to Gone, so it takes no room.
            Helper_Animation.fadeOut_alt(this, _fab, animate: true, keepSpace: false);
        }

        public void ShowFAB()
        {
            Helper_Animation.fadeIn_alt(this, _fab);
        }

        public void ShowAd()
        {
            // Plus users never see the ad
            if (Settings_Droid.Instance().isPlusUser())
            {
                ShowToolbar();
                return;
            }

            // The ad and the toolbar are never visible together: showing one sets the other to
            // Gone.
            _toolbar.Visibility = ViewStates.Gone;
            _ad.Visibility = ViewStates.Visible;
        }

        public void ShowToolbar()
        {
            _ad.Visibility = ViewStates.Gone;
            _toolbar.Visibility = ViewStates.Visible;
        }

        public void ShowTransientBar()
        {
            _transientBar.Visibility = ViewStates.Visible;
        }

        public void Restart()
        {
            // Recreate rebuilds the activity with its saved state, so OnCreate runs again and sets
            // `_recreated` to true.
            Recreate();
        }

        public string LastAction()
        {
            return _lastAction;
        }

        public void ResetLastAction()
        {
            _lastAction = "";
        }

        public View Ad()
        {
            return _ad;
        }

        public LinearLayout BottomBar()
        {
            return _bottomBar;
        }

        public Fragment_Textarea Content()
        {
            return _content;
        }

        public FloatingActionMenu FAB()
        {
            return _fab;
        }

        public ProgressBar ProgressBar()
        {
            return _progressBar;
        }

        public RecyclerView Toolbar()
        {
            return _toolbar;
        }

        public CustomViewPager ViewPager()
        {
            return _viewPager;
        }

        public static Activity_Main Instance()
        {
            return _instance;
        }

        /// <summary>
        /// The toolbar row scrolls between the toolbar and the find row only while the navbar is
        /// not showing.
        /// </summary>
        public class MyLinearLayoutManager : LinearLayoutManager
        {
            bool _scrollEnabled = true;

            public MyLinearLayoutManager(Context context) : base(context, Horizontal, false)
            {
            }

            public void SetScrollEnabled(bool enabled)
            {
                _scrollEnabled = enabled;
            }

            public override bool CanScrollHorizontally()
            {
                // Scrolling needs both the flag and the base manager's permission.
                return _scrollEnabled && base.CanScrollHorizontally();
            }
        }

        class PagerAdapter : AndroidX.Fragment.App.FragmentPagerAdapter
        {
            readonly AndroidX.Fragment.App.Fragment[] _pages;

            public PagerAdapter(AndroidX.Fragment.App.FragmentManager fm, AndroidX.Fragment.App.Fragment[] pages) : base(fm)
            {
                _pages = pages;
            }

            /// <summary>
            /// Count is the number of fragments given, three in OnCreate.
            /// </summary>
            public override int Count => _pages.Length;

            public override AndroidX.Fragment.App.Fragment GetItem(int position)
            {
                // Returns the same fragment instances each time rather than creating new ones.
                return _pages[position];
            }
        }
    }
}
