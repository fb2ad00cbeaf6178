// Stands in for the billing store behind Unity IAP. It answers unpaid: every purchase is declined,
// no product has a receipt and a restore finds nothing. It has no catalogue, so no product has a
// price. Only a test's own in-process call to ApprovePurchasesForTest makes it approve purchases.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static bool approve;
        // Products bought while approving; non-consumables and subscriptions among them are owned.
        static readonly List<Product> bought = new List<Product>();

        readonly IStoreListener listener;
        public ProductCollection products { get; }

        /// <summary>
        /// The only way to make purchases succeed. false returns to unpaid and drops every receipt.
        /// </summary>
        public static void ApprovePurchasesForTest(bool _approve)
        {
            approve = _approve;
            if (!_approve)
            {
                bought.ForEach(p => p.receipt = null);
                bought.Clear();
            }
        }

        FakeStore(IStoreListener _listener, ConfigurationBuilder _builder)
        {
            listener = _listener;
            products = new ProductCollection(_builder.products.ConvertAll(d => new Product(d, new ProductMetadata(""))).ToArray());
            foreach (Product p in products.all)
            {
                if (IsOwned(p.definition.id))
                {
                    Give(p);
                }
            }
        }

        internal static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder)
        {
            FakeStore store = new FakeStore(_listener, _builder);
            Later(() => {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Debug.Log("[FakeStore] initialize failed: no network");
                    _listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                    return;
                }
                Debug.Log("[FakeStore] initialized with " + store.products.all.Length + " products");
                _listener.OnInitialized(store, store);
            });
        }

        public void InitiatePurchase(Product _product)
        {
            bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
            bool ok = approve && reachable;
            Debug.Log("[FakeStore] purchase " + _product.definition.id + (ok ? ": approved" : ": declined"));
            Later(() => {
                if (!ok)
                {
                    listener.OnPurchaseFailed(_product, reachable ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                Give(_product);
                listener.ProcessPurchase(new PurchaseEventArgs(_product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        /// <summary>Replays every owned product through ProcessPurchase, then reports success.</summary>
        public void RestoreTransactions(Action<bool> _callback)
        {
            Later(() => {
                Product[] owned = Array.FindAll(products.all, p => IsOwned(p.definition.id));
                Debug.Log("[FakeStore] restore: " + owned.Length + " purchases");
                foreach (Product p in owned)
                {
                    listener.ProcessPurchase(new PurchaseEventArgs(p));
                }
                _callback(true);
            });
        }

        static bool IsOwned(string _id) => bought.Exists(p => p.definition.id == _id && p.definition.type != ProductType.Consumable);

        static void Give(Product _product)
        {
            _product.receipt = "{\"Store\":\"FakeStore\",\"TransactionID\":\"" + Guid.NewGuid() + "\"}";
            bought.Add(_product);
        }

        /// <summary>Runs a store answer on the next frame, as the real store answers asynchronously.</summary>
        static void Later(Action _answer) => LaterFrames.Run("FakeStore", _answer);
    }
}
