/*
 * Starts AppsFlyer tracking: Init sets the dev key and app ID, then initialises the SDK.
 */
using UnityEngine;
using Qualetro.EventBusSystem;

public class AppsFlyerControl : SingletonMB<AppsFlyerControl>
{
    private readonly string DEV_KEY_TEST = "YOUR_APPSFLYER_DEV_KEY_TEST";
    private readonly string APP_ID_TEST = "YOUR_APP_ID_TEST";

    private readonly string DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";
    private readonly string APP_ID = "YOUR_APP_ID";

    public AppsFlyerControl()
    {
    }

    public void Init()
    {
        AppsFlyer.setAppsFlyerKey(DEV_KEY);
        AppsFlyer.setAppID(APP_ID);

        // Passes the dev key again, with the name of the object that receives the SDK's callbacks.
        AppsFlyer.init(DEV_KEY, "AppsFlyerTrackerCallbacks");
    }
}
