// Stand-in for the store (UnityEngine.Purchasing). Prices come from its own small catalogue. A
// purchase answers unpaid; only a test's own call to TestPayNextPurchase makes the next one paid.
// Restoring finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
    }

    public class ProductCollection
    {
        internal List<Product> list = new List<Product>();
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        internal static bool paysNext;

        // for tests only: the next purchase is paid
        public static void TestPayNextPurchase() { paysNext = true; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            store.products.list = builder.products.Select(d => new Product { definition = d, metadata = new ProductMetadata { localizedPriceString = Store.Price(d.id) } }).ToList();
            // Initialization finishes at once here and never fails; the store's own initialization
            // is asynchronous and can end in the listener's OnInitializeFailed, which this
            // interface lacks.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            static readonly Dictionary<string, string> catalogue = new Dictionary<string, string>
            {
                ["tank_free"] = "$0.00", ["tank_silv"] = "$1.99", ["tank_gold"] = "$4.99"
            };

            public IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            // camouflages cost the same
            public static string Price(string id) { return catalogue.TryGetValue(id, out string price) ? price : "$0.99"; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null) { listener.OnPurchaseFailed(new Product { definition = new ProductDefinition { id = productId } }, PurchaseFailureReason.ProductUnavailable); return; }
                if (!paysNext) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                paysNext = false;
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            public void RestoreTransactions(Action<bool> callback) { callback(true); }
        }
    }
}
