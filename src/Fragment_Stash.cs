/*
 * Shows a stash screen and switches it between a normal state and a kennel-full state by toggling
 * visibility on two sets of views. OnCreateView inflates the layout, caches the child views, wires
 * a button that opens the upgrade activity, and applies the full state if the settings report it.
 * Other code reaches the fragment through the static Instance and calls ShowKennelFull or
 * UnshowKennelFull. Those methods use the cached views, so OnCreateView must have run first.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;

using ruff.droid;
using ruff.droid.Models;

namespace ruff {
	public class Fragment_Stash : AndroidX.Fragment.App.Fragment {
		/// <summary>
		/// Each constructor call overwrites this, so it holds the most recently constructed
		/// fragment, which may not have a view yet.
		/// </summary>
		static Fragment_Stash _instance = null;

		LinearLayout _btn_learnMore;
		AppCompatImageView _icon_error;
		AppCompatImageView _icon_stash;
		TextView _title_stash;
		TextView _title_kennelFull;
		TextView _text_kennelFull;
		View _view;

		public Fragment_Stash() {
			_instance = this;
		}
		public override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			try {
				_view = inflater.Inflate(Resource.Layout.FragmentStash, container, false);

				_title_stash = _view.FindViewById<TextView>(Resource.Id.title_stash);
				_title_kennelFull = _view.FindViewById<TextView>(Resource.Id.title_kennelFull);
				_text_kennelFull = _view.FindViewById<TextView>(Resource.Id.text_kennelFull);
				_icon_stash = _view.FindViewById<AppCompatImageView>(Resource.Id.icon_stash);
				_icon_error = _view.FindViewById<AppCompatImageView>(Resource.Id.icon_error);
				_btn_learnMore = _view.FindViewById<LinearLayout>(Resource.Id.btn_learnMore);

				_btn_learnMore.Click += (sender, e) => {
					Intent intent = new Intent(Activity_Main.Instance(), typeof(Activity_Upgrade));
					Activity_Main.Instance().StartActivity(intent);
				};

				if(Settings_Droid.Instance().isKennelFull()) {
					ShowKennelFull();
				}

				return _view;
			}
			catch(Exception) {
				return null;
			}
		}

		public void ShowKennelFull() {
			// The error icon's visibility acts as the state flag, so a repeated call changes
			// nothing.
			if(_icon_error.Visibility == ViewStates.Gone) {
				_title_kennelFull.Visibility = ViewStates.Visible;
				_title_stash.Visibility = ViewStates.Gone;

				_text_kennelFull.Visibility = ViewStates.Visible;
				_icon_error.Visibility = ViewStates.Visible;

				_icon_stash.Visibility = ViewStates.Gone;

				_btn_learnMore.Visibility = ViewStates.Visible;
			}
		}

		public void UnshowKennelFull() {
			// This mirrors ShowKennelFull and is also a no-op when already in the normal state.
			if(_icon_error.Visibility == ViewStates.Visible) {
				_title_kennelFull.Visibility = ViewStates.Gone;
				_title_stash.Visibility = ViewStates.Visible;

				_text_kennelFull.Visibility = ViewStates.Gone;
				_icon_error.Visibility = ViewStates.Gone;

				_icon_stash.Visibility = ViewStates.Visible;

				_btn_learnMore.Visibility = ViewStates.Gone;
			}
		}

		public static Fragment_Stash Instance() {
			return _instance;
		}
	}
}
