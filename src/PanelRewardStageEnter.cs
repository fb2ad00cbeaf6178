/*
 * Popup that plays its entry tween on every Open and requests its own close when the tween's
 * completion callback runs.
 */
using System;
using Qualetro;
using UnityEngine;

public class PanelRewardStageEnter : PopupBase
{
    [SerializeField]
    private TweenAct hintStageEnterAct;

    public override void Open(Action _onFinishOpening, Action _onClose)
    {
        base.Open(_onFinishOpening, _onClose);

        this.hintStageEnterAct.Play(() =>
        {
            GameManager.instance.ClosePopupWithoutTween(PopupType.rewardStageEnter);
        });
    }
}
