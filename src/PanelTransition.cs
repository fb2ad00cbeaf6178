/*
 * Plays a screen transition made of every UITweener on tweenRoot. The tween with the smallest
 * delay fires onDeepDark when it finishes. The one with the largest delay closes the transition
 * popup. Close rewinds all tweens for the next use.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Qualetro;

public class PanelTransition : PopupBase
{
    [SerializeField]
    private GameObject tweenRoot;

    private List<UITweener> tweens;

    /// <summary>
    /// Defaults to a no-op, so the first tween can finish harmlessly when Set was never called.
    /// </summary>
    System.Action onDeepDark = () => { };

    public override void Init(PopupType _popupType)
    {
        InitPanels();
        InitTweens();
    }

    public void Set(System.Action _onDeepDark)
    {
        onDeepDark = _onDeepDark;
    }

    public override void Open(System.Action _onFinishOpening = null, System.Action _onClose = null)
    {
        base.Open(_onFinishOpening, _onClose);

        for (int i = 0; i < tweens.Count; ++i)
        {
            tweens[i].PlayForward();
        }
    }

    public override void Close(bool _tween)
    {
        base.Close(_tween);

        for (int i = 0; i < tweens.Count; ++i)
        {
            tweens[i].ResetToBeginning();
        }
    }

    /// <summary>
    /// tweenRoot must carry at least one UITweener. Ties on delay keep the earlier component,
    /// because both comparisons are strict.
    /// </summary>
    private void InitTweens()
    {
        tweens = new List<UITweener>(tweenRoot.GetComponents<UITweener>());

        UITweener firstTween = tweens[0];
        UITweener lastTween = tweens[0];

        float minDelay = tweens[0].delay;
        float maxDelay = tweens[0].delay;

        for (int i = 0; i < tweens.Count; ++i)
        {
            if (maxDelay < tweens[i].delay)
            {
                maxDelay = tweens[i].delay;
                lastTween = tweens[i];
            }

            if (tweens[i].delay < minDelay)
            {
                minDelay = tweens[i].delay;
                firstTween = tweens[i];
            }
        }

        firstTween.SetOnFinished(OnFinish_StartTween);
        lastTween.SetOnFinished(OnFinish_EndTween);
    }

    private void OnFinish_StartTween()
    {
        onDeepDark();
    }
    
    private void OnFinish_EndTween()
    {
        GameManager.instance.ClosePopupWithoutTween(Qualetro.PopupType.transition);
    }
}
