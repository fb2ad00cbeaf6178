using System;
using Qualetro;
using UnityEngine;

/// <summary>
/// Asks before entering today's daily puzzles, from the title or the clear popup.
/// </summary>
public class PanelDailyPuzzleEnter : PopupBase
{
    [SerializeField]
    private UIButton btnClose;

    [SerializeField]
    private UIButton btnEnter;

    /// <summary>
    /// The clear popup passes its own closing here; the title passes nothing to do.
    /// </summary>
    private Action onEnterDaily = () => { };

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnClose.onClick, OnClick_Close);
        EventDelegate.Set(btnEnter.onClick, OnClick_Enter);
    }

    public void Set(Action _onEnterDaily)
    {
        onEnterDaily = _onEnterDaily;
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(popupType);
    }

    private void OnClick_Enter()
    {
        OnClick_Close();
        onEnterDaily();

        GameManager.instance.ChangeToDailyPuzzle();
    }
}
