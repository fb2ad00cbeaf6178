/*
 * Plays its tween sequence when opened and closes itself without a tween once the sequence
 * finishes.
 */
using UnityEngine;

public class PanelTutorialStageEnter : PopupBase
{
    [SerializeField]
    private TweenAct tweenAct;

    public override void Open(System.Action _onFinishOpening = null, System.Action _onClose = null)
    {
        base.Open(_onFinishOpening, _onClose);

        tweenAct.Play(() =>
        {
            GameManager.instance.ClosePopupWithoutTween(Qualetro.PopupType.tutorialStageEnter);
        });
    }
}
