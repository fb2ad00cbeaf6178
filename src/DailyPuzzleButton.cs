/*
 * Shows the daily-puzzle button in its on or off state with a countdown label, both driven by bus
 * events, and opens the entry popup when clicked. Init subscribes, binds the click and sets
 * starting values from UserStorage. The callback passed to Init is handed to the popup on each
 * click.
 */
using UnityEngine;
using Qualetro.EventBusSystem;

public class DailyPuzzleButton : MonoBehaviour
{
    [SerializeField] UILabel lblRemain = null;
    [SerializeField] UIButton btnOn = null;

    [SerializeField] GameObject on = null;
    [SerializeField] GameObject off = null;

    public void Init()
    {
        Init(() => { } );
    }

    public void Init(System.Action _onEnterDaily)
    {
        EventBus.Subscribe<Qualetro.GameEventType>(OnGameEvent);
        EventDelegate.Set(btnOn.onClick, () => { OnClick_DailyPuzzle(_onEnterDaily); });

        SetRemain(0);
        SetButton(UserStorage.DailyPuzzleOpen);
    }

    void SetRemain(float _sec)
    {
        lblRemain.text = TimeUtil.ConvertTime(_sec);
    }

    void SetButton(bool _on)
    {
        on.SetActive(_on);
        off.SetActive(!_on);
    }

    void OnClick_DailyPuzzle(System.Action _onEnterDaily)
    {
        PanelDailyPuzzleEnter popup = GameManager.instance.OpenPopup(Qualetro.PopupType.dailyPuzzleEnter) as PanelDailyPuzzleEnter;
        popup.Set(_onEnterDaily);
    }

    /// <summary>
    /// The parameter is cast to float or bool depending on the event type, so dispatchers must send
    /// exactly those types or the cast throws.
    /// </summary>
    void OnGameEvent(Qualetro.GameEventType _e, object _param)
    {
        if (_e == Qualetro.GameEventType.RemainTimeToNextDailyPuzzleOpen)
        {
            SetRemain((float)_param);
        }
        else if (_e == Qualetro.GameEventType.ChangeDailyPuzzleOpenFlag)
        {
            SetButton((bool)_param);
        }
    }
}
