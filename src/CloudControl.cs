/*
 * Wraps the Voxel Busters cloud key-value store in a singleton component, passing each typed get,
 * set and remove straight to NPBinding.CloudServices. Init and Synchronise store the caller's
 * callback and start the native operation. The result comes back later through static
 * CloudServices events that OnEnable subscribes to, and OnInit and OnSynchronise pass it on to the
 * stored callback. The component must be enabled when those events fire, or the callbacks are not
 * run.
 */
using VoxelBusters.NativePlugins;
using System.Collections;
using UnityEngine;

public class CloudControl : SingletonMB<CloudControl>
{
    /// <summary>
    /// Starts as a no-op so OnInit can run if the initialise event arrives before Init has stored a
    /// callback.
    /// </summary>
    private System.Action<bool> onInitEnd = (bool _success) => { };
    /// <summary>
    /// Null while no synchronise is waiting; OnSynchronise runs it once and then clears it.
    /// </summary>
    private System.Action<bool> onSynchroniseEnd;

    public CloudControl()
    {
            
    }

    public void Init(System.Action<bool> _onEnd)
    {
        LogWrapper.Log("[CloudControl] Init");

        onInitEnd = _onEnd;
        // The result comes back through KeyValueStoreDidInitialiseEvent to OnInit, not as a return
        // value.
        NPBinding.CloudServices.Initialise();
    }


    public bool IsInitialised()
    {
        return NPBinding.CloudServices.IsInitialised();
    }

    public bool GetBool(string _key)
    {
        return NPBinding.CloudServices.GetBool(_key);
    }

    public void SetBool(string _key, bool _value)
    {
        NPBinding.CloudServices.SetBool(_key, _value);
    }

    public long GetLong(string _key)
    {
        return NPBinding.CloudServices.GetLong(_key);
    }

    public void SetLong(string _key, long _value)
    {
        NPBinding.CloudServices.SetLong(_key, _value);
    }

    public double GetDouble(string _key)
    {
        return NPBinding.CloudServices.GetDouble(_key);
    }

    public void SetDouble(string _key, double _value)
    {
        NPBinding.CloudServices.SetDouble(_key, _value);
    }

    public string GetString(string _key)
    {
        return NPBinding.CloudServices.GetString(_key);
    }

    public void SetString(string _key, string _value)
    {
        NPBinding.CloudServices.SetString(_key, _value);
    }

    public IList GetList(string _key)
    {
        return NPBinding.CloudServices.GetList(_key);
    }

    public void SetList(string _key, IList _value)
    {
        NPBinding.CloudServices.SetList(_key, _value);
    }

    public IDictionary GetDictionary(string _key)
    {
        return NPBinding.CloudServices.GetDictionary(_key);
    }

    public void SetDictionary(string _key, IDictionary _value)
    {
        NPBinding.CloudServices.SetDictionary(_key, _value);
    }

    public void Remove(string _key)
    {
        NPBinding.CloudServices.RemoveKey(_key);
    }

    public void Synchronise(System.Action<bool> _onEnd)
    {
        // A second call before the first finishes replaces the earlier callback, so only the
        // latest caller is told.
        onSynchroniseEnd = _onEnd;
        NPBinding.CloudServices.Synchronise();
    }

	/// <summary>
	/// Subscriptions follow the component's enabled state; while it is disabled, native results are
	/// not passed on to the stored callbacks.
	/// </summary>
	void OnEnable()
	{
		// register for key-value events
		CloudServices.KeyValueStoreDidInitialiseEvent 		+= OnInit;
		CloudServices.KeyValueStoreDidSynchroniseEvent 		+= OnSynchronise;
		CloudServices.KeyValueStoreDidChangeExternallyEvent += OnChangedOrConflicted;
	}

	void OnDisable()
	{
		// deregister from key-value events
		CloudServices.KeyValueStoreDidInitialiseEvent 		-= OnInit;
        CloudServices.KeyValueStoreDidSynchroniseEvent 		-= OnSynchronise;
		CloudServices.KeyValueStoreDidChangeExternallyEvent -= OnChangedOrConflicted;
	}

    private void OnInit(bool _success)
    {
        onInitEnd(_success);
    }

    private void OnSynchronise(bool _success)
    {
        if (onSynchroniseEnd == null)
            return;

        onSynchroniseEnd(_success);
        onSynchroniseEnd = null;
    }

    void OnChangedOrConflicted(eCloudDataStoreValueChangeReason _reason, string[] _changedKeys)
    {
    }

}
