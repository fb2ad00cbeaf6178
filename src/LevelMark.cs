/*
 * Shows the plate sprite for the current stage mode. The level-number sprite is used for level
 * modes and the plain icon for other modes, and daily stages reuse the beginner plate.
 */
using UnityEngine;
using Qualetro;

public class LevelMark : MonoBehaviour
{
    [SerializeField]
    private UISprite iconLevel;
    [SerializeField]
    private UISprite icon;
    public void Set()
    {
        var curModeType = (ModeType)UserStorage.CurStageType;
        if (curModeType == ModeType.daily)
        {
            curModeType = ModeType.beginner;
        }

        var spriteName = GameManager.instance.GetSpriteName_Plate(curModeType);
        var isNumber = GameManager.instance.IsLevelMode(curModeType);
        iconLevel.gameObject.SetActive(isNumber);
        icon.gameObject.SetActive(!isNumber);
        // Only one of the two sprites is active, so only that sprite gets the name.
        if (isNumber)
        {
            iconLevel.spriteName = spriteName;
        }
        else
        {
            icon.spriteName = spriteName;
        }
    }
}
