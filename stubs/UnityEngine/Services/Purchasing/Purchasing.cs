// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing stand-in: it answers unpaid (no receipt, purchases fail on a later frame, a restore restores nothing).
// The device store's prices come from a JSON file that the host names (UnityPurchasing.pricesFile).
// Only test code may set StandardPurchasingModule.testPaid (internal, seen by the tests alone), to have purchases succeed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable = 1, Subscription = 2 }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable }
    public enum InitializationFailureReason { }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        /// <summary>Stand-in only, for test code: purchases succeed (with a receipt) while this is set. Off by default; a reset turns it off; nothing else sets it.</summary>
        internal static bool testPaid;

        static StandardPurchasingModule() { EngineHost.Resetting += () => testPaid = false; }

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ConfigurationBuilder
    {
        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveWhere(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string priceString, string currencyCode)
        {
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get { return ""; } }
        public string localizedDescription { get { return ""; } }
        public string isoCurrencyCode { get; private set; }
    }

    public class Product
    {
        internal DateTime purchaseDate;

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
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
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IGooglePlayStoreExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public static class UnityPurchasing
    {
        /// <summary>Stand-in only: the device store's prices, a JSON file of {"product id": {"price": "$1.99", "currency": "USD"}};
        /// a product it does not list has an empty price. None unless the host sets it; a reset clears it.</summary>
        public static string pricesFile;

        static UnityPurchasing() { EngineHost.Resetting += () => pricesFile = null; }

        /// <summary>The store answers on the next frame with the products and their prices, none of them owned.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var prices = pricesFile != null && File.Exists(pricesFile) ? JObject.Parse(File.ReadAllText(pricesFile)) : new JObject();
            var store = new StandInStore(listener, builder.products.Select(d => new Product(d,
                new ProductMetadata((string)prices[d.id]?["price"] ?? "", (string)prices[d.id]?["currency"] ?? ""))).ToArray());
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

        /// <summary>Unpaid: fails with PurchasingUnavailable on the next frame. With testPaid the product gets a receipt and ProcessPurchase is called.</summary>
        public void InitiatePurchase(string productId)
        {
            Debug.Log("Purchasing: InitiatePurchase " + productId);
            var product = products.WithID(productId);
            if (product == null)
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
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\"}";
                Debug.Log("Purchasing: " + product.definition.id + " bought (test)");
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        /// <summary>Nothing is owned, so nothing is restored; the callback reports success on the next frame.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Purchasing: RestoreTransactions (nothing to restore)");
            EngineHost.After(1, () => callback?.Invoke(true));
        }
    }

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
            return new SubscriptionInfo(product.purchaseDate.AddMonths(1));
        }
    }

    public class SubscriptionInfo
    {
        private readonly DateTime expireDate;

        /// <summary>A test subscription bought in this run lasts one month.</summary>
        public SubscriptionInfo(DateTime expireDate) { this.expireDate = expireDate; }

        public DateTime getExpireDate() { return expireDate; }
    }
}
