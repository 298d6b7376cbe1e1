// Engine stand-in (not Unity): the billing service. It initializes with the products asked for; a purchase answers
// unpaid (OnPurchaseFailed) unless a test's own call has set Store.ApproveNextPurchase. No start, setting or player
// command sets it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum ProductType { Consumable = 0 }
    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        /// <summary>
        /// Every product is always purchasable here, unlike Unity, where this depends on the store.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return receipt is not null; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
        public Product[] all { get { return list.ToArray(); } }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public abstract class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (var id in builder.ids)
                store.products.list.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } });
            // OnInitialized is called at once, inside Initialize, unlike Unity, which reports
            // initialization asynchronously.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The stand-in store: it takes no payment.</summary>
    public sealed class Store : IStoreController, IExtensionProvider
    {
        /// <summary>Set only by a test's own call: the next purchase is approved with a receipt.</summary>
        internal static bool ApproveNextPurchase;
        /// <summary>Purchases confirmed as finished, by transaction id.</summary>
        public static readonly List<string> Confirmed = new List<string>();
        readonly IStoreListener listener;

        internal Store(IStoreListener listener) { this.listener = listener; }

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(Product product)
        {
            if (!ApproveNextPurchase)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            ApproveNextPurchase = false;
            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public void ConfirmPendingPurchase(Product product) { Confirmed.Add(product.transactionID); }

        /// <summary>
        /// Gives null for every extension, unlike Unity, which returns the store's extension
        /// object.
        /// </summary>
        public T GetExtension<T>() where T : IStoreExtension { return default; }
    }
}
