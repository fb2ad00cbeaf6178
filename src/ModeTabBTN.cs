/*
 * A tab button that shows a new mark while any mode of its game mode is missing from the stored
 * list of old modes. The mark is recomputed each time the tab state is set and when a
 * ChangeOldModes event arrives on the event bus, which Init subscribes to.
 */
using UnityEngine;
using System.Collections.Generic;
using Qualetro.EventBusSystem;
using Qualetro;

public class ModeTabBTN : TabBTN
{
    [SerializeField] private GameModeType gameMode;
    [SerializeField] private GameObject newMark;

    public override void Init(TabView _tabView, int _tabIndex)
    {
        base.Init(_tabView, _tabIndex);

        EventBus.Subscribe<GameEventType>(OnGameEvent);
    }

    public override void SetState(bool _clicked)
    {
        base.SetState(_clicked);
        SetNewMark();
    }

    private void SetNewMark()
    {
        List<ModeType> modes = GetAllModeOfGameMode();
        List<int> oldModesList = new List<int>(UserStorage.OldModes);
        bool hasNewMode = false;
        for(int i=0; i<modes.Count; i++)
        {
            // A mode counts as new when its int value is absent from OldModes; for modes [3, 4]
            // with OldModes [3], value 4 is not found and the mark is shown.
            if(oldModesList.FindIndex(id=>id==(int)modes[i]) == -1)
            {
                hasNewMode = true;
                break;
            }
        }

        newMark.SetActive(hasNewMode);
    }

    private List<ModeType> GetAllModeOfGameMode()
    {
        List<ModeType> modeList = null;
        switch(gameMode)
        {
            case GameModeType.Level:
            modeList = EnumUtil.GetAllLevelType();
            break;

            case GameModeType.Theme:
            modeList = EnumUtil.GetAllThemeType();
            break;

            case GameModeType.Hard:
            modeList = EnumUtil.GetAllHardType();
            break;
        }

        return modeList;
    }

    private void OnGameEvent(GameEventType _e)
    {
        if (_e != GameEventType.ChangeOldModes) return;

        SetNewMark();
    }
}
