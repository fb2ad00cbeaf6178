/*
 * Turns counter events from the event bus into achievement completions. Init subscribes
 * OnGameEvent to the bus. It then fills a table that maps each of eight event types to an
 * AchievementInfo, which holds achievement ids and their numeric thresholds. When one of those
 * events arrives, its parameter is read as the current total and passed to the matching
 * AchievementInfo. That object asks SocialControl which ids are still open and completes every
 * open id whose threshold the total has reached. Other event types are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using Qualetro.EventBusSystem;

public class AchievementControl : SingletonMB<AchievementControl>
{
    /// <summary>
    /// Holds the threshold list for one event type and keeps no progress of its own, so each check
    /// uses only the total passed in and the completion state held by SocialControl.
    /// </summary>
    class AchievementInfo
    {
        Qualetro.GameEventType eventType;
        /// <summary>
        /// Maps achievement id to the value the total must reach. Dictionary.Add throws on a
        /// repeated id, so each id can be added only once per info.
        /// </summary>
        Dictionary<string, float> targetValues = new Dictionary<string, float>();

        public AchievementInfo(Qualetro.GameEventType _eventType)
        {
            eventType = _eventType;
        }

        public void AddTarget(string _id, float _targetValue)
        {
            targetValues.Add(_id, _targetValue);
        }

        /// <summary>
        /// Expects a running total, not an increment, because progress is the total divided by the
        /// threshold. One call can complete several ids: with the PlayGames thresholds and a total
        /// of 25, the 10 and 20 entries give 2.5 and 1.25 and complete, while 50 gives 0.5 and
        /// stays open.
        /// </summary>
        public void UpdateInfo(float _currentValue)
        {
            foreach(var item in targetValues)
            {
                // Ids that are already completed are skipped, so later events do not call
                // CompleteAchievement for them again.
                if(SingletonMB<SocialControl>.instance.IsAchievementCompleted(item.Key))
                    continue;
                // Every threshold registered in this class is positive, so this never divides by
                // zero; a total of 0 gives progress 0 and completes nothing.
                float progress = _currentValue / item.Value;
                if(1.0f <= progress)
                {
                    SingletonMB<SocialControl>.instance.CompleteAchievement(item.Key);
                }
                    
            }
        }
    }

    /// <summary>
    /// Keyed by event type, with one entry per InitInfo method; filled only by InitInfos and read
    /// by OnGameEvent.
    /// </summary>
    Dictionary<Qualetro.GameEventType, AchievementInfo> infos = new Dictionary<Qualetro.GameEventType, AchievementInfo>();


    /// <summary>
    /// Call once: a second call would make infos.Add throw ArgumentException for the event types
    /// already registered.
    /// </summary>
    public void Init()
    {
        EventBus.Subscribe<Qualetro.GameEventType>(OnGameEvent);

        InitInfos();
    }

    /// <summary>
    /// Each InitInfo method builds the thresholds for one event type. A new category needs a method
    /// here and its event type added to IsAchievementEvent, or its events are dropped.
    /// </summary>
    void InitInfos()
    {
        InitInfo_PlayGames();
        InitInfo_GetStars();

        InitInfo_OpenLevel();
        InitInfo_PushBlock();

        InitInfo_ChangePlayDays();
        InitInfo_UseHint();
        InitInfo_GetMyPlayer();
        InitInfo_GetPerfect();
    }

    /// <summary>
    /// Thresholds are listed in ascending order, but UpdateInfo checks each one on its own and does
    /// not depend on that order.
    /// </summary>
    void InitInfo_PlayGames()
    {
        AchievementInfo info = new AchievementInfo(Qualetro.GameEventType.PlayGames);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_GAMES_10, 10);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_GAMES_20, 20);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_GAMES_50, 50);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_GAMES_100, 100);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_GAMES_300, 300);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_GAMES_500, 500);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_GAMES_1000, 1000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_GAMES_3000, 3000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_GAMES_5000, 5000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_GAMES_7500, 7500);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_GAMES_10000, 10000);
        infos.Add(Qualetro.GameEventType.PlayGames, info);
    }

    void InitInfo_GetStars()
    {
        AchievementInfo info = new AchievementInfo(Qualetro.GameEventType.GetStars);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_STARS_10, 10);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_STARS_20, 20);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_STARS_50, 50);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_STARS_100, 100);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_STARS_300, 300);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_STARS_500, 500);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_STARS_1000, 1000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_STARS_3000, 3000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_STARS_5000, 5000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_STARS_7500, 7500);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_STARS_10000, 10000);
        infos.Add(Qualetro.GameEventType.GetStars, info);
    }

    void InitInfo_OpenLevel()
    {
        AchievementInfo info = new AchievementInfo(Qualetro.GameEventType.OpenLevel);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_OPEN_LEVEL_2, 2);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_OPEN_LEVEL_3, 3);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_OPEN_LEVEL_4, 4);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_OPEN_LEVEL_5, 5);
        infos.Add(Qualetro.GameEventType.OpenLevel, info);
    }

    void InitInfo_PushBlock()
    {
        AchievementInfo info = new AchievementInfo(Qualetro.GameEventType.PushBlock);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PUSH_TIMES_100, 100);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PUSH_TIMES_200, 200);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PUSH_TIMES_500, 500);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PUSH_TIMES_1000, 1000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PUSH_TIMES_5000, 5000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PUSH_TIMES_10000, 10000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PUSH_TIMES_30000, 30000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PUSH_TIMES_50000, 50000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PUSH_TIMES_70000, 70000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PUSH_TIMES_90000, 90000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PUSH_TIMES_120000, 120000);
        infos.Add(Qualetro.GameEventType.PushBlock, info);
    }

    void InitInfo_ChangePlayDays()
    {
        AchievementInfo info = new AchievementInfo(Qualetro.GameEventType.ChangePlayDays);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_2_DAYS, 2);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_4_DAYS, 4);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_7_DAYS, 7);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_20_DAYS, 20);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_50_DAYS, 50);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_100_DAYS, 100);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_150_DAYS, 150);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_200_DAYS, 200);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_250_DAYS, 250);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_300_DAYS, 300);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PLAY_365_DAYS, 365);
        infos.Add(Qualetro.GameEventType.ChangePlayDays, info);
    }

    void InitInfo_UseHint()
    {
        AchievementInfo info = new AchievementInfo(Qualetro.GameEventType.UseHint);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_5, 5);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_10, 10);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_20, 20);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_30, 30);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_50, 50);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_100, 100);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_200, 200);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_300, 300);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_500, 500);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_1000, 1000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_2000, 2000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_3000, 3000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_5000, 5000);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_7500, 7500);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_HINT_USE_TIMES_10000, 10000);
        infos.Add(Qualetro.GameEventType.UseHint, info);
    }

    void InitInfo_GetMyPlayer()
    {
        AchievementInfo info = new AchievementInfo(Qualetro.GameEventType.GetMyPlayer);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_MY_PLAYER_NUM_5, 5);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_MY_PLAYER_NUM_10, 10);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_MY_PLAYER_NUM_15, 15);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_MY_PLAYER_NUM_25, 25);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_MY_PLAYER_NUM_35, 35);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_MY_PLAYER_NUM_45, 45);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_MY_PLAYER_NUM_60, 60);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_MY_PLAYER_NUM_75, 75);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_MY_PLAYER_NUM_90, 90);
        infos.Add(Qualetro.GameEventType.GetMyPlayer, info);
    }

    void InitInfo_GetPerfect()
    {
        AchievementInfo info = new AchievementInfo(Qualetro.GameEventType.GetPerfect);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PERFECT_3, 3);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PERFECT_5, 5);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PERFECT_10, 10);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PERFECT_50, 50);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PERFECT_100, 100);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PERFECT_200, 200);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PERFECT_300, 300);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PERFECT_500, 500);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PERFECT_800, 800);
        info.AddTarget(Qualetro.Constants.ACHIEVEMENT_PERFECT_1200, 1200);
        infos.Add(Qualetro.GameEventType.GetPerfect, info);
    }

    /// <summary>
    /// Lists exactly the eight event types that InitInfos registers, which lets OnGameEvent index
    /// infos directly; a type listed here but missing from infos would throw KeyNotFoundException.
    /// </summary>
    bool IsAchievementEvent(Qualetro.GameEventType _e)
    {
        return Qualetro.GameEventType.PlayGames == _e ||
            Qualetro.GameEventType.GetStars == _e ||
            Qualetro.GameEventType.OpenLevel == _e ||
            Qualetro.GameEventType.PushBlock == _e ||
            Qualetro.GameEventType.ChangePlayDays == _e ||
            Qualetro.GameEventType.UseHint == _e || 
            Qualetro.GameEventType.GetMyPlayer == _e || 
            Qualetro.GameEventType.GetPerfect == _e;
    }

    /// <summary>
    /// Receives every event type dispatched on the bus, so the filter has to run first.
    /// </summary>
    void OnGameEvent(Qualetro.GameEventType _e, object _param)
    {
        if(false == IsAchievementEvent(_e))
            return;

        // The unboxing cast requires the parameter to be a boxed int; a boxed float, a boxed long
        // or null would throw. The int then widens to float for the division in UpdateInfo.
        infos[_e].UpdateInfo((int)_param);
    }

}
