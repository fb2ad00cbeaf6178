// Stands in for Unity IAP (UnityEngine.Purchasing): the product types and the store API that the
// game's IAPControl calls. The store behind it is FakeStore.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined }

    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        /// <summary>
        /// Internal here, so only this stub builds definitions; in Unity IAP this constructor is
        /// public.
        /// </summary>
        internal ProductDefinition(string _id, ProductType _type) { id = _id; type = _type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        internal ProductMetadata(string _price) { localizedPriceString = _price; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        internal string receipt;
        public bool hasReceipt => receipt != null;
        internal Product(ProductDefinition _definition, ProductMetadata _metadata) { definition = _definition; metadata = _metadata; }
    }

    public class ProductCollection
    {
        public Product[] all { get; }
        internal ProductCollection(Product[] _all) { all = _all; }
        public Product WithID(string _id) => Array.Find(all, p => p.definition.id == _id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product _product) { purchasedProduct = _product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController _controller, IExtensionProvider _extensions);
        void OnInitializeFailed(InitializationFailureReason _reason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _e);
        void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product _product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> _callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    /// <summary>A product's id in each store (store name -> id).</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string _id, params string[] _stores) { foreach (string store in _stores) ids[store] = _id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored and every call returns a new empty builder; in Unity IAP
        /// the builder takes its store configuration from the module.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule _module) => new ConfigurationBuilder();

        /// <summary>The fake store sells under the game's own ids; the per-store ids are accepted and not used.</summary>
        public ConfigurationBuilder AddProduct(string _id, ProductType _type, IDs _storeIDs)
        {
            products.Add(new ProductDefinition(_id, _type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Connects to the store; the listener hears the outcome on a later frame.</summary>
        public static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder) => FakeStore.Initialize(_listener, _builder);
    }
}
