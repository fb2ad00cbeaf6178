/*
 * Switches a hint button among three child buttons (Normal, Using and Pause) with only one of them
 * active, and forwards use and pause to the callbacks set in Init. Clicking Normal opens a hint
 * popup whose two callbacks both enter Using; only the first one also spends hints from storage.
 * Events from the event bus start a tween when best moves are exceeded and stop it when the level
 * clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Qualetro;
using Qualetro.EventBusSystem;

public class HintButton : MonoBehaviour
{
    /// <summary>
    /// These values double as indexes into states, so that list must be ordered Normal, Using,
    /// Pause.
    /// </summary>
    private enum State
    {
        Normal,
        Using,
        Pause
    }

    [SerializeField] private List<UIButton> states;
    [SerializeField] private UILabel lblHintNum;
    [SerializeField] private UITweener tweener;

    /// <summary>
    /// Empty defaults let SetPause and UseHint run before Init without a null check.
    /// </summary>
    private Action onUse = () => { };
    private Action onPause = () => { };



    /// <summary> Hint버튼 초기화 </summary>
    public void Init(Action _onUse, Action _onPause)
    {
        onUse = _onUse;
        onPause = _onPause;
        EventBus.Subscribe<GameEventType>(OnGameEvent);
    }

    /// <summary> 보여줄 준비 </summary>
    public void Set()
    {
        SetState(State.Normal);
        UpdateHintCount();
        StopAni();
    }

    /// <summary> 힌트개수 텍스트 업데이트 </summary>
    public void UpdateHintCount()
    {
        lblHintNum.text = UserStorage.Hint.ToString();
    }

    /// <summary> 일시정지 </summary>
    public void SetPause()
    {
        SetState(State.Pause);
        onPause();
    }

    /// <summary> 힌트 사용 </summary>
    public void UseHint()
    {
        SetState(State.Using);
        onUse();
    }

    private void Awake()
    {
        EventDelegate.Set(states[(int)State.Normal].onClick, OnClick_Normal);
        EventDelegate.Set(states[(int)State.Using].onClick, OnClick_Using);
        EventDelegate.Set(states[(int)State.Pause].onClick, OnClick_Pause);
    }

    /// <summary> 상태에 따른 활성화 설정 </summary>
    private void SetState(State _state)
    {
        // Every entry is hidden first, so only the chosen entry is visible afterwards.
        for (int i = 0; i < states.Count; i++)
        {
            states[i].gameObject.SetActive(false);
        }
        states[(int)_state].gameObject.SetActive(true);
    }

    /// <summary> 		애니메이션 진행  </summary>
    private void PlayAni()
    {
        // Restarting only when the tween is disabled keeps repeated OverBestMoves events from
        // resetting a tween that is still in progress.
        if (!tweener.enabled)
        {
            tweener.ResetToBeginning();
            tweener.PlayForward();
        }
    }

    /// <summary> 		애니메이션 종료  </summary>
    private void StopAni()
    {
        tweener.enabled = false;
        // Scale is reset because disabling the tween can leave the object at whatever scale it had
        // reached.
        tweener.gameObject.transform.localScale = Vector3.one;
    }

    /// <summary> 클릭 : 기본 상태 </summary>
    private void OnClick_Normal()
    {
        var panel = GameManager.instance.OpenPopup(Qualetro.PopupType.hint) as PanelHint;
        if (null == panel)
        {
            return;
        }

        panel.Set(() =>
        {
            // This callback spends the current stage's hint cost and counts one more use. The
            // other callback enters Using without spending anything.
            UserStorage.Hint -= GameManager.instance.GetHintCountForUseInCurrentStage();
            UserStorage.HintUseTimes++;
            UseHint();
        }, () =>
        {
            UseHint();
        });

        EventBus.Dispatch(GameEventType.ClickIngameButton, "Hint");
    }

    /// <summary> 클릭 : 사용 상태 </summary>
    private void OnClick_Using()
    {
        SetPause();
        EventBus.Dispatch(GameEventType.ClickIngameButton, "PauseHint");
    }

    /// <summary> 클릭 : 정지 상태 </summary>
    private void OnClick_Pause()
    {
        EventBus.Dispatch(GameEventType.ClickIngameButton, "ResumeHint");
        UseHint();
    }

    private void OnGameEvent(GameEventType _e)
    {
        if (_e == GameEventType.OverBestMoves)
        {
            PlayAni();
        }
        if (_e == GameEventType.ClearLevel)
        {
            StopAni();
        }
    }
}
