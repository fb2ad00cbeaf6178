using System.Collections.Generic;
using UnityEngine;
using Qualetro;

/// <summary>
/// Level select, opened by the title's play button. The level buttons and the theme and hard-mode
/// buttons sit under three tabs; each entry refreshes their cleared counts and opens the tab of the
/// current stage type.
/// </summary>
public class SceneSelectLevel : SceneBase
{
    [SerializeField]
    UIButton        btnBack;

    /// <summary>
    /// Tabs in GameModeType order: Level, Theme, Hard.
    /// </summary>
    [SerializeField]
    TabView         tabView;

    /// <summary>
    /// Entry i gets mode i of EnumUtil.GetAllLevelType, GetAllThemeType or GetAllHardType.
    /// </summary>
    [SerializeField]
    List<LevelSelectButton> levelButtons;

    [SerializeField]
    List<ThemeSelectButton> themeButtons;

    [SerializeField]
    List<ThemeSelectButton> hardButtons;

    public override SceneType GetSceneType()
    {
        return SceneType.SelectLevel;
    }

    /// <summary>
    /// The buttons subscribe to events in their Init and never unsubscribe, so they are set up here
    /// once and not on each entry.
    /// </summary>
    public override void Init()
    {
        base.Init();

        EventDelegate.Set(btnBack.onClick, OnClick_Back);

        tabView.Init();

        InitButtons(levelButtons, EnumUtil.GetAllLevelType());
        InitButtons(themeButtons, EnumUtil.GetAllThemeType());
        InitButtons(hardButtons, EnumUtil.GetAllHardType());
    }

    public override void Enter()
    {
        base.Enter();

        SetButtons(levelButtons, EnumUtil.GetAllLevelType());
        SetButtons(themeButtons, EnumUtil.GetAllThemeType());
        SetButtons(hardButtons, EnumUtil.GetAllHardType());

        tabView.Click_Tab((int)GetGameModeType((ModeType)UserStorage.CurStageType));

        Qualetro.EventBusSystem.EventBus.Dispatch(GameEventType.ChangeScene, SceneType.SelectLevel);
    }

    void InitButtons<T>(List<T> _buttons, List<ModeType> _modes) where T : ModeSelectButtonBase
    {
        for (int i = 0; i < _buttons.Count; i++)
        {
            _buttons[i].Init(_modes[i]);
        }
    }

    /// <summary>
    /// Each button shows cleared stages over the mode's puzzle count, e.g. "3/60".
    /// </summary>
    void SetButtons<T>(List<T> _buttons, List<ModeType> _modes) where T : ModeSelectButtonBase
    {
        for (int i = 0; i < _buttons.Count; i++)
        {
            int cleared = SingletonMB<TableStage>.instance.GetClearedStageNum(_modes[i]);
            int total = SingletonMB<TablePuzzle>.instance.GetPuzzleCount(_modes[i]);
            _buttons[i].Set(cleared, total);
        }
    }

    /// <summary>
    /// The daily stage type, stored while a daily puzzle is played, falls under the level tab.
    /// </summary>
    GameModeType GetGameModeType(ModeType _modeType)
    {
        if (EnumUtil.IsTheme(_modeType))
        {
            return GameModeType.Theme;
        }

        if (ModeType.hard_001 <= _modeType)
        {
            return GameModeType.Hard;
        }

        return GameModeType.Level;
    }

    void OnClick_Back()
    {
        GameManager.instance.ChangeTo(SceneType.title);
    }
}
