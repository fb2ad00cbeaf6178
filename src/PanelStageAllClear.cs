/*
 * Completion popup for the current stage type. Each Open refreshes the level mark, mode name,
 * stage counter, and a localized title and description chosen by stage type. All values come from
 * GlobalData.CurStageType, so it must be set before the popup opens.
 */
using System;
using Qualetro;
using UnityEngine;

public class PanelStageAllClear : PopupBase
{
    [SerializeField]
    private LevelMark mark;

    [SerializeField]
    private UIButton btnClose;

    [Space]
    [SerializeField]
    private UILabel lblLevel;

    [SerializeField]
    private UILabel lblStage;

    [SerializeField]
    private UILabel lblTitle;

    [SerializeField]
    private UILabel lblDesc;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(this.btnClose.onClick, this.OnClick_Cancel);
    }

    public override void Open(Action _onFinishOpening, Action _onClose)
    {
        base.Open(_onFinishOpening, _onClose);

        SetModeMark();
        SetModeName();
        SetStage();
        SetTitle();
        SetDesc();
    }

    private void SetModeMark()
    {
        this.mark.Set();
    }

    private void SetModeName()
    {
        this.lblLevel.text = GameManager.instance.GetModeName(GlobalData.CurStageType);
    }

    private void SetStage()
    {
        int _stageCount = SingletonMB<TablePuzzle>.instance.GetPuzzleCount(GlobalData.CurStageType);
        // The same count fills both sides, so 30 puzzles show "30 / 30".
        this.lblStage.text = string.Format("{0} / {1}", _stageCount, _stageCount);
    }

    private void SetTitle()
    {
        string _key = string.Empty;
        // Level types are checked before theme types, and any type that is neither uses the last
        // key.
        if (EnumUtil.IsLevel(GlobalData.CurStageType))
        {
            _key = "PS_UI_0039";
        }
        else if (EnumUtil.IsTheme(GlobalData.CurStageType))
        {
            _key = "PS_UI_0102";
        }
        else
        {
            _key = "PS_UI_0142";
        }
        this.lblTitle.text = Localization.Get(_key, true);
    }

    private void SetDesc()
    {
        string _key = string.Empty;
        // Uses the same level, then theme, then otherwise order as SetTitle, so the title and
        // description come from the same branch.
        if (EnumUtil.IsLevel(GlobalData.CurStageType))
        {
            _key = "PS_UI_0049";
        }
        else if (EnumUtil.IsTheme(GlobalData.CurStageType))
        {
            _key = "PS_UI_0144";
        }
        else
        {
            _key = "PS_UI_0143";
        }
        this.lblDesc.text = Localization.Get(_key, true);
    }

    private void OnClick_Cancel()
    {
        GameManager.instance.ClosePopupWithoutTween(this.popupType);
    }
}
