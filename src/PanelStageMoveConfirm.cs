/*
 * Confirmation popup where Cancel only closes, while OK closes and then runs the callback given to
 * Set.
 */
using System;
using Qualetro;
using UnityEngine;

public class PanelStageMoveConfirm : PopupBase
{
    [SerializeField]
    private UIButton btnCancel;

    [SerializeField]
    private UIButton btnOK;

    /// <summary>
    /// Defaults to a no-op. It is not cleared on close, so it stays in place until the next Set.
    /// </summary>
    private Action onClickOk = () => { };

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnCancel.onClick, OnClick_Cancel);
        EventDelegate.Set(btnOK.onClick, OnClick_OK);
    }

    public void Set(Action _onClickOk)
    {
        onClickOk = _onClickOk;
    }

    private void OnClick_Cancel()
    {
        GameManager.instance.ClosePopupWithoutTween(PopupType.stageMoveConfirm);
    }

    private void OnClick_OK()
    {
        OnClick_Cancel();
        onClickOk();
    }
}
