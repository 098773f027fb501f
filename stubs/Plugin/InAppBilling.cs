// Stand-in for Plugin.InAppBilling: the store's billing as this device's user meets it. It connects, lists the
// products asked for, finds no purchases, and a purchase does not go through (the user leaves the payment sheet,
// which the plugin reports as UserCancelled). Only a test may record a purchase (Stubs.Billing.AddPurchase).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase, Subscription }

    public enum PurchaseState { Purchased, Canceled, Purchasing, Failed, Restored, Deferred, FreeTrial, PaymentPending, Unknown }

    public enum PurchaseError
    {
        BillingUnavailable, DeveloperError, ItemUnavailable, GeneralError, UserCancelled, AppStoreUnavailable, PaymentNotAllowed,
        PaymentInvalid, InvalidProduct, ProductRequestFailed, RestoreFailed, ServiceUnavailable, AlreadyOwned, NotOwned
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
        public long MicrosPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public bool? IsAcknowledged { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message = null) : base(message ?? error.ToString()) { PurchaseError = error; }
        public PurchaseError PurchaseError { get; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null);
        Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier);
        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new Stubs.Billing();
    }
}

namespace Stubs
{
    using Plugin.InAppBilling;

    /// <summary>The device's store account for this app (per data folder, i.e. per install).</summary>
    public sealed class Billing : IInAppBilling
    {
        static readonly Dictionary<string, List<InAppBillingPurchase>> _purchases = new Dictionary<string, List<InAppBillingPurchase>>();
        static List<InAppBillingPurchase> Purchases => _purchases.TryGetValue(Device.DataFolder ?? "", out var p) ? p : _purchases[Device.DataFolder ?? ""] = new List<InAppBillingPurchase>();
        bool _connected;

        /// <summary>FOR TESTS ONLY: records that the user bought the product (nothing in the app or host calls this).</summary>
        public static InAppBillingPurchase AddPurchase(string productId, PurchaseState state = PurchaseState.Purchased, string token = null)
        {
            var p = new InAppBillingPurchase { Id = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 16), ProductId = productId, PurchaseToken = token ?? Guid.NewGuid().ToString("N"), State = state, TransactionDateUtc = DateTime.UtcNow, IsAcknowledged = false };
            Purchases.Add(p);
            return p;
        }

        /// <summary>The answer of a store call: its result, or its failure as a faulted task.</summary>
        Task<T> Call<T>(Func<T> f)
        {
            try
            {
                if (!_connected) throw new InAppBillingPurchaseException(PurchaseError.ServiceUnavailable, "You are not connected to the Google Play App store.");
                return Task.FromResult(f());
            }
            catch (Exception e) { return Task.FromException<T>(e); }
        }

        /// <summary>
        /// Always reports success without a store handshake; the plugin's ConnectAsync returns
        /// false when the billing service cannot be set up.
        /// </summary>
        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) { _connected = true; return Task.FromResult(true); }
        public Task DisconnectAsync() { _connected = false; return Task.CompletedTask; }

        /// <summary>
        /// Returns a product for every id asked, named by its id, at a fixed $0.99 (990000 micros);
        /// the plugin returns only products the store knows, with their real listing.
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
            => Call<IEnumerable<InAppBillingProduct>>(() => productIds.Select(id => new InAppBillingProduct
            { ProductId = id, Name = id, Description = id, LocalizedPrice = "$0.99", CurrencyCode = "USD", MicrosPrice = 990000 }).ToList());

        /// <summary>
        /// Subscriptions always come back empty here, unlike the plugin, which lists the account's
        /// owned subscriptions.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
            => Call<IEnumerable<InAppBillingPurchase>>(() => itemType == ItemType.InAppPurchase ? Purchases.ToList() : new List<InAppBillingPurchase>());

        /// <summary>The payment sheet opens and the user leaves it without paying.</summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null)
            => Call<InAppBillingPurchase>(() => throw new InAppBillingPurchaseException(
                Purchases.Any(p => p.ProductId == productId && itemType == ItemType.InAppPurchase) ? PurchaseError.AlreadyOwned : PurchaseError.UserCancelled));

        /// <summary>
        /// True only when a recorded purchase matches both the product id and the token; that
        /// purchase is then removed.
        /// </summary>
        public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier)
            => Call(() => Purchases.RemoveAll(p => p.ProductId == productId && p.PurchaseToken == transactionIdentifier) > 0);

        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
            => Call<IEnumerable<(string, bool)>>(() => transactionIdentifier.Select(t =>
            {
                var p = Purchases.FirstOrDefault(x => x.PurchaseToken == t);
                if (p != null) p.IsAcknowledged = true;
                return (t, p != null);
            }).ToList());
    }
}
