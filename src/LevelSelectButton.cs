/*
 * Mode button for levels. It is locked when the stored open level is below this mode's value, and
 * then a click shows lock info; otherwise a click stores the mode as current and switches to stage
 * selection.
 */
using UnityEngine;

public class LevelSelectButton : ModeSelectButtonBase
{
    protected override void OnClickBTN()
    {
        base.OnClickBTN();

        if (IsLocked())
        {
            var panel = GameManager.instance.OpenPopup(Qualetro.PopupType.lockLevelInfo) as PanelLockLevelInfo;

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
        return UserStorage.OpenLevel < (int)stageType;
    }

    protected override bool IsSelected()
    {
        return UserStorage.CurStageType == (int)stageType;
    }
}
