/*
 * Drives a rewarded-ad button that offers either a hint or coins and can show a cooldown
 * countdown. Init fixes or randomises the reward type, wires the on buttons to the caller's
 * handler, and subscribes to the event bus. While the component is enabled, a half-second loop
 * enables or disables the button by online state and ad availability. Once SetRemainTime has set a
 * target time, the loop keeps the button disabled with a countdown label until that time passes. A
 * ChangeRewardedTimeFromTitle event recomputes the target.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;

public class RewardAdButton : MonoBehaviour
{
    [SerializeField] private UIButton onButtonHint;
    [SerializeField] private GameObject offButtonHint;
    [SerializeField] private UIButton onButtonCoin;
    [SerializeField] private GameObject offButtonCoin;
    [SerializeField] private UILabel lblRemainTime;

    private readonly int HINT_RATE = 30;  //힌트 제공 확률

    private Coroutine stateChecker;

    /// <summary>
    /// This stays false until SetTargetTimeForReward succeeds, and it goes false again once the
    /// countdown expires.
    /// </summary>
    private bool showRemain = false;
    private int maxRemainSec;
    private DateTime targetTimeForReward;

    /// <summary>
    /// rewardSetType is the configured choice, which may be Random. rewardType is the concrete Hint
    /// or Coin currently offered.
    /// </summary>
    Qualetro.PuzzleRewardType rewardSetType;
    Qualetro.PuzzleRewardType rewardType;

    public void Init(Action<Qualetro.PuzzleRewardType> _onClick)
    {
        Init(Qualetro.PuzzleRewardType.Random, _onClick);
    }

    public void Init(Qualetro.PuzzleRewardType _rewardSetType, Action<Qualetro.PuzzleRewardType> _onClick)
    {
        SetRewardType(_rewardSetType);
        InitButtons(_onClick);
        Qualetro.EventBusSystem.EventBus.Subscribe<Qualetro.GameEventType>(OnGameEvent);
    }

    public void SetRewardType(Qualetro.PuzzleRewardType _rewardSetType)
    {
        rewardSetType = _rewardSetType;
        rewardType = GetRewardType();
    }

    public void SetRemainTime(int _min)
    {
        // Minutes are converted to seconds. The target is recomputed immediately, so calling this
        // again restarts from the stored reward time.
        maxRemainSec = _min * TimeUtil.DT_MINUTE;
        SetTargetTimeForReward();
    }

    private void OnEnable()
    {
        stateChecker = StartCoroutine(CheckState());
    }

    private void OnDisable()
    {
        if (null != stateChecker)
        {
            StopCoroutine(stateChecker);
            stateChecker = null;
        }
    }

    private void InitButtons(Action<Qualetro.PuzzleRewardType> _onClick)
    {
        System.Collections.Generic.List<UIButton> buttons = new System.Collections.Generic.List<UIButton>
        {
            onButtonHint, onButtonCoin
        };

        for (int i = 0; i < buttons.Count; ++i)
        {
            // Buttons left unassigned are skipped, so a prefab may carry only a hint or only a
            // coin button.
            if (null == buttons[i]) { continue; }

            EventDelegate.Set(buttons[i].onClick, () =>
            {
                // The handler receives the type shown at click time. The next type is drawn
                // afterwards, so the following appearance can differ when the set type is Random.
                _onClick(rewardType);
                rewardType = GetRewardType();
            });
        }

        SetButtonState(true);
    }

    private Qualetro.PuzzleRewardType GetRewardType()
    {
        if (rewardSetType == Qualetro.PuzzleRewardType.Random)
        {
            // A draw below HINT_RATE gives Hint, and anything else gives Coin.
            return Qualetro.MathUtil.GetRandom(0, 100) < HINT_RATE ? Qualetro.PuzzleRewardType.Hint : Qualetro.PuzzleRewardType.Coin;
        }

        return rewardSetType;
    }

    private void HideAllButtons()
    {
        if (null != onButtonHint)
        {
            onButtonHint.gameObject.SetActive(false);
            // The off visual is hidden as well, so no greyed button stays on screen.
            offButtonHint.SetActive(false);
        }

        if (null != onButtonCoin)
        {
            onButtonCoin.gameObject.SetActive(false);
            offButtonCoin.SetActive(false);
        }
    }

    private void SetButtonState(bool _on)
    {
        // The unused reward's pair is hidden entirely. Only the current type toggles between its
        // on and off visuals.
        if (rewardType == Qualetro.PuzzleRewardType.Hint)
        {
            if (null != onButtonCoin)
            {
                onButtonCoin.gameObject.SetActive(false);
                offButtonCoin.SetActive(false);
            }
            onButtonHint.gameObject.SetActive(_on);
            offButtonHint.SetActive(!_on);
        }
        else
        {
            if (null != onButtonHint)
            {
                onButtonHint.gameObject.SetActive(false);
                offButtonHint.SetActive(false);
            }
            onButtonCoin.gameObject.SetActive(_on);
            offButtonCoin.SetActive(!_on);
        }
    }

    private void SetTargetTimeForReward()
    {
        // Without a label no countdown runs, and showRemain stays false.
        if (null == lblRemainTime) { return; }

        string rewardedTime = UserStorage.RewardedTimeFromTitle;
        if (string.Empty == rewardedTime)
        {
            // With no stored reward time, the target is placed maxRemainSec in the past. The first
            // check then finds it expired, enables the button and hides the label.
            targetTimeForReward = TimeUtil.Now.AddSeconds(-maxRemainSec);
        }
        else
        {
            DateTime rewardedTimeConverted = DateTime.ParseExact(rewardedTime, UserStorage.TIME_FORMAT, CultureInfo.InvariantCulture);
            // For example, with a stored time T and 10 minutes, the target is T plus 600 seconds.
            // 240 seconds after T, the label shows 360 seconds remaining.
            targetTimeForReward = rewardedTimeConverted.AddSeconds(maxRemainSec);
        }

        lblRemainTime.gameObject.SetActive(true);
        lblRemainTime.text = string.Empty;
        showRemain = true;
    }

    private int GetRemainSec()
    {
        double remainSec = (targetTimeForReward - TimeUtil.Now).TotalSeconds;
        // The value is truncated toward zero, so 0.4 seconds shows as 0 and still counts down. Any
        // negative value maps to -1 and ends the countdown.
        return 0 <= remainSec ? (int)remainSec : -1;
    }

    IEnumerator CheckState()
    {
        bool available = false;
        float remainSec = 0;

        while (true)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable
                && SingletonMB<HeyzapControl>.instance.IsRewardVideoAvailable())
            {
                available = true;
            }
            else
            {
                available = false;
            }

            if (available)
            {
                SetButtonState(true);
            }
            else
            {
                SetButtonState(false);
            }

            // The countdown block runs after the availability update and overrides it. While
            // counting down, the button stays off even when an ad is ready.
            if(showRemain)
            {
                if(available)
                {
                    remainSec = GetRemainSec();
                    if (remainSec < 0)
                    {
                        SetButtonState(true);
                        lblRemainTime.gameObject.SetActive(false);
                        // Once expired, the countdown stops for good until a
                        // ChangeRewardedTimeFromTitle event sets a new target.
                        showRemain = false;
                    }
                    else
                    {
                        SetButtonState(false);
                        lblRemainTime.text = TimeUtil.ConvertTime(remainSec);
                    }
                }
                else
                {
                    lblRemainTime.text = string.Empty;
                    // When offline or out of ads during a countdown, both the on and off visuals
                    // are hidden, replacing the off state set above.
                    HideAllButtons();
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void OnGameEvent(Qualetro.GameEventType _e)
    {
        if(_e == Qualetro.GameEventType.ChangeRewardedTimeFromTitle)
        {
            // This reruns the target calculation, which also re-shows the label and restarts the
            // countdown.
            SetTargetTimeForReward();
        }
    }
}
