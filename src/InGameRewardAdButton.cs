/*
 * Shows an in-game rewarded-ad button at random moments during puzzle play. Init wires each Item's
 * RewardAdButton to OnClick_AD. While the component is enabled, it listens for puzzle events and
 * counts qualifying stages. Once the count reaches COUNT_FOR_SHOWING, it waits a random delay and
 * then shows one randomly chosen Item with a random reward type. Watching the video to the end
 * opens a reward popup with a random amount.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class InGameRewardAdButton : MonoBehaviour
{
    [Serializable]
    class Item
    {
        [SerializeField] private TweenPosition tweenPos;
        [SerializeField] private RewardAdButton btn;
        [SerializeField] private List<GameObject> characters;

        public void Init(Action<Qualetro.PuzzleRewardType> _onClick)
        {
            btn.Init(_onClick);
        }

        public void Show()
        {
            // Resetting to Random redraws Hint or Coin on every appearance.
            btn.SetRewardType(Qualetro.PuzzleRewardType.Random);
            btn.gameObject.SetActive(true);
            ShowCharacter();
            PlayTween();
        }

        public void Hide()
        {
            btn.gameObject.SetActive(false);
            tweenPos.enabled = false;
        }

        private void PlayTween()
        {
            // The transform is placed at the start point before the reset, so the button does not
            // flash at its old position.
            tweenPos.transform.localPosition = tweenPos.from;
            tweenPos.ResetToBeginning();
            tweenPos.PlayForward();
        }

        private void ShowCharacter()
        {
            for(int i = 0; i < characters.Count; ++i)
            {
                characters[i].SetActive(false);
            }

            // The index comes from the range 0 to characters.Count. An empty list would leave no
            // valid character to enable.
            int index = Qualetro.MathUtil.GetRandom(0, characters.Count);
            characters[index].SetActive(true);
        }
    }

    private readonly int SHOW_TIMING_MIN;
    private readonly int SHOW_TIMING_MAX;
    /// <summary>
    /// Two counted stages must pass before the button is scheduled.
    /// </summary>
    private readonly int COUNT_FOR_SHOWING = 2;

    [SerializeField] private List<Item> items;

    private Coroutine doCoroutine;
    /// <summary>
    /// This counter resets only when the button actually appears, not when the timer is scheduled.
    /// </summary>
    private int stagePlayCount;

    public void Init()
    {
        for(int i = 0; i < items.Count; ++i)
        {
            items[i].Init(OnClick_AD);
        }
    }

    private void OnEnable()
    {
        Qualetro.EventBusSystem.EventBus.Subscribe<Qualetro.GameEventType>(OnGameEvent);
    }

    private void OnDisable()
    {
        Qualetro.EventBusSystem.EventBus.Unsubscribe<Qualetro.GameEventType>(OnGameEvent);
    }

    private void AllHideButton()
    {
        for (int i = 0; i < items.Count; ++i)
        {
            items[i].Hide();
        }
    }

    private void StopTimer()
    {
        if (null != doCoroutine)
        {
            StopCoroutine(doCoroutine);
            doCoroutine = null;
        }
    }

    private void ShowRewardButton()
    {
        doCoroutine = StartCoroutine(DoAfterDelay(GetShowTiming(), () =>
        {
            int index = Qualetro.MathUtil.GetRandom(0, items.Count);
            items[index].Show();
            stagePlayCount = 0;
        }));
    }

    private int GetShowTiming()
    {
        // The one added to MAX lets the top value be drawn, given the exclusive upper bound that
        // the index draws in this file use.
        return Qualetro.MathUtil.GetRandom(SHOW_TIMING_MIN, SHOW_TIMING_MAX + 1);
    }

    private bool CanShow()
    {
        return COUNT_FOR_SHOWING <= stagePlayCount;
    }

    private bool IsNoFirstStageOfBeginner()
    {
        int startStageId = SingletonMB<TablePuzzle>.instance.GetStartStageId(GlobalData.CurStageType);
        // This is false only for the starting stage of beginner mode, so that stage never counts
        // toward showing the button.
        return !(GlobalData.CurStageType == Qualetro.ModeType.beginner && startStageId == GlobalData.CurStageID);
    }

    private void OnGameEvent(Qualetro.GameEventType _e)
    {
        if (_e == Qualetro.GameEventType.CreatePuzzle)
        {
            if (Qualetro.ModeType.daily == GlobalData.CurStageType || IsNoFirstStageOfBeginner())
            {
                // Daily stages always count, and other stages count unless they are the first
                // beginner stage. For example, the second counted CreatePuzzle makes the count 2
                // and schedules the button. If a new puzzle arrives before the delay ends, the
                // timer is stopped, the count becomes 3, and a fresh delay starts.
                ++stagePlayCount;
            }

            // Any visible button and pending timer are cleared first, so a new puzzle never
            // inherits the previous stage's button.
            AllHideButton();
            StopTimer();

            if (CanShow())
            {
                ShowRewardButton();
            }
        }

        // Clearing a level hides the button and cancels the timer without changing the count.
        if (_e == Qualetro.GameEventType.ClearLevel)
        {
            AllHideButton();
            StopTimer();
        }
    }

    private void OnClick_AD(Qualetro.PuzzleRewardType _rewardType)
    {
        LogWrapper.Log("[ZQ] Click Title AD");
        // The reward type goes into the analytics tag, for example "ingame_Hint".
        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.CLICK_AD, "ingame_" + _rewardType);
        SingletonMB<HeyzapControl>.instance.ShowRewardVideo(() =>
        {
            Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.AD_END, "ingame_" + _rewardType);

            AllHideButton();
            PanelHintStageReward panel = GameManager.instance.OpenPopup(Qualetro.PopupType.hintStageReward) as PanelHintStageReward;

            // OpenPopup's result is cast with as, so a popup of another type gives null and no
            // reward is set.
            if (null == panel) { return; }
            int rewardNum = GameManager.instance.GetRewardNumRandomly(_rewardType);
            panel.Set(_rewardType, rewardNum, PanelHintStageReward.Mode.Bonus);
        });
    }

    private IEnumerator DoAfterDelay(float _delay, Action _do)
    {
        yield return new WaitForSeconds(_delay);
        _do();
    }

}
