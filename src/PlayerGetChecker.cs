/*
 * Shows one reward popup per queued player, one after another. Newly earned player IDs are pushed
 * onto the stored queue, and one popup action is scheduled per queue entry. Each popup's close
 * callback advances to the next, and when the schedule runs out, onEnd receives the queued count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Qualetro;

public class PlayerGetChecker : MonoBehaviour
{
    int rewardCount;
    /// <summary>
    /// Each entry takes the player ID popped for its turn.
    /// </summary>
    List<Action<int>> popupScheduler = new List<Action<int>>();
    int curScheduleIndex = -1;
    Action<int> onEnd = (int _rewardCount) => { };

    public void OpenPanel_NewPlayer(Action<int> _onEnd)
    {
        onEnd = _onEnd;

        curScheduleIndex = -1;
        popupScheduler.Clear();

        CheckNewPlayer();
        // Read after pushing, so players queued earlier but not yet shown are included in the
        // count.
        rewardCount = UserStorage.GetPlayerQueueCount();
        for (int i = 0; i < rewardCount; i++) popupScheduler.Add(OpenPanel_PlayerReward);

        PlayNextSchedule();
    }

    void CheckNewPlayer()
    {

        var playerIdList = GameManager.instance.GetRewardPlayerIdList();
        for (int i = 0; i < playerIdList.Count; i++)
        {
            UserStorage.PushPlayerQueue(playerIdList[i]);
        }
    }

    void PlayNextSchedule()
    {
        // Each step pops one ID from the queue, so the schedule length has to match the queue size
        // read above.
        curScheduleIndex++;
        if (HasNoSchedule(curScheduleIndex))
        {
            // Resetting to -1 lets a later OpenPanel_NewPlayer start from the first entry.
            curScheduleIndex = -1;
            onEnd(rewardCount);
            return;
        }

        var playerID = UserStorage.PopPlayerQueue();
        popupScheduler[curScheduleIndex](playerID);
    }

    bool HasNoSchedule(int _scheduleIndex)
    {
        return (popupScheduler.Count <= _scheduleIndex);
    }

    void OpenPanel_PlayerReward(int _playerID)
    {
        var panel = GameManager.instance.OpenPopup(PopupType.playerReward, () =>
        {
            // Closing this popup is what advances the schedule to the next reward.
            PlayNextSchedule();
        }) as PanelPlayerReward;

        if (null == panel) return;

        panel.Set(_playerID);
    }
}
