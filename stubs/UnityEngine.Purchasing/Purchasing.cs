// Stand-in for Unity IAP, the phone's billing service, which is not rebuilt. It answers unpaid: initialisation
// succeeds with the products the app added, none of them with a receipt, and every purchase fails as cancelled
// by the user. Only a test's own call (GrantForTest) gives a product a receipt.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// The price stays an empty string here, while the real store fills in a localized price
        /// once initialisation completes.
        /// </summary>
        public string localizedPriceString { get; internal set; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public string receipt => UnityPurchasing.receipts.TryGetValue(definition.id, out string r) ? r : null;
        public bool hasReceipt => receipt != null;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        internal static readonly Dictionary<string, string> receipts = new Dictionary<string, string>();
        static StoreController current;

        /// <summary>
        /// The listener is called back before Initialize returns, while real Unity IAP answers
        /// asynchronously once the store replies, so state set after the call is not yet there
        /// during OnInitialized.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            current = new StoreController(listener);
            current.products.all.AddRange(builder.products.Select(d => new Product { definition = d }));
            listener.OnInitialized(current, new ExtensionProvider());
        }

        // For tests only: the store reports the product as bought and hands the purchase to the app.
        public static void GrantForTest(string productId)
        {
            receipts[productId] = "{\"Store\":\"test\",\"Payload\":\"" + productId + "\"}";
            Product p = current?.products.WithID(productId);
            // The value ProcessPurchase returns is ignored here, so Pending keeps no transaction
            // open, as it would in Unity IAP.
            if (p != null) current.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
        }

        // For tests only: the product is no longer bought.
        public static void RevokeForTest(string productId) => receipts.Remove(productId);

        sealed class ExtensionProvider : IExtensionProvider { }

        sealed class StoreController : IStoreController
        {
            internal readonly IStoreListener listener;
            public StoreController(IStoreListener listener) { this.listener = listener; }
            public ProductCollection products { get; } = new ProductCollection();
            public void InitiatePurchase(string productId)
            {
                Debug.Log("[Billing] purchase of " + productId + " cancelled");
                listener.OnPurchaseFailed(products.WithID(productId), PurchaseFailureReason.UserCancelled);
            }
        }
    }
}

namespace UnityEngine.Analytics
{
    // Stand-in for Unity Analytics: each event is written to standard output.
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("[UnityAnalytics] " + customEventName + " " + string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(kv => kv.Key + "=" + kv.Value)));
            return AnalyticsResult.Ok;
        }
    }
}
