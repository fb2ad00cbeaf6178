/*
 * Shows an on or off visual for a rewarded-video button and handles its click. While the component
 * is enabled, a coroutine checks every half second whether the device is online and the SDK has a
 * rewarded video ready, and it swaps the two visuals to match. A click asks HeyzapControl to show
 * the video. onCompleteAD runs only when HeyzapControl reports a completed view.
 */
using UnityEngine;
using System.Collections;

public class AdButton : MonoBehaviour
{
    [SerializeField] private GameObject on;
    [SerializeField] private GameObject off;
    [SerializeField] private UIButton btnAd;

    private Coroutine stateChecker;

    /// <summary>
    /// This starts as a no-op, so a click before any caller assigns it does nothing extra.
    /// Assigning it replaces the previous handler.
    /// </summary>
    public System.Action onCompleteAD = () => { };
    private void Awake()
    {
        // EventDelegate.Set replaces the button's existing click handlers rather than adding to
        // them.
        EventDelegate.Set(btnAd.onClick, OnClick_AD);
    }

    private void OnEnable()
    {
        StartCheckState();
    }

    private void OnDisable()
    {
        StopCheckState();
    }

    private void StartCheckState()
    {
        // The handle is kept so OnDisable can stop this exact loop. A later OnEnable then starts a
        // fresh one.
        stateChecker = StartCoroutine(CheckState());
    }

    private void StopCheckState()
    {
        if (null != stateChecker)
        {
            StopCoroutine(stateChecker);
            stateChecker = null;
        }
    }

    private void SetButtonState(bool _on)
    {
        on.SetActive(_on);
        off.SetActive(!_on);
    }

    private void OnClick_AD()
    {
        SingletonMB<HeyzapControl>.instance.ShowRewardVideo(() =>
        {
            onCompleteAD();
        });
    }

    IEnumerator CheckState()
    {
        bool _available = false;

        while (true)
        {
            // Both conditions must hold. When offline, the button reads unavailable even if an ad
            // is cached.
            if (Application.internetReachability != NetworkReachability.NotReachable
                && SingletonMB<HeyzapControl>.instance.IsRewardVideoAvailable())
            {
                _available = true;
            }
            else
            {
                _available = false;
            }

            if (_available)
            {
                SetButtonState(true);
            }
            else
            {
                SetButtonState(false);
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
}
