/*
 * Copies player progress between local UserStorage and the CloudControl key-value store. Save and
 * Load first make sure CloudControl is initialised, showing a loading indicator while it starts.
 * They then open a warning popup comparing hints, stars and coins on both sides, and act only if
 * the player confirms. After a short delay they run the matching Save* or Load* steps, each of
 * which uses one Constants key for both directions. Save writes every item and then calls
 * Synchronise once, reporting the result. Load writes every cloud value straight into local
 * storage. A new stored item therefore needs a Save and a Load method plus a call in both batches.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Qualetro;

public class GameStorage : MonoBehaviour
{
    /// <summary>
    /// Key and value pair for one stage entry. It is marked Serializable so JsonHelper can pack all
    /// entries into one cloud string.
    /// </summary>
    [Serializable]
    public class CloudStageData
    {
        public string key;
        public string data;

        public CloudStageData(string _key, string _data)
        {
            key = _key;
            data = _data;
        }
    }

    /// <summary>
    /// Seconds DoAfterDelay waits after the loading indicator opens and before a batch runs.
    /// </summary>
    private readonly float DELAY = 0.3f;
    /// <summary>
    /// Localization key shared by two notices: initialisation failure in Save and Synchronise
    /// failure.
    /// </summary>
    private readonly string STRING_SAVE_FAILED = "PS_UI_0080";

    /// <summary>
    /// When CloudControl isn't initialised, the loading indicator is closed in the Init callback
    /// whether or not Init succeeded. Only then does the save go ahead or a failure notice appear.
    /// </summary>
    public void Save()
    {
        if (SingletonMB<CloudControl>.instance.IsInitialised())
        {
            ProcessSave();
        }
        else
        {
            GameManager.instance.OpenLoading_DataSave();
            SingletonMB<CloudControl>.instance.Init((bool _success) => {
                GameManager.instance.CloseLoading_DataSave();
                if (_success)
                {
                    ProcessSave();
                }
                else
                {
                    GameManager.instance.OpenNotice(Localization.Get(STRING_SAVE_FAILED, true));
                }
            });
        }
    }

    /// <summary>
    /// Same flow as Save, with the data-load indicator and its own failure notice.
    /// </summary>
    public void Load()
    {
        if (SingletonMB<CloudControl>.instance.IsInitialised())
        {
            ProcessLoad();
        }
        else
        {
            GameManager.instance.OpenLoading_DataLoad();
            SingletonMB<CloudControl>.instance.Init((bool _success) => {
                GameManager.instance.CloseLoading_DataLoad();
                if (_success)
                {
                    ProcessLoad();
                }
                else
                {
                    GameManager.instance.OpenNotice(Localization.Get("PS_UI_0079", true));
                }
            });
        }
    }

    /// <summary>
    /// A null result from GetList is taken to mean the key was never stored in the cloud.
    /// </summary>
    public bool IsMyPlayersInCloud()
    {
        return null != SingletonMB<CloudControl>.instance.GetList(Constants.KEY_MY_PLAYERS);
    }

    /// <summary>
    /// The popup shows cloud values as old and local values as new, because a save overwrites the
    /// cloud. A cancel does nothing. After a confirm, the loading indicator stays open until the
    /// Synchronise callback.
    /// </summary>
    void ProcessSave()
    {
        var panel = GameManager.instance.OpenPopup(PopupType.warningDataSave) as PanelWarningDataSave;
        var data = new PanelWarningDataSave.Data();
        data.oldHint = GetHintInCloud();
        data.newHint = GetHintInLocal();
        data.oldStars = GetTotalStarInCloud();
        data.newStars = GetTotalStarInLocal();
        data.oldCoins = GetCoinsInCloud();
        data.newCoins = GetCoinsInLocal();

        panel.Set(data, (bool _ok) => {
            if (_ok)
            {
                GameManager.instance.OpenLoading_DataSave();

                StartCoroutine(DoAfterDelay(DELAY, () => {
                    // Each item is set before the single Synchronise below. An item left out of
                    // this list is never uploaded.
                    SaveAttendance();
                    SaveHint();
                    SaveCurStageType();
                    SaveOpenLevel();
                    SaveCurPlayer();
                    SaveMyPlayers();
                    SavePurchasedStage();
                    SaveTotalPlayingGames();
                    SaveTotalStar();
                    SaveStarForReward();
                    SaveReceiveStep1Coin();
                    SaveTotalPerfect();
                    SavePushTimes();
                    SavePlayDays();
                    SaveHintUseTimes();
                    SaveReview();
                    SaveTutorial();
                    SaveDailyPuzzle();
                    SaveCoin();
                    SaveNextSubsRewardDate();
                    SaveStageData();
                    SaveAdCoinFirst();
                    SaveAdCountForCoin();
                    SaveNotification();
                    SaveBank();

                    // Call synchronise after all save process finished.
                    SingletonMB<CloudControl>.instance.Synchronise((bool _success) => {
                        GameManager.instance.CloseLoading_DataSave();

                        if (_success)
                        {
                            GameManager.instance.OpenNotice(Localization.Get("PS_UI_0075", true));
                        }
                        else
                        {
                            GameManager.instance.OpenNotice(Localization.Get(STRING_SAVE_FAILED, true));
                        }
                    });
                }));
            }
        });
    }

    /// <summary>
    /// Stops with a notice when GameManager reports no saved data in the cloud. The popup reverses
    /// the save case: local values are old and cloud values are new.
    /// </summary>
    void ProcessLoad()
    {
        if (!GameManager.instance.IsSavedDataInCloud())
        {
            GameManager.instance.OpenNotice(Localization.Get("PS_UI_0078", true));
        }
        else
        {
            var panel = GameManager.instance.OpenPopup(PopupType.warningDataLoad) as PanelWarningDataLoad;
            var data = new PanelWarningDataLoad.Data();
            data.oldHint = GetHintInLocal();
            data.newHint = GetHintInCloud();
            data.oldStars = GetTotalStarInLocal();
            data.newStars = GetTotalStarInCloud();
            data.oldCoins = GetCoinsInLocal();
            data.newCoins = GetCoinsInCloud();

            panel.Set(data, (bool _ok) => {
                if (_ok)
                {
                    GameManager.instance.OpenLoading_DataLoad();

                    StartCoroutine(DoAfterDelay(DELAY, () => {
                        // Unlike saving, the indicator closes before the Load* calls run, since
                        // those calls have no callback to wait for.
                        GameManager.instance.CloseLoading_DataLoad();

                        LoadAttendance();
                        LoadHint();
                        LoadCurStageType();
                        LoadOpenLevel();
                        LoadCurPlayer();
                        LoadMyPlayers();
                        LoadPurchasedStage();
                        LoadTotalPlayingGames();
                        LoadTotalStar();
                        LoadStarForReward();
                        LoadReceiveStep1Coin();
                        LoadTotalPerfect();
                        LoadPushTimes();
                        LoadPlayDays();
                        LoadHintUseTimes();
                        LoadReview();
                        LoadTutorial();
                        LoadDailyPuzzle();
                        LoadCoin();
                        LoadNextSubsRewardDate();
                        LoadStageData();
                        LoadAdCoinFirst();
                        LoadAdCountForCoin();
                        LoadNotification();
                        LoadBank();

                        GameManager.instance.OpenNotice(Localization.Get("PS_UI_0072", true));
                    }));
                }
            });
        }
    }

    /// <summary>
    /// Runs as a coroutine on this component. If its GameObject is deactivated or destroyed during
    /// the delay, Unity stops the coroutine and _do never runs.
    /// </summary>
    IEnumerator DoAfterDelay(float _delay, Action _do)
    {
        yield return new WaitForSeconds(_delay);
        _do();
    }

    /// <summary>
    /// The three attendance flags are stored as separate cloud bools.
    /// </summary>
    void SaveAttendance()
    {
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_ATTENDANCE, GetAttendanceInLocal());
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_ATTENDANCE_REWARD, GetAttendanceRewardInLocal());
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_ATTENDANCE_AD_REWARD, GetAttendanceAdRewardInLocal());
    }

    void LoadAttendance()
    {
        UserStorage.Attendance = GetAttendanceInCloud();
        UserStorage.AttendanceReward = GetAttendanceRewardInCloud();
        UserStorage.AttendanceAdReward = GetAttendanceAdRewardInCloud();
    }

    bool GetAttendanceInCloud()
    {
        return SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_ATTENDANCE);
    }

    bool GetAttendanceInLocal()
    {
        return UserStorage.Attendance;
    }

    bool GetAttendanceRewardInCloud()
    {
        return SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_ATTENDANCE_REWARD);
    }

    bool GetAttendanceRewardInLocal()
    {
        return UserStorage.AttendanceReward;
    }

    bool GetAttendanceAdRewardInCloud()
    {
        return SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_ATTENDANCE_AD_REWARD);
    }

    bool GetAttendanceAdRewardInLocal()
    {
        return UserStorage.AttendanceAdReward;
    }

    void SaveHint()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_HINT, GetHintInLocal());
    }

    void LoadHint()
    {
        UserStorage.Hint = GetHintInCloud();
    }

    /// <summary>
    /// The cloud keeps a long, and the cast to int keeps only its low 32 bits under C#'s default
    /// unchecked conversion.
    /// </summary>
    int GetHintInCloud()
    {
        return (int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_HINT);
    }

    int GetHintInLocal()
    {
        return UserStorage.Hint;
    }

    void SaveCurStageType()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_CUR_STAGE_TYPE, UserStorage.CurStageType);
    }

    void LoadCurStageType()
    {
        UserStorage.CurStageType = (int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_CUR_STAGE_TYPE);
    }

    void SaveOpenLevel()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_OPEN_LEVEL, UserStorage.OpenLevel);
    }

    void LoadOpenLevel()
    {
        UserStorage.SetOpenLevel((int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_OPEN_LEVEL));
    }

    void SaveCurPlayer()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_CUR_PLAYER, UserStorage.CurPlayer);
    }

    void LoadCurPlayer()
    {
        UserStorage.CurPlayer = (int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_CUR_PLAYER);
    }

    /// <summary>
    /// Save value of MyPlayers.
    /// </summary>
    void SaveMyPlayers()
    {
        // The local array is copied into a List<int> to pass to SetList.
        var myPlayers = new List<int>(UserStorage.MyPlayers);
        SingletonMB<CloudControl>.instance.SetList(Constants.KEY_MY_PLAYERS, myPlayers);
    }

    /// <summary>
    /// Load MyPlayers from cloud.
    /// </summary>
    void LoadMyPlayers()
    {
        // A null list leaves the local value untouched. Each element is turned into text and
        // parsed, so a stored long 7 becomes "7" and then 7. Text that isn't a number throws
        // FormatException before the assignment at the end, so local data is unchanged.
        List<int> myPlayers = new List<int>();
        var list = SingletonMB<CloudControl>.instance.GetList(Constants.KEY_MY_PLAYERS);
        if (null == list)
        {
            return;
        }

        for (int i = 0; i < list.Count; ++i)
        {
            myPlayers.Add(int.Parse(list[i].ToString()));
        }

        UserStorage.MyPlayers = myPlayers.ToArray();
    }

    /// <summary>
    /// Save value of PurchasedStage
    /// </summary>
    void SavePurchasedStage()
    {
        var purchasedStage = new List<int>(UserStorage.PurchasedStage);

        SingletonMB<CloudControl>.instance.SetList(Constants.KEY_PURCHASED_STAGE, purchasedStage);
    }

    /// <summary>
    /// Load PurchasedStage from cloud.
    /// </summary>
    void LoadPurchasedStage()
    {
        // Follows the same rules as LoadMyPlayers: null keeps local data, and every element is
        // parsed from its text.
        List<int> purchasedStage = new List<int>();
        var list = SingletonMB<CloudControl>.instance.GetList(Constants.KEY_PURCHASED_STAGE);
        if (null == list)
        {
            return;
        }

        for (int i = 0; i < list.Count; ++i)
        {
            purchasedStage.Add(int.Parse(list[i].ToString()));
        }

        UserStorage.PurchasedStage = purchasedStage.ToArray();
    }

    void SaveTotalPlayingGames()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_TOTAL_PLAYING_GAMES, UserStorage.TotalPlayingGames);
    }

    void LoadTotalPlayingGames()
    {
        UserStorage.SetTotalPlayingGames((int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_TOTAL_PLAYING_GAMES));
    }

    void SaveTotalStar()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_TOTAL_STAR, GetTotalStarInLocal());
    }

    void LoadTotalStar()
    {
        UserStorage.SetTotalStar(GetTotalStarInCloud());
    }

    int GetTotalStarInCloud()
    {
        return (int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_TOTAL_STAR);
    }

    int GetTotalStarInLocal()
    {
        return UserStorage.TotalStar;
    }

    void SaveStarForReward()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_STAR_FOR_REWARD, GetStarForRewardInLocal());
    }

    void LoadStarForReward()
    {
        UserStorage.StarForReward = GetStarForRewardInCloud();
    }

    int GetStarForRewardInCloud()
    {
        return (int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_STAR_FOR_REWARD);
    }

    int GetStarForRewardInLocal()
    {
        return UserStorage.StarForReward;
    }

    void SaveReceiveStep1Coin()
    {
        // Stored as a bool under the step-1 coin key, paired with LoadReceiveStep1Coin.
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_RECEIVE_STEP_1_COIN_BY_STARS, GetReceiveStep1CoinInLocal());
    }

    void LoadReceiveStep1Coin()
    {
        UserStorage.ReceiveStep1CoinByStars = GetReceiveStep1CoinCloud();
    }

    bool GetReceiveStep1CoinCloud()
    {
        return SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_RECEIVE_STEP_1_COIN_BY_STARS);
    }

    bool GetReceiveStep1CoinInLocal()
    {
        return UserStorage.ReceiveStep1CoinByStars;
    }

    void SaveCoin()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_COIN, GetCoinsInLocal());
    }

    void LoadCoin()
    {
        UserStorage.Coin = GetCoinsInCloud();
    }

    void SaveNextSubsRewardDate()
    {
        SingletonMB<CloudControl>.instance.SetString(Constants.KEY_NEXT_SUBS_REWARD_DATE, UserStorage.NextSubsRewardDate);
    }

    /// <summary>
    /// An empty cloud string leaves the local reward date unchanged.
    /// </summary>
    void LoadNextSubsRewardDate()
    {
        string nextSubsRewardDate = SingletonMB<CloudControl>.instance.GetString(Constants.KEY_NEXT_SUBS_REWARD_DATE);
        if (!string.Equals(nextSubsRewardDate, string.Empty))
        {
            UserStorage.NextSubsRewardDate = nextSubsRewardDate;
        }
    }

    int GetCoinsInCloud()
    {
        return (int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_COIN);
    }

    int GetCoinsInLocal()
    {
        return UserStorage.Coin;
    }

    /// <summary>
    /// Also saves PerfectNumInTime, the counter that BankOpener compares with
    /// PERFECT_COUNT_FOR_REWARD and resets when a bank period ends.
    /// </summary>
    void SaveTotalPerfect()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_TOTAL_PERFECT, GetTotalPerfectInLocal());
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_PERFECT_NUM_IN_TIME, UserStorage.PerfectNumInTime);
    }

    void LoadTotalPerfect()
    {
        UserStorage.SetTotalPerfect(GetTotalPerfectInCloud());
        UserStorage.PerfectNumInTime = (int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_PERFECT_NUM_IN_TIME);
    }

    int GetTotalPerfectInCloud()
    {
        return (int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_TOTAL_PERFECT);
    }

    int GetTotalPerfectInLocal()
    {
        return UserStorage.TotalPerfect;
    }

    void SavePushTimes()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_PUSH_TIMES, UserStorage.PushTimes);
    }

    void LoadPushTimes()
    {
        UserStorage.SetPushTimes((int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_PUSH_TIMES));
    }

    void SavePlayDays()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_PLAY_DAYS, UserStorage.PlayDays);
    }

    void LoadPlayDays()
    {
        UserStorage.SetPlayDays((int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_PLAY_DAYS));
    }

    void SaveHintUseTimes()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_HINT_USE_TIMES, UserStorage.HintUseTimes);
    }

    void LoadHintUseTimes()
    {
        UserStorage.SetHintUseTimes((int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_HINT_USE_TIMES));
    }

    void SaveTutorial()
    {
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_HINT_TUTORIAL, UserStorage.HintTutorial);
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_COIN_TUTORIAL, UserStorage.CoinTutorial);
    }

    void LoadTutorial()
    {
        UserStorage.HintTutorial = SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_HINT_TUTORIAL);
        UserStorage.CoinTutorial = SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_COIN_TUTORIAL);
    }

    /// <summary>
    /// The day, the index and the open flag are saved together. Loading takes all three or none.
    /// </summary>
    void SaveDailyPuzzle()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_CUR_DAILY_DAY, UserStorage.CurDailyDay);
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_CUR_DAILY_INDEX, UserStorage.CurDailyIndex);
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_DAILY_PUZZLE_OPEN, UserStorage.DailyPuzzleOpen);
    }

    /// <summary>
    /// A cloud index below DAILY_FIRST_INDEX skips all three fields, keeping the local daily puzzle
    /// state.
    /// </summary>
    void LoadDailyPuzzle()
    {
        int curDailyIndex = (int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_CUR_DAILY_INDEX);
        if (curDailyIndex < DailyPuzzleController.DAILY_FIRST_INDEX)
        {
            return;
        }

        UserStorage.CurDailyDay = (int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_CUR_DAILY_DAY);
        UserStorage.CurDailyIndex = curDailyIndex;
        UserStorage.DailyPuzzleOpen = SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_DAILY_PUZZLE_OPEN);
    }

    void SaveReview()
    {
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_REVIEW, UserStorage.Review);
    }

    void LoadReview()
    {
        UserStorage.Review = SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_REVIEW);
    }

    /// <summary>
    /// Only unlocked stage entries from TableStage are sent, as one JSON array of key and data
    /// pairs. When there are none, the cloud key is not written and any earlier cloud value stays.
    /// </summary>
    void SaveStageData()
    {
        var cloudStageDatas = new List<CloudStageData>();
        var unlockedStageDatas = SingletonMB<TableStage>.instance.GetUnlockedStageDatas();
        foreach (var unlockedStageData in unlockedStageDatas)
        {
            cloudStageDatas.Add(new CloudStageData(unlockedStageData.Key, unlockedStageData.Value));
        }

        if (0 < cloudStageDatas.Count)
        {
            string json = JsonHelper.ToJson<CloudStageData>(cloudStageDatas.ToArray());
            SingletonMB<CloudControl>.instance.SetString(Constants.KEY_STAGE_DATAS, json);
        }
    }

    void LoadStageData()
    {
        string json = SingletonMB<CloudControl>.instance.GetString(Constants.KEY_STAGE_DATAS);
        // Returning before the delete keeps local stage data when the cloud has none, missing or
        // empty.
        if (string.IsNullOrEmpty(json)) return;
        DeleteAllStageData(); // Remove local data to prevent overflow

        // Each entry is written back to local storage under its own key.
        var cloudStageDatas = JsonHelper.FromJson<CloudStageData>(json);
        for (int i = 0; i < cloudStageDatas.Length; i++)
        {
            UserStorage.SetString(cloudStageDatas[i].key, cloudStageDatas[i].data);
        }

        // After loading stage data, TableStage should be reset for updating currentPlayLevel
        SingletonMB<TableStage>.instance.Set();
    }

    void SaveAdCoinFirst()
    {
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_AD_COIN_FIRST, UserStorage.AdCoinFirst);
    }

    void LoadAdCoinFirst()
    {
        UserStorage.AdCoinFirst = SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_AD_COIN_FIRST);
    }

    void SaveAdCountForCoin()
    {
        SingletonMB<CloudControl>.instance.SetLong(Constants.KEY_AD_COUNT_FOR_COIN, UserStorage.AdCountForCoin);
    }

    void LoadAdCountForCoin()
    {
        UserStorage.AdCountForCoin = (int)SingletonMB<CloudControl>.instance.GetLong(Constants.KEY_AD_COUNT_FOR_COIN);
    }

    /// <summary>
    /// Saves the notification setting and the notification-panel flag as two separate cloud bools.
    /// </summary>
    void SaveNotification()
    {
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_NOTIFICATION, UserStorage.Notification);
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_SHOW_NOTIFICATION_PANEL, UserStorage.ShowNotificationPanel);
    }

    void LoadNotification()
    {
        UserStorage.Notification = SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_NOTIFICATION);
        UserStorage.ShowNotificationPanel = SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_SHOW_NOTIFICATION_PANEL);
    }

    /// <summary>
    /// Saves both bank values that BankOpener reads: the first-bank flag and the period close date.
    /// </summary>
    void SaveBank()
    {
        SingletonMB<CloudControl>.instance.SetBool(Constants.KEY_BANK_NO_FIRST, UserStorage.BankNoFirst);
        SingletonMB<CloudControl>.instance.SetString(Constants.KEY_BANK_CLOSE_DATE, UserStorage.BankCloseDate);
    }

    /// <summary>
    /// An empty cloud close date keeps the local date. The first-bank flag is always overwritten.
    /// </summary>
    void LoadBank()
    {
        UserStorage.BankNoFirst = SingletonMB<CloudControl>.instance.GetBool(Constants.KEY_BANK_NO_FIRST);
        string bankCloseDate = SingletonMB<CloudControl>.instance.GetString(Constants.KEY_BANK_CLOSE_DATE);
        if (!string.Equals(bankCloseDate, string.Empty))
        {
            UserStorage.BankCloseDate = bankCloseDate;
        }
    }

    /// <summary>
    /// Deletes every stage key TableStage knows, not only unlocked ones. Stages missing from the
    /// cloud copy are therefore cleared rather than left behind.
    /// </summary>
    private void DeleteAllStageData()
    {
        var keys = SingletonMB<TableStage>.instance.GetAllStageDataKey();
        for (int i = 0; i < keys.Count; ++i)
        {
            UserStorage.DeleteKey(keys[i]);
        }
    }
}
