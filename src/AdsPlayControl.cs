/*
 * Decides when an interstitial ad plays between stages. After Init subscribes it to the event bus,
 * each ClearLevel event raises a counter. HandleInterstitial compares that counter with a
 * threshold: it either plays an ad and resets the counter, or it calls _onEnd at once. Leaving a
 * stage from pause plays an ad with no threshold check.
 */
using Qualetro.EventBusSystem;
using UnityEngine;

public class AdsPlayControl : MonoBehaviour
{
    private int clearStageNum;

    public void Init()
    {
        EventBus.Subscribe<Qualetro.GameEventType>(OnGameEvent);
    }

    public void HandleInterstitial(System.Action _onEnd)
    {
        if (CanInterstitialPlay())
        {
            EventBus.Dispatch(Qualetro.GameEventType.StartInterstitial);
            PlayInterstitial(() =>
            {
                _onEnd();
            });
            // The reset happens as soon as the ad is requested, even when HeyzapControl skips
            // showing it and calls back immediately.
            clearStageNum = 0;
        }
        else
        {
            _onEnd();
        }
    }

    public bool CanInterstitialPlay()
    {
        if (UserStorage.NoAds)
        {
            return false;
        }

        // For example, with ClearNum 5 the threshold is 8, so an ad plays on the eighth clear
        // since the last reset. With ClearNum 9 it plays on the third.
        return GetBaseStage() <= clearStageNum;
    }

    private void PlayInterstitial(System.Action _onEnd)
    {
        SingletonMB<HeyzapControl>.instance.ShowInterstitial(() =>
        {
            _onEnd();
        });
    }

    #region private
    private void OnGameEvent(Qualetro.GameEventType _e)
    {
        if (_e == Qualetro.GameEventType.ClearLevel)
        {
            LogWrapper.Log("[dev] - AdsPlayControl: ClearLevel Event");
            ++clearStageNum;
        }
        else if (_e == Qualetro.GameEventType.GotoStageSelectFromPause)
        {
            LogWrapper.Log("[dev] - PlayInterstitial By Pause");
            // This path does not touch clearStageNum, so it does not postpone the next
            // between-stage ad.
            PlayInterstitial(() => { });
        }
    }

    private int GetBaseStage()
    {
        // The shorter interval of 3 applies only when ClearNum is strictly above 8. At exactly 8
        // the threshold is still 8.
        return 8 < UserStorage.ClearNum ? 3 : 8;
    }
    #endregion
}
