/*
 * Wraps the Heyzap SDK for interstitial, rewarded and banner ads. Init sets GDPR consent, starts
 * the SDK, requests each ad kind and registers display listeners. The show methods store the
 * caller's completion callback in a field, and the SDK listener invokes it later according to the
 * reported ad state. Three hooks set by other code fire around ads: one before a show is
 * attempted, one when an ad appears, and one on any end or failure.
 */
using UnityEngine;

using Qualetro.EventBusSystem;
using Heyzap;

public class HeyzapControl : SingletonMB<HeyzapControl>
{
    /// <summary>
    /// Every callback field starts as a no-op lambda, so the listeners can invoke them without null
    /// checks before anything is assigned.
    /// </summary>
    System.Action onEndInterstitial = () => { };
    System.Action onCompleteRewardVideo = () => { };

    System.Action onTryShowingAD = () => { };
    System.Action onShowAD = () => { };
    System.Action onHandleADEnd = () => { };

    /// <summary>
    /// This value is passed to the SDK before Start, so consent is set before the SDK initialises.
    /// </summary>
    bool isGdprConsentGiven = true;

    public void Init()
    {
        LogWrapper.Log("[heyzap] HeyzapControl Init()");

        HeyzapAds.SetGdprConsent(isGdprConsentGiven);
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);

        HZInterstitialAd.Fetch();
        HZVideoAd.Fetch();
        HZIncentivizedAd.Fetch();

        // Listeners are registered after Start and the initial fetches, within the same call.
        InitCallbacks();
    }

    public void SetCallback_TryShowingAD(System.Action _callback)
    {
        // Each setter keeps only the latest callback. A second caller overwrites the first rather
        // than adding to it.
        onTryShowingAD = _callback;
    }

    public void SetCallback_ShowingAD(System.Action _callback)
    {
        onShowAD = _callback;
    }

    public void SetCallback_HandleADEnd(System.Action _callback)
    {
        onHandleADEnd = _callback;
    }

    public bool IsRewardVideoAvailable()
    {
        return HZIncentivizedAd.IsAvailable();
    }

    public void ShowBanner()
    {
        // Only showing is gated by NoAds. HideBanner always calls the SDK.
        if (NoAds())
        {
            return;
        }
        HZBannerAd.ShowWithOptions(new HZBannerShowOptions() { Position = "bottom" });
        LogWrapper.Log("[ZQ] Show Banner");

    }

    public void HideBanner()
    {
        HZBannerAd.Hide();
    }

    public void ShowInterstitial(System.Action _onEnd)
    {
        // If ads are off, the device is offline or no interstitial is loaded, _onEnd runs
        // synchronously. Callers therefore continue without waiting on the SDK.
        if (NoAds() || Application.internetReachability == NetworkReachability.NotReachable || !HZInterstitialAd.IsAvailable())
        {
            _onEnd();
        }
        else
        {
            // The callback is stored before Show, so the listener can find it when the SDK reports
            // the ad's end.
            onEndInterstitial = _onEnd;
            LogWrapper.Log("[dev] - ShowInterstitial");
            onTryShowingAD();
            HZInterstitialAd.Show();
        }
    }

    public void ShowRewardVideo(System.Action _onComplete)
    {
        // Only SDK availability is checked here. When no rewarded ad is available, nothing runs,
        // including _onComplete and onTryShowingAD.
        if (IsRewardVideoAvailable())
        {
            onTryShowingAD();
            onCompleteRewardVideo = _onComplete;
            HZIncentivizedAd.Show();
        }
    }

    #region private methods
    private void InitCallback_Interstitial()
    {
        HZInterstitialAd.AdDisplayListener listener = (_adState, _adTag) =>
        {
            // The SDK reports states as strings. States not matched here are ignored.
            if (_adState.Equals("show"))
            {
                onShowAD();
            }
            else if (_adState.Equals("hide"))
            {
                LogWrapper.Log("[dev] - EndInterstitial");
                onHandleADEnd();
                // The interstitial end callback runs on hide and when the shown ad fails, so the
                // caller waiting on it goes on. A fetch failure is no shown ad's end: only
                // onHandleADEnd runs.
                onEndInterstitial();
            }
            else if (_adState.Equals("failed"))
            {
                LogWrapper.Log("[dev] - Interstitial Failed");
                onHandleADEnd();
                onEndInterstitial();
            }
            else if (_adState.Equals("fetch_failed"))
            {
                LogWrapper.Log("[dev] - Interstitial Fetch Failed");
                onHandleADEnd();
            }
        };
        HZInterstitialAd.SetDisplayListener(listener);
    }

    private void InitCallback_RewardVideo()
    {
        HZIncentivizedAd.AdDisplayListener listener = (_adState, adTag) =>
        {
            // For rewarded ads, only the complete result grants the reward. Every other end state,
            // and every failure, only fires onHandleADEnd.
            if (_adState.Equals("show"))
            {
                LogWrapper.Log("[dev] - show reward video");
                onShowAD();
            }
            else if (_adState.Equals("hide"))
            {
                LogWrapper.Log("[dev] - hide reward video");
                onHandleADEnd();
            }
            else if (_adState.Equals("failed"))
            {
                LogWrapper.Log("[dev] - failed reward video");
                onHandleADEnd();
            }
            else if (_adState.Equals("fetch_failed"))
            {
                LogWrapper.Log("[dev] - fetch_failed reward video");
                onHandleADEnd();
            }
            else if (_adState.Equals("incentivized_result_complete"))
            {
                LogWrapper.Log("[dev] - incentivized_result_complete reward video");
                // If the SDK reports both hide and a result for one view, onHandleADEnd runs once
                // for each.
                onHandleADEnd();
                onCompleteRewardVideo();
            }
            else if (_adState.Equals("incentivized_result_incomplete"))
            {
                LogWrapper.Log("[dev] - incentivized_result_incomplete reward video");
                onHandleADEnd();
            }
        };
        HZIncentivizedAd.SetDisplayListener(listener);
    }

    private void InitCallback_Banner()
    {
        HZBannerAd.AdDisplayListener listener = (string _adState, string _adTag) =>
        {
            // Only a loaded banner produces an event. Error and click states are accepted and
            // ignored.
            if (_adState == "loaded")
                EventBus.Dispatch(Qualetro.GameEventType.BannerLoaded);
            else if (_adState == "error")
            {

            }
            else if (_adState == "click")
            {

            }
        };

        HZBannerAd.SetDisplayListener(listener);
    }


    private void InitCallbacks()
    {
        InitCallback_Interstitial();
        InitCallback_RewardVideo();
        InitCallback_Banner();
    }

    private bool NoAds()
    {
        return UserStorage.NoAds;
    }
    #endregion
}
