/*
 * Runs the regular stage mode: tracks the current stage ID within GlobalData.CurStageType, loads
 * its board, and shows its star and perfect marks. The Prev and Next buttons and the clear popup's
 * Next change curStageID, and at a level's edge also the stage type in both GlobalData and
 * UserStorage. They then call SetNewLevel, which copies curStageID into GlobalData.CurStageID
 * before loading. On a clear, UpdateClearRecord turns the result into stars, records them, and
 * adds the stars gained to a counter that the clear popup spends in fixed portions. A stage-entry
 * reward applies only to an uncleared stage with a nonzero reward number; this is decided on entry
 * and read again after the clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Qualetro;
using Qualetro.EventBusSystem;

public class GameController : GameControllerBase {
    [SerializeField] private UILabel lblLevel;
    [SerializeField] private UILabel lblStage;
    [SerializeField] private UIButton btnStagePrev;
    [SerializeField] private UIButton btnStageNext;
    [SerializeField] private UIButton btnPlayerChange;
    [SerializeField] private List<GameObject> stars;
    
    [SerializeField] private GameObject perfectMark;
    [SerializeField] private TutorialHint tutorialHint;
    [SerializeField] private TutorialCoin tutorialCoin;
    [SerializeField] private LevelMark levelMark;
    UILabel lblBestMoves;

    /// <summary>
    /// Stage currently shown; GlobalData.CurStageID follows it only when SetNewLevel runs.
    /// </summary>
    int curStageID = 1;

    /// <summary>
    /// Stars for the latest clear and the rise in UserStorage.TotalStar it caused; both are set by
    /// UpdateClearRecord and passed to the clear popup.
    /// </summary>
    int clearStarNum;
    int addedStarNum;

    /// <summary>
    /// Set on entry by SetHintStageEnterAct and checked by HandleRewardStageClearAct.
    /// </summary>
    bool canReceiveReward;

    /// <summary>
    /// True when the stage was not cleared at the time SetStageInfo ran; OpenClearPopup uses it to
    /// detect a first clear.
    /// </summary>
    bool noClearedStage;

    /// <summary>
    /// Reread from the table on each access, because the stage type can change while this
    /// controller is active.
    /// </summary>
    private int EndStageID {
        get {
            return SingletonMB<TablePuzzle>.instance.GetEndStageID(GlobalData.CurStageType);
        }
    }

    public override void Init() {
        base.Init();

        tutorialHint.Init();
        tutorialCoin.Init();

        EventDelegate.Set(btnPlayerChange.onClick, () => GameManager.instance.OpenPopup(Qualetro.PopupType.playerSelect));
        EventDelegate.Set(btnStagePrev.onClick, OnClick_StagePrev);
        EventDelegate.Set(btnStageNext.onClick, OnClick_StageNext);
    }

    public override void Enter() {
        base.Enter();

        SetTheme();
        ClearStage();
        
        // Copied from GlobalData before SetPuzzle, so the local ID matches the stage chosen before
        // entering.
        curStageID = GlobalData.CurStageID;
        SetPuzzle();
    }

    public override void SetResultUI() {
        SetStars();
        SetPerfectMark ();
    }

    public override void OpenClearPopup(Action _onEnd) {
        bool isFirstClear = noClearedStage;
        // The all-clear popup appears only on a first clear of the mode's last stage; the regular
        // clear popup opens when it closes.
        if (isFirstClear && curStageID == EndStageID)
            GameManager.instance.OpenPopup(Qualetro.PopupType.StageAllClear, () => OpenStageClearPopup(clearResult, clearStarNum, addedStarNum, _onEnd));
        else OpenStageClearPopup(clearResult, clearStarNum, addedStarNum, _onEnd);

    }

    public override void HandleRewardStageClearAct(Action _onEnd) {

        // Decided on entry, so a stage that was already cleared or has no reward goes straight to
        // _onEnd.
        if (!canReceiveReward) {
            _onEnd.Invoke();
            return;
        }

        // The sign encodes the kind: positive means hints and negative means coins, e.g. -5 shows
        // 5 coins; zero means no reward.
        int rewardNum = SingletonMB<TablePuzzle>.instance.GetRewardNum(GlobalData.CurStageType, GlobalData.CurStageID);

        if (0 == rewardNum) {
            _onEnd.Invoke();
            return;
        }

        var hintReward = GameManager.instance.OpenPopup(Qualetro.PopupType.hintStageReward, () => _onEnd.Invoke()) as PanelHintStageReward; 
        if(null == hintReward) {
            return;
        }
        PuzzleRewardType rewardType = PuzzleRewardType.Hint;
        if (rewardNum < 0)
        {
            rewardType = PuzzleRewardType.Coin;
            rewardNum = Mathf.Abs(rewardNum);
        }
        hintReward.Set(rewardType, rewardNum, PanelHintStageReward.Mode.Bonus);
    }

    public override void SetBlockTheme() {
        GlobalData.BlockTheme = GameManager.instance.GetBlockTheme(GlobalData.CurStageType, GlobalData.CurStageID);
    }

    public override void OpenPausePanel () {
        var pause = GameManager.instance.OpenPopup(Qualetro.PopupType.pause) as PanelPause;
        if(null == pause) {
            return;
        }
        pause.Set(OnClickStagesOfPopup, OnClickReplayOfPopup);
    }
    
    protected override void SetStageInfo()
    {
        noClearedStage = !SingletonMB<TableStage>.instance.IsCleared(GlobalData.CurStageType, GlobalData.CurStageID);
    }

    protected override void SetTheme() {
        base.SetTheme();
        // lblBestMoves is assigned only here, so it stays null until SetTheme has run.
        lblBestMoves = GameManager.instance.GetLabel_BestMove();
    }

    protected override void SetUI() {
        base.SetUI();

        lblLevel.text = GameManager.instance.GetModeName(GlobalData.CurStageType);
        lblStage.text = SingletonMB<TablePuzzle>.instance.GetStageNumber(GlobalData.CurStageType, curStageID).ToString();

        levelMark.Set();
        
        SetNextStageButton();
        SetPrevStageButton();

        // On the first beginner stage, UseHint is called as soon as the UI is set.
        if(IsFirstStageInFirstLevel()) {
            UseHint();
        }
    }

    protected override void SetBestMovesUI() {
        // Shows "-" until a positive best is stored, e.g. a best of 12 with a minimum of 10 reads
        // "12/10".
        var bestMoves = "-";

        var stageBestMove = SingletonMB<TableStage>.instance.GetBestMoves(GlobalData.CurStageType, GlobalData.CurStageID);
        if(0 < stageBestMove) {
            bestMoves = stageBestMove.ToString();
        }

        lblBestMoves.text = string.Format("{0}/{1}", bestMoves, GetStageMinMove());
    }

    protected override void SetEnterAct() {
        SetHintStageEnterAct();
    }

    protected override void SetTutorial() {
        if(IsFirstStageInFirstLevel()) {
            GameManager.instance.OpenPopup(Qualetro.PopupType.tutorialStageEnter);
            return;
        }
        // The hint tutorial shows on beginner stage 2 only while UserStorage.HintTutorial is still
        // false.
        if(IsSecondStageInFirstLevel() && false == UserStorage.HintTutorial) {
            tutorialHint.Show();
        }
    }

    protected override void SetNewLevel() {
        ClearStage();
        // Publishes curStageID, because GetPuzzle, GetStageMinMove and the table lookups read
        // GlobalData.CurStageID.
        GlobalData.CurStageID = curStageID;
        SetPuzzle();
    }

    protected override int GetStageMinMove() {
        return SingletonMB<TablePuzzle>.instance.GetMinMove(GlobalData.CurStageType, GlobalData.CurStageID);
    }

    protected override Board GetPuzzle() {
        return SingletonMB<TablePuzzle>.instance.GetPuzzle(GlobalData.CurStageType, GlobalData.CurStageID);
    }
    
    protected override void HandleClearStage(Qualetro.GameClearResult _gameResult) {
        GameManager.instance.HandleClearStage(_gameResult);
    }

    protected override void UpdateClearRecord()
    {
        base.UpdateClearRecord();

        clearStarNum = ConvertClearResultToStarNum(clearResult);
        // The total is sampled before SetStageClear so the difference counts only the stars this
        // clear added, e.g. 10 before and 12 after adds 2.
        int lastStar = UserStorage.TotalStar;

        SingletonMB<TableStage>.instance.SetStageClear(GlobalData.CurStageType, GlobalData.CurStageID, clearStarNum, TotalMove, clearResult);

        addedStarNum = UserStorage.TotalStar - lastStar;
        UserStorage.StarForReward += addedStarNum;
    }

    protected override bool IsFirstStageInFirstLevel() {
        return Qualetro.ModeType.beginner == GlobalData.CurStageType && 1 == GlobalData.CurStageID;
    }

    int ConvertClearResultToStarNum(Qualetro.GameClearResult _clearResult) {
        // A perfect result counts as 3 stars; any other result uses its enum value as the star
        // count.
        return Qualetro.GameClearResult.perfect == _clearResult ? 3 : (int)_clearResult;
    }
    
    private void OpenStageClearPopup(Qualetro.GameClearResult _clearResult, int _starNum, int _addedStarNum, Action _onOpeningActEnd) {
        var clear = GameManager.instance.OpenPopup(Qualetro.PopupType.clear) as PanelClear;
        if(null == clear) {
            return;
        }

        var isShowing = GameManager.instance.IsCrossPromotionShowing();
        clear.Set(
            TotalMove, _starNum, _addedStarNum, _clearResult, isShowing,
            ()=>
            {
                // Once the counter reaches STAR_FOR_COIN_REWARD, the star reward popup opens; when
                // it closes, the counter keeps only the surplus and then the follow-up runs.
                var starForReward = UserStorage.StarForReward;
                if (Qualetro.Constants.STAR_FOR_COIN_REWARD <= starForReward)
                {
                    GameManager.instance.OpenPopup(PopupType.starReward, () =>
                    {
                        // For example, with a threshold of 10 and 13 stored, 3 stars remain.
                        var remainStar = starForReward - Qualetro.Constants.STAR_FOR_COIN_REWARD;
                        UserStorage.StarForReward = remainStar;
                        //오픈팝업 실행 후 리워드 창 켜지도록 수정함
                        _onOpeningActEnd.Invoke();
                    });
                }
                else _onOpeningActEnd.Invoke();
            }, 
            OnClickStagesOfPopup, OnClickNextOfPopup,
            () => GameManager.instance.HandleInterstitial(() => OnClickReplayOfPopup()));
    }

    private bool IsSecondStageInFirstLevel() {
        return Qualetro.ModeType.beginner == GlobalData.CurStageType && 2 == GlobalData.CurStageID;
    }

    private bool IsMaxLevel(ModeType _stageType) {
        // A mode that is not a level counts as the last level; otherwise the last level enum value
        // is the maximum.
        if(false == EnumUtil.IsLevel(GlobalData.CurStageType)) {
            return true;
        }

        return (EnumUtil.GetLevelCount() - 1 <= (int)_stageType);
    }

    private void SetStars() {
        for(var i=0; i<stars.Count; i++) {
            stars[i].SetActive(false);
        }

        // Lights the first starNum stars; a starNum larger than stars.Count would throw.
        var starNum = SingletonMB<TableStage>.instance.GetStarNum(GlobalData.CurStageType, GlobalData.CurStageID);
        for(var i=0; i<starNum; i++) {
            stars[i].SetActive(true);
        }
    }
    

    private void SetPerfectMark() {
        perfectMark.SetActive(SingletonMB<TableStage>.instance.IsPerfect(GlobalData.CurStageType, GlobalData.CurStageID));
    }

    private void SetHintStageEnterAct() {
        var isRewardExist = (0 != SingletonMB<TablePuzzle>.instance.GetRewardNum(GlobalData.CurStageType, GlobalData.CurStageID));
        var isNoClearedStage = (!SingletonMB<TableStage>.instance.IsCleared(GlobalData.CurStageType, GlobalData.CurStageID));
        // Fixed on entry, so clearing the stage during this visit does not change it before
        // HandleRewardStageClearAct reads it.
        canReceiveReward = (isRewardExist && isNoClearedStage);
        if(canReceiveReward) {
            GameManager.instance.OpenPopup(Qualetro.PopupType.rewardStageEnter);
        }
    }

    private void SetPrevStageButton() {
        var isDisabled = false;

        var stageStartId = SingletonMB<TablePuzzle>.instance.GetStartStageId(GlobalData.CurStageType);
        if(stageStartId == curStageID) {
            // At a mode's first stage, Back moves to the previous level only when that level's
            // last stage is unlocked; beginner and modes that are not levels have nothing before
            // them.
            if(EnumUtil.IsLevel(GlobalData.CurStageType)) {
                if(Qualetro.ModeType.beginner == GlobalData.CurStageType) {
                    isDisabled = true;
                } else {
                    // The previous level is the enum value one below the current one.
                    var prevLevel = (ModeType)((int)GlobalData.CurStageType - 1);
                    var prevEndStageId = SingletonMB<TablePuzzle>.instance.GetEndStageID(prevLevel);
                    isDisabled = SingletonMB<TableStage>.instance.IsLocked(prevLevel, prevEndStageId);
                }
            } else {
                isDisabled = true;
            }
        }

        btnStagePrev.isEnabled = !isDisabled;
    }

    private void SetNextStageButton() {
        var isDisabled = false;

        var endStageId = SingletonMB<TablePuzzle>.instance.GetEndStageID(GlobalData.CurStageType);
        // Inside a mode, Next follows the lock state of the next stage ID; at the last stage it
        // follows the first stage of the next level.
        if(endStageId != curStageID) {
            isDisabled = SingletonMB<TableStage>.instance.IsLocked(GlobalData.CurStageType, curStageID + 1);
        } else {
            if(IsMaxLevel(GlobalData.CurStageType)) {
                isDisabled = true;
            } else {
                var nextLevel = (ModeType)((int)GlobalData.CurStageType + 1);
                var nextStageStartID = SingletonMB<TablePuzzle>.instance.GetStartStageId(nextLevel);
                isDisabled = SingletonMB<TableStage>.instance.IsLocked(nextLevel, nextStageStartID);
            }
        }

        btnStageNext.isEnabled = !isDisabled;
    }

    private void GotoNextStage() {
        HideTransObj ();

        // Past the last stage, the current stage is reloaded when NoCanUnlockLevel reports true;
        // otherwise play moves to the next level's first stage and the type is saved to
        // UserStorage.
        if(curStageID < EndStageID) {
            curStageID++;
            SetNewLevel();
        }
        else {
            if (SingletonMB<TableStage>.instance.NoCanUnlockLevel(GlobalData.CurStageType))
                SetNewLevel();

            else
            {
                GlobalData.CurStageType = (ModeType)((int)GlobalData.CurStageType + 1);
                UserStorage.CurStageType = (int)GlobalData.CurStageType;
                curStageID = SingletonMB<TablePuzzle>.instance.GetStartStageId(GlobalData.CurStageType);
                SetNewLevel();
            }
        }
    }

    void OnClick_StagePrev() {
        // Stays null only at the first beginner stage, in which case the click does nothing but
        // send the event.
        Action stageMover = null;

        var stageStartId = SingletonMB<TablePuzzle>.instance.GetStartStageId(GlobalData.CurStageType);
        if(stageStartId != curStageID) {
            stageMover = () =>
            {
                curStageID--;
                SetNewLevel();
            };
        }
        else if(Qualetro.ModeType.beginner != GlobalData.CurStageType)
        {
            stageMover = () =>
            {
                GlobalData.CurStageType = (Qualetro.ModeType)((int)GlobalData.CurStageType - 1);
                UserStorage.CurStageType = (int)GlobalData.CurStageType;
                curStageID = SingletonMB<TablePuzzle>.instance.GetEndStageID(GlobalData.CurStageType);
                SetNewLevel();
            };
        }

        if(null != stageMover) {
            // Moves at once when no move has been made and hint mode is off; otherwise the confirm
            // popup runs the move on accept.
            if (TotalMove == 0 && !HintMode)
                stageMover.Invoke();

            else
            {
                var stageMoveConfirm = GameManager.instance.OpenPopup(Qualetro.PopupType.stageMoveConfirm) as PanelStageMoveConfirm;
                if (null == stageMoveConfirm) return;
                stageMoveConfirm.Set(() => stageMover.Invoke());
            }
        }
        // Sent on every click, whether or not a move happened.
        Qualetro.EventBusSystem.EventBus.Dispatch<Qualetro.GameEventType>(Qualetro.GameEventType.ClickIngameButton, "PrevStage");

    }

    void OnClick_StageNext() {
        Action stageMover = null;

        var endStageId = SingletonMB<TablePuzzle>.instance.GetEndStageID(GlobalData.CurStageType);
        if(endStageId != curStageID) {
            stageMover = () => {
                // The lock is checked when the mover runs, after any confirmation, so a locked
                // next stage leaves the player where they are.
                var isLocked = SingletonMB<TableStage>.instance.IsLocked(GlobalData.CurStageType, curStageID + 1);
                if(isLocked) {
                    return;
                }

                curStageID++;
                SetNewLevel();
            };
        } else {
            // Crossing into the next level applies only to level modes other than the last one.
            if(EnumUtil.IsLevel(GlobalData.CurStageType) && (int)GlobalData.CurStageType != EnumUtil.GetLevelCount() - 1) {
                stageMover = () => {
                    var nextLevel = (ModeType)((int)GlobalData.CurStageType + 1);
                    var nextLevelStartStageId = SingletonMB<TablePuzzle>.instance.GetStartStageId(nextLevel);
                    var isLocked = SingletonMB<TableStage>.instance.IsLocked(nextLevel, nextLevelStartStageId);
                    if(isLocked) {
                        return;
                    }

                    GlobalData.CurStageType = nextLevel;
                    UserStorage.CurStageType = (int)GlobalData.CurStageType;
                    curStageID = nextLevelStartStageId;
                    SetNewLevel();
                };
            }
        }

        if(null != stageMover) {
            if (TotalMove == 0)
            {
                // With no moves made, the first beginner stage moves even in hint mode, which
                // SetUI turns on there.
                if (IsFirstStageInFirstLevel() || !HintMode)
                {
                    stageMover.Invoke();
                    // Dispatches and returns here so the event is not sent a second time below.
                    Qualetro.EventBusSystem.EventBus.Dispatch<Qualetro.GameEventType>(Qualetro.GameEventType.ClickIngameButton, "NextStage");
                    return;
                }
            }
            
            var stageMoveConfirm = GameManager.instance.OpenPopup(Qualetro.PopupType.stageMoveConfirm) as PanelStageMoveConfirm;
            if (null == stageMoveConfirm) return;
            stageMoveConfirm.Set(() => stageMover.Invoke());
             
        }
        Qualetro.EventBusSystem.EventBus.Dispatch<Qualetro.GameEventType>(Qualetro.GameEventType.ClickIngameButton, "NextStage");
    }

    /// <summary>
    /// Clears the board before returning to stage selection.
    /// </summary>
    private void OnClickStagesOfPopup () {
        HideTransObj();
        ClearStage();
        GameManager.instance.ChangeTo(SceneType.SelectStage);
    }

    /// <summary>
    /// Next from the clear popup goes through the interstitial handler and then GotoNextStage.
    /// </summary>
    private void OnClickNextOfPopup () {
        GameManager.instance.HandleInterstitial(() => {
            HideTransObj();
            GotoNextStage();
        });
    }

    private void OnClickReplayOfPopup () {
        HideTransObj();
        Replay();
    }
}
