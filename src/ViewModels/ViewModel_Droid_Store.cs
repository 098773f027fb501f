/*
 * Wraps the Plugin.InAppBilling API for the in-app "plus" purchase: it loads product info, runs
 * the purchase flow, and checks ownership again with the store. Each constructed instance
 * registers itself as Instance, so construction must happen before Instance is read. init and
 * restore both go through CheckPurchasedItems, which asks either the store ("server") or the
 * locally stored settings about each id in _productIds. The store path records ownership through
 * Settings_Droid and finalizes any purchase whose token MakePurchase saved while payment was
 * pending. Each method that talks to the store connects first and disconnects in a finally block.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlertDialog = Android.App.AlertDialog;
using Color = Android.Graphics.Color;
using Plugin.InAppBilling;
using ruff.droid.Models;

namespace ruff.ViewModels
{
    public class ViewModel_Droid_Store
    {
        #region Singleton Pattern

        /// <summary>
        /// Null until the constructor runs.
        /// </summary>
        private static ViewModel_Droid_Store _instance;

        public static ViewModel_Droid_Store Instance
        {
            get
            {
                // Returns the most recently constructed instance, because each construction
                // overwrites _instance.
                return ViewModel_Droid_Store._instance;
            }
        }

        #endregion

        private string _payload = "ruffpurchase";
        /// <summary>
        /// Set to true only by init, and only when the server check returns true; nothing here sets
        /// it back to false.
        /// </summary>
        private bool _verificationComplete;

        public const string _IAP_PLUS = "og_ruff_plus";
        public const string _IAP_PLUS_SPECIAL = "sp_ruff_plus";
        List<InAppBillingProduct> _products_iaps = new List<InAppBillingProduct>();
        /// <summary>
        /// Only the standard plus id is listed, so LoadItems and CheckPurchasedItems never query
        /// _IAP_PLUS_SPECIAL, even though the switches below accept it.
        /// </summary>
        string[] _productIds = new string[] { _IAP_PLUS };

        public ViewModel_Droid_Store()
        {
            _instance = this;
        }

        /// <summary>
        /// Returns true whenever CheckPurchasedItems finishes without throwing, whatever that check
        /// reported; the check's own result only decides _verificationComplete.
        /// </summary>
        public async Task<bool> init()
        {
            try
            { 
                bool verificationComplete = false;
                // CheckPurchasedItems returns true once its loops finish without an exception,
                // whether or not any product turned out to be owned.
                if (await CheckPurchasedItems("server")) { verificationComplete = true; }
                
                if (verificationComplete) { _verificationComplete = true; }

                return true;
            }
            catch (Exception exc)
            {
                // Failures are appended to the shared error text instead of being rethrown, and
                // init reports false.
                ruff.shared.ViewModels.ViewModel.Instance()._error += "ViewModel_Droid_Store Exception!" + System.Environment.NewLine + exc.ToString() + System.Environment.NewLine + System.Environment.NewLine;
                return false;
            }
        }

        public void restore()
        { 
            try
            {
                // The "local" method reads settings and does not connect to the store.
                CheckPurchasedItems("local");
            }
            catch (Exception exc)
            {
                ruff.shared.ViewModels.ViewModel.Instance()._error += "ViewModel_Droid_Store Exception!" + System.Environment.NewLine + exc.ToString() + System.Environment.NewLine + System.Environment.NewLine;
            }
        }

        public bool isVerificationComplete()
        {
            return _verificationComplete;
        }

        /// <summary>
        /// Answers from the stored plus flag alone: both plus ids map to the same flag, and any
        /// other id gives false. For example, isItemActive("og_ruff_plus") returns whatever
        /// isPlusUser() reports.
        /// </summary>
        public bool isItemActive(string productId)
        {
            switch (productId)
            {
                case _IAP_PLUS:
                    return Settings_Droid.Instance().isPlusUser();
            case _IAP_PLUS_SPECIAL:
                return Settings_Droid.Instance().isPlusUser();
            default:
                    return false;
            }
        }

        /// <summary>
        /// Scans the store's owned in-app purchases for productId and skips any that are still
        /// pending payment. It returns true and sets the plus flag when a matching plus purchase is
        /// found, and false when none matches. When the connection fails or anything throws, it
        /// falls back to the stored plus flag.
        /// </summary>
        public async Task<bool> isItemActive_checkWithGoogle(string productId)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return Settings_Droid.Instance().isPlusUser();
                }

                //check purchases
                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                foreach (var p in purchases)
                {
                    if (p.ProductId == productId && p.State != PurchaseState.PaymentPending)
                    {
                        // A purchase whose token equals the one MakePurchase saved while payment
                        // was pending is finalized here, and the saved token is cleared, so
                        // finalization happens once the payment has gone through.
                        if (Settings_Droid.Instance().PaymentPending() == p.PurchaseToken)
                        {
                            await billing.FinalizePurchaseAsync(p.PurchaseToken);
                            Settings_Droid.Instance().SetPaymentPending(false, "");
                        }

                        // A matching id that is neither plus id hits the default case, and the
                        // loop goes on to the next purchase.
                        switch (productId)
                        {
                            case _IAP_PLUS:
                                Settings_Droid.Instance().SetPlusUser();
                                return true;
                            case _IAP_PLUS_SPECIAL:
                                Settings_Droid.Instance().SetPlusUser();
                                return true;
                            default:
                                break;
                        }
                    }
                }

                return false;
            }
            catch (InAppBillingPurchaseException)
            {
                return Settings_Droid.Instance().isPlusUser();
            }
            catch (Exception exc)
            {
                return Settings_Droid.Instance().isPlusUser();
            }
            finally
            {
                // Runs after every return, including the early return when the connection failed.
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Indexes the list filled by LoadItems, so an index outside the loaded count throws
        /// ArgumentOutOfRangeException; index 0 throws before any successful load.
        /// </summary>
        public InAppBillingProduct GetItemIAP(int number)
        {
            return _products_iaps[number];
        }

        /// <summary>
        /// Runs the chosen check for every product id. A second pass runs when a pending payment
        /// token is still stored after the first pass, for example when that pass did not find and
        /// finalize the purchase. Returns true unless a check throws; the server path records
        /// ownership in settings and does not return it.
        /// </summary>
        public async Task<bool> CheckPurchasedItems(string verificationMethod)
        {
            try
            { 
                foreach(string id in _productIds)
                {
                    if (verificationMethod == "server") { await isItemActive_checkWithGoogle(id); }
                    else { isItemActive(id); } 
                }

                if (Settings_Droid.Instance().PaymentPending() != "")
                {
                    foreach (string id in _productIds)
                    {
                        if (verificationMethod == "server") { await isItemActive_checkWithGoogle(id); }
                        else { isItemActive(id); }
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches store product info once and caches it in _products_iaps, so later calls return
        /// true without connecting. A failed connection or an error returns false and leaves the
        /// cache empty, so the next call tries again.
        /// </summary>
        public async Task<bool> LoadItems()
        {
            if (_products_iaps.Count > 0)
            {
                return true;
            }

            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return false;
                }

                var productIds = _productIds;

                var items = await billing.GetProductInfoAsync(ItemType.InAppPurchase, productIds);
                
                foreach(InAppBillingProduct p in items)
                {
                    _products_iaps.Add(p);
                }

                return true;
            }
            catch (InAppBillingPurchaseException)
            {
                return false;
            }
            catch (Exception exc)
            {
                return false;
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Starts the store purchase flow for productId. A null result returns false. A pending
        /// payment also returns false after saving the token. On success, either plus id sets the
        /// plus flag and restarts the main activity, ids containing "tip" are consumed so they can
        /// be bought again, and the purchase is then finalized.
        /// </summary>
        public async Task<bool> MakePurchase(string productId)
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return false;
                }

                var itemType = ItemType.InAppPurchase;
                var purchase = await billing.PurchaseAsync(productId, itemType, null, null);
                
                if(purchase == null)
                {
                    return false;
                }
                else if (purchase.State == PurchaseState.PaymentPending)
                {
                    // isItemActive_checkWithGoogle compares each purchase against this saved
                    // token, which lets it finalize the purchase after the payment clears.
                    Settings_Droid.Instance().SetPaymentPending(false, purchase.PurchaseToken);
                    return false;
                }
                else
                {
                    string id = purchase.Id;
                    string token = purchase.PurchaseToken;
                    var state = purchase.State;

                    if (productId == _IAP_PLUS || productId == _IAP_PLUS_SPECIAL)
                    {
                        Settings_Droid.Instance().SetPlusUser();
                        Activity_Main.Instance().Restart();
                    }

                    if (productId.Contains("tip"))
                    { 
                        var consumedItem = await billing.ConsumePurchaseAsync(purchase.ProductId, purchase.PurchaseToken);
                    }

                    var finalized = await billing.FinalizePurchaseAsync(purchase.PurchaseToken);

                    return true;
                }
            }
            catch (InAppBillingPurchaseException ex)
            {
                string message = string.Empty;
                // The case labels use the nested PurchaseError enum, which shadows the plugin's
                // enum of the same name inside this class, so both sides are cast to int before
                // they are compared.
                switch ((int)ex.PurchaseError)
                {
                    case (int)PurchaseError.AppStoreUnavailable:
                        message = "Currently the app store seems to be unavailble. Try again later.";
                        break;
                    case (int)PurchaseError.BillingUnavailable:
                        message = "Billing seems to be unavailable, please try again later.";
                        break;
                    case (int)PurchaseError.PaymentInvalid:
                        message = "Payment seems to be invalid, please try again.";
                        break;
                    case (int)PurchaseError.PaymentNotAllowed:
                        message = "Payment does not seem to be enabled/allowed, please try again.";
                        break;
                }

                // After a failed purchase the store is checked again, because the item may already
                // be owned; if that check marks the user as plus, the main activity restarts.
                await CheckPurchasedItems("server");
                if(Settings_Droid.Instance().isPlusUser()) { Activity_Main.Instance().Restart(); }

                return false;
            }
            catch (Exception exc)
            {
                await CheckPurchasedItems("server");
                if (Settings_Droid.Instance().isPlusUser()) { Activity_Main.Instance().Restart(); }

                return false;
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }

        /// <summary>
        /// The case labels in MakePurchase compare these numbers with the plugin's error code cast
        /// to int, so each value decides which plugin error its case matches.
        /// </summary>
        public enum PurchaseError
        {
            BillingUnavailable = 0,
            DeveloperError = 1,
            ItemUnavailable = 2,
            GeneralError = 3,
            UserCancelled = 4,
            AppStoreUnavailable = 5,
            PaymentNotAllowed = 6,
            PaymentInvalid = 7,
            InvalidProduct = 8,
            ProductRequestFailed = 9,
            RestoreFailed = 10,
            ServiceUnavailable = 11
        }
    }
}
