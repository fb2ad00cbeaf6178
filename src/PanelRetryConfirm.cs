/*
 * Retry confirmation popup. The OK button and the reward ad button both dispatch events, run the
 * onRetry callback set by the opener, and close the popup. The ad path waits for the reward video
 * callback before doing so. Close resets onRetry, so one caller's callback does not carry over
 * past a close.
 */
using System;
using Qualetro;
using UnityEngine;

public class PanelRetryConfirm : PopupBase
{
    [SerializeField]
    private UIButton btnClose;

    [SerializeField]
    private UIButton btnOK;

    [SerializeField]
    private RewardAdButton btnMoveMinus;//have reward ad button

    /// <summary>
    /// Public so the opener can assign it right after OpenPopup returns the panel.
    /// </summary>
    public Action onRetry = () => { };

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnClose.onClick, OnClick_Close);
        EventDelegate.Set(btnOK.onClick, OnClick_Ok);//button that not have reward ad button
        // The reward ad button reports back with the reward type it was initialized with, which
        // OnClick_MoveMinus receives.
        btnMoveMinus.Init(PuzzleRewardType.Hint, OnClick_MoveMinus);//if click this button, get reward and execute params action
    }

    public override void Close(bool _tween)
    {
        base.Close(_tween);

        onRetry = () => { };
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(this.popupType);
    }

    private void OnClick_Ok()
    {
        EventBusSystem.EventBus.Dispatch(GameEventType.ClickIngameButton, "Retry");
        EventBusSystem.EventBus.Dispatch(GameEventType.TryRetry);

        //callback
        this.onRetry();

        // onRetry is invoked before this close request, because the Close override replaces it
        // with a no-op.
        OnClick_Close();
    }

    private void OnClick_MoveMinus(PuzzleRewardType _rewardType)
    {
        EventBusSystem.EventBus.Dispatch(GameEventType.CLICK_AD, "MoveReward");
        SingletonMB<HeyzapControl>.instance.ShowRewardVideo(() =>
        {
            EventBusSystem.EventBus.Dispatch(GameEventType.AD_END, "MoveReward");

            //callback
            this.onRetry(); 

            OnClick_Close();

            // Dispatched only inside the video callback, after onRetry has run and the close has
            // been requested.
            EventBusSystem.EventBus.Dispatch(GameEventType.TryMoveReward);
        });
    }
}
