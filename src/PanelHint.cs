using System;
using Qualetro;
using Qualetro.EventBusSystem;
using UnityEngine;

/// <summary>
/// Hint offer opened by the in-game hint button: use a hint from the player's stock, or watch a
/// reward video to use one for free. With too few hints, the use button opens the shop instead.
/// </summary>
public class PanelHint : PopupBase
{
    [SerializeField]
    private UIButton btnClose;

    [SerializeField]
    private UIButton btnUse;

    [SerializeField]
    private AdButton btnAd;

    [SerializeField]
    private UILabel lblHintNum;

    private Action onUsePaid = () => { };
    private Action onUseFree = () => { };

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnClose.onClick, OnClick_Close);
        EventDelegate.Set(btnUse.onClick, OnClick_Use);

        btnAd.onCompleteAD = OnCompleteAD;
    }

    public override void Open(Action _onFinishOpening, Action _onClose)
    {
        base.Open(_onFinishOpening, _onClose);

        EventBus.Subscribe<GameEventType>(OnGameEvent);
    }

    public override void Close(bool _tween)
    {
        base.Close(_tween);

        EventBus.Unsubscribe<GameEventType>(OnGameEvent);
    }

    /// <summary>
    /// The first action charges the stage's hint cost before using a hint; the second uses one
    /// without charging and runs only after a finished reward video.
    /// </summary>
    public void Set(Action _onUsePaid, Action _onUseFree)
    {
        onUsePaid = _onUsePaid;
        onUseFree = _onUseFree;

        SetHintNum();
    }

    private void SetHintNum()
    {
        lblHintNum.text = UserStorage.Hint.ToString();
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(popupType);
    }

    /// <summary>
    /// The shop opens on its hint tab, and this popup stays open under it, so the player can use a
    /// hint right after buying.
    /// </summary>
    private void OnClick_Use()
    {
        if (UserStorage.Hint < GameManager.instance.GetHintCountForUseInCurrentStage())
        {
            GameManager.instance.OpenPopup(PopupType.shop);
            return;
        }

        // Closes before the action, because using a hint opens the solve popup.
        OnClick_Close();
        onUsePaid();
    }

    private void OnCompleteAD()
    {
        EventBus.Dispatch(GameEventType.AD_END, "Hint");

        OnClick_Close();
        onUseFree();
    }

    /// <summary>
    /// Keeps the count current while hints change elsewhere, as when buying them in the shop.
    /// </summary>
    private void OnGameEvent(GameEventType _e)
    {
        if (_e == GameEventType.ChangeHintCount)
        {
            SetHintNum();
        }
    }
}
