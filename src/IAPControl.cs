using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Wraps Unity IAP: initializes the store with the game's products, buys, restores and reads the
/// localized prices. IapInitializer starts the initialization.
/// </summary>
public class IAPControl : MonoBehaviour, IStoreListener {

	/// <summary>
	/// One product to request: its type, the game's id and its id in each store.
	/// </summary>
	public class ProductRequestInfo {
		public ProductType type;
		public string id;
		public string googleId;
		public string appleId;
	}

	private IStoreController storeController;
	private IExtensionProvider extensionProvider;
	private bool initializing;
	private Action<List<Product>> onInitialized;
	private Action<Product> onProcessPurchase;
	private Action<bool> onRestore;
	private string purchasingId;
	private Action<string> onPurchaseSuccess;

	public static ProductRequestInfo CreateProductRequestInfo(ProductType _type, string _id, string _googleId, string _appleId) {
		ProductRequestInfo info = new ProductRequestInfo();
		info.type = _type;
		info.id = _id;
		info.googleId = _googleId;
		info.appleId = _appleId;
		return info;
	}

	public bool IsInitialized() {
		return null != storeController && null != extensionProvider;
	}

	public bool IsInitializing() {
		return initializing;
	}

	/// <summary>
	/// Asks the store for the products. Once it comes up, onInitialized always gets every product,
	/// so the caller learns the receipts.
	/// </summary>
	public void Init(List<ProductRequestInfo> _infos, Action<List<Product>> _onInitialized, Action<Product> _onProcessPurchase, Action<bool> _onRestore) {
		onInitialized = _onInitialized;
		onProcessPurchase = _onProcessPurchase;
		onRestore = _onRestore;

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		for (int i = 0; i < _infos.Count; ++i) {
			builder.AddProduct(_infos[i].id, _infos[i].type, new IDs {
				{ _infos[i].googleId, GooglePlay.Name },
				{ _infos[i].appleId, AppleAppStore.Name }
			});
		}
		initializing = true;
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// onSuccess gets the product id once the store has processed the purchase. A failed or
	/// declined purchase is only logged; callers show nothing for it.
	/// </summary>
	public void Purchase(string _id, Action<string> _onSuccess) {
		Product product = IsInitialized() ? storeController.products.WithID(_id) : null;
		if (null == product) {
			Debug.Log("[IAP] cannot purchase " + _id);
			return;
		}
		purchasingId = _id;
		onPurchaseSuccess = _onSuccess;
		storeController.InitiatePurchase(product);
	}

	public void RestorePurchases() {
		if (!IsInitialized()) {
			return;
		}
		extensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((bool _result) => {
			onRestore(_result);
		});
	}

	/// <summary>
	/// Empty until the store is initialized or for an unknown id; price labels keep their text then.
	/// </summary>
	public string GetLocalizedPrice(string _id) {
		Product product = IsInitialized() ? storeController.products.WithID(_id) : null;
		return null == product ? string.Empty : product.metadata.localizedPriceString;
	}

	public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions) {
		initializing = false;
		storeController = _controller;
		extensionProvider = _extensions;
		onInitialized(new List<Product>(_controller.products.all));
	}

	public void OnInitializeFailed(InitializationFailureReason _reason) {
		initializing = false;
		Debug.Log("[IAP] initialize failed: " + _reason);
	}

	/// <summary>
	/// Restored purchases come through here too; only the product being bought calls onSuccess.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _e) {
		Product product = _e.purchasedProduct;
		onProcessPurchase(product);
		if (product.definition.id == purchasingId) {
			Action<string> onSuccess = onPurchaseSuccess;
			purchasingId = null;
			onPurchaseSuccess = null;
			onSuccess(product.definition.id);
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason) {
		Debug.Log("[IAP] purchase failed: " + _product.definition.id + " " + _reason);
		if (_product.definition.id == purchasingId) {
			purchasingId = null;
			onPurchaseSuccess = null;
		}
	}
}
