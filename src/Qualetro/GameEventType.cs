/*
 * Event names numbered implicitly from 0. Blank lines only group entries and do not change values,
 * so ChangeNoAds is 0 and StartInterstitial is 54.
 */
using UnityEngine;

using Qualetro.EventBusSystem;

namespace Qualetro
{
    public enum GameEventType
    {
        /// <summary>
        /// Inserting an entry anywhere shifts every later value, which changes any stored or cast
        /// integer.
        /// </summary>
        ChangeNoAds,
        ChangeHintCount,
        ChangeCoinCount,
        ChangeBlockTheme,
        ChangeStageType,
        ChangePlayer,
        ChangeOldModes,
        ClearLevel,
        ContinueClearLevelStep,
        ChangeScene,
        CreatePuzzle,
        FinishPuttingCoinStep,
        GotoStageSelectFromPause,
        ChangeRewardedTimeFromTitle,
        BlockMoveStart,
        BlockMoveEnd,
        BannerLoaded,
        ChangeDailyPuzzleOpenFlag,
        RemainTimeToNextDailyPuzzleOpen,
        GetPlayerByCoin,
        PurchaseTheme,
        NextDay,
        TryRetry,
        TryMoveReward,
        MoveReward,
        ShowHint,
        HideHint,
        ShowHintButtonGuide,
        HideHintButtonGuide,
        StartHintMode,
        ChangePerfectNumInTime,
        ChangeBankCloseDate,
        RequestPutCoin,

        /// <summary>
        /// Numbering continues across the blank line: PlayGames is 33, right after RequestPutCoin
        /// at 32.
        /// </summary>
        PlayGames,
        GetStars,
        OpenLevel,
        PushBlock,
        ChangePlayDays,
        UseHint,
        GetMyPlayer,
        OverBestMoves,
        GetPerfect,

        OpenPanel,
        ClosePanel,
        CloseEndPanel,
        OpenShop,
        OpenPause,
        ClickProduct,
        ClickIngameButton,

        /// <summary>
        /// CLICK_AD is 49 and AD_END is 50.
        /// </summary>
        CLICK_AD,
        AD_END,

        ApplicationResume,

        /// <summary>
        /// Tutorial_Start is 52 and Tutorial_End is 53.
        /// </summary>
        Tutorial_Start,
        Tutorial_End,
        StartInterstitial,
    }
}
