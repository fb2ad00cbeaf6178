/*
 * Drives the title screen. Init wires the buttons once, Enter runs each time the screen is shown,
 * and Exit stops what Enter started. Enter refreshes the play button and player display, starts a
 * coroutine that reveals the attendance button only after network time is synchronized, and chains
 * the entry popups through callbacks so each opens after the previous one finishes. The
 * rewarded-ad button plays a video and then opens a reward popup whose count depends on the reward
 * type.
 */
using System.Collections;
using UnityEngine;

public class SceneTitle : SceneBase
{
    [SerializeField]
    TitlePlayButton playButton;

    [SerializeField]
    UIButton        btnRecord;

    [SerializeField]
    UIButton        btnOption;

    [SerializeField]
    UIButton        btnShop;

    [SerializeField]
    UIButton        btnPlayerSelect;

    [SerializeField]
    CurPlayer       curPlayer;

    [SerializeField]
    UIButton        btnDayPlus;

    [SerializeField]
    UIButton        btnCoinPlus;

    [SerializeField]
    RewardAdButton  btnRewardAD;

    [SerializeField]
    DailyPuzzleButton btnDailyPuzzle;

    [SerializeField]
    UIButton        btnAttendance;

    [SerializeField]
    MembershipButton btnMembership;

    /// <summary>
    /// Passed to the reward ad button as its remaining time when the screen is initialized.
    /// </summary>
    readonly int    AD_REWARD_MINUTE = 3;
    /// <summary>
    /// Handle of the running attendance-button coroutine, kept so Exit can stop it; null when none
    /// is running.
    /// </summary>
    Coroutine       crtAttendanceBtnChecker;

    public override Qualetro.SceneType GetSceneType()
    {
        return Qualetro.SceneType.title;
    }

    public override void Init()
    {
        base.Init();

        playButton.Init();

        EventDelegate.Set(btnRecord.onClick, OnClick_Record);
        EventDelegate.Set(btnOption.onClick, OnClick_Option);
        EventDelegate.Set(btnShop.onClick,   OnClick_Shop);
        EventDelegate.Set(btnPlayerSelect.onClick, OnClick_PlayerSelect);
        EventDelegate.Set(btnAttendance.onClick, OnClick_Attendance);

        // The day-plus and coin-plus buttons are hidden, and Init assigns them no click handler.
        btnDayPlus.gameObject.SetActive(false);
        btnCoinPlus.gameObject.SetActive(false);

        curPlayer.Init();

        InitRewardButton();
        InitDailyPuzzleButton();
    }

    public override void Enter()                    
    {
        base.Enter();

        playButton.Set();

        curPlayer.Set();

        StartAttendanceBtnChecker();

        // When attendance is flagged, input is blocked for 0.3 seconds before the attendance
        // popup, and the subscription offer follows it. Otherwise the chain starts directly at the
        // level-open step. Each step receives the next as its callback, so the order is
        // attendance, subscription, level open, new player panel, bank reward, review, and the new
        // player panel's reward count is carried through to the review.
        if(UserStorage.Attendance)
        {
            GameManager.instance.OpenBlock();

            StartCoroutine(DoAfterDelay(0.3f, () => {
                GameManager.instance.CloseBlock();

                // 출석체크
                GameManager.instance.OpenPopup(Qualetro.PopupType.attendance, () => {
                    HandleSubscription(() => {
                        GameManager.instance.HandleLevelOpen(() => { GameManager.instance.OpenPanel_NewPlayer((_rewardCount) => {
                                GameManager.instance.HandleBankRewardToReceive(()=> {
                                    GameManager.instance.HandleReview(_rewardCount);
                                    });
                                });
                            });
                     });
                });
            }));
        }
        else
        {
            GameManager.instance.HandleLevelOpen(() => { GameManager.instance.OpenPanel_NewPlayer((_rewardCount) => {
                    GameManager.instance.HandleBankRewardToReceive(()=> {
                        GameManager.instance.HandleReview(_rewardCount);
                        });
                    });
                });
        }
            
        // These two run as soon as Enter runs, without waiting for the popup chain above.
        GameManager.instance.TurnDailyPuzzle(true);
        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.ChangeScene, Qualetro.SceneType.title);
    }

    public override void Exit()
    {
        base.Exit();

        StopAttendanceBtnChecker();

        GameManager.instance.TurnDailyPuzzle(false);
    }

    void StartAttendanceBtnChecker()
    {
        crtAttendanceBtnChecker = StartCoroutine(CheckState_AttendanceBTN());
    }

    void StopAttendanceBtnChecker()
    {
        // The null check lets Exit run when no checker was started, and clearing the field means a
        // later Exit does not stop the same coroutine again.
        if(null != crtAttendanceBtnChecker)
        {
            StopCoroutine(crtAttendanceBtnChecker);
            crtAttendanceBtnChecker = null;
        }
    }

    // 네트워크 시간이 동기화 되기 전에는 UI 숨김.
    // 네트워크에 접속해서 UI가 열리는걸 여러번 보이기 싫음
    IEnumerator CheckState_AttendanceBTN()
    {
        btnAttendance.gameObject.SetActive(false);

        while(true)
        {
            // Checked before the first wait, so if time is already synchronized the button appears
            // on the same frame and the loop ends.
            if(SingletonMB<NtpDateTime>.instance.DateSynchronized)
            {
                btnAttendance.gameObject.SetActive(true);
                break;
            }

            yield return new WaitForSeconds(0.5f);
        }
    }
    
    void HandleSubscription(System.Action _onClose)
    {
        // On the first pass the flag is cleared and the offer is skipped; every later pass opens
        // the subscription offer and continues only when its callback fires.
        if(UserStorage.FirstSubscription)
        {
            UserStorage.FirstSubscription = false;
            _onClose();
        }
        else
        {
            btnMembership.OpenSubscription(() => {
                _onClose();
            });
        }
    }

    void InitRewardButton()
    {
        btnRewardAD.SetRemainTime(AD_REWARD_MINUTE);
        btnRewardAD.Init(OnClick_AD);
    }

    void InitDailyPuzzleButton()
    {
        btnDailyPuzzle.Init();
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the action stays delayed for as long as Time.timeScale
    /// is zero.
    /// </summary>
    IEnumerator DoAfterDelay(float _delay, System.Action _do)
    {
        yield return new WaitForSeconds(_delay);
        _do();
    }

    void OnClick_AD(Qualetro.PuzzleRewardType _rewardType)
    {
        LogWrapper.Log("[ZQ] Click Title AD");
        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.CLICK_AD, "title");

        SingletonMB<HeyzapControl>.instance.ShowRewardVideo(() => {
            Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.AD_END, "title");

            // The reward time is saved before the popup opens, so it is recorded even when the
            // popup is not a PanelHintStageReward.
            UserStorage.RewardedTimeFromTitle = TimeUtil.Now.ToString(UserStorage.TIME_FORMAT);
            
            PanelHintStageReward  panel = GameManager.instance.OpenPopup(Qualetro.PopupType.hintStageReward) as PanelHintStageReward;
            // The 'as' cast yields null when the opened popup is not a PanelHintStageReward, and
            // then no reward is set.
            if(null == panel)
                return;
            panel.Set(_rewardType, GetRewardNum(_rewardType), PanelHintStageReward.Mode.Bonus);
        });
    }

    int GetRewardNum(Qualetro.PuzzleRewardType _rewardType)
    {
        // Hint rewards give 3 and every other reward type gives 20; one of the two branches always
        // overwrites this starting value.
        int rewardNum = 3;
        if(Qualetro.PuzzleRewardType.Hint == _rewardType)
        {
            rewardNum = 3;
        }
        else
        {
            rewardNum = 20;
        }

        return rewardNum;
    }

    void OnClick_Record()
    {
        GameManager.instance.OpenPopup(Qualetro.PopupType.selectRankAchieve);
    }

    void OnClick_Option()
    {
        GameManager.instance.ChangeTo(Qualetro.SceneType.Option);
    }

    void OnClick_Shop()
    {
        GameManager.instance.OpenPopup(Qualetro.PopupType.shop);
    }

    void OnClick_PlayerSelect()
    {
        GameManager.instance.OpenPopup(Qualetro.PopupType.playerSelect);
    }

    void OnClick_Attendance()
    {
        GameManager.instance.OpenPopup(Qualetro.PopupType.attendance);
    }

    void OnClick_Test()
    {
        Heyzap.HZInterstitialAd.Show();
    }

    void OnClick_PromotionTest()
    {
        if(Heyzap.HZVideoAd.IsAvailable())
        {
            Heyzap.HZVideoAd.Show();
        }
    }

    void OnClick_Test2()
    {
        if(Heyzap.HZIncentivizedAd.IsAvailable())
        {
            Heyzap.HZIncentivizedAd.Show();
        }
    }

    void OnClick_DayPlus()
    {
        UserStorage.PlusDay++;

        // Saves tomorrow's year and day of year; on 31 December, AddDays(1) rolls over to the next
        // year and day 1.
        var date = TimeUtil.Now.AddDays(1);
        UserStorage.RunTimeYear = date.Year;
        UserStorage.RunTimeDay = date.DayOfYear;
    }

    void OnClick_CoinPlus()
    {
        UserStorage.Coin += 1000;
    }
}
