// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing stand-in: it answers unpaid (no receipt, purchases fail on a later frame, a restore restores nothing).
// Only test code may set StandardPurchasingModule.testPaid, to have purchases succeed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        /// <summary>Stand-in only, for test code: purchases succeed (with a receipt) while this is set. Off by default; a reset turns it off; nothing else sets it.</summary>
        public static bool testPaid;

        static StandardPurchasingModule() { EngineHost.Resetting += () => testPaid = false; }

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    /// <summary>Store-specific ids of a product, by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }

        /// <summary>The Google Play id is the store-specific one when given.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            var store = storeIDs?.FirstOrDefault(p => p.Key == "GooglePlay").Value ?? id;
            products.RemoveWhere(p => p.id == id);
            products.Add(new ProductDefinition(id, store, type));
            return this;
        }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal DateTime purchaseDate;

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata("", "", "", "", 0m);
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] products;
        internal ProductCollection(Product[] products) { this.products = products; }

        public Product[] all { get { return products; } }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
        public Product WithStoreSpecificID(string id) { return products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(string productId, string payload);
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IGooglePlayStoreExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public static class UnityPurchasing
    {
        /// <summary>The store answers on the next frame with the products, none of them owned.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.products.Select(d => new Product(d)).ToArray());
            Debug.Log("UnityPurchasing.Initialize: " + store.products.all.Length + " products");
            EngineHost.After(1, () => listener.OnInitialized(store, store));
        }
    }

    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
    {
        private readonly IStoreListener listener;
        private Product purchasing;

        internal StandInStore(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product) { InitiatePurchase(product, ""); }
        public void InitiatePurchase(string productId) { InitiatePurchase(productId, ""); }
        public void InitiatePurchase(string productId, string payload) { InitiatePurchase(products.WithID(productId), payload); }

        /// <summary>Unpaid: fails with PurchasingUnavailable on the next frame. With testPaid the product gets a receipt and ProcessPurchase is called.</summary>
        public void InitiatePurchase(Product product, string payload)
        {
            Debug.Log("Purchasing: InitiatePurchase " + product?.definition.id);
            if (product == null || !products.all.Contains(product))
            {
                EngineHost.After(1, () => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (purchasing != null)
            {
                EngineHost.After(1, () => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            purchasing = product;
            EngineHost.After(1, () =>
            {
                purchasing = null;
                if (!StandardPurchasingModule.testPaid)
                {
                    Debug.Log("Purchasing: " + product.definition.id + " failed: PurchasingUnavailable");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                product.transactionID = Guid.NewGuid().ToString("N");
                product.purchaseDate = DateTime.UtcNow;
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + payload + "\"}";
                Debug.Log("Purchasing: " + product.definition.id + " bought (test)");
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public void ConfirmPendingPurchase(Product product) { Debug.Log("Purchasing: ConfirmPendingPurchase " + product?.definition.id); }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        /// <summary>Nothing is owned, so nothing is restored; the callback reports success on the next frame.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Purchasing: RestoreTransactions (nothing to restore)");
            EngineHost.After(1, () => callback?.Invoke(true));
        }
    }

    public enum Result { True, False, Unsupported }

    public class NullReceiptException : Exception { public NullReceiptException() : base("The product has no receipt.") { } }
    public class StoreSubscriptionInfoNotSupportedException : Exception { public StoreSubscriptionInfoNotSupportedException(string message) : base(message) { } }

    public class SubscriptionManager
    {
        private readonly Product product;

        public SubscriptionManager(Product product, string intro_json) { this.product = product; }

        /// <summary>Throws as Unity IAP does for a product with no receipt (always so when unpaid) or one that is no subscription.</summary>
        public SubscriptionInfo getSubscriptionInfo()
        {
            if (!product.hasReceipt) throw new NullReceiptException();
            if (product.definition.type != ProductType.Subscription)
                throw new StoreSubscriptionInfoNotSupportedException(product.definition.id + " is not a subscription.");
            return new SubscriptionInfo(product.definition.id, product.purchaseDate, product.purchaseDate.AddMonths(1));
        }
    }

    public class SubscriptionInfo
    {
        private readonly string productId;
        private readonly DateTime purchaseDate, expireDate;

        /// <summary>A test subscription bought in this run lasts one month.</summary>
        public SubscriptionInfo(string productId, DateTime purchaseDate, DateTime expireDate)
        {
            this.productId = productId;
            this.purchaseDate = purchaseDate;
            this.expireDate = expireDate;
        }

        public string getProductId() { return productId; }
        public DateTime getPurchaseDate() { return purchaseDate; }
        public DateTime getExpireDate() { return expireDate; }
        public Result isSubscribed() { return DateTime.UtcNow < expireDate ? Result.True : Result.False; }
        public Result isExpired() { return DateTime.UtcNow < expireDate ? Result.False : Result.True; }
        public Result isCancelled() { return Result.False; }
        public Result isFreeTrial() { return Result.False; }
        public Result isAutoRenewing() { return Result.True; }
        public TimeSpan getRemainingTime() { var left = expireDate - DateTime.UtcNow; return left > TimeSpan.Zero ? left : TimeSpan.Zero; }
    }
}
