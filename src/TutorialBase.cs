/*
 * Shared shell for tutorial popups. Init hides the popup, wires the close button and subscribes
 * the subclass's event handler. Show announces Tutorial_Start, places the popup and lets the
 * subclass record that it played. Closing hides it and dispatches Tutorial_End.
 */
using UnityEngine;

public abstract class TutorialBase : MonoBehaviour
{
    [SerializeField]
    private UIButton btnClose;

    public static bool IsTutorialStage()
    {
        // This is true only for beginner stages 1 to 3, both ends included.
        return (Qualetro.ModeType.beginner == GlobalData.CurStageType) && ((1 <= GlobalData.CurStageID) && (3 >= GlobalData.CurStageID));
    }

    public virtual void Init()
    {
        Hide();
        EventDelegate.Set(btnClose.onClick, OnClick_Close);
        Qualetro.EventBusSystem.EventBus.Subscribe<Qualetro.GameEventType>(OnGameEvent_NoParam);
    }
    public void Show()
    {
        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.Tutorial_Start);
        gameObject.SetActive(true);
        SetPosition();
        CheckTutorialPlaying();
    }

    protected abstract void CheckTutorialPlaying();

    protected virtual void SetPosition() { }
    protected virtual void OnGameEvent_NoParam(Qualetro.GameEventType _e) { }

    void Hide()
    {
        gameObject.SetActive(false);
    }
    void OnClick_Close()
    {
        Hide();
        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.Tutorial_End);
    }
}
