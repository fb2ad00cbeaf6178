/*
 * Shows the stage-clear result popup on top of PanelClearBase: earned stars with their tweens and
 * sounds, a perfect mark, a star gauge that animates from the previous total to the stored total,
 * and a daily puzzle button that slides in. Init caches the tweens and sounds of each star and of
 * the perfect mark. Set, SkipAct, StopAllSound and GetActEndTime all read that cache, so Init must
 * run before Set. A static counter shared by all instances controls how often the daily puzzle
 * button appears. The bank button refreshes on opening and on two game events, and the gauge
 * refreshes when the star reward popup closes. The stages and replay buttons close this popup
 * first and then run the callbacks given to Set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Qualetro;

public class PanelClear : PanelClearBase
{
    [SerializeField] private List<GameObject> stars = null;
    [SerializeField] private List<GameObject> starParticles = null;
    [SerializeField] private GameObject perfectMark = null;
    [SerializeField] private UIButton btnStages = null;
    [SerializeField] private GameObject stageButtonDesc = null;
    [SerializeField] private UIButton btnReplay = null;
    [SerializeField] private GameObject replaytButtonDesc = null;
    [SerializeField] private DailyPuzzleButton btnDailyPuzzle = null;
    [SerializeField] private TweenPosition tweenDailyPuzzle = null;
    [SerializeField] private UIProgressBar starGaugeBefore = null;
    [SerializeField] private UIProgressBar starGaugeAfter = null;
    [SerializeField] private UILabel lblStarGauge = null;
    [SerializeField] private BankButton btnBank = null;

    private System.Action onClickStages = () => { };
    private System.Action onClickReplay = () => { };
    /// <summary>
    /// One tween list per star, at the same index as stars. Entry 0 of each list sets the length of
    /// the opening act.
    /// </summary>
    private List<List<UITweener>> tweensForStar;
    private List<UIPlayAudiotoolkit> soundsForStar;
    private List<UITweener> tweensForPerfect;
    private UIPlayAudiotoolkit soundForPerfect;
    /// <summary>
    /// Stored by Set and read by GetActEndTime to choose which star's tween to time.
    /// </summary>
    private int starNum = 0;

    static readonly int OPEN_COUNT_DAILY_BASE = 3;
    /// <summary>
    /// Static, so the count survives across instances. It starts at the base value so the first
    /// eligible opening shows the button. After it is shown and reset to 0, three more openings are
    /// needed before it shows again.
    /// </summary>
    static int openCountForDaily = OPEN_COUNT_DAILY_BASE;

    public override void Init(Qualetro.PopupType _popupType)
    {
        base.Init(_popupType);

        InitStar();
        InitPerfectMark();
        btnDailyPuzzle.Init(() => GameManager.instance.ClosePopupWithoutTween(popupType));
        btnBank.Init();

        EventDelegate.Set(btnStages.onClick, OnClick_Stages);
        EventDelegate.Set(btnReplay.onClick, OnClick_Replay);
    }

    public override void Open(Action _onFinishOpening, Action _onClose)
    {
        base.Open(_onFinishOpening, _onClose);
        openCountForDaily++;
        btnBank.Set();
    }

    /// <summary>
    /// starNum is stored before GetActEndTime runs at the end, since that method indexes by it.
    /// </summary>
    public void Set(int _totalMove, int _starNum, int _addedStarNum, GameClearResult _result, bool _hideBtnDaily, System.Action _onOpeningActEnd, System.Action _onClickStages, System.Action _onClickNext, System.Action _onClickReplay)
    {
        Set(_totalMove, _result, _onOpeningActEnd, _onClickNext);

        starNum = _starNum;
        onClickStages = _onClickStages;
        onClickReplay = _onClickReplay;

        SetStars(_starNum, _addedStarNum);
        SetPerfectMark(_result);
        SetDailyPuzzle(_hideBtnDaily);

        // The timer length is the delay plus duration of the tween chosen by GetActEndTime.
        PlayOpeningActEndTimer(_result, GetActEndTime());
    }

    override protected void OnGameEvent_NoParam(GameEventType _e)
    {
        base.OnGameEvent_NoParam(_e);

        switch (_e)
        {
            case GameEventType.ChangePerfectNumInTime:
            case GameEventType.ChangeBankCloseDate:
                btnBank.Set();
                break;
        }
    }

    protected override void OnGameEvent(GameEventType _e, object _param)
    {
        base.OnGameEvent(_e, _param);

        // For ClosePanel, the parameter is cast to PopupType. Only the star reward popup triggers
        // a gauge refresh, because that popup can change the stored star total.
        if(_e == GameEventType.ClosePanel && (PopupType)_param == PopupType.starReward)
        {
            SetStarGaugeText(UserStorage.StarForReward);
            SetStarGauge(UserStorage.StarForReward);
        }
    }

    private void InitStar()
    {
        tweensForStar = new List<List<UITweener>>();
        soundsForStar = new List<UIPlayAudiotoolkit>();
        for (int i = 0; i < stars.Count; i++)
        {
            List<UITweener> starTweens = new List<UITweener>(stars[i].GetComponentsInChildren<UITweener>());
            UIPlayAudiotoolkit starSound = stars[i].GetComponentInChildren<UIPlayAudiotoolkit>();

            tweensForStar.Add(starTweens);
            soundsForStar.Add(starSound);
        }
    }

    private void InitPerfectMark()
    {
        tweensForPerfect = new List<UITweener>(perfectMark.GetComponentsInChildren<UITweener>());
        soundForPerfect = perfectMark.GetComponentInChildren<UIPlayAudiotoolkit>();
    }

    override protected void SetButtonsActive(bool _enabled)
    {
        base.SetButtonsActive(_enabled);

        btnStages.gameObject.SetActive(_enabled);
        stageButtonDesc.SetActive(_enabled);

        btnReplay.gameObject.SetActive(_enabled);
        replaytButtonDesc.SetActive(_enabled);
    }

    override protected void StopAllSound()
    {
        base.StopAllSound();

        for (int i = 0; i < soundsForStar.Count; i++)
        {
            StopSound(soundsForStar[i]);
        }

        StopSound(soundForPerfect);
    }

    override protected bool IsNextLocked()
    {
        var endStageId = SingletonMB<TablePuzzle>.instance.GetEndStageID(GlobalData.CurStageType);

        // 모드가 최대 레벨이고, 게임 모드의 마지막 퍼즐이라 넘어갈 스테이지가 없다면 true.
        return endStageId == GlobalData.CurStageID && IsMaxLevel(GlobalData.CurStageType);
    }

    /// <summary>
    /// Example: 3 stars with no perfect result uses tweensForStar[2][0]. A non-perfect result needs
    /// at least one star, since 0 stars would index -1.
    /// </summary>
    private float GetActEndTime()
    {
        UITweener tween = null;
        if (result == Qualetro.GameClearResult.perfect)
        {
            tween = tweensForPerfect[0];
        }
        else
        {
            tween = tweensForStar[starNum - 1][0];
        }

        return tween.delay + tween.duration;
    }

    override protected bool IsButtonsDisabled()
    {
        return !btnStages.isEnabled;
    }

    override protected void SkipAct()
    {
        for(int i = 0; i < starParticles.Count; i++)
        {
            starParticles[i].SetActive(false);
        }

        for (int i = 0; i < tweensForStar.Count; i++)
            SkipTweens(tweensForStar[i]);

        // Stops the gauge tween by the name given in SetStars, then snaps the after bar to the
        // stored total.
        iTween.StopByName("TweenStarGauge");
        starGaugeAfter.value = (float)UserStorage.StarForReward / Qualetro.Constants.STAR_FOR_COIN_REWARD;

        SkipTweens(tweensForPerfect);
        StopSound(soundForPerfect);
        // The perfect sound is stopped, then replayed right away only for a perfect clear.
        if (result == Qualetro.GameClearResult.perfect)
            PlaySoundWithoutDelay(soundForPerfect);

        if (tweenDailyPuzzle.enabled)
            SkipTween(tweenDailyPuzzle);
    }

    /// <summary>
    /// Modes that are not levels count as the maximum. With 3 levels, a level mode is the maximum
    /// when its value is 2 or more.
    /// </summary>
    private bool IsMaxLevel(ModeType _stageType)
    {
        if (EnumUtil.IsLevel(_stageType) == false)
            return true;
        var levelCount = EnumUtil.GetLevelCount();
        return levelCount - 1 <= (int)_stageType;
    }

    private void SetStars(int _starNum, int _addedStarNum)
    {
        // Hides every star and particle first. starParticles must be at least as long as stars,
        // and _starNum must not exceed stars.Count.
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].SetActive(false);
            starParticles[i].SetActive(false);
        }

        for (int i = 0; i < _starNum; i++)
        {
            stars[i].SetActive(true);
            starParticles[i].SetActive(true);
            PlayTweens(tweensForStar[i]);
            PlaySound(soundsForStar[i]);
        }

        SetStarGaugeText(UserStorage.StarForReward);
        // Example: with a stored total of 7 and 2 stars just added, the label reads 7, and both
        // bars start at 5 divided by STAR_FOR_COIN_REWARD. The after bar then animates to 7
        // divided by the same constant.
        SetStarGauge(UserStorage.StarForReward - _addedStarNum);

        var starValueTo = (float)UserStorage.StarForReward / Qualetro.Constants.STAR_FOR_COIN_REWARD;
        // The duration matches the act end time so the gauge finishes together with the star
        // animation. The update callback is looked up by the method name string, so renaming
        // OnUpdateTweenStarGauge breaks it.
        iTween.ValueTo(gameObject, iTween.Hash("name", "TweenStarGauge", 
            "from", starGaugeBefore.value, "to", starValueTo, "time", GetActEndTime(), 
            "easetype", iTween.EaseType.linear, "onupdate", "OnUpdateTweenStarGauge"));
    }

    private void SetStarGaugeText(int _starNum)
    {
        lblStarGauge.text = string.Format("{0} / {1}", _starNum, Qualetro.Constants.STAR_FOR_COIN_REWARD);
    }

    private void SetStarGauge(int _starNum)
    {
        var gauge = (float)_starNum / Qualetro.Constants.STAR_FOR_COIN_REWARD;
        starGaugeBefore.value = gauge;
        starGaugeAfter.value = gauge;
    }

    private void OnUpdateTweenStarGauge(float _value)
    {
        starGaugeAfter.value = _value;
    }

    private void SetPerfectMark(GameClearResult _result)
    {
        perfectMark.SetActive(false);

        if (_result != GameClearResult.perfect)
            return;

        perfectMark.SetActive(true);
        PlayTweens(tweensForPerfect);
        PlaySound(soundForPerfect);
    }

    private void SetDailyPuzzle(bool _hide)
    {
        // Puts the button back at the tween's start point before each showing.
        tweenDailyPuzzle.transform.localPosition = tweenDailyPuzzle.from;

        if (_hide == false && OPEN_COUNT_DAILY_BASE <= openCountForDaily)
        {
            openCountForDaily = 0;
            PlayTween(tweenDailyPuzzle);
        }
        else
            tweenDailyPuzzle.enabled = false;
    }

    private void OnClick_Stages()
    {
        // Ignores clicks while the stages button is not enabled, which is the check
        // IsButtonsDisabled makes.
        if (IsButtonsDisabled())
            return;

        // The popup closes before the caller's callback runs.
        GameManager.instance.ClosePopupWithoutTween(popupType);
        onClickStages();
    }

    private void OnClick_Replay()
    {
        if (IsButtonsDisabled())
            return;

        GameManager.instance.ClosePopupWithoutTween(popupType);
        onClickReplay();
    }
}
