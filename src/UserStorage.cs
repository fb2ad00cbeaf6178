/*
 * Keeps the player's saved settings, progress, purchases and counters in EncryptedPlayerPrefs
 * behind static properties. Each getter returns a fixed or computed default when its key is
 * absent, and most setters persist the value directly. Many setters write only on a real change
 * and then dispatch a GameEventType on the EventBus so listeners can refresh, and some setters
 * also update related entries. Array entries such as owned players, purchased stages, old modes
 * and the reward queue are edited by copying the array into a List, changing it and writing the
 * whole array back. Init must run before GetGameEventValue, because it fills the lookup table that
 * maps each PlayerGetType to a counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Qualetro;
using Qualetro.EventBusSystem;
using UnityEngine;
using UnityEngine.Scripting;

public class UserStorage
{
    /// <summary>
    /// Stays null until Init runs, so GetGameEventValue throws before then. A PlayerGetType that
    /// was never registered, such as none, throws KeyNotFoundException.
    /// </summary>
    static Dictionary<PlayerGetType, Func<int>> eventValueGetters;

    /// <summary>
    /// Uses a 12-hour clock with an AM/PM designator. The bank close date below is written with a
    /// different, 24-hour pattern.
    /// </summary>
    public static readonly string TIME_FORMAT = "MM/dd/yyyy hh:mm:ss tt";
    /// <summary>
    /// Serves as AdCountForCoin's default and as the value it is refilled to when DailyPuzzleOpen
    /// is set to true.
    /// </summary>
    public static readonly int AD_MAX_COUNT_FOR_COIN = 5;
    #region properties
    public static bool Notification
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool(Constants.KEY_NOTIFICATION, false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool(Constants.KEY_NOTIFICATION, value);
        }
    }

    public static bool ShowNotificationPanel
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool(Constants.KEY_SHOW_NOTIFICATION_PANEL, false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool(Constants.KEY_SHOW_NOTIFICATION_PANEL, value);
        }
    }

    /// <summary>
    /// Setting it to true refills AdCountForCoin before the flag is stored. The
    /// ChangeDailyPuzzleOpenFlag event fires on every assignment, even an unchanged one, with the
    /// new bool as its payload.
    /// </summary>
    public static bool DailyPuzzleOpen
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool(Constants.KEY_DAILY_PUZZLE_OPEN, false);
        }
        set
        {
            if (value)
            {
                AdCountForCoin = AD_MAX_COUNT_FOR_COIN;
            }
            
            EncryptedPlayerPrefs.SetBool(Constants.KEY_DAILY_PUZZLE_OPEN, value);
            EventBus.Dispatch<GameEventType>(GameEventType.ChangeDailyPuzzleOpenFlag, value);
        }
    }

    /// <summary>
    /// When no date has been stored, the getter returns today's short date in the current culture
    /// without saving it, so an unset key reads as "today".
    /// </summary>
    public static string NextDailyPuzzleOpenDate
    {
        get
        {
            return EncryptedPlayerPrefs.GetString(Constants.KEY_NEXT_DAILY_PUZZLE_OPEN_DATE, TimeUtil.Now.ToShortDateString());
        }
        set
        {
            EncryptedPlayerPrefs.SetString(Constants.KEY_NEXT_DAILY_PUZZLE_OPEN_DATE, value);
        }
    }

    public static int CurDailyDay
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_CUR_DAILY_DAY, 0);
        }
        set
        {
            EncryptedPlayerPrefs.SetInt(Constants.KEY_CUR_DAILY_DAY, value);
        }
    }

    /// <summary>
    /// Defaults to 1, while CurDailyDay defaults to 0.
    /// </summary>
    public static int CurDailyIndex
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_CUR_DAILY_INDEX, 1);
        }
        set
        {
            EncryptedPlayerPrefs.SetInt(Constants.KEY_CUR_DAILY_INDEX, value);
        }
    }

    /// <summary>
    /// Defaults to true, so it reads as "first" until something writes false.
    /// </summary>
    public static bool FirstSubscription
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("FirstSubscription", true);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool("FirstSubscription", value);
        }
    }

    public static string NextSubsRewardDate
    {
        get
        {
            return EncryptedPlayerPrefs.GetString(Constants.KEY_NEXT_SUBS_REWARD_DATE, TimeUtil.Now.ToShortDateString());
        }
        set
        {
            EncryptedPlayerPrefs.SetString(Constants.KEY_NEXT_SUBS_REWARD_DATE, value);
        }
    }

    /// <summary>
    /// When unset, the default comes from ToShortTimeString, which gives the current time rather
    /// than a date.
    /// </summary>
    public static string SubsPopupOpenDate
    {
        get
        {
            return EncryptedPlayerPrefs.GetString("SubsPopupOpenDate", TimeUtil.Now.ToShortTimeString());
        }
        set
        {
            EncryptedPlayerPrefs.SetString("SubsPopupOpenDate", value);
        }
    }

    /// <summary>
    /// The setter writes the whole array and dispatches ChangeOldModes on every assignment.
    /// AddOldMode, RemoveOldMode and SetOpenLevel all go through it.
    /// </summary>
    public static int [] OldModes
    {
        get
        {
            return EncryptedPlayerPrefs.GetIntArray("oldModes", 0, 0);
        }
        set
        {
            EncryptedPlayerPrefs.SetIntArray("oldModes", value);
            EventBus.Dispatch<GameEventType>(GameEventType.ChangeOldModes);
        }
    }

    public static int BundleVersion
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_BUNDLE_VERSION, 0);
        }
        // Writes only when the value differs, and raises no event.
        set
        {
            if (BundleVersion != value)
            {
                EncryptedPlayerPrefs.SetInt(Constants.KEY_BUNDLE_VERSION, value);
            }
        }
    }

    public static bool HintTutorial
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool(Constants.KEY_HINT_TUTORIAL, false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool(Constants.KEY_HINT_TUTORIAL, value);
        }
    }

    public static bool CoinTutorial
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool(Constants.KEY_COIN_TUTORIAL, false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool(Constants.KEY_COIN_TUTORIAL, value);
        }
    }

    public static int Hint
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_HINT, 0);
        }
        // Writes and raises ChangeHintCount only on a real change. The value is not clamped, so a
        // negative count is stored as given.
        set
        {
            if (Hint != value)
            {
                EncryptedPlayerPrefs.SetInt(Constants.KEY_HINT, value);
                EventBus.Dispatch<GameEventType>(GameEventType.ChangeHintCount);
            }
        }
    }

    /// <summary>
    /// Because the default is AD_MAX_COUNT_FOR_COIN, a key that was never written reads as a full
    /// allowance of 5.
    /// </summary>
    public static int AdCountForCoin
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_AD_COUNT_FOR_COIN, AD_MAX_COUNT_FOR_COIN);
        }
        set
        {
            EncryptedPlayerPrefs.SetInt(Constants.KEY_AD_COUNT_FOR_COIN, value);
        }
    }

    public static bool AdCoinFirst
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool(Constants.KEY_AD_COIN_FIRST, false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool(Constants.KEY_AD_COIN_FIRST, value);
        }
    }

    public static bool NoAds
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("User.NoAds", false);
        }
        // Writes and dispatches ChangeNoAds only when the flag actually flips.
        set
        {
            if (NoAds != value)
            {
                EncryptedPlayerPrefs.SetBool("User.NoAds", value);
                EventBus.Dispatch<GameEventType>(GameEventType.ChangeNoAds);
            }
        }
    }

    public static bool BankRewardToReceive
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("BankRewardToReceive", false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool("BankRewardToReceive", value);
        }
    }

    public static bool BankNoFirst
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool(Constants.KEY_BANK_NO_FIRST, false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool(Constants.KEY_BANK_NO_FIRST, value);
        }
    }


    /// <summary>
    /// While the key is unset, each read computes a new "now + 7 days", so the deadline moves
    /// forward until something stores it. Every write dispatches ChangeBankCloseDate.
    /// </summary>
    public static string BankCloseDate
    {
        get
        {
            return EncryptedPlayerPrefs.GetString(Constants.KEY_BANK_CLOSE_DATE, GetBankCloseDateResetValue());
        }
        set
        {
            EncryptedPlayerPrefs.SetString(Constants.KEY_BANK_CLOSE_DATE, value);
            EventBus.Dispatch<GameEventType>(GameEventType.ChangeBankCloseDate);
        }
    }

    /// <summary>
    /// Goes through the BankCloseDate setter, so the new deadline is persisted and
    /// ChangeBankCloseDate fires.
    /// </summary>
    public static void ResetBankCloseDate()
    {
        BankCloseDate = GetBankCloseDateResetValue();
    }

    /// <summary>
    /// Uses a 24-hour pattern with a leading month. For example, 14:05 today gives the date seven
    /// days ahead followed by "14:05:00".
    /// </summary>
    static string GetBankCloseDateResetValue()
    {
        return TimeUtil.Now.AddDays(7).ToString("MM/dd/yyyy HH:mm:ss");
    }

    public static int PerfectNumInTime
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_PERFECT_NUM_IN_TIME, 0);
        }
        // Writes and dispatches only on change. TotalPerfect's setter also raises this value by
        // one.
        set
        {
            if (value != PerfectNumInTime)
            {
                EncryptedPlayerPrefs.SetInt(Constants.KEY_PERFECT_NUM_IN_TIME, value);
                EventBus.Dispatch<GameEventType>(GameEventType.ChangePerfectNumInTime);
            }
        }
    }
    
    public static bool IsMembership
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("membership", false);
        }
        // Writes only on change, and raises no event.
        set
        {
            if (IsMembership != value)
            {
                EncryptedPlayerPrefs.SetBool("membership", value);
            }
        }
    }

    public static bool Attendance
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("Attendance", false);
        }
        // The flag is stored first. Setting it to true then clears both reward flags so the new
        // attendance can be claimed again, while false leaves them as they are.
        set
        {
            EncryptedPlayerPrefs.SetBool("Attendance", value);
            if (value)
            {
                AttendanceReward = false;
                AttendanceAdReward = false;
            }
        }
    }
    
    public static bool FirstAttendance
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("FirstAttendance", true);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool("FirstAttendance", value);
        }
    }
    
    public static bool AttendanceReward
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("AttendanceReward", false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool("AttendanceReward", value);
        }
    }
    
    public static bool AttendanceAdReward
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("AttendanceAdReward", false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool("AttendanceAdReward", value);
        }
    }
    
    /// <summary>
    /// Defaults to the current year, and RunTimeDay defaults to today's day of year, so an unset
    /// pair reads as today.
    /// </summary>
    public static int RunTimeYear
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt("User.RunTimeYear", TimeUtil.Now.Year);
        }
        set
        {
            EncryptedPlayerPrefs.SetInt("User.RunTimeYear", value);
        }
    }

    public static int RunTimeDay
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt("User.RunTimeDay", TimeUtil.Now.DayOfYear);
        }
        set
        {
            EncryptedPlayerPrefs.SetInt("User.RunTimeDay", value);
        }
    }

    public static string RewardedTimeFromTitle
    {
        get
        {
            return EncryptedPlayerPrefs.GetString("RTFromTitle", string.Empty);
        }
        // string.CompareTo is culture-sensitive. The write and the ChangeRewardedTimeFromTitle
        // event happen only when the strings compare as different.
        set
        {
            if (RewardedTimeFromTitle.CompareTo(value) != 0)
            {
                EncryptedPlayerPrefs.SetString("RTFromTitle", value);
                EventBus.Dispatch<GameEventType>(GameEventType.ChangeRewardedTimeFromTitle);
            }
        }
    }

    public static int ClearNum
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt("ClearNum", 0);
        }
        set
        {
            EncryptedPlayerPrefs.SetInt("ClearNum", value);
        }
    }

    public static int CurStageType
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_CUR_STAGE_TYPE, 0);
        }
        // Dispatches on every assignment. The payload is read back from storage after the write
        // and cast to ModeType.
        set
        {
            EncryptedPlayerPrefs.SetInt(Constants.KEY_CUR_STAGE_TYPE, value);
            EventBus.Dispatch<GameEventType>(GameEventType.ChangeStageType, (ModeType)CurStageType);
        }
    }

    public static int OpenLevel
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_OPEN_LEVEL, 0);
        }
        // Writes and dispatches only on change. The event payload is the stored value plus one,
        // which matches GetGameEventValue_OpenLevel; storing 4 sends 5.
        set
        {
            if (value != OpenLevel)
            {
                SetOpenLevel(value);
                EventBus.Dispatch<GameEventType>(GameEventType.OpenLevel, (value + 1));
            }
        }
    }

    /// <summary>
    /// Writes without raising OpenLevel. The level number is also cast to ModeType, and that mode
    /// is removed from OldModes if present, which fires ChangeOldModes. For example, _value 3
    /// removes (ModeType)3.
    /// </summary>
    public static void SetOpenLevel(int _value)
    {
        EncryptedPlayerPrefs.SetInt(Constants.KEY_OPEN_LEVEL, _value);
        if (IsOldModes((ModeType)_value))
        {
            RemoveOldMode((ModeType)_value);
        }
    }

    public static int CurPlayer
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_CUR_PLAYER, 0);
        }
        // Only on a real change, it calls GameManager.instance.OnChangePlayer directly instead of
        // using the EventBus, so a GameManager instance must exist at that moment.
        set
        {
            if (CurPlayer != value)
            {
                EncryptedPlayerPrefs.SetInt(Constants.KEY_CUR_PLAYER, value);
                GameManager.instance.OnChangePlayer();
            }
        }
    }

    /// <summary>
    /// Holds owned player ids. AddPlayer keeps the entries unique.
    /// </summary>
    public static int[] MyPlayers
    {
        get
        {
            return EncryptedPlayerPrefs.GetIntArray(Constants.KEY_MY_PLAYERS, 0, 0);
        }
        set
        {
            EncryptedPlayerPrefs.SetIntArray(Constants.KEY_MY_PLAYERS, value);
        }
    }

    public static int[] PurchasedStage
    {
        get
        {
            return EncryptedPlayerPrefs.GetIntArray(Constants.KEY_PURCHASED_STAGE, 0, 0);
        }
        set
        {
            EncryptedPlayerPrefs.SetIntArray(Constants.KEY_PURCHASED_STAGE, value);
        }
    }

    public static string [] PricesChina
    {
        get
        {
            return EncryptedPlayerPrefs.GetStringArray("PricesChina", string.Empty, 0);
        }
        set
        {
            EncryptedPlayerPrefs.SetStringArray("PricesChina", value);
        }
    }
    
    public static string [] Prices
    {
        get
        {
            return EncryptedPlayerPrefs.GetStringArray("Prices", string.Empty, 0);
        }
        set
        {
            EncryptedPlayerPrefs.SetStringArray("Prices", value);
        }
    }
    
    public static int PlayerRewardTotalCount
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt("playerRewardCount", 0);
        }
        set
        {
            EncryptedPlayerPrefs.SetInt("playerRewardCount", value);
        }
    }

    public static int TotalPlayingGames
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_TOTAL_PLAYING_GAMES, 0);
        }
        // Writes and dispatches PlayGames with the new total only on change. SetTotalPlayingGames
        // stores the value without any event.
        set
        {
            if (value != TotalPlayingGames)
            {
                SetTotalPlayingGames(value);
                EventBus.Dispatch<GameEventType>(GameEventType.PlayGames, value);
            }
        }
    }

    public static void SetTotalPlayingGames(int _value)
    {
        EncryptedPlayerPrefs.SetInt(Constants.KEY_TOTAL_PLAYING_GAMES, _value);
    }

    public static int TotalStar
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_TOTAL_STAR, 0);
        }
        // On a change it stores the value, submits it to the total-star leaderboard through
        // SocialControl and dispatches GetStars. SetTotalStar only stores.
        set
        {
            if (value != TotalStar)
            {
                SetTotalStar(value);
                SingletonMB<SocialControl>.instance.SetScore(Constants.LEADERBOARD_TOTAL_STAR, value, null);
                EventBus.Dispatch<GameEventType>(GameEventType.GetStars, value);
            }
        }
    }

    public static void SetTotalStar(int _value)
    {
        EncryptedPlayerPrefs.SetInt(Constants.KEY_TOTAL_STAR, _value);
    }

    public static int StarForReward
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_STAR_FOR_REWARD, 0);
        }
        set
        {
            EncryptedPlayerPrefs.SetInt(Constants.KEY_STAR_FOR_REWARD, value);
        }
    }

    public static bool ReceiveStep1CoinByStars
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool(Constants.KEY_RECEIVE_STEP_1_COIN_BY_STARS, false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool(Constants.KEY_RECEIVE_STEP_1_COIN_BY_STARS, value);
        }
    }

    public static int TotalPerfect
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_TOTAL_PERFECT, 0);
        }
        // Any increase raises PerfectNumInTime by exactly one, whatever the size of the step;
        // going from 10 to 13 adds 1, and a decrease adds nothing. That event fires before the
        // leaderboard submit and GetPerfect.
        set
        {
            if (value != TotalPerfect)
            {
                if (TotalPerfect < value)
                {
                    PerfectNumInTime += 1;
                }
                SetTotalPerfect(value);
                SingletonMB<SocialControl>.instance.SetScore(Constants.LEADERBOARD_TOTAL_PERFECT, value, null);
                EventBus.Dispatch<GameEventType>(GameEventType.GetPerfect, value);
            }
        }
    }

    public static int Coin
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_COIN, 0);
        }
        // Writes and dispatches ChangeCoinCount only on change. The value is not clamped at zero.
        set
        {
            if (Coin != value)
            {
                EncryptedPlayerPrefs.SetInt(Constants.KEY_COIN, value);
                EventBus.Dispatch<GameEventType>(GameEventType.ChangeCoinCount);
            }
        }
    }


    /// <summary>
    /// Stores the value without the leaderboard submit, the event or the PerfectNumInTime
    /// increment.
    /// </summary>
    public static void SetTotalPerfect(int _value)
    {
        EncryptedPlayerPrefs.SetInt(Constants.KEY_TOTAL_PERFECT, _value);
    }

    public static int PushTimes
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_PUSH_TIMES, 0);
        }
        set
        {
            if (value != PushTimes)
            {
                SetPushTimes(value);
                EventBus.Dispatch<GameEventType>(GameEventType.PushBlock, value);
            }
        }
    }

    public static void SetPushTimes(int _value)
    {
        EncryptedPlayerPrefs.SetInt(Constants.KEY_PUSH_TIMES, _value);
    }

    public static int PlayDays
    {
        get
        {
            // Defaults to 1, so the first session already counts as one day.
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_PLAY_DAYS, 1);
        }
        set
        {
            if (value != PlayDays)
            {
                SetPlayDays(value);
                EventBus.Dispatch<GameEventType>(GameEventType.ChangePlayDays, value);
            }
        }
    }

    public static void SetPlayDays(int _value)
    {
        EncryptedPlayerPrefs.SetInt(Constants.KEY_PLAY_DAYS, _value);
    }

    public static int HintUseTimes
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt(Constants.KEY_HINT_USE_TIMES, 0);
        }
        set
        {
            if (value != HintUseTimes)
            {
                SetHintUseTimes(value);
                EventBus.Dispatch<GameEventType>(GameEventType.UseHint, value);
            }
        }
    }

    public static void SetHintUseTimes(int _value)
    {
        EncryptedPlayerPrefs.SetInt(Constants.KEY_HINT_USE_TIMES, _value);
    }

    public static bool Bgm
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("User.Bgm", true);
        }
        // The audio category volume is set to 1 or 0 before the flag is stored. The getter only
        // reads storage, so the volume changes only when this setter runs.
        set
        {
            if (value)
            {
                AudioController.GetCategory("BGM").Volume = 1;
            }
            else
            {
                AudioController.GetCategory("BGM").Volume = 0;
            }
            EncryptedPlayerPrefs.SetBool("User.Bgm", value);
        }
    }

    public static bool SFX
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("User.SFX", true);
        }
        // Mirrors Bgm for the SFX category.
        set
        {
            if (value)
            {
                AudioController.GetCategory("SFX").Volume = 1;
            }
            else
            {
                AudioController.GetCategory("SFX").Volume = 0;
            }
            EncryptedPlayerPrefs.SetBool("User.SFX", value);
        }
    }

    public static bool Taptic
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("Taptic", true);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool("Taptic", value);
        }
    }

    public static bool Review
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool(Constants.KEY_REVIEW, false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool(Constants.KEY_REVIEW, value);
        }
    }

    public static int ReviewIndex
    {
        get
        {
            // Defaults to 1.
            return EncryptedPlayerPrefs.GetInt("ReviewIndex", 1);
        }
        set
        {
            EncryptedPlayerPrefs.SetInt("ReviewIndex", value);
        }
    }

    public static bool AllStageOpen
    {
        get
        {
            return EncryptedPlayerPrefs.GetBool("AllStageOpen", false);
        }
        set
        {
            EncryptedPlayerPrefs.SetBool("AllStageOpen", value);
        }
    }

    public static string Language
    {
        get
        {
            // A stored empty string, or no key at all, falls back to the device language from
            // UnityUtil without saving it.
            string lang = EncryptedPlayerPrefs.GetString("Language", string.Empty);
            if (string.Empty == lang)
            {
                lang = UnityUtil.GetLanguageCode(false);
            }
            return lang;
        }
        set
        {
            // A code not found in Localization.knownLanguages by exact, case-sensitive match falls
            // back to "en". For example, "xx" is not listed, so it becomes "en". The result is
            // applied to Localization and then persisted.
            string _lang = value;
            List<string> ls = new List<string>(Localization.knownLanguages);
            int index = ls.FindIndex(e => e == _lang);
            if (-1 == index)
            {
                _lang = "en";
            }
            Localization.language = _lang;
            EncryptedPlayerPrefs.SetString("Language", _lang);
        }
    }

    public static bool IsChinaLanguage()
    {
        // This is an exact, case-sensitive match against the resolved Language.
        return "zh-cn" == Language;
    }
    #endregion

    #region Queue
    /// <summary>
    /// Holds a FIFO queue of player ids waiting to be handed out. PushPlayerQueue skips ids that
    /// are already queued.
    /// </summary>
    static int[] PlayerGetQueue
    {
        get
        {
            return EncryptedPlayerPrefs.GetIntArray("User.PlayerGetQueue", 0, 0);
        }
        set
        {
            EncryptedPlayerPrefs.SetIntArray("User.PlayerGetQueue", value);
        }
    }
    #endregion
    #region Actions
    /// <summary>
    /// Builds a new dictionary on each call, so calling it again replaces the table rather than
    /// throwing on duplicate keys. Ten PlayerGetType values are registered, and none is not one of
    /// them.
    /// </summary>
    public static void Init()
    {
        eventValueGetters = new Dictionary<PlayerGetType, Func<int>>();
        eventValueGetters.Add(PlayerGetType.playGames, GetGameEventValue_PlayGames);
        eventValueGetters.Add(PlayerGetType.stars, GetGameEventValue_Stars);
        eventValueGetters.Add(PlayerGetType.openLevel, GetGameEventValue_OpenLevel);
        eventValueGetters.Add(PlayerGetType.pushTimes, GetGameEventValue_PushTimes);
        eventValueGetters.Add(PlayerGetType.playDays, GetGameEventValue_PlayDays);
        eventValueGetters.Add(PlayerGetType.hintUseTimes, GetGameEventValue_HintUseTimes);
        eventValueGetters.Add(PlayerGetType.myPlayerNum, GetGameEventValue_MyPlayerNum);
        eventValueGetters.Add(PlayerGetType.perfect, GetGameEventValue_Perfect);
        eventValueGetters.Add(PlayerGetType.onlyCoin, GetGameEventValue_Coin);
        eventValueGetters.Add(PlayerGetType.subscription, GetGameEventValue_Subs);
    }

    /// <summary>
    /// Removes every stored key, after which each getter returns its default.
    /// </summary>
    public static void Clear()
    {
        EncryptedPlayerPrefs.DeleteAll();
    }

    public static bool HasKey(string _key)
    {
        return EncryptedPlayerPrefs.HasKey(_key);
    }

    public static string GetString(string _key)
    {
        return EncryptedPlayerPrefs.GetString(_key);
    }

    public static void SetString(string _key, string _value)
    {
        EncryptedPlayerPrefs.SetString(_key, _value);
    }

    public static void DeleteKey(string _key)
    {
        EncryptedPlayerPrefs.DeleteKey(_key);
    }

    public static bool HasPlayer(int _id)
    {
        // An id of -1 always counts as owned. Any other id is found by a linear scan of MyPlayers.
        if (_id == -1) return true;
        int[] myPlayers = UserStorage.MyPlayers;
        for (int i = 0; i < myPlayers.Length; i++)
        {
            if (_id == myPlayers[i]) return true;
        }
        return false;
    }

    public static bool HasStage(ModeType _stageType)
    {
        // Compares the stage's integer value against each purchased entry in turn.
        int intStageType = (int)_stageType;
        int[] purchasedStages = UserStorage.PurchasedStage;
        for (int i = 0; i < purchasedStages.Length; i++)
        {
            if (intStageType == purchasedStages[i]) return true;
        }
        return false;
    }

    public static int GetMyPlayerCount()
    {
        return GetGameEventValue_MyPlayerNum();
    }

    public static void AddRewardPlayer(int _id)
    {
        AddPlayer(_id, PlayerGetType.playGames);
    }

    public static void AddDefaultPlayer(int _id)
    {
        AddPlayer(_id, PlayerGetType.none);
    }

    /// <summary>
    /// Returns early for owned ids and for -1. PlayerRewardTotalCount grows only for non-none get
    /// types, and GetMyPlayer carries the new owned count.
    /// </summary>
    static void AddPlayer(int _id, PlayerGetType _getType)
    {
        if (HasPlayer(_id)) return;
        List<int> lsMyPlayer = new List<int>(MyPlayers);
        lsMyPlayer.Add(_id);
        MyPlayers = lsMyPlayer.ToArray();
        if (_getType != PlayerGetType.none)
        {
            PlayerRewardTotalCount += 1;
        }
        EventBus.Dispatch<GameEventType>(GameEventType.GetMyPlayer, lsMyPlayer.Count);
    }

    /// <summary>
    /// Unlike AddPlayer, this raises no event.
    /// </summary>
    public static void AddStageType(ModeType _stageType)
    {
        if (HasStage(_stageType)) return;
        List<int> lsPurchasedStage = new List<int>(PurchasedStage);
        lsPurchasedStage.Add((int)_stageType);
        PurchasedStage = lsPurchasedStage.ToArray();
    }

    #region Queue
    public static int GetPlayerQueueCount()
    {
        return PlayerGetQueue.Length;
    }

    public static void PushPlayerQueue(int _id)
    {
        if (HasPlayerQueue(_id)) return;
        List<int> ls = new List<int>(PlayerGetQueue);
        ls.Add(_id);
        PlayerGetQueue = ls.ToArray();
    }

    /// <summary>
    /// Reading ls[0] on an empty queue throws ArgumentOutOfRangeException, so check
    /// GetPlayerQueueCount first. The shortened queue is saved before the id is returned.
    /// </summary>
    public static int PopPlayerQueue()
    {
        List<int> ls = new List<int>(PlayerGetQueue);
        int retval = ls[0];
        ls.RemoveAt(0);
        PlayerGetQueue = ls.ToArray();
        return retval;
    }

    static bool HasPlayerQueue(int _id)
    {
        int[] players = PlayerGetQueue;
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i] == _id) return true;
        }
        return false;
    }
    #endregion

    public static bool IsOldModes(ModeType _modeType)
    {
        List<int> ls = new List<int>(OldModes);
        int index = ls.FindIndex(e => e == (int)_modeType);
        return -1 != index;
    }

    public static void AddOldMode(ModeType _modeType)
    {
        // The early return keeps OldModes free of duplicates and also skips the ChangeOldModes
        // event.
        if (IsOldModes(_modeType)) return;
        List<int> ls = new List<int>(OldModes);
        ls.Add((int)_modeType);
        OldModes = ls.ToArray();
    }

    /// <summary>
    /// List.Remove drops only the first match, which is enough because AddOldMode prevents
    /// duplicates.
    /// </summary>
    static void RemoveOldMode(ModeType _modeType)
    {
        if (IsOldModes(_modeType) == false) return;
        List<int> ls = new List<int>(OldModes);
        ls.Remove((int)_modeType);
        OldModes = ls.ToArray();
    }
    #endregion
    
    public static int PlusDay
    {
        get
        {
            return EncryptedPlayerPrefs.GetInt("PlusDay", 0);
        }
        set
        {
            EncryptedPlayerPrefs.SetInt("PlusDay", value);
        }
    }
    

    /// <summary>
    /// Calls the counter registered for the given type in Init.
    /// </summary>
    public static int GetGameEventValue(PlayerGetType _event)
    {
        return eventValueGetters[_event]();
    }

    static int GetGameEventValue_PlayGames()
    {
        return TotalPlayingGames;
    }

    static int GetGameEventValue_Stars()
    {
        return TotalStar;
    }

    static int GetGameEventValue_OpenLevel()
    {
        // Adds one to the stored level, the same offset used in the OpenLevel event payload.
        return OpenLevel + 1;
    }

    static int GetGameEventValue_PushTimes()
    {
        return PushTimes;
    }

    static int GetGameEventValue_PlayDays()
    {
        return PlayDays;
    }

    static int GetGameEventValue_HintUseTimes()
    {
        return HintUseTimes;
    }

    static int GetGameEventValue_MyPlayerNum()
    {
        return MyPlayers.Length;
    }

    static int GetGameEventValue_Perfect()
    {
        return TotalPerfect;
    }

    static int GetGameEventValue_Coin()
    {
        return Coin;
    }
    
    /// <summary>
    /// Counts the ids in GameManager's subscription list that HasPlayer accepts, including any -1
    /// entries.
    /// </summary>
    static int GetGameEventValue_Subs()
    {
        List<int> subsPlayerIdList = GameManager.instance.GetSubscriptionPlayerIdList();
        return subsPlayerIdList.FindAll(HasPlayer).Count;
    }

    /// <summary>
    /// Sums TableStage's star counts over every stage type and assigns the total through the
    /// TotalStar setter, so the leaderboard and the event run only if the total changed.
    /// </summary>
    public static void UpdateTotalMyStarNum()
    {
        int total = 0;
        List<ModeType> allModeTypeList = EnumUtil.GetAllStageType();
        for (int i = 0; i < allModeTypeList.Count; i++)
        {
            total += SingletonMB<TableStage>.instance.GetTotalMyStarNum(allModeTypeList[i]);
        }
        TotalStar = total;
    }

    /// <summary>
    /// Assigns through the TotalPerfect setter, so an increase also bumps PerfectNumInTime.
    /// </summary>
    public static void UpdateTotalMyPerfectCount()
    {
        TotalPerfect = SingletonMB<TableStage>.instance.GetTotalMyPerfectCount();
    }
}
