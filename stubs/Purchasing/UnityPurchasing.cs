// Stand-in for UnityEngine.Purchasing (Unity IAP): a store that answers every purchase unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products[id] = new Product(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static Store store;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            store = new Store(listener, builder.products);
            // Unity IAP calls OnInitialized later, once the store has answered. This stub calls it
            // at once, before Initialize returns.
            listener.OnInitialized(store, store);
        }

        /// <summary>
        /// For tests: the store reports a paid purchase of the product to the initialized
        /// listener, as if the user had paid.
        /// </summary>
        public static PurchaseProcessingResult ReportPurchaseForTest(string productId)
        {
            Product p = store.Find(productId);
            p.receipt = "{\"Store\":\"test\",\"TransactionID\":\"" + Guid.NewGuid() + "\"}";
            return store.listener.ProcessPurchase(new PurchaseEventArgs(p));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal readonly IStoreListener listener;
            readonly Dictionary<string, Product> products;

            internal Store(IStoreListener listener, Dictionary<string, Product> products)
            {
                this.listener = listener;
                this.products = products;
            }

            internal Product Find(string id)
            {
                Product p;
                if (!products.TryGetValue(id, out p))
                    p = new Product(new ProductDefinition(id, ProductType.Consumable));
                return p;
            }

            /// <summary>
            /// The failure reaches the listener inside this call, whereas Unity IAP reports a
            /// purchase's outcome later.
            /// </summary>
            public void InitiatePurchase(string productId)
            {
                // Nobody pays here: every purchase fails.
                listener.OnPurchaseFailed(Find(productId), PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            /// <summary>
            /// The callback runs at once with false, and nothing is restored.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                callback(false);
            }
        }
    }
}
