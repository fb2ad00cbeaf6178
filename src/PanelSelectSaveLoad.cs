/*
 * Popup offering save and load of game data through GameManager. Neither action closes the popup,
 * so only the close button dismisses it.
 */
using Qualetro;
using UnityEngine;

public class PanelSelectSaveLoad : PopupBase
{
    [SerializeField]
    private UIButton btnClose;

    [SerializeField]
    private UIButton btnSave;

    [SerializeField]
    private UIButton btnLoad;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnClose.onClick, OnClick_Close);
        EventDelegate.Set(btnSave.onClick, OnClick_Save);
        EventDelegate.Set(btnLoad.onClick, OnClick_Load);
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(this.popupType);
    }

    private void OnClick_Save()
    {
        GameManager.instance.SaveData();
    }

    private void OnClick_Load()
    {
        GameManager.instance.LoadData();
    }
}
