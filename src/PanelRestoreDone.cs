/*
 * Notice popup with a single button that requests its own close by the RestoreDone popup type.
 */
using Qualetro;
using UnityEngine;

public class PanelRestoreDone : PopupBase
{
    [SerializeField]
    private UIButton btnClose;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(this.btnClose.onClick, this.OnClick_Close);
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(PopupType.RestoreDone);
    }
}
