/*
 * Runs the daily attendance popup, with one slot per day in a repeating cycle and one daily reward
 * plus one ad-video reward per day. Open picks today's slot from the stored play-day count, marks
 * earlier slots as received, and shows the claim and ad buttons or their claimed states from the
 * stored flags. Both rewards go through HandleReward, which opens a reward popup. Only when that
 * popup closes does a callback set the stored flag and refresh the buttons. The popup cannot be
 * closed until the daily reward has been claimed.
 */
using System;
using System.Collections.Generic;
using Qualetro.EventBusSystem;
using UnityEngine;

public class PanelAttendance : PopupBase
{
    /// <summary>
    /// The list order follows play days, and the list length sets the cycle length.
    /// </summary>
    [SerializeField] private List<Day> dayInfos;

    [SerializeField] private UIButton btnClose = null;
    [SerializeField] private UIButton btnGetOn = null;
    [SerializeField] private GameObject btnGetOff = null;
    [SerializeField] private RewardAdButton btnReward = null;
    [SerializeField] private GameObject btnRewardReceived = null;
    [SerializeField] private UILabel lblAdRewardCount = null;

    /// <summary>
    /// Index of today's slot. Open sets it, and the click handlers read it later, so those handlers
    /// give the reward of the day the popup was opened on.
    /// </summary>
    private int curDayIndex = 0;

    /// <summary>
    /// Per-day view and reward data. Each SetState method turns on at most one of the two marker
    /// objects.
    /// </summary>
    [Serializable]
    private class Day
    {
        public GameObject received;
        public GameObject current;
        public Qualetro.PuzzleRewardType rewardType;
        public int rewardCount;
        public int adRewardCount;

        public void SetStateNormal()
        {
            received.SetActive(false);
            current.SetActive(false);
        }

        public void SetStateReceived()
        {
            received.SetActive(true);
            current.SetActive(false);
        }

        public void SetStateCurrent()
        {
            received.SetActive(false);
            current.SetActive(true);
        }
    }

    public override void Init(Qualetro.PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnClose.onClick, OnClick_Close);
        EventDelegate.Set(btnGetOn.onClick, OnClick_Get);

        btnReward.Init(Qualetro.PuzzleRewardType.Coin, OnClick_AD);
    }

    public override void Open(Action _onFinishOpening, Action _onClose)
    {
        base.Open(_onFinishOpening, _onClose);

        // With 7 slots, PlayDays 1 gives index 0 and PlayDays 8 wraps back to 0. PlayDays must be
        // at least 1, because C# gives a negative remainder for a negative left side.
        curDayIndex = (UserStorage.PlayDays - 1) % dayInfos.Count;
        SetDayInfos();
        SetButton_Get();
        SetButton_AD();
    }

    /// <summary>
    /// Tied to the close button, which SetButton_Get shows only once the daily reward is claimed.
    /// </summary>
    public override bool CanClose()
    {
        return btnClose.gameObject.activeSelf;
    }

    private void SetDayInfos()
    {
        // Resets every slot first so that markers from an earlier opening do not remain.
        for(int i = 0; i < dayInfos.Count; i++)
        {
            dayInfos[i].SetStateNormal();
        }

        for(int i = 0; i < curDayIndex; i++)
        {
            dayInfos[i].SetStateReceived();
        }

        // Today's slot shows as received once claimed, and otherwise as the current claimable day.
        if(UserStorage.AttendanceReward)
        {
            dayInfos[curDayIndex].SetStateReceived();
        }
        else
        {
            dayInfos[curDayIndex].SetStateCurrent();
        }
    }

    private void SetButton_Get()
    {
        var received = UserStorage.AttendanceReward;
        btnGetOn.gameObject.SetActive(!received);
        btnGetOff.SetActive(received);
        // Keeps the popup open until the daily reward is taken.
        btnClose.gameObject.SetActive(received);
    }

    private void SetButton_AD()
    {
        var received = UserStorage.AttendanceAdReward;
        btnReward.gameObject.SetActive(!received);
        btnRewardReceived.SetActive(received);
        // 보상 광고에 넣을 보상 수량.
        lblAdRewardCount.text = string.Format("+{0}", dayInfos[curDayIndex].adRewardCount.ToString("N0"));
    }

    private void HandleReward(Qualetro.PuzzleRewardType _rewardType, int _rewardCount, Action _onEnd)
    {
        // This flag is cleared before the popup opens. If the opened popup is not a
        // PanelHintStageReward, Set is skipped.
        UserStorage.Attendance = false;
        var panel = GameManager.instance.OpenPopup(Qualetro.PopupType.attendanceReward, () => _onEnd()) as PanelHintStageReward;
        if (null == panel)
        {
            return;
        }

        panel.Set(_rewardType, _rewardCount, PanelHintStageReward.Mode.Bonus);
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(popupType);
    }

    private void OnClick_Get()
    {
        var curRewardType = dayInfos[curDayIndex].rewardType;
        var curRewardCount = dayInfos[curDayIndex].rewardCount;
        // The stored flag and the slot state change only in the close callback, so they update
        // after the reward popup has closed.
        HandleReward(curRewardType, curRewardCount, () =>
        {
            UserStorage.AttendanceReward = true;
            dayInfos[curDayIndex].SetStateReceived();
            SetButton_Get();

            // 전면광고. 첫날에는 타지 않는다.
            if (1 < UserStorage.PlayDays)
            {
                SingletonMB<HeyzapControl>.instance.ShowInterstitial(() => { });
            }
        });
    }

    private void OnClick_AD(Qualetro.PuzzleRewardType _rewardType)
    {
        EventBus.Dispatch(Qualetro.GameEventType.CLICK_AD, "attend");
        // The ad reward is granted only from the video's completion callback.
        SingletonMB<HeyzapControl>.instance.ShowRewardVideo(() =>
        {
            EventBus.Dispatch(Qualetro.GameEventType.AD_END, "attend");
            // The reward type comes from the button, which Init set up with Coin. The amount comes
            // from today's slot.
            var curRewardCount = dayInfos[curDayIndex].adRewardCount;
            HandleReward(_rewardType, curRewardCount, () =>
            {
                UserStorage.AttendanceAdReward = true;
                SetButton_AD();
            });
        });
    }
}
