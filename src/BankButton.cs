/*
 * Shows a bank button whose label and bar track the perfect count toward a reward, and opens the
 * bank popup on click. Init wires the click and subscribes to game events, and Set refreshes
 * visibility and progress from UserStorage. While the bank popup is open the collider is off so
 * the button cannot be pressed again. It comes back on when that popup's CloseEndPanel event
 * arrives.
 */
using UnityEngine;
using Qualetro;

public class BankButton : MonoBehaviour
{
    [SerializeField]
    private UIButton btnBanck;
    [SerializeField]
    private UILabel lblConditionState;
    [SerializeField]
    private UIProgressBar conditionBar;

    private BoxCollider boxCollider;

    public void Init()
    {
        EventDelegate.Set(btnBanck.onClick, OnClick_Bank);
        // Set and OnGameEvent both use boxCollider, so Init must run before either of them.
        boxCollider = GetComponent<BoxCollider>();
        // Taken off first, so a second Init does not handle each event twice.
        EventBusSystem.EventBus.Unsubscribe<GameEventType>(OnGameEvent);
        EventBusSystem.EventBus.Subscribe<GameEventType>(OnGameEvent);
    }

    void OnDestroy()
    {
        EventBusSystem.EventBus.Unsubscribe<GameEventType>(OnGameEvent);
    }
    public void Set()
    {
        boxCollider.enabled = true;
        gameObject.SetActive(UserStorage.BankNoFirst);
        int perfectCount = UserStorage.PerfectNumInTime;
        lblConditionState.text = string.Format("({0} / {1})", perfectCount, Constants.PERFECT_COUNT_FOR_REWARD);
        // The float cast keeps the ratio fractional, so 3 of 5 gives 0.6, and counts past the
        // target clamp to 1.
        conditionBar.value = Mathf.Clamp((float)perfectCount / Constants.PERFECT_COUNT_FOR_REWARD , 0, 1);
    }

    private void OnClick_Bank()
    {
        GameManager.instance.OpenPopup(PopupType.bank);
    }

    void OnGameEvent(GameEventType _e, object _param)
    {
        switch (_e)
        {
            case GameEventType.OpenPanel:
                if ((PopupType)_param == PopupType.bank)
                {
                    boxCollider.enabled = false;
                }
                break;
            case GameEventType.CloseEndPanel:
                if ((PopupType)_param == PopupType.bank)
                {
                    boxCollider.enabled = true;
                }
                break;
        }
    }
}
