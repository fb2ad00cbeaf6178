/*
 * Runs a two-stage star reward popup built from spin wheels that are picked by index from
 * spinWheelInfos. Opening shows the normal wheel and starts it after half a second. Once the
 * reward from that wheel is closed, the popup swaps to the ad wheel and reveals the ad and close
 * buttons. A finished ad hides both buttons again and spins the ad wheel, and closing its reward
 * closes this popup. In each wheel, the stop button appears one second after the spin starts, and
 * pressing it picks a random reward for the hint-stage reward popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Qualetro;
using Qualetro.EventBusSystem;

/// <summary>
/// 별 받기 팝업
/// </summary>
public class PanelStarReward : PopupBase
{
    [SerializeField]
    private AdButton btnAd;
    [SerializeField]
    private GameObject widBtnAd;

    [SerializeField]
    private UIButton btnClose;
    [SerializeField]
    private GameObject widBtnClose;

    /// <summary>
    /// Indexed by the SpinWheelType value cast to int, so element 0 must be the normal wheel and
    /// element 1 the ad wheel.
    /// </summary>
    [SerializeField]
    private List<SpinWheelInfo> spinWheelInfos;

    private UITweener twCloseBTN;

    private enum SpinWheelType
    {
        normal,
        ad
    }

    /// <summary>
    /// Wraps one wheel with its stop and receive widgets. It is a plain serializable class rather
    /// than a MonoBehaviour, so it cannot start coroutines itself.
    /// </summary>
    [Serializable]
    private class SpinWheelInfo
    {
        [SerializeField]
        private SpinWheel spinWheel;
        [SerializeField]
        private GameObject widStopSpin;
        [SerializeField]
        private UIButton btnStopSpin;
        [SerializeField]
        private GameObject widReceive;

        /// <summary>
        /// Set by Play and invoked only from the close callback of the reward popup, so Play must
        /// run before the stop button is pressed.
        /// </summary>
        private Action onRewardEnd;
        private int rewardItemID;
        private int rewardItemCount;

        private readonly string SOUND_SPIN_END = "SFX_SpinReward";

        public void Init()
        {
            spinWheel.Init();
            EventDelegate.Set(btnStopSpin.onClick, OnClick_Stop);
        }

        /// <summary>
        /// Hides the stop button first so one spin cannot be stopped twice. The selection callback
        /// stores the item and opens the reward popup at once.
        /// </summary>
        private void OnClick_Stop()
        {
            widStopSpin.gameObject.SetActive(false);

            spinWheel.SelectRandomly((_itemID, _itemCount) => 
            {
                GameManager.instance.PlaySound(SOUND_SPIN_END);
                rewardItemID = _itemID;
                rewardItemCount = _itemCount;
                OnClick_Receive();
            });
        }

        private void OnClick_Receive()
        {
            widReceive.gameObject.SetActive(false);

            PanelHintStageReward panel = GameManager.instance.OpenPopup(PopupType.hintStageReward, () => 
            {
                onRewardEnd();
            }) as PanelHintStageReward;

            // The wheel's item ID is cast straight to PuzzleRewardType, so wheel item IDs must
            // match that enum's values.
            panel.Set((PuzzleRewardType)rewardItemID, rewardItemCount, PanelHintStageReward.Mode.Bonus, PanelHintStageReward.GiftBoxType.Star);
        }

        /// <summary>
        /// Makes the wheel visible with both of its buttons hidden; Play reveals the stop button
        /// later.
        /// </summary>
        public void Show()
        {
            spinWheel.gameObject.SetActive(true);
            widStopSpin.gameObject.SetActive(false);
            widReceive.gameObject.SetActive(false);
        }

        public void Hide()
        {
            spinWheel.gameObject.SetActive(false);
        }

        public void Play(Action _onRewardEnd)
        {
            onRewardEnd = _onRewardEnd;

            spinWheel.Play();

            // Runs the one-second delay through a Task object instead of StartCoroutine, because
            // this nested class has no MonoBehaviour to start it on.
            Task task = new Task(DoAfterDelay(1.0f, () =>
            {
                widStopSpin.gameObject.SetActive(true);
            }));
        }

        private IEnumerator DoAfterDelay(float _delay, Action _do)
        {
            yield return new WaitForSeconds(_delay);
            _do();
        }
    }

    /// <summary>
    /// Wires every wheel's stop button, the ad completion and the close button once. twCloseBTN is
    /// read from widBtnClose here, so Init must precede Open.
    /// </summary>
    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        for (int i = 0; i < spinWheelInfos.Count; ++i)
        {
            spinWheelInfos[i].Init();
        }

        twCloseBTN = widBtnClose.GetComponent<UITweener>();

        btnAd.onCompleteAD = OnCompleteAD;
        EventDelegate.Set(btnClose.onClick, OnClick_Close);
    }

    /// <summary>
    /// Both buttons start hidden and appear only after the normal wheel's reward is received, which
    /// keeps CanClose false during the free spin.
    /// </summary>
    public override void Open(Action _onFinishOpening = null, Action _onClose = null)
    {
        base.Open(_onFinishOpening, _onClose);

        widBtnAd.gameObject.SetActive(false);
        widBtnClose.gameObject.SetActive(false);

        SetSpinWheel(SpinWheelType.normal);

        StartCoroutine(DoAfterDelay(0.5f,() => 
        {
            PlaySpinWheel(SpinWheelType.normal,() => 
            {
                SetSpinWheel(SpinWheelType.ad);

                widBtnAd.gameObject.SetActive(true);
                widBtnClose.gameObject.SetActive(true);

                PlayTween(twCloseBTN);
            });
        }));
    }

    /// <summary>
    /// Closable only while the close widget is active, that is between the end of the normal spin
    /// and the start of the ad spin.
    /// </summary>
    public override bool CanClose()
    {
        return widBtnClose.gameObject.activeSelf;
    }

    private IEnumerator DoAfterDelay(float _delay, Action _do)
    {
        yield return new WaitForSeconds(_delay);
        _do();
    }

    private void SetSpinWheel(SpinWheelType _type)
    {
        // Hides every wheel before showing the chosen one, so only that wheel stays visible.
        HideAllSpinWheels();
        spinWheelInfos[(int)_type].Show();
    }

    private void PlaySpinWheel(SpinWheelType _type,Action _onRewardEnd)
    {
        spinWheelInfos[(int)_type].Play(_onRewardEnd);
    }

    private void HideAllSpinWheels()
    {
        for (int i = 0; i < spinWheelInfos.Count; ++i)
        {
            spinWheelInfos[i].Hide();
        }
    }

    private void PlayTween(UITweener _tween)
    {
        _tween.ResetToBeginning();
        _tween.PlayForward();
    }

    private void StopTween(UITweener _tween)
    {
        _tween.enabled = false;
    }

    /// <summary>
    /// Called when the ad finishes. Hiding both buttons blocks closing and a second ad while the ad
    /// wheel spins. The close callback of that wheel's reward then closes this popup without a
    /// tween.
    /// </summary>
    private void OnCompleteAD()
    {
        EventBus.Dispatch(GameEventType.AD_END, "StarReward");
        
        widBtnAd.gameObject.SetActive(false);
        widBtnClose.gameObject.SetActive(false);

        PlaySpinWheel(SpinWheelType.ad, () =>
        {
            OnClick_Close();
        });
    }

    void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(popupType);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            spinWheelInfos[(int)SpinWheelType.normal].Play(() =>
            {

            });
        }
    }
}
