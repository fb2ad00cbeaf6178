/*
 * Popup identifiers: none is -1, shop is explicitly 0, and later entries count up to starReward at
 * 43.
 */
using UnityEngine;

using Qualetro.EventBusSystem;

namespace Qualetro
{
    public enum PopupType
    {
        none = -1,
        /// <summary>
        /// Values are positional, so inserting a popup mid-list renumbers everything after it.
        /// Unity stores serialized enum fields as these integers, so adding entries only at the end
        /// keeps existing values valid.
        /// </summary>
        shop = 0,
        pause,
        hint,
        clear,
        attendance,
        playerReward,
        lockPlayerInfo,
        transition,
        StageAllClear,
        loading,
        stageMoveConfirm,
        language,
        credit,
        hintStageReward,
        exitGame,
        playerSelect,
        Review,
        RestoreDone,
        noAdsPurchaseConfirm,
        rewardStageEnter,
        levelUp,
        lockLevelInfo,
        warningDataSave,
        warningDataLoad,
        notice,
        selectRankAchieve,
        tutorialStageEnter,
        selectSaveLoad,
        loadingSave,
        loadingLoad,
        clearDailyPuzzle,
        pauseDailyPuzzle,
        solve,
        dailyPuzzleEnter,
        notification,
        themePurchase,
        modePurchaseConfirm,
        attendanceReward,
        retryConfirm,
        moveReward,
        subscription,
        subscriptionReward,
        bank,
        starReward,
    }
}
