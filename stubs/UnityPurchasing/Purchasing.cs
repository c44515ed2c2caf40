// Stand-in for the billing SDK (UnityEngine.Purchasing): a store that lists the added products and answers every purchase unpaid; only code (a test) can hand a listener a paid purchase.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    // Store name -> that store's product id.
    public class IDs : IEnumerable
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                ids[store] = id;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The type and storeIDs arguments are ignored and each product starts with no receipt,
            // so hasReceipt is false until a Product is built with one directly.
            products.Add(new Product(id, null));
            return this;
        }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string localizedPriceString { get; private set; }

        internal ProductMetadata(string id)
        {
            // Title, description and price are made from the id, where the real SDK fills them
            // from the store's listing.
            localizedTitle = id;
            localizedDescription = "Description of " + id;
            localizedPriceString = "Price of " + id;
        }
    }

    public class Product
    {
        internal readonly string id;

        public Product(string id, string receipt)
        {
            this.id = id;
            this.receipt = receipt;
            metadata = new ProductMetadata(id);
        }

        public ProductMetadata metadata { get; private set; }
        public string receipt { get; private set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> all;

        internal ProductCollection(List<Product> all)
        {
            this.all = all;
        }

        public Product WithID(string id) { return all.FirstOrDefault(product => product.id == id); }
    }

    public static class UnityPurchasing
    {
        // OnInitialized on the next frame, with every added product.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Host.Log("[Purchasing] Initialize " + string.Join(",", builder.products.Select(product => product.id)));
            StoreController controller = new StoreController(listener, new ProductCollection(builder.products));
            Host.Post(() => listener.OnInitialized(controller, controller));
        }
    }

    internal class StoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener listener;

        public StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        // Nothing is paid here: the purchase fails on the next frame.
        public void InitiatePurchase(string productId)
        {
            Host.Log("[Purchasing] InitiatePurchase " + productId + ": declined");
            Product product = products.WithID(productId);
            Host.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            // Only logs, while the real controller finishes the pending transaction with the
            // store.
            Host.Log("[Purchasing] ConfirmPendingPurchase " + product.id);
        }
    }
}
