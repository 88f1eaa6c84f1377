// Stand-in for Unity IAP (UnityEngine.Purchasing): the store initialises with the products the game
// defines and answers every purchase as unpaid (the purchase fails). Only the tests can switch it to paid
// (Store.Paid, internal). Results arrive on the next frame, as from a real store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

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
        void InitiatePurchase(Product product);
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

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] modules) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId => id;
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString => "";
        public string localizedTitle => "";
        public string isoCurrencyCode => "USD";
        public decimal localizedPrice => 0;
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase => true;
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product[] all => list.ToArray();
        public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (var d in builder.products) store.products.list.Add(new Product { definition = d });
            Engine.Write("[store] initialising with " + builder.products.Count + " products");
            Engine.Later(() => listener.OnInitialized(store, store));
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>Test switch: purchases succeed. Nothing outside the tests sets it.</summary>
        internal static bool Paid;
        readonly IStoreListener listener;
        public ProductCollection products { get; } = new ProductCollection();

        static Store()
        {
            Engine.Resetting += () => Paid = false;
        }

        public Store(IStoreListener listener) { this.listener = listener; }

        public void InitiatePurchase(Product product)
        {
            Engine.Write("[store] purchase " + product.definition.id + (Paid ? ": paid" : ": unpaid, declined"));
            if (!Paid)
            {
                Engine.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            var transaction = Guid.NewGuid().ToString("N");
            var payload = Newtonsoft.Json.JsonConvert.SerializeObject(new { json = "{\"productId\":\"" + product.definition.id + "\",\"orderId\":\"" + transaction + "\"}", signature = "" });
            var bought = new Product { definition = product.definition, transactionID = transaction, receipt = Newtonsoft.Json.JsonConvert.SerializeObject(new { Store = "GooglePlay", Payload = payload }) };
            Engine.Later(() => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = bought }));
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
        public void RestoreTransactions(Action<bool> callback) => Engine.Later(() => callback(true));
    }
}
