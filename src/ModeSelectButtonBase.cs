/*
 * Base for mode buttons that show a cleared/total label plus lock, selected and new markers;
 * subclasses decide what counts as locked and selected. Init must come first, because it stores
 * the mode every check uses and binds the click and event bus handlers. Set refreshes all markers.
 * A PurchaseTheme event for this mode refreshes only the lock, and ChangeOldModes refreshes only
 * the new marker.
 */
using UnityEngine;
using Qualetro;
using Qualetro.EventBusSystem;

public abstract class ModeSelectButtonBase : MonoBehaviour
{
    [SerializeField] private UIButton btn;
    [SerializeField] private UILabel lblStage;
    [SerializeField] private GameObject lockObj;
    [SerializeField] private GameObject selectedObj;
    [SerializeField] private GameObject newObj;

    /// <summary>
    /// New means storage does not list this mode as old. OnClickBTN is where this class adds it.
    /// </summary>
    private bool IsNew() { return !UserStorage.IsOldModes(stageType); }
    protected abstract bool IsLocked();
    protected abstract bool IsSelected();
    protected Qualetro.ModeType stageType = Qualetro.ModeType.none;



    public void Init(Qualetro.ModeType _stageType)
    {
        stageType = _stageType;
        EventDelegate.Set(btn.onClick, OnClickBTN);
        EventBus.Subscribe(new System.Action<GameEventType, object>(OnGameEvent));
        EventBus.Subscribe(new System.Action<GameEventType>(OnGameEvent_NoParam));
    }

    public void Set(int _clearedStageNum, int _stageNum)
    {
        SetStage(_clearedStageNum, _stageNum);
        SetLock();
        SetSelected();
        SetNew();
    }

    protected virtual void OnClickBTN()
    {
        UserStorage.AddOldMode(stageType);
    }

    private void SetStage(int _clearedStageNum, int _stageNum)
    {
        lblStage.text = string.Format("{0}/{1}", _clearedStageNum, _stageNum);
    }

    private void SetLock()
    {
        var isLock = IsLocked();

        lockObj.SetActive(isLock);
        // The progress label and the lock marker are never shown at the same time.
        lblStage.gameObject.SetActive(!isLock);
    }

    private void SetSelected()
    {
        var isSelected = IsSelected();

        selectedObj.SetActive(isSelected);
    }

    private void SetNew()
    {
        newObj.SetActive(IsNew());
    }

    private void OnGameEvent(GameEventType _e, object _param)
    {
        if (_e == GameEventType.PurchaseTheme)
        {
            // This unboxes the payload, so PurchaseTheme must be dispatched with a ModeType value.
            var mode = (Qualetro.ModeType)_param;

            if (mode == stageType)
            {
                SetLock();
            }
        }
    }

    private void OnGameEvent_NoParam(GameEventType _e)
    {
        switch (_e)
        {
            case GameEventType.ChangeOldModes: SetNew(); break;
        }
    }
}
