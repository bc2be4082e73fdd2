// Stand-in for Unity IAP: a store that lists the configured products unpaid and answers every purchase as unavailable.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        /// <summary>
        /// The product type is ignored, whereas Unity keeps it in the definition's type property.
        /// </summary>
        public ProductDefinition(string id, ProductType type) { this.id = storeSpecificId = id; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; private set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public Product(ProductDefinition definition, bool availableToPurchase, string receipt)
        {
            this.definition = definition;
            this.availableToPurchase = availableToPurchase;
            this.receipt = receipt;
        }
    }

    public class ProductCollection
    {
        readonly Product[] products;
        public ProductCollection(Product[] products) { this.products = products; }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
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

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        class Store : IStoreController, IExtensionProvider
        {
            internal IStoreListener listener;
            public ProductCollection products { get; internal set; }
            public void InitiatePurchase(Product product)
            {
                NextFrame.Add(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
            }
            /// <summary>
            /// Every extension comes back as null, IAppleExtensions included, whereas Unity IAP
            /// returns an implementation for the extensions the current store supports.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension { return default(T); }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = new ProductCollection(builder.products.Select(d => new Product(d, true, null)).ToArray()) };
            NextFrame.Add(() => listener.OnInitialized(store, store));
        }
    }
}
