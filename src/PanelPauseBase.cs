/*
 * Shared pause popup. Init binds the exit, replay and resume buttons and three settings toggles.
 * Each Open reloads the toggles from UserStorage and announces that the pause opened. Toggle
 * clicks write straight back to UserStorage, and resume and exit close the popup. Replay waits to
 * close until the retry confirmation's onRetry callback fires. Set supplies the exit callback that
 * OnClick_Exit runs after it requests the close.
 */
using System;
using Qualetro;
using UnityEngine;

public abstract class PanelPauseBase : PopupBase
{
    [SerializeField]
    private UIButton btnExit;

    [SerializeField]
    private UIButton btnReplay;

    [SerializeField]
    private UIButton btnResume;

    [SerializeField]
    private CustomToggle toggleBgm;

    [SerializeField]
    private CustomToggle toggleSfx;

    [SerializeField]
    private CustomToggle toggleTaptic;

    /// <summary>
    /// Defaults to a no-op so OnClick_Exit can run before any Set call.
    /// </summary>
    private Action onClickExit = () => { };

    private Action onClickReplay = () => { };

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnExit.onClick, OnClick_Exit);
        EventDelegate.Set(btnReplay.onClick, OnClick_Replay);
        EventDelegate.Set(btnResume.onClick, OnClick_Resume);

        toggleBgm.onClick = OnClick_Bgm;
        toggleSfx.onClick = OnClick_Sfx;
        toggleTaptic.onClick = OnClick_Taptic;
    }

    public override void Open(Action _onFinishOpening, Action _onClose)
    {
        base.Open(_onFinishOpening, _onClose);

        // The toggles are read on every Open, not only in Init, so they match settings changed
        // since the popup was last shown.
        toggleBgm.On = UserStorage.Bgm;
        toggleSfx.On = UserStorage.SFX;
        toggleTaptic.On = UserStorage.Taptic;

        EventBusSystem.EventBus.Dispatch(GameEventType.OpenPause);
    }

    public void Set(Action _onClickExit, Action _onClickReplay)
    {
        this.onClickExit = _onClickExit;
        this.onClickReplay = _onClickReplay;
    }

    /// <summary>
    /// Virtual so subclasses can add steps. The close request is made before the stored exit
    /// callback runs.
    /// </summary>
    protected virtual void OnClick_Exit()
    {
        GameManager.instance.ClosePopupWithoutTween(this.popupType);
        this.onClickExit();
    }

    private void OnClick_Replay()
    {
        PanelRetryConfirm _panelRetryConfirm = GameManager.instance.OpenPopup(PopupType.retryConfirm) as PanelRetryConfirm;
        // The pause popup stays open until the player confirms the retry. Closing the confirmation
        // through its own close button does not run this callback, so the pause popup remains.
        _panelRetryConfirm.onRetry = () =>
        {
            GameManager.instance.ClosePopupWithoutTween(this.popupType);
        };
    }

    private void OnClick_Resume()
    {
        GameManager.instance.ClosePopupWithoutTween(this.popupType);
    }

    private void OnClick_Bgm(bool _on)
    {
        UserStorage.Bgm = _on;
    }

    private void OnClick_Sfx(bool _on)
    {
        UserStorage.SFX = _on;
    }

    private void OnClick_Taptic(bool _on)
    {
        UserStorage.Taptic = _on;
    }
}
