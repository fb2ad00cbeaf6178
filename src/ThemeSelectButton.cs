/*
 * A mode button: clicking an unowned stage opens the theme purchase popup for it, otherwise it
 * stores the stage as current and switches to its stage selection. It counts as selected when it
 * matches the stored current stage.
 */
using UnityEngine;
using Qualetro;

public class ThemeSelectButton : ModeSelectButtonBase
{
    protected override void OnClickBTN()
    {
        base.OnClickBTN();

        if (IsLocked())
        {
            PanelThemePurchase panel = GameManager.instance.OpenPopup(PopupType.themePurchase) as PanelThemePurchase;
            panel.Set(stageType);
        }
        else
        {
            UserStorage.CurStageType = (int)stageType;
            GameManager.instance.ChangeToSelectStage(stageType);
        }
    }

    protected override bool IsLocked()
    {
        return false == UserStorage.HasStage(stageType);
    }

    protected override bool IsSelected()
    {
        return UserStorage.CurStageType == (int)stageType;
    }
}
