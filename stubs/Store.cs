// Stand-in for Unity's in-app purchasing: initialization succeeds with the configured products; a
// purchase answers unpaid (OnPurchaseFailed) unless a test's own call has set the store to pay, and
// then ProcessPurchase is called. The store's answers go to the log.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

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

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class IDs : IEnumerable
    {
        /// <summary>
        /// The store-specific IDs are dropped and enumerate as empty here, unlike Unity IAP, which
        /// keeps each id with its store name.
        /// </summary>
        public void Add(string id, string store) { }
        public IEnumerator GetEnumerator() { yield break; }
    }

    public class Product
    {
        public string id { get; internal set; }
    }

    public class PurchaseEventArgs { }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new Product { id = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Set by a test's own call only: the store then takes the payment.</summary>
        public static bool paysForTests;

        /// <summary>
        /// Initialization succeeds inside this call and never reaches OnInitializeFailed, whereas
        /// Unity IAP finishes it asynchronously and can fail.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) =>
            listener.OnInitialized(new Controller(listener, builder.products), new Extensions());

        class Extensions : IExtensionProvider { }

        class Controller : IStoreController
        {
            readonly IStoreListener listener;
            readonly List<Product> products;

            public Controller(IStoreListener listener, List<Product> products) { this.listener = listener; this.products = products; }

            public void InitiatePurchase(string productId)
            {
                var product = products.FirstOrDefault(p => p.id == productId);
                if (product == null)
                {
                    HostLog.Write("store: no product " + productId);
                    listener.OnPurchaseFailed(new Product { id = productId }, PurchaseFailureReason.ProductUnavailable);
                }
                else if (!paysForTests)
                {
                    HostLog.Write("store: purchase of " + productId + " not paid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    HostLog.Write("store: purchase of " + productId + " paid");
                    // The event args carry no purchased product here, unlike Unity IAP, where the
                    // listener reads the bought product from them.
                    listener.ProcessPurchase(new PurchaseEventArgs());
                }
            }
        }
    }
}
