using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Starts the store initialization of IAPControl. With retry it starts it again after every
/// failure until the store is ready or StopIapInitializer is called; without, it tries once.
/// </summary>
public class IapInitializer : MonoBehaviour {

	private readonly float RETRY_DELAY = 5f;

	private Coroutine initializer;

	/// <summary>
	/// Does nothing while the store is already initialized, so the products are reported only once.
	/// </summary>
	public void StartIapInitializer(IAPControl _iapControl, List<IAPControl.ProductRequestInfo> _infos, Action<List<Product>> _onInitialized, Action<Product> _onProcessPurchase, Action<bool> _onRestore, bool _retry) {
		StopIapInitializer();
		initializer = StartCoroutine(Initialize(_iapControl, _infos, _onInitialized, _onProcessPurchase, _onRestore, _retry));
	}

	/// <summary>
	/// Stops retrying. An initialization already asked for still reports when the store answers.
	/// </summary>
	public void StopIapInitializer() {
		if (null != initializer) {
			StopCoroutine(initializer);
			initializer = null;
		}
	}

	IEnumerator Initialize(IAPControl _iapControl, List<IAPControl.ProductRequestInfo> _infos, Action<List<Product>> _onInitialized, Action<Product> _onProcessPurchase, Action<bool> _onRestore, bool _retry) {
		while (!_iapControl.IsInitialized()) {
			if (!_iapControl.IsInitializing()) {
				_iapControl.Init(_infos, _onInitialized, _onProcessPurchase, _onRestore);
			}
			if (!_retry) {
				break;
			}
			yield return new WaitForSeconds(RETRY_DELAY);
		}
	}
}
