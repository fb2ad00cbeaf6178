/*
 * Shows a puzzle hint after the player has stopped touching the screen for a stage-dependent time.
 * A new puzzle refills the hint count and starts the timers, and each finger lift hides any hint
 * and restarts them. Play waits a fixed delay, then runs a second timer and, while hints remain, a
 * coroutine solution search side by side. CheckHint is called when each of them finishes and shows
 * the hint only once both are done. With no hints left, the wait ends in a hint-button guide
 * instead, and pause, hint and player-select popups suspend everything until they close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Qualetro;

public class HintChecker : MonoBehaviour
{
    /// <summary>
    /// Gates touch handling; it is false after a level is cleared, after hint mode starts, or while
    /// a relevant popup is open.
    /// </summary>
    bool on;
    /// <summary>
    /// Seconds of idleness before the solution search starts; GetHintTime subtracts it, so the
    /// total wait matches the per-stage time.
    /// </summary>
    readonly float HINT_TIME_DELAY = 2.0f;
    readonly int HINT_MAX_COUNT = 3;

    /// <summary>
    /// Set when the full idle wait has elapsed; CheckHint needs both this and a solution before it
    /// dispatches a hint.
    /// </summary>
    bool hintTimeOver;
    /// <summary>
    /// Refilled from GetHintRemainCount on CreatePuzzle and lowered by one per dispatched hint.
    /// </summary>
    int hintRemainCount;
    BoardSolution solution;

    Coroutine delayTimer;
    Coroutine hintFinder;

    /// <summary>
    /// Exit removes exactly the three subscriptions added here, so the two calls should be paired.
    /// </summary>
    public void Enter()
    {
        EasyTouch.On_TouchUp += OnTouchUp;
        EventBusSystem.EventBus.Subscribe<GameEventType>(OnGameEvent);
        EventBusSystem.EventBus.Subscribe<GameEventType>(OnGameEvent_NoParam);
    }

    public void Exit()
    {
        EasyTouch.On_TouchUp -= OnTouchUp;
        EventBusSystem.EventBus.Unsubscribe<GameEventType>(OnGameEvent);
        EventBusSystem.EventBus.Unsubscribe<GameEventType>(OnGameEvent_NoParam);
    }

    /// <summary>
    /// Any finger lift counts as activity: it clears shown marks and restarts the whole wait from
    /// zero.
    /// </summary>
    void OnTouchUp(Gesture g)
    {
        if (!on) return;

        HideHintMark();

        Reset();
        Play();
    }

    /// <summary>
    /// Stopping the search as well keeps a stale search from delivering a solution for an earlier
    /// board state.
    /// </summary>
    void Reset()
    {
        if (null != delayTimer) { StopCoroutine(delayTimer); delayTimer = null; }
        if (null != hintFinder) { StopCoroutine(hintFinder); hintFinder = null; }

        hintTimeOver = false;

        solution = null;
    }

    /// <summary>
    /// Example for beginner stage 30: after 2 s the second timer gets 4 - 2 = 2 s, so the hint
    /// appears 4 s after the last touch, or later if the search is still running.
    /// </summary>
    void Play()
    {
        delayTimer = StartCoroutine(DoAfterDelay(HINT_TIME_DELAY, () => 
        {
            // delayTimer is reassigned so that Reset can also stop this second timer.
            delayTimer = StartCoroutine(DoAfterDelay(GetHintTime(), () => 
            {
                hintTimeOver = true;

                CheckHint();
            }));

            if (CanShowHint())
            {
                // The search callback calls CheckHint too, so whichever of timer and search
                // finishes last is the one that shows the hint.
                FindSolution((BoardSolution _solution) => 
                {
                    this.solution = _solution;
                    
                    CheckHint();
                });
            }
        }));
    }

    void CheckHint()
    {
        // If the timer ends before the search, this returns, and the search callback calls it
        // again later.
        if (!hintTimeOver) return;

        if (CanShowHint())
        {
            if (null != solution)
            {
                EventBusSystem.EventBus.Dispatch(GameEventType.ShowHint, solution);

                // Lowered only when a hint is actually dispatched, not when a search merely
                // finishes.
                hintRemainCount--;
            }
        }
        else
        {
            // Reached only once hints are used up and the full wait has passed.
            EventBusSystem.EventBus.Dispatch(GameEventType.ShowHintButtonGuide);
        }
    }

    bool CanShowHint()
    {
        return (0 < hintRemainCount);
    }

    void FindSolution(System.Action<BoardSolution> _onEnd)
    {
        // hintFinder is stored so that Reset can cancel the search; a null solution is later
        // ignored by CheckHint.
        hintFinder = StartCoroutine(Puzzle.FindSolutionBFS_CRT(GameControllerBase.GameBoard, (BoardSolution _solution) =>
        {
            _onEnd(_solution);
        }));
    }


    void HideHintMark()
    {
        EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.HideHint);
        EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.HideHintButtonGuide);
    }

    /// <summary>
    /// Beginner mode only; stages outside 1 to 100 and other modes keep the default of 3.
    /// </summary>
    int GetHintRemainCount()
    {
        // Example: beginner stage 20 falls in 13–25 and gets 5 hints; stage 60 gets 3.
        var count = 3;

        if (GlobalData.CurStageType == Qualetro.ModeType.beginner)
        {
            {
                if (IsStageBetween(1, 12)) // 1-1
                {
                    count = 3;
                }
                else if (IsStageBetween(13, 25)) // 1-2
                {
                    count = 5;
                }
                else if (IsStageBetween(26, 50)) // 1-3
                {
                    count = 4;
                }
                else if (IsStageBetween(51, 100)) // 2-1
                {
                    count = 3;
                }
            }
        }

        return count;
    }

    void OnGameEvent_NoParam(GameEventType _e)
    {
        switch (_e)
        {
            // The count is refilled before TurnOn restarts the timers, so the first wait can
            // already search.
            case GameEventType.CreatePuzzle: hintRemainCount = GetHintRemainCount(); TurnOn(); break;
            case GameEventType.ClearLevel: TurnOff(); break;
            case GameEventType.StartHintMode: TurnOff(); break;
        }
    }

    void OnGameEvent(GameEventType _e, object _param)
    {
        switch (_e)
        {
            case GameEventType.OpenPanel:
                {
                    // _param must be a PopupType here; any other type throws at this cast.
                    var type = (PopupType)_param;
                    if (IsRelevantPopup(type)) TurnOff();
                }
                break;
            case GameEventType.ClosePanel:
                {
                    var type = (PopupType)_param;
                    if (IsRelevantPopup(type)) TurnOn();
                }
                break;
        }
    }

    /// <summary>
    /// Other popups leave the timers running.
    /// </summary>
    bool IsRelevantPopup(PopupType _type)
    {
        var isRelevant = false;

        switch (_type)
        {
            case PopupType.pause:
            case PopupType.hint:
            case PopupType.playerSelect:
                isRelevant = true;
                break;
        }

        return isRelevant;
    }

    void TurnOn()
    {
        // In tutorial stages this returns early, leaving on and any running timers as they were.
        if (TutorialBase.IsTutorialStage()) return;

        on = true;

        Reset();
        Play();
    }

    void TurnOff()
    {
        on = false;

        HideHintMark();
        Reset();
    }

    /// <summary>
    /// Returns only the part of the wait that follows HINT_TIME_DELAY. Beginner 1–25 gives 3 - 2 =
    /// 1 s, 26–50 gives 2 s, and everything else gives 5 - 2 = 3 s, never below zero.
    /// </summary>
    float GetHintTime()
    {
        var time = 5.0f;

        if (GlobalData.CurStageType == Qualetro.ModeType.beginner)
        {
            {
                {
                    if (IsStageBetween(1, 25)) // 1-1, 1-2
                    {
                        time = 3.0f;
                    }
                    else if (IsStageBetween(26, 50)) // 1-3
                    {
                        time = 4.0f;
                    }
                    else if (IsStageBetween(51, 100)) // 2-1
                    {
                        time = 5.0f;
                    }
                }
            }
        }

        return Mathf.Max(0.0f, time - HINT_TIME_DELAY);
    }

    bool IsStageBetween(int _start, int _end)
    {
        // Both bounds are inclusive.
        return (_start <= GlobalData.CurStageID && GlobalData.CurStageID <= _end);
    }

    IEnumerator DoAfterDelay(float _delay, System.Action _do)
    {
        yield return new WaitForSeconds(_delay);

        _do();
    }

}
