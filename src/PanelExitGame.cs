using Qualetro;
using UnityEngine;

/// <summary>
/// Opened by the back key on the title when nothing else is open; Yes quits the application.
/// </summary>
public class PanelExitGame : PopupBase
{
    [SerializeField]
    private UIButton btnYes;

    [SerializeField]
    private UIButton btnNo;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnYes.onClick, OnClick_Yes);
        EventDelegate.Set(btnNo.onClick, OnClick_No);
    }

    private void OnClick_Yes()
    {
        Application.Quit();
    }

    private void OnClick_No()
    {
        GameManager.instance.ClosePopupWithoutTween(popupType);
    }
}
