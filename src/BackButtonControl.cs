/*
 * Routes the Android back key, which Unity reports as Escape, to a handler chosen for the current
 * scene. Awake fills the scene-to-handler table, and Init must run after it to pick the active
 * handler; scenes with no entry get a handler that does nothing. Each handler does the scene's own
 * back action only when no popup is open and the screen isn't blocked. Otherwise it tries to close
 * the topmost popup. Clear popups get their own back-button method instead of a plain close.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Qualetro;

public class BackButtonControl : MonoBehaviour
{
    /// <summary>
    /// Filled only in Awake. Init reads it without a null check, so calling Init before Awake
    /// throws.
    /// </summary>
    Dictionary<SceneType, Action> backBtnHandlers;
    /// <summary>
    /// Starts as a no-op so that pressing Escape before Init does nothing.
    /// </summary>
    Action backBtnHandler = () => { };

    public void Init(SceneType _sceneType)
    {
        if (backBtnHandlers.ContainsKey(_sceneType))
        {
            backBtnHandler = backBtnHandlers[_sceneType];
        }
        else
        {
            backBtnHandler = () => { };
        }
    }

    void Awake()
    {
        InitBackBtnHandlers();
    }

    void Update()
    {
        // 안드로이드의 뒤로가기는 escape를 리턴한다.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            backBtnHandler();
        }
    }

    void InitBackBtnHandlers()
    {
        backBtnHandlers = new Dictionary<SceneType, Action>();
        backBtnHandlers.Add(SceneType.title, HandleBackBtn_Title);
        backBtnHandlers.Add(SceneType.SelectLevel, HandleBackBtn_SelectLevel);
        backBtnHandlers.Add(SceneType.SelectStage, HandleBackBtn_SelectStage);
        backBtnHandlers.Add(SceneType.Game, HandleBackBtn_Game);
        backBtnHandlers.Add(SceneType.Option, HandleBackBtn_Option);
        // The daily puzzle reuses the game handler, so back opens the pause panel there too.
        backBtnHandlers.Add(SceneType.DailyPuzzle, HandleBackBtn_Game);
    }

    void HandleBackBtn_Title()
    {
        if (CanExit())
        {
            GameManager.instance.OpenPopup(PopupType.exitGame);
        }
        else
        {
            CloseTopPopup();
        }
    }

    void HandleBackBtn_SelectLevel()
    {
        if (CanExit())
        {
            GameManager.instance.ChangeTo(SceneType.title);
        }
        else
        {
            CloseTopPopup();
        }
    }

    void HandleBackBtn_SelectStage()
    {
        if (CanExit())
        {
            GameManager.instance.ChangeTo(SceneType.SelectLevel);
        }
        else
        {
            CloseTopPopup();
        }
    }

    void HandleBackBtn_Game()
    {
        if (CanExit())
        {
            GameManager.instance.OpenPausePanel();
        }
        else
        {
            CloseTopPopup();
        }
    }

    void HandleBackBtn_Option()
    {
        if (CanExit())
        {
            GameManager.instance.ChangeTo(SceneType.title);
        }
        else
        {
            CloseTopPopup();
        }
    }

    /// <summary>
    /// Does nothing while the screen is blocked or when no popup is open.
    /// </summary>
    void CloseTopPopup()
    {
        if (IsScreenBlocked())
        {
            return;
        }

        var topPopupType = GameManager.instance.GetTopPopupType();
        if (topPopupType != PopupType.none)
        {
            // Clear popups are cast to PanelClearBase and handle the key themselves rather than
            // being closed here.
            if (topPopupType == PopupType.clear || topPopupType == PopupType.clearDailyPuzzle)
            {
                var clear = GameManager.instance.GetOpeningPopup(topPopupType) as PanelClearBase;
                clear.OnClickByAndroidBackButton();
            }
            else
            {
                // A popup whose CanClose returns false stays open and the key press is ignored.
                var closable = GameManager.instance.GetOpeningPopup(topPopupType).CanClose();
                if (closable)
                {
                    GameManager.instance.ClosePopupWithoutTween(topPopupType);
                }
            }
        }
    }

    /// <summary>
    /// True only when the screen is not blocked and the top popup type is none.
    /// </summary>
    bool CanExit()
    {
        if (IsScreenBlocked())
        {
            return false;
        }

        return PopupType.none == GameManager.instance.GetTopPopupType();
    }

    bool IsScreenBlocked()
    {
        return GameManager.instance.IsScreenBlocked();
    }
}
