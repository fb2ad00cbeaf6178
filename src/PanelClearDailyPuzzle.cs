using System;
using System.Collections.Generic;
using UnityEngine;
using Qualetro;

/// <summary>
/// Clear popup of the daily puzzle. Next goes on to the day's next puzzle and is locked after the
/// last one; Close leaves for the title.
/// </summary>
public class PanelClearDailyPuzzle : PanelClearBase
{
    [SerializeField] private UIButton btnClose = null;

    /// <summary>
    /// The opening act; it ends when the last of these ends.
    /// </summary>
    [SerializeField] private List<UITweener> actTweens = null;

    private Action onClickClose = () => { };

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnClose.onClick, OnClick_Close);
    }

    public void Set(int _totalMove, GameClearResult _result, Action _onOpeningActEnd, Action _onClickNext, Action _onClickClose)
    {
        Set(_totalMove, _result, _onOpeningActEnd, _onClickNext);

        onClickClose = _onClickClose;

        PlayTweens(actTweens);
        PlayOpeningActEndTimer(_result, GetActEndTime());
    }

    override protected void SetButtonsActive(bool _enabled)
    {
        base.SetButtonsActive(_enabled);

        btnClose.gameObject.SetActive(_enabled);
    }

    /// <summary>
    /// The reward step has already moved the index past the cleared puzzle, so an index above the
    /// day's count means none is left, e.g. index 4 with 3 puzzles.
    /// </summary>
    override protected bool IsNextLocked()
    {
        int todayPuzzleNum = SingletonMB<TablePuzzle>.instance.GetDailyPuzzleCount(UserStorage.CurDailyDay);

        return todayPuzzleNum < UserStorage.CurDailyIndex;
    }

    override protected void SkipAct()
    {
        SkipTweens(actTweens);
    }

    private float GetActEndTime()
    {
        float endTime = 0f;
        for (int i = 0; i < actTweens.Count; i++)
        {
            endTime = Mathf.Max(endTime, actTweens[i].delay + actTweens[i].duration);
        }

        return endTime;
    }

    private void OnClick_Close()
    {
        if (IsButtonsDisabled())
            return;

        GameManager.instance.ClosePopupWithoutTween(popupType);
        onClickClose();
    }
}
