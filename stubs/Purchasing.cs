// Stand-in for Unity IAP (UnityEngine.Purchasing): no real store. Products and their price strings come
// from this stand-in's own price list; Initialize answers OnInitialized one frame later (OnInitializeFailed
// when no product was added). Every purchase is answered unpaid (OnPurchaseFailed, PaymentDeclined) a few
// frames later, unless a test's own call StubStore.SetPays(true) makes it pay (ProcessPurchase).
using System.Collections.Generic;
using UnityEngine.Advertisements;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();
        public Product WithID(string id) { Product p; return id != null && byId.TryGetValue(id, out p) ? p : null; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, ProductType> products = new Dictionary<string, ProductType>();
        /// <summary>
        /// The module argument is ignored and a new empty builder is returned; in Unity IAP the
        /// module given here supplies the store that the built configuration uses.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products[id] = type; return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StubStore.Controller(listener);
            foreach (var kv in builder.products)
                controller.products.byId[kv.Key] = new Product
                {
                    definition = new ProductDefinition { id = kv.Key, type = kv.Value },
                    metadata = new ProductMetadata { localizedPriceString = StubStore.PriceOf(kv.Key) }
                };
            StubLater.Run(1, () =>
            {
                if (controller.products.byId.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(controller, controller);
            });
        }
    }

    /// <summary>The stand-in's own store (not Unity API): its price list and whether purchases are paid.</summary>
    public static class StubStore
    {
        static bool pays;
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>
        {
            { "boostundo", "$0.99" },
            { "unlimitedundo", "$2.99" },
        };
        const string DefaultPrice = "$0.99";

        /// <summary>Test hook: true makes the next purchases paid; false (the default) declines them.</summary>
        public static void SetPays(bool value) { pays = value; }

        internal static string PriceOf(string id) { string p; return prices.TryGetValue(id, out p) ? p : DefaultPrice; }

        internal sealed class Controller : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            readonly ProductCollection collection = new ProductCollection();
            Product pending;

            internal Controller(IStoreListener l) { listener = l; }

            public ProductCollection products { get { return collection; } }

            public void InitiatePurchase(Product product)
            {
                if (product == null || collection.WithID(product.definition.id) != product)
                {
                    StubLater.Run(1, () => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                if (pending != null)
                {
                    StubLater.Run(1, () => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }
                pending = product;
                Debug.Log("Store: purchase " + product.definition.id + " " + product.metadata.localizedPriceString);
                bool paid = pays;
                StubLater.Run(3, () =>
                {
                    pending = null;
                    Debug.Log("Store: " + product.definition.id + (paid ? " paid" : " declined"));
                    // The PurchaseProcessingResult that ProcessPurchase returns is dropped, so
                    // Pending ends the purchase just as Complete does. Unity IAP instead keeps a
                    // Pending transaction open and hands it to ProcessPurchase again on a later
                    // start until it is confirmed.
                    if (paid) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }
        }
    }
}
