using System;
using System.Collections.Generic;
using UnityEngine;
using Qualetro;
using Qualetro.EventBusSystem;

/// <summary>
/// Base of the clear popups. Set hides the buttons and the subclass starts its opening act; when the
/// act ends, or a tap or the back key skips it, the buttons show and onOpeningActEnd runs. After
/// the act, the back key presses btnBack (the subclass's leave button).
/// </summary>
public abstract class PanelClearBase : PopupBase
{
    [SerializeField] private UIButton btnNext = null;
    [SerializeField] private UIButton btnSkip = null;
    [SerializeField] private UIButton btnBack = null;
    [SerializeField] private UILabel lblMove = null;

    protected GameClearResult result;

    private Action onOpeningActEnd = () => { };
    private Action onClickNext = () => { };
    private bool buttonsActive = true;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnNext.onClick, OnClick_Next);
        EventDelegate.Set(btnSkip.onClick, OnClick_Skip);

        // Subscribed once for the popup's life; subclasses add their cases by overriding.
        EventBus.Subscribe(new Action<GameEventType, object>(OnGameEvent));
        EventBus.Subscribe(new Action<GameEventType>(OnGameEvent_NoParam));
    }

    /// <summary>
    /// Closing during the act drops its end, so onOpeningActEnd does not run for a closed popup.
    /// </summary>
    public override void Close(bool _tween)
    {
        CancelInvoke("OnOpeningActEnd");
        StopAllSound();

        base.Close(_tween);
    }

    /// <summary>
    /// The clear popups cannot be closed by the back key: during the act it skips the act, after it
    /// it does what btnBack does.
    /// </summary>
    public void OnClickByAndroidBackButton()
    {
        if (!buttonsActive)
        {
            OnClick_Skip();
            return;
        }

        EventDelegate.Execute(btnBack.onClick);
    }

    /// <summary>
    /// The subclass must start the act and then call PlayOpeningActEndTimer, or the buttons stay
    /// hidden until a skip.
    /// </summary>
    protected void Set(int _totalMove, GameClearResult _result, Action _onOpeningActEnd, Action _onClickNext)
    {
        result = _result;
        onOpeningActEnd = _onOpeningActEnd;
        onClickNext = _onClickNext;

        lblMove.text = _totalMove.ToString();

        SetButtonsActive(false);
    }

    protected void PlayOpeningActEndTimer(GameClearResult _result, float _seconds)
    {
        result = _result;

        CancelInvoke("OnOpeningActEnd");
        Invoke("OnOpeningActEnd", _seconds);
    }

    /// <summary>
    /// The skip area covers the popup only while the buttons are hidden. A locked Next shows but
    /// takes no taps.
    /// </summary>
    protected virtual void SetButtonsActive(bool _enabled)
    {
        buttonsActive = _enabled;

        btnSkip.gameObject.SetActive(!_enabled);
        btnNext.gameObject.SetActive(_enabled);
        btnNext.isEnabled = !IsNextLocked();
    }

    protected virtual bool IsButtonsDisabled()
    {
        return !buttonsActive;
    }

    protected abstract bool IsNextLocked();

    /// <summary>
    /// Jumps every part of the act to its end.
    /// </summary>
    protected abstract void SkipAct();

    protected virtual void OnGameEvent(GameEventType _e, object _param)
    {

    }

    protected virtual void OnGameEvent_NoParam(GameEventType _e)
    {

    }

    protected void PlayTweens(List<UITweener> _tweens)
    {
        for (int i = 0; i < _tweens.Count; i++)
        {
            PlayTween(_tweens[i]);
        }
    }

    protected void PlayTween(UITweener _tween)
    {
        _tween.ResetToBeginning();
        _tween.PlayForward();
    }

    protected void SkipTweens(List<UITweener> _tweens)
    {
        for (int i = 0; i < _tweens.Count; i++)
        {
            SkipTween(_tweens[i]);
        }
    }

    /// <summary>
    /// Stops the tween where it is and puts its end value in place.
    /// </summary>
    protected void SkipTween(UITweener _tween)
    {
        _tween.enabled = false;

        if (_tween is TweenPosition)
        {
            (_tween as TweenPosition).value = (_tween as TweenPosition).to;
        }
        else if (_tween is TweenScale)
        {
            _tween.transform.localScale = (_tween as TweenScale).to;
        }
        else if (_tween is TweenAlpha)
        {
            (_tween as TweenAlpha).value = (_tween as TweenAlpha).to;
        }
    }

    /// <summary>
    /// The sound waits its own delay, so it keeps time with the tween it belongs to. A missing sound
    /// is skipped.
    /// </summary>
    protected void PlaySound(UIPlayAudiotoolkit _sound)
    {
        if (null == _sound)
        {
            return;
        }

        _sound.Play();
    }

    protected void PlaySoundWithoutDelay(UIPlayAudiotoolkit _sound)
    {
        if (null == _sound)
        {
            return;
        }

        _sound.Stop();
        AudioController.Play(_sound.audioID);
    }

    protected void StopSound(UIPlayAudiotoolkit _sound)
    {
        if (null == _sound)
        {
            return;
        }

        _sound.Stop();
    }

    /// <summary>
    /// The base plays no sound of its own; subclasses stop the ones they play.
    /// </summary>
    protected virtual void StopAllSound()
    {

    }

    private void OnOpeningActEnd()
    {
        CancelInvoke("OnOpeningActEnd");

        SetButtonsActive(true);
        onOpeningActEnd();
    }

    private void OnClick_Skip()
    {
        if (buttonsActive)
        {
            return;
        }

        SkipAct();
        OnOpeningActEnd();
    }

    private void OnClick_Next()
    {
        // Clicks are ignored while the buttons are disabled during the opening act.
        if (IsButtonsDisabled())
        {
            return;
        }

        GameManager.instance.ClosePopupWithoutTween(popupType);
        onClickNext();
    }
}
