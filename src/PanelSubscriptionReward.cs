/*
 * Shows the subscriber's daily reward, handed out as a chain of popups: an unowned subscription
 * player, 10 hints, then 200 coins. While enabled, a coroutine checks every half second whether
 * the stored next-reward date has passed. It switches the reward button between ready, waiting
 * with a countdown, and a third state used while network time is not synchronized. Finishing the
 * chain sets the next reward date to the start of tomorrow and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Qualetro;

public class PanelSubscriptionReward : PopupBase
{
    /// <summary>
    /// Indexes into both rewardBtnState and sushiRewardState.
    /// </summary>
    private readonly int INDEX_ON = 0;
    private readonly int INDEX_OFF = 1;

    /// <summary>
    /// Marks that every subscription player is already owned, so the player step is skipped.
    /// </summary>
    private readonly int NONE_PLAYER_REWARD_ID = -1;

    private readonly int REWARD_COUNT_HINT = 10;
    private readonly int REWARD_COUNT_COIN = 200;

    [SerializeField]
    private UIButton btnClose;
    [SerializeField]
    private UIButton btnReward;
    [SerializeField]
    private List<GameObject> rewardBtnState;
    [SerializeField]
    private List<GameObject> sushiRewardState;
    [SerializeField]
    private UILabel lblRemainTime;

    private Coroutine stateChecker = null;

    private int rewardPlayerID = -1;
    /// <summary>
    /// Used only for rewardBtnState, which therefore needs three entries.
    /// </summary>
    private readonly int INDEX_DISCONNECT = 2;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnClose.onClick, () => 
        {
            OnClick_Close();
        });

        EventDelegate.Set(btnReward.onClick, () =>
        {
            OnClick_Reward();
        });
    }

    public override void Open(System.Action _onFinishOpening = null, System.Action _onClose = null)
    {
        base.Open(_onFinishOpening, _onClose);

        SetSushiRewardState();
    }

    protected override void OnEnable()
    {
        stateChecker = StartCoroutine(CheckState());
    }

    protected override void OnDisable()
    {
        if (null != stateChecker)
        {
            StopCoroutine(stateChecker);
            stateChecker = null;
        }
    }

    /// <summary>
    /// Deactivates every state and then activates one. An unsynchronized network clock overrides
    /// the on/off choice.
    /// </summary>
    private void SetRewardBtnState(bool _on)
    {
        for (int i = 0; i < rewardBtnState.Count; ++i)
        {
            rewardBtnState[i].SetActive(false);
        }

        int index = _on ? INDEX_ON : INDEX_OFF;

        if( !SingletonMB<NtpDateTime>.instance.DateSynchronized )
        {
            index = INDEX_DISCONNECT;
        }

        rewardBtnState[index].SetActive(true);
    }

    /// <summary>
    /// Picks the first subscription player the user does not own; for example, IDs 4, 7, 9 with 4
    /// owned gives 7. If all are owned, the off state shows and rewardPlayerID becomes -1.
    /// </summary>
    private void SetSushiRewardState()
    {
        for (int i = 0; i < sushiRewardState.Count; ++i)
        {
            sushiRewardState[i].SetActive(false);
        }

        List<int> subscriptionIdList = GameManager.instance.GetSubscriptionPlayerIdList();

        List<int> noneOwned = subscriptionIdList.FindAll((int e) =>
        {
            return false == UserStorage.HasPlayer(e);
        });

        int index = INDEX_ON;

        if (0 == noneOwned.Count)
        {
            index = INDEX_OFF;
            rewardPlayerID = NONE_PLAYER_REWARD_ID;
        }
        else
        {
            rewardPlayerID = noneOwned[0];
        }

        sushiRewardState[index].SetActive(true);
    }

    private void OpenRewardPopup(PuzzleRewardType _rewardType, int _rewardCount, System.Action _onClose)
    {
        // With no unowned player, the chain moves straight to the next reward without showing a
        // popup.
        if (PuzzleRewardType.Player == _rewardType)
        {
            if (NONE_PLAYER_REWARD_ID == rewardPlayerID)
            {
                _onClose();
            }
            else
            {
                PanelPlayerReward panel = GameManager.instance.OpenPopup(PopupType.playerReward, () =>
                {
                    _onClose();
                }) as PanelPlayerReward;

                panel.Set(rewardPlayerID);
            }
        }
        else
        {
            PanelHintStageReward panel = GameManager.instance.OpenPopup(PopupType.hintStageReward, () =>
            {
                _onClose();
            }) as PanelHintStageReward;

            panel.Set(_rewardType, _rewardCount, PanelHintStageReward.Mode.Bonus);
        }
    }

    /// <summary>
    /// Parses the stored date string and returns whole seconds until that time, or -1 once it has
    /// passed. For example, 90.7 seconds left gives 90, and exactly zero still counts as waiting.
    /// </summary>
    private int GetRemainSec()
    {
        System.DateTime nextRewardTime = System.Convert.ToDateTime(UserStorage.NextSubsRewardDate);

        double remainSec = (nextRewardTime - TimeUtil.Now).TotalSeconds;
        return 0 <= remainSec ? (int)remainSec : -1;
    }

    /// <summary>
    /// Runs from OnEnable until OnDisable stops it. A negative value means the reward is ready;
    /// otherwise the button is off and the label shows the remaining time.
    /// </summary>
    private IEnumerator CheckState()
    {
        float _remainSec = 0;
        while (true)
        {
            _remainSec = GetRemainSec();
            if( _remainSec < 0 )
            {
                SetRewardBtnState(true);
            }
            else
            {
                SetRewardBtnState(false);
                lblRemainTime.text = TimeUtil.ConvertTime(_remainSec);
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(popupType);
    }

    /// <summary>
    /// Each reward popup opens only after the previous one closes: player, then hints, then coins.
    /// The next date is written only after the coin popup closes.
    /// </summary>
    private void OnClick_Reward()
    {
        OpenRewardPopup(PuzzleRewardType.Player, 1, () =>
        {
            OpenRewardPopup(PuzzleRewardType.Hint, REWARD_COUNT_HINT, () =>
            {
                OpenRewardPopup(PuzzleRewardType.Coin, REWARD_COUNT_COIN, () =>
                {
                    // ToShortDateString keeps only the date, which GetRemainSec later parses back
                    // as that day's midnight.
                    UserStorage.NextSubsRewardDate = TimeUtil.GetTomorrowBegin(TimeUtil.Now).ToShortDateString();

                    OnClick_Close();
                });
            });
        });
    }
}
