/*
 * Runs the daily puzzle mode on top of GameControllerBase, loading the board for the stored day
 * and puzzle index from TablePuzzle. Enter saves the player's current stage type, switches
 * UserStorage to the daily mode, then sets the theme, clears the board and loads the puzzle. Exit
 * writes the saved type back, so the two calls must be paired. After a clear, the reward step
 * shows the reward for the puzzle just finished and then advances UserStorage.CurDailyIndex, so
 * the next load picks the following puzzle. The on-screen counter and the moon and gift-box
 * markers are all derived from that same stored index.
 */
using System;
using System.Collections.Generic;
using Qualetro;
using Qualetro.EventBusSystem;

public class DailyPuzzleController : GameControllerBase {
    /// <summary>
    /// Stored daily indices start at this value, and subtracting it gives the zero-based puzzle
    /// position.
    /// </summary>
    public static readonly int DAILY_FIRST_INDEX = 1;

    [UnityEngine.SerializeField] private UIButton btnPlayerChange;
    [UnityEngine.SerializeField] private UILabel lblInfo;
    [UnityEngine.SerializeField] private List<UnityEngine.GameObject> moons;
    [UnityEngine.SerializeField] private List<UnityEngine.GameObject> giftBoxes;
    
    /// <summary>
    /// Stage type in force before Enter, which Exit writes back.
    /// </summary>
    private Qualetro.ModeType stageTypeSource;

    /// <summary>
    /// Zero-based position of the current puzzle, e.g. a stored CurDailyIndex of 2 gives 1, the
    /// second puzzle of the day.
    /// </summary>
    public static int GetPuzzleIndex() {
        return UserStorage.CurDailyIndex - DAILY_FIRST_INDEX;
    }

    public override void Enter() {
        base.Enter();
        // Saved before the overwrite below; without it Exit could not return the player to the
        // mode they came from.
        stageTypeSource = (Qualetro.ModeType)UserStorage.CurStageType;
        UserStorage.CurStageType = (int)Qualetro.ModeType.daily;
        SetTheme();
        ClearStage();
        SetPuzzle();
    }

    public override void Exit() {
        base.Exit();
        UserStorage.CurStageType = (int)stageTypeSource;
    }

    public override void SetResultUI() {}

    public override void OpenPausePanel () {
        var pause = GameManager.instance.OpenPopup(Qualetro.PopupType.pauseDailyPuzzle) as PanelPauseDailyPuzzle;
        if(null == pause) {
            return;
        }
        pause.Set(OnClickCloseOfPopup, OnClickReplayOfPopup);
    }
    
    public override void OpenClearPopup(Action _onEnd) {
        var clear = GameManager.instance.OpenPopup(Qualetro.PopupType.clearDailyPuzzle) as PanelClearDailyPuzzle;
        if(null == clear) {
            return;
        }
        clear.Set(TotalMove, clearResult, _onEnd, OnClickNextOfPopup, OnClickCloseOfPopup);
    }

    public override void HandleRewardStageClearAct(Action _onEnd) {
        // 보상 보여주기
        var day = GetDay();
        var curPuzzle = GetPuzzleIndex();
        var rewardType = SingletonMB<TablePuzzle>.instance.GetDailyPuzzleRewardType(day, curPuzzle);
        var rewardNum = SingletonMB<TablePuzzle>.instance.GetDailyPuzzleRewardNum(day, curPuzzle);
        var hintReward = GameManager.instance.OpenPopup(Qualetro.PopupType.hintStageReward, ()=> _onEnd.Invoke()) as PanelHintStageReward;
        if(null == hintReward) {
            return;
        }
        // The clear type is the zero-based index plus one, so puzzle 0 maps to enum value 1.
        var curDailyClearType = (PanelHintStageReward.DailyClearType)(curPuzzle+1);
        hintReward.SetDailyReward(rewardType, rewardNum, curDailyClearType);
        // Advanced only after the reward is set up, so the lookups above used the index of the
        // puzzle just cleared.
        UserStorage.CurDailyIndex++;
        
        // 오늘 퍼즐 완료! 보상도 다 받음
        var todayPuzzleNum = SingletonMB<TablePuzzle>.instance.GetDailyPuzzleCount(day);
        // With 3 puzzles today and indices starting at 1, the index reaches 4 after the third
        // clear, 3 < 4 holds and the daily mode closes.
        if(todayPuzzleNum < UserStorage.CurDailyIndex) {
            UserStorage.DailyPuzzleOpen = false;
        }
    }
    
    public override void SetBlockTheme() {}

    public override void Init() {
        base.Init();
        EventDelegate.Set(btnPlayerChange.onClick, ()=> GameManager.instance.OpenPopup(Qualetro.PopupType.playerSelect));
    }

    protected override void SetEnterAct() {}
    protected override void SetTutorial() {}

    protected override void SetUI() {
        base.SetUI();

        // Shows the position out of a fixed 3, e.g. index 0 reads "1/3"; the total is part of the
        // text, not read from the table.
        lblInfo.text = string.Format("{0}/3", GetPuzzleIndex()+1);
        var curPuzzleIndex = GetPuzzleIndex();
        SetMoons(curPuzzleIndex);
        SetGiftBoxes(curPuzzleIndex);
    }

    protected override void SetNewLevel() {
        ClearStage();
        SetPuzzle();
    }

    /// <summary>
    /// Daily puzzles report a minimum move count of zero.
    /// </summary>
    protected override int GetStageMinMove() {
        return 0;
    }

    protected override Board GetPuzzle() {
        var day = GetDay();
        var curPuzzle = GetPuzzleIndex();
        return SingletonMB<TablePuzzle>.instance.GetDailyPuzzle(day, curPuzzle);
    }
    
    protected override void HandleClearStage(Qualetro.GameClearResult _gameResult) {
        GameManager.instance.HandleClearDailyPuzzle();
    }
    
    protected override void SetTheme() {
        base.SetTheme();

        GlobalData.BlockTheme = GameManager.instance.GetBlockTheme_DailyPuzzle();
    }

    private int GetDay() {
        return UserStorage.CurDailyDay;
    }

    /// <summary>
    /// Shows only the marker at the current index; the index must be below moons.Count, or the
    /// indexer throws.
    /// </summary>
    private void SetMoons(int _curPuzzleIndex) {
        for(var i=0; i<moons.Count; i++) {
            moons[i].SetActive(false);
        }
        moons[_curPuzzleIndex].SetActive(true);
    }

    private void SetGiftBoxes(int _curPuzzleIndex) {
        for(var i=0; i<giftBoxes.Count; i++) {
            giftBoxes[i].SetActive(false);
        }
        giftBoxes[_curPuzzleIndex].SetActive(true);
    }

    /// <summary>
    /// Runs after the interstitial handler calls back; SetNewLevel rereads CurDailyIndex, which the
    /// reward step has already advanced.
    /// </summary>
    private void OnClickNextOfPopup () {
        GameManager.instance.HandleInterstitial(() => {
            HideTransObj();
            SetNewLevel();
        });
    }

    private void OnClickReplayOfPopup () {
        HideTransObj();
        Replay();
    }

    /// <summary>
    /// Clears the board before leaving for the title scene.
    /// </summary>
    private void OnClickCloseOfPopup () {
        HideTransObj();
        ClearStage();
        GameManager.instance.ChangeTo(SceneType.title);
    }
}
