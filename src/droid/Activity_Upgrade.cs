/*
 * Shows the upgrade screen. The theme is set before base.OnCreate, the buy and restore buttons are
 * wired, and then the store items are loaded so the first one's name and localized price can be
 * shown. The buttons are wired before the await, so they work while the items are still loading.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using ruff.droid.Classes;
using ruff.droid.Models;
using ruff.ViewModels;

namespace ruff.droid
{
    /// <summary>
    /// The upgrade screen: shows the plus product, buys it or restores an earlier purchase
    /// through the store.
    /// </summary>
    [Activity(Label = "Upgrade")]
    public class Activity_Upgrade : AppCompatActivity
    {
        TextView _product;
        TextView _status;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            Helper_Layout.SetTheme(this);

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_upgrade);

            _product = FindViewById<TextView>(Resource.Id.activity_upgrade_product);
            _status = FindViewById<TextView>(Resource.Id.activity_upgrade_status);

            FindViewById<Button>(Resource.Id.activity_upgrade_buy).Click += async (a, b) =>
            {
                // The status text depends on whether the plus purchase completed.
                bool bought = await ViewModel_Droid_Store.Instance.MakePurchase(ViewModel_Droid_Store._IAP_PLUS);

                _status.Text = GetString(bought ? Resource.String.upgrade_thanks : Resource.String.upgrade_notCompleted);
            };

            FindViewById<Button>(Resource.Id.activity_upgrade_restore).Click += (a, b) =>
            {
                // restore is not awaited; the status is read from the plus flag immediately
                // afterwards.
                ViewModel_Droid_Store.Instance.restore();

                _status.Text = GetString(Settings_Droid.Instance().isPlusUser() ? Resource.String.upgrade_thanks : Resource.String.upgrade_nothingToRestore);
            };

            try
            {
                // The product text changes only when loading succeeds; otherwise, and on any
                // exception, it keeps whatever the layout gave it.
                if (await ViewModel_Droid_Store.Instance.LoadItems())
                {
                    var item = ViewModel_Droid_Store.Instance.GetItemIAP(0);

                    _product.Text = item.Name + " – " + item.LocalizedPrice;
                }
            }
            catch (Exception) { }
        }
    }
}
